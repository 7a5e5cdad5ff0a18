/*
 * One native value in 24 bytes: payload, class, type code, ownership flag and context.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass]
public struct CAny
{
	internal long m_nValeur;
	internal long m_nClasse;
	internal ushort m_eType;
	internal ushort m_bSpecial;
	internal int m_nContexte;
}
