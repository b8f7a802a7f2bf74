/*
 * Queues deferred actions on Outlook items and replays them from a System.Threading.Timer every
 * two seconds. In_Execute pushes a ProcessDelayedData onto a stack under m_sync. TimerProc pauses
 * the timer and pops items until the stack is empty. For each flag set on an item, it either
 * raises a close or delete event with the MailItem or marshals a DTO into an unmanaged block and
 * sends that block to the add-in module as a window message. CloseAsync stops and disposes the
 * timer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using AddInOutlookApp.UM.MailItems;
using AddInOutlookApp.UM.MailItems.Fax;
using CALBEREL.AddIn.Common;
using CALBEREL.AddIn.Outlook.Common;
using CALBEREL.Atlas.TPL;
using CALBEREL.EBCPatterns;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

namespace AddInOutlookApp.UM.ProcessDelayed
{
    /// <summary>
    /// The field: target puts the BStr marshalling on the backing field of the Id auto-property,
    /// which StructureToPtr in TimerProc writes into the block sent with WM_RELEASE_COM_OBJECTS.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)] // set of data members that are stored sequentially 
    struct ReleaseMailItemWrapperDto
    {
        // BStr is a pointer to a null terminated string
        [field: MarshalAs(UnmanagedType.BStr)]
        public string Id { get; private set; }

        public ReleaseMailItemWrapperDto(string a_id) : this()
        {
            this.Id = a_id;
        }
    }

    //--------------

    [Flags]        
    enum ProcessDelayedActions
    {
        /// <summary>
        /// Each value is its own bit, so actions combine with the | operator; for example, Close |
        /// DeletePermanently is 0x3 and makes both Is_Close and Is_Delete_Permanently true.
        /// </summary>
        None = 0x00000000,
        Close = 0x00000001,
        DeletePermanently = 0x00000002,
        ReleaseCOMObjects = 0x00000004,
        ChangeMsgClass = 0x00000008,
        AddAttachment = 0x00000010
    }

    //--------------
    internal class ProcessDelayedData
    {
        public ProcessDelayedActions Action { get; private set; }
        /// <summary>
        /// Data[0] carries the payload, and its expected type depends on the action: a
        /// MailItemWrapperBase or MailItem for delete, a wrapper for close and COM release,
        /// ChangeMessageClassAndPrIconIndexDto for ChangeMsgClass, and AttachmentAddDto for
        /// AddAttachment.
        /// </summary>
        public object[] Data { get; private set; }

        public ProcessDelayedData(ProcessDelayedActions a_action, object[] a_data)
        {
            this.Action = a_action;
            this.Data = a_data;
        }

        public bool Is_Close
        {
            get
            {
                // Tests a single bit, so it is true whether or not other flags are also set.
                return (this.Action & ProcessDelayedActions.Close) == ProcessDelayedActions.Close;
            }
        }

        public bool Is_Delete_Permanently
        {
            get
            {
                return (this.Action & ProcessDelayedActions.DeletePermanently) == ProcessDelayedActions.DeletePermanently;
            }
        }

        public bool Is_Release_COM_Objects
        {
            get
            {
                return (this.Action & ProcessDelayedActions.ReleaseCOMObjects) == ProcessDelayedActions.ReleaseCOMObjects;
            }
        }

        public bool Is_Change_MessageClass
        {
            get
            {
                return (this.Action & ProcessDelayedActions.ChangeMsgClass) == ProcessDelayedActions.ChangeMsgClass;
            }
        }

        public bool Is_Add_Attachment
        {
            get
            {
                return (this.Action & ProcessDelayedActions.AddAttachment) == ProcessDelayedActions.AddAttachment;
            }
        }
    }

    //--------------

    internal class ProcessDelayed
    {
        private const string LogPrefix = "ProcessXYZDelayed -";

        #region events

        public event Action<string> Out_Log_Error;
        public event Action<_MailItem> Out_Process_2_Close;
        public event Action<_MailItem> Out_Process_2_DeletePermanently;

        #endregion

        #region fields

        /// <summary>
        /// Being a stack, it runs items newest first: if A and then B are pushed before a tick, B's
        /// actions happen before A's.
        /// </summary>
        private readonly Stack<ProcessDelayedData> m_items;
        private readonly object m_sync;

        private readonly Timer m_timer;
        private const int TimerPeriod = 2000; // 2sec

        #endregion

        #region ctor, dtor

        public ProcessDelayed()
        {
            this.m_items = new Stack<ProcessDelayedData>();
            m_sync = new object();

            this.m_timer = new Timer(this.TimerProc); // create a timer, but do not start it              
            // Starts the timer with a 2000 ms due time and period; TimerProc uses the same method
            // with Timeout.Infinite to pause it.
            this.ChangeTimer(ProcessDelayed.TimerPeriod);
        }

        #endregion

        #region Fire_XYZ

        private void Fire_Out_Log_Error(string a_msg)
        {
            this.Out_Log_Error?.Invoke(a_msg);
        }

        private void Fire_Out_Process_2_Close(_MailItem a_item)
        {
            this.Out_Process_2_Close?.Invoke(a_item);
        }

        private void Fire_Out_Process_2_DeletePermanently(_MailItem a_item)
        {
            this.Out_Process_2_DeletePermanently?.Invoke(a_item);
        }

        #endregion

        #region In_Execute

        //--------------------
        private void ChangeTimer(int a_timerPeriod)
        {
            // Due time and period get the same value, so Timeout.Infinite suspends the timer and
            // any other value restarts its full cycle.
            this.m_timer.Change(a_timerPeriod, a_timerPeriod);
        }

        //--------------------
        public void In_Execute(ProcessDelayedActions a_action, object[] a_data)
        {
            lock (this.m_sync)
            {
                // Only the push is locked, because TimerProc may be popping on a thread-pool
                // thread at the same time.
                this.m_items.Push(new ProcessDelayedData(a_action, a_data));
            }
        }

        #endregion

        // -------------------
        private void TimerProc(object a_state)
        {
            try
            {
                lock (this.m_sync)
                {
                    if (this.m_items.Count == 0)
                    {
                        return;
                    }
                }

                ProcessDelayedData item = null;
                int itemCnt = 0;

                lock (this.m_sync)
                {
                    itemCnt = this.m_items.Count;
                }

                // itemCnt is refreshed after every pop, so items pushed while the loop runs are
                // handled in the same tick.
                while (itemCnt > 0)
                {
                    try
                    {
                        //stop the timer from firing
                        this.ChangeTimer(Timeout.Infinite);

                        lock (this.m_sync)
                        {
                            item = this.m_items.Pop();
                            itemCnt = this.m_items.Count;
                        }

                        // Flags are checked in a fixed order, so an item with both
                        // DeletePermanently and Close raises the delete event before the close
                        // event.
                        if (item.Is_Delete_Permanently)
                        {
                            // A wrapper passes its Item. A raw MailItem is passed as it is and
                            // released in the finally block once handlers return, so handlers must
                            // not keep it.
                            if (item.Data[0] is MailItemWrapperBase)
                            {
                                this.Fire_Out_Process_2_DeletePermanently(((MailItemWrapperBase)item.Data[0]).Item);
                            }
                            else if (item.Data[0] is MailItem)
                            {
                                this.Fire_Out_Process_2_DeletePermanently((MailItem)item.Data[0]);
                            }
                        }

                        if (item.Is_Close)
                        {
                            // Close only handles wrappers; any other Data[0] is skipped without
                            // logging.
                            if (item.Data[0] is MailItemWrapperBase)
                            {
                                this.Fire_Out_Process_2_Close(((MailItemWrapperBase)item.Data[0]).Item);
                            }
                        }

                        if (item.Is_Change_MessageClass)
                        {
                            var dto = (ChangeMessageClassAndPrIconIndexDto)item.Data[0];

                            // The block is sent with WM_CHANGE_MSGCLASS and is not freed here;
                            // ChangeMessageClassAndPrIconIndex.In_Execute reads it and frees it.
                            IntPtr ptrSizeLParam = Marshal.AllocHGlobal(Marshal.SizeOf(dto));
                            Marshal.StructureToPtr(dto, ptrSizeLParam, false);

                            AddinExpress.MSO.ADXAddinModule.CurrentInstance.SendMessage(
                                Consts.WindowMessages.WM_CHANGE_MSGCLASS, ptrSizeLParam, ptrSizeLParam);
                        }

                        // Fax_2_Email - Releases all COM objects that might have been cached on AddInProcess
                        // otherwise the AddInProcess can't be closed
                        if (item.Is_Release_COM_Objects)
                        {
                            // Data[0] must be a MailItemWrapperBase here; any other value throws
                            // and is logged by the catch below.
                            var id = ((MailItemWrapperBase) item.Data[0]).Id;

                            var dto = new ReleaseMailItemWrapperDto(id);

                            IntPtr ptrSizeLParam = Marshal.AllocHGlobal(Marshal.SizeOf(dto));
                            Marshal.StructureToPtr(dto, ptrSizeLParam, false);

                            AddinExpress.MSO.ADXAddinModule.CurrentInstance.SendMessage(
                                Consts.WindowMessages.WM_RELEASE_COM_OBJECTS, ptrSizeLParam, ptrSizeLParam);
                        }

                        // Fax_2_Email - Attaches Fax-Attachments and removes unnecessary Mail-Attachments on the AddInProcess
                        if (item.Is_Add_Attachment)
                        {
                            // Unboxing requires Data[0] to be exactly an AttachmentAddDto; the
                            // block goes out with WM_ADD_ATTACHMENT.
                            var dto = (AttachmentAddDto) item.Data[0];

                            IntPtr ptrSizeLParam = Marshal.AllocHGlobal(Marshal.SizeOf(dto));
                            Marshal.StructureToPtr(dto, ptrSizeLParam, false);
                            AddinExpress.MSO.ADXAddinModule.CurrentInstance.SendMessage(
                                Consts.WindowMessages.WM_ADD_ATTACHMENT, ptrSizeLParam, ptrSizeLParam);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception only ends the current item, and the loop continues with the
                        // next one.
                        this.Fire_Out_Log_Error($"{LogPrefix} TimerProc Action: {item?.Action} Exception: {ex}");
                    }
                    finally
                    {
                        // Raw MailItems are released after their actions run; wrappers are not
                        // released here.
                        if (item != null && item.Data[0] is MailItem)
                        {
                            ReleaseComObjectSafe.Execute((MailItem)item.Data[0]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.Fire_Out_Log_Error($"{LogPrefix} TimerProc Exception: {ex}");
            }
            finally
            {
                // restart the Timer
                try
                {
                    // Also runs when the stack was empty, so each tick restarts a full 2000 ms
                    // period.
                    this.ChangeTimer(ProcessDelayed.TimerPeriod);
                }
                catch (ObjectDisposedException)
                {
                    // CloseAsync disposed the timer while this tick was running; nothing to restart.
                }
            }
        }

        // -------------------
        public async System.Threading.Tasks.Task<bool> CloseAsync()
        {
            if (this.m_timer == null)
            {
                return true;
            }

            try
            {
                // Pauses the timer before disposing it so no new tick starts; the 500 ms delay
                // that follows leaves time for a running tick to reach its restart.
                this.ChangeTimer(Timeout.Infinite);
                this.m_timer.Dispose();

                await Task.Delay(500).ContinueWithThreadPool(false);
            }
            catch (Exception ex)
            {
                this.Fire_Out_Log_Error($"{LogPrefix} Close Exception: {ex}");
            }

            // Returns true even when stopping the timer threw; such an exception is only logged.
            return true;
        }
    }
}
