/*
 * Runs a scheduled week against the clock and raises OnScheduleTimeChanged when working time
 * begins or ends. Start finds the next change in the schedule's time zone, records whether that
 * change leads into or out of schedule, and arms a one-shot timer for it. On a first start or a
 * restart, it also reports the current state and arms an hourly time-zone check. When the state
 * timer fires, the worker stops, builds the event from the recorded reason and starts again for
 * the change after that. The hourly check converts the week to the local zone and restarts after a
 * zone or daylight saving change. The week is read-only while started, and m_syncRoot guards the
 * shared fields.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using System;
using System.Threading;

namespace CALBEREL.Atlas.ScheduleCollection
{
    public class ATScheduledWeekWorker : IDisposable
    {
        //! Timer that is used to check regulary if we go in or out of the schdule.
        private Timer m_changeStateTimer;
        //! Timer that is used to check regulary if the time zone or the daylight saving time is changed.
        private Timer m_checkTimeZoneTimer;
        //! Queue that is used to fire informational events.
        private readonly ATTaskQueueEx m_infoEventQueue = new ATTaskQueueEx();

        private IATLog Log;

        /// <summary>
        /// Kind of transition the armed state timer will perform. Unknown means none is recorded,
        /// and the next Start then treats itself as a first start.
        /// </summary>
        private enum ChangeReason
        {
            Unknown,
            InTime,
            OutOfTime
        }

        /// <summary>
        /// Written by Start from the upcoming change and read by EvtOnChangeStateTimerElapsed to
        /// pick the in- or out-of-schedule event. Restart and UpdateScheduledWeek reset it to
        /// Unknown.
        /// </summary>
        private ChangeReason m_changeReason = ChangeReason.Unknown;
        /// <summary>
        /// Exclusion window ID sent with the next out-of-schedule event. It is cleared after each
        /// state change.
        /// </summary>
        private Guid m_exclusionID = Guid.Empty;

        /// <summary>
        /// Lock for Start, Stop and both timer callbacks. The private overloads lock a new object
        /// when passed null; callers that already hold this lock use that, and the public overloads
        /// relock it reentrantly.
        /// </summary>
        private object m_syncRoot = new object();

        /// <summary>
        /// Passed as the sender in every event args and shown in log text.
        /// </summary>
        private object m_sender;

        /// <summary>
        /// Local time of the previous hourly check; a daylight saving flag that differs between it
        /// and now signals a transition.
        /// </summary>
        private DateTime m_lastCheckDaylightSavingTime = DateTime.Now;


        /// <summary>
        /// Timer state used when the wait to the next change is too long to arm directly. It
        /// carries the real due time so each 24-hour wake can work out what remains.
        /// </summary>
        private class ChangeTimerCallbackArgs
        {
            public ChangeTimerCallbackArgs(TimeZoneInfo a_tzInfo, DateTime a_dtNextChange)
            {
                DueTime = a_dtNextChange;
                ScheduledTimeZone = a_tzInfo;
            }

            public DateTime? DueTime { get; private set; }

            public TimeZoneInfo ScheduledTimeZone { get; private set; }

            public DateTime? LastCheck { get; set; }

            public DateTime? LastCheckUTC { get; set; }

            public void Clear()
            {
                DueTime = null;
                ScheduledTimeZone = null;
                LastCheck = null;
                LastCheckUTC = null;
            }

            /// <summary>
            /// False when no due time is held or it lies within ten years of DateTime.MinValue;
            /// Clear makes the args invalid, which switches the callback to the state-change path.
            /// </summary>
            public bool IsValid()
            {
                if (!DueTime.HasValue)
                {
                    return false;
                }
                else if (DueTime.Value <= DateTime.MinValue.AddYears(10))
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Current time in the scheduled zone. Any conversion failure, such as the null zone
            /// left by Clear, falls back to local time.
            /// </summary>
            public DateTime Now
            {
                get
                {
                    try
                    {
                        DateTime tmp = TimeZoneInfo.ConvertTime(DateTime.UtcNow, TimeZoneInfo.Utc, ScheduledTimeZone);
                        return tmp;
                    }
                    catch
                    {
                    }

                    return DateTime.Now;
                }
            }

            /// <summary>
            /// Returns DueTime minus Now, never less than one second. A missing or past due time,
            /// or any exception, gives one second. Example: due 10:00:00 at 09:59:30 gives 30
            /// seconds.
            /// </summary>
            public TimeSpan CalculatePeriodTillDueTime()
            {
                try
                {
                    if (!DueTime.HasValue)
                    {
                        return TimeSpan.FromSeconds(1);
                    }

                    DateTime dt = DueTime.Value;
                    DateTime nw = Now;
                    if (dt <= nw)
                    {
                        return TimeSpan.FromSeconds(1);
                    }

                    TimeSpan ret = dt - nw;
                    return ret;
                }
                catch
                {
                }

                return TimeSpan.FromSeconds(1);
            }
        }

        /// <summary>
        /// Replaced by UpdateScheduledWeek and by the time-zone check, which swaps in a converted
        /// copy.
        /// </summary>
        public ATScheduledWeek ScheduledWeek { get; private set; }

        /// <summary>
        /// Raised through m_infoEventQueue with in-schedule, out-of-schedule or time-zone-changed
        /// args.
        /// </summary>
        public event EventHandler<ATScheduledTimeChangedEventArgs> OnScheduleTimeChanged;

        public bool IsStarted { get; private set; }

        /// <summary>
        /// Only stores its arguments; nothing runs until Start is called. A null week throws.
        /// </summary>
        public ATScheduledWeekWorker(ATScheduledWeek a_scheduledWeek, object a_sender = null, IATLog a_log = null)
        {
            if (a_scheduledWeek == null)
            {
                throw new ArgumentNullException("a_scheduledWeek");
            }

            m_sender = a_sender;
            this.Log = ATLogVerifier.Verify<IATLog>(a_log);
            ScheduledWeek = a_scheduledWeek;
        }

        /// <summary>
        /// Log helper that shows "sender == null" when there is no sender, and an empty string if
        /// ToString throws.
        /// </summary>
        private string logSender()
        {
            try
            {
                string sname = "sender == null";
                if (m_sender != null)
                {
                    sname = m_sender.ToString();
                }

                return sname;
            }
            catch
            {
            }

            return "";
        }

        /// <summary>
        /// Locks m_syncRoot. With a_restart the recorded reason is cleared, so the current state is
        /// reported again and the hourly timer is recreated.
        /// </summary>
        public void Start(bool a_restart = false)
        {
            Start(m_syncRoot, "", a_restart);
        }

        /// <summary>
        /// All exceptions are logged, not thrown. A null a_syncRoot means a fresh, unshared lock,
        /// for calls made while m_syncRoot is already held.
        /// </summary>
        private void Start(object a_syncRoot, string a_callingProc, bool a_restart = false)
        {
            string callingProc = (a_callingProc ?? "");
            object syncRoot = (a_syncRoot ?? new object());

            try
            {
                if (a_restart)
                {
                    m_changeReason = ChangeReason.Unknown;
                }

                this.Log.TRACE(() =>
                {
                    try
                    {
                        string sname = logSender();
                        return
                            $"Info: "+
                            $"ATScheduledWeekWorker.Start({sname}) " +
                            $" Restart({a_restart}), ChangeReason({m_changeReason}), Caller({callingProc})."
                            ;
                    }
                    catch
                    {
                    }

                    return "";
                });

                // Stays Unknown only on a first start or restart; that case reports the current
                // state and sets up the hourly timer.
                ChangeReason prevReason = ChangeReason.Unknown;

                ATScheduledTimeChangedEventArgs changeStateEvtArgs = null;

                lock (syncRoot)
                {
                    // Disposes the old state timer, so only one state timer is armed at a time.
                    if (IsStarted)
                    {
                        Stop(null);
                    }

                    // The week stays unchanged while timers derived from it are armed; Stop and
                    // UpdateScheduledWeek release it.
                    ScheduledWeek.IsReadOnly = true;
                    IsStarted = true;

                    bool isWorkingTime;
                    Guid? exclusionWindowID;
                    ATScheduledExclusion exclusion = null;

                    DateTime next;
                    // Uses "now" in the schedule's own zone because the next change is compared
                    // with schedule times.
                    DateTime now = TimeZoneInfo.ConvertTime(
                        DateTime.UtcNow,
                        TimeZoneInfo.Utc,
                        ScheduledWeek.ScheduledTimeZoneInfo);
                    // With no next change, the worker reports in-schedule right away and inside
                    // the lock, and arms no state timer. IsStarted still stays true.
                    if (!ScheduledWeek.TryGetNextChangeDateTime(now, out next, out isWorkingTime, out exclusionWindowID, out exclusion, this.Log))
                    {
                        changeStateEvtArgs = new ATScheduledTimeChangedToInScheduleEventArgs(m_sender);
                        this.Log.WARNING("TryGetNextChangeDateTime: No next time found.");
                        m_changeReason = ChangeReason.Unknown;
                        m_exclusionID = Guid.Empty;
                        m_changeStateTimer = null;
                        FireEventIfApplicable(changeStateEvtArgs);
                        return;
                    }

                    // Taken before m_changeReason is overwritten, so it tells whether an earlier
                    // reason existed.
                    prevReason = m_changeReason;

                    m_changeReason = isWorkingTime ? ChangeReason.InTime : ChangeReason.OutOfTime;
                    // Requires TryGetNextChangeDateTime to return an ID whenever it succeeds; a
                    // null would throw and be logged by the outer catch.
                    m_exclusionID = exclusionWindowID.Value;

                    if (exclusion != null)
                    {
                        this.Log.TRACE(() =>
                        {
                            try
                            {
                                bool isReplacement = exclusion.IsReplacement();
                                DateTime start = exclusion.Start;
                                DateTime end = exclusion.End;

                                if (isReplacement)
                                {
                                    return $"Info: TryGetNextChangeDateTime exclusion start({start}) to end({end}) is replacement.";
                                }
                                else
                                {
                                    return $"Info: TryGetNextChangeDateTime returned exclusion start({start}) to end({end}).";
                                }
                            }
                            catch
                            {
                            }

                            return "";
                        });

                        // A replacement exclusion counts as working time, so the coming change is
                        // reported as in-schedule.
                        if (exclusion.IsReplacement())
                        {
                            m_changeReason = ChangeReason.InTime;
                        }
                    }

                    if (prevReason == ChangeReason.Unknown)
                    {
                        if (m_checkTimeZoneTimer != null)
                        {
                            m_checkTimeZoneTimer.Dispose();
                        }

                        double dueTime = 60 * 60;

                        DateTime dtNowLoc = DateTime.Now;
                        TimeSpan tsNowLoc = dtNowLoc.TimeOfDay;
                        // Waits until the next full local hour plus two minutes. Example: at
                        // 10:15:00, 36900 % 3600 = 900, so 3600 - 900 + 120 = 2820 s, firing at
                        // 11:02:00 and then every hour.
                        TimeSpan tsPeriod = TimeSpan.FromSeconds(((dueTime - (tsNowLoc.TotalSeconds % dueTime)) + (2 * 60)));
                        TimeSpan tsStart = tsPeriod;

                        m_checkTimeZoneTimer = new Timer(
                            new TimerCallback(EvtOnCheckTimeZoneTimerElapsed),
                            null,
                            tsStart,
                            TimeSpan.FromHours(1));

                        // The current state picks the first event: working hours or a replacement
                        // exclusion give in-schedule; otherwise out-of-schedule carries the
                        // exclusion's ID, or Guid.Empty when there is no exclusion.
                        var schedInfo = ScheduledWeek.AreWorkingHoursNow(this.Log);
                        bool isInTime = schedInfo.isWorkingTimeNow;
                        ATScheduledExclusion xcusion = schedInfo.exclusion;
                        Guid tmpExclusionID = Guid.Empty;
                        bool tmpIsReplacement = false;
                        if (isInTime)
                        {
                            this.Log.INFO(() =>
                            {
                                return $"Is in time: {isInTime}";
                            });
                            changeStateEvtArgs = new ATScheduledTimeChangedToInScheduleEventArgs(m_sender);
                        }
                        else
                        {
                            if (xcusion != null)
                            {
                                tmpExclusionID = xcusion.ID;
                                tmpIsReplacement = xcusion.IsReplacement();
                            }

                            if (tmpIsReplacement)
                            {
                                this.Log.INFO(() =>
                                {
                                    return $"AreWorkingHoursNow(): {isInTime}, {tmpExclusionID}, {tmpIsReplacement} setting InScheduleEventArgs.";
                                });
                                changeStateEvtArgs = new ATScheduledTimeChangedToInScheduleEventArgs(m_sender);
                            }
                            else
                            {
                                this.Log.INFO(() =>
                                {
                                    return $"AreWorkingHoursNow(): {isInTime}, {tmpExclusionID}, {tmpIsReplacement} setting OutOfScheduleEventArgs.";
                                });
                                changeStateEvtArgs = new ATScheduledTimeChangedToOutOfScheduleEventArgs(
                                    m_sender,
                                    tmpExclusionID);
                            }
                        }
                    }

                    // A next change in the past is reported as in-schedule, with a retry at
                    // 00:00:01 of the following day. The null timer state sends that wake straight
                    // to the restart path.
                    if (next < now)
                    {
                        this.Log.ERROR(() =>
                        {
                            return $"Next time '{next}' may not be smaller as now '{now}'!";
                        });
                        changeStateEvtArgs = new ATScheduledTimeChangedToInScheduleEventArgs(m_sender);
                        TimeSpan tsTmpNext = GetStartOfNextDayTimeSpan(now);
                        m_changeStateTimer = new Timer(
                                new TimerCallback(EvtOnChangeStateTimerElapsed),
                                null,
                                tsTmpNext,
                                Timeout.InfiniteTimeSpan);
                    }
                    else
                    {
                        TimeSpan tsNext = next - now;

                        // Waits of Int32.MaxValue ms (about 24.8 days) or more are not armed
                        // directly. The timer wakes every 24 hours with the real due time in
                        // ChangeTimerCallbackArgs.
                        if (ExceedsInt32MaxValueSafe(tsNext))
                        {
                            this.Log.TRACE(() =>
                                {
                                    return "ATScheduledWeekWorker.Start() " +
                                           $"tsNext({tsNext.ToString("d\\.hh\\:mm\\:ss")}) " +
                                           "exceeds Int32.MaxValue";
                                });

                            ChangeTimerCallbackArgs args = new ChangeTimerCallbackArgs(
                                                            ScheduledWeek.ScheduledTimeZoneInfo,
                                                            next);
                            m_changeStateTimer = new Timer(
                                    new TimerCallback(EvtOnChangeStateTimerElapsed),
                                    args,
                                    new TimeSpan(24,0,0),
                                    Timeout.InfiniteTimeSpan);
                        }
                        else
                        {
                            // Very short waits are raised to five seconds. Example: a change due
                            // in 2 s fires after 5 s.
                            if (tsNext < TimeSpan.FromSeconds(5))
                            {
                                tsNext = TimeSpan.FromSeconds(5);
                            }

                            this.Log.TRACE(() =>
                            {
                                string sexclusion = "no exclusion.";
                                if (exclusion != null)
                                {
                                    sexclusion = exclusion.ToString();
                                }

                                return
                                    "ATScheduledWeekWorker.Start() " +
                                    $"set next change to tsNext({tsNext.ToString("d\\.hh\\:mm\\:ss")}), " +
                                    $"exclusion({sexclusion}).";
                            });

                            // Null state makes the callback skip the long-wait checks and change
                            // state at once.
                            m_changeStateTimer = new Timer(
                                    new TimerCallback(EvtOnChangeStateTimerElapsed),
                                    null,
                                    tsNext,
                                    Timeout.InfiniteTimeSpan);
                        }
                    }
                }

                // Raised after the lock is released, unlike the no-next-change case.
                FireEventIfApplicable(changeStateEvtArgs);
            }
            catch (Exception ex)
            {
                this.Log.ERROR(() =>
                {
                    return ex;
                });
            }
        }

        /// <summary>
        /// Time from now until 00:00:01 of the next calendar day of now. Example: 22:30:00 gives
        /// 1:30:01.
        /// </summary>
        static public TimeSpan GetStartOfNextDayTimeSpan(DateTime now)
        {
            DateTime tmp = new DateTime(now.Year, now.Month, now.Day);
            tmp = tmp.AddDays(1);
            tmp = tmp.AddSeconds(1);
            return tmp - now;
        }

        /// <summary>
        /// Disposes only the state timer and unlocks the week; the hourly time-zone timer keeps
        /// running until Dispose.
        /// </summary>
        public void Stop()
        {
            Stop(m_syncRoot);
        }

        /// <summary>
        /// A null a_syncRoot locks a fresh object, for callers that already hold m_syncRoot.
        /// </summary>
        private void Stop(object a_syncRoot)
        {
            object syncRoot = a_syncRoot ?? new object();

            this.Log.TRACE(() =>
            {
                try
                {
                    string sname = logSender();
                    return $"Info: ATScheduledWeekWorker.Stop({sname}).";
                }
                catch
                {
                }

                return "";
            });

            lock (syncRoot)
            {
                if (m_changeStateTimer != null)
                {
                    m_changeStateTimer.Dispose();
                    m_changeStateTimer = null;
                }

                ScheduledWeek.IsReadOnly = false;
                IsStarted = false;
            }
        }

        /// <summary>
        /// Uses the old week's IsReadOnly as the started flag and stops the worker first. It clears
        /// the recorded state so the next Start acts as a first start, but does not restart. Errors
        /// are logged and rethrown.
        /// </summary>
        public void UpdateScheduledWeek(ATScheduledWeek a_scheduledWeek)
        {
            if (a_scheduledWeek == null)
            {
                throw new ArgumentNullException("a_scheduledWeek");
            }

            try
            {
                if (ScheduledWeek.IsReadOnly)
                {
                    Stop();
                }

                m_changeReason = ChangeReason.Unknown;
                m_exclusionID = Guid.Empty;
                ScheduledWeek = a_scheduledWeek;
            }
            catch (Exception ex)
            {
                this.Log.ERROR(() =>
                {
                    return ex;
                });
                throw;
            }
        }

        /// <summary>
        /// Null args mean nothing to report, so nothing is queued and nothing is logged.
        /// </summary>
        private void FireEventIfApplicable(ATScheduledTimeChangedEventArgs a_args)
        {
            if (a_args != null)
            {
                FireEvent(a_args);
            }
        }

        private void FireEvent(ATScheduledTimeChangedEventArgs a_args)
        {
            if (a_args == null)
            {
                this.Log.TRACE(() =>
                {
                    return "'a_args' may not be null!";
                });
                return;
            }

            // Handlers run as queued actions, and a handler exception is caught and logged inside
            // that action.
            m_infoEventQueue.EnqueueAction(() =>
            {
                try
                {
                    OnScheduleTimeChanged?.Invoke(this, a_args);
                }
                catch (Exception ex)
                {
                    this.Log.ERROR(() =>
                    {
                        return ex;
                    });
                }
            });
        }

        /// <summary>
        /// True when the span is Int32.MaxValue ms or more. The Int64.MaxValue check runs first so
        /// the double-to-long cast stays in range. Example: 30 days = 2,592,000,000 ms gives true;
        /// 20 days = 1,728,000,000 ms gives false. Negative spans give false.
        /// </summary>
        public bool ExceedsInt32MaxValueSafe(TimeSpan a_ts)
        {
            try
            {
                double tmpMS = a_ts.TotalMilliseconds;
                if (tmpMS >= (double)Int64.MaxValue)
                {
                    return true;
                }

                Int64 tmpMS2 = (Int64)tmpMS;
                if (tmpMS2 >= (Int64)Int32.MaxValue)
                {
                    return true;
                }

            }
            catch (Exception ex)
            {
                this.Log.WARNING(() =>
                {
                    return ex;
                });
            }

            return false;
        }
  

        /// <summary>
        /// Long-wait state: more than Int32.MaxValue ms left means another 24-hour sleep, and more
        /// than ten seconds left re-arms for the exact remainder. Null state, invalid args or at
        /// most ten seconds left fall through to the state change.
        /// </summary>
        private void EvtOnChangeStateTimerElapsed(object a_object)
        {
            try
            {
                ChangeTimerCallbackArgs args = a_object as ChangeTimerCallbackArgs;
                if (args != null)
                {
                    if (args.IsValid())
                    {
                        TimeSpan tsPeriodLeft = args.CalculatePeriodTillDueTime();
                        if (ExceedsInt32MaxValueSafe(tsPeriodLeft))
                        {
                            this.Log.TRACE(() =>
                            {
                                return "EvtOnChangeStateTimerElapsed() " +
                                       $"tsPeriodLeft({tsPeriodLeft.ToString("d\\.hh\\:mm\\:ss")}) " +
                                       "exceeds Int32.MaxValue";
                            });

                            m_changeStateTimer.Change(
                                TimeSpan.FromHours(24),
                                Timeout.InfiniteTimeSpan);

                            return;
                        }

                        // The timer keeps this same object as its state, so clearing it makes the
                        // next wake skip the long-wait branch. Example: due in 30 days, the timer
                        // sleeps 24 h six times until 24 days remain, then once more for 24 days,
                        // then changes state.
                        args.Clear();

                        if (tsPeriodLeft.TotalSeconds > 10)
                        {
                            this.Log.TRACE(() =>
                            {
                                return "EvtOnChangeStateTimerElapsed() " +
                                       $"Set changeStateTimer to tsPeriodLeft({tsPeriodLeft.ToString("d\\.hh\\:mm\\:ss")})";
                            });

                            m_changeStateTimer.Change(
                                tsPeriodLeft,
                                Timeout.InfiniteTimeSpan);

                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in this path returns without changing state and without re-arming the
                // timer.
                this.Log.ERROR(() =>
                {
                    return ex;
                });
                return;
            }

           string sname = logSender();
            this.Log.TRACE(() =>
            {
                return $"Info: EvtOnChangeStateTimerElapsed({sname}) "+
                       $"start setting next change time...";
            });

            Guid exclusionID = Guid.Empty;

            ATScheduledTimeChangedEventArgs changeStateEvtArgs = null;

            lock (m_syncRoot)
            {
                // Stopping first leaves m_changeReason intact, so the event comes from the reason
                // recorded by the previous Start before the restart below replaces it.
                this.Stop(null);
                if (m_changeReason == ChangeReason.InTime)
                {
                    changeStateEvtArgs = new ATScheduledTimeChangedToInScheduleEventArgs(m_sender);
                }
                else if (m_changeReason != ChangeReason.Unknown)
                {
                    changeStateEvtArgs = new ATScheduledTimeChangedToOutOfScheduleEventArgs(m_sender, m_exclusionID);
                }

                // Local copy kept for log text only.
                exclusionID = m_exclusionID;
                m_exclusionID = Guid.Empty;

                this.Log.TRACE(() =>
                {
                    return $"Info: EvtOnChangeStateTimerElapsed({sname}) " +
                           $"calling Start(exclusionID {exclusionID})...";
                });

                // The recorded reason is not Unknown here, so Start only arms the next change; it
                // reports no current state and keeps the hourly timer.
                Start(null, "EvtOnChangeStateTimerElapsed");
            }

            // With an Unknown reason the args stay null, and FireEvent only writes a trace entry.
            FireEvent(changeStateEvtArgs);
        }

        /// <summary>
        /// Detects a switch of the machine's time zone away from the scheduled zone, or else a
        /// daylight saving transition of the scheduled zone since the previous hourly check.
        /// </summary>
        private void EvtOnCheckTimeZoneTimerElapsed(object a_object)
        {
            ATScheduledTimeZoneChangedEventArgs eventArgs = null;

            lock (m_syncRoot)
            {
                TimeZoneInfo currentTimeZone = TimeZoneInfo.Local;
                DateTime lastCheck = m_lastCheckDaylightSavingTime;
                DateTime currentTime = DateTime.Now;
                // Updated before comparing, so each check covers only the interval since the
                // previous one.
                m_lastCheckDaylightSavingTime = currentTime;

                TimeZoneInfo scheduledTimeZone = ScheduledWeek.ScheduledTimeZoneInfo;

                bool hasDaylightSavingTimeChanged = false;
                bool hasTimeZoneChanged = false;

                try
                {
                    hasTimeZoneChanged = !scheduledTimeZone.Equals(currentTimeZone);
                    if (!hasTimeZoneChanged)
                    {
                        bool prevIsDst = scheduledTimeZone.IsDaylightSavingTime(lastCheck);
                        bool curntIsDst = scheduledTimeZone.IsDaylightSavingTime(currentTime);

                        if (prevIsDst != curntIsDst)
                        {
                            hasDaylightSavingTimeChanged = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.Log.ERROR(() =>
                    {
                        return ex;
                    });
                }

                // After a change, the worker stops, converts the week to the local zone and
                // restarts with a_restart set. The restart reports the current state and recreates
                // the hourly timer, which disposes this one.
                if (hasTimeZoneChanged || hasDaylightSavingTimeChanged)
                {
                    this.Stop();

                    this.Log.INFO(() =>
                    {
                        if (!hasTimeZoneChanged)
                        {
                            return $"Daylight saving time has changed since last check {lastCheck}, now {currentTime}. (hasDaylightSavingTimeChanged ({hasDaylightSavingTimeChanged}))";
                        }
                        else
                        {
                            return $"Change TimeZone from '{ScheduledWeek.ScheduledTimeZoneInfo.Id}' to '{currentTimeZone}'";
                        }
                    });

                    try
                    {
                        ATScheduledWeek prevSheduledWeek = ScheduledWeek;
                        // If the conversion throws, the old week stays in place and no time-zone
                        // event is raised, but the restart below still runs.
                        ATScheduledWeek newScheduledWeek = ScheduledWeek.ConvertToTimeZoneInfo(currentTimeZone);
                        ScheduledWeek = newScheduledWeek;
                        eventArgs = new ATScheduledTimeZoneChangedEventArgs(prevSheduledWeek, ScheduledWeek, m_sender);
                    }
                    catch (Exception ex)
                    {
                        this.Log.ERROR(() =>
                        {
                            return ex;
                        });
                    }

                    Start(true);
                }
            }

            // Queued after any state event that Start(true) queued inside the lock, so handlers
            // see the new state before the time-zone change.
            FireEventIfApplicable(eventArgs);
        }

        /// <summary>
        /// The hourly check timer is disposed only here, besides being recreated by Start; Stop
        /// then removes the state timer and unlocks the week.
        /// </summary>
        public void Dispose()
        {
            if (m_checkTimeZoneTimer != null)
            {
                m_checkTimeZoneTimer.Dispose();
                m_checkTimeZoneTimer = null;
            }

            this.Stop();
        }
    }
}
