/*
 * Turns an action string into a numeric action id and a data text, then passes both to a COM
 * object created by ProgID, which is initialized, notified and cleared in that order. A parse
 * failure is logged and ends the call before any COM object exists. Any exception is logged rather
 * than rethrown, and the finally block releases the COM object on every path.
 */
using System;
using CALBEREL.Dashboard;
using CALBEREL.DashboardLibrary;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Dashboard.Actions.Bridge
{
    using static CALBEREL.Dashboard.Log;
    public class ActionExecutorBridge : IDashboardActionExecutor
    {
        public string ApplicationID { get { return "BRIDGE"; } }
        public string ActionID { get { return "RUN"; } }

        public void Execute(string actionString)
        {
            // Forwards with an empty data argument, so both overloads take the same path.
            Execute(actionString, string.Empty);
        }

        public void Execute(string actionString, string data)
        {
            // Declared before the try so the finally block can reach it. The dynamic type lets the
            // late-bound Init, Notify and Clear calls compile without a COM interface type.
            dynamic sender = null;

            try
            {
                ATOperationResult<ActionString> operationResult = ActionString.Parse(actionString);
                // A parse failure logs the collected messages and returns, so no COM object is
                // created.
                if (operationResult.Failed)
                {
                    Common.ERROR(operationResult.GetConcatenatedMessages, ATLogLevel.Error);
                    return;
                }

                sender = Activator.CreateInstance(Type.GetTypeFromProgID("CALBERELAppBridge.MailslotSender"));
                Common.INFO("COM Object 'NavBridgeSend.MailslotSender' created successfully.");
                // Init runs before Notify.
                sender.Init();
                Common.INFO("Invoke 'NavBridgeSend.MailslotSender' with ActionId: '{0}' and Data: '{1}'", operationResult.Data.ActionId, operationResult.Data.Data);
                sender.Notify(operationResult.Data.ActionId, operationResult.Data.Data);
                Common.INFO("COM Object 'NavBridgeSend.MailslotSender' notified with ActionId '{0}' and Data '{1}'", operationResult.Data.ActionId, operationResult.Data.Data);
            }
            catch (Exception exception)
            {
                Common.ERROR(exception);
            }
            finally
            {
                if (sender != null)
                {
                    sender.Clear();
                }
                ComServices.ReleaseComObject(sender);
            }
        }

        public DashboardActionExecutorResult Execute(string actionString, string data, int timeoutInMilliseconds)
        {
            throw new NotImplementedException("This IDashboardActionExecutor does not support this feature.");
        }
    }
}
