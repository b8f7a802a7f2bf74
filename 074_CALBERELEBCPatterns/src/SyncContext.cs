using System;
using System.Threading;

namespace CALBEREL.EBCPatterns
{
    /// <summary>
    /// This class assures the execution of out ports in the Sync context that had been constructed
    /// at creation time of a SyncContext instance.
    /// </summary>
    /// <typeparam name="T">Type oof message to transmit.</typeparam>
    public class SyncContext<T>
    {
        /// <summary>
        /// The context is captured once, on the thread that constructs the instance. On pool or
        /// console threads it is usually null, and then no marshalling happens.
        /// </summary>
        private readonly SynchronizationContext context = SynchronizationContext.Current;

        /// <summary>
        /// A port that will assure the execution of Out_Msg in the same synchronisation context than in_Msg 
        /// was called, see concrete implementation of port in_Msg(_) way below.
        /// </summary>
        public event Action<T> Out_Msg;

        /// <summary>
        /// This port assures the execution of Out_Msg(a_msg) in the same synchronisation context than it
        /// was called.
        /// </summary>
        /// <param name="a_msg"></param>
        public void In_Msg(T a_msg)
        {
            if (context != null)
            {
                // Send is synchronous: the caller blocks until Out_Msg has run on the captured
                // context.
                context.Send((x) => { Out_Msg(a_msg); }, null);
            }
            else
            {
                // With no captured context, Out_Msg runs directly on the caller's thread. In both
                // branches Out_Msg needs a subscriber, because it is invoked without a null check.
                Out_Msg(a_msg);
            }
        }
    }
}
