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
	}
}
