/*
 * Lets the user keep edits made to a fax in the explorer fax form by writing them back into the
 * Outlook mail item. In_Execute checks that the form exists and is visible. It resolves the form's
 * Explorer_EntryId to a MailItem through Try_Find_MailItem and stops unless the fax control
 * reports a change. After the user confirms, the form saves its content as a TIFF file, and
 * Replace_Attachment swaps the attachment named by Explorer_AttachmentFileName for that file and
 * saves the mail. The found MailItem belongs to In_Execute, which releases it in its finally
 * block.
 */
using System;
using System.Windows.Forms;
using AddinOutlookApp;
using AddInOutlookApp.UM.Extensions;
using AddInOutlookApp.UM.MailItems.Fax;
using CALBEREL.AddIn.Common;
using CALBEREL.Atlas;
using Microsoft.Office.Interop.Outlook;
using CALBEREL.XpFaxViewDotNet;
using FaxSaveFileTypes = CALBEREL.XpFaxViewDotNet.XpFaxView.SaveFileTypes;

namespace AddInOutlookApp.UM.ProcessExplorerEvents
{
    internal class SaveFaxChangesInExplorer
    {
        private const string LogPrefix = "SaveFaxChangesInExplorer - ";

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

        public void In_Execute()
        {
            if (AddinModule.CurrentInstance.UmModule == null) return;

            MailItem olMailItem = null;

            try
            {
                var frm = AddinModule.CurrentInstance.UmModule.Get_Form_Explorer_Fax();

                if (frm == null) return;
                if (!frm.Visible) return;
                // A false result covers an empty entry id, an item that is not a MailItem, and any
                // exception during the lookup.
                if (!Try_Find_MailItem(frm.Explorer_EntryId, x => olMailItem = x)) return;

                string subject = olMailItem.Subject;

                Fire_Out_Log_Debug($"{LogPrefix} Subject: '{subject}' Fax_IsEmpty: '{frm.Fax_IsEmpty}' Fax_Changed: '{frm.Fax_Changed}'");

                // Together with the next check this leaves only Fax_Changed == true, whether or
                // not the control is empty. Empty and unchanged exits here; filled and unchanged
                // exits below.
                if (No_Fax_Shown_In_FaxCtrl(frm))
                {
                    Fire_Out_Log_Debug($"SaveFaxChangesInExplorer -  Subject: '{subject}'  No_Fax_Shown_InFaxCtrl == TRUE => Exit");
                    return;
                }

                if (Unchanged_Fax_Shown_In_FaxCtrl(frm))
                {
                    Fire_Out_Log_Debug($"SaveFaxChangesInExplorer -  Subject: '{subject}' Unchanged_Fax_Shown_In_FaxCtrl == TRUE => Exit");
                    return;
                }

                // Only an explicit No stops here. With YesNo buttons, Yes is the only other
                // result, so everything after this is the save path.
                if (DialogResult.No == MessageBox.Show(ResX.MsgBox_Question_SaveChanges, ResX.MsgBox_Caption_XPhoneUM, MessageBoxButtons.YesNo))
                {
                    return; // user has aborted action
                }

                Fire_Out_Log_Debug($"SaveFaxChangesInExplorer - Start save changes in Explorer.");

                // path stays empty if Try_SaveFile never invokes its callback. Replace_Attachment
                // then deletes the old attachment without adding a new one.
                string path = string.Empty;
                frm.Try_SaveFile(FaxSaveFileTypes.Tiff, x => path = x);

                Replace_Attachment(frm, olMailItem, path);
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

        private static bool No_Fax_Shown_In_FaxCtrl(adxFrmFax a_frm)
        {
            return (a_frm.Fax_IsEmpty && a_frm.Fax_Changed == false);
        }

        private static bool Unchanged_Fax_Shown_In_FaxCtrl(adxFrmFax a_frm)
        {
            return (a_frm.Fax_IsEmpty == false && a_frm.Fax_Changed == false);
        }

        /// <summary>
        /// Returns true and passes the MailItem out only when GetItemFromID yields a MailItem, and
        /// the caller then owns and must release that reference. Any other item is released here,
        /// and the namespace is released in finally on every path.
        /// </summary>
        private bool Try_Find_MailItem(string a_entryId, Action<MailItem> out_olMailItem)
        {
            NameSpace olNameSpace = null;
            object olItem = null;
            bool sResult = false;

            try
            {
                if (string.IsNullOrEmpty(a_entryId)) return sResult;

                olNameSpace = AddinModule.CurrentInstance.OutlookApp.GetNamespace("MAPI");
                olItem = olNameSpace.GetItemFromID(a_entryId);
                
                if (olItem is MailItem olMailItem)
                {
                    out_olMailItem(olMailItem);
                    sResult = true;
                }
                else
                {
                    Fire_Out_Log_Debug($"SaveFaxChangesInExplorer - MailItem not found by entryID '{a_entryId}'");
                    ATMarshalHelper.ReleaseComObjectSafe(olItem);
                }
            }
            catch (System.Exception e)
            {
                Fire_Out_Log_Error($"{LogPrefix} Try_Find_MailItem Exception: {e}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olNameSpace);
            }

            return sResult;
        }

        private void Replace_Attachment(adxFrmFax frm, MailItem a_olMailItem, string a_path)
        {
            Attachments olAttachments = null;

            try
            {
                olAttachments = a_olMailItem.Attachments;

                // For the first attachment whose FileName equals Explorer_AttachmentFileName, this
                // deletes it, adds the saved TIFF when a path exists, and saves the mail item. The
                // callback returns false after that match and true for every other attachment.
                a_olMailItem.Iterate_Attachments((olAttachment, index) =>
                {
                    if (olAttachment.FileName == frm.Explorer_AttachmentFileName)
                    {
                        Fire_Out_Log_Debug($"SaveFaxChangesInExplorer - Attachment '{frm.Explorer_AttachmentFileName}' found - delete obsolete attachment and add file from FaxCtrl.");
                        olAttachment.Delete();

                        // Example: path "fax.tif" re-adds the edited fax. An empty path leaves the
                        // mail with the old attachment removed and nothing in its place.
                        if (Fax_Was_Not_Removed_Completly_From_FaxCtrl(a_path))
                        {
                            Attachment newAttachment = olAttachments.Add(a_path);
                            ReleaseComObjectSafe.Execute(newAttachment);
                        }

                        // Save persists the delete and the add to the stored item.
                        a_olMailItem.Save();

                        return false;
                    }

                    return true;
                });
            }
            catch (System.Exception e)
            {
                Fire_Out_Log_Error($"{LogPrefix} ReplaceAttachment Exception: {e}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olAttachments);
            }
        }

        private static bool Fax_Was_Not_Removed_Completly_From_FaxCtrl(string a_path)
        {
            return string.IsNullOrEmpty(a_path) == false;
        }
    }
}
