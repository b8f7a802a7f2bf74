using System;

namespace CALBEREL.Atlas.UserPresence
{
    /// <summary>
    /// A session on the presence configuration of the user: the options are read when the
    /// session is opened and written back with Commit.
    /// </summary>
    public sealed class AUPConfigSession : IDisposable
    {
        private readonly AUPClient m_client;
        private readonly bool m_ownsClient;

        public AUPConfigSession(AUPClient a_client, bool a_ownsClient = false)
        {
            m_client = a_client ?? throw new ArgumentNullException(nameof(a_client));
            m_ownsClient = a_ownsClient;
            Options = a_client.UserConfig;
        }

        /// <summary>The user's presence options.</summary>
        public AUPUserConfig Options { get; }

        public void Commit()
        {
            m_client.UserConfig = Options;
        }

        public void Dispose()
        {
            if (m_ownsClient)
                m_client.Dispose();
        }
    }
}
