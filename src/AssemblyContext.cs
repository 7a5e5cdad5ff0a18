/*
 * Wraps the handle Environment gets back from opening a WDL library in the VM.
 */
namespace WLangage.Runtime
{
	public class AssemblyContext
	{
		public int ContextHandle;

		internal AssemblyContext(int handle_contexte_assemblage)
		{
			ContextHandle = handle_contexte_assemblage;
		}
	}
}
