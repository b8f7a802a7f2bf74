using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
  /// <summary>
  /// The softphone's view of a local media: shared by the calls that use it, with its audio source,
  /// echo canceller, mute and video.
  /// </summary>
  public interface IFMLocalMedia
  {
    int AddUsage(FMCall a_call);
    int RemoveUsage();
    int UsageCount { get; }
    String StreamDumpFolder { get; }
    FMAudioSource GetAudioSource();
    FMAecContext GetAecContext();
    bool SetMute(bool? a_mute);
    object View { get; }
    ATTSoftphoneClientVideoModel VideoModel { get; }
    bool IsSourceEnabled { get; set; }
  }

  /// <summary>
  /// The softphone's view of a remote media: its audio sinks and video.
  /// </summary>
  public interface IFMRemoteMedia
  {
    IReadOnlyList<NASink> AudioSinks { get; }
    NASink GetActiveAudioSink();
    object View { get; }
    ATTSoftphoneClientVideoModel VideoModel { get; }
  }
}
