/*
 * Connects native C++ records to managed objects by reading and writing fields at fixed byte
 * offsets, and runs the module's own startup and shutdown. The offset helpers copy, move, clear
 * and compare std.m records, grow std.av arrays of 24-byte elements, and build and tear down node
 * trees whose empty state is a self-linked head. The contact, contact-data, contact-state and
 * address-data helpers are built from those helpers and turn native records into managed strings.
 * Managed objects are reached through GCHandle values kept as ints inside native memory: one
 * handle holds the manager object, another holds the current load error message. Shutdown runs
 * through a reference-counted lock and an exit-callback list kept as EncodePointer-encoded begin
 * and end pointers, which must be set up by _initatexit_m or _initatexit_app_domain before
 * _atexit_helper appends to it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Security;
using System.Threading;
using msclr;
using System.Security.Permissions;

internal partial class CppCliModule {
    /// <summary>
    /// FixedAddressValueType keeps each of these statics at one address for the life of the app
    /// domain. The Reset methods further down put the progress fields back to NotStarted and the
    /// flags back to zero or false.
    /// </summary>
    [FixedAddressValueType]
    internal static b.Progress vtablesProgress;
    /// <summary>
    /// The first DomainUnload call swaps this from 0 to 1 with Interlocked.Exchange, so only that
    /// call runs the unload work; ResetUninitializeStarted sets it back to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int uninitializeStarted;
    [FixedAddressValueType]
    internal static b.Progress defaultDomainProgress;
    /// <summary>
    /// DomainUnload does nothing while this is 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int isDomainInitialized;
    [FixedAddressValueType]
    internal static b.Progress nativeProgress;
    [FixedAddressValueType]
    internal static bool isNativeInitialized;
    [FixedAddressValueType]
    internal static b.Progress appDomainProgress;
    /// <summary>
    /// Begin pointer, end pointer and slot count of the app-domain exit list.
    /// _initatexit_app_domain sets them up: the two pointers are stored encoded and start equal,
    /// and the count starts at 32 slots of 4 bytes in a 128-byte block.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;
    /// <summary>
    /// Raw GCHandle value that GetLockHandle wraps; SetLockObject sets it to null before handing
    /// the new object to sb.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* lockHandle;
    /// <summary>
    /// Number of InitLock calls not yet matched by TermLock. AddLockRef sets it to 0 when it makes
    /// a new lock object, then adds one; RemoveLockRef calls sd when it drops back to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int lockRefCount;
    [FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// The exit-list code keeps its begin and end pointers encoded while at rest, so every read
    /// goes through DecodePointer and every write goes through EncodePointer.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    public static extern unsafe void* DecodePointer(void* _Ptr);

    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    public static extern unsafe void* EncodePointer(void* _Ptr);

    /// <summary>
    /// Methods marked MethodImplOptions.Unmanaged have native bodies; the managed code here only
    /// calls them through these signatures.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint _wWinMainCRTStartup();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void _CxxThrowException(void* exceptionObject, _s__ThrowInfo* throwInfo);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* block, uint size);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_copy(__std_exception_data* from, __std_exception_data* to);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void NativeNarrowCall1(sbyte* text);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void NativeNarrowCall2(sbyte* text);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* @new(uint size);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void _invoke_watson(char* expression, char* function, char* file, uint line, uint reserved);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memmove(void* destination, void* source, uint count);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeleteSized(void* block, uint size);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_destroy(__std_exception_data* data);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int InitializeCriticalSectionEx(_RTL_CRITICAL_SECTION* criticalSection, uint spinCount, uint flags);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void TermAtlComModule(ATL.CAtlComModule* module);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void free(void* block);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int HeapDestroy(void* heap);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int LogMessageSend(CALBERELLog.SMsg* message);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void LogMessageDestroy(CALBERELLog.SMsg* message);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void LogMessageCopy(CALBERELLog.SMsg* message, CALBERELLog.SMsg* other);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int WriteLog(int level, std.m* text);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int WriteLog(std.m* text);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool NativeIsLogEnabled();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int CompareString(std.m* text, char* other);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void MarkupDestroy(CMarkup* markup);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool MarkupSetDoc(CMarkup* markup, char* document);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool MarkupFindElem(CMarkup* markup, MCD_CSTR name);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool MarkupIntoElem(CMarkup* markup);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool MarkupOutOfElem(CMarkup* markup);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void MarkupResetPos(CMarkup* markup);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.m* MarkupGetData(CMarkup* markup, std.m* result, int node);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.m* MarkupGetAttrib(CMarkup* markup, std.m* result, int node, char* name);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool MarkupAddElem(CMarkup* markup, char* name, char* value, int flags);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool MarkupAddNode(CMarkup* markup, int type, char* name, int value, int flags);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool MarkupAddNode(CMarkup* markup, int type, char* name, char* value, int flags);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CALBERELCriticalSection* CriticalSectionInit(CALBERELCriticalSection* section);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void CriticalSectionDestroy(CALBERELCriticalSection* section);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int _wtoi(char* text);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CALBERELSingleLock* SingleLockInit(CALBERELSingleLock* singleLock, CALBERELCriticalSection* section, int initialLock);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SingleLockDestroy(CALBERELSingleLock* singleLock);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe IGCRoot* NativeGetGCRoot();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe IContactHandler* NativeGetContactHandler();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* exceptionPointers);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void** __current_exception_context();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void** __current_exception();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _getFiberPtrId();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint milliseconds);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void abort();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_wait_v2();

    /// <summary>
    /// Moves three std.m records, at offsets 0, 24 and 48, from src into self, then empties src.
    /// The self check stops AddressDataClear from wiping the data that was just moved when both
    /// pointers are the same.
    /// </summary>
    internal static unsafe void AddressDataMove(CAddressData* self, CAddressData* src) {
        if (self != src) {
            StringMoveAssign((std.m*)((byte*)self + 0), (std.m*)((byte*)src + 0));
            StringMoveAssign((std.m*)((byte*)self + 24), (std.m*)((byte*)src + 24));
            StringMoveAssign((std.m*)((byte*)self + 48), (std.m*)((byte*)src + 48));
            AddressDataClear(src);
        }
    }

    /// <summary>
    /// Empties each of the three records in place: it zeroes the int at offset 16 and writes a zero
    /// char at the address uq returns. No memory is freed.
    /// </summary>
    internal static unsafe void AddressDataClear(CAddressData* self) {
        *(int*)((byte*)self + 16) = 0;
        *(short*)uq((std.p*)self) = 0;
        std.m* email;
        std.m* dn = (std.m*)((byte*)self + 24);
        *(int*)((byte*)dn + 16) = 0;
        *(short*)uq((std.p*)dn) = 0;
        email = (std.m*)((byte*)self + 48);
        *(int*)((byte*)email + 16) = 0;
        *(short*)uq((std.p*)email) = 0;
    }

    /// <summary>
    /// Returns true if any of the three records has a non-zero int at its offset 16. Those ints sit
    /// at 16, 40 and 64 because the records are 24 bytes apart. For example, with only the third
    /// record filled, the check at 64 decides the result.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AddressDataHasValue(CAddressData* self) {
        if (*(int*)((byte*)self + 16) != 0)
            return true;
        if (*(int*)((byte*)self + 40) != 0)
            return true;
        int result;
        if (*(int*)((byte*)self + 64) != 0) 
            result = 1; 
        else 
            result = 0;
        return result != 0;
    }

    /// <summary>
    /// Copy-assigns by passing ju the pointer js returns for _Right and the count read from
    /// _Right's offset 16. Assigning a record to itself returns at once, so ju never reads from the
    /// record it is writing.
    /// </summary>
    internal static unsafe std.m* StringAssign(std.m* self, std.m* _Right) {
        if (self == _Right) return self;
        uint length = (uint)(*(int*)((byte*)_Right + 16));
        ju(self, js((std.p*)_Right), length);
        return self;
    }

    /// <summary>
    /// The self check comes first because jt runs on self before jv reads from _Right, and the two
    /// are the same record when they alias.
    /// </summary>
    internal static unsafe std.m* StringMoveAssign(std.m* self, std.m* _Right) {
        if (self == _Right) return self;
        jt(self);
        jv(self, _Right);
        return self;
    }

    internal static unsafe void StringValDestroy(std.n* self) {}

    internal static unsafe void BxtyDestroy(std.p._Bxty* self) {}

    /// <summary>
    /// Sets the empty state these helpers expect: count 0 at offset 16, the value 7 at offset 20,
    /// and a zero char first.
    /// </summary>
    internal static unsafe void StringInitEmpty(std.m* self) {
        *(int*)((byte*)self + 16) = 0;
        *(int*)((byte*)self + 20) = 7;
        *(short*)self = 0;
    }

    internal static unsafe uint StringMaxSize(std.m* self) { return 2147483646U; }

    /// <summary>
    /// Allocates room for _Count chars of 2 bytes each. The cap keeps the byte count within 32
    /// bits: 2147483647 × 2 = 4,294,967,294. A larger count goes to je.
    /// </summary>
    internal static unsafe char* AllocateChars(std.q* self, uint _Count) {
        if (_Count > 2147483647U) je();
        uint byteCount = (uint)((int)_Count * 2);
        void* block;
        // Three size tiers shared by all the allocators here: 0 bytes gives null, 4096 bytes or
        // more goes through AllocateAligned, and anything smaller comes straight from @new. For
        // example, 100 chars is 200 bytes and uses @new, while 2048 chars is 4096 bytes and uses
        // the aligned path.
        if (byteCount == 0) 
            block = null; 
        else if (byteCount >= 4096u) 
            block = AllocateAligned(byteCount); 
        else 
            block = @new(byteCount);
        return (char*)block;
    }

    /// <summary>
    /// Over-allocates by 35 bytes so that a 32-byte-aligned address with 4 spare bytes in front of
    /// it always fits inside the block. The 4 bytes in front of the returned address hold the raw
    /// block address.
    /// </summary>
    internal static unsafe void* AllocateAligned(uint _Bytes) {
        uint total = _Bytes + 35u;
        // If adding 35 wraps past the 32-bit limit, the sum comes out no larger than _Bytes, and
        // that case goes to je.
        if (total <= _Bytes) je();
        void* raw = @new(total);
        if (raw == null) _invoke_watson(null, null, null, 0, 0);
        // Rounds raw+35 down to a multiple of 32. Example: raw 4096 gives 4131, which rounds down
        // to 4128, so the raw address is stored at 4124. Because the result is always at least
        // raw+4, the stored int never falls before the block.
        void* aligned = (void*)(((nint)raw + 35) & ~(nint)31);
        *(int*)((byte*)aligned - 4) = (int)raw;
        return aligned;
    }

    /// <summary>
    /// Registers kf with _atexit_m.
    /// </summary>
    internal static unsafe void RegisterExitHandler() {
        _atexit_m((delegate*<void>)(&kf));
    }

    /// <summary>
    /// Clears ws before any check, so each false return leaves ws empty. A null field, a null value
    /// or a zero-length value returns false. Otherwise nn writes the value into ws, and the result
    /// is whether ws's int at offset 16 came out non-zero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ReadFieldValue(CALBEREL.Atlas.VDir.Contacts.VDCField refField, std.m* ws) {
        *(int*)((byte*)ws + 16) = 0;
        *(short*)uq((std.p*)ws) = 0;
        if (null == refField) return false;
        string value = refField.Value;
        if (null == value) return false;
        if (value.Length < 1) return false;
        nn(value, ws);
        int result;
        if (0 != *(int*)((byte*)ws + 16)) 
            result = 1; 
        else 
            result = 0;
        return result != 0;
    }

    /// <summary>
    /// Same contract as the field overload, but the field is looked up by name with GetData first.
    /// A null name returns false before refContact is used.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ReadFieldValue(CALBEREL.Atlas.VDir.Contacts.VDCContact refContact, string refFieldName, std.m* ws) {
        *(int*)((byte*)ws + 16) = 0;
        *(short*)uq((std.p*)ws) = 0;
        if (null == refFieldName) return false;
        string value;
        CALBEREL.Atlas.VDir.Contacts.VDCField field = refContact.GetData(refFieldName);
        if (null == field) return false;
        value = field.Value;
        if (null == value) return false;
        if (value.Length < 1) return false;
        nn(value, ws);
        int result;
        if (0 != *(int*)((byte*)ws + 16)) 
            result = 1; 
        else 
            result = 0;
        return result != 0;
    }

    /// <summary>
    /// Any exception from the lookup or the conversion becomes false. ws was cleared before the
    /// first call that can throw.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TryReadFieldValue(CALBEREL.Atlas.VDir.Contacts.VDCContact refContact, string refFieldName, std.m* ws) {
        bool result;
        try
        { result = ReadFieldValue(refContact, refFieldName, ws); }
        catch (Exception) 
        { result = false; }
        return result;
    }

    /// <summary>
    /// Returns 22 when objContact is null or is not a WCFContact. Otherwise it returns whatever kq
    /// reports for the contact, with true as its third argument.
    /// </summary>
    internal static unsafe int ConvertContact(object objContact, CRCFContact* pContact) { 
        XpMessenger.WCFContact contact = (objContact as XpMessenger.WCFContact); 
        if (null == contact) return 22; 
        return kq(contact, pContact, true); 
    }

    /// <summary>
    /// Empties the tree while keeping its head record. The head address is the first int of self,
    /// and the walk starts from the link stored at head+4. Afterwards the head's three links point
    /// back at the head and the int at self+4 is 0, which is the same state MapInit leaves.
    /// </summary>
    internal static unsafe void TreeClear(std.au* self) {
        std.ay* node;
        std.ay* head = (std.ay*)*(int*)self;
        node = (std.ay*)*(int*)((byte*)head + 4);
        // A flag byte of 0 at offset 13 marks an ordinary node; the head has 1 there. For each
        // node the loop erases the subtree at link offset 8 recursively, then steps along link
        // offset 0 before lc releases the node. This keeps recursion to one side only.
        if (0 == *(sbyte*)((byte*)node + 13)) {
            do {
                TreeEraseSubtree((std.aw*)self, (std.ax*)self, (std.ay*)*(int*)((byte*)node + 8));
                std.ay* erased = node;
                node = (std.ay*)*(int*)((byte*)node + 0);
                lc((std.ax*)self, erased);
            } while (0 == *(sbyte*)((byte*)node + 13));
        }
        *(int*)((byte*)head + 4) = (int)head;
        *(int*)((byte*)head + 0) = (int)head;
        *(int*)((byte*)head + 8) = (int)head;
        *(int*)((byte*)self + 4) = 0;
    }

    internal static unsafe void TreeValDestroy(std.o* self) {}

    /// <summary>
    /// Same walk as TreeClear without the head reset. It recurses through link 8, loops along link
    /// 0, and stops at any record whose flag at offset 13 is non-zero.
    /// </summary>
    internal static unsafe void TreeEraseSubtree(std.aw* self, std.ax* _Al, std.ay* _Rootnode) {
        if (0 == *(sbyte*)((byte*)_Rootnode + 13)) {
            do {
                TreeEraseSubtree(self, _Al, (std.ay*)*(int*)((byte*)_Rootnode + 8));
                std.ay* erased = _Rootnode;
                _Rootnode = (std.ay*)*(int*)((byte*)_Rootnode + 0);
                lc(_Al, erased);
            } while (0 == *(sbyte*)((byte*)_Rootnode + 13));
        }
    }

    /// <summary>
    /// The array keeps three ints: first element at 0, next free slot at 4, and end of storage at
    /// 8. When there is spare room (the next free slot is not at the end) the element is added in
    /// place. A full array goes to le with the current end.
    /// </summary>
    internal static unsafe std.m* VectorPushBack(std.av* self, std.m* value) {
        uint last = (uint)(*(int*)((byte*)self + 4));
        if (last != (uint)(*(int*)((byte*)self + 8))) return VectorPushBackUnchecked(self, value);
        return le(self, last, value);
    }

    /// <summary>
    /// Builds the new element with jo at the next free slot, moves that slot forward by one 24-byte
    /// element, and returns the element's address.
    /// </summary>
    internal static unsafe std.m* VectorPushBackUnchecked(std.av* self, std.m* value) {
        jo((std.m*)*(int*)((byte*)self + 4), value);
        int last = *(int*)((byte*)self + 4);
        int result = last;
        *(int*)((byte*)self + 4) = last + 24;
        return (std.m*)result;
    }

    /// <summary>
    /// True only for an ordinary node (flag byte at offset 13 is 0) where ma, given _Keyval and the
    /// record at node offset 16, returns 0 or more. Passing the head always gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TreeKeyMatches(std.au* self, std.ay* _Bound, std.m* _Keyval) {
        int result;
        if (0 == *(sbyte*)((byte*)_Bound + 13) && ma(_Keyval, (std.m*)((byte*)_Bound + 16)) >= 0) 
            result = 1; 
        else 
            result = 0;
        return result != 0;
    }

    /// <summary>
    /// Picks a new capacity in elements: the current capacity plus half of it, but never less than
    /// _Newsize and never more than VectorMaxSize. Capacity is measured from the first element to
    /// the end of storage, in steps of 24 bytes. Example: capacity 10 gives 15, so a request for 11
    /// gets 15 and a request for 20 gets 20.
    /// </summary>
    internal static unsafe uint VectorCalculateGrowth(std.av* self, uint _Newsize) {
        uint capacity = (uint)((*(int*)((byte*)self + 8) - *(int*)((byte*)self + 0)) / 24);
        uint geometric;
        uint half;
        uint maxSize = VectorMaxSize(self);
        half = (uint)(capacity >> 1);
        // If growing by half would pass the maximum, it returns the maximum itself. Making the
        // test as capacity > max − half keeps the addition from wrapping.
        if (capacity > maxSize - half)
            return maxSize;
        geometric = (uint)(half + capacity);
        uint result;
        if (geometric >= _Newsize) 
            result = geometric; 
        else 
            result = _Newsize;
        return result;
    }

    /// <summary>
    /// 178956970 elements of 24 bytes is 4,294,967,280 bytes, the largest such multiple that fits
    /// in 32 bits.
    /// </summary>
    internal static unsafe uint VectorMaxSize(std.av* self) { return 178956970u; }

    internal static unsafe void NodeHolderDestroy(std.bg* self) {
        NodeHolderFree((std.bf*)self);
    }

    /// <summary>
    /// Builds the element with ur at the position stored at self+4, then moves that position
    /// forward by 24. The caller must make sure the slot exists.
    /// </summary>
    internal static unsafe void BackInserterMove(std.bh* self, std.m* value) {
        ur((std.m*)*(int*)((byte*)self + 4), value);
        *(int*)((byte*)self + 4) = *(int*)((byte*)self + 4) + 24;
    }

    /// <summary>
    /// Releases the node pointer held at self+4, if there is one, with a size of 108 &lt;&lt; 2 =
    /// 432 bytes. That matches the per-node size used in AllocateTreeNodes.
    /// </summary>
    internal static unsafe void NodeHolderFree(std.bf* self) {
        uint node = (uint)(*(int*)((byte*)self + 4));
        if (node != 0)
            delete((void*)node, (uint)108 << 2);
    }

    /// <summary>
    /// 9942053 nodes of 432 bytes is 4,294,966,896 bytes, which still fits in 32 bits.
    /// </summary>
    internal static unsafe uint TreeMaxSize(std.au* self) { return 9942053u; }

    /// <summary>
    /// Allocates _Count elements of 24 bytes, using the same three size tiers as AllocateChars. A
    /// count above VectorMaxSize goes to je. Example: 200 elements is 4800 bytes and uses the
    /// aligned path.
    /// </summary>
    internal static unsafe std.m* AllocateStrings(std.be* self, uint _Count) {
        if (_Count > 178956970U) je();
        uint byteCount = (uint)((int)_Count * 24);
        void* block;
        if (byteCount == 0) 
            block = null; 
        else if (byteCount >= 4096u) 
            block = AllocateAligned(byteCount); 
        else 
            block = @new(byteCount);
        return (std.m*)block;
    }

    internal static unsafe std.ay* AllocateTreeNodes(std.ax* self, uint _Count) {
        if (_Count > 9942053u) je();
        uint byteCount = (uint)((int)_Count * 432);
        void* block;
        if (byteCount == 0) 
            block = null; 
        else if (byteCount >= 4096u) 
            block = AllocateAligned(byteCount); 
        else 
            block = @new(byteCount);
        return (std.ay*)block;
    }

    /// <summary>
    /// Compares _Count chars as unsigned 16-bit values and returns -1, 0 or 1 at the first
    /// difference. A count of 0 returns 0 without reading either pointer. Example: 'a' (97) against
    /// 'b' (98) gives -1.
    /// </summary>
    internal static unsafe int CompareChars(char* _First1, char* _First2, uint _Count) {
        char* left, right;
        uint remaining = _Count;
        right = _First2;
        left = _First1;
        while (0U < remaining) {
            if (*(ushort*)left != *(ushort*)right) {
                int result = -1;
                // Equal values were ruled out by the check above, so greater-or-equal here means
                // strictly greater and flips the result to 1.
                if (*(ushort*)left >= *(ushort*)right) result = -result;
                return result;
            }
            left = (char*)((byte*)left + 2);
            right = (char*)((byte*)right + 2);
            remaining = (uint)(remaining - 1U);
        }
        return 0;
    }

    /// <summary>
    /// Resets the handle at offset 4 to null, which disposes any manager it held.
    /// </summary>
    internal static unsafe void GCRootDestroy(XpMessenger.ClrGCRootImpl* self) {
        AutoGcRootReset((bs*)((byte*)self + 4), null);
    }

    /// <summary>
    /// Each GCRoot method finds the manager through the handle stored 4 bytes into the native
    /// object. This one does nothing when that handle holds no manager.
    /// </summary>
    internal static unsafe void GCRootClear(XpMessenger.ClrGCRootImpl* self) {
        XpMessenger.ClrWCFManager manager = GcRootGet((bt*)((byte*)self + 4));
        if (null != manager) manager.Clear();
    }

    /// <summary>
    /// With no manager, the methods that ask for action or a live session (CreateSession,
    /// OpenSession, IsSessionConnected, MakeCall) return false. Release, CloseSession and
    /// IsSessionClosed return true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GCRootCreateSession(XpMessenger.ClrGCRootImpl* self, [MarshalAs(UnmanagedType.U1)] bool bOpen) {
        XpMessenger.ClrWCFManager manager = GcRootGet((bt*)((byte*)self + 4));
        if (null == manager) return false;
        return manager.CreateSession(bOpen);
    }

    /// <summary>
    /// Clears the manager but keeps it in the handle; only GCRootDestroy or AutoGcRootReset
    /// disposes it.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GCRootRelease(XpMessenger.ClrGCRootImpl* self) {
        XpMessenger.ClrWCFManager manager = GcRootGet((bt*)((byte*)self + 4));
        if (null == manager) return true;
        manager.Clear();
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GCRootOpenSession(XpMessenger.ClrGCRootImpl* self) {
        XpMessenger.ClrWCFManager manager = GcRootGet((bt*)((byte*)self + 4));
        if (null == manager) return false;
        return manager.OpenSession();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GCRootCloseSession(XpMessenger.ClrGCRootImpl* self) {
        XpMessenger.ClrWCFManager manager = GcRootGet((bt*)((byte*)self + 4));
        if (null == manager) return true;
        return manager.CloseSession();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GCRootIsSessionClosed(XpMessenger.ClrGCRootImpl* self) {
        XpMessenger.ClrWCFManager manager = GcRootGet((bt*)((byte*)self + 4));
        if (null == manager) return true;
        return manager.IsSessionClosed();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GCRootIsSessionConnected(XpMessenger.ClrGCRootImpl* self, [MarshalAs(UnmanagedType.U1)] bool bClearIfDisconnected) {
        XpMessenger.ClrWCFManager manager = GcRootGet((bt*)((byte*)self + 4));
        if (null == manager) return false;
        return manager.IsSessionConnected(bClearIfDisconnected);
    }

    /// <summary>
    /// A null number returns false before the manager is looked up.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GCRootMakeCall(XpMessenger.ClrGCRootImpl* self, char* wcsNumber) {
        if (wcsNumber == null) return false;
        XpMessenger.ClrWCFManager manager = GcRootGet((bt*)((byte*)self + 4));
        if (null == manager) return false;
        return manager.MakeCall(wcsNumber);
    }

    /// <summary>
    /// Makes the manager only once. If the handle at offset 4 already holds one, it is kept and
    /// true is returned. Note that this method takes self+4 as the root and passes that to
    /// GcRootGet directly.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GCRootInit(XpMessenger.ClrGCRootImpl* self) {
        XpMessenger.ClrWCFManager manager;
        XpMessenger.ClrGCRootImpl* root = (XpMessenger.ClrGCRootImpl*)((byte*)self + 4);
        if (null != GcRootGet((bt*)root)) return true;
        manager = new XpMessenger.ClrWCFManager();
        if (null == manager) return false;
        AutoGcRootReset((bs*)root, manager);
        return true;
    }

    internal static unsafe IContactHandler* GetContactHandler() {
        return ContactHandlerInstance();
    }

    /// <summary>
    /// Reads the manager from the native root returned by NativeGetGCRoot, using the same offset 4
    /// as the GCRoot methods. It returns null if there is no root.
    /// </summary>
    internal static unsafe XpMessenger.ClrWCFManager GetWcfManager() {
        XpMessenger.ClrGCRootImpl* root = (XpMessenger.ClrGCRootImpl*)GCRootInstance();
        if (null != root)
            return GcRootGet((bt*)((byte*)root + 4));
        return null;
    }

    /// <summary>
    /// Does nothing when the handle already holds _new_ptr, so a manager is never disposed while it
    /// stays in place. Otherwise the old manager, if any, is disposed before the new one, which may
    /// be null, is stored.
    /// </summary>
    internal static unsafe void AutoGcRootReset(bs* self, XpMessenger.ClrWCFManager _new_ptr) {
        if (GcRootGet((bt*)self) != _new_ptr) {
            int hasValue;
            if (null == GcRootGet((bt*)self)) 
                hasValue = 0; 
            else 
                hasValue = 1;
            if (0 != hasValue) { 
                XpMessenger.ClrWCFManager previous = GcRootGet((bt*)self);
                if (previous != null) ((IDisposable)(previous)).Dispose(); 
            }
            GcRootSet((bt*)self, _new_ptr);
        }
    }

    /// <summary>
    /// The first int at self is a GCHandle value in int form. The target is read through
    /// GCHandle.FromIntPtr, so that handle must already be allocated.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe XpMessenger.ClrWCFManager GcRootGet(bt* self) {
        IntPtr pointer = new IntPtr(*(int*)self);
        GCHandle handle = GCHandle.FromIntPtr(pointer);
        return (XpMessenger.ClrWCFManager)handle.Target;
    }

    /// <summary>
    /// Changes only the handle's target; the handle value stored in native memory stays the same.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe bt* GcRootSet(bt* self, XpMessenger.ClrWCFManager value) {
        IntPtr pointer = new IntPtr(*(int*)self);
        GCHandle handle = GCHandle.FromIntPtr(pointer);
        handle.Target = value;
        return self;
    }

    /// <summary>
    /// Frees the handle and zeroes the stored int. After that the slot must not be passed to
    /// GcRootGet or GcRootSet.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void GcRootFree(bt* self) {
        IntPtr pointer = new IntPtr(*(int*)self);
        GCHandle handle = GCHandle.FromIntPtr(pointer);
        handle.Free();
        *(int*)self = 0;
    }

    internal static unsafe void MapDestroy(std.aq* self) {
        TreeDestroy((std.au*)self);
    }

    internal static unsafe void TreeDestroy(std.au* self) {
        nd((std.aw*)self, (std.ax*)self);
    }

    /// <summary>
    /// Zeroes the first two ints and then stores a newly bought head record in the first one. The
    /// second int is the one TreeClear resets to 0.
    /// </summary>
    internal static unsafe std.aq* MapInit(std.aq* self) {
        *(int*)((byte*)self + 0) = 0;
        *(int*)((byte*)self + 4) = 0;
        TreeInitHead((std.au*)self);
        return self;
    }

    internal static unsafe void TreeInitHead(std.au* self) {
        *(int*)((byte*)self + 0) = (int)TreeBuyHeadNode((std.ax*)self);
    }

    /// <summary>
    /// An empty tree's head links to itself at offsets 0, 4 and 8 and has both flag bytes set to 1.
    /// The 1 at offset 13 is what ends the walks in TreeClear and TreeEraseSubtree.
    /// </summary>
    internal static unsafe std.ay* TreeBuyHeadNode(std.ax* _Al) {
        std.ay* head = AllocateTreeNodes(_Al, 1u);
        *(int*)((byte*)head + 0) = (int)head;
        *(int*)((byte*)head + 4) = (int)head;
        *(int*)((byte*)head + 8) = (int)head;
        *(sbyte*)((byte*)head + 12) = (sbyte)1;
        *(sbyte*)((byte*)head + 13) = (sbyte)1;
        return head;
    }

    internal static unsafe ClrTests* ClrTestsInit(ClrTests* self) {
        return self;
    }

    internal static unsafe void ClrTestsDestroy(ClrTests* self) {}

    /// <summary>
    /// Returns -101 if no client channel could be made, and -102 for a null number or a MakeCall
    /// result other than 0; it returns 0 on success. The client is made before the number is
    /// checked, so a null number still creates a channel.
    /// </summary>
    internal static unsafe int ClrTestsMakeCall(ClrTests* self, char* wcsNumber) {
        XpMessenger.WCFCommanderApiClient client = XpMessenger.WCFCommanderApiClient.InitClientChannel();
        if (null == client) return -101;
        if (wcsNumber == null) return -102;
        string number = new string(wcsNumber);
        if (0 == client.MakeCall(number))
            return 0;
        return -102;
    }

    /// <summary>
    /// Makes a managed string from nLen chars. It returns null for a null pointer or a length below
    /// 1, and reads at most 32768 chars. When ExcludeTrailingZero is set, one trailing zero char is
    /// dropped. Example: nLen 5 over "abcd\0" gives "abcd", and nLen 1 over "\0" gives "".
    /// </summary>
    internal static unsafe string ToManagedString(char* wcsIn, int nLen, [MarshalAs(UnmanagedType.U1)] bool ExcludeTrailingZero) {
        if (wcsIn == null) return null;
        int length = nLen;
        if (nLen < 1) return null;
        int clamped;
        if (nLen > 32768) 
            clamped = 32768; 
        else 
            clamped = length;
        length = clamped;
        string text = new string(wcsIn, 0, length);
        length = text.Length;
        if (length < 1) return text;
        if (!ExcludeTrailingZero) return text;
        int lastIndex = length - 1;
        // Only one trailing zero is removed; "ab\0\0" becomes "ab\0".
        if ('\0' != text[lastIndex]) return text;
        if (1 == length) return "";
        return text.Substring(0, lastIndex);
    }

    /// <summary>
    /// Reads the count at offset 16 and returns null, not "", when it is 0. Otherwise it converts
    /// with trailing-zero trimming turned on.
    /// </summary>
    internal static unsafe string ToManagedString(std.m* wcs) {
        uint length = (uint)(*(int*)((byte*)wcs + 16));
        if (0 == length) return null;
        uint count = length;
        return ToManagedString(js((std.p*)wcs), (int)count, true);
    }

    /// <summary>
    /// Returns null unless at least one of the three records has a count. Records at 0, 24 and 48
    /// map to XmppAddress, DN and Email, and any empty record becomes a null property.
    /// </summary>
    internal static unsafe XpMessenger.WCFAddressData ToWcfAddressData(CAddressData* data) {
        if (!AddressDataHasValue(data)) return null;
        string value;
        XpMessenger.WCFAddressData address = new XpMessenger.WCFAddressData();
        value = ToManagedString((std.m*)((byte*)data + 0));
        address.XmppAddress = value;
        value = ToManagedString((std.m*)((byte*)data + 24));
        address.DN = value;
        value = ToManagedString((std.m*)((byte*)data + 48));
        address.Email = value;
        return address;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsLogEnabled() {
        return NativeIsLogEnabled();
    }

    /// <summary>
    /// Writes to the log at level 3, and only when the record's count is not zero.
    /// </summary>
    internal static unsafe void LogMessage(std.m* wcsMsg) {
        if (0 != *(int*)((byte*)wcsMsg + 16)) 
            WriteLog(3, wcsMsg);
    }

    /// <summary>
    /// A null process name returns false without calling the manager.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsProcessRunning(int nSessionId, char* wcsProcess) {
        if (wcsProcess == null) return false;
        return XpMessenger.ClrWCFManager.IsProcessRunning(nSessionId, wcsProcess);
    }

    /// <summary>
    /// Scans for the terminating zero char and passes the length in chars, which is the byte
    /// distance shifted right once. Example: "ab" ends 4 bytes after the start, so 2 chars go to
    /// ob. An empty string gives 0.
    /// </summary>
    internal static unsafe std.m* StringAppend(std.m* self, char* _Ptr) {
        char* end = _Ptr;
        if (0 != *(short*)_Ptr) {
            do {
                end = (char*)((byte*)end + 2);
            } while (0 != *(short*)end);
        }
        return ob(self, _Ptr, (uint)(int)(((byte*)end - (byte*)_Ptr) >> 1));
    }

    /// <summary>
    /// Same scan as StringAppend, but the counted chars go to ju so they replace the current
    /// contents.
    /// </summary>
    internal static unsafe std.m* StringAssign(std.m* self, char* _Ptr) {
        char* end = _Ptr;
        if (0 != *(short*)_Ptr) {
            do {
                end = (char*)((byte*)end + 2);
            } while (0 != *(short*)end);
        }
        return ju(self, _Ptr, (uint)(int)(((byte*)end - (byte*)_Ptr) >> 1));
    }

    /// <summary>
    /// Contact data holds eight std.m records, at offsets 0, 24, 48, 72, 108, 132, 156 and 180, and
    /// two arrays, at 96 and 204. Each of them is moved from a_other, then a_other is cleared. The
    /// self check prevents the final clear from wiping self.
    /// </summary>
    internal static unsafe void ContactDataMove(CRCFContactData* self, CRCFContactData* a_other) {
        if (a_other != self) {
            StringMoveAssign((std.m*)((byte*)self + 72), (std.m*)((byte*)a_other + 72));
            VectorMoveAssign((std.av*)((byte*)self + 96), (std.av*)((byte*)a_other + 96));
            VectorMoveAssign((std.av*)((byte*)self + 204), (std.av*)((byte*)a_other + 204));
            StringMoveAssign((std.m*)((byte*)self + 0), (std.m*)((byte*)a_other + 0));
            StringMoveAssign((std.m*)((byte*)self + 24), (std.m*)((byte*)a_other + 24));
            StringMoveAssign((std.m*)((byte*)self + 48), (std.m*)((byte*)a_other + 48));
            StringMoveAssign((std.m*)((byte*)self + 108), (std.m*)((byte*)a_other + 108));
            StringMoveAssign((std.m*)((byte*)self + 132), (std.m*)((byte*)a_other + 132));
            StringMoveAssign((std.m*)((byte*)self + 156), (std.m*)((byte*)a_other + 156));
            StringMoveAssign((std.m*)((byte*)self + 180), (std.m*)((byte*)a_other + 180));
            ContactDataClear(a_other);
        }
    }

    /// <summary>
    /// Empties every record in place and hands both arrays to pv. Record slots keep their memory;
    /// only counts and first chars are reset.
    /// </summary>
    internal static unsafe void ContactDataClear(CRCFContactData* self) {
        std.m* field180, field156, field132, field108, field48, field24;
        std.m* field72 = (std.m*)((byte*)self + 72);
        *(int*)((byte*)field72 + 16) = 0;
        *(short*)uq((std.p*)field72) = 0;
        *(int*)((byte*)self + 16) = 0;
        *(short*)uq((std.p*)self) = 0;
        field24 = (std.m*)((byte*)self + 24);
        *(int*)((byte*)field24 + 16) = 0;
        *(short*)uq((std.p*)field24) = 0;
        field48 = (std.m*)((byte*)self + 48);
        *(int*)((byte*)field48 + 16) = 0;
        *(short*)uq((std.p*)field48) = 0;
        pv((std.av*)((byte*)self + 96));
        pv((std.av*)((byte*)self + 204));
        field108 = (std.m*)((byte*)self + 108);
        *(int*)((byte*)field108 + 16) = 0;
        *(short*)uq((std.p*)field108) = 0;
        field132 = (std.m*)((byte*)self + 132);
        *(int*)((byte*)field132 + 16) = 0;
        *(short*)uq((std.p*)field132) = 0;
        field156 = (std.m*)((byte*)self + 156);
        *(int*)((byte*)field156 + 16) = 0;
        *(short*)uq((std.p*)field156) = 0;
        field180 = (std.m*)((byte*)self + 180);
        *(int*)((byte*)field180 + 16) = 0;
        *(short*)uq((std.p*)field180) = 0;
    }

    /// <summary>
    /// Same moves as ContactDataMove, but it returns 0 when both pointers are the same and 1 once
    /// src has been taken and cleared.
    /// </summary>
    internal static unsafe int ContactDataTake(CRCFContactData* self, CRCFContactData* src) {
        if (src == self) return 0;
        StringMoveAssign((std.m*)((byte*)self + 72), (std.m*)((byte*)src + 72));
        VectorMoveAssign((std.av*)((byte*)self + 96), (std.av*)((byte*)src + 96));
        VectorMoveAssign((std.av*)((byte*)self + 204), (std.av*)((byte*)src + 204));
        StringMoveAssign((std.m*)((byte*)self + 0), (std.m*)((byte*)src + 0));
        StringMoveAssign((std.m*)((byte*)self + 24), (std.m*)((byte*)src + 24));
        StringMoveAssign((std.m*)((byte*)self + 48), (std.m*)((byte*)src + 48));
        StringMoveAssign((std.m*)((byte*)self + 108), (std.m*)((byte*)src + 108));
        StringMoveAssign((std.m*)((byte*)self + 132), (std.m*)((byte*)src + 132));
        StringMoveAssign((std.m*)((byte*)self + 156), (std.m*)((byte*)src + 156));
        StringMoveAssign((std.m*)((byte*)self + 180), (std.m*)((byte*)src + 180));
        ContactDataClear(src);
        return 1;
    }

    /// <summary>
    /// Walks the array at offset 96 (first element at 96, next free slot at 100) in 24-byte steps.
    /// It returns the index of the first element for which CompareString gives 0, or -1 if none
    /// does. Example: a match on the second of three elements returns 1.
    /// </summary>
    internal static unsafe int ContactDataFindEmail(CRCFContactData* self, char* szEMail) {
        int current;
        int index = 0;
        current = *(int*)((byte*)self + 96);
        int* last = (int*)((byte*)self + 100);
        while (true) {
            if (current == *last)
                return -1;
            if (0 == CompareString((std.m*)current, szEMail))
                break;
            index++;
            current += 24;
        }
        return index;
    }

    /// <summary>
    /// State layout: ints at 0 and 76, records at 4, 28 and 52. The ints are copied, the records
    /// are moved, and then src is cleared. There is no self check, so passing the same pointer for
    /// both ends with a cleared state.
    /// </summary>
    internal static unsafe void ContactStateMove(CRCFContactState* self, CRCFContactState* src) {
        *(int*)self = *(int*)src;
        *(int*)((byte*)self + 76) = *(int*)((byte*)src + 76);
        StringMoveAssign((std.m*)((byte*)self + 28), (std.m*)((byte*)src + 28));
        StringMoveAssign((std.m*)((byte*)self + 52), (std.m*)((byte*)src + 52));
        StringMoveAssign((std.m*)((byte*)self + 4), (std.m*)((byte*)src + 4));
        ContactStateClear(src);
    }

    /// <summary>
    /// Zeroes both ints and empties the three records.
    /// </summary>
    internal static unsafe void ContactStateClear(CRCFContactState* self) {
        *(int*)self = 0;
        *(int*)((byte*)self + 76) = 0;
        std.m* field4, field52;
        std.m* field28 = (std.m*)((byte*)self + 28);
        *(int*)((byte*)field28 + 16) = 0;
        *(short*)uq((std.p*)field28) = 0;
        field52 = (std.m*)((byte*)self + 52);
        *(int*)((byte*)field52 + 16) = 0;
        *(short*)uq((std.p*)field52) = 0;
        field4 = (std.m*)((byte*)self + 4);
        *(int*)((byte*)field4 + 16) = 0;
        *(short*)uq((std.p*)field4) = 0;
    }

    /// <summary>
    /// Copy version of ContactStateMove: both ints are copied and the three records are
    /// copy-assigned. a_other is left as it was.
    /// </summary>
    internal static unsafe CRCFContactState* ContactStateAssign(CRCFContactState* self, CRCFContactState* a_other) {
        if (a_other == self) return self;
        *(int*)self = *(int*)a_other;
        *(int*)((byte*)self + 76) = *(int*)((byte*)a_other + 76);
        StringAssign((std.m*)((byte*)self + 28), (std.m*)((byte*)a_other + 28));
        StringAssign((std.m*)((byte*)self + 52), (std.m*)((byte*)a_other + 52));
        StringAssign((std.m*)((byte*)self + 4), (std.m*)((byte*)a_other + 4));
        return self;
    }

    /// <summary>
    /// Returns 1 only if both ints and all three records match. Both ints are compared directly,
    /// and the records are compared with StringEquals. The same pointer on both sides gives 1
    /// straight away.
    /// </summary>
    internal static unsafe int ContactStateEquals(CRCFContactState* self, CRCFContactState* a_other) {
        if (a_other == self) return 1;
        int result;
        if (*(int*)self == *(int*)a_other && StringEquals((std.m*)((byte*)self + 28), (std.m*)((byte*)a_other + 28)) && StringEquals((std.m*)((byte*)self + 52), (std.m*)((byte*)a_other + 52)) && StringEquals((std.m*)((byte*)self + 4), (std.m*)((byte*)a_other + 4)) && *(int*)((byte*)self + 76) == *(int*)((byte*)a_other + 76)) 
            result = 1; 
        else 
            result = 0;
        return result;
    }

    /// <summary>
    /// Empties the record at 36 and zeroes the ints at 380, 384 and 388. The data and state blocks
    /// are left as they are.
    /// </summary>
    internal static unsafe void ContactClear(CRCFContact* self) {
        std.m* dn = (std.m*)((byte*)self + 36);
        *(int*)((byte*)dn + 16) = 0;
        *(short*)uq((std.p*)dn) = 0;
        *(int*)((byte*)self + 380) = 0;
        *(int*)((byte*)self + 384) = 0;
        *(int*)((byte*)self + 388) = 0;
    }

    /// <summary>
    /// With bUpdate set, the contact is merged field by field through ContactUpdate; otherwise it
    /// goes to pd.
    /// </summary>
    internal static unsafe void ContactMerge(CRCFContact* self, CRCFContact* src, [MarshalAs(UnmanagedType.U1)] bool bUpdate) {
        if (bUpdate) 
            ContactUpdate(self, src); 
        else 
            pd(self, src);
    }

    /// <summary>
    /// Offset 52 is the count of the record at 36 (36 + 16), which is the one ContactGetDN returns.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ContactHasDN(CRCFContact* self) {
        int result;
        if (0 != *(int*)((byte*)self + 52)) 
            result = 1; 
        else 
            result = 0;
        return result != 0;
    }

    internal static unsafe std.m* ContactGetDN(CRCFContact* self) {
        return (std.m*)((byte*)self + 36);
    }

    internal static unsafe void ContactSetDN(CRCFContact* self, std.m* ws) {
        StringAssign((std.m*)((byte*)self + 36), ws);
    }

    /// <summary>
    /// Offset 76 is the count of the record at 60 (60 + 16), which is the one ContactGetKey
    /// returns.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ContactHasKey(CRCFContact* self) {
        int result;
        if (0 != *(int*)((byte*)self + 76)) 
            result = 1; 
        else 
            result = 0;
        return result != 0;
    }

    internal static unsafe std.m* ContactGetKey(CRCFContact* self) {
        return (std.m*)((byte*)self + 60);
    }

    internal static unsafe void ContactSetKey(CRCFContact* self, std.m* ws) {
        StringAssign((std.m*)((byte*)self + 60), ws);
    }

    /// <summary>
    /// Contact offset 156 is the contact data's record at offset 72 (84 + 72). It becomes the first
    /// address record, the record at 36 becomes the second, and op fills the third from the contact
    /// data. A null pAddrData returns false with nothing written.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ContactGetAddressData(CRCFContact* self, CAddressData* pAddrData) {
        if (pAddrData == null) return false;
        StringAssign((std.m*)((byte*)pAddrData + 0), (std.m*)((byte*)self + 156));
        StringAssign((std.m*)((byte*)pAddrData + 24), (std.m*)((byte*)self + 36));
        op((CRCFContactData*)((byte*)self + 84u), (std.m*)((byte*)pAddrData + 48));
        return true;
    }

    /// <summary>
    /// The contact data block starts 84 bytes into the contact and the state block 300 bytes in;
    /// ContactUpdate and ContactMoveFrom use the same offsets.
    /// </summary>
    internal static unsafe CRCFContactData* ContactGetData(CRCFContact* self) {
        return (CRCFContactData*)((byte*)self + 84u);
    }

    internal static unsafe CRCFContactState* ContactGetState(CRCFContact* self) {
        return (CRCFContactState*)((byte*)self + 300u);
    }

    /// <summary>
    /// Uses the ints at src+380 and src+384 to decide what to take. Data is taken, which leaves
    /// src's data cleared, and the counter at self+380 goes up by one. From the state, only the two
    /// ints are copied, and the counter at self+384 goes up by one. The state records at 4, 28 and
    /// 52 are not touched. It always returns 1.
    /// </summary>
    internal static unsafe int ContactUpdate(CRCFContact* self, CRCFContact* src) {
        if (0 != *(int*)((byte*)src + 380)) {
            ContactDataTake((CRCFContactData*)((byte*)self + 84u), (CRCFContactData*)((byte*)src + 84u));
            *(int*)((byte*)self + 380) = *(int*)((byte*)self + 380) + 1;
        }
        if (0 != *(int*)((byte*)src + 384)) {
            CRCFContactState* target;
            CRCFContactState* source = (CRCFContactState*)((byte*)src + 300u);
            target = (CRCFContactState*)((byte*)self + 300u);
            if (source != target) {
                int extra;
                int state;
                // A negative value leaves the target as it was. Example: a source state of -1 at 0
                // and 5 at 76 keeps the target's first int and sets its int at 76 to 5.
                state = *(int*)((byte*)source + 0);
                if (state > -1)
                    *(int*)((byte*)target + 0) = state;
                extra = *(int*)((byte*)source + 76);
                if (extra > -1)
                    *(int*)((byte*)target + 76) = extra;
            }
            *(int*)((byte*)self + 384) = *(int*)((byte*)self + 384) + 1;
        }
        return 1;
    }

    /// <summary>
    /// Moves the data and state blocks and copies the int at 388. The records at 36 and 60 and the
    /// ints at 380 and 384 stay as they were. A null source returns 0 and leaves self untouched.
    /// </summary>
    internal static unsafe int ContactMoveFrom(CRCFContact* self, CRCFContact* pContact) {
        if (pContact == null) return 0;
        ContactDataMove((CRCFContactData*)((byte*)self + 84u), (CRCFContactData*)((byte*)pContact + 84u));
        ContactStateMove((CRCFContactState*)((byte*)self + 300u), (CRCFContactState*)((byte*)pContact + 300u));
        *(int*)((byte*)self + 388) = *(int*)((byte*)pContact + 388);
        return 1;
    }

    internal static unsafe void VectorDestroy(std.av* self) {
        qc(self);
    }

    /// <summary>
    /// Releases self's current storage with qc, then takes over _Right's three pointers and zeroes
    /// them. _Right ends up empty, and qc can then run on it without touching self's new storage.
    /// </summary>
    internal static unsafe std.av* VectorMoveAssign(std.av* self, std.av* _Right) {
        if (self == _Right) return self;
        qc(self);
        *(int*)((byte*)self + 0) = *(int*)((byte*)_Right + 0);
        *(int*)((byte*)self + 4) = *(int*)((byte*)_Right + 4);
        *(int*)((byte*)self + 8) = *(int*)((byte*)_Right + 8);
        *(int*)((byte*)_Right + 0) = 0;
        *(int*)((byte*)_Right + 4) = 0;
        *(int*)((byte*)_Right + 8) = 0;
        return self;
    }

    /// <summary>
    /// Same full-or-spare test as VectorPushBack. Elements are built with ur, and a full array goes
    /// to qg.
    /// </summary>
    internal static unsafe std.m* VectorEmplaceBack(std.av* self, std.m* value) {
        uint last = (uint)(*(int*)((byte*)self + 4));
        if (last != (uint)(*(int*)((byte*)self + 8))) return VectorEmplaceBackUnchecked(self, value);
        return qg(self, last, value);
    }

    /// <summary>
    /// Lengths are compared first, so records of different length are never compared char by char,
    /// and two empty records are equal without reading their chars.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool StringEquals(std.m* self, std.m* _Right) {
        byte result;
        uint leftLength;
        char* leftText, rightText;
        uint rightLength = (uint)(*(int*)((byte*)_Right + 16));
        rightText = js((std.p*)_Right);
        leftLength = (uint)(*(int*)((byte*)self + 16));
        leftText = js((std.p*)self);
        if (leftLength != rightLength) 
            result = 0; 
        else if (leftLength == 0) 
            result = 1; 
        else 
            result = (byte)(0 != CompareChars(leftText, rightText, leftLength) ? 0 : 1);
        return result != 0;
    }

    internal static unsafe std.m* VectorEmplaceBackUnchecked(std.av* self, std.m* value) {
        ur((std.m*)*(int*)((byte*)self + 4), value);
        int last = *(int*)((byte*)self + 4);
        int result = last;
        *(int*)((byte*)self + 4) = last + 24;
        return (std.m*)result;
    }

    /// <summary>
    /// Copy version of BackInserterMove: the element is built with jo at the stored position, which
    /// then moves forward 24 bytes.
    /// </summary>
    internal static unsafe void BackInserterCopy(std.bh* self, std.m* value) {
        jo((std.m*)*(int*)((byte*)self + 4), value);
        *(int*)((byte*)self + 4) = *(int*)((byte*)self + 4) + 24;
    }

    /// <summary>
    /// Sets first and next free to the new block and end of storage to block + capacity × 24.
    /// Example: capacity 4 puts the end 96 bytes past the block. Any old storage must already have
    /// been released.
    /// </summary>
    internal static unsafe void VectorBuy(std.av* self, uint _Newcapacity) {
        std.m* block = AllocateStrings((std.be*)self, _Newcapacity);
        *(int*)((byte*)self + 0) = (int)block;
        *(int*)((byte*)self + 4) = (int)block;
        *(int*)((byte*)self + 8) = (int)((int)_Newcapacity * 24 + (byte*)block);
    }

    internal static unsafe IGCRoot* GCRootInstance() {
        return (NativeGetGCRoot());
    }

    internal static unsafe IContactHandler* ContactHandlerInstance() {
        return (NativeGetContactHandler());
    }

    /// <summary>
    /// The first int of pExPtrs points at the exception record and the second holds the context.
    /// When the record's first int differs from the code checked here, 0 is returned and nothing
    /// changes. When it matches, both pointers are stored as the current exception and context, and
    /// terminate is called.
    /// </summary>
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityPermission(SecurityAction.Assert, UnmanagedCode = true)]
    internal static unsafe int FrameUnwindFilter(_EXCEPTION_POINTERS* pExPtrs) {
        EHExceptionRecord* record = (EHExceptionRecord*)*(int*)pExPtrs;
        if (*(int*)record != -529697949)
            return 0;
        *(int*)(__current_exception()) = (int)record;
        int context = *(int*)((byte*)pExPtrs + 4);
        *(int*)(__current_exception_context()) = context;
        terminate();
        return 0;
    }

    /// <summary>
    /// Wraps two exceptions: the load failure and a second one thrown while cleaning up after it.
    /// Cleanup uses this when its own work throws.
    /// </summary>
    internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException) { 
        throw new b.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowModuleLoadException(string errorMessage) {
        throw new b.ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException) { 
        throw new b.ModuleLoadException(errorMessage, innerException);
    }

    internal static void RegisterModuleUninitializer(EventHandler handler) { 
        b.ModuleUninitializer._ModuleUninitializer.AddHandler(handler); 
    }

    /// <summary>
    /// Copies a native GUID field by field: a 32-bit value at 0, 16-bit values at 4 and 6, and
    /// eight single bytes from 8 to 15.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe Guid ToGuid(_GUID* guid) {
        Guid result = new Guid((uint)(*(int*)guid), *(ushort*)((byte*)guid + 4), *(ushort*)((byte*)guid + 6), *(byte*)((byte*)guid + 8), *(byte*)((byte*)guid + 9), *(byte*)((byte*)guid + 10), *(byte*)((byte*)guid + 11), *(byte*)((byte*)guid + 12), *(byte*)((byte*)guid + 13), *(byte*)((byte*)guid + 14), *(byte*)((byte*)guid + 15));
        return result;
    }

    /// <summary>
    /// Returns false while __scrt_native_dllmain_reason is 0 or 1, and true for any other value.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code() {
        uint reason = __scrt_native_dllmain_reason;
        switch (reason) {
        case 0: case 1:
            break;
        default:
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns 0 for any cookie; the KeepAlive call only refers to a boxed constant.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe int DefaultDomainCallback(void* cookie) {
        GC.KeepAlive(2147483647);
        return 0;
    }

    /// <summary>
    /// Initialization is needed when qu() holds and hw is not set, or when qv() holds, id is not
    /// set and native startup is still uninitialized.
    /// </summary>
    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInitializationNeeded() {
        int needed;
        if (qu() && !hw || qv() && !id && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized)
            needed = 1;
        else
            needed = 0;
        return 0 != needed;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsModuleInitialized() {
        return hu;
    }

    /// <summary>
    /// These resets set single flags or progress fields back to their starting values, one field
    /// per method.
    /// </summary>
    internal static void ResetDomainInitialized() { isDomainInitialized = 0; }

    internal static void ResetUninitializeStarted() { uninitializeStarted = 0; }

    internal static void ResetNativeInitialized() { isNativeInitialized = false; }

    internal static void ResetAppDomainProgress() { appDomainProgress = b.Progress.NotStarted; }

    internal static void ResetNativeProgress() { nativeProgress = b.Progress.NotStarted; }

    internal static void ResetVtablesProgress() { vtablesProgress = b.Progress.NotStarted; }

    internal static void ResetDefaultDomainProgress() { defaultDomainProgress = b.Progress.NotStarted; }

    /// <summary>
    /// Sets the error message before calling qy, so a failure inside qy is reported with this text
    /// by Initialize.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe void InitializeDefaultAppDomain(b.LanguageSupport* self) { SetErrorMessage((ci*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n"); qy(); }

    /// <summary>
    /// Sets the error message and then adds DomainUnload to b.ModuleUninitializer.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void InitializeUninitializer(b.LanguageSupport* self) { SetErrorMessage((ci*)self, "The C++ module failed to load during registration for the unload events.\n"); RegisterModuleUninitializer(new EventHandler(DomainUnload)); }

    [SecurityCritical]
    internal static void RunAppExitCallbacks() {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs _exit_callback and clears hw. _cexit runs only if ia was set, and in that case native
    /// startup goes back to uninitialized and ia is cleared. id is cleared in every case. Returns
    /// 0.
    /// </summary>
    [SecurityCritical]
    internal static unsafe int DllExitHelper(void* cookie) {
        _exit_callback();
        hw = false;
        if (ia) {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            ia = false;
        }
        id = false;
        return 0;
    }

    /// <summary>
    /// Runs at most once per domain, and only after domain initialization. It decrements the shared
    /// count hx, runs the app exit callbacks, and calls rp only for the decrement that reaches 0.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [PrePrepareMethod]
    [SecurityCritical]
    internal static void DomainUnload(object sender, EventArgs args) {
        if (isDomainInitialized != 0 && 0 == Interlocked.Exchange(ref uninitializeStarted, 1)) {
            bool isLast = Interlocked.Decrement(ref hx) == 0;
            RunAppExitCallbacks();
            if (isLast)
                rp();
        }
    }

    /// <summary>
    /// Undoes the count taken by Initialize and runs the exit callbacks, calling rp when the count
    /// reaches 0. An exception here is rethrown together with innerException through
    /// ThrowNestedModuleLoadException.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void Cleanup(b.LanguageSupport* self, Exception innerException) {
        try {
            bool isLast = Interlocked.Decrement(ref hx) == 0;
            RunAppExitCallbacks();
            if (isLast)
                rp();
        }
        catch (Exception nested) {
            ThrowNestedModuleLoadException(innerException, nested);
        }
    }

    [SecurityCritical]
    internal static unsafe b.LanguageSupport* LanguageSupportInit(b.LanguageSupport* self) { AllocErrorMessage((ci*)self); return self; }

    [SecurityCritical]
    internal static unsafe void LanguageSupportDestroy(b.LanguageSupport* self) { FreeErrorMessage((ci*)self); }

    /// <summary>
    /// The error message is set first and then replaced by each stage, so a failure reports the
    /// last stage that started. On an exception, Cleanup runs only if the count was taken, then the
    /// message is thrown inside a ModuleLoadException.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void Initialize(b.LanguageSupport* self) {
        bool counted = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try {
            SetErrorMessage((ci*)self, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            // The increment and the flag sit in a finally block after an empty try, so a thread
            // abort cannot land between them and Cleanup never decrements a count that was not
            // taken.
            try {
            }
            finally {
                Interlocked.Increment(ref hx);
                counted = true;
            }
            rm(self);
        }
        catch (Exception ex) {
            if (counted) Cleanup(self, ex);
            ThrowModuleLoadException(TakeErrorMessage((ci*)self), ex);
        }
    }

    /// <summary>
    /// Returns the handle's current target as the message. It does not free the handle;
    /// FreeErrorMessage does that.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe string TakeErrorMessage(ci* self) {
        IntPtr pointer = new IntPtr(*(int*)self);
        GCHandle handle = GCHandle.FromIntPtr(pointer);
        return (string)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe ci* SetErrorMessage(ci* self, string value) {
        IntPtr pointer = new IntPtr(*(int*)self);
        GCHandle handle = GCHandle.FromIntPtr(pointer);
        handle.Target = value;
        return self;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeErrorMessage(ci* self) {
        IntPtr pointer = new IntPtr(*(int*)self);
        GCHandle handle = GCHandle.FromIntPtr(pointer);
        handle.Free();
        *(int*)self = 0;
    }

    /// <summary>
    /// Allocates a handle with a null target and stores its int form at self. SetErrorMessage and
    /// TakeErrorMessage need this to have run first.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe ci* AllocErrorMessage(ci* self) {
        IntPtr pointer = (IntPtr)GCHandle.Alloc(null);
        *(int*)self = (int)pointer.ToPointer();
        return self;
    }

    /// <summary>
    /// Returns null when lockHandle is null, which is always the case after SetLockObject.
    /// Otherwise it returns the handle, boxed.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe ValueType GetLockHandle() {
        if (lockHandle != null) {
            IntPtr pointer = new IntPtr(lockHandle);
            return (ValueType)GCHandle.FromIntPtr(pointer);
        }
        return null;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void SetLockObject(object value) {
        lockHandle = null;
        sb(value);
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsLockValid() {
        int valid;
        if (sc() == null) valid = 0; else valid = 1;
        return (byte)valid != 0;
    }

    /// <summary>
    /// When no lock object is present, a new one is made and the count restarts from 0 before being
    /// increased. The first InitLock after a teardown therefore leaves the count at 1.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void AddLockRef() {
        if (!IsLockValid()) {
            SetLockObject(new object());
            lockRefCount = 0;
        }
        lockRefCount = lockRefCount + 1;
    }

    /// <summary>
    /// There is no lower bound: a TermLock with no matching InitLock makes the count negative, so
    /// sd will not be reached by later calls.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void RemoveLockRef() {
        lockRefCount = lockRefCount - 1;
        if (lockRefCount == 0) {
            sd();
        }
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void EnterLock() {
        Monitor.Enter(sc());
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ExitLock() {
        Monitor.Exit(sc());
    }

    /// <summary>
    /// Enters the monitor only if a lock object exists, and reports whether it did. TryExitLock
    /// mirrors this, so each enter needs a matching exit while the lock is still valid.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterLock() {
        bool entered = false;
        if (IsLockValid()) {
            EnterLock();
            entered = true;
        }
        return entered;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static bool TryExitLock() {
        bool exited = false;
        if (IsLockValid()) {
            ExitLock();
            exited = true;
        }
        return exited;
    }

    /// <summary>
    /// Adds a reference and reports whether a lock object exists afterwards. Every successful call
    /// needs one TermLock.
    /// </summary>
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    [SecurityCritical]
    internal static bool InitLock() {
        AddLockRef();
        return IsLockValid();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void TermLock() {
        RemoveLockRef();
    }

    /// <summary>
    /// Appends func to an encoded exit list under the lock. It returns 0 once func is stored. It
    /// returns -1 for a null func, when the lock is not available, or when even the fallback growth
    /// runs out of memory; in that last case the list is unchanged.
    /// </summary>
    [SecurityCritical]
    internal static unsafe int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e) {
        bool locked = true;
        delegate*<void> registered = null;
        if (func == null)
            return -1;
        if (TryEnterLock() == locked) {
            try {
                try {
                    delegate*<void>* begin = (delegate*<void>*)DecodePointer(*__ponexitbegin_e);
                    delegate*<void>* end = (delegate*<void>*)DecodePointer(*__ponexitend_e);
                    int usedBytes = (int)((byte*)end - (byte*)begin);
                    // The list grows only when every slot is used. Example: 32 slots with 128
                    // bytes used is 32 used slots, and 31 < 32, so it grows. With 124 bytes used,
                    // 31 < 31 is false, and func goes into the last slot.
                    if (*__pexit_list_size - 1 < (uint)usedBytes >> 2) {
                        try {
                            uint currentBytes = *__pexit_list_size * 4;
                            uint increment;
                            // The byte increment is the current size capped at 2048, and the slot
                            // count grows by the same amount divided by 4, capped at 512. Example:
                            // 32 slots grow from 128 bytes to 256 and become 64 slots; 1024 slots
                            // grow from 4096 bytes to 6144 and become 1536.
                            if (currentBytes >= 2048u) 
                                increment = 2048u; 
                            else 
                                increment = currentBytes;
                            IntPtr grown = Marshal.ReAllocHGlobal(new IntPtr((void*)begin), new IntPtr((int)(currentBytes + increment)));
                            end = (delegate*<void>*)((byte*)grown.ToPointer() + usedBytes);
                            begin = (delegate*<void>*)grown.ToPointer();
                            uint count = *__pexit_list_size;
                            uint extra;
                            if (512u >= count) 
                                extra = count; 
                            else 
                                extra = 512u;
                            *__pexit_list_size = count + extra;
                        }
                        catch (OutOfMemoryException) {
                            // If the doubling reallocation fails, it retries with a small growth
                            // of 16 bytes, four slots, matching the count raised by 4 below.
                            IntPtr grown = Marshal.ReAllocHGlobal(new IntPtr((void*)begin), new IntPtr((int)*__pexit_list_size * 4 + 16));
                            end = (delegate*<void>*)((byte*)grown.ToPointer() + ((byte*)end - (byte*)begin));
                            begin = (delegate*<void>*)grown.ToPointer();
                            *__pexit_list_size = *__pexit_list_size + 4;
                        }
                    }
                    *end = func;
                    // end now points at the next free slot, and both pointers are encoded again
                    // before they are stored.
                    end++;
                    registered = func;
                    *__ponexitbegin_e = (delegate*<void>*)EncodePointer(begin);
                    *__ponexitend_e = (delegate*<void>*)EncodePointer(end);
                }
                catch (OutOfMemoryException) {
                }
            }
            finally {
                TryExitLock();
            }
            // registered is set only after func is in place, so an OutOfMemoryException caught
            // above leads to -1.
            if (registered != null)
                return 0;
        }
        return -1;
    }

    /// <summary>
    /// Sets up the list that _atexit_m uses: 128 bytes of HGlobal memory, encoded begin and end
    /// pointers stored in ip and iu, and 32 slots stored in iq. It returns 0 without allocating if
    /// InitLock fails.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_m() {
        bool locked = true;
        int result = 0;
        if (InitLock() == locked) {
            IntPtr block = Marshal.AllocHGlobal(128);
            ip = (delegate*<void>*)EncodePointer(block.ToPointer());
            iu = ip;
            iq = 32u;
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Same setup as _initatexit_m for the app-domain list, but it returns 1 whether or not the
    /// lock was obtained.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe int _initatexit_app_domain() {
        bool locked = true;
        if (InitLock() == locked) {
            IntPtr block = Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(block.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }
        return 1;
    }

    [DebuggerStepThrough]
    internal static ModuleHandle GetModuleHandle() {
        return typeof(b.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Treats the pointer value as a metadata token, resolves it to a method in the module that
    /// holds b.ThisModule, and returns that method's native entry point.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken) {
        IntPtr functionPointer;
        RuntimeMethodHandle method;
        ModuleHandle module = GetModuleHandle();
        method = module.ResolveMethodHandle((int)methodToken);
        functionPointer = method.GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
