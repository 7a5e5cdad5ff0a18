using VM.Externe;

namespace WLangage.Runtime
{
	/// <summary>
	/// Liste des paramètres marshalés pour l'Assignation (passés de C# à un flux d'exécution)
	/// </summary>
	public class SetValue : CommonParameters
	{
		unsafe internal SetValue(IVMExterne* vm, object value) : base(vm)
		{
			// The caller never receives this object if AddParameter throws, so the native list
			// must be freed here.
			bool flag = false;
			try
			{
				AddParameter(value);
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					Dispose(true);
				}
			}
		}
	}
}
