using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.Log;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.ConferenceLib.Services
{
    /// <summary>
    /// Provides a way to monitor and log time consumptions of the used <see cref="IATCMeetingStorage"/> service.
    /// </summary>
    internal sealed class ATCMeetingStorageMonitor : IATCMeetingStorage
    {
        private readonly IATCMeetingStorage _service;
        private readonly string _logSource;
        private readonly IATLog Log;

        private const string ExecutingMessage = "Executing...";

        #region Message Templates

        /// <summary>
        /// The filter appears in the text only when one is passed; with a filter the output reads
        /// "Failed (&lt;filter&gt;, elapsed: 42 ms): &lt;exception&gt;".
        /// </summary>
        private string FailedMessage(Stopwatch sw, Exception error, ATCMeetingStorageDataFilter? filter = null) =>
            filter == null
                ? $"Failed (elapsed: {sw.ElapsedMilliseconds} ms): {error}"
                : $"Failed ({filter}, elapsed: {sw.ElapsedMilliseconds} ms): {error}";

        /// <summary>
        /// This text is used only for slow calls, never for every call, so it reads as a warning
        /// header of the form "Timing (elapsed: 700 ms):".
        /// </summary>
        private string TimingMessage(Stopwatch sw, ATCMeetingStorageDataFilter? filter = null) =>
            filter == null
                ? $"Timing (elapsed: {sw.ElapsedMilliseconds} ms):"
                : $"Timing ({filter}, elapsed: {sw.ElapsedMilliseconds} ms):";
        #endregion

        #region Constants

        /// <summary>
        /// The started thresholds apply once IsStarted is true. A read taking exactly 600 ms
        /// already warns, because the checks use "&gt;=".
        /// </summary>
        private static readonly TimeSpan ReadWarningTimeoutWhenStarted = TimeSpan.FromMilliseconds(600);

        private static readonly TimeSpan WriteWarningTimeoutWhenStarted = TimeSpan.FromMilliseconds(1200);

        /// <summary>
        /// The starting thresholds are looser (5000 ms for reads, 7000 ms for writes) and apply
        /// while IsStarted is false, which is the default until SetStarted or the setter turns it
        /// on.
        /// </summary>
        private static readonly TimeSpan ReadWarningTimeoutWhenStarting = TimeSpan.FromMilliseconds(5000);

        private static readonly TimeSpan WriteWarningTimeoutWhenStarting = TimeSpan.FromMilliseconds(7000);

        #endregion

        #region Static Methods

        /// <summary>
        /// This is the preferred entry point over the constructor, because it does not stack
        /// monitors on top of one another.
        /// </summary>
        public static IATCMeetingStorage AutoMonitor(IATCMeetingStorage service, IATLog log = null)
        {
            // Wrapping is idempotent: an existing monitor is returned as is, so a service passed
            // through here twice is not timed and logged twice.
            if (service is ATCMeetingStorageMonitor) return service;
            return new ATCMeetingStorageMonitor(service, log);
        }

        public static void SetStarted(IATCMeetingStorage service, bool started)
        {
            // Services that are not monitors are silently ignored, so callers can pass any storage
            // without checking its type first.
            var monitor = service as ATCMeetingStorageMonitor;
            if (monitor != null)
                monitor.IsStarted = started;
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of <see cref="ATCMeetingStorageMonitor"/>.
        /// </summary>
        public ATCMeetingStorageMonitor(IATCMeetingStorage service, IATLog log = null)
        {
            // A null service is rejected at construction, so every method can forward to _service
            // without a null check.
            _service = service ?? throw new ArgumentNullException(nameof(service));
            // The type name is fixed once here and the log helper reads it through a delegate on
            // each entry.
            _logSource = GetType().Name ?? "";
            Log = new ATLogSourceHelper(log, () => _logSource, true);
        }

        /// <summary>
        /// Gets or sets a flag, indicating whether server has already been started.
        /// </summary>
        public bool IsStarted { get; set; } = false;

        /// <summary>
        /// Gets a threshold for a warning trace about a slow reading.
        /// </summary>
        public TimeSpan ReadWarningTimeout => IsStarted ? ReadWarningTimeoutWhenStarted : ReadWarningTimeoutWhenStarting;

        /// <summary>
        /// Gets a threshold for a warning trace about a slow writing.
        /// </summary>
        public TimeSpan WriteWarningTimeout => IsStarted ? WriteWarningTimeoutWhenStarted : WriteWarningTimeoutWhenStarting;

        #region Container Methods

        /// <summary>
        /// Returns all storage containers, which have no appointments.
        /// </summary>
        /// <param name="containerModifiedTimeOlderThan"> 
        /// Only container, that were not modified within the given timespan are returned.
        /// This avoids returning active session.
        /// </param>
        /// <returns><index />Container IDs</returns>
        public async Task<List<ATGuid>> GetAllContainerWithNoAppointments(DateTime containerModifiedTimeOlderThan)
        {
            // Each wrapper follows the same pattern: start timing, trace, forward with
            // ConfigureAwait(false), rethrow failures unchanged, then log an error or a slow-call
            // warning in the finally block.
            var sw = Stopwatch.StartNew();
            Exception error = null;
            try
            {
                // Every call is traced before it is forwarded, whatever its outcome, so the
                // matching error or warning entry follows it in the log.
                Log.TRACE(ExecutingMessage);
                return await _service.GetAllContainerWithNoAppointments(containerModifiedTimeOlderThan)
                    .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // The exception is only recorded here and rethrown unchanged with "throw;", so
                // callers see the original stack trace and the finally block decides what to log.
                error = e;
                throw;
            }
            finally
            {
                // Stopping before the branch fixes the elapsed time the lazily built messages
                // print; without it the reported value could keep growing until the log delegate
                // runs.
                sw.Stop();
                // A failure is logged as an error and never also as a slow call, even when it took
                // longer than the threshold.
                if (error != null)
                    Log.ERROR(() => FailedMessage(sw, error), ATLogLevel.Error);
                else if (sw.Elapsed >= ReadWarningTimeout)
                    Log.WARNING(() => TimingMessage(sw), ATLogLevel.Warning);
            }
        }

        /// <summary>
        /// Returns in a dictionary all containers which have appointments older than the given point of time.
        /// </summary>
        /// <param name="appointmentStartTimeOlderThan"> 
        /// Only container, that were not modified within the given timespan are returned.
        /// This avoids returning active session.
        /// </param>
        /// <returns><index />Key: Container ID, value: appointment IDs</returns>
        public async Task<Dictionary<ATGuid, List<ATGuid>>> GetContainerWithOldAppointments(DateTime appointmentStartTimeOlderThan)
        {
            var sw = Stopwatch.StartNew();
            Exception error = null;
            try
            {
                Log.TRACE(ExecutingMessage);
                return await _service.GetContainerWithOldAppointments(appointmentStartTimeOlderThan)
                    .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                error = e;
                throw;
            }
            finally
            {
                sw.Stop();
                if (error != null)
                    Log.ERROR(() => FailedMessage(sw, error), ATLogLevel.Error);
                else if (sw.Elapsed >= ReadWarningTimeout)
                    Log.WARNING(() => TimingMessage(sw), ATLogLevel.Warning);
            }
        }

        /// <summary>
        /// Returns all containers IDs where appointments start at ore later then the given time
        /// </summary>
        public async Task<List<ATGuid>> GetContainerWithFutureAppointments(DateTime appointmentStartTimeEqualsOrNewerThan)
        {
            var sw = Stopwatch.StartNew();
            Exception error = null;
            try
            {
                Log.TRACE(ExecutingMessage);
                return await _service.GetContainerWithFutureAppointments(appointmentStartTimeEqualsOrNewerThan)
                    .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                error = e;
                throw;
            }
            finally
            {
                sw.Stop();
                if (error != null)
                    Log.ERROR(() => FailedMessage(sw, error), ATLogLevel.Error);
                else if (sw.Elapsed >= ReadWarningTimeout)
                    Log.WARNING(() => TimingMessage(sw), ATLogLevel.Warning);
            }
        }

        /// <summary>
        /// Returns the <see cref="ATCMeetingSettingsTemplate">settings templates</see> for the given <paramref name="user"/>.
        /// </summary>
        /// <param name="user">
        /// The <see cref="ATUri"/> of the user. If this parameter is <b>null</b>, personalized meetings are ignored.
        /// </param>
        public async Task<ATCMeetingSettingsTemplate[]> GetSettingsTemplatesAsync(ATUri user = null)
        {
            var sw = Stopwatch.StartNew();
            Exception error = null;
            try
            {
                Log.TRACE(ExecutingMessage);
                return await _service.GetSettingsTemplatesAsync(user).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                error = e;
                throw;
            }
            finally
            {
                sw.Stop();
                if (error != null)
                    Log.ERROR(() => FailedMessage(sw, error), ATLogLevel.Error);
                else if (sw.Elapsed >= ReadWarningTimeout)
                    Log.WARNING(() => TimingMessage(sw), ATLogLevel.Warning);
            }
        }

        /// <summary>
        /// Initializes the default <see cref="ATCMeetingSettingsTemplate">settings templates</see>,
        /// and removes not initialized system templates.
        /// </summary>
        public void InitDefaultSettingsTemplates(ATCMeetingSettingsTemplate[] settingsTemplates)
        {
            // Timing starts before the trace call, so the time spent writing the trace entry
            // counts toward the threshold.
            var sw = Stopwatch.StartNew();
            Exception error = null;
            try
            {
                Log.TRACE(ExecutingMessage);
                _service.InitDefaultSettingsTemplates(settingsTemplates);
            }
            catch (Exception e)
            {
                error = e;
                throw;
            }
            finally
            {
                // This is a synchronous call, and it is measured against the read threshold rather
                // than the write one.
                sw.Stop();
                if (error != null)
                    Log.ERROR(() => FailedMessage(sw, error), ATLogLevel.Error);
                else if (sw.Elapsed >= ReadWarningTimeout)
                    Log.WARNING(() => TimingMessage(sw), ATLogLevel.Warning);
            }
        }

        /// <summary>
        /// Returns all <see cref="ATCMeetingAccess"/> and <see cref="ATCMeetingMemberAccess"/>,
        /// associated with existing meetings in the storage.
        /// </summary>
        public async Task<(ATGuid meetingId, ATCMeetingAccess meetingAccess, List<ATCMeetingMemberAccess> invitations)[]> GetAllMeetingAccessAsync()
        {
            var sw = Stopwatch.StartNew();
            Exception error = null;
            try
            {
                Log.TRACE(ExecutingMessage);
                return await _service.GetAllMeetingAccessAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                error = e;
                throw;
            }
            finally
            {
                sw.Stop();
                if (error != null)
                    Log.ERROR(() => FailedMessage(sw, error), ATLogLevel.Error);
                else if (sw.Elapsed >= ReadWarningTimeout)
                    Log.WARNING(() => TimingMessage(sw), ATLogLevel.Warning);
            }
        }

        /// <summary>
        /// Clears all data in this storage. Please be aware that this method triggers a reorganization of the database
        /// which can take some time.
        /// </summary>
        public async Task<bool> ClearStorage()
        {
            var sw = Stopwatch.StartNew();
            Exception error = null;
            try
            {
                Log.TRACE(ExecutingMessage);
                return await _service.ClearStorage().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                error = e;
                throw;
            }
            finally
            {
                // ClearStorage is measured against the read threshold, so a lengthy clear run
                // after startup warns once it takes 600 ms or more.
                sw.Stop();
                if (error != null)
                    Log.ERROR(() => FailedMessage(sw, error), ATLogLevel.Error);
                else if (sw.Elapsed >= ReadWarningTimeout)
                    Log.WARNING(() => TimingMessage(sw), ATLogLevel.Warning);
            }
        }

        #endregion

        /// <summary>
        /// Returns if the meeting with the given meetingId exists.
        /// </summary>
        public async Task<bool> MeetingExistsAsync(ATGuid meetingId)
        {
            var sw = Stopwatch.StartNew();
            Exception error = null;
            try
            {
                Log.TRACE(ExecutingMessage);
                return await _service.MeetingExistsAsync(meetingId).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                error = e;
                throw;
            }
            finally
            {
                sw.Stop();
                if (error != null)
                    Log.ERROR(() => FailedMessage(sw, error), ATLogLevel.Error);
                else if (sw.Elapsed >= ReadWarningTimeout)
                    Log.WARNING(() => TimingMessage(sw), ATLogLevel.Warning);
            }
        }

        /// <summary>
        /// Returns if the meeting room with the given meetingId, exists.
        /// </summary>
        public async Task<bool> MeetingRoomExistsAsync(ATGuid meetingId)
        {
            var sw = Stopwatch.StartNew();
            Exception error = null;
            try
            {
                Log.TRACE(ExecutingMessage);
                return await _service.MeetingRoomExistsAsync(meetingId).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                error = e;
                throw;
            }
            finally
            {
                sw.Stop();
                if (error != null)
                    Log.ERROR(() => FailedMessage(sw, error), ATLogLevel.Error);
                else if (sw.Elapsed >= ReadWarningTimeout)
                    Log.WARNING(() => TimingMessage(sw), ATLogLevel.Warning);
            }
        }

        /// <summary>
        /// Returns the meetingId, a meeting and derived appointments or null,
        /// if no meeting with this meetingId exists.
        /// </summary>
        public async Task<ATCMeetingStorageDto> ReadMeetingByIdAsync(ATGuid meetingId,
            ATCMeetingStorageDataFilter filter = ATCMeetingStorageDataFilter.Off)
        {
            var sw = Stopwatch.StartNew();
            Exception error = null;
            try
            {
                Log.TRACE(ExecutingMessage);
                return await _service.ReadMeetingByIdAsync(meetingId, filter).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                error = e;
                throw;
            }
            finally
            {
                sw.Stop();
                // Read-by-id and the other filtered reads pass the filter into both messages, so a
                // slow or failing read can be traced back to the data set it requested.
                if (error != null)
                    Log.ERROR(() => FailedMessage(sw, error, filter), ATLogLevel.Error);
                else if (sw.Elapsed >= ReadWarningTimeout)
                    Log.WARNING(() => TimingMessage(sw, filter), ATLogLevel.Warning);
            }
        }

        /// <summary>
        /// Returns the state for all ATCMeetings within the storage.
        /// </summary>
        public async Task<List<ATCMeetingStorageDto>> ReadMeetingsAllAsync(
            ATCMeetingStorageDataFilter filter = ATCMeetingStorageDataFilter.Off)
        {
            var sw = Stopwatch.StartNew();
            Exception error = null;
            try
            {
                Log.TRACE(ExecutingMessage);
                return await _service.ReadMeetingsAllAsync(filter).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                error = e;
                throw;
            }
            finally
            {
                sw.Stop();
                if (error != null)
                    Log.ERROR(() => FailedMessage(sw, error, filter), ATLogLevel.Error);
                else if (sw.Elapsed >= ReadWarningTimeout)
                    Log.WARNING(() => TimingMessage(sw, filter), ATLogLevel.Warning);
            }
        }

        /// <summary>
        /// Returns the state for all ATCMeetings within the storage, where an intended user
        /// is involved this can be chair, host or the meeting is flagged global.
        /// </summary>
        public async Task<List<ATCMeetingStorageDto>> ReadMeetingsByUserAsync(ATUri user,
            ATCMeetingStorageDataFilter filter = ATCMeetingStorageDataFilter.Off)
        {
            var sw = Stopwatch.StartNew();
            Exception error = null;
            try
            {
                Log.TRACE(ExecutingMessage);
                return await _service.ReadMeetingsByUserAsync(user, filter).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                error = e;
                throw;
            }
            finally
            {
                sw.Stop();
                if (error != null)
                    Log.ERROR(() => FailedMessage(sw, error, filter), ATLogLevel.Error);
                else if (sw.Elapsed >= ReadWarningTimeout)
                    Log.WARNING(() => TimingMessage(sw, filter), ATLogLevel.Warning);
            }
        }

        /// <summary>
        /// Tries to save a list of ATCMeeting objects and the resultant appointments
        /// </summary>
        public async Task<List<ATGuid>> WriteMeetingAsync(ATCMeetingStorageDto data, bool returnFailedIds)
        {
            var sw = Stopwatch.StartNew();
            Exception error = null;
            try
            {
                Log.TRACE(ExecutingMessage);
                return await _service.WriteMeetingAsync(data, returnFailedIds).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                error = e;
                throw;
            }
            finally
            {
                // The write message omits the data, so the only context it gives for a slow or
                // failed write is the elapsed time and the exception.
                sw.Stop();
                // Writes are the only calls checked against WriteWarningTimeout: 1200 ms once
                // started and 7000 ms while starting.
                if (error != null)
                    Log.ERROR(() => FailedMessage(sw, error), ATLogLevel.Error);
                else if (sw.Elapsed >= WriteWarningTimeout)
                    Log.WARNING(() => TimingMessage(sw), ATLogLevel.Warning);
            }
        }
    }
}
