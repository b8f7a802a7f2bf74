using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace CALBEREL.Atlas.Telephony
{
    // ------------------------------------
    /// <summary>
    /// ATTAgentInfo
    /// </summary>
    [Serializable]
    public class ATTAgentInfo : ISerializable, ICloneable, IEquatable<ATTAgentInfo>
    {
        /// <summary>
        /// Written first as "ver" by GetObjectData; the reading constructor fetches it but does not
        /// act on it yet.
        /// </summary>
        private const byte m_streamVersion = (byte)0;

        // ------------------------------------
        public ATTAgentInfo(ATGuid a_agentGuid, ATGuid? a_journalGuid)
        {
            // AgentGuid is never validated, so an empty agent guid is accepted here.
            AgentGuid = a_agentGuid;
            JournalGuid = a_journalGuid;
        }

        // ------------------------------------
        /// <summary>
        /// Gets the agent guid.
        /// </summary>
        /// <value>The agent.</value>
        public ATGuid AgentGuid { get; } = ATGuid.EmptyGuid();

        // ------------------------------------
        /// <summary>
        /// Gets the followup Journal guid.
        /// </summary>
        /// <value>The followup journal.</value>
        public ATGuid? JournalGuid { get; }

        // ------------------------------------
        #region ISerializable Members

        // ------------------------------------
        /// <summary>Initializes a new instance of the <see cref="ATTAgentInfo"/> class.</summary>
        /// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo"/> used for deserializing this instance.</param>
        /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext"/> used for deserializing this instance.</param>
        protected ATTAgentInfo(SerializationInfo info, StreamingContext context)
        {
            // "ver" is read so that the field stays part of the stream contract; no branching
            // depends on it yet.
            byte ver = info.GetByte("ver"); // preparation for later streams
            AgentGuid = (ATGuid)info.GetValue("guid", typeof(ATGuid));

            // Bit 0x01 of "mask" says whether "jrn" was written; without the bit, JournalGuid
            // stays null after reading.
            int mask = info.GetInt32("mask");
            // Reading "jrn" only when the bit is set matters because GetValue throws for a name
            // that was never added.
            if ((mask & 0x01) != 0) JournalGuid = (ATGuid)info.GetValue("jrn", typeof(ATGuid)) ;

        }

        // ------------------------------------
        /// <summary>Populates a <see cref="System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize the target object.</summary>
        /// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo"/> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="System.Runtime.Serialization.StreamingContext"/>) for this serialization.</param>
        /// <remarks>
        /// <para>The GetObjectData method is called by the runtime serialization engine to obtain 
        /// the data from a specific object instance. It's the responsibility of the object to populate the
        /// SerializationInfo object.</para>
        /// <para>Derived classes can override this method by calling base.GetObjectData(..) first and then serializing their values.</para>
        /// </remarks>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ver", m_streamVersion);
            info.AddValue("guid", AgentGuid, typeof(ATGuid));

            // Each optional value gets one bit here, and the reading constructor must test the
            // same bit before fetching that value.
            int mask = 0;

            if (JournalGuid.HasValue)
            {
                mask |= 0x01;
                info.AddValue("jrn", JournalGuid.Value, typeof(ATGuid));
            }

            // "mask" is added last, but SerializationInfo looks values up by name, so the order of
            // AddValue calls does not matter to the reader.
            info.AddValue("mask", mask);
        }
        #endregion

        // ------------------------------------
        #region IEquatable Members

        // ------------------------------------
        public bool Equals(ATTAgentInfo a_other)
        {
            if (ReferenceEquals(this, a_other)) return true;
            if (ReferenceEquals(a_other, null)) return false;

            // Lifted == on the nullable journal guid treats two nulls as equal, and null as
            // unequal to any value.
            return this.AgentGuid == a_other.AgentGuid && this.JournalGuid == a_other.JournalGuid;
        }

        // ------------------------------------
        public override bool Equals(object a_other)
        {
            return this.Equals(a_other as ATTAgentInfo);
        }

        // ------------------------------------
        public override int GetHashCode()
        {
            // A null JournalGuid hashes to zero, so equal instances always produce equal hashes.
            return ATCSServices.CombineHashCodes(
                     this.AgentGuid.GetHashCode(),
                     this.JournalGuid.GetHashCode() ); 
        }

        // ------------------------------------
        #endregion

        // ------------------------------------
        #region ICloneable Members

        // ------------------------------------
        object ICloneable.Clone() => this.Clone();
        // ------------------------------------
        public ATTAgentInfo Clone() => new ATTAgentInfo(AgentGuid, JournalGuid);

        // ------------------------------------
        #endregion

        // ------------------------------------
        public override string ToString() => $"Agent: {AgentGuid}, jrn={JournalGuid}";
        // ------------------------------------
    }
}
