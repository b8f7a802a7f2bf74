using System;
using System.Threading.Tasks;

using CALBEREL.Atlas.UserPresence;

namespace CALBEREL.XPhone.Model
{
    /// <summary>The presence settings of the user (present while connected with presence).</summary>
    public class XPPresenceConfiguration
    {
        private readonly XPComponentConfiguration m_config;

        internal XPPresenceConfiguration(XPComponentConfiguration a_config)
        {
            m_config = a_config ?? throw new ArgumentNullException(nameof(a_config));
        }

        /// <summary>Opens a session on the presence options (null when they cannot be read).</summary>
        public Task<AUPConfigSession> CreateConfigSessionAsync()
        {
            return Task.Run(() =>
            {
                var client = new AUPClient(m_config.Root.Unity);
                try
                {
                    return new AUPConfigSession(client, true);
                }
                catch (Exception e)
                {
                    XPLog.Presence.WARNING(e);
                    client.Dispose();
                    return null;
                }
            });
        }
    }
}
