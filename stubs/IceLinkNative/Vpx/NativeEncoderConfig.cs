// Stand-in for the native libvpx wrapper's encoder settings (native codec, not on this machine): the values
// handed to the codec. All start at 0 but the quantizer range, which starts as the codec's full range 0..63.
namespace VALMEBEX.IceLink.Vpx
{
    internal class NativeEncoderConfig
    {
        public int BitDepth;
        public int InputBitDepth;
        public int LagInFrames;
        public int Threads;
        public int DropFrameThreshold;
        public int ResizeAllowed;
        public int ScaledWidth;
        public int ScaledHeight;
        public int ResizeUpThreshold;
        public int ResizeDownThreshold;
        public int MinQuantizer;
        public int MaxQuantizer = 63;
        public int UndershootPercentage;
        public int OvershootPercentage;
        public int Profile;
        public int ErrorResilient;
        public int TimebaseNumerator;
        public int TimebaseDenominator;
        public int Usage;
        public int EndUsage;
        public int BufferSize;
        public int BufferInitialSize;
        public int BufferOptimalSize;
        public int Cpu;
        public int KeyframeMode;
        public int KeyframeMinDistance;
        public int KeyframeMaxDistance;
        public int SpatialLayers;
        public int[] SpatialEnableAutoAltRef;
        public int[] SpatialTargetBitrate;
        public int TemporalLayers;
        public int TemporalLayerMode;
        public int TemporalPeriodicity;
        public int[] TemporalTargetBitrate;
        public int[] TemporalRateDecimator;
        public int[] TemporalPattern;
        public int[] LayerTargetBitrate;

        public NativeEncoderConfig DeepCopy()
        {
            var copy = (NativeEncoderConfig)MemberwiseClone();
            copy.SpatialEnableAutoAltRef = (int[])SpatialEnableAutoAltRef?.Clone();
            copy.SpatialTargetBitrate = (int[])SpatialTargetBitrate?.Clone();
            copy.TemporalTargetBitrate = (int[])TemporalTargetBitrate?.Clone();
            copy.TemporalRateDecimator = (int[])TemporalRateDecimator?.Clone();
            copy.TemporalPattern = (int[])TemporalPattern?.Clone();
            copy.LayerTargetBitrate = (int[])LayerTargetBitrate?.Clone();
            return copy;
        }
    }
}
