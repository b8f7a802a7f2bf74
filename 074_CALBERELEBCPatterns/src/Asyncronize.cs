using System;
using System.Threading;

namespace CALBEREL.EBCPatterns
{
    /// <summary>
    /// This class assures the execution of in_Built_xxx or in_SetvalueReadOnly_xxx port executions
    /// via a worker thread, giving back execution control to the control chart.
    /// </summary>
    /// <typeparam name="T">Type of message transmitted by the called port.</typeparam>
    public class Asyncronize<T>
    {
        /// <summary>
        /// A triggered out port of a control chart that shall asynchronously process another non-EBC system.
        /// </summary>
        public event Action<T> Out_Process;

        /// <summary>
        /// Notification referring to an exception having been thrown in the wrapped non-EBC system.
        /// </summary>
        public event Action<Exception> Out_Exception;

        /// <summary>
        /// This port assures the execution of a port in a work thread, giving back
        /// the execution control to the control chart.
        /// </summary>
        /// <param name="a_message">Specific type of port call.</param>
        public void In_Execute(T a_message)
        {
            try
            {
                // QueueUserWorkItem only queues the work and returns at once, so the caller gets
                // control back before Out_Process runs. The outer catch covers queuing only.
                // Anything thrown later by Out_Process is caught on the pool thread and passed
                // to Out_Exception when a handler is subscribed.
                ThreadPool.QueueUserWorkItem((x) =>
                {
                    try
                    {
                        var process = Out_Process;
                        if (process != null)
                            process(a_message);
                    }
                    catch (Exception e)
                    {
                        var report = Out_Exception;
                        if (report != null)
                            report(e);
                    }
                });
            }
            catch (Exception ex)
            {
                // Out_Exception is invoked without a null check, so a handler must be subscribed
                // before a queuing failure can be reported.
                Out_Exception(ex);
            }
        }
    }

    /// <summary>
    /// This class assures the execution of in_Built_xxx or in_SetvalueReadOnly_xxx port executions
    /// via a worker thread, giving back execution control to the control chart.
    /// </summary>
    public class Asyncronize
    {
        /// <summary>
        /// A triggered out port of a control chart that shall asynchronously process another non-EBC system.
        /// </summary>
        public event Action Out_Process;

        /// <summary>
        /// Notification referring to an exception having been thrown in the wrapped non-EBC system.
        /// </summary>
        public event Action<Exception> Out_Exception;

        /// <summary>
        /// This port assures the execution of a port in a work thread, giving back
        /// the execution control to the control chart.
        /// </summary>
        public void In_Execute()
        {
            try
            {
                // Out_Process is read when the pool thread runs the work item, not when it is
                // queued, so the subscribers at that later moment are the ones called. What it
                // throws there is passed to Out_Exception, as in Asyncronize<T>.
                ThreadPool.QueueUserWorkItem((x) =>
                {
                    try
                    {
                        Out_Process();
                    }
                    catch (Exception e)
                    {
                        Out_Exception?.Invoke(e);
                    }
                });
            }
            catch (Exception ex)
            {
                Out_Exception(ex);
            }
        }

        /// <summary>
        /// This port assures the execution of a port in a work thread, giving back
        /// the execution control to the control chart.
        /// </summary>
        /// <param name="a_msec_2_Wait">Gives back the controll to the control chart and
        /// perform Out_Process(_) after 'a_msec_2_Wait' msecs</param>
        public void In_Execute(int a_msec_2_Wait)
        {
            try
            {
                // The wait time travels as the work item's state object, which boxes the int.
                ThreadPool.QueueUserWorkItem((msec_2_Wait) =>
                {
                    // The boxed state is turned back into an int through ToString and int.Parse.
                    // The sleep blocks a pool thread for the whole delay. For example, 500 waits
                    // about half a second, 0 only yields, and a negative value other than -1 makes
                    // Thread.Sleep throw, which is passed to Out_Exception like a failure of
                    // Out_Process.
                    try
                    {
                        Thread.Sleep(int.Parse(msec_2_Wait.ToString()));
                        Out_Process();
                    }
                    catch (Exception e)
                    {
                        Out_Exception?.Invoke(e);
                    }
                }, a_msec_2_Wait);
            }
            catch (Exception ex)
            {
                Out_Exception(ex);
            }
        }
    }
}
