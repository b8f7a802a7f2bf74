using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Automation;
using System.Windows.Automation.Peers;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for CtrlContactCardMissedCalls.xaml
    /// </summary>
    public partial class CtrlContactCardMissedCalls : UserControl
    {
        /// <summary>
        /// Wires the list's key, selection and container-generation handlers once per instance;
        /// OnControlUnloaded removes all of them, and OnControlLoaded attaches them again on reload.
        /// </summary>
        public CtrlContactCardMissedCalls()
        {
            InitializeComponent();

            // Register ListBox event handlers
            JournalAllList.PreviewKeyDown += OnListBoxPreviewKeyDown;
            JournalAllList.SelectionChanged += OnSelectionChanged;
            
            // Register for item container generation to set up accessibility properties
            JournalAllList.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;

            // Register for user control-specific focus management
            this.PreviewKeyDown += OnControlPreviewKeyDown;
            // GotFocus bubbles, so this also fires when a list item takes focus; OnControlGotFocus
            // filters on OriginalSource to act only when the control itself is focused.
            this.GotFocus += OnControlGotFocus;

            // Clean up event handlers when control is unloaded
            this.Unloaded += OnControlUnloaded;
            this.Loaded += OnControlLoaded;
        }

        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            // Handlers removed on unload are attached again; each is removed first so none is doubled.
            this.Unloaded -= OnControlUnloaded;
            this.Unloaded += OnControlUnloaded;
            this.PreviewKeyDown -= OnControlPreviewKeyDown;
            this.PreviewKeyDown += OnControlPreviewKeyDown;
            this.GotFocus -= OnControlGotFocus;
            this.GotFocus += OnControlGotFocus;

            if (JournalAllList != null)
            {
                JournalAllList.PreviewKeyDown -= OnListBoxPreviewKeyDown;
                JournalAllList.PreviewKeyDown += OnListBoxPreviewKeyDown;
                JournalAllList.SelectionChanged -= OnSelectionChanged;
                JournalAllList.SelectionChanged += OnSelectionChanged;
                JournalAllList.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
                JournalAllList.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
            }
        }

        private void OnControlUnloaded(object sender, RoutedEventArgs e)
        {
            // Each handler is removed, including this one, so unloading twice does nothing more
            // and no list or generator subscription keeps this control alive.
            this.Unloaded -= OnControlUnloaded;
            this.PreviewKeyDown -= OnControlPreviewKeyDown;
            this.GotFocus -= OnControlGotFocus;
            
            // Cleanup ListBox event handlers
            if (JournalAllList != null)
            {
                JournalAllList.PreviewKeyDown -= OnListBoxPreviewKeyDown;
                JournalAllList.SelectionChanged -= OnSelectionChanged;
                JournalAllList.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
            }
        }

        #region Focus Management

        // Track focus state to prevent re-entrancy
        private bool _isFocusHandlingInProgress = false;

        /// <summary>
        /// Handles GotFocus for the user control itself
        /// </summary>
        private void OnControlGotFocus(object sender, RoutedEventArgs e)
        {
            // Prevent re-entrancy
            if (_isFocusHandlingInProgress) return;

            // If the control gets focus directly and the ListBox doesn't have focus,
            // set initial focus to first item
            if (e.OriginalSource == this && !JournalAllList.IsKeyboardFocusWithin)
            {
                SetInitialFocusIfNeeded();
            }
        }

        /// <summary>
        /// Handles keyboard input for the user control itself
        /// </summary>
        private void OnControlPreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Handles ItemContainerGenerator status changes to set up accessibility properties
        /// </summary>
        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            // StatusChanged also fires for GeneratorStatus.GeneratingContainers and Error, so work
            // is done only once the containers exist. With virtualization, ContainerFromIndex
            // returns null for items not yet realized, and those are skipped here.
            if (JournalAllList.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                // All containers are generated, set up accessibility properties for items
                for (int i = 0; i < JournalAllList.Items.Count; i++)
                {
                    // The loop runs over every index on each ContainersGenerated pass, so items
                    // realized by a later pass are set up then.
                    if (JournalAllList.ItemContainerGenerator.ContainerFromIndex(i) is ListBoxItem item)
                    {
                        // Ensure ListBoxItem is focusable and has tab stop
                        item.Focusable = true;
                        item.IsTabStop = true;
                        // The attached KeyboardNavigation.IsTabStop is set as well as the instance
                        // property, so both paths agree that each item is a tab stop.
                        KeyboardNavigation.SetIsTabStop(item, true);
                        KeyboardNavigation.SetTabNavigation(item, KeyboardNavigationMode.Local);
                        
                        // Add accessibility properties to the item data
                        if (item.Content != null)
                        {
                            // Content is the bound data item, which is what the converter reflects
                            // over.
                            var itemData = item.Content;
                            
                            // Set automation name if not already set
                            if (string.IsNullOrEmpty(AutomationProperties.GetName(item)))
                            {
                                // Try to get accessibility text from the converter
                                var converter = TryFindResource("MissedCallAccessibilityConverter") as MissedCallAccessibilityConverter;
                                // The converter is only used when a resource with this exact key
                                // and type is reachable from this control. Otherwise items keep no
                                // automation name.
                                if (converter != null)
                                {
                                    var accessibilityText = converter.Convert(itemData, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture) as string;
                                    if (!string.IsNullOrEmpty(accessibilityText))
                                    {
                                        // A name is only set when none exists, so an explicitly
                                        // set name is never overwritten and a later pass over the
                                        // same container keeps the first text.
                                        AutomationProperties.SetName(item, accessibilityText);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles keyboard input for ListBox-level navigation enhancements
        /// </summary>
        private void OnListBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handle specific ListBox-level navigation keys
            if (JournalAllList.Items.Count == 0)
                return;

            // Home and End are not marked handled, so the ListBox's own handling still runs after
            // this selection change.
            switch (e.Key)
            {
                case Key.Home:
                    // Setting SelectedIndex raises SelectionChanged, which already calls
                    // AnnounceSelectionChange, so Home or End can announce twice. With 5 items,
                    // End selects index 4 and announces position 5 of 5.
                    JournalAllList.SelectedIndex = 0;
                    JournalAllList.ScrollIntoView(JournalAllList.SelectedItem);
                    AnnounceSelectionChange();
                    break;

                case Key.End:
                    JournalAllList.SelectedIndex = JournalAllList.Items.Count - 1;
                    JournalAllList.ScrollIntoView(JournalAllList.SelectedItem);
                    AnnounceSelectionChange();
                    break;

                case Key.Enter:
                case Key.Space:
                    // WCAG 4.1.2: Announce activation for screen readers
                    if (JournalAllList.SelectedItem != null)
                    {
                        // Enter and Space are marked handled even with no selection, so Space
                        // never toggles selection through default ListBox handling.
                        AnnounceItemActivation();
                    }
                    e.Handled = true;
                    break;
                    
                case Key.PageUp:
                case Key.PageDown:
                    // Allow default page navigation
                    break;
                    
                default:
                    // Handle other navigation keys
                    var navigationKeys = new[] { Key.Left, Key.Up, Key.Right, Key.Down };
                    if (navigationKeys.Contains(e.Key))
                    {
                        // Allow default arrow key navigation
                        break;
                    }
                    // Any key not named above leaves without touching e.Handled. The arrow and
                    // page keys also leave unhandled, through break.
                    return;
            }
        }

        /// <summary>
        /// Handles selection changes and announces them to screen readers
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // WCAG 4.1.2: Announce selection changes for screen readers
            if (JournalAllList.SelectedItem != null)
            {
                AnnounceSelectionChange();
            }
        }

        /// <summary>
        /// Enhanced focus management for better screen reader support
        /// Ensures proper focus is set when control gets focus
        /// </summary>
        private void SetInitialFocusIfNeeded()
        {
            // Focus() below can raise GotFocus again, and this flag stops that nested call from
            // running the method a second time.
            if (_isFocusHandlingInProgress) return;
            
            try
            {
                _isFocusHandlingInProgress = true;
                
                // If ListBox doesn't have keyboard focus, set it to first item
                if (!JournalAllList.IsKeyboardFocusWithin)
                {
                    if (JournalAllList.Items.Count > 0)
                    {
                        // Select first item if none is selected
                        if (JournalAllList.SelectedItem == null)
                        {
                            // An existing selection is kept, so returning to the control does not
                            // reset the user's place.
                            JournalAllList.SelectedIndex = 0;
                        }
                        
                        // Focus the ListBox itself (not the specific item)
                        JournalAllList.Focus();
                    }
                    else
                    {
                        // Empty ListBox, just focus it
                        JournalAllList.Focus();
                    }
                }
            }
            finally
            {
                // The flag is reset in finally, so an exception thrown while setting focus does
                // not block all later focus handling.
                _isFocusHandlingInProgress = false;
            }
        }

        /// <summary>
        /// Announce selection changes for screen readers
        /// </summary>
        private void AnnounceSelectionChange()
        {
            if (JournalAllList.SelectedItem != null)
            {
                var peer = UIElementAutomationPeer.CreatePeerForElement(JournalAllList);
                if (peer != null)
                {
                    // The position is one-based for listeners, so with 3 items and index 0
                    // selected the arguments are 1 and 3.
                    var announcement = string.Format(Properties.Resource.ScreenReader_MissedCallSelectedAnnouncement, 
                        JournalAllList.SelectedIndex + 1, 
                        JournalAllList.Items.Count);
                    
                    // Raise selection changed event for screen readers
                    peer.RaiseAutomationEvent(AutomationEvents.SelectionItemPatternOnElementSelected);
                    
                    // Notify screen readers of the announcement
                    RaiseNotification(announcement);
                }
            }
        }

        /// <summary>
        /// Announce item activation for screen readers
        /// </summary>
        private void AnnounceItemActivation()
        {
            // string.Format with no arguments still parses the resource, so a literal brace in it
            // must be doubled.
            var announcement = string.Format(Properties.Resource.ScreenReader_MissedCallActivatedAnnouncement);
            RaiseNotification(announcement);
        }

        /// <summary>
        /// Raise automation notification for screen readers
        /// </summary>
        private void RaiseNotification(string message)
        {
            if (string.IsNullOrEmpty(message))
                return;

            // Find the automation peer for this control
            var peer = UIElementAutomationPeer.CreatePeerForElement(this);
            // Without a peer there is no UI Automation element to raise events from.
            if (peer != null)
            {
                // Set up live region if needed for this user control
                AutomationProperties.SetLiveSetting(this, AutomationLiveSetting.Assertive);
                // The live setting is set to Assertive on every notification, which asks screen
                // readers to interrupt current speech.
                peer.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
                
                // For more recent screen readers, we can also use help text changes
                var oldHelpText = AutomationProperties.GetHelpText(this);
                AutomationProperties.SetHelpText(this, message);
                // The old and new help text are both passed so clients see a real change.
                // Repeating the same message makes both values equal.
                peer.RaisePropertyChangedEvent(AutomationElementIdentifiers.HelpTextProperty, oldHelpText, message);
            }
        }

        #endregion


        #region WCAG 4.1.2 Screen Reader Accessibility

        /// <summary>
        /// Creates the automation peer for screen reader support
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // This override gives the control its own peer, which RaiseNotification looks up for
            // this element.
            return new FrameworkElementAutomationPeer(this);
        }

        #endregion
    }
}
