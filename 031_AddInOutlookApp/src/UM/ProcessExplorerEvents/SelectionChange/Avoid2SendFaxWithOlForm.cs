/*
 * Adjusts the custom actions of the first selected fax mail item that carries a PDF but no TIFF
 * attachment. Reply and reply-all actions are disabled, and any other enabled action is pointed at
 * the IPM.Note message class. Processing_Is_Not_Required decides whether the item qualifies and
 * hands the MailItem to In_Execute, which releases it in its finally block. Process_Actions edits
 * the item's Actions collection and saves the item only when something changed. Exceptions from
 * either step are logged through Out_Log_Error.
 */
using System;
using AddInOutlookApp.UM.Extensions;
using CALBEREL.AddIn.Common;
using Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.ProcessExplorerEvents.SelectionChange
{
    internal class Avoid2SendFaxWithOlForm
    {
        private const string LogPrefix = "Avoid2SendFaxWithOlForm -";

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        void Fire_Out_Log_Error(string a_msg)
        {
            Out_Log_Error?.Invoke(a_msg);
        }

        void Fire_Out_Log_Debug(string a_msg)
        {
            Out_Log_Debug?.Invoke(a_msg);
        }

        public void In_Execute(Explorer a_olExplorer)
        {
            MailItem olMailItem = null;

            try
            {
                if (Processing_Is_Not_Required(a_olExplorer, x => olMailItem = x)) return;

                Process_Actions(olMailItem);
            }
            catch (System.Exception e)
            {
                Fire_Out_Log_Error($"{LogPrefix} Exception: {e}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olMailItem);
            }
        }

        /// <summary>
        /// Returns true to skip: no selection, first item not a mail item, message class without
        /// ".calberel.fax", or no attachments. The MailItem is handed out only when the method
        /// reaches its end.
        /// </summary>
        private static bool Processing_Is_Not_Required(Explorer a_olExplorer, Action<MailItem> out_olMailItem)
        {
            Selection olSelection = null;
            MailItem olMailItem = null;
            Attachments olAttachments = null;
            Attachment olAttachment = null;

            int indexTiff = 0;
            int indexPdf = 0;

            bool sResult = false;

            try
            {
                olSelection = a_olExplorer.Selection;
                if (olSelection == null || olSelection.Count == 0) return true;

                // Outlook collections are 1-based, so index 1 is the first selected item; any
                // further selected items are ignored.
                olMailItem = olSelection[1] as MailItem;
                if (olMailItem == null) return true;
                if (olMailItem.MessageClass.IndexOf(".calberel.fax", StringComparison.OrdinalIgnoreCase) < 0) return true;

                olAttachments = olMailItem.Attachments;
                if (olAttachments.Count == 0) return true;

                for (int i = 1; i <= olAttachments.Count; i++)
                {
                    // Releases the attachment from the previous pass before taking the next one,
                    // so at most one attachment reference is held at a time; the last one is
                    // released in finally.
                    ReleaseComObjectSafe.Execute(olAttachment);
                    olAttachment = olAttachments[i];

                    if (olAttachment.Is_Tiff()) indexTiff = i;
                    if (olAttachment.Is_PDF()) indexPdf = i;
                }

                // Example: attachments [PDF, TIFF] give indexPdf 1, indexTiff 2 and true, so the
                // item is skipped. [PDF] alone gives indexPdf 1, indexTiff 0 and false, so the
                // actions are processed. [TIFF] alone gives indexPdf 0 and true.
                sResult = (indexPdf <= 0 || indexTiff != 0);
                out_olMailItem(olMailItem);
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olSelection, olAttachments, olAttachment);
            }

            return sResult;
        }

        private void Process_Actions(_MailItem a_olMailItem)
        {
            Actions olActions = null;
            Microsoft.Office.Interop.Outlook.Action olAction = null;

            string messageClass = a_olMailItem.MessageClass;

            try
            {
                bool save_required = false;

                olActions = a_olMailItem.Actions;

                for (int i = 1; i <= olActions.Count; i++)
                {
                    ReleaseComObjectSafe.Execute(olAction);
                    olAction = olActions[i];

                    // Disabled actions are left as they are. An enabled reply or reply-all action
                    // gets disabled; any other enabled action has its message class rewritten
                    // unless it already is IPM.Note.
                    if (olAction.Enabled)
                    {
                        if (olAction.CopyLike == OlActionCopyLike.olReply || olAction.CopyLike == OlActionCopyLike.olReplyAll)
                        {
                            Fire_Out_Log_Debug($"{LogPrefix} Disable olAction '{olAction.CopyLike}'");
                            olAction.Enabled = false;
                            save_required = true;
                        }
                        else if (olAction.MessageClass != "IPM.Note")
                        {
                            Fire_Out_Log_Debug($"{LogPrefix} Change olAction.MessageClass from '{olAction.MessageClass}' to 'IPM.Note'");
                            olAction.MessageClass = "IPM.Note";
                            save_required = true;
                        }
                    }
                }

                // The message class read before the loop is written back before Save, and nothing
                // is saved when no action changed.
                if (save_required)
                {
                    a_olMailItem.MessageClass = messageClass;
                    a_olMailItem.Save();
                }
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olActions, olAction);
            }
        }
    }
}
