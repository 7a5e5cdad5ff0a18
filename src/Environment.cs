/*
 * Static front end over the native link Module1.vmLink. CreateAssemblyContext and Execute each
 * pass the VM path to Module1.LoadVM, then call an export looked up by name: wdvm_Ouvre opens a
 * WDL library and wdvm_Execute runs one. GetGlobalExecutionContext builds one ExecutionContext on
 * first use and returns that same object afterwards.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;
using VM.Externe;

namespace WLangage.Runtime
{
	/// <summary>
	/// Point central d'accès au VM.
	/// </summary>
	public class Environment
	{
		private static ExecutionContext m_ContexteExecutionGlobal;

		static Environment()
		{
			CModuleInit.CheckInit();
		}

		unsafe public static ExecutionContext GetGlobalExecutionContext()
		{
			if (m_ContexteExecutionGlobal == null)
			{
				m_ContexteExecutionGlobal = new ExecutionContext(Module1.GetVMContext(Module1.vmLink));
			}
			return m_ContexteExecutionGlobal;
		}

		unsafe internal static AssemblyContext CreateAssemblyContext(string psVM, string psWDL, int nLanguage)
		{
			Module1.LoadVM(Module1.vmLink, psVM);
			int handle;
			// Appending "\0" before UTF-8 encoding gives the export a null-terminated string,
			// pinned only for this call.
			fixed (byte* pWDL = Encoding.UTF8.GetBytes(psWDL + "\0"))
			{
				handle = ((delegate* unmanaged<byte*, int, int>)Module1.GetVMExport(Module1.vmLink, "wdvm_Ouvre"))(pWDL, nLanguage);
			}
			// A zero handle from wdvm_Ouvre is raised as FileNotFoundException naming the library
			// path.
			if (handle == 0)
			{
				throw new FileNotFoundException("The WDL library cannot be opened: " + psWDL, psWDL);
			}
			*(byte*)Module1.vmLink = 0;
			return new AssemblyContext(handle);
		}

		unsafe internal static int Execute(string psVM, string psWDL, int nLanguage, string psWDP)
		{
			Module1.LoadVM(Module1.vmLink, psVM);
			fixed (byte* pWDL = Encoding.UTF8.GetBytes(psWDL + "\0"), pWDP = Encoding.UTF8.GetBytes(psWDP + "\0"))
			{
				return ((delegate* unmanaged<byte*, int, byte*, int>)Module1.GetVMExport(Module1.vmLink, "wdvm_Execute"))(pWDL, nLanguage, pWDP);
			}
		}

		unsafe public static void Terminate()
		{
			Module1.TerminateVM(Module1.vmLink);
		}
	}
}
