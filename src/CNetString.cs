/*
 * Opaque 8-byte native value; its lone long field only starts that space.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WLangage.Runtime
{
	[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
	internal struct CNetString
	{
		private long data;
	}
}
