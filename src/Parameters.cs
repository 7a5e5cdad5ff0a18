using System;
using VM.Externe;

namespace WLangage.Runtime
{
	/// <summary>
	/// Liste des paramètres marshalés pour les Procédures (passés de C# à un flux d'exécution)
	/// </summary>
	public class Parameters : CommonParameters
	{
		public void AddParameter(object value)
		{
			base.AddParameter(value);
		}

		public object GetParameter(int indice_parametre)
		{
			return base.GetParameter(indice_parametre);
		}

		public object GetReturnValue(Type type_retour)
		{
			return base.GetReturnValue(type_retour);
		}

		/// <summary>
		/// Created through ExecutionContext.CreateParameters. The public members only expose the
		/// protected base ones, and Dispose frees the native list.
		/// </summary>
		unsafe internal Parameters(IVMExterne* vm) : base(vm)
		{
		}
	}
}
