/*
 * Opens a new Outlook task window prefilled with body and subject from a JSON action string, as
 * the "MSOUTLOOK" application's "NewTask" action. The two-argument Execute parses the string,
 * creates an Outlook application object and a task item, fills it and shows it modally; the
 * one-argument form forwards with empty data. Exceptions after the argument check are logged, not
 * rethrown, and both COM objects are passed for release in the finally block.
 */
using CALBEREL.DashboardLibrary;
using System;

namespace CALBEREL.Dashboard.Actions.Outlook
{
    public class ActionExecutorNewTask : IDashboardActionExecutor
    {
        public string ApplicationID { get { return "MSOUTLOOK"; } }
        public string ActionID { get { return "NewTask"; } }

        public void Execute(string actionString)
        {
            this.Execute(actionString, string.Empty);
        }

        public void Execute(string actionString, string data)
        {
            if (string.IsNullOrEmpty(actionString))
                throw new ArgumentNullException("ActionString is null or empty");

            Microsoft.Office.Interop.Outlook.Application outlookApp = null;

            Microsoft.Office.Interop.Outlook._TaskItem task = null;
            try
            {
                JsonParser jsonParser = new JsonParser(actionString);

                outlookApp = new Microsoft.Office.Interop.Outlook.Application();

                task = (Microsoft.Office.Interop.Outlook._TaskItem)outlookApp.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olTaskItem);
                task.Body = jsonParser.GetValue("body");
                task.Subject = jsonParser.GetValue("subject");
                task.Display(true);
            }
            catch (Exception ex)
            {
                CALBEREL.Dashboard.Log.Common.ERROR(ex);
            }
            finally
            {
                ComServices.ReleaseComObject(new object[] { task, outlookApp });
            }
        }

        /// <summary>
        /// The timed overload that returns a result is not supported by this executor and always
        /// throws.
        /// </summary>
        public DashboardActionExecutorResult Execute(string actionString, string data, int timeoutInMilliseconds)
        {
            throw new NotImplementedException("This IDashboardActionExecutor does not support this feature.");
        }
    }
}
