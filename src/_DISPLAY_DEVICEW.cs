/*
 * Opaque 840-byte native value, also carrying the UnsafeValueType attribute.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 840), NativeCppClass, UnsafeValueType]
internal struct _DISPLAY_DEVICEW
{
	private int data;
}
