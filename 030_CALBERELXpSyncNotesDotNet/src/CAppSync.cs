/*
 * Exposes the sync entry points to COM clients as a registered class, and most of its methods hand
 * their work to the ModSync singleton through the static ModSync property at the end of the class.
 * Most methods wrap their work in a try/catch that logs any exception instead of letting it reach
 * the COM caller, and value-returning methods then fall back to a fixed result. The calendar start
 * and settings calls run their work on a new STA thread and return at once, while Start, Stop and
 * StopSyncCalendar run on the caller's thread. Constructing an instance runs the
 * ReferenceCountedObject base constructor, which locks the COM server.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

using CALBEREL.Atlas.XPhoneConnector;
using CALBEREL.Atlas.Log;

namespace CALBEREL.XpSyncNotesDotNet
{
    /// <summary>
    /// ClassInterfaceType.None means COM clients reach this object only through the interfaces it
    /// implements, and clients create it by the fixed Guid and ProgId, so changing either breaks
    /// existing registrations.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("14e78078-711c-44ac-9ed1-c16d5c3fb99f")]
    [ProgId("XpSyncNotes.CAppSync")]
    [ComVisible(true)]
    public class CAppSync : ReferenceCountedObject, IC4BGroupWareSyncNotes, IC4BGroupWareSync
    {
        public void StartSyncCategories([MarshalAs(UnmanagedType.I4)] Int32 a_param)
        {
            try
            {
                Log.Write.INFO(string.Format("Begin {0}", a_param));

                ModMasterCategories.PollUpdateMasterCategories(a_param);
            }
            catch (Exception exc)
            {
                Log.Write.ERROR(string.Format("Exception: {0}", exc));
            }
        }

        public void StartSyncCalendarAuto()
        {
            try
            {
                Log.Write.INFO("Start auto sync...");

                // A null configuration ends the call here with only a warning, so no thread is
                // started.
                CConfiguration configuration = ModSync.GetConfig(true);

                if (configuration == null)
                {
                    Log.Write.WARNING("Unable to retrieve AUPConfig. Exiting...");
                    return;
                }

                // Sync is skipped when either flag is false. Both are needed to
                // start it.
                if (!configuration.AutoSync || !configuration.GroupwareSyncEnabled)
                {
                    Log.Write.INFO("Autosync flag is not set or GroupwareSync is disabled");
                    return;
                }

                Log.Write.INFO("Start synchronisation");

                // The sync runs on its own thread so the COM caller does not wait for it, and the
                // apartment state must be set before Start because it cannot be changed once the
                // thread is running.
                var t = new Thread(() => { ModSync.StartSync(EnCALBERELGroupWareSyncFlags.NoUI, null, true); });
                t.SetApartmentState(ApartmentState.STA);
                t.Start();
            }
            catch (Exception exc)
            {
                Log.Write.ERROR(string.Format("Exception: {0}", exc));
            }
        }

        public void StartSyncCalendarShowUI()
        {
            try
            {
                Log.Write.INFO("Begin");

                // Unlike StartSyncCalendarAuto, this path reads no configuration, so it starts
                // even when AutoSync or GroupwareSyncEnabled is false.
                var t = new Thread(() => { ModSync.StartSync(EnCALBERELGroupWareSyncFlags.ShowUI, "ShowWithStartAutoSync", true); });
                t.SetApartmentState(ApartmentState.STA);
                t.Start();
            }
            catch (Exception exc)
            {
                Log.Write.ERROR(string.Format("Exception: {0}", exc));
            }
        }

        public void StopSyncCalendar()
        {
            try
            {
                Log.Write.INFO("Begin");

                ModSync.StopSync(null);
            }
            catch (Exception exc)
            {
                Log.Write.ERROR(string.Format("Exception: {0}", exc));
            }
        }

        public void ShowSettingsDialog([MarshalAs(UnmanagedType.I4)] Int32 a_hwndParent)
        {
            try
            {
                Log.Write.INFO("Begin");

                var t = new Thread(() => { ModSync.ShowSettings(); });
                t.SetApartmentState(ApartmentState.STA);

                t.Start();
            }
            catch (Exception exc)
            {
                Log.Write.ERROR(string.Format("Exception: {0}", exc));
            }
        }

        /// <summary>
        /// Only IDs 3200 and 3201 map to resource strings; any other ID, or an exception while
        /// reading a resource, falls through to the empty string at the end.
        /// </summary>
        public string GetResString([MarshalAs(UnmanagedType.I4)] Int32 a_ID)
        {

            try
            {
                Log.Write.INFO(string.Format("Begin {0}", a_ID));

                if (a_ID == 3200)
                {
                    var result = ResX.RES_CmdStartSyncExe;

                    Log.Write.INFO(string.Format("return '{0}'", result));

                    return result;
                }

                if (a_ID == 3201)
                {
                    var result = ResX.RES_CmdSyncSettings;

                    Log.Write.INFO(string.Format("return '{0}'", result));

                    return result;
                }

            }
            catch (Exception exc)
            {
                Log.Write.ERROR(string.Format("Exception: {0}", exc));
            }

            return "";
        }

        public void VtblGapPlaceholder1()
        {
        }

        public void VtblGapPlaceholder2()
        {
        }

        public void VtblGapPlaceholder3()
        {
        }

        public bool Start([In] EnCALBERELGroupWareSyncFlags a_flags, [In] object a_options)
        {
            try
            {
                // StartSync runs synchronously here, and the method returns true whether it
                // completes or throws.
                ModSync.StartSync(EnCALBERELGroupWareSyncFlags.Empty, "ShowWithStartAutoSync", true);
            }
            catch (Exception exc)
            {
                Log.Write.ERROR(string.Format("Exception: {0}", exc));
            }

            return true;
        }

        public void Stop([In] object a_options)
        {
            try
            {
                ModSync.StopSync(a_options);
            }
            catch (Exception exc)
            {
                Log.Write.ERROR(string.Format("Exception: {0}", exc));
            }
        }

        public bool IsStarted
        {
            get { return ModSync.IsSyncRunning; }
        }

        public int Advise([In] IC4BGroupWareSyncEvents a_events)
        {
            try
            {
                // The cookie from AddClient is what a client later passes to Unadvise; on an
                // exception the caller gets 0 instead.
                return ModSync.AddClient(a_events);
            }
            catch (Exception exc)
            {
                Log.Write.ERROR(string.Format("Exception: {0}", exc));
            }

            return 0;
        }

        public void Unadvise([In] int a_cookie)
        {
            try
            {
                // Removal runs on a separate thread so Unadvise returns without waiting, and the
                // catch below covers only creating and starting that thread.
                System.Threading.Thread t = new System.Threading.Thread(() => { ModSync.RemoveClient(a_cookie); });

                t.Start();
            }
            catch (Exception exc)
            {
                Log.Write.ERROR(string.Format("Exception: {0}", exc));
            }
        }

        public EnCALBERELGroupWareSyncFlags Update([In] EnCALBERELGroupWareSyncFlags a_flagsAdd, [In] EnCALBERELGroupWareSyncFlags a_flagsRemove, [In] object a_options)
        {
            return EnCALBERELGroupWareSyncFlags.Empty;
        }

        public void GetInfo([In, Out] ref EnCALBERELGroupWareSync a_client, [In, Out] ref string a_name, [In, Out] ref string a_description)
        {
        }

        /// <summary>
        /// The property has the same name as its type, so inside this class ModSync.StartSync and
        /// similar calls go through the singleton instance, while ModSync.Instance in the getter
        /// resolves to the type's static member.
        /// </summary>
        private static ModSync ModSync
        {
            get { return ModSync.Instance; }
        }
    }
}
