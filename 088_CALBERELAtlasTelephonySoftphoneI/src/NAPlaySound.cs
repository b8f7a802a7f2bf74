/*
 * Plays a WAV file or stream, optionally looped, on an output device chosen by role or by name,
 * and disposes itself when playback stops. Each constructor validates its arguments and records
 * the device. It then calls PlaySound either inline or as a continuation after a delay, when it is
 * on an STA thread or a delay is given. PlaySound opens the data and builds a WaveChannel32 whose
 * volume follows the callback, and StartPlayer creates the player and starts it. The player's stop
 * event triggers Dispose. m_disposed is checked at each stage because Dispose may run on another
 * thread before the deferred start.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NAudio.Wave;
using NAudio.CoreAudioApi;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    /// <summary>
    /// Plays custom wave sound file via soft phone application
    /// </summary>
    public class NAPlaySound : IDisposable
    {
        private readonly Func<float> m_getVolume;

        /// <summary>
        /// Disposed in DoDispose. For looped playback this is the NALoopStream wrapping the file
        /// reader.
        /// </summary>
        private WaveStream m_stream = null;
        private WaveChannel32 m_provider = null;
        private NAWasapiOut m_player = null;

        //MS Windows audio routing and mixing helpers
        private NAAudioMixerHelpers m_audioMixerHelpers = null;

        // remember device for delayed start
        private string m_device = null;
        private Role? m_deviceRole = null;

        private readonly IATLog Log;

        /// <summary>
        /// Counts Sample events since the last volume refresh. m_sampleAggregation is the refresh
        /// interval, never below 1000 events.
        /// </summary>
        private int m_sampleCount = 0;
        private int m_sampleAggregation = 1000;
        private bool m_disposed;

        /// <summary>
        /// Internal overload that also takes the mixer helpers, which StartPlayer passes to
        /// AutoMixerUnmute. The public overloads leave them null.
        /// </summary>
        internal NAPlaySound(string a_file, string a_device, Func<float> a_getVolume = null, bool a_loop = true, int? a_loopCount = null, NAAudioMixerHelpers a_audioMixerHelpers = null, TimeSpan? a_delay = null, Role? a_deviceRole = null, IATLog a_log = null)
        {
            if (string.IsNullOrWhiteSpace(a_device)) throw new ArgumentNullException(a_device);
            if (!File.Exists(a_file)) throw new ArgumentException(nameof(a_file));
            Log = ATLogVerifier.Verify(a_log);

            m_getVolume = a_getVolume;
            m_audioMixerHelpers = a_audioMixerHelpers;
            // Truncated to whole milliseconds: 1.5 s gives 1500, and a null delay gives 0.
            var delayMs = (int?)a_delay?.TotalMilliseconds ?? 0;
            m_device = a_device;
            m_deviceRole = a_deviceRole;

            //MMDevice initialization is too slow inside STAThread and blocks the softphone application!
            //We check if we are inside STAThread and then create a new thread for MMD initialization
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA || delayMs > 0)
                Task.Delay(delayMs).ContinueWith((t) => PlaySound(a_file, (a_loop, a_loopCount)));
            else PlaySound(a_file, (a_loop, a_loopCount));
        }

        internal NAPlaySound(Stream a_stream, string a_device, Func<float> a_getVolume = null, bool a_loop = true, int? a_loopCount = null, NAAudioMixerHelpers a_audioMixerHelpers = null, TimeSpan? a_delay = null, Role? a_deviceRole = null, IATLog a_log = null)
        {
            if (string.IsNullOrWhiteSpace(a_device)) throw new ArgumentNullException(a_device);
            if (a_stream == null) throw new ArgumentNullException(nameof(a_stream));
            Log = ATLogVerifier.Verify(a_log);

            m_getVolume = a_getVolume;
            m_audioMixerHelpers = a_audioMixerHelpers;
            var delayMs = (int?)a_delay?.TotalMilliseconds ?? 0;
            m_device = a_device;
            m_deviceRole = a_deviceRole;

            //MMDevice initialization is too slow inside STAThread and blocks the softphone application!
            //We check if we are inside STAThread and then create a new thread for MMD initialization
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA || delayMs > 0)
                Task.Delay(delayMs).ContinueWith((t) => PlaySound(a_stream, (a_loop, a_loopCount)));
            else PlaySound(a_stream, (a_loop, a_loopCount));
        }

        public NAPlaySound(string a_file, string a_device, Func<float> a_getVolume = null, bool a_loop = true, int? a_loopCount = null, TimeSpan? a_delay = null, Role? a_deviceRole = null, IATLog a_log = null)
        {
            if (string.IsNullOrWhiteSpace(a_device)) throw new ArgumentNullException(a_device);
            if (!File.Exists(a_file)) throw new ArgumentException(nameof(a_file));
            Log = ATLogVerifier.Verify(a_log);

            m_getVolume = a_getVolume;
            var delayMs = (int?)a_delay?.TotalMilliseconds ?? 0;
            m_device = a_device;
            m_deviceRole = a_deviceRole;

            //MMDevice initialization is too slow inside STAThread and blocks the softphone application!
            //We check if we are inside STAThread and then create a new thread for MMD initialization
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA || delayMs > 0)
                Task.Delay(delayMs).ContinueWith((t) => PlaySound(a_file, (a_loop, a_loopCount)));
            else PlaySound(a_file, (a_loop, a_loopCount));
        }

        public NAPlaySound(Stream a_stream, string a_device, Func<float> a_getVolume = null, bool a_loop = true, int? a_loopCount = null, TimeSpan? a_delay = null, Role? a_deviceRole = null, IATLog a_log = null)
        {
            if (string.IsNullOrWhiteSpace(a_device)) throw new ArgumentNullException(a_device);
            if (a_stream == null) throw new ArgumentNullException(nameof(a_stream));
            Log = ATLogVerifier.Verify(a_log);

            m_getVolume = a_getVolume;
            var delayMs = (int?)a_delay?.TotalMilliseconds ?? 0;
            m_device = a_device;
            m_deviceRole = a_deviceRole;

            //MMDevice initialization is too slow inside STAThread and blocks the softphone application!
            //We check if we are inside STAThread and then create a new thread for MMD initialization
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA || delayMs > 0)
                Task.Delay(delayMs).ContinueWith((t) => PlaySound(a_stream, (a_loop, a_loopCount)));
            else PlaySound(a_stream, (a_loop, a_loopCount));
        }

        /// <summary>
        /// Plays the WaveStream as given, with no WAV parsing, no looping and no volume tracking,
        /// although m_getVolume is still stored.
        /// </summary>
        public NAPlaySound(WaveStream a_stream, string a_device, Func<float> a_getVolume = null, TimeSpan? a_delay = null, Role? a_deviceRole = null, IATLog a_log = null)
        {
            if (string.IsNullOrWhiteSpace(a_device)) throw new ArgumentNullException(a_device);
            if (a_stream == null) throw new ArgumentException(nameof(a_stream));
            Log = ATLogVerifier.Verify(a_log);

            m_getVolume = a_getVolume;
            var delayMs = (int?)a_delay?.TotalMilliseconds ?? 0;
            m_device = a_device;
            m_deviceRole = a_deviceRole;

            //MMDevice initialization is too slow inside STAThread and blocks the softphone application!
            //We check if we are inside STAThread and then create a new thread for MMD initialization
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA || delayMs > 0)
                Task.Delay(delayMs).ContinueWith((t) => PlaySound(a_stream));
            else PlaySound(a_stream);
        }

        /// <summary>
        /// The whole file is copied into memory and closed before playback, so it is not held open
        /// while the sound plays or loops. Position is reset so the reader starts at the header.
        /// </summary>
        private void PlaySound(string a_file, (bool, int?) a_loop)
        {
            try
            {
                if (m_disposed) return;

                var aStream = new MemoryStream();
                using (FileStream fileStream = File.OpenRead(a_file))
                {
                    fileStream.CopyTo(aStream);
                    aStream.Position = 0;
                }

                PlaySound(aStream, a_loop);
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
            }
            finally
            {
                // Covers the case where Dispose ran while this start-up was in progress.
                if (m_disposed) DoDispose(true);
            }
        }

        private MMDevice GetDevice()
        {
            // A role overrides the device name: the current default render endpoint for that role
            // is used and the name is ignored.
            if (m_deviceRole != null)
            {
                Log.TRACE(() => string.Format("MMDevice by role: {0}", m_deviceRole.Value));
                return NAHelpers.GetDefaultAudioEndpoint(DataFlow.Render, m_deviceRole.Value);
            }

            // 1) Fast path: cached device
            var cached = NAHelpers.GetCachedRenderDevice(m_device);
            if (cached != null)
            {
                Log.TRACE(() => "MMDevice by id (cached): " + m_device);
                return cached;
            }

            // 2) Fallback: enumerate ACTIVE render endpoints and match by friendly name.
            // This is the slow path, so the elapsed time is traced.
            Log.TRACE(() => "MMDevice by name: " + m_device);
            var sw = System.Diagnostics.Stopwatch.StartNew();
            var devices = NAHelpers.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active);
            var match = devices.FirstOrDefault(d => string.Equals(NAHelpers.GetDeviceName(d), m_device));
            sw.Stop();
            // Logs only when the enumeration time exceeds the 250 threshold, together with the
            // device count and whether a match was found.
            NAHelpers.TraceSlow(Log, sw, 250, () => $"name-match over {devices.Count} devices, found={match != null}");

            // populate the cache so the next play short-circuits above
            if (match != null) NAHelpers.SetCachedRenderDevice(m_device, NAHelpers.GetDeviceID(match));
            // Returns null when no active endpoint has that name. The callers then skip playback
            // without logging an error.
            return match;
        }

        private void PlaySound(Stream a_stream, (bool, int?) a_loop)
        {
            try
            {
                if (m_disposed) return;

                var device = GetDevice();
                if (device == null) return;

                m_stream = new WaveFileReader(a_stream);
                // The loop count follows NALoopStream: null repeats until disposal, and N plays N
                // times.
                if (a_loop.Item1) m_stream = new NALoopStream(m_stream, a_loop.Item2);
                m_provider = new WaveChannel32(m_stream);
                // With padding off, Read returns 0 at the end of the data, which lets the player
                // stop and raise PlaybackStopped. With padding on, it would keep feeding silence
                // and never end.
                m_provider.PadWithZeroes = false;
                if (m_getVolume != null)
                {
                    // Volume is set once before start so the first samples already play at the
                    // current level. Later changes arrive through m_provider_Sample.
                    m_provider.Volume = NAHelpers.GetScaledVolume(m_getVolume());
                    m_provider.Sample += m_provider_Sample;
                }

                StartPlayer(device, m_provider);
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
            }
            finally
            {
                if (m_disposed) DoDispose(true);
            }
        }

        private void PlaySound(WaveStream a_stream)
        {
            try
            {
                if (m_disposed) return;

                var device = GetDevice();
                if (device == null) return;

                m_stream = a_stream;
                StartPlayer(device, m_stream);
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
            }
            finally
            {
                if (m_disposed) DoDispose(true);
            }
        }

        private void StartPlayer(MMDevice a_device, IWaveProvider a_provider)
        {
            if (m_disposed) return;
            if (a_device == null) throw new ArgumentNullException(nameof(a_device));
            // The player is created only once. If it already exists, this method only calls Play
            // again.
            if (m_player == null)
            {
                //create new player
                m_player = new NAWasapiOut(a_device, AudioClientShareMode.Shared, false, 300, Log);
                m_player.TryInit(a_provider);
                m_player.PlaybackStopped += m_player_PlaybackStopped;

                try
                {
                    // Example: 48000 Hz output gives 4800, which replaces 1000. 8000 Hz gives 800,
                    // so 1000 stays.
                    var sampleAggregation = m_player.OutputWaveFormat.SampleRate / 10; // ~100 msec
                    if (sampleAggregation > m_sampleAggregation) m_sampleAggregation = sampleAggregation;
                }
                catch (Exception ex)
                {
                    Log.ERROR(ex);
                }
            }

            //unmute the audio mixer if configured and start playing
            if (!m_disposed)
            {
                // A value of 0 leaves the mixer alone, 1 unmutes, and values above 1 also pass
                // true as the second argument.
                if (ConfigInternal.AudioMixerUnmute > 0) m_player.AutoMixerUnmute(m_audioMixerHelpers, ConfigInternal.AudioMixerUnmute > 1);

                m_player.Play();
            }
        }

        private void m_player_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            // Dispose stops and disposes the player, so it runs on a separate task rather than
            // inside the player's own event callback.
            Task.Run(() =>
            {
                Dispose();
            });
        }

        private void m_provider_Sample(object sender, SampleEventArgs e)
        {
            //aggregate sample and apply correct volume
            m_sampleCount++;
            // The check uses >, so the callback is read every m_sampleAggregation + 1 events, for
            // example every 4801 events at 48 kHz.
            if (m_sampleCount > m_sampleAggregation)
            {
                m_provider.Volume = NAHelpers.GetScaledVolume(m_getVolume());
                m_sampleCount = 0;
            }
        }

        ~NAPlaySound()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool a_disposing)
        {
            if (!m_disposed)
            {
                // The flag is set first so that deferred PlaySound calls either return early or
                // clean up in their finally blocks.
                m_disposed = true;
                DoDispose(a_disposing);
            }
        }

        private void DoDispose(bool a_disposing = true)
        {
            //stop player
            try
            {
                // Stop is called only on explicit disposal. The finalizer path skips it and goes
                // straight to SafeDispose.
                if (a_disposing && m_player != null) m_player.Stop();
            }
            catch
            {
            }

            if (m_provider != null) m_provider.Sample -= m_provider_Sample;
            if (m_player != null) m_player.PlaybackStopped -= m_player_PlaybackStopped;
            // The player is released before the provider and stream it reads from.
            m_player.SafeDispose(a_disposing);
            m_provider.SafeDispose(a_disposing);
            m_stream.SafeDispose(a_disposing);
        }
    }
}
