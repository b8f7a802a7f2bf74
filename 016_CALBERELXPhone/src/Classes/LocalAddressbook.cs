/*
 * Builds flat descriptions of local address book adapters from an adapter admin object and
 * optional runtime state, for listing and sorting. LocalAddressbook copies adapter fields
 * directly. LocalMapiAddressbook reads the adapter's configuration as a MAPI configuration and
 * adds the folder id, a schedule-derived update interval and last-scan details. Every constructor
 * sets HealthState to ErrorConfig and takes IsIndexRunning from the state info only when both it
 * and its value are present. Instances order by descending priority through CompareTo.
 */
using System;
using CALBEREL.Atlas;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Adapter.MAPI;
using CALBEREL.Atlas.VDir.DirectorySearchClient;
using IVDAdapterAdminConfig = CALBEREL.Atlas.VDir.Adapter.IVDAdapterAdminConfig;
using IVDAdapterAdminConfigCLTMAPI = CALBEREL.Atlas.VDir.Adapter.MAPI.IVDAdapterAdminConfigCLTMAPI;

namespace CALBEREL.XPhone.Classes
{
    // ReSharper disable once InconsistentNaming
    class LocalAddressbook : IComparable
    {
        /// <summary>
        /// Sets nothing; the MAPI subclass constructors call it implicitly and fill the properties
        /// themselves.
        /// </summary>
        protected LocalAddressbook()
        {
            
        }

        /// <summary>
        /// Sorts higher priority first: for priorities 5 (this) and 3 (other), 3.CompareTo(5) gives
        /// -1, so this comes before. Equal priorities compare as 0. An argument of another type
        /// throws InvalidCastException at the cast, and null throws NullReferenceException when its
        /// Priority is read.
        /// </summary>
        public int CompareTo(Object o)
        {
            LocalAddressbook this1 = this;
            LocalAddressbook other = (LocalAddressbook) o;

            if (this1.Priority == other.Priority)
            {
                return 0;
            }

            return other.Priority.CompareTo(this1.Priority);
        }

        /// <summary>
        /// UpdateInterval is always Daily and HealthState always starts ErrorConfig, whatever the adapter
        /// reports. LastIndexUpdated is the raw text stored under the LAST_SCAN_DATE index key.
        /// </summary>
        public LocalAddressbook(IVDAdapterAdmin a_adapter, AdapterStateInfo a_adapterStateInfo)
        {
            Guid = a_adapter.Guid;
            VDirGuid = a_adapter.VDirGuid;
            Name = a_adapter.Name;
            // A null or empty adapter display name becomes "untitled".
            DisplayName = string.IsNullOrEmpty(a_adapter.DisplayName) ? "untitled" : a_adapter.DisplayName;
            State = a_adapter.State;
            ConfigErrorFlags = a_adapter.ConfigErrorFlags;
            LastIndexUpdated = a_adapter.GetIndexInfo().GetInfo("LAST_SCAN_DATE");
            UpdateInterval = VDClientUpdateInterval.Daily;
            AdapterType = a_adapter.GetAdapterType();
            Priority = a_adapter.GetAdapterConfig().Priority;
            HealthState = VDHealthState.ErrorConfig;

            // Without state info, or with a null IsIndexRunning, the property keeps its default of
            // false.
            if (a_adapterStateInfo != null)
            {
                if (a_adapterStateInfo.IsIndexRunning != null)
                    IsIndexRunning = (bool) a_adapterStateInfo.IsIndexRunning;
            }
        }

        /// <summary>
        /// Works like the other constructor, except the display name is taken as passed with no
        /// "untitled" fallback, so it can be null or empty.
        /// </summary>
        public LocalAddressbook(string a_displayName, IVDAdapterAdmin a_adapter, AdapterStateInfo a_adapterStateInfo)
        {
            Guid = a_adapter.Guid;
            VDirGuid = a_adapter.VDirGuid;
            Name = a_adapter.Name;
            DisplayName = a_displayName;
            State = a_adapter.State;
            ConfigErrorFlags = a_adapter.ConfigErrorFlags;
            LastIndexUpdated = a_adapter.GetIndexInfo().GetInfo("LAST_SCAN_DATE");
            UpdateInterval = VDClientUpdateInterval.Daily;
            AdapterType = a_adapter.GetAdapterType();
            Priority = a_adapter.GetAdapterConfig().Priority;
            HealthState = VDHealthState.ErrorConfig;

            if (a_adapterStateInfo != null)
            {
                if (a_adapterStateInfo.IsIndexRunning != null)
                    IsIndexRunning = (bool) a_adapterStateInfo.IsIndexRunning;
            }
        }

        public ATGuid Guid { get; set; }
        public ATGuid VDirGuid { get; set; }
        public string DisplayName { get; set; }
        public string Name { get; set; }
        public VDAdapterState State { get; set; }
        public VDAdapterConfigErrorFlags ConfigErrorFlags { get; set; }
        public string LastIndexUpdated { get; set; }
        public VDClientUpdateInterval UpdateInterval { get; set; }
        public string AdapterType { get; set; }
        public int Priority { get; set; }
        public bool IsIndexRunning { get; set; }
        public VDHealthState HealthState { get; set; }
        public bool? LastIndexUpdateSuccessfull { get; set; }
        public string FolderID { get; set; }
    }

    class LocalMapiAddressbook : LocalAddressbook
    {
        /// <summary>
        /// If the adapter's configuration is not a MAPI configuration, nothing is set and every
        /// property keeps its default (null, zero or false).
        /// </summary>
        public LocalMapiAddressbook(IVDAdapterAdmin a_adapter, AdapterStateInfo a_adapterStateInfo)
        {
            IVDAdapterAdminConfigCLTMAPI mapiConfig = a_adapter.GetAdapterConfig() as IVDAdapterAdminConfigCLTMAPI;

            if (mapiConfig != null)
            {
                Guid = a_adapter.Guid;
                VDirGuid = a_adapter.VDirGuid;
                // Name comes from the configured MAPI folder name, not from the adapter name.
                Name = mapiConfig.FolderName;
                DisplayName = a_adapter.DisplayName;
                State = a_adapter.State;
                ConfigErrorFlags = a_adapter.ConfigErrorFlags;
                FolderID = mapiConfig.FolderId;

                // LastIndexUpdated and LastIndexUpdateSuccessfull come from the runtime state and
                // stay null when it or the value is missing; the date text is the value's ToString
                // form.
                if (a_adapterStateInfo != null && a_adapterStateInfo.LastIndexUpdate.HasValue)
                    LastIndexUpdated = a_adapterStateInfo.LastIndexUpdate.Value.ToString();

                if (a_adapterStateInfo != null && a_adapterStateInfo.WasLastScanSuccessful.HasValue)
                    LastIndexUpdateSuccessfull = a_adapterStateInfo.WasLastScanSuccessful.Value;

                // The update interval is derived from the MAPI index schedule rather than fixed to
                // Daily as in the base constructors.
                UpdateInterval = VDIndexScheduleClientProcessInterpreter.GetClientInterval(mapiConfig.IndexSchedule);
                AdapterType = a_adapter.GetAdapterType();
                Priority = a_adapter.GetAdapterConfig().Priority;
                HealthState = VDHealthState.ErrorConfig;

                if (a_adapterStateInfo != null)
                {
                    if (a_adapterStateInfo.IsIndexRunning != null)
                        IsIndexRunning = (bool) a_adapterStateInfo.IsIndexRunning;
                }
            }
        }

        /// <summary>
        /// Unlike the other constructor, this one takes the name from the adapter, the display name
        /// as passed, and the last update text from the configured index schedule.
        /// LastIndexUpdateSuccessfull is never set here.
        /// </summary>
        public LocalMapiAddressbook(string a_displayName, IVDAdapterAdmin a_adapter, AdapterStateInfo a_adapterStateInfo)
        {
            IVDAdapterAdminConfigCLTMAPI mapiConfig = a_adapter.GetAdapterConfig() as IVDAdapterAdminConfigCLTMAPI;

            if (mapiConfig != null)
            {
                Guid = a_adapter.Guid;
                VDirGuid = a_adapter.VDirGuid;
                Name = a_adapter.Name;
                DisplayName = a_displayName;
                State = a_adapter.State;
                ConfigErrorFlags = a_adapter.ConfigErrorFlags;
                LastIndexUpdated = mapiConfig.IndexSchedule.LastIndexUpdate.ToString();
                FolderID = mapiConfig.FolderId;
                UpdateInterval = VDIndexScheduleClientProcessInterpreter.GetClientInterval(mapiConfig.IndexSchedule);
                AdapterType = a_adapter.GetAdapterType();
                Priority = a_adapter.GetAdapterConfig().Priority;
                HealthState = VDHealthState.ErrorConfig;

                if (a_adapterStateInfo != null)
                {
                    if (a_adapterStateInfo.IsIndexRunning != null)
                        IsIndexRunning = (bool) a_adapterStateInfo.IsIndexRunning;
                }
            }
        }
    }
}
