/*
 * Wraps a Lync conversation and caches a snapshot of it (conversation state, audio/video modality
 * and channel state, active modality bits, conference flag, self and primary contacts, partner
 * endpoint, description, window state and audio start/finish times) so callers compare cached
 * values instead of querying the client repeatedly. Callers take a ticket from BeginUpdate and
 * pass it to EndUpdate, which re-reads the client under a lock, stores new values and returns a
 * Changed bit set naming what differed. Optional callbacks run when an audio/video modality or
 * conversation window is attached or dropped. ConvertToDBStatus maps the snapshot to a dashboard
 * status record, DBLyncTag keeps a conversation and window in a dashboard window's Tag, and the
 * extension methods build trace strings and follow Tag links between conversations and dashboard
 * windows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Extensibility;
using Microsoft.Lync.Model.Conversation.AudioVideo;
using Microsoft.Lync.Model;
using CALBEREL.Atlas;
using CALBEREL.Common;

namespace CALBEREL.Dashboard.Client
{
	/// <summary>
	/// Avoids polling each property all the time.
	/// Tracks all modalities that does not return exceptions like Conversation.Modalities[ModalityTypes.XXX] does.
	/// </summary>
	public class LyncConversation
	{
		/// <summary>
		/// Each member is a distinct bit so EndUpdate can OR several changes into one result; Empty
		/// (0) means nothing differed.
		/// </summary>
		[Flags]
		public enum Changed
		{
			Empty							= 0,
			State							= 1 << 0,
			AudioVideoState					= 1 << 1,
			PrimaryContact					= 1 << 2,
			PrimaryAudioUri					= 1 << 3,
			IsConference					= 1 << 4,
			SelfContact						= 1 << 5,
			Modality						= 1 << 6,
			Description						= 1 << 7,
			WindowState						= 1 << 8,
			AudioState						= 1 << 9,
		}

		readonly Action<AVModality>				m_initAudioVideo;
		readonly Action<AVModality>				m_deinitAudioVideo;
		readonly Action<ConversationWindow>		m_initWindow;
		readonly Action<ConversationWindow>		m_deinitWindow;

		/// <summary>
		/// The -1 starting values match what the State, AudioVideoState and WindowState getters
		/// return when a read fails, so a failed first read reports no change while a successful
		/// one does.
		/// </summary>
		ConversationState					m_lastState					= (ConversationState)(-1);
		ModalityState						m_lastAudioVideoState		= (ModalityState)(-1);
		Tuple<ModalityState, ChannelState>	m_lastAudioState			= m_invalidAudioState;
		ConversationWindowState				m_lastWindowState			= (ConversationWindowState) (-1);
		/// <summary>
		/// Bitwise OR of the ModalityTypes values whose modality state is above 0, refreshed by
		/// EndUpdate; 0 means no active modality.
		/// </summary>
		int									m_modalityFlags				= 0;

		/// <summary>
		/// Shared instances that AudioState returns for the failure case and the no-active-audio
		/// case.
		/// </summary>
		static readonly Tuple<ModalityState, ChannelState> m_invalidAudioState = Tuple.Create<ModalityState, ChannelState> (
				(ModalityState) (-1), (ChannelState) (-1));
		static readonly Tuple<ModalityState, ChannelState> m_disconnectedAudioState = Tuple.Create<ModalityState, ChannelState> (
				ModalityState.Disconnected, ChannelState.None);

		/// <summary>
		/// When a_alreadyExisting is false, IsIncoming is true if the conversation is already
		/// Active at construction; it stays null when a_alreadyExisting is true or reading State
		/// throws. The closing EndUpdate call takes no ticket, so it always takes the first
		/// snapshot, and it may run the init callbacks before the constructor returns.
		/// </summary>
		public LyncConversation (
				LyncMonitor						a_monitor,
				Conversation					a_conversation,
				Action<AVModality>				a_initAudioVideo		= null,
				Action<AVModality>				a_deinitAudioVideo		= null,
				Action<ConversationWindow>		a_initWindow			= null,
				Action<ConversationWindow>		a_deinitWindow			= null,
				bool							a_alreadyExisting		= false)
		{
			if (a_monitor == null) {
				throw new ArgumentNullException ("a_monitor");
			}
			if (a_conversation == null) {
				throw new ArgumentNullException ("a_conversation");
			}

			Monitor = a_monitor;
			Conversation = a_conversation;

			m_initAudioVideo = a_initAudioVideo;
			m_deinitAudioVideo = a_deinitAudioVideo;
			m_initWindow = a_initWindow;
			m_deinitWindow = a_deinitWindow;

			try {
				if (!a_alreadyExisting) {
					IsIncoming = (Conversation.State == ConversationState.Active);
				}
			}
			catch {
			}

			EndUpdate ();
		}

		/// <summary>
		/// State maps as Active to Incoming, Inactive or Parked to Established, Terminated to
		/// Terminated, and anything else, including the -1 from a failed read, to Invalid. Media
		/// bits are gathered only when some modality was active at the last EndUpdate, with audio
		/// and video counted when their channel state is above None.
		/// </summary>
		public DBConversationStatus ConvertToDBStatus ()
		{
			DBConversationState state = DBConversationState.Invalid;
			switch (State) {
			case ConversationState.Active:
				state = DBConversationState.Incoming;
				break;
			case ConversationState.Inactive:
			case ConversationState.Parked:
				state = DBConversationState.Established;
				break;
			case ConversationState.Terminated:
				state = DBConversationState.Terminated;
				break;
			}
			DBOrigin origin = DBOrigin.Unknown;
			if (IsIncoming.HasValue) {
				origin = IsIncoming.Value ? DBOrigin.Incoming : DBOrigin.Outgoing;
			}
			DBMedia media = DBMedia.None;
			if (!HasNoMedia) {
				if (HasSharing) {
					media |= DBMedia.Collaboration;
				}
				if (HasInstantMessage) {
					media |= DBMedia.InstantMessage;
				}
				try {
					if (HasAudioVideo) {
						AVModality av = AudioVideo;
						if (av != null) {
							if (av.AudioChannel != null && av.AudioChannel.State > ChannelState.None) {
								media |= DBMedia.Audio;
							}
							if (av.VideoChannel != null && av.VideoChannel.State > ChannelState.None) {
								media |= DBMedia.Video;
							}
						}
					}
				}
				catch {
				}
			}

			// Partner precedence: the endpoint URI if it is a SIP URI, else the endpoint display
			// name as an E.164 tel URI if it is a number, else the primary contact's EMAIL1 as a
			// mailto URI; otherwise partner stays null.
			ATUri partner = null;
			if (PrimaryAudioUri != null) {
				if (CnoServices.IsSipURI (PrimaryAudioUri.Item1)) {
					partner = new ATUri (PrimaryAudioUri.Item1);
				}
				else if (CnoServices.IsNumber (PrimaryAudioUri.Item2)) {
					partner = new ATUri (PrimaryAudioUri.Item2, ATUri.UriKind.Tel_E164);
				}
			}
			if (partner == null && PrimaryContact != null && !String.IsNullOrWhiteSpace (PrimaryContact.EMAIL1)) {
				partner = new ATUri (PrimaryContact.EMAIL1, ATUri.UriKind.Mailto);
			}
			return new DBConversationStatus (state, origin, media, AudioStarted, AudioFinished,
					partner, IsConference);
		}

		/// <summary>
		/// Atomically bumps the shared counter and returns the new value as a ticket for EndUpdate.
		/// Example: tickets 3 and 4 are issued; EndUpdate(3) then returns Empty because the counter
		/// is 4, and only EndUpdate(4) does the work.
		/// </summary>
		internal int BeginUpdate ()
		{
			return Interlocked.Increment (ref m_beginUpdate);
		}

		object				m_lockUpdate				= new object ();
		int					m_beginUpdate				= 0;

		internal Changed EndUpdate (int? a_beginUpdate = null)
		{
			Changed changed 	= Changed.Empty;

			if (a_beginUpdate.HasValue && a_beginUpdate.Value != m_beginUpdate) { // skip if a newer update was requested
				return changed;
			}

			// The same lock is taken by InitWindow, which is called from inside this block; C#
			// locks are re-entrant, so that nested call does not block.
			lock (m_lockUpdate) {
				try {
					// Modality bits are refreshed first because HasAudioVideo and the other Has
					// properties read only m_modalityFlags.
					int modalityFlags = GetModalityFlags (Conversation);
					if (modalityFlags != m_modalityFlags) {
						changed |= Changed.Modality;
						m_modalityFlags = modalityFlags;
					}

					ConversationState state = State;
					if (state != m_lastState) {
						changed |= Changed.State;
						m_lastState = state;
					}

					// AudioVideoState and AudioState are read before the AudioVideo swap below, so
					// they reflect the previously attached modality; a modality attached in this
					// pass is first reported by the next EndUpdate.
					ModalityState avState = AudioVideoState;
					if (avState != m_lastAudioVideoState) {
						changed |= Changed.AudioVideoState;
						m_lastAudioVideoState = avState;
					}

					Tuple<ModalityState, ChannelState> audioState = AudioState;
					if (audioState != m_lastAudioState) {
						changed |= Changed.AudioState;
						m_lastAudioState = audioState;
					}

					// When a different AVModality object appears, the old one is handed to the
					// deinit callback before the new one is stored and passed to the init
					// callback; when audio/video is no longer active the old one is deinitialized
					// and cleared.
					if (HasAudioVideo) {
						AVModality av = (AVModality) Conversation.Modalities [ModalityTypes.AudioVideo];
						if (AudioVideo != av) {
							if (AudioVideo != null && m_deinitAudioVideo != null) {
								m_deinitAudioVideo (AudioVideo);
							}
							AudioVideo = av;
							if (av != null && m_initAudioVideo != null) {
								m_initAudioVideo (av);
							}
						}
					}
					else {
						if (AudioVideo != null && m_deinitAudioVideo != null) {
							m_deinitAudioVideo (AudioVideo);
						}
						AudioVideo = null;
					}

					// think everything was empty for the conferencing stuff.
					if (!IsConference) {
						try {
							IsConference = Conversation.Properties.ContainsKey (
									ConversationProperty.ConferenceAccessInformation) ||
								Conversation.Properties.ContainsKey (
									ConversationProperty.ConferencingAccessType) ||
								Conversation.Properties.ContainsKey (
									ConversationProperty.ConferenceEscalationProgress) ||
								Conversation.Properties.ContainsKey (
									ConversationProperty.ConferencingLocked);
						}
						catch {
						}
						try {
							if (!IsConference) {
								IsConference = Conversation.Participants.Count (p => !p.IsSelf) > 1;
							}
						}
						catch {
						}
						if (IsConference) {
							changed |= Changed.IsConference;
						}
					}

					// try to get or reset the self contact
					if (SelfContact == null) {
						// SelfContact is filled only once, from SelfParticipant or else the first
						// participant flagged IsSelf, and Changed.SelfContact is reported only in
						// that pass.
						Participant self = Conversation.SelfParticipant;
						if (self == null) {
							self = Conversation.Participants.FirstOrDefault (p => p.IsSelf);
						}
						if (self != null) {
							SelfContact = LyncContact.AsReadOnly (LyncContact.Create (self));
							changed |= Changed.SelfContact;
						}
					}

					string description = null;
					LyncContact primaryContact = null;
					Tuple<string, string> primaryAudioUri = null;

					// The count includes the local participant: three participants give
					// "Conference (3 Members)". In a conference primaryContact and primaryAudioUri
					// stay null, so the block below clears any earlier values.
					if (IsConference) {
						description = String.Format ("Conference ({0} Members)", Conversation.Participants.Count);
					}
					else {
						try {
							Participant self = Conversation.SelfParticipant;
							// The partner is the first participant that is neither flagged IsSelf
							// nor the SelfParticipant object itself.
							Participant other = Conversation.Participants.
									FirstOrDefault (p => !p.IsSelf && (p != self));
							if (other != null) {
								primaryContact = LyncContact.AsReadOnly (LyncContact.Create (other));

								Modality m;
								if (HasAudioVideo && other.Modalities.TryGetValue (ModalityTypes.AudioVideo, out m) &&
										m.Endpoint != null)
								{
									primaryAudioUri = Tuple.Create (m.Endpoint.Uri, m.Endpoint.DisplayName);
									// The endpoint pair is kept when either the URI or the
									// display name is non-empty.
									if (String.IsNullOrEmpty (primaryAudioUri.Item1) &&
											String.IsNullOrEmpty (primaryAudioUri.Item2))
									{
										primaryAudioUri = null;
									}
								}

								object val;
								// OtherPartyDisplayName wins when non-blank; otherwise the
								// contact's display name is used below.
								if (other.Properties.TryGetValue (ParticipantProperty.OtherPartyDisplayName, out val) &&
										!String.IsNullOrWhiteSpace (val as string))
								{
									description = val as string;
								}
							}
						}
						catch {
						}
						if (description == null && primaryContact != null) {
							description = primaryContact.DisplayName;
						}
					}

					// audio start/finished times
					if (AudioVideoState > ModalityState.Disconnected) {
						// Connecting again after a finish clears AudioFinished and takes a new
						// AudioStarted, so each audio/video session gets its own start time; the
						// finish time is set once per session.
						if (AudioFinished != null || AudioStarted == null) {
							AudioFinished = null;
							AudioStarted = DateTime.Now;
							changed |= Changed.AudioState;
						}
					}
					else {
						if (AudioStarted != null && AudioFinished == null) {
							AudioFinished = DateTime.Now;
							changed |= Changed.AudioState;
						}
					}

					// only update other stuff not already done terminated
					if (state != ConversationState.Terminated) {
						// Once the conversation is Terminated, the last contact, endpoint and
						// description are kept so the final status still carries them.
						if (primaryContact == null) {
							if (PrimaryContact != null) {
								changed |= Changed.PrimaryContact;
								PrimaryContact = null;
							}
						}
						else if (!primaryContact.Equals (PrimaryContact)) {
							changed |= Changed.PrimaryContact;
							PrimaryContact = primaryContact;
						}

						if (primaryAudioUri == null) {
							if (PrimaryAudioUri != null) {
								changed |= Changed.PrimaryAudioUri;
								PrimaryAudioUri = null;
							}
						}
						else if (!primaryAudioUri.Equals (PrimaryAudioUri)) {
							changed |= Changed.PrimaryAudioUri;
							PrimaryAudioUri = primaryAudioUri;
						}

						if (!String.Equals (description, Description)) {
							changed |= Changed.Description;
							Description = description;
						}
					}

					try {
						// A window is looked up only while the monitor asks for window tracking. A
						// closed window is handed to the deinit callback and dropped; because
						// m_lastWindowState is then Closed, InitWindow will not attach a window
						// again.
						if (Monitor.MonitorConversationWindow && state != ConversationState.Terminated) {
							InitWindow ();
						}
						if (Window != null) {
							ConversationWindowState windowState = WindowState;
							// An unreadable window state (-1) is never recorded or reported.
							if (windowState != m_lastWindowState && windowState != (ConversationWindowState) (-1)) {
								changed |= Changed.WindowState;
								m_lastWindowState = windowState;
							}

							if (windowState == ConversationWindowState.Closed) {
								if (m_deinitWindow != null) {
									m_deinitWindow (Window);
								}
								Window = null;
							}
						}
					}
					catch {
					}
				}
				catch (Exception ex) {
					// Any exception not caught by the inner blocks is logged, and the flags
					// gathered before it are still returned.
					Log.Common.ERROR (ex);
				}
			}

			return changed;
		}

		/// <summary>
		/// With a_modalityFlags given, the answer is a bit test against those cached flags and the
		/// client is not queried; the Has properties always pass m_modalityFlags, so they use this
		/// path. Without flags it looks the modality up and returns true when its state is above 0;
		/// any exception yields false.
		/// </summary>
		static bool HasModality (Conversation a_conv, ModalityTypes a_modalityType, int? a_modalityFlags = null)
		{
			try {
				if (a_modalityFlags != null) {
					return ((((int) a_modalityType) & a_modalityFlags.Value) != 0);
				}

				Modality m;
				if (a_conv != null && a_conv.Modalities != null && a_conv.Modalities.TryGetValue (a_modalityType, out m) &&
						m != null)
				{
					return (m.State > 0);
				}
			}
			catch {
			}
			return false;
		}

		/// <summary>
		/// ORs the ModalityTypes value of every modality whose state is above 0, so the enum values
		/// serve as the bits HasModality tests. A modality that throws is skipped alone; a failure
		/// while enumerating returns the bits collected so far.
		/// </summary>
		static int GetModalityFlags (Conversation a_conv)
		{
			int flags = 0;
			try {
				if (a_conv != null && a_conv.Modalities != null) {
					foreach (KeyValuePair<ModalityTypes, Modality> kvp in a_conv.Modalities) {
						try {
							if (kvp.Value != null && kvp.Value.State > 0) {
								flags |= (int) kvp.Key;
							}
						}
						catch {
						}
					}
				}
			}
			catch {
			}
			return flags;
		}

		/// <summary>
		/// GetDashboardWindow reads this as an IDashboardWindow.
		/// </summary>
		public object Tag { get; set; }

		public readonly LyncMonitor Monitor;

		public readonly Conversation Conversation;

		public AVModality AudioVideo { get; private set; }

		public ConversationWindow Window { get; private set; }

		public bool HasSharing { get {
			return (HasModality (Conversation, ModalityTypes.ApplicationSharing, m_modalityFlags) ||
				HasModality (Conversation, ModalityTypes.ContentSharing, m_modalityFlags));
		} }

		public bool HasInstantMessage { get {
			return HasModality (Conversation, ModalityTypes.InstantMessage, m_modalityFlags);
		} }

		public bool HasAudioVideo { get {
			return HasModality (Conversation, ModalityTypes.AudioVideo, m_modalityFlags);
		} }

		/// <summary>
		/// True when no modality had a state above 0 at the last EndUpdate.
		/// </summary>
		public bool HasNoMedia { get {
			return m_modalityFlags == 0;
		} }

		/// <summary>
		/// Null when the direction is unknown.
		/// </summary>
		public bool? IsIncoming { get; private set; }

		public bool IsConference { get; private set; }

		public LyncContact PrimaryContact { get; private set; }

		public Tuple<string, string> PrimaryAudioUri { get; private set; }

		public LyncContact SelfContact { get; private set; }

		public string Description { get; private set; }

		/// <summary>
		/// Returns the attached window if there is one and null once a window has been seen Closed.
		/// Otherwise it asks the automation layer for the window and attaches it only if it is
		/// open, calling m_initWindow once for it; any exception yields null.
		/// </summary>
		ConversationWindow InitWindow ()
		{
			try {
				lock (m_lockUpdate) {
					if (Window != null) {
						return Window;
					}
					if (m_lastWindowState == ConversationWindowState.Closed) {
						return null;
					}

					ConversationWindow win = Monitor.LyncAutomation.GetConversationWindow (Conversation);
					if (win == null || win.State == ConversationWindowState.Closed) {
						return null;
					}

					Window = win;
					if (m_initWindow != null) {
						m_initWindow (win);
					}
					return win;
				}
			}
			catch {
			}
			return null;
		}

		/// <summary>
		/// Returns -1 when there is no window, its handle is zero, or reading it throws; EndUpdate
		/// ignores that value.
		/// </summary>
		public ConversationWindowState WindowState { get {
			try {
				if (Window != null && Window.Handle != IntPtr.Zero) {
					return Window.State;
				}
			}
			catch {
			}
			return (ConversationWindowState) (-1);
		} }

		public IntPtr WindowHandle { get {
			try {
				if (Window != null) {
					return Window.Handle;
				}
			}
			catch {
			}
			return IntPtr.Zero;
		} }

		public ConversationState State { get {
			try {
				if (Conversation != null) {
					return Conversation.State;
				}
			}
			catch {
			}
			return (ConversationState) (-1);
		} }

		/// <summary>
		/// Connecting, joining and suspended states count as connected; every other value,
		/// including -1 when no modality is attached, does not.
		/// </summary>
		public bool AudioVideoConnected { get {
			switch (AudioVideoState) {
			case ModalityState.Connecting:
			case ModalityState.Joining:
			case ModalityState.ConnectingToCaller:
			case ModalityState.Connected:
			case ModalityState.Suspended:
				return true;
			}
			return false;
		} }

		public ModalityState AudioVideoState { get {
			try {
				if (AudioVideo != null) {
					return AudioVideo.State;
				}
			}
			catch {
			}
			return (ModalityState) (-1);
		} }

		/// <summary>
		/// Gives the modality and audio channel state only while the channel is above None; no
		/// modality, no channel or an idle channel gives m_disconnectedAudioState, and a throw
		/// gives m_invalidAudioState.
		/// </summary>
		public Tuple<ModalityState, ChannelState> AudioState { get {
			try {
				if (AudioVideo != null && AudioVideo.AudioChannel != null) {
					ChannelState channelState = AudioVideo.AudioChannel.State;
					if (channelState > ChannelState.None) {
						return Tuple.Create<ModalityState, ChannelState> (AudioVideo.State, channelState);
					}
				}
				return m_disconnectedAudioState;
			}
			catch {
			}
			return m_invalidAudioState;
		} }

		/// <summary>
		/// Local time, set by EndUpdate when audio/video rises above Disconnected.
		/// </summary>
		public DateTime? AudioStarted { get; private set; }

		public DateTime? AudioFinished { get; private set; }

		/// <summary>
		/// Walks every integer value from Accept to Reject inclusive and keeps those the
		/// conversation can invoke; an exception ends the loop and returns the actions found so
		/// far.
		/// </summary>
		public List<ConversationAction> GetCallActions ()
		{
			List<ConversationAction> actions = new List<ConversationAction> ();
			try {
				for (ConversationAction cv = ConversationAction.Accept; cv <= ConversationAction.Reject; ++cv) {
					if (Conversation.CanInvoke (cv)) {
						actions.Add (cv);
					}
				}
			}
			catch {
			}
			return actions;
		}

		/// <summary>
		/// Same scan over ModalityAction from AddChannel to WebSchedulerOptions; the list is empty
		/// when no audio/video modality is attached.
		/// </summary>
		public List<ModalityAction> GetAudioVideoActions ()
		{
			List<ModalityAction> actions = new List<ModalityAction> ();
			try {
				if (AudioVideo != null) {
					for (ModalityAction mv = ModalityAction.AddChannel; mv <= ModalityAction.WebSchedulerOptions; ++mv) {
						if (AudioVideo.CanInvoke (mv)) {
							actions.Add (mv);
						}
					}
				}
			}
			catch {
			}
			return actions;
		}

		/// <summary>
		/// Placeholders are numbered out of argument order: {3} prints the modality bits in hex and
		/// {4} the conference flag. The TraceObject extensions accept a null AudioVideo or Window.
		/// </summary>
		public override string ToString ()
		{
			try {
				return String.Format ("LyncConversation(incoming={0}, modality=0x{3:X}, conf={4}, partner={1}/{2}: {5}, {6}, {7})",
					IsIncoming,
					PrimaryContact, PrimaryAudioUri, m_modalityFlags, IsConference,
					Conversation.TraceObject (), AudioVideo.TraceObject (), Window.TraceObject ());
			}
			catch {
			}
			return "LyncConversation(error)";
		}
	}

	/// <summary>
	/// Pairs a conversation and its window inside an IDashboardWindow's Tag. The private
	/// constructor leaves GetOrAdd as the only way to create one, and the single static lock
	/// serializes Tag access for all dashboard windows.
	/// </summary>
	class DBLyncTag
	{
		static readonly object _lock = new object ();

		DBLyncTag ()
		{
		}

		public Conversation Conversation { get; private set; }

		public ConversationWindow Window { get; private set; }

		/// <summary>
		/// A Tag holding any other type is left alone and null is returned. An existing tag is
		/// returned when no conversation is given or it matches, and its window is replaced when
		/// one is given; a different conversation gets null. An empty Tag gets a new tag only when
		/// a conversation is given.
		/// </summary>
		public static DBLyncTag GetOrAdd (
				IDashboardWindow		a_dbWindow,
				Conversation			a_conversation	= null,
				ConversationWindow		a_window		= null)
		{
			if (a_dbWindow == null) {
				return null;
			}
			lock (_lock) {
				if (a_dbWindow.Tag == null || a_dbWindow.Tag is DBLyncTag) {
					DBLyncTag lc = a_dbWindow.Tag as DBLyncTag;
					if (lc != null) {
						if (a_conversation == null || a_conversation == lc.Conversation) {
							if (a_window != null) {
								lc.Window = a_window;
							}
							return lc;
						}
					}
					else if (a_conversation != null) {
						lc = new DBLyncTag ()
						{
							Conversation = a_conversation,
							Window = a_window,
						};
						a_dbWindow.Tag = lc;
						return lc;
					}
				}
			}
			return null;
		}

		public static DBLyncTag Get (IDashboardWindow a_dbWindow)
		{
			if (a_dbWindow == null) {
				return null;
			}
			lock (_lock) {
				return a_dbWindow.Tag as DBLyncTag;
			}
		}

		/// <summary>
		/// Clears the Tag only when it holds a DBLyncTag, and returns that tag or null.
		/// </summary>
		public static DBLyncTag Detach (IDashboardWindow a_dbWindow)
		{
			if (a_dbWindow == null) {
				return null;
			}
			lock (_lock) {
				DBLyncTag lc = a_dbWindow.Tag as DBLyncTag;
				if (lc != null) {
					a_dbWindow.Tag = null;
				}
				return lc;
			}
		}

		public override string ToString ()
		{
			return String.Format ("{0}, {1}", Conversation.TraceObject (), Window.TraceObject ());
		}
	}

	static class ExtensionMethods
	{
		/// <summary>
		/// The conferencing URI is added when the property exists. With exactly one non-self
		/// participant that participant's trace is included; otherwise only the count of non-self
		/// participants is shown.
		/// </summary>
		public static string TraceObject (this Conversation a_conversation)
		{
			if (a_conversation == null) {
				return "Conversation(<null>)";
			}
			string confUrl = null;
			if (a_conversation.Properties != null && a_conversation.Properties.ContainsKey (
					ConversationProperty.ConferencingUri))
			{
				confUrl = String.Format (",{0}={1}", ConversationProperty.ConferencingUri,
						a_conversation.Properties [ConversationProperty.ConferencingUri]);
			}

			List<Participant> others = a_conversation.Participants.Where (p => !p.IsSelf).ToList ();
			if (others.Count == 1) {
				return string.Format ("Conversation({0},state={1},{2},{3})",
						a_conversation.GetHashCode (), a_conversation.State, confUrl, others [0].TraceObject ());
			}
			else {
				return string.Format ("Conversation({0},state={1},count={2},{3})",
						a_conversation.GetHashCode (), a_conversation.State, others.Count, confUrl);
			}
		}

		/// <summary>
		/// Name and URI print as "?" when missing or empty.
		/// </summary>
		public static string TraceObject (this Participant a_participant)
		{
			if (a_participant == null) {
				return "Participant(<null>)";
			}

			string name = "?";
			string uri = "?";
			object val;
			if (a_participant.Properties != null && a_participant.Properties.TryGetValue (
					ParticipantProperty.OtherPartyDisplayName, out val) && !String.IsNullOrEmpty ((string) val))
			{
				name = (string) val;
			}
			if (a_participant.Contact != null && !String.IsNullOrEmpty (a_participant.Contact.Uri)) {
				uri = a_participant.Contact.Uri;
			}

			return string.Format ("Participant({0},self={1},name={2},uri={3},muted={4})",
					a_participant.GetHashCode (), a_participant.IsSelf, name, uri, a_participant.IsMuted);
		}

		public static string TraceObject (this AVModality a_av)
		{
			if (a_av == null) {
				return "AVModality(<null>)";
			}
			return string.Format ("AVModality({0},state={1})",
					a_av.GetHashCode (), a_av.State);
		}

		public static string TraceObject (this AudioChannel a_ac)
		{
			if (a_ac == null) {
				return "AudioChannel(<null>)";
			}
			return string.Format ("AudioChannel({0},state={1})",
					a_ac.GetHashCode (), a_ac.State);
		}

		/// <summary>
		/// The handle is printed only while the window is not Closed.
		/// </summary>
		public static string TraceObject (this ConversationWindow a_window)
		{
			if (a_window == null) {
				return "ConversationWnd(<null>)";
			}
			if (a_window.State != ConversationWindowState.Closed) {
				return string.Format ("ConversationWnd({0},state={1})",
						a_window.Handle, a_window.State);
			}
			else {
				return string.Format ("ConversationWnd(NULL,state={0})",
						a_window.State);
			}
		}

		/// <summary>
		/// Returns null when the Tag holds a DBLyncTag or any other non-LyncConversation value.
		/// </summary>
		public static LyncConversation GetConversation (this IDashboardWindow a_dbWindow)
		{
			if (a_dbWindow == null) {
				return null;
			}
			return (a_dbWindow.Tag as LyncConversation);
		}

		public static IDashboardWindow GetDashboardWindow (this LyncConversation a_lc)
		{
			if (a_lc == null) {
				return null;
			}
			return (a_lc.Tag as IDashboardWindow);
		}
	}
}
