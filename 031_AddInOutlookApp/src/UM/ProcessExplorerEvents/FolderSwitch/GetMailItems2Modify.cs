/*
 * Scans a folder's message table newest first and emits each message created after a given time.
 * Progress is reported as FolderSwitchExecStates. In_Execute builds a Redemption MAPITable sorted
 * by creation time descending and walks its rows until one is not newer than the last access. For
 * each newer row it opens the message by entry ID and raises Out_Items with the item and store ID.
 * m_running, m_cancel and m_sync form a cancel handshake with In_StateChanged: a Cancel during a
 * scan sets m_cancel, which the row loop checks, while a Cancel when idle is answered at once with
 * Ready.
 */
using AddInOutlookApp.UM.Extensions;

using AddinOutlookApp;

using System;
using System.Collections.Generic;
using System.Reflection;

using CALBEREL.AddIn.Common;
using CALBEREL.AddIn.Outlook.Common;
using CALBEREL.EBCPatterns;

namespace AddInOutlookApp.UM.ProcessExplorerEvents.FolderSwitch
{
	internal class GetMailItems2Modify
	{
		private const string LogPrefix = "GetMailItems2Modify - ";

		/// <summary>
		/// Indexes into each row; they follow the order of CreateColumnList, and both time names
		/// read the creation time column at index 4.
		/// </summary>
		private static class MAPITable_Columns
		{
			public const int ENTRYID = 0;
			public const int MESSAGE_CLASS = 1;
			public const int LAST_VERB_EXECUTED = 2;
			public const int ICON_INDEX = 3;
			public const int MESSAGE_DELIVERY_TIME = 4, CREATION_TIME = 4;
			public const int SUBJECT = 5;
			public const int LAST_COL = SUBJECT;
		}

		public event Action<string> Out_Log_Error = null;
		public event Action<string> Out_Log_Debug = null;
		/// <summary>
		/// The item in Component1 is not released here, so receivers must release it; Component2 is
		/// the folder's store ID.
		/// </summary>
		public event Action<CALBERELTuple<object, string>> Out_Items = null;
		public event Action<FolderSwitchExecStates> Out_StateChanged = null;

		private void Fire_Out_Log_Error(string a_msg) => Out_Log_Error?.Invoke(a_msg);
		private void Fire_Out_Log_Debug(string a_msg) => Out_Log_Debug?.Invoke(a_msg);
		private void Fire_Out_Items(CALBERELTuple<object, string> a_x) => Out_Items?.Invoke(a_x);
		private void Fire_Out_StateChanged(FolderSwitchExecStates a_x) => Out_StateChanged?.Invoke(a_x);

		/// <summary>
		/// Set by a Cancel that arrives during a scan and cleared when In_Execute ends; guarded by
		/// m_sync together with m_running.
		/// </summary>
		private bool m_cancel = false;
		private readonly object m_sync = null;
		private bool m_running = false;

		public GetMailItems2Modify()
		{
			m_sync = new object();
		}

		public void In_StateChanged(FolderSwitchExecStates a_newState)
		{
			FolderSwitchExecStates? lStateChange = null;
			lock (m_sync)
			{
				// Only Cancel is acted on; any other state leaves the flags unchanged.
				if (a_newState == FolderSwitchExecStates.Cancel)
				{
					if (m_running)
					{
						m_cancel = true;
					}
					else
					{
						lStateChange = FolderSwitchExecStates.Ready;
					}
				}
			}

			// Ready is raised after the lock is left, so its listeners run without m_sync held.
			if (lStateChange.HasValue)
			{
				Fire_Out_StateChanged(lStateChange.Value);
			}
		}

		public void In_Execute(Microsoft.Office.Interop.Outlook.MAPIFolder a_olMapiFolder, DateTime a_lastFolderAccess)
		{
			object rdmpMapiTable = null;

			lock (m_sync)
			{
				// Marked running before InProgress is raised, so any later Cancel is recorded
				// rather than answered with Ready.
				m_running = true;
			}

			try
			{
				Fire_Out_StateChanged(FolderSwitchExecStates.InProgress);

				if (!Try_Init_MAPITable(a_olMapiFolder, (x) => rdmpMapiTable = x))
				{
					return;
				}

				Iterate_MAPITable(rdmpMapiTable, a_lastFolderAccess, (mapiTableRow) =>
				{
					Try_Get_RdmpMsgItem(
						mapiTableRow,
						a_olMapiFolder,
						(msgItem, storeId) => Fire_Out_Items(new CALBERELTuple<object, string>(msgItem, storeId)));
				});
			}
			finally
			{
				ReleaseComObjectSafe.Execute(rdmpMapiTable);
				lock (m_sync)
				{
					m_running = false;
					m_cancel = false;
				}
				// Ready is raised on every exit, including a failed table setup, which lets the
				// folder-switch chain start again.
				Fire_Out_StateChanged(FolderSwitchExecStates.Ready);
			}
		}

		private bool Try_Init_MAPITable(Microsoft.Office.Interop.Outlook.MAPIFolder a_olMapiFolder, Action<object> out_rdmpMapiTable)
		{
			object rdmpMapiTable = null;
			Microsoft.Office.Interop.Outlook.Items olItems = null;

			bool is_error = false;
			try
			{
				if (!Redemption.Try_MAPITable_Create(
						(x) => rdmpMapiTable = x,
						(ex) => Fire_Out_Log_Error($"{LogPrefix}Try_MAPITable_Create Exception: {ex}")
					))
				{
					return is_error;
				}

				olItems = a_olMapiFolder.Items;
				if (!Redemption.Try_MAPITable_SetItem(
						rdmpMapiTable,
						olItems,
						(ex) => Fire_Out_Log_Error($"{LogPrefix}Try_MAPITable_SetItem Exception: {ex}")
					))
				{
					return is_error;
				}

				// Descending order puts the newest items first, which lets Iterate_MAPITable stop
				// at the first old row.
				if (!Redemption.Try_MAPITable_Sort(
						rdmpMapiTable,
						0x30070040, // PR_CREATION_TIME
						Redemption.Sort.Descending,
						(ex) => Fire_Out_Log_Error($"{LogPrefix}Try_MAPITable_Sort Exception: {ex}")
					))
				{
					return is_error;
				}

				if (!Redemption.Try_MAPITable_SetColumns(
						rdmpMapiTable,
						CreateColumnList(),
						(ex) => Fire_Out_Log_Error($"{LogPrefix}Try_MAPITable_SetColumns Exception: {ex}")
					))
				{
					return is_error;
				}

				// The table is handed to the caller, which releases it; only the Items collection
				// is released here.
				out_rdmpMapiTable(rdmpMapiTable);

				// The returned flag is true only when all four setup steps succeeded.
				is_error = true;
			}
			catch (Exception e)
			{
				Fire_Out_Log_Error($"{LogPrefix}Try_Init_MAPITable Exception: {e}");
			}
			finally
			{
				ReleaseComObjectSafe.Execute(olItems);
			}

			return is_error;
		}

		private static IEnumerable<int> CreateColumnList()
		{
			var tableColumns = new List<int>
			{
				0x0FFF0102, // PR_ENTRYID
				0x001A001E, // PR_MESSAGE_CLASS
				0x10810003, // PR_LAST_VERB_EXECUTED
				0x10800003, // PR_ICON_INDEX
				0x30070040, // PR_CREATION_TIME
				0x0037001E  // PR_SUBJECT
			};

			return tableColumns;
		}

		/// <summary>
		/// Iterate over the MAPITable of the given folder.
		/// MAPITable contains messages in the order (Sorting see Try_Init_MAPITable property CreationTime) which are delivered in the folder.
		/// </summary>
		/// <param name="a_mapiTable">
		/// Handle to the Redemption.MAPITable which was initialized with Try_Init_MAPITable.
		/// </param>
		/// <param name="a_lastFolderAccess">
		/// Timestamp which is retrieved by analyzing a hidden property which stores the last folder access.
		/// Only rows created after this timestamp are passed on.
		/// </param>
		private void Iterate_MAPITable(object a_mapiTable, DateTime a_lastFolderAccess, Action<object[]> out_mapiTableRow)
		{
			object[] mapiTableRow = null;
			try
			{
				int rowCount = 0;
				if (!Redemption.Try_MAPITable_GetRowCount(
						a_mapiTable,
						(x) => rowCount = x,
						(ex) => Fire_Out_Log_Error($"{LogPrefix}Try_MAPITable_GetRowCount Exception: {ex}")
					))
				{
					return;
				}

				Fire_Out_Log_Debug($"{LogPrefix}Start iteration over '{rowCount}' rows");

				for (int i = 0; i < rowCount; i++)
				{
					lock (m_sync)
					{
						if (m_cancel)
						{
							Fire_Out_Log_Debug($"{LogPrefix}Iteration canceled at row '{i}' from '{rowCount}'");
							return;
						}
					}

					// Releases the previous row before fetching the next; the finally block
					// releases the last one.
					ReleaseComObjectSafe.Execute(mapiTableRow);

					// No row index is passed, so which row comes back depends on the table's own
					// position.
					if (!Redemption.Try_MAPITable_GetRow(
							a_mapiTable,
							(x) => mapiTableRow = x,
							(ex) => Fire_Out_Log_Error($"{LogPrefix}Try_MAPITable_GetRow Exception: {ex}")
						))
					{
						return;
					}

					if (mapiTableRow == null)
					{
						return;
					}

					DateTime creationTime = DateTime.MinValue;
					if (!Try_Get_CreationTime(
							mapiTableRow,
							(x) => creationTime = x
						))
					{
						// An unreadable creation time ends the scan instead of skipping the row.
						return;
					}

					// Each row holds the columns (entryId, messageClass, lastVerbExecuted, iconIndex, creationTime, subject)

					if (creationTime <= a_lastFolderAccess)
					{
						// Rows are newest first, so the first row not newer than the last access
						// ends the scan. Example: rows created 10:05, 10:03 and 09:58 with last
						// access 10:00 emit the first two and stop at 09:58.
						break;
					}

					out_mapiTableRow(mapiTableRow);
				} // end for loop

				Fire_Out_Log_Debug($"{LogPrefix}Iteration over '{rowCount}' rows finished");
			}
			catch (Exception e)
			{
				Fire_Out_Log_Error($"{LogPrefix}Iterate_MAPITable Exception: {e}");
			}
			finally
			{
				ReleaseComObjectSafe.Execute(mapiTableRow);
			}
		}

		private bool Try_Get_CreationTime(object[] a_mapiTableRow, Action<DateTime> out_creationTime)
		{
			bool is_error = false;
			try
			{
				DateTime messageDeliveryTime = DateTime.Now;
				// Parses the cell's string form with the current culture; a null cell throws, is
				// logged, and the method returns false.
				is_error = DateTime.TryParse(a_mapiTableRow[MAPITable_Columns.CREATION_TIME].ToString(), out messageDeliveryTime);
				if (is_error)
				{
					out_creationTime(messageDeliveryTime);
				}
			}
			catch (Exception e)
			{
				Fire_Out_Log_Error($"{LogPrefix}Try_GetCreationTime Exception: {e}");
			}

			return is_error;
		}

		private bool Try_Get_RdmpMsgItem(object[] a_mapiTableRow, Microsoft.Office.Interop.Outlook.MAPIFolder a_olMapiFolder, Action<object, string> out_msgItem_StoreId)
		{
			bool is_error = false;

			object utils = null;
			Microsoft.Office.Interop.Outlook.NameSpace olNamespace = null;
			object olItem = null;
			try
			{
				olNamespace = AddinModule.CurrentInstance.OutlookApp.Session;
				if (!Redemption.Try_MAPIUtils_Create(
						olNamespace.MAPIOBJECT,
						(x) => utils = x,
						(ex) => Fire_Out_Log_Error($"{LogPrefix} Try_MAPIUtils_Create Exception: {ex}")
					))
				{
					return false;
				}

				string shortTermEntryID = string.Empty;
				// Converts the binary entry ID column to its string form for GetItemFromID.
				if (!Redemption.Try_MAPIUtils_HrArrayToString(
						utils,
						a_mapiTableRow[MAPITable_Columns.ENTRYID],
						(x) => shortTermEntryID = x,
						(ex) => Fire_Out_Log_Error($"{LogPrefix}Try_MAPIUtils_HrArrayToString Exception: {ex}")
					))
				{
					return false;
				}

				olItem = olNamespace.GetItemFromID(shortTermEntryID, a_olMapiFolder.StoreID);
				if (olItem == null)
				{
					Fire_Out_Log_Error($"GetMailItems2Modify - nameSpace.GetItemFromID returned null ShortTermEntryID: '{shortTermEntryID}' FolderID: '{a_olMapiFolder.StoreID}'");
					return false;
				}

				// olItem is typed as object, so EntryID is read by late binding, giving the ID the
				// opened item itself reports.
				string longTermEntryID = olItem.GetType().InvokeMember("EntryID", BindingFlags.GetProperty, null, olItem, null).ToString();

				object msgItem = null;
				// GetItemFromIDEx based on exchange stable entryIDs
				if (!Redemption.Try_MAPIUtils_GetItemFromIDEx(
						utils,
						longTermEntryID,
						a_olMapiFolder.StoreID,
						0x11, // is 17 in decimal, see also https://msdn.microsoft.com/en-us/library/bb424571.aspx
						(x) => msgItem = x,
						(ex) => Fire_Out_Log_Error($"{LogPrefix}Try_MAPIUtils_GetItemFromIDEx Exception: {ex}")
					))
				{
					return false;
				}

				is_error = true;
				// The callback runs before the finally block, so receivers get a live item. utils,
				// the namespace and olItem are released afterwards, but msgItem is not.
				out_msgItem_StoreId(msgItem, a_olMapiFolder.StoreID);
			}
			catch (Exception e)
			{
				Fire_Out_Log_Error($"{LogPrefix}GetLongTerm_EntryID Exception: {e}");
			}
			finally
			{
				ReleaseComObjectSafe.Execute(utils, olNamespace, olItem);
			}

			return is_error;
		}
	}
}
