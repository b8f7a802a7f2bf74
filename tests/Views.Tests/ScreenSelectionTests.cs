using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CALBEREL.GUI.Windows.Extensions;
using CALBEREL.GUI.Windows.Screen;
using Xunit;

namespace Views.Tests
{
    /// <summary>
    /// The rules the screen selection (pick a monitor for sharing) applies to the monitors it finds.
    /// </summary>
    public class ScreenSelectionTests
    {
        private static ScreenInfo Screen(string a_name, int a_x, int a_width, int a_height, bool a_primary = false) =>
            new ScreenInfo { DeviceName = a_name, IsPrimary = a_primary, PhysicalMonitorArea = new Rectangle(a_x, 0, a_width, a_height) };

        [Fact]
        public void Screens_are_ordered_left_to_right_around_the_primary_and_checked_against_the_limit()
        {
            var screens = new List<ScreenInfo> { Screen("right", 1920, 2560, 1440), Screen("primary", 0, 1920, 1080, true), Screen("left", -1920, 1920, 1080) };

            var sorted = screens.SortByPositions();

            Assert.Equal(new[] { "left", "primary", "right" }, sorted.Select(a_s => a_s.DeviceName));
            Assert.Equal("primary", sorted.GetPrimary().DeviceName);
            // Without a primary flag the first screen stands in for it.
            Assert.Equal("right", new List<ScreenInfo> { Screen("right", 1920, 2560, 1440) }.GetPrimary().DeviceName);

            // A limit of 0 turns the check off; otherwise a side above limit + variance exceeds it.
            Assert.False(sorted[2].IsResolutionLimitExceeded(0));
            Assert.True(sorted[2].IsResolutionLimitExceeded(2000));
            Assert.False(sorted[2].IsResolutionLimitExceeded(2400));
        }
    }
}
