/*
 * Defines a single-instance performance-counter category for module-wide totals. These are counts
 * of running proxies, dispatchers and CPU-reduced dispatchers, plus incoming and outgoing image
 * data rates. GetCounterCreationDataCollection turns the name and help constants into the
 * collection used to create the category. No entry is an average, so no base counters are needed
 * and the entries need no pairing order.
 */
namespace CALBEREL.Atlas.RdpProxy
{
    using System.Diagnostics;

    /// <summary>
    /// Counter Setup
    /// </summary>
    public class CounterSetupRdpModule
    {
        // counter category
        public const string Category = "XPhone Server RDP Module";
        public const string CategoryHelp = "Informations about RDP Module";
        /// <summary>
        /// SingleInstance means one value per counter and no instance names, so every writer shares
        /// the same totals.
        /// </summary>
        public const PerformanceCounterCategoryType CategoryType = PerformanceCounterCategoryType.SingleInstance;

        // RDP proxy count
        public const string RdpProxies = "RDP Proxies";
        public const string RdpProxiesHelp = "Count of running RDP proxies";
        /// <summary>
        /// The three counts are NumberOfItems32 gauges. The reading is the last value set, so it
        /// follows running items only if it is raised and lowered as they start and stop.
        /// </summary>
        public const PerformanceCounterType RdpProxiesType = PerformanceCounterType.NumberOfItems32;

        // RDP dispatcher count
        public const string RdpDispatchers = "Web Meeting Screen Sharing Sessions";
        public const string RdpDispatchersHelp = "Count of running Web Meeting screen sharing sessions (RDP dispatchers)";
        public const PerformanceCounterType RdpDispatchersType = PerformanceCounterType.NumberOfItems32;

        // CPU reduced RDP dispatcher count
        public const string ReducedCpuRdpDispatchers = "Web Meeting Screen Sharing Sessions (CPU reduced)";
        public const string ReducedCpuRdpDispatchersHelp = "Count of CPU reduced Web Meeting screen sharing sessions (RDP dispatchers)";
        public const PerformanceCounterType ReducedCpuRdpDispatchersType = PerformanceCounterType.NumberOfItems32;

        // total image size
        public const string TotalIncomingImageDataPerSecond = "Total incoming image data (in kbit/s)";
        public const string TotalIncomingImageDataPerSecondHelp = "Total incoming image data size, BMP in kbit per second";
        /// <summary>
        /// Rate counter: the rise in the raw value between samples divided by elapsed seconds, so
        /// adding 2,000 across a 4-second span reads 500.
        /// </summary>
        public const PerformanceCounterType TotalIncomingImageDataPerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;

        // total bitmap size
        public const string TotalOutgoingImageDataPerSecond = "Total outgoing image data (BMP in kbit/s)";
        public const string TotalOutgoingImageDataPerSecondHelp = "Total outgoing image data size, BMP in kbit per second";
        public const PerformanceCounterType TotalOutgoingImageDataPerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;


        /// <summary>
        /// Eine Auflistung der zu erstellenden Zähler und ihrer typ zurück.
        /// </summary>
        public static CounterCreationDataCollection GetCounterCreationDataCollection()
        {
            // The first three entries pass literal types while the last two pass their *Type
            // constants. For those three, editing the *Type constant alone would not change the
            // created counter.
            return new CounterCreationDataCollection()
            {
                new CounterCreationData(
                    RdpProxies,
                    RdpProxiesHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(
                    RdpDispatchers,
                    RdpDispatchersHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(
                    ReducedCpuRdpDispatchers,
                    ReducedCpuRdpDispatchersHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(
                    TotalIncomingImageDataPerSecond,
                    TotalIncomingImageDataPerSecondHelp,
                    TotalIncomingImageDataPerSecondType),
                new CounterCreationData(
                    TotalOutgoingImageDataPerSecond,
                    TotalOutgoingImageDataPerSecondHelp,
                    TotalOutgoingImageDataPerSecondType)
            };
        }
    }
}
