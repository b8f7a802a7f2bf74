/*
 * Builds the receive side of a call's media on top of RtcRemoteMedia and supplies it with audio
 * sinks, decoders, a view sink and optional Matroska recorders. Create picks the generic view type
 * at runtime: it uses the video model's view type when video is enabled and object otherwise.
 * Every NASink created is kept, so the call can read the sinks and so Destroy can detach their
 * handlers. Recorders exist only when a dump folder is given and start deactivated until
 * SetVideoRecording or SetAudioRecording switches them on. Codec availability depends on the
 * root's Opus flag and the ConfigInternal PCMA and PCMU flags, and VP8 is the one video decoder
 * created.
 */
using CALBEREL.Atlas;
using VALMEBEX.IceLink;
using System;
using System.Collections.Generic;
using System.IO;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    public class FMRemoteMedia<TView> : RtcRemoteMedia<TView>, IFMRemoteMedia
    {
        readonly SoftphoneIceLink Root;
        readonly FMCall Call;
        readonly string m_streamDumpFolder;
        readonly ATTSoftphoneClientVideoModel m_videoModel;

        /// <summary>
        /// Holds every NASink made by CreateAudioSink; it is exposed as AudioSinks and walked by
        /// Destroy.
        /// </summary>
        readonly List<NASink> m_sinks = new List<NASink>();
        /// <summary>
        /// Holds every recorder created, so SetVideoRecording can toggle them all together; the
        /// audio list below serves SetAudioRecording the same way.
        /// </summary>
        readonly List<VideoSink> m_recordersVideo = new List<VideoSink>();
        readonly List<AudioSink> m_recordersAudio = new List<AudioSink>();

        /// <summary>
        /// Audio always, video only with an enabled video model; the pipes are built at once.
        /// </summary>
        public FMRemoteMedia(SoftphoneIceLink a_root, FMCall a_call, FMAecContext a_aec = null, ATTSoftphoneClientVideoModel a_videoModel = null, string a_streamDumpFolder = null)
            : base(false, a_videoModel?.IsEnabled != true, a_aec)
        {
            // Root is required, since NASink and the Opus decision read it; Call may be null, and
            // the recorder file names handle that case.
            Root = a_root ?? throw new ArgumentNullException(nameof(a_root));
            Call = a_call;
            m_videoModel = a_videoModel;
            m_streamDumpFolder = a_streamDumpFolder;
            // Initialize runs only after every field is assigned, so any override it reaches sees
            // Root, Call, the video model and the dump folder already set.
            Initialize();
        }
        public override void Destroy()
        {
            base.Destroy();
            // Clearing the handlers after teardown stops a late silence change from calling back
            // into the call.
            m_sinks.ForEach(s => s.SilenceChanged = null);
        }

        public static RemoteMedia Create(SoftphoneIceLink a_root, FMCall a_call, FMAecContext a_aec = null, ATTSoftphoneClientVideoModel a_videoModel = null, string a_streamDumpFolder = null)
        {
            if (a_root is null) {
                throw new ArgumentNullException(nameof(a_root));
            }

            if (a_videoModel?.IsEnabled == true) {
                // Reflection is needed because TView is only known from the video model at
                // runtime; the argument array must match the constructor's parameter order
                // exactly.
                var remoteMedia = Activator.CreateInstance(typeof(FMRemoteMedia<>).MakeGenericType(FMExtensions.GetViewType(a_videoModel)), new object[] { a_root, a_call, a_aec, a_videoModel, a_streamDumpFolder });
                return remoteMedia as RemoteMedia;
            }

            // Without enabled video there is no view, so object fills the TView slot.
            return new FMRemoteMedia<object>(a_root: a_root, a_call: a_call, a_aec: a_aec, a_streamDumpFolder: a_streamDumpFolder);
        }

        IReadOnlyList<NASink> IFMRemoteMedia.AudioSinks => m_sinks;

        /// <summary>
        /// The cast yields null when the active sink is not an NASink.
        /// </summary>
        NASink IFMRemoteMedia.GetActiveAudioSink() => ActiveAudioSink as NASink;

        object IFMRemoteMedia.View => View;
        ATTSoftphoneClientVideoModel IFMRemoteMedia.VideoModel => m_videoModel;

        protected override AudioSink CreateAudioSink(AudioConfig config)
        {
            var ret = new NASink(Root, config, true);
            m_sinks.Add(ret);
            // The handler removes itself before acting, so each sink triggers
            // SetRemoteMediaPayload at most once, on its first silence change.
            ret.SilenceChanged = (silence) => {
                ret.SilenceChanged = null;
                Call.SetRemoteMediaPayload();
            };
            return ret;
        }

        protected override AudioDecoder CreateOpusDecoder(AudioConfig config)
        {
            if (Root.EnableOpusCodec) {
                return new VALMEBEX.IceLink.Opus.Decoder(config);
            }
            else {
                return null;
            }
        }

        protected override VALMEBEX.IceLink.AudioDecoder CreatePcmaDecoder(AudioConfig config)
        {
            if (!ConfigInternal.EnablePcmaCodec) {
                return null;
            }

            return base.CreatePcmaDecoder(config);
        }

        protected override VALMEBEX.IceLink.AudioDecoder CreatePcmuDecoder(AudioConfig config)
        {
            if (!ConfigInternal.EnablePcmuCodec) {
                return null;
            }

            return base.CreatePcmuDecoder(config);
        }

        private void SetVideoRecording(bool a_enable = true)
        {
            // Recording counts as on only when at least one recorder exists, so enabling with an
            // empty list leaves IsRecordingVideo false.
            IsRecordingVideo = m_recordersVideo.Count > 0 && a_enable;
            m_recordersVideo.ForEach(x => x.Deactivated = !a_enable);
        }

        protected override VideoSink CreateVideoRecorder(VideoFormat inputFormat)
        {
            if (string.IsNullOrWhiteSpace(m_streamDumpFolder)) {
                return null;
            }

            string file;
            // With no call, a fresh Guid keeps file names unique; with a test call whose Id is 42
            // and a format named VP8, the name is TEST_XPhoneVideoCall_42_VP8_remote.mkv, because
            // a null in interpolation prints nothing.
            if (Call is null) {
                file = $"XPhoneVideoCall_{ATGuid.NewGuid()}_{inputFormat.Name}_remote.mkv";
            }
            else {
                file = $"{(Call.IsTestCall ? "TEST_" : null)}XPhoneVideoCall_{Call.Id}_{inputFormat.Name}_remote.mkv";
            }
            // The sink starts deactivated, so nothing is written until SetVideoRecording(true).
            var ret = new VALMEBEX.IceLink.Matroska.VideoSink(Path.Combine(m_streamDumpFolder, file), inputFormat) {
                Deactivated = true,
            };

            m_recordersVideo.Add(ret);
            return ret;
        }

        private void SetAudioRecording(bool a_enable = true)
        {
            IsRecordingAudio = m_recordersAudio.Count > 0 && a_enable;
            m_recordersAudio.ForEach(x => x.Deactivated = !a_enable);
        }

        protected override AudioSink CreateAudioRecorder(AudioFormat inputFormat)
        {
            if (string.IsNullOrWhiteSpace(m_streamDumpFolder)) {
                return null;
            }

            string file;
            if (Call is null) {
                file = $"XPhoneAudioCall_{ATGuid.NewGuid()}_{inputFormat.Name}_remote.mka";
            }
            else {
                file = $"{(Call.IsTestCall ? "TEST_" : null)}XPhoneAudioCall_{Call.Id}_{inputFormat.Name}_remote.mka";
            }
            var ret = new VALMEBEX.IceLink.Matroska.AudioSink(Path.Combine(m_streamDumpFolder, file), inputFormat) {
                Deactivated = true,
            };

            m_recordersAudio.Add(ret);
            return ret;
        }

        protected override ViewSink<TView> CreateViewSink()
        {
            // The explicit cast throws if the created sink's view type differs from TView.
            return (ViewSink<TView>)FMExtensions.CreateRemoteViewSink(m_videoModel);
        }

        protected override VideoPipe CreateImageConverter(VideoFormat outputFormat)
        {
            return new VALMEBEX.IceLink.Yuv.ImageConverter(outputFormat);
        }

        protected override VideoDecoder CreateH264Decoder()
        {
            // H264 and VP9 get no decoder here; VP8 is the only video decoder created.
            return null;
        }

        protected override VideoDecoder CreateVp8Decoder()
        {
            return new VALMEBEX.IceLink.Vp8.Decoder();
        }

        protected override VideoDecoder CreateVp9Decoder()
        {
            return null;
        }
        /// <summary>
        /// A VP8 decoder that counts processed frames and samples NeedsKeyFrame both before and
        /// after each base decode.
        /// </summary>
        class MyVp8DEcoder : VALMEBEX.IceLink.Vp8.Decoder
        {
            long m_frameCount;

            protected override void DoProcessFrame(VideoFrame frame, VideoBuffer inputBuffer)
            {
                m_frameCount++;
                var needsKeyFrame = NeedsKeyFrame;
                base.DoProcessFrame(frame, inputBuffer);
                if (needsKeyFrame) {
                    var val = NeedsKeyFrame;
                }
            }
           
        }
    }
}
