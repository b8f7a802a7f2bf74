/*
 * Shared base for calendar synchronizers, wiring up to three sync starters (notification, delta,
 * polling) chosen by a StartSyncMethod and driving them from a 20-second timer. When notifications
 * are selected, a GraphNotificationListener is created and each incoming notification is recorded
 * on the notification starter and sets the timer-active flag. Each timer tick calls the abstract
 * OnStartSyncNotifications, OnStartSyncDelta and OnStartSyncPolling in that order, guarded so that
 * overlapping ticks skip instead of running concurrently. Derived classes provide the client
 * factory and task queueing, and must call InitializeSyncStarters before ticks can find any
 * starters.
 */
using System;
using System.Threading;
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Tasks;
using CALBEREL.Office365.CalendarSync.Config;
using CALBEREL.Office365.CalendarSync.Notifications;
using CALBEREL.Office365.CalendarSync.Threading;
using CALBEREL.Office365.CalendarSync.Tasks;
using CALBEREL.XPGraphAPILibrary.Subscriptions;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.Atlas;

namespace CALBEREL.Office365.CalendarSync
{
    public abstract class CalendarSynchronizerBase : CalendarStartSyncHelper
    {
        #region public interface (abstract)

        protected abstract IGraphServiceClientFactory GetServiceClientFactory();
        protected abstract bool AddTask(CalendarTaskBase a_task);
        protected abstract bool OnStartSyncNotifications();
        protected abstract bool OnStartSyncDelta();
        protected abstract bool OnStartSyncPolling();

        #endregion public interface (abstract)

        #region data

        /// <summary>
        /// Never null after construction because the constructor falls back to the module log.
        /// </summary>
        protected readonly IATLog m_logger;
        protected readonly object m_sync = new object();
        /// <summary>
        /// Serves as both the first delay and the period, so the first tick comes 20 seconds after
        /// the timer is created and then every 20 seconds.
        /// </summary>
        protected readonly TimeSpan m_synchronizationTimerInterval = new TimeSpan(0, 0, 20);
        /// <summary>
        /// Used only through TryEnterWriteLock as a non-reentrance guard: a tick that cannot get it
        /// within 200 ms skips its work and does not wait.
        /// </summary>
        protected readonly ReaderWriterLockSlim m_timerElapsedReentranceLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Set true when a notification arrives and false when the timer is created, disposed or
        /// the starters are disposed.
        /// </summary>
        protected bool m_synchronizationTimerActive;
        protected Timer m_synchronizationTimer;
        protected StartSyncMethod m_startSyncMethod = CalendarStartSyncHelper.Default;

        private GraphNotificationListener m_notificationListener;
        private CalendarSyncStarterNotification m_syncStarterNotifications;
        private CalendarSyncStarterExtended m_syncStarterDelta;
        private CalendarSyncStarterExtended m_syncStarterPolling;

        #endregion data

        #region constructor, destructor and initialization

        protected CalendarSynchronizerBase(IATLog a_log)
        {
            m_logger = a_log;
            if (m_logger == null)
                m_logger = Log.Office365CalendarSync;
        }

        protected bool setSynchronizationTimerActive(bool a_active)
        {
            m_synchronizationTimerActive = a_active;
            return m_synchronizationTimerActive;
        }

        /// <summary>
        /// Resets the active flag before the timer starts, so only a later notification turns it
        /// back on.
        /// </summary>
        protected bool createSynchronizationTimer()
        {
            m_synchronizationTimerActive = false;
            m_synchronizationTimer = new System.Threading.Timer(
                        _onSynchronizationTimerElapsed,
                        null, // The state object  
                        m_synchronizationTimerInterval, // Delay for the timer to start  
                        m_synchronizationTimerInterval
                        );
            return true;
        }

        protected void disposeSynchronizationTimer()
        {
            m_synchronizationTimerActive = false;
            // The field is cleared before Dispose so code running afterwards sees no timer, and
            // any exception from Dispose is discarded.
            Timer synchronizationTimer = this.m_synchronizationTimer;
            m_synchronizationTimer = null;
            try
            {
                if (synchronizationTimer != null)
                    synchronizationTimer.Dispose();
            }
            catch { }
        }

        /// <summary>
        /// Runs on a thread-pool thread. The results of the three starters are ignored, and an
        /// exception from one skips the starters after it for that tick; the exception is logged as
        /// a warning.
        /// </summary>
        protected void _onSynchronizationTimerElapsed(object a_arg)
        {
            Logger.INFO("About to check for sync tasks due...");
            if (m_timerElapsedReentranceLock.TryEnterWriteLock(200))
            {
                try
                {
                    lock (m_sync)
                    {
                    }

                    OnStartSyncNotifications();
                    OnStartSyncDelta();
                    OnStartSyncPolling();
                }
                catch (Exception ex)
                {
                    Logger.WARNING(ex);
                }
                finally
                {
                    // Released in finally so that a failing tick cannot block every later tick.
                    m_timerElapsedReentranceLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Virtual so a derived class can supply its own starters instead of the ones created in
        /// InitializeSyncStarters.
        /// </summary>
        protected virtual CalendarSyncStarterNotification NotificationSyncStarter { get { return m_syncStarterNotifications; } }
        protected virtual CalendarSyncStarterExtended DeltaSyncStarter { get { return m_syncStarterDelta; } }
        protected virtual CalendarSyncStarterExtended PollingSyncStarter { get { return m_syncStarterPolling; } }

        /// <summary>
        /// Returns true when no notification starter exists or userData is null; returns false only
        /// when removing the user's notifications throws.
        /// </summary>
        protected bool CleanupSyncStarterNotifications(GraphUser userData)
        {
            var starter = NotificationSyncStarter;
            if (starter == null)
                return true;

            try
            {
                if (userData != null)
                    starter.RemoveNotifications(userData.SubscriptionId);
                return true;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }

            return false;
        }

        /// <summary>
        /// Returns true when notifications are not in use, false when settings are missing or the
        /// listener cannot be created, and otherwise whatever StartListener returns.
        /// </summary>
        protected bool InitializeSyncStarterNotifications(GraphSubscriptionSettings a_subscriptionSettings)
        {
            var notificationStarter = NotificationSyncStarter;
            if (notificationStarter == null)
                return true;
            if (a_subscriptionSettings == null)
                return false;

            m_notificationListener = CreateNotificationListener(a_subscriptionSettings);
            if (m_notificationListener == null)
                return false;

            // The callback rejects blank notification ids with false; otherwise it records the
            // notification under that id with reason NotificationEvent and marks the timer active.
            return m_notificationListener.StartListener((notificationId, notificationValue) =>
            {
                if (string.IsNullOrWhiteSpace(notificationId))
                    return false;

                notificationStarter.SetCalendarModifiedNotification(
                        notificationId,
                        notificationValue,
                        GraphTaskReasonForIssuing.NotificationEvent);

                setSynchronizationTimerActive(true);

                return true;
            });
        }

        /// <summary>
        /// The notification starter must be assigned before InitializeSyncStarterNotifications
        /// runs, because that method reads it through NotificationSyncStarter. A method that
        /// selects none of the three starters returns false.
        /// </summary>
        protected bool InitializeSyncStarters(
            StartSyncMethod a_startSyncMethod,
            GraphSubscriptionSettings a_subscriptionSettings)
        {
            bool res = false;

            if (CalendarStartSyncHelper.UseSyncStarterNotifications(a_startSyncMethod))
            {
                this.m_syncStarterNotifications = new CalendarSyncStarterNotification(Logger);
                // A failed listener start returns false at once, so the delta and polling starters
                // are not created.
                res = InitializeSyncStarterNotifications(a_subscriptionSettings);
                if (!res)
                    return false;
            }

            if (CalendarStartSyncHelper.UseSyncStarterDelta(a_startSyncMethod))
            {
                // The field's declared type is CalendarSyncStarterExtended; it holds the
                // delta-specific subclass.
                m_syncStarterDelta = new CalendarSyncStarterDelta(Logger);
                res = true;
            }

            if (CalendarStartSyncHelper.UseSyncStarterPolling(a_startSyncMethod))
            {
                m_syncStarterPolling = new CalendarSyncStarterPolling(Logger);
                res = true;
            }

            return res;
        }

        /// <summary>
        /// Stops notification-driven activation and disposes the listener, but leaves the three
        /// starter fields assigned.
        /// </summary>
        protected void DisposeSyncStartersSafe()
        {
            setSynchronizationTimerActive(false);
            DisposeListenerSafe(ref m_notificationListener);
        }

        protected static bool IsOutputTypeEnabled(
            CalendarSyncOutputType a_outputTypeSet,
            CalendarSyncOutputType a_outputType)
        {
            return CalendarSyncOutput.IsOutputTypeEnabled(a_outputTypeSet, a_outputType);
        }

        protected static bool IsUserPresenceOutputEnabled(CalendarSyncOutputType a_outputTypeSet)
        {
            return CalendarSyncOutput.IsOutputTypeEnabled(
                                        a_outputTypeSet,
                                        CalendarSyncOutputType.UserPresence);
        }

        protected static bool IsFileOutputEnabled(CalendarSyncOutputType a_outputTypeSet)
        {
            return CalendarSyncOutput.IsOutputTypeEnabled(
                                        a_outputTypeSet,
                                        CalendarSyncOutputType.XMLFile);
        }

        protected static bool IsOutputDisabled(CalendarSyncOutputType a_outputTypeSet)
        {
            return CalendarSyncOutput.IsOutputDisabled(a_outputTypeSet);
        }

        protected IATLog Logger
        {
            get
            {
                // Falls back to the module log in case m_logger is null.
                return m_logger ?? Log.Office365CalendarSync;
            }
        } // Logger

        /// <summary>
        /// The category task is created even when the worker thread is null; in that case it is not
        /// queued and the method returns false.
        /// </summary>
        protected static bool addCategorySyncTask(IGraphServiceClientFactory a_serviceClientFactory, CalendarWorkerThread a_workerThread, ATGuid a_userGuid)
        {
            GraphUser userData = CalendarUserDataCollection.Instance.GetUserData(a_userGuid);
            Log.Office365CalendarSync.TRACE("SyncStarter.addCategorySyncTask(WorkerThread). CalendarTaskCategorySync is queued for user: ", userData);

            CalendarTaskCategorySync categorieSync = new CalendarTaskCategorySync(
                                                                    a_serviceClientFactory,
                                                                    userData);
            var twMsg = a_workerThread;
            if (twMsg != null)
            {
                twMsg.AddTask(categorieSync);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each listener gets a freshly generated GUID string as its id. Any construction exception
        /// is logged and turned into null, so callers need to check only for null.
        /// </summary>
        protected static GraphNotificationListener CreateNotificationListener(GraphSubscriptionSettings subscriptionSettings)
        {
            if (subscriptionSettings == null)
                return null;

            try
            {
                ATGuid guid = ATGuid.NewGuid();
                return new GraphNotificationListener(
                                        guid.ToString(),
                                        subscriptionSettings,
                                        Log.Office365CalendarSync);
            }
            catch (Exception ex)
            {
                Log.Office365CalendarSync.ERROR(ex);
                return null;
            }
        }

        /// <summary>
        /// The caller's variable is cleared before Dispose, so it is null afterwards even if
        /// Dispose throws; such an exception is logged.
        /// </summary>
        protected static void DisposeListenerSafe(ref GraphNotificationListener a_listener)
        {
            GraphNotificationListener notificationListener = a_listener;
            a_listener = null;
            try
            {
                if (notificationListener != null)
                    notificationListener.Dispose();
            }
            catch (Exception ex)
            {
                Log.Office365CalendarSync.ERROR(ex);
            }
        }

        #endregion constructor, destructor and initialization
    } // CalendarSynchronizerBase
} // namespace CALBEREL.Office365.CalendarSync
