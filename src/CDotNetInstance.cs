/*
 * Native 40-byte instance record: a handle to the .NET object, then a pointer to its type.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 40), NativeCppClass]
internal struct CDotNetInstance
{
	internal ValueHandle m_hObjet;
	internal unsafe CDotNetType* m_pclType;
}
