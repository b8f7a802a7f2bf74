// Stand-in for the native libopus wrapper's encoder settings (native codec, not on this machine): the values
// handed to the codec, in its own codes; the start values are the codec's defaults.
namespace VALMEBEX.IceLink.Opus
{
    internal class NativeEncoderConfig
    {
        public int Application = 2048;
        public int ForceChannels = -1000;
        public int MaxBandwidth = 1105;
        public int Bandwidth = -1000;
        public int Dtx;
        public int Complexity = 10;
        public int ForwardErrorCorrection;
        public int PacketLossPercent;
        public int IsVbr = 1;
        public int UseConstrainedVBR = 1;
        public int Signal = -1000;
        public int ExpertFrameDuration = 5000;
        public int IsPredictionDisabled;

        public NativeEncoderConfig DeepCopy()
        {
            return (NativeEncoderConfig)MemberwiseClone();
        }
    }
}
