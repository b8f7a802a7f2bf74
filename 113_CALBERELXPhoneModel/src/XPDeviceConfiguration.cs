using System.Collections.Generic;
using System.Linq;

using CALBEREL.Atlas;
using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// The devices remembered in the roaming configuration (DeviceList): the telephony component
    /// shows them while the telephony server cannot be reached, and stores the server's devices.
    /// </summary>
    public class XPDeviceConfiguration : ATPropertyChangedBase
    {
        public static readonly ATPropertyInfo DevicesProperty = ATPropertyInfo.Create<XPDeviceConfiguration>(c => c.Devices);

        private readonly XPComponentConfiguration m_config;
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak);

        internal XPDeviceConfiguration(XPComponentConfiguration a_config)
        {
            m_config = a_config;
            m_observer.RegisterHandler<XPComponentConfiguration>(XPComponentConfiguration.AppDataRoamingProperty, (s, c) => RaisePropertyChanged<object>(DevicesProperty));
            m_observer.AddSource(a_config);
        }

        /// <summary>The remembered devices.</summary>
        [ATSupportPropertyChanged(true)]
        public IReadOnlyList<XPDevice> Devices => GetDevices();

        /// <summary>True when a softphone is among the remembered devices.</summary>
        public bool HasSoftphoneDevice => GetDevices().Any(d => d.IsSoftphone);

        internal List<XPDevice> GetDevices()
        {
            var list = m_config.AppDataRoaming?.DeviceList;
            if (list == null)
                return new List<XPDevice>();
            return list.Select(d => new XPDevice(d, m_config.Root)).ToList();
        }

        internal XPDevice QueryDevice(int a_id)
        {
            return GetDevices().FirstOrDefault(d => d.ID == a_id);
        }

        /// <summary>Remembers a_devices (written only when they differ from the stored ones).</summary>
        internal void SaveDevices(IEnumerable<XPDevice> a_devices)
        {
            var section = m_config.AppDataRoaming;
            if (section == null || a_devices == null)
                return;
            var list = a_devices.Select(d => d.GetConfigData()).ToList();
            if (section.DeviceList != null && section.DeviceList.SequenceEqual(list))
                return;
            var snapshot = section.GetSnapshot();
            snapshot.DeviceList = list;
            snapshot.CommitChangesAsync(true).Forget();
        }
    }
}
