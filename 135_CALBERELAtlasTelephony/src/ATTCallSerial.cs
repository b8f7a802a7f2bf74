/*
 * Holds a serializable snapshot of one telephone call: identifiers, line data, state and flag bit
 * fields, timestamps, the list of call parties, and optional attachments such as call data,
 * partner calls, tracking, follow-ups and agents. A custom serialization pair writes the state
 * with a version byte and a bitmask that marks which optional members are present. The
 * deserialization constructor reads back only what the stream's version and mask announce. Parties
 * live in a sorted list, and the setters normalize numbers with the instance's call number format
 * before inserting them. Lookups for four standard roles fall back to cached empty placeholders,
 * and equality, cloning and ToString walk the same fields.
 */
namespace CALBEREL.Atlas.Telephony {
	using System.Linq;
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.Serialization;
	using System.Security.Permissions;
	using System.Text;

	/// <summary>
	/// Serializable object holding call information.
	/// </summary>
	[Serializable]
	[KnownType(typeof(ATGuid))]
	[KnownType(typeof(ATTCallData))]
	[KnownType(typeof(ATTCallNumber))]
	[KnownType(typeof(ATTPartnerCallList))]
	[KnownType(typeof(ATTCallTracking))]
	[KnownType(typeof(ATTCallPartyList))]
	[KnownType(typeof(ATTCallParty))]
	[KnownType(typeof(ATTCallFollowUpList))]
	[KnownType(typeof(ATTCallFollowUp))]
	[KnownType(typeof(ATTAgentInfoList))]
	[KnownType(typeof(ATTAgentInfo))]

	public class ATTCallSerial : ICloneable, ISerializable, System.IEquatable<ATTCallSerial> {
		/// <summary>
		/// Set only by the constructors, deserialization and cloning; SetCallParty passes it to
		/// ATTCallNumber.AutoUpdate so every stored party number is normalized to this format.
		/// </summary>
		private enumCallNumberFormat m_cnoFormat;
		/// <summary>Current stream version (ATAPI V2).</summary>
		private const byte m_streamVersion = 10;
		/// <summary>(CTI).</summary>
		private ATGuid m_guid = ATGuid.EmptyGuid();
		/// <summary>(CTL).</summary>
		private ATGuid m_user = ATGuid.EmptyGuid();
		/// <summary>
		/// Null means absent; GetObjectData writes "callid" and sets mask bit 1 only when this is
		/// non-null.
		/// </summary>
		private string m_callID = null;
		/// <summary>
		/// Null means absent; serialized under mask bit 8 and read back only from streams newer
		/// than version 5.
		/// </summary>
		private string m_trunkID = null;
		private string m_lineName = "";
		private string m_lineAddress = "";
		/// <summary>
		/// Optional; when null the LineAddressNumber getter builds a number from m_lineAddress
		/// instead. Serialized under mask bit 2.
		/// </summary>
		private ATTCallNumber m_lineAddressNumber = null;
		private string m_providerInfo = string.Empty;
		/// <summary>
		/// Current state and flags; the history pair below holds the previous values and is
		/// serialized, cleared, compared and cloned alongside them.
		/// </summary>
		private enumCallStates m_state;
		private enumCallStateFlags m_flags;
		private enumCallStateFlags2 m_flags2;
		private enumCallStates m_stateHistory;
		private enumCallStateFlags m_flagsHistory;
		private enumTransferModes m_transferModes;
		private enumCompleteModes m_completeModes;
		/// <summary>
		/// Both info bit fields are read back only from streams newer than version 2; older streams
		/// leave them at their default.
		/// </summary>
		private enumCallInfo m_infos;
		private enumCallInfo m_infosRO;
		/// <summary>
		/// Sorted party list, filled through AddSorted; always serialized, unlike the optional
		/// members guarded by the mask.
		/// </summary>
		private ATTCallPartyList m_partys = new ATTCallPartyList();
		/// <summary>
		/// Cache of empty placeholder parties handed out by GetCallParty for missing standard
		/// roles. It stays separate from m_partys, so placeholders never reach CallPartyList,
		/// serialization, Equals or Clone.
		/// </summary>
		private Lazy<ATTCallPartyList> m_emptypartys = new Lazy<ATTCallPartyList>();
		private string m_userUserInfo = "";
		private string m_parkAddress = "";
		/// <summary>
		/// DateTime.MinValue is the unset value used both here and by Clear.
		/// </summary>
		private DateTime m_timeStarted = DateTime.MinValue;
		private DateTime m_timeConnected = DateTime.MinValue;
		private DateTime m_timeFinished = DateTime.MinValue;
		private TimeSpan m_timeSpanConnected = TimeSpan.Zero;
		/// <summary>
		/// Null is written as "hascalldata" false with no "calldata" entry.
		/// </summary>
		private ATTCallData m_callData = null;
		/// <summary>
		/// Serialized under mask bit 4, but read back only from streams newer than version 3.
		/// </summary>
		private ATTPartnerCallList m_partnerCalls = null;
		/// <summary>
		/// One shared empty array returned by FollowUp when no follow-up list exists, so that
		/// getter allocates nothing in the empty case.
		/// </summary>
		private static readonly ATTCallFollowUp[] m_emptyFollowUp = new ATTCallFollowUp[0];
		/// <summary>
		/// Serialized under mask bit 16.
		/// </summary>
		private ATTCallNumber m_assistedNumber = null;
		private enumTelErrors m_lastError;
		/// <summary>
		/// The remaining optional members use mask bits 32 (tracking), 64 (follow-up) and 128
		/// (agents).
		/// </summary>
		private ATTCallTracking m_callTracking = null;
		private ATTCallFollowUpList m_followUp = null;
		private ATTAgentInfoList m_agents = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="a_cnoFormat">specifies call number format.</param>
		public ATTCallSerial(enumCallNumberFormat a_cnoFormat) {
			// Only the format is set; every other field keeps its initializer value.
			m_cnoFormat = a_cnoFormat;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public ATTCallSerial() {
			// Without a format, AutoUpdate in SetCallParty receives CNFMT_UNKNOWN.
			m_cnoFormat = Telephony.enumCallNumberFormat.CNFMT_UNKNOWN;
		}

		/// <summary>
		/// Constructor for deserialization.
		/// </summary>
		/// <param name="info">info.</param>
		/// <param name="context">context.</param>
		protected ATTCallSerial(SerializationInfo info, StreamingContext context) {
			// The version byte is read first because it decides which later keys exist. Keys
			// present since the first version are read unconditionally; each later block is gated
			// on the version. Example: a version 3 stream yields the mask, complete modes and
			// infos, while park address, user, error, flags2, provider info and connect time keep
			// their initializer values.
			byte streamVersion = info.GetByte("ver");
			m_cnoFormat = (enumCallNumberFormat)info.GetUInt32("cnoFormat");
			m_guid = (ATGuid)info.GetValue("guid", typeof(ATGuid));
			m_lineName = info.GetString("name");
			m_lineAddress = info.GetString("address");
			m_state = (enumCallStates)info.GetUInt32("state");
			m_flags = (enumCallStateFlags)info.GetUInt32("flags");
			m_stateHistory = (enumCallStates)info.GetUInt32("statehist");
			m_flagsHistory = (enumCallStateFlags)info.GetUInt32("flagshist");
			m_transferModes = (enumTransferModes)info.GetUInt32("transfer");
			m_partys = (ATTCallPartyList)info.GetValue("partys", typeof(ATTCallPartyList));
			m_userUserInfo = info.GetString("userinfo");
			// SpecifyKind only relabels the stored value as UTC; it does not convert the clock
			// time.
			m_timeStarted = DateTime.SpecifyKind(info.GetDateTime("tstarted"), DateTimeKind.Utc);
			m_timeFinished = DateTime.SpecifyKind(info.GetDateTime("tfinished"), DateTimeKind.Utc);
			m_timeSpanConnected = (TimeSpan)info.GetValue("tconnected", typeof(TimeSpan));
			// The flag tells whether the "calldata" key was written at all; without it m_callData
			// stays null.
			bool hasCallData = info.GetBoolean("hascalldata");
			if (hasCallData) {
				m_callData = (ATTCallData)info.GetValue("calldata", typeof(ATTCallData));
			}

			// Version 1 streams carry no mask, so it stays 0 and every mask-guarded member stays
			// null.
			int mask = 0;

			if (streamVersion > 1) {
				mask = info.GetInt32("mask");
			}

			// Bits 1 and 2 need no version check beyond the mask itself, since the mask exists
			// only from version 2 on.
			if ((mask & 1) != 0) {
				m_callID = info.GetString("callid");
			}

			if ((mask & 2) != 0) {
				m_lineAddressNumber = (ATTCallNumber)info.GetValue("address2", typeof(ATTCallNumber));
			}

			if (streamVersion > 2) {
				m_completeModes = (enumCompleteModes)info.GetUInt32("complete");
				m_infos = (enumCallInfo)info.GetUInt32("infos");
				m_infosRO = (enumCallInfo)info.GetUInt32("infosRO");
			}

			if (streamVersion > 3) {
				m_parkAddress = info.GetString("parkaddress");

				// Bit 4 is honored only inside this version block, so a set bit in an older stream
				// is ignored.
				if ((mask & 4) != 0) {
					m_partnerCalls = (ATTPartnerCallList)info.GetValue("partnercalls", typeof(ATTPartnerCallList));
				}
			}

			if (streamVersion > 4) {
				m_user = (ATGuid)info.GetValue("user", typeof(ATGuid));
			}

			if (streamVersion > 5) {
				m_lastError = (enumTelErrors)info.GetUInt32("error");
				m_flags2 = (enumCallStateFlags2)info.GetUInt32("flags2");

				// Trunk ID and assisted number share the version 6 gate with error and flags2.
				if ((mask & 8) != 0) {
					m_trunkID = info.GetString("trunkid");
				}

				if ((mask & 16) != 0) {
					m_assistedNumber = (ATTCallNumber)info.GetValue("assisted", typeof(ATTCallNumber));
				}
			}

			// Example: a version 7 stream with mask 33 (1 + 32) restores both the call ID and the
			// tracking object.
			if (streamVersion > 6 && (mask & 32) != 0) {
				m_callTracking = (ATTCallTracking)info.GetValue("tracking", typeof(ATTCallTracking));
			}

			if (streamVersion > 7) {
				m_providerInfo = info.GetString("providerinfo");
			}

			if (streamVersion > 8) {
				m_timeConnected = DateTime.SpecifyKind(info.GetDateTime("dtconnected"), DateTimeKind.Utc);
			}

			// Follow-up and agent lists exist only in version 10 streams, the version this class
			// writes.
			if (streamVersion > 9) {
				if ((mask & 64) != 0) {
					m_followUp = (ATTCallFollowUpList)info.GetValue("followup", typeof(ATTCallFollowUpList));
				}

				if ((mask & 128) != 0) {
					m_agents = (ATTAgentInfoList)info.GetValue("agents", typeof(ATTAgentInfoList));
				}
			}
		}

		/// <summary>
		/// Necessary for serialization.
		/// </summary>
		/// <param name="info">info.</param>
		/// <param name="context">context.</param>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
			// Every non-optional key is written regardless of version, so a stream written here
			// always satisfies each version gate in the deserialization constructor. Key order is
			// irrelevant because values are looked up by name.
			info.AddValue("ver", m_streamVersion);
			info.AddValue("cnoFormat", (uint)m_cnoFormat);
			// Passing the runtime type records the concrete type of each nested object for the
			// formatter.
			info.AddValue("guid", m_guid, m_guid.GetType());
			info.AddValue("user", m_user, m_user.GetType());
			info.AddValue("name", m_lineName);
			info.AddValue("address", m_lineAddress);
			info.AddValue("providerinfo", m_providerInfo);
			info.AddValue("state", (uint)m_state);
			info.AddValue("flags", (uint)m_flags);
			info.AddValue("statehist", (uint)m_stateHistory);
			info.AddValue("flagshist", (uint)m_flagsHistory);
			info.AddValue("transfer", (uint)m_transferModes);
			info.AddValue("complete", (uint)m_completeModes);
			info.AddValue("infos", (uint)m_infos);
			info.AddValue("infosRO", (uint)m_infosRO);
			info.AddValue("partys", m_partys, m_partys.GetType());
			info.AddValue("userinfo", m_userUserInfo);
			info.AddValue("parkaddress", m_parkAddress);
			info.AddValue("tstarted", m_timeStarted);
			info.AddValue("dtconnected", m_timeConnected);
			info.AddValue("tfinished", m_timeFinished);
			// The connected duration goes out as a TimeSpan value, matching the GetValue call that
			// reads it back.
			info.AddValue("tconnected", m_timeSpanConnected, m_timeSpanConnected.GetType());

			// The boolean marker lets the reader skip "calldata" instead of reading a null value.
			if (m_callData == null) {
				info.AddValue("hascalldata", false);
			} else {
				info.AddValue("hascalldata", true);
				info.AddValue("calldata", m_callData, m_callData.GetType());
			}

			// Each optional member adds its bit only when it is written. Example: call ID plus
			// tracking gives 1 | 32 = 33.
			int mask = 0;

			if (m_callID != null) {
				mask |= 1;
				info.AddValue("callid", m_callID);
			}

			if (m_lineAddressNumber != null) {
				mask |= 2;
				info.AddValue("address2", m_lineAddressNumber, m_lineAddressNumber.GetType());
			}

			if (m_partnerCalls != null) {
				mask |= 4;
				info.AddValue("partnercalls", m_partnerCalls, m_partnerCalls.GetType());
			}

			if (m_trunkID != null) {
				mask |= 8;
				info.AddValue("trunkid", m_trunkID);
			}

			if (m_assistedNumber != null) {
				mask |= 16;
				info.AddValue("assisted", m_assistedNumber, m_assistedNumber.GetType());
			}

			if (m_callTracking != null) {
				mask |= 32;
				info.AddValue("tracking", m_callTracking, m_callTracking.GetType());
			}

			if (m_followUp != null) {
				mask |= 64;
				info.AddValue("followup", m_followUp, m_followUp.GetType());
			}

			if (m_agents != null) {
				mask |= 128;
				info.AddValue("agents", m_agents, m_agents.GetType());
			}

			// The mask goes last, after every bit has been set; the reader looks it up by name, so
			// its position does not matter.
			info.AddValue("error", (uint)m_lastError);
			info.AddValue("flags2", (uint)m_flags2);
			info.AddValue("mask", mask);
		}

		/// <summary>
		/// Clears all values.
		/// </summary>
		public void Clear() {
			// Resets fields to their initializer values, except m_cnoFormat, which keeps the
			// format chosen at construction.
			m_guid = ATGuid.EmptyGuid();
			m_user = ATGuid.EmptyGuid();
			m_callID = null;
			m_lineName = "";
			m_lineAddress = "";
			m_lineAddressNumber = null;
			m_state = enumCallStates.CS_UNKNOWN;
			m_flags = enumCallStateFlags.CSF_EMPTY;
			m_stateHistory = enumCallStates.CS_UNKNOWN;
			m_flagsHistory = enumCallStateFlags.CSF_EMPTY;
			m_transferModes = enumTransferModes.TRANSFER_UNKNOWN;
			m_completeModes = enumCompleteModes.COMPLETE_UNKNOWN;
			m_infos = enumCallInfo.CALLINFO_UNKNOWN;
			m_infosRO = enumCallInfo.CALLINFO_UNKNOWN;
			// The party list is emptied in place rather than replaced; the placeholder cache is
			// left as it is.
			ClearCallPartys();
			// ClearFollowUp empties the list but keeps the object, so a later serialization still
			// sets bit 64 and writes an empty list.
			ClearFollowUp();
			m_userUserInfo = "";
			m_parkAddress = "";
			m_timeStarted = DateTime.MinValue;
			m_timeConnected = DateTime.MinValue;
			m_timeFinished = DateTime.MinValue;
			m_timeSpanConnected = TimeSpan.Zero;
			m_callData = null;
			m_partnerCalls = null;
			m_flags2 = enumCallStateFlags2.CSA2_EMPTY;
			m_assistedNumber = null;
			m_trunkID = null;
			m_lastError = enumTelErrors.TEL_ERROR_NONE;
			m_providerInfo = string.Empty;
			m_callTracking = null;
			m_agents = null;
		}

		/// <summary>
		/// Removes only real parties; placeholders cached by GetCallParty survive.
		/// </summary>
		public void ClearCallPartys() {
			m_partys.Clear();
		}

		/// <summary>Call number format.</summary>
		public enumCallNumberFormat CallNumberFormat { get { return m_cnoFormat; } }
		/// <summary>Call member identification (CTI).</summary>
		public ATGuid Guid {
			get { return m_guid; }
			set { m_guid = value; }
		}

		/// <summary>User identification (CTL).</summary>
		public ATGuid User {
			get { return m_user; }
			set { m_user = value; }
		}

		/// <summary>Call-ID</summary>
		public string CallID {
			get { return m_callID; }
			set { m_callID = value; }
		}

		/// <summary>Trunk-ID</summary>
		public string TrunkID {
			get { return m_trunkID; }
			set { m_trunkID = value; }
		}

		/// <summary>Name of the line.</summary>
		public string LineName {
			get { return m_lineName; }
			set {
				// The setter maps null to an empty string; LineAddress, ProviderInfo, ParkAddress
				// and UserUserInfo do the same.
				if (value == null) {
					m_lineName = "";
				} else {
					m_lineName = value;
				}
			}
		}

		/// <summary>Telephone number of the line (digits only).</summary>
		public string LineAddress {
			get { return m_lineAddress; }
			set {
				if (value == null) {
					m_lineAddress = "";
				} else {
					m_lineAddress = value;
				}
			}
		}

		/// <summary>Telephone number of the line.</summary>
		public ATTCallNumber LineAddressNumber {
			// Without an explicit number, each read builds a new object from m_lineAddress, so
			// changes made to the returned number are not stored.
			get { return m_lineAddressNumber == null ? new ATTCallNumber(m_lineAddress) : m_lineAddressNumber; }
			set { m_lineAddressNumber = value; }
		}

		/// <summary>Telephone system and additional Provider infos.</summary>
		public string ProviderInfo {
			get { return m_providerInfo; }
			set {
				if (value == null) {
					m_providerInfo = string.Empty;
				} else {
					m_providerInfo = value;
				}
			}
		}

		/// <summary>Call state number.</summary>
		public enumCallStates State {
			get { return m_state; }
			set { m_state = value; }
		}

		/// <summary>Call state specific flags.</summary>
		public enumCallStateFlags Flags {
			get { return m_flags; }
			set { m_flags = value; }
		}

		/// <summary>Call state specific flags 2.</summary>
		public enumCallStateFlags2 Flags2 {
			get { return m_flags2; }
			set { m_flags2 = value; }
		}

		/// <summary>Previous call state number.</summary>
		public enumCallStates StateHistory {
			get { return m_stateHistory; }
			set { m_stateHistory = value; }
		}

		/// <summary>Call state specific flags.</summary>
		public enumCallStateFlags FlagsHistory {
			get { return m_flagsHistory; }
			set { m_flagsHistory = value; }
		}

		/// <summary>Presented modes for Call Transfer.</summary>
		public enumTransferModes TransferModes {
			get { return m_transferModes; }
			set { m_transferModes = value; }
		}

		/// <summary>Presented modes for Call Complete.</summary>
		public enumCompleteModes CompleteModes {
			get { return m_completeModes; }
			set { m_completeModes = value; }
		}

		/// <summary>Bit field indicating changes in the <see cref="ATTCallSerial"/> object.</summary>
		public enumCallInfo Infos {
			get { return m_infos; }
			set { m_infos = value; }
		}

		/// <summary>Bit field debit field indicating changes in the <see cref="ATTCallSerial"/> object.</summary>
		public enumCallInfo InfosReadonly {
			get { return m_infosRO; }
			set { m_infosRO = value; }
		}

		/// <summary>
		/// Gets call party.
		/// </summary>
		/// <param name="a_nParty">role of calling party.</param>
		/// <param name="a_emptyToNull">a_emptyToNull.</param>
		/// <returns><see cref="ATTCallParty"/> with specific role or empty <see cref="ATTCallParty"/> if <see cref="ATTCallSerial"/> is not defined.</returns>
		public ATTCallParty GetCallParty(enumCallNumbers a_nParty, bool a_emptyToNull = false) {
			// Looks up real parties first. If none matches and a_emptyToNull is false, it checks
			// the placeholder cache, then creates an empty placeholder for the line, partner,
			// redirecting and redirection roles. It caches the placeholder so repeated calls
			// return the same instance, and never adds it to m_partys. Other roles, or
			// a_emptyToNull true, yield null.
			int pos = m_partys.IndexOf(a_nParty);

			if (pos >= 0) {
				return m_partys[pos];
			}

			if (!a_emptyToNull) {
				// Checking IsValueCreated first avoids creating the placeholder list just to
				// search it.
				if (m_emptypartys.IsValueCreated) {
					pos = m_emptypartys.Value.IndexOf(a_nParty);

					if (pos >= 0) {
						return m_emptypartys.Value[pos];
					}
				}

				if (a_nParty == enumCallNumbers.CN_LINE || a_nParty == enumCallNumbers.CN_PARTNER || a_nParty == enumCallNumbers.CN_REDIRECTING || a_nParty == enumCallNumbers.CN_REDIRECTION) {
					var cp = new ATTCallParty(a_nParty, ATTCallNumber.Empty, null, 0);
					// Touching Value creates the cache on first need; AddSorted keeps it ordered
					// like m_partys.
					m_emptypartys.Value.AddSorted(cp);
					return cp;
				}
			}

			return null;
		}

		/// <summary>
		/// Gets call parties.
		/// </summary>
		/// <param name="a_nParty">role of calling parties.</param>
		/// <param name="a_filterTransfers">drop transfer parties</param>
		/// <param name="a_filterEmptyNumbes">drop empty numbers</param>
		/// <returns><see cref="ATTCallParty"/> with specific role or empty <see cref="ATTCallParty"/> if <see cref="ATTCallSerial"/> is not defined.</returns>
		public ATTCallPartyList GetCallPartyAll(enumCallNumbers a_nParty = enumCallNumbers.CN_ALL_MASK, bool a_filterTransfers = false, bool a_filterEmptyNumbes = false) {
			// Matches by bitwise AND on PartyType, so the default CN_ALL_MASK keeps every non-null
			// party, and a combined role mask keeps any party sharing a bit. The two optional
			// filters then drop empty numbers and transfer parties. The result is a new list each
			// call.
			var al = new ATTCallPartyList();
			al.AddRange(m_partys.Where(x => x != null && (x.PartyType & a_nParty) != 0 && (!a_filterEmptyNumbes || !ATTCallNumber.IsNullOrEmpty(x.Number)) && (!a_filterTransfers || !x.IsTransferParty)));
			return al;
		}

		/// <summary>
		/// Returns party that represents line in the specific call.
		/// </summary>
		public ATTCallParty LineParty {
			// Never null, because CN_LINE is one of the roles GetCallParty fills with a
			// placeholder; the same holds for the three properties below.
			get { return GetCallParty(enumCallNumbers.CN_LINE, false); }
		}

		/// <summary>
		/// Returns party that represents call partner in the specific call.
		/// </summary>
		public ATTCallParty PartnerParty {
			get { return GetCallParty(enumCallNumbers.CN_PARTNER, false); }
		}

		/// <summary>
		/// Returns party that represents party redirecting call to line.
		/// </summary>
		public ATTCallParty RedirectingParty {
			get { return GetCallParty(enumCallNumbers.CN_REDIRECTING, false); }
		}

		/// <summary>
		/// Returns party that represents party redirecting call to line.
		/// </summary>
		public ATTCallParty RedirectionParty {
			get { return GetCallParty(enumCallNumbers.CN_REDIRECTION, false); }
		}

		/// <summary>
		/// Updates a call party in <see cref="CallPartyList"/>, replaces if already existing.
		/// </summary>
		/// <param name="a_newParty">Call Party value.</param>
		/// <param name="a_nParty">Use given numer instead of <paramref name="a_newParty"/>.Party.</param>
		public void SetCallParty(ATTCallParty a_newParty, enumCallNumbers? a_nParty = null) {
			// A null party is ignored. Otherwise a new party is built from the normalized number,
			// the input's name and reason, and either a_nParty or the input's own role; the
			// caller's object is not stored.
			if (a_newParty == null) {
				return;
			}

			var number = ATTCallNumber.AutoUpdate(a_newParty.Number, m_cnoFormat, true);
			a_newParty = new ATTCallParty(a_nParty ?? a_newParty.Party, number, a_newParty.Name, a_newParty.Reason);
			m_partys.AddSorted(a_newParty);
		}

		/// <summary>
		/// Updates a call party in <see cref="CallPartyList"/>, replaces if already existing.
		/// </summary>
		/// <param name="a_newPartyNumber">number of call party.</param>
		/// <param name="a_nParty">party type of call party.</param>
		public void SetCallParty(ATTCallNumber a_newPartyNumber, enumCallNumbers a_nParty) {
			// A null number is stored as ATTCallNumber.Empty rather than rejected.
			if (a_newPartyNumber == null) {
				a_newPartyNumber = ATTCallNumber.Empty;
			}

			var number = ATTCallNumber.AutoUpdate(a_newPartyNumber, m_cnoFormat, true);
			// Passing true skips placeholders, so only a real existing party lends its name and
			// reason to the replacement.
			var cp = GetCallParty(a_nParty, true);
			if (cp == null) {
				cp = new ATTCallParty(a_nParty, number, null, 0);
			} else {
				cp = new ATTCallParty(a_nParty, number, cp.Name, cp.Reason);
			}

			m_partys.AddSorted(cp);
		}

		/// <summary>
		/// Updates all call parties.
		/// </summary>
		/// <param name="a_newPartys">call party list value.</param>
		/// <remarks>This method help to update <see cref="ATTCallSerial"/> when you receive a round-trip object from server which is saved and is now received by client.</remarks>
		public void SetCallPartyList(ATTCallPartyList a_newPartys) {
			//
			// Reverse is here because the first call party can be a transfer and updates reason.
			//
			foreach (ATTCallParty party in Enumerable.Reverse(a_newPartys)) {
				// Each party goes through SetCallParty, so numbers are normalized and roles are
				// placed by AddSorted.
				SetCallParty(party);
			}
		}

		/// <summary>
		/// Gets a list of call parties.
		/// </summary>
		public ATTCallPartyList CallPartyList { get { return GetCallPartyAll(); } set { m_partys.Clear(); if (value != null) { SetCallPartyList(value); } } }


		/// <summary>
		/// Returns the count reported by the list's RemoveAll for the given role and optional
		/// filter.
		/// </summary>
		public int RemoveCallParty(enumCallNumbers a_nParty, Predicate<ATTCallParty> a_filter = null) {
			return m_partys.RemoveAll(a_nParty, a_filter);
		}

		/// <summary>
		/// Gets list of transfers.
		/// </summary>
		public ATTCallPartyList CallTransfers {
			// Builds a new sorted list on each read; the parties themselves are not copied here.
			get {
				var list = new ATTCallPartyList();
				foreach (ATTCallParty party in m_partys) {
					if (party.IsTransferParty) {
						list.AddSorted(party);
					}
				}

				return list;
			}
		}

		/// <summary>
		/// Used with call states <see cref="enumCallStates.CS_ONHOLD"/> -ed.
		/// </summary>
		public string ParkAddress {
			get { return m_parkAddress; }
			set {
				if (value == null) {
					m_parkAddress = "";
				} else {
					m_parkAddress = value;
				}
			}
		}

		/// <summary>
		/// Related Call List
		/// </summary>
		public ATTPartnerCallList PartnerCalls {
			// Null means no related calls and leaves mask bit 4 clear on serialization.
			get { return m_partnerCalls; }
			set { m_partnerCalls = value; }
		}

		/// <summary>
		/// Null is stored as an empty string, so this value always serializes as a string.
		/// </summary>
		public string UserUserInfo {
			get { return m_userUserInfo; }
			set {
				if (value == null) {
					m_userUserInfo = "";
				} else {
					m_userUserInfo = value;
				}
			}
		}

		/// <summary>
		/// The three time stamps start at DateTime.MinValue and are restored as UTC on
		/// deserialization.
		/// </summary>
		public DateTime TimeStarted {
			get { return m_timeStarted; }
			set { m_timeStarted = value; }
		}

		public DateTime TimeConnected {
			get { return m_timeConnected; }
			set { m_timeConnected = value; }
		}

		public DateTime TimeFinished {
			get { return m_timeFinished; }
			set { m_timeFinished = value; }
		}

		/// <summary>
		/// Starts at TimeSpan.Zero and is serialized as a TimeSpan value under "tconnected".
		/// </summary>
		public TimeSpan TimeSpanConnected {
			get { return m_timeSpanConnected; }
			set { m_timeSpanConnected = value; }
		}

		/// <summary>
		/// Format content as call history string.
		/// </summary>
		/// <param name="a_throw">Throw exceptions instead of return errors.</param>
		/// <returns>Resault as string value.</returns>
		public string FormatCallHistory(bool a_throw = false)
		{
			// Delegates to the shared formatter in ATTCltRoot, passing this call and the a_throw
			// choice.
			return ATTCltRoot.FormatCallHistory(this, true, null, a_throw);
		}

		/// <summary>
		/// Gets and sets call user transfer data entered by the user.
		/// </summary>
		public ATTCallData CallData {
			get { return m_callData; }
			set { m_callData = value; }
		}

		/// <summary>
		/// Gets and sets call monitor and recording information.
		/// </summary>
		public ATTCallTracking CallTracking {
			get { return m_callTracking; }
			set { m_callTracking = value; }
		}

		/// <summary>
		/// Used with for combined presentation.
		/// </summary>
		public ATTCallNumber AssistedNumber {
			get { return m_assistedNumber; }
			set { m_assistedNumber = value; }
		}

		/// <summary>
		/// Gets and sets last error code.
		/// </summary>
		public enumTelErrors LastError {
			get { return m_lastError; }
			set { m_lastError = value; }
		}

		/// <summary>
		/// Gets all follow up information.
		/// </summary>
		public ATTCallFollowUp[] FollowUp { get { return m_followUp?.ToArray() ?? m_emptyFollowUp; } }

		/// <summary>
		/// Clears follow up information.
		/// </summary>
		public void ClearFollowUp() {
			// A missing list is left missing; an existing list is emptied but kept.
			if (m_followUp != null) {
				m_followUp.Clear();
			}
		}

		/// <summary>
		/// Adds a follow up information to the list.
		/// </summary>
		/// <param name="a_followUp">follow up information.</param>
		/// <param name="a_onlyOne">if set, old information will be removed from list first.</param>
		/// <returns>true indicates that the specified element was merged into the <see cref="ATTCallFollowUpList"/>.</returns>
		public bool AddFollowUp(ATTCallFollowUp a_followUp, bool a_onlyOne = false) {
			// The list is created on first add, so FollowUp returns the shared empty array until
			// then. The result and the a_onlyOne handling come from the list's AddSorted.
			if (m_followUp == null) {
				m_followUp = new ATTCallFollowUpList();
			}

			return m_followUp.AddSorted(a_followUp, a_onlyOne);
		}

		/// <summary>
		/// Gets or sets agent information for the call.
		/// </summary>
		public ATTAgentInfoList Agents { get { return m_agents; } set { m_agents = value; } }
#region operators

		/// <summary>
		/// Reference identity short-circuits first, then scalar fields are compared, then nested
		/// objects. Parties are compared position by position, so two calls with the same parties
		/// in different list order are unequal; both lists being kept sorted is what makes this
		/// meaningful.
		/// </summary>
		public bool Equals(ATTCallSerial a_other) {
			if ((object) this == (object) a_other) {
				return true;
			}

			if (a_other == null) {
				return false;
			}

			bool eq = (
				m_cnoFormat == a_other.m_cnoFormat &&
				m_providerInfo == a_other.m_providerInfo &&
				m_guid == a_other.m_guid &&
				m_user == a_other.m_user &&
				m_callID == a_other.m_callID &&
				m_lineName == a_other.m_lineName &&
				m_lineAddress == a_other.m_lineAddress &&
				m_lineAddressNumber == a_other.m_lineAddressNumber &&
				m_state == a_other.m_state &&
				m_flags == a_other.m_flags &&
				m_flags2 == a_other.m_flags2 &&
				m_stateHistory == a_other.m_stateHistory &&
				m_flagsHistory == a_other.m_flagsHistory &&
				m_transferModes == a_other.m_transferModes &&
				m_completeModes == a_other.m_completeModes &&
				m_infos == a_other.m_infos &&
				m_infosRO == a_other.m_infosRO &&
				m_userUserInfo == a_other.m_userUserInfo &&
				m_parkAddress == a_other.m_parkAddress &&
				m_timeStarted == a_other.m_timeStarted &&
				m_timeConnected == a_other.m_timeConnected &&
				m_timeFinished == a_other.m_timeFinished &&
				m_timeSpanConnected == a_other.m_timeSpanConnected &&
				m_assistedNumber == a_other.m_assistedNumber &&
				m_trunkID == a_other.m_trunkID &&
				m_lastError == a_other.m_lastError);

			// Returning early skips the more costly nested comparisons once any scalar differs.
			if (!eq) {
				return eq;
			}

			// Here a null on only one side is unequal without calling any Equals.
			if (m_callData != null) {
				if (!m_callData.Equals(a_other.m_callData)) {
					return false;
				}
			} else {
				if (a_other.m_callData != null) {
					return false;
				}
			}

			if (m_partys.Count != a_other.m_partys.Count) {
				return false;
			}

			for (int i = 0; i < m_partys.Count; i++) {
				if (!m_partys[i].Equals(a_other.m_partys[i])) {
					return false;
				}
			}

			// When only the other side has a list, the result depends on what that list's Equals
			// returns for null; tracking, follow-up and agents use the same pattern.
			if (m_partnerCalls != null) {
				if (!m_partnerCalls.Equals(a_other.m_partnerCalls)) {
					return false;
				}
			} else {
				if (a_other.m_partnerCalls != null) {
					if (!a_other.m_partnerCalls.Equals(m_partnerCalls)) {
						return false;
					}
				}
			}

			if (m_callTracking != null) {
				if (!m_callTracking.Equals(a_other.m_callTracking)) {
					return false;
				}
			} else {
				if (a_other.m_callTracking != null) {
					if (!a_other.m_callTracking.Equals(m_callTracking)) {
						return false;
					}
				}
			}

			if (m_followUp != null) {
				if (!m_followUp.Equals(a_other.m_followUp)) {
					return false;
				}
			} else {
				if (a_other.m_followUp != null) {
					if (!a_other.m_followUp.Equals(m_followUp)) {
						return false;
					}
				}
			}

			if (m_agents != null) {
				if (!m_agents.Equals(a_other.m_agents)) {
					return false;
				}
			} else {
				if (a_other.m_agents != null) {
					if (!a_other.m_agents.Equals(m_agents)) {
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// The as-cast turns any non-ATTCallSerial argument into null, which the typed overload
		/// treats as unequal.
		/// </summary>
		public override bool Equals(object a_other) {
			return Equals(a_other as ATTCallSerial);
		}

		public override int GetHashCode() {
			// Hashes only the two identifiers, both of which Equals also compares; changing Guid
			// or User while the object is a key in a hash table changes its bucket.
			return ATCSServices.CombineHashCodes(m_guid.GetHashCode(), m_user.GetHashCode());
		}
#endregion operators
		/// <summary>
		/// Returns string representation.
		/// </summary>
		/// <returns>Multi-line listing of the call values and its parties.</returns>
		public override string ToString() {
			// Lists a subset of the fields one per line, then each party, partner call and
			// follow-up entry. Times use the "G" format of the current culture.
			var sb = new StringBuilder();

			sb.Append("ATTCallSerial:");
			sb.AppendLine();
			sb.AppendFormat("CnoFormat: {0}", ATTCltRoot.EnumToString((int)m_cnoFormat, "enumCallNumberFormat"));
			sb.AppendLine();
			sb.AppendFormat("Guid: {0}", m_guid);
			sb.AppendLine();
			sb.AppendFormat("User: {0}", m_user);
			sb.AppendLine();
			sb.AppendFormat("Line: {0} ({1}, {2})", m_lineName, m_lineAddress, m_providerInfo);
			sb.AppendLine();
			sb.AppendFormat("State: {0}", ATTCltRoot.EnumToString((int)m_state, "enumCallStates"));
			sb.AppendLine();
			sb.AppendFormat("Flags: {0}", ATTCltRoot.EnumToString((int)m_flags, "enumCallStateFlags"));
			sb.AppendLine();
			sb.AppendFormat("Flags2: {0}", ATTCltRoot.EnumToString((int)m_flags2, "enumCallStateFlags2"));
			sb.AppendLine();
			sb.AppendFormat("StateHistory: {0}", ATTCltRoot.EnumToString((int)m_stateHistory, "enumCallStates"));
			sb.AppendLine();
			sb.AppendFormat("FlagsHistory: {0}", ATTCltRoot.EnumToString((int)m_flagsHistory, "enumCallStateFlags"));
			sb.AppendLine();
			sb.AppendFormat("TransferModes: {0}", ATTCltRoot.EnumToString((int)m_transferModes, "enumTransferModes"));
			sb.AppendLine();
			sb.AppendFormat("CompleteModes: {0}", ATTCltRoot.EnumToString((int)m_completeModes, "enumCompleteModes"));
			sb.AppendLine();
			sb.AppendFormat("Info: {0}", ATTCltRoot.EnumToString((int)m_infos, "enumCallInfo"));
			sb.AppendLine();
			sb.AppendFormat("InfoReadonly: {0}", ATTCltRoot.EnumToString((int)m_infosRO, "enumCallInfo"));
			sb.AppendLine();
			sb.AppendFormat("UserUser: {0}", m_userUserInfo);
			sb.AppendLine();
			sb.AppendFormat("TimeStarted: {0}", m_timeStarted.ToString("G"));
			sb.AppendLine();
			sb.AppendFormat("TimeConnected: {0}", m_timeConnected.ToString("G"));
			sb.AppendLine();
			sb.AppendFormat("TimeFinished: {0}", m_timeFinished.ToString("G"));
			sb.AppendLine();
			sb.AppendFormat("TimeSpanConnected: {0}", m_timeSpanConnected.ToString());
			sb.AppendLine();
			sb.AppendFormat("AssistedNumber: {0}", m_assistedNumber);
			sb.AppendLine();
			sb.AppendFormat("CallID: {0}", m_callID);
			sb.AppendLine();
			sb.AppendFormat("CallData: {0}", m_callData);
			sb.AppendLine();
			sb.AppendFormat("LastError: {0}", ATTCltRoot.EnumToString((int)m_lastError, "enumTelErrors"));
			sb.AppendLine();

			foreach (ATTCallParty party in m_partys) {
				sb.Append(party.ToString());
				sb.AppendLine();
			}

			if (m_partnerCalls != null) {
				foreach (ATTPartnerCall pcall in m_partnerCalls) {
					sb.Append(pcall.ToString());
					sb.AppendLine();
				}
			}

			if (m_followUp != null) {
				foreach (ATTCallFollowUp follow in m_followUp) {
					sb.Append(follow.ToString());
					sb.AppendLine();
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Starts from the parameterless constructor and sets m_cnoFormat directly, since it has no
		/// public setter. Strings, enums and ATGuid values are assigned, while nested objects are
		/// copied through their own Clone methods. The placeholder cache is not copied; the copy
		/// builds its own on demand.
		/// </summary>
		object ICloneable.Clone() {
			var copy = new ATTCallSerial();

			copy.m_cnoFormat = m_cnoFormat;
			copy.m_guid = m_guid;
			copy.m_user = m_user;
			copy.m_lineName = m_lineName;
			copy.m_lineAddress = m_lineAddress;

			if (m_lineAddressNumber != null) {
				copy.m_lineAddressNumber = m_lineAddressNumber.Clone(false);
			}

			copy.m_state = m_state;
			copy.m_flags = m_flags;
			copy.m_flags2 = m_flags2;
			copy.m_stateHistory = m_stateHistory;
			copy.m_flagsHistory = m_flagsHistory;
			copy.m_transferModes = m_transferModes;
			copy.m_completeModes = m_completeModes;
			copy.m_infos = m_infos;
			copy.m_infosRO = m_infosRO;
			// The copy's party list starts empty, so AddRange of the cloned list gives it exactly
			// the source's parties.
			copy.m_partys.AddRange(m_partys.Clone());
			copy.m_userUserInfo = m_userUserInfo;
			copy.m_parkAddress = m_parkAddress;
			copy.m_timeStarted = m_timeStarted;
			copy.m_timeFinished = m_timeFinished;
			copy.m_timeConnected = m_timeConnected;
			copy.m_timeSpanConnected = m_timeSpanConnected;

			if (m_callData != null) {
				copy.m_callData = m_callData.Clone();
			}

			if (m_partnerCalls != null) {
				copy.m_partnerCalls = m_partnerCalls.Clone();
			}

			copy.m_callID = m_callID;
			copy.m_trunkID = m_trunkID;

			if (m_assistedNumber != null) {
				copy.m_assistedNumber = m_assistedNumber.Clone(false);
			}

			copy.m_lastError = m_lastError;
			copy.m_providerInfo = m_providerInfo;

			if (m_callTracking != null) {
				copy.m_callTracking = m_callTracking.Clone();
			}

			if (m_followUp != null) {
				copy.m_followUp = m_followUp.Clone();
			}

			if (m_agents != null) {
				copy.m_agents = m_agents.Clone();
			}

			return copy;
		}

		/// <summary>
		/// Typed wrapper so callers need no cast from object.
		/// </summary>
		public ATTCallSerial Clone() {
			return (this as ICloneable).Clone() as ATTCallSerial;
		}
	}
}
