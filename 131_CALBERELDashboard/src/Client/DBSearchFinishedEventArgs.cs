/*
 * Reports whether a search succeeded, together with a recommended window width and height. Both
 * sizes default to 0 when the caller gives none, and all values are fixed at construction.
 */
namespace CALBEREL.Dashboard.Client
{
    using System;

    using CALBEREL.DashboardLibrary;

    public class DBSearchFinishedEventArgs : EventArgs
    {
        public DBSearchFinishedEventArgs(bool a_success, int a_RecommendedWindowWidth = 0, int a_RecommendedWindowHeight = 0)
        {
            RecommendedWindowHeight = a_RecommendedWindowHeight;
            RecommendedWindowWidth = a_RecommendedWindowWidth;
            Success = a_success;
        }

        public IDashboardContext Context { get; private set; }

        public bool Success { get; private set; }

        public int RecommendedWindowHeight { get; private set; }

        public int RecommendedWindowWidth { get; private set; }
    }
}
