using System;
using System.Linq;
using System.Threading.Tasks;
using NAudio.Wave;
using NAudio.CoreAudioApi;
using static CALBEREL.Atlas.Telephony.Softphone.IceLinkV3.NAHelpers;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3 {
	internal class NAWasapiOut : WasapiOut {
		private static readonly ATThreadSafeList<string> DisableAutoConvertDevices = new();

		private readonly IATLog Log;
		private readonly WaveFormat m_mixFormat;
		private string m_deviceId;
		private NAAudioMixerHelpers m_mixerHelpers;
		/// <summary>
		/// -1 means not yet unmuted, 0 means handled without needing a later re-mute, and 1 means
		/// the endpoint must be re-muted on reset.
		/// </summary>
		private int m_resetMute = -1;

		public NAWasapiOut(MMDevice device, AudioClientShareMode shareMode, bool useEventSync, int latency, IATLog a_log = null) : base(device, shareMode, useEventSync, latency) {
			Log = a_log.Verify();
			AudioFlags = ConfigInternal.NAudioFlags;
			Device = device;
			Latency = latency;
			m_mixFormat = OutputWaveFormat;
		}

		// NAudio 1.10's WasapiOut takes no stream flags of its own; these decide the retry in TryInit.
		protected AudioClientStreamFlags GetAudioClientStreamFlags() {
			try {
				AudioClientStreamFlags flags = AudioClientStreamFlags.None;
				/// enable auto convert feature
				if (AudioFlags.HasFlag(NAAudioFlags.EnableRenderAutoConvert))
					if (Device is null || !DisableAutoConvertDevices.Contains(Device.ID))
						if (Environment.OSVersion.Version is var version && (version.Major > 6 || (version.Major == 6 && version.Minor >= 1)))
							flags |= AUTOCONVERTPCM | SRC_DEFAULT_QUALITY;
				return flags;
			} catch { }
			return AudioClientStreamFlags.None;
		}

		public NAAudioFlags AudioFlags { get; set; }

		public MMDevice Device { get; private set; }

		// NAudio 1.10 keeps these to itself: the latency asked for, and whether (and how) the wave
		// given to Init must be resampled to the output format.
		public int Latency { get; private set; }

		public bool ResamplerNeeded => m_waveInFormat != null && !m_waveInFormat.Equals(OutputWaveFormat);

		public string ResamplerInfo => ResamplerNeeded ? $"{NAHelpers.Trace(m_waveInFormat)} -> {NAHelpers.Trace(OutputWaveFormat)}" : null;

		private WaveFormat m_waveInFormat;

		/// Initializes a render audio device, but gracefully fails if autoConvert is not supported on specific Windows version
		public bool TryInit(IWaveProvider waveProvider, bool a_throw = true) {
			var success = false;
			m_waveInFormat = waveProvider.WaveFormat;
			try {
				Log.TRACE(() => $"Initializing... (waveIn={NAHelpers.Trace(waveProvider.WaveFormat)}, mixFormat={NAHelpers.Trace(m_mixFormat)}");
				base.Init(waveProvider);
				success = true;
			} catch (Exception ex) {
				/// not all Windows versions support AUTOCONVERTPCM/SRC_DEFAULT_QUALITY, disable for the current audio device and possibly retry immediately
				if (GetAudioClientStreamFlags().HasFlag(AUTOCONVERTPCM) && Device is not null && DisableAutoConvertDevices.TryAdd(Device.GetDeviceID())) {
					try {
						Log.WARNING(() => $"Retry after exception: waveOut={NAHelpers.Trace(base.OutputWaveFormat)}, resamplerInfo={ResamplerInfo}: {ex}");
						base.Init(waveProvider);
						success = true;
					} catch (Exception) {
						// Logs the first exception, not the retry's, and a_throw rethrows the
						// retry's exception.
						Log.ERROR(ex, a_level: ATLogLevel.Information);
						if (a_throw)
							throw;
					}
				} else {
					Log.ERROR(ex, a_level: ATLogLevel.Information);
					if (!success && a_throw)
						throw;
				}
			} finally {
				Log.TRACE(() => $"Initialized: success={success}, waveIn={NAHelpers.Trace(waveProvider.WaveFormat)}, waveOut={NAHelpers.Trace(base.OutputWaveFormat)}, resamplerNeeded={ResamplerNeeded}, latency={Latency} ms, resamplerInfo={ResamplerInfo}");
			}
			return success;
		}

		public void AutoMixerUnmute(NAAudioMixerHelpers a_mixerHelpers, bool a_resetMute = true) {
			if (a_mixerHelpers is null)
				return;
			/// enqueue on shared task queue to serialize calls between render devices of the same process
			a_mixerHelpers.SharedTaskQueue.EnqueueAction(() => {
				// Runs once per instance; later calls do nothing.
				if (m_resetMute != -1)
					return;
				m_resetMute = 0;
				m_mixerHelpers = a_mixerHelpers;
				m_deviceId = Device.ID;
				/// unmute audio session
				m_mixerHelpers.UnmuteAudioSession(Device);
				/// unmute audio endpoint
				var unmuted = m_mixerHelpers.UnmuteAudioEndpoint(Device);
				/// AddRef audio endpoint if needed
				if (unmuted || (a_resetMute && a_mixerHelpers.ResetMuteAddRef(m_deviceId, false))) {
					/// flag reset
					if (a_resetMute) {
						m_resetMute = 1;
						/// add reference so audio engine doesn't reset mute status during render
						if (unmuted)
							a_mixerHelpers.ResetMuteAddRef(m_deviceId, true);
					}
				}
			});
		}

		public async void ResetAutoMixerUnumute() {
			if (m_mixerHelpers is null)
				return;
			try {
				/// suspend the rest of this async delegate as it would otherwise block the caller
				await Task.Delay(3000).ContinueWithThreadPool(false);
				await m_mixerHelpers.SharedTaskQueue.EnqueueAction(() => {
					try {
						// Read and cleared together on the shared queue, so a second reset cannot
						// re-mute twice.
						var resetMute = m_resetMute;
						m_resetMute = 0;
						if (resetMute != 1)
							return;
						/// if it fails, some other render device called UnmuteAudioEndpoint
						if (!m_mixerHelpers.ResetMuteRelease(m_deviceId))
							return;
						/// mute audio endpoint
						m_mixerHelpers.MuteAudioEndpoint(Device);
					} catch (Exception) { }
				}).ContinueWithThreadPool(false);
			} catch (Exception) { }
		}
	}

}
