using System;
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
				m_ContexteExecutionGlobal = new ExecutionContext(Module1.ckn(Module1.ark));
			}
			return m_ContexteExecutionGlobal;
		}

		unsafe public static void Terminate()
		{
			Module1.cno(Module1.ark);
		}
	}
}
