namespace WLangage.Runtime
{
	/// <summary>
	/// Encapsulation d'un appel de procédure globale externe à lancer depuis le .NET
	/// </summary>
	public class GlobalProcedure
	{
		/// <summary>
		/// Clears the shared pending list, so call it before AddParam for each new call.
		/// </summary>
		public static void Prepare()
		{
			LiaisonInstance.PrepareAppel();
		}

		public static void AddParam(object oVal)
		{
			LiaisonInstance.AddParam(oVal);
		}
	}
}
