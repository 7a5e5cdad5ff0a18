/*
 * Native 40-byte field record that begins with its field handle.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 40), NativeCppClass]
internal struct CDotNetField
{
	internal TraceHandle m_hChamp;
}
