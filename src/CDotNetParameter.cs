/*
 * Native 40-byte parameter record that begins with its parameter handle.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 40), NativeCppClass]
internal struct CDotNetParameter
{
	internal CursorHandle m_hParametre;
}
