/*
 * Removes form description items from the public folders store of the current profile. In_Execute
 * logs on to a Redemption session with that profile, then walks from the all-public-folders
 * default folder to its store, the store's root folder and the root's child folders, stopping at
 * the first step that fails. Iterate_Folders then visits each child folder,
 * Iterate_MsgItems_In_Folder goes through that folder's hidden items, and Process_MsgItem removes
 * a matching item. The COM handles live in fields shared by these methods. Each loop releases a
 * handle before replacing it, and the finally block logs off and releases whatever is left.
 */
using CALBEREL.AddIn.Outlook.Common;
using CALBEREL.AddIn.Common;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CALBEREL.Outlook.Forms.Core.Unregister
{
  /// <summary>
  /// Unregister Strategy:
  /// Delete form descriptions in public folders whose description contains ".CALBEREL."
  /// </summary>
  internal class DeleteInstalledForms
  {
    #region Constants

    private const string LogPrefix = "DeleteInstalledForms - ";

    #endregion

    #region Outgoings

    public event Action<string> Out_Log_Error;
    public event Action<string> Out_Log_Debug;

    #endregion

    #region Members

    /// <summary>
    /// These fields hold the current COM object at each level of the walk, so the nested callbacks
    /// can reach it and the finally block in In_Execute can release it.
    /// </summary>
    private object _rdmpMapiUtils;
    private object _rdoSession;
    private object _rdoFolder;
    private object _rdoStore;
    private object _rdoRootFolder;
    private object _rdoFolders;
    private object _rdoItems;
    private object _rdoMail;

    #endregion

    public void In_Execute()
    {
      string profile = string.Empty;
      bool redemp_rdo_session_logon_success = false;
      NameSpace ns = null;
      try
      {
        if (Redemption.Try_MAPIUtils_Create(x => { _rdmpMapiUtils = x; }, ex => { Out_Log_Error($"{LogPrefix} Try_MAPIUtils_Create Exception: {ex}"); }) == false)
          return;

        if (Redemption.Try_MAPIUtils_GetCurrentProfileName(_rdmpMapiUtils, x => { profile = x; }, ex => { Out_Log_Error($"{LogPrefix} Try_MAPIUtils_GetCurrentProfileName Exception: {ex}"); }) == false)
          return;

        // Without a current profile there is nothing to log on to, so the unregister ends with a
        // debug entry rather than an error.
        if (string.IsNullOrEmpty(profile))
        {
          Out_Log_Debug($"{LogPrefix} No current Outlool profile. Cancel Unregister.");
          return;
        }

        if (Redemption.Try_RDOSession_Create(x => { _rdoSession = x; }, ex => { Out_Log_Error($"{LogPrefix} Try_RDOSession_Create Exception: {ex}"); }) == false)
          return;
        
        // The logon result is kept so that the finally block logs off only a session that actually
        // logged on.
        redemp_rdo_session_logon_success = Redemption.Try_RDOSession_Logon(_rdoSession, profile, ex => { Out_Log_Error($"{LogPrefix} Try_RDOSession_Logon Exception: {ex}"); });
        if (redemp_rdo_session_logon_success == false)
          return;

        if (Redemption.Try_RDOSession_GetDefaultFolder(_rdoSession,
                                                       Redemption.RDOFolders.olPublicFoldersAllPublicFolders, 
                                                       x => { _rdoFolder = x; }, 
                                                       ex => { Out_Log_Error($"{LogPrefix} Try_RDOSession_GetDefaultFolder Exception: {ex}"); }) == false)
          return;
        if (Redemption.Try_RDOFolder_GetStore(_rdoFolder, x => { _rdoStore = x; }, ex => { Out_Log_Error($"{LogPrefix} Try_RDOFolder_GetStore Exception: {ex}"); }) == false)
          return;

        if(Redemption.Try_RDOStore_GetRootFolder(_rdoStore, x => { _rdoRootFolder = x; }, ex => { Out_Log_Error($"{LogPrefix} Try_RDOStore_GetRootFolder Exception: {ex}"); }) == false)
          return;

        if(Redemption.Try_RDOFolder_GetFolders(_rdoRootFolder, x => { _rdoFolders = x; }, ex => { Out_Log_Error($"{LogPrefix} Try_RDOFolder_GetFolders Exception: {ex}"); }) == false)
          return;

        // Only the direct child folders of the root are visited, with no recursion. The nested
        // lambdas run while _rdoFolder points at the folder being processed.
        Iterate_Folders(() =>
        {
          Iterate_MsgItems_In_Folder(x => 
          {
            Process_MsgItem(x);
          });
        });
      }
      finally
      {
        // Logoff comes before the release of the session object, which still has to be alive to
        // log off.
        if (redemp_rdo_session_logon_success && _rdoSession != null)
        {
          Redemption.Try_RDOSession_Logoff(_rdoSession, ex => { Out_Log_Error($"{LogPrefix} Try_RDOSession_Logoff Exception: {ex}"); });
        }

        ReleaseComObjectSafe.Execute
        (
           _rdmpMapiUtils,
           _rdoSession,
           _rdoFolder,
           _rdoStore,
           _rdoRootFolder,
           _rdoFolders,
           _rdoItems,
           _rdoMail,
           ns
        );
      }
    }

    /// <summary>
    /// The folders collection is late-bound, so Count and Item are reached through reflection. Item
    /// is 1-based, so the indices run from 1 to Count. An exception on any folder ends the whole
    /// loop and is logged once.
    /// </summary>
    private void Iterate_Folders(System.Action out_processFolder)
    {
      try
      {
        int folder_count = (int)_rdoFolders.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, _rdoFolders, null);
        for (int folder_index = 1; folder_index <= folder_count; folder_index++)
        {
          // On the first pass _rdoFolder still holds the all-public-folders object from
          // In_Execute, and on later passes it holds the previous child. It is released before
          // being overwritten.
          ReleaseComObjectSafe.Execute(_rdoFolder);
          _rdoFolder = _rdoFolders.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, _rdoFolders, new object[] { folder_index });
          out_processFolder();
          ReleaseComObjectSafe.Execute(_rdoFolder);
        }
      }
      catch(System.Exception ex)
      {
        Out_Log_Error($"{LogPrefix} Iterate_Folders Exception: {ex}");
      } 
    }

    /// <summary>
    /// Works on whichever folder _rdoFolder holds at the time of the call. Only folders whose kind
    /// reads "1" are scanned; any other value is logged and the folder is skipped.
    /// </summary>
    private void Iterate_MsgItems_In_Folder(Action<int> out_processMsg)
    {
      try
      {
        string folderName = string.Empty;
        if (Redemption.Try_RDOFolder_GetName(_rdoFolder, x => { folderName = x; }, ex => { Out_Log_Error($"{LogPrefix} Try_RDOFolder_GetName Exception: {ex}"); }) == false)
          return;

        Console.WriteLine("folderName = {0}", folderName);

        string folderKind = string.Empty;
        if (Redemption.Try_RDOFolder_GetFolderKind(_rdoFolder, x => { folderKind = x; }, ex => { Out_Log_Error($"{LogPrefix} Try_RDOFolder_GetFolderKind Exception: {ex}"); }) == false)
          return;

        if (folderKind.Equals("1") == false)
        {
          Out_Log_Debug($"{LogPrefix} Folder '{folderName}' has FolderKind '{folderKind}' - ignored");
          return;
        }

        Out_Log_Debug($"{LogPrefix} Folder '{folderName}' has FolderKind '{folderKind}'");
        Out_Log_Debug($"{LogPrefix} Scanning Folder '{folderName}'");

        ReleaseComObjectSafe.Execute(_rdoItems);
        // Form description messages are looked for among the folder's hidden items, not its normal
        // contents. The previous folder's items collection is released first.
        if (Redemption.Try_RDOFolder_GetHiddenItems(_rdoFolder, x => { _rdoItems = x; }, ex => { Out_Log_Error($"{LogPrefix} Try_RDOFolder_GetHiddenItems Exception: {ex}"); }) == false)
          return;

        int msgCount = 0;
        if (Redemption.Try_RDOItems_GetCount(_rdoItems, x => { msgCount = x; }, ex => { Out_Log_Error($"{LogPrefix} Try_RDOItems_GetCount Exception: {ex}"); }) == false)
          return;

        // Items are visited from the last position down to 1, so removing item n leaves positions
        // 1 to n-1 unchanged. With 5 items the order is 5, 4, 3, 2, 1, and a removal at 4 does not
        // shift item 3.
        int msgPos = msgCount;
        Out_Log_Debug($"{LogPrefix} '{msgPos}' hidden items found");
        
        // The table columns are limited to MessageClass, the property Process_MsgItem checks
        // first. If this call fails, the whole folder is skipped.
        if (Redemption.Try_RDOItems_SetMapiTableColumns(_rdoItems, new List<string>() { "MessageClass" }, ex => { Out_Log_Error($"{LogPrefix} Try_RDOItems_SetMapiTableColumns Exception: {ex}"); }) == false)
          return;

        Out_Log_Debug($"{LogPrefix} Set restriction to return only property 'MessageClass' succeeded");
        while (msgPos >= 1)
        {
          // The previous item's handle is released before the next fetch. An item that cannot be
          // fetched is skipped and the loop goes on.
          ReleaseComObjectSafe.Execute(_rdoMail);
          if (Redemption.Try_RDOItems_GetItem(_rdoItems, msgPos, x => { _rdoMail = x; }, ex => { Out_Log_Error($"{LogPrefix} Try_RDOItems_GetItem Exception: {ex}"); }))
          {
            out_processMsg(msgPos);
          }
          msgPos--;
        }
      }
      catch (System.Exception ex)
      {
        Out_Log_Error($"{LogPrefix} Iterate_MsgItems_In_Folder Exception: {ex}");
      }
    }

    /// <summary>
    /// a_msgCounter must be the position of _rdoMail in _rdoItems, because removal is by index. The
    /// match is case-insensitive and needs dots on both sides: "IPM.Note.CALBEREL.X" matches,
    /// "IPM.Note.CALBEREL" does not.
    /// </summary>
    private void Process_MsgItem(int a_msgCounter)
    {
      string msgClass = string.Empty;
      if (Redemption.Try_RDOMail_GetMessageClass(_rdoMail, x => { msgClass = x; }, ex => { Out_Log_Error($"{LogPrefix} Try_RDOMail_GetMessageClass Exception: {ex}"); }) == false)
        return;

      // Any item that is not a forms description message is left in place.
      if (msgClass.ToLower().Contains("ipm.microsoft.folderdesign.formsdescription") == false)
        return;

      string messageDescription = string.Empty;
      if (Redemption.Try_RDOMail_GetField(_rdoMail, Redemption.RDOMail_Fields.MessageDecription, x => { messageDescription = x; }, ex => { Out_Log_Error($"{LogPrefix} Try_RDOMail_GetField Exception: {ex}"); }) == false)
        return;

      // An empty description cannot carry the marker, so the item is kept.
      if (string.IsNullOrEmpty(messageDescription))
        return;

      if(messageDescription.ToLower().Contains(".calberel."))
      {
        // The removal is by position, and the descending loop in Iterate_MsgItems_In_Folder keeps
        // that position valid.
        Redemption.Try_RDOItems_Remove(_rdoItems, a_msgCounter, ex => { Out_Log_Error($"{LogPrefix} Try_RDOItems_Remove Exception: {ex}"); });
        Out_Log_Debug($"{LogPrefix} Item removed successfully: '{messageDescription}'");
      }
    }
  }
}
