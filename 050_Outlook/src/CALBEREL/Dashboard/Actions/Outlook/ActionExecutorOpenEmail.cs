/*
 * Opens an Outlook mail window addressed to the action string, optionally filled from action data
 * entries. The two-argument Execute does the work: it starts Outlook through COM, creates a mail
 * item, applies any recognised data keys, shows the item, and releases both COM objects in finally
 * even if a step throws. The timeout overload throws instead.
 */
using System;
using System.Runtime.InteropServices;

using CALBEREL.DashboardLibrary;

using Microsoft.Office.Interop.Outlook;

namespace CALBEREL.Dashboard.Actions.Outlook
{
    public class ActionExecutorOpenEmail : IDashboardActionExecutor
    {
        /// <inheritdoc />
        public string ApplicationID => "MSOUTLOOK";

        /// <inheritdoc />
        public string ActionID => "OpenEMail";

        /// <inheritdoc />
        public void Execute( string actionString )
        {
            Execute( actionString, string.Empty );
        }

        /// <inheritdoc />
        public void Execute( string actionString, string data )
        {
            // Both locals start null so the finally block can release whichever objects were
            // created before a failure.
            Microsoft.Office.Interop.Outlook.Application objOL = null;

            _MailItem mailItem = null;

            try
            {
                objOL = (Microsoft.Office.Interop.Outlook.Application)Activator.CreateInstance( Marshal.GetTypeFromCLSID( new Guid( "0006F03A-0000-0000-C000-000000000046" ) ) );

                mailItem = (_MailItem)objOL.CreateItem( OlItemType.olMailItem );

                // This is only a default: an "XP.Data.To" entry below overwrites it.
                mailItem.To = actionString;

                ActionData data_control = new ActionData( data );

                if( data_control.Dict.TryGetValue( "XP.Data.HTMLBody" , out string htmlBody ) )
                {
                    mailItem.HTMLBody = htmlBody;
                }

                // Body is applied after HTMLBody, so when both keys exist the plain body is
                // written last.
                if( data_control.Dict.TryGetValue( "XP.Data.Body" , out string body ) )
                {
                    mailItem.Body = body;
                }

                if( data_control.Dict.TryGetValue( "XP.Data.Subject" , out string subject ) )
                {
                    mailItem.Subject = subject;
                }

                if( data_control.Dict.TryGetValue( "XP.Data.To" , out string to ) )
                {
                    mailItem.To = to;
                }

                // Passing false opens the window non-modally, so Execute returns without waiting
                // for the user.
                mailItem.Display( false );
            }
            finally
            {
                ComServices.ReleaseComObject(
                    mailItem,
                    objOL
                );
            }
        }

        /// <inheritdoc />
        public DashboardActionExecutorResult Execute( string actionString , string data , int timeoutInMilliseconds )
        {
            throw new NotImplementedException( "This IDashboardActionExecutor does not support this feature." );
        }
    }
}
