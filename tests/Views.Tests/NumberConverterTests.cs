/*
 * Checks that converters read their markup parameter as a period-decimal number while the thread
 * culture is de-DE, which uses a decimal comma. The culture is set inside the test and restored in
 * finally.
 */
using System.Globalization;
using System.Threading;
using System.Windows;
using CALBEREL.XPhone.Converters;
using Xunit;

namespace Views.Tests
{
    /// <summary>
    /// The converters that read a number from their markup parameter, which XAML writes with a period whatever the
    /// user's culture.
    /// </summary>
    public class NumberConverterTests
    {
        [Fact]
        public void A_parameter_with_a_period_keeps_its_value_under_a_decimal_comma_culture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE, "0.5" parsed with the current culture would not mean one half.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // 100 × 0.5 = 50, while "+10" adds: 100 + 10 = 110.
                Assert.Equal(50.0, new ResizeConverter().Convert(100.0, typeof(double), "0.5", CultureInfo.InvariantCulture));
                Assert.Equal(110.0, new ResizeConverter().Convert(100.0, typeof(double), "+10", CultureInfo.InvariantCulture));
                Assert.Equal(Visibility.Visible, new NumberToVisibilityConverter().Convert(1.0, typeof(Visibility), "0.5", CultureInfo.InvariantCulture));
                // 0.25 is below 0.5, so Collapsed; 1.0 above gives Visible.
                Assert.Equal(Visibility.Collapsed, new NumberToVisibilityConverter().Convert(0.25f, typeof(Visibility), "0.5", CultureInfo.InvariantCulture));
                Assert.Equal(true, new GreaterThanToBoolConverter().Convert(1.0, typeof(bool), "0.5", CultureInfo.InvariantCulture));
            }
            finally
            {
                // Restored so later tests on this thread keep their culture.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
