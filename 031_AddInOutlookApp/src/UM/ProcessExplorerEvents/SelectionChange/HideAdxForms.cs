/*
 * Hides the explorer's fax and voice forms, doing nothing while UmModule is null. The fax form is
 * hidden and its Explorer_EntryId cleared when the preview type is not Fax, the fax format setting
 * is not "Client", the mail has no attachment, or its first attachment is null or an OLE
 * attachment. The voice form is hidden whenever it exists. If handling the fax form throws, the
 * exception is logged and the voice form is not hidden.
 */
using System;
using AddinOutlookApp;
using AddInOutlookApp.UM.Extensions;
using CALBEREL.AddIn.Common;
using CALBEREL.EBCPatterns;
using Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.ProcessExplorerEvents.SelectionChange
{
    internal class HideAdxForms
    {
        private const string LogPrefix = "HideAdxForms -";

        public event Action<string> Out_Log_Error;

        public void In_Execute(CALBERELTuple<ExplorerPreviewUmType, MailItem> a_msg)
        {
            if (AddinModule.CurrentInstance.UmModule == null) return;

            try
            {
                Hide_Form_Fax(a_msg);
                Hide_Form_Voice();
            }
            catch (System.Exception e)
            {
                Out_Log_Error?.Invoke($"{LogPrefix} Exception: {e}");
            }
        }

        private static void Hide_Form_Fax(CALBERELTuple<ExplorerPreviewUmType, MailItem> a_msg)
        {
            Attachment olAttachment = null;

            try
            {
                var frm = AddinModule.CurrentInstance.UmModule.Get_Form_Explorer_Fax();
                if (frm == null) return;

                // The || chain short-circuits in this order. olAttachment is set only when the
                // missing-attachment check runs and finds at least one attachment, so the
                // invalid-attachment check sees the first attachment or null.
                if (Hide_Because_Of_PreviewUmType(a_msg.Component1) ||
                    Hide_Because_Of_FaxFormatRendering() ||
                    Hide_Because_Of_Missing_Attachment(a_msg.Component2, x => olAttachment = x) ||
                    Hide_Because_Of_Invalid_Attachment(olAttachment))
                {
                    // With Explorer_EntryId empty and the form invisible, SaveFaxChangesInExplorer
                    // exits before looking up any mail item.
                    frm.Explorer_EntryId = string.Empty;
                    frm.Visible = false;
                }
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olAttachment);
            }
        }

        private static bool Hide_Because_Of_PreviewUmType(ExplorerPreviewUmType a_previewUmType)
        {
            return a_previewUmType != ExplorerPreviewUmType.Fax;
        }

        private static bool Hide_Because_Of_FaxFormatRendering()
        {
            return AddinModule.CurrentInstance.UserUMSettings.FaxSettings.FaxFormat != "Client";
        }

        private static bool Hide_Because_Of_Missing_Attachment(MailItem a_olMailItem, Action<Attachment> out_olAttachments)
        {
            bool sResult = false;
            Attachments olAttachments = null;

            try
            {
                olAttachments = a_olMailItem.Attachments;
                // Example: two attachments give false and hand out attachment 1; zero attachments
                // give true and hand out nothing.
                sResult = olAttachments.Count == 0;
                if (olAttachments.Count > 0)
                {
                    out_olAttachments(olAttachments[1]);
                }
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olAttachments);
            }

            return sResult;
        }

        private static bool Hide_Because_Of_Invalid_Attachment(Attachment a_olAttachment)
        {
            return a_olAttachment == null || a_olAttachment.Type == OlAttachmentType.olOLE;
        }

        private static void Hide_Form_Voice()
        {
            var frm = AddinModule.CurrentInstance.UmModule.Get_Form_Explorer_Voice();
            if (frm == null) return;

            frm.Visible = false;
        }
    }
}
