/*
 * Keeps, for each member of a conversation-channel IM session, the latest conversation-status
 * message that another client sent, and uses these to attach chat and desktop-sharing sessions and
 * to match calls, chats and conference rooms to this conversation. HandleNewMessage fills
 * m_lastMemberStatus and answers status requests. The FindMediaMerge overloads, FindChatSession
 * and FindDesktopSharingSession read from that dictionary. CloseDetachedSession hands the stored
 * messages to an XPConversationSessionMonitor extension on the IM session, and EnableMessages
 * later removes that monitor and replays its messages through OnNewMessage.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.XPhone.Model.Extensions;
using static CALBEREL.Atlas.ATCSServices;

namespace CALBEREL.XPhone.Model
{
	internal class XPConversationSession : XPChatSessionBase<IMConversationMember>
	{
		/// <summary>
		/// Delay before a desktop-sharing session named in a received status is attached; the chat
		/// fallback below works the same way for a missing chat.
		/// </summary>
		private static readonly TimeSpan DesktopSharingAttachFallback = TimeSpan.FromSeconds(2.0);

		private static readonly TimeSpan ChatAttachFallback = TimeSpan.FromSeconds(2.0);

		/// <summary>
		/// Upper bound for FindDesktopSharingSessionAsync to wait for a reply to its status
		/// request.
		/// </summary>
		private static readonly TimeSpan WaitStatusResponse = TimeSpan.FromSeconds(3.0);

		/// <summary>
		/// Attach time held as DateTime.ToBinary; CloseDetachedSession sets it to 0, which Attached
		/// reads back as DateTime.MinValue.
		/// </summary>
		private long m_attached;

		/// <summary>
		/// Keyed by member plus its hash code (0 for a null member); the value holds the parsed
		/// status, its pending-media tracker and the raw message, so GetActiveMessages can hand the
		/// messages on.
		/// </summary>
		private readonly ConcurrentDictionary<Tuple<XPCMember, int>, Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage>> m_lastMemberStatus = new ConcurrentDictionary<Tuple<XPCMember, int>, Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage>>();

		public DateTime Attached
		{
			get
			{
				return DateTime.FromBinary(m_attached);
			}
			internal set
			{
				m_attached = value.ToBinary();
			}
		}

		/// <summary>
		/// Sender and content of the most recent foreign status; FindDesktopSharingSessionAsync
		/// only sends a status request once this is set.
		/// </summary>
		public Tuple<XPCMember, ATCConversationSessionStatus> LastStatus
		{
			get;
			private set;
		}

		protected override XPCMediaType MediaType
		{
			get
			{
				return XPCMediaType.Conversation;
			}
		}

		protected override IMChannels Channel
		{
			get
			{
				return IMChannels.Conversation;
			}
		}

		internal XPConversationSession(XPComponentChat a_component, XPConversation a_conversation)
			: base(a_component, a_conversation, XPChatSessionBaseOperation.DisableMemberCreate | XPChatSessionBaseOperation.ForwardMessages)
		{
		}

		public override string ToString()
		{
			return string.Format("XPConversationSession: {0}, {1}", Session, Conversation);
		}

		/// <summary>
		/// True only for a non-null wrapper whose IM session passes IMChatSession.IsValid and whose
		/// channel is Conversation.
		/// </summary>
		public static bool IsValid(XPConversationSession a_session)
		{
			if (a_session != null && IMChatSession.IsValid(a_session.Session))
			{
				return a_session.Channel == IMChannels.Conversation;
			}
			return false;
		}

		/// <summary>
		/// The comparison runs inside Execute on the wrapped IM session; a null wrapper gives false
		/// without calling it.
		/// </summary>
		public static bool Equals(XPConversationSession a_session1, IMChatSession a_session2)
		{
			if (a_session1 != null)
			{
				return a_session1.Execute(delegate(IMChatSession s)
				{
					return s == a_session2;
				});
			}
			return false;
		}

		/// <summary>
		/// Returns DateTime.MinValue when the session is null or carries no XPConversationSession
		/// extension.
		/// </summary>
		public static DateTime GetAttached(IMChatSession a_session)
		{
			if (a_session == null)
			{
				return DateTime.MinValue;
			}
			XPConversationSession conversationSession = a_session.Extensions.Find<XPConversationSession>();
			if (conversationSession == null)
			{
				return DateTime.MinValue;
			}
			return conversationSession.Attached;
		}

		/// <summary>
		/// The base handling runs first. Status messages whose ClientKey equals this client's root
		/// key are ignored, so the client never reacts to its own status. Each await sits in a
		/// try/catch that logs, because an async void method cannot pass exceptions to a caller.
		/// </summary>
		protected override async void HandleNewMessage(XPChatMessage a_message)
		{
			base.HandleNewMessage(a_message);
			object content = ConvertMessage<object>(a_message.BaseMessage);
			if (content is ATCConversationSessionStatus)
			{
				ATCConversationSessionStatus status = (ATCConversationSessionStatus)content;
				if (status.ClientKey == Conversation.Manager.Root.Key)
				{
					return;
				}
				XPLog.Conversation.TRACE("CSSTATUS({0}, {1}):\n{2}", new object[3] { this, a_message.Member, status });
				LastStatus = Tuple.Create(a_message.Member, status);
				// The first status from a member creates a new CSPendingMedia; a later one updates
				// the existing tracker, so pending media carries across statuses from the same
				// member.
				m_lastMemberStatus.AddOrUpdate(Tuple.Create(a_message.Member, a_message.Member?.GetHashCode() ?? 0), (Tuple<XPCMember, int> m) => Tuple.Create(status, new CSPendingMedia(status), a_message.BaseMessage), (Tuple<XPCMember, int> k, Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage> v) => Tuple.Create(status, v.Item2.Update(status), a_message.BaseMessage));
				XPChatSession xpc = Conversation.Chat;
				if (Conversation.IsConference)
				{
					// Only for conferences, and only if the status names a chat session, the local
					// chat is missing or offline, and no recent chat session id is stored yet.
					if (status.ChatSessionId.HasValue && ((xpc == null || xpc.IsOffline) && !Conversation.ChatRecentSessionId.HasValue))
					{
						XPLog.Conversation.TRACE(() => $"{this}: Attached existing Chat-Session {IMChatSession.FormatSessionId(status.ChatSessionId)} to {xpc}");
						Conversation.ChatRecentSessionId = status.ChatSessionId;
						if (xpc != null)
						{
							xpc.RaiseCanConnectChanged();
						}
						else
						{
							try
							{
								// After the fallback delay a chat is created and connected only if
								// none appeared meanwhile; the conversation is activated for chat
								// only when ConnectAsync returns true.
								await Task.Delay(ChatAttachFallback).ContinueWithThreadPool();
								if (Conversation.Chat == null)
								{
									XPChatSession chatSession = await Conversation.GetOrCreateChatAsync().ContinueWithThreadPool();
									if (await chatSession.ConnectAsync(Conversation.ChatRecentSessionId).ContinueWithThreadPool())
									{
										xpc = chatSession;
										await Conversation.ActivateAsync(XPCReason.Chat).ContinueWithThreadPool();
									}
								}
							}
							catch (Exception a_exception)
							{
								XPLog.Conversation.ERROR(a_exception);
							}
						}
					}
				}
				// Applies to conference and non-conference conversations alike; any status with a
				// desktop-sharing id triggers an attach after the delay.
				if (status.DesktopSharingSessionId.HasValue)
				{
					try
					{
						await Task.Delay(DesktopSharingAttachFallback).ContinueWithThreadPool();
						await Conversation.AttachDesktopSharingAsync(status.DesktopSharingSessionId.Value).ContinueWithThreadPool();
					}
					catch (Exception a_exception)
					{
						XPLog.Conversation.ERROR(a_exception);
					}
				}
			}
			else
			{
				// Content that is neither a status nor a status request is ignored.
				if (!(content is ATCConversationSessionStatusRequest))
				{
					return;
				}
				ATCConversationSessionStatusRequest request = (ATCConversationSessionStatusRequest)content;
				if (request.ClientKey == Conversation.Manager.Root.Key)
				{
					return;
				}
				XPLog.Conversation.TRACE("CSSTATUSREQUEST({0}, {1}):\n{2}", new object[3] { this, a_message.Member, request });
				try
				{
					// The reply goes only to the member whose user equals request.From; if no
					// member matches, nothing is sent.
					IMChatMemberBase requester = Session.Members.FirstOrDefault((IMChatMemberBase m) => m.User == request.From);
					if (requester != null)
					{
						await requester.SendMessageToAsync(Conversation.GetSessionData(XPCMediaType.Unknown), IMMessageFlags.SystemMessage).ContinueWithThreadPool();
					}
				}
				catch (Exception a_exception)
				{
					XPLog.Conversation.ERROR(a_exception);
				}
			}
		}

		/// <summary>
		/// Narrows the stored statuses in three steps: pending CTI media with a device address from
		/// a member whose speech media is not active, then those whose pending CTI is still valid,
		/// then the first whose device address equals a_number. Returns that member, or null at the
		/// first empty step.
		/// </summary>
		internal XPCMember FindMediaMerge(XPCall a_call, ATTCallNumber a_number)
		{
			if (ATTCallNumber.IsNullOrEmpty(a_number))
			{
				return null;
			}
			if (a_call == null)
			{
				return null;
			}
			List<KeyValuePair<Tuple<XPCMember, int>, Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage>>> list = (from x in m_lastMemberStatus
				where x.Value.Item2.HasPendingMedia(XPCMediaType.CTI) && !string.IsNullOrEmpty(x.Value.Item1.DeviceAddress) && x.Key.Item1 != null && !x.Key.Item1.MediaStatusSpeech.Item2.IsActiveState()
				select x).ToList();
			if (list.Count == 0)
			{
				XPLog.Conversation.TRACE("MediaMerge({0}): No match with pending CTI", new object[1] { this });
				return null;
			}
			int count = list.Count;
			list = (from x in list
				where x.Value.Item2.HasValidPendingMedia(XPCMediaType.CTI)
				select x).ToList();
			if (list.Count == 0)
			{
				XPLog.Conversation.TRACE("MediaMerge({0}): No match with valid pending CTI (pending={1}, numbermatch={2})", new object[3]
				{
					this,
					count,
					list.Any((KeyValuePair<Tuple<XPCMember, int>, Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage>> x) => a_number.Equals(x.Value.Item1.DeviceAddress))
				});
				return null;
			}
			KeyValuePair<Tuple<XPCMember, int>, Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage>> match = list.FirstOrDefault((KeyValuePair<Tuple<XPCMember, int>, Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage>> x) => a_number.Equals(x.Value.Item1.DeviceAddress));
			if (match.Key == null)
			{
				XPLog.Conversation.TRACE(() => $"MediaMerge({this}): No match with number {a_number}: {string.Join(",", list.Select((KeyValuePair<Tuple<XPCMember, int>, Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage>> x) => x.Value.Item1.DeviceAddress))}");
				return null;
			}
			XPLog.Conversation.TRACE("MediaMerge({0}): Match found with number {1}: {2}", new object[3] { this, a_number, match.Key.Item1 });
			return match.Key.Item1;
		}

		/// <summary>
		/// Matches when the chat's session tag carries exactly this conversation session id.
		/// </summary>
		internal static bool HasMediaMerge(DateTime a_conversationSessionId, IMChatSession a_chat)
		{
			if (a_chat == null)
			{
				return false;
			}
			ATCChatSessionTag tag = ATCChatSessionTag.GetTag(a_chat);
			if (tag != null && a_conversationSessionId == tag.ConversationSessionId)
			{
				XPLog.Conversation.TRACE(() => $"MediaMerge({IMChatSession.FormatSessionId(a_conversationSessionId)}): Match with sessionId-tag of chat {a_chat} found");
				return true;
			}
			return false;
		}

		/// <summary>
		/// If the conversation has a session, its Id alone decides; only without one are the chat
		/// and desktop-sharing session tags checked, in that order.
		/// </summary>
		internal static bool HasMediaMerge(DateTime a_conversationSessionId, XPConversation a_conversation)
		{
			if (a_conversation == null)
			{
				return false;
			}
			XPConversationSession session = a_conversation.Session;
			if (session != null)
			{
				return session.Id == a_conversationSessionId;
			}
			XPChatSession chat = a_conversation.Chat;
			if (chat != null && HasMediaMerge(a_conversationSessionId, chat.Session))
			{
				return true;
			}
			XPDesktopSharingSession desktopSharing = a_conversation.DesktopSharing;
			if (desktopSharing != null && HasMediaMerge(a_conversationSessionId, desktopSharing.Session))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// A tag match wins at once. Otherwise only a one-to-one chat-channel session qualifies:
		/// its first non-self member must have sent a non-conference status with pending chat
		/// media, must not have active chat media, and that pending chat must still be valid.
		/// </summary>
		internal XPConversation FindMediaMerge(IMChatSession a_chat)
		{
			if (a_chat == null)
			{
				return null;
			}
			ATCChatSessionTag tag = ATCChatSessionTag.GetTag(a_chat);
			if (tag != null && base.Id == tag.ConversationSessionId)
			{
				XPLog.Conversation.TRACE("MediaMerge({0}): Match with sessionId-tag of chat {1} found", new object[2] { this, a_chat });
				return Conversation;
			}
			// Multi-user chats and other channels cannot be merged by member match.
			if (a_chat.Channel != IMChannels.Chat || a_chat.IsMUC)
			{
				return null;
			}
			IMChatMemberBase member = a_chat.Members.FirstOrDefault((IMChatMemberBase m) => !m.IsSelf);
			if (member == null)
			{
				return null;
			}
			List<KeyValuePair<Tuple<XPCMember, int>, Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage>>> list = (from x in m_lastMemberStatus
				where x.Value.Item2.HasPendingMedia(XPCMediaType.Chat) && !x.Value.Item1.IsConference && x.Key.Item1 != null && x.Key.Item1.UriEquals(member.User) && !x.Key.Item1.MediaStatusChat.Item2.IsActiveState()
				select x).ToList();
			if (list.Count == 0)
			{
				XPLog.Conversation.TRACE("MediaMerge({0}): No match with pending chat {1}", new object[2] { this, a_chat });
				return null;
			}
			int count = list.Count;
			list = (from x in list
				where x.Value.Item2.HasValidPendingMedia(XPCMediaType.Chat)
				select x).ToList();
			if (list.Count == 0)
			{
				XPLog.Conversation.TRACE("MediaMerge({0}): No match with valid pending chat {1} found (pending={2})", new object[3] { this, a_chat, count });
				return null;
			}
			XPLog.Conversation.TRACE("MediaMerge({0}): Match with pending chat {1} found: count={2}", new object[3] { this, a_chat, list.Count });
			return Conversation;
		}

		/// <summary>
		/// Matches when any stored status has pending conference media for a room with the same
		/// Guid.
		/// </summary>
		internal XPConversation FindMediaMerge(ATTConferenceRoom a_confRoom)
		{
			if (a_confRoom == null)
			{
				return null;
			}
			if (m_lastMemberStatus.FirstOrDefault((KeyValuePair<Tuple<XPCMember, int>, Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage>> x) => x.Value.Item2.HasPendingMedia(XPCMediaType.Conference) && x.Value.Item1.ConferenceRoomGuid == a_confRoom.Guid).Key == null)
			{
				XPLog.Conversation.TRACE("MediaMerge({0}): No match with pending conference {1}", new object[2] { this, a_confRoom.Guid });
				return null;
			}
			XPLog.Conversation.TRACE("MediaMerge({0}): Match with pending conference {1} found", new object[2] { this, a_confRoom.Guid });
			return Conversation;
		}

		/// <summary>
		/// Picks the newest status by UtcTime that names a chat session; null when none does.
		/// </summary>
		internal DateTime? FindChatSession()
		{
			return m_lastMemberStatus.Values.Where((Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage> x) => x.Item1.ChatSessionId.HasValue).OrderByDescending((Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage> x) => x.Item1.UtcTime).FirstOrDefault()?.Item1.ChatSessionId;
		}

		/// <summary>
		/// Same selection as FindChatSession, for desktop-sharing ids.
		/// </summary>
		internal DateTime? FindDesktopSharingSession()
		{
			return m_lastMemberStatus.Values.Where((Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage> x) => x.Item1.DesktopSharingSessionId.HasValue).OrderByDescending((Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage> x) => x.Item1.UtcTime).FirstOrDefault()?.Item1.DesktopSharingSessionId;
		}

		/// <summary>
		/// Uses the stored id if present. Otherwise, once a status has been seen, it sends a status
		/// request to the member from FindMemberForStatusRequest and waits until the session's most
		/// recent member message id has grown by at least 2 or WaitStatusResponse passes, then
		/// reads the stored statuses again.
		/// </summary>
		internal async Task<DateTime?> FindDesktopSharingSessionAsync()
		{
			DateTime? ret = FindDesktopSharingSession();
			try
			{
				IMChatSession session = base.Session;
				if (!ret.HasValue && LastStatus != null && session != null)
				{
					IMChatMemberBase requestMember = FindMemberForStatusRequest(session);
					XPLog.Conversation.TRACE("{0}: Conversation status missing, requesting from {1}", new object[2] { session, requestMember });
					if (requestMember != null)
					{
						// Example: with a most recent message id of 40, the wait ends once an id
						// of 42 or higher arrives.
						long id = session.MostRecentMemberMessage.MessageId + 2;
						await requestMember.SendMessageToAsync(new ATCConversationSessionStatusRequest(Conversation.Manager.Root.Key)
						{
							From = session.Self.User
						}, IMMessageFlags.SystemMessage).ContinueWithThreadPool();
						ATPropertyAwaiter<IMChatSession> waitResponse = ATPropertyAwaiter<IMChatSession>.Create((IMChatSession m) => m.MostRecentMemberMessage.MessageId >= id, IMChatSession.MostRecentMemberMessageProperty).AddSource(session);
						await Task.WhenAny(waitResponse.Task, Task.Delay(WaitStatusResponse)).ContinueWithThreadPool();
						// Cancels the awaiter when the delay won the race, so it stops watching
						// the session.
						waitResponse.TrySetCanceled();
						ret = FindDesktopSharingSession();
					}
				}
				return ret;
			}
			catch (Exception a_exception)
			{
				XPLog.Conversation.ERROR(a_exception);
				return ret;
			}
		}

		/// <summary>
		/// Takes the monitor off the IM session and replays its messages through OnNewMessage
		/// before the base enables messages, so statuses collected meanwhile are rebuilt here.
		/// </summary>
		internal override void EnableMessages()
		{
			IMChatSession session = Session;
			if (session != null)
			{
				XPConversationSessionMonitor monitor = session.Extensions.TryRemoveFirstExtension(typeof(XPConversationSessionMonitor)) as XPConversationSessionMonitor;
				if (monitor != null)
				{
					monitor.GetActiveMessages().ForEach(delegate (IMMessage m)
					{
						OnNewMessage(m);
					});
				}
				ATCSServices.SafeDispose(monitor);
			}
			base.EnableMessages();
		}

		/// <summary>
		/// Status objects get their SenderUri from the message sender; the result is null when the
		/// message is null or its content is not a T.
		/// </summary>
		internal static T ConvertMessage<T>(IMMessage a_message) where T : class
		{
			if (a_message != null)
			{
				return a_message.GetMessage(null, delegate (object msg)
				{
					if (msg is ATCConversationSessionStatus status)
					{
						status.SenderUri = a_message.Sender;
					}
					return msg;
				}) as T;
			}
			return null;
		}

		/// <summary>
		/// Prefers the first active partner; with none, uses Self only while the local state is
		/// Active and the session is still Starting. Closed or non-conversation sessions give null.
		/// </summary>
		internal static IMChatMemberBase FindMemberForStatusRequest(IMChatSession a_session)
		{
			if (a_session == null || a_session.Channel != IMChannels.Conversation || a_session.IsClosed)
			{
				return null;
			}
			IMChatMemberBase partner = a_session.ActivePartners.FirstOrDefault();
			if (partner != null)
			{
				return partner;
			}
			if (a_session.LocalState == IMChatState.Active && a_session.SessionState == IMChatState.Starting)
			{
				return a_session.Self;
			}
			return null;
		}

		/// <summary>
		/// Resets the attach time, starts DisableAsync without awaiting it, and checks IsClosed
		/// again afterwards. When GetOrAddExtensionEx returns true as its second item, the monitor
		/// is seeded with the stored status messages in id order and StartAttachSession is called.
		/// </summary>
		protected override void CloseDetachedSession(IMChatSession a_session)
		{
			m_attached = 0L;
			if (a_session == null || a_session.IsClosed)
			{
				return;
			}
			ATCSServices.Forget(a_session.DisableAsync());
			try
			{
				if (a_session.IsClosed)
				{
					return;
				}
				Tuple<XPConversationSessionMonitor, bool> monitor = a_session.Extensions.GetOrAddExtensionEx(() => new XPConversationSessionMonitor(Component.Root));
				if (monitor.Item2)
				{
					GetActiveMessages().ForEach(delegate (IMMessage x)
					{
						monitor.Item1.OnNewMessage(x);
					});
					XPLog.Conversation.INFO("Conversation session restart: {0}", a_session);
					monitor.Item1.StartAttachSession();
				}
			}
			catch (Exception a_exception)
			{
				XPLog.Conversation.ERROR(a_exception);
			}
		}

		/// <summary>
		/// One message per stored member entry, the last one received, sorted with
		/// IMMessage.CompareById so they can be replayed in order.
		/// </summary>
		internal List<IMMessage> GetActiveMessages()
		{
			List<IMMessage> list = new List<IMMessage>();
			m_lastMemberStatus.Values.ForEach(delegate (Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage> x)
			{
				list.Add(x.Item3);
			});
			list.Sort(IMMessage.CompareById);
			return list;
		}
	}
}
