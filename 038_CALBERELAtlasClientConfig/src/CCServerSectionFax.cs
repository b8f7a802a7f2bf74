using System;
using CALBEREL.Atlas.Log;
using System.Collections.Generic;
using CALBEREL.Atlas.UMS;
using System.Configuration;
using CALBEREL.Atlas.User;


namespace CALBEREL.Atlas.ClientConfig
{

    /// <summary>
    /// Fax settings read from the server-synchronized cache. Most values are read-only here; the
    /// few with setters can only be changed on a snapshot from GetSnapshot, because the setters
    /// throw while IsReadOnly is set.
    /// </summary>
    [System.Configuration.SettingsProvider("System.Configuration.LocalFileSettingsProvider")]
    [SettingsGroupName("Fax")]
    public class CCServerSectionFax : CCServerSectionBase
    {


        /// <summary>
        /// Rebuilt as a whole new list in OnCacheChanged and never changed in place, so a reference
        /// already handed out by Coverpages keeps its old contents.
        /// </summary>
        List<UMSFaxCoverPage> m_Coverpages = new List<UMSFaxCoverPage>();

        #region Construction

        internal CCServerSectionFax(string aSettingsKey, CCUserSettings aUserSettings) : base(aSettingsKey, aUserSettings)
        {
        }

        /// <summary>
        /// Builds a new section under the config file lock, with its own CCCache copied from this
        /// section's cache, and clears IsReadOnly so the setters can be used. Changes made to the
        /// snapshot stay in its copy until they are committed.
        /// </summary>
        public CCServerSectionFax GetSnapshot()
        {
            // return synchronized snapshot of section

            lock (CCUserSettings.SyncConfigFileAccess)
            {
                CCServerSectionFax section = (CCServerSectionFax)SettingsBase.Synchronized(new CCServerSectionFax(SettingsKey, UserSettings));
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
            return CCServerSectionType.Fax;
        }

        /// <summary>
        /// Runs when the cached values change. The list is swapped under SyncSection so that a
        /// reader never sees a half-built list.
        /// </summary>
        internal override void OnCacheChanged()
        {
            lock (SyncSection)
            {
                m_Coverpages = BuildListCoverpagesFromCache();
            }
        }


        #endregion



        #region Transmission

        public string SmtpDomain
        {
            get { return GetString("SmtpDomain", string.Empty); }
        }

        public bool AllowEditSmtpDomain
        {
            get { return GetBool("AllowEditSmtpDomain", false); }
        }


        public bool AllowEditConfirmationWithFaxCopy
        {
            get { return GetBool("AllowEditConfirmationWithFaxCopy", false); }
        }

        #endregion


        #region Coverpage


        /// <summary>
        /// Returns the current list itself, not a copy. The lock only guards the read of the
        /// reference; after a cache change the caller still holds the old list.
        /// </summary>
        public IReadOnlyList<UMSFaxCoverPage> Coverpages
        {
            get
            {
                lock (SyncSection)
                {
                    return m_Coverpages;
                }
            }
        }

        /// <summary>
        /// Reads entries stored under indexed keys such as "cp/Name/0" and "cp/Name/1" for a count
        /// of 2. If any field of entry i is missing, the method stops and returns entries 0 to i-1.
        /// A count of zero or a missing count gives an empty list.
        /// </summary>
        private List<UMSFaxCoverPage> BuildListCoverpagesFromCache()
        {
            CCUserSettings.CltLog.TRACE("Build list coverpages");

            List<UMSFaxCoverPage> listCoverpages = new List<UMSFaxCoverPage>();
            try
            {
                if (!CacheAccess.TryGetValue("cp/Count", out string strElemCount))
                {
                    return listCoverpages;
                }


                // A count that is not a number throws here. The catch below then turns this into
                // an empty list, not a partial one.
                int nCount = int.Parse(strElemCount);

                for (int i = 0; i < nCount; i++)
                {
                    // For i = 3 this gives "/3", so the key becomes "cp/Guid/3".
                    string strIndex = "/" + i;

                    // Guid
                    if (!Get("cp/Guid" + strIndex, out ATGuid cpGuid))
                    {
                        return listCoverpages;
                    }

                    // Name
                    if (!Get("cp/Name" + strIndex, out string strCoverpageName))
                    {
                        return listCoverpages;
                    }

                    // Description
                    if (!Get("cp/Description" + strIndex, out string strCoverpageDescription))
                    {
                        return listCoverpages;
                    }

                    // LastModify
                    if (!Get("cp/LastModify" + strIndex, out DateTime cpLastModify))
                    {
                        return listCoverpages;
                    }

                    // FileName
                    if (!Get("cp/FileName" + strIndex, out string strFileName))
                    {
                        return listCoverpages;
                    }

                    // IsDefault
                    if (!Get("cp/IsDefault" + strIndex, out bool bDefault))
                    {
                        return listCoverpages;
                    }


                    // The LastModify value is checked for presence but is not passed to the cover
                    // page.
                    UMSFaxCoverPage newCoverPage = new UMSFaxCoverPage(cpGuid, strCoverpageName, strCoverpageDescription, strFileName)
                    {
                        IsDefault = bDefault
                    };
                    listCoverpages.Add(newCoverPage);
                }
            }
            catch (Exception)
            {
                // Any exception drops every entry already read, so a failure partway through gives
                // an empty list.
                listCoverpages = new List<UMSFaxCoverPage>();
            }

            return listCoverpages;
        }


        #endregion


        #region Default Values



        /// <summary>
        /// The fax number which is used if the user does not have a fax number set.
        /// </summary>
        public string FaxNumber
        {
            get { return GetString("FaxNumber", string.Empty); }
        }

        public ATUserUmsCallingNumberSource FaxCallingNumberSource
        {
            // The stored int is cast straight to the enum. A value with no named member still
            // passes unchanged.
            get { return (ATUserUmsCallingNumberSource)GetInt("FaxCallingNumberSource", (int)ATUserUmsCallingNumberSource.UserMasterData); }
        }




        /// <summary>
        /// Headline of the outgoing fax.
        /// </summary>
        public string Headline
        {
            get { return GetString("Headline", string.Empty); }
            set
            {
                if (IsReadOnly)
                {
                    throw new InvalidOperationException("Section is read only.");
                }

                Set("Headline", value);
            }
        }

        /// <summary>
        /// Whether the headline may be changed by the user.
        /// </summary>
        public bool AllowUserToModifyHeadLine
        {
            get { return GetBool("AllowUserToModifyHeadLine", false); }
        }


        /// <summary>
        /// Allowed values for FaxCreation. The getter returns an empty string when nothing is
        /// stored, and that is neither constant.
        /// </summary>
        public abstract class Const
        {
            public const string FaxCreationClient = "Client";
            public const string FaxCreationServer = "Server";
        }

        /// <summary>
        /// Where the coverpage is generated.
        /// CCServerSectionFax.Const.FaxCreationClient: On the client side
        /// CCServerSectionFax.Const.FaxCreationServer: On the desktop server.
        /// </summary>
        public string FaxCreation
        {
            get { return GetString("FaxCreation", string.Empty); }
            set
            {
                if (IsReadOnly)
                {
                    throw new InvalidOperationException("Section is read only.");
                }

                Set("FaxCreation", value);
            }
        }

        /// <summary>
        /// Whether the generation of the coverpage may be changed by the user.
        /// </summary>
        public bool AllowUserToModifyFaxCreation
        {
            get { return GetBool("AllowUserToModifyFaxCreation", false); }
        }


        /// <summary>
        /// The guid of the active coverpage.
        /// </summary>
        public ATGuid ActiveCoverPage
        {
            // When nothing is stored, falls back to the value defined for "no cover page".
            get { return GetGuid("ActiveCoverPage", UMS.UMSClientDefines.FaxCoverPageDefines.NoFaxCoverPageGuid); }
            set
            {
                if (IsReadOnly)
                {
                    throw new InvalidOperationException("Section is read only.");
                }

                Set("ActiveCoverPage", value);
            }
        }

        /// <summary>
        /// Whether the active coverpage is changeable by the user.
        /// </summary>
        public bool AllowChangeCoverpage
        {
            get { return GetBool("AllowChangeCoverpage", false); }
        }



        /// <summary>
        /// Send a message to the user, when the fax was successfully sent.
        /// </summary>
        public bool NotificationIfSuccessSend
        {
            get { return GetBool("NotificationIfSuccessSend", false); }
            set
            {
                if (IsReadOnly)
                {
                    throw new InvalidOperationException("Section is read only.");
                }

                Set("NotificationIfSuccessSend", value);
            }
        }

        /// <summary>
        /// Send a message to the user if the fax was not successfully sent.
        /// </summary>
        public bool NotificationIfFailed
        {
            get { return GetBool("NotificationIfFailed", false); }
            set
            {
                if (IsReadOnly)
                {
                    throw new InvalidOperationException("Section is read only.");
                }

                Set("NotificationIfFailed", value);
            }
        }

        /// <summary>
        /// Add a fax attachment to the notification message.
        /// (valid if NotificationIfSuccessSend or NotificationIfFailed are set to true)
        /// </summary>
        public bool NotificationWithAttachment
        {
            get { return GetBool("NotificationWithAttachment", false); }
            set
            {
                if (IsReadOnly)
                {
                    throw new InvalidOperationException("Section is read only.");
                }

                Set("NotificationWithAttachment", value);
            }
        }

        /// <summary>
        /// Send a SMS notification, in addition to the specified notification
        /// </summary>
        public bool SmsNotification
        {
            get { return GetBool("SmsNotification", false); }
            set
            {
                if (IsReadOnly)
                {
                    throw new InvalidOperationException("Section is read only.");
                }

                Set("SmsNotification", value);
            }
        }


        /// <summary>
        /// Whether the user may modify SmsNotification
        /// </summary>
        public bool AllowUserToModifySMSNotification
        {
            get { return GetBool("AllowUserToModifySMSNotification", false); }
        }


        #endregion


        #region Receipt

        /// <summary>
        /// List of email addresses to send the receipt to if fax was transferred. Separated by semicolon.
        /// </summary>
        public string FaxReceiptEmailList
        {
            get { return GetString("FaxReceiptEmailList", string.Empty); }
            set
            {
                if (IsReadOnly)
                {
                    throw new InvalidOperationException("Section is read only.");
                }

                Set("FaxReceiptEmailList", value);
            }
        }


        /// <summary>
        /// Fax receipt email source.
        /// </summary>
        public ATUserUmsMailForwardingSource FaxReceiptSource
        {
            // With no stored value, defaults to the user's own and the manager's mail address.
            get { return (ATUserUmsMailForwardingSource)GetInt("FaxReceiptSource", (int)ATUserUmsMailForwardingSource.OwnAndManagerMailAddress); }
            set
            {
                if (IsReadOnly)
                {
                    throw new InvalidOperationException("Section is read only.");
                }

                Set("FaxReceiptSource", (int)value);
            }
        }

        /// <summary>
        /// Flag to allow the user to edit own email address in forwarding dialog
        /// </summary>
        public bool FaxReceiptAllowUserReceiptToOwnMailAddress
        {
            get { return GetBool("FaxReceiptAllowUserReceiptToOwnMailAddress", false); }
        }

        /// <summary>
        /// Flag to allow the user to edit other email addresses in forwarding dialog
        /// </summary>
        public bool FaxReceiptAllowUserReceiptToOtherMailAddress
        {
            get { return GetBool("FaxReceiptAllowUserReceiptToOtherMailAddress", false); }
        }


        #endregion




    }



}
