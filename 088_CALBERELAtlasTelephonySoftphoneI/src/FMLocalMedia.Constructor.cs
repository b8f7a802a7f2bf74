using System;
using System.Collections.Generic;
using VALMEBEX.IceLink;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    public partial class FMLocalMedia<TView>
    {
        /// <summary>
        /// Audio always, video only with an enabled video model (a VGA camera at 30 frames per
        /// second); the pipes are built at once.
        /// </summary>
        public FMLocalMedia(SoftphoneIceLink a_root, FMCall a_call, FMAecContext a_aec, ATTSoftphoneClientVideoModel a_videoModel, String a_streamDumpFolder)
            : base(false, a_videoModel?.IsEnabled != true, a_aec)
        {
            Root = a_root ?? throw new ArgumentNullException(nameof(a_root));
            Log = a_root.Log;
            Call = a_call;
            m_aceContext = a_aec;
            m_videoModel = a_videoModel;
            m_streamDumpFolder = a_streamDumpFolder;
            m_recordersAudioEx = new List<AudioRecorder>();
            m_recordersVideoEx = new List<VideoRecorder>();
            m_recordersAudio = new List<AudioSink>();
            if (a_videoModel != null)
                m_cameraConfig = new VideoConfig(640, 480, 30);
            Initialize();
        }
    }
}
