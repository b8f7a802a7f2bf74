/*
 * Extends NAudio's WASAPI capture by requesting PCM auto-conversion when the flags enable it, on
 * OS version 6.1 or later. TryStartRecording retries one failed start. Before the retry, it adds
 * the device to a static list that turns auto-conversion off for that device in every instance, or
 * it restores the wave format captured at construction.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using NAudio.Wave;
using NAudio.CoreAudioApi;
using static CALBEREL.Atlas.Telephony.Softphone.IceLinkV3.NAHelpers;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
	internal class NAWasapiCapture : WasapiCapture, INAWaveIn {
		/// <summary>
		/// Shared by all instances, and nothing in this file removes an entry, so a device that
		/// failed once keeps auto-conversion off.
		/// </summary>
		static readonly ATThreadSafeList<string> DisableAutoConvertDevices = new();

		public NAWasapiCapture(IATLog a_log = null) : base() {
			Log = a_log.Verify();
			AudioFlags = ConfigInternal.NAudioFlags;
			// Snapshot of the format chosen at construction. TryStartRecording compares against it
			// and falls back to it.
			DefaultWaveFormat = WaveFormat;
		}

		public NAWasapiCapture(MMDevice captureDevice, bool useEventSync, IATLog a_log = null) : base(captureDevice, useEventSync) {
			Log = a_log.Verify();
			AudioFlags = ConfigInternal.NAudioFlags;
			Device = captureDevice;
			DefaultWaveFormat = WaveFormat;
		}

		public NAWasapiCapture(MMDevice captureDevice, bool useEventSync, int audioBufferMillisecondsLength, IATLog a_log = null) : base(captureDevice, useEventSync, audioBufferMillisecondsLength) {
			Log = a_log.Verify();
			AudioFlags = ConfigInternal.NAudioFlags;
			Device = captureDevice;
			DefaultWaveFormat = WaveFormat;
		}

		/// <summary>
		/// Version check example: 6.1 and 10.0 pass, 6.0 does not. Any exception makes the method
		/// return None rather than throw.
		/// </summary>
		protected override AudioClientStreamFlags GetAudioClientStreamFlags() {
			try {
				AudioClientStreamFlags flags = base.GetAudioClientStreamFlags();
				// enable auto convert feature
				if (AudioFlags.HasFlag(NAAudioFlags.EnableCaptureAutoConvert))
					if (Device is null || !DisableAutoConvertDevices.Contains(Device.ID))
						if (Environment.OSVersion.Version is var version && (version.Major > 6 || (version.Major == 6 && version.Minor >= 1)))
							flags |= AUTOCONVERTPCM | SRC_DEFAULT_QUALITY;
				return flags;
			} catch { }
			return AudioClientStreamFlags.None;
		}

		public NAAudioFlags AudioFlags { get; set; }

		/// Starts a capture audio device, but gracefully fails if autoConvert is not supported on specific Windows version
		public bool TryStartRecording(bool a_throw = true) {
			try {
				Log.TRACE(() => $"Starting recording: WaveFormat={WaveFormat}, DefaultWaveFormat={DefaultWaveFormat}, AudioFlags={AudioFlags}, AudioClientStreamFlags={GetAudioClientStreamFlags()}");
				StartRecording();
				return true;
			} catch (Exception ex) {
				/// not all Windows versions support AUTOCONVERTPCM/SRC_DEFAULT_QUALITY, disable for the current audio device and possibly retry immediately
				if (GetAudioClientStreamFlags().HasFlag(AUTOCONVERTPCM) && Device is not null && DisableAutoConvertDevices.TryAdd(Device.GetDeviceID()) || WaveFormat != DefaultWaveFormat) {
					try {
						/// sometimes switching sample rates fails, workaround: call StopRecording and sleep
						try {
							Log.TRACE(() => $"Stopping recording");
							StopRecording();
							var sw = Stopwatch.StartNew();
							// Calls StopRecording again every 100 ms until the state is Stopped,
							// giving up after 2 seconds.
							while (sw.ElapsedMilliseconds < 2000 && CaptureState != CaptureState.Stopped) {
								StopRecording();
								Thread.Sleep(100);
							}
							sw.Stop();
							Log.TRACE(() => $"Stopping recording finished: CaptureState={CaptureState}");
						} catch (Exception ex1) {
							Log.ERROR(() => $"Error while stopping recording: {ex1}");
						}
						var oldWaveFormat = WaveFormat;
						// The retry uses the snapshot format. The device is now listed, so the
						// flags no longer include auto-conversion.
						WaveFormat = DefaultWaveFormat;
						Log.WARNING(() => $"Retry after exception {ex}: WaveFormat changed from {NAHelpers.Trace(oldWaveFormat)} to {NAHelpers.Trace(DefaultWaveFormat)}, AudioFlags={AudioFlags}, AudioClientStreamFlags={GetAudioClientStreamFlags()}");
						StartRecording();
						return true;
					} catch (Exception ex2) {
						Log.ERROR(ex2, a_level: ATLogLevel.Information);
						// Rethrows the retry's failure. With a_throw false, the method falls
						// through and returns false.
						if (a_throw)
							throw;
					}
				} else {
					Log.ERROR(ex, a_level: ATLogLevel.Information);
					if (a_throw)
						throw;
				}
			}
			return false;
		}

		public MMDevice Device { get; private set; }
		public WaveFormat DefaultWaveFormat { get; private set; }

		private readonly IATLog Log;
	}
}
