/*
 * Runs a caller-supplied check callback on a one-shot timer and publishes the result as an alive
 * state. Start arms the timer. Each tick disarms it, runs the check under a lock, records the time
 * and exception, and assigns State, which raises AliveStateChanged only when the value changes.
 * While the monitor is started, the timer is then rearmed. The delay is the error-state interval
 * while State is Error and the normal interval otherwise. ChangeToErrorState lets other code force
 * Error, which moves the next check onto the shorter error interval.
 */
using System;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.ExternalProcess.Server
{
  /// <summary>
  /// Monitors whether the process is alive or not by using the check-function.
  /// </summary>
  public class ATProcessAliveMonitor : IDisposable
  {
    /// <summary>
    /// With the defaults, a check runs every 120000 ms normally and every 60000 ms while State is
    /// Error, so a failing process is rechecked twice as often.
    /// </summary>
    private const int DefaultCheckTimeInMs = 120 * 1000;
    private const int DefaultCheckTimeWhileErrorStateInMs = 60 * 1000;

    /// <summary>
    /// Created unarmed and only ever armed with an infinite period, so it fires once per arming and
    /// must be rearmed after each check.
    /// </summary>
    private System.Threading.Timer m_timer;
    private AliveState m_state;
    /// <summary>
    /// Gates both running the check and rearming the timer, so clearing it in Stop also keeps an
    /// in-flight check from rearming.
    /// </summary>
    private bool m_isStarted;
    private readonly int m_checkTimeInMs;
    private readonly int m_checkTimeWhileErrorStateInMs;
    private readonly IATLog m_log;
    private readonly CheckStateDelegate m_checkState;

    public AliveState State
    {
      get { return m_state; }
      // Handler exceptions are logged as warnings and swallowed, so a faulty subscriber cannot
      // break the check loop. Handlers run on whichever thread sets the state: the timer thread
      // for checks, or the caller's thread for ChangeToErrorState.
      private set
      {
        var oldState = m_state;
        m_state = value;
        if (oldState != m_state)
        {
          try
          {
            if (AliveStateChanged != null)
            {
              AliveStateChanged(this, new ATProcessAliveMonitorStateChangedEventArgs(oldState, m_state));
            }
          }
          catch (Exception ex)
          {
            Logger.WARNING(ex);
          }
        }
      }
    }

    public Exception LastException { get; private set; }
    public DateTime LastCheckTime { get; private set; }

    public event EventHandler<ATProcessAliveMonitorStateChangedEventArgs> AliveStateChanged;

    /// <summary>
    /// Uses the default intervals of 120 s and 60 s.
    /// </summary>
    public ATProcessAliveMonitor(IATLog a_log, CheckStateDelegate a_checkState) : 
      this(a_log, a_checkState, DefaultCheckTimeInMs, DefaultCheckTimeWhileErrorStateInMs) { }

    public ATProcessAliveMonitor(IATLog a_log, CheckStateDelegate a_checkState, 
                                 int a_checkTimeInMs, int a_checkTimeWhileErrorStateInMs)
    {
      // Only the log is verified; a null check delegate makes every check fail into the catch and
      // report Error.
      m_log = ATLogVerifier.Verify(a_log);
      m_checkState = a_checkState;
      m_checkTimeInMs = a_checkTimeInMs;
      m_checkTimeWhileErrorStateInMs = a_checkTimeWhileErrorStateInMs;
      InitTimer();
    }

    #region Methods for state and check

    /// <summary>
    /// Does nothing before Start or after Stop. The timer is stopped before State is set to Error,
    /// so the following StartTimer picks the error interval: with the defaults, the next check
    /// comes after 60 s instead of 120 s.
    /// </summary>
    public void ChangeToErrorState(Exception a_exception)
    {
      if (!m_isStarted) return;

      LastException = a_exception;
      StopTimer();

      State = AliveState.Error;

      StartTimer();
    }

    private void InitTimer()
    {
      // An infinite due time and period mean the callback never runs until StartTimer calls
      // Change.
      m_timer = new System.Threading.Timer(TimerElapsed, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
    }

    /// <summary>
    /// Shared by Check, StartTimer and StopTimer. C# lock is reentrant on the same thread, so Check
    /// can call StartTimer and StopTimer while holding it.
    /// </summary>
    private readonly object m_lockTimerCallback = new object();

    private void TimerElapsed(object a_state)
    {
      Check();
    }

    private void Check()
    {
      lock (m_lockTimerCallback)
      {
        // Disarms any pending tick, for example one armed by ChangeToErrorState, so a second check
        // is not queued while this one runs.
        StopTimer();

        try
        {
          if (m_isStarted)
          {
            RunCheckState();
          }
        }
        catch (Exception ex)
        {
          Logger.ERROR(ex);
        }
        finally
        {
          // Rearming in finally keeps the loop running even when the check throws. The interval is
          // chosen from the state that RunCheckState just set.
          if (m_isStarted)
          {
            StartTimer();
          }
        }
      }
    }

    /// <summary>
    /// Run the check function which checks if the process is alive.
    /// Handles all exceptions and sets the state to error and sets the exception.
    /// </summary>
    private void RunCheckState()
    {
      // A thrown delegate exception turns into Error with that exception, so a crashing check
      // reads the same as a reported failure.
      var state = State;
      Exception exception = null;

      try
      {
        m_checkState(out state, out exception);
      }
      catch (Exception ex)
      {
        exception = ex;
        state = AliveState.Error;
      }
      finally
      {
        // Runs on every outcome, so LastException always holds the latest result, which is
        // normally null after a successful check.
        LastCheckTime = DateTime.Now;
        LastException = exception;
        State = state;
      }
    }
    #endregion

    /// <summary>
    /// Writes the field directly, so resetting to NotChecked raises no AliveStateChanged. The first
    /// check follows after the normal interval.
    /// </summary>
    public virtual void Start()
    {
      m_isStarted = true;
      m_state = AliveState.NotChecked;
      StartTimer();
    }

    /// <summary>
    /// The flag is cleared before disarming, so a check already running sees it and skips the rearm
    /// in its finally.
    /// </summary>
    public virtual void Stop()
    {
      m_isStarted = false;
      StopTimer();
    }

    public void Dispose()
    {
      try
      {
        StopTimer();
        m_timer.Dispose();
      }
      catch (Exception )
      {
      }
    }

    protected virtual IATLog Logger { get { return m_log; } }

    private void StartTimer()
    {
      lock (m_lockTimerCallback)
      {
        try
        {
          // Chosen at arming time: Error gives the error interval, while NotChecked or Alive give
          // the normal one.
          var time = State == AliveState.Error ? m_checkTimeWhileErrorStateInMs : m_checkTimeInMs;
          if (m_timer != null)
          {
            m_timer.Change(time, System.Threading.Timeout.Infinite);
          }
        }
        catch (Exception ex)
        {
          Logger.WARNING(ex);
        }
      }
    }

    private void StopTimer()
    {
      lock (m_lockTimerCallback)
      {
        try
        {
          m_timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }
        catch (Exception ex)
        {
          Logger.WARNING(ex);
        }
      }
    }

    /// <summary>
    /// Possible states of the external process.
    /// </summary>
    public enum AliveState
    {
      /// <summary>
      /// The monitor is inactive.
      /// </summary>
      NotChecked,
      /// <summary>
      /// The external process runs ok.
      /// </summary>
      Alive,
      /// <summary>
      /// The external process is in a error state.
      /// </summary>
      Error,
    }

    /// <summary>
    /// The callback must set both out values, the new state and an exception or null. Throwing
    /// instead is treated as Error with that exception.
    /// </summary>
    public delegate void CheckStateDelegate(out AliveState a_newState, out Exception a_exception);

    /// <summary>
    /// Data for the ATProcessAliveMonitor.AliveStateChanged event.
    /// </summary>
    public class ATProcessAliveMonitorStateChangedEventArgs : EventArgs
    {
      /// <summary>
      /// Old State before it changed.
      /// </summary>
      public AliveState OldState { get; private set; }
      /// <summary>
      /// New state after it changed.
      /// </summary>
      public AliveState NewState { get; private set; }

      public ATProcessAliveMonitorStateChangedEventArgs(AliveState a_oldState, AliveState a_newState)
      {
        OldState = a_oldState;
        NewState = a_newState;
      }
    }
  }
}
