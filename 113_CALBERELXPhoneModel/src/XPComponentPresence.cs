using System;
using System.Threading.Tasks;

using CALBEREL.Atlas;
using CALBEREL.Atlas.License;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.UserPresence;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Presence component: the presence (team status, appointments) of the own user, kept up to
    /// date by the presence server's status events, and presence clients for other users.
    /// </summary>
    public partial class XPComponentPresence : XPComponent
    {
        public static readonly ATPropertyInfo UserPresenceProperty = ATPropertyInfo.Create<XPComponentPresence>(c => c.UserPresence);
        public static readonly ATPropertyInfo IsOnlineProperty = ATPropertyInfo.Create<XPComponentPresence>(c => c.IsOnline);
        public static readonly ATPropertyInfo IsEnabledProperty = ATPropertyInfo.Create<XPComponentPresence>(c => c.IsEnabled);

        // The own patterns and appointments: every user presence of a start fills the same collections.
        private readonly ATObservableCollection<AUPAppointmentPattern> m_patterns = new ATObservableCollection<AUPAppointmentPattern>(true);
        private readonly ATObservableCollection<AUPAppointment> m_appointments = new ATObservableCollection<AUPAppointment>(true);

        internal XPComponentPresence(XPhoneClient a_root)
            : base(XPComponentType.Presence, a_root)
        {
            SelfPresence = new XPContactSelfPresence(this);
        }

        /// <summary>The presence of the own user; null until the component has started.</summary>
        [ATSupportPropertyChanged(true)]
        public XPUserPresence UserPresence { get => AutoGet<XPUserPresence>(); private set => AutoSet(value); }

        /// <summary>True while the own presence client is connected to the presence server.</summary>
        [ATSupportPropertyChanged(true)]
        public bool IsOnline { get => AutoGet(false); private set => AutoSet(value); }

        /// <summary>Presence is a feature of the user's workplace.</summary>
        public bool IsEnabled => Root.GetComponent<XPComponentConfiguration>()?.Workplace?.HasFeature(ATFeature.Presence) ?? false;

        /// <summary>The presence client of the own user.</summary>
        internal AUPClient PresenceClient => UserPresence?.PresenceClient;

        public ATObservableCollection<AUPAppointmentPattern> Patterns => m_patterns;

        public ATObservableCollection<AUPAppointment> Appointments => m_appointments;

        public Task RefreshAppointmentsAsync() => UserPresence?.RefreshAppointmentsAsync() ?? Task.CompletedTask;

        /// <summary>Sets the own presence to the appointment; a_deleteCurrent ends the current appointments.</summary>
        public Task SetPresenceAsync(AUPAppointment a_appointment, bool a_deleteCurrent) => Task.Run(() => UserPresence?.SetPresence(a_appointment, a_deleteCurrent));

        public Task DeleteAsync(IAUPAppointment a_appointment) => Task.Run(() => PresenceClient?.DeleteAppointment(a_appointment));

        /// <summary>The presence extension of the self contact.</summary>
        internal XPContactSelfPresence SelfPresence { get; }

        /// <summary>Creates the presence of another user (a client without events).</summary>
        public XPUserPresence Create(ATUri a_user, bool forceUpdate = false)
        {
            var presence = new XPUserPresence(this, a_user, true);
            if (forceUpdate)
                presence.RefreshAppointmentsAsync().Forget();
            return presence;
        }

        /// <summary>A presence client for a_user without status and configuration events.</summary>
        internal AUPClient CreateSimpleClient(ATGuid a_user)
        {
            return new AUPClient(Root.Unity, a_user);
        }

        internal override async Task StartAsync()
        {
            try
            {
                var client = new AUPClient(Root.Unity, null, true, true);
                client.OnStatusChanged += PresenceClient_OnStatusChanged;
                client.OnConfigChanged += PresenceClient_OnConfigChanged;
                var presence = new XPUserPresence(this, client, m_patterns, m_appointments);
                UserPresence = presence;
                await presence.InitAsync().ContinueWithThreadPool(false);
                Update();
            }
            catch (Exception e)
            {
                XPLog.Presence.ERROR(e);
            }
            await base.StartAsync().ContinueWithThreadPool(false);
        }

        internal override async Task StopAsync()
        {
            var presence = UserPresence;
            UserPresence = null;
            IsOnline = false;
            if (presence != null)
            {
                presence.PresenceClient.OnStatusChanged -= PresenceClient_OnStatusChanged;
                presence.PresenceClient.OnConfigChanged -= PresenceClient_OnConfigChanged;
                presence.Dispose();
            }
            await base.StopAsync().ContinueWithThreadPool(false);
        }

        protected override void OnConnectionStateChanged(XPComponentServer a_source, System.ComponentModel.PropertyChangedEventArgs a_change)
        {
            if (a_source.ConnectionState == ATConnectionState.Connected || a_source.ConnectionState == ATConnectionState.NotConnected)
                Task.Run(() => Update()).Forget();
        }

        private void PresenceClient_OnStatusChanged(object a_sender, EventArgs a_args)
        {
            var presence = UserPresence;
            presence?.UpdateAppointments();
            presence?.UpdateCurrentInfo();
            SelfPresence.RaisePresenceChanged();
        }

        private void PresenceClient_OnConfigChanged(object a_sender, EventArgs a_args)
        {
            var presence = UserPresence;
            presence?.Reset();
            presence?.UpdatePatterns();
            UpdateUserConfigValues();
        }

        /// <summary>Takes connection and current presence of the own user again.</summary>
        private void Update()
        {
            var presence = UserPresence;
            IsOnline = presence?.IsOnline ?? false;
            presence?.UpdateCurrentInfo();
            SelfPresence.RaisePresenceChanged();
            UpdateUserConfigValues();
        }
    }
}
