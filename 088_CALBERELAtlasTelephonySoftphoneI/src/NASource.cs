using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using VALMEBEX.IceLink;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    /// <summary>
    /// Native Audio audio source. Captures a signed 16-bit PCM (PCMS16)
    /// audio stream from the default recording device of Windows.
    /// </summary>
    public class NASource : AudioSource
    {
        #region Fields

        /// <summary>Root object</summary>
        protected readonly SoftphoneIceLink Root;
        /// <summary>Protocol logger</summary>
        protected readonly IATLog Log;

        /// <summary>WASAPI capture instance</summary>
        private INAWaveIn WasapiIn;
        /// <summary>Wave format being used by WASAPI</summary>
        private WaveFormat WasapiInWaveFormat;
        /// <summary>WASAPI input buffer</summary>
        private DataBuffer WasapiInBuffer;
        /// <summary>WASAPI output buffer</summary>
        private DataBuffer WasapiOutBuffer;
        /// <summary>Microphone volume</summary>
        private float m_volume = 1.0f;
        /// <summary>Synchronization object</summary>
        private readonly object m_cs = new object();
        /// <summary>Wave format being used for Input</summary>
        private WaveFormat InputWaveFormat;
        /// <summary>Wave format being used for Output</summary>
        private WaveFormat OutputWaveFormat;
        /// <summary>Number of bytes per millisecond for the output wave format</summary>
        private int OutputBytesPerMillisecond;
        /// <summary>Should we pass the timestamp of input audio downstream?</summary>
        private bool m_ignoreInputTimestamp;
        /// <summary>Conversion is needed between WASAPI input wave and Iceling's output format</summary>
        private bool m_needsInputToOutputWaveConvert;
        /// <summary>Flag indicating whether the audio source is started</summary>
        private bool m_started = false;

        /// <summary>Task queue for possibly blocking operations to keep the UI responsive</summary>
        private readonly ATTaskQueueEx m_queue = new ATTaskQueueEx();

        /// <summary>Statistics: Tick count where the first data was sent</summary>
        private int m_statsTickCountFirst;
        /// <summary>Statistics: Tick count where the last data was sent</summary>
        private int m_statsTickCountLast;
        /// <summary>Statistics: Total bytes sent</summary>
        private long m_statsOutDataBytes;
        /// <summary>Statistics: Total bytes sent audio event</summary>
        private long m_statsOutEvents;
        /// <summary>Statistics: Total captured audio events</summary>
        private long m_statsInEvents;
        /// <summary>Statistics: Total captured audio in bytes</summary>
        private long m_statsInDataBytes;
        /// <summary>Statistics: Total audio events lost because lack of timestamp</summary>
        private long m_statsInEventsLost;
        /// <summary>Statistics: Total audio bytes lost because lack of timestamp</summary>
        private long m_statsInDataBytesLost;

        /// <summary>Whether timestamped latency logging is enabled (in addition to buffer logging)</summary>
        private readonly bool m_enableLatencyLogging;
        /// <summary>Internal latency estimator</summary>
        private readonly FrameReceiverJitterEstimator m_jitterEstimator =
            new FrameReceiverJitterEstimator(20, 2, 1000, "SourceIn");
        /// <summary>Time between log statements</summary>
        private long m_latencyLogTime;
        /// <summary>Log cycle interval</summary>
        private const long LogCycleTime = 1500L;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NASource"/> class.
        /// </summary>
        /// <param name="a_root">Root object</param>
        /// <param name="a_config">Audio config object</param>
        public NASource(SoftphoneIceLink a_root, AudioConfig a_config)
            : base(new VALMEBEX.IceLink.Pcm.Format(a_config))
        {
            // The root supplies the log, the volume and the active device, so it is required.
            if (a_root == null)
                throw new ArgumentNullException(nameof(a_root));

            Root = a_root;
            Log = Root.Log.Verify();
            Volume = Root.ActiveMicrophoneVolume;
            // The flag is read once at construction. Configuration changes after this do not
            // affect this source.
            m_enableLatencyLogging = (ConfigInternal.AudioBufferFlags & AudioBufferFlags.EnableLatencyLogging) != AudioBufferFlags.None;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Whether audiosource is started.
        /// </summary>
        public bool IsStarted { get { return m_started; } }

        /// <summary>
        /// Gets or sets the microphone volume.
        /// </summary>
        /// <value>The microphone volume.</value>
        public float Volume
        {
            get
            {
                lock (m_cs) return m_volume;
            }
            set
            {
                // The value is stored scaled through GetScaledVolume. A get therefore returns the
                // scaled value, not the value that was set.
                lock (m_cs) m_volume = NAHelpers.GetScaledVolume(value, true);
            }
        }

        /// <summary>
        /// Drop all input captured from WASAPI capture. Use for mute/unmute.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Called when the source is starting.
        /// </summary>
        /// <returns>A future value.</returns>
        protected override Future<object> DoStart()
        {
            return Promise<object>.Wrap(() =>
            {
                try
                {
                    m_started = true;

                    var sw = Stopwatch.StartNew();
                    // StartWasapi runs on the task queue so device operations are serialized with
                    // ChangeDevice and DoStop. Waiting here makes the start failure surface inside
                    // the promise and reach the catch below. m_started is set first because
                    // StartWasapi returns immediately when the source is not started.
                    m_queue.EnqueueAction(() => StartWasapi(a_force: true)).Wait();
                    sw.Stop();
                    NAHelpers.TraceSlow(Log, sw, a_thresholdMs: 250, () => "StartWasapi (queued+wait)");

                    Log.TRACE(() => $"NASource({GetHashCode()}): Audio capture started");
                }
                catch (Exception ex)
                {
                    // The flag is reset so a failed start does not leave IsStarted true. The
                    // exception is then rethrown and rejects the promise.
                    m_started = false;
                    Log.ERROR(() => $"NASource({GetHashCode()}): Audio capture failed: {ex}");
                    throw;
                }
            });
        }

        /// <summary>
        /// Called when the source is stopping.
        /// </summary>
        /// <returns>A future value.</returns>
        protected override Future<object> DoStop()
        {
            return Promise<object>.Wrap(() =>
            {
                if (!IsStarted)
                    return;

                // The flag is cleared before stopping the device, so a queued ChangeDevice that
                // runs afterwards sees the source stopped and does nothing.
                m_started = false;
                m_queue.EnqueueAction(() => StopWasapi()).Wait();

                // Statistics are logged only if at least one output frame was produced after
                // setup. The divisions by ticks below therefore never divide by zero.
                if (m_statsTickCountFirst != 0 && m_statsTickCountLast > m_statsTickCountFirst)
                {
                    var ticks = m_statsTickCountLast - m_statsTickCountFirst;
                    var stats = SnapshotStats;
                    Func<string, string, string> log = (s, nl) => $"NASource({GetHashCode()}){s}: " +
                        $"time: {ticks}ms" + nl +
                        $"MIC-in/lost: {stats.Item2}+{stats.Item4}ms / {(m_statsInDataBytes + m_statsInDataBytesLost) / ticks}kbps / #{stats.Item1}+{stats.Item3} / {((stats.Item1 + stats.Item3) * 1000)/ticks}eps" + nl +
                        $"MIC-out: {stats.Item6}ms / {m_statsOutDataBytes / ticks}kbps / #{stats.Item5} / {stats.Item5 * 1000 / ticks}eps";
                    Log.TRACE(() => log("#STATS#", ";\t"));
                }

                Log.TRACE(() => $"NASource({GetHashCode()}): Audio capture stopped");
            });
        }

        /// <summary>
        /// Called when the source is being destroyed.
        /// </summary>
        protected override void DoDestroy()
        {
            base.DoDestroy();
            Log.TRACE(() => $"NASource({GetHashCode()}): started={IsStarted}");

            // DoDestroy calls StopWasapi directly instead of through the queue. It also clears the
            // started flag so later queued starts return without reopening a device.
            m_started = false;
            StopWasapi();
        }

        /// <summary>
        /// Gets the local capture buffer delay.
        /// </summary>
        /// <param name="config">Audio config object</param>
        /// <returns>The buffer delay.</returns>
        public static int GetBufferDelay(AudioConfig config)
        {
            // The config argument is not used. The delay comes only from the internal capture
            // buffer setting.
            return (int)ConfigInternal.NAudioSourceBufferSize.TotalMilliseconds;
        }
        #endregion

        #region WASAPI processing

        /// <summary>
        /// Empty statistics snapshot
        /// </summary>
        internal static readonly Tuple<long, long, long, long, long, long, int> EmptyStats = Tuple.Create(0L, 0L, 0L, 0L, 0L, 0L, 0);

        /// <summary>
        /// Snapshot of current statistics - events-in, bytes-in, event-in-lost, bytes-in-lost, events-out, bytes-out, jitter
        /// Duration statistics  are estimates, based on largest WASAPI wave format (that might be misleading for stereo format).
        /// </summary>
        internal Tuple<long, long, long, long, long, long, int> SnapshotStats
        {
            get
            {
                var waveFormat = WasapiInWaveFormat;
                long bytesIn = -1;
                // Durations in milliseconds are bytes times 1000 divided by bytes per second. For
                // example, 19200 bytes at 192000 bytes per second gives 100 ms. The value is -1
                // while no format is known.
                if (waveFormat != null)
                    bytesIn = (m_statsInDataBytes * 1000) / waveFormat.AverageBytesPerSecond;
                long bytesInLost = -1;
                if (waveFormat != null)
                    bytesInLost = (m_statsInDataBytesLost * 1000) / waveFormat.AverageBytesPerSecond;
                waveFormat = OutputWaveFormat;
                long bytesOut = -1;
                if (waveFormat != null)
                    bytesOut = (m_statsOutDataBytes * 1000) / waveFormat.AverageBytesPerSecond;

                return Tuple.Create(m_statsInEvents, bytesIn, m_statsInEventsLost, bytesInLost, m_statsOutEvents, bytesOut, m_jitterEstimator.GetStats(1, true).Item2);
            }
        }

        /// <summary>
        /// Raise echo frame comming from WASAPI
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="inputBuffer"></param>
        internal void ProcessEcho(AudioFrame frame, AudioBuffer inputBuffer)
        {
            try
            {
                var sender = WasapiIn as NASignalGenerator;
                if (sender != null && sender.IsStarted && sender.SignalType == EmulateDevice.EmulateSourceEcho)
                {
                    // Echo emulation pauses the generator, then loops the input buffer back as a
                    // source frame with the current gain applied.
                    sender.PauseRecording();

                    // Copy detaches the frame from inputBuffer, which the caller may reuse. Any
                    // exception is swallowed so echo emulation cannot break the caller.
                    var data = inputBuffer.DataBuffer.Copy();
                    var buffer = new AudioBuffer(data, OutputFormat);
                    var vol = Volume;
                    if (vol != 1.0f)
                        buffer.ApplyGain(vol);

                    var duration = CalculateDuration(data.Length);
                    RaiseFrame(new AudioFrame(duration, buffer));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Converts a data buffer with a specific wave format into another data buffer with a specific wave format.
        /// Result wave format is iceLink format, PCM 16 bit, Stereo or Mono.
        /// </summary>
        /// <param name="bits">Sample bits size: 32 or 16</param>
        /// <param name="channels">Input audio channels: 1 or 2</param>
        /// <param name="inBuffer">Input data buffer</param>
        /// <param name="inLength">Input data buffer length</param>
        /// <param name="buffer">Result buffer</param>
        /// <param name="length">Result buffer</param>
        protected void ConvertToValidBuffer(int bits, int channels, byte[] inBuffer, int inLength, out byte[] buffer, out int length)
        {
            var data = inBuffer;
            length = inLength;

            //convert 32 bits to 16 bits if needed
            if (bits == 32)
            {
                // Each 32-bit float sample becomes one 16-bit short. For example, 3840 input bytes
                // give 960 samples and a length of 1920 bytes. The result is written into
                // WasapiInBuffer, so that buffer must already be allocated and large enough for
                // one event.
                int outLength = inLength / 4;
                NAHelpers.ConvertFloatDataToShortData(inBuffer, 0, WasapiInBuffer, 0, outLength);
                data = WasapiInBuffer.Data;
                length = outLength * 2;
            }

            //convert down or duplicate channels if needed
            length = NAHelpers.ConvertMultiChannelToStereo(channels, data, length, out buffer);
        }

        /// <summary>
        /// Called when soundcard input data is available.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void WasapiIn_DataAvailable(object sender, WaveInEventArgs e)
        {
            var wsapi = sender as INAWaveIn;
            if (wsapi == null || wsapi != WasapiIn)
                return;

            if (!IsEnabled)
            {
                // ignore all data
                return;
            }

            // NAudio 1.10 gives no capture time with the data: the arrival time stands in.
            var systemTimestamp = ManagedStopwatch.GetTimestamp();

            // ms monotonic clock time to help during playback synchronization
            if (systemTimestamp <= 0 && !m_ignoreInputTimestamp)
            {
                // some device have no time stamp
                Interlocked.Increment(ref m_statsInEventsLost);
                if (e.BytesRecorded > 0)
                {
                    Interlocked.Add(ref m_statsInDataBytesLost, e.BytesRecorded);
                    // The lost duration is lost bytes divided by bytes per second, so 96000 lost
                    // bytes at 192000 bytes per second show as 0 here. Integer division truncates
                    // the value, so this is a rough figure.
                    Func<string, string> log = (s) => $"NASource({GetHashCode()}){s}: WASAPI Discarding {e.BytesRecorded} bytes data. No timestamp!!! EventsLost={m_statsInEventsLost}, BytesLost={m_statsInDataBytesLost} (-> {m_statsInDataBytesLost / wsapi.WaveFormat.AverageBytesPerSecond} ms)";
                    Log.WARNING(() => log(null));
                }
                return;
            }

            try
            {
                if (WasapiInBuffer == null)
                {
                    //Setup once based on actual input wave format:
                    //  - prepare valid InputWaveFormat: PCM(1) 16bit:1 or 2 channel
                    //  - compare actual input with output (OutputWaveFormat): PCM16bit, same channels
                    //  - in case input is valid and equal to output, skip conversions

                    InputWaveFormat = new WaveFormat(wsapi.WaveFormat.SampleRate, bits: 16, wsapi.WaveFormat.Channels == 1 ? 1 : 2);
                    // Setup runs only while WasapiInBuffer is null, so this comparison is made
                    // once per capture session and holds until the buffers are reset. If the
                    // device reports exactly OutputWaveFormat, frames are wrapped without
                    // conversion. Any difference in rate, bits or channels sends every later event
                    // through the ACM path.
                    m_needsInputToOutputWaveConvert = !wsapi.WaveFormat.Equals(OutputWaveFormat);
                    WasapiInBuffer = DataBuffer.Allocate((int)(wsapi.WaveFormat.AverageBytesPerSecond * ConfigInternal.AudioSourceBufferInSize.TotalSeconds), true);
                    WasapiOutBuffer = DataBuffer.Allocate((int)(OutputWaveFormat.AverageBytesPerSecond * ConfigInternal.AudioSourceBufferOutSize.TotalSeconds), true);

                    Func<string, string> log = (s) => $"NASource({GetHashCode()}){s}: " + 
                        $"BytesRecorded={e.BytesRecorded}" + Environment.NewLine + 
                        $"InputFormat={NAHelpers.Trace(wsapi.WaveFormat)}/{NAHelpers.Trace(InputWaveFormat)}, " + 
                        $"WasapiInBuffer={WasapiInBuffer.Length}" + Environment.NewLine + 
                        $"OutputFormat={NAHelpers.Trace(OutputWaveFormat)}, " + 
                        $"WasapiOutBuffer={WasapiOutBuffer.Length}, " + 
                        $"NeedsInputToOutputWaveConvert={m_needsInputToOutputWaveConvert}";
                    Log.TRACE(() => log(null));

                    m_statsTickCountFirst = Environment.TickCount;
                }

                Interlocked.Add(ref m_statsInDataBytes, e.BytesRecorded);
                Interlocked.Increment(ref m_statsInEvents);

                if (!m_needsInputToOutputWaveConvert)
                {
                    //convert not needed
                    var buffer = DataBuffer.Wrap(e.Buffer, 0, e.BytesRecorded, true);
                    var audbuffer = new AudioBuffer(buffer, OutputFormat);
                    var vol = Volume;
                    if (vol != 1.0f)
                        audbuffer.ApplyGain(vol);

                    var audframe = new AudioFrame(CalculateDuration(buffer.Length), audbuffer)
                    {
                        SystemTimestamp = systemTimestamp
                    };

                    RaiseFrame(audframe);

                    Interlocked.Add(ref m_statsOutDataBytes, buffer.Length);
                    Interlocked.Increment(ref m_statsOutEvents);
                    m_statsTickCountLast = Environment.TickCount;
                }
                else
                {
                    //convert to a valid format in case of some wave input (like 32 bits) - something wrong using changing format on
                    //the mix-input converters - so prefer to change the format prior to feed the mixer input
                    ConvertToValidBuffer(wsapi.WaveFormat.BitsPerSample, wsapi.WaveFormat.Channels, e.Buffer, e.BytesRecorded, out byte[] buffer, out int length);

                    // Transform input sample rate to output sample rate using ACM.
                    // Then force result to 16 bits - updating volume if necessary
                    using (var iny = new MemoryStream(buffer, 0, length))
                    using (WaveStream converter1 = new RawSourceWaveStream(iny, InputWaveFormat))
                    using (var convert = new WaveFormatConversionStream(OutputWaveFormat, converter1))
                    {
                        //read from converter to output buffer - using reduced buffers that matches converter block align
                        while (true)
                        {
                            var read = convert.Read(WasapiOutBuffer.Data, 0, WasapiOutBuffer.Length);
                            if (read <= 0)
                                break;

                            // Subset views WasapiOutBuffer, which the next Read overwrites. The
                            // frame raised from it has to be used downstream before the loop
                            // continues.
                            var data = WasapiOutBuffer.Subset(0, read);
                            var audbuffer = new AudioBuffer(data, OutputFormat);
                            var vol = Volume;
                            if (vol != 1.0f)
                                audbuffer.ApplyGain(vol);

                            var audframe = new AudioFrame(CalculateDuration(data.Length), audbuffer)
                            {
                                SystemTimestamp = systemTimestamp
                            };

                            RaiseFrame(audframe);

                            Interlocked.Add(ref m_statsOutDataBytes, data.Length);
                            Interlocked.Increment(ref m_statsOutEvents);
                            m_statsTickCountLast = Environment.TickCount;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.ERROR(() => $"NASource({GetHashCode()}): {ex}");
            }
        }

        /// <summary>
        /// Called when signal generation data is available.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void WasapiIn_DataAvailableSignalGenerator(object sender, WaveInEventArgs e)
        {
            var wsapi = sender as INAWaveIn;
            if (wsapi == null || wsapi != WasapiIn)
                return;

            try
            {
                if (WasapiInBuffer == null)
                {
                    //Setup once based on actual input wave format:
                    //  - prepare valid InputWaveFormat: PCM(1) 16bit:1 or 2 channel
                    //  - compare actual input with output (OutputWaveFormat): PCM16bit, same channels
                    //  - in case input is valid and equal to output, skip conversions

                    InputWaveFormat = new WaveFormat(wsapi.WaveFormat.SampleRate, bits: 16, wsapi.WaveFormat.Channels == 1 ? 1 : 2);
                    // The generator produces data already in the output format, so no conversion
                    // flag is set. Each frame is wrapped directly.
                    OutputWaveFormat = new WaveFormat(OutputFormat.ClockRate, bits: 16, OutputFormat.ChannelCount); //no conversion needed, signal being generated in output format
                    WasapiInBuffer = DataBuffer.Allocate((int)(wsapi.WaveFormat.AverageBytesPerSecond * ConfigInternal.AudioSourceBufferInSize.TotalSeconds), true);
                    WasapiOutBuffer = DataBuffer.Allocate((int)(OutputWaveFormat.AverageBytesPerSecond * ConfigInternal.AudioSourceBufferOutSize.TotalSeconds), true);

                    Func<string, string> log = (s) => $"NASource({GetHashCode()}){s}: " + 
                        $"BytesRecorded={e.BytesRecorded}" + Environment.NewLine + 
                        $"InputFormat={NAHelpers.Trace(wsapi.WaveFormat)}/{NAHelpers.Trace(InputWaveFormat)}, " + 
                        $"WasapiInBuffer={WasapiInBuffer.Length}" + Environment.NewLine + 
                        $"OutputFormat={NAHelpers.Trace(OutputWaveFormat)}, " + 
                        $"WasapiOutBuffer={WasapiOutBuffer.Length}";
                    Log.TRACE(() => log(null));
                }

                if (ConfigInternal.EmulateDeviceFlags.HasFlag(EmulateDevice.EmulateSource) && ((ConfigInternal.EmulateDeviceFlags & EmulateDevice.EmulateSourceTypeMask) == EmulateDevice.EmulateSourcePing))
                {
                    // Only the first ping byte of an event is logged. This keeps the trace to one
                    // line per event.
                    for (int idx = 0; idx < e.BytesRecorded; idx++)
                    {
                        if (NASignalGenerator.IsPing(e.Buffer[idx]))
                        {
                            var now = DateTime.Now;
                            Log.TRACE(() => $"PING send {e.Buffer[idx]} {now.ToString("HH:mm:ss.fff")}");
                            break;
                        }
                    }
                }

                // data is already in output format
                var data = DataBuffer.Wrap(e.Buffer, true);
                var audbuffer = new AudioBuffer(data, OutputFormat);
                var vol = Volume;
                if (vol != 1.0f)
                    audbuffer.ApplyGain(vol);

                var duration = CalculateDuration(data.Length);
                RaiseFrame(new AudioFrame(duration, audbuffer));
            }
            catch (Exception ex)
            {
                Log.ERROR(() => $"NASource({GetHashCode()}): {ex}");
            }
        }

        /// <summary>
        /// Wrapper for RaiseFrame - measure worst case latency, including Volume adjustments.
        /// Don't count the lost time after all, only time since last frame till now - therefore
        /// the semantic is measuring obter downstream processing, like audio-pipeline and transmission.
        /// </summary>
        /// <param name="a_frame">Audio frame</param>
        protected override void RaiseFrame(AudioFrame a_frame)
        {
            // OutputBytesPerMillisecond stays 0 until StartWasapi has set it. Until then frames
            // pass through without jitter tracking. At 48 kHz stereo 16-bit, it is 192000 / 1000 =
            // 192, so a 1920-byte frame counts as 10 ms.
            if (OutputBytesPerMillisecond > 0)
            {
                //frame duration estimation
                var currentDuration = a_frame.Buffer.DataBuffer.Length / OutputBytesPerMillisecond;
                m_jitterEstimator.ReceiveFrame(currentDuration);

                if (m_enableLatencyLogging || m_latencyLogTime == 0)
                {
                    // A zero m_latencyLogTime marks the first frame, which always traces the setup
                    // once. Without latency logging the time is set here, so this block is entered
                    // only once.
                    if (m_latencyLogTime == 0)
                    {
                        Func<string> trace = () => $"NASource.RaiseFrame(Init): OutputBytesPerMillisecond={OutputBytesPerMillisecond}, enableLatencyLogging={m_enableLatencyLogging}";
                        Log.TRACE(trace);

                        //Don't actually start latency calculation when m_enableLatencyLogging enabled
                        if (!m_enableLatencyLogging)
                            m_latencyLogTime = ManagedStopwatch.GetTimestamp() / Constants.TicksPerMillisecond;
                    }

                    if (m_enableLatencyLogging)
                    {
                        var timestamp = ManagedStopwatch.GetTimestamp() / Constants.TicksPerMillisecond;
                        // With latency logging on, jitter is traced at most once every
                        // LogCycleTime, which is 1500 ms.
                        if (m_latencyLogTime == 0 || timestamp - m_latencyLogTime > LogCycleTime)
                        {
                            m_latencyLogTime = timestamp;

                            var jitter = m_jitterEstimator.GetStats(0, true);

                            Func<string> trace = () => $"NASource.RaiseFrame: jitter={jitter.Item1}...{jitter.Item2} ms";
                            Log.TRACE(trace);
                        }
                    }
                }
            }

            base.RaiseFrame(a_frame);
        }

        #endregion

        #region Interface: IAudioSource

        /// <summary>
        /// Gets inputs.
        /// </summary>
        /// <returns>The inputs.</returns>
        public override Future<SourceInput[]> GetInputs()
        {
            var promise = new Promise<SourceInput[]>();
            // Only active capture endpoints are listed. Each is identified by its device ID.
            var inputs = NAHelpers.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active).Select(device => new SourceInput(device.ID, NAHelpers.GetDeviceName(device))).ToArray();
            promise.Resolve(inputs);
            return promise;
        }

        /// <summary>
        /// Gets the label.
        /// </summary>
        /// <value>The label.</value>
        public override string Label { get { return "NAudio Source"; } }
        #endregion

        #region Change Device

        /// <summary>
        /// Change Device
        /// </summary>
        /// <returns>Task</returns>
        public Task ChangeDevice()
        {
            // A stopped source has no device to switch. Returning a completed task keeps callers
            // from waiting.
            if (!IsStarted)
                return Task.FromResult(false);

            return m_queue.EnqueueAction(() =>
            {
                // Device switch failures are swallowed, so the source keeps running without a
                // device and waits for the next change.
                try { StartWasapi(a_force: false); } catch {}
            });
        }

        /// <summary>
        /// Active WASAPI Capture MMDevice. Or null if source was stopped or was not able to get WASAPI device.
        /// </summary>
        public MMDevice WsapiDeviceObject
        {
            get
            {
                var wsapi = WasapiIn;
                return wsapi != null ? wsapi.Device : null;
            }
        }

        /// <summary>
        /// Start Wasapi Capture
        /// </summary>
        /// <param name="a_force">True to activate new device</param>
        private void StartWasapi(bool a_force)
        {
            if (!IsStarted)
                return;

            var device = Root.ActiveCaptureDeviceObject;

            // In emulation, the generator is created only once. Device changes do not restart it.
            if (ConfigInternal.EmulateDeviceFlags.HasFlag(EmulateDevice.EmulateSource))
            {
                if (WasapiIn != null)
                    return;
            }
            else
            {
                if (device == null)
                {
                    // With no active capture device, any current capture is stopped. Only a forced
                    // start reports the failure to the caller.
                    StopWasapi();

                    if (a_force)
                        throw new ATTAudioDeviceException(new ApplicationException("WASAPI has no valid capture device"));

                    return;
                }

                // A non-forced start skips the restart when the same device is still active. This
                // avoids a gap in the audio when a change notification does not actually switch
                // devices.
                if (!a_force)
                {
                    // not forced: skip the restart when the device did not change
                    var current = WsapiDeviceObject;
                    if (current != null && NAHelpers.DeviceEquals(current, device))
                    {
                        Log.TRACE(() => $"NASource({GetHashCode()}): Skipped");
                        return;
                    }
                }
            }

            // The old capture is always stopped and unsubscribed before a new one is created.
            // After this, only one capture ever feeds events, and the handlers ignore any sender
            // that is not WasapiIn.
            StopWasapi();

            // Output is always 16-bit PCM at the pipeline's clock rate and channel count. Capture
            // asks for this format, but the device may report another one.
            OutputWaveFormat = new WaveFormat(OutputFormat.ClockRate, bits: 16, OutputFormat.ChannelCount);
            OutputBytesPerMillisecond = OutputWaveFormat.AverageBytesPerSecond / 1000;

            INAWaveIn wasapi;
            if (!ConfigInternal.EmulateDeviceFlags.HasFlag(EmulateDevice.EmulateSource))
            {
                var capture = new NAWasapiCapture(device, ConfigInternal.NAudioSourceEventSync, (int)ConfigInternal.NAudioSourceBufferSize.TotalMilliseconds, Log);
                capture.ShareMode = AudioClientShareMode.Shared;
                capture.WaveFormat = OutputWaveFormat;
                wasapi = capture;
            }
            else
            {
                wasapi = new NASignalGenerator(OutputWaveFormat);
            }

            // Only 16-bit and 32-bit float input can be converted by ConvertToValidBuffer. Other
            // sample sizes fail the start.
            if (wasapi.WaveFormat.BitsPerSample != 32 && wasapi.WaveFormat.BitsPerSample != 16)
            {
                var ex = new Exception($"WASAPI wave format {NAHelpers.Trace(wasapi.WaveFormat)} not supported");
                Log.ERROR(ex);
                throw ex;
            }

            m_ignoreInputTimestamp = ConfigInternal.NAudioFlags.HasFlag(NAAudioFlags.IgnoreCaptureInputTimestamp);

            // WasapiIn is published before the handler is subscribed and recording starts. The
            // first event then passes the sender check in the handler.
            WasapiIn = wasapi;
            WasapiInWaveFormat = wasapi.WaveFormat;

            if (wasapi is NASignalGenerator)
                wasapi.DataAvailable += WasapiIn_DataAvailableSignalGenerator;
            else
                wasapi.DataAvailable += WasapiIn_DataAvailable;

            NAHelpers.TryStartRecording(wasapi, a_throw: true);

            Func<string, string> log = (s) => $"NASource({GetHashCode()}){s}: Using device {NAHelpers.GetDeviceName(device)}, " +
                $"wave={NAHelpers.Trace(wasapi.WaveFormat)}, waveMix={NAHelpers.TraceMixFormat(device)}";
            Log.TRACE(() => log(null));
        }

        /// <summary>
        /// Stop Wasapi Capture
        /// </summary>
        private void StopWasapi()
        {
            // The field is cleared first, so events that are still in flight from the old capture
            // fail the sender check and are ignored.
            var wasapi = WasapiIn;
            WasapiIn = null;

            if (wasapi != null)
            {
                if (wasapi is NASignalGenerator)
                    wasapi.DataAvailable -= WasapiIn_DataAvailableSignalGenerator;
                else
                    wasapi.DataAvailable -= WasapiIn_DataAvailable;

                // Stop and dispose errors are swallowed so teardown always completes and the field
                // stays cleared.
                try { wasapi.StopRecording(); wasapi.Dispose(); }
                catch { }
            }

            // The next capture sets up buffers and conversion anew for its own wave format.
            WasapiInBuffer = null;
        }
        #endregion
    }
}
