/*
 * Backs a dialog where the user types a new name for a team group. The rename command is enabled
 * only while the name is not blank. When it runs, it puts the name into the given window's Tag and
 * closes that window, so whoever opened the dialog reads the result from Tag. Any failure along
 * the way becomes ErrorMessage, which the IDataErrorInfo indexer also reports for the
 * "ErrorMessage" column. Typing a new name clears that message.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using CALBEREL.XPhone.Model.Extensions;
using GalaSoft.MvvmLight.CommandWpf;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    /// <summary>
    /// Dialog ViewModel to rename team groups
    /// </summary>
    public sealed class GroupRenamerViewModel : ViewModel, IDataErrorInfo
    {
        #region fields

        private ICommand m_renameGroupCommand;

        private string m_groupName;

        private string m_errorMessage;

        #endregion fields

        /// <summary>
        /// initializes a new instance. 
        /// </summary>
        public GroupRenamerViewModel()
        {
            Logger.TRACE(() => "GroupRenamerViewModel constructed");
        }

        /// <summary>
        /// gets the name of the group for binding purpose
        /// </summary>
        public string GroupName
        {
            get { return m_groupName; }
            set
            {
                if (m_groupName == value) return;
                m_groupName = value;
                RaisePropertyChanged(() => GroupName);
                // Any edit to the name clears the previous error, so a message from a failed
                // attempt does not outlive the input that caused it.
                ErrorMessage = null;
            }
        }

        /// <summary>
        /// gets the current error message for binding purpose
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return m_errorMessage;
            }
            private set
            {
                if (m_errorMessage == value) return;
                m_errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        /// <summary>
        /// Rename group command
        /// </summary>
        public ICommand RenameGroupCommand
        {
            get
            {
                // The command is created once on first access. Its can-execute check ignores the
                // window argument and looks only at GroupName, so a name made of whitespace alone
                // keeps the button disabled.
                return m_renameGroupCommand ?? (m_renameGroupCommand = new RelayCommand<Window>(RenameGroup, (a_window) => !string.IsNullOrWhiteSpace(GroupName)));
            }
        }

        private void RenameGroup(Window a_window)
        {
            try
            {
                // Without a window there is no place to return the name, so the command does
                // nothing.
                if (a_window == null) return;

                // Tag is set before Close so that code handling the window's closing already sees
                // the new name.
                a_window.Tag = GroupName;
                a_window.Close();
            }
            catch (System.Exception e)
            {
                ErrorMessage = e.GetDetailedMessage(Logger);
            }
        }
        #region IDataError

        public string Error
        {
            // Null means the object as a whole never reports an error; errors are given per
            // property through the indexer.
            get { return null; }
        }

        public string this[string a_columnName]
        {
            get
            {
                // Only the "ErrorMessage" column can carry an error. Null for every other column
                // tells the binding engine there is nothing to show.
                switch (a_columnName)
                {
                    case "ErrorMessage":
                        return ErrorMessage;
                    default:
                        return null;
                }
            }
        }
        #endregion
    }
}
