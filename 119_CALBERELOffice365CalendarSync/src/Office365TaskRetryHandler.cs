/*
 * Runs a CalendarTaskBase once and keeps retry state on the task: Attempts counts consecutive
 * tries and RetryNotBefore holds the earliest next try, while the out flag tells the caller
 * whether to queue the task again. Graph ServiceExceptions are classified by HTTP status as
 * retryable or not, and retryable ones get their wait from the Retry-After header or from the
 * task's default interval. Once the attempt limit is passed, the task is not run and its counter
 * is reset.
 */
using CALBEREL.Office365.CalendarSync.Tasks;
using Microsoft.Graph;
using System;
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Graph;

namespace CALBEREL.Office365.CalendarSync
{
    internal static class Office365TaskRetryHandler
    {
        /// <summary>
        /// Starting from Attempts 0, calls one to six run the task and leave the counter at 1 to 6.
        /// A seventh call sees 6 &gt; 5, logs, resets to 0 and returns without requeue.
        /// </summary>
        internal static void CallWithRetry(CalendarTaskBase a_office365Task, IGraphServiceClientFactory a_serviceClientFactory, out bool a_isRequeueNecessary)
        {
            a_isRequeueNecessary = false;

            if (MaxRetriesReached(a_office365Task) == false)
            {
                // A task that is not yet due is requeued without running and without using up an
                // attempt.
                if (a_office365Task.RetryNotBefore > DateTime.UtcNow)
                {
                    a_isRequeueNecessary = true;
                    return;
                }
                try
                {
                    a_office365Task.Attempts++;
                    a_office365Task.Execute(a_serviceClientFactory, null, null);
                    a_office365Task.Attempts = 0; // success!!
                    // new DateTime() is DateTime.MinValue, so the next due check always passes.
                    a_office365Task.RetryNotBefore = new DateTime();
                }
                catch (OperationCanceledException ex)
                {
                    Log.Office365CalendarSync.WARNING(ResX.Ids_Err_Office365TaskRetryHandler_OperationCanceled(a_office365Task.TaskType.ToString(), Environment.NewLine, ex));
                }
                catch (AggregateException aex)
                {
                    Log.Office365CalendarSync.WARNING(aex);

                    // Each ServiceException overwrites the flag, so the last one in
                    // InnerExceptions decides; other inner exception types leave it unchanged.
                    foreach (var ex in aex.InnerExceptions)
                    {
                        var serviceException = ex as ServiceException;
                        if (serviceException != null)
                        {
                            a_isRequeueNecessary = IsRequeueNecessary(a_office365Task, serviceException);
                        }
                    }
                }
                catch (ServiceException se)
                {
                    // The assignment sets the out flag, and the warning is logged only when no
                    // requeue follows.
                    if (!(a_isRequeueNecessary = IsRequeueNecessary(a_office365Task, se)))
                    {
                        Log.Office365CalendarSync.WARNING(se);
                    }
                }
                catch (Exception ex2)
                {
                    Log.Office365CalendarSync.WARNING(ex2);
                }
            }
            else
            {
                Log.Office365CalendarSync.TRACE(
                    () => { return ResX.Ids_Log_Office365TaskRetryHandler_MaxRetriesReached(a_office365Task.TaskType.ToString()); },
                    a_level: ATLogLevel.Information);
                a_office365Task.Attempts = 0; // no retry!! (reset inidcator)
            }
        }

        /// <summary>
        /// Retry-After 30 sets RetryNotBefore to now plus 30 s; a wait of 0 (no header, an
        /// unparsable value or a literal "0") uses DefaultIntervallBetweenRetries seconds instead.
        /// A non-retryable error resets Attempts to 0.
        /// </summary>
        private static bool IsRequeueNecessary(CalendarTaskBase a_office365Task, ServiceException a_serviceException)
        {
            int retryAfterWaitTime;
            if (IsRetryNecessary(a_office365Task, a_serviceException, out retryAfterWaitTime))
            {
                Log.Office365CalendarSync.TRACE(
                    () => { return ResX.Ids_Log_Office365TaskRetryHandler_RetryPossible(a_office365Task.TaskType.ToString()); },
                    a_level: ATLogLevel.Information);
                DateTime now = DateTime.UtcNow;
                if (retryAfterWaitTime == 0)
                    a_office365Task.RetryNotBefore = now.AddSeconds(a_office365Task.DefaultIntervallBetweenRetries);
                else
                    a_office365Task.RetryNotBefore = now.AddSeconds(retryAfterWaitTime);
                return true;
            }

            Log.Office365CalendarSync.TRACE(
                    () => { return ResX.Ids_Log_Office365TaskRetryHandler_RetryNotPossible(a_office365Task.TaskType.ToString(), a_serviceException.StatusCode); },
                    a_level: ATLogLevel.Information);
            a_office365Task.Attempts = 0; // no retry!! (reset inidcator)
            return false;
        }

        private static bool IsRetryNecessary(CalendarTaskBase a_office365Task, ServiceException a_serviceException, out int a_retryAfterWaitTime)
        {
            a_retryAfterWaitTime = 0;
            // Status 0 means the exception carries no HTTP status, so the decision falls to the
            // Graph error code.
            switch ((int)(a_serviceException.StatusCode))
            {
                case 0:
                    if (a_serviceException.IsMatch(GraphErrorCode.GeneralException.ToString()) ||
                        a_serviceException.IsMatch(GraphErrorCode.ServiceNotAvailable.ToString()))
                        return true;
                    return false;
                case 400:
                    return true;
                case 408: // timeout (RequestTimeout)
                    return true;
                // Only the integer-seconds form of Retry-After parses; other forms fail
                // int.TryParse and still allow a retry with wait 0. The header name match is
                // case-sensitive.
                case 429: // too many requests so do a retry after wait
                    // https://developer.microsoft.com/en-us/graph/blogs/handling-throttling-errors-in-the-microsoft-graph-net-client-sdk/
                    foreach (var header in a_serviceException.ResponseHeaders)
                    {
                        // header contains a pair of header name and values enumerable
                        if (header.Key == "Retry-After")
                        {
                            foreach (string svalue in header.Value)
                            {
                                if (int.TryParse(svalue, out a_retryAfterWaitTime))
                                {
                                    return true; // success
                                }
                            }
                        }
                    }
                    return true; // could not parse but allow retry anyway!      
                case 500: // Internal (ServerError)
                    return true;
                case 502: // Bad gateway (BadGateway)
                    return true;
                case 504: // Gateway timeout (GatewayTimeout)
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Strictly greater, so with Attempts at exactly 5 one more execution is still allowed.
        /// </summary>
        internal static bool MaxRetriesReached(CalendarTaskBase a_office365Task)
        {
            return (a_office365Task.Attempts > 5);
        }
    }
}
