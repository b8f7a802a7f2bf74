/*
 * Defines a multi-instance performance-counter category for per-session figures: viewer count, a
 * session number, and a count and per-second rate of WCF OnChunk calls.
 * GetCounterCreationDataCollection wraps each name, help text and *Type constant into the
 * collection used to create the category. None of these counters is an average, so no base entries
 * are needed.
 */
namespace CALBEREL.Atlas.RdpProxy
{
    using System.Diagnostics;

    /// <summary>
    /// Counter Setup
    /// </summary>
    public class CounterSetupViewerGroup
    {
        // counter category
        public const string Category = "XPhone Server Web Meeting Group Instances";
        public const string CategoryHelp = "Informations about Web Meeting Sessions";
        public const PerformanceCounterCategoryType CategoryType = PerformanceCounterCategoryType.MultiInstance;

        // viewer count
        public const string ViewerCount = "Viewer count";
        public const string ViewerCountHelp = "Viewer count per session";
        public const PerformanceCounterType ViewerCountType = PerformanceCounterType.NumberOfItems32;

        // session number
        public const string SessionNumber = "Session number";
        public const string SessionNumberHelp = "Unique number of the session";
        /// <summary>
        /// As NumberOfItems32, the session number is shown as a plain 32-bit value rather than as a
        /// rate or average.
        /// </summary>
        public const PerformanceCounterType SessionNumberType = PerformanceCounterType.NumberOfItems32;

        // OnChunk calls
        public const string WcfOnChunkCount = "WCF OnChunk count";
        public const string WcfOnChunkCountHelp = "WCF OnChunk count per Web Meeting Session";
        public const PerformanceCounterType WcfOnChunkCountType = PerformanceCounterType.NumberOfItems32;

        // OnChunk calls per second
        public const string WcfOnChunkCountPerSecond = "WCF OnChunk count (per second)";
        public const string WcfOnChunkCountPerSecondHelp = "WCF OnChunk count per Web Meeting Session per second";
        /// <summary>
        /// The OnChunk total and its per-second form are separate counters with separate raw
        /// values, so both have to be updated for them to agree. The rate reads the rise between
        /// samples per elapsed second.
        /// </summary>
        public const PerformanceCounterType WcfOnChunkCountPerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;


        /// <summary>
        /// Eine Auflistung der zu erstellenden Zähler und ihrer typ zurück.
        /// </summary>
        public static CounterCreationDataCollection GetCounterCreationDataCollection()
        {
            // Each entry takes its matching *Type constant, so changing a type constant changes
            // the created counter. An existing category keeps its old definitions until it is
            // deleted and created again.
            return new CounterCreationDataCollection()
            {
                new CounterCreationData(
                    ViewerCount,
                    ViewerCountHelp,
                    ViewerCountType),
                new CounterCreationData(
                    SessionNumber,
                    SessionNumberHelp,
                    SessionNumberType),
                new CounterCreationData(
                    WcfOnChunkCount,
                    WcfOnChunkCountHelp,
                    WcfOnChunkCountType),
                new CounterCreationData(
                    WcfOnChunkCountPerSecond,
                    WcfOnChunkCountPerSecondHelp,
                    WcfOnChunkCountPerSecondType)
            };
        }
    }
}
