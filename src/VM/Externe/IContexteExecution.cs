/*
 * Opaque 8-byte native value, internal to the VM.Externe namespace.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace VM.Externe
{
	[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
	internal struct IContexteExecution
	{
		private long data;
	}
}
