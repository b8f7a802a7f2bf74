/*
 * Coordinates calendar synchronization against Microsoft Graph through one process-wide instance.
 * Initialize loads the config, attaches output handlers to the NewAppointments event and creates
 * and starts a worker thread with its watchdog. It then starts the base class synchronization
 * timer and sets up the sync starters (notification, delta or polling). Public user changes such
 * as add/update, remove and calendar or category modified become tasks queued on that worker. The
 * worker calls back through ICalendarSynchronizerCallback, and finished appointment lists are
 * forwarded to the attached handlers. m_sync guards start, stop and user changes; Dispose undoes
 * Initialize, and Initialize on a started instance disposes it first, then starts it again.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Subscriptions;
using CALBEREL.XPGraphAPILibrary.Tasks;
using CALBEREL.Office365.CalendarSync.Config;
using CALBEREL.Office365.CalendarSync.Tasks;
using CALBEREL.Office365.CalendarSync.Threading;
using CALBEREL.Office365.CalendarSync.UserPresence;
using CALBEREL.Office365.CalendarSync.Tracing;

namespace CALBEREL.Office365.CalendarSync
{
    public class CalendarSynchronizer : CalendarSynchronizerBase, ICalendarSynchronizerCallback
    {
        #region Singleton
        
        /// <summary>
        /// Guards creation of the single instance in GetInstance.
        /// </summary>
        private static readonly object s_lock = new object();
        /// <summary>
        /// Created on first access through Instance or GetInstance and never cleared; Dispose
        /// leaves it set, so later access returns the same object even after it was disposed.
        /// </summary>
        private static CalendarSynchronizer s_instance = null;
        
        public static CalendarSynchronizer Instance
        {
            get
            {
                // Unlocked fast path; GetInstance repeats the null check under s_lock, so two
                // racing first callers still share one instance.
                if (null == s_instance)
                {
                    s_instance = CalendarSynchronizer.GetInstance(Log.Office365CalendarSync);
                    // use an unspecific logger because no logger was specified
                }
                return s_instance;
            }
        } // public static CalendarSynchronizer Instance 

        /// <summary>
        /// The logger only matters when the instance is first created; later calls return the
        /// existing instance and ignore a_logger.
        /// </summary>
        public static CalendarSynchronizer GetInstance(CALBEREL.Atlas.Log.IATLog a_logger)
        {
            lock (s_lock)
            {
                if (null == s_instance)
                {
                    s_instance = new CalendarSynchronizer(a_logger);
                }
                return s_instance;
            }
        } // public static CalendarSynchronizer GetInstance()

        #endregion // Singleton

        /// <summary>
        /// Five minutes between subscription checks queued by
        /// EnqueueCheckSubscriptionTaskIfNecessary.
        /// </summary>
        readonly TimeSpan m_intervalCheckSubscriptions = new TimeSpan(0, 5, 0);
        /// <summary>
        /// Starts at construction time, so the first subscription check is queued no earlier than
        /// five minutes after the instance is built.
        /// </summary>
        DateTime m_lastSubscriptionCheck = DateTime.UtcNow;

        /// <summary>
        /// Set by Dispose; once true, Initialize and AddOrUpdateUserSynchronized return false at
        /// once, so a disposed instance cannot be started again.
        /// </summary>
        private bool m_disposed = false;
        public bool IsDisposed { get { return this.m_disposed; } }


        IGraphServiceClientFactory m_serviceClientFactory = null;

        /// <summary>
        /// Created in Initialize and set to null in Dispose; several methods copy it into a local
        /// first because it can change between check and use.
        /// </summary>
        CalendarWorkerThread m_workerThread = null;

        private bool m_started = false;
        private CalendarSyncConfig m_calendarConfig = null;
        private CalendarSyncOutputType m_outputType;
        /// <summary>
        /// Taken from the loaded config; when not null, OnBeforeExecuteTask asks it to write the
        /// mailbox list before tasks run.
        /// </summary>
        CalendarUserDataListing m_mailboxListing = null;
        /// <summary>
        /// Fans finished appointment lists and timeout notifications out to the handlers attached
        /// by initializeFinishedTaskHandler; being readonly, it is built once in the constructor
        /// and cleared rather than replaced.
        /// </summary>
        readonly CalendarSynchronizerEvent<CalendarAppointmentListData> NewAppointments = null;

        private UserPresenceSynchronizerEventHandler m_userPresenceHandler = null;

        private TraceOutputSynchronizerEventHandler m_traceOutputHandler = null;

        /// <summary>
        /// A null logger falls back to the shared Office365CalendarSync log, the same one Instance
        /// passes.
        /// </summary>
        private CalendarSynchronizer(CALBEREL.Atlas.Log.IATLog a_logger)
            :
                base((null != a_logger) ? a_logger : Log.Office365CalendarSync)
        {
            // initialize base variables
            m_synchronizationTimerActive = false;
            // The timer itself is created later, in Initialize, by createSynchronizationTimer.
            m_synchronizationTimer = null;
            // synchronizer variables
            this.NewAppointments = new CalendarSynchronizerEvent<CalendarAppointmentListData>(this.Logger);
        } // private CalendarSynchronizer(IATLog a_logger)

        public CalendarSyncOutputType OutputType 
        {
            get { return m_outputType; }
            set { m_outputType = value; }
        }

        /// <summary>
        /// Holds the value last passed to Initialize.
        /// </summary>
        public StartSyncMethod StartSyncMethodConfig { get { return this.m_startSyncMethod; } }

        /// <summary>
        /// Reads config file and start all calendar synchonization.
        /// </summary>
        public bool Initialize(
            IGraphServiceClientFactory a_serviceClientFactory, 
            StartSyncMethod a_syncStarterMethod,
            GraphSubscriptionSettings a_subscriptionSettings,
            Func<string> a_fnGetProcessName)
        {
            // Passes a null config so the full overload loads it from the file system.
            return Initialize(a_serviceClientFactory, 
                              a_syncStarterMethod,
                              a_subscriptionSettings,
                              a_fnGetProcessName,
                              null);
        } // public bool Initialize()

        /// <summary>
        /// Try to load calendar sync config from file system.
        /// The method returns the config on success otherwise null.
        /// </summary>
        protected static CalendarSyncConfig TryLoadCalendarConfig(Func<string> fnGetProcessName)
        {
            CalendarSyncConfig configInstance;
            // Without a process-name delegate the parameterless loader is used; otherwise the
            // delegate is passed through to the loader, and the boolean result of TryLoadConfig is
            // ignored in favor of the out value.
            if (null == fnGetProcessName)
            {
                CalendarSyncConfig.TryLoadConfig(out configInstance);
            }
            else
            {
                CalendarSyncConfig.TryLoadConfig(fnGetProcessName, out configInstance);
            }
            return configInstance;
        } // protected static CalendarSyncConfig TryLoadCalendarConfig()
       
        /// <summary>
        /// Reads config file and start all calendar synchonization.
        /// </summary>
        public bool Initialize(
            IGraphServiceClientFactory a_serviceClientFactory, 
            StartSyncMethod a_startSyncMethod,
            GraphSubscriptionSettings a_subscriptionSettings,
            Func<string> a_fnGetProcessName,
            CalendarSyncConfig calendarConfig)
        {
            // Cheap check without the lock, repeated under m_sync because Dispose may run at the
            // same time.
            if (m_disposed)
                return false;

            lock (m_sync)
            {
                if (m_disposed)
                    return false;

                // stop previous sync
                if (m_started)
                {
                    // Uninitialize calls Dispose, which sets m_disposed; the flag is cleared
                    // again so this instance can be started anew below.
                    Uninitialize();
                    m_disposed = false;
                }


                // Stored in the base field that InitializeSyncStarters and StartSyncMethodConfig
                // read.
                this.m_startSyncMethod = a_startSyncMethod;

                this.m_serviceClientFactory = a_serviceClientFactory;

                // load configuraiton
                var fnGetProcessName =a_fnGetProcessName;
                var configInstance = CalendarSyncConfig.CreateInstance(fnGetProcessName);
                // An explicitly passed config wins; the file is loaded only when it is null.
                m_calendarConfig = calendarConfig;
                if(m_calendarConfig == null)
                {
                    m_calendarConfig = TryLoadCalendarConfig(fnGetProcessName);
                }
                // If no config is found, output type and mailbox listing keep their previous
                // values, which on a first run means the default output type and no listing.
                if (null != m_calendarConfig)
                {
                    m_outputType = m_calendarConfig.OutputType;
                    m_mailboxListing = m_calendarConfig.MailboxListing;
                }

                // create calendar handlers
                NewAppointments.Clear();
                // Handlers are attached before the worker starts, so even the first finished task
                // reaches them.
                initializeFinishedTaskHandler(this.m_outputType);

                // start worker thread
                m_workerThread = CalendarWorkerThreadFactory.CreateWorker(m_serviceClientFactory, this, m_calendarConfig, Logger);
                // Hooks the watchdog before Start, so a timeout in the very first task is already
                // logged.
                initializeWatchdog(m_workerThread);

                m_workerThread.Start(null);
                // Marked started right after the worker starts, so if the timer or starters fail
                // below and false is returned, a later Initialize still stops this worker first.
                this.m_started = true;

                // create synchronization timer
                if (!createSynchronizationTimer())
                    return false;

                // start synchronization timer
                setSynchronizationTimerActive(true);

                // initialize synchronizer methods
                if (!InitializeSyncStarters(this.m_startSyncMethod, a_subscriptionSettings))
                    return false;

                // OK
                return true;
            } // lock(m_sync)
        } // public bool Initialize()

        /// <summary>
        /// Same as Dispose; afterwards Initialize returns false, except for its own restart path,
        /// which clears the flag again.
        /// </summary>
        public void Uninitialize()
        {
            Dispose();
        } // public void Uninitialize()

        /// <summary>
        /// Teardown order: stop sync starters, drop output handlers, unhook the watchdog, stop the
        /// worker, then dispose the timer.
        /// </summary>
        public void Dispose()
        {
            if (m_disposed)
                return;

            lock (m_sync)
            {
                if (m_disposed)
                    return;

                // mark thread as disposed and not started
                m_disposed = true;
                // Cleared so a later Initialize does not treat the instance as running.
                m_started = false;

                // stop all current synchronizer methods
                DisposeSyncStartersSafe();

                // remove file output handler
                clearFinishedTaskHandler();

                // remove watchdog event
                clearWatchdog(m_workerThread);

                // stop worker thread
                if (m_workerThread != null)
                {
                    // The worker is stopped with the current client factory and then dropped, so
                    // AddTask afterwards fails and returns false.
                    m_workerThread.Stop(GetServiceClientFactory());
                    m_workerThread = null;
                }

                // stop synchronization
                disposeSynchronizationTimer();
            } // lock(m_sync)
        } // public void Dispose()

        /// <summary>
        /// Adds a new user if not exists. Otherwise replaces the existing user by user with the new syncToken.
        /// </summary>
        public void AddOrUpdateUser(GraphUser a_userData)
        {
            // The first attempt runs synchronously on the caller's thread.
            Logger.INFO($"Add or upddate: {a_userData.ToShortString()}");

            // try add user sync first
            try
            {
                // Only an exception leads to a retry; a false result (disposed, no sync starter or
                // empty transaction) is not retried.
                AddOrUpdateUserSynchronized(a_userData);
                return;
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }

            // retry after timeout
            Task.Run(async () =>
            {
                try
                {
                    // One retry after 10 seconds on a thread-pool task; its failure is only
                    // logged, and the caller learns about neither outcome.
                    await Task.Delay(TimeSpan.FromSeconds(10));
                    AddOrUpdateUserSynchronized(a_userData);
                }
                catch (Exception e)
                {
                    Logger.ERROR(e);
                }
            });
        }
        /// <summary>
        /// Returns false when disposed; the check is repeated inside the lock so a Dispose in
        /// between is still seen.
        /// </summary>
        protected bool AddOrUpdateUserSynchronized(GraphUser a_userData)
        {
            if (m_disposed)
                return false;

            lock (m_sync)
            {
                if (m_disposed)
                    return false;

                return addOrUpdateUser(a_userData);
            }
        }

        /// <summary>
        /// Exactly one sync method handles a user, tried in order notifications, delta, polling;
        /// the first starter present decides the result, and any exception gives false.
        /// </summary>
        private bool addOrUpdateUser(GraphUser a_userData)
        {
            try
            {
                var serviceClient = GetServiceClientFactory();

                // keep previous user and add or update user in collection
                var oldUser = CalendarUserDataCollection.Instance.GetUserData(a_userData.UserGuid);
                // The collection is updated even if no starter exists or queuing the transaction
                // fails afterward.
                CalendarUserDataCollection.Instance.AddOrUpdateUser(a_userData);

                // 1. handle graph subscriptions
                var fnNotification = this.NotificationSyncStarter;
                if (null != fnNotification)
                {
                    var notificationTask = fnNotification.CreateAddOrUpdateUserTasks(serviceClient, oldUser, a_userData);
                    // AddTransactionTask returns false for an empty transaction, so a change that
                    // needs no work reports false.
                    return AddTransactionTask(notificationTask);
                }

                // 2. handle delta sync
                var fnDelta = this.DeltaSyncStarter;

                if (null != fnDelta)
                {
                    var deltaTask = fnDelta.CreateAddOrUpdateUserTasks(serviceClient, oldUser, a_userData);
                    return AddTransactionTask(deltaTask);
                }

                // 3. handle poling
                var fnPolling = this.PollingSyncStarter;
                if (null != fnPolling)
                {
                    var pollingTask = fnPolling.CreateAddOrUpdateUserTasks(serviceClient, oldUser, a_userData);
                    return AddTransactionTask(pollingTask);
                }

                // no method available
                return false;
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return false;
        } // private void addOrUpdateUser()

        /// <summary>
        /// Removes the user with the specified user guid if exists.
        /// </summary>
        /// <param name="a_userGuid">User guid of the user to remove.</param>
        public void RemoveUser(ATGuid a_userGuid)
        {
            // Stays null unless the locked block finishes without an exception.
            CalendarWorkerThread worker = null;
            lock (m_sync)
            {
                try
                {
                    // Remove user from collection
                    CalendarUserDataCollection.Instance.RemoveUser(a_userGuid);

                    var serviceClient = GetServiceClientFactory();
                    worker = m_workerThread;
                    if (null != worker)
                    {
                        // The user comes from the worker, not from the collection entry just
                        // removed, and is handed to CleanupSyncStarterNotifications.
                        var graphUser = worker.FindCalendarUser(a_userGuid);
                        // cleanup syncstarter_notification subscriptions if changed
                        CleanupSyncStarterNotifications(graphUser);
                    }

                    // Synchronize watcher threads
                    var task = new CalendarTaskCloseMailbox(serviceClient, a_userGuid, Logger);
                    AddTask(task);
                }
                catch
                {
                    // Any exception inside the lock is swallowed; clearing worker skips the second
                    // close task below.
                    worker = null;
                }
            }
            if (null != worker)
            {
                // Runs outside m_sync; a second CalendarTaskCloseMailbox, built without a logger,
                // is queued directly on the worker captured above.
                worker.AddTask(new CalendarTaskCloseMailbox(GetServiceClientFactory(), a_userGuid));
            }
        } // public void RemoveUser()

        public void SetCalendarModified(ATGuid a_userGuid, GraphTaskReasonForIssuing a_reason)
        {
            // An empty guid is ignored.
            if (a_userGuid.IsEmptyGuid)
                return;

            // add calendar sync to worker thread
            if (CalendarUserDataCollection.Instance.ContainsUser(a_userGuid))
            {
                var serviceClient = GetServiceClientFactory();
                // Captured in a local so the lambda sees a stable worker; if it is null,
                // addCalenderSyncTask returns false without calling the lambda.
                var worker = m_workerThread;
                addCalenderSyncTask(serviceClient, worker, () => worker.FindCalendarUser(a_userGuid), a_reason);
            }
        } // public void SetCalendarModified(ATGuid a_userGuid)

        public void SetCategoryModified(ATGuid a_userGuid)
        {
            // Unlike SetCalendarModified, this has no empty-guid check; the collection lookup
            // alone decides.
            if (CalendarUserDataCollection.Instance.ContainsUser(a_userGuid))
            {
                var serviceClient = GetServiceClientFactory();
                var worker = m_workerThread;
                CalendarSynchronizerBase.addCategorySyncTask(serviceClient, worker, a_userGuid);
            }
        }

        protected override IGraphServiceClientFactory GetServiceClientFactory()
        {
            return this.m_serviceClientFactory;
        } // protected override IGraphServiceClient GetServiceClient

        /// <summary>
        /// Adds a generic task to the worker thread.
        /// If returns:
        /// a) true, the task queue will execute the task as soon as the queue passes to the task in the list.
        /// b) false, the task will not be executed at all. It was not added at all.
        /// </summary>
        protected override bool AddTask(CalendarTaskBase a_task)
        {
            // After Dispose m_workerThread is null, so the call throws; the exception is logged
            // and false is returned.
            try
            {
                m_workerThread.AddTask(a_task);
                return true;
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }

            return false;
        } // protected bool AddTask()  

        /// <summary>
        /// Adds a new task to the sync worker thread.
        /// </summary>
        protected bool AddTransactionTask(CalendarTaskBase a_task)
        {
            // Only a CalendarTaskTransaction is accepted; null or any other task type gives false
            // and nothing is queued.
            var taskContainer = a_task as CalendarTaskTransaction;
            if (null == taskContainer)
            {
                return false;
            }

            if (taskContainer.Count < 1)
            {
                // nothing todo
                return false;
            }

            try
            {
                m_workerThread.AddTask(taskContainer);
                return true;
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return false;
        } // protected bool AddTransactionTask()


        /// <summary>
        /// Removing the handler first keeps repeated initialization from attaching
        /// syncTaskTimeoutHandler twice.
        /// </summary>
        private void clearWatchdogTimeoutHandler(CalendarSyncWatchdog a_watchdog)
        {
            if(null == a_watchdog)
            {
                return;
            }
            try
            {
                a_watchdog.OnSyncTaskTimeout -= syncTaskTimeoutHandler;
            }
            catch
            {
            }
        }

        private void clearWatchdog(CalendarWorkerThread a_worker)
        {
            if(null == a_worker)
            {
                return;
            }

            var worker = a_worker.Watchdog;

            if (null == worker)
            {
                return;
            }

            // deactivate watchdog first (avoid unhold calls);
            worker.IsActive = false;

            try
            {
                worker.OnSyncTaskTimeout -= syncTaskTimeoutHandler;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Initializes the timeout watchdog.
        /// </summary>
        private void initializeWatchdog(CalendarWorkerThread a_worker)
        {
            if (null == a_worker)
            {
                return;
            }

            // The watchdog is switched off while its handler is replaced, then switched on only
            // according to the config below.
            var worker = a_worker.Watchdog;

            // clear old watchdog
            worker.IsActive = false;
            clearWatchdogTimeoutHandler(worker);
            // initialize new watchdog
            try
            {
                worker.OnSyncTaskTimeout += syncTaskTimeoutHandler;
            }
            catch
            {
            }

            // Timeout settings come from CalendarSyncConfig.Instance, not from the config stored
            // in m_calendarConfig.
            var calendarConfig = CalendarSyncConfig.Instance;

            var timeoutAllMBX = calendarConfig.SyncTaskTimeoutAllMailboxes;

            worker.SetConfig(timeoutAllMBX);

            var timeoutAllMBXCfg = calendarConfig.SyncTaskTimeoutAllMailboxes;

            // Without a timeout section the watchdog stays inactive, since it was switched off
            // above.
            if (timeoutAllMBXCfg != null)
            {
                worker.IsActive = timeoutAllMBXCfg.Enabled;
            }
        } // private void initializeWatchdog()

        /// <summary>
        /// Logs the calendar sync task timeout.
        /// </summary>
        private void syncTaskTimeoutHandler(CalendarSyncWatchdog a_watchdog, object a_userData)
        {
            // Only logs; a_userData is not used, and every exception is turned into a warning so
            // the watchdog is never disturbed.
            try
            {
                // no watchdog
                if (null == a_watchdog)
                {
                    Logger.WARNING("SyncTask timeout handler triggered. watchdog == null");
                    return;
                }

                // data available
                var lastSync = a_watchdog.LastSyncTaskLocalTime;

                string sLastSync;
                try
                {
                    // Any failure while formatting is replaced by placeholder text so the warning
                    // is still written.
                    sLastSync = lastSync.ToString();
                }
                catch
                {
                    sLastSync = "lastSyncTime exception";
                }

                // trough some debug data
                var now = DateTime.Now;
                // Both times are local: e.g. "Sync task timeout handler triggered. time(<now>),
                // last sync task(<last>)".
                var msg = String.Format("Sync task timeout handler triggered. time({0}), last sync task({1})",
                    now.ToString(), sLastSync);
                Logger.WARNING(msg);
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
        } // private void syncTaskTimeoutHandler()

        /// <summary>
        /// Appointments for each affected user are updated on start of a new synchronizer_notification.
        /// </summary>
        protected override bool OnStartSyncNotifications()
        {
            // Without a notification starter there is nothing to do, and that counts as success.
            var fnNotification = this.NotificationSyncStarter;
            if (null == fnNotification)
            {
                return true;
            }

            try
            {
                Logger.INFO("Lock aquired, now checking calendar modified entries.");

                // Throttled to once per interval, and done before the due notifications are
                // processed.
                EnqueueCheckSubscriptionTaskIfNecessary();

                // read all notifications that are due to go
                // divide them by subscriptions or reason
                var modEntryList = fnNotification.GetNotificationsDue();

                if (null != modEntryList)
                {
                    // Each group is enqueued on its own; a failure in one group is logged and the
                    // rest still run.
                    foreach (var item in modEntryList)
                    {
                        try
                        {
                            EnqueueCalendarSyncTasks(item.Value);
                        }
                        catch (Exception e)
                        {
                            Logger.WARNING(e);
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return false;
        } // private void onStartSyncNotifications()

        /// <summary>
        /// Null entries are skipped; the result is true whenever a worker exists, however many
        /// entries actually produced a task.
        /// </summary>
        protected bool EnqueueCalendarSyncTasks(List<CalendarModifiedNotification> a_modEntries)
        {
            if (null == a_modEntries)
            {
                return false;
            }

            var worker = m_workerThread;
            if (null == worker)
            {
                return false;
            }

            var serviceClient = GetServiceClientFactory();
            foreach (var modEntry in a_modEntries)
            {
                if (null == modEntry)
                {
                    continue;
                }

                // The user is looked up by the notification's subscription id and resolved just
                // before its task is built.
                addCalenderSyncTask(serviceClient, worker, () => worker.FindCalendarUser(modEntry.SubscriptionId), modEntry.ReasonForIssuing);
            }

            // OK
            return true;
        } // protected bool EnqueueCalendarSyncTasks()

        /// <summary>
        /// Example: last check at 10:00 UTC, due at 10:05; a call at 10:03 returns at once, while a
        /// call at 10:06 queues a CalendarTaskCheckForSubscriptionsDue and moves the mark to 10:06.
        /// </summary>
        protected void EnqueueCheckSubscriptionTaskIfNecessary()
        {
            var now = DateTime.UtcNow;
            DateTime dtLastSubscriptionCheck;
            lock (m_sync)
            {
                // next check is due one interval after the last subscription check
                dtLastSubscriptionCheck = m_lastSubscriptionCheck + m_intervalCheckSubscriptions;
            }
            // no subscription check yet
            if (now < dtLastSubscriptionCheck)
            {
                // try next time
                return;
            }

            // subscription check necessary
            try
            {
                
                // The task is given the same five-minute interval used for throttling here.
                var checkSubscriptions = new CalendarTaskCheckForSubscriptionsDue(GetServiceClientFactory(), Logger)
                {
                    IntervalCheckSubscriptions = m_intervalCheckSubscriptions
                };
                var worker = this.m_workerThread;
                if (null != worker)
                {
                    worker.AddTask(checkSubscriptions);
                    Logger.TRACE("queueCheckSubscriptionsTaskIfNecessary()  checkSubscriptions task added to task queue");
                }
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }

            // mark last successfull subscription check
            lock (m_sync)
            {
                // The mark moves forward even when queuing threw or no worker existed, so a failed
                // check waits a full interval before it is tried again.
                m_lastSubscriptionCheck = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// False when no delta starter is set or when starting throws.
        /// </summary>
        protected override bool OnStartSyncDelta()
        {
            try
            {
                var syncer = this.DeltaSyncStarter;
                if (null != syncer)
                {
                    Logger.INFO("About to start delta sync...");
                    // m_workerThread is passed as it stands at this moment.
                    syncer.StartSync(GetServiceClientFactory(), m_workerThread);
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return false;
        } // private void onStartSyncDelta()

        /// <summary>
        /// Same pattern as delta: false without a polling starter or on exception.
        /// </summary>
        protected override bool OnStartSyncPolling()
        {
            try
            {
                var syncer = this.PollingSyncStarter;
                if (null != syncer)
                {
                    Logger.INFO("About to start sync by polling...");

                    syncer.StartSync(GetServiceClientFactory(), m_workerThread);
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return false;
        } // private void onStartSyncPolling()

        #region ICalendarSynchronizerCallback

        /// <summary>
        /// Runs before each task; any failure while writing the mailbox listing is swallowed so
        /// task execution proceeds, and the result is always false.
        /// </summary>
        public bool OnBeforeExecuteTask(CalendarTaskBase a_task)
        {
            // check mailbox listing write config
            try
            {
                if (m_mailboxListing != null)
                {
                    m_mailboxListing.CheckAndWriteIfApplicable(() => 
                    {
                        try
                        {
                            // An exception while reading the list hands null to the listing
                            // instead.
                            return CalendarUserDataCollection.Instance.GetMailboxListSynchronized();
                        }
                        catch
                        {
                        }

                        return null;
                    });
                }
            }
            catch
            {
            }

            return false;
        } // public bool OnBeforeExecuteTask(CalendarTaskBase a_task)

        /// <summary>
        /// Always true.
        /// </summary>
        public bool OnAfterExecuteTask(CalendarTaskBase a_task)
        {
            return true;
        } // public bool OnAfterExecuteTask(CalendarTaskBase a_task)


        public bool OnTaskFinished(CalendarAppointmentListData a_appointmentList)
        {
            // RaiseSendData gets a copy delegate: a null list stays null, otherwise Clone is used.
            return this.NewAppointments.RaiseSendData(a_appointmentList, (appointmentList) => {

                if (null == appointmentList)
                {
                    return null;
                }

                return appointmentList.Clone();
            });

        } // bool ICalendarSyncCallback.OnTaskFinished()


        /// <summary>
        /// The argument is forwarded unchanged to the attached handlers.
        /// </summary>
        public bool OnTimeoutNotification(object a_arg)
        {
            return this.NewAppointments.RaiseTimeoutNotification(a_arg);
        } // bool ICalendarSyncCallback.OnTimeoutNotification()

        #endregion ICalendarSynchronizerCallback



        #region FilterSubscribers


        /// <summary>
        /// Mapping: disabled gives false and no handlers; exactly UserPresence attaches presence
        /// only; another type with presence enabled adds the trace handler when file output is also
        /// on; file output alone attaches the trace handler; any other type returns true with
        /// nothing attached.
        /// </summary>
        private bool initializeFinishedTaskHandler(CalendarSyncOutputType a_outputType)
        {
            if (IsOutputDisabled(a_outputType))
            {
                return false;
            }

            // User Prensence
            if (a_outputType == CalendarSyncOutputType.UserPresence)
            {
                m_userPresenceHandler = new UserPresenceSynchronizerEventHandler(Logger);
                this.NewAppointments.AddSynced(m_userPresenceHandler.OnSendData, m_userPresenceHandler.OnTimeoutNotification);
                return true;
            }
            // FileOutput & User Presence
            else if(IsUserPresenceOutputEnabled(a_outputType))
            {
                m_userPresenceHandler = new UserPresenceSynchronizerEventHandler(Logger);
                this.NewAppointments.AddSynced(m_userPresenceHandler.OnSendData, m_userPresenceHandler.OnTimeoutNotification);

                // file output
                if (IsFileOutputEnabled(a_outputType))
                {
                    m_traceOutputHandler = new TraceOutputSynchronizerEventHandler(Logger);
                    this.NewAppointments.AddSynced(m_traceOutputHandler.OnSendData, m_traceOutputHandler.OnTimeoutNotification);
                }
                return true;
            }
            // Only FileOutput
            else if(IsFileOutputEnabled(a_outputType))
            {
                m_traceOutputHandler = new TraceOutputSynchronizerEventHandler(Logger);
                this.NewAppointments.AddSynced(m_traceOutputHandler.OnSendData, m_traceOutputHandler.OnTimeoutNotification);
                return true;
            }

            return true;
        } // private void initializeFinishedTaskHandler()

        private void clearFinishedTaskHandler()
        {
            // Detaches all handlers from the event before the presence handler is disposed.
            this.NewAppointments.Clear();

            try
            {
                var traceHandler = this.m_userPresenceHandler;
                // The field is cleared before Dispose, so the reference is gone even if Dispose
                // throws.
                this.m_userPresenceHandler = null;
                if(null != traceHandler)
                {
                    traceHandler.Dispose();
                }
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
        } // private void clearFinishedTaskHandler()

        #endregion // FilterSubscribers

        /// <summary>
        /// Rejects a null delegate or worker, then resolves the user at call time and forwards to
        /// the overload that takes a user.
        /// </summary>
        private static bool addCalenderSyncTask(
            IGraphServiceClientFactory a_serviceClientFactory,
            CalendarWorkerThread a_workerThread,
            Func<GraphUser> a_fnGetUser,
            GraphTaskReasonForIssuing a_reason)
        {
            var fnGetUser = a_fnGetUser;
            if (null == fnGetUser)
                return false;

            if (null == a_workerThread)
                return false;

            return addCalenderSyncTask(a_serviceClientFactory, a_workerThread, fnGetUser(), a_reason);
        }
        /// <summary>
        /// Add CalendarSync to worker thread.
        /// </summary>
        private static bool addCalenderSyncTask(
            IGraphServiceClientFactory a_serviceClientFactory,
            CalendarWorkerThread a_workerThread,
            GraphUser a_userData,
            GraphTaskReasonForIssuing a_reason)
        {
            // Null or invalid users are rejected before any task is built.
            var userData = a_userData;
            if (null == userData)
                return false;

            if (!userData.IsUserValid())
                return false;

            // The mail address only feeds the trace messages.
            string userDesignation = userData.Mail ?? "unknown user, no mail address";

            // try add calendar sync to worker thread
            Log.Office365CalendarSync.TRACE("addCalenderSyncTask. Try queue CalendarSync for user: ", new object[] { userData });

            var task = new CalendarTaskSynchronize(a_serviceClientFactory, userData)
            {
                ReasonForIssuing = a_reason
            };

            var worker = a_workerThread;
            if (null != worker)
            {
                int events;
                string msg;
                // events receives the count reported by the queue and appears in the success
                // message as "entries".
                if (worker.AddTaskToQueue(task, out events))
                {
                    msg = String.Format("addCalenderSyncToWorkerThread()  Queue CalendarSync for user: {0} successfull. entries: {1}",
                        userDesignation, events);
                }
                else
                {
                    msg = String.Format("addCalenderSyncToWorkerThread()  Queue CalendarSync for user: {0} failed (addTask=false)",
                        userDesignation);
                }

                // trace output
                Log.Office365CalendarSync.TRACE(msg);
                // The result reports only that a worker was present; a refused queue attempt shows
                // up only in the trace message.
                return true;
            }

            // command failed
            {
                var msg = "addCalenderSyncToWorkerThread()  Queue CalendarSync for user: " + userDesignation + " failed (workerThread=null)";
                // trace output
                Log.Office365CalendarSync.TRACE(msg);
            }
            return false;
        } // private static bool addCalenderSyncTask()
    } // class CalendarSynchronizer
} // namespace CalendarSync
