/*
 * Only when the explorer's Folder_Selected check for the default Sent Mail folder succeeds does it
 * call RemoveBit_SideEffect_HasScript on the paired mail item and save it. Errors from that check
 * go to Out_Log_Error.
 */
using System;
using AddInOutlookApp.UM.Extensions;
using CALBEREL.EBCPatterns;
using Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.ProcessExplorerEvents.SelectionChange
{
    internal class AllowShowPdfInSentItem
    {
        public event Action<string> Out_Log_Error;

        public void In_Execute(CALBERELTuple<Explorer, MailItem> a_olExplorer_2_olMailItem)
        {
            if (!a_olExplorer_2_olMailItem.Component1.Folder_Selected(OlDefaultFolders.olFolderSentMail, errMsg => Out_Log_Error?.Invoke(errMsg))) return;

            a_olExplorer_2_olMailItem.Component2.RemoveBit_SideEffect_HasScript();

            a_olExplorer_2_olMailItem.Component2.Save();
        }
    }
}
