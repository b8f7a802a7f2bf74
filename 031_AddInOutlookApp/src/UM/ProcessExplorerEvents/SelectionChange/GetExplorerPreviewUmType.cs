/*
 * Classifies the mail item as Fax, else Voice, else Unknown, using its Is_Fax and Is_Voice
 * helpers. Is_Fax is checked first, so an item matching both is Fax. The result goes out through
 * Out_Type together with the same MailItem and Explorer references, which this class does not
 * release.
 */
using System;
using AddInOutlookApp.UM.Extensions;
using CALBEREL.EBCPatterns;
using Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.ProcessExplorerEvents.SelectionChange
{
    internal class GetExplorerPreviewUmType
    {
        private const string LogPrefix = "GetExplorerPreviewUmType -";

        public event Action<string> Out_Log_Debug;
        public event Action<CALBERELTuple<ExplorerPreviewUmType, MailItem, Explorer>> Out_Type;

        public void In_Execute(Explorer a_olExplorer, MailItem a_olMailItem)
        {
            ExplorerPreviewUmType sResult = ExplorerPreviewUmType.Unknown;

            Out_Log_Debug?.Invoke($"{LogPrefix} MessageClass: '{a_olMailItem.MessageClass}'");

            if (a_olMailItem.Is_Fax())
            {
                sResult = ExplorerPreviewUmType.Fax;
            }
            else if (a_olMailItem.Is_Voice())
            {
                sResult = ExplorerPreviewUmType.Voice;
            }

            Out_Log_Debug?.Invoke($"{LogPrefix} PreviewUmType: '{sResult}'");

            Out_Type?.Invoke(new CALBERELTuple<ExplorerPreviewUmType, MailItem, Explorer>(sResult, a_olMailItem, a_olExplorer));
        }
    }
}
