/*
 * Plays audio received in IceLink frames on a Windows render device through NAudio's WASAPI
 * output. DoProcessFrame times each frame and passes it to DoProcessFrameImpl. The first frame
 * builds the buffered wave provider and the output device through Initialize. Later frames call
 * InitializeWasapi, which rebuilds the output only after ChangeDevice has raised a request
 * counter. Samples are scaled by the volume and pushed into the provider, and playback starts once
 * enough audio is buffered. DoDestroy tears the output down, logs rate statistics and can write a
 * raw dump, whose five-byte header PlayStreamDump reads back.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VALMEBEX.IceLink;
using NAudio.Wave;
using NAudio.CoreAudioApi;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    /// <summary>
    /// NAudio Based Audio Sink
    /// </summary>
    public class NASink : AudioSink
    {
        /// <summary>Empty Stat</summary>
        internal static readonly Tuple<long, long> EmptyStats = new Tuple<long, long>(0, 0);

        /// <summary>Empty Wave Stat</summary>
        internal static readonly Tuple<long, long, int, int, int> EmptyWaveProviderStats = new Tuple<long, long, int, int, int>(0, 0, 0, 0, 0);

        /// <summary>IceLink Root Object</summary>
        private readonly SoftphoneIceLink Root;

        /// <summary>Logger</summary>
        private readonly IATLog Log;

        /// <summary>Player started</summary>
        private volatile bool Playing = false;

        /// <summary>Player Object</summary>
        private NAWasapiOut WasapiOut;

        /// <summary>Buffer Object</summary>
        private INABufferedWaveprovider WaveProvider;

        /// <summary>Lock</summary>
        private readonly object m_cs = new object();

        /// <summary>Volume Control</summary>
        private float m_volume = 1.0f;

        /// <summary>AudioDucking</summary>
        private readonly bool m_enableAudioDucking;

        /// <summary>New config for next initialize</summary>
        private int m_newDeviceConfig = 0;

        /// <summary>Active AudioDucking device</summary>
        private bool m_activeAudioDucking;

        /// <summary>Active config from last device initialize</summary>
        private int m_activeDeviceConfig = 0;

        /// <summary>Save the stream</summary>
        private List<byte> m_streamDump;

        /// <summary>First feed call</summary>
        private int m_statsTickCountFirst = 0;

        /// <summary>Last feed call</summary>
        private int m_statsTickCountLast = 0;

        /// <summary>Received audio bytes</summary>
        private long m_statsDataBytes = 0;

        /// <summary>Received events</summary>
        private long m_statsEvents = 0;

        /// <summary>Maximum frame delay (half a second)</summary>
        private static readonly TimeSpan m_lastFrameMax = TimeSpan.FromMilliseconds(500);

        /// <summary>Last frame received</summary>
        private DateTime m_lastFrame = DateTime.MinValue;

        /// <summary>Maximum time for process impl delay</summary>
        private static readonly TimeSpan m_implMax = TimeSpan.FromMilliseconds(500);

        /// <summary>Constructor</summary>
        /// <param name="a_root">Root object</param>
        /// <param name="a_config">Audio config</param>
        /// <param name="a_enableAudioDucking">Enable Audio Ducking</param>
        public NASink(SoftphoneIceLink a_root, AudioConfig a_config, bool a_enableAudioDucking) :
            base(new VALMEBEX.IceLink.Pcm.Format(a_config))
        {
            // Root supplies the log, the starting volume, the render device and the dump settings,
            // so nothing below works without it.
            if (a_root == null)
            {
                throw new ArgumentNullException(nameof(a_root));
            }
            Root = a_root;
            Log = ATLogVerifier.Verify(Root.Log);
            // This goes through the Volume setter, so the root's value is scaled by
            // NAHelpers.GetScaledVolume before it is stored.
            Volume = Root.ActiveSpeakerVolume;
            m_enableAudioDucking = a_enableAudioDucking;
        }

        /// <summary>Initialized Flag</summary>
        public bool IsInitialized { get; private set; }

        /// <summary>Player Volume</summary>
        public float Volume
        {
            get
            {
                lock (m_cs)
                {
                    return m_volume;
                }
            }
            set
            {
                lock (m_cs)
                {
                    // The stored value is already scaled. DoProcessFrameImpl applies it as gain
                    // only when it differs from exactly 1.0.
                    m_volume = NAHelpers.GetScaledVolume(value, false);
                }
            }
        }

        /// <summary>Clean up the device instances</summary>
        private void DestroyWasapi()
        {
            // The field is cleared before stopping, so WasapiStopped no longer sees this instance
            // as the current output.
            var l_wo = WasapiOut;
            WasapiOut = null;
            if (l_wo != null)
            {
                // The handler is detached before Stop, so a deliberate stop does not set off the
                // restart logic in WasapiStopped.
                l_wo.PlaybackStopped -= WasapiStopped;
                // A failing Stop is ignored so that the output is still disposed.
                try { l_wo.Stop(); } catch { /* don't care */ }
                NAHelpers.SafeDispose(l_wo);
            }
        }

        /// <summary> Destroy the sink field</summary>
        protected override void DoDestroy()
        {
            Log.TRACE(() => string.Format("NASink({0}): initialized={1}",
                GetHashCode(), IsInitialized));
            // This is cleared first so that WasapiStopped returns early and InitializeWasapi will
            // not create a new output.
            IsInitialized = false;
            DestroyWasapi();
            // Stats are logged only if a frame was recorded and the tick span is positive, which
            // also guards the divisions by l_ticks. For example, 1,600,000 bytes over 10,000 ms
            // logs 160 as the rate, and 500 events log 50 per second.
            if (m_statsTickCountFirst != 0 && m_statsTickCountLast > m_statsTickCountFirst)
            {
                var l_ticks = m_statsTickCountLast - m_statsTickCountFirst;
                var l_stats = SnapshotStats;
                var l_wstats = SnapshotWaveProviderStats;
                Func<string, string, string> l_log = (s, nl) =>
                    string.Format("NASink({0}){1}: time: {2}ms{3}SPK-in: {4}ms / {5}bytes / {6}kbps / #{7} / {8}eps{9}SPK-overflow: {10}ms{11}SPK-silence: {12}ms",
                    GetHashCode(), s, l_ticks, nl, l_stats.Item2, m_statsDataBytes, m_statsDataBytes / l_ticks,
                    l_stats.Item1, l_stats.Item1 * 1000 / l_ticks, nl,
                    l_wstats.Item1, nl,
                    l_wstats.Item2);
                Log.TRACE(() => l_log("#STATS#", ";\t"));
            }
            // write streamdump
            if(m_streamDump != null && WaveProvider != null)
            {
                try
                {
                    var l_folder = Root.GetStreamDumpFolder();
                    if( l_folder != null)
                    {
                        var l_file = Path.Combine(l_folder, $"XPhoneAudioCall_NARender_Dump_{Environment.TickCount}.bin");
                        // << add sample rate 
                        m_streamDump.Insert(0, (byte)WaveProvider.WaveFormat.Channels);
                        var l_sampleRate = BitConverter.GetBytes(WaveProvider.WaveFormat.SampleRate);
                        for (int i = l_sampleRate.Length - 1; i >= 0; i--)
                        {
                            m_streamDump.Insert(0, l_sampleRate[i]);
                        }

                        // Any error while writing is logged and caught, so destruction still goes
                        // on to dispose the wave provider.
                        File.WriteAllBytes(l_file, m_streamDump.ToArray());
                        Log.INFO(() => $"NASink({GetHashCode()}): Saved dump to file {l_file}");
                    }
                }
                catch (Exception l_e)
                {
                    Log.ERROR(()=>$"NASink({GetHashCode()}): {l_e}");
                }                
            }
            // The provider is disposed last because the stats snapshot and the dump header above
            // both read from it.
            ATCSServices.SafeDispose(WaveProvider);
        }

        /// <summary>Take snapshot of stats</summary>
        internal Tuple<long, long> SnapshotStats
        {
            get
            {
                // Item2 stays -1 until the first frame has created the wave provider.
                var l_format = WaveProvider?.WaveFormat;
                long l_data = -1;
                if (l_format != null)
                {
                    // This turns bytes into milliseconds of audio, multiplying before dividing to
                    // keep integer precision. For example, 16-bit mono at 8000 Hz is 16000 bytes
                    // per second, so 32,000 bytes gives 32,000*1000/16000 = 2000 ms.
                    l_data = m_statsDataBytes * 1000 / l_format.AverageBytesPerSecond;
                }
                return Tuple.Create(m_statsEvents, l_data);
            }
        }

        /// <summary>Take snapshot of internal buffer stats</summary>
        internal Tuple<long, long, int, int, int> SnapshotWaveProviderStats
        {
            get
            {
                // Before initialization this returns the all-zero tuple, so callers never get
                // null.
                return WaveProvider?.SnapshotStats ?? EmptyWaveProviderStats;
            }
        }

        /// <summary>Set network jitter</summary>
        /// <param name="a_jitter">Network jitter</param>
        internal void SetNetworkJitter(int a_jitter)
        {
            // Jitter values that arrive before the first frame has created the provider are
            // dropped, not stored.
            if (WaveProvider != null)
            {
                WaveProvider.NetworkJitter = a_jitter;
            }
        }

        /// <summary> Processes one frame of audio</summary>
        /// <param name="a_frame">The frame of audio to process</param>
        /// <param name="a_inputBuffer">The input buffer</param>
        protected override void DoProcessFrame(AudioFrame a_frame, AudioBuffer a_inputBuffer)
        {
            // This measures the gap between frames. The first frame only records its time, because
            // the previous value is still MinValue.
            var l_last = m_lastFrame;
            m_lastFrame = DateTime.Now;
            if (l_last != DateTime.MinValue)
            {
                var l_diff = (m_lastFrame - l_last);
                // A gap of more than 500 ms is only logged, and the frame is still processed.
                if (l_diff > m_lastFrameMax)
                {
                    Log.ERROR(() => $"NASink({GetHashCode()}): Last frame received {(long)l_diff.TotalMilliseconds} ms ago!");
                }
            }

            // This timing is for logging only; a slow frame is reported but not cut short.
            var l_sw = System.Diagnostics.Stopwatch.StartNew();
            DoProcessFrameImpl(a_frame, a_inputBuffer);
            l_sw.Stop();

            if (l_sw.Elapsed > m_implMax)
            {
                Log.ERROR(() => $"NASink({GetHashCode()}): DoProcessFrame took {l_sw.ElapsedMilliseconds} ms!");
            }
        }

        /// <summary>Wrapper</summary>
        /// <param name="a_frame"></param>
        /// <param name="a_inputBuffer"></param>
        protected void DoProcessFrameImpl(AudioFrame a_frame, AudioBuffer a_inputBuffer)
        {
            // In ping-detect emulation, each element in the buffer's data range is checked. Only
            // the first ping found is logged, then the scan stops.
            if (ConfigInternal.EmulateDeviceFlags.HasFlag(EmulateDevice.EmulateSinkDetectPing))
            {
                for (var i = a_inputBuffer.DataBuffer.Index; i < a_inputBuffer.DataBuffer.Index + a_inputBuffer.DataBuffer.Length; i++)
                {
                    var verification = a_inputBuffer.DataBuffer.Data[i];
                    if (NASignalGenerator.IsPing(verification))
                    {
                        var l_now = DateTime.Now;
                        Log.TRACE(() => $"PING received {verification} {l_now.ToString("HH:mm:ss.fff")}");
                        break;
                    }
                }
            }

            // In echo source emulation, the received frame is handed to the local NASource. This
            // is skipped if the audio source is not an NASource.
            if (ConfigInternal.EmulateDeviceFlags.HasFlag(EmulateDevice.EmulateSource) &&
            (ConfigInternal.EmulateDeviceFlags & EmulateDevice.EmulateSourceTypeMask) == EmulateDevice.EmulateSourceEcho)
            {
                var l_source = Root.LocalMedia?.AudioSource as NASource;
                l_source?.ProcessEcho(a_frame, a_inputBuffer);
            }

            // Initialization is lazy and uses the format of the first frame, so the output matches
            // whatever the remote side sends.
            if (WaveProvider == null)
            {
                // In sink emulation, frames are dropped and no provider or device is ever created.
                if (ConfigInternal.EmulateDeviceFlags.HasFlag(EmulateDevice.EmulateSink))
                {
                    return;
                }

                try
                {
                    Initialize(a_inputBuffer.Format);
                }
                catch (Exception e)
                {
                    // The exception is rethrown only if no provider exists, because the rest of
                    // the method needs one. If Initialize failed after creating it, processing
                    // goes on.
                    if (WaveProvider == null)
                    {
                        Log.ERROR(() => $"NASink({GetHashCode()}): Initialize failed: {e}");
                        throw;
                    }
                }
                // Stats time starts at the first frame, after initialization.
                m_statsTickCountFirst = Environment.TickCount;
            }

            try
            {
                // This call is not forced, so it returns at once unless ChangeDevice has requested
                // a switch. Failures are logged so the audio still gets buffered.
                InitializeWasapi(false);
            }
            catch (Exception e)
            {
                Log.ERROR(() => $"NASink({GetHashCode()}): ReInitialize failed: {e}");
            }

            try
            {
                // get scaled value and set it on buffer (aec param is better quality)
                var l_volume = Volume;
                // Gain is applied to the input buffer in place, before both AddSamples and the
                // stream dump, so each of them receives the scaled samples.
                if (l_volume != 1.0f)
                {
                    a_inputBuffer.ApplyGain(l_volume);
                }

                WaveProvider.AddSamples(a_inputBuffer.DataBuffer.Data, a_inputBuffer.DataBuffer.Index, a_inputBuffer.DataBuffer.Length, a_frame);
                // Interlocked is used for the counters that the stats snapshots read.
                Interlocked.Add(ref m_statsDataBytes, a_inputBuffer.DataBuffer.Length);
                Interlocked.Increment(ref m_statsEvents);
                m_statsTickCountLast = Environment.TickCount;

                // Playback waits until more than AudioBufferMinSize is buffered. InitializeWasapi
                // resets Playing, so a new device also waits. If there is no output, Playing stays
                // false and the check repeats on the next frame.
                if (!Playing && WaveProvider.BufferedDuration > ConfigInternal.AudioBufferMinSize)
                {
                    Log.INFO(() => $"NASink({GetHashCode()}): Player starting");
                    if (WasapiOut != null)
                    {
                        WasapiOut.Play();
                        Playing = true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.ERROR(() => $"NASink({GetHashCode()}): AddSamples failed: {e}");
            }

            try
            {
                // Each non-empty frame's bytes are appended to the dump. Errors are swallowed so
                // that dumping never disturbs playback.
                if (m_streamDump != null && a_inputBuffer.DataBuffer.Length > 0)
                {
                    m_streamDump.AddRange(a_inputBuffer.DataBuffer.ToArray());
                }
            }
            catch
            {
            }
        }

        /// <summary> Initializes the sink to process the given audio format</summary>
        /// <param name="a_format">A format that describes the nature of the audio data to be processed</param>
        private void Initialize(AudioFormat a_format)
        {
            if (a_format == null)
            {
                throw new ArgumentNullException(nameof(a_format));
            }

            // The render format is always 16-bit PCM, with the clock rate and channel count taken
            // from the incoming audio format.
            var l_format = new WaveFormat(a_format.ClockRate, 16, a_format.ChannelCount);
            Log.TRACE(() => string.Format("NASink({0}): initialized={1}, format={2} / {3}, AudioBufferFlags=0x{4:x}, RTCPTrace={5} ms",
                GetHashCode(), IsInitialized, a_format, NAHelpers.Trace(l_format), ConfigInternal.AudioBufferFlags,
                ConfigInternal.RTPTraceTime.TotalMilliseconds));
            // This must be set before InitializeWasapi(true) below, which returns early while
            // IsInitialized is false.
            IsInitialized = true;
            WaveProvider = NABufferedWaveProviderFactory.Create(ConfigInternal.AudioBufferFlags, l_format, Log);
            // All buffering, silence stretching and shrinking parameters come from ConfigInternal
            // and are set once per provider.
            WaveProvider.DiscardOnBufferOverflow = true;
            WaveProvider.BufferDuration = ConfigInternal.AudioBufferSize;
            WaveProvider.MinDuration = ConfigInternal.AudioBufferMinSize;
            WaveProvider.SilenceStretchDuration = ConfigInternal.AudioBufferSilenceStretchSize;
            WaveProvider.SilenceCompressDuration = ConfigInternal.AudioBufferSilenceCompressSize;
            WaveProvider.JitterWeight = ConfigInternal.AudioBufferJitterWeight;
            WaveProvider.MinAudioShrinkFraction = ConfigInternal.AudioBufferMinAudioShrinkFraction;
            WaveProvider.MaxAudioShrinkFraction = ConfigInternal.AudioBufferMaxAudioShrinkFraction;
            WaveProvider.AudioShrinkFlags = ConfigInternal.AudioBufferAudioShrinkFlags;
            // The handler reads SilenceChanged each time it fires, so a subscriber assigned after
            // Initialize still receives events.
            WaveProvider.SilenceChanged = (silence) =>
            {
                SilenceChanged?.Invoke(silence);
            };

            // The dump list exists only when the root enables dumping with the NARender flag.
            // Whether it is null controls recording per frame and the file write in DoDestroy.
            if (Root.EnableStreamDump && (Root.StreamDumpFlags & ConnectionStreamDumpFlags.NARender) != 0)
            {
                m_streamDump = new List<byte>();
            }

            try
            {
                // Device errors are logged, not thrown, so the provider survives and frames keep
                // buffering even though WasapiOut may still be null.
                InitializeWasapi(true);
                Log.TRACE(() => string.Format("NASink({0}): Audio render initialized", GetHashCode()));
            }
            catch (Exception e)
            {
                Log.ERROR(() => $"NASink({GetHashCode()}): {e}");
            }
        }

        /// <summary>Create instance of the wasapi client</summary>
        /// <param name="a_force">Force instance creation</param>
        private void InitializeWasapi(bool a_force)
        {
            // skip early
            if (!a_force && m_activeDeviceConfig == m_newDeviceConfig)
            {
                return;
            }
            // Copying the counter marks the request as handled even if a later check returns
            // early. For example, two ChangeDevice calls make new=2 while active=0, and one
            // rebuild sets active to 2.
            m_activeDeviceConfig = m_newDeviceConfig;

            // When the sink is not initialized or is being emulated, the request is consumed and
            // no device is touched.
            if (!IsInitialized || ConfigInternal.EmulateDeviceFlags.HasFlag(EmulateDevice.EmulateSink))
            {
                return;
            }
            Log.TRACE(() => string.Format("NASink({0}): Enter",
                GetHashCode()));

            // resolve audio device
            var l_device = Root.ActiveRenderDeviceObject;
            // Ducking needs the option on this sink, a true Item4 on the device tuple and a
            // non-null Item2. When all three hold, Item2 is opened instead of Item1.
            var l_audioDucking = m_enableAudioDucking && l_device != null && l_device.Item4 && l_device.Item2 != null;

            // nothing to do ?
            if (!a_force)
            {
                // On an unforced call, the current output is kept if it already uses the target
                // device and the ducking mode has not changed.
                var l_oldWsapiDevice = WsapiDeviceObject;
                if (l_device != null && l_oldWsapiDevice != null &&
                    NAHelpers.DeviceEquals(l_oldWsapiDevice, l_audioDucking ? l_device.Item2 : l_device.Item1) &&
                    m_activeAudioDucking == l_audioDucking)
                {
                    Log.TRACE(() => string.Format("NASink({0}): Skipped",
                        GetHashCode()));
                    return;
                }
            }

            // cleanup first
            DestroyWasapi();

            // create instance
            if (IsInitialized && l_device != null)
            {
                // The output is opened in shared mode, with its event sync and buffer length taken
                // from ConfigInternal.
                var l_wasapi = new NAWasapiOut(l_audioDucking ? l_device.Item2 : l_device.Item1,
                    AudioClientShareMode.Shared,
                    ConfigInternal.NAudioSinkEventSync,
                    (int)ConfigInternal.NAudioSinkBufferSize.TotalMilliseconds, Log);
                m_activeAudioDucking = l_audioDucking;

                // A value above 0 turns on automatic mixer unmute, and a value above 1 passes true
                // as its second argument.
                if (ConfigInternal.AudioMixerUnmute > 0)
                {
                    l_wasapi.AutoMixerUnmute(Root.AudioMixerHelpers, (ConfigInternal.AudioMixerUnmute > 1));
                }

                // This is assigned before TryInit and before the handler is attached, so
                // WasapiStopped's check against WasapiOut matches this instance.
                WasapiOut = l_wasapi;
                l_wasapi.TryInit(WaveProvider, true);
                l_wasapi.PlaybackStopped += WasapiStopped;
                // Playing is reset so that DoProcessFrameImpl calls Play on the new output only
                // after the minimum buffer fill.
                Playing = false;
                // The log names Item1 even when the ducking device Item2 was opened.
                Func<string, string> l_log = (s) =>
                    string.Format("NASink({0}){1}: Using device {2}, ducking={3}, waveIn={4}, waveOut={5}, resamplerNeeded={6}, latency={7} ms, resamplerInfo={8}",
                    GetHashCode(), s, NAHelpers.GetDeviceName(l_device.Item1), m_activeAudioDucking,
                    NAHelpers.Trace(WaveProvider.WaveFormat), NAHelpers.Trace(l_wasapi.OutputWaveFormat), l_wasapi.ResamplerNeeded, l_wasapi.Latency, l_wasapi.ResamplerInfo);
                Log.INFO(() => l_log(null));
            }

            // destroy it again if we didn't come in here to attach to a new device
            if (!IsInitialized)
            {
                // IsInitialized can be false here only if it changed after the check above, for
                // example when DoDestroy cleared it. In that case the just-created output is torn
                // down again.
                DestroyWasapi();
            }

            Log.TRACE(() => string.Format("NASink({0}): Exit",
                GetHashCode()));
        }

        /// <summary>Callback for WASAPI</summary>
        private void WasapiStopped(object sender, StoppedEventArgs e)
        {
            // After destruction, stops are expected and are ignored.
            if (!IsInitialized)
            {
                return;
            }
            Log.WARNING(() => $"WASAPI playback stopped unexpectedly: {e.Exception}");
            try
            {
                // trigger a restart (speaker via headset)
                var l_wasapi = sender as NAWasapiOut;
                // A restart is tried only if the sender is still the current output and its device
                // is active, so stale outputs and removed devices are left stopped.
                if (l_wasapi != null && l_wasapi == WasapiOut && l_wasapi.Device.State == DeviceState.Active)
                {
                    l_wasapi.Play();
                }
            }
            catch (Exception e1)
            {
                Log.ERROR(e1);
            }
        }

        /* IceLink API */

        /// <summary> Returns this capturer's label </summary>
        public override string Label
        {
            get { return "NAudio Sink"; }
        }

        /// <summary> Gets an <see cref="T:System.Action`1"/> that is called when local or remote silence is detected.</summary>
        public Action<bool> SilenceChanged { get; set; }

        #region <<-- [IceLink] -->>

        /// <summary> Gets this sink's available outputs</summary>
        public override Future<SinkOutput[]> GetOutputs()
        {
            // The promise is resolved at once with the current device, or with an empty array when
            // there is no output.
            var l_promise = new Promise<SinkOutput[]>();
            var l_device = WsapiDeviceObject;
            if (l_device != null)
            {
                l_promise.Resolve(new SinkOutput[]{
                    new SinkOutput(NAHelpers.GetDeviceID(l_device), NAHelpers.GetDeviceName(l_device))
                });
            }
            else
            {
                l_promise.Resolve(new SinkOutput[0]);
            }
            return l_promise;
        }

        /// <summary> Requests a switch to the currently active render device on the next frame</summary>
        public Task ChangeDevice()
        {
            // When the sink is not initialized, no request is recorded and the task result is
            // false.
            if (!IsInitialized)
            {
                return Task.FromResult(false);
            }

            // This only raises the counter. The actual switch happens in InitializeWasapi on the
            // next frame that is processed.
            Interlocked.Increment(ref m_newDeviceConfig);
            return Task.FromResult(true);
        }

        /// <summary> Gets the audio device object.</summary>
        public MMDevice WsapiDeviceObject
        {
            get
            {
                // A local copy is taken so that a concurrent DestroyWasapi cannot null the field
                // between the check and the read.
                var l_wasapi = WasapiOut;
                return l_wasapi?.Device;
            }
        }

        /// <summary>Plays a dump</summary>
        /// <param name="a_file"></param>
        /// <param name="a_defaultConsoleDevice"></param>
        public static IDisposable PlayStreamDump(string a_file, bool a_defaultConsoleDevice = true)
        {
            var l_bytes = File.ReadAllBytes(a_file);

            string l_device;
            if (a_defaultConsoleDevice)
            {
                l_device = NAHelpers.GetDefaultAudioEndpointName(DataFlow.Render, Role.Console);
            }
            else
            {
                l_device = NAHelpers.GetDefaultAudioEndpointName(DataFlow.Render, Role.Multimedia);
            }

            // Only the length of this array (4 bytes, the size of an int) is used, as the size of
            // the sample-rate field. A valid dump needs at least those 4 bytes plus the channel
            // byte.
            var l_offset = BitConverter.GetBytes(4);
            if (l_bytes.Length < l_offset.Length + 1)
            {
                throw new InvalidOperationException("Invalid Dump");
            }

            // Playback skips the five header bytes and reads 16-bit PCM, with the sample rate from
            // bytes 0 to 3 and the channel count from byte 4, as written by DoDestroy.
            return new NAPlaySound(
                new RawSourceWaveStream(
                    new MemoryStream(l_bytes, l_offset.Length + 1, l_bytes.Length - (l_offset.Length + 1)), 
                        new WaveFormat(BitConverter.ToInt32(l_bytes, 0), 16, l_bytes[l_offset.Length])), 
                        l_device);
        }
        #endregion

    public static int GetBufferDelay(AudioConfig config)
    {
        // The delay is the WASAPI buffer plus half the jitter buffer. For example, a 40 ms sink
        // buffer and a 200 ms audio buffer give 40 + 100 = 140 ms.
        return (int) ConfigInternal.NAudioSinkBufferSize.TotalMilliseconds + (int) (ConfigInternal.AudioBufferSize.TotalMilliseconds / 2.0);
    }
}
}
