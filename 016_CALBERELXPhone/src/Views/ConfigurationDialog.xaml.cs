/*
 * A COM-visible WPF dialog that shows a set of configuration pages chosen by a ConfigurationOption
 * flag mask. ShowDialog(option, owner) narrows the caller's mask using the model's components, the
 * workplace and license features, the client template, the softphone device and whether
 * CommanderInstance reports an install. It then parents the window to a native handle, stores the
 * mask in Tag and shows the dialog modally. OnLoaded hands that mask to the view model and
 * subscribes to its property changes, and OnClosing removes that subscription and calls the view
 * model's cancel path. Key handling cycles the category list with F6 and moves into the visible
 * page with Enter or Tab, while screen reader messages go through the ScreenReaderAnnouncer
 * element and its automation peer.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;

using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.License;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModels;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Model;
using System.Runtime.CompilerServices;
using System.Windows.Automation.Peers;
using Unity;
using CALBEREL.XPGraphAPILibrary;
using CALBEREL.XPhone.Commander.Api;
using GalaSoft.MvvmLight.Threading;
using CALBEREL.XPhone.Properties;

namespace CALBEREL.XPhone.Views
{
    // ReSharper disable InconsistentNaming
    /// <summary>
    /// Visual configuration centre implemented as a COM accessible object
    /// </summary>
    [Guid("939EAE7A-5C0A-4A7E-B38A-2A852146CCEA")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("XPhoneConfiguration")]
    [ComVisible(true)]
    public partial class ConfigurationDialog : IConfigurationDialog
    {
        // ReSharper restore InconsistentNaming
        #region 

        private AutomationPeer m_announcerPeer;

        /// <summary>
        /// Actual instance of the configuration dialog window
        /// </summary>
        public ConfigurationDialog(XPhoneClient a_model = null)
        {
            // Publishes the current thread's synchronization context as the UI context for the
            // model services before the model is handed on. The dialog is expected to be
            // constructed on the UI thread so that this context belongs to it.
            ATModelServices.UIDispatcher = SynchronizationContext.Current;
            Model = a_model;
            // Receives the same model as the Model property, which is null when the default
            // parameter is used.
            XPConfigModel.Init(a_model);
                                   
            // Loads the XAML. It must run before any code touches the named elements Categories,
            // OkButton or ScreenReaderAnnouncer.
            InitializeComponent();
            
            // Read once here; InitializeAccessibility later decides from this value whether to
            // apply the enhanced focus style.
            IsEnhancedAccessibility = AccessibilityHelper.IsEnhancedAccessibilityActivated();

            // Lets the MvvmLight DispatcherHelper capture the UI dispatcher so view-model code can
            // marshal work back to this thread.
            DispatcherHelper.Initialize();

            // Subscribed for the dialog's lifetime and removed again in OnClosing.
            PreviewKeyDown += ConfigurationDialog_PreviewKeyDown;
        }

        /// <summary>
        /// Configure which tabs shall be displayed
        /// </summary>
        /// <param name="a_option">Flag enum with control options</param>
        /// <param name="a_owner">window handle of the owning window</param>
        [ComVisible(true)]
        public void ShowDialog(ConfigurationOption a_option, IntPtr a_owner)
        {
            // With no model, none of the component, license, template or device filters apply, and
            // the caller's mask passes through except for the MobileClient check further down.
            if (Model != null)
            {
                // Each filter clears one or more bits with AND NOT, so the mask can only shrink.
                // For example, General|Audio|Hotkey without a telephony component ends as General
                // after this check and the next one.
                if (!Model.HasComponent(XPComponentType.Telephony))
                {
                    a_option = a_option & ~ConfigurationOption.Audio;
                }

                // Hotkey is tied to the same telephony component check as Audio above.
                if (!Model.HasComponent(XPComponentType.Telephony))
                {
                    a_option = a_option & ~ConfigurationOption.Hotkey;
                }

                // evaluate license
                var cfg = Model.GetComponent<XPComponentConfiguration>();
                // A missing configuration component skips the workplace, license, template and
                // device checks together.
                if (cfg != null)
                {
                    // The workplace section is checked first, and the license section below is
                    // checked as well, so a page must pass both to stay in the mask.
                    CCServerSectionWorkplace clientWorkplaceConfiguration = cfg.Workplace;
                    if (clientWorkplaceConfiguration != null)
                    {
                        // if user does not have the license feature of configuring hot keys, do not show the hotkey tab page
                        if (!clientWorkplaceConfiguration.HasFeature(ATFeature.CtiAndTeamPanel))
                        {
                            // The CtiAndTeamPanel feature gates the Hotkey page here and the Fax
                            // page in the next check.
                            a_option = a_option & ~ConfigurationOption.Hotkey;
                        }
                        if (!clientWorkplaceConfiguration.HasFeature(ATFeature.CtiAndTeamPanel))
                        {
                            a_option = a_option & ~ConfigurationOption.Fax;
                        }

                        // SMS page requires the Sms feature in the workplace section.
                        if (!clientWorkplaceConfiguration.HasFeature(ATFeature.Sms))
                        {
                            a_option = a_option & ~ConfigurationOption.Sms;
                        }

                        // Voicemail page requires the VoiceMail feature.
                        if (!clientWorkplaceConfiguration.HasFeature(ATFeature.VoiceMail))
                        {
                            a_option = a_option & ~ConfigurationOption.Voicemail;
                        }

                        // Address book page requires the AppLinkVDirClients feature.
                        if (!clientWorkplaceConfiguration.HasFeature(ATFeature.AppLinkVDirClients))
                        {
                            a_option = a_option & ~ConfigurationOption.AdressBooks;
                        }
                    }

                    // A null license section leaves the mask as the workplace checks left it.
                    CCServerSectionLicense license = cfg.License;
                    if (license != null)
                    {
                        if (!license.HasFeature(ATFeature.CtiAndTeamPanel))
                        {
                            a_option = a_option & ~ConfigurationOption.Hotkey;
                        }

                        if (!license.HasFeature(ATFeature.CtiAndTeamPanel))
                        {
                            a_option = a_option & ~ConfigurationOption.Fax;
                        }

                        if (!license.HasFeature(ATFeature.Sms))
                        {
                            a_option = a_option & ~ConfigurationOption.Sms;
                        }

                        // Chat is only checked against the license section, not against the
                        // workplace section above.
                        if (!license.HasFeature(ATFeature.Chat))
                        {
                            a_option = a_option & ~ConfigurationOption.InstantMessaging;
                        }

                        if (!license.HasFeature(ATFeature.VoiceMail))
                        {
                            a_option = a_option & ~ConfigurationOption.Voicemail;
                        }

                        if (!license.HasFeature(ATFeature.AppLinkVDirClients))
                        {
                            a_option = a_option & ~ConfigurationOption.AdressBooks;
                        }
                    }

                    // evaluate client template
                    CCServerSectionClientTemplate clientTemplate = cfg.ClientTemplate;
                    // Template visibility flags can hide a page even when the license allows it.
                    if (clientTemplate != null)
                    {
                        if (!clientTemplate.SettingPagesGeneralVisible)
                        {
                            // General and Accessibility share one template switch, so hiding the
                            // general pages removes both.
                            a_option = a_option & ~ConfigurationOption.General;
                            a_option = a_option & ~ConfigurationOption.Accessibility;
                        }
                        if (!clientTemplate.SettingPagesPresenceVisible)
                        {
                            a_option = a_option & ~ConfigurationOption.UserPresence;
                        }
                        if (!clientTemplate.SettingPagesLoggingVisible)
                        {
                            a_option = a_option & ~ConfigurationOption.Logging;
                        }
                        if (!clientTemplate.SettingPagesInstantMessagingVisible)
                        {
                            a_option = a_option & ~ConfigurationOption.InstantMessaging;
                        }
                        // The Audio page follows the template's telephony visibility setting.
                        if (!clientTemplate.SettingPagesTelephonyVisible)
                        {
                            a_option = a_option & ~ConfigurationOption.Audio;
                        }
                        if (!clientTemplate.SettingPagesHotkeyVisible)
                        {
                            a_option = a_option & ~ConfigurationOption.Hotkey;
                        }
                        if (!clientTemplate.SettingPagesSmsVisible)
                        {
                            a_option = a_option & ~ConfigurationOption.Sms;
                        }
                        if (!clientTemplate.SettingPagesFaxVisible)
                        {
                            a_option = a_option & ~ConfigurationOption.Fax;
                        }
                        if (!clientTemplate.SettingPagesVoicemailVisible)
                        {
                            a_option = a_option & ~ConfigurationOption.Voicemail;
                        }
                        if (!clientTemplate.SettingPagesAddressbooksVisible)
                        {
                            a_option = a_option & ~ConfigurationOption.AdressBooks;
                        }
                    }

                    // A null device configuration leaves DeviceManager as it is; a device without
                    // a softphone removes it.
                    XPDeviceConfiguration device = cfg.Device;
                    if (device != null)
                    {
                        if (!device.HasSoftphoneDevice)
                        {
                            a_option = a_option & ~ConfigurationOption.DeviceManager;
                        }
                    }
                }
            }

            // check existence of commander client and hide menu item if 
            // commander is not installed
            if (!CommanderInstance.Instance.IsInstalled)
            {
                // This check runs whether or not a model is present.
                a_option = a_option & ~ConfigurationOption.MobileClient;
            }

            // IntPtr.Zero means the caller gave no owner, and the dialog is shown without one.
            if (a_owner != IntPtr.Zero)
            {
                // HwndSource.FromHwnd returns null when the handle does not belong to a WPF
                // HwndSource in this process. If the root visual is not a Window, Owner is set to
                // null.
                var source = HwndSource.FromHwnd(a_owner);
                if(source != null)
                {
                    Owner = source.RootVisual as Window;
                }
            }

            // Tag must be set before the modal call, because OnLoaded runs during ShowDialog and
            // casts Tag back to ConfigurationOption.
            Tag = a_option;
            // This is the parameterless Window.ShowDialog; it blocks until the dialog closes.
            ShowDialog();
        }

        /// <summary>
        /// Gets/sets the XPhone model
        /// </summary>
        [ComVisible(true)]
        public XPhoneClient Model { get; set; }
        
        /// <summary>
        /// Gets/sets the logger for the XPhone application.
        /// </summary>
        [ComVisible(true)]
        public IATLog Logger { get; set; }

        /// <summary>
        /// Gets/sets the dependency injection container for the XPhone application.
        /// </summary>
        [ComVisible(true)]
        [Obsolete("New model does not use this property anymore (still used by Outlook addin)")]
        public IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// Is called when the dialog is loaded.
        /// </summary>
        private void OnLoaded(object a_sender, RoutedEventArgs a_e)
        {
            // If the DataContext is not a ConfigurationDialogViewModel, page initialization and
            // error announcements are both skipped.
            ConfigurationDialogViewModel viewModel = DataContext as ConfigurationDialogViewModel;
            if (viewModel != null)
            {
                // Tag must hold a ConfigurationOption, as stored by ShowDialog(option, owner); the
                // view model builds its pages from this mask.
                viewModel.Initialize((ConfigurationOption)Tag);
                // Unsubscribed in OnClosing so the view model keeps no reference to the closed
                // window.
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
            
            // Initialize automation peer for announcer
            if (ScreenReaderAnnouncer != null)
            {
                // The peer is created once and reused by AnnounceToScreenReader. If
                // ScreenReaderAnnouncer is missing, the peer stays null and announcements return
                // early anyway.
                m_announcerPeer = UIElementAutomationPeer.CreatePeerForElement(ScreenReaderAnnouncer);
            }
            
            // Runs after the peer is created so that the queued opening announcement can raise its
            // live region event.
            InitializeAccessibility();
        }

        /// <summary>
        /// Initializes screen reader accessibility features for the dialog.
        /// </summary>
        private void InitializeAccessibility()
        {
            // Apply enhanced accessibility style if enabled
            if (IsEnhancedAccessibility)
            {
                // Applies the enhanced focus style to the child elements of this dialog.
                AccessibilityHelper.ApplyEnhancedFocusVisualStyleToChildren(this);
            }
            
            // Announce dialog opening
            AccessibilityHelper.NotifyDialogOpened(this);
            
            // Set initial focus to categories list or an OK button, ensuring screen readers announce focused item
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(() =>
            {
                // The work is queued at Input priority, so it runs after the pending loaded and
                // render work and the list item containers exist. The message is built as "<opened
                // text>. <page name>. <help text>", and the help part is left out when it is null
                // or empty.
                string announcement = Resource.ScreenReader_ConfigurationDialogOpened;

                // Focus goes to the selected category when the list is visible and has items;
                // otherwise it falls back to the OK button.
                if (Categories != null && Categories.Visibility == Visibility.Visible && Categories.Items.Count > 0)
                {
                    FocusSelectedCategoryItem();
                    if (Categories.SelectedItem is ConfigurationOption option)
                    {
                        // An unmapped option gives the enum's own name here and null help text, so
                        // only the name is appended.
                        string viewName = GetViewLocalizedName(option);
                        string viewHelpText = GetViewHelpText(option);
                        announcement += ". " + viewName;
                        if (!string.IsNullOrEmpty(viewHelpText))
                        {
                            announcement += ". " + viewHelpText;
                        }
                    }
                }
                else
                {
                    // The null-conditional operator covers a template without an OK button.
                    OkButton?.Focus();
                }

                // Announce via screen reader helper if available
                AnnounceToScreenReader(announcement);
            }));
        }

        /// <summary>
        /// Is called when the dialog is about to close.
        /// </summary>
        private void OnClosing(object a_sender, CancelEventArgs a_e)
        {
            // Unhooking before the view model cancels means no key handling or live region event
            // targets a window that is closing.
            PreviewKeyDown -= ConfigurationDialog_PreviewKeyDown;
            m_announcerPeer = null;
            ConfigurationDialogViewModel viewModel = DataContext as ConfigurationDialogViewModel;
            if (viewModel != null)
            {
                viewModel.PropertyChanged -= ViewModel_PropertyChanged;
                // Runs on each close, whatever triggered it, and passes null as the command
                // parameter.
                viewModel.CancelChangesAndCloseWindow(null);
            }
        }

        /// <summary>
        /// Announce validation error when it becomes available
        /// </summary>
        private void ViewModel_PropertyChanged(object a_sender, PropertyChangedEventArgs a_e)
        {
            // Only ErrorMessage changes are of interest; every other property change returns at
            // once.
            if (a_e.PropertyName != nameof(ConfigurationDialogViewModel.ErrorMessage))
            {
                return;
            }
            ConfigurationDialogViewModel viewModel = a_sender as ConfigurationDialogViewModel;
            if (viewModel == null)
            {
                return;
            }
            // Clearing the error to null or empty announces nothing, so only new error text is
            // spoken.
            if (!string.IsNullOrEmpty(viewModel.ErrorMessage))
            {
                AnnounceToScreenReader(viewModel.ErrorMessage);
            }
        }

        /// <summary>
        /// Gets the friendly name for a configuration option.
        /// </summary>
        private static string GetViewLocalizedName(ConfigurationOption a_option)
        {
            // Maps each page flag to its localized screen reader name; a value not listed falls
            // back to the enum's own name.
            switch (a_option)
            {
                case ConfigurationOption.General:
                    return Resource.ScreenReader_GeneralConfigurationControl;
                case ConfigurationOption.UserPresence:
                    return Resource.ScreenReader_PresenceProfilesConfigurationControl;
                case ConfigurationOption.DeviceManager:
                    return Resource.ScreenReader_DeviceManagerConfigurationControl;
                case ConfigurationOption.Audio:
                    return Resource.ScreenReader_AudioConfigurationControl;
                case ConfigurationOption.Notifications:
                    return Resource.ScreenReader_NotificationsConfigurationControl;
                case ConfigurationOption.Fax:
                    return Resource.ScreenReader_FaxConfigurationControl;
                case ConfigurationOption.Sms:
                    return Resource.ScreenReader_SmsConfigurationControl;
                case ConfigurationOption.Voicemail:
                    return Resource.ScreenReader_VoicemailConfigurationControl;
                case ConfigurationOption.AdressBooks:
                    return Resource.ScreenReader_AddressBooksConfigurationControl;
                case ConfigurationOption.InstantMessaging:
                    return Resource.ScreenReader_InstantMessagingConfigurationControl;
                case ConfigurationOption.Hotkey:
                    return Resource.ScreenReader_HotkeyConfigurationControl;
                case ConfigurationOption.Logging:
                    return Resource.ScreenReader_LoggingConfigurationControl;
                case ConfigurationOption.Accessibility:
                    return Resource.ScreenReader_AccessiblityConfigurationControl;
                case ConfigurationOption.MobileClient:
                    return Resource.ScreenReader_MobileClientConfigurationControl;
                case ConfigurationOption.Info:
                    return Resource.ScreenReader_InfoConfigurationControl;
                default:
                    return a_option.ToString();
            }
        }

        /// <summary>
        /// Gets the screen reader help text for a configuration option.
        /// </summary>
        private static string GetViewHelpText(ConfigurationOption a_option)
        {
            // Returns null for values not listed, and InitializeAccessibility then leaves out the
            // help part.
            switch (a_option)
            {
                case ConfigurationOption.General:
                    return Resource.ScreenReader_GeneralConfigurationControlHelp;
                case ConfigurationOption.UserPresence:
                    return Resource.ScreenReader_PresenceProfilesConfigurationControlHelp;
                case ConfigurationOption.DeviceManager:
                    return Resource.ScreenReader_DeviceManagerConfigurationControlHelp;
                case ConfigurationOption.Audio:
                    return Resource.ScreenReader_AudioConfigurationControlHelp;
                case ConfigurationOption.Notifications:
                    return Resource.ScreenReader_NotificationsConfigurationControlHelp;
                case ConfigurationOption.Fax:
                    return Resource.ScreenReader_FaxConfigurationControlHelp;
                case ConfigurationOption.Sms:
                    return Resource.ScreenReader_SmsConfigurationControlHelp;
                case ConfigurationOption.Voicemail:
                    return Resource.ScreenReader_VoicemailConfigurationControlHelp;
                case ConfigurationOption.AdressBooks:
                    return Resource.ScreenReader_AddressBooksConfigurationControlHelp;
                case ConfigurationOption.InstantMessaging:
                    return Resource.ScreenReader_InstantMessagingConfigurationControlHelp;
                case ConfigurationOption.Hotkey:
                    return Resource.ScreenReader_HotkeyConfigurationControlHelp;
                case ConfigurationOption.Logging:
                    return Resource.ScreenReader_LoggingConfigurationControlHelp;
                case ConfigurationOption.Accessibility:
                    return Resource.ScreenReader_AccessiblityConfigurationControlHelp;
                case ConfigurationOption.MobileClient:
                    return Resource.ScreenReader_MobileClientConfigurationControlHelp;
                case ConfigurationOption.Info:
                    return Resource.ScreenReader_InfoConfigurationControlHelp;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Forces immediate screen reader announcement via AutomationPeer
        /// </summary>
        private async void AnnounceToScreenReader(string a_message)
        {
            // Null, empty or whitespace messages are dropped, as are all messages when the
            // announcer element is missing.
            if (string.IsNullOrWhiteSpace(a_message) || ScreenReaderAnnouncer == null) return;

            // The method is async void, so the catch keeps an exception from reaching the
            // dispatcher unhandled.
            try
            {
                // Clear and set new text to trigger LiveRegionChanged event
                ScreenReaderAnnouncer.Text = string.Empty;
                // Clearing the text and waiting 150 ms makes the next assignment a real change, so
                // repeating the same error still triggers an update. The continuation resumes on
                // the captured UI context. If two calls overlap within the delay, the message set
                // last is the one that remains.
                await Task.Delay(150);
                ScreenReaderAnnouncer.Text = a_message;

                // Force LiveRegionChanged event on the AutomationPeer
                m_announcerPeer?.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
            }
            catch
            {
                // Ignore errors
            }
        }

        /// <summary>
        /// Handles keyboard navigation shortcuts for the category list.
        /// </summary>
        private void ConfigurationDialog_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F6 cycles only within the left category list (do not change halves)
            if (e.Key == Key.F6 && Categories != null && Categories.Items.Count > 0)
            {
                // F6 inside an XTextBox is left to that control and not handled as category
                // navigation.
                if (Keyboard.FocusedElement is XTextBox)
                {
                    // Let the textbox handle F6 itself
                    return;
                }
                int nextIndex;
                // The modifier test is an exact equality, so only Shift alone selects the backward
                // path and any other combination moves forward. With 5 items, Shift+F6 from index
                // 0 gives -1 and wraps to 4, while F6 from index 4 gives 5 % 5 = 0. With no
                // selection (-1), F6 selects 0 and Shift+F6 wraps to the last item.
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    // Shift+F6: move to previous item, wrap around
                    nextIndex = Categories.SelectedIndex - 1;
                    if (nextIndex < 0)
                    {
                        nextIndex = Categories.Items.Count - 1;
                    }
                }
                else
                {
                    // F6: move to next item, wrap around
                    nextIndex = (Categories.SelectedIndex + 1) % Categories.Items.Count;
                }
                // Changing SelectedIndex switches the displayed page, and focusing the item then
                // lets the screen reader read the new selection.
                Categories.SelectedIndex = nextIndex;
                FocusSelectedCategoryItem();
                // Marked handled so the key does not reach other handlers.
                e.Handled = true;
                return;
            }

            // Navigate to content area if enter/TAB is pressed in category list (if focused)
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                // This applies only when focus is on a list box item whose DataContext is one of
                // the category entries. Enter or Tab anywhere else keeps its normal behaviour.
                if (Keyboard.FocusedElement is ListBoxItem listBoxItem && Categories != null && Categories.Items.Contains(listBoxItem.DataContext))
                {
                    // Moves focus into the page that belongs to the selected category.
                    FocusContentArea();
                    e.Handled = true;
                    return;
                }
            }

            // Announce dialog closing
            if (e.Key == Key.Escape)
            {
                // Escape is not marked handled, so the dialog's normal Escape handling still runs
                // after the announcement starts.
                AnnounceToScreenReader(Resource.ScreenReader_ConfigurationDialogClosing);
            }
        }

        /// <summary>
        /// Focuses the selected category item to assure screen reader announcement.
        /// </summary>
        private void FocusSelectedCategoryItem()
        {
            // With no list or no selection there is nothing to focus.
            if (Categories == null || Categories.SelectedIndex < 0) return;
            // Forces a layout pass so the item container for the selected index is generated
            // before it is looked up.
            Categories.UpdateLayout();
            // ContainerFromIndex can still return null when no container exists, and focus then
            // falls back to the list itself.
            if (Categories.ItemContainerGenerator.ContainerFromIndex(Categories.SelectedIndex) is ListBoxItem selectedContainer)
            {
                // Both the element focus and the keyboard focus are set on the container.
                selectedContainer.Focus();
                Keyboard.Focus(selectedContainer);
            }
            else
            {
                Categories.Focus();
            }
        }

        /// <summary>
        /// Focuses the currently visible configuration control in the right half.
        /// </summary>
        private void FocusContentArea()
        {
            FrameworkElement targetElement = null;
            // Without a ConfigurationOption selection no page is searched for, and focus falls
            // back to the OK button.
            if (Categories?.SelectedItem is ConfigurationOption)
            {
                targetElement = FindVisibleContentControl();
            }

            if (targetElement != null)
            {
                // Moves focus to the first focusable element inside the page.
                targetElement.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            }
            else
            {
                // Used when no visible page control was found, so keyboard focus still lands on a
                // known control.
                OkButton?.Focus();
            }
        }

        /// <summary>
        /// Finds the currently visible configuration control in the right half.
        /// </summary>
        private FrameworkElement FindVisibleContentControl()
        {
            // The search uses one type per configuration page, in the same order as the switch
            // cases above.
            var controlTypes = new[]
            {
                typeof(CtrlGeneral), typeof(CtrlPresenceProfiles), typeof(CtrlDeviceManager), typeof(CtrlAudio),
                typeof(CtrlNotifications), typeof(CtrlFax), typeof(CtrlSms), typeof(CtrlVoicemail),
                typeof(CtrlAdressbooks), typeof(CtrlInstantMessaging), typeof(CtrlHotkey), typeof(CtrlLogging),
                typeof(CtrlAccessibility), typeof(CtrlMobileClient), typeof(CtrlInfo)
            };
            // The search starts at the window, so the first visible match in depth-first visual
            // tree order is returned.
            return FindVisibleControlOfTypes(this, controlTypes);
        }

        /// <summary>
        /// Recursively finds a visible control of one of the specified types within the parent element.
        /// </summary>
        private static FrameworkElement FindVisibleControlOfTypes(DependencyObject parent, Type[] types)
        {
            // Stops the recursion for a null parent.
            if (parent == null)
            {
                return null;
            }

            // Counts the direct visual children; the loop then visits each one in order.
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is FrameworkElement element)
                {
                    foreach (Type type in types)
                    {
                        // A child matches when it is one of the page types and its own Visibility
                        // is Visible; the visibility of its ancestors is not checked.
                        if (type.IsInstanceOfType(element) && element.Visibility == Visibility.Visible)
                        {
                            return element;
                        }
                    }
                }

                // The search recurses into every child, including page controls that are not
                // visible, and the first result found ends the search.
                FrameworkElement result = FindVisibleControlOfTypes(child, types);
                if (result != null)
                {
                    return result;
                }
            }

            // Null means no visible page control exists under this parent.
            return null;
        }

        #endregion
    }
}
