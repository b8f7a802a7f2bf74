using System.Configuration;

namespace CALBEREL.Atlas.ClientConfig
{

    /// <summary>
    /// Telephony settings. Only the journal archive interval and the notification flags can be set,
    /// and only on a snapshot.
    /// </summary>
    [System.Configuration.SettingsProvider("System.Configuration.LocalFileSettingsProvider")]
    [SettingsGroupName("TelephonyTemplate")]
    public class CCServerSectionTelephonyTemplate : CCServerSectionBase
    {
        #region Construction

        internal CCServerSectionTelephonyTemplate(string aSettingsKey, CCUserSettings aUserSettings) :  base(aSettingsKey, aUserSettings)
        {
        }


        /// <summary>
        /// Writable copy of this section, taken under the config file lock.
        /// </summary>
        public CCServerSectionTelephonyTemplate GetSnapshot()
        {
            // return synchronized snapshot of section

            lock (CCUserSettings.SyncConfigFileAccess)
            {
                CCServerSectionTelephonyTemplate section = (CCServerSectionTelephonyTemplate)SettingsBase.Synchronized(new CCServerSectionTelephonyTemplate(SettingsKey, UserSettings));
                section.Cache = new CCCache(CacheAccess);
                section.IsReadOnly = false;
                return section;
            }
        }


        public override CCSectionBase GetBaseSnapshot()
        {
            return GetSnapshot();
        }


        public override CCServerSectionType GetServerSectionType()
        {
            return CCServerSectionType.TelephonyTemplate;
        }

        #endregion


        #region Device

        /// <summary>
        /// Any device contains a home office.
        /// </summary>
        public bool AnyDeviceAllowHomeOfficeNumber
        {
            // The home office and mobile numbers are allowed by default, while the normal and
            // user-defined numbers are not.
            get { return GetBool("AnyDeviceAllowHomeOfficeNumber", true); }
        }

        /// <summary>
        /// Any device contains a mobile number.
        /// </summary>
        public bool AnyDeviceAllowMobileTelephoneNumber
        {
            get { return GetBool("AnyDeviceAllowMobileTelephoneNumber", true); }
        }

        /// <summary>
        /// Any device contains a normal number.
        /// </summary>
        public bool AnyDeviceAllowTelephoneNumber
        {
            get { return GetBool("AnyDeviceAllowTelephoneNumber", false); }
        }

        /// <summary>
        /// Any device allow user defined number.
        /// </summary>
        public bool AnyDeviceAllowUserDefinedNumber
        {
            get { return GetBool("AnyDeviceAllowUserDefinedNumber", false); }
        }


        /// <summary>
        /// Any device are enabled.
        /// </summary>
        public bool AnyDeviceEnabled
        {
            get { return GetBool("AnyDeviceEnabled", false); }
        }

        /// <summary>
        /// SoftPhone desktop device is enabled.
        /// </summary>
        public bool SoftphoneEnabled
        {
            get { return GetBool("SoftphoneEnabled", false); }
        }

        /// <summary>
        /// SoftPhone mobile device is enabled.
        /// </summary>
        public bool SoftphoneMobileEnabled
        {
            get { return GetBool("SoftphoneMobileEnabled", false); }
        }

        #endregion


        #region archive

        /// <summary>
        /// Interval in days for archiving the journal.
        /// </summary>
        public int ArchiveJournalInterval
        {
            // In days, with a default of 7. The setter does not check the range, so zero or
            // negative values are stored as given.
            get { return GetInt("ArchiveJournalInterval", 7); }
            set
            {
                if(IsReadOnly)
                {
                    throw new System.InvalidOperationException("Section is read only.");
                }

                Set("ArchiveJournalInterval", value);
            }
        }

        #endregion

        #region Conferencing

        /// <summary>
        /// Conferencing is enabled
        /// </summary>
        public bool ConferencingEnabled
        {
            get { return GetBool("ConferencingEnabled", false); }
        }

        /// <summary>
        /// Conferencing uses the SIP gateway for external participants with this ID.
        /// If ID is null, conferencing is disabled.
        /// </summary>
        public ATGuid ConferencingSIPGateway
        {
            // When nothing is stored, this returns ATGuid.EmptyGuid(). That empty ID stands for
            // "no gateway".
            get { return GetGuid("ConferencingSIPGateway", ATGuid.EmptyGuid()); }
        }

        #endregion



        #region Notification

        /// <summary>
        /// Send a mail to the user 
        /// </summary>
        public bool NotificationEMail
        {
            get { return GetBool("NotificationEMail", false); }
            set
            {
                if (IsReadOnly)
                {
                    throw new System.InvalidOperationException("Section is read only.");
                }

                Set("NotificationEMail", value);
            }
        }

        /// <summary>
        /// Set notifications to internal calls.
        /// </summary>
        public bool NotificationDeactivatedForInternalCalls
        {
            // Defaults to true, so notifications for internal calls are off when nothing is
            // stored.
            get { return GetBool("NotificationDeactivatedForInternalCalls", true); }
            set
            {
                if (IsReadOnly)
                {
                    throw new System.InvalidOperationException("Section is read only.");
                }

                Set("NotificationDeactivatedForInternalCalls", value);
            }
        }

        /// <summary>
        /// Set notifications to picked up calls.
        /// </summary>
        public bool NotificationDeactivatedForPickedUpCalls
        {
            // Defaults to true, so notifications for picked-up calls are off when nothing is
            // stored.
            get { return GetBool("NotificationDeactivatedForPickedUpCalls", true); }
            set
            {
                if (IsReadOnly)
                {
                    throw new System.InvalidOperationException("Section is read only.");
                }

                Set("NotificationDeactivatedForPickedUpCalls", value);
            }
        }


        #endregion


    }
}
