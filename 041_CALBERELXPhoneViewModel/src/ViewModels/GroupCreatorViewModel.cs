using JetBrains.Annotations;
using System;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.ViewControllerMessages;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Resources = CALBEREL.XPhone.Properties.Resource;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    /// <summary>
    /// Used by GroupCreatorView to create and name a new Group
    /// </summary>
    /// <seealso cref="ViewModel"/>
    /// <seealso cref="IDataErrorInfo"/>
    public sealed class GroupCreatorViewModel : ViewModel, IDataErrorInfo
    {
        /// <summary>
        /// The create command
        /// </summary>
        private ICommand m_createGroupCommand;
        /// <summary>
        /// The new name
        /// </summary>
        private string m_newGroupName;
        /// <summary>
        /// The error message
        /// </summary>
        private string m_errorMessage;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:CALBEREL.XPhone.ViewModel.ViewModels.GroupCreatorViewModel" /> class.
        /// </summary>
        public GroupCreatorViewModel()
        {
            Logger.TRACE("GroupCreatorViewModel constructed");
        }

        /// <summary>
        /// Gets or sets the name of the new group.
        /// </summary>
        /// <value>
        /// The name of the new group.
        /// </value>
        [CanBeNull]
        public string NewGroupName
        {
            get { return m_newGroupName; }
            set
            {
                if (m_newGroupName == value)
                    return;

                m_newGroupName = value;
                RaisePropertyChanged(() => NewGroupName);
            }
        }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        public string ErrorMessage
        {
            get { return m_errorMessage; }
            private set
            {
                if(m_errorMessage == value)
                    return;

                m_errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        /// <summary>
        /// Gets the create group command.
        /// </summary>
        /// <value>
        /// The create group command.
        /// </value>
        public ICommand CreateGroupCommand => m_createGroupCommand ?? (m_createGroupCommand = new RelayCommand<Window>(CreateGroupAsync, a_w => !string.IsNullOrWhiteSpace(NewGroupName)));

        /// <summary>
        /// Creates the group asynchronous.
        /// </summary>
        /// <param name="a_window">The get window.</param>
        private async void CreateGroupAsync([CanBeNull] Window a_window)
        {
            try
            {
                var contacts = MasterViewModel.Instance.Contacts;
                // Without a contact list nothing is created, yet the window still closes below.
                if (contacts?.ContactList != null)
                {
                    //User is not allowed to use well known group names for his/her groups
                    if (!string.IsNullOrWhiteSpace(NewGroupName) && MasterViewModel.Instance.Contacts.ContactList.WellKnownGroupNamesLower.Contains(NewGroupName.ToLower()))
                    {
                        // The dialog callback ignores the result; the message only informs.
                        Messenger.Default.Send(new MessageDialogMessage(Resources.Principal_CannotRenameGroupToWellKnown, Resources.Principal_CreateGroupCaption, System.Windows.MessageBoxButton.OK, (a_result) => {}));
                        // A reserved name closes the creator window after the message instead of
                        // letting the user edit the name.
                        a_window?.Close();
                        return;
                    }

                    // The name is trimmed before the group is created, so leading and trailing
                    // spaces never reach the contact list.
                    await contacts.ContactList.ContactList.AddGroupAsync(NewGroupName?.Trim(), contacts.ContactList.GetAllMergedGroups().Count);
                }

                // Reached after a successful add or when no contact list exists; on an exception
                // the window stays open with the error.
                a_window?.Close();
            }
            catch (Exception ex)
            {
                // The command is async void, so exceptions must be caught here or they would
                // escape to the dispatcher.
                ErrorMessage = ex.GetDetailedMessage(Logger);
            }
        }

        #region Implementation of IDataErrorInfo
        /// <summary>Gets an error message indicating what is wrong with this object.</summary>
        /// <returns>An error message indicating what is wrong with this object.The default is an empty string ("").</returns>
        public string Error => null;

        /// <summary>Gets the error message for the property with the given name.</summary>
        /// <returns>The error message for the property. The default is an empty string ("").</returns>
        /// <param name="a_columnName">The name of the property whose error message to get.</param>
        public string this[string a_columnName]
        {
            get
            {
                switch (a_columnName)
                {
                    case nameof(ErrorMessage):
                        return ErrorMessage;
                    default:
                        return null;
                }
            }
        }
        #endregion
        #region ToString
        /// <summary>Returns a <see cref="System.String" /> that represents this instance.</summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString() => $"GroupCreatorViewModel: NewGroupName={NewGroupName}";
        #endregion
    }
}
