/*
 * Native 56-byte assembly record; its first field holds the assembly handle.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 56), NativeCppClass]
internal struct CDotNetAssembly
{
	internal TokenHandle m_hAssembly;
}
