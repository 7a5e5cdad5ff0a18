/*
 * Holds a VM object handle with its context handle and releases the object in the VM on Dispose;
 * Marshalling.GetValeur creates one for each class value it hands to a factory.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WLangage.Runtime
{
	/// <summary>
	/// Représente une instance de VM après initialisation.
	/// </summary>
	public class Instance : IDisposable
	{
		private int m_HandleContexte;

		unsafe private void* m_HandleObjet;

		unsafe public void* GetHandleObjetWL()
		{
			return m_HandleObjet;
		}

		unsafe internal Instance(int handle_contexte_assemblage, void* handle_objet)
		{
			m_HandleContexte = handle_contexte_assemblage;
			m_HandleObjet = handle_objet;
		}

		unsafe private void ReleaseObjet()
		{
			// Releases only while the link exists, its first byte is zero and a handle remains;
			// clearing the handle turns repeat Dispose calls into no-ops.
			if (Module1.vmLink != null && *(byte*)Module1.vmLink == 0 && m_HandleObjet != null)
			{
				Module1.ReleaseVMObject(Module1.vmLink, m_HandleContexte, m_HandleObjet);
				m_HandleObjet = null;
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
				ReleaseObjet();
			}
		}
	}
}
