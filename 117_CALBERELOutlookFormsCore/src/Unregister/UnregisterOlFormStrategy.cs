/*
 * Runs the unregister sequence: delete the installed form descriptions, clear the cache unless the
 * no-clear-cache switch is given, then reset the user registry settings and delete the temp
 * directory. The three workers are created once in the constructor, and their log events are
 * forwarded to this strategy's own events.
 */
using System;
using CALBEREL.Outlook.Forms.Core.ClearCache;

namespace CALBEREL.Outlook.Forms.Core.Unregister
{
  internal class UnregisterOlFormStrategy : IProcessOlFormStrategy
  {
    #region Members

    private readonly DeleteInstalledForms _deleteInstalledForms;
    private readonly ClearCacheOlFormStrategy _clearCache;
    private readonly ResetUserRegistrySettingsAndDeleteTempDir _resetUserSettingsAndDeleteTempDir;

    #endregion

    #region Outgoings

    public event Action<string> Out_Log_Error;
    public event Action<string> Out_Log_Debug;

    #endregion

    public UnregisterOlFormStrategy()
    {
      _deleteInstalledForms = new DeleteInstalledForms();
      // The forwarding lambdas read the outer event when they run, so subscribers added after
      // construction still receive the workers' messages.
      _deleteInstalledForms.Out_Log_Debug += x => { Out_Log_Debug(x); };
      _deleteInstalledForms.Out_Log_Error += x => { Out_Log_Error(x); };

      _clearCache = new ClearCacheOlFormStrategy();
      _clearCache.Out_Log_Debug += x => { Out_Log_Debug(x); };
      _clearCache.Out_Log_Error += x => { Out_Log_Error(x); };

      _resetUserSettingsAndDeleteTempDir = new ResetUserRegistrySettingsAndDeleteTempDir();
      _resetUserSettingsAndDeleteTempDir.Out_Log_Debug += x => { Out_Log_Debug(x); };
      _resetUserSettingsAndDeleteTempDir.Out_Log_Error += x => { Out_Log_Error(x); };
    }

    /// <summary>
    /// Each step runs whether or not the previous one failed, because the workers report failures
    /// only through log events.
    /// </summary>
    public void In_Execute(string[] a_args)
    {
      Out_Log_Debug("## UnregisterOlFormStrategy START ##");
      _deleteInstalledForms.In_Execute();

      Out_Log_Debug($"Clearing Cache = {!CmdLineArgs.Is_NoClearCache(a_args)}");
      if (CmdLineArgs.Is_NoClearCache(a_args) == false)
      {
        _clearCache.In_Execute(a_args);
      }

      _resetUserSettingsAndDeleteTempDir.In_Execute();
      Out_Log_Debug("## UnregisterOlFormStrategy FINISHED ##");
    }
  }
}
