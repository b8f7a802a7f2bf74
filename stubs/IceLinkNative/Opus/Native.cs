// Stand-in for the native libopus wrapper (native codec, not on this machine): no Opus bitstream is made.
// "Encoding" carries the PCM data through unchanged and decoding gives it back; a lost packet (no data) and
// forward error correction each give one packet time of silence. Settings out of the codec's ranges are
// refused with the codec's bad-argument code (-1).

namespace VALMEBEX.IceLink.Opus
{
    internal class Native
    {
        private readonly int _ClockRate;
        private readonly int _ChannelCount;
        private readonly double _PacketTime;

        public Native(bool encoder, int clockRate, int channelCount, double packetTime)
        {
            _ClockRate = clockRate;
            _ChannelCount = channelCount;
            _PacketTime = packetTime;
        }

        public int Bitrate { get; set; }

        public int SetEncoderConfig(NativeEncoderConfig config)
        {
            if (config.Complexity < 0 || config.Complexity > 10 || config.PacketLossPercent < 0 || config.PacketLossPercent > 100)
            {
                return -1;
            }
            return 0;
        }

        public AudioBuffer Encode(AudioBuffer buffer, AudioFormat outputFormat)
        {
            return new AudioBuffer(DataBuffer.Wrap(buffer.DataBuffer.ToArray()), outputFormat);
        }

        public AudioBuffer Decode(AudioBuffer encodedBuffer, AudioFormat outputFormat, bool fec)
        {
            if (encodedBuffer == null || fec)
            {
                var samples = (int)(_ClockRate * _PacketTime / 1000);
                return new AudioBuffer(DataBuffer.Allocate(samples * _ChannelCount * 2), outputFormat);
            }
            return new AudioBuffer(DataBuffer.Wrap(encodedBuffer.DataBuffer.ToArray()), outputFormat);
        }

        public void Destroy()
        {
        }
    }
}
