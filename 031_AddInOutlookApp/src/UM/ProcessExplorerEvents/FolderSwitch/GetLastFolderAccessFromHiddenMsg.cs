/*
 * Reads and updates a per-folder last-access timestamp stored on a hidden message among the
 * Inbox's hidden items. The message is found by subject and, on first use, created with its own
 * message class. A named property whose name is the folder's EntryID stores the time as a
 * formatted UTC string. The previous value is read and the current time written; on a successful
 * parse the message is saved and Out_LastAccess receives the previous time. Failures of the main
 * Redemption steps raise Out_Error after the local COM objects are released.
 */
using AddInOutlookApp.UM.Extensions;

using System;

using Microsoft.Office.Interop.Outlook;

using CALBEREL.AddIn.Common;
using CALBEREL.AddIn.Outlook.Common;

namespace AddInOutlookApp.UM.ProcessExplorerEvents.FolderSwitch
{
	internal class GetLastFolderAccessFromHiddenMsg
	{
		private const string LogPrefix = "GetLastFolderAccessFromHiddenMsg -";

		public event Action<string> Out_Log_Error = null;
		public event Action<string> Out_Log_Debug = null;
		public event Action<DateTime> Out_LastAccess = null;
		public event System.Action Out_Error = null;

		private void Fire_Out_Log_Error(string a_msg) => Out_Log_Error?.Invoke(a_msg);
		private void Fire_Out_Log_Debug(string a_msg) => Out_Log_Debug?.Invoke(a_msg);

		public void In_Execute(MAPIFolder a_mapiFolder)
		{
			object rdmpSafeFolder = null;
			NameSpace olNamespace = null;
			MAPIFolder olHiddenMessagesFolder = null;
			object rdmpSafeItems_hidden = null;
			object rdmpSafeMsgItem_hidden = null;
			// Set before each early return on a failed step; the finally block turns it into
			// Out_Error.
			bool is_error = false;
			try
			{
				Fire_Out_Log_Debug("GetLastFolderAccessFromHiddenMsg - START");
				if (!Redemption.Try_MAPIFolder_Create(
						(x) => rdmpSafeFolder = x,
						(ex) => Fire_Out_Log_Error($"{LogPrefix}Try_MAPIFolder_Create Exception: {ex}")
					))
				{
					is_error = true;
					return;
				}

				olNamespace = a_mapiFolder.Session;
				// The hidden message always lives in the session's default Inbox, whichever folder
				// is being tracked.
				olHiddenMessagesFolder = olNamespace.GetDefaultFolder(OlDefaultFolders.olFolderInbox);

				if (!Redemption.Try_MAPIFolder_SetItem(
						rdmpSafeFolder,
						olHiddenMessagesFolder,
						(ex) => Fire_Out_Log_Error($"{LogPrefix}Try_MAPIFolder_SetItem Exception: {ex}")
					))
				{
					is_error = true;
					return;
				}

				if (!Redemption.Try_MAPIFolder_GetHiddenItems(
						rdmpSafeFolder,
						(x) => rdmpSafeItems_hidden = x,
						(ex) => Fire_Out_Log_Error($"{LogPrefix}Try_MAPIFolder_GetHiddenItems Exception: {ex}")
					))
				{
					is_error = true;
					return;
				}

				if (!Redemption.Try_SafeMailItems_GetMessageItem(
						rdmpSafeItems_hidden,
						"XPhone UMS Configuration",
						(x) => rdmpSafeMsgItem_hidden = x,
						(ex) => Fire_Out_Log_Error($"{LogPrefix}Try_SafeMailItems_GetMessageItem Exception: {ex}")
					))
				{
					// This is the 1st start of the CALBEREL add-in so create a hidden CALBEREL configuration mail
					if (Redemption.Try_SafeMailItems_Add(
						rdmpSafeItems_hidden,
						"IPM.Note.CALBEREL.Configuration",
						(x) => rdmpSafeMsgItem_hidden = x,
						(ex) => Fire_Out_Log_Error($"{LogPrefix}Try_SafeMailItems_GetMessageItem Exception: {ex}")))
					{
						// The new message gets the same subject the lookup above searches for, so
						// later calls find it.
						if (!Redemption.Try_MessageItem_SetSubject(
								rdmpSafeMsgItem_hidden,
								"XPhone UMS Configuration",
								(ex) => Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_SetSubject Exception: {ex}")
							))
						{
							is_error = true;
							return;
						}
					}
					else
					{
						is_error = true;
						return;
					}
				}

				int propTag = 0;
				// The folder's EntryID is the property name, so each folder gets its own named
				// property on the one hidden message.
				if (!Redemption.Try_MessageItem_GetIDsFromNames(
						rdmpSafeMsgItem_hidden,
						"{FFF40745-D92F-4C11-9E14-92701F001EB3}",
						a_mapiFolder.EntryID,
						(x) => propTag = x,
						(ex) => Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_GetIDsFromNames Exception: {ex}")
					))
				{
					return;
				}
				// The returned tag is combined with 0x1E, the MAPI 8-bit string property type, so
				// the value is read and written as a string.
				propTag |= 0x1E;

				object lastFolderAccessObj = null;
				if (!Redemption.Try_MessageItem_GetFields(
						rdmpSafeMsgItem_hidden,
						propTag,
						(x) => lastFolderAccessObj = x,
						(ex) => Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_GetFields Exception: {ex}")
					))
				{
					is_error = true;
					return;
				}

				// Write the current access time to the named property, creating it if it doesn't exist
				if (!Redemption.Try_MessageItem_SetFields(
						rdmpSafeMsgItem_hidden,
						propTag,
						DateTime.Now.GetUTCFormated(),
						(ex) => Fire_Out_Log_Error($"{LogPrefix}Try_MessageItem_SetFields Exception: {ex}")
					))
				{
					is_error = true;
					return;
				}

				// A missing property value becomes an empty string before parsing.
				string lastFolderAccessTime = lastFolderAccessObj?.ToString() ?? string.Empty;
				DateTime lastFolderAccess = DateTime.Now;
				if (Extensions4DateTime.Try_ParseFromUTCFormated(
						(DateTime.Now),
						lastFolderAccessTime,
						(x) => lastFolderAccess = x,
						(err) => Fire_Out_Log_Error("GetLastFolderAccessFromHiddenMsg - Try_ParseFromUTCFormated Err: " + err)
					))
				{
					Fire_Out_Log_Debug($"{LogPrefix} parsing lastFolderAccessTime '{lastFolderAccessObj}' to '{lastFolderAccess}' succeeded");

					// Saving keeps the timestamp written above; a failed save is only logged, and
					// the previous time is still reported.
					Redemption.Try_MessageItem_Save(
						rdmpSafeMsgItem_hidden,
						(ex) => Fire_Out_Log_Error($"{LogPrefix} Try_MessageItem_Save Exception: {ex}"));

					Fire_Out_Log_Debug("GetLastFolderAccessFromHiddenMsg - FINISHED");
					// The reported time is the previous access, read before it was overwritten.
					Out_LastAccess?.Invoke(lastFolderAccess);
				}
				else
				{
					Fire_Out_Log_Error($"{LogPrefix} parsing lastFolderAccessTime '{lastFolderAccessObj}' failed.");
				}
			}
			finally
			{
				ReleaseComObjectSafe.Execute(
					rdmpSafeFolder,
					olNamespace,
					olHiddenMessagesFolder,
					rdmpSafeItems_hidden,
					rdmpSafeMsgItem_hidden
				);

				// Raised after the COM objects are released, so listeners run once this method
				// holds none of them.
				if (is_error)
				{
					Fire_Out_Log_Debug("GetLastFolderAccessFromHiddenMsg - FINISHED");
					Out_Error?.Invoke();
				}
			}
		}
	}
}
