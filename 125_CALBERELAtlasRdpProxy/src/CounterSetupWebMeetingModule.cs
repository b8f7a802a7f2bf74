/*
 * Declares the name, help text and type constants of a single-instance performance counter
 * category holding module-wide figures, and builds the creation data for its two counters through
 * GetCounterCreationDataCollection.
 */
using System.Diagnostics;

namespace CALBEREL.Atlas.RdpProxy
{
    public class CounterSetupWebMeetingModule
    {
        public const string Category = "XPhone Server Web Meeting Module";
        public const string CategoryHelp = "Informations about Web Meeting Module";

        /// <summary>
        /// SingleInstance means each counter holds one value for the whole module, with no
        /// per-member instance names.
        /// </summary>
        public const PerformanceCounterCategoryType CategoryType = PerformanceCounterCategoryType.SingleInstance;

        public const string Models = "Web Meeting Participants (external)";
        public const string ModelsHelp = "Count of running Web Meeting external participants (Models in Web Meeting)";
        public const PerformanceCounterType ModelsType = PerformanceCounterType.NumberOfItems32;

        public const string TotalImageDataPerSecond = "Total outgoing image data (JPEG in kbit/s)";
        public const string TotalImageDataPerSecondHelp = "Total outgoing image data size, JPEG in kbit per second";
        public const PerformanceCounterType TotalImageDataPerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;

        /// <summary>
        /// Returns a new collection on each call; neither counter is an average, so no base
        /// ordering applies.
        /// </summary>
        public static CounterCreationDataCollection GetCounterCreationDataCollection()
        {
            return new CounterCreationDataCollection
            {
                new CounterCreationData(Models, ModelsHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(TotalImageDataPerSecond, TotalImageDataPerSecondHelp,
                    PerformanceCounterType.RateOfCountsPerSecond64)
            };
        }
    }

}
