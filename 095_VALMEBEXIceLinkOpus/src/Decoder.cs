/*
 * Decodes Opus payloads to PCM and fills any gap the base reports in MissingDuration, first from
 * FEC data carried in the arriving packet and then with concealment. The native decoder is built
 * on the first frame, using the packet time from the remote SDP or else the frame's duration, and
 * is not rebuilt after that. Every decoded buffer is raised in its own frame, earliest audio
 * first, and all buffers are freed once every frame has been raised. When the local SDP is
 * written, the decoder advertises in-band FEC, and stereo when output has more than one channel.
 */
using System.Collections.Generic;

namespace VALMEBEX.IceLink.Opus
{
    /// <summary>
    /// The Opus decoder decodes encoded data and packet loss correction data back to PCM.
    /// </summary>
    /// <example>
    /// <code source="..\..\Audio\ExampleCode\ExampleCode.cs" region="Audio_Packet_Loss_Correction" lang="CS" />
    /// </example>
    public class Decoder : AudioDecoder
    {
        /// <summary>
        /// Built lazily by the first Decode call and released in DoDestroy; once built it is kept,
        /// so later packet-time changes do not reach it.
        /// </summary>
        private Native _Decoder = null;
        /// <summary>
        /// -1 means no packet time is known yet; the remote SDP sets it, and failing that the first
        /// frame's duration does.
        /// </summary>
        private double _PacketTime = -1f;

        /// <summary>
        /// Label.
        /// </summary>
        public override string Label => "Opus Decoder";

        /// <summary>
        /// Create a decoder.
        /// </summary>
        public Decoder() : this(new Format().Config)
        {
        }

        /// <summary>
        /// Create a decoder.
        /// </summary>
        /// <param name="config">Audio configuration.</param>
        public Decoder(AudioConfig config) : base(new Format(config), new Pcm.Format(config))
        {
            // The base's DisablePlc is set; gaps are filled in Decode from MissingDuration
            // instead.
            DisablePlc = true;
        }

        /// <summary>
        /// Create an Opus decoder and attach it to an audio output.
        /// </summary>
        public Decoder(IAudioOutput input) : this(input.Config)
        {
            AddInput(input);
        }

        /// <summary>
        /// Returns null only for a null payload; otherwise a list ordered by play time: concealed
        /// audio, then FEC-recovered audio, then the normal decode of this packet, which may be
        /// null.
        /// </summary>
        private List<AudioBuffer> Decode(AudioFrame frame, AudioBuffer encodedBuffer)
        {
            if (encodedBuffer == null)
            {
                return null;
            }
            if (_Decoder == null)
            {
                if (_PacketTime == -1d)
                {
                    // A frame with no positive duration falls back to 20 ms, the same default the
                    // SDP handling uses.
                    _PacketTime = ((frame.Duration <= 0) ? 20f : frame.Duration);
                }
                _Decoder = new Native(false, Config.ClockRate, Config.ChannelCount, _PacketTime);
            }
            List<AudioBuffer> buffers = new List<AudioBuffer>();
            // FEC data in the current packet describes audio before it, so it is tried only when
            // the base reports a gap. Example: a 60 ms gap with 20 ms recovered leaves 40 ms.
            if (base.MissingDuration > 0)
            {
                AudioBuffer audioBuffer = DecodeFec(encodedBuffer);
                if (audioBuffer != null)
                {
                    int recoveredMs = SoundUtility.CalculateDuration(audioBuffer.DataBuffer.Length, Config);
                    if (Log.IsVerboseEnabled)
                    {
                        Log.Verbose($"Opus decoder recovered {recoveredMs}ms of audio using forward error correction (FEC).");
                    }
                    base.MissingDuration -= recoveredMs;
                    buffers.Add(audioBuffer);
                }
            }
            while (base.MissingDuration > 0)
            {
                // Native concealment is tried first, with the base's GeneratePlc as fallback; each
                // pass subtracts what it produced, so at 20 ms per pass the 40 ms above takes two
                // passes.
                AudioBuffer concealedBuffer = DecodePlc() ?? GeneratePlc(base.MissingDuration);
                int concealedMs = SoundUtility.CalculateDuration(concealedBuffer.DataBuffer.Length, Config);
                if (Log.IsVerboseEnabled)
                {
                    Log.Verbose($"Opus decoder generated {concealedMs}ms of audio using packet loss concealment (PLC).");
                }
                base.MissingDuration -= concealedMs;
                // Inserting at index 0 puts concealed audio ahead of the FEC buffer, giving PLC,
                // PLC, FEC, normal for the example.
                buffers.Insert(0, concealedBuffer);
            }
            // The normal decode goes last; a null result stays in the list and DoProcessFrame
            // skips it.
            buffers.Add(DecodeNormal(encodedBuffer));
            return buffers;
        }

        private AudioBuffer DecodePlc()
        {
            // A null payload asks the native decoder to conceal rather than decode; the flag marks
            // the buffer for consumers.
            AudioBuffer audioBuffer = Decode(null, fec: false);
            if (audioBuffer != null)
            {
                audioBuffer.GeneratedByPlc = true;
            }
            return audioBuffer;
        }

        private AudioBuffer DecodeFec(AudioBuffer encodedFrame)
        {
            // The same payload as the normal decode, but with fec set the native decoder reads the
            // redundant data for the frame before it.
            AudioBuffer audioBuffer = Decode(encodedFrame, fec: true);
            if (audioBuffer != null)
            {
                audioBuffer.RecoveredByFec = true;
            }
            return audioBuffer;
        }

        private AudioBuffer DecodeNormal(AudioBuffer encodedFrame)
        {
            return Decode(encodedFrame, fec: false);
        }

        private AudioBuffer Decode(AudioBuffer encodedFrame, bool fec)
        {
            // A null from the native decoder means nothing was produced; otherwise the byte order
            // flag is copied from the output format.
            AudioBuffer audioBuffer = _Decoder.Decode(encodedFrame, base.OutputFormat, fec);
            if (audioBuffer == null)
            {
                return null;
            }
            audioBuffer.DataBuffer.LittleEndian = base.OutputFormat.LittleEndian;
            return audioBuffer;
        }

        /// <summary>
        /// Process a frame.
        /// </summary>
        protected override void DoProcessFrame(AudioFrame frame, AudioBuffer inputBuffer)
        {
            List<AudioBuffer> buffers = Decode(frame, inputBuffer);
            if (buffers == null)
            {
                return;
            }
            foreach (AudioBuffer item in buffers)
            {
                if (item == null)
                {
                    continue;
                }
                // With several buffers each gets a clone of the frame, so every raised frame
                // carries one buffer and its own duration; a single buffer reuses the incoming
                // frame.
                AudioFrame outputFrame = (buffers.Count != 1) ? frame.Clone() : frame;
                // Duration is recomputed from the PCM byte length, since concealed or recovered
                // audio can differ in length from the packet.
                outputFrame.Duration = SoundUtility.CalculateDuration(item.DataBuffer.Length, base.OutputConfig);
                outputFrame.AddBuffer(item);
                RaiseFrame(outputFrame);
            }
            // Buffers are freed only after every frame has been raised; null entries are skipped.
            foreach (AudioBuffer item in buffers)
            {
                item?.DataBuffer.Free();
            }
        }

        /// <summary>
        /// Destroy.
        /// </summary>
        protected override void DoDestroy()
        {
            if (_Decoder != null)
            {
                _Decoder.Destroy();
                // Nulling the field means a later Decode would build a fresh native decoder.
                _Decoder = null;
            }
        }

        /// <summary>
        /// Hook for processing an SDP media description.
        /// </summary>
        /// <param name="mediaDescription">Media description.</param>
        /// <param name="isOffer">True if offer, false if answer.</param>
        /// <param name="isLocalDescription">True if local description, false if remote description.</param>
        protected override Error DoProcessSdpMediaDescription(Sdp.MediaDescription mediaDescription, bool isOffer, bool isLocalDescription)
        {
            Error error = base.DoProcessSdpMediaDescription(mediaDescription, isOffer, isLocalDescription);
            if (error != null)
            {
                return error;
            }
            // For the local description, FEC reception is advertised on the payload type matching
            // the input format, and stereo only when output has more than one channel.
            if (isLocalDescription)
            {
                Sdp.Rtp.MapAttribute rtpMapAttribute = mediaDescription.GetRtpMapAttribute(InputFormat.Name, InputFormat.ClockRate, InputFormat.Parameters);
                if (rtpMapAttribute != null)
                {
                    mediaDescription.SetFormatParameterValue(rtpMapAttribute.PayloadType, "useinbandfec", "1");
                    if (OutputConfig.ChannelCount > 1)
                    {
                        mediaDescription.SetFormatParameterValue(rtpMapAttribute.PayloadType, "stereo", "1");
                    }
                }
            }
            else
            {
                // For the remote description, ptime sets the packet time used when the native
                // decoder is first built, defaulting to 20 ms when absent.
                int packetTime = 20;
                Sdp.PacketTimeAttribute packetTimeAttribute = mediaDescription.GetPacketTimeAttribute();
                if (packetTimeAttribute != null)
                {
                    packetTime = packetTimeAttribute.PacketTime;
                }
                _PacketTime = packetTime;
            }
            return null;
        }
    }
}
