/*
 * Keeps one process-wide EWSClientMailbox that looks up and caches the process user's e-mail
 * address, and decides whether an address given by a caller refers to that user. The static lookup
 * delegates to EWSClientConfig.GetCurrentProcessUserMailbox. GetEmailAddress caches the result
 * under m_lock, and IsProcessUserEmailAddress checks the "self" and "me" aliases before comparing
 * against that cache.
 */
using System;
using CALBEREL.Atlas.EWS;
using CALBEREL.Atlas.Log;

namespace CALBEREL.ClientSync.EWS
{
    public class EWSClientMailbox
    {
        public const string DefaultEmailProcessUser = "self";
        public const string DefaultEmailProcessUser2 = "me";

        private readonly object m_lock = new object();
        private readonly IATLog m_logger;
        private string m_processUserEmail;

        private static readonly object s_lock = new object();
        private static EWSClientMailbox s_instance;

        /// <summary>
        /// Creates the single instance lazily under s_lock. Only the logger from the first call is
        /// kept, and Instance passes null, so ATLogVerifier.Verify's default is used when Instance
        /// creates it.
        /// </summary>
        protected static EWSClientMailbox GetInstance(IATLog a_logger = null)
        {
            lock (s_lock)
            {
                if (s_instance == null)
                {
                    s_instance = new EWSClientMailbox(a_logger);
                }
                return s_instance;
            }
        }

        public static EWSClientMailbox Instance
        {
            get
            {
                return GetInstance();
            }
        }

        protected EWSClientMailbox(IATLog a_logger = null)
        {
            this.m_logger = ATLogVerifier.Verify(a_logger);
        }

        /// <summary>
        /// Returns (found, address); an exception is logged and gives (false, null). The address
        /// can be non-null while the flag is false, because GetUserMailbox fills it even when the
        /// DN lookup failed.
        /// </summary>
        public static (bool, string) GetCurrentProcessUserMailbox(IATLog a_logger = null)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            try
            {
                string email = null;
                return (EWSClientConfig.GetCurrentProcessUserMailbox(out email), email);
            }
            catch (Exception ex)
            {
                logger.ERROR(ex);
            }
            return (false, null);
        }

        /// <summary>
        /// Null, empty or whitespace input counts as the process user, as do "self" and "me" in any
        /// case. Anything else triggers the cached lookup and a case-insensitive comparison, which
        /// fails for every non-empty input when no address was found.
        /// </summary>
        public static bool IsProcessUserEmailAddress(string email)
        {
            if (String.IsNullOrWhiteSpace(email))
            {
                return true;
            }

            int cmp = String.Compare(DefaultEmailProcessUser, email, StringComparison.OrdinalIgnoreCase);
            if (cmp == 0)
            {
                return true;
            }
            cmp = String.Compare(DefaultEmailProcessUser2, email, StringComparison.OrdinalIgnoreCase);
            if (cmp == 0)
            {
                return true;
            }

            cmp = String.Compare(Instance.GetEmailAddress(), email, StringComparison.OrdinalIgnoreCase);
            if (cmp == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Repeats the lookup on each call until it yields a non-blank address, so a failed
        /// directory query is retried later instead of being cached; the success flag is ignored.
        /// </summary>
        public string GetEmailAddress()
        {
            lock (m_lock)
            {
                if (String.IsNullOrWhiteSpace(m_processUserEmail))
                {
                    string mailAddress = GetCurrentProcessUserMailbox().Item2;
                    m_processUserEmail = mailAddress;
                }
                return m_processUserEmail;
            }
        }

        /// <summary>
        /// Looks only at the cached value and never starts a lookup, so it stays false until
        /// GetEmailAddress has found an address.
        /// </summary>
        public bool IsEmailValid()
        {
            lock (m_lock)
            {
                if (String.IsNullOrWhiteSpace(m_processUserEmail))
                {
                    return false;
                }
                return true;
            }
        }
    }
}
