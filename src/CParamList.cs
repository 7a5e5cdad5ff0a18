/*
 * Native parameter list: a growable array of value cells, their count, and one return cell.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass]
internal struct CParamList
{
	internal unsafe CAny* m_pValeurs;
	internal int m_nNombre;
	internal unsafe CAny* m_pRetour;
}
