using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.XPhone.Model
{
	public partial class XPConversation : ATPropertyChangedBase
		, IExtensibleObject<XPConversation>
		, IATSmartDisposable
	{
		#region Properties

		/// <summary>
		/// Each descriptor names one property of this class through a selector lambda; the
		/// descriptors are created once per type, not per instance.
		/// </summary>
		public static readonly ATPropertyInfo StateProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.State);

		public static readonly ATPropertyInfo FlagsProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.Flags);

		public static readonly ATPropertyInfo MediaStateProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.MediaState);

		public static readonly ATPropertyInfo MediaFlagsProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.MediaFlags);


		public static readonly ATPropertyInfo DescriptionProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.Description);

		public static readonly ATPropertyInfo IsConferenceProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.IsConference);

		public static readonly ATPropertyInfo PrimaryMemberProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.PrimaryMember);

		public static readonly ATPropertyInfo SpeakingMemberProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.SpeakingMember);

		public static readonly ATPropertyInfo SubjectProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.Subject);

		public static readonly ATPropertyInfo CanSetSubjectProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.CanSetSubject);

		public static readonly ATPropertyInfo ChatProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.Chat);

		public static readonly ATPropertyInfo IconProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.Icon);

		public static readonly ATPropertyInfo ActivatedProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.Activated);

		public static readonly ATPropertyInfo ConferenceRoomProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.ConferenceRoom);

		public static readonly ATPropertyInfo MeetingRoomProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.MeetingRoom);

		public static readonly ATPropertyInfo DesktopSharingProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.DesktopSharing);

		public static readonly ATPropertyInfo IsOfferingProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.IsOffering);

		public static readonly ATPropertyInfo IsCollapsedProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.IsCollapsed);

		public static readonly ATPropertyInfo ConversationIdProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.ConversationId);

		public static readonly ATPropertyInfo MeetingInfoProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.MeetingInfo);

		/// <summary>
		/// Members is the only descriptor here created with the extra false argument.
		/// </summary>
		public static readonly ATPropertyInfo MembersProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.Members, false);

		public static readonly ATPropertyInfo MessagesProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.Messages);

		internal static readonly ATPropertyInfo MediaToolbarIdProperty
			= ATPropertyInfo.Create<XPConversation>(c => c.MediaToolbarId);


		/// <summary>
		/// This holds the same object as the member-level marker, so a pending description can be
		/// recognized by reference on conversations and members alike.
		/// </summary>
		public static readonly object DescriptionPending = XPCMember.DescriptionPending;


		public static readonly object DescriptionUnknown = XPCMember.DescriptionUnknown;

		/// <summary>
		/// A single empty read-only list shared by all instances.
		/// </summary>
		private static readonly IReadOnlyList<XPCToast> m_emptyToasts = new List< XPCToast >().AsReadOnly();

		/// <summary>
		/// The URI kinds listed here are UserGuid and Tel.
		/// </summary>
		private static readonly ATUri.UriKind[] m_strongMemberKinds = new ATUri.UriKind[] { ATUri.UriKind.UserGuid, ATUri.UriKind.Tel };

		/// <summary>
		/// Static, so one counter spans every conversation instance, starting at zero.
		/// </summary>
		private static long m_nextId = 0;

		/// <summary>
		/// Two seconds.
		/// </summary>
		private static readonly TimeSpan ShowCollapsedLocalDelay = TimeSpan.FromSeconds(2.0);


		/// <summary>
		/// Snapshots MeetingRoom once, so both steps below work on the same room even if the
		/// property changes during the awaits. Being async void, it cannot hand errors to a caller.
		/// Each step therefore has its own try block, so a failure in the conference lookup is
		/// logged and the chat step still runs.
		/// </summary>
		internal async void UpdateRoomMedia(ATCMeetingMediaType a_mediaAdded, ATCMeetingMediaType a_mediaRemoved)
		{
			var room = MeetingRoom;
			if (room == null)
				return;
			try
			{
				// Chat?
				if ((a_mediaAdded & (ATCMeetingMediaType.Chat | ATCMeetingMediaType.Audio)) != 0
					&& ConferenceRoom == null)
				{
					// The null-conditional chain means a missing telephony component or conference
					// line leaves confRoom null, and the step ends without error.
					var crm = Manager.Root.GetComponent<XPComponentTelephony>()?.Client.ConferenceLine;
					// Matches the meeting's RoomId against each conference room's DBGuid. Only a
					// room with extensions gets a conversation, and only if no existing
					// conversation already holds it, so no duplicate is created.
					var confRoom = crm?.Rooms.FirstOrDefault(r => r.DBGuid == room.RoomId);
					if (confRoom is { HasExtensions: true })
					{
						var conv = Manager.Conversations.FirstOrDefault(c => c.ConferenceRoom == confRoom);
						if (conv == null)
							Manager.AddOrCreate(confRoom);
					}
				}
			}
			catch (Exception e)
			{
				XPLog.Conversation.ERROR(e);
			}
			try
			{
				// Chat?
				if ((a_mediaAdded & ATCMeetingMediaType.AudioVideo) != 0
					&& ((Chat?.IsOffline ?? true) || Chat?.IsClosed == true))
				{
					// The inner await gets or creates the chat session, and the outer await
					// connects it to the room's chat media id with force set. This runs only when
					// AudioVideo bits were added and the chat is missing, offline or closed.
					await (await GetOrCreateChatAsync().ConfigureAwait(false))
						.ConnectAsync(room.MediaIdChat, force: true).ConfigureAwait(false);
				}
			}
			catch(Exception e)
			{
				XPLog.Conversation.ERROR(e);
			}
		}


		#endregion

		#region Construction

		/// <summary>
		/// Disposes every IM session in m_lockIMSession and then empties the map, so a second call
		/// finds nothing left to dispose.
		/// </summary>
		public void SmartDispose()
		{
			m_lockIMSession.Values.SafeDisposeAll();
			m_lockIMSession.Clear();
		}

		#endregion

		#region IExtensibleObject<...>

		/// <summary>
		/// Only this class can assign the collection, since the setter is private.
		/// </summary>
		public IExtensionCollection<XPConversation> Extensions { get; private set; }

		#endregion

		#region typedefs

		/// <summary>Static and strong features of the conversation's own commands (the command defaults).</summary>
		internal static class XPCFeatures
		{
			/// <summary>
			/// Together with the mask below, this sets every feature bit as governed while
			/// defaulting all of them to off.
			/// </summary>
			internal const ATCommand.Feature CommandFeatures = ATCommand.Feature.Empty;
			internal const ATCommand.Feature CommandFeaturesMask = ATCommand.Feature.All;
		}

		/// <summary>
		/// Bits 0–7 say who triggered the add, bits 8–15 select media, and bit 16 requests sorted
		/// insertion. AddMemberMediaAll is 0xFF00, which also covers three unnamed media bits.
		/// Default is 0xFF01, and DefaultByUser is 0xFF00 | 2 | 0x10000 = 0x1FF02. Using AddSorted
		/// before its declaration is legal because enum members may reference each other in any
		/// order.
		/// </summary>
		[Flags]
		internal enum AddMemberFlags : int
		{
			Empty												= 0,
			AddByMedia											= 1,
			AddByUser											= 2,
			AddMemberMediaChat									= 1 << 8,
			AddMemberMediaDesktopSharing						= 1 << 9,
			AddMemberMediaConference							= 1 << 10,
			AddMemberMediaSession								= 1 << 11,
			AddMemberMediaMeeting								= 1 << 12,
			AddMemberMediaAll									= 0xFF << 8,
			Default = AddMemberMediaAll | AddByMedia,
			DefaultByUser = AddMemberMediaAll | AddByUser | AddSorted,
			AddSorted											= 1 << 16,
		};


		#endregion

		#region Media

		/// <summary>
		/// Unless a_force is true, it returns false while the conversation is collapsed or its own
		/// member in the conference room is hidden. It also returns false when there is no chat
		/// session, and whenever any exception is thrown, after logging it.
		/// </summary>
		internal async Task<bool> TryConnectChatAsync(bool a_force = false)
		{
			if (!a_force
				&& (IsCollapsed || (ConferenceRoom?.Self.IsHidden ?? false)))
				return false;
			try
			{
				XPChatSession chat = Chat;
				if (chat != null)
				{
					// The recent session id is passed only when the chat allows connecting;
					// otherwise null goes to the chat component.
					var recentSessionId = default(DateTime?);
					if (chat.ChatConnectEnabled)
						recentSessionId = ChatRecentSessionId;
					// The chat component's answer becomes this method's result and is traced
					// before returning.
					var ret = await Manager.Root.GetComponent<XPComponentChat>()?
						.TryConnectChatAsync(this, recentSessionId, true).ContinueWithThreadPool(false);
					XPLog.Conversation.TRACE(() => $"{this}: ret={ret}");
					return ret;
				}
			}
			catch (Exception e)
			{
				XPLog.Conversation.ERROR(e);
			}
			return false;
		}

		#endregion
	}
}
