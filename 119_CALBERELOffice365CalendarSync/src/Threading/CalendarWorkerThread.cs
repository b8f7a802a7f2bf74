/*
 * Runs calendar tasks one at a time on a single background thread, taking them from a shared
 * in-memory queue that callers fill through the AddTask and AddTaskToQueue overloads. The queue
 * and a per-user index of pending CalendarSync tasks are guarded by one lock, and an auto-reset
 * event wakes the worker when work arrives. Each dequeued task is reported to the watchdog and the
 * callback, executed against the subscription collection, and then either expanded into
 * subscription-update tasks or handed to a separate finished-task worker. Start must run before
 * any task is accepted. Stop first stops the finished-task worker, then replaces the queue with a
 * close-all task that ends the loop.
 */
namespace CALBEREL.Office365.CalendarSync.Threading
{
    using CALBEREL.Atlas.Log;
    using CALBEREL.Office365.CalendarSync.Config;
    using CALBEREL.Office365.CalendarSync.Tasks;
    using CALBEREL.XPGraphAPILibrary.Graph;
    using CALBEREL.XPGraphAPILibrary.Tasks;
    using System;
    using System.Collections.Generic;
    using System.Threading;

    public class CalendarWorkerThread : ICalendarWorkerThread
    {
        #region Protected Members

        /// <summary>
        /// Guards m_tasks, m_calendarSyncTaskIndex and the m_acceptNewTasks switch in Stop; the
        /// worker holds it only while dequeuing and snapshotting the queue, never while executing a
        /// task.
        /// </summary>
        protected readonly object m_lock = new object();

        /// <summary>
        /// Auto-reset event: each Set releases one WaitOne and then clears itself. Because the
        /// worker waits at most 20 seconds, a lost signal delays work by no more than that.
        /// </summary>
        protected readonly AutoResetEvent m_evNextTask = new AutoResetEvent(false);

        /// <summary>
        /// Work queue; index 0 is always dequeued next, and front inserts place a task ahead of all
        /// others.
        /// </summary>
        protected readonly List<CalendarTaskBase> m_tasks = new List<CalendarTaskBase>();

        /// <summary>
        /// Holds at most one pending CalendarSync task per user guid, the first one queued, so
        /// addTask can reject later duplicates for that user.
        /// </summary>
        protected readonly Dictionary<CALBEREL.Atlas.ATGuid, CalendarTaskBase> m_calendarSyncTaskIndex = new Dictionary<CALBEREL.Atlas.ATGuid, CalendarTaskBase>();

        protected readonly CalendarSubscriptionCollection m_subscriptionCollection;

        /// <summary>
        /// Receives executed tasks that implement ISyncTaskFinished. It is started in Start and
        /// stopped before the graph thread in Stop.
        /// </summary>
        protected readonly CalendarFinishedTaskWorker m_finishedTaskWorker;

        protected readonly ICalendarSynchronizerCallback m_calendarSyncCallback;

        protected readonly CalendarSyncConfig m_calendarConfig;

        /// <summary>
        /// Notified on every loop pass with a 20000 value and the dequeued task, which is null when
        /// the queue was empty.
        /// </summary>
        protected readonly CalendarSyncWatchdog m_watchdog;

        #endregion Protected Members

        #region Private attributes

        private IGraphServiceClientFactory m_serviceClientFactory;

        private Thread m_worker;

        /// <summary>
        /// Loop condition of the worker. It is set before the thread starts and cleared only after
        /// Stop's join, and while false AddTaskToQueue returns false.
        /// </summary>
        protected bool m_isStarted = false;

        /// <summary>
        /// Cleared under m_lock in Stop, so tasks offered after the close-all task is queued are
        /// dropped even while m_isStarted is still true.
        /// </summary>
        protected bool m_acceptNewTasks = false;

        private readonly IATLog m_logger;

        #endregion Private attributes

        #region Construction

        /// <summary>
        /// A null logger falls back to Log.Office365CalendarSync. The virtual
        /// initSubscriptionCollection is called here, so an override runs before any derived
        /// constructor body.
        /// </summary>
        public CalendarWorkerThread(IGraphServiceClientFactory a_serviceClientFactory, ICalendarSynchronizerCallback a_callback, CalendarSyncConfig calendarConfig, IATLog a_logger)
        {
            m_logger = a_logger;

            if (m_logger == null)
            {
                m_logger = Log.Office365CalendarSync;
            }

            m_serviceClientFactory = a_serviceClientFactory;
            m_calendarSyncCallback = a_callback;
            m_calendarConfig = calendarConfig;

            m_subscriptionCollection = initSubscriptionCollection(m_logger);
            m_finishedTaskWorker = new CalendarFinishedTaskWorker(a_callback, m_logger);
            // The watchdog gets a_logger exactly as passed, not the fallback chosen above.
            m_watchdog = new CalendarSyncWatchdog(false, a_logger);
        }

        protected IATLog Logger
        {
            get { return m_logger ?? Log.Office365CalendarSync; }
        }

        #endregion Construction

        #region ICalendarSynchronizerWorkerThreadImplementation

        public CalendarSyncWatchdog Watchdog
        {
            get { return m_watchdog; }
        }

        /// <summary>
        /// Order matters: custom initialization, then the finished-task worker, then the graph
        /// thread. An exception at any step is logged and returns false, and the steps after it
        /// never run.
        /// </summary>
        public bool Start(object a_userData)
        {
            try
            {
                initialize(a_userData);

                m_finishedTaskWorker.Start();

                startGraphThread();

                return true;
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }

            return false;
        }

        /// <summary>
        /// The factory given here builds the close-all task only, while queued tasks keep using the
        /// factory stored at construction. A failure stopping the finished-task worker is logged
        /// inside stopFinishedTaskWorkerSafe and does not prevent the graph thread from stopping.
        /// </summary>
        public void Stop(IGraphServiceClientFactory a_serviceClientFactory)
        {
            try
            {
                stopFinishedTaskWorkerSafe();

                stopGraphThread(a_serviceClientFactory);
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
        }

        /// <summary>
        /// Queues at the back and discards both the acceptance result and the queue length.
        /// </summary>
        public void AddTask(CalendarTaskBase a_newMapiTask)
        {
            int itemsLeft;

            AddTaskToQueue(a_newMapiTask, false, out itemsLeft);
        }

        public bool AddTaskToQueue(CalendarTaskBase a_newMapiTask, out int a_taskSize)
        {
            return AddTaskToQueue(a_newMapiTask, a_addFront: false, a_taskSize: out a_taskSize);
        }

        public void AddTaskToQueue(CalendarTaskBase a_newMapiTask, bool a_addFront)
        {
            int itemsLeft;
            AddTaskToQueue(a_newMapiTask, a_addFront, out itemsLeft);
        }

        /// <summary>
        /// Returns false when not started, when the task is null, when the queue is closed, or when
        /// a CalendarSync task for the same user is already pending. a_taskSize is the queue length
        /// after the add, the current length on a duplicate, and 0 for the earlier rejections.
        /// </summary>
        public bool AddTaskToQueue(CalendarTaskBase a_newMapiTask, bool a_addFront, out int a_taskSize)
        {
            a_taskSize = 0;

            if (m_isStarted == false)
            {
                return false;
            }

            if (a_newMapiTask == null)
            {
                return false;
            }

            bool added = false;

            Logger.TRACE(() => string.Format("AddTaskToQueue(addFront:{0}) try add task {1}", a_addFront.ToString(), a_newMapiTask.ToDisplayString()));

            lock (m_lock)
            {
                if (m_acceptNewTasks)
                {
                    added = addTask(a_task: a_newMapiTask, a_addFront: a_addFront, a_queueLen: out a_taskSize);

                    // The event is set even when addTask rejected a duplicate, which only costs
                    // the worker one extra dequeue pass.
                    signalNextTask();
                }
            }

            return added;
        }

        public CALBEREL.Atlas.ATGuid? FindUser(string a_subscriptionId)
        {
            // Blank or whitespace ids return null without querying the collection.
            if (string.IsNullOrWhiteSpace(a_subscriptionId))
            {
                return null;
            }

            return m_subscriptionCollection.FindUser(a_subscriptionId);
        }

        public GraphUser FindCalendarUser(string a_subscriptionId)
        {
            if (string.IsNullOrWhiteSpace(a_subscriptionId))
            {
                return null;
            }

            return m_subscriptionCollection.FindCalendarUser(a_subscriptionId);
        }

        public GraphUser FindCalendarUser(CALBEREL.Atlas.ATGuid a_userGuid)
        {
            // The empty guid never matches and returns null without a lookup.
            if (CALBEREL.Atlas.ATGuid.EmptyGuid() == a_userGuid)
            {
                return null;
            }
            return m_subscriptionCollection.FindCalendarUser(a_userGuid);
        }

        public bool ForEachMailbox(Func<GraphMailbox, bool> a_handlerFunc)
        {
            return m_subscriptionCollection.ForEachMailbox(a_handlerFunc);
        }

        public IGraphSubscriptionCollection GetSubscriptionCollection()
        {
            return m_subscriptionCollection;
        }

        #endregion ICalendarSynchronizerWorkerThreadImplementation

        #region Virtuals

        /// <summary>
        /// Initialization for custom tasks like reading tasks from file, or arrange event notifications until service is online etc.
        /// Benutzerdefinierte Operationen können überschrieben werden, z.B. um Tasks aus einem Dump wieder herzustellen.
        /// </summary>
        /// <param name="a_data">User-Daten</param>
        protected virtual void initialize(object a_data)
        {
        }

        /// <summary>
        /// Runs during construction, before any field set later in a derived constructor is
        /// available.
        /// </summary>
        protected virtual CalendarSubscriptionCollection initSubscriptionCollection(CALBEREL.Atlas.Log.IATLog a_log)
        {
            return new CalendarSubscriptionCollection(a_log);
        }

        #endregion Virtuals

        #region internal impl

        protected IGraphServiceClientFactory GetServiceClientFactory()
        {
            return m_serviceClientFactory;
        }

        private void startGraphThread()
        {
            // The worker is background, so it does not keep the process alive.
            m_worker = new Thread(graphThreadMain);

            try
            {
                // A failure to set the apartment state is only logged, and the thread still
                // starts.
                m_worker.SetApartmentState(ApartmentState.MTA);
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }

            m_worker.IsBackground = true;
            // Both flags are set before Start so the thread sees m_isStarted as true on its first
            // loop check and callers can queue at once.
            m_isStarted = true;
            m_acceptNewTasks = true;

            m_worker.Start();
        }

        private void stopGraphThread(IGraphServiceClientFactory a_serviceClientFactory)
        {
            try
            {
                var closeTask = new CalendarTaskCloseAll(a_serviceClientFactory, null);

                lock (m_lock)
                {
                    // Pending tasks are discarded so the close-all task runs next. This happens
                    // under the lock together with closing the queue, so no AddTaskToQueue call
                    // can slip a task in behind it.
                    m_tasks.Clear();

                    m_tasks.Add(closeTask);

                    m_acceptNewTasks = false;

                    this.signalNextTask();
                }

                // Waits up to 3 minutes for the close-all task, then up to 30 seconds for the
                // thread. m_isStarted is cleared either way, which ends a loop that is still
                // waiting on the event.
                closeTask.WaitForFinish(new TimeSpan(0, 3, 0));

                m_worker.Join(new TimeSpan(0, 0, 30));

                m_isStarted = false;

                Logger.INFO("CalendarWorkerThread has closed.");
            }
            catch (Exception ec)
            {
                Logger.WARNING(ec);
            }
        }

        private void stopFinishedTaskWorkerSafe()
        {
            try
            {
                m_finishedTaskWorker.Stop();
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
        }

        /// <summary>
        /// Hauptschleife des Threads, pollt die TaskQueue und holt entsprechende Tasks rein.
        /// </summary>
        private void graphThreadMain()
        {
            try
            {
                var sb = new System.Text.StringBuilder();

                while (m_isStarted)
                {
                    CalendarTaskBase task = null;

                    int tasksRemaining = 0;

                    // Read once per pass, so the queue snapshot and its trace output agree.
                    bool doInfoVerboseLogWhenSearchingTask = Logger.IsLogEnabled(ATLogLevel.Information);

                    // Dequeue and snapshot happen under the lock so the list cannot change while
                    // logQueue enumerates it.
                    lock (m_lock)
                    {
                        task = getNextTask(out tasksRemaining);

                        sb.Clear();
                        logQueue(doInfoVerboseLogWhenSearchingTask, sb, m_tasks, 30);
                    }

                    m_watchdog.OnTaskReceived(20000, task);

                    // The callback's return value is ignored; it is informational only.
                    onWorkerTaskBeforeExecuteTaskCallback(task);

                    if (task == null)
                    {
                        Logger.TRACE(() => string.Format("dequeue result = null, {0} tasks remaining", tasksRemaining));

                        // Woken by a new task or after 20 seconds, then m_isStarted is checked
                        // again.
                        m_evNextTask.WaitOne(20000);
                    }
                    else
                    {
                        Logger.TRACE(() => string.Format("dequeue result = {0}, {1} tasks remaining", task.ToDisplayString(), tasksRemaining));

                        if (doInfoVerboseLogWhenSearchingTask)
                        {
                            Logger.TRACE(() => string.Format("First 30 tasks remaining...\n {0}", sb.ToString()));
                        }

                        var sgf = GetServiceClientFactory();

                        executeTask(sgf, task);

                        // Exits right after the close-all task runs, without waiting for
                        // m_isStarted to clear.
                        if (task is CalendarTaskCloseAll)
                        {
                            break;
                        }

                        // The loop does not wait after a real task, so this Set leaves the event
                        // raised. The next empty-queue WaitOne therefore returns at once and
                        // triggers one immediate recheck.
                        if (tasksRemaining > 0)
                        {
                            this.signalNextTask();
                        }
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                // An abort is cancelled so the thread ends normally. Any other exception escaping
                // the loop ends the thread silently, because executeTask already logs per-task
                // failures.
                Thread.ResetAbort();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns false when no callback is set or when the callback throws; exceptions never
        /// reach the loop.
        /// </summary>
        private bool onWorkerTaskBeforeExecuteTaskCallback(CalendarTaskBase a_task)
        {
            try
            {
                if (m_calendarSyncCallback != null)
                {
                    return m_calendarSyncCallback.OnBeforeExecuteTask(a_task);
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Exceptions from Execute or the follow-up steps are logged here, so one failing task does
        /// not stop the worker.
        /// </summary>
        private void executeTask(IGraphServiceClientFactory a_serviceClientFactory, CalendarTaskBase a_task)
        {
            try
            {
                var userInfo = a_task.ToDisplayString();

                Logger.TRACE(() => "CalendarWorkerThread.startExecuteTask() for " + userInfo);

                a_task.Execute(a_serviceClientFactory, m_subscriptionCollection, m_calendarSyncCallback);

                Logger.TRACE(() => "CalendarWorkerThread.executeTask() finished for " + userInfo);

                // A subscription-check task expands into one update task per due user and returns
                // before the finished-task handoff, even if it also implements ISyncTaskFinished.
                if (a_task is CalendarTaskCheckForSubscriptionsDue taskCheckSubscription)
                {
                    var intervalCheckSubs = taskCheckSubscription.IntervalCheckSubscriptions;

                    var usersToUpdateSubs = taskCheckSubscription.UsersDueForSubscriptionUpdate;

                    if (usersToUpdateSubs == null)
                    {
                        return;
                    }

                    // The new tasks go to the back of the queue through AddTask and pass the
                    // normal started and accepting checks.
                    enqueueUpdateSubscriptionTasks(usersToUpdateSubs, intervalCheckSubs);

                    return;
                }

                if (a_task is ISyncTaskFinished taskWithFinishedCallback)
                {
                    var itemsToFinish = 0;

                    // A false result means the finished-task worker refused the task; that is
                    // logged as a warning and the task is dropped.
                    if (m_finishedTaskWorker.Add(taskWithFinishedCallback, out itemsToFinish))
                    {
                        Logger.TRACE(() => string.Format("CalendarWorkerThread.addFinishedTaskWorker({0}) for {1}", itemsToFinish, userInfo));
                    }
                    else
                    {
                        Logger.WARNING(() => string.Format("CalendarWorkerThread.addFinishedTaskWorker() for {0} failed.", userInfo));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
        }

        /// <summary>
        /// Any exception from Set is swallowed and reported as false.
        /// </summary>
        private bool signalNextTask()
        {
            try
            {
                return m_evNextTask.Set();
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// The caller must hold m_lock. Example: with a queue of A, B and C, the method returns A
        /// and sets a_tasksRemaining to 2. It returns null with 0 remaining when the queue is
        /// empty.
        /// </summary>
        private CalendarTaskBase getNextTask(out int a_tasksRemaining)
        {
            a_tasksRemaining = 0;

            if (m_tasks.Count < 1)
            {
                return null;
            }

            CalendarTaskBase retVal;

            try
            {
                retVal = m_tasks[0];
                m_tasks.RemoveAt(0);
                a_tasksRemaining = m_tasks.Count;

                refreshCalendarSyncTaskIndex(retVal);
            }
            catch
            {
                retVal = null;
            }
            return retVal;
        }

        /// <summary>
        /// Only a dequeued CalendarSync task changes the index. The index is rebuilt from the
        /// remaining queue, so the dequeued user's entry disappears. Example: with Sync(u1) and
        /// Sync(u2) pending, dequeuing Sync(u1) leaves the index as {u2}, and a new Sync(u1) can be
        /// queued again.
        /// </summary>
        private bool refreshCalendarSyncTaskIndex(CalendarTaskBase a_nextTask)
        {
            if (a_nextTask == null)
            {
                return false;
            }

            if (GraphTaskType.CalendarSync != a_nextTask.TaskType)
            {
                return false;
            }

            if (m_tasks.Count < 1)
            {
                m_calendarSyncTaskIndex.Clear();

                return true;
            }

            var rebuildIndex = m_calendarSyncTaskIndex;
            rebuildIndex.Clear();

            foreach (var taskInList in m_tasks)
            {
                if (taskInList == null)
                {
                    continue;
                }

                if (GraphTaskType.CalendarSync != taskInList.TaskType)
                {
                    continue;
                }

                var user = taskInList.UserGuid;

                // Keeps the first pending task per user, matching the rule addTask enforces.
                if (!rebuildIndex.ContainsKey(user))
                {
                    rebuildIndex.Add(user, taskInList);
                }
            }

            return true;
        }

        /// <summary>
        /// The caller must hold m_lock. Only CalendarSync tasks are deduplicated, one per user
        /// guid, while every other type is always queued. Example: queuing Sync(u1) twice keeps one
        /// copy, and the second call reports the unchanged length.
        /// </summary>
        private bool addTask(CalendarTaskBase a_task, bool a_addFront, out int a_queueLen)
        {
            a_queueLen = 0;

            if (a_task == null)
            {
                return false;
            }

            var taskType = a_task.TaskType;

            var user = a_task.UserGuid;

            if (GraphTaskType.CalendarSync == taskType)
            {
                if (m_calendarSyncTaskIndex.ContainsKey(user))
                {
                    a_queueLen = m_tasks.Count;

                    return false;
                }

                m_calendarSyncTaskIndex.Add(user, a_task);

                if (a_addFront)
                {
                    m_tasks.Insert(0, a_task);
                }
                else
                {
                    m_tasks.Add(a_task);
                }

                a_queueLen = m_tasks.Count;

                return true;
            }

            if (a_addFront)
            {
                m_tasks.Insert(0, a_task);
            }
            else
            {
                m_tasks.Add(a_task);
            }

            a_queueLen = m_tasks.Count;

            return true;
        }

        private static void logQueue(bool a_loggingEnabled, System.Text.StringBuilder sb, List<CALBEREL.Office365.CalendarSync.Tasks.CalendarTaskBase> a_queue, int a_maxEntries)
        {
            if (a_loggingEnabled == false)
            {
                return;
            }

            if (a_queue == null)
            {
                return;
            }

            if (sb == null)
            {
                return;
            }

            var i = 0;

            foreach (var task in a_queue)
            {
                if (task == null)
                {
                    continue;
                }

                i++;
                string line = string.Format("{0}. {1}", i, task.ToDisplayString());
                sb.AppendLine(line);

                if (a_maxEntries > 0 && i > a_maxEntries)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// An empty display string in Item1 means the search found nothing and is logged as failed;
        /// otherwise the 1-based position and the task text are logged at Information level.
        /// </summary>
        private void logFindNextTaskResult(bool a_loggingEnabled, string a_searchString, GraphTaskType a_type, Tuple<string, int> a_taskResult)
        {
            if (a_loggingEnabled == false)
            {
                return;
            }

            if (a_taskResult == null)
            {
                return;
            }

            if (a_searchString == null)
            {
                return;
            }

            string searchResultFmt;

            string loggedInUser = a_taskResult.Item1;
            int pos = a_taskResult.Item2;

            if (string.IsNullOrEmpty(loggedInUser))
            {
                searchResultFmt = string.Format("Search for ({0}), type({1} failed)", a_searchString, a_type.ToString());

                Logger.INFO(searchResultFmt);

                return;
            }

            searchResultFmt = string.Format("Search for ({0}), type({1} result: {2}. {3})", a_searchString, a_type.ToString(), pos, loggedInUser);

            Logger.INFO(searchResultFmt);
        }

        /// <summary>
        /// Returns null when logging is off and ("", 0) when there is no match or no usable input.
        /// Otherwise it returns the first task of a_type whose Username, then Mailbox, contains the
        /// search text regardless of case. Positions are 1-based and count null entries too: for a
        /// queue of null, X and Y where Y matches, the result is position 3.
        /// </summary>
        private static Tuple<string, int> findNextQueueEntry(bool a_loggingEnabled, List<CalendarTaskBase> a_queue, string a_searchString, GraphTaskType a_type)
        {
            if (a_loggingEnabled == false)
            {
                return null;
            }

            if (a_queue == null)
            {
                return new Tuple<string, int>("", 0);
            }

            if (string.IsNullOrEmpty(a_searchString))
            {
                return new Tuple<string, int>("", 0);
            }

            // Lowercased once here; containsLower lowercases only the source, so a_search must
            // already be lowercase.
            var search = a_searchString.ToLower();

            var pos = 0;

            foreach (var task in a_queue)
            {
                pos++;

                if (task == null)
                {
                    continue;
                }

                if (a_type != task.TaskType)
                {
                    continue;
                }

                if (containsLower(task.Username, search))
                {
                    return new Tuple<string, int>(task.ToDisplayString(), pos);
                }

                if (containsLower(task.Mailbox, search))
                {
                    return new Tuple<string, int>(task.ToDisplayString(), pos);
                }
            }

            return new Tuple<string, int>("", 0);
        }

        /// <summary>
        /// Returns false if either string is null. ToLower uses the current culture.
        /// </summary>
        private static bool containsLower(string a_source, string a_search)
        {
            if (a_search == null)
            {
                return false;
            }

            if (a_source == null)
            {
                return false;
            }

            if (a_source.ToLower().Contains(a_search))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Will be called when we need to initiate subscription update tasks.
        /// </summary>
        private bool enqueueUpdateSubscriptionTasks(List<CALBEREL.Atlas.ATGuid> usersDueForSubscriptionUpdate, TimeSpan a_intervalCheckSubscriptions)
        {
            // A null or empty list is treated as success. Empty guids are skipped. Each task goes
            // through AddTask, which drops it silently if the queue is closed, so false means only
            // that an exception occurred.
            if (usersDueForSubscriptionUpdate == null)
            {
                return true;
            }

            if (usersDueForSubscriptionUpdate.Count < 1)
            {
                return true;
            }

            try
            {
                foreach (var user in usersDueForSubscriptionUpdate)
                {
                    if (CALBEREL.Atlas.ATGuid.EmptyGuid() == user)
                    {
                        continue;
                    }

                    // Each update task carries the check task's interval and uses the factory
                    // stored at construction.
                    var updateTask = new CalendarTaskUpdateSubscriptionsDue(GetServiceClientFactory(), user, Logger)
                    {
                        IntervalCheckSubscriptions = a_intervalCheckSubscriptions
                    };

                    AddTask(updateTask);
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }

            return false;
        }

        #endregion internal impl
    }
}
