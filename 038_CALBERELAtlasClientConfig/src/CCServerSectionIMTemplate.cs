/*
 * Exposes the instant-messaging settings group as typed properties over the key-value cache of
 * CCServerSectionBase: each getter reads one key and falls back to a fixed default when the key is
 * absent. GetSnapshot builds a separate, writable copy while holding the shared config-file lock.
 * Only the two archive flags have setters, and they refuse to write while IsReadOnly is set.
 */
using System.Configuration;


namespace CALBEREL.Atlas.ClientConfig
{

    [System.Configuration.SettingsProvider("System.Configuration.LocalFileSettingsProvider")]
    [SettingsGroupName("IMTemplate")]
    public class CCServerSectionIMTemplate : CCServerSectionBase
    {
        #region Construction

        internal CCServerSectionIMTemplate(string aSettingsKey, CCUserSettings aUserSettings) :  base(aSettingsKey, aUserSettings)
        {
        }


        public CCServerSectionIMTemplate GetSnapshot()
        {
            // return synchronized snapshot of section

            lock (CCUserSettings.SyncConfigFileAccess)
            {
                // SettingsBase.Synchronized returns SettingsBase, so the result is cast back. The
                // new section then gets a cache built from this section's current CacheAccess.
                CCServerSectionIMTemplate section = (CCServerSectionIMTemplate)SettingsBase.Synchronized(new CCServerSectionIMTemplate(SettingsKey, UserSettings));
                section.Cache = new CCCache(CacheAccess);
                // The snapshot is left writable, so its setters accept values whatever this
                // section's own IsReadOnly is.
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
            return CCServerSectionType.IMTemplate;
        }

        #endregion



        #region archive

        /// <summary>
        /// Web client persists chat history?
        /// </summary>
        public bool ArchiveFinishedChats
        {
            // Defaults to true, so chats are archived unless the key is stored as false.
            get { return GetBool("ArchiveFinishedChats", true); }
            set
            {
                if(IsReadOnly)
                {
                    throw new System.InvalidOperationException("Section is read only.");
                }

                Set("ArchiveFinishedChats", value);
            }
        }

        /// <summary>
        /// Archive only group chats?
        /// </summary>
        public bool ArchiveGroupChatsOnly
        {
            get { return GetBool("ArchiveGroupChatsOnly", true); }
            set
            {
                if(IsReadOnly)
                {
                    throw new System.InvalidOperationException("Section is read only.");
                }

                Set("ArchiveGroupChatsOnly", value);
            }
        }

        #endregion


        #region file transfer

        /// <summary>
        /// Variables are used for allow/disallow modification.
        /// True is the default value newly assigned users.
        /// </summary>
        public bool AllowUserToModify
        {
            // Read-only here; it returns true when the key is absent.
            get { return GetBool("AllowUserToModify", true); }
        }

        /// <summary>
        /// Whether device apps may send attachments
        /// </summary>
        public bool AttachmentsAllow
        {
            get { return GetBool("AttachmentsAllow", true); }
        }

        /// <summary>
        /// Whether SQLServer supports FileTable Feature
        /// </summary>
        public bool IsFileTableEnabled
        {
            get { return GetBool("IsFileTableEnabled", false); }
        }

        /// <summary>
        /// Maximum number of MB of the attachments
        /// </summary>
        public int AttachmentsMaxSize
        {
            // Falls back to 10 when no value is stored. The value is returned unchecked, so 0 or a
            // negative stored number reaches callers as is.
            get { return GetInt("AttachmentsMaxSize", 10); }
        }

        #endregion
    }
}
