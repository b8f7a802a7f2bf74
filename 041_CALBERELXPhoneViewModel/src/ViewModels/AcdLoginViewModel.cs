/*
 * Drives a dialog that asks for an agent username. The constructor loads the recently used names
 * from client configuration and preselects the first one. The login command adds the entered name
 * to that recent list and commits the configuration on a background task. It then hands the name
 * to the owning window and closes it with a true dialog result. Login failures appear in
 * ErrorMessage, which the IDataErrorInfo indexer exposes for binding validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.XPhone.Model.Extensions;
using GalaSoft.MvvmLight.CommandWpf;
using MasterViewModel = CALBEREL.XPhone.ViewModel.MasterViewModel;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    public sealed class AcdLoginViewModel : ViewModel, IDataErrorInfo
    {
        #region Members

        private string m_acdUsername;
        private string m_title;
        private string m_errorMessage;

        private readonly IReadOnlyList<string> m_lastAcdUsernames;

        private ICommand m_loginCommand;

        #endregion Members

        #region Lifecycle

        public AcdLoginViewModel()
        {
            // In design mode the configuration is never read, so m_lastAcdUsernames stays null and
            // no name is preselected.
            if (IsInDesignMode)
                return;

            this.m_lastAcdUsernames = GetLastUsernames();
            // With an empty list FirstOrDefault yields null, which equals the unset field, so
            // nothing is raised.
            this.AcdUsername = this.m_lastAcdUsernames.FirstOrDefault();

            Logger.TRACE("AcdLoginViewModel constructed");
        }

        #endregion Lifecycle

        #region Properties

        public string Title
        {
            get => this.m_title;
            set
            {
                if (this.m_title == value)
                    return;

                this.m_title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public string AcdUsername
        {
            get => this.m_acdUsername;
            set
            {
                if (this.m_acdUsername == value)
                    return;

                this.m_acdUsername = value;
                RaisePropertyChanged(() => AcdUsername);
            }
        }

        /// <summary>
        /// Writes to the same field as AcdUsername but ignores null, so a null from its binding
        /// keeps the current name; the change is announced under AcdUsername.
        /// </summary>
        public string AcdUsernameItem
        {
            get => this.m_acdUsername;
            set
            {
                if (this.m_acdUsername == value || value == null) 
                    return;

                this.m_acdUsername = value;
                RaisePropertyChanged(() => AcdUsername);
            }
        }

        /// <summary>
        /// The string list is exposed as IReadOnlyList&lt;object&gt; through covariance; it is null
        /// in design mode.
        /// </summary>
        public IReadOnlyList<object> LastAcdUsernames => this.m_lastAcdUsernames;

        public string ErrorMessage
        {
            get => this.m_errorMessage;
            internal set
            {
                if (this.m_errorMessage == value)
                    return;

                this.m_errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        #endregion Properties

        #region Commands

        /// <summary>
        /// The command is created lazily. Its parameter is the dialog window, and CanLogin enables
        /// it only when a window is given and the name is non-empty.
        /// </summary>
        public ICommand LoginCommand => this.m_loginCommand ?? (this.m_loginCommand =
                                            new RelayCommand<Window>(LoginAsync, CanLogin));

        private async void LoginAsync(Window window)
        {
            try
            {
                if (window == null)
                    return;

                // Clears any binding on Tag so that the result tuple assigned below becomes Tag's
                // own value.
                if (BindingOperations.IsDataBound(window, FrameworkElement.TagProperty))
                {
                    BindingOperations.ClearBinding(window, FrameworkElement.TagProperty);
                }

                // A null name is saved and returned as an empty string.
                string acdUserNameString = AcdUsername ?? string.Empty;

                await SaveToAgentUsernameLruAsync(acdUserNameString);

                // The first item carries the username; the second is always null here.
                window.Tag = new Tuple<string, string>(acdUserNameString, null);
                window.DialogResult = true;
                window.Close();
            }
            catch (Exception c)
            {
                // Any exception, including one from the configuration commit, leaves the dialog
                // open and shows its detailed message.
                this.ErrorMessage = c.GetDetailedMessage(Logger);
            }
        }

        private static async Task SaveToAgentUsernameLruAsync(string a_userName)
        {
            CCServerSectionClientData configuration = MasterViewModel.Instance.Configuration.ClientData;

            // Without client configuration nothing is stored and login still completes.
            if (configuration != null)
            {
                // The list is read from the live configuration, extended with the name and
                // assigned to the snapshot, whose commit persists it.
                CCServerSectionClientData clientData = configuration.GetSnapshot();
                var usernameLru = configuration.AgentLru;
                usernameLru.Add(a_userName);
                clientData.AgentLru = usernameLru;

                async Task OperationForLongRunVoid() => await clientData.CommitChangesAsync(true);

                // Runs the commit on the thread pool instead of the UI thread.
                await Task.Run(OperationForLongRunVoid);
            }
        }

        private bool CanLogin(Window window)
        {
            return window != null && !string.IsNullOrEmpty(AcdUsername);
        }

        private static IReadOnlyList<string> GetLastUsernames()
        {
            // Copied once at construction, so names saved during login do not show up in
            // LastAcdUsernames for this instance.
            return MasterViewModel.Instance.Configuration.ClientData.AgentLru.ToList().AsReadOnly();
        }

        #endregion Commands

        #region IDataErrorInfo Members

        public string Error
        {
            get { return null; }
        }

        public string this[string a_columnName]
        {
            get
            {
                // Only ErrorMessage reports an error (its own text), so a binding that validates
                // it displays login failures.
                switch (a_columnName)
                {
                    case nameof(ErrorMessage):
                        return ErrorMessage;
                    default:
                        return null;
                }
            }
        }

        #endregion IDataErrorInfo Members
    }
}
