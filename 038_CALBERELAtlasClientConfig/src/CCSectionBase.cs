using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using CALBEREL.Atlas.Log;
using System.Threading.Tasks;
using System.Globalization;

namespace CALBEREL.Atlas.ClientConfig
{
  /// <summary>
  /// Base class for client configuration sections
  /// </summary>
  public abstract class CCSectionBase : ApplicationSettingsBaseWrapper
  {
    internal readonly object SyncSection;

    /// <summary>
    /// Returns a snapshot of the section
    /// </summary>
    public abstract CCSectionBase GetBaseSnapshot();

    internal CCUserSettings UserSettings { get; set; }

    internal CCSectionBase(string aSettingsKey, CCUserSettings aUserSettings)
      : base(aSettingsKey)
    {
      UserSettings = aUserSettings;
      SyncSection = new object();
      // Every section starts read-only. A writable section must be obtained through a path that
      // sets IsReadOnly to false.
      IsReadOnly = true;
      CacheWeb = null;

      // In server-only mode, all cache access goes to an in-memory CCCache that is never written
      // to the settings file.
      if (aUserSettings.Flags.HasFlag(CCUserSettings.InitFlag.SaveOnlyOnServer) == true)
      {
        CacheWeb = new CCCache();
      }

      // The configuration property is currently bound (think autoload) to every section
      // even those not created for instance by calling CreateEntry<CCEntryGlobalPhoneNoList>
      // Therefore CacheAccess occurs everywhere leading possibly to an exception, if we
      // use a config file maintained by an older client version
      lock (CCUserSettings.SyncConfigFileAccess)
      {
        // The cache is cleared under the file lock because reading CacheAccess may touch the
        // settings file through the bound property.
        CacheAccess.Clear();
      }
    }

    protected CCCache CacheWeb { get; set; }


    /// <summary>
    /// Read-only section are read-only due to the following restrictions
    /// <ul>
    /// <li>The object is client-internally shared by multiple other code fragments, so any change must be made an a copy</li>
    /// <li>A new configuration must be read (ReloadLocal) and then be saved (SaveLocal) or committed at the server (CommitChanges)</li>
    /// </ul>
    /// For coding convenience the read property is indicated by an method argument
    /// </summary>
    public bool IsReadOnly { get; internal set; }

    /// <summary>
    /// raised when the content of a section has been modified, but has not been committed to the server
    /// </summary>
    internal virtual void OnCacheChanged()
    {
    }

    /// <summary>
    /// Reload a new configuration from local part (i.e. client configuration file)
    /// For ServerConfigAlways (type V1) sections this a NOP
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1716", Justification = "Reload as a method name conflicts with VB.NET keyword but is used in C# and VB.NET")]
    internal virtual void ReloadLocal()
    {
      try
      {
        CCUserSettings.CltLog.TRACE("Read section {0} {1} from config file, flags {2}",
                                    new object[] { GetType().Name, SettingsKey, UserSettings.Flags }, ATLogEventType.Information);
        // Server-only sections have no local file, so reloading does nothing for them.
        if (UserSettings.Flags.HasFlag(CCUserSettings.InitFlag.SaveOnlyOnServer) == true)
        {
          return;
        }

        lock (CCUserSettings.SyncConfigFileAccess)
        {
          // The base reload of ApplicationSettingsBase is reached here directly, bypassing the
          // hiding Reload below that throws.
          base.Reload();
          // The base reload only drops the values; the file is read at the next access, made here
          // so that the read takes place under the lock as well.
          GC.KeepAlive(CacheAccess);
        }
      }
      catch (System.Exception ex)
      {
        CCUserSettings.CltLog.ERROR(ex);
        throw new CCException(ResX.Ids_CannotReadConfigObj, ex);
      }
    }

    /// <summary>
    /// Save (replace) current local section state to local part (i.e. client configuration file)
    /// For ServerConfigAlways (type V1) sections this a NOP
    /// </summary>
    internal virtual void SaveLocal()
    {
      try
      {
        CCUserSettings.CltLog.TRACE("Save section {0} {1} in config file, flags {2}",
                                    new object[] { GetType().Name, SettingsKey, UserSettings.Flags }, ATLogEventType.Information);

        // Server-only sections skip the file save entirely. Their data lives only in CacheWeb.
        if (UserSettings.Flags.HasFlag(CCUserSettings.InitFlag.SaveOnlyOnServer) == true)
        {
          return;
        }

        SaveBase();
      }
      catch (UnauthorizedAccessException)
      {
        // After an access failure, this forces reads and writes of every property and removes the
        // roaming config file. One more save is then attempted, and if that save fails too, the
        // exception propagates without being wrapped.
        TryGetFullControlAccess();

        CCUserSettings.CltLog.TRACE("Save section {0} {1} in config file (2nd try due to UnauthorizedAccessException), flags {2}",
                                    new object[] { GetType().Name, SettingsKey, UserSettings.Flags }, ATLogEventType.Information);
        SaveBase();
      }
      catch (System.Exception ex)
      {
        CCUserSettings.CltLog.ERROR(ex);
        throw new CCException(ResX.Ids_CannotSaveConfigObj, ex);
      }
    }

    private void SaveBase()
    {
      // Erzeugen des XML-Persistenz-Dokuments
      lock (CCUserSettings.SyncConfigFileAccess)
      {
        // This calls the base save directly, because the public Save override in this class always
        // throws.
        base.Save();
      }
    }

    private void TryGetFullControlAccess()
    {
      // Id 45497 - It is not guaranteed that a save operation causes an exceptions,
      // possibly because an existing settings file is overwritten, so trigger this
      // exception also by reading the settings and saving them, if not already
      // cached
      foreach (SettingsProperty property in this.Properties)
      {
        // Requires Read access
        if (property.DefaultValue != this[property.Name])
        {
          // Requires write access if defaultvalue is not the current value
          this[property.Name] = this[property.Name];
        }
      }

      // Only the per-user roaming configuration file is deleted. A failed delete is logged and
      // ignored.
      string configFilePath = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoaming).FilePath;

      try
      {
        if (System.IO.File.Exists(configFilePath))
        {
          System.IO.File.Delete(configFilePath);
        }
      }
      catch (System.Exception ex)
      {
        CCUserSettings.CltLog.ERROR(ex);
      }
    }

    /// <summary>
    /// Upgrade local configuration setting (i.e. client configuration file) into a new release.
    /// A NOP for ServerConfigAlways (type V1) sections
    /// </summary>
    internal virtual void UpgradeLocal()
    {
      try
      {
        CCUserSettings.CltLog.TRACE("Upgrade section {0} {1} in config file, flags {2}",
                                    new object[] { GetType().Name, SettingsKey, UserSettings.Flags }, ATLogEventType.Information);

        // Server-only sections have no local file to upgrade.
        if (UserSettings.Flags.HasFlag(CCUserSettings.InitFlag.SaveOnlyOnServer) == true)
        {
          return;
        }

        lock (CCUserSettings.SyncConfigFileAccess)
        {
          // The base Upgrade is used here while the hiding Upgrade member below throws.
          base.Upgrade();
        }
      }
      catch (System.Exception ex)
      {
        CCUserSettings.CltLog.ERROR(ex);
        throw new CCException(ResX.Ids_CannotSaveConfigObj, ex);
      }
    }

    #region User Settings

    // Only the user scoped section "Cache" can be bound to a section property

    /// <summary>
    /// Returns/sets internal cache with key/value pair strings
    /// </summary>
    [UserScopedSetting]
    public CCCache Cache
    {
      get
      {
        // In server-only mode, the getter and setter work on CacheWeb and never touch the settings
        // file.
        if (UserSettings.Flags.HasFlag(CCUserSettings.InitFlag.SaveOnlyOnServer) == true)
        {
          return CacheWeb;
        }

        return (CCCache)this["Cache"];
      }
      set
      {
        if (UserSettings.Flags.HasFlag(CCUserSettings.InitFlag.SaveOnlyOnServer) == true)
        {
          CacheWeb = value;
        }
        else
        {
          this["Cache"] = value;
        }
      }
    }

    internal CCCache CacheAccess
    {
      get
      {
        if (UserSettings.Flags.HasFlag(CCUserSettings.InitFlag.SaveOnlyOnServer) == true)
        {
          return CacheWeb;
        }

        // Section created with Create<CCSectionAdmin>for instance which does not have user scoped proerty Cache
        if (this["Cache"] == null)
        {
          this["Cache"] = new CCCache();
        }

        return (CCCache)this["Cache"];
      }
    }

    /// <summary>
    /// Determines if a client scope upgrade is required.
    /// </summary>
    [System.Configuration.UserScopedSetting]
    [System.Configuration.DefaultSettingValue("True")]
    public bool LocalUpgradeRequired
    {
      get
      {
        // Server-only sections never report a local upgrade as required, and writes to this
        // property are ignored for them.
        if (UserSettings.Flags.HasFlag(CCUserSettings.InitFlag.SaveOnlyOnServer) == true)
        {
          return false;
        }

        return (bool)this["LocalUpgradeRequired"];
      }
      set
      {
        if (UserSettings.Flags.HasFlag(CCUserSettings.InitFlag.SaveOnlyOnServer) == true)
        {
          return;
        }

        this["LocalUpgradeRequired"] = value;
      }
    }
    #endregion
    #region Switche off base save/load

    /// <summary>
    /// Public saving is disabled. Local persistence must go through SaveLocal or
    /// CommitChangesAsync.
    /// </summary>
    public override void Save()
    {
      CCUserSettings.CltLog.TRACE("Save section {0} in config file, ReadOnly {1}",
        new object[] { GetType().Name, IsReadOnly }, ATLogEventType.Information);

      throw new CCException(ResX.Ids_CannotSaveConfigObj, new NotSupportedException());
    }

    /// <summary>
    /// Hide no longer used Reload in favor of ReloadLocal
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1716", Justification = "Reload as a method name conflicts with VB.NET keyword but is used in C# and VB.NET")]
    [Obsolete()]
    private new void Reload()
    {
      CCUserSettings.CltLog.TRACE("Reload section {0} from config file",
        new object[] { GetType().Name }, ATLogEventType.Information);

      // Calling this throws. Use ReloadLocal.
      throw new CCException(ResX.Ids_CannotSaveConfigObj, new NotSupportedException());
    }

    /// <summary>
    /// Hide no longer used Upgrade in favor of UpgradeLocal
    /// </summary>
    [Obsolete()]
    private new void Upgrade()
    {
      CCUserSettings.CltLog.TRACE("Upgrade section {0} in config file",
        new object[] { GetType().Name }, ATLogEventType.Information);

      // Calling this throws. Use UpgradeLocal.
      throw new CCException(ResX.Ids_CannotSaveConfigObj, new NotSupportedException());
    }

    /// <summary>
    /// Hide no longer used Reset in favor of UpgradeLocal
    /// </summary>
    [Obsolete()]
    private new void Reset()
    {
      CCUserSettings.CltLog.TRACE("Reset section {0} in config file",
        new object[] { GetType().Name }, ATLogEventType.Information);

      // Calling this throws. No reset path is provided.
      throw new CCException(ResX.Ids_CannotSaveConfigObj, new NotSupportedException());
    }

    #endregion

    /// <summary>Returns if the section is server side data (from the server) or not.</summary>
    public virtual bool IsServerSection
    {
      // Derived sections holding server data override this to return true.
      get { return false; }
    }

    /// <summary>
    /// Replace local section with modified section e.g. when the setting has been committed at the server.
    /// </summary>
    /// <param name="a_bTaskRun">specify false when sequential section commits are required, this is the case when Upgrade must
    /// commit a section for instance, since it is documented that 2 concurrent TaskRun calls can result in lower thread
    /// count when the those tasks are run with task.Wait()</param>
    public virtual Task CommitChangesAsync(
      bool a_bTaskRun = true)
    {
      try
      {
        CCUserSettings.CltLog.TRACE("CommitChangesAsync base section {0}, ReadOnly={1}, TaskRun={2}",
                                    new object[] { GetType().Name, IsReadOnly, a_bTaskRun }, ATLogEventType.Information);
        // A read-only section is shared, so a commit has to be made on a writable copy.
        if (IsReadOnly)
        {
          throw new InvalidOperationException("Section is read only.");
        }

        // This marker is written before the local save and before the change check, so it is part
        // of both the saved file and the compared section.
        Set("!VersionClient", 124);
        // The local file is saved before the change check. A commit with unchanged data is still
        // persisted locally even though nothing is replaced.
        SaveLocal();

        // When nothing changed, OnCacheChanged is not raised and ReplaceSection is not called.
        if (UserSettings.IsSectionChanged(this) == false)
        {
          CCUserSettings.CltLog.TRACE("Section data of {0} not changed", new object[] { GetType().Name }, ATLogEventType.Information);
          // Return before raising changed event
          return Task.FromResult(false);
        }

        OnCacheChanged();

        // With a_bTaskRun false, the replacement runs synchronously on the calling thread and the
        // returned task is already complete. Use this when commits must run in order.
        if (a_bTaskRun)
        {
          // Exceptions thrown by ReplaceSection inside this task surface through the returned
          // Task, not through the catch block below.
          return Task.Run(() =>
          {
            UserSettings.ReplaceSection(this);
            return;
          });
        }

        UserSettings.ReplaceSection(this);
        return Task.FromResult(false);
      }
      catch (System.Exception ex)
      {
        CCUserSettings.CltLog.ERROR(ex);
        throw new CCException(ResX.Ids_CannotSaveConfigObj, ex);
      }
    }

    #region Get*

    public bool Get(string aKey, out bool aValue)
    {
      if (aKey == null)
      {
        throw new ArgumentNullException("aKey");
      }

      aValue = false;

      string value;

      // The settings key will be converted to lower case internally, thus we must look in the converted string as well
      // Earlier versions than and including 6.0.19 store keys in mixed case as we didn't know better
      if ((this.CacheAccess.TryGetValue(aKey, out value) == false) && (this.CacheAccess.TryGetValue(aKey.ToLower(), out value) == false))
      {
        return false;
      }

      try
      {
        // Minimum must be Boolean.TrueString/False
        aValue = System.Convert.ToBoolean(value);
        return true;
      }
      catch (System.Exception ex)
      {
        // Compatibility to Boolean.TrueString/False but some sections store
        // bool values as string 1/false
        if (value == "1")
        {
          aValue = true;
          return true;
        }
        if (value == "0")
        {
          aValue = false;
          return true;
        }
        CCUserSettings.CltLog.ERROR(ex);
        return false;
      }
    }

    /// <summary>
    /// Returns value of defined key
    /// when key does not exists the defaultvalue
    /// </summary>
    /// <param name="aKey">name of data</param>
    /// <param name="aDefaultValue">value if no data found</param>
    public bool GetBool(string aKey, bool aDefaultValue)
    {
      bool value;
      if (Get(aKey, out value) == false)
      {
        return aDefaultValue;
      }
      return value;
    }

    /// <summary>
    /// Returns value of defined key
    /// when key does not exists the defaultvalue
    /// </summary>
    /// <param name="aKey">name of data</param>
    /// <param name="aDefaultValue">value if no data found</param>
    public bool? GetBool(string aKey, bool? aDefaultValue)
    {
      bool value;
      if (Get(aKey, out value) == false)
      {
        return aDefaultValue;
      }
      return value;
    }

    /// <summary>
    /// Returns value of defined key
    /// </summary>
    /// <param name="aKey">name of data</param>
    public bool Get(string aKey, out int aValue)
    {
      if (aKey == null)
      {
        throw new ArgumentNullException("aKey");
      }

      aValue = 0;

      string value;
      // The settings key will be converted to lower case internally, thus we must look in the converted string as well
      // Earlier versions than and including 6.0.19 store keys in mixed case as we didn't know better
      if ((this.CacheAccess.TryGetValue(aKey, out value) == false) && (this.CacheAccess.TryGetValue(aKey.ToLower(), out value) == false))
      {
        return false;
      }
      try
      {
        // Special handling for the one hex value in the configuration file
        if (value.StartsWith("0x"))
        {
          aValue = System.Int32.Parse(value.Substring(2), NumberStyles.HexNumber);
        }
        else
        {
          // Decimal text that does not fit in Int32 throws here and is reported as not found.
          aValue = System.Convert.ToInt32(value);
        }
        return true;
      }
      catch (System.Exception ex)
      {
        CCUserSettings.CltLog.ERROR(ex);
        return false;
      }
    }

    /// <summary>
    /// Returns value of defined key
    /// when key does not exists the defaultvalue
    /// </summary>
    /// <param name="aKey">name of data</param>
    /// <param name="aDefaultValue">value if no data found</param>
    public int GetInt(string aKey, int aDefaultValue)
    {
      int value;

      if (Get(aKey, out value) == false)
      {
        return aDefaultValue;
      }
      return value;
    }

    public bool Get(string aKey, out ATGuid aValue)
    {
      if (aKey == null)
      {
        throw new ArgumentNullException("aKey");
      }

      // On failure the out value is the empty guid, but GetGuid returns the caller's default in
      // that case.
      aValue = ATGuid.EmptyGuid();

      string value;
      // The settings key will be converted to lower case internally, thus we must look in the converted string as well
      // Earlier versions than and including 6.0.19 store keys in mixed case as we didn't know better
      if ((this.CacheAccess.TryGetValue(aKey, out value) == false) && (this.CacheAccess.TryGetValue(aKey.ToLower(), out value) == false))
      {
        return false;
      }
      try
      {
        aValue = ATGuid.Parse(value);
        return true;
      }
      catch (System.Exception ex)
      {
        CCUserSettings.CltLog.ERROR(ex);
        return false;
      }
    }

    /// <summary>
    /// Returns value of defined key
    /// when key does not exists the defaultvalue
    /// </summary>
    /// <param name="aKey">name of data</param>
    /// <param name="aDefaultValue">value if no data found</param>
    public ATGuid GetGuid(string aKey, ATGuid aDefaultValue)
    {
      ATGuid value;
      if (Get(aKey, out value) == false)
      {
        return aDefaultValue;
      }
      return value;
    }

    public bool Get(string aKey, out DateTime aValue)
    {
      if (aKey == null)
      {
        throw new ArgumentNullException("aKey");
      }

      aValue = DateTime.MinValue;

      string value;
      // The settings key will be converted to lower case internally, thus we must look in the converted string as well
      // Earlier versions than and including 6.0.19 store keys in mixed case as we didn't know better
      if ((this.CacheAccess.TryGetValue(aKey, out value) == false) && (this.CacheAccess.TryGetValue(aKey.ToLower(), out value) == false))
      {
        return false;
      }
      try
      {
        // Text without a zone is taken as UTC. Text with an offset is converted to UTC, so the
        // result is always of kind Utc.
        aValue = DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
        if (aValue.Kind != DateTimeKind.Utc)
        {
          aValue = aValue.ToUniversalTime();
        }
        return true;
      }
      catch (System.Exception ex)
      {
        CCUserSettings.CltLog.ERROR(ex);
        return false;
      }
    }

    /// <summary>
    /// Returns value of defined key
    /// when key does not exists the defaultvalue
    /// </summary>
    /// <param name="aKey">name of data</param>
    /// <param name="aDefaultValue">value if no data found</param>
    public DateTime GetDateTime(string aKey, DateTime aDefaultValue)
    {
      DateTime value;
      if (Get(aKey, out value) == false)
      {
        return aDefaultValue;
      }
      return value;
    }

    public bool Get(string aKey, out TimeSpan aValue)
    {
      if (aKey == null)
      {
        throw new ArgumentNullException("aKey");
      }

      aValue = TimeSpan.Zero;

      string value;
      // The settings key will be converted to lower case internally, thus we must look in the converted string as well
      // Earlier versions than and including 6.0.19 store keys in mixed case as we didn't know better
      if ((this.CacheAccess.TryGetValue(aKey, out value) == false) && (this.CacheAccess.TryGetValue(aKey.ToLower(), out value) == false))
      {
        return false;
      }
      try
      {
        // Standard TimeSpan text is expected, such as "01:30:00" for 90 minutes. This matches the
        // form Set(string, TimeSpan) writes.
        aValue = TimeSpan.Parse(value);
        return true;
      }
      catch (System.Exception ex)
      {
        CCUserSettings.CltLog.ERROR(ex);
        return false;
      }
    }

    /// <summary>
    /// Returns value of defined key
    /// when key does not exists the defaultvalue
    /// </summary>
    /// <param name="aKey">name of data</param>
    /// <param name="aDefaultValue">value if no data found</param>
    public TimeSpan GetTimeSpan(string aKey, TimeSpan aDefaultValue)
    {
      TimeSpan value;
      if (Get(aKey, out value) == false)
      {
        return aDefaultValue;
      }
      return value;
    }

    public bool Get(string aKey, out string aValue)
    {
      if (aKey == null)
      {
        throw new ArgumentNullException("aKey");
      }

      // The out value is empty when the key is missing. A stored null is returned as null with
      // true.
      aValue = string.Empty;

      string value;

      // The settings key will be converted to lower case internally, thus we must look in the converted string as well
      // Earlier versions than and including 6.0.19 store keys in mixed case as we didn't know better
      if ((this.CacheAccess.TryGetValue(aKey, out value) == false) && (this.CacheAccess.TryGetValue(aKey.ToLower(), out value) == false))
      {
        return false;
      }
      aValue = value;
      return true;
    }

    /// <summary>
    /// Returns value of defined key
    /// when key does not exists the defaultvalue
    /// </summary>
    /// <param name="aKey">name of data</param>
    /// <param name="aDefaultValue">value if no data found</param>
    public string GetString(string aKey, string aDefaultValue)
    {
      string value;

      if (Get(aKey, out value) == false)
      {
        return aDefaultValue;
      }
      return value;
    }

    #endregion
    #region Set*

    /// <summary>
    /// Stores a setting with string data in the current profile.
    /// </summary>
    public void Set(string aKey, bool aValue)
    {
      if (aKey == null)
      {
        throw new ArgumentNullException("aKey");
      }

      if (IsReadOnly)
      {
        throw new InvalidOperationException("Section is read only.");
      }
      // Booleans are stored as "True" or "False", which Convert.ToBoolean reads back.
      this.CacheAccess[aKey] = aValue.ToString();
    }

    /// <summary>
    /// Stores a setting with string data in the current profile.
    /// </summary>
    public void Set(string aKey, int aValue)
    {
      if (aKey == null)
      {
        throw new ArgumentNullException("aKey");
      }

      if (IsReadOnly)
      {
        throw new InvalidOperationException("Section is read only.");
      }
      this.CacheAccess[aKey] = aValue.ToString();
    }

    /// <summary>
    /// Stores a setting with string data in the current profile.
    /// </summary>
    public void Set(string aKey, ATGuid aValue)
    {
      if (aKey == null)
      {
        throw new ArgumentNullException("aKey");
      }

      if (IsReadOnly)
      {
        throw new InvalidOperationException("Section is read only.");
      }
      this.CacheAccess[aKey] = aValue.ToString();
    }

    /// <summary>
    /// Stores a setting with string data in the current profile.
    /// </summary>
    public void Set(string aKey, string aValue)
    {
      if (aKey == null)
      {
        throw new ArgumentNullException("aKey");
      }

      if (IsReadOnly)
      {
        throw new InvalidOperationException("Section is read only.");
      }
      this.CacheAccess[aKey] = aValue;
    }

    /// <summary>
    /// Stores a setting with string data in the current profile.
    /// </summary>
    public void Set(string aKey, DateTime aValue)
    {
      if (aKey == null)
      {
        throw new ArgumentNullException("aKey");
      }

      if (IsReadOnly)
      {
        throw new InvalidOperationException("Section is read only.");
      }
      // Times are stored as UTC in sortable form without a zone marker. For example, 14:05:00
      // local at UTC+2 is stored as "...T12:05:00" and read back as UTC.
      this.CacheAccess[aKey] = aValue.ToUniversalTime().ToString("s", System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Stores a setting with string data in the current profile.
    /// </summary>
    public void Set(string aKey, TimeSpan aValue)
    {
      if (aKey == null)
      {
        throw new ArgumentNullException("aKey");
      }

      if (IsReadOnly)
      {
        throw new InvalidOperationException("Section is read only.");
      }
      this.CacheAccess[aKey] = aValue.ToString();
    }

    /// <summary>
    /// Returns if a key is already stored in this section
    /// </summary>
    /// <param name="aKey">key in setting</param>
    /// <returns></returns>
    public bool ContainsKey(string aKey)
    {
      if (aKey == null)
      {
        throw new ArgumentNullException("aKey");
      }
      // This matches the key lookups: the exact key first, then the lower-case key.
      return CacheAccess.ContainsKey(aKey) || CacheAccess.ContainsKey(aKey.ToLower());
    }

    /// <summary>
    /// Stores value of defined key
    /// </summary>
    /// <param name="aKey">name of data</param>
    public void Set<T>(string aKey, T aValue)
    {
      // Failures here, including a null key or a read-only section, are logged and swallowed. The
      // caller gets no exception.
      try
      {
        if (aKey == null)
        {
          throw new ArgumentNullException("aKey");
        }

        if (IsReadOnly)
        {
          throw new InvalidOperationException("Section is read only.");
        }

        ///the following implementation is aimed at moving XML Serializer out
        ///of the main line flow; in particular, DBConfig reads do not need to 
        ///depend on this
        TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));

        // A null value is stored as a null entry, which Get<T> then reads as default(T) with a
        // result of true.
        if (aValue == null)
        {
          CacheAccess[aKey] = null;
        }
        else
        {
          // The type's TypeConverter defines the stored text, so reads must use the same converter
          // through Get<T>.
          string s = converter.ConvertToString(aValue);

          CacheAccess[aKey] = s;
        }
      }
      catch (System.Exception ex)
      {
        CCUserSettings.CltLog.ERROR(ex);
      }
    }

    /// <summary>
    /// Returns value of defined key
    /// </summary>
    /// <param name="aKey">name of data</param>
    public bool Get<T>(string aKey, out T aValue)
    {
      string sValue = string.Empty;
      try
      {
        if (aKey == null)
        {
          throw new ArgumentNullException("aKey");
        }

        aValue = default(T);
        // The settings key will be converted to lower case internally, thus we must look in the converted string as well
        // Earlier versions than and including 6.0.19 store keys in mixed case as we didn't know better
        if ((this.CacheAccess.TryGetValue(aKey, out sValue) == false) && (this.CacheAccess.TryGetValue(aKey.ToLower(), out sValue) == false))
        {
          return false;
        }

        TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
        // A stored null leaves default(T) in place and still counts as found.
        if (sValue != null)
        {
          object result = converter.ConvertFrom(sValue);
          // ChangeType needs the converted result to be IConvertible or already of type T.
          // Otherwise the read fails and returns false.
          aValue = (T)System.Convert.ChangeType(result, typeof(T));
        }

        return true;
      }
      catch (System.Exception ex)
      {
        // Compatibility to Boolean.TrueString/False but some sections store
        // bool values as string 1/false
        if (typeof(T) == typeof(bool))
        {
          if (sValue == "1")
          {
            aValue = (T)System.Convert.ChangeType(true, typeof(T));
            return true;
          }
          if (sValue == "0")
          {
            aValue = (T)System.Convert.ChangeType(false, typeof(T));
            return true;
          }
        }

        CCUserSettings.CltLog.ERROR(ex);
        aValue = default(T);
        return false;
      }
    }


    /// <summary>
    /// Returns key value of defined key
    /// when key does not exists the defaultvalue
    /// </summary>
    /// <param name="aKey">name of data</param>
    /// <param name="aDefaultValue">value if no data found</param>
    public T Get<T>(string aKey, T aDefaultValue)
    {
      T value;
      if (Get(aKey, out value) == false)
      {
        return aDefaultValue;
      }

      return value;
    }

    /// <summary>
    /// store a list of objects in configuration
    /// </summary>
    public void SetList<T>(string aKey, IReadOnlyList<T> aValue)
    {
      // Like Set<T>, this logs failures instead of throwing, including a read-only section.
      try
      {
        if (aKey == null)
        {
          throw new ArgumentNullException("aKey");
        }

        if (IsReadOnly)
        {
          throw new InvalidOperationException("Section is read only.");
        }

        // List writes and reads share SyncSection, so a reader never sees a count that does not
        // match its indexed entries while a write is in progress.
        lock (SyncSection)
        {
          // Initial empty set, store count and every value
          CacheAccess[aKey + "/Count"] = "0";

          // Clean old values, but be safe in nasty cases
          {
            int index = 0;
            while (true)
            {
              // Old entries are removed from index 0 upward until the first missing index. A
              // stored list of 3 therefore loses "/0", "/1" and "/2" even when the new list is
              // shorter, so no stale tail is left behind.
              string sIndexPath = "/" + index;
              string sKeyIndex = aKey + sIndexPath;
              if (CacheAccess.ContainsKey(sKeyIndex) == false)
              {
                break;
              }

              string dummy;
              CacheAccess.TryRemove(sKeyIndex, out dummy);
              index += 1;
            }
          }

          // A null or empty list is stored as Count "0" with no indexed entries, which GetList
          // reads back as an empty list that still returns true.
          if ((aValue == null) || (aValue.Count == 0))
          {
            CacheAccess[aKey + "/Count"] = "0";
            return;
          }

          ///the function is used very often by DBConfig and this implementation 
          ///moves the XML static constructor (which is costly) out of the critical path
          TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
          // The count is written before the entries. A list of 2 produces "Key/Count" = "2", then
          // "Key/0" and "Key/1".
          CacheAccess[aKey + "/Count"] = aValue.Count().ToString();

          for (int index = 0; index < aValue.Count(); index++)
          {
            string sIndexPath = "/" + index;
            T entry = aValue[index];
            {
              if (entry == null)
              {
                // A null element is kept as a null value so its position stays counted. GetList
                // turns it back into default(T).
                CacheAccess[aKey + sIndexPath] = null;
              }
              else
              {
                string s = converter.ConvertToString(entry);
                CacheAccess[aKey + sIndexPath] = s;
              }
            }
          }
        }
      }
      catch (System.Exception ex)
      {
        CCUserSettings.CltLog.ERROR(ex);
      }
    }

    /// <summary>
    /// store a list of objects in configuration
    /// </summary>
    public static void SetList<T>(string aKey, IReadOnlyList<T> aValue, Dictionary<string, string> a_output)
    {
      try
      {
        // The static overload works on any dictionary and ignores IsReadOnly and SyncSection. The
        // caller owns locking.
        if (aKey == null) throw new ArgumentNullException("aKey");

        // Initial empty set, store count and every value
        a_output[aKey + "/Count"] = "0";

        // Clean old values, but be safe in nasty cases
        int index = 0;
        // This removes the previous list's entries from the caller's dictionary in the same way as
        // the instance version, stopping at the first missing index.
        while (true)
        {
          string sIndexPath = "/" + index;
          string sKeyIndex = aKey + sIndexPath;
          if (a_output.ContainsKey(sKeyIndex) == false)
          {
            break;
          }

          a_output.Remove(sKeyIndex);
          index++;
        }

        if ((aValue == null) || (aValue.Count == 0))
        {
          a_output[aKey + "/Count"] = "0";
          return;
        }

        ///the function is used very often by DBConfig and this implementation 
        ///moves the XML static constructor (which is costly) out of the critical path
        TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
        a_output[aKey + "/Count"] = aValue.Count().ToString();

        for (index = 0; index < aValue.Count(); index++)
        {
          string sIndexPath = "/" + index;
          T entry = aValue[index];
          if (entry == null)
          {
            a_output[aKey + sIndexPath] = null;
          }
          else
          {
            string s = converter.ConvertToString(entry);
            a_output[aKey + sIndexPath] = s;
          }
        }
      }
      catch (System.Exception ex)
      {
        CCUserSettings.CltLog.ERROR(ex);
      }
    }

    /// <summary>
    /// retrieve an objects list from config
    /// </summary>
    public bool GetList<T>(string a_key, out List<T> a_value)
    {
      try
      {
        if (a_key == null)
        {
          throw new ArgumentNullException("a_key");
        }

        // This takes the same lock as SetList, so the count and the indexed entries are read as
        // one consistent set.
        lock (SyncSection)
        {
          return GetList<T>(CacheAccess, a_key, out a_value);
        }
      }
      catch (System.Exception ex)
      {
        CCUserSettings.CltLog.ERROR(ex);
        a_value = new List<T>();
        return false;
      }
    }

    /// <summary>
    /// retrieve an objects list from config
    /// </summary>
    public static bool GetList<T>(IDictionary<string, string> a_input, string a_key, out List<T> a_value)
    {
      try
      {
        if (a_key == null)
        {
          throw new ArgumentNullException("a_key");
        }

        a_value = new List<T>();
        string sValue;
        // The settings key will be converted to lower case internally, thus we must look in the converted string as well
        // Earlier versions than and including 6.0.19 store keys in mixed case as we didn't know better
        if ((a_input.TryGetValue(a_key + "/Count", out sValue) == false) && (a_input.TryGetValue(a_key.ToLower() + "/count", out sValue) == false))
        {
          return false;
        }

        ///the function is used very often by DBConfig and this implementation 
        ///moves the XML static constructor (which is costly) out of the critical path
        TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
        {
          // The stored count decides how many indexed entries are read. Each index from 0 to
          // count-1 must exist under the mixed-case or lower-case key, or the whole read fails and
          // returns an empty list. For example, "Numbers/Count" = "2" needs "Numbers/0" and
          // "Numbers/1".
          int count = System.Int32.Parse(sValue);
          for (int index = 0; index < count; index++)
          {
            string sIndexPath = "/" + index;
            // The settings key will be converted to lower case internally, thus we must look in the converted string as well
            // Earlier versions than and including 6.0.19 store keys in mixed case as we didn't know better
            if ((Get(a_input, a_key + sIndexPath, out sValue) == false) && (Get(a_input, a_key.ToLower() + sIndexPath, out sValue) == false))
            {
              throw new Exception(a_key + sIndexPath + " not found.");
            }

            // A null stored value at an index becomes default(T) rather than being skipped, so the
            // result keeps the stored count.
            if (sValue == null)
            {
              a_value.Add(default(T));
            }
            else
            {
              object result = converter.ConvertFrom(sValue);
              a_value.Add((T)System.Convert.ChangeType(result, typeof(T)));
            }
          }
        }
        return true;
      }
      catch
      {
        // Any failure, including a bad count or a missing index, yields an empty list and false.
        a_value = new List<T>();
        return false;
      }
    }

    public static bool Get(IDictionary<string, string> a_input, string a_key, out string a_value)
    {
      if (a_key == null)
      {
        throw new ArgumentNullException("a_key");
      }

      a_value = string.Empty;

      string value;
      // The settings key will be converted to lower case internally, thus we must look in the converted string as well
      // Earlier versions than and including 6.0.19 store keys in mixed case as we didn't know better
      if ((a_input.TryGetValue(a_key, out value) == false) && (a_input.TryGetValue(a_key.ToLower(), out value) == false))
      {
        return false;
      }
      a_value = value;
      return true;
    }

    /// <summary>
    /// retrieve an objects list from config
    /// </summary>
    public List<T> GetList<T>(string aKey)
    {
      List<T> value;
      // The return flag is dropped. On failure the list is empty, never null.
      this.GetList(aKey, out value);
      return value;
    }
    #endregion


    #region Equality Members
    /// <summary>
    /// Determines whether the specified <see cref="Object"/> is equal to the current <see cref="CALBEREL.Atlas.ClientConfig.CCSectionBase"/>.
    /// </summary>
    /// <param name="a_other">The <see cref="Object"/> to compare with the current <see cref="CALBEREL.Atlas.ClientConfig.CCSectionBase"/>.</param>
    /// <returns><c>true</c> if the specified <see cref="Object"/> is equal to the current
    /// <see cref="CALBEREL.Atlas.ClientConfig.CCSectionBase"/>; otherwise, <c>false</c>.</returns>
    public override
    bool Equals(object a_other)
    {
      if (a_other == null)
      {
        return false;
      }

      if (object.ReferenceEquals(this, a_other))
      {
        return true;
      }

      CCSectionBase other = a_other as CCSectionBase;

      if (other == null)
      {
        return false;
      }

      // Sections of different concrete types are never equal, even with the same cache content.
      if (GetType() != other.GetType())
      {
        return false;
      }

      // Equality is defined by cache content only, so two sections with the same key/value data
      // compare equal.
      if (Cache == null)
      {
        return other.Cache == null;
      }

      return Cache.Equals(other.Cache);
    }

    /// <summary>
    /// Serves as a hash function for a <see cref="CALBEREL.Atlas.ClientConfig.CCSectionBase"/> object.
    /// </summary>
    /// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
    public override
    int GetHashCode()
    {
      // The hash follows the cache, in line with Equals. A change to the cache changes the hash,
      // so a section should not be changed while it is used as a dictionary key.
      if (Cache != null)
      {
        return Cache.GetHashCode();
      }

      return 0;
    }
    #endregion


  }
}
