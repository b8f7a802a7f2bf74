/*
 * Exposes the UMS settings group: message-store choices stored as enum names, and gateway
 * numbering values under keys prefixed "Gateway/". The base-number list is rebuilt from the cache
 * each time OnCacheChanged runs and is kept in a field, so reading BaseNumbers does not go back to
 * the cache. The rebuild and the read both take the SyncSection lock.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.MessageStore;
using System.Configuration;

namespace CALBEREL.Atlas.ClientConfig
{


    [System.Configuration.SettingsProvider("System.Configuration.LocalFileSettingsProvider")]
    [SettingsGroupName("Ums")]
    public class CCServerSectionUms : CCServerSectionBase
    {
        /// <summary>
        /// Holds an empty list until OnCacheChanged first runs.
        /// </summary>
        List<string> m_BaseNumbers = new List<string>();


        #region Construction

        internal CCServerSectionUms(string aSettingsKey, CCUserSettings aUserSettings) : base(aSettingsKey, aUserSettings)
        {
        }

        public CCServerSectionUms GetSnapshot()
        {
            // return synchronized snapshot of section

            lock (CCUserSettings.SyncConfigFileAccess)
            {
                CCServerSectionUms section = (CCServerSectionUms)SettingsBase.Synchronized(new CCServerSectionUms(SettingsKey, UserSettings));
                section.Cache = new CCCache(CacheAccess);
                section.IsReadOnly = false;
                return section;
            }
        }

        public override CCSectionBase GetBaseSnapshot()
        {
            return GetSnapshot();
        }


        internal override void OnCacheChanged()
        {
            lock (SyncSection)
            {
                CCUserSettings.CltLog.TRACE("Build list BaseNumbers");
                // The field is replaced as a whole under the lock, so a reader gets either the
                // previous list or the new one.
                m_BaseNumbers = GetList<string>("Gateway/BaseNumbers");
            }
        }


        public override CCServerSectionType GetServerSectionType()
        {
            return CCServerSectionType.Ums;
        }

        #endregion



        #region settings for message store

        public string ExternalMailServerType
        {
            // The default is the enum member's name as a string ("Office365"), matching a value
            // that is stored as text.
            get { return GetString("ExternalMailServerType", Enum.GetName(typeof(MessageStoreCltDefines.ExternalMailserverTypes), MessageStoreCltDefines.ExternalMailserverTypes.Office365)); }
        }
        public bool InternalMailServer
        {
            get { return GetBool("InternalMailServer", false); }
        }
        public string ClientSendMailMethod
        {
            get { return GetString("ClientSendMailMethod", Enum.GetName(typeof(MessageStoreCltDefines.ClientSendMailMethods), MessageStoreCltDefines.ClientSendMailMethods.CentralSmtp)); }
        }
        #endregion



        #region Gateway Settings

        public string CountryCode
        {
            get { return GetString("Gateway/CountryCode", string.Empty); }
        }

        public string AreaCode
        {
            get { return GetString("Gateway/AreaCode", string.Empty); }
        }

        public List<string> BaseNumbers
        {
            get
            {
                lock (SyncSection)
                {
                    // The lock covers only reading the field. The caller gets the list object
                    // itself, not a copy, and uses it outside the lock.
                    return m_BaseNumbers;
                }
            }
        }

        public int LengthOfInternalNumbers
        {
            // Returns 0 when no length is stored, and the same holds for the two sizes below.
            get { return GetInt("Gateway/LengthOfInternalNumbers", 0); }
        }

        /// <summary>
        /// Local Area Number Size
        /// </summary>
        public int LocalAreaNumberSize
        {
            get { return GetInt("Gateway/LocalAreaNumberSize", 0); }
        }

        /// <summary>
        /// DDI Number Size
        /// </summary>
        public int DDINumberSize
        {
            get { return GetInt("Gateway/DDINumberSize", 0); }
        }
        #endregion
    }
}
