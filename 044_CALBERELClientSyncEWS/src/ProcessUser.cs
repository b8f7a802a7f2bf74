/*
 * Exposes the process user's mailbox address and two placeholder names, delegating lookup and
 * validation to EWSClientMailbox.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.ClientSync.EWS
{
    public class ProcessUser
    {
        private ProcessUser()
        {
            // EMPTY.
        }

        public static string EmailAddress => EWSClientMailbox.Instance.GetEmailAddress();

        /// <summary>
        /// EmailProcessUser in the service base returns this value when no process mailbox is
        /// found.
        /// </summary>
        public const string DefaultEmailProcessUser = "self";
        public const string DefaultEmailProcessUser2 = "me";

        public static bool IsEmailValid(string email)
        {
            return EWSClientMailbox.IsProcessUserEmailAddress(email);
        }
    }
}
