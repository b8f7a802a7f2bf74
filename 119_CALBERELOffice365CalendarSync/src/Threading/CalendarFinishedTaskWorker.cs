/*
 * Runs one background thread that drains a queue of finished sync tasks, calling each task's
 * FinishWork with the shared synchronizer callback. Add enqueues under m_lock and sets an
 * auto-reset event. The thread waits on that event for up to 10 seconds and takes one task per
 * pass, and when a pass finds the queue empty it calls OnTimeoutNotification(null) on the
 * callback. Stop clears the running flag, wakes the thread, waits up to 15 seconds for it and
 * closes the event, so Start must have run first.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.Log;
using CALBEREL.Office365.CalendarSync.Tasks;

namespace CALBEREL.Office365.CalendarSync.Threading
{
    public class CalendarFinishedTaskWorker
    {
        /// <summary>
        /// Caps each idle wait, so while the queue stays empty a timeout notification follows
        /// roughly every 10 seconds.
        /// </summary>
        private static readonly TimeSpan timeSpanWait = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan timeSpanWaitShutdown = TimeSpan.FromSeconds(15);


        private readonly IATLog m_logger;
        private readonly ICalendarSynchronizerCallback m_finishedTaskWorkerCallback;

        private readonly object m_lock = new object();
        /// <summary>
        /// Auto-reset: several Sets before one wait count as a single wake-up, which is why
        /// executeNextTask signals again when tasks remain.
        /// </summary>
        private readonly System.Threading.AutoResetEvent m_evNextTask = new System.Threading.AutoResetEvent(false);
        private readonly Queue<ISyncTaskFinished> m_queue = new Queue<ISyncTaskFinished>();
        /// <summary>
        /// Read by the worker loop without m_lock; the loop notices false only after its current
        /// pass ends.
        /// </summary>
        private bool m_isRunning;
        private System.Threading.Thread m_worker;


        public CalendarFinishedTaskWorker(ICalendarSynchronizerCallback a_finishedTaskWorkerCallback, IATLog a_log)
        {
            m_logger = a_log;
            if (m_logger == null)
            {
                m_logger = Log.Office365CalendarSync;
            }

            m_finishedTaskWorkerCallback = a_finishedTaskWorkerCallback;
        }


        public void Start()
        {
            // Set before the thread starts, so that threadMain's loop does not exit at once.
            m_isRunning = true;
            // start finished task worker thread...
            m_worker = new System.Threading.Thread(threadMain);
            // A background thread does not keep the process alive.
            m_worker.IsBackground = true;
            m_worker.Start();
        }


        /// <summary>
        ///     stop queue ...
        /// </summary>
        public void Stop()
        {
            m_isRunning = false;


            // signal queue task...
            try
            {
                // This cuts the current wait short. The thread finishes that pass, handling one
                // queued task or sending one timeout notification, then leaves the loop, and tasks
                // still queued are not processed.
                m_evNextTask.Set();
            }
            catch
            {

            }

            try
            {
                if (m_worker.IsAlive)
                {
                    m_worker.Join(timeSpanWaitShutdown);
                }
            }
            catch (Exception)
            {

            }


            try
            {
                // Closed once the join returns or times out, whether or not the thread has ended.
                m_evNextTask.Close();
            }
            catch
            {

            }

        }


        public bool Add(ISyncTaskFinished a_mailboxTask)
        {
            return Add(a_mailboxTask, out _);
        }


        /// <summary>
        /// a_queueLen is 0 for a null task; otherwise it is the queue length right after
        /// enqueueing, with the new task counted.
        /// </summary>
        public bool Add(ISyncTaskFinished a_mailboxTask, out int a_queueLen)
        {
            a_queueLen = 0;
            if (a_mailboxTask == null)
            {
                return false;
            }

            try
            {
                lock (m_lock)
                {
                    // The event is set inside the same lock, so the wake-up always follows the
                    // enqueue.
                    m_queue.Enqueue(a_mailboxTask);

                    a_queueLen = m_queue.Count;

                    // signal queue task...                            
                    m_evNextTask.Set();
                }

                return true;
            }
            catch
            {

            }

            return false;
        }



        private void threadMain()
        {
            try
            {
                // waiting for next task...
                while (m_isRunning)
                {
                    try
                    {
                        executeNextTask();
                    }
                    catch (Exception e)
                    {
                        // log
                        Log.Office365CalendarSync.ERROR(e);
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                // ResetAbort cancels the abort, so the thread ends normally instead of rethrowing
                // at the end of the catch.
                System.Threading.Thread.ResetAbort();
                m_isRunning = false;
            }
        }


        private bool executeNextTask()
        {
            ISyncTaskFinished taskFinished = null;

            int numOfNextTasks = 0;

            try
            {
                // wait for next task...
                m_evNextTask.WaitOne(timeSpanWait); // max. 10 second wait...
            }
            catch (Exception e)
            {
                // log
                Logger.ERROR(e);
                return false;
            }


            // One task is taken per pass under the lock, and its callback runs outside the lock,
            // so Add is not blocked during FinishWork.
            lock (m_lock)
            {
                if (m_queue.Count > 0)
                {
                    taskFinished = m_queue.Dequeue();
                    numOfNextTasks = m_queue.Count;
                }
            }



            if (taskFinished == null)
            {
                // An empty queue after the wait, whether it came from a timeout or from Stop's
                // wake-up, leads to a timeout notification with a null argument.
                callNotifyTimeoutSafe(m_finishedTaskWorkerCallback, null);
            }
            else
            {
                callFinishWorkSafe(taskFinished);
            }


            // Because several Sets may have merged into one, signal again so the next pass starts
            // at once instead of waiting up to 10 seconds.
            if (numOfNextTasks > 0)
            {
                // signal next task...
                signalNextTask();
            }

            return true;
        }


        private bool signalNextTask()
        {
            try
            {
                return m_evNextTask.Set();
            }
            catch
            {
                return false;
            }
        }


        private bool callFinishWorkSafe(ISyncTaskFinished a_taskFinished)
        {
            var taskFinished = a_taskFinished;
            if (taskFinished == null)
            {
                return false;
            }

            try
            {
                // Exceptions are logged and swallowed, so one failing task does not stop the
                // worker thread.
                taskFinished.FinishWork(m_finishedTaskWorkerCallback);

                return true;
            }
            catch (Exception e)
            {
                Log.Office365CalendarSync.ERROR(e);
            }

            return false;
        }


        private bool callNotifyTimeoutSafe(ICalendarSynchronizerCallback a_synchronizerCallback, object a_arg)
        {
            ICalendarSynchronizerCallback worker = a_synchronizerCallback;
            if (worker == null)
            {
                return false;
            }

            try
            {
                worker.OnTimeoutNotification(a_arg);

                return true;
            }
            catch (Exception e)
            {
                Log.Office365CalendarSync.ERROR(e);
            }

            return false;
        }


        private IATLog Logger => m_logger ?? Log.Office365CalendarSync;

    }
}
