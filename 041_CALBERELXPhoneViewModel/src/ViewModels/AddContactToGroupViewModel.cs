/*
 * Lets the user create a new contact inside a group. The command passes an IAddContactToGroup
 * target to OpenContactEditor. That method builds a contact card view model, gets its window back
 * through a messenger callback and shows it modally. If the dialog is accepted, it hands the new
 * contact to the target and closes the target. The static EditorOnEditModeLeft builds the handler
 * that reports how the save went and closes the card by setting DialogResult. SendSavedWithSuccess
 * picks the notification text from the group.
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
    public sealed class AddContactToGroupViewModel : ViewModel
    {
        #region Fields

        /// <summary>
        /// Created on the first read of OpenContactEditorCommand and cached, so every binding gets
        /// the same command instance.
        /// </summary>
        private System.Windows.Input.ICommand m_openContactEditorCommand;

        #endregion Fields

        #region Constructor

        public AddContactToGroupViewModel()
        {
            Logger.TRACE("AddContactToGroupViewModel constructed");
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Set to true just before the card is shown and never reset here, so it stays true even if
        /// that dialog is cancelled.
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
            // A command invoked without a parameter does nothing.
            if (a_addContactToGroup == null)
            {
                return;
            }
            try
            {
                var contactCardViewModel = new ContactCardViewModel(MasterViewModel.Instance.Contacts.CreateContactCardModelForNewContact());

                Window contactCardWindow = null;
                // The view factory receiver must run the callback before Send returns; otherwise
                // contactCardWindow is still null, the next line throws, and the catch block
                // reports the error.
                Messenger.Default.Send(ViewFactoryCallbackMessage.CreateContactCard(
                    window => { contactCardWindow = window; }, contactCardViewModel, Host));

                contactCardWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                contactCardWindow.Topmost = true;

                EventHandler<CALBEREL.XPhone.Model.XPContactCardContactEditorLeftEventArgs> editorOnEditModeLeft;
                // Group is passed as a delegate, so the notification uses whatever Group holds
                // when the editor is left, not its value at this point.
                EditorOnEditModeLeft(contactCardWindow, () => Group, out editorOnEditModeLeft);

                // Maps the temporary provider and adapter pair to the current Group, which is how
                // the editor learns which group the new contact belongs to.
                contactCardViewModel.ContactEditor.Editor.ProviderInfo =
                        new Dictionary<Tuple<VDCProvider, IVDCAdapter>, object>
                        {
                            { new Tuple<VDCProvider, IVDCAdapter>(VDCProvider.Temporary, VDCAdapter.Temporary), Group }
                        };
                contactCardViewModel.ContactEditor.Editor.EditModeLeft += editorOnEditModeLeft;

                CreateNewContact = true;
                // Blocks until the window closes, for example when the handler sets DialogResult;
                // a null result is treated as cancelled.
                var dialogResult = contactCardWindow.ShowDialog() ?? false;
                if (dialogResult)
                {
                    a_addContactToGroup.Contact = contactCardViewModel.Model.Contact;
                    a_addContactToGroup.Close();
                }

                // Detaches the handler once the modal loop has ended, because the handler holds a
                // reference to the card window.
                contactCardViewModel.ContactEditor.Editor.EditModeLeft -= editorOnEditModeLeft;
                contactCardViewModel.SafeDispose();
            }
            catch (Exception ex)
            {
                // Any failure is sent to the error display through the messenger instead of
                // escaping the command.
                Messenger.Default.Send(ex.GetDetailedMessage(Logger), MessengerToken.ShowError);
            }
        }

        public static void EditorOnEditModeLeft(Window a_contactCardWindow, Func<CLSGroup> a_group,
            out EventHandler<CALBEREL.XPhone.Model.XPContactCardContactEditorLeftEventArgs> a_editorOnEditModeLeft)
        {
            // A save exception produces an error message. Otherwise, a State equal to exactly Save
            // produces a success notification. In either case, DialogResult is then set from
            // whether State contains the Save flag, and setting it closes the modal window.
            a_editorOnEditModeLeft = (a_sender, a_args) =>
            {
                if (a_args.ExceptionWhileSaving != null)
                {
                    Messenger.Default.Send(a_args.ExceptionWhileSaving.GetDetailedMessage(Logger), MessengerToken.ShowError);
                }
                else if(a_args.ExceptionWhileSaving == null && a_args.State == CALBEREL.XPhone.Model.XPContactCardContactEditorLeftEventArgs.ResultState.Save)
                {
                    SendSavedWithSuccess(a_group());
                }
                Action action = () =>
                    a_contactCardWindow.DialogResult = a_args.State.HasFlag(CALBEREL.XPhone.Model.XPContactCardContactEditorLeftEventArgs.ResultState.Save);
                // DialogResult must be set on the window's dispatcher thread, and the event may
                // arrive on another thread, so the setter is run synchronously through the
                // dispatcher.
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
            // Compares Features for an exact value: favourites and default groups get fixed
            // display names. Any other value, including a combination of flags, uses the group's
            // own Name in the message.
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
