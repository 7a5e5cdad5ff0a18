/*
 * Opaque 18-byte native value; its short field covers just two bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 18), NativeCppClass]
internal struct STManipAUB
{
	private short data;
}
