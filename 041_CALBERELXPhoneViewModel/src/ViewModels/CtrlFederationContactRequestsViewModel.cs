using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Classes.CommonDeclarations;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    /// <summary>
    /// ViewModel of the federation contact requests list (CtrlFederationContactRequests): the requests
    /// (group, request) of the federation component, shown while federation is enabled.
    /// </summary>
    public sealed class CtrlFederationContactRequestsViewModel : ViewModel
    {
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, SynchronizationContext.Current, true, true);
        private readonly XPComponentFederation m_federation;
        private bool m_isControlVisible;
        private bool m_federationInfoVisible;

        public CtrlFederationContactRequestsViewModel()
        {
            if (IsInDesignMode)
                return;

            m_federation = MasterViewModel.Instance.Model.GetComponent<XPComponentFederation>();
            if (m_federation == null)
                return;

            m_observer.RegisterHandler(XPComponentFederation.IsEnabledProperty, (XPComponentFederation a_f, PropertyChangedEventArgs a_args) => Refresh());
            m_observer.AddSource(m_federation, ATPropertyObserver.SourceReference.Strong);
            if (Data != null)
                Data.CollectionChanged += Data_CollectionChanged;
            Refresh();
        }

        /// <summary>
        /// gets the requests with one entry without request per group, for binding purpose
        /// </summary>
        public ATReadOnlyObservableCollection<Tuple<XPFederationGroup, XPFederationContactRequest>> Data => m_federation?.RequestList?.Requests;

        public bool IsControlVisible
        {
            get { return m_isControlVisible; }
            private set { Set(() => IsControlVisible, ref m_isControlVisible, value); }
        }

        /// <summary>
        /// True while federation is enabled and no request is there.
        /// </summary>
        public bool FederationInfoVisible
        {
            get { return m_federationInfoVisible; }
            private set { Set(() => FederationInfoVisible, ref m_federationInfoVisible, value); }
        }

        /// <summary>
        /// Callbacks of the context menus of the list (single and multiple selection).
        /// </summary>
        public Task<bool> OnNewContext(XPCommandToolbar a_toolbar, XPCommand a_command) => Task.FromResult(true);

        public void OnBeforeExecute(XPCommandToolbar a_toolbar, XPCommand a_command)
        {
            a_command.SetCommandData("CommandExecutionSource", CommandExecutionSource.Principal);
            a_command.SetCommandData("CommandOwnerWindow", Application.Current?.MainWindow);
        }

        /// <summary>
        /// The list follows the model by itself, so nothing is left to do after a command.
        /// </summary>
        public void OnAfterExecute(XPCommandToolbar a_toolbar, XPCommand a_command)
        {
        }

        public override void Cleanup()
        {
            if (Data != null)
                Data.CollectionChanged -= Data_CollectionChanged;
            m_observer.SmartDispose();
            base.Cleanup();
        }

        private void Data_CollectionChanged(object a_sender, NotifyCollectionChangedEventArgs a_args) => Refresh();

        private void Refresh()
        {
            IsControlVisible = m_federation?.IsEnabled == true;
            FederationInfoVisible = IsControlVisible && Data?.All(a_r => a_r.Item2 == null) != false;
        }
    }
}
