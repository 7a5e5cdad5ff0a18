/*
 * Native 24-byte module record that begins with its module handle.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass]
internal struct CDotNetModule
{
	internal ReferenceHandle m_hModule;
}
