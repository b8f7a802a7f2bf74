using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel.Classes;
using GalaSoft.MvvmLight.Command;
using CALBEREL.Atlas.Log;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    /// <summary>
    /// MeetingToast ViewModel.
    /// </summary>
    /// <remarks>
    /// This view model contains the data reference from <see cref="XPCToast"/> and the commands of the <see cref="XPCommandToolbar{T}"/> with toolbarId
    /// <see cref="XPCommandToolbarId.MeetingToast"/> under one top level view model.
    /// </remarks>
    
    public sealed class MeetingToastViewModel : ViewModel
    {
        #region Private Properties
        /// <summary>
        /// All setters below ignore new values once Cleanup has set m_isDisposed, so late callbacks
        /// cannot revive a cleaned up instance.
        /// </summary>
        private IToastView m_toastView;
        private XPCToast m_toast;
        private IReadOnlyList<XPCommand> m_mediaToolbarCommands;
        private ICommand m_closeToasterCommand;
        private string m_organizer;
        private bool m_isDisposed;
        #endregion Private Properties

        #region Public Properties

        /// <summary>
        /// Gets the toast model for binding purposes.
        /// </summary>
        public XPCToast Toast
        {
            get { return m_toast; }
            private set
            {
                // Deny changing properties after the ViewModel was disposed.
                if (Equals(m_toast, value) || m_isDisposed) return;

                m_toast = value;
                RaisePropertyChanged(() => Toast);
            }
        }

        /// <summary>
        /// Gets the organizer for binding purposes.
        /// </summary>
        public string Organizer
        {
            get { return m_organizer; }
            private set
            {
                // Deny changing properties after the ViewModel was disposed.
                if (Equals(m_organizer, value) || m_isDisposed) return;

                m_organizer = value;
                RaisePropertyChanged(() => Organizer);
            }
        } 

        /// <summary>
        /// Gets a list of commands of the <see cref="XPCommandToolbar"/> with toolbarId <see cref="XPCommandToolbarId.MeetingToast"/> for binding purposes.
        /// </summary>
        public IReadOnlyList<XPCommand> MediaToolbarCommands
        {
            get { return m_mediaToolbarCommands; }
            private set
            {
                // Deny changing properties after the ViewModel was disposed.
                if (Equals(m_mediaToolbarCommands, value) || m_isDisposed) return;

                m_mediaToolbarCommands = value;
                RaisePropertyChanged(() => MediaToolbarCommands);
            }
        }

        /// <summary>
        /// Gets the command to close the meetingtoast from the top level ViewModel. 
        /// </summary>
        public ICommand CloseToasterCommand
        {
            get { return m_closeToasterCommand ?? (m_closeToasterCommand = new RelayCommand(CloseToasterAsync)); }
        }

        #endregion Public Properties

        #region Constructors
        /// <summary>
        /// Parameterless so the WPF designer can create it; InitializeViewModel must be called
        /// before the toast or commands are usable.
        /// </summary>
        public MeetingToastViewModel() { /* For Wpf Designer */ }
        #endregion Constructors

        #region Init Methods

        /// <summary>
        /// Initializes the ViewModel and the toolbar.
        /// </summary>
        /// <param name="a_toastView">The generic toast view.</param>
        /// <param name="a_toast">A meeting from servicelayer which needs to fit into the entityfamily of <see cref="XPCToast"/>.</param>
        public void InitializeViewModel(IToastView a_toastView, XPCToast a_toast)
        {
            // A failure here is only logged, so the toast can show with partial data, such as no
            // commands.
            try
            {
                //Set passed data
                m_toastView = a_toastView;
                Toast = a_toast;
                // The first member flagged as organizer is shown; with none, Organizer stays null.
                var organizer = a_toast.Conversation.Members.FirstOrDefault(a_m => a_m.Flags.HasFlag(XPCMemberFlags.Organizer));
                Organizer = organizer?.Contact.DisplayName;

                //Initialize all related toolbars
                InitializeToolbar();
            }
            catch (System.Exception e)
            {
                Logger.ERROR(e);
            }
        }

        private void InitializeToolbar()
        {
            //Initialize media commands
            var toolbarMainMedia = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<XPCToast>(XPCommandToolbarId.MeetingToast, null, null, Toolbar_AfterExecute);
            toolbarMainMedia.GetCommands(Toast, true);
            MediaToolbarCommands = toolbarMainMedia.Collection;
        }
        #endregion Init Methods

        private void Toolbar_AfterExecute(XPCommandToolbar a_toolbar, XPCommand a_command)
        {
            CloseToasterAsync();
        }

        /// <summary>
        /// Async void because it serves as a command and callback target; every exception is caught
        /// here since none could reach a caller.
        /// </summary>
        private async void CloseToasterAsync()
        {
            try
            {
                if (Toast != null)
                    await Toast.CloseAsync();
            }
            catch(System.Exception ex)
            {
                Logger.ERROR(ex);
            }
            finally
            {
                // The view is closed in finally so the toast disappears even when closing the
                // model fails or Toast is null.
                m_toastView?.Close();
            }
        }

        public override void Cleanup()
        {
            Logger.TRACE("ConversationToasterViewModel is cleaning up for {0} | StackTrace: {1}", new object[] { Toast?.Conversation, ATLogHelper.GetStackTraceSafe() });
            // Toast is cleared before m_isDisposed is set, because the guarded setters would
            // ignore the null afterwards.
            Toast = null;
            m_toastView = null;
            // The toolbar commands are disposed before the reference is dropped; clearing the list
            // first would leave nothing to dispose.
            ToolbarHelper.Dispose(MediaToolbarCommands);
            MediaToolbarCommands = null;
            m_closeToasterCommand = null;
            m_isDisposed = true;
            base.Cleanup();
        }
    }
}
