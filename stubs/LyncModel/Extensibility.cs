// Stand-in for the Lync client SDK (continued): the automation interface of the Lync client (a host, not served).
// StartConversation opens a conversation with the given participants in the client's ConversationManager;
// every conversation gets a conversation window.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Conversation.AudioVideo;

namespace Microsoft.Lync.Model.Extensibility
{
    public enum AutomationModalities { Audio }

    public enum ConversationWindowState { Open, Closed }

    public class ConversationWindowNeedsSizeChangeEventArgs : EventArgs { }

    public class ConversationWindowNeedsAttentionEventArgs : EventArgs { }

    public class ConversationWindowActionAvailabilityChangedEventArgs : EventArgs { }

    public class ConversationWindowInformationChangedEventArgs : EventArgs { }

    public class ConversationWindowStateChangedEventArgs : EventArgs { }

    public class ConversationWindow
    {
        private ConversationWindowState m_state;

        public ConversationWindow(Conversation.Conversation a_conversation) { Conversation = a_conversation; }

        public Conversation.Conversation Conversation { get; }
        public IntPtr Handle { get; set; }

        public ConversationWindowState State
        {
            get => m_state;
            set
            {
                m_state = value;
                StateChanged?.Invoke(this, new ConversationWindowStateChangedEventArgs());
            }
        }

        /// <summary>
        /// Of these events, only StateChanged is raised here, by the State setter. The client
        /// raises the others when the window needs resizing or attention, or when its actions or
        /// information change.
        /// </summary>
        public event EventHandler<ConversationWindowNeedsSizeChangeEventArgs> NeedsSizeChange;
        public event EventHandler<ConversationWindowNeedsAttentionEventArgs> NeedsAttention;
        public event EventHandler<ConversationWindowActionAvailabilityChangedEventArgs> ActionAvailabilityChanged;
        public event EventHandler<ConversationWindowInformationChangedEventArgs> InformationChanged;
        public event EventHandler<ConversationWindowStateChangedEventArgs> StateChanged;
    }

    public class Automation
    {
        private readonly LyncClient m_client;
        private readonly Dictionary<Conversation.Conversation, ConversationWindow> m_windows = new Dictionary<Conversation.Conversation, ConversationWindow>();

        internal Automation(LyncClient a_client) { m_client = a_client; }

        public ConversationWindow GetConversationWindow(Conversation.Conversation a_conversation)
        {
            lock (m_windows)
            {
                if (!m_windows.TryGetValue(a_conversation, out var window))
                    m_windows[a_conversation] = window = new ConversationWindow(a_conversation);
                return window;
            }
        }

        /// <summary>Opens an audio conversation with the participants' uris, as the user's client would.</summary>
        public IAsyncResult BeginStartConversation(AutomationModalities a_modalities, IEnumerable<string> a_participantUris, object a_contextData, AsyncCallback a_callback, object a_state)
        {
            // a_modalities and a_contextData are ignored here. The stub always adds an AudioVideo
            // modality, while the client starts the modalities asked for and applies the given
            // context settings.
            Task<ConversationWindow> start = Task.Factory.StartNew(s =>
            {
                var conversation = m_client.ConversationManager.AddConversation();
                foreach (string uri in a_participantUris)
                    conversation.AddParticipant(new Participant(m_client.ContactManager.GetContactByUri(uri)));
                var av = new AVModality(conversation);
                conversation.Modalities[ModalityTypes.AudioVideo] = av;
                conversation.State = ConversationState.Active;
                av.State = ModalityState.Connecting;
                return GetConversationWindow(conversation);
            }, a_state);
            start.ContinueWith(t => a_callback?.Invoke(t));
            return start;
        }

        public ConversationWindow EndStartConversation(IAsyncResult a_result) => ((Task<ConversationWindow>)a_result).Result;
    }
}
