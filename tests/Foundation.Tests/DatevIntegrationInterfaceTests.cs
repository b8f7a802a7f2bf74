/*
 * Checks the text form of a call record: a fresh record names its default state and direction in
 * German, and a Begin line appears only once a time is set.
 */
using System;
using XPDatevIntegrationInterface;
using Xunit;

namespace Foundation.Tests
{
    public class DatevIntegrationInterfaceTests
    {
        [Fact]
        public void Call_data_text_names_state_and_direction_and_leaves_out_unset_times()
        {
            var call = new XPCallData();
            var text = call.ToString();
            Assert.Contains("CallState: Läutend\n", text);
            Assert.Contains("Direction: Unbekannt\n", text);
            Assert.DoesNotContain("Begin:", text);

            call.CallState = CallState.eCSConnected;
            call.Direction = CallDirection.eDirOutgoing;
            // The asserted prefix shows day.month.year ordering; only the part up to the hour is
            // compared.
            call.Begin = new DateTime(2024, 2, 1, 13, 14, 15);
            text = call.ToString();
            Assert.Contains("CallState: Verbunden\n", text);
            Assert.Contains("Direction: Ausgehend\n", text);
            Assert.Contains("Begin: 01.02.2024 13", text);
            // End was never set, so it stays out of the text just as Begin did before.
            Assert.DoesNotContain("End:", text);
        }
    }
}
