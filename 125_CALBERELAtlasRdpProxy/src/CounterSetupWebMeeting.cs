/*
 * Declares the names, help texts and counter types of the Windows performance counters in one
 * multi-instance category, where each Web Meeting member is tracked as its own instance, and
 * builds the creation data that registers them. Each counter is a triple of constants: a display
 * name, which is the key a PerformanceCounter is opened with, a help string, and a
 * PerformanceCounterType. GetCounterCreationDataCollection turns the name and help constants into
 * CounterCreationData entries, with the type written out again, so the result can be passed to
 * PerformanceCounterCategory.Create together with Category, CategoryHelp and CategoryType. Each
 * average counter is paired with a base counter that must directly follow it.
 */
using System.Diagnostics;

namespace CALBEREL.Atlas.RdpProxy
{
    /// <summary>
    /// Holds only constants and one static method and keeps no state, so the constants can be read
    /// from any thread and the method returns a fresh collection on each call.
    /// </summary>
    public class CounterSetupWebMeeting
    {
        /// <summary>
        /// Category name under which every counter below is registered and later opened; changing
        /// it points all readers and writers at a different category, which then has to be
        /// registered anew.
        /// </summary>
        public const string Category = "XPhone Server Web Meeting Instances";
        public const string CategoryHelp = "Informations about Web Meeting instances";

        /// <summary>
        /// MultiInstance lets every counter hold one value per named instance, so two members can
        /// report different bandwidth or latency at the same time; the instance name is given when
        /// a PerformanceCounter is opened, not here.
        /// </summary>
        public const PerformanceCounterCategoryType CategoryType = PerformanceCounterCategoryType.MultiInstance;

        /// <summary>
        /// NumberOfItems32 counters show their latest raw value as is, with no averaging across
        /// samples, so this one reads as whatever bandwidth figure was last written for the
        /// instance, held as a 32-bit number.
        /// </summary>
        public const string AvailableBandwidth = "Available bandwidth (kbit/s)";
        public const string AvailableBandwidthHelp = "Current available bandwidth per Web Meeting Member";
        public const PerformanceCounterType AvailableBandwidthType = PerformanceCounterType.NumberOfItems32;

        /// <summary>
        /// Average appears only in the name: the type is a raw NumberOfItems32, so the counter does
        /// no averaging itself and shows the figure the writer supplies.
        /// </summary>
        public const string AverageBandwidth = "Average bandwidth (kbit/s)";
        public const string AverageBandwidthHelp = "Average bandwidth per Web Meeting Member";
        public const PerformanceCounterType AverageBandwidthType = PerformanceCounterType.NumberOfItems32;

        /// <summary>
        /// Same raw-value type; the ms in the name is only a label, and the reader sees exactly the
        /// number that was written.
        /// </summary>
        public const string Latency = "Latency (ms)";
        public const string LatencyhHelp = "Latency per Web Meeting Member";
        public const PerformanceCounterType LatencyType = PerformanceCounterType.NumberOfItems32;

        /// <summary>
        /// AverageCount64 displays the increase of this counter divided by the increase of its base
        /// between two samples. Worked: if two frames take 30,000 and 50,000 ticks, the counter
        /// grows by 80,000 and the base by 2, so 40,000 ticks are shown, which is 4 ms at the
        /// 10,000 ticks per millisecond the help text names.
        /// </summary>
        public const string FrameProcessingTime = "Frame processing time BMP to JPEG (average in ticks)";
        public const string FrameProcessingTimeHelp = "Processing time BMP to JPEG of a Frame per Web Meeting Member in ticks (average, 10.000 ticks in a millisecond)";
        public const PerformanceCounterType FrameProcessingTimeType = PerformanceCounterType.AverageCount64;

        /// <summary>
        /// AverageBase counter for FrameProcessingTime; it supplies the divisor and is not shown on
        /// its own. It is tied to the average counter by its position directly after it in the
        /// creation collection, not by this name text.
        /// </summary>
        public const string FrameProcessingTimeBase = "Frame processing time - base";
        public const string FrameProcessingTimeBaseHelp = "Processing time of a Frame per Web Meeting Member in ticks - base";
        public const PerformanceCounterType FrameProcessingTimeBaseType = PerformanceCounterType.AverageBase;

        /// <summary>
        /// RateOfCountsPerSecond64 shows the change of the raw value between two samples divided by
        /// the seconds elapsed. Worked: a raw value going from 1,000 to 1,500 over 2 seconds reads
        /// as 250 frames per second.
        /// </summary>
        public const string FrameCountPerSecond = "Frame count (per second)";
        public const string FrameCountPerSecondHelp = "Frame count per Web Meeting Member per second";
        public const PerformanceCounterType FrameCountPerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;

        /// <summary>
        /// Raw running total beside the per-second rate above; the two are separate counters and
        /// neither is derived from the other.
        /// </summary>
        public const string FrameCount = "Frame count";
        public const string FrameCountHelp = "Frame count per Web Meeting Member";
        public const PerformanceCounterType FrameCountType = PerformanceCounterType.NumberOfItems32;

        /// <summary>
        /// Average frame size uses the same numerator and base scheme as the processing time: size
        /// added divided by the base increase between two samples.
        /// </summary>
        public const string FrameSize = "Frame size (average in kbit)";
        public const string FrameSizeHelp = "Frame size per Web Meeting Member in kbit (average)";
        public const PerformanceCounterType FrameSizeType = PerformanceCounterType.AverageCount64;

        public const string FrameSizeBase = "Frame size - base";
        public const string FrameSizeBaseHelp = "Frame size per Web Meeting Member in bytes - base";
        public const PerformanceCounterType FrameSizeBaseType = PerformanceCounterType.AverageBase;

        /// <summary>
        /// The rate is the raw increase per second of whatever units are added, so the kbit/s label
        /// holds only if the amounts added are in kbit.
        /// </summary>
        public const string FrameSizePerSecond = "Frame size (in kbit/s)";
        public const string FrameSizePerSecondHelp = "Frame size per Web Meeting Member in kbit per second";
        public const PerformanceCounterType FrameSizePerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;

        /// <summary>
        /// The DirtyRect counters repeat the frame set (average time with base, count rate, count,
        /// average size with base, size rate) for dirty rectangles instead of whole frames.
        /// </summary>
        public const string DirtyRectProcessingTime = "DirtyRect processing time BMP to JPEG (average in ticks)";
        public const string DirtyRectProcessingTimeHelp = "Processing time BMP to JPEG of a DirtyRect per Web Meeting Member in ticks (average, 10.000 ticks in a millisecond)";
        public const PerformanceCounterType DirtyRectProcessingTimeType = PerformanceCounterType.AverageCount64;

        public const string DirtyRectProcessingTimeBase = "DirtyRect processing time - base";
        public const string DirtyRectProcessingTimeBaseHelp = "Processing time of a DirtyRect per Web Meeting Member in ticks - base";
        public const PerformanceCounterType DirtyRectProcessingTimeBaseType = PerformanceCounterType.AverageBase;

        public const string DirtyRectCountPerSecond = "DirtyRect count (per second)";
        public const string DirtyRectCountPerSecondHelp = "DirtyRect count per Web Meeting Member per second";
        public const PerformanceCounterType DirtyRectCountPerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;

        public const string DirtyRectCount = "DirtyRect count";
        public const string DirtyRectCountHelp = "DirtyRect count per Web Meeting Member";
        public const PerformanceCounterType DirtyRectCountType = PerformanceCounterType.NumberOfItems32;

        public const string DirtyRectSize = "DirtyRect size (average in kbit)";
        public const string DirtyRectSizeHelp = "DirtyRect size per Web Meeting Member in kbit (average)";
        public const PerformanceCounterType DirtyRectSizeType = PerformanceCounterType.AverageCount64;

        /// <summary>
        /// The name text of a base counter does not have to match its average counter; only its
        /// place directly after DirtyRectSize in the collection ties the two together.
        /// </summary>
        public const string DirtyRectSizeBase = "DirtyRectmage size - base";
        public const string DirtyRectSizeBaseHelp = "DirtyRect size per Web Meeting Member in bytes - base";
        public const PerformanceCounterType DirtyRectSizeBaseType = PerformanceCounterType.AverageBase;

        public const string DirtyRectSizePerSecond = "DirtyRect size (in kbit/s)";
        public const string DirtyRectSizePerSecondHelp = "DirtyRect size per Web Meeting Member in kbit per second";
        public const PerformanceCounterType DirtyRectSizePerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;

        /// <summary>
        /// A second DirtyRect count pair, kept apart from DirtyRectCount and
        /// DirtyRectCountPerSecond, each counter with its own raw value.
        /// </summary>
        public const string FreeRdpDirtyRectCountPerSecond = "RDP DirtyRect count (per second)";
        public const string FreeRdpDirtyRectCountPerSecondHelp = "RDP DirtyRect count per Web Meeting Member per second";
        public const PerformanceCounterType FreeRdpDirtyRectCountPerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;

        public const string FreeRdpDirtyRectCount = "RDP DirtyRect count";
        public const string FreeRdpDirtyRectCountHelp = "RDP DirtyRect count per Web Meeting Member";
        public const PerformanceCounterType FreeRdpDirtyRectCountType = PerformanceCounterType.NumberOfItems32;

        /// <summary>
        /// Tile count as a per-second rate and, below, as a raw total.
        /// </summary>
        public const string TileCountPerSecond = "Tile count (per second)";
        public const string TileCountPerSecondHelp = "Tile per Web Meeting Member per second";
        public const PerformanceCounterType TileCountPerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;

        public const string TileCount = "Tile count";
        public const string TileCountHelp = "Tile count per Web Meeting Member";
        public const PerformanceCounterType TileCountType = PerformanceCounterType.NumberOfItems32;

        /// <summary>
        /// Web request counters split requests into those with data and those without, each as a
        /// raw total and as a per-second rate; the four are independent counters.
        /// </summary>
        public const string WebRequestDataCount = "Web request data count";
        public const string WebRequestDataCountHelp = "Web request data count for desktopsharing per Web Meeting Member";
        public const PerformanceCounterType WebRequestDataCountType = PerformanceCounterType.NumberOfItems32;

        public const string WebRequestDataCountPerSecond = "Web request data count (per second)";
        public const string WebRequestDataCountPerSecondHelp = "Web request data count for desktopsharing per Web Meeting Member per second";
        public const PerformanceCounterType WebRequestDataCountPerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;

        public const string WebRequestWithoutDataCount = "Web request without data count";
        public const string WebRequestWithoutDataCountHelp = "Web request without data count for desktopsharing per Web Meeting Member";
        public const PerformanceCounterType WebRequestWithoutDataCountType = PerformanceCounterType.NumberOfItems32;

        public const string WebRequestWithoutDataCountPerSecond = "Web request without data count (per second)";
        public const string WebRequestWithoutDataCountPerSecondHelp = "Web request without data count for desktopsharing per Web Meeting Member per second";
        public const PerformanceCounterType WebRequestWithoutDataCountPerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;

        /// <summary>
        /// Average snapshot size, paired with SnapshotSizeBase, which must follow it directly in
        /// the collection.
        /// </summary>
        public const string SnapshotSize = "Snapshot size (average in kbit)";
        public const string SnapshotSizeHelp = "Snapshot size per Web Meeting Member in kbit (average)";
        public const PerformanceCounterType SnapshotSizeType = PerformanceCounterType.AverageCount64;

        public const string SnapshotSizeBase = "Snapshot size (average in kbit) - base";
        public const string SnapshotSizeBaseHelp = "Snapshot size per Web Meeting Member in kbit (average) - base";
        public const PerformanceCounterType SnapshotSizeBaseType = PerformanceCounterType.AverageBase;

        /// <summary>
        /// Two separate rate counters, this one for JPEG data and the next labelled as including
        /// metadata; nothing here links their values.
        /// </summary>
        public const string SnapshotSizePerSecond = "Snapshot size (JPEG in kbit/s)";
        public const string SnapshotSizePerSecondHelp = "Snapshot size per Web Meeting Member, JPEG in kbit per second";
        public const PerformanceCounterType SnapshotSizePerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;

        public const string SnapshotSizeInclMetadataPerSecond = "Snapshot size incl. metadata (JPEG in kbit/s)";
        public const string SnapshotSizeInclMetadataPerSecondHelp = "Snapshot size incl. metadata per Web Meeting Member, JPEG in kbit per second";
        public const PerformanceCounterType SnapshotSizeInclMetadataPerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;

        public const string JpegCountPerSecond = "JPEG count (per second)";
        public const string JpegCountPerSecondHelp = "JPEG outgoing per second per Web Meeting Member";
        public const PerformanceCounterType JpegCountPerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;

        /// <summary>
        /// A raw value showing the last quality written, not a count, unlike the JPEG rate above
        /// it.
        /// </summary>
        public const string JpegQuality = "JPEG quality";
        public const string JpegQualityHelp = "JPEG quality per Web Meeting Member";
        public const PerformanceCounterType JpegQualityType = PerformanceCounterType.NumberOfItems32;

        /// <summary>
        /// Processing time and waiting time on the snapshot path are separate averages, each with
        /// its own base, so one is not mixed into the other.
        /// </summary>
        public const string SnapshotProcessingTime = "Snapshot processing time BMP to JPEG (average in ticks)";
        public const string SnapshotProcessingTimeHelp = "Snapshot processing time BMP to JPEG per Web Meeting Member in ticks (average, 10.000 ticks in a millisecond)";
        public const PerformanceCounterType SnapshotProcessingTimeType = PerformanceCounterType.AverageCount64;

        public const string SnapshotProcessingTimeBase = "Snapshot processing time - base";
        public const string SnapshotProcessingTimeBaseHelp = "Snapshot processing time per Web Meeting Member in ticks - base";
        public const PerformanceCounterType SnapshotProcessingTimeBaseType = PerformanceCounterType.AverageBase;

        public const string SnapshotWaitingTime = "Snapshot waiting time on semaphore (average in ticks)";
        public const string SnapshotWaitingTimeHelp = "Snapshot waiting time on semaphore per Web Meeting Member in ticks (average, 10.000 ticks in a millisecond)";
        public const PerformanceCounterType SnapshotWaitingTimeType = PerformanceCounterType.AverageCount64;

        public const string SnapshotWaitingTimeBase = "Snapshot waiting time on semaphore - base";
        public const string SnapshotWaitingTimeBaseHelp = "Snapshot waiting time on semaphore per Web Meeting Member in ticks - base";
        public const PerformanceCounterType SnapshotWaitingTimeBaseType = PerformanceCounterType.AverageBase;

        /// <summary>
        /// Raw value holding an index rather than a tally: the reader sees whatever number was last
        /// written.
        /// </summary>
        public const string SnapshotIndex = "Snapshot index sent";
        public const string SnapshotIndexHelp = "Current snapshot index sent to Web Meeting Member";
        public const PerformanceCounterType SnapshotIndexType = PerformanceCounterType.NumberOfItems32;

        /// <summary>
        /// Snapshot counts and locked-snapshot counts each come as a raw total plus a per-second
        /// rate.
        /// </summary>
        public const string SnapshotCountPerSecond = "Snapshot count (per second)";
        public const string SnapshotCountPerSecondHelp = "Snapshot count per Web Meeting Member per second";
        public const PerformanceCounterType SnapshotCountPerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;

        public const string SnapshotCount = "Snapshot count";
        public const string SnapshotCountHelp = "Snapshot count per Web Meeting Member";
        public const PerformanceCounterType SnapshotCountType = PerformanceCounterType.NumberOfItems32;

        public const string SnapshotLocked = "Snapshot locked count";
        public const string SnapshotLockedHelp = "Snapshot locked count per Web Meeting Member";
        public const PerformanceCounterType SnapshotLockedType = PerformanceCounterType.NumberOfItems32;

        public const string SnapshotLockedPerSecond = "Snapshot locked count (per second)";
        public const string SnapshotLockedPerSecondHelp = "Snapshot locked count per Web Meeting Member per second";
        public const PerformanceCounterType SnapshotLockedPerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;

        /// <summary>
        /// The counters from here to CounterContinue are raw NumberOfItems32 values, one per event
        /// kind named in their help texts; no rate is declared for them, so only totals can be
        /// read.
        /// </summary>
        public const string CounterLostConnection = "Counter lost connection";
        public const string CounterLostConnectionHelp = "Counter for 'lost connection' per Web Meeting Member";
        public const PerformanceCounterType CounterLostConnectionType = PerformanceCounterType.NumberOfItems32;

        public const string CounterToSlow = "Counter to slow";
        public const string CounterToSlowHelp = "Counter for 'to slow' within a well-known group per Web Meeting Member";
        public const PerformanceCounterType CounterToSlowType = PerformanceCounterType.NumberOfItems32;

        public const string CounterToFast = "Counter to fast";
        public const string CounterToFastHelp = "Counter for 'to fast' within a well-known group per Web Meeting Member";
        public const PerformanceCounterType CounterToFastType = PerformanceCounterType.NumberOfItems32;

        public const string CounterTriggerFrame = "Counter trigger frame";
        public const string CounterTriggerFrameHelp = "Counter for 'trigger frame' per Web Meeting Member";
        public const PerformanceCounterType CounterTriggerFrameType = PerformanceCounterType.NumberOfItems32;

        public const string CounterStop = "Counter stop";
        public const string CounterStopHelp = "Counter for 'stop' per Web Meeting Member";
        public const PerformanceCounterType CounterStopType = PerformanceCounterType.NumberOfItems32;

        public const string CounterContinue = "Counter continue";
        public const string CounterContinueHelp = "Counter for 'continue' per Web Meeting Member";
        public const PerformanceCounterType CounterContinueType = PerformanceCounterType.NumberOfItems32;

        /// <summary>
        /// A raw value; whether it is written as a tally or as a 0/1 state is up to the writer.
        /// </summary>
        public const string SendingStopped = "Sending stopped";
        public const string SendingStoppedHelp = "Sending snapshots stopped per Web Meeting Member";
        public const PerformanceCounterType SendingStoppedType = PerformanceCounterType.NumberOfItems32;

        /// <summary>
        /// Raw value showing which session a member's instance belongs to; as a 32-bit item counter
        /// it holds the number directly, so only numbers within the 32-bit range fit.
        /// </summary>
        public const string SessionNumber = "Session number";
        public const string SessionNumberHelp = "Viewer belongs to this session";
        public const PerformanceCounterType SessionNumberType = PerformanceCounterType.NumberOfItems32;

        /// <summary>
        /// Declared after SessionNumber but listed before CounterStop in the collection; order
        /// matters only for average and base pairs, so plain counters can sit anywhere.
        /// </summary>
        public const string CounterForceSendFrame = "Counter force send frame";
        public const string CounterForceSendFrameHelp = "Force send frame count per Web Meeting Member";
        public const PerformanceCounterType CounterForceSendFrameType = PerformanceCounterType.NumberOfItems32;

        /// <summary>
        /// Rate only: no matching raw total for new-snapshot events is declared.
        /// </summary>
        public const string OnNewSnapshotCountPerSecond = "On new snapshot count (per second)";
        public const string OnNewSnapshotCountPerSecondHelp = "On new snapshot count per Web Meeting Member per second";
        public const PerformanceCounterType OnNewSnapshotCountPerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;

        /// <summary>
        /// Builds the creation data from the name and help constants; each counter name declared
        /// above is added once, since counter names must be unique within a category.
        /// </summary>
        public static CounterCreationDataCollection GetCounterCreationDataCollection()
        {
            // Each AverageCount64 entry is directly followed by its AverageBase entry, which
            // category registration requires; a counter inserted between a pair makes registration
            // fail. The types are written out here instead of taken from the matching Type
            // constants, so changing a Type constant alone does not change what is registered.
            return new CounterCreationDataCollection
            {
                new CounterCreationData(AvailableBandwidth, AvailableBandwidthHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(AverageBandwidth, AverageBandwidthHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(Latency, LatencyhHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(FrameProcessingTime, FrameProcessingTimeHelp,
                    PerformanceCounterType.AverageCount64),
                new CounterCreationData(FrameProcessingTimeBase, FrameProcessingTimeBaseHelp,
                    PerformanceCounterType.AverageBase),
                new CounterCreationData(FrameCountPerSecond, FrameCountPerSecondHelp,
                    PerformanceCounterType.RateOfCountsPerSecond64),
                new CounterCreationData(FrameCount, FrameCountHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(FrameSize, FrameSizeHelp,
                    PerformanceCounterType.AverageCount64),
                new CounterCreationData(FrameSizeBase, FrameSizeBaseHelp,
                    PerformanceCounterType.AverageBase),
                new CounterCreationData(FrameSizePerSecond, FrameSizePerSecondHelp,
                    PerformanceCounterType.RateOfCountsPerSecond64),
                new CounterCreationData(DirtyRectProcessingTime, DirtyRectProcessingTimeHelp,
                    PerformanceCounterType.AverageCount64),
                new CounterCreationData(DirtyRectProcessingTimeBase, DirtyRectProcessingTimeBaseHelp,
                    PerformanceCounterType.AverageBase),
                new CounterCreationData(DirtyRectCountPerSecond, DirtyRectCountPerSecondHelp,
                    PerformanceCounterType.RateOfCountsPerSecond64),
                new CounterCreationData(DirtyRectCount, DirtyRectCountHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(FreeRdpDirtyRectCountPerSecond, FreeRdpDirtyRectCountPerSecondHelp,
                    PerformanceCounterType.RateOfCountsPerSecond64),
                new CounterCreationData(FreeRdpDirtyRectCount, FreeRdpDirtyRectCountHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(DirtyRectSize, DirtyRectSizeHelp,
                    PerformanceCounterType.AverageCount64),
                new CounterCreationData(DirtyRectSizeBase, DirtyRectSizeBaseHelp,
                    PerformanceCounterType.AverageBase),
                new CounterCreationData(DirtyRectSizePerSecond, DirtyRectSizePerSecondHelp,
                    PerformanceCounterType.RateOfCountsPerSecond64),
                new CounterCreationData(WebRequestDataCount, WebRequestDataCountHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(WebRequestDataCountPerSecond, WebRequestDataCountPerSecondHelp,
                    PerformanceCounterType.RateOfCountsPerSecond64),
                new CounterCreationData(WebRequestWithoutDataCount, WebRequestWithoutDataCountHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(WebRequestWithoutDataCountPerSecond, WebRequestWithoutDataCountPerSecondHelp,
                    PerformanceCounterType.RateOfCountsPerSecond64),
                new CounterCreationData(SnapshotSize, SnapshotSizeHelp,
                    PerformanceCounterType.AverageCount64),
                new CounterCreationData(SnapshotSizeBase, SnapshotSizeBaseHelp,
                    PerformanceCounterType.AverageBase),
                new CounterCreationData(SnapshotSizePerSecond, SnapshotSizePerSecondHelp,
                    PerformanceCounterType.RateOfCountsPerSecond64),
                new CounterCreationData(SnapshotSizeInclMetadataPerSecond, SnapshotSizeInclMetadataPerSecondHelp,
                    PerformanceCounterType.RateOfCountsPerSecond64),
                new CounterCreationData(JpegCountPerSecond, JpegCountPerSecondHelp,
                    PerformanceCounterType.RateOfCountsPerSecond64),
                new CounterCreationData(JpegQuality, JpegQualityHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(SnapshotProcessingTime, SnapshotProcessingTimeHelp,
                    PerformanceCounterType.AverageCount64),
                new CounterCreationData(SnapshotProcessingTimeBase, SnapshotProcessingTimeBaseHelp,
                    PerformanceCounterType.AverageBase),
                new CounterCreationData(SnapshotWaitingTime, SnapshotWaitingTimeHelp,
                    PerformanceCounterType.AverageCount64),
                new CounterCreationData(SnapshotWaitingTimeBase, SnapshotWaitingTimeBaseHelp,
                    PerformanceCounterType.AverageBase),
                new CounterCreationData(CounterLostConnection, CounterLostConnectionHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(CounterToSlow, CounterToSlowHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(CounterToFast, CounterToFastHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(CounterTriggerFrame, CounterTriggerFrameHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(CounterForceSendFrame, CounterForceSendFrameHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(CounterStop, CounterStopHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(CounterContinue, CounterContinueHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(SendingStopped, SendingStoppedHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(SnapshotCountPerSecond, SnapshotCountPerSecondHelp,
                    PerformanceCounterType.RateOfCountsPerSecond64),
                new CounterCreationData(SnapshotCount, SnapshotCountHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(SnapshotIndex, SnapshotIndexHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(SnapshotLocked, SnapshotLockedHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(SnapshotLockedPerSecond, SnapshotLockedPerSecondHelp,
                    PerformanceCounterType.RateOfCountsPerSecond64),
                new CounterCreationData(SessionNumber, SessionNumberHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(TileCountPerSecond, TileCountPerSecondHelp,
                    PerformanceCounterType.RateOfCountsPerSecond64),
                new CounterCreationData(TileCount, TileCountHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(OnNewSnapshotCountPerSecond, OnNewSnapshotCountPerSecondHelp,
                    PerformanceCounterType.RateOfCountsPerSecond64)
            };
        }
    }

}
