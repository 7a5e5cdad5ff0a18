/*
 * Static bridge for .NET callers: nInitWDL and nRunWDL forward to Environment, TermVM forwards to
 * Environment.Terminate, and PrepareAppel, AddParam and TermineAppel work on the one pending call
 * list held in Module1. An instance holds a VM object handle with its context handle and releases
 * it on Dispose under the same conditions as Instance.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using VM.Externe;

namespace WLangage.Runtime
{
	/// <summary>
	/// Représente une instance de VM après initialisation.
	/// </summary>
	public class LiaisonInstance : IDisposable
	{
		private int m_HandleContexte;

		unsafe private void* m_HandleObjetWL;

		unsafe public void* GetHandleObjetWL()
		{
			return m_HandleObjetWL;
		}

		public static void xThrowVMError()
		{
		}

		/// <summary>
		/// nFlags is accepted but not forwarded; only the language code reaches Environment, and
		/// the value returned is the new context handle.
		/// </summary>
		public static int nInitWDL(string psVM, string psWDL, int nFlags, int nLanguage)
		{
			return Environment.CreateAssemblyContext(psVM, psWDL, nLanguage).ContextHandle;
		}

		public static int nRunWDL(string psVM, string psWDL, int nFlags, int nLanguage, string psWDP)
		{
			return Environment.Execute(psVM, psWDL, nLanguage, psWDP);
		}

		public static void TermVM()
		{
			Environment.Terminate();
		}

		unsafe public static void PrepareAppel()
		{
			// Since the pending list is shared, a call must be prepared, filled, run and finished
			// before another starts; PrepareAppel and TermineAppel both empty it.
			Module1.ClearParamList(Module1.pendingCallParameters);
		}

		unsafe public static void AddParam(object oVal)
		{
			Module1.AddNativeValue(Module1.pendingCallParameters, oVal, (IVMExterne*)Module1.vmLink);
		}

		unsafe public static void TermineAppel()
		{
			Module1.ClearParamList(Module1.pendingCallParameters);
		}

		unsafe private LiaisonInstance(int handle_contexte_assemblage, void* handle_objet_WL)
		{
			m_HandleContexte = handle_contexte_assemblage;
			m_HandleObjetWL = handle_objet_WL;
		}

		unsafe private void ReleaseObjetWL()
		{
			if (Module1.vmLink != null && *(byte*)Module1.vmLink == 0 && m_HandleObjetWL != null)
			{
				Module1.ReleaseVMObject(Module1.vmLink, m_HandleContexte, m_HandleObjetWL);
				m_HandleObjetWL = null;
			}
			GC.KeepAlive(this);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseObjetWL();
			}
		}
	}
}
