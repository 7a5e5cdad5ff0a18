/*
 * Wraps a native execution context pointer and runs VM delegates in it. CreateParameters builds a
 * list bound to the shared VM link, and ExecuteDelegate runs the delegate over that list, then
 * reads its return slot.
 */
using System;
using VM.Externe;

namespace WLangage.Runtime
{
	/// <summary>
	/// Représente un contexte d'éxecution.
	/// </summary>
	public class ExecutionContext
	{
		unsafe private IContexteExecution* m_ContexteExecution;

		unsafe internal ExecutionContext(IContexteExecution* contexte_execution)
		{
			m_ContexteExecution = contexte_execution;
		}

		unsafe public Parameters CreateParameters()
		{
			return new Parameters((IVMExterne*)Module1.vmLink);
		}

		unsafe internal object ExecuteDelegate(void* delegue, Parameters parameters, Type p_return_type)
		{
			Module1.ExecuteVM(m_ContexteExecution, delegue, null, parameters.m_Parametres);
			return parameters.GetReturnValue(p_return_type);
		}
	}
}
