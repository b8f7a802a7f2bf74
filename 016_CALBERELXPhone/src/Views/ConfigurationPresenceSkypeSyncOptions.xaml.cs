using CALBEREL.Atlas.UserPresence;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Properties;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace CALBEREL.XPhone.Views
{
    /// <summary>
    /// Interaction logic for ConfigurationPresenceSkypeSyncOptions.xaml
    /// </summary>
    internal partial class ConfigurationPresenceSkypeSyncOptions : XWindow
    {
        #region Creator + Destructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigurationPresenceSkypeSyncOptions()
        {
            InitializeComponent();

            // Initialize accessibility
            IsEnhancedAccessibility = AccessibilityHelper.IsEnhancedAccessibilityActivated();
            
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Called when the window has been loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Set focus
            MsTeamsSyncMode?.Focus();
            // Focus() is always attempted; Keyboard.Focus is added only in enhanced accessibility
            // mode to force keyboard focus onto the list box.
            if (IsEnhancedAccessibility && MsTeamsSyncMode != null)
            {
                System.Windows.Input.Keyboard.Focus(MsTeamsSyncMode);
            }

            // Announced on every load, whether or not enhanced accessibility is active.
            AnnounceToScreenReader(Resource.ScreenReader_SkypeSyncWindowHelpText);
        }

        /// <summary>
        /// Handles selection changes in the Teams Sync Mode ListBox to announce mode changes to screen readers.
        /// </summary>
        private void MsTeamsSyncMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                var selectedItem = e.AddedItems[0] as XListBoxItem;
                if (selectedItem != null)
                {
                    // A null Content is announced as an empty mode name rather than skipped.
                    string syncModeText = selectedItem.Content?.ToString() ?? string.Empty;
                    string announcement = string.Format(Resource.ScreenReader_TeamsSyncModeChanged, syncModeText);
                    AnnounceToScreenReader(announcement);
                }
            }
        }

        /// <summary>
        /// Announces a message to screen readers using AutomationPeer HelpText property changed event.
        /// </summary>
        /// <param name="message">The message to announce</param>
        private void AnnounceToScreenReader(string message)
        {
            if (string.IsNullOrWhiteSpace(message))
                return;

            try
            {
                // Try multiple approaches for maximum screen reader compatibility,
                // especially for pattern-based readers like VFO
                AutomationPeer hostPeer = UIElementAutomationPeer.FromElement(this);
                if (hostPeer != null)
                {
                    // LiveRegionChanged is raised on the window itself, before the help text
                    // event, as a separate route to the screen reader.
                    hostPeer.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
                }

                // Skipping peer creation when no client listens avoids work when no screen reader
                // is running.
                if (AutomationPeer.ListenerExists(AutomationEvents.PropertyChanged))
                {
                    AutomationPeer peer = UIElementAutomationPeer.CreatePeerForElement(this);
                    if (peer != null)
                    {
                        // The old value is always reported as empty, so repeating the same message
                        // still raises a change.
                        peer.RaisePropertyChangedEvent(
                            AutomationElementIdentifiers.HelpTextProperty,
                            string.Empty,
                            message);
                    }
                }
            }
            catch
            {
                // Silently ignore errors - screen reader announcement is not critical
            }
        }

        #endregion
    }
}
