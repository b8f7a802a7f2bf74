/*
 * Extension helpers for an Add-in Express Outlook form: stopping its splitter from shrinking it
 * below a minimum height, growing it back to that height, hiding it, telling from InspectorObj and
 * ExplorerObj where it is hosted, and walking the mail items selected in the active Outlook
 * Explorer. The selection walk hands each MailItem to a callback that can stop it, and the
 * options-dialog check is built on that walk.
 */
using AddinExpress.OL;
using AddinOutlookApp;
using CALBEREL.AddIn.Common;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;
using System;
using System.Windows.Forms;

namespace AddInOutlookApp.UM.Extensions
{
    internal static class Extensions4ADXOlForm
    {
        public static void Guarantee_That_Form_Is_Visible(this ADXOlForm a_form, ADXOlForm.ADXSplitterMoveEventArgs a_moveEventArgs, int a_minHeight)
        {
            if (a_moveEventArgs.NewRegionSize.Height <= a_minHeight)
            {
                a_moveEventArgs.Cancel = true;
            }
        }

        /// <summary>
        /// Only a visible form is grown. A hidden form keeps its height, and so does a form already
        /// at or above a_minHeight.
        /// </summary>
        public static void Set_Min_Height_If_Required(this ADXOlForm a_form, int a_minHeight)
        {
            if (a_form.Visible && a_form.Height < a_minHeight)
            {
                a_form.Height = a_minHeight;
            }
        }

        public static void Prevent_Flickering_OnFolderSwitch(this ADXOlForm a_form)
        {
            a_form.Visible = false;
        }

        /// <summary>
        /// The form counts as shown in an Explorer when it has no InspectorObj. The Inspector test
        /// below does the same check on ExplorerObj.
        /// </summary>
        public static bool Is_AdxFrmFax_Shown_In_Explorer(this ADXOlForm a_form)
        {
            return a_form.InspectorObj == null;
        }

        public static bool Is_AdxFrmFax_Shown_In_Inspector(this ADXOlForm a_form)
        {
            return a_form.ExplorerObj == null;
        }

        /// <summary>
        /// selected mail in outlook viewer pane
        /// </summary>
        public static bool Is_ADXForm_ADXBeforeFormShow_Called_Because_Of_OptionsDlg(this ADXOlForm a_form, Func<MailItem, bool> out_mailItem_cancelSelectionIteration)
        {
            // Starts true and turns false as soon as the callback returns true for a selected mail
            // item, which also ends the walk. It stays true when there is no explorer, the
            // selection is empty, or the walk throws.
            bool retVal = true;
            a_form.Iterate_Explorer_Selection(olMailItem =>
            {
                bool ret = out_mailItem_cancelSelectionIteration(olMailItem);
                if(ret)
                    retVal = false;
                return ret;
            });

            return retVal;
        }

        /// <summary>
        /// selected mail in outlook viewer pane
        /// </summary>
        public static void Iterate_Explorer_Selection(this ADXOlForm a_form, Func<MailItem, bool> out_mailItem_cancelIteration)
        {
            Explorer? explorer = null;
            Selection? selection = null;
            MailItem? mailItem = null;

            try
            {
                explorer = AddinModule
                    .CurrentInstance
                        .OutlookApp
                            .ActiveExplorer();

                if (explorer == null)
                    return;

                selection = explorer.Selection;

                // Outlook collections are 1-based, so i runs from 1 to Count. The item from the
                // previous pass goes to ReleaseComObjectSafe.Execute before the next one is
                // fetched, so a callback should not keep the MailItem after it returns.
                for (int i = 1; i <= selection.Count; i++)
                {
                    ReleaseComObjectSafe.Execute(mailItem);
                    mailItem = null;

                    object? result = selection[i];
                    mailItem = result as MailItem;

                    if (mailItem == null)
                    {
                        // Selected items that are not a MailItem are released at once and skipped.
                        ReleaseComObjectSafe.Execute(result);
                        continue;
                    }

                    bool cancel = out_mailItem_cancelIteration(mailItem);
                    if (cancel)
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged, not thrown, so a caller cannot tell a failed walk from an
                // empty selection.
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{nameof(Extensions4ADXOlForm)} - {nameof(Iterate_Explorer_Selection)} Exception: {ex}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(explorer, selection, mailItem);
            }
        }
    }
}
