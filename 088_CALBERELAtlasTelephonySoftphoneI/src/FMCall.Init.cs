/*
 * Builds a call's media and IceLink connection. It gets local media from the root and creates
 * remote media from it. Both go into an audio stream and an optional video stream, which are
 * handed to a connection whose events go to the call's handlers. The connection is stored last,
 * and the RTP trace window is measured from the end of this setup.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using VALMEBEX.IceLink;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
  public partial class FMCall
  {
    /// <summary>
    /// Takes the shared local media (started with a_startLocalMedia, waited for unless the
    /// microphone may come later) and builds the remote media, the streams and the connection
    /// with the call's ICE servers. Video is added only when the remote side has video.
    /// </summary>
    private async Task InitAsync(bool a_startLocalMedia, bool a_remoteVideo)
    {
      // Either flag alone makes startAsync true; with neither set it is false.
      var startAsync = (ConfigInternal.FMAudioFlags & (FMAudioFlags.AsyncMicReady | FMAudioFlags.DelayStart)) != 0;
      try
      {
        m_localMedia = await Root.StartLocalMediaAsync(this, a_startLocalMedia, startAsync).ContinueWithThreadPool();
        AddDiagnosticMesssage($"LocalMedia: initialized, started={a_startLocalMedia}, async={startAsync}");
      }
      catch (Exception ex)
      {
        Log.ERROR($"{this}: {ex}");
        // After logging, any failure getting local media is rethrown wrapped as an audio device
        // error, and no stream or connection is built.
        throw new ATTAudioDeviceException(ex);
      }
      var localMedia = m_localMedia.Item1;
      localMedia.FM().SetMute(null);
      // The remote media reuses the local media's echo canceller context, video model and dump
      // folder.
      m_remoteMedia = FMRemoteMedia<object>.Create(Root, this, localMedia.FM().GetAecContext(), localMedia.FM().VideoModel, localMedia.FM().StreamDumpFolder);

      var audioStream = new VALMEBEX.IceLink.AudioStream(localMedia, m_remoteMedia);
      audioStream.OnReceiveFrame += AudioStream_OnReceiveFrame;
      audioStream.OnProcessedFrame += AudioStream_OnProcessedFrame;
      audioStream.OnRaiseFrame += AudioStream_OnRaiseFrame;
      var videoStream = await InitVideoStreamAsync(a_remoteVideo).ContinueWithThreadPool();

      // Only ICE servers whose filter flags share a bit with the configured filter are kept, so
      // the list can be empty. The timeout is whole milliseconds: 30 seconds gives 30000.
      var connection = new VALMEBEX.IceLink.Connection(audioStream, videoStream)
      {
        IceServers = IceServers.Select(u => new IceServer(u.Uri)).Where(s => (s.IceServerFilterFlags() & ConfigInternal.IceServerFilter) != 0).ToArray(),
        TrickleIcePolicy = (TrickleIcePolicy)ConfigInternal.IceTricklePolicy,
        Timeout = (int)ConfigInternal.ConnectionTimeout.TotalMilliseconds
      };
      connection.OnLocalDescription += BaseCall_OnLocalDescription;
      connection.OnLocalCandidate += BaseCall_OnLocalCandidate;
      connection.OnRemoteCandidate += BaseCall_OnRemoteCandidate;
      connection.OnStateChange += BaseCall_OnStateChange;
      connection.OnSignallingStateChange += BaseCall_OnSignallingStateChange;
      connection.OnGatheringStateChange += BaseCall_OnGatheringStateChange;
      connection.SetUnbeatableTieBreaker();
      // Stored only after all event handlers are attached.
      m_baseCall = connection;

      // Tracing is on only for a positive trace time; its end is now plus that time.
      m_rtpTraceEnabled = ConfigInternal.RTPTraceTime > TimeSpan.Zero;
      m_rtpTraceEnd = DateTime.Now + ConfigInternal.RTPTraceTime;
    }
  }
}
