/*
 * Builds the local audio and video pipeline for a softphone call by overriding the factory methods
 * of RtcLocalMedia. Create closes the class over the video model's view type, or over object when
 * video is off. The Create* overrides choose the capture sources, enable only the configured audio
 * codecs plus VP8, and attach a Matroska dump recorder to each encoder when a dump folder is set.
 * The IFMLocalMedia members track a usage count and the owning call, and control mute and the
 * audio source. Destroy tears down each owned part in its own step.
 */
using VALMEBEX.IceLink;
using VALMEBEX.IceLink.AForge;
using VALMEBEX.IceLink.Dmo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    public partial class FMLocalMedia<TView> : RtcLocalMedia<TView>, IFMLocalMedia
    {
        private readonly SoftphoneIceLink Root;
        protected readonly CALBEREL.Atlas.Log.IATLog Log;
        private FMCall Call;
        private readonly FMAecContext m_aceContext;
        private readonly String m_streamDumpFolder;
        private readonly ATTSoftphoneClientVideoModel m_videoModel;
        private VideoConfig m_cameraConfig;
        private FMAudioSource m_audioSource;
        /// <summary>
        /// Counts calls to CreateAudioSource; only the first call builds a source.
        /// </summary>
        private int m_audioSourceCount;
        private int m_usageCount;
        /// <summary>
        /// Dump recorders created by CreateAudioRecorderEx and CreateVideoRecorderEx; Destroy
        /// closes the ones that were opened.
        /// </summary>
        private readonly List<AudioRecorder> m_recordersAudioEx;
        private readonly List<VideoRecorder> m_recordersVideoEx;
        private readonly List<AudioSink> m_recordersAudio;

        /// <summary>
        /// With video enabled, reflection builds the generic type for the model's view type and
        /// passes every argument to its constructor. Otherwise the video model is dropped and
        /// object is used as the view type.
        /// </summary>
        public static LocalMedia Create( SoftphoneIceLink a_root, FMCall a_call, FMAecContext a_aec = null, ATTSoftphoneClientVideoModel a_videoModel = null, String a_streamDumpFolder = null)
        {
            if (a_root == null)
                throw new ArgumentNullException(nameof(a_root));

            if (a_videoModel?.IsEnabled == true)
                return Activator.CreateInstance(typeof(FMLocalMedia<>).MakeGenericType(FMExtensions.GetViewType(a_videoModel)), a_root, a_call, a_aec, a_videoModel, a_streamDumpFolder) as LocalMedia;

            return new FMLocalMedia<object>(a_root, a_call, a_aec, null, a_streamDumpFolder);
        }

        /// <summary>
        /// A null call only reports the current count. A call becomes the owner only if it is not
        /// disconnected and there is no owner or the current owner has disconnected, so a live
        /// owner is never replaced. Any non-null call increments the count.
        /// </summary>
        int IFMLocalMedia.AddUsage( FMCall a_call)
        {
            if (a_call == null)
                return m_usageCount;

            if (a_call.State != ATTSoftphoneCallBase.CallState.Disconnected
                && (Call == null || Call.State == ATTSoftphoneCallBase.CallState.Disconnected))
                Call = a_call;
            
            return Interlocked.Increment(ref m_usageCount);
        }
        int IFMLocalMedia.RemoveUsage() => Interlocked.Decrement(ref m_usageCount);

        int IFMLocalMedia.UsageCount => m_usageCount;
        String IFMLocalMedia.StreamDumpFolder => m_streamDumpFolder;


        FMAudioSource IFMLocalMedia.GetAudioSource() => m_audioSource;

        FMAecContext IFMLocalMedia.GetAecContext() => m_aceContext;

        /// <summary>
        /// An explicit value is applied as given. With null, the mute state comes from the
        /// connection's audio feature state. Unknown means unmuted. With ALLOW set, the call is
        /// muted when ON is set. With ALLOW clear, it is muted when ON is clear. For example, ALLOW
        /// without ON gives unmuted, and neither flag gives muted. Any exception returns false.
        /// </summary>
        bool IFMLocalMedia.SetMute(bool? a_mute )
        {
            try
            {
                if (!a_mute.HasValue)
                {
                    a_mute = false;
                    var audioSate = Root.Connection.GetFeatureState(CALBEREL.Atlas.Telephony.enumFeatures.FEATURE_AUDIO);
                    if (audioSate != CALBEREL.Atlas.Telephony.enumFeatureStates.FEATURESTATE_UNKNOWN)
                    {
                        if ((audioSate & CALBEREL.Atlas.Telephony.enumFeatureStates.FEATURESTATE_ALLOW) != 0)
                        {
                            if ((audioSate & CALBEREL.Atlas.Telephony.enumFeatureStates.FEATURESTATE_ON) != 0)
                                a_mute = true;
                        }
                        else
                        {
                            if ((audioSate & CALBEREL.Atlas.Telephony.enumFeatureStates.FEATURESTATE_ON) == 0)
                                a_mute = true;
                        }
                    }
                }

                AudioMuted = a_mute.Value;
                return true;
            }
            catch
            {
            }

            return false;
        }

        object IFMLocalMedia.View => View;

        ATTSoftphoneClientVideoModel IFMLocalMedia.VideoModel => m_videoModel;
        
        /// <summary>
        /// Reads false and ignores writes until CreateAudioSource has built the wrapper.
        /// </summary>
        bool IFMLocalMedia.IsSourceEnabled
        {
            get => m_audioSource?.IsEnabled == true;
            set { if (m_audioSource != null) m_audioSource.IsEnabled = value; }
        }


        /// <summary>
        /// The Interlocked counter lets only the first call create a source; every later call
        /// returns null.
        /// </summary>
        protected override AudioSource CreateAudioSource( AudioConfig config)
        {
            if (Interlocked.Increment(ref m_audioSourceCount) > 1)// more then once
                return null;

            AudioSource ret = null;

            // DMO voice capture needs platform support, plus either the DMO-with-AEC flag while
            // AEC is on or the DMO-without-AEC flag.
            var useDmo = VoiceCaptureSource.IsSupported()
                && ( ((ConfigInternal.FMAudioFlags & FMAudioFlags.useDmoWithAEC) != 0 && !AecDisabled) // when AEC enabled use DMO AEC
                || (ConfigInternal.FMAudioFlags & FMAudioFlags.useDmoWithoutAEC) != 0 // and when AEC disabled use DMO without AEC
                );

            var useDmoAec = AecDisabled;
            if (ConfigInternal.DisableHardwareDevices || !useDmo)
            {
                // With AEC on, the native source is forced to 16 kHz mono whatever config was
                // requested.
                if (AecDisabled == false)
                    config = new AudioConfig(16000, 1);

                ret = new NASource(Root, config);
            }
            else
            {
                // Traced through the constructor argument: AEC on gives true. AEC off with
                // dmoEnableAEC set gives true. AEC off with that flag clear gives false.
                if (useDmoAec)
                    useDmoAec = (ConfigInternal.FMAudioFlags & FMAudioFlags.dmoEnableAEC) == 0;

                ret = new DmoVoiceCaptureSource(!useDmoAec) // cause inverted sematicts
                {
                    AutomaticGainControl = (ConfigInternal.FMAudioFlags & FMAudioFlags.enableAGC) != 0,
                    NoiseSuppression = (ConfigInternal.FMAudioFlags & FMAudioFlags.enableNS) != 0,
                    NoiseFill = (ConfigInternal.FMAudioFlags & FMAudioFlags.enableNF) != 0
                };
            }

            // Kept so GetAudioSource and IsSourceEnabled can reach the wrapped source.
            m_audioSource = FMAudioSource.Construct(Root, ret);

            Log.TRACE(() => $"Created {ret.Label}, {nameof(AecDisabled)}={useDmoAec}, config={config}");
            return ret;
        }

        /// <summary>
        /// Each step has its own try, so one failure does not stop the rest. The inner try per
        /// recorder keeps one failing Close from skipping the other recorders. A recorder that was
        /// never opened is left alone.
        /// </summary>
        public override void Destroy()
        {
            try
            {
                base.Destroy();
            }
            catch
            {}

            try 
            {
                m_videoModel?.Close();
            }
            catch
            {}

            try
            {
                m_recordersAudioEx.ForEach(recorder => { try { if (recorder.Opened) recorder.Close(); } catch { } });
            }
            catch
            { }

            try
            {
                m_recordersVideoEx.ForEach(recorder => { try { if (recorder.Opened) recorder.Close(); } catch { } });
            }
            catch
            { }

            try 
            {
                m_aceContext?.Destroy(); 
            }
            catch
            {}
        }

        /// <summary>
        /// Does nothing without a dump folder. The file name uses the call id, prefixed TEST_ for
        /// test calls, or a fresh GUID when no call is known, followed by the format name. The
        /// recorder is listed even without an encoder. It opens only on the first encoded frame, so
        /// a file exists only if frames arrive. Write errors are swallowed so the encoder keeps
        /// running.
        /// </summary>
        protected void CreateAudioRecorderEx( AudioFormat a_inputFormat, AudioEncoder a_encoder)
        {
            if (string.IsNullOrWhiteSpace(m_streamDumpFolder))
                return;

            var file = Call == null
                ? $"XPhoneAudioCall_{ATGuid.NewGuid()}_{a_inputFormat.Name}_local.mka"
                : $"{(Call.IsTestCall ? "TEST_" : null)}XPhoneAudioCall_{Call.Id}_{a_inputFormat.Name}_local.mka";
            var dumpFile = System.IO.Path.Combine(m_streamDumpFolder, file);

            var recorder = new VALMEBEX.IceLink.Matroska.AudioRecorder(dumpFile, a_inputFormat);
            m_recordersAudioEx.Add(recorder);
            if (a_encoder != null)
            {
                a_encoder.OnRaiseFrame += frame =>
                {
                    try
                    {
                        if (!recorder.Opened)
                            recorder.Open();
                        recorder.Write(frame.LastBuffer, frame.Timestamp);
                    }
                    catch { }
                };
            }
        }

        /// <summary>
        /// Video counterpart of CreateAudioRecorderEx, writing .mkv files from the encoder's frames
        /// and opening the recorder lazily in the same way.
        /// </summary>
        protected void CreateVideoRecorderEx(VideoFormat a_inputFormat, VideoEncoder a_encoder)
        {
            if (string.IsNullOrWhiteSpace(m_streamDumpFolder))
                return;

            var file = Call == null
                ? $"XPhoneVideoCall_{ATGuid.NewGuid()}_{a_inputFormat.Name}_local.mkv"
                : $"{(Call.IsTestCall ? "TEST_" : null)}XPhoneVideoCall_{Call.Id}_{a_inputFormat.Name}_local.mkv";
            var dumpFile = System.IO.Path.Combine(m_streamDumpFolder, file);

            var recorder = new VALMEBEX.IceLink.Matroska.VideoRecorder(dumpFile, a_inputFormat);
            m_recordersVideoEx.Add(recorder);
            if (a_encoder != null)
            {
                a_encoder.OnRaiseFrame += frame =>
                {
                    try
                    {
                        if (!recorder.Opened)
                            recorder.Open();
                        recorder.Write(frame.LastBuffer, frame.Timestamp);
                    }
                    catch { }
                };
            }
        }

        /// <summary>
        /// Opus is gated by the root's flag, and PCMA and PCMU by ConfigInternal. A disabled codec
        /// returns null.
        /// </summary>
        protected override AudioEncoder CreateOpusEncoder(AudioConfig config)
        {
            if (Root.EnableOpusCodec)
            {
                var encoder = new MyOpusEncoder(config);
                CreateAudioRecorderEx( new AudioFormat(AudioFormat.OpusName, config), encoder);
                return encoder;
            }

            return null;
        }

        protected override AudioEncoder CreatePcmaEncoder(AudioConfig config)
        {
            if (!ConfigInternal.EnablePcmaCodec)
                return null;

            var encoder = base.CreatePcmaEncoder(config);
            CreateAudioRecorderEx( new AudioFormat(AudioFormat.PcmaName, config), encoder);
            return encoder;
        }

        protected override AudioEncoder CreatePcmuEncoder(AudioConfig config)
        {
            if (!ConfigInternal.EnablePcmuCodec)
                return null;

            var encoder = base.CreatePcmuEncoder(config);
            CreateAudioRecorderEx(new AudioFormat(AudioFormat.PcmuName, config), encoder);
            return encoder;
        }

        /// <summary>
        /// Tries the video model's screen source first, then a camera when DirectShow lists at
        /// least one video input device; the camera is also stored on Root. Failing both, a VP8
        /// null source is used, so a source object is always returned.
        /// </summary>
        protected override VideoSource CreateVideoSource()
        {
            var ret = m_videoModel.CreateScreenVideoSource(m_cameraConfig);
            if (ret == null && 0 < new AForge.Video.DirectShow.FilterInfoCollection(AForge.Video.DirectShow.FilterCategory.VideoInputDevice).Count)
            {
                ret = new CameraSource(m_cameraConfig);
                Root.m_webcamSource = (CameraSource)ret;
            }
            if (ret == null)
            {
                ret = new NullVideoSource(VideoFormat.Vp8, m_cameraConfig);
            }
            return ret;
        }

        protected override VideoSink CreateVideoRecorder(VideoFormat inputFormat)
        {
            return null; 
        }

        private void SetAudioRecording(bool a_enable = true)
        {
            m_recordersAudio.ForEach(x => x.Deactivated = !a_enable);
        }

        protected override AudioSink CreateAudioRecorder(AudioFormat inputFormat)
        {
            return null;
        }

        protected override ViewSink<TView> CreateViewSink()
        {
            return (ViewSink<TView>)m_videoModel.CreateLocalViewSink();
        }

        protected override VideoPipe CreateImageConverter(VideoFormat outputFormat)
        {
            return new VALMEBEX.IceLink.Yuv.ImageConverter(outputFormat);
        }

        /// <summary>
        /// Of the video encoder factories here, only VP8 returns an encoder.
        /// </summary>
        protected override VideoEncoder CreateH264Encoder()
        {
            return null;
        }

        protected override VideoEncoder CreateVp8Encoder()
        {
            var encoder = new VALMEBEX.IceLink.Vp8.Encoder();
            CreateVideoRecorderEx(new VideoFormat(VideoFormat.Vp8Name), encoder);
            return encoder;
        }

        protected override VideoEncoder CreateVp9Encoder()
        {
            return null;
        }

        /// <summary>
        /// Opus encoder that applies the configured forward error correction settings once, on a
        /// control-frame batch that arrives after the first audio frame.
        /// </summary>
        private class MyOpusEncoder : VALMEBEX.IceLink.Opus.Encoder
        {
            /// <summary>
            /// Set once the settings match or have been applied; this stops further attempts.
            /// </summary>
            bool m_saved;
            bool m_initialized;

            public MyOpusEncoder(AudioConfig config)
                : base(config)
            { }

            protected override void DoProcessFrame(AudioFrame frame, AudioBuffer inputBuffer)
            {
                base.DoProcessFrame(frame, inputBuffer);

                m_initialized = true;
            }

            protected override void DoProcessControlFrames(MediaControlFrame[] controlFrames)
            {
                base.DoProcessControlFrames(controlFrames);

                // Retried on every control-frame batch until m_saved is set.
                InitEncoderFEC();
            }

            private void InitEncoderFEC()
            {
                int minLoss = ConfigInternal.OpusFECMinPacketLoss;
                if (minLoss < 0)
                {
                    // I didn’t touch defaults
                    return;
                }

                // Codec settings are changed only after a frame has been processed, and only until
                // they are saved.
                if (!m_initialized || m_saved)
                {
                    return;
                }

                bool changed = false;
                VALMEBEX.IceLink.Opus.EncoderConfig cfg = CodecConfig;
                // FEC is on exactly when the minimum loss is positive; a value of 0 turns it off.
                if (cfg.ForwardErrorCorrection != (minLoss > 0))
                {
                    // Improve Opus codec FEC / lost packets handling
                    cfg.ForwardErrorCorrection = (minLoss > 0);
                    changed = true;
                }

                // The loss estimate is only raised. With a minimum of 10, a current value of 5
                // becomes 10, and 20 stays 20.
                if (minLoss > 0 && cfg.PacketLossPercent < minLoss)
                {
                    cfg.PacketLossPercent = minLoss;
                    changed = true;
                }

                if (changed)
                {
                    // Only a return of 0 counts as applied. Any other result leaves m_saved false,
                    // so the next batch tries again.
                    if (SetCodecConfig(cfg) == 0)
                    {
                        // The lib has its logic now
                        StaticOutputBitrate = true;
                        DisableFec = true;

                        m_saved = true;
                    }
                }
                else
                {
                    m_saved = true;
                }
            }
        }
    }
}
