/*
 * Reacts to explorer folder switches by scanning the newly shown mail or post folder for items
 * created since its last recorded access. Each item found is passed on to message modification.
 * The constructor wires a chain: a Ready state in m_execState triggers the folder check,
 * MustCheckFolder decides whether to go on, GetLastFolderAccessFromHiddenMsg yields the last
 * access time, asyncProc hands folder and time to GetMailItems2Modify, and each found item goes to
 * ModifyMessage. In_Execute only writes Cancel; the scanner answers with Ready once idle, and that
 * starts the next check. m_olMapiFolder holds the current folder between these steps.
 */
using AddInOutlookApp.UM.ProcessExplorerEvents.MustCheckFolder;
using AddInOutlookApp.UM.ProcessExplorerEvents.ModifyMessage;

using AddinOutlookApp;

using Microsoft.Office.Interop.Outlook;

using System;

using CALBEREL.AddIn.Common;
using CALBEREL.AddIn.Outlook.Common;
using CALBEREL.EBCPatterns;

namespace AddInOutlookApp.UM.ProcessExplorerEvents.FolderSwitch
{
	internal class FolderSwitch
	{
		private MAPIFolder m_olMapiFolder = null;
		private readonly SharedState<FolderSwitchExecStates> m_execState = null;

		private const string LogPrefix = "FolderSwitch -";

		public event Action<string> OutLogError = null;
		public event Action<string> OutLogDebug = null;

		public FolderSwitch()
		{
			try
			{
				// Captured by the Ready handler, so it lasts between handler runs and remembers
				// the last folder taken up.
				string lastOlMapiFoldersEntryId = string.Empty;
				var asyncProc = new Asyncronize<CALBERELTuple<MAPIFolder, DateTime>>();
				asyncProc.Out_Exception += (a_ex) => OutLogError?.Invoke($"FolderSwitch: Async GetMailItems2Modify Exception: {a_ex}");

				var mustCheckFolder = new MustCheckFolder.MustCheckFolder();
				mustCheckFolder.Out_Log_Debug += (a_x) => OutLogDebug?.Invoke(a_x);
				mustCheckFolder.Out_Log_Error += (a_x) => OutLogError?.Invoke(a_x);

				var getLastFolderAccess = new GetLastFolderAccessFromHiddenMsg();
				getLastFolderAccess.Out_Log_Debug += (a_x) => OutLogDebug?.Invoke(a_x);
				getLastFolderAccess.Out_Log_Error += (a_x) => OutLogError?.Invoke(a_x);

				var getMailItems2Modify = new GetMailItems2Modify();
				getMailItems2Modify.Out_Log_Error += (a_x) => OutLogError?.Invoke(a_x);
				getMailItems2Modify.Out_Log_Debug += (a_x) => OutLogDebug?.Invoke(a_x);

				var modifyMessage = new ModifyMessage.ModifyMessage();
				modifyMessage.OutLogDebug += (a_x) => OutLogDebug?.Invoke(a_x);
				modifyMessage.OutLogError += (a_x) => OutLogError?.Invoke(a_x);

				m_execState = new SharedState<FolderSwitchExecStates>();
				m_execState.In_Write(FolderSwitchExecStates.Ready);

				// Feeds each state change to the scanner so a Cancel can stop a running scan, and
				// the states the scanner reports are written back here.
				m_execState.Out_Changed += () => getMailItems2Modify.In_StateChanged(m_execState.Read());
				getMailItems2Modify.Out_StateChanged += (a_newState) => m_execState.In_Write(a_newState);

				// True only for a non-empty previous entry ID equal to the current one; on the
				// first switch the previous ID is empty, so this check never skips that folder.
				Predicate<CALBERELTuple<string, string>> folderIsAlreadyInProgress = (a_x) => !string.IsNullOrEmpty(a_x.Component1) && a_x.Component1 == a_x.Component2;
				m_execState.Out_Changed += () =>
				{
					OutLogDebug?.Invoke($"FolderSwitchExecState changed state to: '{m_execState.Read()}'");
					// Only Ready starts work; writes of other states are just logged.
					if (m_execState.Read() != FolderSwitchExecStates.Ready)
					{
						return;
					}

					Explorer olExplorer = null;
					MAPIFolder olCurrentFolder = null;
					try
					{
						olExplorer = AddinModule.CurrentInstance.OutlookApp.ActiveExplorer();
						if (olExplorer == null)
						{
							return;
						}

						olCurrentFolder = olExplorer.CurrentFolder;
						if (folderIsAlreadyInProgress(new CALBERELTuple<string, string>(lastOlMapiFoldersEntryId, olCurrentFolder.EntryID)))
						{
							return;
						}

						Release_MapiFolder();

						m_olMapiFolder = olCurrentFolder;
						// Clearing the local hands ownership to m_olMapiFolder, so the finally
						// block does not release the folder now kept in the field.
						olCurrentFolder = null;

						// Recorded before validation, so switching again to the same invalid
						// folder is skipped by the predicate.
						lastOlMapiFoldersEntryId = m_olMapiFolder.EntryID;
						if (Is_Invalid_Folder())
						{
							Release_MapiFolder();
							return;
						}

						mustCheckFolder.In_Execute(olExplorer);
					}
					finally
					{
						ReleaseComObjectSafe.Execute(olExplorer, olCurrentFolder);
					}
				};

				mustCheckFolder.Out_MustCheck += (a_check) =>
				{
					if (a_check)
					{
						getLastFolderAccess.In_Execute(m_olMapiFolder);
						return;
					}

					Release_MapiFolder();
				};

				// When the access-time lookup raises its error event, the held folder is dropped.
				getLastFolderAccess.Out_Error += Release_MapiFolder;
				// The asynchronous step receives the held folder together with its last access
				// time.
				getLastFolderAccess.Out_LastAccess += (a_x) => asyncProc.In_Execute(new CALBERELTuple<MAPIFolder, DateTime>(m_olMapiFolder, a_x));
				asyncProc.Out_Process += (a_x) => getMailItems2Modify.In_Execute(a_x.Component1, a_x.Component2);
				getMailItems2Modify.Out_Items += (a_x) =>
				{
					modifyMessage.In_Execute(a_x);
					// Component1 is the message item produced by the scanner; it is released here
					// after ModifyMessage has handled it.
					ReleaseComObjectSafe.Execute(a_x.Component1);
				};
			}
			catch (System.Exception e)
			{
				OutLogError?.Invoke($"{LogPrefix} FolderSwitch() Exception: {e}");
			}
		}

		public void In_Execute()
		{
			// While forms registration is reported as in progress, folder switches are ignored.
			if (FormsRegistrationInProgress.In_Execute((a_dbg) => { }, (a_ex) => OutLogError?.Invoke($"FolderSwitch - Reading 'RegisterForms' from Registry Exception: {a_ex}")))
			{
				return;
			}

			// Writing Cancel stops a running scan; the scanner then reports Ready, which starts
			// the check of the explorer's current folder.
			m_execState.In_Write(FolderSwitchExecStates.Cancel);
		}

		private void Release_MapiFolder()
		{
			ReleaseComObjectSafe.Execute(m_olMapiFolder);
			m_olMapiFolder = null;
		}

		private bool Is_Invalid_Folder()
		{
			if (m_olMapiFolder == null)
			{
				return true;
			}

			// Only folders whose default item class is IPM.Note or IPM.Post are processed.
			return (m_olMapiFolder.DefaultMessageClass != "IPM.Note" && m_olMapiFolder.DefaultMessageClass != "IPM.Post");
		}
	}
}
