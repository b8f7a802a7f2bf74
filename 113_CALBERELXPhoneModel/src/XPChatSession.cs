/*
 * Chat-channel session built on XPChatSessionBase for IM chat members, with an extension
 * collection that lets callers attach extra objects. When the session is offline, it falls back to
 * the conversation's recent session id and asks the component whether that session can continue,
 * so a chat can connect again. Static helpers test validity, compare with a raw IM session, look
 * up the recent session id and sort chats by last activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ServiceModel;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Model {
	#region XPChatSession
	public class XPChatSession : XPChatSessionBase<IMChatMember>, IExtensibleObject<XPChatSession> {

		#region Constants
		public const string DataAddNewChatMessageHandler = "DataAddNewChatMessageHandler";

		#endregion

		#region Ctor

		internal XPChatSession(XPComponentChat a_component, XPConversation a_conversation) : base(a_component, a_conversation, XPChatSessionBaseOperation.Default)
		{
            Extensions = new ExtensionCollection<XPChatSession>(this);
        }
		#endregion

        #region Extensions

        /// <summary>
        /// Gets the collection of extensions to this XPChatSession
        /// </summary>
        public IExtensionCollection<XPChatSession> Extensions
        {
            get;
            private set;
        }
        #endregion

        #region Static methods

        protected override XPCMediaType MediaType {
            get { return XPCMediaType.Chat; }
        }

        protected override IMChannels Channel {
            get { return IMChannels.Chat; }
        }

        public static bool IsValid(XPChatSession a_session)
		{
			// Needs a wrapper, a valid underlying IM session and the chat channel.
			return a_session != null && IMChatSession.IsValid(a_session.Session) && a_session.Channel == IMChannels.Chat;
		}

		public static bool Equals(XPChatSession a_session1, IMChatSession a_session2)
		{
			// Compares the wrapped session through Execute; a null wrapper is never equal.
			return a_session1 != null && a_session1.Execute(s => s == a_session2);
		}

		#endregion

		#region General

		private DateTime ActiveOrRecentId {
			get {
				if (IsOffline) {
					// Offline chats use the conversation's recent session id, or MinValue when
					// there is none.
					return Conversation.ChatRecentSessionId.GetValueOrDefault(DateTime.MinValue);
				}
				else {
					return Id;
				}
			}
		}

		internal int MeetingVersion {
			get {
				// Sessions without a tag report version 0.
				return ATCChatSessionTag.GetTag(Session)?.MeetingVersion ?? 0;
			}
		}

		internal override bool CanConnect {
			get {
				if (base.CanConnect)
					return true;

				// Beyond the base rule, a connection needs global message status and an offline
				// chat with no attach pending and a known recent session id. A null answer from
				// the component counts as false.
				if (!Component.HasGlobalChatMessageStatus)
					return false;

				var canConnect = false;
				if (IsOffline) {
					if (!Conversation.IsAttachChatPending) {
                        var id = Conversation.ChatRecentSessionId;
						if (id != null) {
                            canConnect = Component.CanContinueExistingChatSession(id.Value).GetValueOrDefault();
                        }
					}
				}
				return canConnect;
			}
		}
		#endregion

		#region Messages

		/// <summary>Loads the messages of the recent session (or of the recent days) into the chat.</summary>
		internal Task<int> LoadRecentMessagesAsync(DateTime? a_recentSessionId = null)
		{
			// When Execute does not run the lambda, the fallback task reports 0 messages.
			return this.Execute(s => s.LoadRecentMessagesAsync(-1, null, a_recentSessionId), Task.FromResult(0));
		}

		/// <summary>Synchronises the chat media of the members with the session again.</summary>
		internal void TrySyncMember(XPCMember a_member)
		{
			var session = Session;
			// Resyncs only for a member of this conversation, passing every current session
			// member.
			if (session != null && a_member != null && Conversation != null && Conversation.Members.Contains(a_member))
				SyncMembers(session.Members.ToList(), null);
		}

		#endregion

		#region Id handling

		internal static DateTime? FindChatRecentSessionId(XPChatSession a_chat)
		{
			if (a_chat == null) {
				return null;
			}
			else {
				return a_chat.FindChatRecentSessionId();
			}
		}

		internal DateTime? FindChatRecentSessionId()
		{
			var session = Session;

			if (session != null) {
				// Only offline one-to-one sessions with a partner give an id; group chats and
				// online sessions give null.
				if (session.IsOffline && !session.IsMUC) {
					var partner = session.Partner;
					if (partner != null) {
						return Component.FindChatRecentSessionId(partner.User);
					}
				}
			}

			return null;
		}
		#endregion

		#region Sorting

		internal static int CompareByLastActivity(XPChatSession a_chat1, XPChatSession a_chat2)
		{
			if (a_chat1 == a_chat2)
				return 0;

			if (a_chat1 == null)
				return 1;

			if (a_chat2 == null)
				return -1;

			// Sorts the newest activity first and null chats last. Example: activity at 10:00
			// against 9:00 compares positive, is negated, and puts the 10:00 chat first.
			return -DateTime.Compare(a_chat1.Execute(x => x.LastActivity), a_chat2.Execute(x => x.LastActivity));
		}

        #endregion
    }
	#endregion
}
