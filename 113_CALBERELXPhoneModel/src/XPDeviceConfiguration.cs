/*
 * Exposes the device list stored in the roaming configuration section as XPDevice objects and
 * writes an edited list back. Every read rebuilds the objects from AppDataRoaming.DeviceList, and
 * any change of AppDataRoaming raises a change notification for Devices. The FMC options,
 * forwarding and SIP softphone data are not stored here; they are read from and written to the
 * XPComponentTelephony found through the configuration's root, and each of these members gives
 * null, false or a completed task when that component or its client is missing.
 * SaveDeviceConfigAsync passes edits to telephony first and then stores the same device list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CALBEREL.Atlas;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Fmc;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// The devices remembered in the roaming configuration (DeviceList): the telephony component
    /// shows them while the telephony server cannot be reached, and stores the server's devices.
    /// </summary>
    public class XPDeviceConfiguration : ATPropertyChangedBase
    {
        /// <summary>
        /// Property descriptor used as the key when announcing that Devices changed.
        /// </summary>
        public static readonly ATPropertyInfo DevicesProperty = ATPropertyInfo.Create<XPDeviceConfiguration>(c => c.Devices);

        private readonly XPComponentConfiguration m_config;
        /// <summary>
        /// Holds its sources weakly, so observing the configuration does not keep it alive.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak);

        internal XPDeviceConfiguration(XPComponentConfiguration a_config)
        {
            m_config = a_config;
            // Any change of the roaming section, whatever its content, is announced as a change of
            // Devices, because Devices is read from it on every access.
            m_observer.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.AppDataRoamingProperty, (s, c) => RaisePropertyChanged<object>(DevicesProperty));
            m_observer.AddSource(a_config);
        }

        /// <summary>The remembered devices.</summary>
        [ATSupportPropertyChanged(true)]
        public IReadOnlyList<XPDevice> Devices => GetDevices();

        /// <summary>True when a softphone is among the remembered devices.</summary>
        public bool HasSoftphoneDevice => GetDevices().Any(d => d.IsSoftphone);

        /// <summary>
        /// Builds new XPDevice objects on each call, so two calls never return the same instances;
        /// with no roaming section or no DeviceList the result is an empty list, never null.
        /// </summary>
        internal List<XPDevice> GetDevices()
        {
            var list = m_config.AppDataRoaming?.DeviceList;
            if (list == null)
                return new List<XPDevice>();
            return list.Select(d => new XPDevice(d, m_config.Root)).ToList();
        }

        internal XPDevice QueryDevice(int a_id)
        {
            // Returns the first remembered device with that ID, or null when none matches.
            return GetDevices().FirstOrDefault(d => d.ID == a_id);
        }

        /// <summary>Remembers a_devices (written only when they differ from the stored ones).</summary>
        internal void SaveDevices(IEnumerable<XPDevice> a_devices)
        {
            var section = m_config.AppDataRoaming;
            // Nothing is written without a roaming section or with a null list; an empty list is
            // still written.
            if (section == null || a_devices == null)
                return;
            var list = a_devices.Select(d => d.GetConfigData()).ToList();
            // Compares element by element with the config data's own equality, in order: the same
            // devices in a different order count as a change and are written.
            if (section.DeviceList != null && section.DeviceList.SequenceEqual(list))
                return;
            // Changes go through a snapshot of the section; the commit is started and not awaited,
            // so the method returns before it finishes and a failure does not reach the caller.
            var snapshot = section.GetSnapshot();
            snapshot.DeviceList = list;
            snapshot.CommitChangesAsync(true).Forget();
        }

        /// <summary>
        /// Null when there is no root or no telephony component.
        /// </summary>
        private XPComponentTelephony Telephony => m_config.Root?.GetComponent<XPComponentTelephony>();

        /// <summary>The devices can be saved while the telephony server is connected.</summary>
        public bool CanSaveDevices => Telephony?.IsConnected == true;

        /// <summary>
        /// Matches the well-known desktop softphone ID, unlike HasSoftphoneDevice, which tests
        /// IsSoftphone.
        /// </summary>
        public bool HasSoftphoneDesktopDevice => GetDevices().Any(d => d.ID == XPDevice.WellknownID_Softphone);

        public bool HasSoftphoneMobileDevice => GetDevices().Any(d => d.ID == XPDevice.WellknownID_SoftphoneMobile);

        public bool HasFMCDevice => GetDevices().Any(d => d.Type == XPDeviceType.FMC);

        public bool HasCTIDevice => GetDevices().Any(d => d.Type == XPDeviceType.CTI);

        /// <summary>The FMC one-number service: null when unknown.</summary>
        public bool? OneNumberServiceDisabled
        {
            // A missing telephony component counts as Unknown.
            get
            {
                var service = Telephony?.GetOneNumberService() ?? ATTFmcOneNumberService.Unknown;
                // Maps Unknown to null, Disabled to true and any other value to false.
                return service == ATTFmcOneNumberService.Unknown ? (bool?)null : service == ATTFmcOneNumberService.Disabled;
            }
        }

        /// <summary>
        /// Null when there is no telephony component.
        /// </summary>
        public bool? SoftphoneParallelRinging => Telephony?.GetSoftphoneParallelRinging();

        public ATTFmcAutoDeviceSelection? SoftphoneAutoDeviceSelection => Telephony?.GetSoftphoneAutoDeviceSelection();

        /// <summary>
        /// False, not null, when telephony or its client is missing.
        /// </summary>
        public bool IsFmcSipSoftphoneConfigAvailable => Telephony?.Client?.IsFmcSipSoftphoneConfigAvailable == true;

        /// <summary>Forwarding rules of the FMC line and the modes it supports, else null.</summary>
        public Tuple<ATTForwardDataList, enumFeatureForwardFlags> GetFMCForwarding()
        {
            var telephony = Telephony;
            // Searches the telephony component's live devices, not the remembered list, and takes
            // the first FMC device.
            var device = telephony?.Devices?.FirstOrDefault(d => d is XPDevice x && x.Type == XPDeviceType.FMC);
            return device == null ? null : telephony.GetAdvancedForwarding(device);
        }

        public Task SaveFMCForwardingAsync(ATTForwardDataList a_forwarding)
        {
            var telephony = Telephony;
            var device = telephony?.Devices?.FirstOrDefault(d => d is XPDevice x && x.Type == XPDeviceType.FMC);
            // Without a telephony FMC device nothing is saved and an already completed task is
            // returned.
            return device == null ? Task.CompletedTask : telephony.SetAdvancedForwardingAsync(device, a_forwarding);
        }

        /// <summary>
        /// With a_throw false any exception is swallowed and null returned, the same as when there
        /// is no client.
        /// </summary>
        public async Task<ATTFmcSipSoftphoneData> GetFMCSipSoftphoneDataAsync(bool a_throw)
        {
            try
            {
                var client = Telephony?.Client;
                return client == null ? null : await client.GetFmcSipSoftphoneDataAsync();
            }
            catch (Exception) when (!a_throw)
            {
                return null;
            }
        }

        /// <summary>
        /// With a_throw false failures are ignored; without a client nothing is sent.
        /// </summary>
        public async Task SaveFMCSipSoftphoneDataAsync(ATTFmcSipSoftphoneData a_data, bool a_throw)
        {
            try
            {
                var client = Telephony?.Client;
                if (client != null)
                    await client.SetFmcSipSoftphoneDataAsync(a_data);
            }
            catch (Exception) when (!a_throw)
            {
            }
        }

        /// <summary>Hands the edited devices and FMC options to the telephony component and remembers them.</summary>
        public Task SaveDeviceConfigAsync(IEnumerable<XPDevice> a_devices, bool? a_oneNumberServiceDisabled, bool? a_softphoneParallelRinging, ATTFmcAutoDeviceSelection? a_softphoneAutoDeviceSelection)
        {
            // Reverses OneNumberServiceDisabled: null becomes Unknown, true Disabled and false
            // Enabled.
            var oneNumberService = a_oneNumberServiceDisabled == null ? ATTFmcOneNumberService.Unknown
                : a_oneNumberServiceDisabled.Value ? ATTFmcOneNumberService.Disabled : ATTFmcOneNumberService.Enabled;
            // Runs on the thread pool; the device list is remembered even when no telephony
            // component exists.
            return Task.Run(() =>
            {
                Telephony?.UpdateDeviceConfiguration(a_devices, oneNumberService, a_softphoneParallelRinging, a_softphoneAutoDeviceSelection);
                SaveDevices(a_devices);
            });
        }
    }
}
