/*
 * Carries one snapshot of a chat session's client-side state: its DateTime session id, open
 * channels, per-endpoint activity flags and partner URI. The constructor sets these once and they
 * are only read afterwards. ToString renders the snapshot as multi-line log text and tells a null
 * endpoint list apart from an empty one.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CALBEREL.Atlas.IM
{
    internal class IMClientStateChangedEventArgs : EventArgs
    {
        public IMClientStateChangedEventArgs(
            DateTime a_sessionId,
            IMChannels a_channels,
            IReadOnlyList<Tuple<ATUri, bool>> a_endpointInfos,
            ATUri a_partnerInfo)
        {
            SessionId = a_sessionId;
            Channels = a_channels;
            EndpointInfos = a_endpointInfos;
            PartnerInfo = a_partnerInfo;
        }

        /// <summary>
        /// SessionId.
        /// </summary>
        public DateTime SessionId { get; private set; }

        /// <summary>
        /// Open channels.
        /// </summary>
        public IMChannels Channels { get; private set; }

        /// <summary>
        /// A list of user endpoint's state.
        /// </summary>
        public IReadOnlyList<Tuple<ATUri, bool>> EndpointInfos { get; private set; }

        /// <summary>
        /// Endpoint URL.
        /// </summary>
        public ATUri PartnerInfo { get; private set; }

        /// <inheritdoc />
        public override string ToString()
        {
            StringBuilder ret = new StringBuilder("IMClientStateChanged:");
            ret.AppendLine();
            ret.AppendFormat("SessionId: {0}", SessionId.ToString("HH:mm:ss.fff"));
            ret.AppendLine();
            ret.AppendFormat("Channels: {0}", Channels);
            // A null endpoint list is reported as the user not being in the session, and an empty
            // one as a user with no endpoints, so senders can signal these two cases separately.
            if (EndpointInfos != null)
            {
                if (EndpointInfos.Count == 0)
                {
                    ret.AppendLine();
                    ret.AppendFormat("User has no enpoints");
                }
                else
                {
                    foreach (Tuple<ATUri, bool> t in EndpointInfos)
                    {
                        ret.AppendLine();
                        // Each tuple holds the endpoint URI and its active flag, giving one line
                        // per endpoint such as "Endpoint: <uri> Active: True".
                        ret.AppendFormat("Endpoint: {0} Active: {1}", t.Item1, t.Item2);
                    }
                }
            }
            else
            {
                ret.AppendLine();
                ret.AppendFormat("User is not in the session");
            }

            ret.AppendLine();
            ret.AppendFormat("Partner: {0}", PartnerInfo != null ? PartnerInfo.ToString() : "null");
            return ret.ToString();
        }
    }
}
