using System;
using CALBEREL.Atlas.Telephony.Softphone;
using Xunit;

namespace Telephony.Tests
{
    public class CallQualityTests
    {
        static ATTQoSSnapshot Sample(double a_packetLossRate)
            => new ATTQoSSnapshot(DateTime.Now, "opus", 4.2, 10, 50, 0, 0, 0, 0, a_packetLossRate, (true, false, false));

        [Fact]
        public void TheAveragePacketLossOfACallKeepsItsFraction()
        {
            var call = Sample(0.2);
            call.AddNextSample(Sample(0.6));

            // (0.2 + 0.6) / 2 = 0.4, checked to 6 decimal places, so an average cut to a whole
            // number fails.
            Assert.Equal(0.4, call.AnalyseSamples().Value.averages.avgLossRate, 6);
        }
    }
}
