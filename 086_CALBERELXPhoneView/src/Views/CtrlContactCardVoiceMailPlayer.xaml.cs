using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using CALBEREL.Atlas.Log;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for CtrlContactCardVoiceMailPlayer.xaml
    /// </summary>
    public partial class CtrlContactCardVoiceMailPlayer : UserControl, IDisposable
    {
        /// <summary>
        /// Remembers the last announced loading state, so repeated IsLoading notifications with an
        /// unchanged value stay silent.
        /// </summary>
        private bool _isLoading = false;

        public CtrlContactCardVoiceMailPlayer()
        {
            InitializeComponent();
            // Register for DataContext changes to listen for the IsLoading property
            DataContextChanged += CtrlContactCardVoiceMailPlayer_DataContextChanged;
            // Only Unloaded is hooked here; the Loaded and KeyDown handlers are wired in XAML.
            Unloaded += CtrlContactCardVoiceMailPlayer_Unloaded;
        }

        private void CtrlContactCardVoiceMailPlayer_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unhooking events to prevent memory leaks
            Unloaded -= CtrlContactCardVoiceMailPlayer_Unloaded;
            // Loaded attaches these again, so a reloaded control keeps announcing loading state.
            DataContextChanged -= CtrlContactCardVoiceMailPlayer_DataContextChanged;
            var observable = DataContext as INotifyPropertyChanged;
            if (observable != null)
            {
                observable.PropertyChanged -= DataContext_PropertyChanged;
            }
        }

        /// <summary>
        /// Loaded event to announce the player is ready for keyboard interaction.
        /// </summary>
        private void CtrlContactCardVoiceMailPlayer_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Unloaded -= CtrlContactCardVoiceMailPlayer_Unloaded;
                Unloaded += CtrlContactCardVoiceMailPlayer_Unloaded;
                DataContextChanged -= CtrlContactCardVoiceMailPlayer_DataContextChanged;
                DataContextChanged += CtrlContactCardVoiceMailPlayer_DataContextChanged;
                CtrlContactCardVoiceMailPlayer_DataContextChanged(this, default(DependencyPropertyChangedEventArgs));

                // Announce that the voice mail player is ready for interaction
                AnnounceToScreenReader(Properties.Resource.ScreenReader_VoicemailPlayerLoaded);
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        /// <summary>
        /// Event handler for DataContext changes to listen for loading state changes.
        /// </summary>
        private void CtrlContactCardVoiceMailPlayer_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // If we have a new DataContext, check if it implements INotifyPropertyChanged
                if (DataContext != null)
                {
                    var observable = DataContext as INotifyPropertyChanged;
                    if (observable != null)
                    {
                        // Removing before adding keeps the subscription single if the same object
                        // is assigned again. The previous DataContext is not unsubscribed here, so
                        // it can keep calling DataContext_PropertyChanged.
                        observable.PropertyChanged -= DataContext_PropertyChanged;
                        observable.PropertyChanged += DataContext_PropertyChanged;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        /// <summary>
        /// Event handler for property changes in the DataContext to detect loading state changes.
        /// </summary>
        private void DataContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Check if the IsLoading property has changed
                if (e.PropertyName == "IsLoading")
                {
                    // Found by reflection, so any DataContext type exposing an IsLoading property
                    // works. A missing property is ignored, and a non-bool property throws into
                    // the catch and gets logged.
                    var property = DataContext?.GetType().GetProperty("IsLoading");
                    if (property != null)
                    {
                        // The current DataContext is read rather than sender, so an event from a
                        // previously attached object reports the current object's state.
                        bool isLoading = (bool)property.GetValue(DataContext);
                        if (isLoading != _isLoading)
                        {
                            _isLoading = isLoading;
                            
                            // Announce state change
                            if (isLoading)
                            {
                                AnnounceToScreenReader(Properties.Resource.ScreenReader_VoicemailLoadingStarted);
                            }
                            else
                            {
                                AnnounceToScreenReader(Properties.Resource.ScreenReader_VoicemailLoadingComplete);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        /// <summary>
        /// Key event handler for announcing play/pause (Space) and rewind (R) actions.
        /// </summary>
        private void CtrlContactCardVoiceMailPlayer_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Marking Space and R as handled stops them from reaching the inner player's own
                // key handling; the announcement is all this control does with them.
                if (e.Key == Key.Space)
                {
                    AnnounceToScreenReader(Properties.Resource.ScreenReader_VoicemailPlayPauseTriggered);
                    e.Handled = true;
                }
                else if (e.Key == Key.R)
                {
                    AnnounceToScreenReader(Properties.Resource.ScreenReader_VoicemailRewindTriggered);
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        /// <summary>
        /// Announces a message to screen readers.
        /// </summary>
        /// <param name="message">The message to announce</param>
        private void AnnounceToScreenReader(string message)
        {
            try
            {
                if (string.IsNullOrEmpty(message))
                {
                    return;
                }

                // Get the automation peer for the UserControl directly
                var peer = UIElementAutomationPeer.FromElement(this);
                if (peer == null)
                {
                    // Create the peer if it doesn't exist
                    peer = UIElementAutomationPeer.CreatePeerForElement(this);
                }

                if (peer != null)
                {
                    // Temporarily update the automation help text to trigger screen reader
                    var originalHelpText = AutomationProperties.GetHelpText(this);
                    // Help text is swapped to the message, announced as a property change, then
                    // restored. This temporarily overrides GetHelpTextCore's keyboard help text.
                    AutomationProperties.SetHelpText(this, message);
                    
                    // Raise a property changed event that screen readers will pick up
                    peer.RaisePropertyChangedEvent(AutomationElementIdentifiers.HelpTextProperty, 
                                                 originalHelpText, message);
                    
                    // The restore runs on the dispatcher of the calling thread, which is the UI
                    // thread for every caller in this class. Background priority gives the screen
                    // reader time to read the changed value before it is reverted.
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        try
                        {
                            // Restore original help text
                            AutomationProperties.SetHelpText(this, originalHelpText);
                        }
                        catch
                        {
                            // Ignore cleanup failures
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        /// <summary>
        /// Override to create custom automation peer for better accessibility.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new CtrlContactCardVoiceMailPlayerAutomationPeer(this);
        }

        public void Dispose()
        {
            // Unhooking events to prevent memory leaks
            try
            {
                var observable = DataContext as INotifyPropertyChanged;
                if (observable != null)
                {
                    observable.PropertyChanged -= DataContext_PropertyChanged;
                }
                DataContextChanged -= CtrlContactCardVoiceMailPlayer_DataContextChanged;
                
                // Disposing of VoiceMailPlayer
                VoiceMailPlayer?.Dispose();
                // After Dispose the named VoiceMailPlayer field is null, so the control must not
                // be used afterwards.
                VoiceMailPlayer = null;
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }
    }

    /// <summary>
    /// Custom automation peer for CtrlContactCardVoiceMailPlayer to provide better accessibility.
    /// </summary>
    internal class CtrlContactCardVoiceMailPlayerAutomationPeer : UserControlAutomationPeer
    {
        private readonly CtrlContactCardVoiceMailPlayer _owner;

        public CtrlContactCardVoiceMailPlayerAutomationPeer(CtrlContactCardVoiceMailPlayer owner)
            : base(owner)
        {
            _owner = owner;
        }

        protected override string GetClassNameCore()
        {
            // A fixed class name lets UI Automation clients and tests identify this control
            // independently of its .NET type name.
            return "VoicemailPlayerControl";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Use a broad, predictable container type for screen readers
            return AutomationControlType.Pane;
        }

        protected override string GetHelpTextCore()
        {
            // Constant keyboard help that describes the shortcuts handled in
            // CtrlContactCardVoiceMailPlayer_KeyDown (Space and R).
            return Properties.Resource.ScreenReader_VoicemailPlayerKeyboardHelp;
        }
    }
}
