/*
 * Reports type code 37, which Marshalling routes through class factories, and clones to null
 * without error.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;

namespace WLangage.Runtime
{
	/// <summary>
	/// Contient toutes les classes
	/// </summary>
	public class WDClasse : WDObjet
	{
		unsafe public override ushort eGetTypeWL()
		{
			return 37;
		}

		public override WDObjet pclGetClone()
		{
			return default(WDObjet);
		}
	}
}
