/*
 * Binds a native delegate pointer to the global execution context so derived code can build a
 * Parameters list and run the delegate in the VM. CreateLink must run before CreateParameters or
 * Execute, because both use the context it stores.
 */
using System;
using System.Runtime.CompilerServices;

namespace WLangage.Runtime
{
	public class Delegate
	{
		private IntPtr m_Delegue;

		private ExecutionContext m_ContexteExecution;

		static Delegate()
		{
			CModuleInit.CheckInit();
		}
		
		protected virtual object GetDelegate(string sTypeDelegate)
		{
			object obj = GetDelegate();
			if (obj == null)
			{
				obj = System.Delegate.CreateDelegate(Type.GetType(sTypeDelegate, true), this, "fWLDelegate");
			}
			return obj;
		}

		public virtual object GetDelegate()
		{
			return null;
		}

		public void CreateLink(IntPtr delegue)
		{
			m_Delegue = delegue;
			m_ContexteExecution = WLangage.Runtime.Environment.GetGlobalExecutionContext();
		}

		protected Parameters CreateParameters()
		{
			return m_ContexteExecution.CreateParameters();
		}

		unsafe protected object Execute(Parameters parameters, Type p_return_type)
		{
			return m_ContexteExecution.ExecuteDelegate(m_Delegue.ToPointer(), parameters, p_return_type);
		}
	}
}
