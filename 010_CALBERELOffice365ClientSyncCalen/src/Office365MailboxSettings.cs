/*
 * Fetches the signed-in Office 365 user through a Graph client and moves its mail address into a
 * GraphUser. GetMailboxUserAndSetMailIfValid chains the fetch and SetMailIfValid, returning the
 * address only when both succeed. The other helpers show the user in a message box, build a new
 * GraphUser from one, or test whether an address is the me account.
 */
using System.Windows.Forms;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Office365;
using Microsoft.Graph;

namespace CALBEREL.Office365.ClientSync.Calendar
{
    public class Office365MailboxSettings
    {
        static public bool ShowMailboxUser(GraphServiceClient a_serviceClient, IATLog a_log)
        {
            var logger = a_log.Verify();

            // A null result returns false and shows no message box.
            var office365Mailbox = Office365Mailbox.GetMeUser(a_serviceClient, 20, logger);

            if (office365Mailbox == null)
            {
                return false;
            }
            MessageBox.Show(office365Mailbox.ToDisplayString());
            return true;
        }

        static public Office365User? GetMailboxUser(GraphServiceClient a_serviceClient, IATLog a_log)
        {
            var logger = a_log.Verify();

            var office365Mailbox = Office365Mailbox.GetMeUser(a_serviceClient, 20, logger);
            if (office365Mailbox == null)
            {
                // Logged, but the null is still returned to the caller.
                logger.WARNING("Unable to retrieve current user. Are you logged in already?");
            }
            return office365Mailbox;
        }


        /// <summary>
        /// Copies only Mail into a new GraphUser built with true; a null user gives null.
        /// </summary>
        static public GraphUser? Convert(Office365User? a_office365User, bool a_isMe = true)
        {
            if (a_office365User == null)
            {
                return null;
            }

            var graphUser = new GraphUser(true) { Mail = a_office365User.Mail };

            return graphUser;
        }

        /// <summary>
        /// The GraphUser changes only when both objects exist and the mail is not blank; a blank
        /// mail is logged, but null inputs are not.
        /// </summary>
        static public bool SetMailIfValid(GraphUser? a_graphUser, Office365User? a_office365User, IATLog? a_log = null)
        {
            var logger = a_log.Verify();

            if (a_graphUser == null)
            {
                return false;
            }
            if (a_office365User == null)
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(a_office365User.Mail))
            {
                logger.WARNING("Unable to retrieve email of logged in user.");
                return false;
            }
            a_graphUser.Mail = a_office365User.Mail;

            return true;
        }

        static public (bool res, string? email) GetMailboxUserAndSetMailIfValid(GraphServiceClient a_serviceClient, GraphUser? a_graphUser, IATLog a_log)
        {
            // These guards run before the logger is verified, so null inputs return (false, null)
            // without logging.
            if (a_serviceClient == null)
            {
                return (false, null);
            }
            if (a_graphUser == null)
            {
                return (false, null);
            }

            var logger = a_log.Verify();

            try
            {
                var office365Mailbox = GetMailboxUser(a_serviceClient, logger);
                if (office365Mailbox == null)
                {
                    logger.WARNING("Unable to retrieve logged in user's mailbox data. Cannot procede...");
                    return (false, null);
                }

                if (!SetMailIfValid(a_graphUser, office365Mailbox, logger))
                {
                    return (false, null);
                }

                // Mail was just checked as non-blank by SetMailIfValid.
                return (true, office365Mailbox.Mail);

            }
            catch (System.Exception ex)
            {
                // Any exception from the fetch or the copy is logged as an error and falls through
                // to (false, null).
                logger.ERROR(ex);
            }
            return (false, null);
        }

        static public bool IsMeQuery(string? a_mail)
        {
            return GraphResourceDefines.IsMeAccount(a_mail);
        }
    }
}
