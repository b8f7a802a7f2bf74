// Stand-in for the IceLink core library (media engine, not served): media and control frames.
using System.Collections.Generic;

namespace VALMEBEX.IceLink
{
    /// <summary>
    /// A frame carries one buffer per pipeline stage; the last one added is the current.
    /// </summary>
    public abstract class MediaFrame<TBuffer>
        where TBuffer : class
    {
        protected List<TBuffer> _Buffers = new List<TBuffer>();

        public TBuffer[] Buffers
        {
            get { return _Buffers.ToArray(); }
        }

        public TBuffer LastBuffer
        {
            get { return _Buffers.Count == 0 ? null : _Buffers[_Buffers.Count - 1]; }
        }

        /// <summary>
        /// RTP timestamp, in units of the format's clock rate.
        /// </summary>
        public long Timestamp { get; set; }

        /// <summary>
        /// Capture or arrival time in ticks of the system clock.
        /// </summary>
        public long SystemTimestamp { get; set; }

        public int RtpSequenceNumber { get; set; }

        public long RtpTimestamp { get; set; }

        /// <summary>
        /// Whether the timestamp was synchronized with the other streams (RTCP sender reports).
        /// </summary>
        public bool Synchronized { get; set; }

        public void AddBuffer(TBuffer buffer)
        {
            _Buffers.Add(buffer);
        }
    }

    public class AudioFrame : MediaFrame<AudioBuffer>
    {
        public AudioFrame(double duration, AudioBuffer buffer)
        {
            Duration = duration;
            if (buffer != null)
            {
                AddBuffer(buffer);
            }
        }

        /// <summary>
        /// Duration in milliseconds.
        /// </summary>
        public double Duration { get; set; }

        public AudioBuffer Buffer
        {
            get { return LastBuffer; }
        }

        public AudioFrame Clone()
        {
            var frame = (AudioFrame)MemberwiseClone();
            frame._Buffers = new List<AudioBuffer>(_Buffers);
            return frame;
        }
    }

    public class VideoFrame : MediaFrame<VideoBuffer>
    {
        public VideoFrame(VideoBuffer buffer)
        {
            AddBuffer(buffer);
        }
    }

    /// <summary>
    /// Control frames travel against the media, from sinks towards sources (RTCP).
    /// </summary>
    public abstract class MediaControlFrame
    {
    }

    public class KeyFrameRequestControlFrame : MediaControlFrame
    {
    }

    public class ReportControlFrame : MediaControlFrame
    {
        public ReportControlFrame(params ReportBlock[] reportBlocks)
        {
            ReportBlocks = reportBlocks;
        }

        public ReportBlock[] ReportBlocks { get; private set; }
    }

    public class ReportBlock
    {
        public long SynchronizationSource { get; set; }

        /// <summary>
        /// Share of the packets lost since the last report, 0 to 1 (RTCP fraction lost / 256).
        /// </summary>
        public double PercentLost { get; set; }
    }
}
