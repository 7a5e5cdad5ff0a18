/*
 * Tracks the module's native start-up state and shutdown flag, raises WLangage errors as
 * exceptions, and keeps one managed value in a process-wide cache. InitializeDefaultDomain must
 * run before IsNativeStartupNeeded reports false. StoreCachedValue, GetCachedValue and
 * ClearCachedValue share a single GCHandle pointer, cachedHandle.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using b;

#pragma warning disable 169

/// <summary>
/// Start-up bookkeeping of the module, and the errors it raises.
/// </summary>
internal partial class Module1
{
        internal enum __scrt_native_startup_state
        {
            uninitialized,
            initializing,
            initialized
        }

        /// <summary>
        /// FixedAddressValueTypeAttribute keeps these static fields at one fixed address for their
        /// whole lifetime.
        /// </summary>
        [FixedAddressValueTypeAttribute()]
        internal static unsafe delegate*<void>* onExitBegin;

        [FixedAddressValueTypeAttribute()]
        internal static unsafe delegate*<void>* onExitEnd;

        [FixedAddressValueTypeAttribute()]
        internal static ulong exitListSize;

        [FixedAddressValueTypeAttribute()]
        internal static int appDomainCount;

        internal static bool exitCallbackPending;

        internal static bool nativeStartupDone;

        internal static bool vtablesInitialized;

        internal static bool shutdownFlag;

        internal static uint __scrt_native_dllmain_reason;

        internal static __scrt_native_startup_state __scrt_current_native_startup_state;

        /// <summary>
        /// Throws the exception that carries the WLangage error number.
        /// </summary>
        internal static void ThrowNativeError(uint nErreur)
        {
            // The error number becomes the exception's ErrorCode through an unchecked cast, so
            // 4294967295 becomes -1.
            throw new ExternalException("WLangage error " + nErreur, (int)nErreur);
        }

        /// <summary>
        /// The bool is marshalled as a single byte for native callers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool IsDefaultDomainLoaded()
        {
            return AppDomain.CurrentDomain.IsDefaultAppDomain();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool IsNativeStartupNeeded()
        {
            return !nativeStartupDone;
        }

        internal static void InitializeDefaultDomain()
        {
            // Both flags are set together, so IsNativeStartupNeeded returns false afterwards.
            nativeStartupDone = true;
            __scrt_current_native_startup_state = __scrt_native_startup_state.initialized;
        }

        internal static unsafe void InitializeLanguageSupportCore(LanguageSupport* _This)
        {
            // Only the progress flag changes; _This is not used.
            initProgress = Progress.Finished;
        }

        internal static void _app_exit_callback()
        {
        }

        internal static void _exit_callback()
        {
        }

        internal static void _cexit()
        {
        }

        internal static void RunFinalShutdown()
        {
            shutdownFlag = true;
        }

        internal static unsafe void StoreCachedValue(object value)
        {
            // A normal handle keeps the value alive until ClearCachedValue frees it.
            cachedHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
        }

        internal static unsafe object GetCachedValue()
        {
            // Returns null when no value is stored.
            return (cachedHandle != null) ? GCHandle.FromIntPtr(new IntPtr(cachedHandle)).Target : null;
        }

        internal static unsafe void ClearCachedValue()
        {
            if (cachedHandle != null)
            {
                GCHandle.FromIntPtr(new IntPtr(cachedHandle)).Free();
                // Nulling the pointer after Free makes repeated calls harmless and makes
                // GetCachedValue return null afterwards.
                cachedHandle = null;
            }
        }
}
