/*
 * Reports chat member states for one session in either of two shapes: a combined map keyed by URI,
 * or a member list plus an endpoint map. On first read, each of the three views is built from
 * whatever the constructor supplied and then cached in its field, so later reads return the same
 * object. When the combined map is split, URIs whose HasPath is false count as members and those
 * with HasPath true count as endpoints. ToString reads both split views, so calling it fills their
 * caches.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CALBEREL.Atlas.IM
{
    internal class IMMemberStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Combined map, set by the second constructor or filled by the first read of Members.
        /// </summary>
        private IReadOnlyDictionary<ATUri, IMChatState> m_members;

        private IReadOnlyDictionary<ATUri, IMChatState> m_endpointStates;

        /// <summary>
        /// Member and endpoint parts, set by the first constructor or derived from m_members when
        /// first read.
        /// </summary>
        private IReadOnlyList<Tuple<ATUri, IMChatState>> m_memberStates;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_sessionId">SessionId</param>
        /// <param name="a_memberStates">MemberStates</param>
        /// <param name="a_endpointStates">EndpointStates</param>
        public IMMemberStateChangedEventArgs(DateTime a_sessionId, IReadOnlyList<Tuple<ATUri, IMChatState>> a_memberStates, IReadOnlyDictionary<ATUri, IMChatState> a_endpointStates)
        {
            SessionId = a_sessionId;
            m_memberStates = a_memberStates;
            m_endpointStates = a_endpointStates;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_sessionId">SessionId</param>
        /// <param name="a_members">Members</param>
        public IMMemberStateChangedEventArgs(DateTime a_sessionId, IReadOnlyDictionary<ATUri, IMChatState> a_members)
        {
            SessionId = a_sessionId;
            m_members = a_members;
        }

        /// <summary>
        /// SessionId
        /// </summary>
        public DateTime SessionId { get; private set; }

        /// <summary>
        /// Members
        /// </summary>
        public IReadOnlyDictionary<ATUri, IMChatState> Members
        {
            get
            {
                if (m_members != null)
                {
                    return m_members;
                }

                // Merges both parts into one map keyed by URI. The endpoint states are applied
                // second, so on a key present in both, the endpoint value replaces the member
                // value. With both parts null the result is an empty map.
                Dictionary<ATUri, IMChatState> ret = new Dictionary<ATUri, IMChatState>();

                if (m_memberStates != null)
                {
                    m_memberStates.ForEach(
                        m =>
                            {
                                ret[m.Item1] = m.Item2;
                            });
                }

                if (m_endpointStates != null)
                {
                    m_endpointStates.ForEach(
                        m =>
                            {
                                ret[m.Key] = m.Value;
                            });
                }

                // Cached so that later reads of Members, and of the split views when their own
                // fields are still null, see this merged map.
                m_members = ret;

                return ret;
            }
        }

        /// <summary>
        /// MemberStates
        /// </summary>
        public IReadOnlyList<Tuple<ATUri, IMChatState>> MemberStates
        {
            get
            {
                if (m_memberStates != null)
                {
                    return m_memberStates;
                }

                List<Tuple<ATUri, IMChatState>> ret = new List<Tuple<ATUri, IMChatState>>();

                if (m_members != null)
                {
                    foreach (KeyValuePair<ATUri, IMChatState> i in m_members)
                    {
                        // Only URIs whose HasPath is false are taken as members; URIs that have a
                        // path belong to EndpointStates.
                        if (!i.Key.HasPath)
                        {
                            ret.Add(Tuple.Create(i.Key, i.Value));
                        }
                    }
                }

                // The derived list, which is empty when m_members is null, is cached, so it is
                // never rebuilt on a later read.
                m_memberStates = ret;

                return ret;
            }
        }

        /// <summary>
        /// Endpoints
        /// </summary>
        public IReadOnlyDictionary<ATUri, IMChatState> EndpointStates
        {
            get
            {
                if (m_endpointStates != null)
                {
                    return m_endpointStates;
                }

                Dictionary<ATUri, IMChatState> ret = new Dictionary<ATUri, IMChatState>();

                // After the first constructor, m_members is set only once Members has been read,
                // so the endpoints found here depend on whether Members was read before this
                // getter.
                if (m_members != null)
                {
                    foreach (KeyValuePair<ATUri, IMChatState> i in m_members)
                    {
                        if (i.Key.HasPath)
                        {
                            ret[i.Key] = i.Value;
                        }
                    }
                }

                m_endpointStates = ret;

                return ret;
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            StringBuilder ret = new StringBuilder("IMMemberStateChanged:");
            ret.AppendLine();
            ret.AppendFormat("SessionId: {0}", SessionId.ToString("HH:mm:ss.fff"));

            // Reading MemberStates and EndpointStates here derives and caches them if they were
            // not already set.
            foreach (Tuple<ATUri, IMChatState> i in this.MemberStates)
            {
                ret.AppendLine();
                ret.AppendFormat("Member: {0} - {1}", i.Item1, i.Item2);
            }

            foreach (KeyValuePair<ATUri, IMChatState> i in this.EndpointStates)
            {
                ret.AppendLine();
                ret.AppendFormat("Endpoint: {0} - {1}", i.Key, i.Value);
            }

            return ret.ToString();
        }
    }
}
