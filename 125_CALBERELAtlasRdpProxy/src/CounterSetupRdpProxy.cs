/*
 * Defines a multi-instance performance-counter category for per-proxy figures: an average of
 * pending chunks with its base, and a chunk-size rate. GetCounterCreationDataCollection packs each
 * name, help text and *Type constant into the collection used to create the category.
 */
namespace CALBEREL.Atlas.RdpProxy
{
    using System.Diagnostics;

    /// <summary>
    /// Counter Setup
    /// </summary>
    public class CounterSetupRdpProxy
    {
        // counter category
        public const string Category = "XPhone Server RDP Proxy Instances";
        public const string CategoryHelp = "Informations about RDP proxy instances";
        public const PerformanceCounterCategoryType CategoryType = PerformanceCounterCategoryType.MultiInstance;

        // pending chunks average
        public const string PendingChunksAverage = "Pending chunks";
        public const string PendingChunksAverageHelp = "Pending chunks per RDP Proxy";
        /// <summary>
        /// AverageCount64 reads the rise in this counter divided by the rise in
        /// PendingChunksAverageBase between samples; 50 added over 10 base steps reads 5.
        /// </summary>
        public const PerformanceCounterType PendingChunksAverageType = PerformanceCounterType.AverageCount64;

        // pending chunks average - base
        public const string PendingChunksAverageBase = "Pending chunks - base";
        public const string PendingChunksAverageBaseHelp = "Pending chunks per RDP Proxy - base";
        public const PerformanceCounterType PendingChunksAverageBaseType = PerformanceCounterType.AverageBase;

        // chunk size per second
        public const string ChunkSizePerSecond = "Chunk size per second";
        public const string ChunkSizePerSecondHelp = "Size of chunks per RDP Proxy per second";
        /// <summary>
        /// A rate needs no base: the reading is the size added between samples per elapsed second,
        /// for example 8,000 over 2 seconds reads 4,000.
        /// </summary>
        public const PerformanceCounterType ChunkSizePerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;


        /// <summary>
        /// Eine Auflistung der zu erstellenden Zähler und ihrer typ zurück.
        /// </summary>
        public static CounterCreationDataCollection GetCounterCreationDataCollection()
        {
            // PendingChunksAverageBase must stay directly after PendingChunksAverage, since
            // category creation takes the entry right after an average as its base.
            return new CounterCreationDataCollection()
            {
                new CounterCreationData(
                    PendingChunksAverage,
                    PendingChunksAverageHelp,
                    PendingChunksAverageType),
                new CounterCreationData(
                    PendingChunksAverageBase,
                    PendingChunksAverageBaseHelp,
                    PendingChunksAverageBaseType),
                new CounterCreationData(
                    ChunkSizePerSecond,
                    ChunkSizePerSecondHelp,
                    ChunkSizePerSecondType)
            };
        }
    }
}
