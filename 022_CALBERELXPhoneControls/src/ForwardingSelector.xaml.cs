/*
 * Extends a WPF ComboBox whose items are Tuple<XPForwarding, string> pairs, so that picking an
 * item makes that forwarding active, and adds screen-reader and keyboard support. The constructor
 * and OnLoaded attach the event handlers, and OnLoaded removes each one before adding it so a
 * reload does not double it. OnUnloaded detaches them, together with the focus handlers that
 * UpdateItemsAutomationProperties records in m_subscribedContainers. OnApplyTemplate fetches the
 * template popup and, when Tag holds a Grid, makes that Grid the popup's placement target, opening
 * on hover and closing through a delayed timer check. A mouse pick, an Enter after Home/End
 * browsing, and the Additional Devices button all lead into the same steps: send
 * ResetActiveForwarding, wait, then await SetActiveAsync, while m_isKeyboardNavigating holds back
 * activation during arrow, Home and End browsing.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using W = System.Windows;
using WC = System.Windows.Controls;

namespace CALBEREL.XPhone.Controls {
    /// <summary>
    /// XPhone telephony forwarding control.
    /// </summary>
    [System.ComponentModel.Category("CALBEREL Additional")]
    [System.ComponentModel.Description("XPhone telephony forwarding control.")]
    public sealed class ForwardingSelector : ComboBox {
        /// <summary>
        /// Built on the first read of OpenAdditionalDevicesCommand and kept, so every read returns
        /// the same RelayCommand.
        /// </summary>
        ICommand m_openAdditionalDevicesCommand;
        /// <summary>
        /// Set in OnApplyTemplate only when Tag is a Grid, and null otherwise; hovering over it
        /// opens the popup and it serves as the popup's PlacementTarget.
        /// </summary>
        Grid m_deviceSelectorPlacementTarget;
        /// <summary>
        /// The template part named "forwardingPopup", or null when the template has no such part;
        /// its Grid child receives the popup key handlers and contains the AdditionalDevicesButton.
        /// </summary>
        Popup m_forwardingPopup;

        /// <summary>
        /// Delay between the mouse leaving the placement target and the re-check that may close the
        /// popup.
        /// </summary>
        static readonly TimeSpan intervall = TimeSpan.FromMilliseconds(500);
        /// <summary>
        /// A period of -1 ms tells System.Threading.Timer not to repeat, so each arming fires the
        /// close check once.
        /// </summary>
        static readonly TimeSpan intervallDisabled = TimeSpan.FromMilliseconds(-1);
        /// <summary>
        /// Created on the first qualifying MouseLeave, re-armed with Change on later ones, and
        /// disposed and set to null in OnUnloaded so the next leave creates a new one.
        /// </summary>
        Timer m_timer;
        /// <summary>
        /// True while arrow, Home or End keys browse an open dropdown;
        /// ForwardingSelector_SelectionChanged returns early while it is set, so browsing does not
        /// activate each item it passes. Enter, Space, Escape and mouse presses clear it.
        /// </summary>
        private bool m_isKeyboardNavigating = false;
        /// <summary>
        /// Read once in the constructor, so a change in the system setting takes effect only for
        /// controls created later.
        /// </summary>
        private readonly bool m_enhancedAccessibility;
        /// <summary>
        /// Records every item container that received the focus handlers so OnUnloaded can detach
        /// them; the Contains check keeps each container in the list once.
        /// </summary>
        private readonly List<ComboBoxItem> m_subscribedContainers = new List<ComboBoxItem>();

        /// <summary>Gets whether enhanced accessibility visual styles are active.</summary>
        public bool IsEnhancedAccessibility => m_enhancedAccessibility;

        /// <summary>
        /// Overrides the default style key so the theme style keyed on ForwardingSelector is used
        /// instead of the plain ComboBox style.
        /// </summary>
        static ForwardingSelector() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ForwardingSelector), new FrameworkPropertyMetadata(typeof(ForwardingSelector)));
        }

        /// <summary>
        /// Subscribes to the events here, and OnLoaded later removes and re-adds the same handlers,
        /// which leaves exactly one subscription of each after the first load.
        /// </summary>
        public ForwardingSelector() {
            // Decides whether the enhanced focus visuals are applied in OnLoaded, OnDropDownOpened
            // and ItemContainerGenerator_StatusChanged.
            m_enhancedAccessibility = AccessibilityHelper.IsEnhancedAccessibilityActivated();
            PreviewKeyDown += OnPreviewKeyDown;
            SelectionChanged += ForwardingSelector_SelectionChanged;
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
            this.DropDownOpened += OnDropDownOpened;
            
            // Add Screen Reader support
            AutomationProperties.SetName(this, Resource.ScreenReader_ForwardingSelector);
            AutomationProperties.SetHelpText(this, Resource.ScreenReader_ForwardingSelectorHelpText);
            // Polite is the resting live setting; RaiseAutomationEvent switches it to Assertive
            // for one announcement and then restores Polite.
            AutomationProperties.SetLiveSetting(this, AutomationLiveSetting.Polite);
            
            // Monitor item generation to ensure AutomationProperties are set
            this.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
        }

        /// <summary>
        /// Releases the timer and detaches every handler except Loaded and Unloaded, which stay
        /// attached so a later Loaded can re-attach the rest when the control returns to the tree.
        /// Errors are logged and not rethrown.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (m_timer != null)
                {
                    // Setting the field to null after Dispose makes
                    // DeviceSelectorPlacementTarget_MouseLeave build a fresh timer instead of
                    // calling Change on a disposed one.
                    m_timer.Dispose();
                    m_timer = null;
                }

                this.PreviewKeyDown -= OnPreviewKeyDown;
                this.SelectionChanged -= ForwardingSelector_SelectionChanged;
                this.DropDownOpened -= OnDropDownOpened;
                this.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;

                if (m_deviceSelectorPlacementTarget != null)
                {
                    m_deviceSelectorPlacementTarget.MouseEnter -= DeviceSelectorPlacementTarget_MouseEnter;
                    m_deviceSelectorPlacementTarget.MouseLeave -= DeviceSelectorPlacementTarget_MouseLeave;
                }

                if (m_forwardingPopup != null)
                {
                    m_forwardingPopup.Opened -= ForwardingPopup_Opened;

                    // Key handlers were attached only when the popup's child is a Grid, so only
                    // that case needs to be undone.
                    if (m_forwardingPopup.Child is System.Windows.Controls.Grid popupGrid)
                    {
                        popupGrid.PreviewKeyDown -= PopupGrid_PreviewKeyDown;
                        popupGrid.KeyDown -= PopupGrid_KeyDown;
                    }
                }

                // Detaches each recorded container; clearing the list lets
                // UpdateItemsAutomationProperties record containers again after a reload.
                foreach (var container in m_subscribedContainers)
                {
                    container.GotFocus -= ForwardingItem_GotFocus;
                    container.GotKeyboardFocus -= ForwardingItem_GotKeyboardFocus;
                }
                m_subscribedContainers.Clear();
            }
            catch (Exception ex)
            {
                Log.Control.ERROR("OnUnloaded cleanup failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Each handler is removed and then added, so this method can run on every load without
        /// stacking subscriptions that were made by the constructor, by OnApplyTemplate or by an
        /// earlier load.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e) {
            // Attach handlers robustly (avoid duplicate subscriptions)
            this.PreviewKeyDown -= OnPreviewKeyDown;
            this.PreviewKeyDown += OnPreviewKeyDown;
            this.SelectionChanged -= ForwardingSelector_SelectionChanged;
            this.SelectionChanged += ForwardingSelector_SelectionChanged;
            this.DropDownOpened -= OnDropDownOpened;
            this.DropDownOpened += OnDropDownOpened;
            this.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
            this.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;

            // The hover handlers need the Grid that OnApplyTemplate took from Tag, so nothing is
            // attached until that Grid exists.
            if (m_deviceSelectorPlacementTarget != null) {
                m_deviceSelectorPlacementTarget.MouseEnter -= DeviceSelectorPlacementTarget_MouseEnter;
                m_deviceSelectorPlacementTarget.MouseEnter += DeviceSelectorPlacementTarget_MouseEnter;
                m_deviceSelectorPlacementTarget.MouseLeave -= DeviceSelectorPlacementTarget_MouseLeave;
                m_deviceSelectorPlacementTarget.MouseLeave += DeviceSelectorPlacementTarget_MouseLeave;
            }

            if (m_forwardingPopup != null) {
                m_forwardingPopup.Opened -= ForwardingPopup_Opened;
                m_forwardingPopup.Opened += ForwardingPopup_Opened;

                // KeyDown on the popup grid is attached here and in ForwardingPopup_Opened, while
                // OnApplyTemplate attaches only PreviewKeyDown.
                if (m_forwardingPopup.Child is Grid popupGrid) {
                    popupGrid.PreviewKeyDown -= PopupGrid_PreviewKeyDown;
                    popupGrid.PreviewKeyDown += PopupGrid_PreviewKeyDown;
                    popupGrid.KeyDown -= PopupGrid_KeyDown;
                    popupGrid.KeyDown += PopupGrid_KeyDown;
                }
            }
            
            // Set Screen Reader properties on the combobox itself
            this.Focusable = true;
            // Keeps the combobox reachable by Tab so its keyboard handling in OnPreviewKeyDown can
            // be used.
            this.IsTabStop = true;
            
            // Update automation name based on selected item
            UpdateControlAutomationName();
            
            // Try to set Screen Reader properties on items that are already generated
            if (this.Items.Count > 0)
            {
                // Items without a generated container are skipped inside the call;
                // ItemContainerGenerator_StatusChanged runs it again once containers exist.
                UpdateItemsAutomationProperties();
            }
            
            // Enhanced Accessibility: Apply the accessibility focus visual to the control
            if (m_enhancedAccessibility) {
                // When the resource is missing or is not a Style, the control keeps its current
                // focus visual.
                if (TryFindResource("EnhancedAccessibilityFocusVisual") is Style focusVisual) {
                    this.FocusVisualStyle = focusVisual;
                }
            }
        }
        
        /// <summary>
        /// The update is queued at Render priority so that it runs after the dispatcher has
        /// processed the opening. The catch covers only the queuing, because the queued methods
        /// catch their own errors.
        /// </summary>
        private void OnDropDownOpened(object sender, EventArgs e)
        {
            try
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Render, (System.Action)(() =>
                {
                    UpdateItemsAutomationProperties();
                    if (m_enhancedAccessibility) {
                        ApplyEnhancedFocusVisualToItems();
                    }
                }));
            }
            catch (Exception ex)
            {
                Log.Control.ERROR("OnDropDownOpened failed: " + ex.Message);
            }
        }
        
        /// <summary>
        /// Enhanced Accessibility: Applies AccessibilityFocusVisual to all ComboBoxItems and the AdditionalDevicesButton
        /// </summary>
        private void ApplyEnhancedFocusVisualToItems()
        {
            try
            {
                // Without the resource nothing is changed, neither on the items nor on the button.
                if (!(TryFindResource("EnhancedAccessibilityFocusVisual") is Style focusVisual))
                    return;

                // Apply to all ComboBoxItems
                for (int i = 0; i < this.Items.Count; i++)
                {
                    // ContainerFromIndex returns null for items whose container is not generated,
                    // and those items are passed over.
                    var comboBoxItem = ItemContainerGenerator.ContainerFromIndex(i) as ComboBoxItem;
                    if (comboBoxItem != null)
                    {
                        comboBoxItem.FocusVisualStyle = focusVisual;
                    }
                }

                // Apply to AdditionalDevicesButton
                if (m_forwardingPopup?.Child is Grid popupGrid)
                {
                    // Popup content is a separate visual tree, so the search starts at the popup's
                    // child and not at the combobox.
                    var additionalDevicesButton = FindVisualChild<Button>(popupGrid, "AdditionalDevicesButton");
                    if (additionalDevicesButton != null)
                    {
                        additionalDevicesButton.FocusVisualStyle = focusVisual;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Control.ERROR($"ApplyEnhancedFocusVisualToItems failed: {ex.Message}");
            }
        }

        /// <summary>
        /// The generator reports several status changes, and the work runs only once containers are
        /// generated, when ContainerFromItem can return them.
        /// </summary>
        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (this.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                UpdateItemsAutomationProperties();
                if (m_enhancedAccessibility) {
                    ApplyEnhancedFocusVisualToItems();
                }
            }
        }
        
        /// <summary>
        /// Gives each regular item a name, a help text and its "position of total", and makes
        /// separators inert. For example, items A, separator, B, C give totalItems 3, so A gets 1
        /// of 3, B 2 of 3 and C 3 of 3, while the separator gets an empty name and is disabled.
        /// Non-tuple items are left untouched.
        /// </summary>
        private void UpdateItemsAutomationProperties()
        {
            try
            {
                // Counts only the non-separator items reached so far, which keeps separators from
                // leaving gaps in the numbering.
                int position = 0;
                int totalItems = Items.Cast<object>().Count(item =>
                {
                    var tuple = item as System.Tuple<XPForwarding, string>;
                    // Counts tuples with a non-null forwarding that are not the recent-forwarding
                    // separator; this is the set size given to each item.
                    return tuple != null && tuple.Item1 != null && !tuple.Item1.IsSeperatorRecentForwarding;
                });

                foreach (var item in Items)
                {
                    // Items whose container is not generated yet are skipped and do not advance
                    // position.
                    if (ItemContainerGenerator.ContainerFromItem(item) is ComboBoxItem container)
                    {
                        if (item is System.Tuple<XPForwarding, string> tuple)
                        {
                            var forwarding = tuple.Item1;
                            
                            // Check if we get separator item than leave name blank and make it disable
                            if(forwarding != null && forwarding.IsSeperatorRecentForwarding)
                            {
                                // An empty name together with the three flags below keeps the
                                // separator out of keyboard focus and silent to screen readers.
                                AutomationProperties.SetName(container, string.Empty);
                                container.Focusable = false;
                                container.IsTabStop = false;
                                container.IsEnabled = false;
                            }
                            else
                            {
                                position++;
                                // Stays empty when the container has no TextBlock with text, and
                                // then the item's name holds at most the active-state suffix.
                                string forwardingText = string.Empty;

                                // Extract display text from the first TextBlock of the item if available
                                var visualChild = FindVisualChild<TextBlock>(container, null);
                                // The first TextBlock found depth-first in the container is used,
                                // whatever its name.
                                if (visualChild != null && !string.IsNullOrEmpty(visualChild.Text))
                                {
                                    forwardingText = visualChild.Text;
                                }
                                
                                string context = forwardingText;
                                // An active forwarding reads as its text, a comma, then the
                                // active-state resource text.
                                if (forwarding != null && forwarding.IsActive)
                                {
                                    context = forwardingText + ", " + Resource.ScreenReader_ForwardingSelectorActiveState;
                                }

                                // position and totalItems are passed as the first and second
                                // format arguments, for example 2 and 3 for item B in the example
                                // above.
                                string positionText = string.Format(Resource.ScreenReader_ForwardingSelectorItemPosition, position, totalItems);
                                string helpText = Resource.ScreenReader_ForwardingSelectorSelectItem + ". " + positionText;

                                // Set Automation properties on the container
                                AutomationProperties.SetName(container, context);
                                AutomationProperties.SetHelpText(container, helpText);
                                // Items use Assertive while the control itself rests at Polite.
                                AutomationProperties.SetLiveSetting(container, AutomationLiveSetting.Assertive);
                                
                                // Set item position and size information
                                AutomationProperties.SetIsRequiredForForm(container, false);
                                // Together with SizeOfSet this lets a screen reader report "2 of
                                // 3" without counting containers itself.
                                AutomationProperties.SetPositionInSet(container, position);
                                AutomationProperties.SetSizeOfSet(container, totalItems);

                                // Ensure the item is focusable
                                container.Focusable = true;
                                container.IsTabStop = true;
                                // These settings are written for every regular item, so a
                                // container that once went through the separator branch is usable
                                // again when it holds a regular item.
                                container.IsEnabled = true;

                                // Also set on content and text elements
                                if (container.Content is FrameworkElement contentElement)
                                {
                                    // Applies only when the container's content is an element;
                                    // when it holds the data tuple itself the check fails and this
                                    // step is skipped.
                                    AutomationProperties.SetName(contentElement, context);
                                }
                                
                                if (visualChild != null)
                                {
                                    AutomationProperties.SetName(visualChild, context);
                                    AutomationProperties.SetLiveSetting(visualChild, AutomationLiveSetting.Assertive);
                                }

                                // Subscribe for focus announcement (avoid duplicates)
                                container.GotFocus -= ForwardingItem_GotFocus;
                                // This method runs on each dropdown open and generator status
                                // change, and removing before adding keeps exactly one
                                // subscription per handler.
                                container.GotFocus += ForwardingItem_GotFocus;
                                container.GotKeyboardFocus -= ForwardingItem_GotKeyboardFocus;
                                container.GotKeyboardFocus += ForwardingItem_GotKeyboardFocus;
                                // Records the container once, so OnUnloaded can detach its
                                // handlers.
                                if(!m_subscribedContainers.Contains(container))
                                    m_subscribedContainers.Add(container);

                                // Ensure automation peer exists
                                if (UIElementAutomationPeer.FromElement(container) == null)
                                {
                                    // Creating the peer now means AnnounceForwardingItem can find
                                    // it with FromElement.
                                    UIElementAutomationPeer.CreatePeerForElement(container);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Control.ERROR("UpdateItemsAutomationProperties failed: " + ex.Message);
            }
        }

        /// <summary>
        /// GotFocus and GotKeyboardFocus both call AnnounceForwardingItem, so one focus move into
        /// an item can raise the announcement twice.
        /// </summary>
        private void ForwardingItem_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is ComboBoxItem comboItem)
            {
                AnnounceForwardingItem(comboItem);
            }
        }

        private void ForwardingItem_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (sender is ComboBoxItem comboItem)
            {
                AnnounceForwardingItem(comboItem);
            }
        }
        
        /// <summary>
        /// Names set by UpdateItemsAutomationProperties decide what is spoken. Separators carry an
        /// empty name and are not announced, and the event is raised only while some UI Automation
        /// client listens for focus changes.
        /// </summary>
        private void AnnounceForwardingItem(ComboBoxItem item)
        {
            try
            {
                // Announce the item once focus enters it
                var name = AutomationProperties.GetName(item);
                if (!string.IsNullOrEmpty(name))
                {
                    // Falls back to creating the peer when none exists yet, for example for a
                    // container focused before UpdateItemsAutomationProperties reached it.
                    var peer = UIElementAutomationPeer.FromElement(item) ?? UIElementAutomationPeer.CreatePeerForElement(item);
                    if (peer != null && AutomationPeer.ListenerExists(AutomationEvents.AutomationFocusChanged))
                    {
                        peer.RaiseAutomationEvent(AutomationEvents.AutomationFocusChanged);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Control.ERROR("AnnounceForwardingItem failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Sets the control's name to the label, a colon and the selected tuple's Item2 right away.
        /// The toggle button and its "TextItem" text are updated later at Loaded priority, by which
        /// time template parts can be resolved.
        /// </summary>
        private void UpdateControlAutomationName()
        {
            try
            {
                var selectedTuple = this.SelectedItem as System.Tuple<XPForwarding, string>;
                if (selectedTuple != null)
                {
                    string forwardingText = selectedTuple.Item2;
                    AutomationProperties.SetName(this, Resource.ScreenReader_ForwardingSelector + ": " + forwardingText);
                    
                    // Also update the ToggleButton inside the ComboBox
                    Dispatcher.BeginInvoke(DispatcherPriority.Loaded, (System.Action)(() =>
                    {
                        // GetTemplateChild returns null when no template is applied or it has no
                        // part with this name, and then only the control's own name is changed.
                        var toggleButton = GetTemplateChild("ToggleButton") as ToggleButton;
                        if (toggleButton != null)
                        {
                            AutomationProperties.SetName(toggleButton, Resource.ScreenReader_ForwardingSelector + ": " + forwardingText);
                            AutomationProperties.SetHelpText(toggleButton, Resource.ScreenReader_ForwardingSelectorOpenMenuHelp);
                            
                            // Also set on the TextItem content within the toggle button
                            var textItem = FindVisualChild<TextBlock>(toggleButton, "TextItem");
                            // The "TextItem" block gets the bare forwarding text, without the
                            // label prefix.
                            if (textItem != null)
                            {
                                AutomationProperties.SetName(textItem, forwardingText);
                                AutomationProperties.SetLiveSetting(textItem, AutomationLiveSetting.Polite);
                            }
                        }
                    }));
                }
                else
                {
                    // Without a tuple selection, for example when SelectedItem is null, the plain
                    // label is used.
                    AutomationProperties.SetName(this, Resource.ScreenReader_ForwardingSelector);
                }
            }
            catch (Exception ex)
            {
                Log.Control.ERROR("UpdateControlAutomationName failed: " + ex.Message);
            }
        }
        
        /// <summary>
        /// Depth-first, pre-order search of the visual tree that returns the first T whose Name
        /// equals childName, or the first T at all when childName is null or empty. For a Grid
        /// holding Button "A", then a Border holding Button "AdditionalDevicesButton", a search for
        /// that name skips "A", descends into the Border and returns the inner button.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject parent, string childName = null) where T : DependencyObject
        {
            if (parent == null) return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                
                if (child is T typedChild)
                {
                    if (string.IsNullOrEmpty(childName) || (child is FrameworkElement fe && fe.Name == childName))
                    {
                        return typedChild;
                    }
                }
                
                // The search also descends into a T whose name does not match, so a matching
                // element nested inside it is still found.
                T result = FindVisualChild<T>(child, childName);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the index of the first generated container that is highlighted, focused or
        /// keyboard-focused. With four items and container 2 highlighted it returns 2, and with no
        /// such container it returns SelectedIndex, which is -1 when nothing is selected.
        /// </summary>
        private int GetHighlightedItemIndex()
        {
            for (int i = 0; i < this.Items.Count; i++)
            {
                var comboBoxItem = ItemContainerGenerator.ContainerFromIndex(i) as ComboBoxItem;
                if (comboBoxItem != null)
                {
                    if (comboBoxItem.IsHighlighted || comboBoxItem.IsFocused || comboBoxItem.IsKeyboardFocused)
                    {
                        return i;
                    }
                }
            }
            return this.SelectedIndex;
        }

        [System.ComponentModel.Category("CALBEREL Additional")]
        [System.ComponentModel.Description("Gets/Sets the forwarding selector's highlight brush.")]
        public Brush HighlightBrush {
            get { return (Brush)GetValue(HighlightBrushProperty); }
            set { SetValue(HighlightBrushProperty, value); }
        }

        [System.ComponentModel.Category("CALBEREL Additional")]
        [System.ComponentModel.Description("Gets/Sets the forwarding selector's items foreground brush.")]
        public Brush ItemForeground {
            get { return (Brush)GetValue(ItemForegroundProperty); }
            set { SetValue(ItemForegroundProperty, value); }
        }

        [System.ComponentModel.Category("CALBEREL Additional")]
        [System.ComponentModel.Description("Gets/Sets the forwarding selector's items background brush.")]
        public Brush ItemBackground {
            get { return (Brush)GetValue(ItemBackgroundProperty); }
            set { SetValue(ItemBackgroundProperty, value); }
        }

        [System.ComponentModel.Category("CALBEREL Additional")]
        [System.ComponentModel.Description("Gets/Sets the forwarding selector's items highlight brush.")]
        public Brush ItemHighlightBrush {
            get { return (Brush)GetValue(ItemHighlightBrushProperty); }
            set { SetValue(ItemHighlightBrushProperty, value); }
        }
        /// <summary>
        /// Defaults are DimGray, Black, Gray and Aqua. None of the four brush properties has a
        /// change callback, and the control's own code never reads them.
        /// </summary>
        public static readonly DependencyProperty HighlightBrushProperty =
            DependencyProperty.Register("HighlightBrush", typeof(System.Windows.Media.Brush), typeof(ForwardingSelector), new PropertyMetadata(Brushes.DimGray));
        public static readonly DependencyProperty ItemForegroundProperty =
            DependencyProperty.Register("ItemForeground", typeof(System.Windows.Media.Brush), typeof(ForwardingSelector), new PropertyMetadata(Brushes.Black));
        public static readonly DependencyProperty ItemBackgroundProperty =
            DependencyProperty.Register("ItemBackground", typeof(System.Windows.Media.Brush), typeof(ForwardingSelector), new PropertyMetadata(Brushes.Gray));
        public static readonly DependencyProperty ItemHighlightBrushProperty =
            DependencyProperty.Register("ItemHighlightBrush", typeof(System.Windows.Media.Brush), typeof(ForwardingSelector), new PropertyMetadata(Brushes.Aqua));

        /// <summary>
        /// PrimaryDevice and ActiveDevice search this collection, and both return null while it is
        /// null.
        /// </summary>
        public ATReadOnlyObservableCollectionVM<ConsolidatedDevice> ConsolidatedDeviceCollection {
            get { return (ATReadOnlyObservableCollectionVM<ConsolidatedDevice>)GetValue(ConsolidatedDeviceCollectionProperty); }
            set { SetValue(ConsolidatedDeviceCollectionProperty, value); }
        }
        public static readonly DependencyProperty ConsolidatedDeviceCollectionProperty =
            DependencyProperty.Register("ConsolidatedDeviceCollection", typeof(ATReadOnlyObservableCollectionVM<ConsolidatedDevice>), typeof(ForwardingSelector), new PropertyMetadata());

        public ConsolidatedDevice SelectedConsolidatedDevice {
            get { return (ConsolidatedDevice)GetValue(SelectedConsolidatedDeviceProperty); }
            set { SetValue(SelectedConsolidatedDeviceProperty, value); }
        }
        public static readonly DependencyProperty SelectedConsolidatedDeviceProperty =
            DependencyProperty.Register("SelectedConsolidatedDevice", typeof(ConsolidatedDevice), typeof(ForwardingSelector), new PropertyMetadata());

        /// <summary>
        /// The value "Submenu" makes ForwardingSelector_SelectionChanged ignore selection changes
        /// that happen while IsPopupOpen is false.
        /// </summary>
        public string DisplayContext {
            get { return (string)GetValue(DisplayContextProperty); }
            set { SetValue(DisplayContextProperty, value); }
        }
        public static readonly DependencyProperty DisplayContextProperty =
            DependencyProperty.Register("DisplayContext", typeof(string), typeof(ForwardingSelector), new PropertyMetadata());

        /// <summary>
        /// Written by the hover handlers and the timer callback, and read by
        /// ForwardingSelector_SelectionChanged; it defaults to false.
        /// </summary>
        public bool IsPopupOpen {
            get { return (bool)GetValue(IsPopupOpenProperty); }
            set { SetValue(IsPopupOpenProperty, value); }
        }
        public static readonly DependencyProperty IsPopupOpenProperty =
            DependencyProperty.Register("IsPopupOpen", typeof(bool), typeof(ForwardingSelector), new PropertyMetadata());

        /// <summary>
        /// Returns the TelephonyDevice of the first consolidated device that reports itself as the
        /// primary CTI device, or null when the collection is null or none matches.
        /// </summary>
        public IXPDevice PrimaryDevice {
            get {
                if (ConsolidatedDeviceCollection == null)
                    return null;
                ConsolidatedDevice ind = ConsolidatedDeviceCollection.FirstOrDefault(ind_x => ind_x.TelephonyDevice.IsPrimaryCTIDevice());
                if (ind != null)
                    return ind.TelephonyDevice;
                return null;
            }
        }

        /// <summary>
        /// Runs the same lookup as PrimaryDevice, so both properties return the same device.
        /// </summary>
        public IXPDevice ActiveDevice {
            get {
                if (ConsolidatedDeviceCollection == null)
                    return null;
                ConsolidatedDevice ind = ConsolidatedDeviceCollection.FirstOrDefault(ind_x => ind_x.TelephonyDevice.IsPrimaryCTIDevice());
                if (ind != null)
                    return ind.TelephonyDevice;
                return null;
            }
        }

        public ICommand OpenAdditionalDevicesCommand {
            get { return m_openAdditionalDevicesCommand ?? (m_openAdditionalDevicesCommand = new RelayCommand(OpenAdditionalDevices)); }
        }

        /// <summary>
        /// Takes the template parts, wires hover opening and popup keyboard handlers, and names the
        /// toggle button for screen readers. Any error is logged and also sent to the error display
        /// through the messenger.
        /// </summary>
        public override void OnApplyTemplate() {
            try {
                m_forwardingPopup = GetTemplateChild("forwardingPopup") as Popup;
                // Tag serves as the placement target only when it holds a Grid; any other Tag
                // leaves m_deviceSelectorPlacementTarget unchanged.
                if (this.Tag is System.Windows.Controls.Grid g) {
                    m_deviceSelectorPlacementTarget = g;
                    // Both hover handlers dereference the popup as well as the target, so they are
                    // attached here only when the popup exists.
                    if (m_forwardingPopup != null) {
                        m_deviceSelectorPlacementTarget.MouseEnter += DeviceSelectorPlacementTarget_MouseEnter;
                        m_deviceSelectorPlacementTarget.MouseLeave += DeviceSelectorPlacementTarget_MouseLeave;
                        m_forwardingPopup.PlacementTarget = g;
                    }
                }
                if (m_forwardingPopup != null) {
                    // Subscribe to keyboard navigation within popup
                    if (m_forwardingPopup.Child is Grid popupGrid)
                    {
                        // Only PreviewKeyDown is attached here, and the plain KeyDown handler is
                        // added in OnLoaded and ForwardingPopup_Opened.
                        popupGrid.PreviewKeyDown += PopupGrid_PreviewKeyDown;
                    }
                    
                    // Subscribe to popup opened event to report accessibility
                    m_forwardingPopup.Opened += ForwardingPopup_Opened;
                }
                
                // Configure the ToggleButton for better accessibility
                var toggleButton = GetTemplateChild("ToggleButton") as System.Windows.Controls.Primitives.ToggleButton;
                if (toggleButton != null)
                {
                    UpdateToggleButtonAutomationName(toggleButton);
                }
                
                // The base call comes after the parts are looked up, so the parts fetched above
                // are already known when it runs.
                base.OnApplyTemplate();
            }
            catch (Exception ex) {
                // Logs the exception in detail and also sends its message under the ShowError
                // token.
                ex.GetDetailedMessage(Log.Control, "OnApplyTemplate");
                Messenger.Default.Send<string>(ex.Message, MessengerToken.ShowError);
            }
        }

        /// <summary>
        /// Re-attaches the popup grid's key handlers on every opening, which restores them after
        /// OnUnloaded detached them; removing before adding keeps one of each.
        /// </summary>
        private void ForwardingPopup_Opened(object sender, EventArgs e)
        {
            if (m_forwardingPopup?.Child is Grid popupGrid)
            {
                popupGrid.PreviewKeyDown -= PopupGrid_PreviewKeyDown;
                popupGrid.PreviewKeyDown += PopupGrid_PreviewKeyDown;
                popupGrid.KeyDown -= PopupGrid_KeyDown;
                popupGrid.KeyDown += PopupGrid_KeyDown;
            }
        }

        private void PopupGrid_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Enter is consumed only when the AdditionalDevicesButton has keyboard focus, and its
        /// bound Command runs if CanExecute allows it; any other Enter passes on. Escape closes the
        /// dropdown, announces the close and is consumed.
        /// </summary>
        private void PopupGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Locate the specific Additional Devices button by name instead of by type
                Button btn = null;
                if (m_forwardingPopup?.Child is Grid popupGrid2)
                {
                    btn = FindVisualChild<Button>(popupGrid2, "AdditionalDevicesButton");
                }

                // The button is looked up afresh on each key press, so a rebuilt popup content is
                // still found.
                if (btn != null && btn.IsKeyboardFocused)
                {
                    // Execute the command: primary is Command binding already assigned in XAML
                    if (btn.Command != null && btn.Command.CanExecute(btn.CommandParameter))
                    {
                        btn.Command.Execute(btn.CommandParameter);
                    }
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Key == Key.Escape)
            {
                // Close popup and restore focus to ComboBox
                m_isKeyboardNavigating = false;
                // Clearing the flag first means a later selection change is not mistaken for
                // keyboard browsing.
                this.IsDropDownOpen = false;
                RaiseAutomationEvent(Resource.ScreenReader_ForwardingSelectorMenuClosed);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Names the toggle button "label: Item2" for a tuple selection and the plain label
        /// otherwise; on any exception it falls back to the plain label.
        /// </summary>
        private void UpdateToggleButtonAutomationName(System.Windows.Controls.Primitives.ToggleButton toggleButton)
        {
            try
            {
                var selectedTuple = this.SelectedItem as System.Tuple<XPForwarding, string>;
                if (selectedTuple != null)
                {
                    string forwardingText = selectedTuple.Item2;
                    AutomationProperties.SetName(toggleButton, 
                        Resource.ScreenReader_ForwardingSelector + ": " + forwardingText);
                }
                else
                {
                    AutomationProperties.SetName(toggleButton, Resource.ScreenReader_ForwardingSelector);
                }
            }
            catch
            {
                AutomationProperties.SetName(toggleButton, Resource.ScreenReader_ForwardingSelector);
            }
        }

        /// <summary>
        /// Arms a one-shot close check 500 ms later, but only while the pointer is over neither the
        /// placement target nor the popup. If the pointer is moving into the popup and the popup
        /// does not report IsMouseOver yet, the check still runs and finds the pointer over the
        /// popup, so nothing closes.
        /// </summary>
        private void DeviceSelectorPlacementTarget_MouseLeave(object sender, MouseEventArgs e) {
            if (!m_deviceSelectorPlacementTarget.IsMouseOver && !m_forwardingPopup.IsMouseOver) {
                if (this.m_timer == null) {
                    // 500 ms due time and a -1 period give a single callback on a thread-pool
                    // thread.
                    this.m_timer = new Timer(new TimerCallback(this.CloseForwardingPopup), null, intervall, intervallDisabled);
                }
                else {
                    // Change restarts the countdown from now, so repeated leaves push the close
                    // back by another 500 ms each time.
                    this.m_timer.Change(intervall, intervallDisabled);
                }
            }
        }

        /// <summary>
        /// Runs on a timer thread and checks the hover state again. IsPopupOpen is a dependency
        /// property of a UI-thread object, so the reset is marshalled to the application dispatcher
        /// with InvokeAsync.
        /// </summary>
        private void CloseForwardingPopup(object state) {
            if (!m_deviceSelectorPlacementTarget.IsMouseOver && !m_forwardingPopup.IsMouseOver) {
                W.Application.Current.Dispatcher
                    .InvokeAsync(new Func<bool>(() => IsPopupOpen = false));
            }
        }

        /// <summary>
        /// Opens the popup when the pointer is over the placement target and closes it otherwise.
        /// </summary>
        private void DeviceSelectorPlacementTarget_MouseEnter(object sender, MouseEventArgs e) {
            if (m_deviceSelectorPlacementTarget.IsMouseOver) {
                IsPopupOpen = true;
            }
            else {
                IsPopupOpen = false;
            }
        }

        /// <summary>
        /// Activates the forwarding that was just selected, after sending ResetActiveForwarding and
        /// waiting, then updates the screen-reader naming and closes any DeviceSelector dropdown.
        /// It is async void, so the try/catch here is the only place where errors from the awaited
        /// calls are handled.
        /// </summary>
        async void ForwardingSelector_SelectionChanged(object a_sender, SelectionChangedEventArgs a_e) {
            try {
                // Don't execute if we're in keyboard navigation mode
                if (m_isKeyboardNavigating)
                {
                    return;
                }
                
                // Prevent execution when only the selected item is copied without user interaction to the selected item.
                // This occurs when the value in another ForwardingSeletor that is displayed simultaneously is changed.
                if (!IsPopupOpen && !string.IsNullOrEmpty(this.DisplayContext) && this.DisplayContext.Equals("Submenu")) {
                    return;
                }

                object selectedObject = this.SelectedItem;
                var selectedForwarding = selectedObject as Tuple<XPForwarding, string>;
                // Nothing happens for a selection that is not a forwarding tuple, such as a null
                // selection.
                if (selectedForwarding == null)
                    return;
                // A forwarding that cannot be set active stays selected in the list without any
                // activation.
                if (selectedForwarding.Item1.CanSetActive) {
                    Messenger.Default.Send(selectedForwarding.Item1, ApplicationControllerState.ResetActiveForwarding);
                    // The ResetActiveForwarding message goes out first, and activation follows after
                    // a fixed 1100 ms pause. Moving the await before the Send, or dropping the
                    // delay, changes what listeners see before the forwarding actually switches.
                    await Task.Delay(1100);
                    // The code below runs only after activation completes, so the announcement
                    // describes the forwarding that is now active.
                    await selectedForwarding.Item1.SetActiveAsync();
                    Log.Control.INFO("ForwardingSelector_SelectionChanged");
                    
                    // Update Screen Reader information immediately after selection
                    var toggleButton = GetTemplateChild("ToggleButton") as System.Windows.Controls.Primitives.ToggleButton;
                    // The announcement is made only when the toggle button part exists.
                    if (toggleButton != null)
                    {
                        UpdateToggleButtonAutomationName(toggleButton);
                        // Raise automation event to announce the change
                        RaiseAutomationEvent(Resource.ScreenReader_ForwardingSelector + ": " + selectedForwarding.Item2);
                    }
                    
                    // Uses an extension FindVisualChild on the main window, not the private helper
                    // of this class, to find the first DeviceSelector and close its dropdown after
                    // the switch.
                    DeviceSelector devSelect = Application.Current.MainWindow.FindVisualChild<DeviceSelector>();
                    if (devSelect != null) {
                        devSelect.IsDropDownOpen = false;
                    }
                }
            }
            catch (Exception ex) {
                ex.GetDetailedMessage(Log.Control, "ForwardingSelector_SelectionChanged");
                Messenger.Default.Send<string>(ex.Message, MessengerToken.ShowError);
            }
        }
        
        /// <summary>
        /// Handles keys on the combobox before the base ComboBox does. Enter and Space open the
        /// dropdown, or run the Additional Devices command when that button has focus, and Escape
        /// closes the dropdown. Down and Up open the dropdown and move between the last item and
        /// the button, Home and End jump while browsing, and the page and side keys pass through.
        /// </summary>
        private void OnPreviewKeyDown(object a_sender, KeyEventArgs a_args)
        {
            switch (a_args.Key)
            {
                case Key.Return:
                    // Prefer the specific Additional Devices button via name
                    Button btn = null;
                    if (m_forwardingPopup?.Child is Grid popupGrid3)
                    {
                        btn = FindVisualChild<Button>(popupGrid3, "AdditionalDevicesButton");
                    }

                    // With the button focused, Enter runs its command and is consumed, so the
                    // combobox does not act on it as well.
                    if (btn != null && btn.IsKeyboardFocused)
                    {
                        // Execute the command: primary is Command binding already assigned in XAML
                        if (btn.Command != null && btn.Command.CanExecute(btn.CommandParameter))
                        {
                            btn.Command.Execute(btn.CommandParameter);
                        }
                        a_args.Handled = true;
                        return;
                    }
                    // With the dropdown open, Enter is not consumed, so the base ComboBox commits
                    // the highlighted item, which fires SelectionChanged with the flag already
                    // cleared.
                    if (IsDropDownOpen)
                    {
                        // In WPF, when popup is open, selection happens when ENTER is pressed with focus in popup
                        // We shouldn't handle this at the ComboBox level, let the items handle it
                        bool wasNavigating = m_isKeyboardNavigating;
                        // Clearing the flag before base handling lets the selection change caused
                        // by this Enter activate the forwarding.
                        m_isKeyboardNavigating = false;
                        // An item already selected by Home or End causes no further selection change,
                        // so it is activated here.
                        if (wasNavigating && GetHighlightedItemIndex() == SelectedIndex
                            && SelectedItem is Tuple<XPForwarding, string> current
                            && !current.Item1.IsActive && current.Item1.CanSetActive)
                        {
                            ExecuteSelectedForwarding();
                        }
                        // Don't mark as handled - let the focused item handle selection
                    }
                    else
                    {
                        // When popup is closed, ENTER opens it (like pressing down arrow does)
                        IsDropDownOpen = true;
                        // Opening with Enter is announced and consumed, so the base ComboBox does
                        // not treat the same key again.
                        RaiseAutomationEvent(Resource.ScreenReader_ForwardingSelectorMenuOpened);
                        a_args.Handled = true;
                    }
                    break;
                    
                case Key.Space:
                    // Space ends keyboard browsing whatever it does next.
                    m_isKeyboardNavigating = false;
                    // Prefer the specific Additional Devices button via name
                    Button btn2 = null;
                    if (m_forwardingPopup?.Child is Grid popupGrid4)
                    {
                        btn2 = FindVisualChild<Button>(popupGrid4, "AdditionalDevicesButton");
                    }

                    // With the button focused, Space runs its command and is consumed instead of
                    // toggling the dropdown.
                    if (btn2 != null && btn2.IsKeyboardFocused)
                    {
                        // Execute the command: primary is Command binding already assigned in XAML
                        if (btn2.Command != null && btn2.Command.CanExecute(btn2.CommandParameter))
                        {
                            btn2.Command.Execute(btn2.CommandParameter);
                        }
                        a_args.Handled = true;
                        return;
                    }
                    // SPACE toggles the popup
                    IsDropDownOpen = !IsDropDownOpen;
                    // IsDropDownOpen is read after the toggle, so the announcement matches the new
                    // state.
                    RaiseAutomationEvent(IsDropDownOpen ? Resource.ScreenReader_ForwardingSelectorMenuOpened : Resource.ScreenReader_ForwardingSelectorMenuClosed);
                    a_args.Handled = true;
                    break;
                    
                // Escape is consumed only when it actually closes the dropdown; while closed it
                // passes on to other handlers.
                case Key.Escape:
                    m_isKeyboardNavigating = false;
                    if (IsDropDownOpen)
                    {
                        IsDropDownOpen = false;
                        // Restore focus to ComboBox
                        RaiseAutomationEvent(Resource.ScreenReader_ForwardingSelectorMenuClosed);
                        a_args.Handled = true;
                    }
                    break;

                // While closed, Down opens the dropdown and is not consumed, so the base ComboBox
                // also handles it. While open, Down sets browsing mode, and on the last item it
                // moves focus to the Additional Devices button.
                case Key.Down:
                    if (IsDropDownOpen)
                    {
                        m_isKeyboardNavigating = true;
                    }
                    if (!IsDropDownOpen)
                    {
                        IsDropDownOpen = true;
                        RaiseAutomationEvent(Resource.ScreenReader_ForwardingSelectorMenuOpened);
                        // Don't handle the event so the popup opens
                    }
                    else
                    {
                        // Check if we're on the last item and should move to Additional Devices button
                        int currentIndex = GetHighlightedItemIndex();
                        // With four items and index 3 highlighted, 3 equals Count - 1 and focus
                        // goes to the button; with nothing highlighted, GetHighlightedItemIndex
                        // returns SelectedIndex and the same test applies to it.
                        if (currentIndex == this.Items.Count - 1)
                        {
                            // We're on the last item, move to Additional Devices button
                            Button addBtn = null;
                            if (m_forwardingPopup?.Child is Grid downPopupGrid)
                            {
                                addBtn = FindVisualChild<Button>(downPopupGrid, "AdditionalDevicesButton");
                            }
                            if (addBtn != null)
                            {
                                // Focus and Keyboard.Focus are both called so the button gets
                                // logical and keyboard focus, which the Enter and Space branches
                                // then test with IsKeyboardFocused.
                                addBtn.Focus();
                                Keyboard.Focus(addBtn);
                                a_args.Handled = true;
                            }
                        }
                        // Otherwise, let the ComboBox handle the arrow key for browsing moves
                    }
                    break;

                case Key.Up:
                    if (IsDropDownOpen)
                    {
                        m_isKeyboardNavigating = true;
                    }
                    // Check if focus is on Additional Devices button
                    Button addDevButton = null;
                    Grid popupGrid2 = m_forwardingPopup?.Child as Grid;
                    if (popupGrid2 != null)
                    {
                        addDevButton = FindVisualChild<Button>(popupGrid2, "AdditionalDevicesButton");
                    }
                    
                    // Up from the Additional Devices button selects and focuses the last item.
                    // While the dropdown is open the flag set above makes SelectionChanged skip
                    // activation for this change.
                    if (addDevButton != null && addDevButton.IsKeyboardFocused)
                    {
                        // Focus was on Additional Devices button, move to the last item
                        if (this.Items.Count > 0)
                        {
                            // Setting SelectedIndex changes the selection itself, not only the
                            // highlight, so the last item becomes SelectedItem.
                            this.SelectedIndex = this.Items.Count - 1;
                            var itemContainer = ItemContainerGenerator.ContainerFromIndex(this.SelectedIndex) as ComboBoxItem;
                            // The key is consumed only if the last item's container exists and
                            // receives focus; otherwise the base ComboBox handles Up.
                            if (itemContainer != null)
                            {
                                itemContainer.Focus();
                                Keyboard.Focus(itemContainer);
                                a_args.Handled = true;
                            }
                        }
                    }
                    else if (!IsDropDownOpen)
                    {
                        IsDropDownOpen = true;
                        RaiseAutomationEvent(Resource.ScreenReader_ForwardingSelectorMenuOpened);
                        // Don't handle the event so the popup opens
                    }
                    // Otherwise let the ComboBox handle up arrow for browsing moves
                    break;

                // Jumps to the first item under the browsing flag, so SelectionChanged does not
                // activate it; a later Enter activates it through the branch in the Return case.
                case Key.Home:
                    if (IsDropDownOpen)
                    {
                        m_isKeyboardNavigating = true;
                        // Move to first item (browsing mode)
                        if (Items.Count > 0)
                        {
                            SelectedIndex = 0;
                            a_args.Handled = true;
                        }
                    }
                    break;

                // Same as Home but for the last item, for example index 3 of four items.
                case Key.End:
                    if (IsDropDownOpen)
                    {
                        m_isKeyboardNavigating = true;
                        // Move to last item (browsing mode)
                        if (Items.Count > 0)
                        {
                            SelectedIndex = Items.Count - 1;
                            a_args.Handled = true;
                        }
                    }
                    break;
                    
                // These keys fall through to the base ComboBox without changing
                // m_isKeyboardNavigating.
                case Key.PageUp:
                case Key.PageDown:
                case Key.Left:
                case Key.Right:
                    // For ComboBox, don't interfere with standard responsive navigation
                    // These keys will work for browsing mode when popup is open
                    // No special handling needed
                    break;
            }
        }

        /// <summary>
        /// Speaks a message by briefly making it the control's name and raising LiveRegionChanged,
        /// but only while some client listens for that event. At Background priority the live
        /// setting returns to Polite and the name to the plain label, not to the "label: selection"
        /// form written by UpdateControlAutomationName.
        /// </summary>
        private void RaiseAutomationEvent(string message)
        {
            // Create an automation event to notify screen readers
            if (AutomationPeer.ListenerExists(AutomationEvents.LiveRegionChanged))
            {
                // CreatePeerForElement returns the element's existing peer or builds one through
                // OnCreateAutomationPeer.
                var peer = UIElementAutomationPeer.CreatePeerForElement(this);
                if (peer != null)
                {
                    // Force update of live region
                    AutomationProperties.SetLiveSetting(this, AutomationLiveSetting.Assertive);
                    AutomationProperties.SetName(this, message);
                    
                    // Raise the automation event  
                    peer.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
                    
                    // Reset to normal after announcement
                    Dispatcher.BeginInvoke(DispatcherPriority.Background, (System.Action)(() =>
                    {
                        AutomationProperties.SetLiveSetting(this, AutomationLiveSetting.Polite);
                        AutomationProperties.SetName(this, Resource.ScreenReader_ForwardingSelector);
                    }));
                }
            }
        }
        
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // Mouse input ends keyboard browsing, so a pick with the mouse activates the forwarding.
            m_isKeyboardNavigating = false;
            // Clearing the flag before the base call means a selection made by this mouse press
            // reaches the activation path in ForwardingSelector_SelectionChanged.
            base.OnPreviewMouseDown(e);
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Supplies the peer type that UI Automation clients see for this control;
            // RaiseAutomationEvent and CreatePeerForElement obtain peers through this override.
            return new ForwardingSelectorAutomationPeer(this);
        }
        
        /// <summary>
        /// Activates the current selection with the same sequence as
        /// ForwardingSelector_SelectionChanged, and is called from the Enter branch, which has
        /// already checked IsActive and CanSetActive. It is async void, so errors are logged,
        /// detailed, and sent to the error display here.
        /// </summary>
        async void ExecuteSelectedForwarding() {
            try {
                // Check if SelectedItem is a tuple with forwarding info
                object selectedObject = this.SelectedItem;
                
                // Try to cast to tuple
                if (selectedObject is Tuple<XPForwarding, string> selectedForwarding) {
                    // Sending ResetActiveForwarding before the delay keeps the same order of
                    // messages and activation as the mouse path.
                    Messenger.Default.Send(selectedForwarding.Item1, ApplicationControllerState.ResetActiveForwarding);
                    await Task.Delay(1100);
                    await selectedForwarding.Item1.SetActiveAsync();
                    
                    // Update Screen Reader information after forwarding change
                    var toggleButton = GetTemplateChild("ToggleButton") as System.Windows.Controls.Primitives.ToggleButton;
                    if (toggleButton != null)
                    {
                        UpdateToggleButtonAutomationName(toggleButton);
                        // Announce the change
                        RaiseAutomationEvent(Resource.ScreenReader_ForwardingSelector + ": " + selectedForwarding.Item2);
                    }
                    
                    DeviceSelector devSelect = Application.Current.MainWindow.FindVisualChild<DeviceSelector>();
                    if (devSelect != null) {
                        devSelect.IsDropDownOpen = false;
                    }
				}
            }
            catch (Exception ex) {
                Log.Control.ERROR("ExecuteSelectedForwarding error: " + ex.Message);
                ex.GetDetailedMessage(Log.Control, "ExecuteSelectedForwarding");
                Messenger.Default.Send<string>(ex.Message, MessengerToken.ShowError);
            }
        }
        
        /// <summary>
        /// Target of OpenAdditionalDevicesCommand. It opens the forwarding configuration dialog
        /// modally for the selected forwarding's device, but only when the device's line allows
        /// changes to both forward features. The messenger delivers the request synchronously, so
        /// the callback has stored the created window by the time Send returns.
        /// </summary>
        void OpenAdditionalDevices() {
            try {
                // Get the selected forwarding
                Tuple<XPForwarding, string> selectedTuple = this.SelectedItem as Tuple<XPForwarding, string>;
                // Without a forwarding tuple selected there is no device to configure.
                if (selectedTuple == null)
                    return;

                IXPDevice device = selectedTuple.Item1.Device;
                if (device == null)
                    return;

                // Only open if the line lets the forwarding be changed (forward features not read-only)
                IATTLine line = device.Line as IATTLine;
                // If either forwarding feature is read-only, or the line is not an IATTLine,
                // nothing opens.
                if (line != null && 
                    !line.FeaturesReadonly.HasFlag(enumFeatures.FEATURE_FORWARD) && 
                    !line.FeaturesReadonly.HasFlag(enumFeatures.FEATURE_MXP_FORWARD)) {
                    W.Window configuration = null;
                    var msg = ViewFactoryCallbackMessage.CreateForwardingConfiguration(a_wnd => configuration = a_wnd);
                    Messenger.Default.Send(msg);
                    // ShowDialog blocks until the dialog closes, so CleanUpViewModel runs only
                    // after the user has finished.
                    configuration.ShowDialog();
                    configuration.CleanUpViewModel();
                }
            }
            catch (Exception ex) {
                // Errors, including those raised while the dialog is shown, are logged in detail
                // and sent to the error display.
                ex.GetDetailedMessage(Log.Control, "OpenAdditionalDevices");
                Messenger.Default.Send<string>(ex.Message, MessengerToken.ShowError);
            }
        }
    }
}
