using System;
using CALBEREL.Atlas.TPL;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace CALBEREL.XPhone.ViewModels
{
    /// <summary>
    /// View model of the XPhone instant messaging configuration.
    /// </summary>
    internal sealed class CtrlInstantMessagingViewModel : ViewModelBase
    {
        #region Fields

        private bool m_isDirty;
        private bool m_isInitialized;
        private bool m_isFeatureEnabled;
        private bool m_allowArchiveFinishedChats;
        private bool m_allowArchiveGroupChatsOnly;

        #endregion // Fields


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <c>CtrlInstantMessagingViewModel</c> class.
        /// </summary>
        public CtrlInstantMessagingViewModel()
        {
            // when the control became visible, check to submit pending changes to the server
            Messenger.Default.Register<bool>(this, MessengerToken.Configuration, a_o => SubmitChangeToServerIfNeccessaryAsync(a_o));
        }

        #endregion // Constructors


        #region Properties

        /// <summary>
        /// Gets a boolean value stating if the XPhone Instant Messaging client is enabled. 
        /// </summary>
        public bool IsFeatureEnabled
        {
            get => m_isFeatureEnabled;
            internal set
            {
                // Same values return early, so no change notification is raised.
                if (m_isFeatureEnabled == value)
                {
                    return;
                }

                m_isFeatureEnabled = value;
                RaisePropertyChanged(() => IsFeatureEnabled);
            }
        }

        /// <summary>
        /// Gets or sets a boolean value stating if finished chats should be archived. 
        /// </summary>
        public bool AllowArchiveFinishedChats
        {
            get => m_allowArchiveFinishedChats;
            set
            {
                if (m_allowArchiveFinishedChats == value)
                {
                    return;
                }

                m_allowArchiveFinishedChats = value;
                RaisePropertyChanged(() => AllowArchiveFinishedChats);

                // mark this view model as dirty if initialization is already done and the value has been changed
                if (m_isInitialized == false)
                {
                    return;
                }

                m_isDirty = true;

                // Group-only archiving depends on archiving finished chats: turning it off also
                // clears group-only, which itself marks dirty; turning it on re-notifies so
                // bindings can re-enable it.
                if (value)
                {
                    RaisePropertyChanged(() => AllowArchiveGroupChatsOnly);
                }
                else
                {
                    AllowArchiveGroupChatsOnly = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets a boolean value stating if only group chats should be archived. 
        /// </summary>
        public bool AllowArchiveGroupChatsOnly
        {
            get => m_allowArchiveGroupChatsOnly;
            set
            {
                if (m_allowArchiveGroupChatsOnly == value)
                {
                    return;
                }

                m_allowArchiveGroupChatsOnly = value;
                RaisePropertyChanged(() => AllowArchiveGroupChatsOnly);

                // mark this view model as dirty if initialization is already done and the value has been changed
                if (m_isInitialized)
                {
                    m_isDirty = true;
                }
            }
        }

        #endregion // Properties


        #region Methods

        /// <summary>
        /// Initializes the view model with the current data from the server.
        /// </summary>
        public void Initialize()
        {
            // if view model is already initialized, then do nothing
            if (m_isInitialized)
            {
                return;
            }

            try
            {
                var cmpConfig = XPConfigModel.Instance?.GetComponent<XPComponentConfiguration>();
                if (cmpConfig != null)
                {
                    // get data from the workplace section
                    var workplaceSection = cmpConfig.Workplace;
                    if (workplaceSection != null)
                    {
                        IsFeatureEnabled = workplaceSection.HasFeature(Atlas.License.ATFeature.Chat);
                    }

                    // get data from the instant messaging section
                    var imTemplateSection = cmpConfig.IMTemplate;
                    if (imTemplateSection != null)
                    {
                        // Assigned before the initialized flag is set, so the dependency rule in
                        // the setter does not run and the group-only value is taken as stored.
                        AllowArchiveFinishedChats = imTemplateSection.ArchiveFinishedChats;
                        AllowArchiveGroupChatsOnly = imTemplateSection.ArchiveGroupChatsOnly;
                    }
                }

                XPConfigLog.Main.TRACE("CtrlInstantMessagingViewModel initialized");
                // Set even when the component or sections are missing, so a later Initialize will
                // not retry loading.
                m_isInitialized = true;
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(new Exception(ex.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// Async void from a messenger handler: exceptions must be caught here, since no caller can
        /// observe them.
        /// </summary>
        private async void SubmitChangeToServerIfNeccessaryAsync(bool a_visible)
        {
            try
            {
                // Changes are saved only on a visible signal and only after a user edit.
                if (a_visible && m_isDirty)
                {
                    if (XPConfigModel.Instance.State != XPClientState.OnlineAndRunning && XPConfigModel.Instance.State != XPClientState.ConnectedToServerSyncInProgress)
                    {
                        XPConfigLog.Main.WARNING("Model state is {0} - throwing ServerNotAvailable exception.", new object[] { XPConfigModel.Instance.State });
                        // Thrown to reach the connection catch below, which shows the no-server
                        // message.
                        throw Atlas.Connection.ATConnectionException.ServerNotAvailable();
                    }

                    // try to get component configuration
                    var imTemplateSection = XPConfigModel.Instance
                        .GetComponent<XPComponentConfiguration>()?.
                        IMTemplate.GetSnapshot();

                    //if it is not available, then do nothing
                    if (imTemplateSection != null)
                    {
                        // save changes to server 
                        imTemplateSection.ArchiveFinishedChats = AllowArchiveFinishedChats;
                        // Values are written to a snapshot and committed together, rather than to
                        // the live section.
                        imTemplateSection.ArchiveGroupChatsOnly = AllowArchiveGroupChatsOnly;
                        // The continuation runs on the thread pool, so code after this await may
                        // not be on the UI thread.
                        await imTemplateSection.CommitChangesAsync(true).ContinueWithThreadPool(false);
                    }

                    // view model has no longer changed data
                    m_isDirty = false;
                }

                // Reached also when nothing was saved, so the receiver always gets a reply for a
                // bool signal.
                Messenger.Default.Send(this, MessengerToken.Configuration);
            }
            catch (Atlas.Connection.ATConnectionException ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(new Exception(Properties.Resource.Configuration_NoServerConnection), MessengerToken.Configuration);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                // The inner exception is preferred, so a wrapped server error is shown instead of
                // its wrapper.
                Messenger.Default.Send(ex.InnerException ?? ex, MessengerToken.Configuration);
            }
        }

        /// <summary>
        /// This method is called when the ViewModelBase is cleaned up.
        /// Derived classes should use this method to release
        /// <see langword="unmanaged" /> resources and other cleanup code.
        /// </summary>
        public override void Cleanup()
        {
            // Without unregistering, the messenger would keep submitting changes for this instance
            // after cleanup.
            Messenger.Default.Unregister<bool>(this, MessengerToken.Configuration);
            base.Cleanup();

            XPConfigLog.Main?.TRACE("CtrlInstantMessagingViewModel cleaned up");
        }

        #endregion // Methods
    }
}
