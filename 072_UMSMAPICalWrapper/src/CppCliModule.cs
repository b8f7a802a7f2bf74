/*
 * Bridges managed code to native routines for time, memory, exception, time-zone and
 * recurrence-pattern handling, converts native calendar codes into managed enums, and runs the
 * module's load and unload sequence. LoadCppModule keeps a load-error message in a GC handle
 * stored in the first eight bytes of the LanguageSupport block. It counts the domain in
 * ActiveDomainCount, runs InitializeModule, and on failure reverses the count before throwing with
 * whatever message was last stored. OnUnloadEvent and OnProcessExit run the exit callbacks, and
 * the last domain to leave also triggers process shutdown. The thread-state helpers keep a
 * reference-counted lock object, and the exit lists start as pointer-encoded 256-byte blocks, all
 * held in FixedAddressValueType statics.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using UMSMAPICalWrapper;
using b;
using d;
using e;
using m;
using std;

internal partial class CppCliModule
{
	/// <summary>
	/// OnUnloadEvent swaps this from 0 to 1 with Interlocked.Exchange, so only the first call that
	/// sees 0 runs the exit work; ClearStartupFlag puts it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int ExitCallbackRan;

	/// <summary>
	/// Set to (Progress)0 by ResetInitProgress.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress InitProgress;

	/// <summary>
	/// Set to (Progress)0 by ResetShutdownProgress.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress ShutdownProgress;

	/// <summary>
	/// OnUnloadEvent does nothing while this is 0; ClearUnloadRegistered sets it to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int UnloadEventsRegistered;

	/// <summary>
	/// ClearNativeInitialized sets this to false.
	/// </summary>
	[FixedAddressValueType]
	internal static bool NativeInitialized;

	/// <summary>
	/// Set to (Progress)0 by ResetAppDomainProgress.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress AppDomainProgress;

	/// <summary>
	/// Set to (Progress)0 by ResetUnloadProgress.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress UnloadProgress;

	/// <summary>
	/// _initatexit_app_domain sets this equal to __onexitbegin_app_domain, so begin equal to end
	/// describes a list with no entries yet.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// GetThreadStateValue treats a null value as no state, and SetThreadStateValue sets it to null
	/// before storing a new value.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static void* ThreadStateHandle;

	/// <summary>
	/// Updated with plain ++ and -- rather than Interlocked; when DecrementThreadRef brings it to
	/// 0, FreeThreadState runs.
	/// </summary>
	[FixedAddressValueType]
	internal static int ThreadStateRefCount;

	/// <summary>
	/// Capacity in slots; 32 comes from the 256-byte block divided into 8-byte function-pointer
	/// slots.
	/// </summary>
	[FixedAddressValueType]
	internal static ulong __exit_list_size_app_domain;

	/// <summary>
	/// Holds the EncodePointer form of the block address, so DecodePointer must be applied before
	/// it is dereferenced.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// Reverses EncodePointer; the exit-list pointers stored by _initatexit_m and
	/// _initatexit_app_domain need it before use.
	/// </summary>
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Winapi)]
	public unsafe static extern void* DecodePointer(void* _Ptr);

	/// <summary>
	/// The encoded value is not a usable address until DecodePointer is applied to it.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Winapi)]
	public unsafe static extern void* EncodePointer(void* _Ptr);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void GetSystemTime(_SYSTEMTIME* systemTime);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[DllImport("", SetLastError = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "")]
	internal unsafe static extern int SystemTimeToFileTime(_SYSTEMTIME* systemTime, _FILETIME* fileTime);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* AllocateRaw(ulong size);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __ExceptionPtrDestroy(void* exceptionPtr);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void delete(void* block, ulong size);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	internal unsafe static extern void __std_exception_copy(__std_exception_data* source, __std_exception_data* destination);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __ExceptionPtrCopy(void* destination, void* source);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern void* memcpy(void* destination, void* source, ulong count);

	/// <summary>
	/// Releases what a TimeZoneDefinition holds; DeleteTimeZoneDefinition calls this before it
	/// optionally frees the 32-byte block itself.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ReleaseTimeZoneDefinition(TimeZoneDefinition* definition);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetTimeZoneBias(TimeZoneDefinition* definition);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetTimeZoneRuleCount(TimeZoneDefinition* definition);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern char* GetTimeZoneName(TimeZoneDefinition* definition);

	/// <summary>
	/// The rule index is passed by pointer rather than by value.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern TZRule* GetTimeZoneRule(TimeZoneDefinition* definition, int* index);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void FreeBlock(void* block, ulong size);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void FreeBlock(void* block);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	internal unsafe static extern void __std_exception_destroy(__std_exception_data* data);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern void _invalid_parameter_noinfo_noreturn();

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern void DisposeRecurrencePattern(AppointmentRecurrencePatternStruct* pattern);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern AppointmentRecurrencePatternStruct* CreateRecurrencePattern(byte* data, int length);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern cx* InitializeByteString(cx* target, byte* data, int length);

	/// <summary>
	/// The boolean result is marshalled as a single byte; on success the definition is written
	/// through the double pointer.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool TryGetRecordBytes(uint size, byte* data, TimeZoneDefinition** definition);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal unsafe static extern void* _getFiberPtrId();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _cexit();

	[SuppressUnmanagedCodeSecurity]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern void Sleep(uint milliseconds);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern void abort();

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	internal static extern void __security_init_cookie();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* exceptionPointers);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void** __current_exception_context();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	internal static extern void terminate();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void** __current_exception();

	/// <summary>
	/// Placement form: the memory is already supplied by the caller, so the size and tag are
	/// ignored and _Where comes back unchanged.
	/// </summary>
	internal unsafe static void* AllocatePlacement(ulong __unnamed000, void* _Where, d.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	internal unsafe static void DestroyExceptionPtr(exception_ptr* exceptionPtr)
	{
		__ExceptionPtrDestroy((void*)exceptionPtr);
	}

	/// <summary>
	/// Copies only the first eight bytes, the single pointer-sized field, from _Right into target.
	/// </summary>
	internal unsafe static _Iterator_base12* CopyIteratorBase(_Iterator_base12* target, _Iterator_base12* _Right)
	{
		*(long*)target = *(long*)_Right;
		return target;
	}

	/// <summary>
	/// Reads the first eight bytes as the data pointer, so an array counts as empty exactly when
	/// that pointer is zero.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsByteArrayEmpty(UMSMAPICalWrapper.byte_array* array)
	{
		return 0 == *(long*)array;
	}

	/// <summary>
	/// Returns the same eight-byte value that IsByteArrayEmpty tests, reinterpreted as a byte
	/// pointer.
	/// </summary>
	internal unsafe static byte* GetByteArrayData(UMSMAPICalWrapper.byte_array* array)
	{
		return (byte*)*(long*)array;
	}

	/// <summary>
	/// The conversion from the integer time value happens in FromRTime; the result is wrapped in a
	/// new CalInstanceDate.
	/// </summary>
	internal static CalInstanceDate ToCalInstanceDate(int RTime)
	{
		CalInstanceDate instanceDate = new CalInstanceDate();
		DateTime value = FromRTime(RTime);
		instanceDate.Value = value;
		return instanceDate;
	}

	/// <summary>
	/// Any code outside the seven listed cases stays UDEF; for example, 8204 gives ORB_MONTHLY and
	/// 9999 gives UDEF.
	/// </summary>
	internal static CalRecurFrequency ToCalRecurFrequency(int eFrequency)
	{
		CalRecurFrequency result = CalRecurFrequency.UDEF;
		switch (eFrequency)
		{
		case 8202:
			result = CalRecurFrequency.ORB_DAILY;
			break;
		case 8203:
			result = CalRecurFrequency.ORB_WEEKLY;
			break;
		case 8204:
			result = CalRecurFrequency.ORB_MONTHLY;
			break;
		case 8205:
			result = CalRecurFrequency.ORB_YEARLY;
			break;
		case 8225:
			result = CalRecurFrequency.ERB_END;
			break;
		case 8226:
			result = CalRecurFrequency.ERB_AFTERNOCCUR;
			break;
		case 8227:
			result = CalRecurFrequency.ERB_NOEND;
			break;
		}
		return result;
	}

	internal static CalPatternType ToCalPatternType(int ePattern)
	{
		// Unknown codes also give Minute, so an input of 5 cannot be told apart from 0 once
		// converted.
		CalPatternType result = CalPatternType.Minute;
		switch (ePattern)
		{
		case 0:
			result = CalPatternType.Minute;
			break;
		case 1:
			result = CalPatternType.Week;
			break;
		case 2:
			result = CalPatternType.Month;
			break;
		case 3:
			result = CalPatternType.MonthNth;
			break;
		case 4:
			result = CalPatternType.MonthEnd;
			break;
		case 10:
			result = CalPatternType.HjMonth;
			break;
		case 11:
			result = CalPatternType.HjMonthNth;
			break;
		case 12:
			result = CalPatternType.HjMonthEnd;
			break;
		}
		return result;
	}

	internal static CalFirstDOW ToCalFirstDow(int firstDOW)
	{
		// Any zero or negative input is clamped to Sunday; for example, -2 gives Sunday.
		if (firstDOW <= 0)
		{
			return CalFirstDOW.Sunday;
		}
		int num;
		// Values 1 to 6 are cast directly, so 3 gives (CalFirstDOW)3, while 7 or more falls back
		// to the enum value 0.
		if (firstDOW <= 6)
		{
			num = firstDOW;
		}
		else
		{
			num = 0;
		}
		return (CalFirstDOW)num;
	}

	/// <summary>
	/// Bit 0 of flags decides whether the 32-byte block is also freed; the pointer is returned
	/// either way, so callers must not use it after passing a flags value with bit 0 set.
	/// </summary>
	internal unsafe static void* DeleteTimeZoneDefinition(TimeZoneDefinition* definition, uint flags)
	{
		ReleaseTimeZoneDefinition(definition);
		if (0 != (flags & 1))
		{
			delete((void*)definition, 32uL);
		}
		return definition;
	}

	/// <summary>
	/// Returns target as it is; nothing is read from source.
	/// </summary>
	[SpecialName]
	internal unsafe static di* AssignIterator(di* target, di* source)
	{
		return target;
	}

	/// <summary>
	/// Returns target as it is; nothing is read from source.
	/// </summary>
	[SpecialName]
	internal unsafe static dj* AssignContainer(dj* target, dj* source)
	{
		return target;
	}

	internal unsafe static void* AllocatePlacement(ulong __unnamed000, void* _Where, e.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	internal unsafe static void* AllocatePlacement(ulong _Size, void* _Where)
	{
		return _Where;
	}

	internal unsafe static void ResetContainerBase(_Container_base0* container)
	{
	}

	internal unsafe static void CopyContainerBase(_Container_base0* container, _Container_base0* source)
	{
	}

	internal unsafe static void AssignFakeAllocator(_Container_base0* container, _Fake_allocator* allocator)
	{
	}

	/// <summary>
	/// Reinterprets the argument as a dg pointer and returns whatever GetIteratorPointer gives for
	/// it.
	/// </summary>
	internal unsafe static char* GetStringData(cx* list)
	{
		return GetIteratorPointer((dg*)list);
	}

	internal unsafe static cx* AssignString(cx* list, cx* _Right)
	{
		// Guards self-assignment so TidyString never runs on the object that CopyStringFrom is
		// about to read from.
		if (list == _Right)
		{
			return list;
		}
		TidyString(list);
		CopyStringFrom(list, _Right);
		return list;
	}

	internal unsafe static void ResetCharBuffer(dc* container)
	{
	}

	internal unsafe static void ResetDg(dg* iterator)
	{
	}

	internal unsafe static di* CastToIterator(cx* list)
	{
		return (di*)list;
	}

	internal unsafe static void ResetBxty(dg._Bxty* value)
	{
	}

	internal unsafe static di* CastToIteratorFromDc(dc* container)
	{
		return (di*)container;
	}

	internal unsafe static void ResetStringPair(cx* list, cx* _Right)
	{
	}

	internal unsafe static void ResetBxtyCopy(dg._Bxty* value)
	{
	}

	internal unsafe static void ResetDgInstance(dg* iterator)
	{
	}

	/// <summary>
	/// Copies one 16-bit char unit.
	/// </summary>
	internal unsafe static void CopyChar(char* _Left, char* _Right)
	{
		*(ushort*)_Left = *(ushort*)_Right;
	}

	/// <summary>
	/// _Count is in chars, so the byte count is doubled: 5 chars copy 10 bytes. Because memcpy is
	/// used, the two ranges must not overlap.
	/// </summary>
	internal unsafe static char* CopyChars(char* _First1, char* _First2, ulong _Count)
	{
		memcpy((void*)_First1, (void*)_First2, _Count * 2);
		return _First1;
	}

	internal unsafe static cx* ForwardString(cx* _Arg)
	{
		return _Arg;
	}

	internal unsafe static cx* ForwardStringValue(cx* _Val)
	{
		return _Val;
	}

	internal unsafe static void ResetIterator(di* _Left, di* _Right)
	{
	}

	internal unsafe static di* ForwardIterator(di* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// The tag only selects this overload; the work is InitializeIteratorBase on the same address
	/// seen as a dg.
	/// </summary>
	internal unsafe static dc* ConstructContainer(dc* container, _Zero_then_variadic_args_t tag)
	{
		InitializeIteratorBase((dg*)container);
		return container;
	}

	internal unsafe static dg* ForwardDg(dg* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Copies the eight-byte pointer value from source into _Obj.
	/// </summary>
	internal unsafe static void CopyPointer(char** _Obj, char** source)
	{
		*(long*)_Obj = *(long*)source;
	}

	internal unsafe static char* ForwardPointer(char* _Ptr)
	{
		return _Ptr;
	}

	internal unsafe static void ResetPointer(char** _Obj)
	{
	}

	internal unsafe static di* AssignIterator(di* iterator)
	{
		return iterator;
	}

	internal unsafe static char** ForwardPointerValue(char** _Val)
	{
		return _Val;
	}

	internal unsafe static char** ForwardPointerArgument(char** _Arg)
	{
		return _Arg;
	}

	internal unsafe static void* AllocatePlacement(ulong __unnamed000, void* _Where, m.__clr_placement_new_t __unnamed002)
	{
		return _Where;
	}

	/// <summary>
	/// Always throws; the primary failure and the one raised while cleaning up are both carried in
	/// the new exception.
	/// </summary>
	internal static void ThrowNestedLoadError(Exception innerException, Exception nestedException)
	{
		throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	/// <summary>
	/// Always throws, so code after a call to this never runs.
	/// </summary>
	internal static void ThrowModuleLoadError(string errorMessage)
	{
		throw new ModuleLoadException(errorMessage);
	}

	internal static void ThrowModuleLoadError(string errorMessage, Exception innerException)
	{
		throw new ModuleLoadException(errorMessage, innerException);
	}

	/// <summary>
	/// Handlers added here are what OnUnloadEvent is wired through by RegisterUnloadEvents.
	/// </summary>
	internal static void RegisterUnloadHandler(EventHandler handler)
	{
		ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool __scrt_is_safe_for_managed_code()
	{
		// Returns false when the recorded reason is 0 or 1 and true for any other value, for
		// example 2.
		uint num = __scrt_native_dllmain_reason;
		if ((num == 0u) || ((num == 1u)))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// The cookie is not used; GC.KeepAlive receives a boxed int, and the result is always 0.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static int KeepAliveCookie(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ShouldRunShutdown()
	{
		int num;
		// True in two cases: the process is initialized but ProcessStarted is false, or the app
		// domain is initialized, AppDomainStarted is false and the native startup state is 0.
		if ((IsProcessInitialized() && (!ProcessStarted)) || (IsAppDomainInitialized() && (!AppDomainStarted) && (int)__scrt_current_native_startup_state == 0))
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		return (byte)num != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsInitialized()
	{
		return Initialized;
	}

	internal static void ClearUnloadRegistered()
	{
		UnloadEventsRegistered = 0;
	}

	internal static void ClearStartupFlag()
	{
		ExitCallbackRan = 0;
	}

	internal static void ClearNativeInitialized()
	{
		NativeInitialized = false;
	}

	internal static void ResetAppDomainProgress()
	{
		AppDomainProgress = (Progress)0;
	}

	internal static void ResetInitProgress()
	{
		InitProgress = (Progress)0;
	}

	internal static void ResetUnloadProgress()
	{
		UnloadProgress = (Progress)0;
	}

	internal static void ResetShutdownProgress()
	{
		ShutdownProgress = (Progress)0;
	}

	/// <summary>
	/// Stores the message first, so if InitializeDefaultDomain throws, anyone who reads the slot
	/// through GetLoadErrorMessage, such as LoadCppModule's handlers, reports this text.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static void OnAppDomainInitFailed(LanguageSupport* languageSupport)
	{
		SetLoadErrorMessage((GcHandleSlot*)languageSupport, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		InitializeDefaultDomain();
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void RegisterUnloadEvents(LanguageSupport* languageSupport)
	{
		// Same pattern as OnAppDomainInitFailed: the message is set before registering, so a
		// failure during registration is reported with it.
		SetLoadErrorMessage((GcHandleSlot*)languageSupport, "The C++ module failed to load during registration for the unload events.\n");
		RegisterUnloadHandler(OnUnloadEvent);
	}

	[SecurityCritical]
	internal static void RunAppExitCallback()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Order matters: the exit callback runs first, and _cexit runs only when NativeStartupOwned is
	/// set, after which the native state is returned to uninitialized and ownership cleared. The
	/// cookie is not used and the result is always 0.
	/// </summary>
	[SecurityCritical]
	internal unsafe static int OnProcessExit(void* cookie)
	{
		_exit_callback();
		ProcessStarted = false;
		if (NativeStartupOwned)
		{
			_cexit();
			__scrt_current_native_startup_state = __scrt_native_startup_state.__scrt_uninitialized;
			NativeStartupOwned = false;
		}
		AppDomainStarted = false;
		return 0;
	}

	[PrePrepareMethod]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void OnUnloadEvent(object sender, EventArgs e)
	{
		// The Exchange lets only the first call through, even if the handler fires more than once.
		// The count is decremented before the callback so the flag records whether this was the
		// last domain: 2 becomes 1 and runs only the app exit callback, while 1 becomes 0 and also
		// runs process shutdown.
		if (UnloadEventsRegistered != 0)
		{
			if (Interlocked.Exchange(ref ExitCallbackRan, 1) == 0)
			{
				bool flag = Interlocked.Decrement(ref ActiveDomainCount) == 0;
				RunAppExitCallback();
				if (flag)
				{
					RunProcessShutdown();
				}
			}
		}
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void OnLoadFailure(LanguageSupport* languageSupport, Exception innerException)
	{
		// Undoes the increment made in LoadCppModule using the same last-domain rule as
		// OnUnloadEvent.
		try
		{
			bool flag = Interlocked.Decrement(ref ActiveDomainCount) == 0;
			RunAppExitCallback();
			if (flag)
			{
				RunProcessShutdown();
			}
		}
		catch (Exception ex)
		{
			ThrowNestedLoadError(innerException, ex);
		}
		catch
		{
			ThrowNestedLoadError(innerException, null);
		}
	}

	/// <summary>
	/// Allocates the GC handle in the first eight bytes of the block; this must happen before any
	/// SetLoadErrorMessage or GetLoadErrorMessage on it.
	/// </summary>
	[SecurityCritical]
	internal unsafe static LanguageSupport* InitializeLanguageSupport(LanguageSupport* languageSupport)
	{
		AllocGcHandle((GcHandleSlot*)languageSupport);
		return languageSupport;
	}

	/// <summary>
	/// Frees that handle and zeroes the slot, so DisposeLanguageSupport must come after the last
	/// message read.
	/// </summary>
	[SecurityCritical]
	internal unsafe static void DisposeLanguageSupport(LanguageSupport* languageSupport)
	{
		FreeGcHandle((GcHandleSlot*)languageSupport);
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void LoadCppModule(LanguageSupport* languageSupport)
	{
		// Records whether ActiveDomainCount was incremented, so the failure path undoes it only
		// when it actually happened.
		bool flag = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			// Default message; later steps inside InitializeModule may replace it, and the catch
			// reports whichever text was stored last.
			SetLoadErrorMessage((GcHandleSlot*)languageSupport, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			// The increment and flag sit in a finally block inside a prepared constrained region,
			// so they take effect together and are not split by an asynchronous interruption.
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref ActiveDomainCount);
				flag = true;
			}
			InitializeModule(languageSupport);
		}
		catch (Exception ex)
		{
			if (flag)
			{
				OnLoadFailure(languageSupport, ex);
			}
			ThrowModuleLoadError(GetLoadErrorMessage((GcHandleSlot*)languageSupport), ex);
		}
		catch
		{
			if (flag)
			{
				OnLoadFailure(languageSupport, null);
			}
			ThrowModuleLoadError(GetLoadErrorMessage((GcHandleSlot*)languageSupport), null);
		}
	}

	[SecuritySafeCritical]
	internal unsafe static string GetLoadErrorMessage(GcHandleSlot* slot)
	{
		// The slot's eight bytes hold the GCHandle's IntPtr form; its target is cast to string, so
		// the slot must have been filled by AllocGcHandle.
		IntPtr value = new IntPtr(*(long*)slot);
		GCHandle gCHandle = (GCHandle)value;
		return (string)gCHandle.Target;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static GcHandleSlot* SetLoadErrorMessage(GcHandleSlot* slot, string message)
	{
		// Only the handle's target changes; the slot value stays the same, and the slot is
		// returned.
		IntPtr value = new IntPtr(*(long*)slot);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Target = message;
		return slot;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void FreeGcHandle(GcHandleSlot* slot)
	{
		IntPtr value = new IntPtr(*(long*)slot);
		GCHandle gCHandle = (GCHandle)value;
		// The slot is zeroed after Free so the released handle value is not left in place.
		gCHandle.Free();
		*(long*)slot = 0L;
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal unsafe static GcHandleSlot* AllocGcHandle(GcHandleSlot* slot)
	{
		// The handle starts with a null target; SetLoadErrorMessage fills it later.
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(long*)slot = (long)value.ToPointer();
		return slot;
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	internal unsafe static void __ehvec_dtor(void* ptr, ulong size, int count, delegate*<void*, void> destructor)
	{
		// Widens count to ulong and forwards it to the overload that takes ulong. count must not
		// be negative, since (ulong)(-1) is 18446744073709551615.
		__ehvec_dtor(ptr, size, (ulong)count, destructor);
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static ValueType GetThreadStateValue()
	{
		// With no stored handle this returns null; otherwise the GCHandle rebuilt from the pointer
		// is returned boxed.
		if (ThreadStateHandle != null)
		{
			IntPtr value = new IntPtr(ThreadStateHandle);
			return (ValueType)GCHandle.FromIntPtr(value);
		}
		return null;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void SetThreadStateValue(object value)
	{
		// The handle is cleared before StoreThreadStateValue receives the new value.
		ThreadStateHandle = null;
		StoreThreadStateValue(value);
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasThreadState()
	{
		int num;
		// True exactly when GetThreadState returns a non-null object.
		if (GetThreadState() == null)
		{
			num = 0;
		}
		else
		{
			num = 1;
		}
		return (byte)num != 0;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void IncrementThreadRef()
	{
		// On first use a new lock object is created and the count restarts at 0, so this call
		// leaves it at 1.
		if (!HasThreadState())
		{
			SetThreadStateValue(new object());
			ThreadStateRefCount = 0;
		}
		ThreadStateRefCount++;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void DecrementThreadRef()
	{
		// Each IncrementThreadRef must be matched by exactly one call here; when the count reaches
		// 0, FreeThreadState runs.
		ThreadStateRefCount--;
		if (ThreadStateRefCount == 0)
		{
			FreeThreadState();
		}
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void EnterThreadLock()
	{
		// Locks on the object from GetThreadState; ExitThreadLock must later run on the same
		// thread, because Monitor.Exit requires the caller to own the lock.
		Monitor.Enter(GetThreadState());
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void ExitThreadLock()
	{
		Monitor.Exit(GetThreadState());
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	[SecurityCritical]
	internal static bool TryEnterThreadLock()
	{
		// Enters only when thread state exists, and returns whether it did, so the caller knows
		// whether a matching exit is owed.
		bool result = false;
		if (HasThreadState())
		{
			EnterThreadLock();
			result = true;
		}
		return result;
	}

	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	[DebuggerStepThrough]
	internal static bool TryExitThreadLock()
	{
		// Exits only when thread state exists, mirroring TryEnterThreadLock.
		bool result = false;
		if (HasThreadState())
		{
			ExitThreadLock();
			result = true;
		}
		return result;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnsureThreadState()
	{
		// Takes a reference, which creates the state if needed, and then reports whether the state
		// is present.
		IncrementThreadRef();
		return HasThreadState();
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void ReleaseThreadState()
	{
		DecrementThreadRef();
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static int _initatexit_m()
	{
		// Returns 1 only when thread state is ensured. The 256-byte block gives 32 eight-byte
		// slots, begin and end start equal for an empty list, and the stored pointer is encoded.
		bool obj = true;
		int result = 0;
		if (EnsureThreadState() == obj)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(256);
			ExitListBegin = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			ExitListEnd = ExitListBegin;
			ExitListSize = 32uL;
			result = 1;
		}
		return result;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static int _initatexit_app_domain()
	{
		// Same setup as _initatexit_m, but it returns 1 even when the thread state is not ensured.
		bool value = true;
		if (EnsureThreadState() == value)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(256);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32uL;
		}
		return 1;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		// The handle comes from the module that defines ThisModule.
		return typeof(ThisModule).Module.ModuleHandle;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		// The argument holds a metadata token rather than a real address. Its low 32 bits become
		// an int that is resolved to a method handle in this module, whose native entry point is
		// returned.
		IntPtr functionPointer = GetThisModuleHandle().ResolveMethodHandle((int)(ulong)methodToken).GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}
}
