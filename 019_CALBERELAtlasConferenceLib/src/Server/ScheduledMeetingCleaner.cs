using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.ConferenceLib.Server.Interfaces;
using CALBEREL.Atlas.ConferenceLib.Services;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas.ConferenceLib.Server
{
	/// <summary>
	/// This class removes old meetings that are outdated depending on the settings.
	/// The configured parameters can be changed with the method Restart() or if the cleaner was already started.
	/// </summary>
	public class ScheduledMeetingCleaner
	{
		private readonly IATCMeetingServer _meetingServer;
		private readonly IATCMeetingStorage _meetingStorage;
		private readonly ATCMeetingClient _meetingClient;

		protected readonly IATLog Log;

		/// <summary>
		/// Local time of day for the first run; later runs repeat every
		/// CleanUpTimerIntervalInHours.
		/// </summary>
		private static readonly TimeSpan DefaultCheckTime = TimeSpan.FromHours(23); //11pm local time
		private TimeSpan CheckTime = DefaultCheckTime;

		private bool _isCleanerStarted;
		private readonly Timer _cleanUpTimer;
		private const int DefaultCleanUpTimerIntervalInHours = 6;
		private int CleanUpTimerIntervalInHours = DefaultCleanUpTimerIntervalInHours;

		private const int DefaultMaxMeetingAge = 90;
		private TimeSpan _maxMeetingAge = TimeSpan.FromDays(DefaultMaxMeetingAge);

		private readonly ATAsyncLock _lock = new ATAsyncLock();


		public ScheduledMeetingCleaner(IATCMeetingServer meetingServer, IATCMeetingStorage meetingStorage, ATCMeetingClient meetingClient, IATLog logger)
		{
			_meetingServer = meetingServer ?? throw new ArgumentNullException(nameof(meetingServer));
			_meetingStorage = meetingStorage ?? throw new ArgumentNullException(nameof(meetingStorage));
			_meetingClient = meetingClient ?? throw new ArgumentNullException(nameof(meetingClient));
			Log = ATLogVerifier.Verify(logger);

			_cleanUpTimer = new Timer();
			// One-shot timer: the Elapsed handler restarts it, so runs never overlap.
			_cleanUpTimer.AutoReset = false;
			_cleanUpTimer.Elapsed += CleanUpTimer_Elapsed;
		}

		public virtual async Task Start()
		{
			try
			{
				// Null values select the defaults: 23:00, every 6 hours, meetings older than 90
				// days.
				await Restart(null, null, null);
			}
			catch (Exception e)
			{
				Log.WARNING(e);
			}
		}

		protected virtual async Task Restart(string checkTime, int? cleanUpTimerIntervalInHours, int? maxMeetingAge)
		{
			if (cleanUpTimerIntervalInHours == null)
			{
				cleanUpTimerIntervalInHours = DefaultCleanUpTimerIntervalInHours;
			}
			if (maxMeetingAge == null)
			{
				maxMeetingAge = DefaultMaxMeetingAge;
			}
			// Zero passes the check: an age of 0 days removes every meeting older than the moment
			// of the run.
			if (maxMeetingAge < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(maxMeetingAge), "maxMeetingAge must be a positive value.");
			}
			if (cleanUpTimerIntervalInHours <= 0)
			{
				throw new ArgumentOutOfRangeException(nameof(cleanUpTimerIntervalInHours), "cleanUpTimerIntervalInHours must be a positive value.");
			}

			try
			{
				// Holds the same lock as Elapsed and Stop, so settings are never changed during a
				// cleanup.
				using (await _lock.LockAsync().ConfigureAwait(false))
				{
					if (_isCleanerStarted)
					{
						Log.TRACE("ScheduledMeetingCleaner was already started. Restarting Cleaner.");
						_cleanUpTimer.Stop();
						_isCleanerStarted = false;
					}

					if (TryParseCheckTimeTimeSpan(checkTime, out var p))
					{
						CheckTime = p;
					}
					else
					{
						Log.TRACE("CheckTime '" + checkTime + "' null or not parseable. Using default value.");
						CheckTime = DefaultCheckTime;
					}

					CleanUpTimerIntervalInHours = cleanUpTimerIntervalInHours.Value;
					_maxMeetingAge = TimeSpan.FromDays(maxMeetingAge.Value);

					Log.TRACE($"Starting with Settings: checkTime='{CheckTime}', cleanUpTimerIntervalInHours={CleanUpTimerIntervalInHours}, maxMeetingAge={_maxMeetingAge}");
					_cleanUpTimer.Interval = GetFirstCheckTimeInterval(CheckTime).TotalMilliseconds;
					_isCleanerStarted = true;
					_cleanUpTimer.Start();
				}
			}
			catch (Exception ex)
			{
				Log.WARNING(ex);
			}
		}

		private bool TryParseCheckTimeTimeSpan(string checkTime, out TimeSpan result)
		{
			result = TimeSpan.Zero;
			if (string.IsNullOrWhiteSpace(checkTime))
			{
				//dont log. default is ok. we do not need a log message here
				return false;
			}

			try
			{
				var t = DateTime.ParseExact(checkTime, "HH:mm", CultureInfo.InvariantCulture).TimeOfDay;
				// Protects against values at or above 24 hours by capping to 23:59.
				if (t >= TimeSpan.FromHours(24))
				{
					//limit the time of day to the last minute of the day
					t = (TimeSpan.FromHours(24) - TimeSpan.FromMinutes(1));
				}
				result = t;
				return true;
			}
			catch
			{
				Log.WARNING("Could not parse checkTime:'" + checkTime + "'");
			}
			return false;
		}

		private TimeSpan GetFirstCheckTimeInterval(TimeSpan checkTime)
		{
			var now = DateTime.Now;
			// Today's local midnight plus checkTime, e.g. 00:00 + 23:00 gives 23:00 today.
			var cleanupTimeTodayTime = now - now.TimeOfDay + checkTime;

			if (cleanupTimeTodayTime > now)
			{
				//the time today has not passed, therefor we can use it as the first timer interval
				return cleanupTimeTodayTime - now;
			}

			//now substract the current time and the modulo time interval from the timer interval.
			//meaning, the time that could be already reached today using the modulo interval, is substracted. The remaining time is the time our first execution should take.
			//the modulo part -   (cleanupTimeTodayTime -  now)  subtracted with overflow max.time of (cleanUpTimerIntervalInHours)
			var negativeRoundingDifference = -TimeSpan.FromTicks((cleanupTimeTodayTime - now).Ticks % TimeSpan.FromHours(CleanUpTimerIntervalInHours).Ticks);
			//the final value to use is the remaining part of our cleanUpTimerInterval. We remove the modulo part from it. 
			return (TimeSpan.FromHours(CleanUpTimerIntervalInHours) - negativeRoundingDifference);
		}

		public virtual async Task Stop()
		{
			try
			{
				using (await _lock.LockAsync().ConfigureAwait(false))
				{
					_cleanUpTimer.Stop();
					_isCleanerStarted = false;
				}
			}
			catch (Exception ex)
			{
				Log.WARNING(ex);
			}
		}

		/// <summary>
		/// async void: exceptions raised outside the try, such as in LockAsync, are not caught
		/// here.
		/// </summary>
		private async void CleanUpTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			using (await _lock.LockAsync().ConfigureAwait(false))
			{
				try
				{
					//Stop the timer, to avoid it interfering with the cleanup execution time
					_cleanUpTimer.Stop();

					// _isCleanerStarted is checked again because Stop may run between the timer
					// firing and the lock being taken.
					if (_isCleanerStarted && _meetingServer.BackgroundOperationsEnabled.HasFlag(ATCMeetingServerBackgroundOperations.Cleanup))
					{
						await DoCleanupNoLock(sender).ConfigureAwait(false);
					}
				}
				catch (Exception exep)
				{
					Log.ERROR(exep);
				}
				finally
				{
					//restart the timer, but reset the interval to the default execute intervall. Now that the first execution is done, the clock should align to the original timer.
					if (_isCleanerStarted)
					{
						// Later runs use the fixed interval and stay on the grid set by the first
						// run.
						_cleanUpTimer.Interval = TimeSpan.FromHours(CleanUpTimerIntervalInHours).TotalMilliseconds;
						_cleanUpTimer.Start();
					}
				}
			}
		}

		private async Task DoCleanupNoLock(object sender)
		{
			Log.TRACE("DoCleanupNoLock");
			//Since maxTimeAge is used, older meetings are there the outdated ones.
			//Example: maxTimeAge = 30 --> only delete meeting older then 30 days
			var meetingsShouldBeOlderThanTime = DateTime.UtcNow - _maxMeetingAge;

			//Use a dynamic container if no appointment are left or a appointment if appointments are left
			var containerWithDatesToRemoveOfAppointment = await _meetingStorage.GetContainerWithOldAppointments(meetingsShouldBeOlderThanTime).ConfigureAwait(false);
			//iterate through all meeting container
			foreach (var container in containerWithDatesToRemoveOfAppointment)
			{
				ATCMeetingContainer meetingContainer = null;
				string progressTrace = null;
				try
				{
					// Containers the client cannot resolve are skipped without a log entry.
					_meetingClient.TryGetMeeting(container.Key, out meetingContainer);
					if (meetingContainer != null)
					{
						var appointmentsToDelete = container.Value;
						if (appointmentsToDelete.Count > 0)
						{
							//AppointmentRemove: One call -> to prevent event creation on empty list
							progressTrace = "removing appointments";
							// One call removes all expired appointments: the first as the main
							// argument and the rest as extras. The count check above keeps First()
							// from failing on an empty list.
							await meetingContainer.RemoveAppointmentAsync(appointmentsToDelete.First(), null, appointmentsToDelete.Skip(1).ToArray()).ConfigureAwait(false);
							Log.TRACE(() => $"{meetingContainer}: Deleted {appointmentsToDelete.Count} appointments.");
							// The container itself is removed only after its last appointment is
							// gone.
							if (meetingContainer.Appointments.Count == 0)
							{
								//remove container
								progressTrace = "removing container";
								await meetingContainer.RemoveAsync().ConfigureAwait(false);
								Log.TRACE(() => $"{meetingContainer}: Deleted container.");
							}
						}
						else
						{
							Log.TRACE(() => $"{meetingContainer}: No appointments to delete found, but container was added to list.");
						}
					}
				}
				catch (Exception ex)
				{
					// Errors are per container, so one failure does not stop the rest of the pass.
					Log.ERROR(() => $"Error while processing {meetingContainer}/{progressTrace}: {ex}");
				}
			}

			//Delete Static container with no appointment in it
			var containerWithoutAppointments = await _meetingStorage.GetAllContainerWithNoAppointments(meetingsShouldBeOlderThanTime).ConfigureAwait(false);
			foreach (var container in containerWithoutAppointments)
			{
				try
				{
					_meetingClient.TryGetMeeting(container, out var meeting);
					if (meeting != null)
					{
						await meeting.RemoveAsync().ConfigureAwait(false);
					}
				}
				catch (Exception ex)
				{
					Log.ERROR(ex);
				}
			}
		}
	}
}
