using System;
using NAudio.CoreAudioApi;
using NAudio.Wave;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
  /// <summary>
  /// A capture: the WASAPI capture or the signal generator that emulates it.
  /// </summary>
  internal interface INAWaveIn : IWaveIn
  {
    MMDevice Device { get; }
    NAAudioFlags AudioFlags { get; }
  }
}
