/*
 * Closes a mail item and throws away its unsaved changes. Success and any exception are reported
 * only through the two log events, and nothing is rethrown.
 */
using Microsoft.Office.Interop.Outlook;

using System;

namespace AddInOutlookApp.UM.ProcessDelayed
{
	internal class CloseMailItem
	{
		private const string LogPrefix = "CloseMailItem -";
		public event Action<string> Out_Log_Error = null;
		public event Action<string> Out_Log_Debug = null;

		private void Fire_Out_Log_Debug(string a_msg) => Out_Log_Debug?.Invoke(a_msg);
		private void Fire_Out_Log_Error(string a_msg) => Out_Log_Error?.Invoke(a_msg);

		public void In_Execute(_MailItem a_olMailItem)
		{
			try
			{
				// olDiscard drops pending edits instead of saving them.
				a_olMailItem.Close(OlInspectorClose.olDiscard);
				Fire_Out_Log_Debug("CloseMailItem - Close succeeded");
			}
			catch (System.Exception e)
			{
				Fire_Out_Log_Error($"{LogPrefix} MailItem.CleanUp Exception: {e}");
			}
		}
	}
}
