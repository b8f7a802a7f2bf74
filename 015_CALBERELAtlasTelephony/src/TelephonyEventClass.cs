/*
 * Wraps a COM object that holds one event as three indexed collections (data values, streams and
 * GUID strings) and can write it to or read it from a stream. Every member is extern and
 * InternalCall, so the runtime forwards each call to the underlying COM object and this class
 * holds no state of its own. The public methods and the explicit ITelephonyEvent members with the
 * same names reach that same object. The event ID, the counts, the header size and the indexer are
 * only reachable after a cast to ITelephonyEvent.
 */
namespace CALBEREL.Atlas.Telephony {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;

    /// <summary>
    /// ComImport with ClassInterfaceType.None means `new TelephonyEventClass()` creates the COM
    /// object registered under this Guid, and no class interface is generated. Callers therefore go
    /// through the implemented interfaces or the public methods declared here.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), Guid("BF8D56A3-FEB2-4A14-961A-7AE4F4505A36")]
    public class TelephonyEventClass : TelephonyEvent, ITelephonyEvent2, ITelephonyEvent
    {
        /// <summary>
        /// UnmanagedType.Struct marshals a VARIANT, so any automation value comes back boxed as
        /// object. The COM object, not this wrapper, decides what an out-of-range Index does.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        public virtual extern void GetDataAt([In] int Index, [MarshalAs(UnmanagedType.Struct)] out object pData);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        public virtual extern void AppendData([In, MarshalAs(UnmanagedType.Struct)] object Data);
        /// <summary>
        /// The stream comes back as a raw IUnknown object, and the caller must cast it to the
        /// stream interface it expects.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
        public virtual extern void GetStreamAt([In] int Index, [MarshalAs(UnmanagedType.IUnknown)] out object ppStream);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
        public virtual extern void AppendStream([In, MarshalAs(UnmanagedType.IUnknown)] object pStream);
        /// <summary>
        /// GUIDs cross as BSTR strings, not as System.Guid, so callers parse or format them
        /// themselves.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(9)]
        public virtual extern void GetGUIDAt([In] int Index, [MarshalAs(UnmanagedType.BStr)] out string pGuid);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(10)]
        public virtual extern void AppendGUID([In, MarshalAs(UnmanagedType.BStr)] string Guid);
        /// <summary>
        /// pDataPos is in/out, so whatever value the caller passes in can be replaced by the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
        public virtual extern void SerializeOut([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options, [In, Optional, MarshalAs(UnmanagedType.IUnknown), IUnknownConstant] object pStream, [Optional, MarshalAs(UnmanagedType.IUnknown), IUnknownConstant] out object ppStream, [In, Out, Optional, MarshalAs(UnmanagedType.Struct)] ref object pDataPos);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
        public virtual extern void SerializeIn([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options, [In, Optional, MarshalAs(UnmanagedType.IUnknown), IUnknownConstant] object pStream);
        /// <summary>
        /// Reports an event count and a data size through pEventCount and pDataSize.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(14)]
        public virtual extern void SerializeInHeader([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options, [In, Optional, MarshalAs(UnmanagedType.IUnknown), IUnknownConstant] object pStream, [Optional, DefaultParameterValue(0)] out int pEventCount, [Optional, DefaultParameterValue(0)] out int pDataSize);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x10)]
        public virtual extern void GetDebugTrace([In] short nMode, [MarshalAs(UnmanagedType.BStr)] out string pTrace);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x11)]
        public virtual extern void EditDataAt([In] int Index, [In, MarshalAs(UnmanagedType.Struct)] object newData, [In, MarshalAs(UnmanagedType.IUnknown)] object pStream, [In, Optional, MarshalAs(UnmanagedType.Struct)] object DataPos);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x12)]
        public virtual extern void EditGUIDAt([In] int Index, [In, MarshalAs(UnmanagedType.BStr)] string newGuid, [In, MarshalAs(UnmanagedType.IUnknown)] object pStream, [In, Optional, MarshalAs(UnmanagedType.Struct)] object DataPos);

        /// <summary>
        /// EventID is an explicit interface member, so an instance typed as TelephonyEventClass
        /// shows no EventID until it is cast to ITelephonyEvent. The setter's parameter is in-only.
        /// </summary>
        extern enumTelephonyEvents ITelephonyEvent.EventID
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            set;
        }

        /// <summary>
        /// Read-only: entries are added only through AppendData, which has no matching removal
        /// here.
        /// </summary>
        extern int ITelephonyEvent.DataCount
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Explicit implementations of members that are also public above. Both declarations are
        /// extern, so a call through either one reaches the same COM method.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITelephonyEvent.GetDataAt([In] int Index, [MarshalAs(UnmanagedType.Struct)] out object pData);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITelephonyEvent.AppendData([In, MarshalAs(UnmanagedType.Struct)] object Data);

        /// <summary>
        /// Read-only count of the entries in the stream collection; streams have GetStreamAt and
        /// AppendStream but no edit method.
        /// </summary>
        extern int ITelephonyEvent.StreamCount
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITelephonyEvent.GetStreamAt([In] int Index, [MarshalAs(UnmanagedType.IUnknown)] out object ppStream);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITelephonyEvent.AppendStream([In, MarshalAs(UnmanagedType.IUnknown)] object pStream);

        extern int ITelephonyEvent.GUIDCount
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITelephonyEvent.GetGUIDAt([In] int Index, [MarshalAs(UnmanagedType.BStr)] out string pGuid);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITelephonyEvent.AppendGUID([In, MarshalAs(UnmanagedType.BStr)] string Guid);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITelephonyEvent.SerializeOut([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options, [In, Optional, MarshalAs(UnmanagedType.IUnknown), IUnknownConstant] object pStream, [Optional, MarshalAs(UnmanagedType.IUnknown), IUnknownConstant] out object ppStream, [In, Out, Optional, MarshalAs(UnmanagedType.Struct)] ref object pDataPos);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITelephonyEvent.SerializeIn([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options, [In, Optional, MarshalAs(UnmanagedType.IUnknown), IUnknownConstant] object pStream);

        /// <summary>
        /// Indexer keyed by an optional VARIANT Options that returns another ITelephonyEvent
        /// marshaled as an interface pointer, not a data element.
        /// </summary>
        extern ITelephonyEvent ITelephonyEvent.this[[In, Optional, MarshalAs(UnmanagedType.Struct)] object Options]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITelephonyEvent.SerializeInHeader([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options, [In, Optional, MarshalAs(UnmanagedType.IUnknown), IUnknownConstant] object pStream, [Optional, DefaultParameterValue(0)] out int pEventCount, [Optional, DefaultParameterValue(0)] out int pDataSize);

        /// <summary>
        /// Read-only header size, exposed only through ITelephonyEvent.
        /// </summary>
        extern int ITelephonyEvent.HeaderSize
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITelephonyEvent.GetDebugTrace([In] short nMode, [MarshalAs(UnmanagedType.BStr)] out string pTrace);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITelephonyEvent.EditDataAt([In] int Index, [In, MarshalAs(UnmanagedType.Struct)] object newData, [In, MarshalAs(UnmanagedType.IUnknown)] object pStream, [In, Optional, MarshalAs(UnmanagedType.Struct)] object DataPos);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void ITelephonyEvent.EditGUIDAt([In] int Index, [In, MarshalAs(UnmanagedType.BStr)] string newGuid, [In, MarshalAs(UnmanagedType.IUnknown)] object pStream, [In, Optional, MarshalAs(UnmanagedType.Struct)] object DataPos);
    }
}
