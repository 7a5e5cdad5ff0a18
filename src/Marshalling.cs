using System;
using System.Collections.Generic;
using VM.Externe;

namespace WLangage.Runtime
{
	internal class Marshalling
	{
		private static Dictionary<long, Factory> m_TableauFactoriesClasses;

		private static Dictionary<long, WeakReference> m_TableauObjetsNET;

		private static long m_ProchainHandleObjetNET;

		static Marshalling()
		{
			m_TableauFactoriesClasses = new Dictionary<long, Factory>();
			m_TableauObjetsNET = new Dictionary<long, WeakReference>();
		}

		public static void DeclareClasse(long handle_classe, Factory factory)
		{
			m_TableauFactoriesClasses.Add(handle_classe, factory);
		}

		public static long EnregistreObjetNet(object objet_NET)
		{
			long num = ++m_ProchainHandleObjetNET;
			m_TableauObjetsNET.Add(num, new WeakReference(objet_NET));
			return num;
		}
	}
}
