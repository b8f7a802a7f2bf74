/*
 * Runs delegates in the background on a private ATThreadPool, through one shared static worker
 * routine that receives each request as a TargetInfo. The Fire methods package the delegates, the
 * arguments and an optional callback, post them to the pool and return the pool's answer. The
 * worker invokes the targets in order and reports each result or exception to the callback. Clear
 * stops the pool and waits for it, dropping any exception.
 */
using System;


namespace CALBEREL.Atlas
{
    public class ATAsyncLowPrioEvent
    {
        /// <summary>
        /// Process-wide instance, created with 2 and 4 as the initial and maximum thread counts
        /// passed to ATThreadPool.
        /// </summary>
        public static readonly ATAsyncLowPrioEvent Global = new ATAsyncLowPrioEvent(2, 4);

        private static ATWorkRequestDelegate m_ThreadPoolProc = new ATWorkRequestDelegate(ThreadPoolProc);

        private ATThreadPool m_pool;

        /// <summary>
        /// One posted request: the delegates to call, one argument array shared by all of them, and
        /// the callback, which is null for fire-and-forget posts.
        /// </summary>
        private class TargetInfo
        {
            internal readonly Delegate[] Targets;
            internal readonly object[] Args;
            internal readonly IATAsyncLowPrioEventCallback Callback;
            internal TargetInfo(Delegate d, object[] args, IATAsyncLowPrioEventCallback callback)
            {
                Targets = new Delegate[] { d };
                Args = args;
                Callback = callback;
            }
            internal TargetInfo(Delegate[] d, object[] args, IATAsyncLowPrioEventCallback callback)
            {
                Targets = d;
                Args = args;
                Callback = callback;
            }
        }



        public ATAsyncLowPrioEvent()
        {
            m_pool = new ATThreadPool(1, 1, "ATAsyncLowPrioEvent");
            m_pool.Start();
        }



        public ATAsyncLowPrioEvent(int a_initialThreadCount, int a_maxThreadCount)
        {
            m_pool = new ATThreadPool(a_initialThreadCount, a_maxThreadCount, "ATAsyncLowPrioEvent");
            m_pool.NewThreadTrigger = 1000;
            m_pool.Start();
        }


        public void Clear()
        {
            try
            {
                m_pool.StopAndWait();
            }
            catch
            { }
        }


        public bool FireAndForget(Delegate a_delegate, params object[] a_args)
        {
            return m_pool.PostRequest(m_ThreadPoolProc, new TargetInfo(a_delegate, a_args, null));
        }


        public bool FireAndForget(Delegate[] a_delegates, params object[] a_args)
        {
            return m_pool.PostRequest(m_ThreadPoolProc, new TargetInfo(a_delegates, a_args, null));
        }


        public bool FireAndCallback(IATAsyncLowPrioEventCallback a_callback, Delegate a_delegate, params object[] a_args)
        {
            return m_pool.PostRequest(m_ThreadPoolProc, new TargetInfo(a_delegate, a_args, a_callback));
        }

        public bool FireAndCallback(IATAsyncLowPrioEventCallback a_callback, Delegate[] a_delegates, params object[] a_args)
        {
            return m_pool.PostRequest(m_ThreadPoolProc, new TargetInfo(a_delegates, a_args, a_callback));
        }


        /// <summary>
        /// Each target gets the same argument array through DynamicInvoke, and a failure in one
        /// target is reported before the loop moves on to the next. An exception thrown by
        /// OnEventFinished lands in the same catch and is reported as an error for that delegate.
        /// Anything else, such as an exception from OnEventError, is dropped by the outer catch.
        /// </summary>
        private static void ThreadPoolProc(object state, DateTime requestEnqueueTime)
        {
            try
            {
                TargetInfo ti = (TargetInfo)state;

                foreach (Delegate a_dele in ti.Targets)
                {
                    try
                    {
                        object o = a_dele.DynamicInvoke(ti.Args);

                        if (ti.Callback != null)
                        {
                            ti.Callback.OnEventFinished(a_dele, o);
                        }

                    }
                    catch (Exception ex)
                    {
                        if (ti.Callback != null)
                        {
                            ti.Callback.OnEventError(a_dele, ex);
                        }
                    }

                }
            }
            catch
            { }
        }

    }
}
