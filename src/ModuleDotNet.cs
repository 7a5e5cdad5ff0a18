/*
 * Bridges the native VM and .NET reflection: it loads assemblies, finds types and constructors,
 * wraps managed objects for native code, lists files in a directory and applies operator methods.
 * Managed objects reach the native structures only through their handle fields. The Init and Alloc
 * helpers fill those fields, and the Destroy methods release them. In the loading, conversion and
 * operator methods, an exception becomes a message in the caller's error or operation structure,
 * and the method returns null or 0. CreateObjectInstance wraps any managed result, such as an
 * operator's return value, for the VM.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using WLangage.Runtime;

/// <summary>
/// The .NET objects that the VM uses (assemblies, types, instances) and what it asks of them.
/// </summary>
internal partial class Module1
{
        internal static unsafe CDotNetAssembly* LoadAssemblyCore(CDotNetLoader* t, char* pszFileName, CXError* pclErreur)
        {
            // Assembly.Load treats the string as an assembly name. The LoadFrom and LoadFile
            // variants below treat it as a file path.
            return CreateDotNetAssembly(Assembly.Load, pszFileName, pclErreur);
        }

        internal static unsafe CDotNetAssembly* LoadAssemblyFromCore(CDotNetLoader* t, char* pszFileName, CXError* pclErreur)
        {
            return CreateDotNetAssembly(Assembly.LoadFrom, pszFileName, pclErreur);
        }

        internal static unsafe CDotNetAssembly* LoadAssemblyFileCore(CDotNetLoader* t, char* pszFileName, CXError* pclErreur)
        {
            return CreateDotNetAssembly(Assembly.LoadFile, pszFileName, pclErreur);
        }

        /// <summary>
        /// Shared by the three loaders, which differ only in the reflection call passed in.
        /// </summary>
        internal static unsafe CDotNetAssembly* CreateDotNetAssembly(Func<string, Assembly> load, char* pszFileName, CXError* pclErreur)
        {
            Assembly assembly;
            try
            {
                assembly = load(PtrToString(pszFileName));
            }
            catch (Exception ex)
            {
                // A load failure writes its message into pclErreur and returns null, and no native
                // block is allocated.
                SetExceptionMessage(&pclErreur->m_sMessage, ex);
                return null;
            }
            CDotNetAssembly* ptr = (CDotNetAssembly*)@new(56uL);
            // The handle is allocated inside the new block first and only then pointed at the
            // loaded assembly.
            SetAssemblyHandle(AllocAssemblyHandle(&ptr->m_hAssembly), assembly);
            return ptr;
        }

        internal static unsafe void DestroyDotNetAssembly(CDotNetAssembly* t)
        {
            // Each Destroy method releases only the handle field; the native block itself is not
            // freed here.
            FreeAssemblyHandle(&t->m_hAssembly);
        }

        internal static unsafe void DestroyDotNetConstructor(CDotNetConstructor* t)
        {
            FreeConstructorHandle(&t->m_hConstructeur);
        }

        internal static unsafe void DestroyDotNetField(CDotNetField* t)
        {
            FreeFieldHandle(&t->m_hChamp);
        }

        internal static unsafe void DestroyDotNetMethod(CDotNetMethod* t)
        {
            FreeMethodHandle(&t->m_hMethode);
        }

        internal static unsafe void DestroyDotNetModule(CDotNetModule* t)
        {
            FreeModuleHandle(&t->m_hModule);
        }

        internal static unsafe void DestroyDotNetParameter(CDotNetParameter* t)
        {
            FreeParameterHandle(&t->m_hParametre);
        }

        internal static unsafe void DestroyDotNetProperty(CDotNetProperty* t)
        {
            FreePropertyHandle(&t->m_hPropriete);
        }

        internal static unsafe Type FindType(CDotNetAssembly* t, char* pszTypeName)
        {
            // Passing false makes GetType return null for an unknown name instead of throwing, so
            // callers must test for null.
            return GetAssemblyHandle(&t->m_hAssembly).GetType(PtrToString(pszTypeName), false);
        }

        internal static unsafe CDotNetType* InitDotNetType(CDotNetType* t, Type type)
        {
            *(IntPtr*)&t->m_hType = GCHandle.ToIntPtr(GCHandle.Alloc(type));
            return t;
        }

        internal static unsafe CDotNetInstance* InitDotNetInstance(CDotNetInstance* t, CDotNetType* pclType)
        {
            AllocValueHandle(&t->m_hObjet);
            t->m_pclType = pclType;
            return t;
        }

        internal static unsafe void SetInstanceObject(CDotNetInstance* t, object obj)
        {
            SetValueTarget(&t->m_hObjet, obj);
        }

        internal static unsafe CDotNetInstance* CreateObjectInstance(object obj)
        {
            // The type block is built from obj.GetType(), the runtime type, so a boxed 5 yields
            // System.Int32. If obj is null this line throws before anything is returned.
            CDotNetInstance* result = InitDotNetInstance((CDotNetInstance*)@new(40uL), InitDotNetType((CDotNetType*)@new(64uL), obj.GetType()));
            SetInstanceObject(result, obj);
            return result;
        }

        internal static unsafe void ScanDirectory(CDotNetFinder* t, string sDir, bool bRecursive, bool bAssembliesOnly)
        {
            CTableauDeBuffer* tab = (CTableauDeBuffer*)&t->m_tabChemins;
            // Only BadImageFormatException is skipped. Any other exception from GetFiles or
            // GetAssemblyName leaves the method, and the files already added stay in the table.
            foreach (string file in Directory.GetFiles(sDir, "*", bRecursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
            {
                try
                {
                    if (bAssembliesOnly)
                    {
                        // Called only to probe: a file that is not an assembly throws, and the
                        // result is discarded. With bAssembliesOnly false, every file is added.
                        AssemblyName.GetAssemblyName(file);
                    }
                }
                catch (BadImageFormatException)
                {
                    continue;
                }
                // The pointer array grows by exactly one slot per file. With 8-byte pointers,
                // after two files the block is 16 bytes.
                tab->m_ppBuffers = (void**)Marshal.ReAllocHGlobal((IntPtr)tab->m_ppBuffers, (IntPtr)((tab->m_nNombre + 1) * sizeof(void*)));
                // The UTF-16 copy lives in unmanaged memory owned by the table, and the count is
                // bumped only after the slot is written.
                tab->m_ppBuffers[tab->m_nNombre++] = Marshal.StringToHGlobalUni(file).ToPointer();
            }
        }

        internal static unsafe ConstructorInfo FindConstructor(CDotNetType* t, CSLevel* pclPile, int nNbParamPile, STOperationDotNet* pstOperation)
        {
            Type type = GetTypeTarget(&t->m_hType);
            foreach (ConstructorInfo constructor in type.GetConstructors())
            {
                ParameterInfo[] parameters = constructor.GetParameters();
                // The first constructor whose parameter count matches and whose arguments all
                // convert wins, in the order GetConstructors returns them. Passing null for the
                // operation keeps failed probes from writing error messages.
                if (parameters.Length == nNbParamPile && ConvertArguments(pclPile, nNbParamPile, parameters, null) != null)
                {
                    return constructor;
                }
            }
            SetTString(&pstOperation->m_sErreur, "No constructor of " + type + " takes these " + nNbParamPile + " arguments.");
            return null;
        }

        /// <summary>
        /// Converts stack values 0 to nNbParamPile-1 to the matching parameter types. For example,
        /// two values with parameters (int, string) give a two-element array.
        /// </summary>
        internal static unsafe object[] ConvertArguments(CSLevel* pclPile, int nNbParamPile, ParameterInfo[] parameters, STOperationDotNet* pstOperation)
        {
            object[] array = new object[nNbParamPile];
            try
            {
                for (int i = 0; i < nNbParamPile; i++)
                {
                    // The parameters array must have at least nNbParamPile entries.
                    array[i] = Marshalling.ConvertValue(Marshalling.GetValeur(&pclPile->m_pValeurs[i]), parameters[i].ParameterType);
                }
            }
            catch (Exception ex)
            {
                // A null pstOperation means a silent probe. Either way, the first failed
                // conversion makes the whole call return null.
                if (pstOperation != null)
                {
                    SetExceptionMessage(&pstOperation->m_sErreur, ex);
                }
                return null;
            }
            return array;
        }

        internal static unsafe int CompareInstanceValues(CDotNetInstance* piObj1, CDotNetInstance* piObj2)
        {
            // Comparer.Default orders null before any value. Its exceptions, such as for two
            // non-comparable objects, are not caught here.
            return Comparer.Default.Compare(GetGCHandleTarget(&piObj1->m_hObjet), GetGCHandleTarget(&piObj2->m_hObjet));
        }

        internal static unsafe CDotNetInstance* ComputeFirstOperator(CDotNetInstance* piObj1, CDotNetInstance* piObj2, STOperationDotNet* pstOperation)
        {
            return ComputeOperator(pstOperation, 1, GetGCHandleTarget(&piObj1->m_hObjet), GetGCHandleTarget(&piObj2->m_hObjet));
        }

        internal static unsafe CDotNetInstance* ComputeSecondOperator(CDotNetInstance* piObj1, CDotNetInstance* piObj2, STOperationDotNet* pstOperation)
        {
            return ComputeOperator(pstOperation, 2, GetGCHandleTarget(&piObj1->m_hObjet), GetGCHandleTarget(&piObj2->m_hObjet));
        }

        internal static unsafe CDotNetInstance* ComputeThirdOperator(CDotNetInstance* piObj1, CDotNetInstance* piObj2, STOperationDotNet* pstOperation)
        {
            return ComputeOperator(pstOperation, 3, GetGCHandleTarget(&piObj1->m_hObjet), GetGCHandleTarget(&piObj2->m_hObjet));
        }

        internal static unsafe CDotNetInstance* ComputeUnaryOperator(CDotNetInstance* piObj, STOperationDotNet* pstOperation)
        {
            return ComputeOperator(pstOperation, 1, GetGCHandleTarget(&piObj->m_hObjet));
        }

        // The operator method is looked for in the left operand's type (1: First, unary), the right operand's (2: Second), or both, left first (3: Third).
        internal static unsafe CDotNetInstance* ComputeOperator(STOperationDotNet* pstOperation, int nSearch, params object[] operands)
        {
            string name = PtrToString(pstOperation->m_pszOperateur);
            Type[] types = Type.GetTypeArray(operands);
            try
            {
                // Bit 1 searches the first operand's type and bit 2 the last operand's, and ??
                // tries bit 2 only when bit 1 found nothing. For example, nSearch 3 with (decimal,
                // int) looks up the name with signature (Decimal, Int32) on Decimal, then on
                // Int32. For a unary operand, the first and last types are the same.
                MethodInfo method = (((nSearch & 1) != 0) ? types[0].GetMethod(name, types) : null) ?? (((nSearch & 2) != 0) ? types[types.Length - 1].GetMethod(name, types) : null);
                if (method == null)
                {
                    throw new MissingMethodException(types[0].FullName, name);
                }
                // Invoke with a null target only suits static methods. A null return value makes
                // CreateObjectInstance throw, which the catch below records.
                return CreateObjectInstance(method.Invoke(null, operands));
            }
            catch (Exception ex)
            {
                SetExceptionMessage(&pstOperation->m_sErreur, ex);
                return null;
            }
        }

        /// <summary>
        /// Returns 1 on success and 0 on failure, leaving *nValeur unchanged on failure.
        /// </summary>
        internal static unsafe int ComputeIntegerValue(CDotNetInstance* piObjet, int* nValeur, STOperationDotNet* pstOperation)
        {
            try
            {
                *nValeur = Convert.ToInt32(GetGCHandleTarget(&piObjet->m_hObjet));
                return 1;
            }
            catch (Exception ex)
            {
                SetExceptionMessage(&pstOperation->m_sErreur, ex);
                return 0;
            }
        }
}
