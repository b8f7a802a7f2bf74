/*
 * Tracks which of two JPEG quality levels snapshots are sent at, together with a smoothed
 * bandwidth estimate, all under one lock. SetLowestQualityAndAverageBandwidth drops to Lowest and
 * resets the average. SetFinalQuality switches back and schedules a forced frame.
 * GetForceSendFrame reports once that time has passed while still at Final, and callers clear it
 * with ResetNextForceSendFrame. GetRealJpegQuality maps the current level to the dispatcher's
 * quality value.
 */
using System;

namespace CALBEREL.Atlas.RdpProxy
{
    internal class SnapshotQuality
    {
        internal enum EnQuality
        {
            Final,
            Lowest
        }


        internal EnQuality CurrentQuality { get; private set; }

        internal DateTime DtCurrentQuality { get; private set; }

        internal DateTime DtBandwidthOk { get; set; }

        internal DateTime DtNextForceSendFrame { get; set; }

        internal EnQuality PreviousQuality { get; private set; }

        internal MovingAvarageValue AverageBandwidth { get; private set; }

        private int LastBrowserBandwidth { get; set; }

        private object Sync = new object();

        internal SnapshotQuality(EnQuality a_currentQuality, int a_currentBandwidth, int a_smoothBandwidth)
        {
            lock (Sync)
            {
                CurrentQuality = a_currentQuality;
                PreviousQuality = a_currentQuality;
                DtCurrentQuality = DateTime.Now;
                DtNextForceSendFrame = DateTime.MinValue;
                DtBandwidthOk = DateTime.MinValue;
                // a_smoothBandwidth is the order of the average, so each later sample contributes
                // 1/a_smoothBandwidth of the result.
                AverageBandwidth = new MovingAvarageValue(a_smoothBandwidth);
                // With a negative bandwidth the average starts at 8 * 1024 * 1024 = 8,388,608
                // instead of a clamped 0.
                if (a_currentBandwidth >= 0)
                {
                    // Setting Value replaces the initial NegativeInfinity, so the first
                    // SetNextSample blends with this seed instead of replacing it.
                    SetAverageBandwidthNew(a_currentBandwidth);
                }
                else
                {
                    AverageBandwidth.Value = 8d * 1024d * 1024d;
                    LastBrowserBandwidth = 8 * 1024 * 1024;
                }

            }
        }

        internal void SetLowestQualityAndAverageBandwidth(int a_currentBandwidth)
        {
            lock (Sync)
            {
                // Repeated calls return here, keeping the existing average and the time of the
                // original switch.
                if (CurrentQuality == EnQuality.Lowest)
                {
                    return;
                }
                PreviousQuality = CurrentQuality;
                CurrentQuality = EnQuality.Lowest;
                DtCurrentQuality = DateTime.Now;

                // Cancels any pending forced frame.
                DtNextForceSendFrame = DateTime.MinValue;

                SetAverageBandwidthNew(a_currentBandwidth);
            }
        }

        internal void SetAverageBandwidthNextSample(int a_currentBandwidth)
        {
            lock (Sync)
            {
                int aCurrentBandwidthRestricted = a_currentBandwidth;

                if (aCurrentBandwidthRestricted < 0)
                {
                    aCurrentBandwidthRestricted = 0;
                }
                // Samples are clamped to 0..10,485,760; e.g. 12,000,000 becomes 10,485,760 before
                // averaging.
                if (aCurrentBandwidthRestricted > 10 * 1024 * 1024)
                {
                    aCurrentBandwidthRestricted = 10 * 1024 * 1024;
                }

                // With order n the average becomes old*(n-1)/n + sample/n; for n = 4, old
                // 8,000,000 and sample 4,000,000 give 7,000,000.
                AverageBandwidth.SetNextSample(aCurrentBandwidthRestricted);

                LastBrowserBandwidth = aCurrentBandwidthRestricted;

            }
        }

        internal void SetAverageBandwidthNew(int a_currentBandwidth)
        {
            lock (Sync)
            {
                int aCurrentBandwidthRestricted = a_currentBandwidth;

                if (aCurrentBandwidthRestricted < 0)
                {
                    aCurrentBandwidthRestricted = 0;
                }
                if (aCurrentBandwidthRestricted > 10 * 1024 * 1024)
                {
                    aCurrentBandwidthRestricted = 10 * 1024 * 1024;
                }

                // Assigning Value discards the smoothed history instead of blending the new figure
                // in.
                AverageBandwidth.Value = aCurrentBandwidthRestricted;

                LastBrowserBandwidth = aCurrentBandwidthRestricted;

            }
        }

        internal void SetFinalQuality()
        {
            lock (Sync)
            {
                // Returning early leaves DtCurrentQuality and an already scheduled forced frame
                // untouched.
                if (CurrentQuality == EnQuality.Final)
                {
                    return;
                }
                PreviousQuality = CurrentQuality;
                CurrentQuality = EnQuality.Final;
                DtCurrentQuality = DateTime.Now;
                Random r = new Random();
                // Random.Next has an exclusive upper bound, so the forced frame falls 10 to 29
                // whole seconds ahead.
                DtNextForceSendFrame = DateTime.Now + new TimeSpan(0, 0, 0, r.Next(10, 30));
            }
        }

        internal int GetRealJpegQuality(Dispatcher a_dispatcher, out EnQuality a_currentQuality)
        {
            lock (Sync)
            {
                // The level is reported through the out parameter under the same lock, so it
                // always matches the returned quality value.
                a_currentQuality = CurrentQuality;
                if (CurrentQuality == EnQuality.Final)
                {
                    return a_dispatcher.FinalQuality;
                }
                return a_dispatcher.LowestQuality;
            }
        }

        internal bool GetForceSendFrame()
        {
            lock (Sync)
            {
                // MinValue means no forced frame is scheduled.
                if (DtNextForceSendFrame == DateTime.MinValue)
                {
                    return false;
                }
                if (CurrentQuality != EnQuality.Final)
                {
                    return false;
                }
                if (DtNextForceSendFrame > DateTime.Now)
                {
                    return false;
                }
                return true;
            }
        }

        internal void ResetNextForceSendFrame()
        {
            lock (Sync)
            {
                DtNextForceSendFrame = DateTime.MinValue;
            }
        }

        internal string GetInfo()
        {
            // Bandwidth figures are divided by 1024, so an average of 8,388,608 prints as 8192.
            return $"SnapshotQuality:{CurrentQuality} {DtCurrentQuality.ToString("HH:mm:ss")}, AverageBandwidth:{(int)(AverageBandwidth.Value / 1024)} kbit/s (Last:{LastBrowserBandwidth / 1024}, OK since:{((DtBandwidthOk == DateTime.MinValue) ? "-" : DtBandwidthOk.ToString("HH:mm:ss"))}), NextForceSendFrame:{((DtNextForceSendFrame == DateTime.MinValue) ? "off" : DtNextForceSendFrame.ToString("HH:mm:ss"))}";

        }
    }
}
