/*
 * Offers a command that creates a new contact for a group from a popup. OpenContactEditor creates
 * a contact card view model, gets its window from a view factory through a messenger callback and
 * shows it as a dialog. On acceptance, it returns the new contact to the IAddContactToGroup target
 * and closes that target. EditorOnEditModeLeft builds the event handler that reports the save
 * result and closes the card. SendSavedWithSuccess formats the success notification from the
 * group's features or name.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using System;
using System.Collections.Generic;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    public sealed class FindContactPopupViewModel : ViewModel
    {
        #region Fields

        /// <summary>
        /// Backing field for OpenContactEditorCommand, filled the first time the property is read
        /// and reused afterwards.
        /// </summary>
        private System.Windows.Input.ICommand m_openContactEditorCommand;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Becomes true as soon as a card is about to be shown; this class never sets it back to
        /// false.
        /// </summary>
        public bool CreateNewContact { get; private set; }

        public CLSGroup Group { get; set; }
    
        public Window Host { get; set; }

        public System.Windows.Input.ICommand OpenContactEditorCommand
        {
            get
            {
                return m_openContactEditorCommand ?? (m_openContactEditorCommand = new RelayCommand<IAddContactToGroup>(OpenContactEditor));
            }
        }

        private void OpenContactEditor(IAddContactToGroup a_addContactToGroup)
        {
            // Without a target to receive the contact there is nothing to do, so the call returns
            // quietly.
            if (a_addContactToGroup == null)
            {
                return;
            }
            try
            {
                var contactCardViewModel = new ContactCardViewModel(MasterViewModel.Instance.Contacts
                    .CreateContactCardModelForNewContact());

                Window contactCardWindow = null;
                // Relies on the receiver calling the callback synchronously; if it does not,
                // contactCardWindow stays null and the resulting exception is caught below.
                Messenger.Default.Send(ViewFactoryCallbackMessage.CreateContactCard(
                    window => { contactCardWindow = window; }, contactCardViewModel, Host));

                contactCardWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                contactCardWindow.Topmost = true;

                EventHandler<CALBEREL.XPhone.Model.XPContactCardContactEditorLeftEventArgs> editorOnEditModeLeft;
                // The lambda defers reading Group until the editor is left, so later changes to
                // the property are reflected in the notification.
                EditorOnEditModeLeft(contactCardWindow, () => Group, out editorOnEditModeLeft);

                // Supplies the current Group under the temporary provider and adapter key, tying
                // the new contact to that group.
                contactCardViewModel.ContactEditor.Editor.ProviderInfo =
                        new Dictionary<Tuple<VDCProvider, IVDCAdapter>, object>
                        {
                            { new Tuple<VDCProvider, IVDCAdapter>(VDCProvider.Temporary, VDCAdapter.Temporary), Group }
                        };
                contactCardViewModel.ContactEditor.Editor.EditModeLeft += editorOnEditModeLeft;

                CreateNewContact = true;
                // ShowDialog returns only once the card closes; a null result is handled as false,
                // meaning cancelled.
                var dialogResult = contactCardWindow.ShowDialog() ?? false;
                if (dialogResult)
                {
                    a_addContactToGroup.Contact = contactCardViewModel.Model.Contact;
                    a_addContactToGroup.Close();
                }

                // Removes the handler after the dialog has closed, so it does not keep the window
                // reachable.
                contactCardViewModel.ContactEditor.Editor.EditModeLeft -= editorOnEditModeLeft;
                contactCardViewModel.SafeDispose();
            }
            catch (Exception ex)
            {
                // Errors are shown to the user through the messenger instead of being rethrown
                // from the command.
                Messenger.Default.Send(ex.GetDetailedMessage(Logger), MessengerToken.ShowError);
            }
        }

        public static void EditorOnEditModeLeft(Window a_contactCardWindow, Func<CLSGroup> a_group,
        out EventHandler<CALBEREL.XPhone.Model.XPContactCardContactEditorLeftEventArgs> a_editorOnEditModeLeft)
        {
            // First reports either the save exception or, when State equals Save exactly, a
            // success notification. It then sets DialogResult true when State has the Save flag
            // and false otherwise, which closes the card.
            a_editorOnEditModeLeft = (a_sender, a_args) =>
            {
                if (a_args.ExceptionWhileSaving != null)
                {
                    Messenger.Default.Send(a_args.ExceptionWhileSaving.GetDetailedMessage(Logger), MessengerToken.ShowError);
                }
                else if (a_args.ExceptionWhileSaving == null && a_args.State == CALBEREL.XPhone.Model.XPContactCardContactEditorLeftEventArgs.ResultState.Save)
                {
                    SendSavedWithSuccess(a_group());
                }
                Action action = () =>
                    a_contactCardWindow.DialogResult = a_args.State.HasFlag(CALBEREL.XPhone.Model.XPContactCardContactEditorLeftEventArgs.ResultState.Save);
                // Runs the DialogResult assignment directly on the UI thread, and otherwise
                // dispatches it synchronously, because the window may only be changed on its own
                // thread.
                if (a_contactCardWindow.Dispatcher.CheckAccess())
                {
                    action.Invoke();
                }
                else
                {
                    a_contactCardWindow.Dispatcher.Invoke(action);
                }
            };
        }

        private static void SendSavedWithSuccess(CLSGroup a_group)
        {
            // Matches Features exactly: the favourites and default groups use fixed display names,
            // and any other value falls back to the group's Name.
            switch (a_group.Features)
            {
                case CLSGroup.Feature.IsFavourites:
                    Messenger.Default.Send(string.Format(Resource.Principal_ContactAddedToGroup, Resource.Principal_Favorites),
                        MessengerToken.NotificationMessage);
                    break;
                case CLSGroup.Feature.IsDefault:
                    Messenger.Default.Send(
                        $"{string.Format(Resource.Principal_ContactAddedToGroup, Resource.Principal_OtherContacts)}",
                        MessengerToken.NotificationMessage);
                    break;
                default:
                    Messenger.Default.Send(string.Format(Resource.Principal_ContactAddedToGroup, a_group.Name),
                        MessengerToken.NotificationMessage);
                    break;
            }
        }

        #endregion Properties
    }
}
