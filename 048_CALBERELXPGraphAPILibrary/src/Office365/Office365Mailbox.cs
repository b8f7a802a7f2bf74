/*
 * Fetches a user from Microsoft Graph, either the signed-in account or a user looked up by mail or
 * id, by blocking on the SDK request with a timeout, and copies the fields the library needs into
 * a plain Office365User. GetMeUser clamps its timeout and passes the literal "Me" to
 * GetMailboxSettings, which chooses between the client.Me and client.Users[...] request paths
 * through IsMeQuery. Bad arguments, a timeout or an exception are each logged and turned into
 * null.
 */
using System;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Graph;
using Microsoft.Graph;

namespace CALBEREL.XPGraphAPILibrary.Office365
{
    // ----------------------------------------------------------------------------------------------------

    /// <summary>
    /// Microsoft Graph functions for Mailbox
    /// see https://learn.microsoft.com/de-de/graph/api/resources/mailboxsettings?view=graph-rest-1.0
    /// </summary>
    public class Office365Mailbox
    {
        public static Office365User GetMeUser(GraphServiceClient a_serviceClient, int a_secTimeout, IATLog a_log = null)
        {
            int iSecTimeout = a_secTimeout;
            // Clamped to 5..300 seconds before conversion to milliseconds: 2 becomes 5 (5000 ms),
            // 600 becomes 300 (300000 ms), and 30 stays 30000 ms.
            if (iSecTimeout < 5)
                iSecTimeout = 5;
            if (iSecTimeout > 300)
                iSecTimeout = 300;

            User user = GetMailboxSettings(a_serviceClient, "Me", iSecTimeout * 1000, a_log);
            if (user == null)
                return null;

            return Office365User.Create(user);
        }

        public static User GetMailboxSettings(GraphServiceClient a_serviceClient, string a_mail, int a_milliSecTimeout, IATLog a_log = null)
        {
            IATLog logger = ATLogVerifier.Verify(a_log);
            if (string.IsNullOrEmpty(a_mail))
            {
                logger.WARNING(() => { return "invalid argument Mail == null or empty."; });

                return null;
            }

            GraphServiceClient client = a_serviceClient;
            if (client == null)
            {
                logger.WARNING(() => { return "invalid argument GraphServiceClient == null."; });

                return null;
            }

            // When IsMeQuery accepts a_mail the request goes to client.Me; otherwise a_mail is
            // used as the key into client.Users.
            bool bMaMee = IsMeQuery(a_mail);
            try
            {
                System.Threading.Tasks.Task<User> task;
                if (bMaMee)
                    task = client.Me.Request().GetAsync();
                else
                    task = client.Users[a_mail].Request().GetAsync();

                // Blocks the calling thread up to the timeout. On timeout the request is not
                // cancelled; it keeps running and its result is discarded.
                if (!task.Wait(a_milliSecTimeout))
                {
                    logger.WARNING(() => { return "request timed out."; });
                    return null;
                }
                // Result is read only after Wait succeeded; a failed request makes Wait throw an
                // AggregateException, which is logged below and gives null.
                return task.Result;
            }
            catch (Exception ex)
            {
                logger.ERROR(ex);
            }

            return null;
        }

        public static bool IsMeQuery(string a_mail)
        {
            return GraphResourceDefines.IsMeAccount(a_mail);
        }
    }

    // ----------------------------------------------------------------------------------------------------

    public class Office365User
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string GivenName { get; set; }
        public string Mail { get; set; }

        public void Clear()
        {
            // Only GivenName and Mail are reset; Id and DisplayName keep their values.
            GivenName = null;
            Mail = null;
        }

        public string ToDisplayString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Writes a header line, one Name(value) line per property, a footer line and a
            // trailing blank line; null properties print as empty parentheses.
            addDisplay(sb, "MailboxUser:");
            addDisplay(sb, "Id", Id);
            addDisplay(sb, "DisplayName", DisplayName);
            addDisplay(sb, "GivenNaem", GivenName);
            addDisplay(sb, "Mail", Mail);
            addDisplay(sb, "MailboxUser.");
            sb.AppendLine();
            return sb.ToString();
        }

        public static Office365User Create(User a_graphUser)
        {
            if (a_graphUser == null)
                return null;
            // Copies Id, DisplayName, GivenName and Mail from the SDK User; a null input gives
            // null.
            return new Office365User
            {
                Id = a_graphUser.Id,
                DisplayName = a_graphUser.DisplayName,
                GivenName = a_graphUser.GivenName,
                Mail = a_graphUser.Mail
            };
        }

        protected static void addDisplay(System.Text.StringBuilder sb, string a_name)
        {
            // Same Name(value) formatting as the GraphHelperFunctions.addDisplay overloads, with a
            // null name printed as n.a.
            string name = a_name ?? "n.a.";
            sb.AppendLine(name);
        }

        protected static void addDisplay(System.Text.StringBuilder sb, string a_name, string a_value)
        {
            string value = a_value ?? "";
            string element = string.Format("{0}({1})", a_name, value);
            sb.AppendLine(element);
        }

        protected static void addDisplay(System.Text.StringBuilder sb, string a_name, ATGuid a_value)
        {
            string value = a_value.ToString();
            string element = string.Format("{0}({1})", a_name, value);
            sb.AppendLine(element);
        }

        protected static void addDisplay(System.Text.StringBuilder sb, string a_name, int a_value)
        {
            int value = a_value;
            string element = string.Format("{0}({1})", a_name, value);
            sb.AppendLine(element);
        }

        protected static void addDisplay(System.Text.StringBuilder sb, string a_name, DateTime a_value)
        {
            long ticks = a_value.Ticks;
            string element = string.Format("{0}({1})", a_name, ticks);
            sb.AppendLine(element);
        }

        protected static void addDisplay(System.Text.StringBuilder sb, string a_name, bool a_value)
        {
            string value = a_value ? "true" : "false";
            string element = string.Format("{0}({1})", a_name, value);
            sb.AppendLine(element);
        }
    }
}
