/*
 * Layout constants for the team panel: initial docked widths, the Lasche size for each docking
 * edge, resize steps for each line view, and minimum panel sizes with separate values for the
 * no-transparency case.
 */
namespace CALBEREL.XPhone.ViewModel.Classes
{
    public class TeamPanelConsts
    {
        public const double InitialWidthDockLeft = 245;
        public const double InitialWidthDockRight = 245;

        public const int PanelLascheHeightInTopDocking = 30;
        public const int PanelLascheWidthInLeftOrRightDocking = 32;

        public const int PanelLascheHeightInTopDockingNoTransparency = 6;
        public const int PanelLascheWidthInLeftOrRightDockingNoTransparency = 6;

        public class ResizeRaster
        {
            public const int HeightForOneLineView = 22;
            public const int HeightForTwoLineView = 40;
            public const int WidthForOneLineView = 180;
            public const int WidthForTwoLineView = 25;
        }


        public class MinPanelHeight
        {
            /// <summary>
            /// Each NoTransparency minimum height is 24 below its counterpart (113−89, 110−86), the
            /// same as the 30−6 gap between the two top-docking Lasche heights.
            /// </summary>
            public const int OneLineView = 113;
            public const int OneLineViewNoTransparency = 89;
            public const int TwoLineView = 110;
            public const int TwoLineViewNoTransparency = 86;
        }

        public class MinPanelWidth
        {
            public const int OneLineView = 225;
            public const int OneLineViewNoTransparency = 201;
            public const int TwoLineView = 245;
            public const int TwoLineViewNoTransparency = 219;
        }
    }
}
