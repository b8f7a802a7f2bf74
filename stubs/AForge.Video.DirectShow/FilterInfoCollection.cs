// Stand-in for AForge.Video.DirectShow (DirectShow device enumeration, not served). There is no DirectShow
// here, so a category lists no devices: 088 then takes no camera source.
using System;
using System.Collections;

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        /// <summary>DirectShow's video input device category.</summary>
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    /// <summary>The devices of one DirectShow filter category.</summary>
    public class FilterInfoCollection : ReadOnlyCollectionBase
    {
        public FilterInfoCollection(Guid a_category)
        {
            Category = a_category;
        }

        public Guid Category { get; }
    }
}
