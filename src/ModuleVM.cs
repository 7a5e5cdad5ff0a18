using System;
using System.Runtime.InteropServices;
using VM.Externe;

/// <summary>
/// The module's globals and its link to the VM module, whose functions it reaches as exports.
/// </summary>
internal partial class Module1
{
        /// <summary>
        /// The link to the VM: its first byte is 0 while the VM runs and may release objects, then comes the VM module's handle.
        /// </summary>
        internal static unsafe void* vmLink;

        /// <summary>
        /// The parameters of the pending call.
        /// </summary>
        internal static unsafe CParamList* pendingCallParameters;

        /// <summary>
        /// The link has 16 bytes: the flag byte, then the module handle at offset 8. Flag 1 means
        /// the VM is not running.
        /// </summary>
        internal static unsafe void gInitModule()
        {
            vmLink = @new(16uL);
            *(byte*)vmLink = 1;
            ((IntPtr*)vmLink)[1] = IntPtr.Zero;
            pendingCallParameters = InitParamList((CParamList*)@new(24uL));
            // The exit handler added here is removed again in gTermModule.
            AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
        }

        internal static unsafe void gTermModule()
        {
            AppDomain.CurrentDomain.ProcessExit -= OnProcessExit;
            // The parameter list is freed before the link it was used with.
            DeleteParamList(pendingCallParameters);
            pendingCallParameters = null;
            delete(vmLink, 16uL);
            vmLink = null;
        }

        internal static unsafe void LoadVM(void* pLiaison, string psVM)
        {
            // The library is loaded only once; later paths are ignored while a handle is set.
            if (((IntPtr*)pLiaison)[1] == IntPtr.Zero)
            {
                ((IntPtr*)pLiaison)[1] = NativeLibrary.Load(psVM);
            }
        }

        internal static unsafe void* GetVMExport(void* pLiaison, string sNom)
        {
            // GetExport throws EntryPointNotFoundException for a name the module lacks.
            return NativeLibrary.GetExport(((IntPtr*)pLiaison)[1], sNom).ToPointer();
        }

        internal static unsafe IContexteExecution* GetVMContext(void* pLiaison)
        {
            return ((delegate* unmanaged<IContexteExecution*>)GetVMExport(pLiaison, "wdvm_Contexte"))();
        }

        internal static unsafe void TerminateVM(void* pLiaison)
        {
            // The VM is stopped only while running, and the flag is set back to 1, so a second
            // call does nothing and later disposals release nothing.
            if (*(byte*)pLiaison == 0)
            {
                ((delegate* unmanaged<void>)GetVMExport(pLiaison, "wdvm_Termine"))();
                *(byte*)pLiaison = 1;
            }
        }

        internal static unsafe void ReleaseVMObject(void* pLiaison, int nContexte, void* pObjet)
        {
            ((delegate* unmanaged<int, void*, void>)GetVMExport(pLiaison, "wdvm_Libere"))(nContexte, pObjet);
        }

        /// <summary>
        /// The VM runs a procedure (or the method of an object) on a parameter list.
        /// </summary>
        internal static unsafe void ExecuteVM(IContexteExecution* pContexte, void* pProcedure, void* pObjet, CParamList* pParametres)
        {
            ((delegate* unmanaged<IContexteExecution*, void*, void*, CParamList*, void>)GetVMExport(vmLink, "wdvm_Appelle"))(pContexte, pProcedure, pObjet, pParametres);
        }
}
