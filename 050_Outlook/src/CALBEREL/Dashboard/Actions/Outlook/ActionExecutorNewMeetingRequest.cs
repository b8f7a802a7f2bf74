/*
 * Opens a new Outlook appointment window prefilled from a JSON action string, serving the
 * "MSOUTLOOK" application's "NewMeetingRequest" action. The two-argument Execute parses the
 * string, starts an Outlook application object, creates an appointment item, sets body, subject
 * and an optional recipient, then shows it. Exceptions after the argument check are logged instead
 * of thrown, and the finally block passes every COM object it created for release.
 */
using CALBEREL.DashboardLibrary;
using System;

namespace CALBEREL.Dashboard.Actions.Outlook
{
    public class ActionExecutorNewMeetingRequest : IDashboardActionExecutor
    {
        public string ApplicationID { get { return "MSOUTLOOK"; } }
        public string ActionID { get { return "NewMeetingRequest"; } }

        public void Execute(string actionString)
        {
            this.Execute(actionString, string.Empty);
        }

        public void Execute(string actionString, string data)
        {
            if (string.IsNullOrEmpty(actionString))
                throw new ArgumentNullException("ActionString is null or empty");

            Microsoft.Office.Interop.Outlook.Application outlookApp = null;

            Microsoft.Office.Interop.Outlook._AppointmentItem meetingRequest = null;
            // Declared outside the try so the finally block can release it; it stays null when no
            // recipient is given.
            Microsoft.Office.Interop.Outlook.Recipient recipient = null;
            try
            {
                JsonParser jsonParser = new JsonParser(actionString);

                outlookApp = new Microsoft.Office.Interop.Outlook.Application();
                
                meetingRequest = (Microsoft.Office.Interop.Outlook._AppointmentItem)outlookApp.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olAppointmentItem);
                meetingRequest.Body = jsonParser.GetValue("body");
                meetingRequest.Subject = jsonParser.GetValue("subject");

                string recipientAddress = jsonParser.GetValue("recipient");

                if (!string.IsNullOrEmpty(recipientAddress))
                {
                    recipient = meetingRequest.Recipients.Add(recipientAddress);
                }

                // Passing true shows the item modally, so Execute returns, and the objects are
                // released, only after the user closes the window.
                meetingRequest.Display(true);
            }
            catch (Exception ex)
            {
                CALBEREL.Dashboard.Log.Common.ERROR(ex);
            }
            finally
            {
                ComServices.ReleaseComObject(new object[] { recipient, meetingRequest, outlookApp });
            }
        }

        public DashboardActionExecutorResult Execute(string actionString, string data, int timeoutInMilliseconds)
        {
            throw new NotImplementedException("This IDashboardActionExecutor does not support this feature.");
        }
    }
}
