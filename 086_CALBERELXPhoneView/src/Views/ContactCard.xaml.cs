/*
 * The code-behind for a WPF contact card window. It links the window to its view model, replaces
 * an earlier card for the same content, closes itself shortly after losing activation when the
 * view model allows, and adds F6 tab navigation and screen-reader announcements. The constructor
 * registers a pin observer and handlers for Loaded, visibility and data-context changes, and the
 * data-context handler subscribes to view-model property changes that drive the tab announcements.
 * Every announcement goes through AnnounceToScreenReader, which briefly swaps the window's
 * automation help text. The Closed handler detaches the handlers and disposes child controls and
 * the observer.
 */
using System;
using System.ServiceModel.Channels;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Input;
using System.Windows.Interop;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Dashboard.Client;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;
using CALBEREL.XPhone.View.Classes;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Automation.Peers;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace CALBEREL.XPhone.View.Views
{
    using ResourceScreenReader = CALBEREL.XPhone.Properties.Resource;

    public partial class ContactCard : XWindow, IArrangeWindow
    {
        #region Events

        /// <summary>
        /// Weak observer that calls OnPinnedChanged when an XPContactCard's IsPinnedProperty
        /// changes. It is cleared, disposed and set to null when the window closes.
        /// </summary>
        private ATPropertyObserver m_propertyObserver;

        #endregion

        #region Properties

        /// <summary>
        /// True only when a ContactCardViewModel with a Model is attached, its voice mail player is
        /// hidden and the card is not pinned. It drives Topmost in OnPinnedChanged and stops
        /// CloseExistingContactCard from replacing an earlier card.
        /// </summary>
        public bool IsAutoClosingAfterDeactivation
        {
            get
            {
                var contactCardViewModel = DataContext as ContactCardViewModel;
                // For example, an unpinned card with the player hidden gives true, while pinning
                // it or showing the player gives false.
                return contactCardViewModel is not null && contactCardViewModel.Model is not null
                    && contactCardViewModel.ShowVoiceMailPlayer is false && contactCardViewModel.Model.IsPinned is false;
            }
        }

        public bool IsExecutedFromTeamPanel { get; set; }
        public Window ReferringWindow { get; set; }

        #endregion

        #region c'tor

        /// <summary>
        /// The accessibility flag is read once here and does not follow later changes. The observer
        /// handler is registered before CompleteRegistration is called. The three events subscribed
        /// here are detached again in ContactCard_OnClosed.
        /// </summary>
        public ContactCard(bool a_isExecutedFromTeampanel)
        {
            InitializeComponent(); 
            IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
            m_propertyObserver = ATPropertyObserver.CreateWeak();
            m_propertyObserver.RegisterHandler<XPContactCard>(XPContactCard.IsPinnedProperty, OnPinnedChanged);
            m_propertyObserver.CompleteRegistration();
            IsExecutedFromTeamPanel = a_isExecutedFromTeampanel;
            
            Loaded += ContactCard_AccessibilityLoaded;
            IsVisibleChanged += ContactCard_IsVisibleChanged;
            DataContextChanged += ContactCard_DataContextChanged;
        }

        /// <summary>
        /// Moves the PropertyChanged subscription from the old view model to the new one, so a
        /// replaced view model no longer triggers announcements from this card. Exceptions are
        /// logged, not rethrown.
        /// </summary>
        private void ContactCard_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (e.OldValue is ContactCardViewModel oldViewModel)
                {
                    oldViewModel.PropertyChanged -= ViewModel_PropertyChanged;
                }

                if (e.NewValue is ContactCardViewModel newViewModel)
                {
                    newViewModel.PropertyChanged += ViewModel_PropertyChanged;
                    // The view model parents its dialogs on the card and searches in the card's dashboard.
                    newViewModel.Window = this;
                    newViewModel.SetDashboardControl(DashboardCtrl);
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        /// <summary>
        /// Maps view-model property names to announcements. A SelectedTab change is always passed
        /// on to AnnounceTabChange, but the ShowTab flags are announced only when they become true,
        /// not when they are cleared.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (sender is not ContactCardViewModel viewModel)
                    return;

                switch (e.PropertyName)
                {
                    case nameof(ContactCardViewModel.SelectedTab):
                        AnnounceTabChange(viewModel.SelectedTab);
                        break;

                    case nameof(ContactCardViewModel.ShowTabVoiceMailPlayer):
                        if (viewModel.ShowTabVoiceMailPlayer)
                            AnnounceToScreenReader(ResourceScreenReader.ScreenReader_ContactCardVoicemailTabActivated);
                        break;

                    case nameof(ContactCardViewModel.ShowTabContact):
                        if (viewModel.ShowTabContact)
                            AnnounceToScreenReader(ResourceScreenReader.ScreenReader_ContactCardContactTabActivated);
                        break;
                        
                    case nameof(ContactCardViewModel.ShowTabDashboard):
                        if (viewModel.ShowTabDashboard)
                            AnnounceToScreenReader(ResourceScreenReader.ScreenReader_ContactCardDashboardTabActivated);
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// This runs once the window handle exists. The earlier card is closed first so that its
        /// width and height are copied before ArrangeWindowManager positions this window.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs a_e)
        {
            base.OnSourceInitialized(a_e);

            CloseExistingContactCard();
            ArrangeWindowManager<ContactCard>.Arrange(this);
        }

        /// <summary>
        /// Returns early when there is no view model, when no other card shows the same ContentId,
        /// or when this card would auto-close itself. So only a card that stays open (pinned or
        /// playing voice mail) replaces the earlier one and inherits its size.
        /// </summary>
        private void CloseExistingContactCard()
        {
            if (DataContext is not ContactCardViewModel contactCardViewModel
                || !TryGetWindowWithContactCard(contactCardViewModel.Model?.ContentId,
                out var existingContactCard)
                || IsAutoClosingAfterDeactivation)
            {
                return;
            }

            Width = existingContactCard.Width;
            Height = existingContactCard.Height;
            existingContactCard.Close();
        }

        /// <summary>
        /// Try-pattern lookup: the out value is null whenever it returns false. A null or empty id
        /// never matches. Weak references whose window has been collected are skipped, and the
        /// first card whose model ContentId equals the id by string equality is returned.
        /// </summary>
        private bool TryGetWindowWithContactCard(string a_contactCardId, out ContactCard a_existingContactCard)
        {
            a_existingContactCard = null;

            if (string.IsNullOrEmpty(a_contactCardId))
            {
                return false;
            }

            foreach (var contactCardWeakRef in ArrangeWindowManager<ContactCard>.Windows)
            {
                if (contactCardWeakRef.TryGetTarget(out var contactCard) == false)
                {
                    continue;
                }

                if (contactCard.DataContext is ContactCardViewModel contactCardViewModel
                    && contactCardViewModel.Model?.ContentId == a_contactCardId)
                {
                    a_existingContactCard = contactCard;
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Eventhandler

        /// <summary>
        /// This is an async void event handler, so CheckForCloseWindow catches and logs its own
        /// exceptions.
        /// </summary>
        private async void ContactCard_OnDeactivated(object a_sender, EventArgs a_args)
        {
            await CheckForCloseWindow();
        }

        /// <summary>
        /// Undoes the subscriptions made in the constructor and the data-context handler, then
        /// releases the view model, the dashboard, the voice mail player and the observer. All
        /// steps share one try block, so an exception logs and skips every remaining cleanup step.
        /// </summary>
        private void ContactCard_OnClosed(object a_sender, EventArgs a_args)
        {
            try
            {
                Loaded -= ContactCard_AccessibilityLoaded;
                IsVisibleChanged -= ContactCard_IsVisibleChanged;
                DataContextChanged -= ContactCard_DataContextChanged;
                if (DataContext is ContactCardViewModel viewModel)
                {
                    viewModel.PropertyChanged -= ViewModel_PropertyChanged;
                }
                CloseButton.Click -= CloseButtonClicked;

                this.CleanUpViewModel();
                ContactDetails?.ClearBinding();
                DashboardCtrl?.Dispose();
                DashboardCtrl = null;
                VoiceMailPlayerControl?.Dispose();
                VoiceMailPlayerControl = null;
                ContactInfo.SmartDispose();
                MediaButtons.SmartDispose();
                m_propertyObserver.ClearSource();
                m_propertyObserver.SmartDispose();
                m_propertyObserver = null;
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        private void CloseButtonClicked(object a_sender, RoutedEventArgs a_args)
        {
            try
            {
                // The close button passes false as the command parameter, while the deactivation
                // path passes the window itself.
                CloseCommand.Execute(false, this);
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        /// <summary>
        /// Keeps Topmost in step with IsAutoClosingAfterDeactivation. Pinning the card clears
        /// Topmost, and unpinning it with the player hidden sets Topmost again.
        /// </summary>
        private void OnPinnedChanged(XPContactCard a_contactCard, PropertyChangedEventArgs a_args)
        {
            try
            {
                Topmost = IsAutoClosingAfterDeactivation;
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        /// <summary>
        /// Closes the card only if, 200 ms after deactivation, the view model's CanClose returns
        /// true and the handle reported by NativeMethods.GetActiveWindow differs from this window's
        /// handle. For example, if the user clicks back into the card within the delay, the handles
        /// match and the card stays open.
        /// </summary>
        private async Task CheckForCloseWindow()
        {
            try
            {
                // Hint: with a delay we catch wrong interactions with MessageBoxes an UAs - we do not want to close our
                //       visible ContactCard if another window is focused
                await Task.Delay(200);

                var currentWindowHandle = new WindowInteropHelper(this).Handle;
                var activeWindowHandle = NativeMethods.GetActiveWindow();
                
                // The view model is checked only after the delay, because it may have been
                // replaced or cleared while waiting.
                if (DataContext is not ContactCardViewModel contactCardViewModel)
                {
                    return;
                }

                if (contactCardViewModel.CanClose() && currentWindowHandle.ToInt64() != activeWindowHandle.ToInt64())
                {
                    CloseCommand.Execute(this, this);
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }
        
        /// <summary>
        /// F6 is handled only while the tab control is visible. Marking it handled keeps the key
        /// from reaching child elements.
        /// </summary>
        private void ContactCard_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.F6 && TabControl != null && TabControl.IsVisible)
                {
                    NavigateToNextTab();
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }
        
        /// <summary>
        /// Reports whether keyboard focus is anywhere inside the tab header selector. A missing
        /// selector or any exception yields false, which callers treat as focus being elsewhere.
        /// </summary>
        private bool IsFocusOnTabHeader()
        {
            try
            {
                var headerSelector = TabControl?.HeaderSelector;
                if (headerSelector == null) return false;
                
                return headerSelector.IsKeyboardFocusWithin;
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// The first F6 press from outside the headers only focuses the current tab; later presses
        /// advance. The search skips containers that are missing, hidden or disabled and wraps
        /// around. For example, with 4 tabs and tab 3 selected it tries 0, then 1, 2 and 3, and
        /// stops once it would try 0 again.
        /// </summary>
        private void NavigateToNextTab()
        {
            try
            {
                var headerSelector = TabControl.HeaderSelector;
                if (headerSelector == null || headerSelector.Items.Count == 0) return;
                
                // SelectedIndex can be -1. FocusTabAtIndex then does nothing, and (-1 + 1) %
                // tabCount starts the search at the first tab.
                int currentIndex = headerSelector.SelectedIndex;
                int tabCount = headerSelector.Items.Count;
                
                if (!IsFocusOnTabHeader())
                {
                    FocusTabAtIndex(headerSelector, currentIndex);
                    return;
                }
                
                int nextIndex = (currentIndex + 1) % tabCount;
                
                var firstTriedIndex = nextIndex;
                do
                {
                    var nextTabItem = headerSelector.ItemContainerGenerator.ContainerFromIndex(nextIndex) as UIElement;
                    if (nextTabItem != null && nextTabItem.Visibility == Visibility.Visible && nextTabItem.IsEnabled)
                    {
                        FocusTabAtIndex(headerSelector, nextIndex);
                        return;
                    }
                    
                    nextIndex = (nextIndex + 1) % tabCount;
                } while (nextIndex != firstTriedIndex);
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }
        
        /// <summary>
        /// Sets the same index on the header selector and on the TabControl to keep them in step,
        /// then focuses the header container if it has been generated. An out-of-range index
        /// changes nothing.
        /// </summary>
        private void FocusTabAtIndex(Selector headerSelector, int index)
        {
            try
            {
                if (index >= 0 && index < headerSelector.Items.Count)
                {
                    headerSelector.SelectedIndex = index;
                    TabControl.SelectedIndex = index;
                    
                    if (headerSelector.ItemContainerGenerator.ContainerFromIndex(index) is UIElement tabItem)
                    {
                        tabItem.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }
        
        /// <summary>
        /// Enter, Space or Down on a tab header moves into the tab's content. Marking the key
        /// handled stops the header from processing it as well.
        /// </summary>
        private void TabControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (IsFocusOnTabHeader() && (e.Key == Key.Return || e.Key == Key.Space || e.Key == Key.Down))
                {
                    MoveFocusToActiveTabContent();
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }
        
        /// <summary>
        /// Chooses a target from the view model's ShowTab flags in a fixed priority: call, fax or
        /// message details, then missed call or voice mail, then contact, then dashboard. Only a
        /// visible element is chosen, so if none qualifies focus stays where it is and nothing is
        /// announced.
        /// </summary>
        private void MoveFocusToActiveTabContent()
        {
            try
            {
                if (DataContext is not ContactCardViewModel viewModel) 
                    return;

                UIElement targetElement = null;
                
                if (viewModel.ShowTabCallDetails || viewModel.ShowTabFaxDetails || viewModel.ShowTabMessageDetails)
                {
                    if (DateText != null && DateText.IsVisible)
                    {
                        targetElement = DateText;
                    }
                }
                else if (viewModel.ShowTabMissedCallDetails || viewModel.ShowTabVoiceMailPlayer)
                {
                    if (VoiceMailPlayerControl != null && VoiceMailPlayerControl.IsVisible)
                    {
                        targetElement = VoiceMailPlayerControl;
                    }
                    else if (DateText != null && DateText.IsVisible)
                    {
                        targetElement = DateText;
                    }
                }
                else if (viewModel.ShowTabContact)
                {
                    // EditButton is looked up by name at run time and must also be focusable.
                    // Otherwise ContactDetails is used.
                    var editButton = FindName("EditButton") as UIElement;
                    if (editButton != null && editButton.IsVisible && editButton.Focusable)
                        targetElement = editButton;
                    else if (ContactDetails != null && ContactDetails.IsVisible)
                        targetElement = ContactDetails;
                }
                else if (viewModel.ShowTabDashboard)
                {
                    if (DashboardCtrl != null && DashboardCtrl.IsVisible)
                    {
                        targetElement = DashboardCtrl;
                    }
                }
                
                if (targetElement != null)
                {
                    // MoveFocus with First tries the first focusable element inside the target. If
                    // focus did not land inside it, the target itself is focused as a fallback.
                    targetElement.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                    if (!targetElement.IsKeyboardFocusWithin)
                    {
                        targetElement.Focus();
                    }
                    // The move is announced only when the target has a non-empty automation name.
                    var targetName = AutomationProperties.GetName(targetElement);
                    if (!string.IsNullOrEmpty(targetName))
                    {
                        var message = string.Format(ResourceScreenReader.ScreenReader_ContactCardFocusMovedTo, targetName);
                        AnnounceToScreenReader(message);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }
        
        /// <summary>
        /// Walks the direct visual children in order and, for each visible one, returns the first
        /// match that FindFirstFocusableChild finds below that child. Returns null when nothing
        /// matches or the parent is null.
        /// </summary>
        private UIElement FindFirstFocusableInContent(DependencyObject parent)
        {
            if (parent == null) return null;
            
            var childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                
                if (child is UIElement element && element.IsVisible)
                {
                    var focusableChild = FindFirstFocusableChild(element);
                    if (focusableChild != null)
                        return focusableChild;
                }
            }
            
            return null;
        }
        
        /// <summary>
        /// Announces the opening (with the contact's display name when a contact is known), then
        /// sets the window's automation name and help text, then schedules the initial focus.
        /// </summary>
        private void ContactCard_AccessibilityLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DataContext is ContactCardViewModel viewModel && viewModel.Model?.Contact != null)
                {
                    // The unknown-contact text is used when the contact exists but its DisplayName
                    // is null.
                    var contactName = viewModel.Model?.Contact?.DisplayName ?? ResourceScreenReader.ScreenReader_ContactCardUnknownContact;
                    var message = string.Format(ResourceScreenReader.ScreenReader_ContactCardOpenedFor, contactName);
                    AnnounceToScreenReader(message);
                }
                else
                {
                    AnnounceToScreenReader(ResourceScreenReader.ScreenReader_ContactCardOpened);
                }
                UpdateWindowAccessibilityProperties();
                SetInitialFocus();
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }
        
        /// <summary>
        /// Deferred to Loaded priority so the visual tree is built before it is searched. The first
        /// element found in depth-first order receives focus.
        /// </summary>
        private void SetInitialFocus()
        {
            try
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
                {
                    var firstFocusable = FindFirstFocusableChild(this);
                    firstFocusable?.Focus();
                }));
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }
        
        /// <summary>
        /// Depth-first pre-order search. The parent itself is never tested, and a child that fails
        /// the checks is still searched, even when it is invisible. For example, for Grid &gt;
        /// Border &gt; Button, the Border fails the checks, its children are searched and the
        /// Button is returned.
        /// </summary>
        private UIElement FindFirstFocusableChild(DependencyObject parent)
        {
            if (parent == null) return null;
            
            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                
                if (child is UIElement element && element.Focusable && 
                    element.IsVisible && element.IsEnabled)
                {
                    return element;
                }
                
                var result = FindFirstFocusableChild(child);
                if (result != null)
                    return result;
            }
            
            return null;
        }
        
        /// <summary>
        /// Announces only the change to visible. IsVisible is checked again together with the
        /// event's new value.
        /// </summary>
        private void ContactCard_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if ((bool)e.NewValue && IsVisible)
                {
                    AnnounceToScreenReader(ResourceScreenReader.ScreenReader_ContactCardNowActive);
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }
        
        /// <summary>
        /// Maps each tab value to its localized name. A value not listed leaves the name empty, so
        /// nothing is announced.
        /// </summary>
        private void AnnounceTabChange(ContactCardTabs selectedTab)
        {
            try
            {
                string tabName = string.Empty;
                
                switch (selectedTab)
                {
                    case ContactCardTabs.Voicemail:
                        tabName = ResourceScreenReader.ContactCard_TabVoicemail;
                        break;

                    case ContactCardTabs.CallDetails:
                        tabName = ResourceScreenReader.ContactCard_TabCallDetails;
                        break;

                    case ContactCardTabs.FaxDetails:
                        tabName = ResourceScreenReader.ContactCard_TabFaxDetails;
                        break;

                    case ContactCardTabs.MessageDetails:
                        tabName = ResourceScreenReader.ContactCard_TabMessage;
                        break;

                    case ContactCardTabs.Contact:
                        tabName = ResourceScreenReader.ContactCard_TabContact;
                        break;

                    case ContactCardTabs.Dashboard:
                        tabName = ResourceScreenReader.ContactCard_TabDashboard;
                        break;
                }

                if (!string.IsNullOrEmpty(tabName))
                {
                    var message = string.Format(ResourceScreenReader.ScreenReader_ContactCardTabChanged, tabName);
                    AnnounceToScreenReader(message);
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }
        
        /// <summary>
        /// Screen readers are notified by setting the window's help text to the message and raising
        /// a HelpText property-changed event on its automation peer. The previous help text is
        /// restored later at Background priority, after pending higher-priority work. A null or
        /// empty message is ignored, and failures during the restore are swallowed.
        /// </summary>
        private void AnnounceToScreenReader(string message)
        {
            string oldHelpText;

            try
            {
                if (string.IsNullOrEmpty(message))
                    return;

                // FromElement returns an existing peer; otherwise CreatePeerForElement builds one
                // through OnCreateAutomationPeer.
                var peer = UIElementAutomationPeer.FromElement(this) ?? UIElementAutomationPeer.CreatePeerForElement(this);
                if (peer != null)
                {
                    oldHelpText = AutomationProperties.GetHelpText(this);
                    AutomationProperties.SetHelpText(this, message);
                    peer.RaisePropertyChangedEvent(AutomationElementIdentifiers.HelpTextProperty, oldHelpText, message);
                        
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            AutomationProperties.SetHelpText(this, oldHelpText);
                        }
                        catch { }
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }
        
        /// <summary>
        /// Gives the window an automation name and help text that include the contact's name, or
        /// generic texts when no contact is available.
        /// </summary>
        private void UpdateWindowAccessibilityProperties()
        {
            try
            {
                if (DataContext is ContactCardViewModel viewModel && viewModel.Model?.Contact != null)
                {
                    // A null DisplayName is replaced by the unknown-contact text before
                    // formatting.
                    var contactName = viewModel.Model.Contact.DisplayName ?? ResourceScreenReader.ScreenReader_ContactCardUnknownContact;
                    var title = string.Format(ResourceScreenReader.ScreenReader_ContactCardTitleFor, contactName);
                    AutomationProperties.SetName(this, title);
                    AutomationProperties.SetHelpText(this, string.Format(ResourceScreenReader.ScreenReader_ContactCardHelpFor, contactName));
                }
                else
                {
                    AutomationProperties.SetName(this, ResourceScreenReader.ScreenReader_ContactCardLabel);
                    AutomationProperties.SetHelpText(this, ResourceScreenReader.ScreenReader_ContactCardMainWindowHelp);
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }
        #endregion
        
        /// <summary>
        /// Supplies the ContactCardAutomationPeer that AnnounceToScreenReader obtains and raises
        /// its events on.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ContactCardAutomationPeer(this);
        }
        
    }
}
