// Stand-in for the IceLink core library (media engine, not served): audio and video formats.
using System;

namespace VALMEBEX.IceLink
{
    public class AudioConfig
    {
        public AudioConfig(int clockRate, int channelCount)
        {
            ClockRate = clockRate;
            ChannelCount = channelCount;
        }

        public int ClockRate { get; private set; }

        public int ChannelCount { get; private set; }
    }

    public class AudioFormat
    {
        public const string OpusName = "opus";
        public const string PcmuName = "PCMU";
        public const string PcmaName = "PCMA";
        public const string PcmName = "PCM";

        public AudioFormat(string name, AudioConfig config)
        {
            Name = name;
            Config = config;
        }

        public string Name { get; private set; }

        public AudioConfig Config { get; private set; }

        public int ClockRate
        {
            get { return Config.ClockRate; }
        }

        public int ChannelCount
        {
            get { return Config.ChannelCount; }
        }

        /// <summary>
        /// The encoding parameters of the SDP rtpmap line (e.g. "2" for two channels), or null.
        /// </summary>
        public string Parameters { get; protected set; }

        public bool LittleEndian { get; protected set; }
    }

    public class VideoFormat
    {
        public const string I420Name = "I420";
        public const string RgbName = "RGB";
        public const string BgrName = "BGR";
        public const string RgbaName = "RGBA";
        public const string BgraName = "BGRA";
        public const string ArgbName = "ARGB";
        public const string AbgrName = "ABGR";
        public const string Vp8Name = "VP8";
        public const string Vp9Name = "VP9";

        public static VideoFormat I420
        {
            get { return new VideoFormat(I420Name); }
        }

        public static VideoFormat Vp8
        {
            get { return new VideoFormat(Vp8Name); }
        }

        public static VideoFormat Bgr
        {
            get { return new VideoFormat(BgrName); }
        }

        public VideoFormat(string name)
        {
            Name = name;
            // RTP clock of every video format
            ClockRate = 90000;
        }

        public string Name { get; private set; }

        public int ClockRate { get; private set; }

        public bool IsI420
        {
            get { return Is(I420Name); }
        }

        public bool IsRgb
        {
            get { return Is(RgbName); }
        }

        public bool IsBgr
        {
            get { return Is(BgrName); }
        }

        public bool IsBgra
        {
            get { return Is(BgraName); }
        }

        /// <summary>
        /// Three bytes a pixel: RGB or BGR.
        /// </summary>
        public bool IsRgbType
        {
            get { return IsRgb || IsBgr; }
        }

        /// <summary>
        /// Four bytes a pixel: RGBA, BGRA, ARGB or ABGR.
        /// </summary>
        public bool IsRgbaType
        {
            get { return Is(RgbaName) || IsBgra || Is(ArgbName) || Is(AbgrName); }
        }

        public bool IsEquivalent(VideoFormat format)
        {
            return format != null && Is(format.Name) && ClockRate == format.ClockRate;
        }

        private bool Is(string name)
        {
            return string.Equals(Name, name, StringComparison.OrdinalIgnoreCase);
        }
    }
}

namespace VALMEBEX.IceLink.Pcm
{
    public class Format : AudioFormat
    {
        public Format(AudioConfig config)
            : base(PcmName, config)
        {
            LittleEndian = true;
        }
    }
}

namespace VALMEBEX.IceLink.Opus
{
    public class Format : AudioFormat
    {
        public static AudioConfig DefaultConfig
        {
            get { return new AudioConfig(48000, 2); }
        }

        public Format()
            : this(DefaultConfig)
        {
        }

        public Format(AudioConfig config)
            : base("opus", config)
        {
            // RFC 7587: always signalled as opus/48000/2
            Parameters = "2";
        }
    }
}

namespace VALMEBEX.IceLink.Vp8
{
    public class Format : VideoFormat
    {
        public Format()
            : base(Vp8Name)
        {
        }
    }

    public static class Utility
    {
        /// <summary>
        /// Bit 0 of the VP8 frame tag is 0 on a key frame.
        /// </summary>
        public static bool IsKeyFrame(DataBuffer buffer)
        {
            return buffer != null && buffer.Length > 0 && (buffer.Data[buffer.Index] & 0x01) == 0;
        }
    }
}

namespace VALMEBEX.IceLink.Vp9
{
    public class Format : VideoFormat
    {
        public Format()
            : base(Vp9Name)
        {
        }
    }

    public static class Utility
    {
        /// <summary>
        /// Reads the first byte of the VP9 uncompressed header: frame marker (2 bits), profile (2 bits, plus a
        /// reserved bit in profile 3), show_existing_frame, then frame_type, which is 0 on a key frame.
        /// </summary>
        public static bool IsKeyFrame(DataBuffer buffer)
        {
            if (buffer == null || buffer.Length == 0)
            {
                return false;
            }
            int b = buffer.Data[buffer.Index];
            if ((b >> 6) != 2)
            {
                return false;
            }
            int profile = ((b >> 5) & 1) | (((b >> 4) & 1) << 1);
            int showExistingFrameBit = profile == 3 ? 2 : 3;
            if (((b >> showExistingFrameBit) & 1) == 1)
            {
                return false;
            }
            return ((b >> (showExistingFrameBit - 1)) & 1) == 0;
        }
    }
}
