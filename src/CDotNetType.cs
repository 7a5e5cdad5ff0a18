/*
 * Native 64-byte type record that begins with the handle to its type.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 64), NativeCppClass]
internal struct CDotNetType
{
	internal PointerHandle m_hType;
}
