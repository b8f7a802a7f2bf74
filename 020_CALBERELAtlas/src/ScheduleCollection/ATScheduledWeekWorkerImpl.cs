/*
 * Tracks whether the current moment falls inside a weekly schedule of day-flag time slots, where
 * dated exclusions override the week, and raises an event each time that state is due to flip.
 * Start creates a one-shot timer aimed at the current moment, so the callback runs about 100 ms
 * later. The callback works out the state with GetStateAtTime, queues the matching event, asks
 * GetNextChangeTime for the next boundary and re-arms the timer there. All shared fields are
 * guarded by one Monitor lock on _syncRoot, which the same thread can re-enter, so locked helpers
 * can call each other. Members that call Verify throw ObjectDisposedException after Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.ScheduleCollection.Public;
using CALBEREL.Atlas.TPL;

using DayOfWeek = System.DayOfWeek;

namespace CALBEREL.Atlas.ScheduleCollection
{
  public class ATScheduledWeekWorkerImpl : IATScheduledWeekWorker, IDisposable
  {
    private readonly List<ATScheduledDaysImpl> _days;
    /// <summary>
    /// Exclusions sorted by the date part of their start, so lookups scan them in date order.
    /// </summary>
    private readonly SortedList<DateTime, ATScheduledExclusionImpl> _exclusions = new SortedList<DateTime, ATScheduledExclusionImpl>();
    private readonly ATTaskQueueEx _infoEventQueue = new ATTaskQueueEx();
    private readonly object _syncRoot = new object();
    private bool _disposed;
    private event EventHandler<Public.ATScheduledTimeChangedEventArgs> _onScheduleTimeChanged;
    /// <summary>
    /// Every handler added through OnScheduleTimeChanged, kept so Dispose can detach each one from
    /// the private event.
    /// </summary>
    private readonly List<EventHandler<Public.ATScheduledTimeChangedEventArgs>> _registeredEvents = new List<EventHandler<Public.ATScheduledTimeChangedEventArgs>>();
    private Timer _statusChangeTimer;
    /// <summary>
    /// The moment the armed timer aims at; DateTime.MinValue means no target, which the timer
    /// callback treats as an error.
    /// </summary>
    private DateTime _statusChangeTimerTime = DateTime.MinValue;
    /// <summary>
    /// Used as the sender in event args when not null; otherwise the worker itself is the sender.
    /// </summary>
    private readonly object _optionalSender;
    private bool _isRunning;
    private readonly IATLog _log;
    private string _workerName;

    public ATScheduledWeekWorkerImpl(List<ATScheduledDaysImpl> days, List<ATScheduledExclusionImpl> exclusions, object optionalSender, IATLog logger)
      : this(days, exclusions, optionalSender, logger, "UnnamedWorker") { }

    public ATScheduledWeekWorkerImpl(List<ATScheduledDaysImpl> days, List<ATScheduledExclusionImpl> exclusions, object optionalSender, IATLog logger, string workerName)
    {
      if(workerName == null) { throw new ArgumentNullException(nameof(workerName)); }
      // The list is kept by reference, not copied, so the caller and this worker share it and
      // Dispose empties it for both.
      _days = days;
      _optionalSender = optionalSender;
      if(exclusions != null)
      {
        foreach(var excl in exclusions)
        {
          // Keyed by start date, so two exclusions starting on the same date make Add throw
          // ArgumentException.
          _exclusions.Add(excl.Start.Date, excl);
        }
      }
      _log = ATLogVerifier.Verify(logger);
      _workerName = workerName;
    }

    // should not be used this way
    private ATScheduledWeekWorkerImpl() { }

    /************************************* properties *****************************************************/

    public bool IsRunning
    {
      get
      {
        bool isRunning = false;
        lock(_syncRoot)
        {
          // Throws ObjectDisposedException once Dispose has set _disposed.
          Verify();
          isRunning = _isRunning;
        }
        return isRunning;
      }
    }

    /************************************* events *****************************************************/

    public event EventHandler<Public.ATScheduledTimeChangedEventArgs> OnScheduleTimeChanged
    {
      add
      {
        lock(_syncRoot)
        {
          Verify();
          _onScheduleTimeChanged += value;
          _registeredEvents.Add(value);
        }
      }
      remove
      {
        lock(_syncRoot)
        {
          Verify();
          _onScheduleTimeChanged -= value;
          // List.Remove drops only the first equal entry, matching how -= removes one occurrence
          // of a handler that was added twice.
          _registeredEvents.Remove(value);
        }
      }
    }

    /************************************* methods *****************************************************/

    public void Dispose()
    {
      lock(_syncRoot)
      {
        // Only the first call cleans up; the flag is set under the lock, but the teardown below
        // runs after the lock is released.
        if(_disposed) { return; }
        _disposed = true;
      }
      try
      {
        DestroyTimer();
        _days.Clear();
        _exclusions.Clear();

        // no Lambdas can be used. Forces memory leak in "_onScheduleTimeChanged"
        foreach(var item in _registeredEvents)
        {
          _onScheduleTimeChanged -= item;
        }
      }
      catch(Exception e)
      {
        // Errors are only logged, so Dispose does not throw out of its cleanup.
        _log.ERROR($"[{_workerName}] Encountered error while disposing, Error: {e}");
      }
    }

    /// <summary>
    /// Evaluates the schedule at the local clock time; the exclusion is non-null only when an
    /// exclusion covers today's date.
    /// </summary>
    public (bool state, IATScheduledExclusion exclusion) GetIsItNowWithinBusinessHours()
    {
      (bool state, ATScheduledExclusionImpl exclusion) = GetStateAtTime(DateTime.Now);
      return (state, exclusion);
    }

    public void Start()
    {
      lock(_syncRoot)
      {
        try
        {
          Verify();
          // A second Start only logs a warning and leaves the existing timer untouched.
          if(_isRunning) 
          { 
            _log.WARNING($"[{_workerName}] Tried starting worker that is already running");
            return; 
          }
          CreateTimer();
          // Aiming at now clamps the delay to zero plus the 100 ms margin, so the first callback,
          // and with it an event reporting the current state, arrives shortly after Start.
          SetTimerToNextChange(DateTime.Now);
          _isRunning = true;
        }
        catch(Exception e)
        {
          _log.ERROR($"[{_workerName}] Encountered error while starting, Error: {e}");
          throw;
        }
      }
    }

    public void Stop()
    {
      lock(_syncRoot)
      {
        try
        {
          Verify();
          // Stopping a stopped worker does nothing.
          if(!_isRunning) { return; }
          DestroyTimer();
          _isRunning = false;
        }
        catch(Exception e)
        {
          _log.ERROR($"[{_workerName}] Encountered error while stopping, Error: {e}");
          throw;
        }
      }
    }

    private void CreateTimer()
    {
      lock(_syncRoot)
      {
        // Disposes any previous timer first, so at most one timer is live at a time.
        DestroyTimer();
        // Created with no due time, so it does not fire until SetTimerToNextChange calls Change.
        _statusChangeTimer = new Timer(EvtOnChangeStateTimerElapsed);
        _statusChangeTimerTime = DateTime.MinValue;
      }
    }

    private void DestroyTimer()
    {
      lock(_syncRoot)
      {
        _statusChangeTimer?.Dispose();
        _statusChangeTimer = null;
        _statusChangeTimerTime = DateTime.MinValue;
      }
    }

    public IReadOnlyCollection<IATScheduledDays> GetDays()
    {
      lock(_syncRoot)
      {
        Verify();
        // Returns a new list so callers cannot change the worker's list, though the day objects
        // inside are shared.
        return _days.ToList();
      }
    }

    public (bool state, ATScheduledExclusionImpl exclusion) GetStateAtTime(DateTime now)
    {
      lock(_syncRoot)
      {
        try
        {
          Verify();
          // With neither days nor exclusions the schedule counts as always open.
          if(_days.Count == 0 && _exclusions.Count == 0) { return (true, null); }
          // --------------------------------- check exclusions ---------------------------------
          if(TryGetActiveExclusion(now, out bool isOpen, out ATScheduledExclusionImpl exclusion))
          {
            // An exclusion covering today decides the state on its own, and the week slots are
            // ignored.
            return (isOpen, exclusion);
          }
          // --------------------------------- check days ---------------------------------
          if(_days.Count == 0) { return (true, null); }
          ATScheduledDaysImpl day = null;
          IATScheduledTime time = null;
          // A weekday missing from every day group means closed all day.
          if((day = GetDayForDayOfTheWeek(now.DayOfWeek)) == null) { return (false, null); }
          // Only the time of day is compared, start inclusive and end exclusive; for example, slot
          // 08:00–12:00 is open at 08:00 and 11:59 but closed at 12:00.
          if((time = day.Times.FirstOrDefault(x => x.Start.TimeOfDay <= now.TimeOfDay && x.End.TimeOfDay > now.TimeOfDay)) == null) { return (false, null); }
          return (true,null);
        }
        catch(Exception e)
        {
          _log.ERROR($"[{_workerName}] Encountered error: {e}");
          throw;
        }
      }
    }

    public void SetTimerToNextChange(DateTime nextChange)
    {
      lock(_syncRoot)
      {
        // Does nothing before Start or after Stop, since no timer exists then.
        if(_statusChangeTimer == null) { return; }
        TimeSpan timerTime = nextChange - DateTime.Now;
        if(timerTime < TimeSpan.Zero) { timerTime = TimeSpan.Zero; }
        // The extra 100 ms makes the callback land just after the boundary; for example, target
        // 08:00 read at 07:59:59 gives a delay of 1.1 s.
        timerTime = timerTime.Add(TimeSpan.FromMilliseconds(100));
        _statusChangeTimerTime = nextChange;
        // One-shot: the infinite period means each firing must re-arm the timer.
        _statusChangeTimer.Change(timerTime, Timeout.InfiniteTimeSpan);
        _log.TRACE($"[{_workerName}] Setting timer to trigger at {nextChange:T}");
      }
    }

    /// <summary>
    /// Reads _exclusions without locking; both callers here invoke it under _syncRoot. Picks the
    /// first exclusion, in start-date order, that starts on now's date, or that started earlier and
    /// ends on or after it.
    /// </summary>
    public bool TryGetActiveExclusion(DateTime now, out bool isOpen, out ATScheduledExclusionImpl exclusion)
    {
      isOpen = false;
      exclusion = null;
      exclusion = _exclusions.Values.FirstOrDefault(x => x.Start.Date == now.Date || (x.Start.Date < now.Date && x.End.Date >= now.Date));
      if(exclusion == null) { return false; }
      // Whole-day and multi-day exclusions count as closed for their entire span.
      if(exclusion.IsForTheCompleteDay || exclusion.IsForMoreDays)
      {
        isOpen = false;
      }
      else if(now.TimeOfDay > exclusion.Start.TimeOfDay && now.TimeOfDay < exclusion.End.TimeOfDay)
      {
        // A partial-day exclusion reports open only strictly between its start and end times, and
        // closed for the rest of that date; for example, 10:00–12:00 gives open at 11:00 and
        // closed at 10:00 and at 13:00.
        isOpen = true;
      }
      else { isOpen = false; }
      // True whenever an exclusion covers the date, even when isOpen is false.
      return true;
    }

    private bool TryGetStatusChangeTimerTime(out DateTime statusChangeTimerTime)
    {
      statusChangeTimerTime = DateTime.MinValue;
      lock(_syncRoot)
      {
        // Fails when no target is set or when the timer was destroyed, for example after Stop.
        if(_statusChangeTimerTime == DateTime.MinValue || _statusChangeTimer == null) { return false; }
        statusChangeTimerTime = _statusChangeTimerTime;
        return true;
      }
    }

    private void Verify()
    {
      if(_disposed) { throw new ObjectDisposedException(GetType().FullName); }
    }

    private ATScheduledDaysImpl GetDayForDayOfTheWeek(DayOfWeek day)
    {
      // Takes the first day group whose flag set contains the weekday; later groups that share
      // that day are ignored.
      var retval = _days.FirstOrDefault(x => x.Days.IsEqual(day));
      return retval;
    }

    /// <summary>
    /// Finds the next moment the state may flip, using the same precedence as GetStateAtTime; it
    /// falls back to the next midnight, where the schedule is simply evaluated again.
    /// </summary>
    public DateTime GetNextChangeTime(DateTime now)
    {
      lock(_syncRoot)
      {
        // check exclusion first
        if(TryGetActiveExclusion(now, out bool isOpen, out ATScheduledExclusionImpl exclusion))
        {
          // the exclusion covers whole days, so the next change is at midnight
          if(exclusion.IsForMoreDays || exclusion.IsForTheCompleteDay)
          {
            return now.Date.AddDays(1);
          }
          else
          {
            // Inside a partial exclusion the next change is its end, before it the change is its
            // start, and after it the change is midnight.
            if(isOpen) { return exclusion.End; }
            if(exclusion.Start > now) { return exclusion.Start; }
            return now.Date.AddDays(1);
          }          
        }
        // now lets check for days setings
        if(_days == null || _days.Count == 0) { return now.AddDays(1).Date; }
        var day = GetDayForDayOfTheWeek(now.DayOfWeek);
        if(day == null) { return now.AddDays(1).Date; }
        // Slots are scanned in stored order and the first one that lies ahead or contains now
        // wins; for example, slots 08:00–12:00 and 13:00–17:00 give 08:00 at 07:30, 12:00 at
        // 09:00, 13:00 at 12:30 and the next midnight at 17:30.
        foreach(var time in day.Times)
        {
          // verify if we are before the start time
          if(now.TimeOfDay <= time.Start.TimeOfDay) { return new DateTime(now.Year, now.Month, now.Day, time.Start.Hour, time.Start.Minute, 0, 0); }
          // Both results keep only the hour and minute of the slot time, dropping its seconds.
          if(now.TimeOfDay > time.Start.TimeOfDay && now.TimeOfDay < time.End.TimeOfDay) { return new DateTime(now.Year, now.Month, now.Day, time.End.Hour, time.End.Minute, 0, 0); }
        }
        return now.AddDays(1).Date;
      }
    }

    private void FireEvent(Public.ATScheduledTimeChangedEventArgs args)
    {
      if(args == null) { return; }
      // The invocation is queued on _infoEventQueue, and handler exceptions are caught and logged
      // inside the queued action.
      _infoEventQueue.EnqueueAction(() =>
      {
        try { _onScheduleTimeChanged?.Invoke(this, args); }
        catch(Exception e)
        {
          _log.ERROR(() => $"[{_workerName}] Encountered error while firing event, Error: {e}");
        }
      });
    }

    private void EvtOnChangeStateTimerElapsed(object a_object)
    {
      try
      {
        // No target means the timer fired without SetTimerToNextChange, or was destroyed
        // meanwhile, so nothing is raised.
        if(!TryGetStatusChangeTimerTime(out DateTime statusChangeTimerTime))
        {
          _log.ERROR($"[{_workerName}] Timer triggered but _statusChangeTimerTime was undefined. The timer ALWAYS has to be configured via SetTimerToNextChange().");
          return;
        }
        DateTime now = DateTime.Now;
        // An early firing re-arms the timer for the same target instead of reporting a state.
        if(statusChangeTimerTime > now)
        {
          SetTimerToNextChange(statusChangeTimerTime);
          _log.INFO($"[{_workerName}] Timer triggered at {now:T}. This was too early. Rescheduling timer to trigger after {statusChangeTimerTime:T}");
          return;
        }
        Public.ATScheduledTimeChangedEventArgs args = null;
        (bool state, ATScheduledExclusionImpl exlusion) = GetStateAtTime(now);
        // Closed states carry the exclusion ID, or Guid.Empty when the week slots alone decide.
        if(state == true) { args = new Public.ATScheduledTimeChangedToInScheduleEventArgs(_optionalSender ?? this); }
        else
        {
          args = new Public.ATScheduledTimeChangedToOutOfScheduleEventArgs(_optionalSender ?? this, exlusion?.ID ?? Guid.Empty);
        }
        FireEvent(args);
        // The next target comes from a fresh clock reading, taken after the event was queued.
        DateTime nextChange = GetNextChangeTime(DateTime.Now);
        SetTimerToNextChange(nextChange);
      }
      catch(Exception e)
      {
        // If the error happens before SetTimerToNextChange, the one-shot timer stays unarmed.
        _log.ERROR($"[{_workerName}] Encountered error: {e}");
      }
    }
  }
}
