using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace CALBEREL.Atlas.Telephony
{
	/// <summary>
	/// Encapsulates conference-specific data from the CNO page.
	/// </summary>
	[Serializable]
	public class ATTConferenceData : System.Runtime.Serialization.ISerializable, ICloneable, IEquatable<ATTConferenceData>
	{
		// Objektversion:
		// Vers. 1: Basis (bis 12.4.2)
		// Vers. 2: Zusaetzlicher Member DialInIdLength (je 12.4.3)
		private const byte m_streamVersion = 2;

		/// <summary>
		/// The minimum length - in digits - of the conference PIN used by (new) conferences.
		/// </summary>
		/// <remarks>
		/// MIN=6, MAX=9.<br/>
		/// Lower values are increased, higher values are decreased.<br/>
		/// </remarks>
		public int PinLength { get; private set; }

		/// <summary>
		/// Flags covering cno conference features.
		/// </summary>
		/// <remarks>
		/// Relevant conference system room screen attributes.
		/// </remarks>
		public enumConferenceRoomCaps RoomCaps { get; private set; }

		/// <summary>
		/// Flags covering conference features which are applicable to conference members.
		/// </summary>
		/// <remarks>
		/// Conference member flags, which will be used as cno conference system room screen attributes 
		/// if corresponding feature is member based rather than chairperson based (thus allowing to let 
		/// individual chairpersons of the same cno conference system room screen have different conference 
		/// features).
		/// </remarks>
		public enumConferenceMemberCaps MemberCaps { get; private set; }

		/// <summary>
		/// Automatic delete in days.
		/// This will be the number of days after the first chairperson joined the conference at which the 
		/// conference will automatically be deleted if still active.
		/// </summary>
		public int DeleteAfterDays { get; private set; }

		/// <summary>
		/// Short automatic delete in days.
		/// There is a "short-term conference" feature which deletes the conference if it has been inactive
		/// for the amount of days specified here. No feature notification will be sent and the chairpersons
		/// are not informed. To disable the feature, simply use a zero value. 
		/// </summary>
		public int DeleteAfterDaysShort { get; private set; }

		/// <summary>
		/// Check time "HH:mm".
		/// Is used to indicate the daily time at which the conference system executes several maintenance
		/// and automation tasks including auto-delete. "HH" refers to 24H clock hour, "mm" refers to minutes.
		/// </summary>
		public string CheckTime { get; private set; }

		/// <summary>
		/// Activation check interval.
		/// This mainly affects the meeting scheduling features and use of calendar entries. Specifies the
		/// interval in minutes at which the conference system checks for and activates scheduled meetings.
		/// Also the chairpersons will get informed about upcoming meetings.
		/// </summary>
		public int ActivationCheckInterval { get; private set; }

		/// <summary>
		/// Activation delta pre.
		/// The delta in seconds indicating how many seconds pre the scheduled start time of a meeting the
		/// chairperson's phone should ring already in order to allow pre-meeting communication..
		/// </summary>
		public int ActivationDeltaPre { get; private set; }

		/// <summary>
		/// Activation delta post.
		/// The delta in seconds indicating how long the conference will automatically remain active after the
		/// scheduled end time of a meeting without any activity from the chairperson (i.e. attempt to connect
		/// to the conference).
		/// </summary>
		public int ActivationDeltaPost { get; private set; }

		/// <summary>
		/// The length (in digits) of all assigned dial-in-IDs.
		/// </summary>
		/// <remarks>
		/// MIN=3, MAX=5.<br/>
		/// Lower values will be increased, higher values will be decreased.<br/>
		/// </remarks>
		public int DialInIdLength { get; private set; }

		/// <summary>
		/// Returns check time as TimeSpan.
		/// </summary>
		/// <value>Returned value is limited to be less than 24H.</value>
		public TimeSpan CheckTimeTimeSpan
		{
			get
			{
				try
				{
					// ParseExact accepts only exactly "HH:mm" in the invariant culture; an empty,
					// null or badly formed CheckTime throws and ends in the 23:00 fallback below.
					DateTime rDateTime = DateTime.ParseExact(CheckTime, "HH:mm", CultureInfo.InvariantCulture);
					TimeSpan rTime = rDateTime.TimeOfDay;
					// TimeOfDay is always below 24 hours, so this clamp to 23:59 cannot fire for a
					// parsed value; it only bounds the result.
					if (rTime >= TimeSpan.FromHours(24.0))
					{
						rTime = TimeSpan.FromHours(23.0) + TimeSpan.FromMinutes(59.0);
					}
					return rTime;
				}
				catch
				{
					// ignored
				}
				// 23:00 is the value returned whenever CheckTime cannot be parsed, including the
				// empty string set by Clear.
				return TimeSpan.FromHours(23.0);
			}
		}

		/// <summary>
		/// Returns activation check interval as TimeSpan.
		/// </summary>
		public TimeSpan ActivationCheckIntervalTimeSpan
		{
			get
			{
				// The interval is in minutes; 15 gives 00:15:00 and 0 gives TimeSpan.Zero.
				return TimeSpan.FromMinutes(ActivationCheckInterval);
			}
		}

        /// <inheritdoc cref="ATTConferenceData"/>
        public ATTConferenceData() : this(null)
        {
        }

        /// <inheritdoc cref="ATTConferenceData"/>
        public ATTConferenceData(object a_data)
        {
            // Clear runs first so fields not present in the data keep their defined empty values
            // (-1 for the lengths, 0 or "" for the rest).
            Clear();
            if (a_data != null)
                this.ParseData(a_data);
        }

        /// <inheritdoc cref="ATTConferenceData"/>
        public ATTConferenceData(
            int a_pinLength,
            int a_deleteAfterDays,
            int a_deleteAfterDaysShort,
            string a_checkTime,
            int a_activationCheckInterval,
            int a_activationDeltaPre,
            int a_activationDeltaPost,
            int a_dialInIdLength,
            enumConferenceRoomCaps a_roomCaps = enumConferenceRoomCaps.CFRC_UNKNOWN,
            enumConferenceMemberCaps a_memberCaps = enumConferenceMemberCaps.CFMC_UNKNOWN)
		{
			// This constructor stores values as given; the PIN and dial-in ID ranges named in the
			// property remarks are not enforced here.
			this.PinLength = a_pinLength;
			this.RoomCaps = a_roomCaps;
			this.MemberCaps = a_memberCaps;
			this.DeleteAfterDays = a_deleteAfterDays;
			this.DeleteAfterDaysShort = a_deleteAfterDaysShort;
			this.CheckTime = a_checkTime;
			this.ActivationCheckInterval = a_activationCheckInterval;
			this.ActivationDeltaPre = a_activationDeltaPre;
			this.ActivationDeltaPost = a_activationDeltaPost;
			this.DialInIdLength = a_dialInIdLength;
		}

		#region ATTConferenceData - clear

		/// <summary>
		/// Removes all information from the structure.
		/// </summary>
		public void Clear()
		{
			// -1 marks the lengths as unset, which is distinct from any real digit count; the
			// other fields use 0 or the empty string.
			this.PinLength = -1;
			this.RoomCaps = 0;
			this.MemberCaps = 0;
			this.DeleteAfterDays = 0;
			this.DeleteAfterDaysShort = 0;
			this.CheckTime = "";
			this.ActivationCheckInterval = 0;
			this.ActivationDeltaPre = 0;
			this.ActivationDeltaPost = 0;
			this.DialInIdLength = -1;
		}

		#endregion

		#region ATTConferenceData - ParseData

		/// <summary>
		/// Checks and parses the given Telephony API data for known options and required fields (where applicable) of the Config option.
		/// </summary>
		/// <param name="a_data">The Telephony API data (object).</param>
		public void ParseData(object a_data, CnoServiceClass a_cnoService = null)
		{
			// The service argument is not used in parsing.
			ParseFeatureConferenceData(a_data);
		}

		private void ParseFeatureConferenceData(object a_data)
		{
			// Clearing again makes repeated ParseData calls on one instance independent of earlier
			// data.
			Clear();

			this.PinLength = ATTCltRoot.GetOptionInt(a_data, "PinLength", -1);

			this.RoomCaps         = (enumConferenceRoomCaps)ATTCltRoot.GetOptionInt(a_data, "RoomCaps", 0);
			this.MemberCaps       = (enumConferenceMemberCaps)ATTCltRoot.GetOptionInt(a_data, "MemberCaps", 0);

			this.DeleteAfterDays       = ATTCltRoot.GetOptionInt(a_data, "DeleteAfterDays", 0);
			this.DeleteAfterDaysShort  = ATTCltRoot.GetOptionInt(a_data, "DeleteAfterDaysShort", 0);
			this.CheckTime             = ATTCltRoot.GetOptionString(a_data, "CheckTime", "");

			this.ActivationCheckInterval = ATTCltRoot.GetOptionInt(a_data, "ActivationCheckInterval", 0);
			this.ActivationDeltaPre      = ATTCltRoot.GetOptionInt(a_data, "ActivationDeltaPre", 0);
			this.ActivationDeltaPost     = ATTCltRoot.GetOptionInt(a_data, "ActivationDeltaPost", 0);
			this.DialInIdLength          = ATTCltRoot.GetOptionInt(a_data, "DialInIdLength", -1);
		}

		#endregion

		#region ATTConferenceData - serialization

		/// <inheritdoc cref="ATTConferenceData"/>
		protected ATTConferenceData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			// All "cno" keys must be present in every version; a missing key makes GetInt32 or
			// GetString throw.
			byte nVersion = info.GetByte("ver");

			// Laden (vers. unabhängig):
			this.PinLength = info.GetInt32("cnoPinLength");
			// Caps are stored as uint; the cast back relies on the enum accepting that width.
			this.RoomCaps = (enumConferenceRoomCaps)info.GetUInt32("cnoRoomCaps");
			this.MemberCaps = (enumConferenceMemberCaps)info.GetUInt32("cnoMemberCaps");

			this.DeleteAfterDays = info.GetInt32("cnoDeleteAfterDays");
			this.DeleteAfterDaysShort = info.GetInt32("cnoDeleteAfterDaysShort");
			this.CheckTime = info.GetString("cnoCheckTime");

			this.ActivationCheckInterval = info.GetInt32("cnoActivationCheckInterval");
			this.ActivationDeltaPre = info.GetInt32("cnoActivationDeltaPre");
			this.ActivationDeltaPost = info.GetInt32("cnoActivationDeltaPost");

			// Version 1 streams have no dial-in ID length, so it keeps the default int 0, not the
			// -1 that Clear would set, because Clear is not called here.
			if (nVersion >= 2)
			{
				this.DialInIdLength = info.GetInt32("dialInIdLength");
			}
		}

		/// <inheritdoc cref="ATTConferenceData"/>
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			// Speichern:
			info.AddValue("ver", m_streamVersion);
			info.AddValue("cnoPinLength", this.PinLength);
			info.AddValue("cnoRoomCaps", (uint)this.RoomCaps);
			info.AddValue("cnoMemberCaps", (uint)this.MemberCaps);

			info.AddValue("cnoDeleteAfterDays", this.DeleteAfterDays);
			info.AddValue("cnoDeleteAfterDaysShort", this.DeleteAfterDaysShort);
			info.AddValue("cnoCheckTime", this.CheckTime);

			info.AddValue("cnoActivationCheckInterval", this.ActivationCheckInterval);
			info.AddValue("cnoActivationDeltaPre", this.ActivationDeltaPre);
			info.AddValue("cnoActivationDeltaPost", this.ActivationDeltaPost);

			// DialInIdLength is always written, matching stream version 2.
			info.AddValue("dialInIdLength", this.DialInIdLength);
		}

		#endregion

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>string representation of options.</returns>
		public override string ToString()
		{
			// The result is the same option string format that ParseData reads, written with the
			// option names it expects.
			String oData = "";

			ATTCltRoot.AddOptionInt(ref oData, "PinLength", this.PinLength);

			ATTCltRoot.AddOptionInt(ref oData, "RoomCaps", (int)this.RoomCaps);
			ATTCltRoot.AddOptionInt(ref oData, "MemberCaps", (int)this.MemberCaps);

			ATTCltRoot.AddOptionInt(ref oData, "DeleteAfterDays", this.DeleteAfterDays);
			ATTCltRoot.AddOptionInt(ref oData, "DeleteAfterDaysShort", this.DeleteAfterDaysShort);
			ATTCltRoot.AddOptionString(ref oData, "CheckTime", this.CheckTime);

			ATTCltRoot.AddOptionInt(ref oData, "ActivationCheckInterval", this.ActivationCheckInterval);
			ATTCltRoot.AddOptionInt(ref oData, "ActivationDeltaPre", this.ActivationDeltaPre);
			ATTCltRoot.AddOptionInt(ref oData, "ActivationDeltaPost", this.ActivationDeltaPost);
			ATTCltRoot.AddOptionInt(ref oData, "DialInIdLength", this.DialInIdLength);

			return oData;
		}

		/// <inheritdoc cref="ATTConferenceData"/>
		object ICloneable.Clone()
		{
			// The clone is built through the parameterless constructor and every property is
			// copied over; a new property must be added here, in Equals, in ToString and in both
			// serialization methods.
			ATTConferenceData clone = new ATTConferenceData();

			clone.PinLength = this.PinLength;
			clone.RoomCaps = this.RoomCaps;
			clone.MemberCaps = this.MemberCaps;

			clone.DeleteAfterDays = this.DeleteAfterDays;
			clone.DeleteAfterDaysShort = this.DeleteAfterDaysShort;
			// CheckTime is a string and so immutable; sharing the reference is enough.
			clone.CheckTime = this.CheckTime;

			clone.ActivationCheckInterval = this.ActivationCheckInterval;
			clone.ActivationDeltaPre = this.ActivationDeltaPre;
			clone.ActivationDeltaPost = this.ActivationDeltaPost;

			clone.DialInIdLength = this.DialInIdLength;

			return clone;
		}

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>
		/// A clone of this instance.
		/// </returns>
		public ATTConferenceData Clone()
		{
			return (this as ICloneable).Clone() as ATTConferenceData;
		}

		/// <inheritdoc cref="ATTConferenceData"/>
		public bool Equals(ATTConferenceData a_other)
		{
			if (object.ReferenceEquals(a_other, this))
				return true;

            if (a_other == null)
                return false;

			// CheckTime is compared by ordinal string value, so "8:00" and "08:00" count as
			// different.
			return
				this.PinLength == a_other.PinLength &&
				this.RoomCaps == a_other.RoomCaps &&
				this.MemberCaps == a_other.MemberCaps &&
				this.DeleteAfterDays == a_other.DeleteAfterDays &&
				this.DeleteAfterDaysShort == a_other.DeleteAfterDaysShort &&
				this.CheckTime == a_other.CheckTime &&
				this.ActivationCheckInterval == a_other.ActivationCheckInterval &&
				this.ActivationDeltaPre == a_other.ActivationDeltaPre &&
				this.ActivationDeltaPost == a_other.ActivationDeltaPost &&
				this.DialInIdLength == a_other.DialInIdLength;
		}
	}

}
