using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Text;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Softphone;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel.ViewModels;
using System.ServiceModel;
using System.Windows;
using CALBEREL.XPhone.Classes;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    /// <summary>
    /// Per-conversation UI state, kept as an extension on the conversation; Attach and Detach are
    /// the IExtension callbacks. Obtain instances through GetOrAdd.
    /// </summary>
    public sealed class ConversationViewState : IExtension<XPConversation>, INotifyPropertyChanged
    {
        private bool m_isChatVisible;
        private bool m_isDashboardVisible;
        private bool m_isDisposed;

        private string m_unsentChatMessage;
        private string m_autoRespondChatMessage;

        private ATTQoSSnapshot m_samples;
        private bool m_samplesFinished;
        private readonly object m_samplesLock = new object();

        private readonly ConcurrentDictionary<ATGuid, string> m_hidCommands = new();

        /// <summary>
        /// Private so that instances are only created through GetOrAdd.
        /// </summary>
        private ConversationViewState() { }

        
        public static ConversationViewState GetOrAdd(XPConversation a_conversation)
        {
            if (a_conversation == null)
            {
                throw new ArgumentNullException(nameof(a_conversation));
            }

            return a_conversation.Extensions.GetOrAddExtension(() => new ConversationViewState());
        }

        public bool IsChatVisible
        {
            get => m_isChatVisible;
            set
            {
                // Only a real change counts, so the chat is requested once per switch from hidden
                // to visible, not on every assignment of true.
                if (m_isChatVisible == value)
                {
                    return;
                }
                m_isChatVisible = value;
                RaisePropertyChanged();

                if (value)
                {
                    // The returned task is not awaited. The null check covers a state that has
                    // already been detached or disposed.
                    Conversation?.GetOrCreateChatAsync();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the web dashboard is visible or not.
        /// </summary>
        public bool IsDashboardVisible
        {
            get => m_isDashboardVisible;
            set
            {
                m_isDashboardVisible = value;
                RaisePropertyChanged();
            }
        }

        public bool IsDisposed
        {
            get => m_isDisposed;
            set
            {
                m_isDisposed = value;
                RaisePropertyChanged();

                // Any assignment, true or false, drops the conversation reference.
                Conversation = null;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this conversation is allowed to show the web dashboard.
        /// </summary>
        public bool CanShowDashboard { get; set; }
        
        // The pop-out conversation window that contains this view model
        public System.Windows.Window ConversationWindow { get; set; }
        
        public bool IsPoppedOut => ConversationWindow != null;

        public string UnsentChatMessage
        {
            get => m_unsentChatMessage;
            set
            {
                m_unsentChatMessage = value;
                RaisePropertyChanged();
            }
        }

        public string AutoRespondChatMessage
        {
            get => m_autoRespondChatMessage;
            set
            {
                m_autoRespondChatMessage = value;
                RaisePropertyChanged();
            }
        }

        public Attachment Attachment { get; set; }

        public XPConversation Conversation { get; private set; }

        public event EventHandler ConversationSelectionChanged;

        public void RaiseConversationSelectionChangedEvent()
        {
            ConversationSelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public ATTQoSSnapshot QoSSamples => m_samples;

        /// <summary>
        /// Adds the next sample to queue.
        /// </summary>
        /// <param name="a_sample">The a_sample.</param>
        public void QoSAddNextSample(ATTQoSSnapshot a_sample)
        {
            // Null and invalid samples are both ignored, because comparing against true covers
            // both in one test.
            if (a_sample?.IsValid != true)
            {
                return;
            }

            lock (m_samplesLock)
            {
                // With no series, or a finished one, the incoming sample becomes the new series;
                // otherwise it is appended to the running one.
                if (m_samples == null || m_samplesFinished)
                {
                    m_samples = a_sample;
                    m_samplesFinished = false;
                }
                else
                {
                    m_samples?.AddNextSample(a_sample);
                }
            }
        }
        
        /// <summary>
        /// Marks the current sample set as finished.
        /// </summary>
        public void QoSFinish()
        {
            lock (m_samplesLock)
            {
                // Finishing keeps the snapshot readable through QoSSamples; only the next valid
                // sample replaces it.
                m_samplesFinished = true;
            }
        }
        
        /// <summary>
        /// Adds a HID command for a call to the tracing
        /// </summary>
        /// <param name="a_call">id of the call related to the command</param>
        /// <param name="a_trace">the name of the command</param>
        public void HIDAddCommand(ATGuid a_call, string a_trace)
        {
            // Commands for one call accumulate in arrival order, e.g. "Mute" then "Hold" gives
            // "Mute, Hold".
            m_hidCommands.AddOrUpdate(a_call, a_trace, (g, t) => t + ", " + a_trace);
        }
        
        /// <summary>
        /// Get the HID commands for a call for a trace
        /// </summary>
        /// <param name="a_call">optional call id to get the HID commands for. If not set all commands are returned</param>
        /// <returns></returns>
        public string GetHICommandTrace(ATGuid? a_call = null)
        {
            // With a call id, only that call's trace is returned, or null if nothing was recorded
            // for it.
            if (a_call != null)
            {
                if (m_hidCommands.TryGetValue(a_call.Value, out var trace))
                {
                    return trace;
                }
                
                return null;
            }

            if (m_hidCommands.Count > 0)
            {
                var result = new StringBuilder();
                var first = true;

                // Other threads may add commands during enumeration, and entry order is not
                // defined. Output looks like "id1: Mute, Hold, id2: Answer", so the separator
                // alone does not show where one call ends.
                foreach (var entry in m_hidCommands)
                {
                    if (!first)
                    {
                        result.Append(", ");
                    }

                    result.Append($"{entry.Key}: {entry.Value}");
                    first = false;
                }
                
                return result.ToString();
            }

            // Returns null rather than an empty string when no command was recorded.
            return null;
        }
        
        public string GetAudioDeviceTrace()
        {
            // Null when there is no main window or its DataContext is not a PrincipalViewModel.
            var principalViewModel = System.Windows.Application.Current.MainWindow?.DataContext as PrincipalViewModel;
            return principalViewModel?.UsedAudioDevice?.ToString();
        }
        
        /// <summary>
        /// To attach a view state to the conversation of a call, use <c>ConversationViewState.GetOrAdd(conversation)</c>
        /// </summary>
        public void Attach(XPConversation a_conversation)
        {
            // Resets visibility and dashboard permission so the state starts hidden for the
            // attached conversation.
            Conversation = a_conversation;
            IsChatVisible = false;
            IsDashboardVisible = false;
            CanShowDashboard = false;
        }

        /// <summary>
        /// To detach a view state to a conversation for a call, use <c>conversation.Extensions.RemoveExtensionByType&lt;ConversationViewState&gt;()</c>
        /// </summary>
        public void Detach(XPConversation a_conversation)
        {
            Conversation = null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged([CallerMemberName] string a_propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_propertyName));
        }
    }
}
