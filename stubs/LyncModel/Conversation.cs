// Stand-in for the Lync client SDK (continued): conversations, participants, modalities and the automation
// window of the Lync client (a host, not served). Conversations are plain objects that a caller (a test or the
// code that plays the client) adds to ConversationManager and whose state it sets; the setters raise the same
// events the client raises. Enum members are the ones the callers name, in the order their comparisons need.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Conversation.AudioVideo;

namespace Microsoft.Lync.Model.Conversation
{
    public enum ConversationState { Inactive, Active, Parked, Terminated }

    public enum ConversationProperty { ConferencingUri, ConferenceAccessInformation, ConferencingAccessType, ConferenceEscalationProgress, ConferencingLocked }

    public enum ConversationAction { Accept, Reject }

    public enum ModalityTypes { AudioVideo, InstantMessage, ContentSharing, ApplicationSharing }

    /// <summary>Disconnected is the lowest state: callers test "State > 0" for a modality in use.</summary>
    public enum ModalityState { Disconnected, Connecting, Joining, ConnectingToCaller, Connected, Suspended }

    public enum ModalityAction { AddChannel, WebSchedulerOptions }

    public enum ParticipantProperty { Name, OtherPartyDisplayName }

    public class ConversationStateChangedEventArgs : EventArgs
    {
        public ConversationStateChangedEventArgs(ConversationState a_old, ConversationState a_new) { OldState = a_old; NewState = a_new; }
        public ConversationState OldState { get; }
        public ConversationState NewState { get; }
        public int StatusCode { get; set; }
    }

    public class ConversationPropertyChangedEventArgs : EventArgs
    {
        public ConversationPropertyChangedEventArgs(ConversationProperty a_property, object a_value) { Property = a_property; Value = a_value; }
        public ConversationProperty Property { get; }
        public object Value { get; }
    }

    public class ConversationActionAvailabilityEventArgs : EventArgs
    {
        public ConversationAction Action { get; set; }
        public bool IsAvailable { get; set; }
    }

    public class ParticipantCollectionChangedEventArgs : EventArgs
    {
        public ParticipantCollectionChangedEventArgs(Participant a_participant) { Participant = a_participant; }
        public Participant Participant { get; }
        public int StatusCode { get; set; }
    }

    public class InitialContextEventArgs : EventArgs
    {
        public string ApplicationId { get; set; }
        public string ApplicationData { get; set; }
    }

    public class ContextEventArgs : EventArgs
    {
        public string ApplicationId { get; set; }
        public string ContextDataType { get; set; }
        public string ContextData { get; set; }
    }

    public class ParticipantPropertyChangedEventArgs : EventArgs
    {
        public ParticipantProperty Property { get; set; }
    }

    public class MutedChangedEventArgs : EventArgs
    {
        public bool IsMuted { get; set; }
    }

    public class ParticipantActionAvailabilityChangedEventArgs : EventArgs
    {
        public object Action { get; set; }
        public bool IsAvailable { get; set; }
    }

    public class ModalityStateChangedEventArgs : EventArgs
    {
        public ModalityStateChangedEventArgs(ModalityState a_old, ModalityState a_new) { OldState = a_old; NewState = a_new; }
        public ModalityState OldState { get; }
        public ModalityState NewState { get; }
        public int StatusCode { get; set; }
    }

    public class ModalityActionAvailabilityChangedEventArgs : EventArgs
    {
        public ModalityAction Action { get; set; }
        public bool IsAvailable { get; set; }
    }

    public class IsContributingChangedEventArgs : EventArgs
    {
        public bool IsContributing { get; set; }
    }

    public class ModalityPropertyChangedEventArgs : EventArgs
    {
        public object Property { get; set; }
    }

    public class Conversation
    {
        private ConversationState m_state = ConversationState.Inactive;

        public Conversation()
        {
            Participants = new List<Participant>();
            Modalities = new Dictionary<ModalityTypes, Modality>();
            Properties = new Dictionary<ConversationProperty, object>();
        }

        public IList<Participant> Participants { get; }
        public Participant SelfParticipant { get; set; }
        public IDictionary<ModalityTypes, Modality> Modalities { get; }
        public IDictionary<ConversationProperty, object> Properties { get; }
        /// <summary>The actions the client offers for this conversation.</summary>
        public List<ConversationAction> AvailableActions { get; } = new List<ConversationAction>();

        public ConversationState State
        {
            get => m_state;
            set
            {
                var old = m_state;
                m_state = value;
                StateChanged?.Invoke(this, new ConversationStateChangedEventArgs(old, value));
            }
        }

        public event EventHandler<ConversationStateChangedEventArgs> StateChanged;
        public event EventHandler<ConversationPropertyChangedEventArgs> PropertyChanged;
        /// <summary>
        /// Of the events from here to the end of this list, this stub raises only ParticipantAdded,
        /// from AddParticipant. The Lync client raises the others as actions, participants and
        /// context data change.
        /// </summary>
        public event EventHandler<ConversationActionAvailabilityEventArgs> ActionAvailabilityChanged;
        public event EventHandler<ParticipantCollectionChangedEventArgs> ParticipantAdded;
        public event EventHandler<ParticipantCollectionChangedEventArgs> ParticipantRemoved;
        public event EventHandler<InitialContextEventArgs> InitialContextReceived;
        public event EventHandler<InitialContextEventArgs> InitialContextSent;
        public event EventHandler<InitialContextEventArgs> ConversationContextLinkClicked;
        public event EventHandler<ContextEventArgs> ContextDataReceived;
        public event EventHandler<ContextEventArgs> ContextDataSent;

        /// <summary>
        /// AvailableActions starts empty, so CanInvoke is false for every action until a caller
        /// adds that action. The client decides availability itself and announces each change
        /// through ActionAvailabilityChanged.
        /// </summary>
        public bool CanInvoke(ConversationAction a_action) => AvailableActions.Contains(a_action);

        public Participant AddParticipant(Participant a_participant)
        {
            a_participant.Conversation = this;
            Participants.Add(a_participant);
            ParticipantAdded?.Invoke(this, new ParticipantCollectionChangedEventArgs(a_participant));
            return a_participant;
        }

        public void SetProperty(ConversationProperty a_property, object a_value)
        {
            Properties[a_property] = a_value;
            PropertyChanged?.Invoke(this, new ConversationPropertyChangedEventArgs(a_property, a_value));
        }
    }

    public class Participant
    {
        public Participant(Contact a_contact, bool a_isSelf = false)
        {
            Contact = a_contact;
            IsSelf = a_isSelf;
            Properties = new Dictionary<ParticipantProperty, object>();
            Modalities = new Dictionary<ModalityTypes, Modality>();
        }

        public Contact Contact { get; }
        public bool IsSelf { get; }
        /// <summary>
        /// Setting IsMuted here raises no IsMutedChanged. The client raises that event when the
        /// participant's mute state changes.
        /// </summary>
        public bool IsMuted { get; set; }
        public Conversation Conversation { get; internal set; }
        public IDictionary<ParticipantProperty, object> Properties { get; }
        public IDictionary<ModalityTypes, Modality> Modalities { get; }

        /// <summary>
        /// This stub never raises any of these three events. The client raises them when the
        /// participant's properties, mute state or available actions change.
        /// </summary>
        public event EventHandler<ParticipantPropertyChangedEventArgs> PropertyChanged;
        public event EventHandler<MutedChangedEventArgs> IsMutedChanged;
        public event EventHandler<ParticipantActionAvailabilityChangedEventArgs> ActionAvailabilityChanged;
    }

    public class Modality
    {
        private ModalityState m_state;

        public Modality(Conversation a_conversation) { Conversation = a_conversation; }

        public Conversation Conversation { get; }
        public ContactEndpoint Endpoint { get; set; }
        public List<ModalityAction> AvailableActions { get; } = new List<ModalityAction>();

        public ModalityState State
        {
            get => m_state;
            set
            {
                var old = m_state;
                m_state = value;
                ModalityStateChanged?.Invoke(this, new ModalityStateChangedEventArgs(old, value));
            }
        }

        public event EventHandler<ModalityStateChangedEventArgs> ModalityStateChanged;
        /// <summary>
        /// ActionAvailabilityChanged is never raised in this stub, and AvailableActions changes
        /// only when a caller edits it. The client raises the event as modality actions become
        /// available or unavailable.
        /// </summary>
        public event EventHandler<ModalityActionAvailabilityChangedEventArgs> ActionAvailabilityChanged;

        public bool CanInvoke(ModalityAction a_action) => AvailableActions.Contains(a_action);
    }
}

namespace Microsoft.Lync.Model.Conversation.AudioVideo
{
    /// <summary>None is the lowest state: callers test "State > ChannelState.None" for a channel in use.</summary>
    public enum ChannelState { None, SendReceive }

    public class ChannelStateChangedEventArgs : EventArgs
    {
        public ChannelStateChangedEventArgs(ChannelState a_old, ChannelState a_new) { OldState = a_old; NewState = a_new; }
        public ChannelState OldState { get; }
        public ChannelState NewState { get; }
    }

    public class StreamStateChangedEventArgs : EventArgs
    {
        public object Direction { get; set; }
        public bool IsActive { get; set; }
    }

    public class Channel
    {
        private ChannelState m_state;

        public Channel(AVModality a_modality) { Modality = a_modality; }

        public AVModality Modality { get; }

        public ChannelState State
        {
            get => m_state;
            set
            {
                var old = m_state;
                m_state = value;
                StateChanged?.Invoke(this, new ChannelStateChangedEventArgs(old, value));
            }
        }

        public event EventHandler<ChannelStateChangedEventArgs> StateChanged;
    }

    public class AudioChannel : Channel
    {
        public AudioChannel(AVModality a_modality) : base(a_modality) { }
    }

    public class VideoChannel : Channel
    {
        public VideoChannel(AVModality a_modality) : base(a_modality) { }
    }

    public class AVModality : Modality
    {
        public AVModality(global::Microsoft.Lync.Model.Conversation.Conversation a_conversation) : base(a_conversation)
        {
            AudioChannel = new AudioChannel(this);
            VideoChannel = new VideoChannel(this);
        }

        public AudioChannel AudioChannel { get; }
        public VideoChannel VideoChannel { get; }

        /// <summary>
        /// None of these three events is raised in this stub. Only the channel and modality State
        /// setters raise events. The client raises these when the AV modality's properties,
        /// contribution or media streams change.
        /// </summary>
        public event EventHandler<ModalityPropertyChangedEventArgs> AVModalityPropertyChanged;
        public event EventHandler<IsContributingChangedEventArgs> IsContributingChanged;
        public event EventHandler<StreamStateChangedEventArgs> StreamStateChanged;
    }
}
