using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.UserPresence;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Away triggers of the presence component: the client reports inactivity (last input, console
    /// lock) and the component sets the own presence to the user's away pattern while it lasts.
    /// Also the user config values the client watches (Teams sync, microphone usage sync).
    /// </summary>
    public partial class XPComponentPresence
    {
        /// <summary>The events that may set the own presence to away (values of XPComponentFlags.EnableAwayTrigger_*).</summary>
        [Flags]
        public enum AwayTrigger
        {
            None = 0,
            LastInput = (int)XPComponentFlags.EnableAwayTrigger_HumanDevice,
            ConsoleLock = (int)XPComponentFlags.EnableAwayTrigger_TerminalLock,
        }

        public static readonly ATPropertyInfo AwayTriggersWantedProperty = ATPropertyInfo.Create<XPComponentPresence>(c => c.AwayTriggersWanted);
        public static readonly ATPropertyInfo MsTeamsSyncTypeProperty = ATPropertyInfo.Create<XPComponentPresence>(c => c.MsTeamsSyncType);
        public static readonly ATPropertyInfo MsTeamsRememberAccountProperty = ATPropertyInfo.Create<XPComponentPresence>(c => c.MsTeamsRememberAccount);
        public static readonly ATPropertyInfo MicrophoneUsageSyncEnabledProperty = ATPropertyInfo.Create<XPComponentPresence>(c => c.MicrophoneUsageSyncEnabled);
        public static readonly ATPropertyInfo MicrophoneUsageSyncWhitelistProperty = ATPropertyInfo.Create<XPComponentPresence>(c => c.MicrophoneUsageSyncWhitelist);

        private CancellationTokenSource m_awayDelay;
        private AUPAppointment m_awayAppointment;

        /// <summary>The triggers the user's presence configuration asks for and the component flags allow.</summary>
        [ATSupportPropertyChanged(true)]
        public AwayTrigger AwayTriggersWanted { get => AutoGet(AwayTrigger.None); private set => AutoSet(value); }

        // The own user's presence settings, taken from the user config at start and on each config change.
        [ATSupportPropertyChanged(true)]
        public AUPMsTeamsSyncType MsTeamsSyncType { get => AutoGet(AUPMsTeamsSyncType.NoSync); private set => AutoSet(value); }

        [ATSupportPropertyChanged(true)]
        public bool MsTeamsRememberAccount { get => AutoGet(false); private set => AutoSet(value); }

        [ATSupportPropertyChanged(true)]
        public bool MicrophoneUsageSyncEnabled { get => AutoGet(false); private set => AutoSet(value); }

        [ATSupportPropertyChanged(true)]
        public MicrophoneUsageSyncProcessEntryCollection MicrophoneUsageSyncWhitelist { get => AutoGet<MicrophoneUsageSyncProcessEntryCollection>(); private set => AutoSet(value); }

        /// <summary>Deletes the appointments a_delete and adds a_addOrUpdate in one update.</summary>
        public Task UpdateAppointmentsAsync(List<ATGuid> a_delete, AUPAppointment a_addOrUpdate) =>
            Task.Run(() => PresenceClient?.UpdateAppointments(a_delete, new List<AUPAppointment> { a_addOrUpdate }));

        /// <summary>The triggers whose monitors run in the client; set by the client.</summary>
        public AwayTrigger AwayTriggersEnabled { get; set; }

        /// <summary>
        /// a_isAway true: sets the away pattern once the user's auto-away minutes (less a_inactiveFor,
        /// the inactivity already passed) are over; a console lock sets it at once. false: ends it.
        /// </summary>
        public void TriggerAway(bool a_isAway, AwayTrigger a_trigger, TimeSpan a_inactiveFor)
        {
            var delay = new CancellationTokenSource();
            Interlocked.Exchange(ref m_awayDelay, delay)?.Cancel();
            if (!a_isAway)
            {
                var appointment = Interlocked.Exchange(ref m_awayAppointment, null);
                if (appointment != null)
                    DeleteAsync(appointment).Forget();
                return;
            }
            var config = UserPresence?.GetConfig();
            var wait = a_trigger == AwayTrigger.LastInput ? TimeSpan.FromMinutes(config?.AwayAutoMinutes ?? 0) - a_inactiveFor : TimeSpan.Zero;
            Task.Delay(wait > TimeSpan.Zero ? wait : TimeSpan.Zero, delay.Token).ContinueWith(t =>
            {
                var client = PresenceClient;
                if (t.IsCanceled || client == null || m_awayAppointment != null)
                    return;
                try
                {
                    m_awayAppointment = config?.AwayDefaultPatternItem is AUPAppointmentPattern pattern
                        ? client.AddAppointment(pattern, null, AUPAddAppointmentFlags.Default, true)
                        : client.AddAppointment(client.SystemCaps.StdAwayStatus, null, AUPAddAppointmentFlags.Default, true);
                }
                catch (Exception e)
                {
                    XPLog.Presence.ERROR(e);
                }
            }).Forget();
        }

        private void UpdateUserConfigValues()
        {
            AUPUserConfig config = null;
            try
            {
                config = UserPresence?.GetConfig();
            }
            catch (Exception)
            {
                // logged by GetConfig
            }
            var wanted = AwayTrigger.None;
            if (config != null && config.AwayAutoEnabled)
                wanted |= AwayTrigger.LastInput;
            if (config != null && config.AwayFlagTerminalLock)
                wanted |= AwayTrigger.ConsoleLock;
            AwayTriggersWanted = wanted & (AwayTrigger)Root.ComponentFlags;
            if (config == null)
                return;
            MsTeamsSyncType = config.MsTeamsSyncType;
            MsTeamsRememberAccount = config.MsTeamsRememberAccount;
            MicrophoneUsageSyncEnabled = config.MicrophoneUsageSyncEnabled;
            MicrophoneUsageSyncWhitelist = config.MicrophoneUsageSyncWhitelist;
        }
    }
}
