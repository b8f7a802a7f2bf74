/*
 * Scans every item in the explorer's selection and keeps the EntryID of each MailItem whose
 * message class contains the voice marker, ignoring case; non-mail items are skipped. The list is
 * handed to Out_EntryIDs after the loop.
 */
using System;
using System.Collections.Generic;
using CALBEREL.AddIn.Common;
using Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.ProcessExplorerEvents.SelectionChange
{
    /// <summary>
    /// Collects the entry ids of all selected items whose message class contains ".calberel.voice",
    /// so the list may be empty; nothing is sent when an exception occurs.
    /// </summary>
    internal class GetSelectedVoiceMails
    {
        private const string LogPrefix = "GetSelectedVoiceMails -";

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        public event Action<IEnumerable<string>> Out_EntryIDs;

        public void In_Execute(Explorer a_olExplorer)
        {
            Selection olSelection = null;
            object objSelection = null;
            MailItem olMailItem = null;

            List<string> sEntryIDs = new List<string>();

            try
            {
                olSelection = a_olExplorer.Selection;

                // Selection is 1-based, so the loop runs from 1 to Count inclusive.
                for (int i = 1; i <= olSelection.Count; i++)
                {
                    // Frees the references from the previous pass before fetching the next item;
                    // those of the last pass are released in finally.
                    ReleaseComObjectSafe.Execute(objSelection, olMailItem);

                    objSelection = olSelection[i];

                    if (objSelection is MailItem)
                    {
                        olMailItem = objSelection as MailItem;

                        // Example: "IPM.Note.calberel.voice" and "ipm.note.CALBEREL.VOICE" both
                        // match; "IPM.Note" does not.
                        if (olMailItem.MessageClass.IndexOf(".calberel.voice", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            sEntryIDs.Add(olMailItem.EntryID);
                        }
                    }
                }

                Out_Log_Debug?.Invoke($"{LogPrefix} count of selected voicemails: '{sEntryIDs.Count}'");

                Out_EntryIDs?.Invoke(sEntryIDs);
            }
            catch (System.Exception e)
            {
                Out_Log_Error?.Invoke($"{LogPrefix} Exception: {e}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olSelection, objSelection, olMailItem);
            }
        }
    }
}
