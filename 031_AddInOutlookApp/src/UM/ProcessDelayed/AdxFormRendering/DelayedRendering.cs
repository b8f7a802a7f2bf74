/*
 * Runs on the add-in's side of a window message. It reads a DelayedRenderingData block from an
 * unmanaged pointer, frees the block, and checks that the first selected item in the active
 * Outlook explorer is a MailItem with the same EntryID. Only on a match does it raise Out_Process
 * with the preview type and that MailItem; every other outcome is logged. The MailItem is released
 * in the finally block once the Out_Process handlers return, so handlers must not keep it.
 */
using System;
using System.Runtime.InteropServices;
using CALBEREL.AddIn.Common;
using CALBEREL.EBCPatterns;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;


namespace AddInOutlookApp.UM.ProcessDelayed.AdxFormRendering
{
    /// <summary>
    /// The layout and marshalling attributes must match for the writer (StructureToPtr in
    /// DelayedRenderingMarshal2STA) and the reader here, since both use this struct on the same
    /// unmanaged block.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)] // set of data members that are stored sequentially 
    struct DelayedRenderingData
    {
        // BStr is a pointer to a null terminated string
        [MarshalAs(UnmanagedType.BStr)]
        public string EntryID;

        /// <summary>
        /// Marshalled as a 4-byte integer, so the enum value crosses the block unchanged.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public ExplorerPreviewUmType PreviewUMType;

        public DelayedRenderingData(string a_entryId, ExplorerPreviewUmType a_previewUmType)
        {
            this.EntryID = a_entryId;
            this.PreviewUMType = a_previewUmType;
        }
    }

    //-----------
    internal class DelayedRendering
    {
        private const string LogPrefix = "DelayedRendering -";

        #region events

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        // Out_Process does not run on the same WindowsApplication as thisAddIn.
        // Otherwise the TTCallInspectorView is disconnected immediately and the VSTO_BackupCOMObject will not released.
        public event Action<CALBERELTuple<ExplorerPreviewUmType, MailItem>> Out_Process;

        #endregion

        //----------
        private void Fire_Out_Log_Error(string a_msg)
        {
            this.Out_Log_Error?.Invoke(a_msg);
        }

        private void Fire_Out_Log_Debug(string a_msg)
        {
            this.Out_Log_Debug?.Invoke(a_msg);
        }

        private void Fire_Out_Process(CALBERELTuple<ExplorerPreviewUmType, MailItem> a_data)
        {
            this.Out_Process?.Invoke(a_data);
        }

        //-----------
        public void In_Execute(IntPtr a_lParam)
        {
            // Stays at the default, with a null EntryID, if nothing is read; the EntryID check
            // below then fails for any selected item that has a non-null EntryID.
            var dto = new DelayedRenderingData();

            MailItem olMailItem = null;

            try
            {
                // data needed for _Out_Process
                object item = Marshal.PtrToStructure(a_lParam, typeof(DelayedRenderingData));
                if (item != null)
                {
                    dto = (DelayedRenderingData)item;
                }

                // The struct has already been copied into managed memory, so the unmanaged block
                // can be freed before any Outlook call that might throw.
                Marshal.FreeHGlobal(a_lParam);

                // The lambda stores the item in this method's local, so the finally block here
                // releases it; Try_Get_Selected_MailItem leaves it alive.
                bool wasFound = this.Try_Get_Selected_MailItem(x => olMailItem = x);
                if (wasFound == false)
                {
                    this.Fire_Out_Log_Debug($"{LogPrefix} Selected MailItem not found.");
                    return;
                }
                
                // The selection may have changed since the job was queued, and only an item that
                // is still selected gets processed.
                if (olMailItem.EntryID == dto.EntryID)
                {
                    this.Fire_Out_Log_Debug($"{LogPrefix} Selected MailItem found. Start Process - PreviewUMType: '{dto.PreviewUMType}'.");

                    this.Fire_Out_Process(new CALBERELTuple<ExplorerPreviewUmType, MailItem>(dto.PreviewUMType, olMailItem));
                }
                else
                {
                    this.Fire_Out_Log_Debug($"{LogPrefix} Selected MailItems EntryID does not match.");
                }
            }
            catch (Exception ex)
            {
                this.Fire_Out_Log_Error($"{LogPrefix} Exception: {ex}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olMailItem);
            }
        }

        //-----------------
        private bool Try_Get_Selected_MailItem(Action<MailItem> out_olMailItem)
        {
            bool wasFound = false;
            Explorer expl = null;
            Selection olSelection = null;
            MailItem olMailItem = null;

            try
            {
                expl = AddinOutlookApp.AddinModule.CurrentInstance.OutlookApp.ActiveExplorer();
                if (expl == null)
                {
                    return wasFound;
                }

                olSelection = expl.Selection;
                if (olSelection.Count == 0)
                {
                    return wasFound;
                }

                // Outlook collections are 1-based, so this is the first selected item; anything
                // that is not a MailItem yields false.
                olMailItem = olSelection[1] as MailItem;
                if (olMailItem == null)
                {
                    return wasFound;
                }

                out_olMailItem(olMailItem);
                wasFound = true;
            }
            catch (Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix}Try_Get_Selected_MailItem Exception: {ex}");
            }
            finally
            {
                // Also runs on the early returns, releasing the explorer and selection but not the
                // MailItem handed to the caller.
                ReleaseComObjectSafe.Execute(expl, olSelection);
            }

            return wasFound;
        }
    }
}
