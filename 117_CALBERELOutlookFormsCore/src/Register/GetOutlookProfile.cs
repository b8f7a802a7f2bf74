/*
 * Looks up the name of the current MAPI profile through the Redemption helpers and hands it to
 * Out_Profile subscribers. Each helper reports a failure through Out_Log_Error and the method then
 * returns early, so Out_Profile is raised only after the utils object was created and the name was
 * read. The finally block releases the COM objects on every path, including those early returns.
 */
using CALBEREL.AddIn.Outlook.Common;
using CALBEREL.AddIn.Common;
using Microsoft.Office.Interop.Outlook;
using System;

namespace CALBEREL.Outlook.Forms.Core.Register
{
  internal class GetOutlookProfile
  {
    #region Constants

    private const string LogPrefix = "GetOutlookProfile - ";

    #endregion

    #region Outgoings

    public event Action<string> Out_Log_Error;
    public event Action<string> Out_Log_Debug;
    public event Action<string> Out_Profile;

    #endregion 

    public void In_Execute()
    {
      object rdmpMapiUtils = null;
      NameSpace outlook_namespace = null;

      try
      {
        Out_Log_Debug($"{LogPrefix} START");
        if (Redemption.Try_MAPIUtils_Create(x => { rdmpMapiUtils = x; }, ex => { Out_Log_Error($"{LogPrefix} Try_MAPIUtils_Create Exception: {ex}"); }) == false)
          return;

        string profile = string.Empty;
        if (Redemption.Try_MAPIUtils_GetCurrentProfileName(rdmpMapiUtils, x => { profile = x; }, ex => { Out_Log_Error($"{LogPrefix} Try_MAPIUtils_GetCurrentProfileName Exception: {ex}"); }) == false)
          return;

        Out_Log_Debug($"{LogPrefix} FINISHED Profile: '{profile}'");
        Out_Profile(profile);
      }
      finally
      {
        ReleaseComObjectSafe.Execute(new object[] { rdmpMapiUtils, outlook_namespace });
      }
    }
  }
}
