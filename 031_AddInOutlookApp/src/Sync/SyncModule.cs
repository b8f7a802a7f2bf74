/*
 * Runs Outlook calendar and category synchronization for the add-in. Init reads the user's
 * presence settings, routes the logs of three workers to this module's events, subscribes to
 * calendar item changes and to the add-in's custom messages, and starts a one-shot 10-second
 * timer. When that timer fires, and sync is not server-sided, it posts messages that start a
 * category comparison and a startup appointment sync, and it starts a 5-minute category refresh
 * timer. When auto sync is on, calendar add, change and remove events schedule one appointment
 * sync 2 seconds later. Each message's work runs on the thread pool, and m_sync guards the
 * calendar timer and the running flag that these threads share.
 */
using AddinOutlookApp.Sync.UpdateMasterCategories;

using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.AddIn.Common;


using Microsoft.Office.Interop.Outlook;

using System;
using System.Windows.Forms;
using System.Threading;

using Exception = System.Exception;

namespace AddinOutlookApp.Sync
{
    internal partial class SyncModule
    {

        public const string LogPrefix = "AddinOutlookApp.Sync.SyncModule";

        /// <summary>
        /// One-shot timer created by StartTimer4DelayedInitProc; its callback disposes it and sets
        /// it back to null.
        /// </summary>
        private System.Threading.Timer m_timer_4_Delayed_Init;
        /// <summary>
        /// Repeating timer that posts the modification-date category message every 5 minutes; it
        /// exists only when sync is not server-sided.
        /// </summary>
        private System.Threading.Timer m_timer_2_Update_Categories;
        /// <summary>
        /// One-shot timer created on calendar changes; while it is not null, further changes add no
        /// extra sync run. It is read and written only under m_sync.
        /// </summary>
        private System.Threading.Timer m_timer_2_Update_Calendar;

        /// <summary>
        /// Held in a field so the event source stays alive for the module's lifetime and can be
        /// detached and released in DisposeSyncModule.
        /// </summary>
        private Items m_olCalendarItems;

        /// <summary>
        /// Lock object for m_timer_2_Update_Calendar and m_appointment_Synchronization_Running,
        /// which Outlook events, timer callbacks and pool threads all touch.
        /// </summary>
        private readonly Object m_sync = new object();
        /// <summary>
        /// Set to true just before an appointment sync is started here; Automatic_Calendar_Sync
        /// clears it at the next sync started or stopped notification.
        /// </summary>
        private bool m_appointment_Synchronization_Running;

        /// <summary>
        /// Windows base value for private window messages; the custom message ids below are offsets
        /// from it.
        /// </summary>
        const int WM_USER = 0x0400;

        // for custom messages
        // (3025+) 
        private static int WM_UPDATE_MASTER_CATEGORIES_BY_MODIFICATION_DATE { get { return WM_USER + 2001; } }

        // (3026+) 
        private static int WM_UPDATE_MASTER_CATEGORIES_BY_COMPARE_OL_CATEGORY_TO_PATTERNINFO { get { return WM_USER + 2002; } }

        // (3027+) 
        private static int WM_SYN_APPOINTMENTS_ON_STARTUP { get { return WM_USER + 2003; } }

        /// <summary>
        /// Worker that runs the appointment sync, both after calendar changes and at startup.
        /// </summary>
        private SyncronizeAppointments m_syncronizeAppointments;
        private UpdateMasterCategories.UpdateMasterCategories m_updateMasterCategories;
        /// <summary>
        /// Runs the category-to-pattern comparison; its Out_MustUpdate result decides whether
        /// m_updateMasterCategories runs.
        /// </summary>
        private MustUpdateMasterCategoriesByCompareCategoryToPatternInfo m_mustUpdateByCompareCategoryToPatternInfo;


        /// <summary>
        /// Shared by all instances; GetPresenceSettings and UpdateCategoriesOnFirstStart each
        /// dispose the previous client before replacing it.
        /// </summary>
        internal static AUPClient UserPresence { get; private set; }
        /// <summary>
        /// When true, the delayed init starts neither the category timer nor the startup
        /// appointment sync.
        /// </summary>
        internal static bool SyncServerSided { get; private set; }

        /// <summary>
        /// Read from the user config; it stays false when the server is not connected, and then
        /// calendar changes schedule no sync.
        /// </summary>
        private bool m_autoSync;


        // log string replacement members: needs both action for typecheck and debug tracing
        private Action<string> m_logDebugHandler;
        /// <summary>
        /// The handler delegates are kept in fields so DisposeSyncModule can remove the same
        /// instances; a new lambda would not match the subscribed one.
        /// </summary>
        private Action<string> m_logErrorHandler;

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        /// <summary>
        /// Raised with true at the end of a disposal that completes.
        /// </summary>
        public event Action<bool> OutModuleDisposed;


        /// <summary>
        /// Call order matters: presence settings come first so m_autoSync and SyncServerSided are
        /// set before events and timers can use them. An exception in any step is logged and skips
        /// every later step, including the message subscription and the delayed timer.
        /// </summary>
        internal void InitSyncModule()
        {
            try
            {
                GetPresenceSettings();

                // event handling to avoid Add-in Expess expection during startup
                m_logDebugHandler = new Action<string>(x =>
                {
                    this.Out_Log_Debug?.Invoke(x);
                });

                m_logErrorHandler = new Action<string>(x =>
                {
                    Out_Log_Error?.Invoke(x);
                });

                // sync logtext to (central) logger
                m_syncronizeAppointments = new SyncronizeAppointments();
                m_syncronizeAppointments.Out_Log_Debug += m_logDebugHandler;
                m_syncronizeAppointments.Out_Log_Error += m_logErrorHandler;

                m_updateMasterCategories = new UpdateMasterCategories.UpdateMasterCategories();
                m_updateMasterCategories.Out_Log_Debug += m_logDebugHandler;
                m_updateMasterCategories.Out_Log_Error += m_logErrorHandler;

                m_mustUpdateByCompareCategoryToPatternInfo = new UpdateMasterCategories.MustUpdateMasterCategoriesByCompareCategoryToPatternInfo();
                // sync logtext to (central) logger
                m_mustUpdateByCompareCategoryToPatternInfo.Out_Log_Debug += m_logDebugHandler;
                m_mustUpdateByCompareCategoryToPatternInfo.Out_Log_Error += m_logErrorHandler;

                // Chains the two workers: the comparison reports whether the master categories
                // differ, and only a true result runs the update, on the same thread.
                m_mustUpdateByCompareCategoryToPatternInfo.Out_MustUpdate += mustUpdate =>
                {
                    if (mustUpdate)
                    {
                        m_updateMasterCategories.In_Execute();
                    }
                };

                // This call has no catch of its own, so an Outlook failure here jumps to the outer
                // catch.
                this.Ol_CalendarItems_Attach_2_Events();

                this.Sync_Ol_Appointements_Attach2Events();

                // WM_USER-> register emssage - step 2
                AddinModule.CurrentInstance.OnSendMessage += AddinModule_OnSendMessage;


                // Delayed init 
                this.StartTimer4DelayedInitProc();

            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.m_getDependency.GetLogger().ERROR($"{LogPrefix}.InitSyncModule {ex}");
            }
        }

        /// <summary>
        /// Returns true when the default calendar folder holds at least one hidden item whose
        /// message class is the category list. Any exception is logged and gives false, and the COM
        /// objects are released in every case.
        /// </summary>
        private static bool HasCategoryList()
        {
            bool rv = false;
            NameSpace nSpace = null;
            MAPIFolder calendarFolder = null;
            Table folderContent = null;
            try
            {
                nSpace = AddinModule.CurrentInstance.OutlookApp.Session;
                calendarFolder = nSpace.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);

                // Hidden items are queried because the category list is stored as a hidden item of
                // the calendar folder.
                folderContent = calendarFolder.GetTable("[MessageClass] = 'IPM.Configuration.CategoryList'", OlTableContents.olHiddenItems);

                // EndOfTable is true right away when the filter matched nothing.
                rv = !folderContent.EndOfTable;
            }
            catch (System.Exception ex)
            {
                AddinModule.CurrentInstance.m_getDependency.GetLogger().ERROR($"{LogPrefix}.HasCategoryList {ex}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(nSpace, calendarFolder, folderContent);
            }
            return rv;
        }

        /// <summary>
        /// Static so it can run without a module instance. Unlike GetPresenceSettings, it creates
        /// the presence client without checking the connection state, and it runs the category
        /// update at once on the caller's thread. It logs straight to the central logger, not
        /// through module events.
        /// </summary>
        internal static void UpdateCategoriesOnFirstStart()
        {
            UserPresence?.Dispose();
            UserPresence = new AUPClient(CALBEREL.GetUMSettings.Atlas.ClientConnection.ClientConnector.Unity );

            // The worker is told up front whether a category list already exists in the calendar
            // folder.
            UpdateMasterCategories.UpdateMasterCategories updateMasterCategories = new UpdateMasterCategories.UpdateMasterCategories(HasCategoryList());
            updateMasterCategories.Out_Log_Debug += x =>
            {
                AddinModule.CurrentInstance.m_getDependency.GetLogger().INFO(x);
            };
            updateMasterCategories.Out_Log_Error += x =>
            {
                AddinModule.CurrentInstance.m_getDependency.GetLogger().ERROR(x);
            };
            updateMasterCategories.In_Execute();
        }

        /// <summary>
        /// Unsubscribes from messages first so no new pool work is queued. Then it stops the
        /// calendar events and all three timers and the running sync, and after that it unhooks and
        /// nulls the workers. Queued work uses ?. and then finds null workers. An exception in any
        /// step is logged and skips the rest, including the disposed event.
        /// </summary>
        internal void DisposeSyncModule()
        {
            try
            {
                // WM_USER-> unregister emssage - step 2
                AddinModule.CurrentInstance.OnSendMessage -= AddinModule_OnSendMessage;

                this.Ol_CalendarItems_DetachFromEvents_And_ReleaseCOMObject();

                // Each close method returns early when its timer is null, so the order and
                // repeated calls are harmless.
                this.Timer_2_Update_Categories_Close();
                this.Timer_2_Update_Calendar_Close();
                this.Timer_4_Delayed_Init_Close();

                AddinModule.CurrentInstance.DI.GetSyncOLAppointments().In_StopSync();

                // event handling to avoid Add-in Expess expection during shutdown
                m_syncronizeAppointments.Out_Log_Debug -= m_logDebugHandler;
                m_syncronizeAppointments.Out_Log_Error -= m_logErrorHandler;
                m_syncronizeAppointments = null;

                m_updateMasterCategories.Out_Log_Debug -= m_logDebugHandler;
                m_updateMasterCategories.Out_Log_Error -= m_logErrorHandler;
                m_updateMasterCategories = null;

                m_mustUpdateByCompareCategoryToPatternInfo.Out_Log_Debug -= m_logDebugHandler;
                m_mustUpdateByCompareCategoryToPatternInfo.Out_Log_Error -= m_logErrorHandler;
                m_mustUpdateByCompareCategoryToPatternInfo = null;

                // remove reference the handler object itself
                m_logDebugHandler = null;
                m_logErrorHandler = null;

                // The shared client is disposed here even though it is static, so any other
                // instance loses it too.
                UserPresence?.Dispose();
                UserPresence = null;

                if (OutModuleDisposed != null)
                {
                    OutModuleDisposed(true);
                }
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.m_getDependency.GetLogger().ERROR($"{LogPrefix}.DisposeSyncModule {ex}");
            }
        }


        /// <summary>
        /// Leaves m_autoSync and SyncServerSided unchanged when the server is not connected. On a
        /// first init that means auto sync stays off and sync is treated as client-sided.
        /// </summary>
        private void GetPresenceSettings()
        {
            try
            {
                if (CALBEREL.GetUMSettings.Atlas.ClientConnection.ClientConnector.State != ATConnectionState.Connected)
                {
                    AddinModule.CurrentInstance.m_getDependency.GetLogger().ERROR($"########### {0} - No Connection to Server ######### {LogPrefix}.GetPresenceSettings");
                    return;
                }

                // The previous client is disposed before the static property is replaced, so only
                // one live client is held.
                UserPresence?.Dispose();
                UserPresence = new AUPClient(CALBEREL.GetUMSettings.Atlas.ClientConnection.ClientConnector.Unity );

                this.m_autoSync = UserPresence.UserConfig.GroupWareAutoEnabled;

                // Server-side sync is a flag inside GroupWareFlags, so it is tested with HasFlag,
                // not equality.
                SyncServerSided = UserPresence.UserConfig.GroupWareFlags.HasFlag(AUPGroupWareFlags.GroupWareSyncMethodeByServer);

                AddinModule.CurrentInstance.m_getDependency.GetLogger().TRACE($"########### {LogPrefix} - AutoSync = {m_autoSync} ");
                AddinModule.CurrentInstance.m_getDependency.GetLogger().TRACE($"########### {LogPrefix} - Serverseitige Synchronisation = {SyncServerSided} ");

            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.m_getDependency.GetLogger().ERROR($"{LogPrefix}.GetPresenceSettings {ex}");
            }
        }


        /// <summary>
        /// Runs on a pool thread from the modification-date message; ?. skips the run once disposal
        /// has nulled the worker.
        /// </summary>
        private void CheckPatternLastModificationDate()
        {
            try
            {
                m_updateMasterCategories?.In_Execute();
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.m_getDependency.GetLogger().ERROR($"{LogPrefix}.CheckPatternLastModificationDate {ex}");
            }
        }



        /// <summary>
        /// Due time 10000 ms with period Infinite fires the callback once, 10 seconds after init.
        /// </summary>
        internal void StartTimer4DelayedInitProc()
        {
            int dueTime = 10000;
            int period = Timeout.Infinite;
            m_timer_4_Delayed_Init = new System.Threading.Timer(Timer_4_Delayed_Init_Proc, null, dueTime, period);

            AddinModule.CurrentInstance.m_getDependency.GetLogger().TRACE("AddinOutlookApp.Sync.SyncModule.StartTimer4DelayedInitProc DelayedTimer started");
        }

        // delayed timer for init purposes only released if needed
        void Timer_4_Delayed_Init_Proc(Object a_state)
        {
            // The timer disposes itself first; it is one-shot, and this frees its field.
            this.Timer_4_Delayed_Init_Close();

            // Server-sided sync skips all client-side startup work, so no category timer is
            // created and no startup message is sent.
            if (SyncServerSided)
            {
                return;
            }

            // WM_USER-> request a async execute as soon as TM is in idle
            AddinModule.CurrentInstance.SendMessage(WM_UPDATE_MASTER_CATEGORIES_BY_COMPARE_OL_CATEGORY_TO_PATTERNINFO);

            int dueTime = 10000;
            int period = 5 * 60 * 1000; //  5' in ms
            // The first refresh comes 10 s after this point, about 20 s after init, and then every
            // 300000 ms (5 min).
            m_timer_2_Update_Categories = new System.Threading.Timer(this.Timer_2_Update_Categories_Proc, null, dueTime, period);
            AddinModule.CurrentInstance.m_getDependency.GetLogger().TRACE("AddinOutlookApp.Sync.SyncModule CategoryTimer started.");


            AddinModule.CurrentInstance.m_getDependency.GetLogger().TRACE("AddinOutlookApp.Sync.SyncModule Starting AppointmentSync on startup");
            // WM_USER-> request a async execute as soon as TM is in idle
            AddinModule.CurrentInstance.SendMessage(WM_SYN_APPOINTMENTS_ON_STARTUP);

        }

        // delayed timer for init purposes only will be released if needed
        void Timer_4_Delayed_Init_Close()
        {
            if (m_timer_4_Delayed_Init == null)
            {
                return;
            }

            m_timer_4_Delayed_Init.Change(-1, -1);
            m_timer_4_Delayed_Init.Dispose();
            m_timer_4_Delayed_Init = null;

            AddinModule.CurrentInstance.m_getDependency.GetLogger().TRACE("AddinOutlookApp.Sync.SyncModule.Timer_4_Delayed_Init_Close DelayedTimer closed.");
        }

        /// <summary>
        /// Runs on a timer thread and only posts a message; the category work is done later through
        /// AddinModule_OnSendMessage.
        /// </summary>
        void Timer_2_Update_Categories_Proc(Object a_state)
        {
            // WM_USER-> request a async execute as soon as TM is in idle
            AddinModule.CurrentInstance.SendMessage(WM_UPDATE_MASTER_CATEGORIES_BY_MODIFICATION_DATE);

        }
        void Timer_2_Update_Categories_Close()
        {
            if (m_timer_2_Update_Categories == null)
            {
                return;
            }

            // Change(-1, -1) stops further callbacks before Dispose releases the timer.
            m_timer_2_Update_Categories.Change(-1, -1);
            m_timer_2_Update_Categories.Dispose();
            m_timer_2_Update_Categories = null;

            AddinModule.CurrentInstance.m_getDependency.GetLogger().TRACE("AddinOutlookApp.Sync.SyncModule.Timer_2_Update_Categories_Close CategoryTimer closed.");
        }






        /// <summary>
        /// Runs 2 s after the first calendar change of a burst. It closes its own timer first so
        /// that later changes can schedule a new run, then marks the run as started here before the
        /// sync begins.
        /// </summary>
        void Timer_2_Update_Calendar_Proc(Object a_state)
        {
            AddinModule.CurrentInstance.m_getDependency.GetLogger().TRACE("AddinOutlookApp.Sync.SyncModule Timer_2_Update_Calendar_Proc - StartSyncAppointments.");

            this.Timer_2_Update_Calendar_Close();

            try
            {
                // The flag is set under the lock because the sync notifications read and clear it
                // on other threads.
                lock (this.m_sync)
                {
                    m_appointment_Synchronization_Running = true;
                }
                m_syncronizeAppointments?.In_Execute(false);
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.m_getDependency.GetLogger().ERROR($"{LogPrefix}.Timer_2_Update_Calendar_Proc {ex}");
            }
        }

        /// <summary>
        /// Locks m_sync because item events can create this timer on another thread while it is
        /// being closed.
        /// </summary>
        void Timer_2_Update_Calendar_Close()
        {
            lock (m_sync)
            {
                if (m_timer_2_Update_Calendar == null)
                {
                    return;
                }

                m_timer_2_Update_Calendar.Change(-1, -1);
                m_timer_2_Update_Calendar.Dispose();
                m_timer_2_Update_Calendar = null;
            }

            AddinModule.CurrentInstance.m_getDependency.GetLogger().TRACE("AddinOutlookApp.Sync.SyncModule CalendarTimer closed.");
        }






        /// <summary>
        /// Handles the custom message ids posted by this module and ignores all others. Each case
        /// queues its work on the thread pool so the handler returns at once. Each queued lambda
        /// has its own try/catch, since the outer catch does not cover code that runs later on
        /// another thread.
        /// </summary>
        private void AddinModule_OnSendMessage(object sender, AddinExpress.MSO.ADXSendMessageEventArgs e)
        {
            try
            {
                if (e.Message == WM_UPDATE_MASTER_CATEGORIES_BY_MODIFICATION_DATE)
                {
                    ThreadPool.QueueUserWorkItem(x =>
                    {
                        try
                        {
                            this.CheckPatternLastModificationDate();
                        }
                        catch (Exception ex)
                        {
                            AddinModule.CurrentInstance.m_getDependency.GetLogger().ERROR($"{LogPrefix}.AddinModule_OnSendMessage {ex}");
                        }
                    });
                }
                else if (e.Message == WM_UPDATE_MASTER_CATEGORIES_BY_COMPARE_OL_CATEGORY_TO_PATTERNINFO)
                {
                    ThreadPool.QueueUserWorkItem(x =>
                    {
                        try
                        {
                            m_mustUpdateByCompareCategoryToPatternInfo?.In_Execute();
                        }
                        catch (Exception ex)
                        {
                            AddinModule.CurrentInstance.m_getDependency.GetLogger().ERROR($"{LogPrefix}.AddinModule_OnSendMessage {ex}");
                        }
                    });
                }
                else if (e.Message == WM_SYN_APPOINTMENTS_ON_STARTUP)
                {
                    // Same sequence as Timer_2_Update_Calendar_Proc: the running flag is set under
                    // the lock, then the sync runs on a pool thread.
                    ThreadPool.QueueUserWorkItem(x =>
                    {
                        try
                        {
                            lock (this.m_sync)
                            {
                                m_appointment_Synchronization_Running = true;
                            }
                            m_syncronizeAppointments?.In_Execute(false);
                        }
                        catch (Exception ex)
                        {
                            AddinModule.CurrentInstance.m_getDependency.GetLogger().ERROR($"{LogPrefix}.AddinModule_OnSendMessage {ex}");
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.m_getDependency.GetLogger().ERROR($"{LogPrefix}.AddinModule_OnSendMessage {ex}");
            }
        }






        /// <summary>
        /// The sync service comes from the add-in's DI container; DisposeSyncModule stops it but
        /// does not detach these handlers.
        /// </summary>
        private void Sync_Ol_Appointements_Attach2Events()
        {
            AddinModule.CurrentInstance.DI.GetSyncOLAppointments().Out_SyncStarted += Sync_Ol_Appointments_Out_SyncStarted;
            AddinModule.CurrentInstance.DI.GetSyncOLAppointments().Out_SyncStopped += Sync_Ol_Appointments_Out_SyncStopped;
        }

        void Sync_Ol_Appointments_Out_SyncStopped()
        {
            this.Automatic_Calendar_Sync();
        }

        void Sync_Ol_Appointments_Out_SyncStarted()
        {
            this.Automatic_Calendar_Sync();
        }
        /// <summary>
        /// Consumes the running flag: the first started or stopped notification after a run begun
        /// here clears it and returns true. Later notifications return false until the next run
        /// sets the flag again.
        /// </summary>
        bool Automatic_Calendar_Sync()
        {
            lock (this.m_sync)
            {
                if (m_appointment_Synchronization_Running)
                {
                    m_appointment_Synchronization_Running = false;
                    return true;
                }
                return false;
            }
        }



        /// <summary>
        /// Only the Items collection is kept; the namespace and folder are released in finally,
        /// whether or not attaching succeeds.
        /// </summary>
        private void Ol_CalendarItems_Attach_2_Events()
        {
            NameSpace nSpace = null;
            MAPIFolder calendarFolder = null;
            try
            {
                nSpace = AddinModule.CurrentInstance.OutlookApp.Session;
                calendarFolder = nSpace.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);

                m_olCalendarItems = calendarFolder.Items;
                // One handler name serves three events: the object overload binds to ItemAdd and
                // ItemChange, and the parameterless overload binds to ItemRemove, whose delegate
                // has no argument.
                m_olCalendarItems.ItemAdd += _calendarItems_Common4_Add_Remove_Delete;
                m_olCalendarItems.ItemChange += _calendarItems_Common4_Add_Remove_Delete;
                m_olCalendarItems.ItemRemove += _calendarItems_Common4_Add_Remove_Delete;
            }
            finally
            {
                ReleaseComObjectSafe.Execute(nSpace, calendarFolder);
            }
        }

        /// <summary>
        /// Returns early when nothing was attached, so it can be called when init failed or more
        /// than once.
        /// </summary>
        private void Ol_CalendarItems_DetachFromEvents_And_ReleaseCOMObject()
        {
            if (m_olCalendarItems == null)
            {
                return;
            }

            m_olCalendarItems.ItemAdd -= _calendarItems_Common4_Add_Remove_Delete;
            m_olCalendarItems.ItemChange -= _calendarItems_Common4_Add_Remove_Delete;
            m_olCalendarItems.ItemRemove -= _calendarItems_Common4_Add_Remove_Delete;
            ReleaseComObjectSafe.Execute(m_olCalendarItems);
            m_olCalendarItems = null;
        }

        /// <summary>
        /// Releases the item Outlook passed in, because only the fact of a change is used here,
        /// then goes through the common scheduling path.
        /// </summary>
        void _calendarItems_Common4_Add_Remove_Delete(Object a_item)
        {
            ReleaseComObjectSafe.Execute(a_item);
            this._calendarItems_Common4_Add_Remove_Delete();
        }
        /// <summary>
        /// A burst of changes gives one sync run: the first event creates the 2-second timer, and
        /// events that come while it is pending are dropped. The trace line is written even when
        /// auto sync is off.
        /// </summary>
        void _calendarItems_Common4_Add_Remove_Delete()
        {
            AddinModule.CurrentInstance.m_getDependency.GetLogger().TRACE("AddinOutlookApp.Sync.SyncModule OLCalendarItems changed - Sync in 2 seconds.");

            if (!m_autoSync)
            {
                return;
            }

            lock (this.m_sync)
            {
                if (m_timer_2_Update_Calendar != null)
                {
                    // Timer is still waiting to sync after last event arrived. Need to wait 2 seconds after the last event has arrived
                    return;
                }


                // reload call timer -> used to calculate diff - need to wait for item.saved is true for every changed item
                int dueTime = 2000;
                int period = Timeout.Infinite;
                // Created under the lock, so two event threads cannot both see null and create two
                // timers.
                m_timer_2_Update_Calendar = new System.Threading.Timer(this.Timer_2_Update_Calendar_Proc, null, dueTime, period);
            }
            AddinModule.CurrentInstance.m_getDependency.GetLogger().TRACE("AddinOutlookApp.Sync.SyncModule CalendarTimer started for autosync.");

        }
    }
}
