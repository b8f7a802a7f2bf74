/*
 * Defines the multi-instance performance-counter category for dispatcher statistics. Constants
 * give the category name, help text and type, then a name, help text and counter type for each
 * counter. GetCounterCreationDataCollection packs the names and help texts into the collection a
 * category needs when it is created. Averages come in pairs of a value counter and a base counter.
 * Rates and plain counts stand alone.
 */
namespace CALBEREL.Atlas.RdpProxy
{
    using System.Diagnostics;

    /// <summary>
    /// Counter Setup
    /// </summary>
    public class CounterSetupRdpDispatcher
    {
        // counter category
        public const string Category = "XPhone Server RDP Dispatcher Instances";
        public const string CategoryHelp = "Informations about RDP dipatcher instances";
        /// <summary>
        /// MultiInstance lets values in this category be written under separate instance names, one
        /// set of readings per instance, while all instances share the counter definitions below.
        /// </summary>
        public const PerformanceCounterCategoryType CategoryType = PerformanceCounterCategoryType.MultiInstance;

        // image count 
        public const string ImageCount = "Image count lock/unlock";
        public const string ImageCountHelp = "Image count per RDP dispatcher";
        /// <summary>
        /// NumberOfItems32 shows the last raw value with no sampling math, so the reading is
        /// whatever count was last set or incremented, held in 32 bits.
        /// </summary>
        public const PerformanceCounterType ImageCountType = PerformanceCounterType.NumberOfItems32;

        // image count per second
        public const string ImageCountPerSecond = "Image count lock/unlock (per second)";
        public const string ImageCountPerSecondHelp = "Image count per second per RDP dispatcher";
        /// <summary>
        /// RateOfCountsPerSecond64 reads the rise in the raw value between two samples divided by
        /// the elapsed seconds; a count going from 1,000 to 1,600 over 2 seconds reads 300.
        /// </summary>
        public const PerformanceCounterType ImageCountPerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;

        // image processing time
        public const string ImageProcessingTime = "Image processing time lock/unlock (average in ticks)";
        public const string ImageProcessingTimeHelp = "Processing time of an image per RDP dispatcher in ticks (average, 10.000 ticks in a millisecond)";
        /// <summary>
        /// AverageCount64 reads the rise in this counter divided by the rise in
        /// ImageProcessingTimeBase between samples; 30,000 ticks added over 3 base steps reads
        /// 10,000 ticks, which is 1 ms by the help text's scale.
        /// </summary>
        public const PerformanceCounterType ImageProcessingTimeType = PerformanceCounterType.AverageCount64;

        // image processing time - base
        public const string ImageProcessingTimeBase = "Image processing time - base";
        public const string ImageProcessingTimeBaseHelp = "Processing time of an image per RDP dispatcher in ticks - base";
        /// <summary>
        /// An AverageBase shows no value of its own and only serves as the denominator for the
        /// average entry directly before it in the collection.
        /// </summary>
        public const PerformanceCounterType ImageProcessingTimeBaseType = PerformanceCounterType.AverageBase;

        // image size
        public const string ImageSize = "Image size (average in kbit)";
        public const string ImageSizeHelp = "Image size per RDP dispatcher in kbit (average)";
        /// <summary>
        /// Same pairing as processing time: the rise in this counter over the rise in
        /// ImageSizeBase, so 400 added across 4 base steps reads 100.
        /// </summary>
        public const PerformanceCounterType ImageSizeType = PerformanceCounterType.AverageCount64;

        // image size - base
        public const string ImageSizeBase = "Image size - base";
        public const string ImageSizeBaseHelp = "Image size per RDP dispatcher in bytes - base";
        public const PerformanceCounterType ImageSizeBaseType = PerformanceCounterType.AverageBase;

        // image size per second
        public const string ImageSizePerSecond = "Image size (incoming in kbit/s)";
        public const string ImageSizePerSecondHelp = "Image size per RDP dispatcher in kbit per second";
        /// <summary>
        /// A rate needs no base, so this entry can follow the ImageSize pair without splitting any
        /// average from its base.
        /// </summary>
        public const PerformanceCounterType ImageSizePerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;

        // bitmap count
        public const string BitmapCount = "Bitmap count outgoing";
        public const string BitmapCountHelp = "Bitmap count outgoing per RDP dispatcher";
        public const PerformanceCounterType BitmapCountType = PerformanceCounterType.NumberOfItems32;

        // bitmap count per second
        public const string BitmapCountPerSecond = "Bitmap count outgoing (per second)";
        public const string BitmapCountPerSecondHelp = "Bitmap count outgoing per second per RDP dispatcher";
        public const PerformanceCounterType BitmapCountPerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;

        // bitmap count average
        public const string BitmapCountAverage = "Bitmap count outgoing per image (average)";
        public const string BitmapCountAverageHelp = "Bitmap count per image per RDP dispatcher (average)";
        /// <summary>
        /// Average pair again: 12 added here over 4 steps of BitmapCountAverageBase reads 3, which
        /// is bitmaps per image only if the base is stepped once per image.
        /// </summary>
        public const PerformanceCounterType BitmapCountAverageType = PerformanceCounterType.AverageCount64;

        // bitmap count average - base
        public const string BitmapCountAverageBase = "Bitmaps - base";
        public const string BitmapCountAverageBaseHelp = "Bitmaps outgoing per RDP dispatcher - base";
        public const PerformanceCounterType BitmapCountAverageBaseType = PerformanceCounterType.AverageBase;

        // bitmap size per second
        public const string BitmapSizePerSecond = "Bitmap size outgoing (in kbit/s)";
        public const string BitmapSizePerSecondHelp = "Bitmap size in kbit per second per RDP dispatcher (outgoing)";
        public const PerformanceCounterType BitmapSizePerSecondType = PerformanceCounterType.RateOfCountsPerSecond64;

        // bitmap ratio average
        public const string BitmapRatioAverage = "Bitmap ratio to image (outgoing)";
        public const string BitmapRatioAverageHelp = "Bitmap ratio to image per RDP dispatcher (outgoing)";
        /// <summary>
        /// The ratio is averaged the same way, as the rise here over the rise in
        /// BitmapRatioAverageBase, so any scaling of the ratio has to happen before the value is
        /// added.
        /// </summary>
        public const PerformanceCounterType BitmapRatioAverageType = PerformanceCounterType.AverageCount64;

        // bitmap ratio average base 
        public const string BitmapRatioAverageBase = "Bitmap ratio to image - base";
        public const string BitmapRatioAverageBaseHelp = "Bitmap ratio to image per RDP dispatcher - base";
        public const PerformanceCounterType BitmapRatioAverageBaseType = PerformanceCounterType.AverageBase;

        // reduce cpu delay
        public const string ReduceCpuDelay = "Reduce CPU delay";
        public const string ReduceCpuDelayHelp = "Reduce CPU delay per RDP dipatcher";
        /// <summary>
        /// A plain gauge, so readers see the last delay value written, not an average or a rate.
        /// </summary>
        public const PerformanceCounterType ReduceCpuDelayType = PerformanceCounterType.NumberOfItems32;

        // presenter surface
        public const string PresenterSurface = "Presenter surface (in pixels)";
        public const string PresenterSurfaceHelp = "Presenter surface in pixels per RDP dispatcher";
        public const PerformanceCounterType PresenterSurfaceType = PerformanceCounterType.NumberOfItems32;


        /// <summary>
        /// Eine Auflistung der zu erstellenden Zähler und ihrer typ zurück.
        /// </summary>
        public static CounterCreationDataCollection GetCounterCreationDataCollection()
        {
            // Order here matters: each AverageCount64 entry is directly followed by its
            // AverageBase entry, because category creation takes the entry after an average as its
            // base and rejects an average without one. The entries pass literal counter types
            // rather than the *Type constants. A change to a *Type constant alone therefore does
            // not reach the created counters. A constant not listed here is never created as a
            // counter.
            return new CounterCreationDataCollection()
            {
                new CounterCreationData(
                    ImageCount,
                    ImageCountHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(
                    ImageCountPerSecond,
                    ImageCountPerSecondHelp,
                    PerformanceCounterType.RateOfCountsPerSecond64),

                new CounterCreationData(
                    ImageProcessingTime,
                    ImageProcessingTimeHelp,
                    PerformanceCounterType.AverageCount64),
                new CounterCreationData(
                    ImageProcessingTimeBase,
                    ImageProcessingTimeBaseHelp,
                    PerformanceCounterType.AverageBase),

                new CounterCreationData(
                    ImageSize,
                    ImageSizeHelp,
                    PerformanceCounterType.AverageCount64),
                new CounterCreationData(
                    ImageSizeBase,
                    ImageSizeBaseHelp,
                    PerformanceCounterType.AverageBase),
                new CounterCreationData(
                    ImageSizePerSecond,
                    ImageSizePerSecondHelp,
                    PerformanceCounterType.RateOfCountsPerSecond64),


                new CounterCreationData(
                    BitmapCount,
                    BitmapCountHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(
                    BitmapCountPerSecond,
                    BitmapCountPerSecondHelp,
                    PerformanceCounterType.RateOfCountsPerSecond64),

                new CounterCreationData(
                    BitmapCountAverage,
                    BitmapCountAverageHelp,
                    PerformanceCounterType.AverageCount64),
                new CounterCreationData(
                    BitmapCountAverageBase,
                    BitmapCountAverageBaseHelp,
                    PerformanceCounterType.AverageBase),

                new CounterCreationData(
                    BitmapSizePerSecond,
                    BitmapSizePerSecondHelp,
                    PerformanceCounterType.RateOfCountsPerSecond64),

                new CounterCreationData(
                    BitmapRatioAverage,
                    BitmapRatioAverageHelp,
                    PerformanceCounterType.AverageCount64),
                new CounterCreationData(
                    BitmapRatioAverageBase,
                    BitmapRatioAverageBaseHelp,
                    PerformanceCounterType.AverageBase),

                new CounterCreationData(
                    ReduceCpuDelay,
                    ReduceCpuDelayHelp,
                    PerformanceCounterType.NumberOfItems32),
                new CounterCreationData(
                    PresenterSurface,
                    PresenterSurfaceHelp,
                    PerformanceCounterType.NumberOfItems32)
            };
        }
    }
}
