/*
 * Declares a dual COM interface through which managed code drives an unmanaged telephony event
 * object. Every member is InternalCall, so the runtime forwards each call to the COM object rather
 * than running managed code. The event carries an ID and three indexed lists: VARIANT data values,
 * IUnknown stream objects and BSTR GUID strings. Each list is read through a Count property and a
 * GetXAt method, and grown with an AppendX method. Serialization members move the event to or from
 * a stream passed as IUnknown, and Clone yields a new ITelephonyEvent.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// The Guid is the IID the runtime asks the COM object for, and the FDual and FDispatchable
    /// flags let callers reach each member either through the vtable or through IDispatch by the
    /// DispId shown.
    /// </summary>
    [ComImport, Guid("44734FFE-8DA3-4AA3-8547-EFA6B1A41CBD"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface ITelephonyEvent
    {
        /// <summary>
        /// The getter and setter share DispId 1 as a COM property get/put pair; this is the only
        /// property on the interface with a setter.
        /// </summary>
        [DispId(1)]
        enumTelephonyEvents EventID
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            [param: In]
            set;
        }

        [DispId(2)]
        int DataCount
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            get;
        }

        /// <summary>
        /// The value comes back as a VARIANT unpacked into a managed object, so the caller must
        /// cast it to the type it expects.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void GetDataAt([In] int Index
            , [Out, MarshalAs(UnmanagedType.Struct)] out object pData
            );

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void AppendData([In,  MarshalAs(UnmanagedType.Struct)] object Data);
        
        [DispId(5)]
        int StreamCount
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(5)]
            get;
        }

        /// <summary>
        /// Streams cross as raw IUnknown, so the caller receives a runtime callable wrapper and
        /// must cast it to the stream interface it needs, such as IStream.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        void GetStreamAt([In] int Index
            , [Out, MarshalAs(UnmanagedType.IUnknown)] out object ppStream
            );
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        void AppendStream([In, MarshalAs(UnmanagedType.IUnknown)] object pStream);

        
        [DispId(8)]
        int GUIDCount
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(8)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        void GetGUIDAt([In] int Index
            , [Out, MarshalAs(UnmanagedType.BStr)] out string pGuid
            );
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        void AppendGUID([In, MarshalAs(UnmanagedType.BStr)] string Guid);
        
        /// <summary>
        /// Options and pDataPos travel as VARIANTs and pStream as IUnknown; pDataPos is passed by
        /// reference, so after the call it holds whatever the COM object wrote back.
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
        
        /// <summary>
        /// IndexerName makes C# expose this parameterised COM property as an indexer, evt[options],
        /// while COM and late-bound callers see a property named Clone; the result is marshalled
        /// back as an interface pointer.
        /// </summary>
        [IndexerNameAttribute("Clone")]
        [DispId(13)]
        ITelephonyEvent this[[In, Optional, MarshalAs(UnmanagedType.Struct)] object Options]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(13)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Both counts are out parameters filled by the COM object; DefaultParameterValue(0)
        /// records 0 as their default in metadata for callers that honour it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        void SerializeInHeader(
            [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options
            ,[In, Optional, MarshalAs(UnmanagedType.IUnknown), IUnknownConstant] object pStream
            , [Out, Optional, DefaultParameterValue(0)] out int pEventCount
            , [Out, Optional, DefaultParameterValue(0)] out int pDataSize
        );
        
        [DispId(15)]
        int HeaderSize
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(15)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        void GetDebugTrace(
            [In] short nMode,
            [Out, MarshalAs(UnmanagedType.BStr)] out string pTrace
        );
        
        /// <summary>
        /// Unlike AppendData, editing an entry also takes a stream argument and an optional DataPos
        /// VARIANT alongside the new value.
        /// </summary>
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
