/*
 * Gathers the interop declarations and module-level helpers of a program that mixes managed and
 * native code: startup and unload bookkeeping, GCHandle slots that tie managed objects to native
 * structs, ATL-style string, BSTR, VARIANT and handle helpers, checked arithmetic and element
 * copies, stub interface methods, and a docking-flag reader. StartNativeModuleLoad raises the
 * shared counter yi before calling bnk. Its failure path and OnAppDomainUnload undo that with one
 * decrement, and they call bnn when it reaches zero. A handle slot must be allocated before it is
 * set or read, and freed once. Exit-list setup needs a lazily created lock object, counted by
 * AtexitRefCount.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Xml;

internal unsafe partial class Module1
{
    /// <summary>
    /// Starting point for the four f.Progress.State fields; each has a Reset method below that puts
    /// it back to state 0. FixedAddressValueType keeps a static value-type field at one address for
    /// its whole lifetime, so native code holding a pointer to it keeps seeing the same storage.
    /// </summary>
    [FixedAddressValueType]
    internal static f.Progress.State InitState;

    /// <summary>
    /// ClearInitFlag sets this back to false; nothing in this class sets it to true.
    /// </summary>
    [FixedAddressValueType]
    internal static bool InitFlag;

    /// <summary>
    /// ResetShutdownState is the only method here that writes this field.
    /// </summary>
    [FixedAddressValueType]
    internal static f.Progress.State ShutdownState;

    /// <summary>
    /// ResetRegisterState puts this back to state 0, the same way InitState is reset.
    /// </summary>
    [FixedAddressValueType]
    internal static f.Progress.State RegisterState;

    /// <summary>
    /// A 0/1 latch for OnAppDomainUnload. Interlocked.Exchange writes 1 and returns the old value,
    /// so only the first caller that finds 0 runs the exit callback. Later events see 1 and skip
    /// until ClearExitCallbackGuard stores 0 again.
    /// </summary>
    [FixedAddressValueType]
    internal static int ExitCallbackGuard;

    /// <summary>
    /// OnAppDomainUnload acts only while this is nonzero. ClearExitArmed stores 0, which turns
    /// every later unload event into a no-op without touching the guard latch.
    /// </summary>
    [FixedAddressValueType]
    internal static int ExitArmed;

    /// <summary>
    /// ResetUnloadState is the only method here that writes this field.
    /// </summary>
    [FixedAddressValueType]
    internal static f.Progress.State UnloadState;

    /// <summary>
    /// Capacity of the app-domain exit list, counted in entries. _initatexit_app_domain sets it to
    /// 32 because its 256-byte block holds 256 / 8 = 32 eight-byte function pointers.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;

    /// <summary>
    /// Start of the app-domain exit list, kept in EncodePointer form. It has to go through
    /// _decode_pointer before it can be used as an address.
    /// </summary>
    [FixedAddressValueType]
    internal static delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// End of the used entries in the exit list. Right after _initatexit_app_domain it equals
    /// __onexitbegin_app_domain, which means the list is empty.
    /// </summary>
    [FixedAddressValueType]
    internal static delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Counts IncrementAtexitRef calls that have not yet been matched by a decrement. It is reset
    /// to 0 when a new lock object is created. boz() runs when a decrement brings it to exactly 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int AtexitRefCount;

    /// <summary>
    /// Holds a raw GCHandle value, or null when unset. GetManagedValueCookie rebuilds the handle
    /// from it. SetManagedValueCookie and IncrementAtexitRef zero it before they call box.
    /// </summary>
    [FixedAddressValueType]
    internal static void* ManagedValueCookie;

    /// <summary>
    /// There is no DllImport here: MethodImplOptions.Unmanaged marks the body as unmanaged code
    /// rather than IL. PreserveSig keeps the declared signature exactly as written. The NvAPI_*
    /// externs further down are declared the same way.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* _getFiberPtrId();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _amsg_exit(int p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void __security_init_cookie();

    /// <summary>
    /// Win32 Sleep; p0 is the delay in milliseconds.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "Sleep", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint p0);

    [DllImport("", EntryPoint = "??1_LockIt@std@@QEAA@XZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ThrowModuleLoadException(string p0, Exception p1);

    [DllImport("", EntryPoint = "??0_LockIt@std@@QEAA@H@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ThrowModuleLoadException(string p0);

    [DllImport("", EntryPoint = "??1Init@ios_base@std@@QEAA@XZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ReleaseIosInit();

    [DllImport("", EntryPoint = "?__ExceptionPtrAssign@@YAXPEAXPEBX@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ThrowNestedModuleLoadException(Exception p0, Exception p1);

    [DllImport("System.Private.CoreLib.dll", EntryPoint = "DomainUnload", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void RegisterUnloadHandler(EventHandler p0);

    [DllImport("", EntryPoint = "_cexit", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _cexit();

    [DllImport("", EntryPoint = "?terminate@@YAXXZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void terminate();

    [DllImport("", EntryPoint = "?_Fac_node_at@_Fac_tidy_reg_t@std@@SAAEAPEAU_Fac_node@2@PEAU32@H@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.locale.facet* GetFacetNode(std.locale.facet* p0);

    [DllImport("", EntryPoint = "?_Addstd@ios_base@std@@SAXPEAV12@@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.aw* AssignAuxBase(std.aw* p0, std.aw* p1);

    [DllImport("", EntryPoint = "?_Ipfx@ios_base@std@@QEAA_N_N@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void InitAuxBase(std.aw* p0);

    [DllImport("", EntryPoint = "?_Osfx@ios_base@std@@QEAAXXZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern sbyte* GetAuxBaseName(std.aw* p0);

    [DllImport("", EntryPoint = "??2@YAPEAX_K@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* @new(ulong p0);

    [DllImport("", EntryPoint = "??3@YAXPEAX@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void delete(void* p0);

    [DllImport("", EntryPoint = "?_Ddoneninc@_Locimp@locale@std@@CAXPEAV123@@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ReleaseLocaleImpl(void* p0);

    [DllImport("", EntryPoint = "?_Fiopen@_Filet@std@@AEAAPEAU_iobuf@@HHH@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void LockFacets(int p0);

    [DllImport("", EntryPoint = "?_Fiopen@_Filet@std@@AEAAPEAU_iobuf@@PEAD_NH@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void UnlockFacets(int p0);

    [DllImport("", EntryPoint = "?_Rethrow@exception@std@@AEAAXXZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.exception* CopyException(std.exception* p0, std.exception* p1);

    [DllImport("", EntryPoint = "?_Tidy@?$basic_streambuf@GU?$char_traits@G@std@@@std@@IEAAX_N@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void DestroyException(std.exception* p0);

    [DllImport("vcruntime140.dll", EntryPoint = "abort", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void abort();

    /// <summary>
    /// Works together with _decode_pointer. Both _initatexit methods store only the encoded form of
    /// their list pointers, so any code that reads those fields must decode them before
    /// dereferencing.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "EncodePointer", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* _encode_pointer(void* p0);

    [DllImport("kernel32.dll", EntryPoint = "DecodePointer", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* _decode_pointer(void* p0);

    [DllImport("", EntryPoint = "_encoded_null", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* _encoded_null();

    [DllImport("", EntryPoint = "__FrameUnwindFilter", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [DllImport("", EntryPoint = "?eof@?$basic_ios@DU?$char_traits@D@std@@@std@@QEBA_NXZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool CompareStreamState(int* p0, int* p1);

    [DllImport("", EntryPoint = "?_Ls_wctomb@codecvt_base@std@@QEBA_NPEAD32AEAHZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int GetCodecvtState();

    [DllImport("", EntryPoint = "?good@ios_base@std@@QEBA_NXZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool IsStreamGood(std.ios_base* p0);

    [DllImport("", EntryPoint = "?flags@ios_base@std@@QEBAHXZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int GetStreamFlags(std.ios_base* p0);

    [DllImport("", EntryPoint = "?tellg@?$basic_ios@DU?$char_traits@D@std@@@std@@QEAA?AV?$streampos@HU_Mbstatet@@@2@XZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern long TellStream(std.ios_base* p0);

    [DllImport("", EntryPoint = "?seekg@?$basic_ios@DU?$char_traits@D@std@@@std@@QEAA?AV?$istream@DU?$char_traits@D@std@@@1@V?$streampos@HU_Mbstatet@@@1@@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern long SeekStream(std.ios_base* p0, long p1);

    [DllImport("", EntryPoint = "?clear@?$basic_ios@DU?$char_traits@D@std@@@std@@QEAAXH_N@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ClearStreamState(std.dh* p0);

    [DllImport("", EntryPoint = "?_Init_cnts@ios_base@std@@CAXXZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void SetStreamState(std.bi* p0, int p1, [MarshalAs(UnmanagedType.U1)] bool p2);

    [DllImport("", EntryPoint = "?rdbuf@?$basic_ios@DU?$char_traits@D@std@@@std@@QEBAPEAV?$basic_filebuf@DU?$char_traits@D@std@@@2@XZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.bj* GetFileBuffer(std.bi* p0);

    [DllImport("", EntryPoint = "?rdbuf@?$basic_ios@DU?$char_traits@D@std@@@std@@QEAAPEAV?$basic_filebuf@DU?$char_traits@D@std@@@2@PEAV32@@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.bh* GetStreamBuffer(std.bh* p0);

    [DllImport("", EntryPoint = "?setstate@?$basic_ios@DU?$char_traits@D@std@@@std@@QEAAXH_N@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.dh* SetStreamError(std.dh* p0, int p1, int p2);

    [DllImport("", EntryPoint = "?exceptions@?$basic_ios@DU?$char_traits@D@std@@@std@@QEBAHXZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.aw* GetStreamExceptions(std.dh* p0, std.aw* p1);

    [DllImport("", EntryPoint = "?open@?$basic_filebuf@DU?$char_traits@D@std@@@std@@QEAAPEAV?$basic_streambuf@DU?$char_traits@D@std@@@2@PEBDHH@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int OpenFileBuffer(std.bj* p0, sbyte p1);

    [DllImport("", EntryPoint = "?close@?$basic_filebuf@DU?$char_traits@D@std@@@std@@AEAAXXZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void CloseFileBuffer(std.bj* p0);

    [DllImport("", EntryPoint = "??$?0$0A@@data@initializer_list@std@@QEBA@PEBQEBD_K@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.NativeSwapperB* AssignSwapper(std.NativeSwapperB* p0, std.NativeSwapperB* p1);

    [DllImport("", EntryPoint = "??1?$basic_filebuf@DU?$char_traits@D@std@@@std@@UEAA@XZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void DestroyFileBuffer(std.bj* p0);

    [DllImport("", EntryPoint = "?rdbuf@?$basic_istream@DU?$char_traits@D@std@@@std@@QEBAPEAV?$basic_streambuf@DU?$char_traits@D@std@@@2@XZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.bh* GetInputBuffer(std.bi* p0);

    [DllImport("", EntryPoint = "?putback@?$basic_istream@DU?$char_traits@D@std@@@std@@QEAAAEAV12@D@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void PutBackChar(std.bh* p0);

    [DllImport("", EntryPoint = "?in@ios_base@std@@KADAEAHPEAD1000AEAPEADAEAPEAD@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern sbyte ReadStreamChar(std.bi* p0);

    [DllImport("", EntryPoint = "?what@exception@std@@UEBAPEBDXZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern sbyte* GetExceptionMessage(std.exception* p0);

    [DllImport("", EntryPoint = "?_Getdcurrent@locale@std@@CAPEAV_Locimp@12@XZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool HasCurrentLocale();

    [DllImport("", EntryPoint = "__CxxUnregisterExceptionObject", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport("", EntryPoint = "__CxxQueryExceptionSize", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxQueryExceptionSize();

    [DllImport("", EntryPoint = "__CxxDetectRethrow", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxDetectRethrow(void* p0);

    [DllImport("", EntryPoint = "__CxxRegisterExceptionObject", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

    [DllImport("", EntryPoint = "__CxxExceptionFilter", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [DllImport("", EntryPoint = "memset", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* memset(void* p0, int p1, ulong p2);

    [DllImport("", EntryPoint = "_purecall", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int _purecall();

    [DllImport("", EntryPoint = "wcsncpy_s", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int wcsncpy_s(char* p0, ulong p1, char* p2, ulong p3);

    [DllImport("kernel32.dll", EntryPoint = "ReleaseMutex", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int ReleaseMutex(void* p0);

    [DllImport("", EntryPoint = "_CxxThrowException", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [DllImport("kernel32.dll", EntryPoint = "WaitForSingleObject", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint WaitForSingleObject(void* p0, uint p1);

    [DllImport("kernel32.dll", EntryPoint = "OpenMutexW", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* OpenMutexW(uint p0, int p1, char* p2);

    [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int CloseHandle(void* p0);

    [DllImport("kernel32.dll", EntryPoint = "CreateMutexW", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* CreateMutexW(_SECURITY_ATTRIBUTES* p0, int p1, char* p2);

    [DllImport("", EntryPoint = "wcslen", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ulong wcslen(char* p0);

    [DllImport("kernel32.dll", EntryPoint = "ResetEvent", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int ResetEvent(void* p0);

    [DllImport("kernel32.dll", EntryPoint = "SetEvent", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int SetEvent(void* p0);

    [DllImport("kernel32.dll", EntryPoint = "CreateEventW", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* CreateEventW(_SECURITY_ATTRIBUTES* p0, int p1, int p2, char* p3);

    [DllImport("KERNEL32.dll", EntryPoint = "GetVersionExW", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int GetVersionExW(_OSVERSIONINFOW* p0);

    [DllImport("ntdll.dll", EntryPoint = "DeviceIoControl", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int DeviceIoControl(void* p0, uint p1, void* p2, uint p3, void* p4, uint p5, uint* p6, _OVERLAPPED* p7);

    [DllImport("ntdll.dll", EntryPoint = "CreateFileW", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* CreateFileW(char* p0, uint p1, uint p2, _SECURITY_ATTRIBUTES* p3, uint p4, uint p5, void* p6);

    [DllImport("kernel32.dll", EntryPoint = "FreeLibrary", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int FreeLibrary(HINSTANCE__* p0);

    [DllImport("kernel32.dll", EntryPoint = "LoadLibraryW", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HINSTANCE__* LoadLibraryW(char* p0);

    [DllImport("kernel32.dll", EntryPoint = "ExpandEnvironmentStringsW", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint ExpandEnvironmentStringsW(char* p0, char* p1, uint p2);

    [DllImport("", EntryPoint = "VariantCopy", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);

    [DllImport("", EntryPoint = "SysAllocStringByteLen", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern char* SysAllocStringByteLen(sbyte* p0, uint p1);

    [DllImport("", EntryPoint = "SysStringByteLen", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint SysStringByteLen(char* p0);

    [DllImport("kernel32.dll", EntryPoint = "DeleteCriticalSection", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [DllImport("ucrtbase.dll", EntryPoint = "calloc", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* calloc(ulong p0, ulong p1);

    [DllImport("", EntryPoint = "?_Allocate@_Default_allocate_traits@std@@SAPEAX_K@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* AllocateRaw(ulong p0);

    [DllImport("ucrtbase.dll", EntryPoint = "malloc", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* malloc(ulong p0);

    [DllImport("ucrtbase.dll", EntryPoint = "memmove_s", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int memmove_s(void* p0, ulong p1, void* p2, ulong p3);

    [DllImport("ucrtbase.dll", EntryPoint = "free", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void free(void* p0);

    [DllImport("ntdll.dll", EntryPoint = "EnumDisplayDevicesW", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int EnumDisplayDevicesW(char* p0, uint p1, _DISPLAY_DEVICEW* p2, uint p3);

    [DllImport("ntdll.dll", EntryPoint = "lstrcpyW", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern char* lstrcpyW(char* p0, char* p1);

    [DllImport("", EntryPoint = "CLSIDFromProgID", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int CLSIDFromProgID(char* p0, _GUID* p1);

    [DllImport("", EntryPoint = "CoUninitialize", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void CoUninitialize();

    [DllImport("", EntryPoint = "CoInitialize", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int CoInitialize(void* p0);

    [DllImport("", EntryPoint = "CoCreateInstance", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int CoCreateInstance(_GUID* p0, IUnknown* p1, uint p2, _GUID* p3, void** p4);

    [DllImport("", EntryPoint = "SysAllocString", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern char* SysAllocString(char* p0);

    [DllImport("", EntryPoint = "SysFreeString", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void SysFreeString(char* p0);

    [DllImport("", EntryPoint = "?wcsstr@@YAPEA_WPEA_W0@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern char* FindSubstring(char* p0, char* p1);

    /// <summary>
    /// Like every NvAPI_* declaration here, this returns an NvAPI_Status value instead of throwing.
    /// Callers must check the status before they trust any out-pointer argument.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern NvAPI_Status NvAPI_GPU_GetEDID(NvPhysicalGpuHandle__* p0, uint p1, NV_EDID* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern NvAPI_Status NvAPI_GetViewEx(NvDisplayHandle__* p0, NV_DISPLAY_PATH_INFO* p1, uint* p2, _NV_TARGET_VIEW_MODE* p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern NvAPI_Status NvAPI_GetPhysicalGPUsFromDisplay(NvDisplayHandle__* p0, NvPhysicalGpuHandle__** p1, uint* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern NvAPI_Status NvAPI_GPU_GetConnectorInfo(NvPhysicalGpuHandle__* p0, uint p1, NV_GPU_CONNECTOR_INFO* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern NvAPI_Status NvAPI_GPU_GetConnectedOutputs(NvPhysicalGpuHandle__* p0, uint* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern NvAPI_Status NvAPI_GPU_GetAllOutputs(NvPhysicalGpuHandle__* p0, uint* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern NvAPI_Status NvAPI_SetViewEx(NvDisplayHandle__* p0, NV_DISPLAY_PATH_INFO* p1, _NV_TARGET_VIEW_MODE p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern NvAPI_Status NvAPI_SetView(NvDisplayHandle__* p0, NV_VIEW_TARGET_INFO* p1, _NV_TARGET_VIEW_MODE p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern NvAPI_Status NvAPI_EnumNvidiaUnAttachedDisplayHandle(uint p0, NvUnAttachedDisplayHandle__** p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern NvAPI_Status NvAPI_EnumNvidiaDisplayHandle(uint p0, NvDisplayHandle__** p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern NvAPI_Status NvAPI_EnumPhysicalGPUs(NvPhysicalGpuHandle__** p0, uint* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern NvAPI_Status NvAPI_Initialize();

    [DllImport("ntdll.dll", EntryPoint = "ReleaseDC", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int ReleaseDC(HWND__* p0, HDC__* p1);

    [DllImport("ntdll.dll", EntryPoint = "GetDC", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HDC__* GetDC(HWND__* p0);

    [DllImport("ntdll.dll", EntryPoint = "ChangeDisplaySettingsW", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int ChangeDisplaySettingsW(_devicemodeW* p0, uint p1);

    [DllImport("ntdll.dll", EntryPoint = "ChangeDisplaySettingsExW", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int ChangeDisplaySettingsExW(char* p0, _devicemodeW* p1, HWND__* p2, uint p3, void* p4);

    [DllImport("ntdll.dll", EntryPoint = "EnumDisplaySettingsW", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int EnumDisplaySettingsW(char* p0, uint p1, _devicemodeW* p2);

    [DllImport("ntdll.dll", EntryPoint = "EnumDisplayDevicesA", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int EnumDisplayDevicesA(sbyte* p0, uint p1, _DISPLAY_DEVICEA* p2, uint p3);

    [DllImport("ntdll.dll", EntryPoint = "CM_Get_Device_IDW", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint CM_Get_Device_IDW(uint p0, char* p1, uint p2, uint p3);

    [DllImport("ntdll.dll", EntryPoint = "CM_Get_Parent", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint CM_Get_Parent(uint* p0, uint p1, uint p2);

    [DllImport("ntdll.dll", EntryPoint = "CM_Get_Sibling", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint CM_Get_Sibling(uint* p0, uint p1, uint p2);

    [DllImport("ntdll.dll", EntryPoint = "CM_Get_Child", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint CM_Get_Child(uint* p0, uint p1, uint p2);

    [DllImport("ntdll.dll", EntryPoint = "CM_Get_DevNode_Registry_PropertyW", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint CM_Get_DevNode_Registry_PropertyW(uint p0, uint p1, uint* p2, void* p3, uint* p4, uint p5);

    [DllImport("ntdll.dll", EntryPoint = "CM_Locate_DevNodeW", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint CM_Locate_DevNodeW(uint* p0, char* p1, uint p2);

    [DllImport("SETUPAPI.dll", EntryPoint = "SetupDiDestroyDeviceInfoList", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int SetupDiDestroyDeviceInfoList(void* p0);

    [DllImport("SETUPAPI.dll", EntryPoint = "SetupDiGetDeviceInterfaceDetailW", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int SetupDiGetDeviceInterfaceDetailW(void* p0, _SP_DEVICE_INTERFACE_DATA* p1, _SP_DEVICE_INTERFACE_DETAIL_DATA_W* p2, uint p3, uint* p4, _SP_DEVINFO_DATA* p5);

    [DllImport("SETUPAPI.dll", EntryPoint = "SetupDiEnumDeviceInterfaces", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int SetupDiEnumDeviceInterfaces(void* p0, _SP_DEVINFO_DATA* p1, _GUID* p2, uint p3, _SP_DEVICE_INTERFACE_DATA* p4);

    [DllImport("SETUPAPI.dll", EntryPoint = "SetupDiGetClassDevsW", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* SetupDiGetClassDevsW(_GUID* p0, char* p1, HWND__* p2, uint p3);

    [DllImport("SETUPAPI.dll", EntryPoint = "IIDFromString", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int IIDFromString(char* p0, _GUID* p1);

    [DllImport("msvcrt.dll", EntryPoint = "memcpy_s", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int memcpy_s(void* p0, ulong p1, void* p2, ulong p3);

    [DllImport("msvcrt.dll", EntryPoint = "memcpy", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* memcpy(void* p0, void* p1, ulong p2);

    [DllImport("msvcrt.dll", EntryPoint = "_wcsicmp", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int _wcsicmp(char* p0, char* p1);

    [DllImport("SETUPAPI.dll", EntryPoint = "SetupDiEnumDeviceInfo", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int SetupDiEnumDeviceInfo(void* p0, uint p1, _SP_DEVINFO_DATA* p2);

    [DllImport("msvcrt.dll", EntryPoint = "GetLastError", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint GetLastError();

    [DllImport("", EntryPoint = "memcmp", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int memcmp(void* p0, void* p1, ulong p2);


    /// <summary>
    /// UInt32.MaxValue is the "no reason recorded" value for __native_dllmain_reason. Any other
    /// value counts as set, including 0, which is the process-detach value. The int-to-byte
    /// comparison only turns the test into a bool.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsDllMainReasonSet()
    {
        int isPresent = __native_dllmain_reason != UInt32.MaxValue ? 1 : 0;
        return (byte)isPresent != (byte)0;
    }


    /// <summary>
    /// True only for the value 1, the Win32 DLL_PROCESS_ATTACH reason code.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsDllMainProcessAttach()
    {
        return (byte)(__native_dllmain_reason == 1U ? 1 : 0) != (byte)0;
    }


    /// <summary>
    /// True only for the value 0, the Win32 DLL_PROCESS_DETACH reason code. IsDllMainReasonSet also
    /// treats 0 as a recorded reason.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsDllMainProcessDetach()
    {
        return (byte)(__native_dllmain_reason == 0U ? 1 : 0) != (byte)0;
    }


    /// <summary>
    /// Uses the same MaxValue-means-unset test as IsDllMainReasonSet, applied to
    /// __native_vcclrit_reason.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsVcclritReasonSet()
    {
        int isPresent = __native_vcclrit_reason != UInt32.MaxValue ? 1 : 0;
        return (byte)isPresent != (byte)0;
    }


    /// <summary>
    /// Returns false in only one case: the DllMain reason is exactly 0 or 1 and no vcclrit reason
    /// has been recorded. Every other combination reports true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsNativeReasonUnhandled()
    {
        // An unrecorded DllMain reason (MaxValue) returns true at once, before the vcclrit field
        // is read.
        int flag1 = __native_dllmain_reason != UInt32.MaxValue ? 1 : 0;
        if ((byte)flag1 == (byte)0)
            return true;
        // A recorded vcclrit reason returns true, whatever the DllMain reason is.
        int flag2 = __native_vcclrit_reason != UInt32.MaxValue ? 1 : 0;
        if ((byte)flag2 != (byte)0)
            return true;
        // Example: DllMain reason 1 and vcclrit MaxValue make the attach test true, so flag3 is 0
        // and the method returns false. A DllMain reason of 2 fails both tests, so flag3 is 1 and
        // it returns true.
        int flag3 = (byte)(__native_dllmain_reason == 1U ? 1 : 0) == (byte)0 && (byte)(__native_dllmain_reason == 0U ? 1 : 0) == (byte)0 ? 1 : 0;
        return (byte)flag3 != (byte)0;
    }


    /// <summary>
    /// Ignores cookie and always returns 0. GC.KeepAlive on a freshly boxed int affects no other
    /// object, so the call has no lasting effect.
    /// </summary>
    internal static int NoOpExitCallback(void* cookie)
    {
        GC.KeepAlive((object)int.MaxValue);
        return 0;
    }


    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsNativeStartupCheck()
    {
        // && binds tighter than ||, so this reads as (bms() && !ye) || (bmt() && !yh &&
        // __native_startup_state == 0). The second group holds only while the startup state is
        // still 0, which RunProcessExitCleanup restores after _cexit.
        int flag = bms() && !ye || bmt() && !yh && (int)__native_startup_state == 0 ? 1 : 0;
        return (byte)flag != (byte)0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsNativeInitialized()
    {
        // Returns yg unchanged; no other check is made.
        return yg;
    }

    internal static void ClearExitArmed()
    {
        // Disarms OnAppDomainUnload. Unload events do nothing after this until ExitArmed is set
        // nonzero again.
        ExitArmed = 0;
    }

    internal static void ClearExitCallbackGuard()
    {
        // Reopens the one-shot latch. The next OnAppDomainUnload that finds ExitArmed set can run
        // the exit callback again.
        ExitCallbackGuard = 0;
    }

    internal static void ClearInitFlag()
    {
        InitFlag = false;
    }

    internal static void ResetInitState()
    {
        // Writes the zero value of f.Progress.State. The three Reset methods below do the same for
        // their own fields.
        InitState = (f.Progress.State)0;
    }

    internal static void ResetRegisterState()
    {
        RegisterState = (f.Progress.State)0;
    }

    internal static void ResetUnloadState()
    {
        UnloadState = (f.Progress.State)0;
    }

    internal static void ResetShutdownState()
    {
        ShutdownState = (f.Progress.State)0;
    }

    /// <summary>
    /// The message goes into the GCHandle held by args before bmw() runs, so GetHandleMessage on
    /// args returns this text if bmw fails. args must already hold a handle from AllocNativeHandle.
    /// A zero slot makes the GCHandle conversion in SetHandleMessage throw
    /// InvalidOperationException.
    /// </summary>
    internal static void ReportAppDomainInitFailure(f.LanguageSupport* args)
    {
        SetHandleMessage((aa*)args, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        bmw();
    }

    [DebuggerStepThrough]
    internal static void ReportUnloadRegistrationFailure(f.LanguageSupport* args)
    {
        // The message is stored before OnAppDomainUnload is passed to RegisterUnloadHandler as an
        // EventHandler. If registration throws, the text read back from args names this stage,
        // unless something overwrites it first.
        SetHandleMessage((aa*)args, "The C++ module failed to load during registration for the unload events.\n");
        RegisterUnloadHandler(OnAppDomainUnload);
    }

    /// <summary>
    /// Calls _app_exit_callback directly. HandleRegistrationFailure uses this wrapper, while
    /// OnAppDomainUnload calls the callback itself.
    /// </summary>
    internal static void InvokeAppExitCallback()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Ignores cookie and always returns 0. It calls _exit_callback first and then clears ye.
    /// _cexit runs only while yq is set, and yq is cleared right after, so a second call skips
    /// _cexit. yh is cleared last in every case.
    /// </summary>
    internal static int RunProcessExitCleanup(void* cookie)
    {
        _exit_callback();
        ye = false;
        if (yq)
        {
            _cexit();
            // Putting the startup state back to 0 lets the second condition in
            // NeedsNativeStartupCheck hold again, once yh is cleared below.
            __native_startup_state = (__enative_startup_state)0;
            yq = false;
        }
        yh = false;
        return 0;
    }

    /// <summary>
    /// PrePrepareMethod and the ReliabilityContract mark this handler for constrained execution: it
    /// is prepared in advance and declared not to corrupt state when it runs during unload.
    /// </summary>
    [PrePrepareMethod]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void OnAppDomainUnload(object source, EventArgs arguments)
    {
        // Both conditions are needed, and && stops early. An event that arrives while ExitArmed is
        // 0 never touches the latch, so it cannot use up the single permitted run.
        if (ExitArmed != 0 && Interlocked.Exchange(ref ExitCallbackGuard, 1) == 0)
        {
            // The result of the decrement is captured before the callback, so bnn runs only if
            // this call took yi to 0. For example, yi going from 1 to 0 gives true and bnn runs
            // after the callback; 2 to 1 gives false and bnn is skipped.
            bool flag = Interlocked.Decrement(ref yi) == 0;
            _app_exit_callback();
            if (flag)
                bnn();
        }
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal static void HandleRegistrationFailure(f.LanguageSupport* args, Exception innerException)
    {
        // Undoes StartNativeModuleLoad's increment of yi with the same decrement, callback and bnn
        // sequence as OnAppDomainUnload. If that cleanup itself throws, the original failure is
        // not dropped: it is reported as a nested module-load exception.
        try
        {
            bool flag = Interlocked.Decrement(ref yi) == 0;
            InvokeAppExitCallback();
            if (flag)
                bnn();
        }
        catch (Exception ex)
        {
            // Pairs the original failure (innerException) with the exception thrown during
            // cleanup.
            ThrowNestedModuleLoadException(innerException, ex);
        }
        catch
        {
            // A thrown object that is not an Exception has nothing to pass, so null takes the
            // second argument's place.
            ThrowNestedModuleLoadException(innerException, (Exception)null);
        }
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal static void StartNativeModuleLoad(f.LanguageSupport* args)
    {
        // flag records whether yi was incremented, so the catch blocks undo the increment only
        // when it actually happened.
        bool flag = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            // The generic message is stored first. A failure before any later stage stores a more
            // specific text still has a message to report.
            SetHandleMessage((aa*)args, "The C++ module failed to load.\n");
            // An empty try with the work in finally: in a constrained region the finally block is
            // not cut short by a thread abort, so the increment of yi and flag = true happen
            // together or not at all.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref yi);
                flag = true;
            }
            // bnk receives the same args, so any message it stores replaces the generic one.
            bnk(args);
        }
        catch (Exception ex)
        {
            // The rollback comes before the rethrow. If HandleRegistrationFailure throws its
            // nested exception, the ThrowModuleLoadException call below is never reached.
            if (flag)
                HandleRegistrationFailure(args, ex);
            // The message is read at failure time. It is whatever text was stored in args last,
            // not necessarily the generic one set above.
            ThrowModuleLoadException(GetHandleMessage((aa*)args), ex);
        }
        catch
        {
            // This is the same rollback as above for a thrown object that is not an Exception,
            // with null as the inner exception.
            if (flag)
                HandleRegistrationFailure(args, (Exception)null);
            ThrowModuleLoadException(GetHandleMessage((aa*)args), (Exception)null);
        }
    }

    internal static f.LanguageSupport* AllocNativeHandle(f.LanguageSupport* args)
    {
        // Returns args itself so the call can be chained. The struct's first pointer-sized field
        // now holds a new handle with no target.
        AllocGCHandleSlot((aa*)args);
        return args;
    }

    internal static void FreeNativeHandle(f.LanguageSupport* args)
    {
        // After this call the slot is zero, and it must be allocated again before any Set or Get
        // on it.
        FreeGCHandleSlot((aa*)args);
    }

    [DebuggerStepThrough]
    internal static aa* AllocGCHandleSlot(aa* this_pointer)
    {
        // GCHandle.Alloc(null) makes a Normal handle with no target. Its IntPtr value goes into
        // the first pointer-sized field of the struct. The handle stays alive until
        // FreeGCHandleSlot is called on it.
        IntPtr hglobal = (IntPtr)GCHandle.Alloc((object)null);
        *(void**)this_pointer = hglobal.ToPointer();
        return this_pointer;
    }

    [DebuggerStepThrough]
    internal static void FreeGCHandleSlot(aa* this_pointer)
    {
        // The slot is read as a 64-bit value. Freeing it and then writing 0 means a second free on
        // the same slot fails: converting IntPtr.Zero to a GCHandle throws
        // InvalidOperationException.
        IntPtr intPtr = new IntPtr(*(long*)this_pointer);
        GCHandle gcHandle = (GCHandle)intPtr;
        gcHandle.Free();
        *(long*)this_pointer = 0L;
    }

    [DebuggerStepThrough]
    internal static aa* SetHandleMessage(aa* this_pointer, string t)
    {
        aa* this_pointer1;
        // Replaces the target of the handle already in the slot and allocates nothing. The same
        // pointer is returned for chaining.
        IntPtr intPtr = new IntPtr(*(long*)this_pointer);
        GCHandle gcHandle = (GCHandle)intPtr;
        gcHandle.Target = (object)t;
        this_pointer1 = this_pointer;
        return this_pointer1;
    }

    internal static string GetHandleMessage(aa* this_pointer)
    {
        string str2;
        // Returns null if no message was ever stored. A target that is not a string makes the cast
        // throw InvalidCastException.
        IntPtr intPtr = new IntPtr(*(long*)this_pointer);
        GCHandle gcHandle = (GCHandle)intPtr;
        str2 = (string)gcHandle.Target;
        return str2;
    }

    [SpecialName]
    internal static std._Container_base_aux* AssignContainerBase(std._Container_base_aux* this_pointer, std._Container_base_aux* _Other)
    {
        // This assignment copies nothing from _Other and returns this_pointer unchanged.
        return this_pointer;
    }

    internal static void _AtModuleExit_m(delegate*<void> pf)
    {
        // A nonzero result from _atexit_m_appdomain is treated as a failed registration, and
        // abort() ends the process rather than continuing without the exit routine.
        if (_atexit_m_appdomain(pf) != 0)
            abort();
    }

    internal static void _Fac_tidy_m()
    {
        // Empties the node list whose head is abw, destroying each node while the facet lock taken
        // with _Hold = 0 is held.
        std._Fac_node* _Links;
        int _Hold;
        bool flag = false;
        _Hold = 0;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            // Uses the same empty-try pattern as StartNativeModuleLoad: taking the lock and
            // setting flag cannot be separated, so the outer finally releases the lock only if it
            // was actually taken.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                LockFacets(_Hold);
                flag = true;
            }
            // Each pass saves the head, moves abw to the next node through the node's first field,
            // and only then destroys the saved node, so freed memory is never read. For A→B→null:
            // A is saved, abw becomes B, A is destroyed; then B; then abw is null and the loop
            // ends.
            while (abw != null)
            {
                _Links = abw;
                abw = *(std._Fac_node**)abw;
                DestroyFacetNode(_Links, 1U);
            }
        }
        finally
        {
            // Runs even if DestroyFacetNode throws, so the lock is never left held. abw still
            // points at the first node that was not yet destroyed.
            if (flag)
                UnlockFacets(_Hold);
        }
    }


    internal static void* DestroyFacetNode(std._Fac_node* this_pointer, uint flags)
    {
        // Runs boq's cleanup first. The memory is freed only when bit 0 of flags is set, as it is
        // with the 1U that _Fac_tidy_m passes. The same address is returned either way, and it
        // must not be dereferenced once it has been deleted.
        boq(this_pointer);
        if (((ulong)flags & 1UL) != 0UL)
            delete((void*)this_pointer);
        return (void*)this_pointer;
    }


    [SpecialName]
    internal static std.NativeSwapperA* AssignLocaleRef(std.NativeSwapperA* this_pointer, std.NativeSwapperA* _Other)
    {
        return this_pointer;
    }


    [DebuggerStepThrough]
    internal static ValueType GetManagedValueCookie()
    {
        // Returns the GCHandle itself boxed as a ValueType, not the handle's target. A null cookie
        // gives null instead of a handle.
        if (ManagedValueCookie != null)
        {
            IntPtr hglobal = new IntPtr(ManagedValueCookie);
            return (ValueType)GCHandle.FromIntPtr(hglobal);
        }
        return (ValueType)null;
    }

    [DebuggerStepThrough]
    internal static void SetManagedValueCookie(object value)
    {
        // The cookie is zeroed first and value is then handed to box; this method does not store
        // value in ManagedValueCookie itself.
        ManagedValueCookie = (void*)0L;
        box(value);
    }

    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasManagedLockObject()
    {
        // Only checks whether boy() returns an object. No monitor is entered.
        int isPresent = boy() != null ? 1 : 0;
        return (byte)isPresent != (byte)0;
    }

    [DebuggerStepThrough]
    internal static void IncrementAtexitRef()
    {
        // The lock object is created lazily. When boy() finds none, a new object is boxed and the
        // count restarts at 0, so the first call leaves AtexitRefCount at 1 and later calls only
        // add 1. Nothing here synchronizes concurrent callers.
        if (!HasManagedLockObject())
        {
            object obj = new object();
            ManagedValueCookie = (void*)0L;
            box(obj);
            AtexitRefCount = 0;
        }
        ++AtexitRefCount;
    }

    [DebuggerStepThrough]
    internal static void DecrementAtexitRef()
    {
        // boz() runs only when the count lands exactly on 0. A decrement from 0 gives -1 and skips
        // boz(). DecrementAtexitRefChecked below behaves the same way.
        --AtexitRefCount;
        if (AtexitRefCount == 0)
            boz();
    }

    [DebuggerStepThrough]
    internal static void EnterManagedLock()
    {
        // Monitor.Enter throws ArgumentNullException when boy() returns null. Use
        // TryEnterManagedLock when the lock object may not exist yet.
        Monitor.Enter(boy());
    }

    [DebuggerStepThrough]
    internal static void ExitManagedLock()
    {
        // Monitor.Exit throws SynchronizationLockException if the calling thread does not hold the
        // monitor, so every call must match an earlier Enter on the same thread.
        Monitor.Exit(boy());
    }

    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterManagedLock()
    {
        // Returns true only after the monitor was entered. Callers should exit it only in that
        // case.
        bool flag = false;
        if (HasManagedLockObject())
        {
            Monitor.Enter(boy());
            flag = true;
        }
        return flag;
    }

    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryExitManagedLock()
    {
        // Returns false without touching any monitor when there is no lock object, so it pairs
        // with a TryEnterManagedLock that also returned false.
        bool flag = false;
        if (HasManagedLockObject())
        {
            Monitor.Exit(boy());
            flag = true;
        }
        return flag;
    }

    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool EnsureManagedLockAcquired()
    {
        // Adds a reference, creating the lock object if needed, and then reports whether the lock
        // object now exists. It does not enter the monitor, and the reference is counted even when
        // the result is false.
        IncrementAtexitRef();
        return HasManagedLockObject();
    }

    [DebuggerStepThrough]
    internal static void DecrementAtexitRefChecked()
    {
        --AtexitRefCount;
        if (AtexitRefCount == 0)
            boz();
    }

    [DebuggerStepThrough]
    internal static int _initatexit_m()
    {
        bool flag = true;
        int num = 0;
        // Comparing against flag (true) is the same as testing the bool directly. Each call adds a
        // reference through EnsureManagedLockAcquired, whether or not the list is set up.
        if (EnsureManagedLockAcquired() == flag)
        {
            // 256 bytes gives 32 eight-byte function-pointer slots, matching the 32UL capacity
            // stored in aej. AllocHGlobal memory is not zeroed and must be freed with
            // Marshal.FreeHGlobal after the pointer is decoded.
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            // aek and ael get the same encoded value, which marks the list as empty. The method
            // returns 1 only on this path; when there is no lock object it returns 0 and leaves
            // these fields untouched.
            aek = (delegate*<void>*)_encode_pointer(intPtr.ToPointer());
            ael = aek;
            aej = 32UL;
            num = 1;
        }
        return num;
    }

    [DebuggerStepThrough]
    internal static int _initatexit_app_domain()
    {
        bool flag = true;
        // Sets up the app-domain exit list the same way _initatexit_m sets up its list, but it
        // returns 1 even when no lock object exists and nothing was allocated.
        if (EnsureManagedLockAcquired() == flag)
        {
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            // Begin and end share one encoded pointer, so the new list starts empty with room for
            // 32 entries.
            __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(intPtr.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32UL;
        }
        return 1;
    }

    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        // Resolves to the module that defines f.ThisModule, so method tokens are looked up in that
        // module's metadata.
        return typeof(f.ThisModule).Module.ModuleHandle;
    }

    [DebuggerStepThrough]
    internal static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
    {
        IntPtr functionPointer;
        RuntimeMethodHandle methodHandle;
        ModuleHandle moduleHandle = GetThisModuleHandle();
        // The pointer value is treated as a metadata token, and (int)(nint) keeps only its low 32
        // bits. For example, a value of 0x06000012 names row 0x12 of the MethodDef table.
        // GetFunctionPointer then gives the native entry address for that method.
        methodHandle = moduleHandle.ResolveMethodHandle((int)(nint)methodToken);
        functionPointer = methodHandle.GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }

    internal static void WriteXmlAttribute(XmlTextWriter xmlTextWriter, string name, string value)
    {
        // The attribute gets an empty namespace. WriteString escapes markup characters such as &
        // and <, so value is written as text, not markup.
        xmlTextWriter.WriteStartAttribute(name, "");
        xmlTextWriter.WriteString(value);
        xmlTextWriter.WriteEndAttribute();
    }

    internal static int NullFuncQueryA(j.__l2.NullFunc* this_pointer)
    {
        // Every NullFunc* method returns 0 without writing through any pointer argument, so
        // callers see 0 and their out variables keep whatever they held before.
        int num = 0;
        return num;
    }

    internal static int NullFuncSetItem(j.__l2.NullFunc* this_pointer, int nItem, int* pMsgId)
    {
        // nItem is ignored, and pMsgId is not written.
        int num = 0;
        return num;
    }

    internal static int NullFuncGetItem(j.__l2.NullFunc* this_pointer, int* pItem, int* pMsgId)
    {
        // pItem and pMsgId are left unwritten; callers should set them before the call if they
        // read them afterwards.
        int num = 0;
        return num;
    }

    internal static int NullFuncGetItemAlt(j.__l2.NullFunc* this_pointer, int* pItem, int* pMsgId)
    {
        // Same as NullFuncGetItem: returns 0 and writes nothing.
        int num = 0;
        return num;
    }

    internal static int NullFuncDeleteItem(j.__l2.NullFunc* this_pointer, int nItem, int* pMsgId)
    {
        int num = 0;
        return num;
    }

    internal static int NullFuncGetConnectorDetails(j.__l2.NullFunc* this_pointer, int nItem, int* pIconType, char** ppItemText, int* pNumConnectors, _FNF5_ConnectorInfo** ppConnectorInfo, uint* pFlag, int* pMsgId)
    {
        // None of the out pointers (icon type, item text, connector count and array, flag, message
        // id) are set, so a caller must not dereference *ppConnectorInfo or *ppItemText after this
        // call.
        int num = 0;
        return num;
    }

    internal static int NullFuncGetConnectorList(j.__l2.NullFunc* this_pointer, int iIconType, int* pNumConnectors, _FNF5_ConnectorInfo** ppConnectorInfo, int* pMaxSelectableNum, int* pMsgId)
    {
        // pNumConnectors, ppConnectorInfo and pMaxSelectableNum stay as the caller left them, so a
        // zero-initialized count means an empty list.
        int num = 0;
        return num;
    }

    internal static int NullFuncSetConnectorText(j.__l2.NullFunc* this_pointer, int iNumConnectors, char* pItemText, _FNF5_ConnectorInfo* pConnectorInfo, uint uFlag, int* pMsgId)
    {
        // The text and connector data passed in are ignored; nothing is stored.
        int num = 0;
        return num;
    }

    internal static int NullFuncAddOption(j.__l2.NullFunc* this_pointer, char* pItemText, uint uiOption, int* pMsgId)
    {
        int num = 0;
        return num;
    }

    internal static int NullFuncGetItemCount(j.__l2.NullFunc* this_pointer, int* pnItemCount, int* pMsgId)
    {
        // *pnItemCount is not written; a caller that starts it at 0 sees no items.
        int num = 0;
        return num;
    }

    internal static int NullFuncGetItemKey(j.__l2.NullFunc* this_pointer, int nItem, char** ppszKey, int* pIconType, char** ppItemText, int* pNumConnectors, _FNF5_ConnectorInfo** ppConnectorInfo, uint* pFlag, int* pMsgId)
    {
        // Like NullFuncGetConnectorDetails, every out pointer, ppszKey included, is left
        // untouched.
        int num = 0;
        return num;
    }

    internal static int NullFuncSetKeyText(j.__l2.NullFunc* this_pointer, char* pszKey, int nIndex, char* pItemText, uint uFlag, int* pMsgId)
    {
        int num = 0;
        return num;
    }

    internal static int NullFuncRemoveKey(j.__l2.NullFunc* this_pointer, char* pszKey, int* pMsgId)
    {
        int num = 0;
        return num;
    }

    internal static int NullFuncClose(j.__l2.NullFunc* this_pointer)
    {
        // Closing does nothing here; there is no state to release.
        int num = 0;
        return num;
    }

    internal static int NullFuncReset(j.__l2.NullFunc* this_pointer)
    {
        int num = 0;
        return num;
    }

    internal static int NullFuncGetFlag(j.__l2.NullFunc* this_pointer, uint* pFlag)
    {
        // *pFlag is not written, unlike ReadDockingFlags below, which always clears it first.
        int num = 0;
        return num;
    }

    internal static int NullFuncSetFlag(j.__l2.NullFunc* this_pointer, uint uFlag)
    {
        int num = 0;
        return num;
    }

    internal static int NullFuncClearFlag(j.__l2.NullFunc* this_pointer, uint uFlag)
    {
        int num = 0;
        return num;
    }

    internal static int NullFuncValidate(j.__l2.NullFunc* this_pointer)
    {
        int num = 0;
        return num;
    }

    internal static int NullFuncReadFlag(j.__l2.NullFunc* this_pointer, uint* pFlag)
    {
        // Returns 0 with *pFlag left as it was.
        int num = 0;
        return num;
    }

    internal static void NullFuncForwardToTdl(j.__l2.NullFunc* this_pointer)
    {
        // this_pointer is reinterpreted as FuncTDLInterface* with no offset change before it goes
        // to bps. That only works when the object's layout begins with that interface.
        bps((FuncTDLInterface*)this_pointer);
    }

    internal static int TdlFuncNoop(TDLFunc* this_pointer)
    {
        // Always returns 0.
        int num = 0;
        return num;
    }

    internal static int TdlFuncGetItem(TDLFunc* this_pointer, int nItem, int* pMsgId)
    {
        // nItem is ignored, and pMsgId is not written.
        int num = 0;
        return num;
    }

    internal static int ReadDockingFlags(TDLFunc* this_pointer, uint* pFlag)
    {
        uint flags;
        // *pFlag is cleared before the BIOS handler is created, so the result builds up from zero.
        // If a call throws, the exception propagates and *pFlag keeps whatever bits were set
        // before the failure.
        Solvimex.BIOS.BIOSHandler instance = (Solvimex.BIOS.BIOSHandler)null;
        *(int*)pFlag = 0;
        try
        {
            instance = new Solvimex.BIOS.BIOSHandler();
            Solvimex.BIOS.DockerStatus dockerStatus = instance.GetDockerStatus();
            // Docked status sets only the top bit, 2147483648U (0x80000000), which the hotkey bits
            // below never touch.
            if (dockerStatus == Solvimex.BIOS.DockerStatus.DOCKKING)
                *(int*)pFlag = (int)((uint)*(int*)pFlag | 2147483648U);
            uint pdwCurrentMode = 0U;
            flags = 0U;
            // pdwCurrentMode is filled in by the call but then ignored; only flags is used.
            instance.GetDisplayHotkeyFlag(ref pdwCurrentMode, ref flags);
            // Only bits 1, 8, 16, 32, 64 and 128 are copied, one test at a time; any other bit in
            // flags, such as 2 or 4, is dropped. Example: docked with flags 25 (16+8+1) gives
            // *pFlag = 0x80000019.
            if (((int)flags & 8) == 8)
                *(int*)pFlag |= 8;
            if (((int)flags & 16) == 16)
                *(int*)pFlag |= 16;
            if (((int)flags & 64) == 64)
                *(int*)pFlag |= 64;
            if (((int)flags & 32) == 32)
                *(int*)pFlag |= 32;
            if (((int)flags & 128) == 128)
                *(int*)pFlag |= 128;
            if (((int)flags & 1) == 1)
                *(int*)pFlag |= 1;
            // Returns 0 on every path that doesn't throw.
            return 0;
        }
        finally
        {
            // The handler is disposed only if its constructor succeeded; the finally block runs on
            // both the normal return and the exception path.
            if (instance != null)
                ((IDisposable)instance).Dispose();
        }
    }

    [DebuggerStepThrough]
    internal static fm* AllocDisplayManagerHandle(fm* this_pointer)
    {
        // Same empty-handle pattern as AllocGCHandleSlot, for a slot that later holds a
        // DisplayManager: the target is null until SetDisplayManagerHandle is called.
        IntPtr hglobal = (IntPtr)GCHandle.Alloc((object)null);
        *(void**)this_pointer = hglobal.ToPointer();
        return this_pointer;
    }

    [DebuggerStepThrough]
    internal static void FreeDisplayManagerHandle(fm* this_pointer)
    {
        // Frees the handle and zeroes the slot. A second call on the same slot throws, because
        // IntPtr.Zero cannot be converted to a GCHandle.
        IntPtr intPtr = new IntPtr(*(long*)this_pointer);
        GCHandle gcHandle = (GCHandle)intPtr;
        gcHandle.Free();
        *(long*)this_pointer = 0L;
    }

    [DebuggerStepThrough]
    internal static fm* SetDisplayManagerHandle(fm* this_pointer, Solvimex.Display.DisplayManager t)
    {
        fm* this_pointer1;
        // Replaces the target of the existing handle; the slot must already hold a live handle
        // from AllocDisplayManagerHandle.
        IntPtr intPtr = new IntPtr(*(long*)this_pointer);
        GCHandle gcHandle = (GCHandle)intPtr;
        gcHandle.Target = (object)t;
        this_pointer1 = this_pointer;
        return this_pointer1;
    }

    internal static Solvimex.Display.DisplayManager GetDisplayManagerTarget(fm* this_pointer)
    {
        Solvimex.Display.DisplayManager manager2;
        // Returns null if no manager was stored. A target of another type makes the cast throw
        // InvalidCastException.
        IntPtr intPtr = new IntPtr(*(long*)this_pointer);
        GCHandle gcHandle = (GCHandle)intPtr;
        manager2 = (Solvimex.Display.DisplayManager)gcHandle.Target;
        return manager2;
    }

    internal static Solvimex.Display.DisplayManager GetDisplayManagerFromHandle(fm* this_pointer)
    {
        Solvimex.Display.DisplayManager manager2;
        // Identical to GetDisplayManagerTarget: it reads the same slot and casts the same way.
        IntPtr intPtr = new IntPtr(*(long*)this_pointer);
        GCHandle gcHandle = (GCHandle)intPtr;
        manager2 = (Solvimex.Display.DisplayManager)gcHandle.Target;
        return manager2;
    }

    [DebuggerStepThrough]
    internal static fn* AllocStringArrayHandle(fn* this_pointer)
    {
        // Empty-handle allocation for a slot that will hold a string array.
        IntPtr hglobal = (IntPtr)GCHandle.Alloc((object)null);
        *(void**)this_pointer = hglobal.ToPointer();
        return this_pointer;
    }

    [DebuggerStepThrough]
    internal static void FreeStringArrayHandle(fn* this_pointer)
    {
        // Frees the handle and zeroes the slot, with the same rule that a slot may be freed only
        // once.
        IntPtr intPtr = new IntPtr(*(long*)this_pointer);
        GCHandle gcHandle = (GCHandle)intPtr;
        gcHandle.Free();
        *(long*)this_pointer = 0L;
    }

    [DebuggerStepThrough]
    internal static fn* SetStringArrayHandle(fn* this_pointer, string[] t)
    {
        fn* this_pointer1;
        // Stores the array reference itself, not a copy, so later changes to its elements are
        // visible through the handle.
        IntPtr intPtr = new IntPtr(*(long*)this_pointer);
        GCHandle gcHandle = (GCHandle)intPtr;
        gcHandle.Target = (object)t;
        this_pointer1 = this_pointer;
        return this_pointer1;
    }

    internal static string[] GetStringArrayHandle(fn* this_pointer)
    {
        string[] strArray2;
        // Returns null if nothing was stored. A target of another type makes the cast throw
        // InvalidCastException.
        IntPtr intPtr = new IntPtr(*(long*)this_pointer);
        GCHandle gcHandle = (GCHandle)intPtr;
        strArray2 = (string[])gcHandle.Target;
        return strArray2;
    }

    internal static string[] GetStringArrayFromHandle(fn* this_pointer)
    {
        string[] strArray2;
        // Identical to GetStringArrayHandle.
        IntPtr intPtr = new IntPtr(*(long*)this_pointer);
        GCHandle gcHandle = (GCHandle)intPtr;
        strArray2 = (string[])gcHandle.Target;
        return strArray2;
    }

    internal static LongWrapper* AllocDisplayItemHandle(LongWrapper* this_pointer, Solvimex.Display.Type.DisplayItem t)
    {
        // Unlike the other Alloc methods, the handle gets its target t straight away, so no
        // separate Set step is needed.
        IntPtr hglobal = (IntPtr)GCHandle.Alloc((object)t);
        *(void**)this_pointer = hglobal.ToPointer();
        return this_pointer;
    }

    [SpecialName]
    internal static LongWrapper* CopyDisplayItemHandle(LongWrapper* this_pointer, LongWrapper* __that)
    {
        // Makes a second handle that points to the same DisplayItem as __that. Both wrappers share
        // the object but each owns its own handle, so each must be freed once, and freeing one
        // leaves the other usable. The previous slot value in this_pointer is overwritten without
        // being read.
        IntPtr intPtr1 = new IntPtr(*(long*)__that);
        GCHandle gcHandle1 = (GCHandle)intPtr1;
        IntPtr hglobal = (IntPtr)GCHandle.Alloc(gcHandle1.Target);
        *(void**)this_pointer = hglobal.ToPointer();
        return this_pointer;
    }

    [DebuggerStepThrough]
    internal static void FreeDisplayItemHandle(LongWrapper* this_pointer)
    {
        // Frees and zeroes the slot. The DisplayItem stays reachable through any copy made by
        // CopyDisplayItemHandle.
        IntPtr intPtr = new IntPtr(*(long*)this_pointer);
        GCHandle gcHandle = (GCHandle)intPtr;
        gcHandle.Free();
        *(long*)this_pointer = 0L;
    }

    internal static Solvimex.Display.Type.DisplayItem GetDisplayItemFromHandle(LongWrapper* this_pointer)
    {
        Solvimex.Display.Type.DisplayItem displayItem2;
        // The cast throws InvalidCastException if the target is not a DisplayItem, and the result
        // is null if the handle's target is null.
        IntPtr intPtr = new IntPtr(*(long*)this_pointer);
        GCHandle gcHandle = (GCHandle)intPtr;
        displayItem2 = (Solvimex.Display.Type.DisplayItem)gcHandle.Target;
        return displayItem2;
    }

    internal static int FocusItem(int nItem, int* pMsgId)
    {
        // Returns -1 and leaves pMsgId unwritten; nItem is ignored.
        int num = -1;
        return num;
    }

    internal static int GetDisplayItemInfo(uint* pItem1, uint* pItem2, int* pMsgId)
    {
        // Returns -1 without writing pItem1, pItem2 or pMsgId.
        int num = -1;
        return num;
    }

    internal static int GetCustomItemText(int nItem, char** ppItemText, int* pMessageId)
    {
        // *ppItemText is not set, so a caller must not use it after this -1 result.
        int num = -1;
        return num;
    }

    internal static int FnF5_DisplayChangeEvent()
    {
        // Returns -1 without doing anything else.
        int num = -1;
        return num;
    }

    internal static ATL.CAtlException* SetAtlExceptionHResult(ATL.CAtlException* this_pointer, int hr)
    {
        *(int*)this_pointer = hr;
        return this_pointer;
    }

    internal static int DeleteComCriticalSection(ATL.CComCriticalSection* this_pointer)
    {
        // The critical section sits at the start of the struct. It must not be entered again after
        // this call. The return value is always 0.
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)this_pointer);
        int num = 0;
        return num;
    }

    [SpecialName]
    internal static ATL.ie* AssignEnumeratorCopy(ATL.ie* _This, ATL.ie* _Right)
    {
        // Reads the IUnknown* stored at the start of _Right and hands it to but for _This; the
        // return value is _This, as an assignment operator returns.
        but((ATL.iv*)_This, *(IUnknown**)_Right);
        return _This;
    }

    [SpecialName]
    internal static ATL.ik* AssignPointerCopy(ATL.ik* _This, ATL.ik* _Right)
    {
        // Passes the IUnknown* from _Right's first field to AssignUnknownPointer, which hands it
        // on to bux.
        AssignUnknownPointer((ATL.il*)_This, *(IUnknown**)_Right);
        return _This;
    }

    internal static void ReleaseUnknownSlot(ATL.il* _This)
    {
        // Hands the slot to buw; this method does nothing else.
        buw((ATL.iw*)_This);
    }

    [SpecialName]
    internal static ATL.CComBSTR* AssignComBstr(ATL.CComBSTR* this_pointer, ATL.CComBSTR* src)
    {
        *(char**)this_pointer = AllocBstrCopy(src);
        // A null copy is an error only when src held a string. For an empty (null) src, a null
        // copy is the expected result. The error code passed to bsr is the same one
        // ThrowOutOfMemory uses.
        if (!IsBstrEmpty(src) && IsBstrEmpty(this_pointer))
            bsr(-2147024882);
        return this_pointer;
    }

    internal static char* AllocBstrCopy(ATL.CComBSTR* this_pointer)
    {
        char* chPtr1;
        // A null BSTR gives null. A non-null one is copied by its byte length from
        // SysStringByteLen, so embedded null characters and odd byte counts survive the copy.
        if (IsBstrEmpty(this_pointer))
            chPtr1 = (char*)0L;
        else if (*(long*)this_pointer != 0L)
        {
            IntPtr intPtr = new IntPtr(*(long*)this_pointer);
            char* p0 = (char*)intPtr.ToPointer();
            chPtr1 = SysAllocStringByteLen((sbyte*)p0, SysStringByteLen(p0));
        }
        else
        {
            IntPtr zero = IntPtr.Zero;
            char* p0 = (char*)zero.ToPointer();
            chPtr1 = SysAllocStringByteLen((sbyte*)p0, 0U);
        }
        return chPtr1;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsBstrEmpty(ATL.CComBSTR* this_pointer)
    {
        // Tests only for a null pointer, so an allocated zero-length BSTR counts as not empty.
        int flag = *(long*)this_pointer == 0L ? 1 : 0;
        return (byte)flag != (byte)0;
    }

    [SpecialName]
    internal static ATL.CComVariant* AssignComVariant(ATL.CComVariant* this_pointer, ATL.CComVariant* varSrc)
    {
        *(short*)this_pointer = (short)0;
        // The 16-bit type tag at the start is zeroed first. VariantCopy clears its destination
        // before copying, and with a zero (VT_EMPTY) tag that clear does nothing, instead of
        // acting on leftover bytes.
        buh(this_pointer, (tagVARIANT*)varSrc);
        return this_pointer;
    }

    internal static int CopyVariantFrom(ATL.CComVariant* this_pointer, tagVARIANT* pSrc)
    {
        // Returns VariantCopy's HRESULT unchanged; nothing here turns failures into exceptions.
        int num = VariantCopy((tagVARIANT*)this_pointer, pSrc);
        return num;
    }

    [SpecialName]
    internal static ATL.CHandle* AssignHandleTransfer(ATL.CHandle* this_pointer, ATL.CHandle* h)
    {
        *(long*)this_pointer = 0L;
        // Moves ownership from h. The destination is zeroed, then DetachHandleValue reads h's
        // value and zeroes h. Example: dest X and h Y become dest Y and h 0, and X is not closed
        // here.
        SetHandleValue(this_pointer, DetachHandleValue(h));
        return this_pointer;
    }

    internal static void SetHandleValue(ATL.CHandle* this_pointer, void* h)
    {
        *(void**)this_pointer = h;
    }

    internal static void* DetachHandleValue(ATL.CHandle* this_pointer)
    {
        void* voidPtr2;
        // The value is read before the field is zeroed, so the caller gets the handle and the
        // source no longer refers to it.
        void* voidPtr1 = *(void**)this_pointer;
        *(long*)this_pointer = 0L;
        voidPtr2 = voidPtr1;
        return voidPtr2;
    }

    internal static ATL.CAtlReleaseManagedClassFactories* ManagedClassFactoryRelease(ATL.CAtlReleaseManagedClassFactories* this_pointer)
    {
        // Returns this_pointer and does nothing else.
        return this_pointer;
    }

    internal static ATL.il* AssignUnknownPointer(ATL.il* this_pointer, IUnknown* lp)
    {
        // Hands lp to bux and returns the wrapper for chaining.
        bux((ATL.iw*)this_pointer, lp);
        return this_pointer;
    }

    internal static int MapErrorToHResult(int nError)
    {
        // Maps an error number to a call to bsr and returns nError unchanged. 0 and 80 call
        // nothing. 12 passes the same code ThrowOutOfMemory uses. 22 and 34 pass -2147024809.
        // Anything else passes -2147467259. Example: nError 22 calls bsr(-2147024809), then
        // returns 22 if bsr returns.
        switch (nError)
        {
            case 0:
            case 80:
                break;
            case 12:
                bsr(-2147024882);
                break;
            case 22:
            case 34:
                bsr(-2147024809);
                break;
            default:
                bsr(-2147467259);
                break;
        }
        int num = nError;
        return num;
    }

    internal static void CopyMemorySafe(void* _S1, ulong _S1max, void* _S2, ulong _N)
    {
        // memmove_s handles overlapping ranges. Its nonzero error number goes through
        // MapErrorToHResult, so a failure to copy reaches bsr. _S1max is the destination size in
        // bytes.
        MapErrorToHResult(memmove_s(_S1, _S1max, _S2, _N));
    }

    internal static void* PlacementNew(ulong _Size, void* _Where)
    {
        // _Size is ignored; the object is built at _Where, which is returned as given.
        void* voidPtr = _Where;
        return voidPtr;
    }

    /// <summary>
    /// This placement delete frees nothing, because placement new allocated nothing.
    /// </summary>
    internal static void delete(void* memory, void* place)
    {
    }

    internal static void FreeAtlPlexChain(ATL.CAtlPlex* _This)
    {
        // Frees each block in a chain linked through its first field. The next pointer is read
        // before free, so freed memory is never touched. A null _This frees nothing.
        ATL.CAtlPlex* pPlex1 = _This;
        while (pPlex1 != null)
        {
            ATL.CAtlPlex* pPlex2 = *(ATL.CAtlPlex**)pPlex1;
            free((void*)pPlex1);
            pPlex1 = pPlex2;
        }
    }

    internal static int TryAddUInt64(ulong* ptResult, ulong tLeft, ulong tRight)
    {
        int num;
        // Overflow is checked without overflowing: the sum exceeds ulong.MaxValue exactly when
        // MaxValue - tLeft < tRight. Example: tLeft = MaxValue - 5 and tRight = 6 give 5 < 6, so
        // the error code is returned and *ptResult is not written.
        if (ulong.MaxValue - tLeft < tRight)
            num = -2147024809;
        else
        {
            *(long*)ptResult = (long)(tLeft + tRight);
            num = 0;
        }
        return num;
    }

    internal static int TryMultiplyUInt64(ulong* ptResult, ulong tLeft, ulong tRight)
    {
        int num;
        // A zero tLeft is handled first, which avoids dividing by zero below. Otherwise the
        // product overflows exactly when MaxValue / tLeft < tRight. Example: tLeft = tRight = 2^32
        // gives 2^32 - 1 < 2^32, so the result is -2147024809, the same code TryAddUInt64 returns
        // on overflow.
        if (tLeft == 0UL)
        {
            *(long*)ptResult = 0L;
            num = 0;
        }
        else if (ulong.MaxValue / tLeft < tRight)
            num = -2147024809;
        else
        {
            *(long*)ptResult = (long)(tLeft * tRight);
            num = 0;
        }
        return num;
    }

    internal static void InitDisplayPathArray(ATL.oj* _This)
    {
        // Passes size 0 and -1 to bwe for this array.
        bwe(_This, 0UL, -1);
    }

    internal static DISPLAYCONFIG_PATH_INFO* GetDisplayPathInfoPtr(ATL.oj* _This)
    {
        // Returns the element pointer kept in the array's first field, without checking it or the
        // element count.
        DISPLAYCONFIG_PATH_INFO* pT1 = *(DISPLAYCONFIG_PATH_INFO**)_This;
        return pT1;
    }

    internal static void InitDisplayModeArray(ATL.ok* _This)
    {
        // Passes the same size 0 and -1 arguments to bwh for the mode array.
        bwh(_This, 0UL, -1);
    }

    internal static DISPLAYCONFIG_MODE_INFO* GetDisplayModeInfoPtr(ATL.ok* _This)
    {
        // Returns the element pointer kept in the array's first field.
        DISPLAYCONFIG_MODE_INFO* pT1 = *(DISPLAYCONFIG_MODE_INFO**)_This;
        return pT1;
    }

    internal static void IterateDisplayPathElements(DISPLAYCONFIG_PATH_INFO* pElements, ulong nElements)
    {
        // Only counts up to nElements and never reads pElements, so the pointer value has no
        // effect. The two loops below behave the same way.
        ulong index = 0UL;
        while (index < nElements)
            ++index;
    }

    internal static void IterateDisplayModeElements(DISPLAYCONFIG_MODE_INFO* pElements, ulong nElements)
    {
        ulong index = 0UL;
        while (index < nElements)
            ++index;
    }

    internal static void IterateUIntElements(uint* pElements, ulong nElements)
    {
        ulong index = 0UL;
        while (index < nElements)
            ++index;
    }

    internal static void CopyUIntElements(uint* pDest, uint* pSrc, ulong nElements)
    {
        // Elements are 4 bytes each, and the destination capacity is taken to equal the copy size.
        // Example: 10 elements copy 40 bytes.
        CopyMemorySafe((void*)pDest, nElements * 4UL, (void*)pSrc, nElements * 4UL);
    }

    internal static uint ReadUIntElement(uint* element)
    {
        uint num2;
        // Reads the element as a signed int and reinterprets it as uint, which keeps every bit.
        uint num1 = (uint)*(int*)element;
        num2 = num1;
        return num2;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AreUIntElementsEqual(uint* element1, uint* element2)
    {
        // Compares the two 32-bit values bit for bit; the extra flags only turn the result into a
        // bool.
        int flag1 = *(int*)element1 == *(int*)element2 ? 1 : 0;
        int flag2 = flag1 != 0 ? 1 : 0;
        return (byte)flag2 != (byte)0;
    }

    internal static void CopyDisplayPathElements(DISPLAYCONFIG_PATH_INFO* pDest, DISPLAYCONFIG_PATH_INFO* pSrc, ulong nElements)
    {
        // Each DISPLAYCONFIG_PATH_INFO counts as 72 bytes here, so 3 elements copy 216 bytes.
        CopyMemorySafe((void*)pDest, nElements * 72UL, (void*)pSrc, nElements * 72UL);
    }

    internal static void CopyDisplayModeElements(DISPLAYCONFIG_MODE_INFO* pDest, DISPLAYCONFIG_MODE_INFO* pSrc, ulong nElements)
    {
        // Each DISPLAYCONFIG_MODE_INFO counts as 64 bytes, so 2 elements copy 128 bytes.
        CopyMemorySafe((void*)pDest, nElements * 64UL, (void*)pSrc, nElements * 64UL);
    }

    internal static ATL.om.CPair* InitPairWithKey(ATL.om.CPair* this_pointer, uint key)
    {
        *(int*)this_pointer = (int)key;
        return this_pointer;
    }

    internal static char* wcsstr(char* _Str, char* _SubStr)
    {
        // Forwards to FindSubstring and returns its result unchanged.
        char* chPtr = FindSubstring(_Str, _SubStr);
        return chPtr;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsIntelWrapperEnabled(Solvimex.Display.Control.Intel.IntelCUIWrapper* this_pointer)
    {
        // The wrapper counts as enabled when its first byte is nonzero.
        bool flag = *(byte*)this_pointer != (byte)0;
        return flag;
    }

    internal static void* DestroyIntelWrapper(Solvimex.Display.Control.Intel.IntelCUIWrapper* this_pointer, uint flags)
    {
        // bxw's cleanup runs first. The object is freed only when bit 0 of flags is set, and the
        // address is returned either way.
        bxw(this_pointer);
        if (((ulong)flags & 1UL) != 0UL)
            delete((void*)this_pointer);
        void* voidPtr2;
        void* voidPtr1 = (void*)this_pointer;
        voidPtr2 = voidPtr1;
        return voidPtr2;
    }

    internal static void IterateNvDisplayHandles(NvDisplayHandle__** pElements, ulong nElements)
    {
        // Counts up to nElements without reading any handle.
        ulong index = 0UL;
        while (index < nElements)
            ++index;
    }

    internal static uint ReadIntElement(int* element)
    {
        uint num2;
        // Same reinterpretation as ReadUIntElement, starting from an int pointer.
        uint num1 = (uint)*element;
        num2 = num1;
        return num2;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AreIntElementsEqual(int* element1, int* element2)
    {
        // Compares the two 32-bit values and returns the result as a bool.
        int flag1 = *element1 == *element2 ? 1 : 0;
        int flag2 = flag1 != 0 ? 1 : 0;
        return (byte)flag2 != (byte)0;
    }

    internal static void CopyNvDisplayHandles(NvDisplayHandle__** pDest, NvDisplayHandle__** pSrc, ulong nElements)
    {
        // Each handle is an 8-byte pointer here, so 4 handles copy 32 bytes.
        CopyMemorySafe((void*)pDest, nElements * 8UL, (void*)pSrc, nElements * 8UL);
    }

    internal static ATL.rb.CPair* InitPairWithIntKey(ATL.rb.CPair* this_pointer, int key)
    {
        *(int*)this_pointer = key;
        return this_pointer;
    }

    internal static void* AllocateBuffer(int iSize)
    {
        void* voidPtr;
        // iSize goes to malloc after an unsigned widening, so a negative size such as -1 becomes
        // 18446744073709551615. A failed malloc returns null, which is passed straight back.
        void* ptr1 = malloc((ulong)iSize);
        voidPtr = ptr1;
        return voidPtr;
    }

    internal static void FreeBufferIfSet(void** lpBuffer)
    {
        // The pointer is set to null after free, so a second call on the same variable does
        // nothing.
        if (*lpBuffer != null)
        {
            free(*lpBuffer);
            *lpBuffer = null;
        }
    }

    internal static ATL.vc* InitAtlStringEmpty(ATL.vc* this_pointer)
    {
        // Passes this string's data to caj together with whatever can() returns.
        caj((ATL.vh*)this_pointer, can());
        return this_pointer;
    }

    internal static void DisposeAtlString(ATL.vc* this_pointer)
    {
        // Hands the string to ReleaseStringData, which releases through the data header.
        ReleaseStringData((ATL.vh*)this_pointer);
    }

    internal static ATL.vc* ConcatStringCharsWrapped(ATL.vc* this_pointer, char* pszSrc)
    {
        // Appends pszSrc and returns the same object so calls can be chained.
        ConcatStringChars((ATL.vh*)this_pointer, pszSrc);
        ATL.vc* return_value = this_pointer;
        return return_value;
    }

    internal static ATL.vc* AssignStringCharsWrapped(ATL.vc* this_pointer, char* pszSrc)
    {
        // Replaces the contents with pszSrc and returns the same object.
        AssignStringCharsChain((ATL.vh*)this_pointer, pszSrc);
        ATL.vc* return_value = this_pointer;
        return return_value;
    }

    internal static char* GetStringDataPtr(ATL.vh* this_pointer)
    {
        // The first field holds the character pointer itself, not the header.
        char* chPtr = *(char**)this_pointer;
        return chPtr;
    }

    internal static void ReleaseStringData(ATL.vh* this_pointer)
    {
        ATL.CStringData* pData = GetStringDataHeader(this_pointer);
        // Finds the header that sits before the characters and passes it to bzq.
        bzq(pData);
    }

    internal static ATL.vh* ConcatStringChars(ATL.vh* this_pointer, char* pszSrc)
    {
        AppendStringChars(this_pointer, pszSrc);
        ATL.vh* simpleStringT = this_pointer;
        return simpleStringT;
    }

    internal static ATL.vh* AssignStringCharsChain(ATL.vh* this_pointer, char* pszSrc)
    {
        AssignStringChars(this_pointer, pszSrc);
        ATL.vh* simpleStringT = this_pointer;
        return simpleStringT;
    }

    internal static void AssignStringChars(ATL.vh* this_pointer, char* pszSrc)
    {
        // The length comes from GetStringLength, so a null pszSrc is passed on as a 0-character
        // string.
        cao(this_pointer, pszSrc, GetStringLength(pszSrc));
    }

    internal static void AppendStringChars(ATL.vh* this_pointer, char* pszSrc)
    {
        // Appends pszSrc using the same null-means-0 length rule as AssignStringChars.
        cap(this_pointer, pszSrc, GetStringLength(pszSrc));
    }

    internal static void AttachStringData(ATL.vh* this_pointer, ATL.CStringData* pData)
    {
        *(void**)this_pointer = bzn(pData);
    }

    internal static ATL.CStringData* GetStringDataHeader(ATL.vh* this_pointer)
    {
        // The header takes up the 24 bytes just before the characters. Example: characters at
        // 0x1018 put the header at 0x1000.
        ATL.CStringData* pStringData = (ATL.CStringData*)(*(long*)this_pointer - 24L);
        return pStringData;
    }

    internal static int GetStringLength(char* psz)
    {
        int num2;
        // Returns 0 for null; otherwise wcslen counts UTF-16 characters, not bytes, and the count
        // is cast to int.
        int num1 = (psz == null ? 0 : (int)wcslen(psz));
        num2 = num1;
        return num2;
    }

    internal static char* GetStringBufferMinLength(ATL.vh* this_pointer, int nMinBufferLength)
    {
        // Passes the minimum length on to cbb and returns the buffer pointer it gives back.
        char* chPtr = cbb(this_pointer, nMinBufferLength);
        return chPtr;
    }

    internal static char* GetStringBufferPtr(ATL.vh* _This)
    {
        // Reads the same first field as GetStringDataPtr.
        char* chPtr = *(char**)_This;
        return chPtr;
    }

    internal static void SetStringLength(ATL.vh* this_pointer, int nNewLength)
    {
        // Passes the new length on to cbc.
        cbc(this_pointer, nNewLength);
    }

    internal static void CopyCharsSafe(char* pchDest, ulong nDestLen, char* pchSrc, int nChars)
    {
        // Counts are in UTF-16 characters, and each is doubled to get bytes. Example: nDestLen 10
        // and nChars 4 give a 20-byte destination and an 8-byte copy.
        memcpy_s((void*)pchDest, nDestLen * 2UL, (void*)pchSrc, (ulong)nChars * 2UL);
    }

    internal static void MoveCharsSafe(char* pchDest, ulong nDestLen, char* pchSrc, int nChars)
    {
        // Uses the same character-to-byte doubling as CopyCharsSafe, but memmove_s copes with
        // overlapping source and destination.
        memmove_s((void*)pchDest, nDestLen * 2UL, (void*)pchSrc, (ulong)nChars * 2UL);
    }

    internal static void ThrowOutOfMemory()
    {
        // The same code that AssignComBstr and MapErrorToHResult's case 12 pass to bsr.
        bsr(-2147024882);
    }

    internal static byte* GetByteBufferPtr(ATL.vj* this_pointer)
    {
        // Returns the byte pointer kept in the first field.
        byte* numPtr = *(byte**)this_pointer;
        return numPtr;
    }

    internal static void IterateByteElements(byte* pElements, ulong nElements)
    {
        // Counts up to nElements without reading any byte.
        ulong index = 0UL;
        while (index < nElements)
            ++index;
    }

    internal static void* DestroyStringDescriptor(CDisplayLinkUSB.CStringDescriptor* this_pointer, uint flags)
    {
        // cby's cleanup runs first. The descriptor is freed only when bit 0 of flags is set.
        cby(this_pointer);
        if (((ulong)flags & 1UL) != 0UL)
            delete((void*)this_pointer);
        return (void*)this_pointer;
    }

    internal static void CopyByteElements(byte* pDest, byte* pSrc, ulong nElements)
    {
        // Elements are single bytes, so the element count is also the byte count for both sizes.
        CopyMemorySafe((void*)pDest, nElements, (void*)pSrc, nElements);
    }

    internal static void CopyStringDescriptors(CDisplayLinkUSB.CStringDescriptor* pDest, CDisplayLinkUSB.CStringDescriptor* pSrc, ulong nElements)
    {
        // Each CStringDescriptor counts as 48 bytes here, so 2 descriptors copy 96 bytes.
        CopyMemorySafe((void*)pDest, nElements * 48UL, (void*)pSrc, nElements * 48UL);
    }

    internal static int IsEqualGUID(_GUID* rguid1, _GUID* rguid2)
    {
        // A GUID is compared as its 16 raw bytes. The result is 1 when they are all identical and
        // 0 otherwise, returned as an int rather than a bool.
        int flag1 = memcmp((void*)rguid1, (void*)rguid2, 16UL) == 0 ? 1 : 0;
        int flag2 = flag1;
        return flag2;
    }

}
