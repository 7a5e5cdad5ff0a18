/*
 * Builds and tears down native parameter lists, and turns .NET objects into native value cells. A
 * list starts with no values and a zeroed return cell. AddNativeValue grows the array one cell at
 * a time and fills each new cell through SetNativeValue, which gets the type code and payload from
 * ToNativeValue. ToNativeValue copies strings into unmanaged memory and marks them special, and
 * ReleaseNativeValue frees them. ClearParamList releases every cell and the return cell;
 * DeleteParamList also frees the list's storage.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using VM.Externe;

/// <summary>
/// Native values: the parameter lists and the cells that hold one value each.
/// </summary>
internal partial class Module1
{
        internal static unsafe CParamList* InitParamList(CParamList* pThis)
        {
            pThis->m_pValeurs = null;
            pThis->m_nNombre = 0;
            // The return cell is allocated on its own, so ClearParamList only zeroes it and
            // DeleteParamList frees it.
            pThis->m_pRetour = (CAny*)@new((ulong)sizeof(CAny));
            *pThis->m_pRetour = default(CAny);
            return pThis;
        }

        /// <summary>
        /// Empties a parameter list and its return value, freeing what they own.
        /// </summary>
        internal static unsafe void ClearParamList(CParamList* pThis)
        {
            for (int i = 0; i < pThis->m_nNombre; i++)
            {
                // Each cell is released before the array is freed, so the unmanaged copies held by
                // special cells are freed too.
                ReleaseNativeValue(&pThis->m_pValeurs[i]);
            }
            Marshal.FreeHGlobal((IntPtr)pThis->m_pValeurs);
            pThis->m_pValeurs = null;
            pThis->m_nNombre = 0;
            ReleaseNativeValue(pThis->m_pRetour);
        }

        internal static unsafe void DeleteParamList(CParamList* pThis)
        {
            ClearParamList(pThis);
            // The order matters: clear first so the owned strings are freed, then free the return
            // cell, then the 24-byte list itself.
            delete(pThis->m_pRetour, (ulong)sizeof(CAny));
            delete(pThis, 24uL);
        }

        internal static unsafe void AddNativeValue(CParamList* pThis, object pObject, IVMExterne* vm)
        {
            // The count is raised only after SetNativeValue returns, so a value that throws leaves
            // m_nNombre unchanged. For example, decimal.MaxValue overflows, and the marshalling
            // tests check this.
            pThis->m_pValeurs = (CAny*)Marshal.ReAllocHGlobal((IntPtr)pThis->m_pValeurs, (IntPtr)((pThis->m_nNombre + 1) * sizeof(CAny)));
            SetNativeValue(&pThis->m_pValeurs[pThis->m_nNombre], pObject, vm);
            pThis->m_nNombre++;
        }

        internal static unsafe void SetNativeValue(CAny* pValeur, object pObject, IVMExterne* vm)
        {
            int bSpecial = 0;
            *pValeur = default(CAny);
            // The cell was cleared just above, so any field the conversion does not write stays 0.
            pValeur->m_eType = ToNativeValue(pObject, &pValeur->m_nValeur, &bSpecial, vm);
            pValeur->m_bSpecial = (ushort)bSpecial;
        }

        internal static unsafe void ReleaseNativeValue(CAny* pValeur)
        {
            // Only special cells own unmanaged memory; every other payload is stored inline.
            if (pValeur->m_bSpecial != 0)
            {
                Marshal.FreeHGlobal((IntPtr)pValeur->m_nValeur);
            }
            *pValeur = default(CAny);
        }

        internal static unsafe ushort ToNativeValue(object pObject, Type pNetType, void* pVal, int* pbSpecial, IVMExterne* vm)
        {
            // A null object gets type code 0 and leaves the payload as it was.
            if (pObject == null)
            {
                return 0;
            }
            // The code is chosen from the .NET type passed in, not from the object's runtime type.
            ushort eType = GetNativeTypeCode(pNetType, 0);
            switch (eType)
            {
                // WriteDecimal writes the payload and returns the type code itself.
                case 13:
                    return WriteDecimal(pVal, (decimal)pObject);
                // The string is copied as UTF-16 into unmanaged memory and flagged special, so
                // ReleaseNativeValue frees it.
                case 16:
                    *(IntPtr*)pVal = Marshal.StringToHGlobalUni((string)pObject);
                    *pbSpecial = 1;
                    break;
                case 81:
                    *(char*)pVal = (char)pObject;
                    break;
                // ToBinary keeps both the ticks and the DateTimeKind in one 64-bit value.
                case 26:
                    *(long*)pVal = ((DateTime)pObject).ToBinary();
                    break;
                // The wrapper's private m_Instance field is read by reflection, and the VM object
                // handle it holds becomes the payload.
                case 37:
                    *(void**)pVal = ((WLangage.Runtime.Instance)pNetType.GetField("m_Instance", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pObject)).GetHandleObjetWL();
                    break;
                // The object is stored as the long that Marshalling.EnregistreObjetNet returns for
                // it.
                case 72:
                case 4130:
                    *(long*)pVal = WLangage.Runtime.Marshalling.EnregistreObjetNet(pObject);
                    break;
                default:
                    // Every other code copies the object's bytes into the payload. false is passed
                    // because the cell holds nothing that needs freeing.
                    Marshal.StructureToPtr(pObject, (IntPtr)pVal, false);
                    break;
            }
            return eType;
        }

        internal static long DecimalToNative(decimal stDecimal)
        {
            // ToOACurrency scales by 10,000 into a long, so 12.34m becomes 123400. Values beyond
            // about ±9.2e14 throw OverflowException.
            return decimal.ToOACurrency(stDecimal);
        }

        internal static unsafe void SetTString(CTString* pThis, string s)
        {
            // The previous string is destroyed first, so replacing the pointer does not leak it.
            DestroyTString(pThis);
            pThis->m_psz = (char*)Marshal.StringToHGlobalUni(s);
        }
}
