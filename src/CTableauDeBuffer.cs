/*
 * Native buffer table: a pointer to an array of buffer pointers, then the count.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass]
internal struct CTableauDeBuffer
{
	internal unsafe void** m_ppBuffers;
	internal int m_nNombre;
}
