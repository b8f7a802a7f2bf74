/*
 * Holds one set of call quality measurements (codec, jitter, round-trip time, rates each way,
 * receive loss, buffer size and three stream flags), whose values are set only inside the class,
 * and computes a MOS score from them when the caller passes -1. ApplyMedianFilter smooths a
 * snapshot against other snapshots field by field through the two ToMedian overloads, keeping the
 * timestamp, codec, flags and TXDisabled of the instance it is called on. A valid snapshot can
 * also collect samples: AddNextSample creates a list seeded with the snapshot itself on first use,
 * and AnalyseSamples reduces that list to MOS band fractions, averages, lows and highs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace CALBEREL.Atlas.Telephony.Softphone
{
    public class ATTQoSSnapshot
    {
        /// <summary>
        /// Every numeric field is zero and MOS is 0, not -1, so no score is computed; IsEmpty and
        /// IsValid test for this instance by reference before looking at fields.
        /// </summary>
        public static readonly ATTQoSSnapshot Empty = new ATTQoSSnapshot(DateTime.MinValue, string.Empty, 0, 0, 0, 0, 0, 0, 0, 0, (false, false, false), false, 0);

        public ATTQoSSnapshot
            (
                DateTime    a_timestamp,
                string      a_codecName,
                double      a_mos,
                int         a_jitter,
                int         a_rtt,
                int         a_txByteRate,
                int         a_txPacketRate,
                int         a_rxByteRate,
                int         a_rxPacketRate,
                double      a_rxPacketLossRate,
                (bool, bool, bool) a_streamInfo,     // isHost, isStun, isRelayed
                bool        a_txDisabled = false,
                int a_rxBufferSize = 0
            )
        {
            this.Timestamp      = a_timestamp;
            this.CodecName      = a_codecName;
            this.MOS            = a_mos;
            this.Jitter         = a_jitter;
            this.RoundTripTime  = a_rtt;
            this.ByteRateTX     = a_txByteRate;
            this.PacketRateTX   = a_txPacketRate;
            this.ByteRateRX     = a_rxByteRate;
            this.PacketRateRX   = a_rxPacketRate;
            this.PacketLossRateRX = a_rxPacketLossRate;
            this.TXDisabled     = a_txDisabled;
            // A MOS of exactly -1 asks for a computed score; the call reads CodecName,
            // RoundTripTime, Jitter, PacketLossRateRX and TXDisabled, so it must stay after those
            // assignments, and when its guard fails MOS stays at -1.
            if (this.MOS == -1)
            {
                CalculateMOS();
            }
            (this.IsHost, this.IsReflexive, this.IsRelayed) = a_streamInfo;
            this.BufferSizeRX = a_rxBufferSize;
        }

        /// <summary>
        /// Null entries are dropped; if the array is null or holds only nulls, the same instance
        /// comes back unchanged. Each metric is this value combined with the others' values, and a
        /// median MOS of exactly -1 would make the new constructor compute a score again.
        /// </summary>
        public ATTQoSSnapshot ApplyMedianFilter(params ATTQoSSnapshot[] a_sequence)
        {
            if(a_sequence?.Any(x => x != null) == true)
            {
                var collection = a_sequence.Where(x => x != null).ToList();

                return new ATTQoSSnapshot
                            (
                                this.Timestamp,
                                this.CodecName,
                                ToMedian(this.MOS, collection.Select(x => x.MOS)),
                                ToMedian(this.Jitter, collection.Select(x => x.Jitter)),
                                ToMedian(this.RoundTripTime, collection.Select(x => x.RoundTripTime)),
                                ToMedian(this.ByteRateTX, collection.Select(x => x.ByteRateTX)),
                                ToMedian(this.PacketRateTX, collection.Select(x => x.PacketRateTX)),
                                ToMedian(this.ByteRateRX, collection.Select(x => x.ByteRateRX)),
                                ToMedian(this.PacketRateRX, collection.Select(x => x.PacketRateRX)),
                                ToMedian(this.PacketLossRateRX, collection.Select(x => x.PacketLossRateRX)),
                                (this.IsHost, this.IsReflexive, this.IsRelayed), 
                                this.TXDisabled,
                                ToMedian(this.BufferSizeRX, collection.Select(x => x.BufferSizeRX))
                            );
            }

            return this;
        }

        /// <summary>
        /// Adds a_value to the sequence, sorts, and returns a central value; with more than four
        /// items it averages the middle four (even count) or three (odd count) instead of one or
        /// two, and an empty sequence returns a_value.
        /// </summary>
        private static int ToMedian(int a_value, IEnumerable<int> a_sequence)
        {
            if (a_sequence?.Any() == true)
            {
                var sortedValues = a_sequence.ToList();
                sortedValues.Add(a_value);
                sortedValues.Sort();

                if (sortedValues.Count % 2 == 0)
                {
                    int midpoint = sortedValues.Count / 2;
                    if(sortedValues.Count > 4)
                    {
                        // Integer division truncates: for 1..6, midpoint 3 gives (4+3+2+1)? no,
                        // indexes 4,3,2,1 hold 5,4,3,2, so (5+4+3+2)/4 = 3, not 3.5.
                        return (sortedValues[midpoint+1] + sortedValues[midpoint] + sortedValues[midpoint-1] + sortedValues[midpoint-2])/4;
                    }

                    // Example: {3, 9, 1} plus 5 sorts to 1,3,5,9; count 4 is not above four,
                    // midpoint 2, so (5+3)/2 = 4.
                    return (sortedValues[midpoint] + sortedValues[midpoint - 1]) / 2;
                }
                else
                {
                    int midpoint = sortedValues.Count / 2;
                    if (sortedValues.Count > 4)
                    {
                        // For 1..5, midpoint 2 averages indexes 3, 2 and 1: (4+3+2)/3 = 3.
                        return (sortedValues[midpoint + 1] + sortedValues[midpoint] + sortedValues[midpoint - 1]) / 3;
                    }

                    return sortedValues[midpoint];
                }
            }
            return a_value;
        }

        /// <summary>
        /// Same selection as the int overload, but the averages keep their fractions.
        /// </summary>
        private static double ToMedian(double a_value, IEnumerable<double> a_sequence)
        {
            if (a_sequence?.Any() == true)
            {
                var sortedValues = a_sequence.ToList();
                sortedValues.Add(a_value);
                sortedValues.Sort();

                if (sortedValues.Count % 2 == 0)
                {
                    int midpoint = sortedValues.Count / 2;
                    if (sortedValues.Count > 4)
                    {
                        return (sortedValues[midpoint + 1] + sortedValues[midpoint] + sortedValues[midpoint - 1] + sortedValues[midpoint - 2]) / 4;
                    }

                    return (sortedValues[midpoint] + sortedValues[midpoint - 1]) / 2;
                }
                else
                {
                    int midpoint = sortedValues.Count / 2;
                    if (sortedValues.Count > 4)
                    {
                        return (sortedValues[midpoint + 1] + sortedValues[midpoint] + sortedValues[midpoint - 1]) / 3;
                    }

                    return sortedValues[midpoint];
                }
            }
            return a_value;
        }

        /// <summary>
        /// Ignores TXDisabled, the stream flags and BufferSizeRX; a snapshot with a set timestamp
        /// and all metrics zero is neither empty nor valid.
        /// </summary>
        public bool         IsEmpty => (this == Empty) ? true : (this.Timestamp == DateTime.MinValue && string.IsNullOrEmpty(this.CodecName) && this.MOS == 0 && this.Jitter == 0 && this.RoundTripTime == 0 && this.ByteRateTX == 0 && this.PacketRateTX == 0 && this.ByteRateRX == 0 && this.PacketRateRX == 0 && this.PacketLossRateRX == 0);
        /// <summary>
        /// Valid needs a codec name or any strictly positive metric, so a MOS of -1 alone does not
        /// count.
        /// </summary>
        public bool         IsValid => (this == Empty) ? false : (!string.IsNullOrEmpty(this.CodecName) || this.MOS > 0 || this.Jitter > 0 || this.RoundTripTime > 0 || this.ByteRateTX > 0 || this.PacketRateTX > 0 || this.ByteRateRX > 0 || this.PacketRateRX > 0 || this.PacketLossRateRX > 0);

        public DateTime     Timestamp { get; private set; }
        public string       CodecName { get; private set; }
        public bool         TXDisabled { get; private set; }

        public bool         IsHost { get; }
        public bool         IsReflexive { get; }
        public bool         IsRelayed { get; }

        public int          ByteRateTX { get; private set; }
        public int          PacketRateTX { get; private set; }
        public int          RoundTripTime { get; private set; }
        public int          ByteRateRX { get; private set; }
        public int          PacketRateRX { get; private set; }
        public int          Jitter { get; private set; }
        public double       PacketLossRateRX { get; private set; }
        public double       MOS { get; private set; }
        public string       MOSDescription => MOSToDescription(MOS);

        public int          BufferSizeRX { get; private set; }

        public override string ToString()
        {
            return this.ToString(true);
        }

        public string ToString(bool a_singleLineFormat)
        {
            StringBuilder sb;
            sb = new StringBuilder();

            // The separator is chosen once and appended after every field, the last one included,
            // so output always ends with ";\t" or a line break.
            Action separator = (a_singleLineFormat == true) ? () => sb.Append(";\t") : () => sb.AppendLine();

            sb.AppendFormat("QoSSnapshot({0}, {1})", this.Timestamp.ToString("HH:mm:ss.fff"), this.CodecName);    separator();
            sb.AppendFormat("MOS: {0:0.0}/{1}",      this.MOS, this.MOSDescription);                 separator();
            sb.AppendFormat("Jitter-ms: {0}",        this.Jitter);                                   separator();
            sb.AppendFormat("RTT-ms: {0}",           this.RoundTripTime);                            separator();
            sb.AppendFormat("TX-kbit/s: {0}",        this.ByteRateTX);                               separator();
            sb.AppendFormat("TX-Packets/s: {0}",     this.PacketRateTX);                             separator();
            sb.AppendFormat("RX-Buffer-ms: {0}",     this.BufferSizeRX);                             separator();
            sb.AppendFormat("RX-Kbit/s: {0}",        this.ByteRateRX);                               separator();
            sb.AppendFormat("RX-Packets/s: {0}",     this.PacketRateRX);                             separator();
            sb.AppendFormat("RX-PacketLoss%: {0:0.0}", this.PacketLossRateRX);                       separator();
            sb.AppendFormat("StreamInfo: {0}",
                                ATCSServices.TraceFlags(
                                ('h', this.IsHost),
                                ('x', this.IsReflexive),
                                ('r', this.IsRelayed)
                                )
                            ); separator();
            sb.AppendFormat("TX-disabled: {0}", this.TXDisabled); separator();
            return sb.ToString();
        }

        // SOURCE: see https://www.pingman.com/kb/article/how-is-mos-related-to-jitter-latency-and-packet-loss-47.html
        // https://www.pingman.com/kb/article/how-is-mos-related-to-jitter-latency-and-packet-loss-47.html
        // ITU G.107.1, Section 4-2
        // Calculation: MOS score = 93.2 - (Delay Impairment Factor) - (Random Loss IMPAIRMENT Factor)
        // Recommendation: MOS scores higher than 4 are desirable, and scores less than 3.6 are not preferred.

        private bool CalculateMOS()
        {
            // A negative round-trip time is treated as 0 only when transmit is disabled; otherwise
            // it fails the guard below and MOS is left as it was.
            int rtt = this.RoundTripTime;
            if (rtt < 0 && this.TXDisabled)
                rtt = 0;
            // Jitter must be strictly positive, so a snapshot with zero jitter gets no computed
            // score.
            if (rtt >= 0 && this.PacketLossRateRX >= 0 && this.Jitter > 0)
            {

                double r = 93.2;
                double G711Impairment = 0;
                double maxOverflow = 4.7;
                // A case-insensitive "opus" anywhere in the codec name raises the base to 100,
                // adds 0.25 to the final score and raises the cap to 5; a null CodecName is not
                // checked here.
                if (this.CodecName.IndexOf("opus", System.StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    maxOverflow = 5;
                    r = 100.0;
                    G711Impairment = 0.25;
                }

                double Id = 0;
                // Example: rtt 50 ms, jitter 10 ms gives 10 + 50 + 20 = 80, under 160, so Id =
                // 93.2 - 80/40 = 91.2.
                double effectiveDelay = 10 + rtt + this.Jitter * 2;
                if (effectiveDelay < 160)
                {
                    Id = r - (effectiveDelay / 40);
                }
                else
                {
                    // Above 160 the slope is four times steeper; at exactly 160 both branches give
                    // r - 4, so the curve has no jump. Delay 200 gives 93.2 - 8 = 85.2.
                    Id = r - ((effectiveDelay - 120) / 10);
                }

                // Each unit of loss rate costs 2.5 points, in the same unit ToString prints with a
                // percent sign.
                Id = Id - (2.5 * this.PacketLossRateRX);

                // Clamping to 0..100 keeps the cubic below in range: Id 0 yields 1 plus the codec
                // offset, Id 100 yields 4.5 plus the offset.
                if (Id < 0)
                {
                    Id = 0;
                }

                if (Id > 100)
                {
                    Id = 100;
                }

                // Example: Id 91.2 with loss 1 becomes 88.7; MOS = 1 + 3.1045 + 0.000007 × 88.7 ×
                // 28.7 × 11.3 ≈ 4.31, below the 4.7 cap.
                this.MOS = G711Impairment + 1 + (0.035) * Id + (0.000007) * Id * (Id - 60) * (100 - Id);

                // Final cap per codec, applied after the offset.
                if (this.MOS > maxOverflow)
                {
                    this.MOS = maxOverflow;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Bands use the same thresholds as the percents in AnalyseSamples; an uncomputed MOS of -1
        /// maps to "&lt;err&gt;" and 4.31 maps to "good".
        /// </summary>
        public static string MOSToDescription(double MOS)
        {
            if (MOS <= 0)
            {
                return "<err>";
            }
            if (MOS > 5.9)
            {
                return "<overflow>";
            }
            if (MOS < 1.5)
            {
                return "bad";
            }
            if (MOS < 2.5)
            {
                return "poor";
            }
            if (MOS < 3.5)
            {
                return "fair";
            }
            if (MOS < 4.5)
            {
                return "good";
            }
            return "excellent";
        }

        /// <summary>
        /// Null until the first accepted sample; the list then starts with this snapshot, so the
        /// owner is always counted as a sample.
        /// </summary>
        private ATThreadSafeList<ATTQoSSnapshot> m_samples;

        public void AddNextSample(ATTQoSSnapshot a_sample)
        {
            // The collecting snapshot must itself be valid, while invalid, null or self samples
            // are dropped silently.
            if (!this.IsValid)
                throw new InvalidOperationException();
            if (a_sample?.IsValid != true)
                return;
            if (a_sample == this)
                return;

            // CompareExchange installs a list only if the field is still null, so of two racing
            // calls one list is kept and both Add calls go to the list read back from the field.
            if (this.m_samples == null)
                Interlocked.CompareExchange(ref this.m_samples, new ATThreadSafeList<ATTQoSSnapshot>() { this }, null);

            this.m_samples.Add(a_sample);
        }

        /// <summary>
        /// Zero before the first accepted sample, at least two after it.
        /// </summary>
        public int SampleCount => this.m_samples?.Count ?? 0;

        public (int count, string codecName,
                    (double excellent, double good, double fair, double poor, double bad) percents,
                    (double avgMOS, int avgJitter, int avgRTT, double avgLossRate) averages,
                    (double lowMOS, int lowJitter, int lowRTT, double lowLossRate) lows,
                    (double highMOS, int highJitter, int highRTT, double highLossRate) highs
                    )? AnalyseSamples()
        {
            // Null means nothing was collected; callers must check HasValue.
            if (this.SampleCount == 0)
            {
                return null;
            }

            var snapshots = this.m_samples.ToList();

            int n = snapshots.Count;
            // Jitter and RTT averages are rounded with Math.Round's default to-even mode, so 12.5
            // becomes 12 and 13.5 becomes 14.
            var averages = (snapshots.Select(x => x.MOS).Average(), (int)Math.Round(snapshots.Select(x => x.Jitter).Average()), (int)Math.Round(snapshots.Select(x => x.RoundTripTime).Average()), snapshots.Select(x => x.PacketLossRateRX).Average());
            var lows = (snapshots.Select(x => x.MOS).Min(), snapshots.Select(x => x.Jitter).Min(), snapshots.Select(x => x.RoundTripTime).Min(), snapshots.Select(x => x.PacketLossRateRX).Min());
            var highs = (snapshots.Select(x => x.MOS).Max(), snapshots.Select(x => x.Jitter).Max(), snapshots.Select(x => x.RoundTripTime).Max(), snapshots.Select(x => x.PacketLossRateRX).Max());
            // Fractions from 0 to 1, not percentages. Example: MOS 4.6, 4.0, 3.0 and 4.7 give 0.5
            // excellent, 0.25 good, 0.25 fair; a MOS of -1 lands in bad.
            var percents = (
                                snapshots.Count(x => x.MOS >= 4.5) / (double)n,
                                snapshots.Count(x => x.MOS < 4.5 && x.MOS >= 3.5) / (double)n,
                                snapshots.Count(x => x.MOS < 3.5 && x.MOS >= 2.5) / (double)n,
                                snapshots.Count(x => x.MOS < 2.5 && x.MOS >= 1.5) / (double)n,
                                snapshots.Count(x => x.MOS < 1.5) / (double)n
                            );

            // The codec comes from the first element, which at list creation is this snapshot.
            return (n, snapshots[0].CodecName, percents, averages, lows, highs);
        }
    }
}
