/*
 * Groups calendar tasks into one batch task that runs them in insertion order. Tasks arrive
 * through the constructors, Add or Append, all guarded by m_lock. Execute takes the whole list
 * under the lock, runs each task while counting successes and failures, and gathers the ones that
 * implement ISyncTaskFinished. FinishWork later calls FinishWork on each gathered task with the
 * callback and logs failures per task, so one throwing task does not stop the rest.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Office365.CalendarSync.Tasks
{
    public class CalendarTaskTransaction : CalendarTaskBase, ISyncTaskFinished
    {
        /// <summary>
        /// Pending tasks; null until the first task is added, and set back to null when Execute
        /// takes the list over.
        /// </summary>
        private List<CalendarTaskBase> m_taskList;

        #region Construction
        public CalendarTaskTransaction(IGraphServiceClientFactory a_serviceClientFactory, IATLog a_log = null) : base(a_serviceClientFactory, a_log)
        { }

        public CalendarTaskTransaction(IGraphServiceClientFactory a_serviceClientFactory, IATLog a_log, params CalendarTaskBase[] tasks2Execute) : base(a_serviceClientFactory, a_log)
        {
            // append skips null entries in the array and creates the list on first use.
            append(ref m_taskList, tasks2Execute);
        }

        /// <summary>
        /// Without a log argument this overload passes Log.Office365CalendarSync as the logger.
        /// </summary>
        public CalendarTaskTransaction(IGraphServiceClientFactory a_serviceClientFactory, params CalendarTaskBase[] tasks2Execute) : base(a_serviceClientFactory, Log.Office365CalendarSync)
        {
            append(ref m_taskList, tasks2Execute);
        }
        #endregion Construction

        public int TasksSucceded
        {
            get;
            private set;
        }

        public int TasksFailed
        {
            get;
            private set;
        }

        /// <summary>
        /// Resets only the success and failure counters; pending tasks in m_taskList stay.
        /// </summary>
        public void Clear()
        {
            TasksSucceded = 0;
            TasksFailed = 0;
        }

        /// <summary>
        /// Returns false only for a null task; duplicates are not checked, so a task added twice
        /// runs twice.
        /// </summary>
        public bool Add(CalendarTaskBase a_task)
        {
            if (a_task == null)
            {
                return false;
            }

            lock (m_lock)
            {
                if (m_taskList == null)
                {
                    m_taskList = new List<CalendarTaskBase>();
                }

                m_taskList.Add(a_task);
            }

            return true;
        }

        /// <summary>
        /// Returns false for a null or empty list; null entries are skipped, so true can mean that
        /// nothing was added when every entry was null.
        /// </summary>
        public bool Append(List<CalendarTaskBase> a_tasks2Append)
        {
            if (a_tasks2Append == null)
            {
                return false;
            }

            lock (m_lock)
            {
                if (m_taskList == null)
                {
                    m_taskList = new List<CalendarTaskBase>();
                }

                return append(ref m_taskList, a_tasks2Append);
            }
        }

        public bool Append(params CalendarTaskBase[] a_tasks2Append)
        {
            if (a_tasks2Append == null)
            {
                return false;
            }

            lock (m_lock)
            {
                if (m_taskList == null)
                {
                    m_taskList = new List<CalendarTaskBase>();
                }

                return append(ref m_taskList, a_tasks2Append);
            }
        }

        public int Count
        {
            get
            {
                // Reads the field once so that an Execute nulling it concurrently gives 0 here,
                // not a null dereference; the count is then taken from that snapshot under m_lock.
                List<CalendarTaskBase> taskList = m_taskList;
                if (taskList == null)
                {
                    return 0;
                }

                lock (m_lock)
                {
                    return taskList.Count;
                }
            }
        }

        public override GraphTaskType TaskType
        {
            get
            {
                return GraphTaskType.Transaction;
            }
        }

        public override bool Execute(IGraphServiceClientFactory a_serviceClientFactory, CalendarSubscriptionCollection a_mailboxCollection, ICalendarSynchronizerCallback a_calendarSyncCallback)
        {
            SetServiceClientFactory(a_serviceClientFactory);
            // Counters restart on each run, so TasksSucceded and TasksFailed describe only this
            // Execute.
            Clear();

            List<CalendarTaskBase> taskList = null;
            // Taking the list and nulling the field in one locked step sends tasks added during
            // this run into a fresh list for the next Execute.
            lock (m_lock)
            {
                taskList = m_taskList;
                m_taskList = null;
            }

            if (taskList == null)
            {
                // An empty transaction counts as success.
                return true;
            }

            // The handler collects each task that implements ISyncTaskFinished, whatever its
            // Execute returned, and always returns true, so the loop never stops early.
            return executeTaskList(taskList, a_serviceClientFactory, a_mailboxCollection, a_calendarSyncCallback, (CalendarTaskBase nextTask) =>
            {
                if (nextTask == null)
                {
                    return true;
                }

                ISyncTaskFinished finishedTask = nextTask as ISyncTaskFinished;
                if (finishedTask == null)
                {
                    return true;
                }

                // Created lazily and not reset by Execute, so finished tasks from several runs
                // pile up until FinishWork takes them.
                if (FinishedWorkerTasks == null)
                {
                    FinishedWorkerTasks = new List<CalendarTaskBase>();
                }

                FinishedWorkerTasks.Add(nextTask);
                return true;
            });
        }

        public override string ToDisplayString()
        {
            return string.Format("TaskType({0})  Tasks in transaction({1})", TaskType, Count);
        }

        #region ISyncTaskFinished
        public List<CalendarTaskBase> FinishedWorkerTasks
        {
            get;
            protected set;
        }

        public void FinishWork(ICalendarSynchronizerCallback a_synchronizerCallback)
        {
            // Detaching the list before the loop means each task is finished only once, even if
            // FinishWork is called again.
            List<CalendarTaskBase> finishedTasks = FinishedWorkerTasks;
            FinishedWorkerTasks = null;

            if (finishedTasks == null)
            {
                return;
            }

            if (finishedTasks.Count < 1)
            {
                return;
            }

            try
            {
                foreach (CalendarTaskBase task in finishedTasks)
                {
                    ISyncTaskFinished finishedTask = task as ISyncTaskFinished;
                    if (finishedTask == null)
                    {
                        continue;
                    }

                    // The catch for each task keeps one throwing task from stopping the ones after
                    // it.
                    try
                    {
                        finishedTask.FinishWork(a_synchronizerCallback);
                    }
                    catch (Exception ex)
                    {
                        Logger.ERROR(ex, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex, null);
            }
        }
        #endregion ISyncTaskFinished

        #region Helper methods
        /// <summary>
        /// Drains a_taskList from the front: each task is run, counted in TasksSucceded or
        /// TasksFailed, then passed to the handler. A false from the handler ends the loop, and an
        /// exception from the handler is ignored. Returns true when the loop ends and false only if
        /// something outside those guarded calls throws. Example: three tasks where the second
        /// fails give TasksSucceded 2, TasksFailed 1 and an emptied list.
        /// </summary>
        private bool executeTaskList(List<CalendarTaskBase> a_taskList, IGraphServiceClientFactory a_serviceClientFactory, CalendarSubscriptionCollection a_mailboxCollection, ICalendarSynchronizerCallback a_calendarSyncCallback, Func<CalendarTaskBase, bool> a_fnNextTaskHandler)
        {
            if (a_taskList == null)
            {
                return true;
            }

            if (a_taskList.Count < 1)
            {
                return true;
            }

            Func<CalendarTaskBase, bool> nextTaskHandler = a_fnNextTaskHandler;

            try
            {
                // getNextTask removes each task it returns, so the loop ends once the list is
                // empty or a removal fails.
                for (CalendarTaskBase nextTask = getNextTask(a_taskList); nextTask != null; nextTask = getNextTask(a_taskList))
                {
                    if (executeNextTask(nextTask, a_serviceClientFactory, a_mailboxCollection, a_calendarSyncCallback))
                    {
                        TasksSucceded = TasksSucceded + 1;
                    }
                    else
                    {
                        TasksFailed = TasksFailed + 1;
                    }

                    try
                    {
                        if (nextTaskHandler != null && !nextTaskHandler(nextTask))
                        {
                            break;
                        }
                    }
                    catch
                    { }
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex, null);
            }

            return false;
        }

        private bool executeNextTask(CalendarTaskBase a_nextTask, IGraphServiceClientFactory a_serviceClientFactory, CalendarSubscriptionCollection a_mailboxCollection, ICalendarSynchronizerCallback a_calndarSyncCallback)
        {
            // Without a collection no task runs, and each one counts as failed.
            if (a_mailboxCollection == null)
            {
                return false;
            }

            CalendarTaskBase nextTask = a_nextTask;
            if (nextTask == null)
            {
                return false;
            }

            try
            {
                // An exception from the task is logged and counts as a failure instead of ending
                // the batch.
                return nextTask.Execute(a_serviceClientFactory, a_mailboxCollection, a_calndarSyncCallback);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex, null);
            }

            return false;
        }

        /// <summary>
        /// Removes and returns the first entry, which gives first-in-first-out order; a null or
        /// empty list, or an exception, gives null, and that ends the loop in executeTaskList.
        /// </summary>
        protected static CalendarTaskBase getNextTask(List<CalendarTaskBase> a_taskList)
        {
            if (a_taskList == null)
            {
                return null;
            }

            if (a_taskList.Count < 1)
            {
                return null;
            }

            try
            {
                CalendarTaskBase nextTask = a_taskList.ElementAt(0);
                a_taskList.RemoveAt(0);
                return nextTask;
            }
            catch
            { }

            return null;
        }

        /// <summary>
        /// a_target is passed by ref so it can be created here when null; null entries are skipped,
        /// and false comes only from a null or empty source.
        /// </summary>
        protected static bool append(ref List<CalendarTaskBase> a_target, List<CalendarTaskBase> a_append)
        {
            if (a_append == null)
            {
                return false;
            }

            if (a_append.Count < 1)
            {
                return false;
            }

            if (a_target == null)
            {
                a_target = new List<CalendarTaskBase>();
            }

            foreach (CalendarTaskBase task in a_append)
            {
                if (task != null)
                {
                    a_target.Add(task);
                }
            }

            return true;
        }

        /// <summary>
        /// Same rules as the list overload, for arrays passed through params.
        /// </summary>
        protected static bool append(ref List<CalendarTaskBase> a_target, params CalendarTaskBase[] a_append)
        {
            if (a_append == null)
            {
                return false;
            }

            if (a_append.Length < 1)
            {
                return false;
            }

            if (a_target == null)
            {
                a_target = new List<CalendarTaskBase>();
            }

            foreach (CalendarTaskBase task in a_append)
            {
                if (task != null)
                {
                    a_target.Add(task);
                }
            }

            return true;
        }
        #endregion Helper methods
    }
}
