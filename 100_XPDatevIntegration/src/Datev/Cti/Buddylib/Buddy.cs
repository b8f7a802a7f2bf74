/*
 * Declares the COM contracts for exchanging call records with an external COM client: a property
 * bag describing one call, and three IUnknown-based interfaces whose methods each hand such a
 * record over as an IDispatch object. The integration class builds one record per event and passes
 * it to IDatevCtiNotification. The two enums supply the numeric call state and direction that the
 * record carries.
 */
using System;
using System.Runtime.InteropServices;

namespace Datev.Cti.Buddylib
{
    /// <summary>
    /// Has no InterfaceType attribute, so interop treats it as dual. Each getter and setter repeats
    /// its property's DispId so that late-bound callers reach the same member, and strings cross as
    /// BSTR.
    /// </summary>
    [ComImport]
    [Guid("A4F23D58-64A0-412B-8A9A-0088026DC967")]
    public interface IDatevCtiData
    {
        [DispId(1)]
        string CallID { [DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(1)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(2)]
        string SyncID { [DispId(2)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(2)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(3)]
        ENUM_DIRECTION Direction { [DispId(3)] get; [DispId(3)] [param: In] set; }

        [DispId(4)]
        DateTime Begin { [DispId(4)] get; [DispId(4)] [param: In] set; }

        [DispId(5)]
        DateTime End { [DispId(5)] get; [DispId(5)] [param: In] set; }

        [DispId(6)]
        ENUM_CALLSTATE CallState { [DispId(6)] get; [DispId(6)] [param: In] set; }

        [DispId(7)]
        string Adressatenname { [DispId(7)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(7)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(8)]
        string AdressatenId { [DispId(8)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(8)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(9)]
        string DataSource { [DispId(9)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(9)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(10)]
        string CalledNumber { [DispId(10)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(10)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(11)]
        string Note { [DispId(11)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(11)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }
    }

    /// <summary>
    /// For ComImport IUnknown interfaces, the declaration order of methods defines the vtable
    /// slots. Members here and in the interfaces below must therefore not be reordered, and new
    /// ones must not be inserted between them.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("9B1B44F5-222A-49A1-A200-56DE9DF10676")]
    public interface IDatevCtiHistory
    {
        void GetCallData([MarshalAs(UnmanagedType.IDispatch), In] object pCallData);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("0EE230F8-9B01-4C21-8ACC-E422376241E4")]
    public interface IDatevCtiNotification
    {
        void NewCall([MarshalAs(UnmanagedType.IDispatch), In] object pCallData);
        void CallAdressatChanged([MarshalAs(UnmanagedType.IDispatch), In] object pCallData);
        void CallStateChanged([MarshalAs(UnmanagedType.IDispatch), In] object pCallData);
        void NewJournal([MarshalAs(UnmanagedType.IDispatch), In] object pCallData);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("867665AF-5040-4134-8D8D-3B7E9013EA12")]
    public interface IDatevCtiControl
    {
        void Dial([MarshalAs(UnmanagedType.IDispatch), In] object pCallData);
        void Drop([MarshalAs(UnmanagedType.IDispatch), In] object pCallData);
    }

    /// <summary>
    /// Values follow declaration order starting at 0, so reordering changes the numbers the other
    /// side receives; CreateDatevCallData maps into these enums by name.
    /// </summary>
    [Guid("49ED95EB-15C7-4D88-9BA9-C0B77553F096")]
    public enum ENUM_CALLSTATE
    {
        eCSAbsence,
        eCSOffered,
        eCSConnected,
        eCSFinished
    }

    [Guid("9B96B7A5-F77C-4D9C-AD68-C2F2477A3CC4")]
    public enum ENUM_DIRECTION
    {
        eDirUnknown,
        eDirIncoming,
        eDirOutgoing
    }
}
