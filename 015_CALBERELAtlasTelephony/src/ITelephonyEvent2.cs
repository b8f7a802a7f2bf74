/*
 * Declares ITelephonyEvent2, a second dual COM interface with its own IID that extends
 * ITelephonyEvent. It redeclares the base interface's indexed getters, append, serialize,
 * debug-trace and edit methods with identical signatures and DispIds. Each redeclared member is
 * InternalCall, so calls pass straight to the COM object. Properties such as EventID, the counts,
 * HeaderSize and Clone are not redeclared and are reached through the inherited members.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// Because the Guid differs from the base interface, casting a COM object to this type makes
    /// the runtime query it for this IID, and the cast throws InvalidCastException if the object
    /// does not implement it.
    /// </summary>
    [ComImport, Guid("1C490D4E-FA0E-4C0C-B8BA-93C811B1A124"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface ITelephonyEvent2 : ITelephonyEvent
    {
        /// <summary>
        /// This redeclaration hides the inherited GetDataAt in C#, so a call through an
        /// ITelephonyEvent2 reference binds here; keeping DispId 3 means late-bound IDispatch calls
        /// by number reach the same member as through the base interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void GetDataAt([In] int Index
            , [Out, MarshalAs(UnmanagedType.Struct)] out object pData
            );
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void AppendData([In, MarshalAs(UnmanagedType.Struct)] object Data);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        void GetStreamAt([In] int Index
            , [Out, MarshalAs(UnmanagedType.IUnknown)] out object ppStream
            );
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        void AppendStream([In, MarshalAs(UnmanagedType.IUnknown)] object pStream);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        void GetGUIDAt([In] int Index
            , [Out, MarshalAs(UnmanagedType.BStr)] out string pGuid
            );
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        void AppendGUID([In, MarshalAs(UnmanagedType.BStr)] string Guid);
        /// <summary>
        /// pDataPos stays a by-reference VARIANT here as in the base declaration, so the COM object
        /// can write a position back to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        void SerializeOut(
            [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options,
            [In, Optional, MarshalAs(UnmanagedType.IUnknown), IUnknownConstant] object pStream,
            [Out, Optional, MarshalAs(UnmanagedType.IUnknown), IUnknownConstant] out object ppStream,
            [In, Out, Optional, MarshalAs(UnmanagedType.Struct)] ref object pDataPos
            );
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        void SerializeIn([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options
            , [In, Optional, MarshalAs(UnmanagedType.IUnknown), IUnknownConstant] object pStream
            );
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        void SerializeInHeader(
            [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options
            ,[In, Optional, MarshalAs(UnmanagedType.IUnknown), IUnknownConstant] object pStream
            , [Out, Optional, DefaultParameterValue(0)] out int pEventCount
            , [Out, Optional, DefaultParameterValue(0)] out int pDataSize
        );
        /// <summary>
        /// nMode is passed as a 16-bit short, and the trace comes back as a BSTR converted to a
        /// managed string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        void GetDebugTrace(
            [In] short nMode,
            [Out, MarshalAs(UnmanagedType.BStr)] out string pTrace
        );
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        void EditDataAt(
            [In] int Index
            , [In, MarshalAs(UnmanagedType.Struct)] object newData
            , [In, MarshalAs(UnmanagedType.IUnknown)] object pStream
            , [In, Optional, MarshalAs(UnmanagedType.Struct)] object DataPos
            );
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        void EditGUIDAt(
            [In] int Index
            , [In, MarshalAs(UnmanagedType.BStr)] string newGuid
            , [In, MarshalAs(UnmanagedType.IUnknown)] object pStream
            , [In, Optional, MarshalAs(UnmanagedType.Struct)] object DataPos
        );
    }
}
