/*
 * 16-byte native value exposing a raw char pointer and a CTString.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass]
internal struct STOperationDotNet
{
	/// <summary>
	/// A pointer field, so any code touching it must compile as unsafe.
	/// </summary>
	internal unsafe char* m_pszOperateur;
	internal CTString m_sErreur;
}
