/*
 * Opaque 112-byte native value; the long covers only the start.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 112), NativeCppClass]
internal struct _stMyModuleInfo
{
	private long data;
}
