/*
 * Opens a capture device by name and turns its incoming audio into a periodic peak level, which it
 * reports through an IProgress callback. On an STA thread the constructor starts StartMonitor as a
 * background task; otherwise it calls it directly. StartMonitor finds the device, picks a format
 * and starts recording. Each DataAvailable buffer is read as 16-bit samples and fed to
 * AggregateSample, which reports after every half sample-rate's worth of values. Disposal can
 * happen while StartMonitor is still running, so both sides check m_disposed.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using NAudio.Wave;
using NAudio.CoreAudioApi;
using System.Threading;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
    /// <summary>
    /// Monitors the mic input level
    /// </summary>
    public class NAMicMonitor : IDisposable
    {
        /// <summary>
        /// Used only when the caller gives no format, and applied only if the device supports it.
        /// </summary>
        static readonly WaveFormat m_defaultFormat = new WaveFormat(48000, 16, 2);

        private NAWasapiCapture m_capture;
        private readonly System.IProgress<float> m_reportInputLevel;
        private readonly Func<float> m_getVolume;
        /// <summary>
        /// Running peak and trough since the last report. Both reset to 0, so a silent block
        /// reports 0.
        /// </summary>
        private float m_aggregateMaxValue = 0f;
        private float m_aggregateMinValue = 0f;
        private int m_aggregateCount = 0;
        private bool m_disposed = false;

        /// <summary>
        /// Receives the 16-bit result when the capture delivers 32-bit samples. DataAvailable
        /// clamps its byte count to this buffer's length.
        /// </summary>
        private VALMEBEX.IceLink.DataBuffer WasapiInBuffer = VALMEBEX.IceLink.DataBuffer.Allocate(48000 /*1s*/, true);

        public NAMicMonitor(string a_device, WaveFormat a_format = null, IProgress<float> a_reportInputLevel = null,
        Func<float> a_getVolume = null)
        {
            if (string.IsNullOrWhiteSpace(a_device)) throw new ArgumentNullException(a_device);
            m_reportInputLevel = a_reportInputLevel;
            m_getVolume = a_getVolume;

            //MMDevice initialization is too slow inside STAThread and blocks the softphone application!
            //Therefore we check if we are inside STAThread and then create a new thread for MMD initialization
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
                Task.Run(() => StartMonitor(a_device, a_format));
            else StartMonitor(a_device, a_format);
        }

        private void StartMonitor(string a_device, WaveFormat a_format = null)
        {
            
            try
            {
                if (m_disposed) return;

                // Matches by display name among active capture endpoints. With no match the
                // monitor stays idle, with no capture and no reports.
                var device = NAHelpers.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active)
                    .FirstOrDefault(d => string.Equals(NAHelpers.GetDeviceName(d), a_device));
                if (device == null) return;

                m_capture = new NAWasapiCapture(device, false);
                m_capture.DataAvailable += m_capture_DataAvailable;
                m_capture.RecordingStopped += m_capture_RecordingStopped;

                if (a_format == null) a_format = m_defaultFormat;
                // If the format is not supported, the capture keeps its own format, which
                // DataAvailable handles as either 16-bit or 32-bit.
                if (device.AudioClient.IsFormatSupported(m_capture.ShareMode, a_format))
                    m_capture.WaveFormat = a_format;
                    
                    
                if (!m_disposed) m_capture.TryStartRecording(true);
            }
            catch (Exception)
            {
            }
            finally
            {
                // If Dispose ran while this method was starting, its DoDispose may have run before
                // m_capture was set, so cleanup is repeated here for the capture just created.
                if (m_disposed) DoDispose(true);
            }
        }

        private void m_capture_RecordingStopped(object sender, StoppedEventArgs e)
        {
        }

        private void m_capture_DataAvailable(object sender, WaveInEventArgs e)
        {
            try
            {
                byte[] myReadDataToPlay = null;
                int bytesToRead = e.BytesRecorded;
                // 32-bit capture is treated as float data: 4 bytes per sample in, 2 bytes per
                // 16-bit sample out.
                if (m_capture.WaveFormat.BitsPerSample == 32)
                {
                    //Convert 32 --> 16 bit and info!!!!!
                    var nrOfSamples = (int)(e.BytesRecorded / 4);
                    NAHelpers.ConvertFloatDataToShortData(e.Buffer, 0, WasapiInBuffer, 0, nrOfSamples);
                    myReadDataToPlay = WasapiInBuffer.Data;
                    bytesToRead = Math.Min(nrOfSamples * 2, WasapiInBuffer.Data.Length);
                }
                else
                {
                    myReadDataToPlay = e.Buffer;
                }

                //Max amplitude for 16 bit: 32768
                for (int index = 0; index + 1 < bytesToRead; index += 2)
                {
                    // Little-endian 16-bit: bytes 0x00 then 0x40 give 16384, which scales to 0.5,
                    // and -32768 maps to exactly -1.
                    short sample = (short)((myReadDataToPlay[index + 1] << 8) | myReadDataToPlay[index + 0]);
                    var sample32 = sample / 32768f;
                    AggregateSample(sample32);
                }
            }
            catch
            {
            }
        }

        private void AggregateSample(float a_value)
        {
            m_aggregateMaxValue = Math.Max(m_aggregateMaxValue, a_value);
            m_aggregateMinValue = Math.Min(m_aggregateMinValue, a_value);
            m_aggregateCount++;
            // Every interleaved value counts toward the threshold. At 48 kHz stereo, the threshold
            // of 24000 values is 12000 frames, giving one report per quarter second.
            if (m_aggregateCount >= m_capture.WaveFormat.SampleRate / 2)
            {
                // our level is in range -1..1, we need it in range 0..1
                var amplitude = Math.Max(m_aggregateMaxValue, Math.Abs(m_aggregateMinValue));
                if (m_getVolume != null) amplitude *= m_getVolume();
                m_aggregateCount = 0;
                m_aggregateMaxValue = m_aggregateMinValue = 0f;
                m_reportInputLevel?.Report(amplitude);
            }
        }

        ~NAMicMonitor()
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
                // The flag is set before DoDispose so that a StartMonitor still running on another
                // thread sees it and either skips the start or repeats the cleanup.
                m_disposed = true;
                DoDispose(a_disposing);
            }
        }

        private void DoDispose(bool a_disposing = true)
        {

            try
            {
                // Unhooking and stopping happen only on explicit disposal. From the finalizer,
                // only the capture is handed to SafeDispose with false.
                if (a_disposing)
                {
                    if (m_capture != null)
                    {
                        m_capture.DataAvailable -= m_capture_DataAvailable;
                        m_capture.RecordingStopped -= m_capture_RecordingStopped;
                        m_capture.StopRecording();
                    }
                }
            }
            catch
            {
            }

            m_capture.SafeDispose(a_disposing);
        }
    }
}
