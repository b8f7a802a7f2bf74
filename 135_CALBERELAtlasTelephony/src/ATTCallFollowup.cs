/*
 * Holds one immutable call follow-up record: the call guid, time, connected duration, optional
 * user, optional journal guid, flags and a history text. Values are set once, either by the
 * constructor or by the serialization constructor. GetObjectData writes those values with a bit
 * mask that marks which optional parts are present. Equality compares every field, while the hash
 * uses only CallGuid, which stays consistent because equal records share a CallGuid. Ordering is
 * by Time, so sorted lists run from oldest to newest; CompareDefaultOrder adds null handling for
 * List.Sort.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace CALBEREL.Atlas.Telephony
{
    // ------------------------------------
    /// <summary>
    /// ATTCallFollowUp
    /// </summary>
    [Serializable]
    public class ATTCallFollowUp : ISerializable, ICloneable, IEquatable<ATTCallFollowUp>, IComparable, IComparable<ATTCallFollowUp>
    {
        private const byte m_streamVersion = (byte)0;

        // ------------------------------------
        public ATTCallFollowUp(
            ATGuid a_callGuid, 
            DateTime a_time, 
            TimeSpan a_timeSpanConnected, 
            (ATGuid guid, string disaplyName)? a_user = null, 
            ATGuid? a_journalGuid = null, 
            enumCallStateFlags a_flags = enumCallStateFlags.CSF_EMPTY, 
            string a_callHistroy = null)
        {
            // Every follow-up must belong to a call, so a call guid that reports IsEmptyGuid is
            // rejected before any field is set.
            if ( a_callGuid.IsEmptyGuid ) throw new ArgumentNullException(nameof(a_callGuid));

            CallGuid                 = a_callGuid;
            JournalGuid              = a_journalGuid;
            Time                     = a_time;
            TimeSpanConnected        = a_timeSpanConnected;     
            // UserDisplayName is set only together with UserGuid, so a name never exists without a
            // user guid.
            if ( a_user.HasValue )
            {
                UserGuid        = a_user.Value.guid;
                UserDisplayName = a_user.Value.disaplyName;
            }
            Flags       = a_flags;
            // A null history is stored as an empty string, so CallHistory is never null after
            // construction.
            CallHistory = a_callHistroy ?? string.Empty;
        }

        // ------------------------------------
        /// <summary>
        /// Gets the call guid
        /// </summary>
        /// <value>The call.</value>
        public ATGuid CallGuid { get; } = ATGuid.EmptyGuid();

        // ------------------------------------
        /// <summary>
        /// Journal
        /// </summary>
        /// <value>The journal.</value>
        public ATGuid? JournalGuid { get; } = null;

        // ------------------------------------
        /// <summary>
        /// Time of the call.
        /// </summary>
        /// <value>The time.</value>
        public DateTime Time { get; } = DateTime.MinValue;

        // ------------------------------------
        /// <summary>
        /// Dauer, die der Anruf verbunden war.
        /// </summary>
        /// <value>The connected time span.</value>
        public TimeSpan TimeSpanConnected { get; } = TimeSpan.Zero;

        // ------------------------------------
        public enumCallStateFlags Flags { get; } = enumCallStateFlags.CSF_EMPTY;

        // ------------------------------------
        public string CallHistory { get; } = string.Empty;

        // ------------------------------------
        public ATGuid? UserGuid { get; } = null;

        // ------------------------------------
        public string UserDisplayName { get; }

        // ------------------------------------
        #region ISerializable Members

        // ------------------------------------
        /// <summary>Initializes a new instance of the <see cref="ATTCallFollowUp"/> class.</summary>
        /// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo"/> used for deserializing this instance.</param>
        /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext"/> used for deserializing this instance.</param>
        protected ATTCallFollowUp(SerializationInfo info, StreamingContext context)
        {
            byte ver = info.GetByte("ver"); // preparation for later streams
            CallGuid  = (ATGuid)info.GetValue("guid", typeof(ATGuid));

            Time              = info.GetDateTime("time");
            // The duration is stored as whole seconds, so a span of 90.7 seconds comes back as 90
            // seconds.
            TimeSpanConnected = TimeSpan.FromSeconds(info.GetInt32("tcs"));

            // Bit 0x01 marks that a journal guid was written and bit 0x02 marks a user guid and
            // name; any other value is read only when its bit is set.
            int mask = info.GetInt32("mask");
            if ((mask & 0x01) != 0) JournalGuid = (ATGuid)info.GetValue("jrn", typeof(ATGuid));
            if ((mask & 0x02) != 0)
            {
                UserGuid        = (ATGuid)info.GetValue("uguid", typeof(ATGuid));
                UserDisplayName = info.GetString("uname");
            }

            Flags       = (enumCallStateFlags)info.GetInt32("f");
            // A null history in the stream is turned into an empty string, matching the
            // constructor.
            CallHistory = info.GetString("hist") ?? string.Empty;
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
            info.AddValue("guid", CallGuid, typeof(ATGuid));
            info.AddValue("user", UserDisplayName);
            info.AddValue("time", Time);
            // The cast truncates the fraction, so 2.9 seconds is written as 2.
            info.AddValue("tcs", (int)TimeSpanConnected.TotalSeconds);

            int mask = 0;

            if (JournalGuid.HasValue)
            {
                mask |= 0x01;
                info.AddValue("jrn", JournalGuid.Value, typeof(ATGuid));
            }
            if (UserGuid.HasValue)
            {
                // A record with both a journal and a user ends with mask 0x01 | 0x02 = 3, which
                // the reader tests bit by bit.
                mask |= 0x02;
                info.AddValue("uguid", UserGuid.Value, typeof(ATGuid));
                info.AddValue("uname", UserDisplayName);
            }

            info.AddValue("f", (int)Flags);
            info.AddValue("hist", CallHistory);
            // The mask is added after the optional values, but SerializationInfo reads by name, so
            // the order of AddValue calls does not matter to the reader.
            info.AddValue("mask", mask);
        }
        #endregion

        // ------------------------------------
        #region IEquatable Members

        // ------------------------------------
        public bool Equals(ATTCallFollowUp a_other)
        {
            if (ReferenceEquals(this, a_other)) return true;
            if (ReferenceEquals(a_other, null)) return false;

            // Strings are compared ordinally, and nullable guids are equal when both are null or
            // both hold equal values.
            return
                 this.CallGuid == a_other.CallGuid &&
                 this.JournalGuid == a_other.JournalGuid &&
                 this.UserGuid == a_other.UserGuid &&
                 this.Flags == a_other.Flags &&
                 this.Time == a_other.Time &&
                 this.TimeSpanConnected == a_other.TimeSpanConnected &&
                 string.Equals(this.UserDisplayName, a_other.UserDisplayName) &&
                 string.Equals(this.CallHistory, a_other.CallHistory);
        }

        // ------------------------------------
        public override bool Equals(object a_other)
        {
            return this.Equals(a_other as ATTCallFollowUp);
        }

        // ------------------------------------
        public override int GetHashCode()
        {
            // HashCode for consistency with Equals
            return this.CallGuid.GetHashCode();
        }

        // ------------------------------------
        #endregion

        // ------------------------------------
        #region ICloneable Members

        // ------------------------------------
        object ICloneable.Clone() => this.Clone();
        // ------------------------------------
        public ATTCallFollowUp Clone()
        {
            // The user tuple is rebuilt only when UserGuid has a value; otherwise an explicit null
            // tuple is passed so the constructor leaves both user fields unset.
            return new ATTCallFollowUp(this.CallGuid, this.Time, this.TimeSpanConnected, 
                        this.UserGuid.HasValue ? (this.UserGuid.Value, this.UserDisplayName) : (((ATGuid guid, string disaplyName)?)null), 
                                       this.JournalGuid, this.Flags, this.CallHistory);
        }
        #endregion

        // ------------------------------------
        #region IComparable Members
        // ------------------------------------
        public static readonly IComparer<ATTCallFollowUp> CompareDefaultOrder = new Comparer();
		private class Comparer : IComparer<ATTCallFollowUp>{
			public int Compare(ATTCallFollowUp x, ATTCallFollowUp y)
            {
                // Same instance, or both null, compares as equal before any null checks run.
                if (ReferenceEquals(x, y)) return 0;
                // Nulls sort before any follow-up, so they end up at the front after List.Sort.
                if (x == null) return -1;
                if (y == null) return 1;

                return x.CompareTo(y);
            }

        }

        // ------------------------------------
        int IComparable.CompareTo(object a_other) => this.CompareTo(a_other as ATTCallFollowUp);

        // ------------------------------------
        private int GetObjectHashCode() => base.GetHashCode();

        // ------------------------------------
        public int CompareTo(ATTCallFollowUp a_other)
        {
            // A null argument sorts after this instance, which mirrors the comparer putting nulls
            // first.
            if (a_other == null) return  1;

            int cmp = this.Time.CompareTo(a_other.Time);                                        // Time
            // Records with the same Time that are not equal are ordered by the runtime's
            // per-instance hash, so different instances usually get a fixed, non-zero order. Equal
            // records with the same Time compare as 0.
            if (cmp == 0 && !this.Equals(a_other)) cmp = this.GetObjectHashCode().CompareTo(a_other.GetObjectHashCode());  // Different Instances (addresses) -> To keep the LIST Sortable

            return cmp;
        }

        #endregion

        // ------------------------------------
        public override string ToString() => $"FollowUp: {CallGuid}, time={Time.ToString("G")}, connected={TimeSpanConnected}, user={UserDisplayName}, jrn={JournalGuid}, history={CallHistory}";
    }
}
