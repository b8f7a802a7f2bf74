using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.ScheduleCollection.Public
{
    /// <summary>
    /// Tracks a schedule while running and raises OnScheduleTimeChanged when the in-business state
    /// changes. Disposable, so a worker that was started should be disposed to end its tracking.
    /// </summary>
    public interface IATScheduledWeekWorker : IDisposable
    {
        /// <summary>
        /// Event which will be invoked by changing the current state
        /// </summary>
        event EventHandler<ATScheduledTimeChangedEventArgs> OnScheduleTimeChanged;

        /// <summary>
        /// Returns the current state of a started worker
        /// </summary>
        bool IsRunning { get; }

        /// <summary>
        /// Start the worker 
        /// </summary>
        void Start();

        /// <summary>
        /// Stop the worker
        /// </summary>
        void Stop();

        /// <summary>
        /// Returns the current state an may the exclusion object which is causing this state
        /// </summary>
        /// <returns></returns>
        (bool state, IATScheduledExclusion exclusion) GetIsItNowWithinBusinessHours();

        /// <summary>
        /// Returns the days the worker evaluates, which need not be the same instance as the
        /// configuration's list.
        /// </summary>
        IReadOnlyCollection<IATScheduledDays> GetDays();
    }
}
