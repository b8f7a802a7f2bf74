using System;

namespace CALBEREL.Atlas.Mapi
{
    /// <summary>
    /// Process-wide cache of the Exchange connect configurations: the one read from the XML file and the
    /// autodiscover result for the process user's own mailbox. After repeated failed autodiscover attempts
    /// for that mailbox, autodiscover is not tried again in this process.
    /// </summary>
    internal class ATExchangeConnectConfigurationCache
    {
        private const int MaxFailedAutodiscoverAttempts = 3;

        public ATExchangeConnectConfiguration XmlConfiguration { get; set; }

        public ATExchangeConnectConfiguration AutodiscoverConfiguration { get; set; }

        public int FailedAutodiscoverAttempts { get; set; }

        public bool IsAutodiscoverDisabled()
        {
            return FailedAutodiscoverAttempts >= MaxFailedAutodiscoverAttempts;
        }

        /// <summary>
        /// The cached autodiscover configuration when a_emailAddress is the process user's mailbox, else null.
        /// </summary>
        public ATExchangeConnectConfiguration TryGetAutodiscoverConfiguration(string a_emailAddress)
        {
            return CompareCurrentProcessUserMailbox(a_emailAddress) ? AutodiscoverConfiguration : null;
        }

        public ATExchangeConnectConfiguration CloneAutodiscoverConfiguration()
        {
            var configuration = AutodiscoverConfiguration;
            return configuration != null ? configuration.Clone() : null;
        }

        /// <summary>
        /// True when a_emailAddress is the mailbox of the process user (compared without regard to case).
        /// </summary>
        public bool CompareCurrentProcessUserMailbox(string a_emailAddress)
        {
            string mailbox;
            if (String.IsNullOrEmpty(a_emailAddress) || !ATExchangeAccount.GetCurrentProcessUserMailbox(out mailbox) || String.IsNullOrEmpty(mailbox))
            {
                return false;
            }
            return String.Compare(a_emailAddress, mailbox, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}
