/*
 * Serializable Graph settings holding the app id, tenant and a fixed scope list. They are saved
 * and loaded per user GUID as a BinaryFormatter file under a roaming AppData subfolder. Save and
 * load both lock a per-instance object and log errors instead of throwing. ReadData yields a
 * separate deserialized instance, or null when there is no file or the read fails.
 */
using CALBEREL.XPGraphAPILibrary.Access;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;


namespace CALBEREL.Office365.CalendarSync.Authorization
{
    [Serializable]
    public class GraphCalSyncUserData : GraphAccessUserData
    {
        readonly string[] m_permissionsScope;
        public override string[] PermissionsScope => m_permissionsScope;

        /// <summary>
        /// Serializes calls on this instance only; it does not coordinate separate instances that
        /// use the same file.
        /// </summary>
        object m_sync = new object();

        /// <summary>
        /// Folder for all users' files; each file is named by the GUID's default string form.
        /// </summary>
        readonly string AccessDataToFilePath =
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "CALBEREL\\O365");

        public GraphCalSyncUserData(
            ATGuid a_clientID,
            string a_tenantId)
        {
            AppId = a_clientID;
            TenantId = a_tenantId;

            // Every instance gets these same four scopes.
            m_permissionsScope = new[] { "user.read", "User.ReadBasic.All", "Calendars.ReadWrite", "MailboxSettings.ReadWrite" };
        }

        public void PersistData(Guid a_userGuid) 
        {
            try
            {
                lock (m_sync)
                {
                    string filePath = $"{AccessDataToFilePath}\\{a_userGuid}";
                    if (!Directory.Exists(AccessDataToFilePath))
                    {
                        Directory.CreateDirectory(AccessDataToFilePath);
                    }
                    // FileMode.Create truncates an existing file, so each save fully replaces the
                    // earlier one.
                    using (Stream stream = File.Open(filePath, FileMode.Create))
                    {
                        BinaryFormatter bFormatter = new BinaryFormatter();
                        // Serializes this whole object, including the inherited app id and tenant.
                        bFormatter.Serialize(stream, this);
                        stream.Close();
                        stream.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Office365CalendarSync.ERROR(ex);
            }
        }

        public GraphCalSyncUserData? ReadData(Guid a_userGuid)
        {
            GraphCalSyncUserData? cfg = null;
            try
            {
                lock (m_sync)
                {
                    string filePath = $"{AccessDataToFilePath}\\{a_userGuid}";
                    if (File.Exists(filePath))
                    {
                        using (Stream stream = File.Open(filePath, FileMode.Open))
                        {
                            BinaryFormatter bFormatter = new BinaryFormatter();
                            cfg = (GraphCalSyncUserData?)bFormatter.Deserialize(stream);//NOSONAR
                            stream.Close();
                            stream.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Office365CalendarSync.ERROR(ex);
            }
            // Null when the file is absent or deserialization throws.
            return cfg;
        }
    }
}
