/*
 * Holds tenant, application and user settings for Office 365 sign-in and saves or loads them as
 * DataContract XML under the roaming application data folder, in one file per GUID. The
 * parameterless PersistData and ReadData use the fixed CurrentUserGuid as the file name, so both
 * work on one shared file. Reading returns a new instance and leaves the one it was called on
 * unchanged.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Log;


namespace CALBEREL.ClientSync.EWS.Authentication
{
  [Serializable]
  public class EWSTokenUserData
  {
    #region Constants

    public const string CurrentUserGuid = "59B05B91-E30B-434C-9129-4575D01476F1";

    #endregion

    #region Construction

    public EWSTokenUserData(string a_tenantId, string a_appID)
    {
      AppId = a_appID;
      TenantId = a_tenantId;
      // Same scope list the token controller requests; PermissionsScope hands out copies, so
      // callers cannot change the stored array.
      m_permissionsScope = new string[] { "User.Read", "https://outlook.office365.com/EWS.AccessAsUser.All" };        
    }

    #endregion

    #region OAuth authentication data

    public string AppId { get; set; }

    public string Description { get; set; }

    public string TenantId { get; set; }
    
    public string[] PermissionsScope { get { return m_permissionsScope == null ? null : (string[])m_permissionsScope.Clone(); } }

    public string UserAccount { get; set; }

    #endregion

    #region AccessData read and write

    public bool PersistData()
    {
      Guid userGuid = new Guid(CurrentUserGuid);
      return PersistData(userGuid);
    }

    public EWSTokenUserData ReadData()
    {
      Guid userGuid = new Guid(CurrentUserGuid);
      return ReadData(userGuid);
    }

    /// <summary>
    /// Creates the folder if needed and replaces any existing file for a_userGuid; any IO or
    /// serialization exception is logged and gives false.
    /// </summary>
    public bool PersistData(Guid a_userGuid)
    {
      try
      {
        // m_sync belongs to this instance, so the lock orders only calls made on the same object.
        lock (m_sync)
        {
          string filePath = string.Format("{0}\\{1}", AccessDataToFilePath, a_userGuid);
          if (!Directory.Exists(AccessDataToFilePath))
          {
            Directory.CreateDirectory(AccessDataToFilePath);
          }

          using (Stream stream = File.Open(filePath, FileMode.Create))
          {
            // Because the type is [Serializable] and carries no DataContract attributes, the
            // serializer writes its fields, including the backing fields of the auto-properties.
            DataContractSerializer serializer = new DataContractSerializer(typeof(EWSTokenUserData));
            serializer.WriteObject(stream, this);
            stream.Close();
            stream.Dispose();
          }
          return true;
        }
      }
      catch (Exception ex)
      {
        Logger.ERROR(ex);
      }
      return false;
    }

    /// <summary>
    /// Returns null when the file does not exist or reading fails; otherwise a fresh instance
    /// deserialized from the file.
    /// </summary>
    public EWSTokenUserData ReadData(Guid a_userGuid)
    {
      EWSTokenUserData data = null;
      try
      {
        lock (m_sync)
        {
          string filePath = string.Format("{0}\\{1}", AccessDataToFilePath, a_userGuid);
          if (File.Exists(filePath))
          {
            using (Stream stream = File.Open(filePath, FileMode.Open))
            {
              DataContractSerializer serializer = new DataContractSerializer(typeof(EWSTokenUserData));
              data = ((EWSTokenUserData)serializer.ReadObject(stream));
              stream.Close();
              stream.Dispose();
            }
          }
        }
      }
      catch (Exception ex)
      {
        Logger.ERROR(ex);
      }
      return data;
    }
    #endregion


    #region Internals
    protected IATLog Logger
    {
      get { return Log.EWSLibrary; }
    }
    #endregion

    #region Members
    private readonly string[] m_permissionsScope;
    /// <summary>
    /// Folder holding the per-GUID files; each file is named by the GUID's default string form.
    /// </summary>
    protected readonly string AccessDataToFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"CALBEREL\O365");

    private object m_sync = new object();
    #endregion
  }

}
