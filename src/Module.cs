/*
 * Bridges native structures and .NET reflection objects and runs the module's load and unload
 * bookkeeping. Many native structs keep a 64-bit slot holding a GCHandle: an Alloc method creates
 * a handle with no target and writes it into the slot, a Set method points it at a managed object,
 * Get methods read that object back, and a Free method releases the handle and zeroes the slot.
 * Native objects live in HGlobal blocks from @new and delete, and Release methods run a destroy
 * routine and then free a block of the same fixed size that was allocated. GetNativeTypeCode and
 * GetNetType translate between .NET types and numeric type codes. The rest counts initializations
 * with a shared lock object, sets up 256-byte exit lists, and coordinates load, unload and
 * shutdown through Interlocked counters and flags.
 */
using System;
using System.IO;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Diagnostics;
using System.Reflection;
using b;

#pragma warning disable 414
#pragma warning disable 169
#pragma warning disable 1591
#pragma warning disable 0108
#pragma warning disable 162

internal partial class Module1
{
        /// <summary>
        /// End pointer of the per-app-domain exit list; _initatexit_app_domain sets it equal to the
        /// begin pointer, so a freshly set-up list holds no entries.
        /// </summary>
        [FixedAddressValueTypeAttribute()]
        internal static unsafe delegate*<void>* __onexitend_app_domain;

        /// <summary>
        /// Raw pointer to a GCHandle for the cached object; null means nothing is cached.
        /// SetCachedValue clears it before storing a new value, and GetCachedValueType reads it
        /// only when it is non-null.
        /// </summary>
        [FixedAddressValueTypeAttribute()]
        internal static unsafe void* cachedHandle;

        /// <summary>
        /// Reference count for EnsureInitialized and ReleaseInitialization. It is reset to 0 when a
        /// new cached object is created and then incremented, so the first caller leaves it at 1.
        /// </summary>
        [FixedAddressValueTypeAttribute()]
        internal static int initCount;

        /// <summary>
        /// Capacity of the per-app-domain exit list in entries: the 256-byte block divided by
        /// 8-byte function pointers gives 32.
        /// </summary>
        [FixedAddressValueTypeAttribute()]
        internal static ulong __exit_list_size_app_domain;

        /// <summary>
        /// Start of the per-app-domain exit list, kept in the form returned by EncodePointer.
        /// </summary>
        [FixedAddressValueTypeAttribute()]
        internal static unsafe delegate*<void>* __onexitbegin_app_domain;

        /// <summary>
        /// Set to 1 by the first OnUnloadEvent through Interlocked.Exchange, so the unload work
        /// runs at most once until ResetUnloadStarted sets it back to 0.
        /// </summary>
        [FixedAddressValueTypeAttribute()]
        internal static int unloadStarted;

        /// <summary>
        /// Progress markers for load, unload, initialization and shutdown; each has a Reset method
        /// below that returns it to Progress.None.
        /// </summary>
        [FixedAddressValueTypeAttribute()]
        internal static b.Progress loadProgress;

        [FixedAddressValueTypeAttribute()]
        internal static b.Progress unloadProgress;

        /// <summary>
        /// OnUnloadEvent does nothing while this is 0; ResetUnloadRegistration puts it back to 0.
        /// </summary>
        [FixedAddressValueTypeAttribute()]
        internal static int unloadRegistered;

        /// <summary>
        /// Cleared by ResetExitRegistered.
        /// </summary>
        [FixedAddressValueTypeAttribute()]
        internal static bool exitRegistered;

        [FixedAddressValueTypeAttribute()]
        internal static b.Progress initProgress;

        [FixedAddressValueTypeAttribute()]
        internal static b.Progress shutdownProgress;

        /// <summary>
        /// Windows counterpart of EncodePointer, which turns an encoded value back into the
        /// original pointer. Exit-list pointers stored by the _initatexit methods are encoded, so
        /// they have to pass through this before they are dereferenced.
        /// </summary>
        [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
        [SecurityCritical()]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [SuppressUnmanagedCodeSecurity()]
        public static extern unsafe void* DecodePointer(void* _Ptr);

        /// <summary>
        /// Windows EncodePointer returns an encoded form of a pointer. The _initatexit methods
        /// store the start of each exit list in this form rather than as a raw address.
        /// </summary>
        [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [SecurityCritical()]
        [SuppressUnmanagedCodeSecurity()]
        public static extern unsafe void* EncodePointer(void* _Ptr);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity()]
        internal static unsafe void DestroyNativeString(NativeString* pThis)
        {
            // Frees the string buffer held in the struct's m_psz.
            Marshal.FreeHGlobal((IntPtr)pThis->m_psz);
            // Nulling the pointer after the free makes a second destroy pass null to FreeHGlobal,
            // which does nothing.
            pThis->m_psz = null;
        }

        [MethodImpl(MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity()]
        internal static unsafe void* @new(ulong nSize)
        {
            // Allocates nSize bytes of unmanaged memory; every native object block in this class
            // comes from here and is returned through delete.
            return (void*)Marshal.AllocHGlobal((IntPtr)nSize);
        }

        [MethodImpl(MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity()]
        internal static unsafe void DestroyTString(CTString* pThis)
        {
            // Treats the start of a CTString as a NativeString, so the buffer freed is the
            // CTString's own m_psz.
            DestroyNativeString((NativeString*)pThis);
        }

        [MethodImpl(MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity()]
        internal static unsafe void delete(void* pBlock, ulong nSize)
        {
            // The size argument is not used here because FreeHGlobal needs only the address;
            // callers still pass the size they gave to @new (for example 64 for a type, 40 for an
            // instance).
            Marshal.FreeHGlobal((IntPtr)pBlock);
        }

        [MethodImpl(MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity()]
        internal static unsafe void DestroyBufferArray(CTableauDeBuffer* pThis)
        {
            // Frees each of the m_nNombre buffers first, because the pointer array that locates
            // them is freed right after. With m_nNombre at 0 the loop does nothing.
            for (int i = 0; i < pThis->m_nNombre; i++)
            {
                Marshal.FreeHGlobal((IntPtr)pThis->m_ppBuffers[i]);
            }
            // The outer array goes last; the pointer and count are then reset, so a repeated call
            // loops zero times and frees null.
            Marshal.FreeHGlobal((IntPtr)pThis->m_ppBuffers);
            pThis->m_ppBuffers = null;
            pThis->m_nNombre = 0;
        }

        [MethodImpl(MethodImplOptions.PreserveSig)]
        [SuppressUnmanagedCodeSecurity()]
        internal static unsafe void ClearError(CXError* pThis)
        {
            // Empties the error's message text; the LoadAssembly methods call this first so text
            // from an earlier failure does not carry over.
            DestroyTString(&pThis->m_sMessage);
        }

        internal static void ThrowOutOfMemory()
        {
            // Turns a native allocation failure into the managed OutOfMemoryException.
            throw new OutOfMemoryException();
        }

        internal static unsafe void ThrowNativeError(char* pszErrorMsg)
        {
            // Reads a null-terminated UTF-16 message from native memory and raises it as a plain
            // Exception.
            throw new Exception(PtrToString(pszErrorMsg));
        }

        internal static unsafe void SetAssemblyLocation(Assembly pCallingAssembly, CTString* clstrPath)
        {
            // Copies the assembly's file path into the native string.
            SetTString(clstrPath, pCallingAssembly.Location);
        }

        internal static unsafe void SetExceptionText(CTString* cszMessage, Exception pEx)
        {
            // Exception.ToString gives the type name, message, inner exceptions and stack trace,
            // unlike SetExceptionMessage below, which stores only the message.
            SetTString(cszMessage, pEx.ToString());
        }

        internal static unsafe void SetExceptionMessage(CTString* cszMessage, Exception pEx)
        {
            SetTString(cszMessage, pEx.Message);
        }

        /// <summary>
        /// Stores the 8-byte result of DecimalToNative at pVal and returns 13, the same code
        /// GetNativeTypeCode gives to decimal, so the caller learns what kind of value was written.
        /// </summary>
        internal static unsafe ushort WriteDecimal(void* pVal, decimal stDecimal)
        {
            *(long*)pVal = DecimalToNative(stDecimal);
            return 13;
        }

        internal static unsafe string PtrToString(sbyte* pszIn)
        {
            // The sbyte* string constructor reads a null-terminated string in the system ANSI code
            // page.
            return new string(pszIn);
        }

        internal static unsafe string PtrToString(char* pszIn)
        {
            // Reads a null-terminated UTF-16 string.
            return new string(pszIn);
        }

        /// <summary>
        /// Maps a .NET type to a numeric native type code by exact type comparison, so derived
        /// types and enum types do not match the primitive checks and fall through to the later
        /// cases. Codes 1–9, 11–13, 16, 19, 26 and 81 map back to the same type in GetNetType.
        /// Example: typeof(int[]) matches no primitive, IsArray is true, result 4130.
        /// </summary>
        internal static ushort GetNativeTypeCode(Type pNetType, int bCompatibleAnsi16)
        {
            ushort result;
            if (pNetType == typeof(IntPtr)) result = 14;
            else if (pNetType == typeof(int)) result = 8;
            else if (pNetType == typeof(long)) result = 9;
            else if (pNetType == typeof(short)) result = 7;
            else if (pNetType == typeof(sbyte)) result = 6;
            else if (pNetType == typeof(byte)) result = 2;
            else if (pNetType == typeof(ushort)) result = 3;
            else if (pNetType == typeof(uint)) result = 4;
            else if (pNetType == typeof(ulong)) result = 5;
            else if (pNetType == typeof(char)) result = 81;
            else if (pNetType == typeof(float)) result = 11;
            else if (pNetType == typeof(double)) result = 12;
            else if (pNetType == typeof(bool)) result = 1;
            else if (pNetType == typeof(decimal)) result = 13;
            else if (pNetType == typeof(DateTime)) result = 26;
            else if (pNetType == typeof(string))
            {
                // A string gets 19 when bCompatibleAnsi16 is nonzero and 16 otherwise; GetNetType
                // turns both back into string.
                result = (ushort)((bCompatibleAnsi16 != 0) ? 19 : 16);
            }
            else if (pNetType.IsArray) result = 4130;
            else if (pNetType.GetField("m_Instance", BindingFlags.Instance | BindingFlags.NonPublic) != null) result = 37;
            else result = 72;
            return result;
        }

        /// <summary>
        /// Reverse mapping from native code to .NET type. Several codes collapse onto one type (16,
        /// 18, 19, 21, 22, 23 and 110 all give string; 10 and 13 both give decimal), and 0 or any
        /// code not listed gives object.
        /// </summary>
        internal static Type GetNetType(ushort eType)
        {
            switch (eType)
            {
                case 0:
                    return typeof(object);
                case 1:
                    return typeof(bool);
                case 2:
                    return typeof(byte);
                case 3:
                    return typeof(ushort);
                case 4:
                    return typeof(uint);
                case 5:
                    return typeof(ulong);
                case 6:
                    return typeof(sbyte);
                case 7:
                    return typeof(short);
                case 8:
                    return typeof(int);
                case 9:
                    return typeof(long);
                case 10:
                    return typeof(decimal);
                case 11:
                    return typeof(float);
                case 12:
                    return typeof(double);
                case 13:
                    return typeof(decimal);
                case 14:
                    return typeof(ulong);
                case 15:
                    return typeof(IntPtr);
                case 16:
                case 18:
                case 19:
                case 21:
                case 22:
                case 23:
                case 110:
                    return typeof(string);
                case 17:
                case 81:
                    return typeof(char);
                case 24:
                case 25:
                case 26:
                case 128:
                case 129:
                    return typeof(DateTime);
                case 27:
                    return typeof(TimeSpan);
                default:
                    return typeof(object);
            }
        }

        /// <summary>
        /// A null object yields a null type, which is passed through to the overload that takes the
        /// type explicitly.
        /// </summary>
        internal static unsafe ushort ToNativeValue(object pObject, void* pVal, int* pbSpecial, VM.Externe.IVMExterne* vm)
        {
            Type pNetType = pObject?.GetType();
            return ToNativeValue(pObject, pNetType, pVal, pbSpecial, vm);
        }

        [SecuritySafeCritical()]
        internal static unsafe object GetGCHandleTarget(ValueHandle* thisRef)
        {
            // The first 8 bytes of the handle struct hold the GCHandle as a native integer. The
            // explicit conversion is GCHandle.FromIntPtr, which throws InvalidOperationException
            // for a zero value, so reading a freed slot fails instead of reaching another object.
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            return gCHandle.Target;
        }

        [DebuggerStepThrough()]
        [SecurityCritical()]
        internal static unsafe void FreeGCHandle(WrapperHandle* thisRef)
        {
            // Frees the handle stored in the slot and zeroes the slot, so a second free fails at
            // the conversion rather than releasing a handle that has since been reused.
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Free();
            *(long*)thisRef = 0L;
        }

        [SecurityCritical()]
        [DebuggerStepThrough()]
        internal static unsafe void FreeTypeHandle(PointerHandle* thisRef)
        {
            // Same release step for the slot that holds a Type.
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Free();
            *(long*)thisRef = 0L;
        }

        internal static unsafe void ReleaseNetString(WLangage.Runtime.CNetString* t)
        {
            // Treats the string wrapper as a NativeString so its buffer is freed the same way.
            DestroyNativeString((NativeString*)t);
        }

        internal static unsafe void ReleaseDotNetAssembly(CDotNetAssembly* t)
        {
            // A null pointer is ignored; otherwise the contents are destroyed before the 56-byte
            // block itself is freed, since destroying needs the block still valid.
            if (t != null)
            {
                DestroyDotNetAssembly(t);
                delete(t, 56uL);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool IsAssemblyEmpty(CDotNetAssembly* t)
        {
            // Returns false whatever t points to.
            return false;
        }

        /// <summary>
        /// Looks the type up first and returns null without allocating when it is not found.
        /// Otherwise it allocates a 64-byte block and initializes it; if InitDotNetType throws, the
        /// block is freed and the exception rethrown, so a failed initialization leaves no
        /// allocation behind.
        /// </summary>
        internal static unsafe CDotNetType* CreateDotNetType(CDotNetAssembly* t, char* pszTypeName)
        {
            CDotNetType* ptr = null;
            CDotNetType* result;
            Type type = FindType(t, pszTypeName);
            if (type == null)
            {
                return null;
            }
            ptr = (CDotNetType*)@new(64uL);
            try
            {
                result = ((ptr != null) ? InitDotNetType(ptr, type) : null);
            }
            catch
            {
                delete(ptr, 64uL);
                throw;
            }
            return result;
        }

        /// <summary>
        /// Reports the lookup result as 1 or 0 for native callers.
        /// </summary>
        internal static unsafe int HasDotNetType(CDotNetAssembly* t, char* pszTypeName)
        {
            return (FindType(t, pszTypeName) != null) ? 1 : 0;
        }

        [SecuritySafeCritical()]
        internal static unsafe Module[] GetModuleArray(SessionHandle* thisRef)
        {
            // Returns the Module array currently held by the slot's handle; the cast throws if the
            // handle holds a different kind of object.
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            return (Module[])gCHandle.Target;
        }

        [SecuritySafeCritical()]
        internal static unsafe Module[] GetModuleArrayCopy(SessionHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            return (Module[])gCHandle.Target;
        }

        [DebuggerStepThrough()]
        [SecurityCritical()]
        internal static unsafe SessionHandle* SetModuleArray(SessionHandle* result, Module[] value)
        {
            // Changes only the target of the existing handle; the handle value in the slot stays
            // the same, so the slot must already hold a handle from an Alloc call. The same struct
            // pointer is returned to the caller.
            IntPtr target = new IntPtr(*(long*)result);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Target = value;
            return result;
        }

        [SecurityCritical()]
        [DebuggerStepThrough()]
        internal static unsafe void FreeModuleArray(SessionHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Free();
            *(long*)thisRef = 0L;
        }

        [SecuritySafeCritical()]
        internal static unsafe Assembly GetAssemblyHandle(TokenHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            // Returns the Assembly held by the handle; a handle that was allocated but never set
            // gives null.
            return (Assembly)gCHandle.Target;
        }

        [SecuritySafeCritical()]
        internal static unsafe Assembly GetAssemblyTarget(TokenHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            return (Assembly)gCHandle.Target;
        }

        [DebuggerStepThrough()]
        [SecurityCritical()]
        internal static unsafe TokenHandle* SetAssemblyHandle(TokenHandle* result, Assembly value)
        {
            // Points the existing handle at the assembly; the slot itself is not rewritten.
            IntPtr target = new IntPtr(*(long*)result);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Target = value;
            return result;
        }

        [DebuggerStepThrough()]
        [SecurityCritical()]
        internal static unsafe void FreeAssemblyHandle(TokenHandle* thisRef)
        {
            // Releases the handle and zeroes the slot so the struct no longer refers to it.
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Free();
            *(long*)thisRef = 0L;
        }

        [DebuggerStepThrough()]
        [SecuritySafeCritical()]
        internal static unsafe TokenHandle* AllocAssemblyHandle(TokenHandle* result)
        {
            // GCHandle.Alloc(null) creates a normal handle with no target yet. The handle value,
            // not the object, is stored in the native struct, and a normal handle keeps whatever
            // target is set later alive until the matching Free call.
            IntPtr value = (IntPtr)GCHandle.Alloc(null);
            *(long*)result = (long)value.ToPointer();
            return result;
        }

        internal static unsafe void ReleaseDotNetConstructor(CDotNetConstructor* t)
        {
            if (t != null)
            {
                DestroyDotNetConstructor(t);
                // The constructor object is 32 bytes, the same size used when it was allocated.
                delete(t, 32uL);
            }
        }

        [SecuritySafeCritical()]
        internal static unsafe ConstructorInfo GetConstructorInfo(ScopeHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            // Returns the ConstructorInfo held by the handle.
            return (ConstructorInfo)gCHandle.Target;
        }

        [DebuggerStepThrough()]
        [SecurityCritical()]
        internal static unsafe ScopeHandle* SetConstructorInfo(ScopeHandle* result, ConstructorInfo value)
        {
            // Stores the ConstructorInfo in a handle made earlier by AllocConstructorHandle.
            IntPtr target = new IntPtr(*(long*)result);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Target = value;
            return result;
        }

        [SecurityCritical()]
        [DebuggerStepThrough()]
        internal static unsafe void FreeConstructorHandle(ScopeHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Free();
            *(long*)thisRef = 0L;
        }

        [DebuggerStepThrough()]
        [SecuritySafeCritical()]
        internal static unsafe ScopeHandle* AllocConstructorHandle(ScopeHandle* result)
        {
            // Creates the empty handle that SetConstructorInfo fills in later.
            IntPtr value = (IntPtr)GCHandle.Alloc(null);
            *(long*)result = (long)value.ToPointer();
            return result;
        }

        internal static unsafe uint GetExecutionVersion(CDotNetExecution* t)
        {
            // Returns 5 whatever t points to; the two methods below also return fixed values.
            return 5u;
        }

        internal static unsafe uint GetExecutionKind(CDotNetExecution* t)
        {
            return 3u;
        }

        internal static unsafe int GetExecutionLevel(CDotNetExecution* t)
        {
            return 20;
        }

        internal static unsafe int CompareInstances(CDotNetExecution* t, IDotNetInstance* piObj1, IDotNetInstance* piObj2)
        {
            // Treats the interface pointers as the class pointers behind them and forwards to the
            // comparison routine.
            return CompareInstanceValues((CDotNetInstance*)piObj1, (CDotNetInstance*)piObj2);
        }

        internal static unsafe IDotNetInstance* ApplyFirstOperator(CDotNetExecution* t, IDotNetInstance* piObj1, IDotNetInstance* piObj2, STOperationDotNet* pstOperation)
        {
            // The three binary-operator entry points differ only in which Compute routine they
            // forward to; each treats both operands as CDotNetInstance.
            return (IDotNetInstance*)ComputeFirstOperator((CDotNetInstance*)piObj1, (CDotNetInstance*)piObj2, pstOperation);
        }

        internal static unsafe IDotNetInstance* ApplySecondOperator(CDotNetExecution* t, IDotNetInstance* piObj1, IDotNetInstance* piObj2, STOperationDotNet* pstOperation)
        {
            return (IDotNetInstance*)ComputeSecondOperator((CDotNetInstance*)piObj1, (CDotNetInstance*)piObj2, pstOperation);
        }

        internal static unsafe IDotNetInstance* ApplyThirdOperator(CDotNetExecution* t, IDotNetInstance* piObj1, IDotNetInstance* piObj2, STOperationDotNet* pstOperation)
        {
            return (IDotNetInstance*)ComputeThirdOperator((CDotNetInstance*)piObj1, (CDotNetInstance*)piObj2, pstOperation);
        }

        internal static unsafe IDotNetInstance* ApplyUnaryOperator(CDotNetExecution* t, IDotNetInstance* piObj, STOperationDotNet* pstOperation)
        {
            // Single-operand form of the same forwarding.
            return (IDotNetInstance*)ComputeUnaryOperator((CDotNetInstance*)piObj, pstOperation);
        }

        internal static unsafe int GetIntegerValue(CDotNetExecution* t, IDotNetInstance* piObjet, int* nValeur, STOperationDotNet* pstOperation)
        {
            // The integer result is written through nValeur; the int returned comes straight from
            // ComputeIntegerValue.
            return ComputeIntegerValue((CDotNetInstance*)piObjet, nValeur, pstOperation);
        }

        internal static unsafe void ReleaseDotNetField(CDotNetField* t)
        {
            if (t != null)
            {
                // Destroys the field object, then frees its 40-byte block.
                DestroyDotNetField(t);
                delete(t, 40uL);
            }
        }

        [SecuritySafeCritical()]
        internal static unsafe FieldInfo GetFieldInfo(TraceHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            // Returns the FieldInfo held by the handle.
            return (FieldInfo)gCHandle.Target;
        }

        [DebuggerStepThrough()]
        [SecurityCritical()]
        internal static unsafe TraceHandle* SetFieldInfo(TraceHandle* result, FieldInfo value)
        {
            IntPtr target = new IntPtr(*(long*)result);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Target = value;
            return result;
        }

        [DebuggerStepThrough()]
        [SecurityCritical()]
        internal static unsafe void FreeFieldHandle(TraceHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Free();
            *(long*)thisRef = 0L;
        }

        [DebuggerStepThrough()]
        [SecuritySafeCritical()]
        internal static unsafe TraceHandle* AllocFieldHandle(TraceHandle* result)
        {
            // Creates the empty handle that SetFieldInfo fills in later.
            IntPtr value = (IntPtr)GCHandle.Alloc(null);
            *(long*)result = (long)value.ToPointer();
            return result;
        }

        internal static unsafe void ReleaseEntryArray(EntryBufferArray* t)
        {
            // The entry array is handled as a CTableauDeBuffer, so each buffer and then the
            // pointer array are freed.
            DestroyBufferArray((CTableauDeBuffer*)t);
        }

        internal static unsafe void ReleaseAssemblyInfoArray(AssemblyInfoBufferArray* t)
        {
            DestroyBufferArray((CTableauDeBuffer*)t);
        }

        internal static unsafe void ReleaseStringFormat(CTStringFormat* t)
        {
            // Treats the format string as a CTString and frees its buffer.
            DestroyTString((CTString*)t);
        }

        internal static unsafe int FindAssemblies(CDotNetFinder* t, char* pszDir)
        {
            // Converts the directory to a managed string and scans it with flags false and true;
            // the method returns 1 whatever the scan finds.
            ScanDirectory(t, PtrToString(pszDir), false, true);
            return 1;
        }

        /// <summary>
        /// Builds a native instance wrapping an enum value: the boxed value is made first, then a
        /// 64-byte type block and a 40-byte instance block are allocated and initialized in that
        /// order, each freed again if its own initialization throws. Returns null if either
        /// initialization gives null.
        /// </summary>
        internal static unsafe CDotNetInstance* CreateEnumInstance(int nValeur, Type pclNetType, STOperationDotNet* pstOperation)
        {
            CDotNetInstance* ptr = null;
            CDotNetInstance* instance;
            CDotNetType* ptrType = null;
            CDotNetType* result;
            // Enum.ToObject throws ArgumentException when pclNetType is not an enum, and it does
            // not check that nValeur names a member, so 2 gives a boxed value of 2 even if no
            // member has that value.
            object obj = Enum.ToObject(pclNetType, nValeur);
            ptrType = (CDotNetType*)@new(64uL);
            try
            {
                result = ((ptrType != null) ? InitDotNetType(ptrType, pclNetType) : null);
            }
            catch
            {
                delete(ptrType, 64uL);
                throw;
            }
            if (result == null)
            {
                return null;
            }
            ptr = (CDotNetInstance*)@new(40uL);
            try
            {
                instance = ((ptr != null) ? InitDotNetInstance(ptr, result) : null);
            }
            catch
            {
                delete(ptr, 40uL);
                throw;
            }
            if (instance == null)
            {
                return null;
            }
            // The boxed enum value is attached only after the instance is fully initialized.
            SetInstanceObject(instance, obj);
            return instance;
        }

        [SecurityCritical()]
        [DebuggerStepThrough()]
        internal static unsafe ValueHandle* SetValueTarget(ValueHandle* result, object value)
        {
            // Points the handle at any managed object, which keeps it alive until FreeValueHandle.
            IntPtr target = new IntPtr(*(long*)result);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Target = value;
            return result;
        }

        [SecurityCritical()]
        [DebuggerStepThrough()]
        internal static unsafe void FreeValueHandle(ValueHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Free();
            *(long*)thisRef = 0L;
        }

        [SecuritySafeCritical()]
        [DebuggerStepThrough()]
        internal static unsafe ValueHandle* AllocValueHandle(ValueHandle* result)
        {
            // Creates the empty handle that SetValueTarget fills in later.
            IntPtr value = (IntPtr)GCHandle.Alloc(null);
            *(long*)result = (long)value.ToPointer();
            return result;
        }

        internal static unsafe IDotNetAssembly* LoadAssembly(CDotNetLoader* t, char* pszFileName, CXError* pclErreur)
        {
            // Clears the error first so that after the call pclErreur holds only text from this
            // load; the two methods below follow the same order with their own core routine.
            ClearError(pclErreur);
            return (IDotNetAssembly*)LoadAssemblyCore(t, pszFileName, pclErreur);
        }

        internal static unsafe IDotNetAssembly* LoadAssemblyFrom(CDotNetLoader* t, char* pszFileName, CXError* pclErreur)
        {
            ClearError(pclErreur);
            return (IDotNetAssembly*)LoadAssemblyFromCore(t, pszFileName, pclErreur);
        }

        internal static unsafe IDotNetAssembly* LoadAssemblyFile(CDotNetLoader* t, char* pszFileName, CXError* pclErreur)
        {
            ClearError(pclErreur);
            return (IDotNetAssembly*)LoadAssemblyFileCore(t, pszFileName, pclErreur);
        }

        internal static unsafe int CheckAssemblyPath(CDotNetLoader* t, char* pszFullPath)
        {
            // Returns 0 whatever path is given.
            return 0;
        }

        internal static unsafe IDotNetAssembly* FindLoadedAssembly(CDotNetLoader* t, char* pszFileName)
        {
            // Returns null whatever name is given.
            return null;
        }

        [SecuritySafeCritical()]
        internal static unsafe Type GetTypeTarget(PointerHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            // Returns the Type held by the handle.
            return (Type)gCHandle.Target;
        }

        internal static unsafe void ReleaseLoaderArray(LoaderBufferArray* t)
        {
            // The four array releases below all go through DestroyBufferArray, so each frees its
            // buffers and then its pointer array.
            DestroyBufferArray((CTableauDeBuffer*)t);
        }

        internal static unsafe void ReleasePathArray(PathBufferArray* t)
        {
            DestroyBufferArray((CTableauDeBuffer*)t);
        }

        internal static unsafe void ReleaseAssemblyArray(AssemblyBufferArray* t)
        {
            DestroyBufferArray((CTableauDeBuffer*)t);
        }

        internal static unsafe void ReleaseAssemblyNameArray(AssemblyNameBufferArray* t)
        {
            DestroyBufferArray((CTableauDeBuffer*)t);
        }

        internal static unsafe void ReleaseDotNetMethod(CDotNetMethod* t)
        {
            if (t != null)
            {
                // Destroys the method object, then frees its 56-byte block.
                DestroyDotNetMethod(t);
                delete(t, 56uL);
            }
        }

        /// <summary>
        /// Wraps a managed exception as a native instance: a 40-byte instance block is allocated,
        /// then a 64-byte type block for the exception's runtime type. The inner catch frees the
        /// type block if its initialization throws, and the outer catch frees the instance block
        /// for any failure in between, so an error leaves neither block allocated.
        /// </summary>
        internal static unsafe IDotNetInstance* CreateExceptionInstance(Exception pException)
        {
            CDotNetType* ptr = null;
            CDotNetInstance* result;
            CDotNetInstance* ptrInstance = (CDotNetInstance*)@new(40uL);
            try
            {
                CDotNetType* pclType;
                if (ptrInstance == null)
                {
                    result = null;
                }
                else
                {
                    ptr = (CDotNetType*)@new(64uL);
                    try
                    {
                        pclType = ((ptr != null) ? InitDotNetType(ptr, pException.GetType()) : null);
                    }
                    catch
                    {
                        delete(ptr, 64uL);
                        throw;
                    }
                    result = InitDotNetInstance(ptrInstance, pclType);
                }
            }
            catch
            {
                delete(ptrInstance, 40uL);
                throw;
            }
            // The exception object is attached after both blocks are initialized.
            SetInstanceObject(result, pException);
            return (IDotNetInstance*)result;
        }

        [SecuritySafeCritical()]
        internal static unsafe Exception GetExceptionTarget(ExecutionHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            // Returns the Exception held by the handle.
            return (Exception)gCHandle.Target;
        }

        [SecuritySafeCritical()]
        internal static unsafe Exception GetExceptionTargetCopy(ExecutionHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            return (Exception)gCHandle.Target;
        }

        [SecurityCritical()]
        [DebuggerStepThrough()]
        internal static unsafe ExecutionHandle* SetExceptionTarget(ExecutionHandle* result, Exception value)
        {
            // Stores the exception in a handle made earlier by AllocExceptionHandle.
            IntPtr target = new IntPtr(*(long*)result);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Target = value;
            return result;
        }

        [DebuggerStepThrough()]
        [SecurityCritical()]
        internal static unsafe void FreeExceptionHandle(ExecutionHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Free();
            *(long*)thisRef = 0L;
        }

        [DebuggerStepThrough()]
        [SecuritySafeCritical()]
        internal static unsafe ExecutionHandle* AllocExceptionHandle(ExecutionHandle* result)
        {
            // Creates the empty handle that SetExceptionTarget fills in later.
            IntPtr value = (IntPtr)GCHandle.Alloc(null);
            *(long*)result = (long)value.ToPointer();
            return result;
        }

        [SecuritySafeCritical()]
        internal static unsafe MethodInfo GetMethodInfo(BufferHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            // Returns the MethodInfo held by the handle.
            return (MethodInfo)gCHandle.Target;
        }

        [SecuritySafeCritical()]
        internal static unsafe MethodInfo GetMethodInfoCopy(BufferHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            return (MethodInfo)gCHandle.Target;
        }

        [SecurityCritical()]
        [DebuggerStepThrough()]
        internal static unsafe BufferHandle* SetMethodInfo(BufferHandle* result, MethodInfo value)
        {
            // Stores the MethodInfo in a handle made earlier by AllocMethodHandle.
            IntPtr target = new IntPtr(*(long*)result);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Target = value;
            return result;
        }

        [SecurityCritical()]
        [DebuggerStepThrough()]
        internal static unsafe void FreeMethodHandle(BufferHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Free();
            *(long*)thisRef = 0L;
        }

        [DebuggerStepThrough()]
        [SecuritySafeCritical()]
        internal static unsafe BufferHandle* AllocMethodHandle(BufferHandle* result)
        {
            // Creates the empty handle that SetMethodInfo fills in later.
            IntPtr value = (IntPtr)GCHandle.Alloc(null);
            *(long*)result = (long)value.ToPointer();
            return result;
        }

        internal static unsafe void ReleaseDotNetModule(CDotNetModule* t)
        {
            if (t != null)
            {
                // Destroys the module object, then frees its 24-byte block.
                DestroyDotNetModule(t);
                delete(t, 24uL);
            }
        }

        [SecuritySafeCritical()]
        internal static unsafe Module GetModuleTarget(ReferenceHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            // Returns the Module held by the handle.
            return (Module)gCHandle.Target;
        }

        [SecurityCritical()]
        [DebuggerStepThrough()]
        internal static unsafe ReferenceHandle* SetModuleTarget(ReferenceHandle* result, Module value)
        {
            IntPtr target = new IntPtr(*(long*)result);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Target = value;
            return result;
        }

        [DebuggerStepThrough()]
        [SecurityCritical()]
        internal static unsafe void FreeModuleHandle(ReferenceHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Free();
            *(long*)thisRef = 0L;
        }

        [SecuritySafeCritical()]
        [DebuggerStepThrough()]
        internal static unsafe ReferenceHandle* AllocModuleHandle(ReferenceHandle* result)
        {
            // Creates the empty handle that SetModuleTarget fills in later.
            IntPtr value = (IntPtr)GCHandle.Alloc(null);
            *(long*)result = (long)value.ToPointer();
            return result;
        }

        internal static unsafe void ReleaseDotNetParameter(CDotNetParameter* t)
        {
            if (t != null)
            {
                // Destroys the parameter object, then frees its 40-byte block.
                DestroyDotNetParameter(t);
                delete(t, 40uL);
            }
        }

        [SecuritySafeCritical()]
        internal static unsafe ParameterInfo GetParameterInfo(CursorHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            // Returns the ParameterInfo held by the handle.
            return (ParameterInfo)gCHandle.Target;
        }

        [SecurityCritical()]
        [DebuggerStepThrough()]
        internal static unsafe CursorHandle* SetParameterInfo(CursorHandle* result, ParameterInfo value)
        {
            IntPtr target = new IntPtr(*(long*)result);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Target = value;
            return result;
        }

        [DebuggerStepThrough()]
        [SecurityCritical()]
        internal static unsafe void FreeParameterHandle(CursorHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Free();
            *(long*)thisRef = 0L;
        }

        [SecuritySafeCritical()]
        [DebuggerStepThrough()]
        internal static unsafe CursorHandle* AllocParameterHandle(CursorHandle* result)
        {
            // Creates the empty handle that SetParameterInfo fills in later.
            IntPtr value = (IntPtr)GCHandle.Alloc(null);
            *(long*)result = (long)value.ToPointer();
            return result;
        }

        internal static unsafe void ReleaseDotNetProperty(CDotNetProperty* t)
        {
            if (t != null)
            {
                // Destroys the property object, then frees its 40-byte block.
                DestroyDotNetProperty(t);
                delete(t, 40uL);
            }
        }

        [SecuritySafeCritical()]
        internal static unsafe PropertyInfo GetPropertyInfo(ListHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            // Returns the PropertyInfo held by the handle.
            return (PropertyInfo)gCHandle.Target;
        }

        [SecurityCritical()]
        [DebuggerStepThrough()]
        internal static unsafe ListHandle* SetPropertyInfo(ListHandle* result, PropertyInfo value)
        {
            IntPtr target = new IntPtr(*(long*)result);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Target = value;
            return result;
        }

        [SecurityCritical()]
        [DebuggerStepThrough()]
        internal static unsafe void FreePropertyHandle(ListHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Free();
            *(long*)thisRef = 0L;
        }

        [SecuritySafeCritical()]
        [DebuggerStepThrough()]
        internal static unsafe ListHandle* AllocPropertyHandle(ListHandle* result)
        {
            // Creates the empty handle that SetPropertyInfo fills in later.
            IntPtr value = (IntPtr)GCHandle.Alloc(null);
            *(long*)result = (long)value.ToPointer();
            return result;
        }

        /// <summary>
        /// Does nothing with t.
        /// </summary>
        internal static unsafe void NoOpStream(CDotNetStream* t)
        {
        }

        internal static unsafe IXStream.eACCESS GetStreamAccess(CDotNetStream* t)
        {
            return (IXStream.eACCESS)int.MinValue;
        }

        internal static SeekOrigin ToSeekOrigin(IXStream.eSEEK eMethod)
        {
            // Maps BEGIN to Begin, CURRENT to Current and END to End; any other value also gives
            // Begin.
            return (eMethod != IXStream.eSEEK.BEGIN) ? ((eMethod == IXStream.eSEEK.CURRENT) ? SeekOrigin.Current : ((eMethod == IXStream.eSEEK.END) ? SeekOrigin.End : SeekOrigin.Begin)) : SeekOrigin.Begin;
        }

        [SecuritySafeCritical()]
        internal static unsafe Stream GetStreamTarget(FrameHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            // Returns the Stream held by the handle.
            return (Stream)gCHandle.Target;
        }

        [DebuggerStepThrough()]
        [SecurityCritical()]
        internal static unsafe FrameHandle* SetStreamTarget(FrameHandle* result, Stream value)
        {
            IntPtr target = new IntPtr(*(long*)result);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Target = value;
            return result;
        }

        [DebuggerStepThrough()]
        [SecurityCritical()]
        internal static unsafe void FreeStreamHandle(FrameHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Free();
            *(long*)thisRef = 0L;
        }

        [SecuritySafeCritical()]
        [DebuggerStepThrough()]
        internal static unsafe FrameHandle* AllocStreamHandle(FrameHandle* result)
        {
            // Creates the empty handle that SetStreamTarget fills in later.
            IntPtr value = (IntPtr)GCHandle.Alloc(null);
            *(long*)result = (long)value.ToPointer();
            return result;
        }

        /// <summary>
        /// Converts nNbParamPile values from the stack to the constructor's parameter types, then
        /// invokes it. Exceptions thrown inside the constructor reach the caller wrapped in
        /// TargetInvocationException.
        /// </summary>
        internal static unsafe object InvokeConstructor(CDotNetType* t, ConstructorInfo pclConstructorInfo, CSLevel* pclPile, int nNbParamPile, STOperationDotNet* pstOperation)
        {
            ParameterInfo[] parameters = pclConstructorInfo.GetParameters();
            object[] array = ConvertArguments(pclPile, nNbParamPile, parameters, pstOperation);
            // A null argument array counts as failure only when arguments were expected; with zero
            // arguments a null array is passed to Invoke, which accepts it for a parameterless
            // constructor.
            if (nNbParamPile > 0 && array == null)
            {
                return null;
            }
            return pclConstructorInfo.Invoke(array);
        }

        internal static unsafe object InvokeConstructor(CDotNetType* t, CSLevel* pclPile, int nNbParamPile, STOperationDotNet* pstOperation)
        {
            // Picks a constructor that fits the stack arguments; when none fits, null is returned
            // and nothing is invoked.
            ConstructorInfo pclConstructorInfo = FindConstructor(t, pclPile, nNbParamPile, pstOperation);
            if (pclConstructorInfo == null)
            {
                return null;
            }
            return InvokeConstructor(t, pclConstructorInfo, pclPile, nNbParamPile, pstOperation);
        }

        [SecuritySafeCritical()]
        internal static unsafe MethodInfo[] GetMethodInfoArray(WrapperHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            // Returns the MethodInfo array held by the handle.
            return (MethodInfo[])gCHandle.Target;
        }

        [SecurityCritical()]
        [DebuggerStepThrough()]
        internal static unsafe WrapperHandle* SetMethodInfoArray(WrapperHandle* result, MethodInfo[] value)
        {
            // Stores the array in the existing handle; the slot value is unchanged.
            IntPtr target = new IntPtr(*(long*)result);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Target = value;
            return result;
        }

        [SecuritySafeCritical()]
        internal static unsafe Type GetTypeHandleTarget(PointerHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            return (Type)gCHandle.Target;
        }

        [SecuritySafeCritical()]
        internal static unsafe ConstructorInfo GetConstructorHandleTarget(ScopeHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            return (ConstructorInfo)gCHandle.Target;
        }

        internal static void OnProcessExit(object A_0, EventArgs A_1)
        {
            // Matches the EventHandler signature and hands process exit to the runtime's Terminate
            // call.
            WLangage.Runtime.Environment.Terminate();
        }

        [DebuggerStepThrough()]
        [SecurityCritical()]
        internal static unsafe ValueType GetCachedValueType()
        {
            // Only a non-null cachedHandle is turned into a GCHandle; otherwise null is returned.
            if (cachedHandle != null)
            {
                IntPtr target = new IntPtr(cachedHandle);
                return (ValueType)GCHandle.FromIntPtr(target);
            }
            return null;
        }

        [SecurityCritical()]
        [DebuggerStepThrough()]
        internal static unsafe void SetCachedValue(object value)
        {
            // Clears the old pointer before the new value is stored.
            cachedHandle = null;
            StoreCachedValue(value);
        }

        [DebuggerStepThrough()]
        [SecurityCritical()]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool IsInitialized()
        {
            // Initialized means a cached object currently exists.
            return GetCachedValue() != null;
        }

        [DebuggerStepThrough()]
        [SecurityCritical()]
        internal static void EnsureInitialized()
        {
            // The first caller creates a new lock object and starts the count from zero; every
            // caller then adds one. Example: two calls leave initCount at 2, and two
            // ReleaseInitialization calls bring it back to 0 and clear the object.
            if (!IsInitialized())
            {
                SetCachedValue(new object());
                initCount = 0;
            }
            initCount = initCount + 1;
        }

        [SecurityCritical()]
        [DebuggerStepThrough()]
        internal static void ReleaseInitialization()
        {
            // The cached object is cleared only when the last holder releases, that is when the
            // count reaches exactly 0.
            initCount = initCount + -1;
            if (initCount == 0)
            {
                ClearCachedValue();
            }
        }

        [DebuggerStepThrough()]
        [SecurityCritical()]
        internal static void EnterInitLock()
        {
            // Uses the cached object as the monitor, so the lock exists only between
            // EnsureInitialized and the final ReleaseInitialization. ExitInitLock must run on the
            // same thread; Monitor.Exit throws SynchronizationLockException otherwise.
            Monitor.Enter(GetCachedValue());
        }

        [SecurityCritical()]
        [DebuggerStepThrough()]
        internal static void ExitInitLock()
        {
            Monitor.Exit(GetCachedValue());
        }

        [DebuggerStepThrough()]
        [SecurityCritical()]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool TryEnterInitLock()
        {
            // Takes the lock only when an object exists; the result tells the caller whether it
            // now holds the lock and so must release it.
            bool result = false;
            if (IsInitialized())
            {
                EnterInitLock();
                result = true;
            }
            return result;
        }

        [SecurityCritical()]
        [DebuggerStepThrough()]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool TryExitInitLock()
        {
            // Releases only when an object exists, returning whether it did.
            bool result = false;
            if (IsInitialized())
            {
                ExitInitLock();
                result = true;
            }
            return result;
        }

        [SecurityCritical()]
        [DebuggerStepThrough()]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool BeginInitialization()
        {
            // Always adds a reference, then reports whether the lock object exists.
            EnsureInitialized();
            return IsInitialized();
        }

        [SecurityCritical()]
        [DebuggerStepThrough()]
        internal static void EndInitialization()
        {
            // Gives back the reference taken by BeginInitialization.
            ReleaseInitialization();
        }

        [DebuggerStepThrough()]
        [SecurityCritical()]
        internal static unsafe int _initatexit_m()
        {
            // Sets up an empty exit list: 256 bytes of unmanaged memory hold 32 pointer entries of
            // 8 bytes, and begin equals end because nothing is registered yet. The start is stored
            // in encoded form. Returns 1 when set up and 0 when BeginInitialization reports no
            // lock object.
            int result = 0;
            if (BeginInitialization())
            {
                System.IntPtr intPtr = Marshal.AllocHGlobal(256);
                onExitBegin = (delegate*<void>*)Module1.EncodePointer((void*)intPtr);
                onExitEnd = onExitBegin;
                exitListSize = 32uL;
                result = 1;
            }
            return result;
        }

        [DebuggerStepThrough()]
        [SecurityCritical()]
        internal static unsafe int _initatexit_app_domain()
        {
            // Same setup for the per-app-domain list, except that it returns 1 whether or not the
            // setup ran.
            if (BeginInitialization())
            {
                System.IntPtr intPtr = Marshal.AllocHGlobal(256);
                __onexitbegin_app_domain = (delegate*<void>*)Module1.EncodePointer((void*)intPtr);
                __onexitend_app_domain = __onexitbegin_app_domain;
                __exit_list_size_app_domain = 32uL;
            }
            return 1;
        }

        internal static void ThrowNestedLoadError(Exception innerException, Exception nestedException)
        {
            // Raised when cleanup after a failed load throws too; it carries both the original and
            // the cleanup exception.
            throw new ModuleLoadExceptionHandlerException(ModuleLoadException.Nested, innerException, nestedException);
        }

        internal static void ThrowModuleLoadError(string errorMessage)
        {
            // Reports a load failure with the given message.
            throw new ModuleLoadException(errorMessage);
        }

        internal static void ThrowModuleLoadError(string errorMessage, Exception innerException)
        {
            // Same, keeping the exception that caused the failure as the inner exception.
            throw new ModuleLoadException(errorMessage, innerException);
        }

        internal static void RegisterUnloadHandler(EventHandler handler)
        {
            // Adds the handler to the module uninitializer's list.
            ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool __scrt_is_safe_for_managed_code()
        {
            // Returns false when __scrt_native_dllmain_reason is 0 or 1 and true for any other
            // value.
            return __scrt_native_dllmain_reason switch
            {
                0u => false,
                1u => false,
                _ => true,
            };
        }

        [SecuritySafeCritical()]
        internal static unsafe int KeepObjectAlive(void* cookie)
        {
            GC.KeepAlive(int.MaxValue);
            // Returns 0 whatever cookie is passed.
            return 0;
        }

        [SecuritySafeCritical()]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool ShouldRunShutdown()
        {
            // True in two cases: the default domain is loaded and no exit callback is pending, or
            // native startup is needed, vtables are not initialized and the native startup state
            // is still uninitialized.
            return (IsDefaultDomainLoaded() && !exitCallbackPending) || (IsNativeStartupNeeded() && !vtablesInitialized && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool IsShutdownFlagSet()
        {
            return shutdownFlag;
        }

        internal static void ResetUnloadRegistration()
        {
            // The Reset methods below each return one flag or progress marker to its starting
            // value.
            unloadRegistered = 0;
        }

        internal static void ResetUnloadStarted()
        {
            unloadStarted = 0;
        }

        internal static void ResetExitRegistered()
        {
            exitRegistered = false;
        }

        internal static void ResetInitProgress()
        {
            initProgress = Progress.None;
        }

        internal static void ResetLoadProgress()
        {
            loadProgress = Progress.None;
        }

        internal static void ResetShutdownProgress()
        {
            shutdownProgress = Progress.None;
        }

        internal static void ResetUnloadProgress()
        {
            unloadProgress = Progress.None;
        }

        [SecuritySafeCritical()]
        internal static unsafe void FailAppDomainInit(b.LanguageSupport* _This)
        {
            // Stores the stage text in the error slot before the step runs; LoadLanguageSupport's
            // catch reports whatever text the slot holds when an exception escapes.
            SetErrorMessage((MarkerHandle*)_This, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
            InitializeDefaultDomain();
        }

        [DebuggerStepThrough()]
        [SecurityCritical()]
        internal static unsafe void FailUnloadRegistration(b.LanguageSupport* _This)
        {
            // Stage text is set first, then OnUnloadEvent is registered with the module
            // uninitializer.
            SetErrorMessage((MarkerHandle*)_This, "The C++ module failed to load during registration for the unload events.\n");
            RegisterUnloadHandler(OnUnloadEvent);
        }

        [SecurityCritical()]
        internal static void RunAppExitCallback()
        {
            _app_exit_callback();
        }

        [SecurityCritical()]
        internal static unsafe int RunExitCallbacks(void* cookie)
        {
            // Runs the exit callback and clears the pending flag; native cleanup through _cexit
            // and the reset of the startup state happen only when native startup had completed,
            // and vtablesInitialized is cleared in either case.
            _exit_callback();
            exitCallbackPending = false;
            if (nativeStartupDone)
            {
                _cexit();
                __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
                nativeStartupDone = false;
            }
            vtablesInitialized = false;
            return 0;
        }

        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [SecurityCritical()]
        [PrePrepareMethod()]
        internal static void OnUnloadEvent(object A_0, EventArgs A_1)
        {
            // Does nothing unless unload handling is registered, and Interlocked.Exchange lets
            // only the first caller through, so repeated unload events run this once.
            if ((unloadRegistered != 0) && (Interlocked.Exchange(ref unloadStarted, 1) == 0))
            {
                // The decrement result is taken before the app exit callback runs. Example:
                // appDomainCount 2 becomes 1, so only the callback runs; 1 becomes 0, so the final
                // shutdown follows the callback.
                bool flag = Interlocked.Decrement(ref appDomainCount) == 0;
                RunAppExitCallback();
                if (flag)
                {
                    RunFinalShutdown();
                }
            }
        }

        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [SecurityCritical()]
        [DebuggerStepThrough()]
        internal static unsafe void HandleUnloadFailure(b.LanguageSupport* _This, Exception innerException)
        {
            // Undoes the domain count taken by a failed load, using the same
            // callback-then-last-domain order as OnUnloadEvent.
            try
            {
                bool flag = Interlocked.Decrement(ref appDomainCount) == 0;
                RunAppExitCallback();
                if (flag)
                {
                    RunFinalShutdown();
                }
            }
            catch (Exception nestedException)
            {
                // If this cleanup itself throws, the original failure and the cleanup failure are
                // raised together.
                ThrowNestedLoadError(innerException, nestedException);
            }
        }

        [SecurityCritical()]
        internal static unsafe b.LanguageSupport* AllocLanguageSupportHandle(b.LanguageSupport* _This)
        {
            // The first 8 bytes of the LanguageSupport struct serve as the error-message slot, so
            // it gets its handle before any stage text is stored.
            AllocErrorMessageHandle((MarkerHandle*)_This);
            return _This;
        }

        [SecurityCritical()]
        internal static unsafe void FreeLanguageSupportHandle(b.LanguageSupport* _This)
        {
            // Releases the error-message handle and zeroes the slot.
            FreeErrorMessageHandle((MarkerHandle*)_This);
        }

        [DebuggerStepThrough()]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [SecurityCritical()]
        internal static unsafe void LoadLanguageSupport(b.LanguageSupport* _This)
        {
            // Stores a general failure message, counts this app domain, then runs the core setup.
            // The flag records whether the count was taken, so the catch undoes it only in that
            // case before raising ModuleLoadException with the latest stage text and the original
            // exception.
            bool flag = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                SetErrorMessage((MarkerHandle*)_This, "The C++ module failed to load.\n");
                RuntimeHelpers.PrepareConstrainedRegions();
                try
                {
                }
                finally
                {
                    // The increment sits in the finally of an empty try inside a constrained
                    // region, where a thread abort does not split the increment from setting the
                    // flag.
                    Interlocked.Increment(ref appDomainCount);
                    flag = true;
                }
                InitializeLanguageSupportCore(_This);
            }
            catch (Exception nestedException)
            {
                // Cleanup runs only if the count was taken; HandleUnloadFailure decrements it
                // again.
                if (flag)
                {
                    HandleUnloadFailure(_This, nestedException);
                }
                // The message is read from the slot, so it names the last stage that stored text
                // before the failure.
                ThrowModuleLoadError(GetErrorMessage((MarkerHandle*)_This), nestedException);
            }
        }

        [SecuritySafeCritical()]
        internal static unsafe string GetErrorMessage(MarkerHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            // Returns the stage text held by the handle.
            return (string)gCHandle.Target;
        }

        [SecurityCritical()]
        [DebuggerStepThrough()]
        internal static unsafe MarkerHandle* SetErrorMessage(MarkerHandle* result, string value)
        {
            // Replaces the text held by the existing handle.
            IntPtr target = new IntPtr(*(long*)result);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Target = value;
            return result;
        }

        [DebuggerStepThrough()]
        [SecurityCritical()]
        internal static unsafe void FreeErrorMessageHandle(MarkerHandle* thisRef)
        {
            IntPtr target = new IntPtr(*(long*)thisRef);
            GCHandle gCHandle = (GCHandle)target;
            gCHandle.Free();
            *(long*)thisRef = 0L;
        }

        [SecuritySafeCritical()]
        [DebuggerStepThrough()]
        internal static unsafe MarkerHandle* AllocErrorMessageHandle(MarkerHandle* result)
        {
            // Creates the empty handle that SetErrorMessage fills in later.
            IntPtr value = (IntPtr)GCHandle.Alloc(null);
            *(long*)result = (long)value.ToPointer();
            return result;
        }

        [DebuggerStepThrough()]
        internal static ModuleHandle GetThisModuleHandle()
        {
            // The handle of the module that defines b.ThisModule, used for the token lookup below.
            return typeof(b.ThisModule).Module.ModuleHandle;
        }

        [DebuggerStepThrough()]
        [SecurityCritical()]
        internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
        {
            // Treats the pointer value as a metadata method token: it is cut to an int, resolved
            // in this module to a method handle, and that method's native entry point is returned
            // as a function pointer.
            return (delegate*<void*>)GetThisModuleHandle().ResolveMethodHandle((int)(long)methodToken).GetFunctionPointer().ToPointer();
        }
}
