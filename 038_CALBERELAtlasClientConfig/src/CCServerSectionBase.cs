/*
 * Base for settings sections that are saved to a server. CommitChangesAsync checks preconditions,
 * stamps the client version, sends a copy of the cache to the server, writes the local file, and,
 * only if the section changed, rebuilds derived state and hands the section to
 * UserSettings.ReplaceSection, either on the thread pool or inline.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.ClientConfig
{
  public abstract class CCServerSectionBase: CCSectionBase
  {
    public abstract CCServerSectionType GetServerSectionType();

    internal CCServerSectionBase(string aSettingsKey, CCUserSettings aUserSettings) : base(aSettingsKey, aUserSettings)
    {
    }

    public int VersionServer
    {
      // Keys starting with "!" hold the version counters, and a missing counter reads as 0.
      get { return GetInt("!VersionServer", 0); }
    }

    public int VersionClient
    {
      get { return GetInt("!VersionClient", 0); }
    }

    public override bool IsServerSection
    {
      get { return true; }
    }

    /// <summary>
    /// CommitChanges for server sections.
    /// </summary>
    public override Task CommitChangesAsync(bool a_bTaskRun = true)
    {
      try
      {
        CCUserSettings.CltLog.TRACE("CommitChangesAsync server section {0}, ReadOnly={1}, TaskRun={2}", new object[] { GetType().Name, IsReadOnly, a_bTaskRun });
        // The checks run in order: read-only, offline mode, no server access, not connected. Each
        // failure throws and is wrapped by the catch below.
        if(IsReadOnly)
        {
          throw new InvalidOperationException("Section is read only.");
        }
        if(UserSettings.Flags.HasFlag(CCUserSettings.InitFlag.Offline))
        {
          throw new InvalidOperationException("CCUserSettingsOnServer.InitMode.Offline");
        }
        if(UserSettings.ServerAccess == null)
        {
          throw new ArgumentException("CCUserSettingsOnServer.ServerAccess");
        }
        if(!UserSettings.ServerAccess.IsConnected)
        {
          throw ATConnectionException.ServerNotAvailable();
        }
        // The version is stamped before the cache is copied, so the server receives it.
        Set("!VersionClient", 124);
        if(!UserSettings.ServerAccess.Interface.SaveSection(GetServerSectionType(), new Dictionary<string, string>(CacheAccess)))
        {
          CCUserSettings.CltLog.ERROR("Cannot save server section", null, ATLogLevel.Error);
          throw new InvalidOperationException("CCUserSettingsOnServer.ServerAccess.SaveSection");
        }
        SaveLocal();
        // An unchanged section returns a completed task with false and skips OnCacheChanged and
        // ReplaceSection.
        if(!UserSettings.IsSectionChanged(this))
        {
          CCUserSettings.CltLog.TRACE("Section data of {0} not changed", new object[] { GetType().Name });
          return Task.FromResult<bool>(false);
        }
        OnCacheChanged();
        // When true, the returned task completes when ReplaceSection has run on the thread pool.
        // Exceptions inside that task are not caught by the block below.
        if(a_bTaskRun)
        {
          return Task.Run(() => UserSettings.ReplaceSection(this));
        }
        UserSettings.ReplaceSection(this);
        return Task.FromResult<bool>(false);
      }
      catch(Exception e2)
      {
        // Every exception thrown above, including the checks, is logged and rethrown as
        // CCException.
        CCUserSettings.CltLog.ERROR(e2, null, ATLogLevel.Error);
        throw new CCException(ResX.Ids_CannotSaveConfigObj, e2);
      }
    }

    internal override void SaveLocal()
    {
      try
      {
        // With SaveOnlyOnServer set, the section is kept only on the server and the local file is
        // not written.
        if(UserSettings.Flags.HasFlag(CCUserSettings.InitFlag.SaveOnlyOnServer))
        {
          return;
        }

        base.SaveLocal();
      }
      catch(Exception e)
      {
        CCUserSettings.CltLog.ERROR(e, null, ATLogLevel.Error);
        throw new CCException(ResX.Ids_CannotSaveConfigObj, e);
      }
    }

  }
}
