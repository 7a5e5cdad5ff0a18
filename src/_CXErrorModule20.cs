/*
 * Opaque 208-byte native value; the attribute reserves far beyond its long.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 208), NativeCppClass]
internal struct _CXErrorModule20
{
	private long data;
}
