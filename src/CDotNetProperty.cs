/*
 * Native 40-byte property record that begins with its property handle.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 40), NativeCppClass]
internal struct CDotNetProperty
{
	internal ListHandle m_hPropriete;
}
