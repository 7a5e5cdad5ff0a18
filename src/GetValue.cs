using System;
using VM.Externe;

namespace WLangage.Runtime
{
	/// <summary>
	/// Liste des paramètres marshalés pour la Valeur de Retour (passés de C# à un flux d'exécution)
	/// </summary>
	public class GetValue : CommonParameters
	{
		/// <summary>
		/// Reads the return slot and converts it through Marshalling.ConvertValue.
		/// </summary>
		public object ConvertTo(Type type_retour)
		{
			return GetReturnValue(type_retour);
		}

		unsafe internal GetValue(IVMExterne* vm) : base(vm)
		{
		}
	}
}
