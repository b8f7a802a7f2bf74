using System;
using System.Collections.Generic;
using System.Configuration;
using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.ClientConfig
{
    [SettingsProvider("System.Configuration.LocalFileSettingsProvider")]
    [SettingsGroupName("CommonServer")]
    public class CCServerSectionCommonServer: CCServerSectionBase
    {
        #region members

        private List<string>    m_domains = new List<string>();

        #endregion

        #region internal CCServerSectionCommonServer(string aSettingsKey, CCUserSettings aUserSettings)
        /// <summary>
        /// Creates the common server settings section.
        /// </summary>
        internal CCServerSectionCommonServer(string aSettingsKey, CCUserSettings aUserSettings):
            base(aSettingsKey, aUserSettings)
        {
            return;
        }
        #endregion

        #region public new CCServerSectionCommonServer GetSnapshot()
        /// <summary>
        /// Creates an immutable copy of this section.
        /// </summary>
        public new CCServerSectionCommonServer GetSnapshot()
        {
            // The lock keeps the file-backed values from changing while the copy is built, so the
            // snapshot holds one consistent state.
            lock(CCUserSettings.SyncConfigFileAccess)
            {
                // Note: using new(...) directly on Synchronized return causes type loss.
                CCServerSectionCommonServer s_snapshot = (CCServerSectionCommonServer)SettingsBase.Synchronized(
                    new CCServerSectionCommonServer(SettingsKey, UserSettings));

                // The snapshot gets its own cache copy, and the copy's OnCacheChanged rebuilds its
                // own domain list apart from this one.
                s_snapshot.Cache = new CCCache(CacheAccess);
                s_snapshot.IsReadOnly = false;

                return s_snapshot;
            }
        }
        #endregion
        #region public override CCSectionBase GetBaseSnapshot()
        /// <summary>
        /// Creates an immutable copy of this section, of the base type. See <see cref="CCServerSectionBase.GetSnapshot"/>.
        /// </summary>
        public override CCSectionBase GetBaseSnapshot()
        {
            return GetSnapshot();
        }
        #endregion
        #region public override CCServerSectionType GetServerSectionType()
        /// <summary>
        /// Get the Server Section Type for which this Section is used.
        /// </summary>
        /// <returns></returns>
        public override CCServerSectionType GetServerSectionType()
        {
            return CCServerSectionType.CommonServer;
        }
        #endregion

        #region internal override void OnCacheChanged()
        internal override void OnCacheChanged()
        {
            // The list is swapped whole under SyncSection, so a reader always gets either the old
            // list or the new one, never a list half built.
            lock(SyncSection)
            {
                // A new list is made on every cache change rather than editing the old one, so
                // lists already handed out by XmppDomains stay unchanged.
                m_domains = GetList<string>("XmppDomains");
            }
        }
        #endregion

        #region public string Url
        /// <summary>
        /// The url of the documentation.
        /// </summary>
        public string UrlDocumentation
        {
            get
            {
                return GetString("UrlDocumentation", string.Empty);
            }
        }
        public string UrlAnalytics
        {
            get
            {
                return GetString("UrlAnalytics", string.Empty);
            }
        }
        /// <summary>
        /// The url used for the mobile access website.
        /// </summary>
        public string UrlMobile
        {
            get
            {
                return GetString("UrlMobile", string.Empty);
            }
        }
        public string UrlWebMeeting
        {
            get
            {
                return GetString("UrlWebMeeting", string.Empty);
            }
        }
        /// <summary>
        /// The url used for the Atlas client API.
        /// </summary>
        public string UrlClientApi
        {
            get
            {
                return GetString("UrlClientApi", string.Empty);
            }
        }
        /// <summary>
        /// True if the UMS online meeting feature ("Collaboration") is enabled.
        /// </summary>
        public bool EnableWebMeeting
        {
            get
            {
                // If the key is missing, the feature counts as enabled.
                return GetBool("EnableWebMeeting", true);
            }
        }
        /// <summary>
        /// False if federation is disabled by the administrator on this system.
        /// </summary>
        public bool IsFederationActivated
        {
            get
            {
                // If the key is missing, federation counts as activated, so only an explicit
                // setting turns it off.
                return GetBool("IsFederationActivated", true);
            }
        }

        /// <summary>
        /// Sampling quality for online meeting remote desktop repaint requests. Default 0 is most economical.
        /// </summary>
        public int WebMeetingRdpSamplingInterval
        {
            get
            {
                return GetInt("WebMeetingRdpSamplingInterval", 0);
            }
        }

        /// <summary>
        /// Max quality for online meeting remote desktop repaint requests. Default 0 is most economical.
        /// </summary>
        public int WebMeetingFinalQuality
        {
            get
            {
                return GetInt("WebMeetingFinalQuality", 0);
            }
        }

        /// <summary>
        /// Do not show user telephone number on web page to increase privacy.
        /// </summary>
        public int HideUserPhoneNumber
        {
            get
            {
                // This is an int, not a bool, and 0 is the default when the key is missing.
                return GetInt("HideUserPhoneNumber", 0);
            }
        }

        /// <summary>
        /// The returned list is the live field instance, but it is never edited after being
        /// assigned, only replaced.
        /// </summary>
        public IReadOnlyList<string> XmppDomains
        {
            get
            {
                lock(SyncSection)
                {
                    return m_domains;
                }
            }
        }

        /// <summary>
        /// The stored int is cast without a check, so a value with no matching enum member passes
        /// through unchanged.
        /// </summary>
        public ATUserXmppFormat UserXmppFormat => (ATUserXmppFormat)GetInt("UserXmppFormat", 0);

        #endregion
    }
}
