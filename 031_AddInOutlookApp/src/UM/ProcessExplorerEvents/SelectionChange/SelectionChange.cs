/*
 * Handles a selection change in an Outlook explorer. In_Execute stores the explorer and asks
 * GetAction2ProcessOnSelectedItem what to do. The constructor wires that component and several
 * helpers so that its Out_Action event drives the rest. For a non-empty selection, a first item
 * that is a MailItem gets its preview type determined, which hides forms and forwards rendering.
 * It is then handled as a note, fax or voice message. Afterwards the selected voice mails are
 * gathered, reported through OutVoiceMailsEntryIDs and passed on to set the message waiting
 * indicator. The handlers share m_olExplorer, m_rdmpMailItem and the captured parentStoreId.
 */
using AddinOutlookApp;
using AddInOutlookApp.UM.Extensions;
using AddInOutlookApp.UM.WatchDogs;
using CALBEREL.AddIn.Common;
using CALBEREL.AddIn.Outlook.Common;
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.EBCPatterns;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Linq;
using MSOutlook = Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.ProcessExplorerEvents.SelectionChange
{
    class SelectionChange
    {
        private readonly GetAction2ProcessOnSelectedItem m_getAction2ProcessOnProcessing;
        private Explorer m_olExplorer;
        private object m_rdmpMailItem;

        public event Action<string> OutLogError;
        public event Action<string> OutLogDebug;
        public event Action<IEnumerable<string>> OutVoiceMailsEntryIDs;
        public event Action<CALBERELTuple<object, string>> OutModifyMessage;

        public SelectionChange()
        {
            // Captured by the lambdas below, it carries the store ID from the lookup callback to
            // the OutModifyMessage call.
            var parentStoreId = string.Empty;

            m_getAction2ProcessOnProcessing = new GetAction2ProcessOnSelectedItem();

            m_getAction2ProcessOnProcessing.Out_Log_Debug += 
                a_x => OutLogDebug?.Invoke(a_x);
            m_getAction2ProcessOnProcessing.Out_Log_Error += 
                a_x => OutLogError?.Invoke(a_x);

            var getSelectedVoiceMails = new GetSelectedVoiceMails();
            getSelectedVoiceMails.Out_Log_Debug +=
                a_x => OutLogDebug?.Invoke(a_x);
            getSelectedVoiceMails.Out_Log_Error +=
                a_x => OutLogError?.Invoke(a_x);

            var getExplorerPreviewUmType = new GetExplorerPreviewUmType();
            getExplorerPreviewUmType.Out_Log_Debug +=
                a_x => OutLogDebug?.Invoke(a_x);


            var hideAdxForms = new HideAdxForms();
            hideAdxForms.Out_Log_Error +=
                a_x => OutLogError?.Invoke(a_x);


            var asyncSetMwi = new Asyncronize<IEnumerable<string>>();
            asyncSetMwi.Out_Exception += a_x => OutLogError?.Invoke(
                $"SelectionChange asyncSetMWI Exception: {a_x}");

            var saveChangesInExplorer = new SaveFaxChangesInExplorer();
            saveChangesInExplorer.Out_Log_Debug +=
                a_x => OutLogDebug?.Invoke(a_x);
            saveChangesInExplorer.Out_Log_Error +=
                a_x => OutLogError?.Invoke(a_x);

            var allowShowPdfInSentItem = new AllowShowPdfInSentItem();
            allowShowPdfInSentItem.Out_Log_Error +=
                a_x => OutLogError?.Invoke(a_x);

            // getRdmpMsgItem reports its result through this callback rather than a return value.
            // m_rdmpMailItem is cleared before each lookup, so it stays null when the callback
            // does not fire.
            Action<CALBERELTuple<object, string>> a_x1 = (a_x) =>
            {
                m_rdmpMailItem = a_x.Component1;
                parentStoreId = a_x.Component2;
            };

            var getRdmpMsgItem = new GetRdmpMsgItemByOlMailItem();
            getRdmpMsgItem.Out_Log_Debug +=
                a_x => OutLogDebug?.Invoke(a_x);
            getRdmpMsgItem.Out_Log_Error +=
                a_x => OutLogError?.Invoke(a_x);
            getRdmpMsgItem.Out_RdmptMsgItem_ParentStoreID += a_x1;
                
            m_getAction2ProcessOnProcessing.Out_Action += a_action =>
            {
                if (a_action == Actions2ProcessOnSelection.Nothing)
                {
                    return;
                }

                // Runs for every action except Nothing, including an empty selection, before
                // anything else is done with the new selection.
                saveChangesInExplorer.In_Execute();

                if (a_action == Actions2ProcessOnSelection.Process0L_Selection_Empty)
                {
                    // An empty selection resets the forms with an Unknown type and no item, and
                    // skips the voice mail scan.
                    hideAdxForms.In_Execute(
                        new CALBERELTuple<ExplorerPreviewUmType, MailItem>(ExplorerPreviewUmType.Unknown, null));
                    return;
                }

                // The handler owns the returned item and must release it unless a watchdog keeps
                // it.
                var mailItem = GetOlMailItem(m_olExplorer);
                var mailKeepAlive = false;
                try
                {
                    var olMailItem = mailItem as MailItem;
                    // A selected item that is not a MailItem ends the handler here; the finally
                    // block still releases it, and the voice mail scan below is skipped.
                    if(olMailItem == null)
                    {
                        return;
                    }

                    getExplorerPreviewUmType.In_Execute(m_olExplorer, olMailItem);

                    // Plain notes are looked up as Redemption messages; the fields are cleared
                    // first so a result from an earlier selection is not raised again.
                    if (olMailItem.MessageClass == "IPM.Note")
                    {
                        m_rdmpMailItem = null;
                        parentStoreId = string.Empty;
                        getRdmpMsgItem.In_Execute(olMailItem);
                        if(m_rdmpMailItem != null)
                        {
                            OutModifyMessage?.Invoke(new CALBERELTuple<object, string>(m_rdmpMailItem, parentStoreId));
                        }
                    }
                    else if (olMailItem.Is_Fax())
                    {
                        // The fax is kept only when a watchdog has been registered for it; without
                        // a UM module it is released like any other item.
                        if(AddinModule.CurrentInstance.UmModule != null)
                        {
                            var watchdogData = new WatchDogData(OlContext.Explorer, olMailItem, UMType.Fax);
                            AddinModule.CurrentInstance.UmModule.WatchDogs.Register(watchdogData);

                            allowShowPdfInSentItem.In_Execute(new CALBERELTuple<Explorer, MailItem>(m_olExplorer, olMailItem));
                            // The registered watchdog data holds this item, so the finally block
                            // must not release it.
                            mailKeepAlive = true;
                        }
                    }
                    else if (olMailItem.Is_Voice() && AddinModule.CurrentInstance.UmModule != null)
                    {
                        var watchdogData = new WatchDogData(OlContext.Explorer, olMailItem, UMType.Voice);
                        AddinModule.CurrentInstance.UmModule.WatchDogs.Register(watchdogData);
                        mailKeepAlive = true;
                    }
                }
                finally
                {
                    if (!mailKeepAlive)
                    {
                        ReleaseComObjectSafe.Execute(mailItem);
                    }
                }

                getSelectedVoiceMails.In_Execute(m_olExplorer);
            };

            // Each preview type result is passed to hideAdxForms and, when a UM module exists,
            // handed to MarshalRendering2Sta.
            getExplorerPreviewUmType.Out_Type +=
                a_x =>
                {
                    var x = new CALBERELTuple<ExplorerPreviewUmType, MailItem>(a_x.Component1, a_x.Component2);
                    hideAdxForms.In_Execute(x);

                    if (AddinModule.CurrentInstance.UmModule != null)
                    {
                        AddinModule.CurrentInstance.UmModule.MarshalRendering2Sta.In_Execute(x);
                    }
                };

            getSelectedVoiceMails.Out_EntryIDs +=
                a_x =>
                {
                    OutVoiceMailsEntryIDs?.Invoke(a_x);
                    asyncSetMwi.In_Execute(a_x);
                };

            // The indicator is set only when at least one voice mail is selected and the preview
            // pane is visible; errors from the pane query are logged and swallowed.
            asyncSetMwi.Out_Process += a_msgs =>
            {
                try
                {
                    if (a_msgs.Any() && m_olExplorer.IsPaneVisible(OlPane.olPreview))
                    {
                        AddinModule.CurrentInstance.DI.GetControlMWI().In_SetMWI(MWIStates.HasMailsPreselected);
                    }
                }
                catch (System.Exception x)
                {
                    OutLogError?.Invoke($"SelectionChange invoke _olExplorer.IsPaneVisible Exception: {x}");
                }
            };
        }

        public void In_Execute(Explorer a_olExplorer)
        {
            m_olExplorer = a_olExplorer;
            m_getAction2ProcessOnProcessing.In_Execute(m_olExplorer);
        }

        /// <summary>
        /// Returns the first item of the explorer selection, or null when the selection is empty or
        /// reading it throws. Outlook selections are indexed from 1. The Selection object is
        /// released here but the returned item is not, so the caller owns it.
        /// </summary>
        static private object GetOlMailItem(Explorer a_olExplorer)
        {
            object olMailItem = null;
            Selection olSelection = null;
            try
            {
                 olSelection = a_olExplorer.Selection;

                if (olSelection.Count <= 0)
                    return null;

                olMailItem = olSelection[1];

                return olMailItem;
            }
            catch (System.Exception) { }
            finally
            {
                ReleaseComObjectSafe.Execute(olSelection);
            }
            return null;
        }
    }
}
