/*
 * Emulates a capture device by producing audio on a timer instead of recording from hardware. The
 * constructor reads the emulation flags from ConfigInternal, picks one lazily built source (sine,
 * delayed ping, sound file or silence) and resamples it when its format differs from the target
 * format. StartRecording starts the timer; each tick reads one block from the source and passes it
 * to DataAvailable subscribers. StopRecording and PauseRecording both stop the timer, but only
 * StopRecording clears IsStarted and raises RecordingStopped.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
  [SuppressMessage("ReSharper", "ConvertIfStatementToReturnStatement")]
  internal sealed class NASignalGenerator : INAWaveIn
  {
    #region Fields

    private readonly IWaveProvider             m_signal;
    private readonly ATTHighPrecisionTimer m_timer;

    /// <summary>
    /// Used both as the timer argument and as the milliseconds of audio read per tick.
    /// </summary>
    const            Int32                     BufferSize = 40;
    /// <summary>
    /// Bytes per tick. For the default 48000 Hz, 16-bit stereo format: 192000 bytes/s * 40 / 1000 =
    /// 7680 bytes.
    /// </summary>
    private readonly long                      BufferLength;
    private readonly WaveFormat                m_waveFormat;
    private          IWaveProvider             m_signalSinus;
    private          IWaveProvider             m_signalPing;
    private          IWaveProvider             m_signalFile;
    private          IWaveProvider             m_signalSilence;

    #endregion

    #region Constructors

    public NASignalGenerator(WaveFormat a_waveFormat = null)
    {
      m_waveFormat = a_waveFormat ?? new WaveFormat(48000, 2);

      // Only the bits under the source-type mask select the source, so other flags such as the
      // loop flag do not affect this choice.
      SignalType = ConfigInternal.EmulateDeviceFlags & EmulateDevice.EmulateSourceTypeMask;

      switch (SignalType)
      {
        case EmulateDevice.EmulateSourcePing:
          m_signal      = WaveProviderPing;
          break;

        case EmulateDevice.EmulateSourceFile:
          m_signal      = WaveProviderFile;
          break;

        // Echo mode has no generated signal of its own and falls back to silence.
        case EmulateDevice.EmulateSourceEcho:
          m_signal      = WaveProviderSilence;
          break;

        case EmulateDevice.EmulateSourceSinus:
          m_signal      = WaveProviderSinus;
          break;

        default:
          m_signal      = WaveProviderSilence;
          break;
      }

      // A source whose format does not match the target, such as a sound file at a different rate,
      // is converted so every tick delivers data in WaveFormat.
      if(!m_signal.WaveFormat.Equals(WaveFormat))
      {
        m_signal = new ResamplerDmoStream(m_signal, WaveFormat);
      }

      m_timer       = new ATTHighPrecisionTimer(BufferSize);

      m_timer.Tick += OnTimer;

      BufferLength = WaveFormat.AverageBytesPerSecond * BufferSize / 1000;
    }

    #endregion

    #region Properties

    public bool             IsStarted  { get; private set; }
    public EmulateDevice    SignalType { get; private set; }
    public NAAudioFlags     AudioFlags => NAAudioFlags.Empty;
    public MMDevice         Device => null;

    #region IWaveIn

    public WaveFormat WaveFormat
    {
      get => m_waveFormat;
      // The format is fixed because BufferLength and any resampler were built from it in the
      // constructor.
      set => throw new InvalidOperationException();
    }
    
    #endregion

    #endregion

    #region Events

    public event EventHandler<WaveInEventArgs>  DataAvailable;
    public event EventHandler<StoppedEventArgs> RecordingStopped;
       
    #endregion

    #region Methods

    public void Dispose()
    {
      m_timer.Dispose();
    }

    public void StartRecording()
    {
      IsStarted = true;

      m_timer.Start();
    }

    #region Timer

    /// <summary>
    /// A fresh buffer is allocated on every tick because it is handed to subscribers. read can be
    /// smaller than the buffer, or zero, when a source without a loop wrapper has ended.
    /// </summary>
    private void OnTimer(Object sender, ATTHighPrecisionTimer.TickEventArgs e)
    {
      try
      {
        byte[] buffer = new byte[BufferLength];
        var read = m_signal.Read(buffer, 0, buffer.Length);

        // Any exception from reading or from the handlers is swallowed, so that tick raises no
        // further event.
        ATCSServices.SaveInvoke(DataAvailable, this, () => { return new WaveInEventArgs(buffer, read); }, true);
      }
      catch
      {
      }
    }

    #endregion

    #region Wave Providers

    public IWaveProvider WaveProviderSinus
    {
      get
      {
        if (m_signalSinus == null)
        {
          m_signalSinus = new SampleToWaveProvider16(new SignalGenerator(WaveFormat.SampleRate, WaveFormat.Channels));
        }

        return m_signalSinus;
      }
    }

    public IWaveProvider WaveProviderPing
    {
      get
      {
        if (m_signalPing == null)
        {
          // Produces 10 seconds of silence followed by 30 ms of generated tone, after which the
          // provider ends.
          var sampleProvider = new OffsetSampleProvider(new SignalGenerator(WaveFormat.SampleRate, WaveFormat.Channels)) { DelayBy = TimeSpan.FromSeconds(10), Take = TimeSpan.FromMilliseconds(30) };
          m_signalPing = new SampleToWaveProvider16(sampleProvider);

          if (ConfigInternal.EmulateDeviceFlags.HasFlag(EmulateDevice.EmulateSourceLoop))
            m_signalPing = new NALoopWaveProvider(m_signalPing);
        }

        return m_signalPing;
      }
    }

    /// <summary>
    /// The folders are searched in order: the shared CALBEREL Sounds folder under Common Files
    /// (x86), then Sounds under the application base directory, then the base directory itself.
    /// </summary>
    public IWaveProvider WaveProviderFile
    {
      get
      {
        try
        {
          if(m_signalFile == null)
          {
            string       emulateSourceFile = ConfigInternal.EmulateSourceFile;
            string       path              = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86), "CALBEREL", "Sounds", emulateSourceFile);

            if (File.Exists(path) == false)
            {
              path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sounds", emulateSourceFile);

              if (File.Exists(path) == false)
              {
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, emulateSourceFile);

                if (File.Exists(path) == false)
                  throw new FileNotFoundException();
              }
            }

            // The whole file is copied into memory so that the file handle is released when the
            // using block ends.
            MemoryStream ms   = new MemoryStream();
            FileInfo     fi   = new FileInfo(path);
            using (FileStream openStream = File.OpenRead(path))
            {
              // Files over 200,000,000 bytes are truncated. count is checked before it is
              // incremented, so the loop stops after 201 blocks, about 201,000,000 bytes.
              if (fi.Length > 200000000)
              {
                byte[] buffer = new byte[1000000];
                int count     = 0;
                int size;

                while ((size = openStream.Read(buffer, 0, 1000000)) > 0)
                {
                  ms.Write(buffer, 0, size);

                  if (count++ == 200)
                    break;
                }

                ms.Position = 0;
              }
              else
              {
                openStream.CopyTo(ms);

                ms.Position = 0;
              }
            }

            WaveStream reader = new WaveFileReader(ms);
            if (ConfigInternal.EmulateDeviceFlags.HasFlag(EmulateDevice.EmulateSourceLoop))
              reader = new NALoopStream(reader);

            m_signalFile  = reader;
          }

          return m_signalFile;
        }
        catch
        {
        }

        // On any failure m_signalFile stays null and silence is returned, so the next call
        // searches for the file again.
        return WaveProviderSilence;
      }
    }

    public IWaveProvider WaveProviderSilence
    {
      get
      {
        if (m_signalSilence == null)
        {
          var sampleProvider = new SilenceProvider(WaveFormat);

          m_signalSilence    = sampleProvider;
        }

        return m_signalSilence;
      }
    }

    public static Boolean IsPing(Byte a_byte)
    {
      return a_byte == 94 || a_byte == 173 || a_byte == 230;
    }

    #endregion

    public void StopRecording()
    {
      // Unlike PauseRecording, this also clears IsStarted and notifies RecordingStopped with no
      // exception.
      m_timer.Stop();

      IsStarted = false;

      ATCSServices.SaveInvoke(RecordingStopped, this, () => { return new StoppedEventArgs(null); }, true);
    }

    public void PauseRecording()
    {
      // IsStarted stays true and no event is raised. The source keeps its position, so
      // StartRecording continues from where reading stopped.
      m_timer.Stop();
    }

    #endregion
  }
}
