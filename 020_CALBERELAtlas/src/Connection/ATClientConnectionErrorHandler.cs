/*
 * Restarts the client connection after a remote method call fails with a timeout. CheckException
 * filters out every exception except TimeoutException, and any method marked to suppress resets,
 * then logs the failure and queues the restart on a background task. DoResetConnection uses a
 * volatile flag checked before and inside a lock, so only one restart starts until
 * ResetInitiatedFlag clears the flag. When the previous restart was queued less than 30 seconds
 * earlier, TimeBetweenReset is passed to RestartAsync; otherwise null is passed.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Connection
{
    internal class ATClientConnectionErrorHandler : IATClientConnectionErrorHandler
    {
        private static readonly TimeSpan TimeBetweenReset = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Set when a restart is queued and cleared only by ResetInitiatedFlag. It is volatile so
        /// the unlocked first check in DoResetConnection sees writes made by other threads.
        /// </summary>
        private volatile bool m_connectionResetInitiated;
        private readonly ATClientConnector m_clientConnector;
        private readonly object m_sync = new object();
        private DateTime m_lastConnectionReset;
        
        public ATClientConnectionErrorHandler(ATClientConnector a_clientConnector)
        {
            // Starting at MinValue puts the first reset outside the 30-second window, so the first
            // restart always gets null.
            m_lastConnectionReset = DateTime.MinValue;
            m_clientConnector = a_clientConnector;
        }

        public void CheckException(Exception a_exception, System.Runtime.Remoting.Messaging.IMethodCallMessage a_methodCall)
        {
            if (IsExceptionRelevant(a_exception) && IsMethodRelevant(a_methodCall))
            {
                AtlasCltLog.Connection.WARNING("Reconnect caused by the following method: {0} following exception occured: {1} ", new object[] { a_methodCall.MethodName, a_exception });
                ResetConnection(a_exception);
            }
        }

        /// <summary>
        /// Until this runs, DoResetConnection returns early for every later timeout, so no second
        /// restart can start.
        /// </summary>
        public void ResetInitiatedFlag()
        {
            m_connectionResetInitiated = false;
        }


        private bool IsExceptionRelevant(Exception a_exception)
        {
            // The `is` test also accepts subclasses of TimeoutException. Every other exception
            // type is ignored.
            if (a_exception is TimeoutException)
            {
                return true;
            }

            return false;
        }

        private bool IsMethodRelevant(System.Runtime.Remoting.Messaging.IMethodCallMessage a_methodCall)
        {
            // Defaults to true. A method without the attribute, a MethodBase that is not a
            // MethodInfo, or any reflection exception all count as relevant. Only an attribute
            // with SuppressConnectionResetOnError set returns false.
            bool isRelevant = true;
            try
            {
                var methodInfo = a_methodCall.MethodBase as MethodInfo;
                var configAttribute = methodInfo?.GetCustomAttributes(typeof(ATClientConnectionErrorHandlerConfigAttribute)).FirstOrDefault() as ATClientConnectionErrorHandlerConfigAttribute;
                if (configAttribute != null && configAttribute.SuppressConnectionResetOnError)
                {
                    isRelevant = false;
                }
            }
            catch (Exception )
            {
                
            }

            return isRelevant;
        }

        private void ResetConnection(Exception a_ex)
        {
            try
            {
                AtlasCltLog.Connection.TRACE("Reset connection caused by the following exception: {0}", new object[] { a_ex }, ATLogEventType.Auto);
                // Returns at once. The reset runs on a thread-pool task and its exceptions are
                // swallowed, so the caller's own error path is unaffected.
                Task t = Task.Run(() =>
                {
                    try
                    {
                        DoResetConnection(a_ex);
                    }
                    catch
                    {
                    }
                });
            }
            catch
            {
            }
        }

        private void DoResetConnection(Exception a_ex)
        {
            if (m_connectionResetInitiated)
            {
                return;
            }

            lock (m_sync)
            {
                // Two threads can both pass the unlocked check above; this second check inside the
                // lock lets only the first one through.
                if (m_connectionResetInitiated)
                {
                    return;
                }


                m_connectionResetInitiated = true;

                // Example: the last reset was at 10:00:00 and a timeout arrives at 10:00:20. Since
                // 10:00:30 > 10:00:20, TimeBetweenReset is passed. At 10:00:40 the else branch
                // passes null.
                if (m_lastConnectionReset.Add(TimeBetweenReset) > DateTime.UtcNow)
                {
                    Task.Run(() =>
                    {
                        ATCSServices.Forget(m_clientConnector.RestartAsync(a_ex.Message, TimeBetweenReset));
                    });
                }
                else
                {
                    Task.Run(() =>
                    {
                       ATCSServices.Forget(m_clientConnector.RestartAsync(a_ex.Message, null));
                    });
                }

                // Records when the restart was queued, not when it finished, because RestartAsync
                // is started on its own task and not awaited.
                m_lastConnectionReset = DateTime.UtcNow;
            }
        }
    }
}
