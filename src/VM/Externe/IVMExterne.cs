/*
 * Opaque 8-byte native value, public unlike most of its neighbours.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace VM.Externe
{
	[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
	public struct IVMExterne
	{
		private long data;
	}
}
