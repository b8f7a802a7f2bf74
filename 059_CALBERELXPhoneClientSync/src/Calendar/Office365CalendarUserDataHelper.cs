/*
 * Loads and saves one user's ClientSyncCalendarUserData with DataContractSerializer. The
 * constructor prepares a default record from the given AppId, TenantId and UserGuid, with
 * RememberAccount true. GetUserData returns the stored record. If the file is missing or its ids
 * differ from the default's, it overwrites the file with the default and returns the default; if
 * reading fails, it deletes the file and tries once more. Both methods lock a per-instance object,
 * so this lock orders only calls made through the same helper.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using CALBEREL.Atlas;
using System.IO.IsolatedStorage;
using CALBEREL.Atlas.Log;

namespace CALBEREL.XPhone.ClientSync.Calendar
{
    /// <summary>
    /// Keeps one user's settings as a DataContract file named after the UserGuid in the roaming
    /// AppData folder under CALBEREL\O365.
    /// </summary>
    public class Office365CalendarUserDataHelper
    {
        #region Constructor

        public Office365CalendarUserDataHelper(IATLog a_log, ATGuid a_appId, string a_tenantId, ATGuid a_userGuid)
        {
            Log = a_log;

            AppId = a_appId;
            TenantId = a_tenantId;
            UserGuid = a_userGuid;

            m_clientSyncCalendarUserData = new ClientSyncCalendarUserData();
            m_clientSyncCalendarUserData.AppId = AppId;
            m_clientSyncCalendarUserData.TenantId = TenantId;
            m_clientSyncCalendarUserData.UserGuid = UserGuid;
            m_clientSyncCalendarUserData.RememberAccount = true;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// FileMode.Create truncates an existing file. Exceptions from creating the folder, opening
        /// the file or serializing are logged and swallowed, so a caller cannot tell whether the
        /// write succeeded.
        /// </summary>
        public void PersistData(ClientSyncCalendarUserData a_userData)
        {
            try
            {
                lock (m_sync)
                {
                    // The file name is the string form of UserGuid inside the storage folder.
                    var t_strStoragePath = string.Format("{0}\\{1}", AccessDataToFilePath, UserGuid);
                    if (!Directory.Exists(AccessDataToFilePath))
                    {
                        Directory.CreateDirectory(AccessDataToFilePath);
                    }

                    using (System.IO.Stream fUserData = File.Open(t_strStoragePath, FileMode.Create))
                    {
                        DataContractSerializer t_serializer = new DataContractSerializer(typeof(ClientSyncCalendarUserData));
                        t_serializer.WriteObject(fUserData, a_userData);
                        fUserData.Close();
                        fUserData.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                Log.ERROR(e);
            }
        }

        public ClientSyncCalendarUserData GetUserData()
        {
            ClientSyncCalendarUserData t_totStorageData = null;

            var t_strStoragePath = String.Format("{0}\\{1}", AccessDataToFilePath, UserGuid);

            try
            {
                lock (m_sync)
                {
                    if (File.Exists(t_strStoragePath))
                    {
                        using (System.IO.Stream sUserData = File.Open(t_strStoragePath, FileMode.Open))
                        {
                            DataContractSerializer t_serializer = new DataContractSerializer(typeof(ClientSyncCalendarUserData));
                            t_totStorageData = (ClientSyncCalendarUserData)t_serializer.ReadObject(sUserData);
                            sUserData.Close();
                            sUserData.Dispose();
                        }
                    }
                }
                // When no file exists, the default is persisted and returned. The returned object
                // is the helper's own instance, so a caller's changes to it show up in later calls
                // that return or persist the default.
                if(t_totStorageData == null)
                {
                    PersistData(m_clientSyncCalendarUserData);
                    return m_clientSyncCalendarUserData;
                }
                else if (t_totStorageData != null && (!t_totStorageData.AppId.Equals(m_clientSyncCalendarUserData.AppId) || !String.Equals(t_totStorageData.TenantId, m_clientSyncCalendarUserData.TenantId) || !t_totStorageData.UserGuid.Equals(m_clientSyncCalendarUserData.UserGuid)))
                {
                    // Any difference in AppId, UserGuid or TenantId (compared case-sensitively
                    // with String.Equals) overwrites the stored record, including its Email, with
                    // the default.
                    PersistData(m_clientSyncCalendarUserData);
                    return m_clientSyncCalendarUserData;
                }
            }
            catch (Exception e)
            {
                // Only a failure while reading or deserializing gets here, because PersistData
                // swallows its own errors. Deleting the unreadable file means the single retry
                // finds no file, so it persists and returns the default. If the retry also fails,
                // its result, possibly null, is returned.
                if (File.Exists(t_strStoragePath))
                {
                    File.Delete(t_strStoragePath);
                }
                if (!m_isRetry)
                {
                    m_isRetry = true;
                    t_totStorageData = GetUserData();
                }
                Log.ERROR(e);
            }
            // Cleared on every exit that reaches this line, including the retry's own return, so
            // the next call can retry again.
            m_isRetry = false;
            return t_totStorageData;
        }
        #endregion Methods

        #region Members

        private readonly string AccessDataToFilePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), @"CALBEREL\O365");
        private bool m_isRetry;

        #endregion

        #region Injected members

        private readonly IATLog Log;

        private readonly ATGuid AppId;
        private readonly string TenantId;
        private readonly ATGuid UserGuid;

        private ClientSyncCalendarUserData m_clientSyncCalendarUserData;

        private object m_sync = new object();
        #endregion
    }
}
