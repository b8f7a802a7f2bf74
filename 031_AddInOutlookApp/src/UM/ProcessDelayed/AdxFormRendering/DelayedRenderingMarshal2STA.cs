/*
 * Debounces rendering requests and hands only the latest one to the add-in module as a window
 * message. In_Execute records the MailItem's EntryID, preview type and enqueue time under m_sync.
 * A one-second timer then takes the newest job and discards the rest. It waits until that job is
 * at least 500 ms old, packs it into a DelayedRenderingData block and passes its pointer through
 * SendMessage with WM_DELAYED_RENDERING. The timer is stopped while a tick works and is restarted
 * in that tick's finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Timers;
using CALBEREL.AddIn.Common;
using CALBEREL.Atlas.TPL;
using CALBEREL.EBCPatterns;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

namespace AddInOutlookApp.UM.ProcessDelayed.AdxFormRendering
{
    //-----------------
    internal class DelayedRenderingMarshal2STA
    {
        private const string LogPrefix = "DelayedRenderingMarshal2STA -";
        private readonly object m_sync;

        /// <summary>
        /// Each entry holds the EntryID, the preview type and the enqueue time. A processed tick
        /// clears the list, so it holds only the jobs added since the last tick plus at most one
        /// re-queued job.
        /// </summary>
        private readonly List<CALBERELTuple<string, ExplorerPreviewUmType, DateTime>> m_jobs; // Tuple<EntryID, Type>
        private readonly System.Timers.Timer m_process_Queue_timer;

        #region events

        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        #endregion

        //-------------
        #region Fire_XYZ

        private void Fire_Out_Log_Error(string a_msg)
        {
            this.Out_Log_Error?.Invoke(a_msg);
        }

        private void Fire_Out_Log_Debug(string a_msg)
        {
            this.Out_Log_Debug?.Invoke(a_msg);
        }

        #endregion

        //----------------
        public DelayedRenderingMarshal2STA()
        {
            m_sync = new object();
            this.m_jobs = new List<CALBERELTuple<string, ExplorerPreviewUmType, DateTime>>();

            // Elapsed fires every 1000 ms on a thread-pool thread, which is why m_jobs is only
            // touched inside lock (m_sync).
            this.m_process_Queue_timer = new System.Timers.Timer(1000);
            this.m_process_Queue_timer.Elapsed += _process_Queue_timer_Elapsed;
            this.m_process_Queue_timer.Start();
        }

        //--------------
        public async Task<bool> CloseAsync()
        {
            if (this.m_process_Queue_timer != null)
            {
                this.m_process_Queue_timer.Stop();
                this.m_process_Queue_timer.Elapsed -= _process_Queue_timer_Elapsed;
                this.m_process_Queue_timer.Dispose();
            }

            lock (m_sync)
            {
                if (this.m_jobs != null && this.m_jobs.Count > 0)
                {
                    this.m_jobs.Clear();
                }
            }

            await Task.Delay(500).ContinueWithThreadPool(false);

            return true;
        }

        //-----------
        public void In_Execute(CALBERELTuple<ExplorerPreviewUmType, MailItem> a_inMsg)
        {
            lock (m_sync)
            {
                // The timer later uses this DateTime.Now stamp both to pick the newest job and to
                // hold back jobs younger than 500 ms.
                this.m_jobs.Add(new CALBERELTuple<string, ExplorerPreviewUmType, DateTime>(a_inMsg.Component2.EntryID, a_inMsg.Component1, DateTime.Now));
                this.Fire_Out_Log_Debug($"DelayedRenderingMarshal2STA - Enqueued MailItem: '{a_inMsg.Component2.Subject}'");
            }
        }

        //---------------
        private void _process_Queue_timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (UMModule.IsDisposeInProgress)
            {
                // Returning before the try skips the finally below, so the timer stays stopped
                // from then on.
                this.m_process_Queue_timer.Stop();
                return;
            }

            try
            {
                lock (m_sync)
                {
                    if (this.m_jobs.Count == 0)
                    {
                        return;
                    }
                }

                //timer stoppen

                m_process_Queue_timer.Stop();
                Fire_Out_Log_Debug($"DelayedRenderingMarshal2STA - Timer.Stop");

                CALBERELTuple<string, ExplorerPreviewUmType, DateTime> currentJob;
                lock (m_sync)
                {
                    // Only the newest job survives: if jobs are stamped at t=0 ms and t=300 ms,
                    // only the t=300 job is kept and the t=0 request is dropped.
                    currentJob = this.m_jobs.OrderByDescending(x => x.Component3).First();
                    this.m_jobs.Clear();
                }

                //if last item has changed wait
                DateTime lastItemUsage = currentJob.Component3;
                // With the newest job stamped at t=300 ms, a tick at t=700 sees 800 >= 700 and
                // re-queues it; the next tick, near t=1700, sends it. A steady stream of new
                // requests therefore keeps postponing the message.
                if (lastItemUsage.AddMilliseconds(500) >= DateTime.Now)
                {
                    Fire_Out_Log_Debug($"DelayedRenderingMarshal2STA - Enque again");

                    lock (m_sync)
                    {
                        this.m_jobs.Add(currentJob);
                    }

                    return;
                }

                var dto = new DelayedRenderingData(currentJob.Component1, currentJob.Component2);
                // Ownership of this block passes with the message; DelayedRendering.In_Execute
                // reads it with PtrToStructure and calls FreeHGlobal on it.
                IntPtr ptrDataIn = Marshal.AllocHGlobal(Marshal.SizeOf(dto));

                Marshal.StructureToPtr(dto, ptrDataIn, false);
                Fire_Out_Log_Debug($"DelayedRenderingMarshal2STA - SendMessage");

                AddinExpress.MSO.ADXAddinModule.CurrentInstance.SendMessage(
                    Consts.WindowMessages.WM_DELAYED_RENDERING, ptrDataIn, ptrDataIn);

            }
            catch (Exception ex)
            {
                this.Fire_Out_Log_Error($"{LogPrefix} Exception: {ex}");
            }
            finally
            {
                // Restarts the timer after every tick that stopped it, including the re-queue and
                // exception paths; a tick that found no jobs never stopped it.
                if (!this.m_process_Queue_timer.Enabled)
                {
                    Fire_Out_Log_Debug($"DelayedRenderingMarshal2STA - Timer.Start");
                    this.m_process_Queue_timer.Start();
                }
            }
        }
    }
}
