/*
 * Shows or hides a connection-status indicator and exposes the user name taken from the client
 * connection's state object. Initialize resolves that object from the connector's Unity container,
 * subscribes to its state changes and reads its current state and user name. Each later change
 * goes through RefreshState until a Connected or NotConnected state hides the indicator and
 * detaches the handler. Initialize, RefreshState and Cleanup share one lock around the state
 * object and its subscription.
 */
using System;
using CALBEREL.Atlas.Connection;
using GalaSoft.MvvmLight;
using Unity;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    public sealed class CtrlConnectionInfoViewModel : ViewModel
    {

        #region Fields

        /// <summary>
        /// Stays null if the lookup returns null or throws, and every later use checks for that.
        /// </summary>
        private IATClientConnectionStateInfo m_stateInfo;
        private bool m_showConnectionInfo;
        private string m_ucUsername;
        private readonly object m_syncRefreshState = new object();

        #endregion

        #region ctor

        public CtrlConnectionInfoViewModel()
        {
            // In design mode the lookup is skipped, so both properties keep their defaults (false
            // and null).
            if (IsInDesignModeStatic) { return; }

            Initialize();
        }

        #endregion

        #region public Properties

        public bool ShowConnectionInfo
        {
            get { return m_showConnectionInfo; }
            private set
            {
                if (m_showConnectionInfo == value) { return; }

                m_showConnectionInfo = value;
                RaisePropertyChanged(() => ShowConnectionInfo);
            }
        }

        public string UcUsername
        {
            get { return m_ucUsername; }
            set
            {
                if (m_ucUsername == value) { return; }

                m_ucUsername = value;
                RaisePropertyChanged(() => UcUsername);
            }
        }

        #endregion

        #region Methods

        private void Initialize()
        {
            try
            {
                // The handler is attached before the current state is read, so a change raised
                // between the two steps still reaches RefreshState once the lock is released.
                lock (m_syncRefreshState)
                {
                    m_stateInfo = MasterViewModel.Instance.ClientConnector.Unity.Resolve<IATClientConnectionStateInfo>();

                    if (m_stateInfo != null)
                    {
                        m_stateInfo.ConnectionStateChanged += ConnectionStateInfoOnConnectionStateChanged;

                        // Any state other than the two settled ones, e.g. ConnectionPending at
                        // construction, shows the indicator; Connected or NotConnected leave it at
                        // false.
                        if (m_stateInfo.ConnectionState != ATConnectionState.Connected && m_stateInfo.ConnectionState != ATConnectionState.NotConnected)
                        {
                            ShowConnectionInfo = true;
                        }

                        UcUsername = m_stateInfo.UserInfo.UcUsername;
                    }
                    else
                    {
                        ShowConnectionInfo = false;
                    }
                }
            }
            catch (Exception)
            {
                // A failed lookup or a throwing member hides the indicator instead of failing the
                // constructor.
                ShowConnectionInfo = false;
            }
        }

        #endregion

        #region Events

        private void ConnectionStateInfoOnConnectionStateChanged(object a_sender, ATConnectionStateChangedEventArgs a_args)
        {
            RefreshState(a_args.State);
        }

        /// <summary>
        /// Only ConnectionPending shows the indicator; Connected or NotConnected hide it and
        /// unsubscribe, so later states are no longer seen; any other state leaves the value
        /// unchanged.
        /// </summary>
        private void RefreshState(ATConnectionState a_state)
        {
            lock (m_syncRefreshState)
            {
                switch (a_state)
                {
                    case ATConnectionState.Connected:
                    case ATConnectionState.NotConnected:
                        ShowConnectionInfo = false;
                        if (m_stateInfo != null)
                        {
                            m_stateInfo.ConnectionStateChanged -= ConnectionStateInfoOnConnectionStateChanged;
                        }
                        break;
                    case ATConnectionState.ConnectionPending:
                        ShowConnectionInfo = true;
                        break;
                }
            }
        }

        public override void Cleanup()
        {
            lock (m_syncRefreshState)
            {
                if (m_stateInfo != null)
                {
                    m_stateInfo.ConnectionStateChanged -= ConnectionStateInfoOnConnectionStateChanged;
                }
            }

            base.Cleanup();

            ViewModel.Logger.TRACE("CtrlConnectionInfoViewModel cleaned up");
        }

        #endregion
    }
}
