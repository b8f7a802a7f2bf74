namespace CALBEREL.Atlas.Conference
{
	using System;
	using System.Linq;
	using System.Runtime.Serialization;
	using System.ServiceModel;
	using CALBEREL.Atlas.Connection;
	using CALBEREL.Atlas.IM;

	/// <summary>
	/// Client functions available such as ad hoc meetings, add member from contacts.
	/// </summary>
	[DataContract]
	public class ATCConversationCaps : IExtensibleDataObject
	{
		/// <summary>
		/// Check if conversation feature flag set.
		/// </summary>
		[Flags]
		[DataContract]
		public enum FeatureFlags : int
		{
			/// <summary>
			/// No flags for old client.
			/// </summary>
			[EnumMember]
			Empty = 0x00,
			/// <summary>
			/// Close conversation (ATCloseConversationRequest).
			/// </summary>
			[EnumMember]
			Func_CloseConversation = 0x01,
			/// <summary>
			/// Show conversation (ATCShowConversationRequest).
			/// </summary>
			[EnumMember]
			Func_ShowConversation = 0x02,
			/// <summary>
			/// Set conversation member role (SetConversationMemberRole).
			/// </summary>
			[EnumMember]
			Func_SetConversationMemberRole = 0x04,
			/// <summary>
			/// Remove conversation member (ATCRemoveConversationMemberRequest).
			/// </summary>
			[EnumMember]
			Func_RemoveConversationMember = 0x08,

			/// <summary>
			/// Server requests media for translation (Flag_AddMemberMediaByServer).
			/// </summary>
			[EnumMember]
			Flag_AddMemberMediaByServer = 0x1000,
			/// <summary>
			/// Server queries contacts for phone numbers to add member (Flag_SearchMemberContactsByServer).
			/// </summary>
			[EnumMember]
			Flag_SearchMemberContactsByServer = 0x2000,
			/// <summary>
			/// Server queries contacts for phone numbers to add member. (Flag_AddMemberToConferenceCti)
			/// </summary>
			[EnumMember]
			Flag_AddMemberToConferenceCti = 0x4000,
			/// <summary>
			/// Server speaks the V11 conversation protocol, so members can be added to a CTI conference room
			/// (named by other client versions; the next free flag bit).
			/// </summary>
			[EnumMember]
			ConversationSupportV11 = 0x8000,
			/// <summary>
			/// All features supported by this client version. (ATCConversationCaps.Func_Mask)
			/// </summary>
			[EnumMember]
			Func_Mask = 0xFFF,
			/// <summary>
			/// All flags sent from this client version. (ATCConversationCaps.Flag_Mask)
			/// </summary>
			[EnumMember]
			Flags_Mask = 0x7FFFF000,
		}

		/// <summary>
		/// If client supports anything there is a deay to add meeting to chat. (XPBMeetingChatEventRequest)
		/// </summary>
		[DataMember]
		public  TimeSpan MeetingToIMDelay { get; set; }

		/// <summary>
		/// If client supports anything there is a deay to add chat to meeting. (XPBConversationStartRequest)
		/// </summary>
		[DataMember]
		public  TimeSpan IMToMeetingDelay { get; set; }

		/// <summary>
		/// Time between adding participating and status indication to users. (ATCConversationSessionStatus)
		/// </summary>
		[DataMember]
		public TimeSpan AddMeetingMemberDelay { get; set; }

		/// <summary>
		/// Time between adding participating and media indication to user. (ATCConversationSessionStatus)
		/// </summary>
		[DataMember]
		public TimeSpan AddMemberMediaByClientDelay { get; set; }

		/// <summary>
		/// Wait until chat sends session references. (ConferenceA only).
		/// </summary>
		[DataMember]
		public TimeSpan MeetingWait { get; set; }

		/// <summary>
		/// Wait until conversation session added to meeting as chat (status) member.
		/// </summary>
		[DataMember]
		public TimeSpan ConversationSessionWait { get; set; }

		/// <summary>
		/// Timeout to aqcuire lock on conversation media.
		/// </summary>
		[DataMember]
		public TimeSpan ConversationMediaLockTimeout { get; set; }

		/// <summary>
		/// Time after server will send meeting invitation mail.
		/// </summary>
		[DataMember]
		public TimeSpan AdHocMeetingEMailDelay { get; set; }

		/// <summary>
		/// The lock timeout for IM session during conversation add/remove.
		/// </summary>
		[DataMember]
		public TimeSpan IMSessionLockTimeout { get; set; }

		/// <summary>
		/// Time to wait for conversation creation of other party after V30 start meeting request.
		/// </summary>
		[DataMember]
		public TimeSpan ConversationInitTimeout { get; set; }

		/// <summary>
		/// Client caps related changes during conversation session tracking.
		/// </summary>
		/// <param name="a_clientVersion">Send feature flags independent of server notification.</param>
		public ATCConversationCaps(ATClientVersionInfo a_clientVersion = ATClientVersionInfo.XPhone4_6)
		{
			// Starts empty so that only the version checks below can grant features; unknown
			// versions are treated as the oldest baseline and get no Func_ bits.
			Features = FeatureFlags.Empty;
			if (a_clientVersion == ATClientVersionInfo.Unknown) a_clientVersion = ATClientVersionInfo.XPhone4_6;

			// The version checks are cumulative: a 7.5 client passes both tests and gets all four
			// Func_ bits, while a 4.6 client stays Empty.
			if (a_clientVersion >= ATClientVersionInfo.XPhone7_1)
			{
				Features |= FeatureFlags.Func_CloseConversation | FeatureFlags.Func_ShowConversation | FeatureFlags.Func_SetConversationMemberRole;
			}
			if (a_clientVersion >= ATClientVersionInfo.XPhone7_5)
			{
				Features |= FeatureFlags.Func_RemoveConversationMember;
			}

			// Zero means chat membership follows a meeting without waiting; the remaining values
			// are fixed defaults that a server-sent instance replaces when deserialized.
			MeetingToIMDelay = TimeSpan.Zero;

			IMToMeetingDelay = TimeSpan.FromSeconds(1);
			MeetingWait = TimeSpan.FromSeconds(2);
			AddMeetingMemberDelay = TimeSpan.FromSeconds(2);
			AddMemberMediaByClientDelay = TimeSpan.FromSeconds(2);

			ConversationSessionWait = TimeSpan.FromSeconds(4);
			ConversationMediaLockTimeout = TimeSpan.FromSeconds(5);
			AdHocMeetingEMailDelay = TimeSpan.FromSeconds(30);
			IMSessionLockTimeout = TimeSpan.FromSeconds(3);
			ConversationInitTimeout = TimeSpan.FromSeconds(3);
		}

		/// <summary>
		/// The data contract serializer does not run constructors, so an instance received without
		/// ConversationInitTimeout would otherwise keep TimeSpan.Zero. Setting it here before
		/// members are read keeps the 3 second default unless the sender supplies a value.
		/// </summary>
		[OnDeserializing]
		private void OnDeserializing(StreamingContext context)
		{
			ConversationInitTimeout = TimeSpan.FromSeconds(3);
		}

		/// <summary>
		/// True if feature flag is set.
		/// </summary>
		public bool HasFeature(FeatureFlags a_feature)
		{
			// Returns true if any bit of the argument is set, so passing a mask such as Func_Mask
			// asks whether at least one function is supported, not all of them. Passing Empty
			// always returns false.
			return (Features & a_feature) != 0;
		}

		/// <summary>
		/// Server notified features.
		/// </summary>
		[DataMember]
		public FeatureFlags Features { get; set; }

		/// <summary>
		/// (from ATConversationID)
		/// </summary>
		public ExtensionDataObject ExtensionData { get; set; }
	}

	/// <summary>
	/// V7 (<see cref="ATCConversationServices.InitV7ConversationObjects"/>) conversation ID that is sent in requests to conversation manager (CM).
	/// </summary>
	[DataContract]
	[ServiceKnownType(typeof(ATGuid))]
	public class ATCConversationId : IEquatable<ATCConversationId>, IExtensibleDataObject
	{
		/// <summary>
		/// Empty instance.
		/// </summary>
		public static readonly ATCConversationId Empty = new ATCConversationId();

		/// <summary>
		/// Chat has one of those (can be more than one realized).
		/// </summary>
		[DataMember]
		public DateTime? SessionId { get; private set; }

		/// <summary>
		/// Ad-hoc meeting on server chat.
		/// </summary>
		[DataMember]
		public DateTime? ChatId { get; private set; }

		/// <summary>
		/// A screen sharing session in progress.
		/// </summary>
		[DataMember]
		public DateTime? DesktopSharingId { get; private set; }

		/// <summary>
		/// Regular meeting on server chat.
		/// </summary>
		[DataMember]
		public ATGuid? MeetingGuid { get; private set; }

		/// <inheritdoc/>		
		public ExtensionDataObject ExtensionData { get; set; }

		/// <summary>
		/// Consider empty or null objects from older non-V7 clients.
		/// </summary>
		public bool IsEmpty { get {
				// Either all four ids are unset or this is the shared Empty instance. Because the
				// constructor drops MinValue, offline and empty-guid ids, an id built only from
				// such values also counts as empty.
				return !SessionId.HasValue
					&& !MeetingGuid.HasValue
					&& !ChatId.HasValue
					&& !DesktopSharingId.HasValue
					|| ReferenceEquals(this, Empty); }
		}

		/// <param name="a_conversationSessionId">Usually ChatId.</param>
		/// <param name="a_chatSessionId">CALBEREL.Atlas.IM.IMChatSession.SessionId</param>
		/// <param name="a_desktopSharingId">CALBEREL.Atlas.IM.IMChatSession.SessionId</param>
		public ATCConversationId(DateTime? a_conversationSessionId = null, ATGuid? a_meetingGuid = null
			, DateTime? a_chatSessionId = null, DateTime? a_desktopSharingId = null)
		{
			// MinValue and offline session ids are never stored, so every stored id refers to a
			// real online session. Passing them behaves the same as passing null.
			if (a_conversationSessionId.HasValue
				&& a_conversationSessionId.Value != DateTime.MinValue
				&& !IMChatSession.IsOfflineSession(a_conversationSessionId.Value))
			{
				SessionId = a_conversationSessionId;
			}
			if (a_chatSessionId.HasValue
				&& a_chatSessionId.Value != DateTime.MinValue
				&& !IMChatSession.IsOfflineSession(a_chatSessionId.Value))
			{
				ChatId = a_chatSessionId;
			}
			if (a_desktopSharingId.HasValue
				&& a_desktopSharingId.Value != DateTime.MinValue
				&& !IMChatSession.IsOfflineSession(a_desktopSharingId.Value))
			{
				DesktopSharingId = a_desktopSharingId;
			}
			// An empty meeting guid is treated like null so that IsEmpty and the equality tests
			// never match on a placeholder guid.
			if (a_meetingGuid.HasValue && !a_meetingGuid.Value.IsEmptyGuid)
			{
				MeetingGuid = a_meetingGuid;
			}
		}

		/// <summary>
		/// Null or empty instance.
		/// </summary>
		public static bool IsNullOrEmpty(ATCConversationId a_id)
		{
			// Lets callers treat a null reference and an instance with no ids the same way.
			return a_id == null || a_id.IsEmpty;
		}

		/// <summary>
		/// Consider only conversation data, see <see cref="ATCChatSessionTag.HasEqualConversationData(ATCChatSessionTag)"/>.
		/// Also see <see cref="Equals(object)"/>
		/// </summary>
		/// <returns>True if any ID part is equal.</returns>
		public bool EqualsAny(ATCConversationId a_other)
		{
			// Compares nullable values with lifted ==, but only parts that are set count, so two
			// ids that both lack the same part do not match on that part. For example, two ids
			// that both have no DesktopSharingId are not equal on that part.
			if (ReferenceEquals(a_other, this)) return true;
			if (a_other == null) return false;

			return SessionId.HasValue && SessionId == a_other.SessionId
				|| MeetingGuid.HasValue && MeetingGuid == a_other.MeetingGuid
				|| ChatId.HasValue && ChatId == a_other.ChatId
				|| DesktopSharingId.HasValue && DesktopSharingId == a_other.DesktopSharingId;
		}

		#region IEquatable<ATCConversationId>

		/// <summary>
		/// Consider details of conversation data, see <see cref="ATCChatSessionTag.HasEqualConversationData(ATCChatSessionTag)"/>.
		/// </summary>
		public bool Equals(ATCConversationId a_other)
		{
			// All four parts must agree, and an unset part equals only another unset part.
			// GetHashCode uses the same four values, so equal instances hash alike.
			if (ReferenceEquals(a_other, this)) return true;
			if (a_other == null) return false;

			return SessionId == a_other.SessionId
				&& MeetingGuid == a_other.MeetingGuid
				&& ChatId == a_other.ChatId
				&& DesktopSharingId == a_other.DesktopSharingId;
		}

		/// <summary>
		/// Consider details of conversation data.
		/// </summary>
		public override bool Equals(object obj)
		{
			// A non-matching type turns into null through the as cast, which the typed overload
			// rejects, so the result is false.
			return Equals(obj as ATCConversationId);
		}

		#endregion

		/// <summary>
		/// Hash code using ID values.
		/// </summary>
		public override int GetHashCode()
		{
			return ATCSServices.CombineHashCodes(
				MeetingGuid
				, ChatId
				, SessionId
				, DesktopSharingId
			);
		}

		/// <inheritdoc/>
		public override string ToString()
		{
			// The meeting guid is only printed when present; the other parts go through
			// FormatSessionId, which receives null for unset ids.
			return IsEmpty ? "ATCConversationId(Empty)"
				: (MeetingGuid != null
					? $"ATCConversationId(Meeting={MeetingGuid.Value}, Chat={IMChatSession.FormatSessionId(ChatId)}, Session={IMChatSession.FormatSessionId(SessionId)}" +
					 $", DS={IMChatSession.FormatSessionId(DesktopSharingId)})"
					: $"ATCConversationId(Chat={IMChatSession.FormatSessionId(ChatId)}, Session={IMChatSession.FormatSessionId(SessionId)}" +
					 $", DS={IMChatSession.FormatSessionId(DesktopSharingId)})");
		}
	}

	/// <summary>
	/// Some types are handled externally (e.g. ATClientVersionInfo), some can't be automatically generated (e.g. ATGuid).
	/// </summary>
	public static class ATCConversationServices
	{
		/// <summary>
		/// Call this from constructor of SDK (e.g. C4BCConnection) to load WCF type info.
		/// </summary>
		public static void InitV7ConversationObjects()
		{
			// Constructing each type runs its static constructor. For ATCChatSessionTag this
			// registers the binary type converter before the first tag is parsed. The instances
			// themselves are discarded.
			new ATCChatSessionTag();
			new ATCConversationSessionStatus();
			new ATCConversationSessionStatusRequest();
		}
	}
}
