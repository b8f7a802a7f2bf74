/*
 * Reads the user's presence configuration, turns its Skype for Business sync options into a
 * SkypeSyncSettings flag value, stores it and passes it to the SkypeClientSync singleton.
 * UpdateAndObserveSettingsAsync runs one update and then subscribes once to three presence
 * properties. A change to any of them reruns the update and then toggles presence sync. Failures
 * are logged and turned into Off or null at each layer instead of being thrown to the caller.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Dashboard.SkypeClientSync;
using CALBEREL.XPhone.Extensions;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    public class SkypeSyncSettingsHandler { 
        /// <summary>
        /// Created lazily by RegisterSettingObservers; a non-null value means the handlers are
        /// already registered, so repeated calls do not subscribe twice.
        /// </summary>
        private ATPropertyObserver m_clientObserver;

        public SkypeSyncSettingsHandler() { }

        // Client Sync
        public bool IsClientSync { get; private set; } 

        public SkypeSyncSettings CurrentSkypeSyncSettings { get; private set; }
        /// <summary>
        /// Needs at least one direction flag, so OnDoNotDisturb alone would give false, while
        /// ClientToServer | OnDoNotDisturb gives true.
        /// </summary>
        public bool IsClientSyncActivated => (CurrentSkypeSyncSettings.HasFlag(SkypeSyncSettings.ClientToServer) || CurrentSkypeSyncSettings.HasFlag(SkypeSyncSettings.ServerToClient)) && CurrentSkypeSyncSettings != SkypeSyncSettings.Off;

        public async Task<SkypeSyncSettings> GetCurrentSettingsAsync()
        {
            try
            {
                // Any exception from reading or mapping the config is logged and reported as Off.
                return await ConvertConfigSkypeSettings();
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
                return SkypeSyncSettings.Off;
            } 
        }

        public async Task UpdateAndObserveSettingsAsync()
        {
            try
            {                
                // UpdateSettings catches its own exceptions, so the observers below are registered
                // even when this update fails.
                await UpdateSettings();
                RegisterSettingObservers();
            }
            catch (Exception ex) { 
                MasterViewModel.Instance.Logger.ERROR(ex); 
            }
        }

        private void RegisterSettingObservers() {
            if (m_clientObserver == null)
            {
                // The context passed is the one current on the thread making the first call.
                m_clientObserver = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Strong, SynchronizationContext.Current);
                m_clientObserver.RegisterHandler<XPhone.Model.XPComponentPresence>(XPhone.Model.XPComponentPresence.SkypeForBusinessSyncTypeProperty, SyncSettingChanged);
                m_clientObserver.RegisterHandler<XPhone.Model.XPComponentPresence>(XPhone.Model.XPComponentPresence.SkypeForBusinessPresenceSyncOneWayProperty, SyncSettingChanged);
                m_clientObserver.RegisterHandler<XPhone.Model.XPComponentPresence>(XPhone.Model.XPComponentPresence.SkypeForBusinessPresenceSyncMethodByServerProperty, SyncSettingChanged); 
                // Registration is completed before the presence object is added as the source.
                m_clientObserver.CompleteRegistration();                
                m_clientObserver.TryAddSource(MasterViewModel.Instance.Presence);

                MasterViewModel.Instance.Logger.TRACE("Registered skype settings observers.");
            }
            else {

                MasterViewModel.Instance.Logger.TRACE("Skype settings observers already registered.");
            }
        }

        private async Task<SkypeSyncSettings> ConvertConfigSkypeSettings() {
            var userconfig = await GetUserConfig();

            if (userconfig == null) {
                return SkypeSyncSettings.Off;
            }

            // Assigned before the by-server check so it is updated in server mode too.
            IsClientSync = !userconfig.SkypeForBusinessPresenceSyncMethodByServer;

            if (userconfig.SkypeForBusinessPresenceSyncMethodByServer) { 
                return SkypeSyncSettings.Off; 
            }

            SkypeSyncSettings currentSettingValue = SkypeSyncSettings.Off;
            // A ServerToClient config maps to both directions; any other value leaves Off.
            switch (userconfig.SkypeForBusinessSyncType)
            {
                case AUPSkypeForBusinessSyncType.ServerToClient:
                    currentSettingValue = SkypeSyncSettings.ServerToClient | SkypeSyncSettings.ClientToServer;
                    break;
                case AUPSkypeForBusinessSyncType.ClientToServer:
                    currentSettingValue = SkypeSyncSettings.ClientToServer;
                    break;
                case AUPSkypeForBusinessSyncType.Off:
                    break;
            }

            // The Off check keeps a one-way setting from turning Off into OnDoNotDisturb alone.
            // For example, ServerToClient with one-way false gives ServerToClient | ClientToServer
            // | OnDoNotDisturb, and ClientToServer with one-way true gives just ClientToServer.
            if (!userconfig.SkypeForBusinessPresenceSyncOneWay && currentSettingValue != SkypeSyncSettings.Off)
            {
                currentSettingValue = currentSettingValue | SkypeSyncSettings.OnDoNotDisturb;
            }

            return currentSettingValue;
        }

        /// <summary>
        /// Handler for all three observed properties; the synchronizer gets the new settings before
        /// presence sync is toggled.
        /// </summary>
        private async void SyncSettingChanged(XPhone.Model.XPComponentPresence a_xpComponentPresence, PropertyChangedEventArgs a_args)
        {
            MasterViewModel.Instance.Logger.TRACE("Skype sync settings changed.");
            await UpdateSettings();
            SkypeClientSync.Instance.ToggleSkypePresenceSync();
        }

        private async Task UpdateSettings() {
            try
            {                
                var newSettings = await GetCurrentSettingsAsync();
                // Stored before the synchronizer is called, so IsClientSyncActivated already
                // reflects the new value.
                CurrentSkypeSyncSettings = newSettings;
                SkypeClientSync.Instance.GiveSynchronizerSettings(newSettings);
                MasterViewModel.Instance.Logger.TRACE($"Updated Settings. CurrentSettings: {CurrentSkypeSyncSettings}");
            }
            catch (Exception ex) {
                MasterViewModel.Instance.Logger.ERROR(ex);
            } 
        }

        /// <summary>
        /// A missing configuration, presence section or session each give null, which
        /// ConvertConfigSkypeSettings maps to Off.
        /// </summary>
        private async Task<AUPUserConfig> GetUserConfig() {
            try
            {
                var xpConfigComponent = MasterViewModel.Instance.Configuration;
                if (xpConfigComponent == null)
                {
                    return null;
                }

                var presenceConfiguration = xpConfigComponent.Presence;
                if (presenceConfiguration == null)
                {
                    return null;
                }

                var userConfig = await presenceConfiguration.CreateConfigSessionAsync();
                if (userConfig == null)
                {
                    return null;
                }

                // Only the session's Options are used.
                return userConfig.Options;
            }
            catch (Exception ex) {
                MasterViewModel.Instance.Logger.ERROR(ex);
                return null;
            }
        }        
    }
}
