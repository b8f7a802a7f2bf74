/*
 * Checks two softphone value types: a QoS snapshot that collects later samples and averages their
 * packet loss, and an audio device configuration whose read-only form takes its settings from a
 * defaults object.
 */
using System;
using CALBEREL.Atlas.Telephony.Softphone;
using Xunit;

namespace Telephony.Tests
{
    public class CallQualityTests
    {
        /// <summary>
        /// Only the packet loss rate varies between samples, so an average can change only through
        /// that argument.
        /// </summary>
        static ATTQoSSnapshot Sample(double a_packetLossRate)
            => new ATTQoSSnapshot(DateTime.Now, "opus", 4.2, 10, 50, 0, 0, 0, 0, a_packetLossRate, (true, false, false));

        [Fact]
        public void TheAveragePacketLossOfACallKeepsItsFraction()
        {
            var call = Sample(0.2);
            call.AddNextSample(Sample(0.6));

            // The two rates 0.2 and 0.6 average to 0.4, compared to six decimal places.
            Assert.Equal(0.4, call.AnalyseSamples().Value.averages.avgLossRate, 6);
        }

        [Fact]
        public void AReadonlyAudioDeviceConfigTakesItsDefaultValues()
        {
            var defaults = new ATTAudioDeviceConfig("Headset", "mic-1", "Mic", "spk-1", "Speaker") { SpeakerVolume = 0.5f, EnableRingSignal = true };

            // This config sets no volume or ring signal of its own; the asserts expect 0.5 and
            // true from the defaults.
            var config = new ATTAudioDeviceConfig("Headset", "mic-1", "Mic", "spk-1", "Speaker", a_isReadonly: true, a_defaultValues: defaults);

            Assert.True(config.IsReadonly);
            Assert.Equal(0.5f, config.SpeakerVolume);
            Assert.Equal(true, config.EnableRingSignal);
        }
    }
}
