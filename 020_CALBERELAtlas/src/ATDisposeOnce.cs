/*
 * Wraps one disposal step (an IDisposable, an IATSmartDisposable or a callback that receives this
 * wrapper) so that it runs at most once, however many owners call Dispose. Dispose takes the
 * stored target with Interlocked.Exchange, leaving null behind, then runs it at once or posts it
 * to the given SynchronizationContext. Any exception from the step is caught and dropped.
 */
#pragma warning disable CS1591

using System;
using System.Threading;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// For interacting with legacy components, where there are semi-multiple owners.  This structure
    /// is idempotent with regards to the underlying IDisposable.  Importantly it keeps the underlying
    /// object alive if there are any references pointing to the "container".
    /// </summary>
    public sealed class ATDisposeOnce : IDisposable
    {
        /// <summary>
        /// Typed object so that one field and one atomic swap serve all three kinds of target; null
        /// means nothing is left to run.
        /// </summary>
        private object m_action;
        private SynchronizationContext m_context;

        public ATDisposeOnce(Action<ATDisposeOnce> a_action, SynchronizationContext a_actionContext = null)
        {
            this.m_action = a_action;
            this.m_context = a_actionContext;
        }  

        public ATDisposeOnce(IDisposable a_dispose, SynchronizationContext a_disposeContext = null)
        {
            this.m_action = a_dispose;
            this.m_context = a_disposeContext;
        }            

        public ATDisposeOnce(IATSmartDisposable a_dispose, SynchronizationContext a_disposeContext = null)
        {
            this.m_action = a_dispose;
            this.m_context = a_disposeContext;
        }            

        private void DoDispose(object a_action)
        {
            if (a_action == null)
                return;

            try
            {
                // IDisposable is tested first, so a target implementing both interfaces gets
                // Dispose and not SmartDispose.
                if (a_action is IDisposable)
                {
                    ((IDisposable)a_action).Dispose();
                    return;
                }

                if (a_action is IATSmartDisposable)
                {
                    ((IATSmartDisposable)a_action).SmartDispose();
                    return;
                }

                ((Action<ATDisposeOnce>)a_action)(this);
            }
            catch
            {
            }
        }

        public void Dispose()
        {
            object action = Interlocked.Exchange(ref m_action, null);
            if (action != null)
            {
                // With a context, the step runs wherever Post sends it and Dispose does not wait
                // for it to finish.
                if (m_context != null)
                    m_context.Post(delegate(object x) { DoDispose(action); }, null);
                else
                    DoDispose(action);
            }
        }
    }
}
