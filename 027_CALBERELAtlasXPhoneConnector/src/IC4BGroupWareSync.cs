using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.XPhoneConnector
{
    /// <summary>
    /// Flag values are distinct bits so Update can add and remove them independently; Empty is zero
    /// and sets none.
    /// </summary>
    [ComVisibleAttribute(true), GuidAttribute("2AA09C04-FB63-42ce-8FE1-1A334DCD5000")][Flags]
    public enum EnCALBERELGroupWareSyncFlags
    {
        /// <summary>
        /// Empty, no options
        /// </summary>
        Empty = 0,
        /// <summary>
        /// Start sync without UI
        /// </summary>
        NoUI = 0x00000001,
        /// <summary>
        /// Start sync with UI
        /// </summary>
        ShowUI = 0x00000002,
        /// <summary>
        /// Start sync and open UI if sync is already active. Else start sync normally.
        /// </summary>
        ShowExistingUI = 0x00000004
    }

    /// <summary>
    /// Member order fixes the numeric values (Auto 0, Outlook 1, Notes 2) seen by COM clients, so
    /// members must not be reordered or inserted in between.
    /// </summary>
    [ComVisibleAttribute(true), GuidAttribute("3013955C-A0DB-4150-A701-B94134F8BC71")]
    public enum EnCALBERELGroupWareSync
    {
        /// <summary>
        /// automatically detect the groupware
        /// </summary>
        Auto,
        /// <summary>
        /// sync with MS Outlook
        /// </summary>
        Outlook,
        /// <summary>
        /// sync with IBM Notes
        /// </summary>
        Notes
    }

    /// <summary>
    /// Interface for the group ware sync component.
    /// </summary>
    [ComVisibleAttribute(true), GuidAttribute("7261E287-753B-441f-921C-7FF5B0257209")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IC4BGroupWareSync
    {
        /// <summary>
        /// Determine the groupware type of this sync object.
        /// </summary>
        [DispId(1)]
        void GetInfo([In, Out]ref EnCALBERELGroupWareSync a_client,
                     [In, Out]ref string a_name,
                     [In, Out]ref string a_description);

        /// <summary>
        /// Start the synchronization
        /// </summary>
        /// <param name="a_flags">specify behavior of the synchronisation</param>
        /// <param name="a_options">reserved for future use, set to null</param>
        /// <returns>false if failed</returns>
        [DispId(2)]
        bool Start([In] EnCALBERELGroupWareSyncFlags a_flags,
            [In]object a_options);

        /// <summary>
        /// Stop an active sync.
        /// </summary>
        [DispId(3)]
        void Stop([In]object a_options);

        /// <summary>
        /// Check if sync is running
        /// </summary>
        [DispId(4)]
        bool IsStarted { get; }

        /// <summary>
        /// Update an active synchronisation.
        /// </summary>
        /// <param name="a_flagsAdd">flags to add to the current sync state</param>
        /// <param name="a_flagsRemove">flags to remove from the current sync state</param>
        /// <returns>the current sync state</returns>
        [DispId(5)]
        EnCALBERELGroupWareSyncFlags Update([In] EnCALBERELGroupWareSyncFlags a_flagsAdd,
            [In] EnCALBERELGroupWareSyncFlags a_flagsRemove,
            [In]object a_options);

        /// <summary>
        /// Get events for the sync.
        /// </summary>
        [DispId(6)]
        int Advise([In]IC4BGroupWareSyncEvents a_events);

        /// <summary>
        /// Stop getting events.
        /// </summary>
        [DispId(7)]
        void Unadvise([In]int a_cookie);
    }

    /// <summary>
    /// Interface for events from the group ware sync component.
    /// </summary>
    [ComVisibleAttribute(true), GuidAttribute("1AE047BE-E76A-43cc-8E98-69F241B8403C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IC4BGroupWareSyncEvents
    {
        /// <summary>
        /// Called when the sync starts
        /// </summary>
        [DispId(1)]
        void OnStarted([In] EnCALBERELGroupWareSyncFlags a_flags,
            [In] object a_options);

        /// <summary>
        /// Called when synchronization has stopped.
        /// </summary>
        [DispId(2)]
        void OnStopped([In] int a_nNewAppointments,
            [In] int a_nChangedAppointments,
            [In] int a_nDeletedAppointments,
            [In] object a_options);
    }

    /// <summary>
    /// Dispatch IDs 1 to 3 are placeholders so the later members keep the vtable slots and DispIds
    /// expected by COM callers; removing them would shift every following method. Handle and id
    /// parameters are marshalled as 32-bit integers, so a window handle passed to
    /// ShowSettingsDialog must fit in an int.
    /// </summary>
    [ComVisibleAttribute(true), GuidAttribute("777dbab7-330a-41b4-985a-fd9e600e69e3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IC4BGroupWareSyncNotes
    {
        /// <summary>
        /// VTable gap, do not use!
        /// </summary>
        [DispId(1)]
        void VtblGapPlaceholder1();

        /// <summary>
        /// VTable gap, do not use!
        /// </summary>
        [DispId(2)]
        void VtblGapPlaceholder2();

        /// <summary>
        /// VTable gap, do not use!
        /// </summary>
        [DispId(3)]
        void VtblGapPlaceholder3();

        /// <summary>
        /// Local Call - Synchronize categories with Lotus.
        /// </summary>
        /// <param name="a_param">param to pass to the thread-procedure</param>
        [DispId(4)]
        void StartSyncCategories([MarshalAs(UnmanagedType.I4)] int a_param);

        /// <summary>
        /// Local Call - Synchronize calendar with Lotus.
        /// </summary>
        [DispId(5)]
        void StartSyncCalendarAuto();

        /// <summary>
        /// Local Call - Synchronize calendar with Lotus, showing the UI.
        /// </summary>
        [DispId(6)]
        void StartSyncCalendarShowUI();

        /// <summary>
        /// Local Call - Stop the calendar synchronization.
        /// </summary>
        [DispId(7)]
        void StopSyncCalendar();

        /// <summary>
        /// Local Call - Display the settings dialog.
        /// </summary>
        [DispId(8)]
        void ShowSettingsDialog([MarshalAs(UnmanagedType.I4)] int a_hWndParent);

        /// <summary>
        /// Local Call - Get a resource string.
        /// </summary>
        [DispId(9)]
        string GetResString([MarshalAs(UnmanagedType.I4)] int a_id);
    }
}
