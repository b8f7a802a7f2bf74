/*
 * Holds an immutable set of maximum, minimum and recommended window widths and heights. Equality
 * covers all six numbers, and ToString gives a compact text form.
 */
namespace CALBEREL.Dashboard.Client
{
    using System;

    public struct DBWindowSize : IEquatable<DBWindowSize>
    {
        /// <summary>
        /// Values are stored as passed, without any range check. Parameters come width before
        /// height, while the body assigns heights first; the assignment order does not change the
        /// result.
        /// </summary>
        public DBWindowSize(int a_MaximumWindowWidth, int a_MaximumWindowHeight, int a_MinimumWindowWidth, int a_MinimumWindowHeight, int a_RecommendedWindowWidth, int a_RecommendedWindowHeight)
            : this()
        {
            MaximumWindowHeight = a_MaximumWindowHeight;
            MaximumWindowWidth = a_MaximumWindowWidth;
            MinimumWindowHeight = a_MinimumWindowHeight;
            MinimumWindowWidth = a_MinimumWindowWidth;
            RecommendedWindowHeight = a_RecommendedWindowHeight;
            RecommendedWindowWidth = a_RecommendedWindowWidth;
        }

        public int MaximumWindowHeight { get; private set; }

        public int MaximumWindowWidth { get; private set; }

        public int MinimumWindowHeight { get; private set; }

        public int MinimumWindowWidth { get; private set; }

        public int RecommendedWindowHeight { get; private set; }

        public int RecommendedWindowWidth { get; private set; }

        public override string ToString()
        {
            // Prints recommended:minimum-maximum for each axis. For example, width 800 with limits
            // 400 and 1200 gives "width=800:400-1200".
            return string.Format("DBWindowSize(width={0}:{1}-{2}, height={3}:{4}-{5})", RecommendedWindowWidth, MinimumWindowWidth, MaximumWindowWidth, RecommendedWindowHeight, MinimumWindowHeight, MaximumWindowHeight);
        }

        public bool Equals(DBWindowSize other)
        {
            // Two sizes are equal only when all six dimensions match.
            return MaximumWindowHeight == other.MaximumWindowHeight
                && MaximumWindowWidth == other.MaximumWindowWidth
                && MinimumWindowHeight == other.MinimumWindowHeight
                && MinimumWindowWidth == other.MinimumWindowWidth
                && RecommendedWindowHeight == other.RecommendedWindowHeight
                && RecommendedWindowWidth == other.RecommendedWindowWidth;
        }
    }
}
