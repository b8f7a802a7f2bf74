/*
 * Gives page script a COM-visible bridge into the dashboard client. Each call either forwards to
 * the IWindowExternalSupport controller passed in at construction, writes to the common log, or
 * runs a dashboard action. Search results arrive as JSON and become a found or not-found event.
 * Actions are looked up by application and action ID, run on a worker task with a timeout, and
 * report back by invoking script handler objects. If the timed run itself throws, the action is
 * run again without a timeout.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using System.Collections.Generic;
using CALBEREL.Dashboard.Actions;
using CALBEREL.DashboardLibrary;
using System.Threading.Tasks;

namespace CALBEREL.Dashboard.Client
{
    /// <summary>
    /// ComVisible lets COM clients, such as script in a hosted page, see and call the public
    /// methods. The FullTrust demand requires every caller on the stack to hold full trust before
    /// any member runs.
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    [ComVisibleAttribute(true)]
    public class WindowExternal
    {
        /// <summary>
        /// Every notification except logging goes through this controller. No method checks it for
        /// null.
        /// </summary>
        private IWindowExternalSupport _ctrl;   

        public WindowExternal(IWindowExternalSupport ctrl)
        {
            _ctrl = ctrl;
        }

        /// <summary>
        /// Exactly one of OnFound or OnNotFound fires per call, including when parsing fails, so
        /// the controller always gets an outcome.
        /// </summary>
        public void SearchCompleted(string json)
        {
            try
            {
                List<DashboardContact> contacts = JsonConvert.DeserializeObject<List<DashboardContact>>(json);
                // Both the JSON literal "null" and an empty array such as "[]" parse without
                // error, but each is treated as no match.
                if (contacts != null && contacts.Count > 0)
                {
                    // The first FoundEventArgs argument is passed as null here.
                    _ctrl.OnFound(new FoundEventArgs(null, contacts));
                }
                else
                {
                    _ctrl.OnNotFound(EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                // The raw JSON is logged so the input that failed to parse can be inspected.
                Log.Common.ERROR(string.Format("Error in WindowExternal.SearchCompleted: {0} with json: {1}", e.Message, json));
                Log.Common.TRACE(e);
                _ctrl.OnNotFound(EventArgs.Empty);
            }
        }

        public void LogDebugInfo(string msg, int status)
        {
            // The status maps to a suffix: 1 adds " (success)", 0 adds " (failed)", and any other
            // value, such as -1, logs the message unchanged.
            Log.Common.INFO(msg + (status == 1 ? " (success)" : (status == 0 ? " (failed)" : "")));
        }

        public void PreventClose()
        {
            _ctrl.OnPreventClose(EventArgs.Empty);
        }

        public string ClientMessage(string message)
        {
            // The controller's return string goes straight back to the script caller, so this is
            // the only synchronous two-way channel.
            return _ctrl.OnClientMessageReceived(new ClientMessageReceivedEventArgs(message));
        }

        /// <summary>
        /// Script calls return at once because this is async void, so results reach the page only
        /// through the two handlers. An exception raised while the action runs starts the
        /// fallback run, so the action may run twice.
        /// </summary>
        public async void ExecAction(string applicationID, string actionID, string param, string data, object successHanlder, object errorHandler, int timeout)
        {
            ActionFactory actionFactory = new ActionFactory();
            // An unknown application or action ID yields null. In that case only an error is
            // logged and neither handler is called.
            IDashboardActionExecutor actionExecutor = actionFactory.GetActionExecutor(applicationID, actionID);

            if (actionExecutor != null)
            {
                // These flags decide whether the fallback runs. It runs only when an exception
                // surfaces before actionExecuted is set, meaning Execute itself threw or the task
                // faulted.
                bool isInvokeWithoutTimeout = false;
                bool actionExecuted = false;
                Exception invokeWithTimeoutException = null;
                try
                {
                    Task<DashboardActionExecutorResult> task = Task.Factory.StartNew<DashboardActionExecutorResult>(() => 
                    {
                        Log.Common.INFO(string.Format("Starting action APPLICATIONID: {0}, ACTIONID: {1}, PARAM: {2}, DATA: {3} ", applicationID, actionID, param, data));
                        return actionExecutor.Execute(param, data, (int)timeout);
                    });
                    // Awaiting a faulted task rethrows the executor's exception here, which skips
                    // actionExecuted = true and sends control to the catch.
                    await task;
                    actionExecuted = true;

                    // After the await the task has finished, so the state Execute reported chooses
                    // the branch: Success goes to the success handler, Timeout to the timeout
                    // message, and any other state to the error handler.
                    if (task.IsCompleted && (DashboardActionExecutorResult.StateKind)task.Result.State == DashboardActionExecutorResult.StateKind.Success)
                    {
                        if (successHanlder != null)
                        {
                            // Handlers are called through dynamic binding, so any callable object
                            // the script passed works. If a handler throws, actionExecuted is
                            // already true, so the exception is only traced and the fallback does
                            // not run.
                            dynamic c = (dynamic)successHanlder;
                            c((dynamic)task.Result.Response);
                        }
                        Log.Common.INFO(string.Format("Successfully executed  APPLICATIONID: {0}, ACTIONID: {1}", applicationID, actionID));
                    }
                    else if (!task.IsCompleted || (DashboardActionExecutorResult.StateKind)task.Result.State == DashboardActionExecutorResult.StateKind.Timeout)
                    {
                        if (errorHandler != null)
                        {
                            dynamic c = (dynamic)errorHandler;
                            // The timeout text includes the configured milliseconds and the
                            // executor's response. For example, timeout 5000 produces "Timeout
                            // exceeded! (5000ms)" followed by the response on a new line.
                            c(string.Format("Timeout exceeded! ({0}ms)\n{1}", timeout, task.Result.Response));
                        }
                        Log.Common.ERROR(string.Format("Timeout for APPLICATIONID: {0}, ACTIONID: {1}", applicationID, actionID));
                    }
                    else
                    {
                        if (errorHandler != null)
                        {
                            dynamic c = (dynamic)errorHandler;
                            c((dynamic)task.Result.Response);
                        }  
                        Log.Common.ERROR(string.Format("Error executing APPLICATIONID: {0}, ACTIONID: {1}, ERROR: {2}", applicationID, actionID, task.Result.Response)); 
                    }
                }
                catch (Exception invokeWithoutTimeoutException)
                {
                    // The caught exception is kept so the fallback log line can quote its message.
                    invokeWithTimeoutException = invokeWithoutTimeoutException;
                    isInvokeWithoutTimeout = !actionExecuted;
                    if (actionExecuted) Log.Common.TRACE(invokeWithoutTimeoutException);
                }

                //fallback invoke
                if (isInvokeWithoutTimeout)
                {
                    try
                    {
                        Log.Common.ERROR(string.Format("Error executing APPLICATIONID: {0}, ACTIONID: {1}, ERROR: {2}, retry with Execute without return value and timeout", applicationID, actionID, invokeWithTimeoutException.Message));
                        Task task = Task.Factory.StartNew(() => 
                        {
                            Log.Common.INFO(string.Format("Starting action APPLICATIONID: {0}, ACTIONID: {1}, PARAM: {2}, DATA: {3} ", applicationID, actionID, param, data));
                            // This overload takes no timeout and returns nothing, so success can
                            // only be judged by the task finishing without an exception.
                            actionExecutor.Execute(param, data);
                        });
                        await task;

                        if (task.IsCompleted)
                        {
                            if (successHanlder != null)
                            {
                                dynamic c = (dynamic)successHanlder;
                                // With no response to pass on, the success handler gets an empty
                                // string.
                                c("");
                            }
                            Log.Common.INFO(string.Format("Successfully executed  APPLICATIONID: {0}, ACTIONID: {1}", applicationID, actionID));
                        }
                        else if (!task.IsCompleted)
                        {
                            if (errorHandler != null)
                            {
                                dynamic c = (dynamic)errorHandler;
                                c(string.Format("Timeout exceeded! ({0}ms)", timeout));
                            }
                            Log.Common.ERROR(string.Format("Timeout for APPLICATIONID: {0}, ACTIONID: {1}", applicationID, actionID));
                        }
                        else
                        {
                            if (errorHandler != null)
                            {
                                dynamic c = (dynamic)errorHandler;
                                c("error occurred");
                            }
                            Log.Common.ERROR(string.Format("Error executing APPLICATIONID: {0}, ACTIONID: {1}", applicationID, actionID));
                        }
                    }
                    catch (Exception invokeWithoutTimeoutException)
                    {
                        // If the fallback throws as well, the error is only logged and neither
                        // handler is called, so the script receives no result.
                        Log.Common.ERROR(string.Format("Error executing APPLICATIONID: {0}, ACTIONID: {1}, ERROR: {2}", applicationID, actionID, invokeWithoutTimeoutException.Message));
                        Log.Common.TRACE(invokeWithoutTimeoutException);
                    }
                 }
            }
            else
            {
                Log.Common.ERROR(string.Format("No action found for APPLICATIONID: {0}, ACTIONID: {1}", applicationID, actionID));
            }
        }
        
        public void OnSizeChanged()
        {
            // The controller receives null rather than EventArgs.Empty.
            _ctrl.OnSizeChanged(null);
        }
    }
}
