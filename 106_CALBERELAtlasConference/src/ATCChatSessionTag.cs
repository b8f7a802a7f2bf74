namespace CALBEREL.Atlas.Conference
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Runtime.Serialization;
	using System.ServiceModel;
	using System.Threading;
	using System.Xml.Serialization;
	using CALBEREL.Atlas.Connection;
	using CALBEREL.Atlas.IM;
	using CALBEREL.Atlas.Telephony;

	/// <summary>
	/// Conversation data attached to a chat session.
	/// </summary>
	[DataContract(Name = "CSTag", Namespace = "http://schemas.datacontract.org/2004/07/CALBEREL.XPhone.Model")]
	[ServiceKnownType(typeof(ATGuid)), ServiceKnownType(typeof(ATUri))]
	public class ATCChatSessionTag : IExtensibleDataObject, ICloneable
	{
		/// <summary>
		/// The version is stored as a plain int under the name "ClientVersionInt" so that it is
		/// exchanged as a number, and the property casts it back.
		/// </summary>
		[DataMember(Name = "ClientVersionInt")]
		private int m_clientVersion;

		static ATCChatSessionTag()
		{
			// Maps the contract name to this type's full name so that binary tags sent under the
			// CSTag model name are decoded as ATCChatSessionTag. It runs once, before the first
			// instance is created.
			IMMessage.AddBinaryTypeConverter("CALBEREL.XPhone.Model.CSTag", typeof(ATCChatSessionTag).FullName);
		}
		/// <summary>
		/// One shared read-only empty list is returned while no member dictionary exists, so the
		/// getters never return null.
		/// </summary>
		static readonly ReadOnlyCollection<ATUri> m_membersEmpty = new List<ATUri>().AsReadOnly();
		/// <summary>
		/// Client version info for router.
		/// </summary>
		public ATCChatSessionTag()
		{
			ClientVersion = ATClientVersionInfo.XPhone4_6;
		}
		/// <summary>
		/// Ctor for call conference chat.
		/// </summary>
		public ATCChatSessionTag(Guid? a_clientKey)
		{
			ClientKey = a_clientKey;
			ClientVersion = ATClientVersionInfo.XPhone4_6;
		}

		public ATClientVersionInfo ClientVersion
		{
			get { return (ATClientVersionInfo)m_clientVersion; }
			private set { m_clientVersion = (int)value; }
		}

		/// <summary>
		/// Call ID used for call history of conference.
		/// </summary>
		[DataMember]
		public Guid? ClientKey { get; private set; }

		/// <summary>
		/// Old style (before 7.2) reference for call conference to resolve session ID conflict between conference and chat (<see cref="ATCChatSessionTag.ClientKey"/> client versions.
		/// </summary>
		[DataMember]
		public DateTime ConversationSessionId { get; set; }

		/// <summary>
		/// This session is a multiple user (conference) chat session. Otherwise, a single remove user chat.
		/// </summary>
		[DataMember]
		public bool IsConference { get; set; }

		/// <summary>
		/// Chat used for ad-hoc meeting.
		/// </summary>
		[DataMember]
		public ATGuid? MeetingGuid { get; set; }

		/// <summary>
		/// Chat used for ad-hoc meeting.
		/// </summary>
		/// <returns>
		/// Tests <see cref="MeetingGuid"/>.
		/// </returns>
		public bool IsMeetingChat()
		{
			return MeetingGuid != null && !MeetingGuid.Value.IsEmptyGuid;
		}

		/// <summary>
		/// This is session data representing a meeting initiated by Web API.
		/// </summary>
		[DataMember]
		public System.Guid? WebApiSessionGuid { get; set; }

		/// <summary>
		/// Participant owning this chat session.
		/// </summary>
		public ATUri Organizer
		{
			get { return m_organizer; }
			set
			{
				// The organizer can be set only once; later assignments and invalid or empty URIs
				// are silently ignored. The accepted organizer also becomes a moderator.
				if (ATUri.IsUriValidAndNotEmpty(value, ATUri.UriKind.XMPP, true) && (m_organizer == null))
				{
					m_organizer = value;
					AddModerator(value);
				}
			}
		}
		[DataMember]
		private ATUri m_organizer;

		/// <summary>
		/// Thread safe.
		/// </summary>
		public ICollection<ATUri> Moderators { get { return m_moderatorMembers?.Keys ?? m_membersEmpty; } }

		/// <summary>
		/// This chat session has a moderator.
		/// </summary>
		/// <returns>True if this member has the moderation role.</returns>
		public bool IsModerator(ATUri a_member)
		{
			// An invalid URI and a missing dictionary both return false, so callers need no null
			// check.
			if ((m_moderatorMembers != null) && (ATUri.IsUriValidAndNotEmpty(a_member, ATUri.UriKind.XMPP, true)))
			{
				return m_moderatorMembers.ContainsKey(a_member);
			}
			return false;
		}
		/// <summary>
		/// Store moderator UIDs/URIs so the client can use this list to skip other message types.
		/// </summary>
		/// <returns>True if moderator role has been added by request.</returns>
		public bool AddModerator(ATUri a_moderator)
		{
			if (!ATUri.IsUriValidAndNotEmpty(a_moderator, ATUri.UriKind.XMPP, true))
			{
				return false;
			}
			if (m_moderatorMembers == null)
			{
				// Creates the dictionary lazily and without a lock. If two threads race, only the
				// first instance is kept and both threads then use it.
				Interlocked.CompareExchange(ref m_moderatorMembers, new ConcurrentDictionary<ATUri, Object>(), null);
			}
			// Adding the same moderator twice returns false the second time, because the
			// dictionary is used as a set.
			return m_moderatorMembers.TryAdd(a_moderator, null);
		}
		/// <summary>
		/// Barrier to keep moderator rights to retain chat session.
		/// </summary>
		/// <returns>True if moderator role has been removed by request.</returns>
		public bool RemoveModerator(ATUri a_moderator)
		{
			if (!ATUri.IsUriValidAndNotEmpty(a_moderator, ATUri.UriKind.XMPP, true))
			{
				return false;
			}
			// The organizer can never lose the moderator role. Comparison uses ATUri's ==
			// operator.
			if (a_moderator == m_organizer)
			{
				return false;
			}
			if (m_moderatorMembers == null)
			{
				Interlocked.CompareExchange(ref m_moderatorMembers, new ConcurrentDictionary<ATUri, Object>(), null);
			}
			Object v;
			// Returns false if the URI was not a moderator.
			return m_moderatorMembers.TryRemove(a_moderator, out v);
		}

		/// <summary>
		/// Chat session moderation collapsed member list. Not used by clients before V7.2.
		/// </summary>
		public ICollection<ATUri> CollapsedMembers { get { return m_collapsedMembers?.Keys ?? m_membersEmpty; } }

		/// <summary>
		/// Test for collapsed state of member user.
		/// </summary>
		/// <returns>True if this member wants to see role modifications in UI.</returns>
		public bool IsCollapsedMember(ATUri a_member)
		{
			if ((m_collapsedMembers != null) && (ATUri.IsUriValidAndNotEmpty(a_member, ATUri.UriKind.XMPP, true)))
			{
				return m_collapsedMembers.ContainsKey(a_member);
			}
			return false;
		}
		/// <summary>
		/// Add collapsed member (list of participants clicked role modifications).
		/// </summary>
		/// <param name="a_collapsed">Collapse = suppress/prevent.</param>
		public bool SetCollapsedMember(ATUri a_member, bool a_collapsed)
		{
			if (!ATUri.IsUriValidAndNotEmpty(a_member, ATUri.UriKind.XMPP, true))
			{
				return false;
			}
			// Collapsing creates the dictionary if needed, while expanding never creates it.
			// Expanding a member when no dictionary exists returns false.
			if (a_collapsed)
			{
				if (m_collapsedMembers == null)
				{
					Interlocked.CompareExchange(ref m_collapsedMembers, new ConcurrentDictionary<ATUri, Object>(), null);
				}
				return m_collapsedMembers.TryAdd(a_member, null);
			}
			else
			{
				Object v;
				return m_collapsedMembers != null && m_collapsedMembers.TryRemove(a_member, out v);
			}
		}

		[DataMember]
		public int MeetingVersion { get; set; }

		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			// After deserialization the serialized lists are copied into dictionaries. Duplicate
			// URIs in a list would throw in the ConcurrentDictionary constructor, and a null list
			// leaves the dictionary unset.
			if (m_moderators != null)
			{
				m_moderatorMembers = new ConcurrentDictionary<ATUri, object>(from k in m_moderators select new KeyValuePair<ATUri, object>(k, null));
			}
			if (m_collapsed != null)
			{
				m_collapsedMembers = new ConcurrentDictionary<ATUri, object>(from k in m_collapsed select new KeyValuePair<ATUri, object>(k, null));
			}
		}
		[OnSerializing]
		private void OnSerializing(StreamingContext context)
		{
			// Before serializing, the dictionaries are copied into plain lists because only the
			// lists are data members. Empty sets are sent as null rather than as empty lists.
			if (m_moderatorMembers != null && m_moderatorMembers.Count > 0)
			{
				m_moderators = m_moderatorMembers.Keys.ToList();
			}
			else
			{
				m_moderators = null;
			}
			if (m_collapsedMembers != null && m_collapsedMembers.Count > 0)
			{
				m_collapsed = m_collapsedMembers.Keys.ToList();
			}
			else
			{
				m_collapsed = null;
			}
		}

		[DataMember]
		private List<ATUri> m_moderators;
		/// <summary>
		/// This dictionary is not serialized; it is the live, thread-safe copy of m_moderators that
		/// the accessors use.
		/// </summary>
		private ConcurrentDictionary<ATUri, object> m_moderatorMembers;
		[DataMember]
		private List<ATUri> m_collapsed;
		private ConcurrentDictionary<ATUri, object> m_collapsedMembers;

		/// <summary>
		/// (from ATCConversationId)
		/// </summary>
		public ExtensionDataObject ExtensionData { get; set; }

		/// <summary>
		/// Decode session tag that has been sent by server.
		/// </summary>
		/// <returns>Null if invalid/unknown type.</returns>
		public static ATCChatSessionTag GetTag(IMChatSession a_session)
		{
			// Tags of any other type, and null sessions, yield null.
			return a_session == null ? null : (a_session.Tag as ATCChatSessionTag);
		}

		/// <summary>
		/// Decode binary tag in chat session for conversations.
		/// </summary>
		/// <param name="a_tag">Binary tag from server.</param>
		/// <returns>Null if invalid/unknown type.</returns>
		public static ATCChatSessionTag GetTag(String a_tag)
		{
			return IMMessage.ParseBinaryMessage(a_tag) as ATCChatSessionTag;
		}

		/// <summary>
		/// Consider only conversation data. Otherwise generated equals would test collapsed etc.
		/// </summary>
		public bool HasEqualConversationData(ATCChatSessionTag a_other)
		{
			// Compares only conversation fields and ignores ClientKey, WebApiSessionGuid and
			// MeetingVersion. The member sets are first compared by count, with a null set
			// counting as zero, and then checked one way for containment, so equal counts plus
			// containment means the sets are equal.
			return ReferenceEquals(this, a_other)
				|| (a_other != null
					&& ConversationSessionId == a_other.ConversationSessionId
					&& IsConference == a_other.IsConference
					&& MeetingGuid == a_other.MeetingGuid
					&& Organizer == a_other.Organizer
					&& (m_moderatorMembers?.Count ?? 0) == (a_other.m_moderatorMembers?.Count ?? 0)
					&& (m_collapsedMembers?.Count ?? 0) == (a_other.m_collapsedMembers?.Count ?? 0)
					&& (m_moderatorMembers == null
						|| a_other.m_moderatorMembers == null
						|| m_moderatorMembers.All(x => a_other.m_moderatorMembers.ContainsKey(x.Key)))
					&& (m_collapsedMembers == null
						|| a_other.m_collapsedMembers == null
						|| m_collapsedMembers.All(x => a_other.m_collapsedMembers.ContainsKey(x.Key))));
		}
		/// <inheritdoc/>
		public ATCChatSessionTag Clone()
		{
			// MemberwiseClone would share the member dictionaries between copies; copying them
			// lets the clone change its moderators and collapsed members independently. ATUri
			// items and the serialized lists stay shared.
			var o_clone = this.MemberwiseClone() as ATCChatSessionTag;
			if (o_clone.m_moderatorMembers != null)
			{
				o_clone.m_moderatorMembers = new ConcurrentDictionary<ATUri, object>(o_clone.m_moderatorMembers);
			}
			if (o_clone.m_collapsedMembers != null)
			{
				o_clone.m_collapsedMembers = new ConcurrentDictionary<ATUri, object>(o_clone.m_collapsedMembers);
			}
			return o_clone;
		}
		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <inheritdoc/>		
		public override String ToString()
		{
			// A positive MeetingVersion marks newer tags, which print the version; otherwise the
			// session id timestamp is printed instead.
			return MeetingVersion > 0
				?
				String.Format("ATCChatSessionTag(MeetingVersion={0}): IsConference={1}, MeetingGuid={2}, Organizer={3}, Moderators={4}, Collapsed={5}, WebApiSessionGuid={6}", MeetingVersion, IsConference, MeetingGuid, Organizer, new ATUriTrace(Moderators), new ATUriTrace(CollapsedMembers), WebApiSessionGuid)
				:
				String.Format("ATCChatSessionTag({0}): IsConference={1}, MeetingGuid={2}, Organizer={3}, Moderators={4}, Collapsed={5}, WebApiSessionGuid={6}", ConversationSessionId.ToString("M.d-HH:mm:ss.fff"), IsConference, MeetingGuid, Organizer, new ATUriTrace(Moderators), new ATUriTrace(CollapsedMembers), WebApiSessionGuid);
		}
	}
}
