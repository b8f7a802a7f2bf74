using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;

namespace CALBEREL.Atlas.Conference {
	/// <summary>
	///   ATCMeeting는 미팅에 대한 정보를 표현 하는 Conversation 입니다.
	/// </summary>
	[DataContract(IsReference = true)]
	public class ATCMeeting : IExtensibleDataObject, ICloneable, System.ServiceModel.IExtensibleObject<ATCMeeting> {

		/// <summary>
		///   마지막으로 수정한 시간을 나타냅니다.
		/// </summary>
		[DataMember]
		private DateTime? m_lastModifiedTime;

		/// <summary>
		///   Conversation의 유형을 나타냅니다.
		/// </summary>
		[DataMember]
		private ATCMeetingType? m_type;

		/// <summary>
		///   Conversation의 상태를 나타냅니다.
		/// </summary>
		[DataMember]
		private ATCMeetingState m_state;

		/// <summary>
		///   Conversation이 구현하는 특성을 나타냅니다.
		/// </summary>
		[DataMember]
		private ATCMeetingFlags m_flags;

		/// <summary>
		///   Conversation이 지원하는 기능을 나타냅니다.
		/// </summary>
		[DataMember]
		private ATCMeetingCaps m_caps;

		/// <summary>
		///   Conference가 사용하는 언어를 나타냅니다.
		/// </summary>
		[DataMember]
		private CultureInfo m_culture;

		/// <summary>
		///   시작 예정 시간을 나타냅니다.
		/// </summary>
		[DataMember]
		private DateTime? m_startTime;

		/// <summary>
		///   종료 예정 시간을 나타냅니다.
		/// </summary>
		[DataMember]
		private DateTime? m_expectedEndTime;

		/// <summary>
		///   Conversation에 참여하도록 예약된 시간들입니다.
		/// </summary>
		[DataMember]
		private SortedDictionary<DateTime, DateTime> m_appointments = new SortedDictionary<DateTime, DateTime>();

		/// <summary>
		///   Conversation에 대한 설명을 나타냅니다.
		/// </summary>
		[DataMember]
		private string m_subject = String.Empty;

		[DataMember]
		private string m_memberPwd = String.Empty;

		[DataMember]
		private string m_moderatorPwd = String.Empty;

		/// <summary>
		///   Conversation이 어떤 이메일을 보낼 수 있는지 나타냅니다.
		/// </summary>
		[DataMember]
		private ATCSendEMailCaps m_sendMailCaps;

		/// <summary>
		///   Conversation에 참여하고 있는 참여자들을 나타냅니다.
		/// </summary>
		[DataMember]
		private ATThreadSafeList<ATCMeetingMember> m_members = new ATThreadSafeList<ATCMeetingMember>();

		/// <summary>
		///   Conference의 Telephony에 대한 정보를 나타냅니다.
		/// </summary>
		[DataMember]
		private IReadOnlyList<ATTConferenceDialInDataEntry> m_dialInData;

		/// <summary>
		///   추가적인 정보들을 나타냅니다.
		/// </summary>
		[DataMember]
		private Dictionary<string, string> m_optionalData = new Dictionary<string, string>();

		#region constructors & destructor

		/// <summary>
		///   지정한 개체의 새 인스턴스를 초기화 합니다. 
		/// </summary>
		public ATCMeeting(ATGuid? a_dbGuid = null) {
			// A passed guid is kept unless it is empty. An empty guid, or no guid at all, gets a
			// new one, so DBGuid is never empty after construction.
			if (a_dbGuid != null) {
				DBGuid = a_dbGuid.Value;
			}
			if (DBGuid.IsEmptyGuid) {
				DBGuid = ATGuid.NewGuid();
			}
		}

		#endregion

		#region serialization callbacks

		[OnDeserialized]
		void OnDeserialized(StreamingContext context) {
		}

		#endregion

		#region public properties

		/// <summary>
		///   읽기 전용으로 설정되어 있는지 여부를 나타냅니다.
		/// </summary>
		[DataMember]
		public bool IsReadonly { get; private set; }

		/// <summary>
		///   변경 사항이 있는지 여부를 나타냅니다. <see cref="ATCMeeting.ResetDirty"/>로 초기화 할 수 있습니다.
		/// </summary>
		[DataMember]
		public bool IsDirty { get; internal set; }

		/// <summary>
		///   Conversation의 고유한 DB 번호를 나타냅니다.
		/// </summary>
		[DataMember]
		public ATGuid DBGuid { get; private set; }

		/// <summary>
		///   마지막 수정 시간을 얻거나 설정합니다.
		/// </summary>
		public DateTime? LastModifiedTime {
			get { return m_lastModifiedTime; }
			set {
				VerifyAccess();

				// Once a time has been set it cannot go back to null, but it can stay null while
				// it was never set. The same rule holds for Type, StartTime and ExpectedEndTime.
				if (value == null && m_lastModifiedTime != null) {
					throw new ArgumentNullException();
				}

				if (m_lastModifiedTime == value) {
					return;
				}

				m_lastModifiedTime = value;
				SetDirty();
			}
		}

		/// <summary>
		///   회의의 유형을 얻거나 설정합니다.
		/// </summary>
		public ATCMeetingType? Type {
			get { return m_type; }
			set {
				VerifyAccess();

				if (value == null && m_type != null) {
					throw new ArgumentNullException();
				}

				if (m_type == value) {
					return;
				}

				m_type = value;
				SetDirty();
			}
		}

		/// <summary>
		///   회의의 상태를 얻거나 설정합니다.
		/// </summary>
		public ATCMeetingState State {
			get { return m_state; }
			set {
				VerifyAccess();

				if (m_state == value) {
					return;
				}

				m_state = value;
				SetDirty();
			}
		}

		/// <summary>
		///   회의에서 보유하는 특징을 얻거나 설정합니다.
		/// </summary>
		public ATCMeetingFlags Flags {
			get { return m_flags; }
			set {
				VerifyAccess();

				if (m_flags == value) {
					return;
				}

				m_flags = value;
				SetDirty();
			}
		}

		/// <summary>
		///   회의에서 지원하는 기능들을 얻거나 설정합니다.
		/// </summary>
		public ATCMeetingCaps Caps {
			get { return m_caps; }
			set {
				VerifyAccess();

				if (m_caps == value) {
					return;
				}

				m_caps = value;
				SetDirty();
			}
		}

		/// <summary>
		///   회의에서 사용하는 언어를 얻거나 설정합니다.
		/// </summary>
		public CultureInfo Culture {
			get { return m_culture; }
			set {
				VerifyAccess();

				// Two cultures are treated as equal when their two-letter language names match, so
				// changing from en-US to en-GB keeps the old value and does not mark the meeting
				// dirty.
				if (value == null && m_culture == null || (value != null && m_culture != null && value.TwoLetterISOLanguageName == m_culture.TwoLetterISOLanguageName)) {
					return;
				}

				m_culture = value;
				SetDirty();
			}
		}


		/// <summary>
		///   시작 예정시간을 얻거나 설정합니다.
		/// </summary>
		public DateTime? StartTime {
			get { return m_startTime; }
			set {
				VerifyAccess();

				if (value == null && m_startTime != null) {
					throw new ArgumentNullException();
				}

				if (m_startTime == value) {
					return;
				}

				m_startTime = value;
				SetDirty();
			}
		}

		/// <summary>
		///   종료 예정시간을 얻거나 설정합니다.
		/// </summary>
		public DateTime? ExpectedEndTime {
			get { return m_expectedEndTime; }
			set {
				VerifyAccess();

				if (value == null && m_expectedEndTime != null) {
					throw new ArgumentNullException();
				}

				if (m_expectedEndTime == value) {
					return;
				}

				m_expectedEndTime = value;
				SetDirty();
			}
		}

		/// <summary>
		///   회의 참여 가능 시간을 가져옵니다.
		/// </summary>
		public IReadOnlyList<Tuple<DateTime, DateTime>> Appointments {
			get { return m_appointments.Select(x => Tuple.Create(x.Key, x.Value)).ToList(); }
		}

		/// <summary>
		///   지정한 시간을 참여 대기 명단에 추가합니다.
		///   시작시간을 지정하고 종료시간에 DateTime.MinValue를 넘기는 경우 시작시간에 해당하는 참여 대기자 명단을 제거합니다.
		/// </summary>
		/// <param name="a_startTime"> 시작시간을 지정합니다.</param>
		/// <param name="a_endTime"> 종료시간을 지정합니다. 종료시간에 따로 지정하지 않는 경우 DateTime.MinValue를 넘겨 주시면 됩니다. 이 경우 a_startTime에 지정한 시간에 해당하는 참여 대기자 명단을 제거합니다.</param>
		public void AddAppointment(DateTime a_startTime, DateTime a_endTime) {
			VerifyAccess();

			// DateTime.MinValue cannot be a start time because as an end time it means "remove". A
			// range must have start before end, so a zero-length range such as 10:00 to 10:00
			// throws.
			if (a_startTime == DateTime.MinValue || (a_endTime != DateTime.MinValue && a_startTime >= a_endTime)) {
				throw new ArgumentOutOfRangeException();
			}

			if (a_endTime == DateTime.MinValue) {
				// Removing a start time that does not exist leaves IsDirty unchanged.
				SetDirty(m_appointments.Remove(a_startTime));
				return;
			}

			DateTime endTime;
			// Setting the same start and end again is a no-op, so IsDirty stays as it was.
			if (m_appointments.TryGetValue(a_startTime, out endTime) && endTime == a_endTime) {
				return;
			}

			m_appointments[a_startTime] = a_endTime;
			SetDirty();
		}

		/// <summary>
		///   회의 설명을 가져오거나 설정합니다.
		/// </summary>
		public string Subject {
			get { return m_subject; }
			set {
				VerifyAccess();

				// Null is stored as an empty string, so the getter never returns null and setting
				// null on an empty subject is not a change.
				if (value == null) {
					value = String.Empty;
				}
				if (String.Equals(m_subject, value)) {
					return;
				}

				m_subject = value;
				SetDirty();
			}
		}

		/// <summary>
		/// MeetingId has no field of its own; it reads and writes MemberPassword, so setting one
		/// changes the other, and it also goes through the read-only check and dirty tracking.
		/// </summary>
		public string MeetingId {
			get { return this.MemberPassword; }
			set { this.MemberPassword = value; }
		}

		/// <summary>
		///   회의 멤버 패스워드.
		/// </summary>
		public string MemberPassword {
			get { return m_memberPwd; }
			set {
				VerifyAccess();

				if (value == null) {
					value = String.Empty;
				}
				if (String.Equals(m_memberPwd, value)) {
					return;
				}

				m_memberPwd = value;
				SetDirty();
			}
		}

		/// <summary>
		///   회의 호스트 패스워드.
		///   회의 호스트는 회의실을 제어할 수 있는 권한이 있으며 일반적으로 이는 옵저빙 및 중재를 팔로우 하는 사람을 나타냅니다.
		/// </summary>
		public string ModderatorPassword {
			get { return m_moderatorPwd; }
			set {
				VerifyAccess();

				if (value == null) {
					value = String.Empty;
				}
				if (String.Equals(m_moderatorPwd, value)) {
					return;
				}

				m_moderatorPwd = value;
				SetDirty();
			}
		}


		/// <summary>
		///   이메일 알림을 자동으로 보낼지 여부를 가져오거나 설정합니다.
		/// </summary>
		public ATCSendEMailCaps SendMailCaps {
			get { return m_sendMailCaps; }
			set {
				VerifyAccess();

				if (m_sendMailCaps == value) {
					return;
				}

				m_sendMailCaps = value;
				SetDirty();
			}
		}

		/// <summary>
		///   회의 참가자 리스트를 가져옵니다.
		/// </summary>
		public IReadOnlyList<ATCMeetingMember> Members {
			get { return m_members.ToList(); }
		}

		/// <summary>
		///   회의에 지정된 참가자들을 추가 합니다.
		///   해당 참가자가 이미 추가되어 있는 경우 아무 일도 하지 않습니다.
		/// </summary>
		/// <param name="a_members"> 지정한 meeting 멤버를 추가 합니다. </param>
		public void AddMember(params ATCMeetingMember[] a_members) {
			VerifyAccess();

			if (a_members == null) {
				return;
			}

			foreach (var meeting in a_members) {
				if (meeting == null) {
					continue;
				}

				// A member may belong to only one meeting at a time; it must be removed from the
				// other one first.
				if (meeting.Conversation != null) {
					throw new InvalidOperationException("Member already attached");
				}


				// Duplicates are found by DBGuid, not by reference. Conversation is set and dirty
				// is marked only when the member is really added, so a second member with the same
				// guid leaves the list unchanged.
				if (m_members.TryAdd(meeting, ATCMeetingMember.CompareByGuid)) {
					meeting.Conversation = this;
					SetDirty();
				}
			}

			// This second pass adds every non-null item of a_members again with TryAdd, without
			// setting Conversation or marking the meeting dirty.
			a_members.ForEach(m => { if (m != null) m_members.TryAdd(m, ATCMeetingMember.CompareByGuid); });
		}

		/// <summary>
		///   회의에서 지정된 참가자들을 삭제 합니다.
		///   해당 참가자가 회의에서 나가 있는 경우 아무 일도 하지 않습니다.
		/// </summary>
		/// <param name="a_members"></param>
		public void RemoveMember(params ATCMeetingMember[] a_members) {
			VerifyAccess();

			if (a_members == null) {
				return;
			}

			foreach (var meeting in a_members) {
				if (meeting == null) {
					continue;
				}

				// Only members attached to this meeting may be removed; one owned by another
				// meeting throws instead of being skipped.
				if (!ReferenceEquals(meeting.Conversation, this)) {
					throw new InvalidOperationException("Member not attached");
				}

				if (m_members.Remove(meeting)) {
					meeting.Conversation = null;
					SetDirty();
				}
			}
		}

		/// <summary>
		///   회의에서 모든 참가자를 회의에서 나가거나 회의에 참여한 상태라면 삭제합니다.
		/// </summary>
		public void ClearMembers() {

			VerifyAccess();

			// Dirty is decided before removal starts, because removing members empties the list
			// and would hide that anything changed.
			SetDirty(Members.Count > 0);

			// The loop works on a copy because RemoveMember changes m_members. A member whose
			// Conversation is not this meeting makes RemoveMember throw, and the empty catch skips
			// it so the clear can go on; Clear then removes it from the list without resetting its
			// Conversation.
			foreach (var member in m_members.ToList()) {
				try {
					RemoveMember(member);
				} catch {
				}
			}
			m_members.Clear();

		}

		/// <summary>
		///   회의의 다이얼인 정보를 가져옵니다.
		///   회의의 다이얼인 정보가 설정되어 있지 않은 경우 비어 있는 컬렉션을 반환합니다.
		/// </summary>
		public IReadOnlyList<ATTConferenceDialInDataEntry> DialInData { get { return m_dialInData ?? m_dialInDataEmpty; } }

		static readonly IReadOnlyList<ATTConferenceDialInDataEntry> m_dialInDataEmpty = new List<ATTConferenceDialInDataEntry>().AsReadOnly();

		/// <summary>
		///   회의의 다이얼인 정보를 설정 합니다.
		///   다이얼인 정보를 지우려면 <c>null</c> 또는 비어 있는 다이얼인 정보 컬렉션을 지정하세요.
		///   다이얼인 정보를 설정하려면 1개 이상의 다이얼인 엔트리를 지정하세요.
		/// </summary>
		/// <param name="a_dialInData"> 변경할 다이얼인 정보 목록을 지정합니다. </param>
		public void SetDialInData(params ATTConferenceDialInDataEntry[] a_dialInData) {
			VerifyAccess();

			if (a_dialInData == null && m_dialInData == null) {
				return;
			}

			List<ATTConferenceDialInDataEntry> values = null;

			if (a_dialInData != null && a_dialInData.Length > 0) {
				// Null entries and duplicates are removed first, so an array that holds only nulls
				// clears the dial-in data just like null or an empty array.
				values = a_dialInData.Where(x => x != null).Distinct().ToList();
			}

			// update to null if there are no entries
			if (values == null || values.Count == 0) {
				// The stored value is null when there are no entries, never an empty list, and
				// DialInData returns a shared empty list in that case.
				if (m_dialInData == null) return;
				m_dialInData = null;
				SetDirty();
				return;
			}

			// The comparison is in order, so the same entries in a different order count as a
			// change.
			if (m_dialInData != null && m_dialInData.SequenceEqual(values)) {
				return;
			}

			m_dialInData = values.AsReadOnly();
			SetDirty();
		}

		/// <summary>
		///   OptionalData에 저장 되어 있는 추가 데이터 키 목록을 가져옵니다.
		/// </summary>
		public IReadOnlyList<string> OptionalDataKeys { get { return m_optionalData.Keys.ToList(); } }

		/// <summary>
		///   OptionalData에 저장된 값을 반환 합니다.
		///   OptionalData에 없는 키 값일 경우 지정된 기본값을 반환 합니다.
		/// </summary>
		/// <param name="a_key"> 값을 가져올 키 값을 지정합니다.</param>
		/// <param name="a_defaultValue"> 키 값이 없을 경우 리턴 될 기본값을 지정합니다. 기본 값으로 null을 설정합니다. </param>
		/// <returns> 지정된 키의 값이 반환됩니다. 지정된 키 값이 없는 경우 기본 값을 반환합니다.</returns>
		public string GetOptionalData(string a_key, string a_defaultValue = null) {

			if (a_key == null) {
				throw new ArgumentNullException("a_key");
			}

			string val;
			if (!m_optionalData.TryGetValue(a_key, out val)) {
				val = a_defaultValue;
			}
			return val;
		}

		/// <summary>
		///   추가 데이터를 설정 합니다.
		/// </summary>
		/// <param name="a_key"> 저장할 키 값을 지정합니다. </param>
		/// <param name="a_value"> 저장할 값을 지정합니다.  
		///  지정된 키의 값을 삭제하려면 <c>null</c>을 사용하면 됩니다. </param>
		public void SetOptionalData(string a_key, string a_value) {
			VerifyAccess();

			if (a_key == null) {
				throw new ArgumentNullException("a_key");
			}

			if (a_value == null) {
				SetDirty(m_optionalData.Remove(a_key));
				return;
			}

			// A key that is missing counts as null here, and a_value is not null at this point, so
			// a new key always gets stored.
			if (String.Equals(GetOptionalData(a_key), a_value)) {
				return;
			}

			m_optionalData[a_key] = a_value;
			SetDirty();
		}

		/// <summary>
		///   추가 데이터를 모두 삭제 합니다.
		/// </summary>
		public void ClearOptionalData() {
			VerifyAccess();

			// Dirty is set only when there was something to clear, so clearing an empty set leaves
			// IsDirty unchanged.
			SetDirty(m_optionalData.Count > 0);
			m_optionalData.Clear();
		}

		#endregion

		#region public static methods

		/// <summary>
		///   Conversation을 읽기 전용으로 설정합니다.
		///   여러 스레드에서 portable conference 객체에 엑세스 할 수 있으나  
		///   각 스레드에서 소유하지 않은 portable conference 객체를 수정 할 수 없습니다.
		///   이를 방지하기 위해서 portable conference 객체의 IsReadonly를 
		///   true로 설정 할 수 있습니다. 
		/// </summary>
		/// <remarks>
		///   한번 설정하면 되돌릴 수 없으므로 신중하게 결정하세요.
		/// </remarks>
		/// <param name="a_conversation"> 참여자를 포함한 정보를 나타내는 portable conference 입니다. </param>
		public static void SetReadonly(ATCMeeting a_conversation) {
			if (a_conversation == null) {
				return;
			}
			// There is no way to go back: IsReadonly has a private setter, and only Clone can
			// produce a copy that is not read-only.
			a_conversation.IsReadonly = true;
		}

		/// <summary>
		///   Conversation 개체를 수정되지 않은 것으로 초기화 합니다.
		/// </summary>
		/// <remarks>
		///   한번 초기화 된 후에 변경 했다면 IsDirty는 변경된 상태로 변경됩니다. 
		/// </remarks>
		/// <param name="a_conversation">  초기화 할 portable conference를 설정 합니다.</param>
		public static void ResetDirty(ATCMeeting a_conversation) {
			if (a_conversation == null) {
				return;
			}
			// Resetting dirty counts as a change too, so it throws on a read-only meeting.
			a_conversation.VerifyAccess();
			a_conversation.IsDirty = false;
		}

		#endregion

		#region public overrides

		/// <summary>
		///   비교를 위한 수단으로 지정한 개체의 복사본을 생성합니다.
		/// </summary>
		/// <param name="a_readonly"> 읽기 전용으로 생성 할 지 여부를 나타냅니다.  </param>
		/// <param name="a_resetDirty"> 생성 후 변경사항이 없는것으로 초기화 할 지 여부를 나타냅니다.  </param>
		/// <returns> 지정한 값이 복사된 Conversation를 반환 합니다. </returns>
		public ATCMeeting Clone(bool? a_readonly = null, bool a_resetDirty = true) {
			// MemberwiseClone copies every field by reference, so the appointments, members and
			// optional data below are replaced with new collections; without that the clone and
			// this meeting would share them and edits on one would show on the other. m_dialInData
			// and m_culture stay shared; the clone creates its own extension collection on first
			// access.
			var clone = (ATCMeeting)MemberwiseClone();

			// Unknown members read during deserialization are dropped from the copy, so a clone
			// never carries them back out on the wire.
			clone.ExtensionData = null;
			clone.m_extensions = null;

			// When a_readonly is null the clone keeps this meeting's IsReadonly value, so a clone
			// of a locked meeting is also locked unless false is passed.
			if (a_readonly != null) {
				clone.IsReadonly = a_readonly.Value;
			}
			if (a_resetDirty) {
				clone.IsDirty = false;
			}

			clone.m_appointments = new SortedDictionary<DateTime, DateTime>(m_appointments);

			// Each member is cloned with this meeting passed in, not with the clone, so which
			// conversation a copied member points at depends on ATCMeetingMember.Clone.
			clone.m_members = new ATThreadSafeList<ATCMeetingMember>(m_members.Select(m => m.Clone(this)));

			clone.m_optionalData = new Dictionary<string, string>(m_optionalData);

			return clone;
		}

		/// <summary>
		///   Clone() 항목에 대한 자세한 정보는 <see cref="ATCMeeting.Clone(bool?, bool)"/> <br />를 참조하십시오. 
		/// </summary>
		object ICloneable.Clone() { return Clone(); }

		#endregion


		#region IExtensibleDataObject implementation

		public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }

		#endregion

		System.ServiceModel.IExtensionCollection<ATCMeeting> m_extensions;
		public System.ServiceModel.IExtensionCollection<ATCMeeting> Extensions {
			get {
				if (m_extensions == null) {
					// The swap happens only when the field is still null, so two threads that race
					// here end up with the same collection; the spare one is thrown away.
					Interlocked.CompareExchange(ref m_extensions, new System.ServiceModel.ExtensionCollection<ATCMeeting>(this), null);
				}
				return m_extensions;
			}
		}

		#region private methods

		/// <summary>
		///   Conversation이 IsReadonly로 설정 된 경우 접근할 수 없게 처리하도록 검사합니다.
		/// </summary>
		private void VerifyAccess() {
			if (IsReadonly) {
				throw new InvalidOperationException("ATConversation is readonly");
			}
		}

		/// <summary>
		///   portable conference 상태를 변경 됨으로 표시 합니다.
		/// </summary>
		/// <param name="a_dirty"> 수정되었는지 대한 여부를 나타냅니다. <c>false</c> 로 지정하면 아무 일도 하지 않습니다. </param>
		void SetDirty(bool a_dirty = true) {
			// This method can only set the flag; only ResetDirty or Clone can clear it.
			if (!a_dirty) {
				return;
			}

			IsDirty = true;
		}

		#endregion

		/// <summary>
		/// Two meetings are the same here when their DBGuid values are equal; no other field is
		/// compared.
		/// </summary>
		public static readonly IEqualityComparer<ATCMeeting> CompareByGuid = new LambdaEqualityComparer2<ATCMeeting>((x, y) => x.DBGuid == y.DBGuid, x => x.DBGuid.GetHashCode());

	}
}
