/*
 * Holds the active-client records a telephony session reports and lets them be serialized,
 * compared and copied. ATTActiveClient is an immutable record of client id, user id, computer
 * name, owner flag and connect time. ATTActiveClientList builds these records either from parallel
 * typed arrays or from parallel string and Unix-seconds arrays, where index i across all arrays
 * forms one record. Lists compare as unordered multisets, and Clone copies every element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace CALBEREL.Atlas.Telephony
{

    /// <summary>
    /// Equality covers all five fields, while the hash uses only the client id, so equal records
    /// always hash alike.
    /// </summary>
    [Serializable]
    public class ATTActiveClient : ICloneable, ISerializable, IEquatable<ATTActiveClient>
    {
        private ATGuid m_client;
        private ATGuid m_user;
        private string m_computer;
        private bool m_owner;
        private DateTime m_clientConnectTime;

        internal ATTActiveClient(ATGuid a_client, ATGuid a_user, string a_computer, bool a_owner, DateTime a_clientConnectTime)
        {
            m_client = a_client;
            m_user = a_user;
            m_computer = a_computer;
            m_owner = a_owner;
            m_clientConnectTime = a_clientConnectTime;
        }

        protected ATTActiveClient(SerializationInfo info, StreamingContext context)
        {
            // The version byte is read but no branching depends on it yet; all keys below must
            // match those written in GetObjectData.
            byte ver = info.GetByte("ver");
            m_client = (ATGuid)info.GetValue("client", typeof(ATGuid));
            m_user = (ATGuid)info.GetValue("user", typeof(ATGuid));
            m_computer = info.GetString("computer");
            m_owner = info.GetBoolean("owner");
            // The stored time is re-tagged as UTC on load, whatever Kind it was written with.
            m_clientConnectTime = DateTime.SpecifyKind(info.GetDateTime("cctime"), DateTimeKind.Utc);
        }

        const byte m_streamVersion = 1;
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ver", m_streamVersion);
            info.AddValue("client", m_client, m_client.GetType());
            info.AddValue("user", m_user, m_user.GetType());
            info.AddValue("computer", m_computer);
            info.AddValue("owner", m_owner);
            info.AddValue("cctime", m_clientConnectTime);
        }

        public ATGuid Client => m_client;
        public ATGuid User => m_user;
        public string Computer => m_computer;
        public bool IsOwner => m_owner;
        public DateTime ClientConnectTime => m_clientConnectTime;
        public bool Equals(ATTActiveClient a_other)
        {
            if (a_other == null)
                return false;
            if (a_other == this)
                return true;

            // ATGuid is a value type (it is used as ATGuid?), so == compares ids, and string ==
            // compares computer names by content.
            return m_client == a_other.m_client
                    && m_user == a_other.m_user
                    && m_computer == a_other.m_computer
                    && m_owner == a_other.m_owner
                    && m_clientConnectTime == a_other.m_clientConnectTime;
        }
        public override bool Equals(object a_other)
        {
            return Equals(a_other as ATTActiveClient);
        }
        public override int GetHashCode()
        {
            return m_client.GetHashCode();
        }

        object ICloneable.Clone()
        {
            // The fields are a value-type id pair, an immutable string, a bool and a DateTime, so
            // a member-wise copy shares no mutable state with the source.
            return this.MemberwiseClone();
        }
        public ATTActiveClient Clone()
        {
            return (this as ICloneable).Clone() as ATTActiveClient;
        }
    }

    [Serializable]
    [CollectionDataContract]
    [KnownType(typeof(ATTActiveClient))]
    public class ATTActiveClientList : List<ATTActiveClient>, ICloneable
    {
        public ATTActiveClientList() : base()
        {

        }
        /// <summary>
        /// All arrays are indexed in step with the client array, so each must be at least as long
        /// as it; a null client array yields an empty list.
        /// </summary>
        internal ATTActiveClientList(ATGuid[] a_arrGuidClient, ATGuid[] a_arrGuidUser, string[] a_arrComputer, bool[] a_arrOwner, DateTime[] a_arrClientConnectTime)
            : base()
        {
            if (a_arrGuidClient != null)
            {
                int nCount = a_arrGuidClient.Length;

                for (int i = 0; i < nCount; i++)
                    Add(new ATTActiveClient(a_arrGuidClient[i], a_arrGuidUser[i], a_arrComputer[i], a_arrOwner[i], a_arrClientConnectTime[i]));
            }
        }
        internal ATTActiveClientList(string[] a_arrGuidClient, string[] a_arrGuidUser, string[] a_arrComputer, bool[] a_arrOwner, int[] a_arrClientConnectTime)
            : base()
        {
            if (a_arrGuidClient != null)
            {
                int nCount = a_arrGuidUser.Length;

                for (int i = 0; i < nCount; i++)
                {
                    // The int values are seconds since the Unix epoch, for example 3600 becomes
                    // 1970-01-01 01:00, and the result is marked Unspecified rather than UTC.
                    DateTime dtConnectTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                    dtConnectTime = dtConnectTime.AddSeconds(a_arrClientConnectTime[i]);
                    dtConnectTime = DateTime.SpecifyKind(dtConnectTime, DateTimeKind.Unspecified);
                    Add(new ATTActiveClient(new ATGuid(a_arrGuidClient[i]), new ATGuid(a_arrGuidUser[i]), a_arrComputer[i], a_arrOwner[i], dtConnectTime));
                }
            }
        }

        /// <summary>
        /// The order of items does not matter; each item of this list consumes one equal item of
        /// the other, so duplicates must match in count. Example: [A,A,B] against [A,B,B] passes
        /// the count check, but the second A finds only [B,B] left and returns false.
        /// </summary>
        public bool Equals(ATTActiveClientList other)
        {
            if (this == other)
                return true;
            if (other == null)
                return false;

            if (Count != other.Count)
                return false;
            // A working copy is taken so that removing matches leaves the other list untouched.
            List<ATTActiveClient> others = other.ToList();

            foreach (var it in this)
            {
                ATTActiveClient found = others.FirstOrDefault(x => x.Equals(it));
                if (found == null)
                    return false;
                others.Remove(found);
            }
            return true;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
        public ATTActiveClientList Clone()
        {
            var ret = new ATTActiveClientList();

            // Each element is cloned, so the new list shares no record instances with this one.
            ForEach(x => ret.Add(x.Clone()));
            return ret;
        }
    }
}
