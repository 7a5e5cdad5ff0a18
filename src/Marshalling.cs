/*
 * Converts values in native CAny slots into .NET objects, choosing the conversion from each slot's
 * type code. Registered factories turn VM class values into wrappers, a table of weak references
 * maps integer handles back to .NET objects, and GetValeurRetour also coerces the result to a
 * requested type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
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
			// Handles start at 1 and rise by one per call; this class never removes entries, and
			// once an object is collected its Target reads as null.
			long num = ++m_ProchainHandleObjetNET;
			m_TableauObjetsNET.Add(num, new WeakReference(objet_NET));
			return num;
		}

		unsafe public static object GetParametre(CParamList* parametres, int indice_parametre, IVMExterne* vm)
		{
			return GetValeur(&parametres->m_pValeurs[indice_parametre]);
		}

		unsafe public static object GetValeurRetour(CParamList* parametres, Type type_retour, IVMExterne* vm)
		{
			return ConvertValue(GetValeur(parametres->m_pRetour), type_retour);
		}

		unsafe public static object GetValeur(CAny* valeur)
		{
			void* pVal = &valeur->m_nValeur;
			Type type = Module1.GetNetType(valeur->m_eType);
			if (valeur->m_eType == 0)
			{
				return null;
			}
			if (type == typeof(string))
			{
				return new string(*(char**)pVal);
			}
			if (type == typeof(char))
			{
				return *(char*)pVal;
			}
			if (type == typeof(decimal))
			{
				// Currency is held as a 64-bit integer scaled by 10,000, so 12345 becomes 1.2345m.
				return decimal.FromOACurrency(*(long*)pVal);
			}
			if (type == typeof(DateTime))
			{
				return DateTime.FromBinary(*(long*)pVal);
			}
			if (valeur->m_eType == 37)
			{
				// The factory receives an Instance owning the object handle and its context; an
				// unregistered class handle throws KeyNotFoundException.
				return m_TableauFactoriesClasses[valeur->m_nClasse](new Instance(valeur->m_nContexte, *(void**)pVal));
			}
			if (type == typeof(object))
			{
				return m_TableauObjetsNET[*(long*)pVal].Target;
			}
			return Marshal.PtrToStructure((IntPtr)pVal, type);
		}

		public static object ConvertValue(object valeur, Type type)
		{
			// Null and values already of the type pass through; otherwise Convert.ChangeType
			// applies, so an int 5 asked for as string gives "5", and impossible conversions
			// throw.
			return (valeur == null || type.IsInstanceOfType(valeur)) ? valeur : Convert.ChangeType(valeur, type);
		}
	}
}
