/*
 * Keeps the latest session status reported by each sender in one conversation chat session and
 * uses it to attach that session to a matching conversation in the conversation manager. Attach
 * binds the session. StartAttachSession then routes incoming messages to OnNewMessage, asks a
 * member for status if none is known, and loops: under the manager's media lock it tries each
 * stored status in message-id order, and otherwise waits for a new status, a media change or a
 * retry delay. OnNewMessage and GetNewStatusSignal share a cancellation source that wakes this
 * loop, and Detach or a closed session ends it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Model
{
	internal sealed class XPConversationSessionMonitor : 
		IExtension<IMChatSession>,
		IDisposable
	{
		/// <summary>
		/// Added to the wait only when the newest status message has changed since the previous
		/// pass, so each new status gets one timed retry.
		/// </summary>
		static readonly TimeSpan ConversationSessionAttachRetry = TimeSpan.FromSeconds(5);
		/// <summary>
		/// Shared by all instances; Interlocked.Increment gives each monitor a distinct Id even
		/// when several are constructed at once.
		/// </summary>
		static long m_nextId = 0;

		readonly XPhoneClient Root;
		/// <summary>
		/// Counts attach rounds: one per list-based AttachSession call that reaches its loop, or
		/// one per single-status call made with the increment flag set.
		/// </summary>
		private int m_attachCount;
		/// <summary>
		/// Cancelled by OnNewMessage to wake the waiting loop, and replaced by GetNewStatusSignal
		/// once it has been cancelled.
		/// </summary>
		CancellationTokenSource m_newStatusSignal;
		/// <summary>
		/// Keyed by sender. Each entry holds that sender's latest status, a pending-media tracker
		/// carried across updates, and the message that delivered the status.
		/// </summary>
		readonly ConcurrentDictionary<ATUri, Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage>> m_lastMemberStatus = new ConcurrentDictionary<ATUri, Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage>>();
		readonly object m_lockGetNewStatusSignal = new object();
		/// <summary>
		/// While the server connection is younger than this window, or its time is unknown,
		/// alertExistingMedia is true.
		/// </summary>
		static readonly TimeSpan SignalExistingMediaAfterReconnect = TimeSpan.FromMinutes(2);

		public XPConversationSessionMonitor(XPhoneClient a_root)
		{
			if (a_root == null)
				throw new ArgumentNullException("a_root");

			Id = Interlocked.Increment(ref m_nextId);
			Root = a_root;
		}

		public long Id { get; private set; }
		public IMChatSession Session { get; private set; }
		public int AttachCount
		{
			get { return m_attachCount; }
		}

		/// <summary>
		/// Returns -1 for a null session or a session without a monitor, so callers can tell these
		/// apart from zero rounds.
		/// </summary>
		public static int GetAttachCount(IMChatSession a_conversationSession)
		{
			if (a_conversationSession == null)
				return -1;

			var conversationSessionMonitor = a_conversationSession.Extensions.Find<XPConversationSessionMonitor>();
			if (conversationSessionMonitor == null)
				return -1;

			return conversationSessionMonitor.AttachCount;
		}

		/// <summary>
		/// Unlike AttachSession, this returns false for a session that is already attached. It
		/// takes the media lock itself unless a_mediaLockActive says the caller already holds it.
		/// </summary>
		public static bool RunAttachSession(IMChatSession a_conversationSession, bool a_mediaLockActive = false)
		{
			if (a_conversationSession == null || XPConversationSession.GetAttached(a_conversationSession) != DateTime.MinValue)
				return false;

			var conversationSessionMonitor = a_conversationSession.Extensions.Find<XPConversationSessionMonitor>();
			if (conversationSessionMonitor == null)
				return false;

			MediaLockObject a_mediaLock = null;
			if (!a_mediaLockActive)
				a_mediaLock = conversationSessionMonitor.Root.Main.ConversationManager.MediaLock("RunAttachSession");
			try
			{
				if (conversationSessionMonitor.AttachSession(conversationSessionMonitor.GetActiveStatusList().Select(it => it.Item1).ToList()))
				{
					XPLog.Conversation.TRACE("{0}: attached", conversationSessionMonitor);
					return true;
				}
			}
			finally
			{
				((IDisposable)a_mediaLock).SafeDispose();
			}

			return false;
		}

		/// <summary>
		/// Because the method is async void, callers cannot await it; every exception ends in the
		/// outer catch and is logged.
		/// </summary>
		public async void StartAttachSession()
		{
			var a_session = Session;
			try
			{
				if (a_session == null)
					throw new InvalidOperationException("No session");

				// Forwarding is installed before the status request so that the reply reaches
				// OnNewMessage.
				a_session.SetForwardMessages(OnNewMessage);

				if (m_lastMemberStatus.Count == 0)
				{
					var member = XPConversationSession.FindMemberForStatusRequest(a_session);
					XPLog.Conversation.TRACE("{0}: Conversation status missing, requesting from {1}", this, member);
					if (member != null)
					{
						await member.SendMessageToAsync(new ATCConversationSessionStatusRequest(Root.Key)
						{
							From = a_session.Self.User,
						}, IMMessageFlags.DisableNewSessions).ContinueWithThreadPool(false);
					}
				}

				XPLog.Conversation.TRACE("{0}: Starting...", this);

				IMMessage lastMessage = null;
				bool firstWait = true;
				var tasks = new List<Task>();
				while (true)
				{
					// Detach sets Session to null, so the loop exits the next time it wakes after
					// a detach or a close.
					if (a_session != Session || a_session.IsClosed)
					{
						XPLog.Conversation.TRACE("{0}: Exit, no session", this);
						break;
					}

					// The token is taken before the status list is read. A status that arrives in
					// between cancels this token, so the later wait returns at once and the status
					// is not missed.
					var statusSignal = GetNewStatusSignal();

					var statusList = GetActiveStatusList();

					XPCMediaFlags validMediaFlags = XPCMediaFlags.Empty;
					var component = Root.GetComponent<XPComponentServer>();
					bool alertExistingMedia = false;
					if (component != null)
					{
						var connectionTime = component.ConnectionTime;
						// Connected 1 minute ago gives true, connected 3 minutes ago gives false,
						// and MinValue gives true. The flag is passed negated to
						// GetValidMediaFlags.
						alertExistingMedia = connectionTime == DateTime.MinValue || connectionTime + SignalExistingMediaAfterReconnect > DateTime.Now;
					}

					statusList.ForEach(it => validMediaFlags |= it.Item2.GetValidMediaFlags(!alertExistingMedia));

					var mediaSignal = Root.Main.ConversationManager.GetNewMediaSignal(validMediaFlags);

					// The first pass takes the lock synchronously; later passes await it so the
					// loop does not block a thread.
					using (var a_mediaLock = firstWait
						? Root.Main.ConversationManager.MediaLock("StartAttachSession")
						: await Root.Main.ConversationManager.MediaLockAsync("StartAttachSession").ContinueWithThreadPool(false))
					{
						if (AttachSession(statusList.Select(it => it.Item1).ToList()))
						{
							XPLog.Conversation.TRACE("{0}: Exit, attached", this);
							break;
						}
					}

					// Runs once, after the first attach attempt has failed.
					if (firstWait)
					{
						firstWait = false;

						if (a_session.LocalState != IMChatState.Active)
						{
							if (a_session.CanAccept())
							{
								await a_session.AcceptAsync(true).ContinueWithThreadPool(false);
							}

							if (component != null && (int)component.GetClientVersionInfo() < 37)
							{
								await a_session.DisableAsync().ContinueWithThreadPool(false);
							}
						}
					}

					try
					{
						tasks.Clear();

						// Example: a new status message arrived, so the 5-second delay is added.
						// If the next pass sees the same message, only the two signals are
						// awaited.
						var statusMessage = statusList.Count > 0 ? statusList.Last().Item3 : null;
						if (!ReferenceEquals(statusMessage, lastMessage))
							tasks.Add(Task.Delay(ConversationSessionAttachRetry));
						lastMessage = statusMessage;

						tasks.Add(statusSignal.WhenCanceled());
						tasks.Add(mediaSignal.WhenCanceled());

						XPLog.Conversation.TRACE("{0}: Enter delay, validMediaFlags={1}, lastMessage={2}, statusList={3}",
							this, validMediaFlags, lastMessage, statusList.Count);
						// Wakes on whichever task completes first. Cancellation exceptions are
						// swallowed so the loop simply re-checks.
						await Task.WhenAny(tasks).ContinueWithThreadPool(false);
					}
					catch (OperationCanceledException)
					{}
				}
			}
			catch (Exception ex)
			{
				XPLog.Conversation.ERROR("{0}: {1}", this, ex);
			}
		}

		internal void OnNewMessage(IMMessage a_message)
		{
			var session = Session;
			if (a_message == null || session == null)
				return;

			// Messages that do not convert to a session status are ignored.
			var status = XPConversationSession.ConvertMessage<ATCConversationSessionStatus>(a_message);
			if (status != null)
			{
				// The first status from a sender creates its CSPendingMedia. Later statuses update
				// the existing tracker through Update.
				m_lastMemberStatus.AddOrUpdate(a_message.Sender,
					m => Tuple.Create(status, new CSPendingMedia(status), a_message),
					(k, v) => Tuple.Create(status, v.Item2.Update(status), a_message));
				// Cancelling under the same lock that GetNewStatusSignal uses means the loop never
				// receives a source that has already been disposed.
				lock (m_lockGetNewStatusSignal)
				{
					if (m_newStatusSignal != null && !m_newStatusSignal.IsCancellationRequested)
					{
						m_newStatusSignal.Cancel(false);
					}
				}
			}
		}

		internal CancellationToken GetNewStatusSignal()
		{
			// Without a session there is nothing to wait for, and CancellationToken.None never
			// cancels.
			if (Session == null)
				return CancellationToken.None;

			lock (m_lockGetNewStatusSignal)
			{
				if (m_newStatusSignal != null && !m_newStatusSignal.IsCancellationRequested)
				{
					return m_newStatusSignal.Token;
				}

				// Reached when no source exists yet or the current one was cancelled; it is
				// replaced with a fresh one.
				m_newStatusSignal.SafeDispose();
				m_newStatusSignal = new CancellationTokenSource();
				return m_newStatusSignal.Token;
			}
		}

		/// <summary>
		/// Tries statuses in list order and stops at the first match. Example: AttachCount 0 and
		/// two statuses give the descriptions "#1/1(1)" and "#1/2(1)", after which AttachCount
		/// becomes 1.
		/// </summary>
		bool AttachSession(IReadOnlyCollection<ATCConversationSessionStatus> a_statusList)
		{
			var session = this.Session;
			if (session == null || session.IsClosed)
				return false;

			if (XPConversationSession.GetAttached(session) != DateTime.MinValue)
				return true;

			if (a_statusList == null || a_statusList.Count == 0)
				return false;

			try
			{
				int statusCount = 1;
				foreach (var status in a_statusList)
				{
					if (AttachSession(status, false, String.Format("#{0}/{1}({2})", AttachCount + 1, statusCount, AttachCount + 1)))
						return true;

					statusCount++;
				}
				return false;
			}
			finally
			{
				// Runs on success as well, so a successful round is counted too.
				Interlocked.Increment(ref m_attachCount);
			}
		}

		/// <summary>
		/// Returns true if the session is already attached or if a conversation accepts it.
		/// Exceptions are logged and reported as false.
		/// </summary>
		bool AttachSession(ATCConversationSessionStatus a_status, bool a_incrementAttachCount, String a_description)
		{
			var session = Session;
			if (session == null || session.IsClosed)
				return false;

			if (XPConversationSession.GetAttached(session) != DateTime.MinValue)
				return true;

			if (a_status == null)
				return false;

			try
			{
				// The time is stamped on the stored status object at the first attempt and kept
				// there, so later retries measure the call timeout from that first attempt.
				if (a_status.AttachPendingTime == null)
				{
					a_status.AttachPendingTime = DateTime.Now;
				}
				if (a_description == null)
				{
					a_description = String.Format("#{0}/1(1)", AttachCount + 1);
				}

				bool hasPartners = session.HasActivePartners;

				XPLog.Conversation.TRACE("{0}: Attach [{3}] pending...: activePartners={1}, {2}",
					this, hasPartners, a_status, a_description);

				String matchMedia = null;

				// Matches are tried in a fixed order: conference room, chat session, desktop
				// sharing, IM media merge, then CTI call. Each later check runs only while
				// matchMedia is still null.
				if (matchMedia == null && a_status.ConferenceRoomGuid.HasValue)
				{
					var conversation = Root.Main.ConversationManager.Conversations
						.FirstOrDefault(c => c.ConferenceRoom != null && c.ConferenceRoom.Guid == a_status.ConferenceRoomGuid.Value && !(c.Flags.IsClosedOrScheduled()));
					if (conversation != null && conversation.AttachSession(session))
						matchMedia = "ConferenceRoom";
				}

				// Chat matching, like CTI matching below, is tried only when the session has
				// active partners.
				if (hasPartners && matchMedia == null && a_status.ChatSessionId.HasValue)
				{
					var media = Root.Main.ConversationManager.FindMedia<IMChatMember>(
						x => x.Session.Id == a_status.ChatSessionId.Value);
					if (media != null && media.Member.Conversation != null && media.Member.Conversation.AttachSession(session))
						matchMedia = "Chat";
				}

				if (matchMedia == null && a_status.DesktopSharingSessionId.HasValue)
				{
					var media = Root.Main.ConversationManager.FindMedia<IMDesktopSharingMember>(
						x => x.Session.Id == a_status.DesktopSharingSessionId.Value);
					if (media != null && media.Member.Conversation != null && media.Member.Conversation.AttachSession(session))
						matchMedia = "DesktopSharing";
				}

				if (matchMedia == null)
				{
					var conversation = Root.Main.ConversationManager.Conversations
						.FirstOrDefault(c => XPConversationSession.HasMediaMerge(session.Id, c) && !(c.Flags.IsClosedOrScheduled()));
					if (conversation != null && conversation.AttachSession(session))
						matchMedia = "IM-MediaMerge";
				}

				bool? attachByCallTimeout = null;
				// Example: if the attach has been pending longer than the CTI media timeout,
				// attachByCallTimeout becomes true and the call search is skipped.
				if (hasPartners && matchMedia == null && !string.IsNullOrEmpty(a_status.DeviceAddress) && a_status.CallStartedUtcTime != null)
				{
					TimeSpan? attachPending = DateTime.Now - a_status.AttachPendingTime;
					TimeSpan callMediaTimeout = CSPendingMedia.GetMediaTimeout(XPCMediaType.CTI, a_status.IsConference);
					attachByCallTimeout = attachPending > callMediaTimeout;
					if (!attachByCallTimeout.Value)
					{
						var media = Root.Main.ConversationManager.FindMedia<XPCall>(
							x => x.MatchSessionStatus(a_status),
							x => x.MatchSessionStatus(a_status));
						if (media != null && media.Member.Conversation != null && media.Member.Conversation.AttachSession(session))
							matchMedia = "CTI-MediaMerge";
					}
				}

				XPLog.Conversation.TRACE("{0}: Attach [{3}] finished, success={1}, attachByCallTimeout={2}",
					this, matchMedia ?? "false", attachByCallTimeout, a_description);

				return matchMedia != null;
			}
			catch (Exception error)
			{
				XPLog.Conversation.ERROR(error);
			}
			finally
			{
				if (a_incrementAttachCount)
					Interlocked.Increment(ref m_attachCount);
			}
			// Reached only after an exception has been logged.
			return false;
		}

		/// <summary>
		/// Returns one message per sender, the last status message received from them, sorted by
		/// message id.
		/// </summary>
		internal List<IMMessage> GetActiveMessages()
		{
			var ret = new List<IMMessage>();
			m_lastMemberStatus.Values.ForEach(x => ret.Add(x.Item3));
			ret.Sort(IMMessage.CompareById);
			return ret;
		}

		/// <summary>
		/// A copy sorted by the id of each entry's carrying message, so callers may iterate it
		/// while new statuses arrive.
		/// </summary>
		internal List<Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage>> GetActiveStatusList()
		{
			var list = m_lastMemberStatus.Values.ToList();
			list.Sort(CompareById);
			return list;
		}

		internal Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage> ActiveStatus
		{
			get
			{
				return GetActiveStatusList().FirstOrDefault();
			}
		}

		internal ATCConversationSessionStatus ActiveMeetingStatus
		{
			get
			{
				var list = GetActiveStatusList();
				// A status carrying a meeting GUID is preferred; otherwise the first one with a
				// conference room GUID is used.
				return list.FirstOrDefault(x => x.Item1.MeetingGuid.HasValue)?.Item1
					?? list.FirstOrDefault(x => x.Item1.ConferenceRoomGuid.HasValue)?.Item1;
			}
		}

		public void Attach(IMChatSession a_session)
		{
			if (a_session == null)
				throw new ArgumentNullException("a_session");
			// Only sessions on the Conversation channel can be monitored, and Session can be set
			// only once.
			if (a_session.Channel != IMChannels.Conversation)
				throw new ArgumentException("a_session");

			if (Session != null)
				throw new InvalidOperationException();
			Session = a_session;
		}

		/// <summary>
		/// Ignores any session other than the current one. Clearing Session ends the
		/// StartAttachSession loop, and message forwarding is removed.
		/// </summary>
		public void Detach(IMChatSession a_session)
		{
			if (a_session == null || Session != a_session)
				return;

			Session = null;
			a_session.SetForwardMessages(null);
		}

		/// <summary>
		/// Only the status signal source is disposed.
		/// </summary>
		public void Dispose()
		{
			m_newStatusSignal.SafeDispose();
		}

		public override string ToString()
		{
			return String.Format("XPConversationSessionMonitor({0}, {1}, {2})", Id, Session, ActiveMeetingStatus);
		}

		/// <summary>
		/// Orders entries by their message id through IMMessage.CompareById, with null entries
		/// sorting first.
		/// </summary>
		private class Comparer : IComparer<Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage>>
		{
			public int Compare(Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage> x, Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage> y)
			{
				if (ReferenceEquals(x, y))
					return 0;
				if (x == null)
					return -1;
				if (y == null)
					return 1;
				return IMMessage.CompareById.Compare(x.Item3, y.Item3);
			}
		}
		static readonly IComparer<Tuple<ATCConversationSessionStatus, CSPendingMedia, IMMessage>> CompareById = new Comparer();
	}
}
