/*
 * Shows the contact's presence picture on a contact card and lets the user open a picture editor
 * from it by mouse or by Enter or Space, but only when the bound ContactCardViewModel's model
 * allows picture editing. On load it writes screen reader name and help text onto the
 * ContactPresence element from the contact's display name. Opening the editor pins the card, gets
 * a dialog window through an MvvmLight message, and puts the earlier pin state back from a field
 * when that window closes. An editor opened by keyboard is followed by a help text change event on
 * this control so screen readers announce it.
 */
using CALBEREL.Atlas;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;

namespace CALBEREL.XPhone.View.Views
{
    public partial class CtrlContactCardContactInfo : UserControl, IATSmartDisposable
    {
        /// <summary>
        /// Pin state the model had before the picture editor opened; OpenPictureEditor writes it
        /// and the editor window's Closing handler reads it back.
        /// </summary>
        private bool m_contactcardIsPinned;

        public CtrlContactCardContactInfo()
        {
            this.InitializeComponent();

            this.Loaded += CtrlContactCardContactInfo_Loaded;
            this.Unloaded += CtrlContactCardContactInfo_Unloaded;
        }

        private void CtrlContactCardContactInfo_Unloaded(object sender, RoutedEventArgs e)
        {
            // Loaded stays attached, so a control that is loaded again refreshes its automation
            // properties; SmartDispose detaches it.
            Unloaded -= CtrlContactCardContactInfo_Unloaded;
        }

        private void CtrlContactCardContactInfo_Loaded(object sender, RoutedEventArgs e)
        {
            // Exceptions are logged, not rethrown, so a failure while building automation text
            // never breaks loading the control.
            try
            {
                // Set automation properties for screen readers
                UpdateContactAutomationProperties();
            }
            catch (Exception exc)
            {
                MasterViewModel.Instance.Logger.ERROR(exc);
            }
        }

        /// <summary>
        /// Updates automation properties for the contact presence control to provide
        /// meaningful descriptions for screen reader users.
        /// </summary>
        private void UpdateContactAutomationProperties()
        {
            try
            {
                // DataContext is read when Loaded fires; a null or any other type leaves the
                // automation properties untouched.
                var contactCardViewModel = this.DataContext as ContactCardViewModel;
                if (contactCardViewModel != null)
                {
                    // Set automation name based on contact
                    if (contactCardViewModel.Model?.Contact != null)
                    {
                        // A missing DisplayName falls back to the resource text, so the formatted
                        // name is never built from null.
                        var contactName = contactCardViewModel.Model.Contact.DisplayName ?? Resource.ScreenReader_UnknownContact;
                        
                        // Set ContactPresence automation name (AutomationProperties.Name)
                        var presenceAutomationName = string.Format(Resource.ScreenReader_ContactPresenceImageFor, contactName);
                        AutomationProperties.SetName(ContactPresence, presenceAutomationName);
                        
                        // If can edit picture, update the helper text to indicate it's editable
                        if (contactCardViewModel.Model.CanEditPicture)
                        {
                            // Help text is only written when editing is allowed; otherwise
                            // whatever help text ContactPresence already has is kept.
                            var editAutomationName = string.Format(Resource.ScreenReader_ContactPresenceImageEditableFor, contactName);
                            AutomationProperties.SetHelpText(ContactPresence, editAutomationName);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                MasterViewModel.Instance.Logger.ERROR(exc);
            }
        }

        public void SmartDispose()
        {
            try
            {
                this.Loaded -= CtrlContactCardContactInfo_Loaded;
                // Clearing Contact drops the presence element's reference to the contact model;
                // any exception during teardown is swallowed, so disposal always returns.
                this.ContactPresence.Contact = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles keyboard events (Enter or Space) on the ContactPresence control
        /// to open the picture editor.
        /// </summary>
        private void ContactPresence_OnKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Only Enter and Space act; all other keys pass through unhandled.
                if (e.Key == Key.Return || e.Key == Key.Space)
                {
                    var contactCardViewModel = this.DataContext as ContactCardViewModel;
                    if (contactCardViewModel != null && contactCardViewModel?.Model?.CanEditPicture == true)
                    {
                        OpenPictureEditor();
                        // Handled is set only once the editor was opened, so the keys still reach
                        // other handlers when editing is not allowed. Because OpenPictureEditor
                        // shows a modal dialog, the announcement below runs only after that dialog
                        // has closed.
                        e.Handled = true;
                        
                        // Announce action to screen reader via AutomationPeer
                        AnnounceToScreenReader(Resource.ScreenReader_ContactPictureEditorOpened);
                    }
                }
            }
            catch (Exception exc)
            {
                MasterViewModel.Instance.Logger.ERROR(exc);
            }
        }

        /// <summary>
        /// Handles mouse click on the ContactPresence control to open the picture editor.
        /// </summary>
        private void ContactPresence_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var contactCardViewModel = this.DataContext as ContactCardViewModel;
                // Unlike the key handler, this does not mark the event handled and makes no screen
                // reader announcement.
                if (contactCardViewModel != null && contactCardViewModel?.Model?.CanEditPicture == true)
                {
                    OpenPictureEditor();
                }
            }
            catch (Exception exc)
            {
                MasterViewModel.Instance.Logger.ERROR(exc);
            }
        }

        /// <summary>
        /// Opens the picture editor dialog for changing the contact picture.
        /// </summary>
        private void OpenPictureEditor()
        {
            try
            {
                // Checked again here because both input handlers call this; without an editable
                // model the card's pin state is not touched.
                if (!(this.DataContext is ContactCardViewModel vm) || vm?.Model?.CanEditPicture != true)
                    return;

                // The current value is saved before IsPinned is forced to true, so the card stays
                // pinned while the modal editor is open; e.g. an unpinned card is pinned now and
                // set back to false on Closing.
                m_contactcardIsPinned = vm.Model.IsPinned;
                vm.Model.IsPinned = true;

                var window = Window.GetWindow(this);
                Window wnd = null;
                // The window reaches wnd only through the callback, so it is non-null only if a
                // recipient of the message invokes the callback before Send returns.
                Messenger.Default.Send(ViewFactoryCallbackMessage.CreatePictureSnapshotter((a_wnd) => { wnd = a_wnd; }, window, true));

                if (wnd != null)
                {
                    // Without an owner window the editor keeps its default startup location.
                    if (window != null)
                    {
                        wnd.Owner = window;
                        wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    }

                    wnd.Closing += (o, args) =>
                    {
                        vm.Model.IsPinned = m_contactcardIsPinned;
                    };

                    wnd.Topmost = true;
                    // ShowDialog blocks until the editor closes, and the Closing handler above has
                    // restored the pin state by then.
                    wnd.ShowDialog();
                }
            }
            catch (Exception exc)
            {
                MasterViewModel.Instance.Logger.ERROR(exc);
            }
        }

        /// <summary>
        /// Announces a message to screen readers using AutomationPeer notifications.
        /// </summary>
        private void AnnounceToScreenReader(string message)
        {
            try
            {
                // Null or empty messages raise no event and leave the help text unchanged.
                if (string.IsNullOrEmpty(message))
                {
                    return;
                }

                // Get the AutomationPeer for this control
                var peer = System.Windows.Automation.Peers.UIElementAutomationPeer.FromElement(this);
                // FromElement returns a peer only if one already exists, so one is created on
                // demand.
                if (peer == null)
                {
                    peer = System.Windows.Automation.Peers.UIElementAutomationPeer.CreatePeerForElement(this);
                }

                if (peer != null)
                {
                    // Raise a helptext event to notify screen readers
                    var oldHelpText = AutomationProperties.GetHelpText(this);
                    AutomationProperties.SetHelpText(this, message);
                    // The event carries the old and new help text, so UI Automation clients see a
                    // change to this control's help text.
                    peer.RaisePropertyChangedEvent(AutomationElementIdentifiers.HelpTextProperty, oldHelpText, message);
                    
                    // Reset helptext after a brief delay so it doesn't persist
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                        System.Windows.Threading.DispatcherPriority.Background,
                        new Action(() =>
                        {
                            try
                            {
                                // Queued at Background priority, this runs after pending
                                // higher-priority dispatcher work and puts back the previous help
                                // text without raising another automation event; failures are
                                // ignored.
                                AutomationProperties.SetHelpText(this, oldHelpText);
                            }
                            catch
                            {
                            }
                        }));
                }
            }
            catch (Exception exc)
            {
                MasterViewModel.Instance.Logger.ERROR(exc);
            }
        }
    }
}
