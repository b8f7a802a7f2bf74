/*
 * Presents the user's master data (names, contact numbers, address, roles, photo and language) as
 * typed accessors over the section cache, with string fields defaulting to empty. Only Language
 * and Photo can be written, and both throw while IsReadOnly is set. Committing starts the base
 * commit and then writes the current language to the registry at once, without waiting for the
 * commit task. GetSnapshot gives a separate, writable copy built while holding the shared
 * config-file lock.
 */
using System;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.User;
using System.Configuration;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.ClientConfig
{

    [System.Configuration.SettingsProvider("System.Configuration.LocalFileSettingsProvider")]
    [SettingsGroupName("MasterData")]
    public class CCServerSectionMasterData : CCServerSectionBase
    {
        #region Construction

        internal CCServerSectionMasterData(string aSettingsKey, CCUserSettings aUserSettings) : base(aSettingsKey, aUserSettings)
        {
        }

        public CCServerSectionMasterData GetSnapshot()
        {
            // return synchronized snapshot of section

            lock (CCUserSettings.SyncConfigFileAccess)
            {
                // SettingsBase.Synchronized returns SettingsBase, so the result is cast back to
                // this type before the cache is attached.
                CCServerSectionMasterData section = (CCServerSectionMasterData)SettingsBase.Synchronized(new CCServerSectionMasterData(SettingsKey, UserSettings));
                section.Cache = new CCCache(CacheAccess);
                // The snapshot is left writable so that Language and Photo can be set on it.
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
            return CCServerSectionType.MasterData;
        }


        /// <summary>
        /// The MasterData section contains the language value. We have to write the registry value immediately.
        /// </summary>
        public override Task CommitChangesAsync(bool a_bTaskRun = true)
        {
            // The language is read before the base commit starts, so the registry gets the value
            // the section held when the commit was requested.
            string currentLanguage = Language;
            // This task is not awaited, so the registry write below runs right after the commit
            // starts, not after it completes.
            Task task = base.CommitChangesAsync(a_bTaskRun);

            // Any failure writing the registry is swallowed. The caller still gets the commit
            // task, and a registry problem never surfaces as an exception from this method.
            try
            {
                // Write language to registry immediately.
                UserSettings.WriteLanguageToRegistry(currentLanguage);
            }
            catch
            {
            }

            return task;
        }
        #endregion



        #region Primary Data

        /// <summary>
        /// Common primary user data
        /// </summary>

        public ATGuid Guid
        {
            // Returns ATGuid.EmptyGuid() when no guid is stored.
            get { return GetGuid("Guid", ATGuid.EmptyGuid()); }
        }

        public string FirstName
        {
            get { return GetString("FirstName", string.Empty); }
        }

        public string LastName
        {
            get { return GetString("LastName", string.Empty); }
        }

        public string AccountName
        {
            get { return GetString("AccountName", string.Empty); }
        }

        public string XmppAccount
        {
            // Falls back to the current XmppAddress, which itself falls back to empty. An account
            // that was never stored therefore returns the address.
            get { return GetString("XmppAccount", XmppAddress); }
        }

        public string XmppAddress
        {
            get { return GetString("XmppAddress", string.Empty); }
        }

        /// <summary>
        /// Not empty only when authenticated as Windows user via LDAP service.
        /// </summary>
        public string WindowsSid
        {
            get { return GetString("WindowsSid", string.Empty); }
        }

        /// <summary>
        /// must be set to PABX default language.
        /// </summary>
        public string Language
        {
            get
            {
                // Resolution order: the stored value, then the two-letter ISO name of the current
                // resource culture, then "de". Example: with nothing stored and a French resource
                // culture, the result is "fr".
                string storedLanguage = GetString("Language", string.Empty);
                if (storedLanguage.Length == 0)
                {
                    storedLanguage = ATResourceServices.CurrentResourceCultureInfo.TwoLetterISOLanguageName;

                    if (storedLanguage.Length == 0)
                    {
                        // This last fallback is used only when the culture also yields an empty
                        // name.
                        storedLanguage = "de";
                    }
                }

                return storedLanguage;
            }
            set
            {
                if (IsReadOnly)
                {
                    throw new InvalidOperationException("Section is read only.");
                }

                // Only the stored value changes here. The registry copy is written when
                // CommitChangesAsync runs.
                Set("Language", value);
            }
        }

        public string TelephoneNumber
        {
            get { return GetString("TelephoneNumber", string.Empty); }
        }

        public string MobileTelephoneNumber
        {
            get { return GetString("MobileTelephoneNumber", string.Empty); }
        }

        public string HomeOfficeNumber
        {
            get { return GetString("HomeOfficeNumber", string.Empty); }
        }

        public string HomePhoneNumber
        {
            get { return GetString("HomePhoneNumber", string.Empty); }
        }


        public string FaxNumber
        {
            get { return GetString("FaxNumber", string.Empty); }
        }

        public string Email
        {
            get { return GetString("Email", string.Empty); }
        }

        public string Department
        {
            get { return GetString("Department", string.Empty); }
        }

        public string Company
        {
            get { return GetString("Company", string.Empty); }
        }

        public string Street
        {
            get { return GetString("Street", string.Empty); }
        }

        public string PostalCode
        {
            get { return GetString("PostalCode", string.Empty); }
        }

        public string City
        {
            get { return GetString("City", string.Empty); }
        }

        public string Country
        {
            get { return GetString("Country", string.Empty); }
        }

        public string Salutation
        {
            get { return GetString("Salutation", string.Empty); }
        }

        public string Title
        {
            get { return GetString("Title", string.Empty); }
        }

        public string Position
        {
            get { return GetString("Position", string.Empty); }
        }

        public string RoomNumber
        {
            get { return GetString("RoomNumber", string.Empty); }
        }

        public bool HasPhoto
        {
            get { return GetBool("HasPhoto", false); }
        }

        public byte[] Photo
        {
            get
            {
                // An empty stored string means no photo and yields null, not an empty array.
                string cache = GetString("Photo", string.Empty);
                if (cache.Length == 0)
                {
                    return null;
                }

                try
                {
                    // A stored value that throws during conversion also yields null, so a corrupt
                    // photo is reported the same way as a missing one.
                    return ATPhotoHelper.ConvertFromBase64(cache, true);
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                if (IsReadOnly)
                {
                    throw new System.InvalidOperationException("Section is read only.");
                }

                // Unlike the other setters, this writes straight into CacheAccess under "Photo",
                // the key the getter reads.
                string cache = ATPhotoHelper.ConvertToBase64(value);
                CacheAccess["Photo"] = cache;
            }
        }


        public ATUserRelationshipRoleEnum RelationshipRole
        {
            // The stored int is cast back without a range check. Normal is used when the key is
            // absent.
            get { return (ATUserRelationshipRoleEnum)GetInt("RelationshipRole", (int)ATUserRelationshipRoleEnum.Normal); }
        }

        public ATUserSecurityMode SecurityMode
        {
            get { return (ATUserSecurityMode)GetInt("SecurityMode", (int)ATUserSecurityMode.None); }
        }

        public ATUserLoginMode LoginMode
        {
            // The default ORs two flags, so a user with no stored mode gets both Atlas and Windows
            // login.
            get { return (ATUserLoginMode)GetInt("LoginMode", (int)(ATUserLoginMode.Atlas | ATUserLoginMode.Windows)); }
        }

        public string UserDefined1
        {
            get { return GetString("UserDefined1", string.Empty); }
        }

        public string UserDefined2
        {
            get { return GetString("UserDefined2", string.Empty); }
        }

        public string UserDefined3
        {
            get { return GetString("UserDefined3", string.Empty); }
        }

        public string UserDefined4
        {
            get { return GetString("UserDefined4", string.Empty); }
        }


        #endregion
    }
}
