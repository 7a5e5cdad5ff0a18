/*
 * Owns a native parameter list for passing values between .NET and the VM: AddParameter appends a
 * .NET value, while GetParameter and GetReturnValue read values back through Marshalling. The
 * constructor creates the list and Dispose frees it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using VM.Externe;

namespace WLangage.Runtime
{
	/// <summary>
	/// Liste des paramètres marshalés (passés de C# à un flux d'exécution)
	/// </summary>
	public partial class CommonParameters : IDisposable
	{
		unsafe internal IVMExterne* m_VM;
		unsafe internal CParamList* m_Parametres;

		unsafe protected object GetParameter(int indice_parametre)
		{
			return Marshalling.GetParametre(m_Parametres, indice_parametre, m_VM);
		}

		unsafe protected object GetReturnValue(Type type_retour)
		{
			return Marshalling.GetValeurRetour(m_Parametres, type_retour, m_VM);
		}
		
		unsafe protected void AddParameter(object value)
		{
			Module1.AddNativeValue(m_Parametres, value, m_VM);
		}

		unsafe protected void ReleaseAndDelete()
		{
			if (m_Parametres != null)
			{
				Module1.DeleteParamList(m_Parametres);
				// Clearing the pointer makes a repeated Dispose skip the native delete.
				m_Parametres = null;
			}
		}

		unsafe protected CommonParameters(IVMExterne* vm)
		{
			m_VM = vm;
			// Allocates 24 bytes and initialises them as the list; if InitParamList throws, flag
			// stays false and the finally block frees the block.
			CParamList* ptr = (CParamList*)Module1.@new(24uL);
			bool flag = false;
			CParamList* result;
			try
			{
				if (ptr != null)
				{
					result = Module1.InitParamList(ptr);
					flag = true;
				}
				else
				{
					result = null;
					flag = true;
				}
			}
			finally
			{
				if (!flag)
				{
					Module1.delete(ptr, 24uL);
				}
			}
			
			m_Parametres = result;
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
				ReleaseAndDelete();
			}
		}
	}
}
