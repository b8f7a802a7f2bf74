/*
 * Reads properties of NAudio Core Audio endpoints, enumerates WASAPI endpoints and merges them
 * into ATTAudioDeviceInfo entries, and also holds a few PCM and volume conversions and trace
 * formatters. Name, form factor and VID/PID lookups go through caches keyed by endpoint ID, and
 * those caches keep their entries until ClearDevicePropertyCache is called. EnumerateAudioDevices
 * groups endpoints by the VID/PID from FindHIDDeviceInfo. It pairs capture and render endpoints of
 * a group into composite entries and lists the rest singly. Passing its result to
 * UpdateRenderDeviceIdCache fills the name-to-ID map that GetCachedRenderDevice reads. Every
 * enumeration call builds a fresh MMDeviceEnumerator on a thread-pool task, blocks on it, and
 * returns empty or null when ConfigInternal.DisableHardwareDevices is set or anything throws.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using NAudio.Wave;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    /// <summary>
    /// All members are static, and the caches below are shared process-wide by every caller, so
    /// they use concurrent dictionaries or copy-on-write swaps rather than locking on reads.
    /// </summary>
    internal static class NAHelpers
    {
        #region Fields

        /// <summary>
        /// AUDCLNT_STREAMFLAGS_AUTOCONVERTPCM and AUDCLNT_STREAMFLAGS_SRC_DEFAULT_QUALITY, which NAudio 1.10 does not name.
        /// </summary>
        internal const AudioClientStreamFlags AUTOCONVERTPCM = (AudioClientStreamFlags)unchecked((int)0x80000000);
        internal const AudioClientStreamFlags SRC_DEFAULT_QUALITY = (AudioClientStreamFlags)0x08000000;

        private static readonly PropertyKey PKEY_AudioEndpoint_FormFactor =
            new PropertyKey(new Guid(0x1da5d803u, 0xd492, 0x4edd, 0x8c, 0x23, 0xe0, 0xc0, 0xff, 0xee, 0x7f, 0x0E), 0);

        /// <summary>
        /// Maps an endpoint ID to the name GetDeviceName found. Only non-blank names are stored, so
        /// a device without a name is read again on each call, and a renamed endpoint keeps its old
        /// name here until ClearDevicePropertyCache runs.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> m_deviceNameCache =
            new(StringComparer.Ordinal);

        /// <summary>
        /// Maps an endpoint ID to the result of GetFormFactor; a read that throws is not stored.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ATTAudioDeviceInfo.DeviceFormFactor> m_formFactorCache =
            new(StringComparer.Ordinal);

        /// <summary>
        /// Stored in m_vidPidCache when no VID/PID was found; FindHIDDeviceInfo checks for it by
        /// reference and turns it back into null, so a remembered miss is not searched for again.
        /// </summary>
        private static readonly Tuple<ushort, ushort> s_vidPidNone = Tuple.Create((ushort)0, (ushort)0);

        /// <summary>
        /// The key is the endpoint ID plus '#g' or '#p', because the remote-audio grouping fallback
        /// can give a different answer for the same device; e.g. ID X looked up with grouping is
        /// stored under 'X#g'.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Tuple<ushort, ushort>> m_vidPidCache =
            new(StringComparer.Ordinal);

        /// <summary>
        /// Base of the exponential curve in GetScaledVolume.
        /// </summary>
        private const float scale_exp = 15f;

        private static readonly Guid PKEY_Property0 = new Guid("233164c8-1b2c-4c7d-bc68-b671687a2567");

        private static readonly Guid PKEY_Property1 = new Guid("b3f8fa53-0004-438e-9003-51a46e139bfc");

        /// <summary>
        /// Captures the text after 'vid_' up to the next '&amp;' and after 'pid_' up to the next
        /// '&amp;' or '#', ignoring case; e.g. 'USB\VID_12AB&amp;PID_34CD&amp;MI_00' gives Vid
        /// '12AB' and Pid '34CD'.
        /// </summary>
        private static readonly Regex m_mmdevicePropertyParse = new Regex(@"vid_(?<Vid>[^&]*)&pid_(?<Pid>[^&#]*)", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Shared read-only empty results are returned when hardware is disabled or enumeration
        /// fails, so callers get a list rather than null.
        /// </summary>
        private static readonly IReadOnlyList<MMDevice> m_emptyAudioEndPoints = new List<MMDevice>().AsReadOnly();

        private static readonly IReadOnlyList<string> m_emptyAudioEndpointNames = new List<string>().AsReadOnly();

        /// <summary>
        /// Maps a render friendly name to an endpoint ID. A map is never changed after it is
        /// published here; writers build a new dictionary and swap the reference under
        /// m_renderDeviceCacheLock, and volatile lets GetCachedRenderDevice read the current map
        /// without the lock.
        /// </summary>
        private static volatile IReadOnlyDictionary<string, string> m_renderDeviceIdByName =
            new Dictionary<string, string>(StringComparer.Ordinal);

        private static readonly object m_renderDeviceCacheLock = new object();

        private static readonly IReadOnlyList<ATTAudioDeviceInfo> m_emptyAudioDevices = new List<ATTAudioDeviceInfo>().AsReadOnly();

        /// <summary>
        /// Line of 100 dashes that frames each block in both TraceDevices overloads.
        /// </summary>
        private static readonly string m_seperator = new string('-', 100);
        #endregion

        /// <summary>
        /// Threshold in milliseconds for TraceSlow on call paths; TraceSlowDeviceEnumMs is the
        /// threshold used inside this class for enumeration and capability checks.
        /// </summary>
        public const long TraceSlowCallPathMs = 250;

        public const long TraceSlowDeviceEnumMs = 500;

        /// <summary>
        /// Logger for the slow-call traces of this class; it starts as whatever
        /// ATLogVerifier.Verify returns for null and is replaced through SetLog.
        /// </summary>
        private static IATLog Log { get; set; } = ATLogVerifier.Verify<IATLog>(null);

        // Device form factor values as defined by Windows (PKEY_AudioEndpoint_FormFactor)
        private enum EndpointFormFactor : uint
        {
            RemoteNetworkDevice = 0,
            Speakers = 1,
            LineLevel = 2,
            Headphones = 3,
            Microphone = 4,
            Headset = 5,
            Handset = 6,
            UnknownDigitalPassthrough = 7,
            SPDIF = 8,
            DigitalAudioDisplayDevice = 9,
            UnknownFormFactor = 10,
            EndpointFormFactor_enum_count = 11
        }

        #region Custom Methods and Extentions

        /// <summary>
        /// Replaces the shared logger for all later calls; the argument passes through
        /// ATLogVerifier.Verify, the same as the initial value.
        /// </summary>
        public static void SetLog(IATLog? a_log)
        {
            Log = ATLogVerifier.Verify(a_log);
        }

        /// <summary>
        /// Clears cached AudioProperty results
        /// </summary>
        public static void ClearDevicePropertyCache()
        {
            // Clearing all three caches forces the next name, form factor and VID/PID lookups to
            // read the device properties again.
            m_deviceNameCache.Clear();
            m_formFactorCache.Clear();
            m_vidPidCache.Clear();
        }

        /// <summary>
        /// Converts float interleaved audio data to short interleaved audio data
        /// </summary>
        public static void ConvertFloatDataToShortData(byte[] floatData, int floatIndex, VALMEBEX.IceLink.DataBuffer shortData,
            int shortIndex, int sampleCount)
        {
            // Each pass reads one 32-bit float and writes one 16-bit sample, so the source index
            // advances by 4 bytes and the destination by 2. For sampleCount 3 from index 0, the
            // loop reads bytes 0 to 11 and writes bytes 0 to 5. floatData must hold floatIndex + 4
            // * sampleCount bytes, or BitConverter throws.
            for (int i = 0; i < sampleCount; i++)
            {
                var shortValue = VALMEBEX.IceLink.SoundUtility.ShortFromFloat(BitConverter.ToSingle(floatData, floatIndex));
                shortData.Write16(shortValue, shortIndex);
                floatIndex += sizeof(float);
                shortIndex += sizeof(short);
            }
        }

        /// <summary>
        /// Downmixes interleaved 16-bit PCM with three or more channels to interleaved 16-bit
        /// stereo and returns the new byte length. Mono and stereo input come back unchanged, with
        /// the same buffer and length, so a mono stream stays mono.
        /// </summary>
        public static int ConvertMultiChannelToStereo(int channels, byte[] buffer, int length, out byte[] convertedBuffer)
        {
            if (channels < 3)
            {
                convertedBuffer = buffer;
                return length;
            }

            int bytesPerFrame = channels * 2; // every sample is 2 bytes
            // Integer division drops a trailing partial frame; e.g. 6 channels and length 120 give
            // 12 bytes per frame, 10 frames and 40 output bytes.
            int frameCount = length / bytesPerFrame;
            int convertedLength = frameCount * 2 * 2; // stereo : every sample is 2 bytes

            convertedBuffer = new byte[convertedLength];

            for (int frameIdx = 0; frameIdx < frameCount; frameIdx++)
            {
                int baseIdx = frameIdx * bytesPerFrame;
                int left = ReadChannel(buffer, baseIdx, 0), right = ReadChannel(buffer, baseIdx, 1);

                // With three channels the third is halved and then averaged with each side; e.g. L
                // 1000, R 2000 and C 3000 give center 1500, left 1250 and right 1750.
                if (channels == 3)
                {
                    int center = ReadChannel(buffer, baseIdx, 2) / 2;
                    left = (left + center) / 2;
                    right = (right + center) / 2;
                }
                else if (channels == 4)
                {
                    // With four channels the third channel is averaged into the left side and the
                    // fourth into the right.
                    int rear = ReadChannel(buffer, baseIdx, 2), rear2 = ReadChannel(buffer, baseIdx, 3);
                    left = (left + rear) / 2;
                    right = (right + rear2) / 2;
                }
                else
                {
                    // For 5 or more channels the layout is taken as L, R, C, LFE, rear L, rear R
                    // (and side L/R for 8). The sum is divided by the number of terms so it stays
                    // near 16-bit range. Counts of 5, 6 or 7 all take the 6-channel path; with 5
                    // channels channel 4 feeds both sides as the rear.
                    int center = ReadChannel(buffer, baseIdx, 2), lfe = ReadChannel(buffer, baseIdx, 3);
                    // Center and LFE are averaged once and added to both sides. E.g. 6 channels
                    // with L 400, R 200, C 800, LFE 0, rear L 400 and rear R 0 give left (400 +
                    // 400 + 400) / 4 = 300 and right (200 + 400 + 0) / 4 = 150.
                    left += (center + lfe) / 2;
                    right += (center + lfe) / 2;
                    left += ReadChannel(buffer, baseIdx, 4);
                    right += ReadChannel(buffer, baseIdx, channels > 5 ? 5 : 4);

                    if (channels == 8)
                    {
                        left += ReadChannel(buffer, baseIdx, 6);
                        right += ReadChannel(buffer, baseIdx, 7);
                        left /= 5; right /= 5;
                    }
                    else
                    {
                        left /= 4; right /= 4;
                    }
                }

                // Copy stereo frame to destination
                BitConverter.GetBytes((short)left).CopyTo(convertedBuffer, frameIdx * 2 * 2);
                // Each output frame is 4 bytes, with left at offset frameIdx * 4 and right two
                // bytes after it. The short cast keeps the low 16 bits of each sum, and
                // BitConverter writes in the machine's byte order, the same order ReadChannel
                // reads.
                BitConverter.GetBytes((short)right).CopyTo(convertedBuffer, frameIdx * 2 * 2 + 2);
            }

            return convertedLength;
        }

        /// <summary>
        /// Reads the 16-bit sample of the given channel in the frame that starts at byte index, in
        /// the machine's byte order.
        /// </summary>
        static private int ReadChannel(byte[] buffer, int index, int channel)
        {
            return BitConverter.ToInt16(buffer, index + 2 * channel);
        }

        /// <summary>
        /// Maps a linear 0 to 1 value onto (15^v - 1) / 14, which is 0 at 0, 1 at 1 and rises
        /// slowly at first; e.g. 0.5 gives (3.873 - 1) / 14, about 0.205. Values at or beyond
        /// either end are clamped to 0 or 1, and a NaN input fails both checks and yields NaN.
        /// </summary>
        public static float GetScaledVolume(float a_volume, bool a_capture = false)
        {
            if (a_volume <= 0f)
                return 0f;
            if (a_volume >= 1f)
                return 1f;

            // do exponential scaling
            return (float)(Math.Pow(scale_exp, a_volume) - 1) / (scale_exp - 1);
        }

        /// <summary>
        /// Builds the 'NA-TIMING' line that FindHIDDeviceInfo appends to its trace buffer. The
        /// member name comes from the caller, and the device name comes from GetDeviceName, so it
        /// may be served from the name cache.
        /// </summary>
        private static string GetTimingTrace(this MMDevice a_this, Stopwatch? a_sw,
                [CallerMemberName] string? a_memberName = null)
            => $"NA-TIMING({a_sw?.ElapsedMilliseconds} ms): {a_memberName}({a_this.GetDeviceName()})";

        /// <summary>
        /// Emits NA-TIMING when <see cref="Stopwatch"/> exceeds <paramref name="a_thresholdMs"/>.
        /// <code>a_log.TraceSlow(sw, NAHelpers.TraceSlowCallPathMs, () => $"NA_startRecording({a_deviceName})");</code>
        /// </summary>
        public static void TraceSlow(this IATLog? a_this, Stopwatch? a_sw, long a_thresholdMs,
                Func<object?>? a_msgFunc = null,
                [CallerMemberName] string? a_memberName = null,
                [CallerFilePath] string? a_filePath = null,
                [CallerLineNumber] int a_lineNumber = 0)
        {
            // A null logger or stopwatch makes this call do nothing, so callers can pass the
            // shared Log and a stopwatch without checks.
            if (a_this is null || a_sw is null)
            {
                return;
            }

            // Elapsed time is read once, so the threshold test and the logged value agree even
            // while the stopwatch still runs; e.g. 600 ms against a 500 ms threshold logs, 499 ms
            // does not.
            long elapsedMs = a_sw.ElapsedMilliseconds;
            if (elapsedMs < a_thresholdMs)
            {
                return;
            }

            // The message is built inside a lambda handed to TRACE, so a_msgFunc runs only when
            // TRACE invokes that lambda; an empty or null extra text gives just 'NA-TIMING(n ms)'.
            // The caller's member, file and line are passed on so the trace points at the caller
            // rather than here.
            a_this.TRACE(
                    () =>
                    {
                        string? extra = a_msgFunc?.Invoke()?.ToString();
                        return string.IsNullOrEmpty(extra)
                            ? $"NA-TIMING({elapsedMs} ms)"
                            : $"NA-TIMING({elapsedMs} ms): {extra}";
                    },
                    ATLogEventType.Auto,
                    ATLogLevel.DebugHigh,
                    a_memberName,
                    a_filePath,
                    a_lineNumber);
        }

        /// <summary>
        /// Reads PKEY_AudioEndpoint_FormFactor and maps it to the coarser
        /// ATTAudioDeviceInfo.DeviceFormFactor, caching by endpoint ID. Headphones count as
        /// Speaker. Line level, S/PDIF, digital passthrough, unknown values and a missing property
        /// all give Unknown. A null device or any exception also gives Unknown, which is not
        /// cached.
        /// </summary>
        public static ATTAudioDeviceInfo.DeviceFormFactor GetFormFactor(this MMDevice a_this)
        {
            try
            {
                if (a_this != null)
                {
                    // An empty ID bypasses the cache for both reading and writing, so such a
                    // device is read again each time.
                    string id = a_this.ID;
                    if (!string.IsNullOrEmpty(id) &&
                        m_formFactorCache.TryGetValue(id, out var cached))
                    {
                        return cached;
                    }

                    var result = ATTAudioDeviceInfo.DeviceFormFactor.Unknown;
                    var deviceFormFactor = EndpointFormFactor.UnknownFormFactor;
                    if (a_this.Properties.Contains(PropertyKeys.PKEY_AudioEndpoint_FormFactor))
                    {
                        // The boxed value is unboxed as uint before the enum cast, so a property
                        // of any other type throws here and ends in the catch.
                        deviceFormFactor = (EndpointFormFactor)(uint)a_this.Properties[PropertyKeys.PKEY_AudioEndpoint_FormFactor].Value;
                    }

                    // determine form factor
                    switch (deviceFormFactor)
                    {
                        case EndpointFormFactor.RemoteNetworkDevice:
                            result = ATTAudioDeviceInfo.DeviceFormFactor.RemoteDevice;
                            break;

                        case EndpointFormFactor.Speakers:
                        case EndpointFormFactor.Headphones:
                            result = ATTAudioDeviceInfo.DeviceFormFactor.Speaker;
                            break;

                        case EndpointFormFactor.Microphone:
                            result = ATTAudioDeviceInfo.DeviceFormFactor.Microphone;
                            break;

                        case EndpointFormFactor.Headset:
                            result = ATTAudioDeviceInfo.DeviceFormFactor.Headset;
                            break;

                        case EndpointFormFactor.Handset:
                            result = ATTAudioDeviceInfo.DeviceFormFactor.Handset;
                            break;

                        case EndpointFormFactor.DigitalAudioDisplayDevice:
                            result = ATTAudioDeviceInfo.DeviceFormFactor.HDMI;
                            break;
                    }

                    if (!string.IsNullOrEmpty(id))
                    {
                        m_formFactorCache[id] = result;
                    }

                    return result;
                }
            }
            catch
            {
            }

            return ATTAudioDeviceInfo.DeviceFormFactor.Unknown;
        }

        /// <summary>
        /// Returns the interface friendly name (PKEY_DeviceInterface_FriendlyName). Blank values, a
        /// null device and any exception all give an empty string rather than null.
        /// </summary>
        public static string GetDeviceFriendlyName(this MMDevice a_this)
        {
            try
            {
                if (a_this != null)
                {
                    string? result = null;
                    // method: Convert.ToString(...)
                    result = Convert.ToString(a_this.Properties[PropertyKeys.PKEY_DeviceInterface_FriendlyName]?.Value);
                    if (!string.IsNullOrWhiteSpace(result))
                    {
                        return result;
                    }
                }
            }
            catch
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Works like GetDeviceFriendlyName but reads the endpoint's own friendly name
        /// (PKEY_Device_FriendlyName); GetDeviceName tries it first.
        /// </summary>
        public static string GetFriendlyName(this MMDevice a_this)
        {
            try
            {
                if (a_this != null)
                {
                    string? result = null;
                    // method: Convert.ToString(...)
                    result = Convert.ToString(a_this.Properties[PropertyKeys.PKEY_Device_FriendlyName]?.Value);
                    if (!string.IsNullOrWhiteSpace(result))
                    {
                        return result;
                    }
                }
            }
            catch
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Resolves the display name that serves as a key across this class: first the cached value
        /// for the ID, then GetFriendlyName, then GetDeviceFriendlyName. Only a non-blank result is
        /// cached and returned; if both names are blank, the method returns empty and tries again
        /// on the next call.
        /// </summary>
        public static string GetDeviceName(this MMDevice a_this)
        {

            // IMPORTANT !!!
            // The caller of this method is responsible for disposing as audio processing could be running  - bad things can happen.
            try
            {
                if (a_this != null)
                {
                    string id = a_this.ID;
                    if (!string.IsNullOrEmpty(id) && m_deviceNameCache.TryGetValue(id, out var cachedName))
                    {
                        return cachedName;
                    }

                    string? result = null;
                    result = a_this.GetFriendlyName();
                    // The assignment inside the condition runs only when the first name is blank,
                    // so result ends up holding whichever name was found; the empty branch is
                    // taken only when both names are blank.
                    if (string.IsNullOrWhiteSpace(result) && string.IsNullOrWhiteSpace(result = a_this.GetDeviceFriendlyName()))
                    {
                        // skip
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(id))
                        {
                            m_deviceNameCache[id] = result;
                        }

                        return result;
                    }
                }
            }
            catch
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Names a composite in/out pair. The capture endpoint's interface friendly name is
        /// preferred, whichever argument it is. If neither device is capture or that name is blank,
        /// GetDeviceName of the first and then the second device is used. Null arguments or
        /// exceptions give an empty string, which EnumerateAudioDevices treats as a reason not to
        /// merge.
        /// </summary>
        public static string GetCompositeDeviceName(MMDevice a_device1, MMDevice a_device2)
        {
            try
            {
                if (a_device1 != null && a_device2 != null)
                {
                    string? name = default;
                    if (a_device1.DataFlow == DataFlow.Capture)
                    {
                        name = a_device1.GetDeviceFriendlyName();
                    }
                    else if (a_device2.DataFlow == DataFlow.Capture)
                    {
                        name = a_device2.GetDeviceFriendlyName();
                    }

                    if (string.IsNullOrWhiteSpace(name))
                    {
                        name = a_device1.GetDeviceName();
                    }
                    if (string.IsNullOrWhiteSpace(name))
                    {
                        name = a_device2.GetDeviceName();
                    }

                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        return name;
                    }
                }
            }
            catch
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the endpoint ID, or empty for a null device or when reading the ID throws.
        /// </summary>
        public static string GetDeviceID(this MMDevice a_this)
        {
            // IMPORTANT !!!
            // The caller of this method is responsible for disposing as audio processing could be running  - bad things can happen.
            try
            {
                if (a_this != null)
                {
                    return a_this.ID;
                }
            }
            catch
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads PKEY_Device_DeviceDesc as text; a missing value converts to empty, and a null
        /// device or an exception also gives empty.
        /// </summary>
        public static string GetDescription(this MMDevice a_this)
        {
            // IMPORTANT !!!
            // The caller of this method is responsible for disposing as audio processing could be running  - bad things can happen.
            try
            {
                if (a_this != null)
                {
                    return Convert.ToString(a_this.Properties[PropertyKeys.PKEY_Device_DeviceDesc]?.Value);
                }
            }
            catch
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Two endpoints are equal when they are the same reference, including both null, or when
        /// both their IDs and their names match ordinally. A null default passed from
        /// EvaluateDeviceCaps therefore never matches a real device.
        /// </summary>
        public static bool DeviceEquals(this MMDevice a_this, MMDevice a_device)
        {
            if (a_this == a_device)
            {
                return true;
            }
            else if (a_this == null || a_device == null)
            {
                return false;
            }

            // IMPORTANT !!!
            // The caller of this method is responsible for disposing as audio processing could be running  - bad things can happen.
            try
            {
                var a1 = a_this.GetDeviceID();
                var a2 = a_device.GetDeviceID();
                var n1 = a_this.GetDeviceName();
                var n2 = a_device.GetDeviceName();
                return string.Equals(a1, a2) && string.Equals(n1, n2);
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Looks for a USB vendor and product ID in the endpoint's properties and returns them as
        /// (vid, pid), or null. With a_groupRemoteAudio set, two remote endpoints that carry no
        /// such ID can get a fixed tuple so they land in one group. A supplied a_sbTrace turns the
        /// cache off and collects exceptions and timing.
        /// </summary>
        public static Tuple<ushort, ushort>? FindHIDDeviceInfo(this MMDevice a_device, bool a_groupRemoteAudio = false, StringBuilder? a_sbTrace = null)
        {
            if (a_device == null)
            {
                return null;
            }

            string? cacheKey = null;
            // Only cache when we are collecting with out an StringBuilder; otherwise we need the trace of all properties.
            if (a_sbTrace == null)
            {
                try
                {
                    var deviceId = a_device.ID;
                    if (!string.IsNullOrEmpty(deviceId))
                    {
                        // Each grouping mode has its own key; a cached miss is the s_vidPidNone
                        // sentinel and is returned as null without touching the property store.
                        cacheKey = a_groupRemoteAudio ? $"{deviceId}#g" : $"{deviceId}#p";
                        if (m_vidPidCache.TryGetValue(cacheKey, out var cachedVidPid))
                        {
                            return ReferenceEquals(cachedVidPid, s_vidPidNone) ? null : cachedVidPid;
                        }
                    }
                }
                catch
                {
                }
            }

            var result = default(Tuple<ushort, ushort>?);
            // IMPORTANT !!!
            // to get this information, the device has to me in the ACTIVE state - otherwise a COM exception is thrown
            var sw = Stopwatch.StartNew();
            try
            {
                // IMPORTANT !!!
                // The caller of this method is responsible for disposing as audio processing could be running  - bad things can happen.

                // Even though documentation mentions only to GetStringValue as the "friendly name""  the other options cannot be evaluated for anything but ACTIVE
                // devices which would make the temporary exported values invalid.
                try
                {
                    // Reading a property can throw for a given index, so each index has its own
                    // try and the scan goes on; the loop stops at the first property that yields a
                    // valid ID.
                    var count = a_device.Properties.Count;
                    a_sbTrace?.AppendLine($"prop-count: {count}");
                    for (int i = 0; i < count && result == null; i++)
                    {
                        try
                        {
                            var value = a_device.Properties[i];
                            if (value != null)
                            {
                                var key = value.Key;
                                // Only properties in the two fixed property-set GUIDs are parsed,
                                // and values that are not strings are ignored.
                                if (value.Key.formatId == PKEY_Property0 || value.Key.formatId == PKEY_Property1)
                                {
                                    // possible value:
                                    //   {USB\VID_049F&PID_1040&MI_00\POLYCOM#SEARCH

                                    switch (value.Value)
                                    {
                                        case string strValue:
                                            if (strValue != null && !string.IsNullOrEmpty(strValue))
                                            {
                                                var match = m_mmdevicePropertyParse.Match(strValue);
                                                if (match != null && match.Success)
                                                {
                                                    var group0 = match.Groups["Vid"];
                                                    var group1 = match.Groups["Pid"];
                                                    // Both captures must parse as a hexadecimal ushort
                                                    // and be non-zero; e.g. '12AB' gives 0x12AB. An
                                                    // empty capture, a '0x' prefix or a value above
                                                    // 0xFFFF fails, and the scan moves on.
                                                    if (ushort.TryParse(group0.Value, System.Globalization.NumberStyles.HexNumber, null, out var vid) &&
                                                        vid != 0 &&
                                                        ushort.TryParse(group1.Value, System.Globalization.NumberStyles.HexNumber, null, out var pid) &&
                                                        pid != 0)
                                                    {
                                                        result = Tuple.Create(vid, pid);
                                                    }
                                                }
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // proceed.
                            a_sbTrace?.AppendLine($"Enum-idx{i}-ex: {e.Message}");
                        }
                    }
                }
                catch (Exception e)
                {
                    // proceed.
                    a_sbTrace?.AppendLine($"VidPid-ex: {e.Message}");
                }

                // This fallback runs only when no ID was found and grouping was requested. It
                // applies to an endpoint reported as RemoteDevice whose ID ends with the fixed
                // suffix for its data flow, one suffix for capture and one for render. Both
                // endpoints get the same tuple and so share a group. Its product ID 0 never comes
                // from the parsing path above, so they cannot share a key with a parsed device.
                if (result == null && a_groupRemoteAudio)
                {
                    // ATT AUX Separate <= this one does not have it. group by FormFactor.RemoteNetworkDevice.
                    // \\?\SWD#MMDEVAPI#{0.0.0.00000000}.{62e083ce-ec52-4e09-82e7-59ecfd274a5a}#{6C26BA7D-F0B2-4225-B422-8168C5261E45}
                    // \\?\SWD#MMDEVAPI#{0.0.1.00000000}.{aad7fe81-e83b-4fc4-bb59-b0b53fbfa907}#{A3ED9185-1E02-411C-B11B-05D92F25CEF4}
                    try
                    {
                        // IMPORTANT !!!
                        // The caller of this method is responsible for disposing as audio processing could be running  - bad things can happen.
                        var fFactor = a_device.GetFormFactor();
                        if (fFactor == ATTAudioDeviceInfo.DeviceFormFactor.RemoteDevice)
                        {
                            // IMPORTANT !!!
                            // The caller of this method is responsible for disposing as audio processing could be running  - bad things can happen.
                            if ((a_device.DataFlow == DataFlow.Capture && a_device.ID.EndsWith(@"{A3ED9185-1E02-411C-B11B-05D92F25CEF4}")) ||
                                (a_device.DataFlow == DataFlow.Render && a_device.ID.EndsWith(@"{6C26BA7D-F0B2-4225-B422-8168C5261E45}")))
                            {
                                result = Tuple.Create((ushort)0x045E, (ushort)0);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // proceed.
                        a_sbTrace?.AppendLine($"FormFactor-ex: {e.Message}");
                    }
                }
            }
            finally
            {
                // The ?. operator skips evaluating its argument when the buffer is null, so
                // GetTimingTrace runs only when a trace buffer was passed; the timing is not sent
                // to the log.
                sw.Stop();
                a_sbTrace?.AppendLine(a_device.GetTimingTrace(sw));
            }

            // cacheKey is set only on the uncached path without a trace buffer. A miss is stored
            // as the sentinel so it is remembered too, and because exceptions in the scan are
            // swallowed, a failed read is also kept as a miss until ClearDevicePropertyCache.
            if (cacheKey != null)
            {
                m_vidPidCache[cacheKey] = result ?? s_vidPidNone;
            }

            return result;
        }

        /// <summary>
        /// Lists the endpoints that match the data flow and state mask. The enumerator is created
        /// and used on a thread-pool task while the caller blocks on Result. Any exception, which
        /// Result wraps in an AggregateException, is swallowed and the shared empty list is
        /// returned. ToList runs inside the task, so the caller gets a finished snapshot.
        /// </summary>
        public static IReadOnlyList<MMDevice> EnumerateAudioEndPoints(DataFlow a_dataFlow, DeviceState a_stateMask)
        {
            try
            {
                if (ConfigInternal.DisableHardwareDevices)
                {
                    return m_emptyAudioEndPoints;
                }
                return Task.Run(() =>
                {
                    var enumerator = new MMDeviceEnumerator();
                    return enumerator.EnumerateAudioEndPoints(a_dataFlow, a_stateMask).ToList();
                }).Result;
            }
            catch
            {
            }

            return m_emptyAudioEndPoints;
        }

        /// <summary>
        /// Runs the same enumeration as EnumerateAudioEndPoints but keeps only GetDeviceName
        /// values, taken inside the task; an endpoint without a name appears as an empty string.
        /// </summary>
        public static IReadOnlyList<string> EnumerateAudioEndPointNames(DataFlow a_dataFlow, DeviceState a_stateMask)
        {
            try
            {
                if (ConfigInternal.DisableHardwareDevices)
                {
                    return m_emptyAudioEndpointNames;
                }
                return Task.Run(() =>
                {
                    var enumerator = new MMDeviceEnumerator();
                    return enumerator.EnumerateAudioEndPoints(a_dataFlow, a_stateMask)
                        .Select(d => d.GetDeviceName()).ToList();
                }).Result;
            }
            catch
            {
            }

            return m_emptyAudioEndpointNames;
        }

        /// <summary>
        /// Returns the default endpoint for the flow and role, or null when hardware is disabled or
        /// the lookup throws for any reason.
        /// </summary>
        public static MMDevice? GetDefaultAudioEndpoint(DataFlow a_dataFlow, Role a_role)
        {
            try
            {
                if (ConfigInternal.DisableHardwareDevices)
                {
                    return null;
                }
                return Task.Run(() =>
                {
                    var enumerator = new MMDeviceEnumerator();
                    return enumerator.GetDefaultAudioEndpoint(a_dataFlow, a_role);
                }).Result;
            }
            catch
            {
            }
            return null;

        }

        /// <summary>
        /// Returns only the default endpoint's name. Null means hardware is disabled or the lookup
        /// failed, while an endpoint without a name gives an empty string instead.
        /// </summary>
        public static string? GetDefaultAudioEndpointName(DataFlow a_dataFlow, Role a_role)
        {
            try
            {
                if (ConfigInternal.DisableHardwareDevices)
                {
                    return null;
                }
                return Task.Run(() =>
                {
                    var enumerator = new MMDeviceEnumerator();
                    return enumerator.GetDefaultAudioEndpoint(a_dataFlow, a_role).GetDeviceName();
                }).Result;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Opens an endpoint by ID in whatever state it is in; returns null when hardware is
        /// disabled or the call fails for any reason.
        /// </summary>
        public static MMDevice? GetAudioEndpoint(string a_deviceID)
        {
            try
            {
                if (ConfigInternal.DisableHardwareDevices)
                {
                    return null;
                }
                return Task.Run(() =>
                {
                    var enumerator = new MMDeviceEnumerator();
                    return enumerator.GetDevice(a_deviceID);
                }).Result;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the render-endpoint lookup from the latest device inventory. Call immediately after
        /// <see cref="EnumerateAudioDevices"/> so ringtone playback never re-enumerates WASAPI on the SIP thread.
        /// </summary>
        public static void UpdateRenderDeviceIdCache(IReadOnlyList<ATTAudioDeviceInfo>? a_devices)
        {
            // A null list leaves the previous map in place, while an empty list replaces it with
            // an empty map.
            try
            {
                if (a_devices == null)
                {
                    return;
                }

                var map = new Dictionary<string, string>(StringComparer.Ordinal);
                foreach (var dev in a_devices)
                {
                    // Only active render or composite entries are mapped, keyed by RenderName. A
                    // later entry with the same name overwrites an earlier one; e.g. two active
                    // entries both named 'Speakers' leave the RenderID of the second.
                    if (dev == null || !dev.IsActive)
                    {
                        continue;
                    }

                    if (!dev.IsRender && !dev.IsComposite)
                    {
                        continue;
                    }

                    var name = dev.RenderName;
                    var id = dev.RenderID;
                    if (!string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(id))
                    {
                        map[name] = id;
                    }
                }

                // The new map is built outside the lock and published in one assignment, so
                // readers see either the old map or the complete new one; the lock only orders
                // this swap against SetCachedRenderDevice.
                lock (m_renderDeviceCacheLock)
                {
                    m_renderDeviceIdByName = map;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Resolves a render endpoint by friendly name without running a WASAPI enumeration.
        /// Returns null if the name is not in the passive cache or the device is unavailable.
        /// </summary>
        public static MMDevice? GetCachedRenderDevice(string a_deviceName)
        {
            // A hit still opens the device by ID through GetAudioEndpoint, which builds an
            // enumerator but does not list all endpoints. An ID that no longer resolves, or a
            // device that is not Active, gives null and leaves the map entry as it is.
            if (string.IsNullOrWhiteSpace(a_deviceName))
            {
                return null;
            }

            if (!m_renderDeviceIdByName.TryGetValue(a_deviceName, out var id) || string.IsNullOrWhiteSpace(id))
            {
                return null;
            }

            var device = GetAudioEndpoint(id);
            if (device == null || device.State != DeviceState.Active)
            {
                return null;
            }

            return device;
        }

        /// <summary>
        /// Adds or changes one name-to-ID entry by copy-on-write: under the lock, a copy holding
        /// the new entry replaces the published map, so readers never see a dictionary while it is
        /// being changed. Blank arguments are ignored, and an unchanged entry returns early without
        /// allocating. A later UpdateRenderDeviceIdCache replaces the whole map, which drops
        /// entries added here that are missing from its device list.
        /// </summary>
        public static void SetCachedRenderDevice(string a_deviceName, string a_deviceId)
        {
            if (string.IsNullOrWhiteSpace(a_deviceName) || string.IsNullOrWhiteSpace(a_deviceId))
            {
                return;
            }

            lock (m_renderDeviceCacheLock)
            {
                if (m_renderDeviceIdByName.TryGetValue(a_deviceName, out var existing) &&
                    string.Equals(existing, a_deviceId, StringComparison.Ordinal))
                {
                    return;
                }

                var updated = new Dictionary<string, string>(m_renderDeviceIdByName.Count + 1, StringComparer.Ordinal);
                foreach (var kv in m_renderDeviceIdByName)
                {
                    updated[kv.Key] = kv.Value;
                }
                updated[a_deviceName] = a_deviceId;
                m_renderDeviceIdByName = updated;
            }
        }

        /// <summary>
        /// Builds the capability flags for one endpoint. Exactly one of Active, Unplugged or
        /// Disabled comes from its state, and Disabled covers NotPresent and any other state.
        /// DefaultConsole and DefaultCommunication are added when DeviceEquals matches the given
        /// defaults. A null device gives Empty, and an exception keeps the flags set before it.
        /// </summary>
        private static ATTAudioDeviceInfo.DeviceCaps EvaluateDeviceCaps(this MMDevice? a_device, MMDevice? a_default, MMDevice? a_defaultCom)
        {
            var result = ATTAudioDeviceInfo.DeviceCaps.Empty;
            // IMPORTANT !!!
            // to get this information, the device has to me in the ACTIVE state - otherwise a COM exception is thrown
            var sw = Stopwatch.StartNew();
            try
            {
                if (a_device != null)
                {
                    // IMPORTANT !!!
                    // The caller of this method is responsible for disposing as audio processing could be running  - bad things can happen.
                    switch (a_device.State)
                    {
                        case DeviceState.Active:
                            result |= ATTAudioDeviceInfo.DeviceCaps.Active; break;

                        case DeviceState.Unplugged:
                            result |= ATTAudioDeviceInfo.DeviceCaps.Unplugged; break;

                        default:
                            result |= ATTAudioDeviceInfo.DeviceCaps.Disabled; break;
                    }

                    // IMPORTANT !!!
                    // The caller of this method is responsible for disposing as audio processing could be running  - bad things can happen.
                    if (a_device.DeviceEquals(a_default))
                    {
                        result |= ATTAudioDeviceInfo.DeviceCaps.DefaultConsole;
                    }

                    // IMPORTANT !!!
                    // The caller of this method is responsible for disposing as audio processing could be running  - bad things can happen.
                    if (a_device.DeviceEquals(a_defaultCom))
                    {
                        result |= ATTAudioDeviceInfo.DeviceCaps.DefaultCommunication;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                sw.Stop();
                // TraceSlow records this method's own name as the caller, and it traces only calls
                // that reach TraceSlowDeviceEnumMs.
                Log.TraceSlow(sw, TraceSlowDeviceEnumMs);
            }

            return result;
        }

        /// <summary>
        /// Builds the device inventory. Every Active or Unplugged endpoint of both flows is grouped
        /// by the VID/PID from FindHIDDeviceInfo with remote grouping on. Where possible, one
        /// capture and one render endpoint of a group are merged into a composite entry, and the
        /// rest become single render or capture entries. a_filter is applied to each entry before
        /// it is added, the list is sorted with ATTAudioDeviceInfo.CompareDefaultOrder, and any
        /// exception that escapes the task returns the shared empty list.
        /// </summary>
        public static IReadOnlyList<ATTAudioDeviceInfo> EnumerateAudioDevices(Predicate<ATTAudioDeviceInfo>? a_filter = null)
        {
            try
            {
                if (ConfigInternal.DisableHardwareDevices)
                {
                    return m_emptyAudioDevices;
                }
                var sw = Stopwatch.StartNew();
                try
                {
                return Task.Run(() =>
                {
                    var enumerator = new MMDeviceEnumerator();

                    // GroupBy compares tuple keys by value, so endpoints with equal VID/PID share
                    // a group even when the tuples are distinct objects, and all endpoints without
                    // an ID form one group under the null key. The query is lazy and calls
                    // FindHIDDeviceInfo for every endpoint when the foreach below first iterates
                    // it.
                    var groupedByHid = enumerator.EnumerateAudioEndPoints(DataFlow.All, DeviceState.Active | DeviceState.Unplugged).GroupBy(d => FindHIDDeviceInfo(d, true));
                    // The four defaults are fetched once and passed to every EvaluateDeviceCaps
                    // call instead of being looked up for each endpoint.
                    var defaultConsoleOut = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Console);
                    var defaultConsoleIn = enumerator.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Console);
                    var defaultComOut = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Communications);
                    var defaultComIn = enumerator.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Communications);
                    var devices = new List<ATTAudioDeviceInfo>();
                    foreach (var group in groupedByHid)
                    {
                        var endpoints = group.ToList();
                        if (endpoints.Count == 0)
                        {
                            continue;
                        }

                        // Only a real VID/PID group with at least two endpoints is considered for
                        // pairing; the null-key group is always listed singly.
                        if (group.Key != null && endpoints.Count >= 2)
                        {
                            var devicesIn = endpoints.Where(d => d.DataFlow == DataFlow.Capture).ToList();
                            var devicesOut = endpoints.Where(d => d.DataFlow == DataFlow.Render).ToList();

                            // Each pass tries to take one capture and one render endpoint out of
                            // the pools; the loop ends when either pool is empty or no pair is
                            // found.
                            while (devicesIn.Count > 0 && devicesOut.Count > 0)
                            {
                                MMDevice? inDevice = null;
                                MMDevice? outDevice = null;
                                try
                                {
                                    // In the simple case of one capture and one render endpoint,
                                    // the two are paired directly.
                                    if (devicesIn.Count == 1 && devicesOut.Count == 1)
                                    {
                                        inDevice = devicesIn[0];
                                        outDevice = devicesOut[0];
                                    }
                                    if (inDevice == null || outDevice == null)
                                    {
                                        // Next comes pairing by state: for each capture state held
                                        // by exactly one endpoint, the first render endpoint in
                                        // the same state is chosen. Groups are ordered by the
                                        // numeric DeviceState, so Active is visited before
                                        // Unplugged, and because the loop does not stop at a
                                        // match, the last matching state group wins.
                                        var groupedInDevicesByState = devicesIn.GroupBy(d => d.State);
                                        var groupedOutDevicesByState = devicesOut.GroupBy(d => d.State);
                                        foreach (var groupedInDevice in groupedInDevicesByState.OrderBy(x => x.Key))
                                        {
                                            if (groupedInDevice.Count() == 1)
                                            {
                                                var match = groupedOutDevicesByState.FirstOrDefault(x => x.Key == groupedInDevice.Key);
                                                if (match != null)
                                                {
                                                    inDevice = groupedInDevice.First();
                                                    outDevice = match.First();
                                                }
                                            }
                                        }
                                    }

                                    if (inDevice == null || outDevice == null)
                                    {
                                        // Last comes pairing by form factor, by the same rule: a
                                        // form factor held by exactly one capture endpoint is
                                        // matched with the first render endpoint of that form
                                        // factor, and the last such match wins.
                                        var groupedInDevicesByFF = devicesIn.GroupBy(d => d.GetFormFactor());
                                        var groupedOutDevicesByFF = devicesOut.GroupBy(d => d.GetFormFactor());
                                        foreach (var groupedInDevice in groupedInDevicesByFF)
                                        {
                                            if (groupedInDevice.Count() == 1)
                                            {
                                                var match = groupedOutDevicesByFF.FirstOrDefault(x => x.Key == groupedInDevice.Key);
                                                if (match != null)
                                                {
                                                    inDevice = groupedInDevice.First();
                                                    outDevice = match.First();
                                                }
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }

                                // When no pair is found, the endpoints left in the group go to the
                                // single-entry pass. A found pair is removed from the pools before
                                // its entry is built, so the loop cannot pick it again even if it
                                // is not merged below.
                                if (inDevice == null || outDevice == null)
                                {
                                    break;
                                }
                                else
                                {
                                    devicesIn.Remove(inDevice);
                                    devicesOut.Remove(outDevice);
                                }

                                try
                                {
                                    var compositeName = GetCompositeDeviceName(inDevice, outDevice);
                                    // A pair is merged only when it has a non-blank composite name
                                    // and both endpoints share a state; otherwise both stay in
                                    // endpoints and are listed singly below. The entry takes its
                                    // form factor from the capture endpoint and its VID/PID from
                                    // the group key.
                                    if (!string.IsNullOrWhiteSpace(compositeName) && inDevice.State == outDevice.State)
                                    {
                                        // IMPORTANT !!!
                                        // We will use a single device entry for compound devices adressing input and output as similar HIDs.
                                        var info = new ATTAudioDeviceInfo(
                                                compositeName,
                                                inDevice.GetDeviceName(), inDevice.GetDeviceID(),
                                                inDevice.EvaluateDeviceCaps(defaultConsoleIn, defaultComIn),
                                                outDevice.GetDeviceName(), outDevice.GetDeviceID(),
                                                outDevice.EvaluateDeviceCaps(defaultConsoleOut, defaultComOut),
                                                group.Key.Item1, group.Key.Item2, inDevice.GetFormFactor());

                                        if (a_filter == null || a_filter(info))
                                        {
                                            devices.Add(info);
                                        }

                                        // Removing the merged endpoints keeps them out of the
                                        // single-entry pass, even when the filter rejected the
                                        // composite entry.
                                        endpoints.Remove(inDevice);
                                        endpoints.Remove(outDevice);
                                    }
                                }
                                catch
                                {
                                }

                            }
                        }

                        // Each endpoint left in the group becomes a single entry. A null group key
                        // is written as VID/PID (0, 0), and an endpoint without a name is skipped
                        // entirely.
                        foreach (var endpoint in endpoints)
                        {
                            try
                            {
                                var vidpid = group.Key;
                                if (vidpid == null) { vidpid = Tuple.Create((ushort)0, (ushort)0); }
                                ATTAudioDeviceInfo? info = null;
                                var name = endpoint.GetDeviceName();
                                if (string.IsNullOrWhiteSpace(name))
                                {
                                    continue;
                                }

                                // Render endpoints fill only the output fields and capture
                                // endpoints only the input fields; any other flow yields no entry.
                                switch (endpoint.DataFlow)
                                {
                                    case DataFlow.Render:
                                        info = new ATTAudioDeviceInfo(
                                                name,
                                                null, null, null,
                                                name, endpoint.GetDeviceID(),
                                                endpoint.EvaluateDeviceCaps(defaultConsoleOut, defaultComOut),
                                                vidpid.Item1, vidpid.Item2);
                                        break;

                                    case DataFlow.Capture:
                                        info = new ATTAudioDeviceInfo(
                                                name,
                                                name, endpoint.GetDeviceID(),
                                                endpoint.EvaluateDeviceCaps(defaultConsoleIn, defaultComIn),
                                                null, null, null,
                                                vidpid.Item1, vidpid.Item2);
                                        break;

                                    default:
                                        break;
                                }

                                if (info != null)
                                {
                                    if (a_filter == null || a_filter(info))
                                    {
                                        devices.Add(info);
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }

                    devices.Sort(ATTAudioDeviceInfo.CompareDefaultOrder);
                    return devices;
                }).Result;
                }
                finally
                {
                    // The stopwatch spans the whole blocking task, so the slow trace reports the
                    // full enumeration, including every property read.
                    sw.Stop();
                    Log.TraceSlow(sw, TraceSlowDeviceEnumMs);
                }
            }
            catch
            {
            }

            return m_emptyAudioDevices;
        }

        #region Special Family Tracing CoreAudio

        /// <summary>
        /// Dumps every property of the endpoint as 'index: Key=propertyId/formatId, Value=value'
        /// for diagnostics. A failing index adds an EXCEPTION line for that index and the dump goes
        /// on, while a failure to read the count adds one line with the full exception. A null
        /// device gives an empty list.
        /// </summary>
        public static List<string> TraceProperties(this MMDevice a_device)
        {
            var result = new List<string>();
            if (a_device == null)
            {
                return result;
            }

            try
            {
                int count = a_device.Properties.Count;

                for (int i = 0; i < count; i++)
                {
                    try
                    {
                        var value = a_device.Properties[i];
                        if (value == null)
                        {
                            result.Add($"{i}: NULL");
                        }
                        else
                        {
                            result.Add($"{i}: Key={value.Key.propertyId}/{value.Key.formatId}, Value={value.Value}");
                        }
                    }
                    catch (Exception e)
                    {
                        // proceed.
                        result.Add($"{i}: EXCEPTION: {e.Message}");
                    }
                }
            }
            catch (Exception e)
            {
                result.Add($"EXCEPTION: {e}");
            }

            return result;
        }

        /// <summary>
        /// Builds a multi-line description of one endpoint from the helpers above, and each default
        /// check runs a fresh default-endpoint lookup. A VID/PID that is found is printed in
        /// four-digit hex, e.g. 0x12AB; otherwise, for an Active endpoint only, the full dump from
        /// TraceProperties is appended. An exception ends the text where it happened and appends
        /// the exception.
        /// </summary>
        public static string TraceDevice(this MMDevice a_device)
        {
            if (a_device == null)
            {
                return string.Empty;
            }

            var sb = new StringBuilder();
            try
            {
                sb.AppendFormat("FriendlyName: {0}", a_device.GetDeviceName());
                sb.AppendLine();

                sb.AppendFormat("Description: {0}", a_device.GetDescription());
                sb.AppendLine();

                sb.AppendFormat("FormFactor: {0}", a_device.GetFormFactor());
                sb.AppendLine();

                sb.AppendFormat("ID: {0}", a_device.GetDeviceID());
                sb.AppendLine();

                sb.AppendFormat("DataFlow: {0}", a_device.DataFlow);
                sb.AppendLine();

                sb.AppendFormat("State: {0}", a_device.State);
                sb.AppendLine();

                sb.AppendFormat("DeviceFriendlyName: {0}", a_device.DeviceFriendlyName);
                sb.AppendLine();

                sb.AppendFormat("IsDefaultConsole: {0}", a_device.DeviceEquals(GetDefaultAudioEndpoint(a_device.DataFlow, Role.Console)));
                sb.AppendLine();

                // This line ends without a newline, and both branches below begin with AppendLine,
                // so when neither branch applies the text ends here.
                sb.AppendFormat("IsDefaultCommunications: {0}", a_device.DeviceEquals(GetDefaultAudioEndpoint(a_device.DataFlow, Role.Communications)));

                // FindHIDDeviceInfo is called without grouping or a trace buffer, so it may be
                // answered from the '#p' cache entry.
                var vidpid = a_device.FindHIDDeviceInfo();
                if (vidpid != null)
                {
                    sb.AppendLine();
                    sb.AppendFormat("VID: 0x{0:X4}", vidpid.Item1);
                    sb.AppendLine();

                    sb.AppendFormat("PID: 0x{0:X4}", vidpid.Item2);
                }
                else if (a_device.State == DeviceState.Active)
                {
                    a_device.TraceProperties().ForEach(x =>
                    {
                        sb.AppendLine();
                        sb.Append(x);
                    });
                }
            }
            catch (Exception e)
            {
                sb.AppendFormat("EXCEPTION: {0}", e);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Calling with no argument selects this overload, because only it has a default, and then
        /// endpoints in every state are traced. The sequence is counted before it is walked so each
        /// entry can print 'i of n', which means a lazy sequence is enumerated twice.
        /// </summary>
        public static string TraceDevices(IEnumerable<MMDevice>? a_devices = null)
        {
            var sb = new StringBuilder();
            try
            {
                sb.AppendLine(m_seperator);
                sb.AppendLine("TRACE DEVICES");
                sb.AppendLine(m_seperator);

                if (a_devices == null)
                {
                    a_devices = EnumerateAudioEndPoints(DataFlow.All, DeviceState.Active | DeviceState.Disabled | DeviceState.Unplugged | DeviceState.NotPresent);
                }

                if (a_devices != null)
                {
                    var count = a_devices.Count();
                    var i = 1;
                    foreach (var device in a_devices)
                    {
                        sb.AppendFormat("{0} of {1}", i++, count);

                        sb.AppendLine();
                        sb.AppendLine(device.TraceDevice());

                        sb.AppendLine(m_seperator);
                    }
                }
            }
            catch (Exception e)
            {
                sb.AppendFormat("EXCEPTION: {0}", e);
            }

            return sb.ToString();
        }

        #endregion

        /// <summary>
        /// Uses the same framing as the MMDevice overload, but prints each entry with
        /// ATTAudioDeviceInfo.ToString; a null sequence prints only the header.
        /// </summary>
        public static string TraceDevices(IEnumerable<ATTAudioDeviceInfo>? a_devices)
        {
            var sb = new StringBuilder();
            try
            {
                sb.AppendLine(m_seperator);
                sb.AppendLine("TRACE DEVICES");
                sb.AppendLine(m_seperator);

                if (a_devices != null)
                {
                    var count = a_devices.Count();
                    var i = 1;
                    foreach (var device in a_devices)
                    {
                        sb.AppendFormat("{0} of {1}", i++, count);

                        sb.AppendLine();
                        sb.AppendLine(device.ToString());

                        sb.AppendLine(m_seperator);
                    }
                }
            }
            catch (Exception e)
            {
                sb.AppendFormat("EXCEPTION: {0}", e);
            }

            return sb.ToString();
        }
        #endregion        

        /// <summary>
        /// Stopping a NAWasapiOut instance while it holds the global auto-mixer Muted/Unmuted count
        /// would leak that count onto the process-wide default render endpoint.
        /// </summary>
        public static void SafeDispose(this NAWasapiOut? a_this, bool? a_disposing = null)
        {
            if (a_this == null)
            {
                return;
            }

            try
            {
                // The reset runs before disposal, as the summary above requires, and exceptions
                // from either call are swallowed.
                a_this.ResetAutoMixerUnumute();
                ATCSServices.SafeDispose(a_this, a_disposing);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Formats a wave format for logs and gives '&lt;null&gt;' for a null format.
        /// </summary>
        public static string Trace(this WaveFormat? a_this)
        {
            if (a_this == null)
            {
                return @"<null>";
            }

            return @$"WaveFormat({a_this}, AverageBytesPerSecond={a_this.AverageBytesPerSecond}, BitsPerSample={a_this.BitsPerSample}, SampleRate={a_this.SampleRate}, Channels={a_this.Channels})";
        }

        /// <summary>
        /// Traces the mix format of the endpoint's audio client. It returns '&lt;error&gt;' when
        /// reading it throws and '&lt;null&gt;' for a null device or client.
        /// </summary>
        public static string TraceMixFormat(this MMDevice? a_this)
        {
            try
            {
                if (a_this != null && a_this.AudioClient != null)
                {
                    return a_this.AudioClient.MixFormat.Trace();
                }
            }
            catch
            {
                return @"<error>";
            }
            return @"<null>";
        }

        /// <summary>
        /// Starts capture and reports whether it started. WASAPI capture objects use their own
        /// TryStartRecording, and other captures get StartRecording. With a_throw false, a null
        /// capture or a failure gives false. With a_throw true, any failure is rethrown, and a null
        /// capture surfaces as the NullReferenceException from the call.
        /// </summary>
        public static bool TryStartRecording(this INAWaveIn? a_capture, bool a_throw = true)
        {
            if (a_capture is NAWasapiCapture wasapi)
            {
                return wasapi.TryStartRecording(a_throw);
            }

            if (a_capture == null && !a_throw)
            {
                return false;
            }

            try
            {
                a_capture!.StartRecording();
                return true;
            }
            catch
            {
                if (a_throw)
                {
                    throw;
                }
            }

            return false;
        }
    }
}
