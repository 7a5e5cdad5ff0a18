/*
 * Opaque 24-byte native value that nests two enums; the Size attribute sets its length.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass]
internal struct IXStream
{
	private long data;

	internal enum eACCESS
	{
	}

	/// <summary>
	/// Members take 0, 1 and 2 in declaration order.
	/// </summary>
	internal enum eSEEK
	{
		BEGIN,
		CURRENT,
		END
	}
}
