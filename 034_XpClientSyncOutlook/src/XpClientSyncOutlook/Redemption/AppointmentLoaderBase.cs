/*
 * Shared base for Redemption-based calendar loaders: a subclass implements LoadAppointments and
 * uses the static helpers to read the mailbox address, compute the sync window, turn RDO mail
 * items into CalendarSourceAppointment objects, send the collected CalendarAppointmentListData
 * through an IAppointmentDataOutput and flatten complex appointments into simple ones. AddMail and
 * AddMissingMailData sort items the same way: IRDOAppointmentItem objects first, then any item
 * whose message class contains "Appointment" in any case, and anything else is only logged as
 * unknown. The helpers catch their own exceptions, log a warning and report failure as false or
 * null instead of throwing.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using Unity;
using Redemption64CALBEREL;
using System;
using System.Diagnostics;
using System.Linq;

namespace XpClientSyncOutlook.Redemption
{
	public abstract class AppointmentLoaderBase : IAppointmentLoader
	{
		protected const string cModuleName = "AppointmentLoaderBase";

		protected bool _convert2Simple;

		protected bool m_debugLog;

		#region public Members
		public bool DebugLog
		{
			get { return m_debugLog; }
			set { m_debugLog = value; }
		}

		public bool Convert2Simple
		{
			get
			{
				return _convert2Simple;
			}
			set
			{
				_convert2Simple = value;
			}
		}

		/// <summary>
		/// Entry point a subclass implements to run one load for a_syncDays days.
		/// </summary>
		public abstract void LoadAppointments(int a_syncDays);

		#endregion public Members

		#region protected helpers

		/// <summary>
		/// Writes to the console only; a null message is dropped, so callers can pass strings
		/// without checking them.
		/// </summary>
		protected void CallDebugLoggerSafe(string a_logMessage)
		{
			if (a_logMessage == null)
			{
				return;
			}

			Console.WriteLine(a_logMessage);
		}

		// can be overwritten to customize result
		protected virtual CalendarAppointmentListData ModifyResultBeforeSendIfRequested(CalendarAppointmentListData a_result)
		{
			// The default hook returns the list unchanged; an override can return a modified or
			// replacement list.
			return a_result;
		}
		#endregion protected helpers

		#region static members
		/// <summary>
		/// Shortcut to the shared ATLog writer, which subclasses use for INFO lines.
		/// </summary>
		protected static IATLog Logger
		{
			get
			{
				return ATLog.Write;
			}
		}

		/// <summary>
		/// Prefix that subclasses put in front of their log lines; the base returns an empty
		/// string, so no prefix appears.
		/// </summary>
		protected virtual String LoaderName
		{
			get { return ""; }
		}

		/// <summary>
		/// True means the item was handled, which includes an appointment skipped for lying wholly
		/// outside [earliestUtc, latestUtc] and an unknown item that is only logged; false means a
		/// null item or an exception. Example: an appointment whose clipped end is before
		/// earliestUtc returns true and is not added.
		/// </summary>
		protected static bool AddMail(DateTime	earliestUtc
									, DateTime	latestUtc
									, CalendarAppointmentListData calendarAppointmentListData
									, RDOMail mailItem
									, Func<object, CalendarSourceAppointment> fnConvertMail)
		{
			if (mailItem == null)
			{
				return false;
			}

			try
			{
				// For real appointment items, the clipped range from CalculateClipUtc decides the
				// filter, not the item's own start and end properties.
				if (mailItem is IRDOAppointmentItem appointment)
				{
					(DateTime a_appointmentStartUtc, DateTime a_appointmentEndUtc) = RecurrencePatternConverter.CalculateClipUtc(appointment);

					// filter irrelevant entries
					if (a_appointmentStartUtc > latestUtc ||
						a_appointmentEndUtc < earliestUtc
						)
					{
						return true;
					}

					CalendarSourceAppointment convertedAppointment = RedemptionConversion.ConvertAppointment(appointment);
					Log.WriteLine(convertedAppointment.ToString());
					calendarAppointmentListData.ComplexAppointments.Add(convertedAppointment);
				}
				else if (ContainsMessageClass(mailItem, "Appointment", true))
				{
					// Items that only carry an appointment-like message class depend on the
					// caller's converter; with no converter, or a null result, nothing is added
					// but the call still counts as handled.
					if (fnConvertMail != null)
					{
						CalendarSourceAppointment convertedAppointment = fnConvertMail(mailItem);
						if (convertedAppointment != null)
						{
							calendarAppointmentListData.ComplexAppointments.Add(convertedAppointment);
						}
					}
				}
				else
				{
					LogUnknownMessageType(mailItem);
				}
				return true;
			}
			catch (Exception e)
			{
				ATLog.Write.WARNING(e);
			}

			return false;
		}

		/// <summary>
		/// Helper to speed up Get MailItem and because RDOItem() is not threadsave
		/// </summary>
		protected static (bool successful, CalendarSourceAppointment appointment) AddMissingMailData(int a_syncDays
																						, RDOStore pStore
																						, MailAppointmentData appData
																						, string userEmail = "")
		{
			// The result is (false, null) for a missing store, invalid data or an exception;
			// otherwise it is true, with either the existing appointment or the object returned by
			// RedemptionConversion.
			if (pStore == null)
			{
				return (false, null);
			}

			if (!appData.IsValid())
			{
				return (false, null);
			}

			CalendarSourceAppointment appointment = appData.Appointment;

			string entryId = appointment.EntryId;

			bool loadingMailRequired = appData.IsMailLoadRequired();

			RDOMail mailItem = null;
			try
			{
				// This runs before the early return, so the conference flag is set even when no
				// mail load is needed.
				if (string.Equals(appointment.ConferenceOriginalEntryId, appointment.EntryId))
				{
					appointment.ConferenceFlags = 2;
				}

				if (!loadingMailRequired)
				{
					return (true, appointment);
				}

				// A mail item that cannot be opened is not treated as an error: the appointment
				// already built from the table data is kept.
				mailItem = pStore.GetMailItemSafe(entryId);
				if (mailItem == null)
				{
					Log.WriteLine("Unable to load RDOMail for " + userEmail + ", " + entryId + ".");
					return (true, appointment);
				}

				if (mailItem is IRDOAppointmentItem defaultAppointment)
				{
					CalendarSourceAppointment bla = RedemptionConversion.AddMissingMailData(a_syncDays
																														, appData
																														, defaultAppointment);
					return (true, bla);
				}
				else if (ContainsMessageClass(mailItem, "Appointment", true))
				{
					CalendarSourceAppointment blc = RedemptionConversion.AddMissingMailData(appData
																											, mailItem);
					Log.WriteLine(blc.ToDisplayString());
					return (true, blc);
				}
				else
				{
					LogUnknownMessageType(mailItem);
				}

				return (true, appointment);
			}
			catch (Exception e)
			{
				ATLog.Write.WARNING(e);
			}
			finally
			{
				// Runs on every exit path, the early returns included, so the mail item loaded
				// above is released whichever branch was taken.
				mailItem.ReleaseComObjectSafe();
			}
			return (false, null);
		}

		protected static (DateTime syncStart, DateTime SyncEnd) GetSyncDateTimes(int a_syncDays)
		{
			DateTime syncStartAtUtcTime = DateTime.UtcNow;
			DateTime earliestSyncTime = ExchangeConversion.ExchangeMaxDate;

			// Example: a_syncDays 30 makes the end 30 days after now, while Int32.MaxValue or any
			// negative value leaves the end, held in earliestSyncTime, at ExchangeMaxDate.
			if (a_syncDays != Int32.MaxValue &&
				a_syncDays >= 0)
			{
				earliestSyncTime = syncStartAtUtcTime + TimeSpan.FromDays(a_syncDays);
			}

			return (syncStartAtUtcTime, earliestSyncTime);
		}

		public static string GetEmailAddress(RDOSession session)
		{
			if (session == null)
			{
				return null;
			}

			try
			{
				Log.Write("Get Mailbox address: ");

				// The address entry is released right after SMTPAddress is read; any failure is
				// logged and yields null.
				RDOAddressEntry ae = session.CurrentUser;
				string mailAdress = ae.SMTPAddress;
				ae.ReleaseComObjectSafe();
				Log.WriteLine(mailAdress);
				return mailAdress;
			}
			catch (Exception e)
			{
				ATLog.Write.WARNING(e);
			}

			return null;
		}

		/// <summary>
		/// Returns true only when the warning was actually written.
		/// </summary>
		protected static bool LogUnknownMessageType(RDOMail mailItem)
		{
			if (mailItem == null)
			{
				return false;
			}

			try
			{
				string messageClass = mailItem.MessageClass;
				string entryId = mailItem.EntryID;
				string subject = mailItem.Subject;
				ATLog.Write.WARNING("Calendar entry is not an appointment: (" + messageClass + "), (" + subject + "), (" + entryId + ").");
				return true;
			}
			catch (Exception e)
			{
				ATLog.Write.WARNING(e);
			}
			return false;
		}

		public static bool ContainsMessageClass(IRDOMail a_mail
												, string a_messageClass
												, bool ignoreCase)
		{
			if (a_mail == null)
			{
				return false;
			}

			if (string.IsNullOrWhiteSpace(a_messageClass))
			{
				return false;
			}

			string messageClass = a_mail.MessageClass;

			if (string.IsNullOrWhiteSpace(messageClass))
			{
				return false;
			}

			// Matching is by substring, not equality: with ignoreCase, a class such as
			// IPM.Appointment.Custom matches "appointment".
			if (ignoreCase)
			{
				string mCl = messageClass.ToLower();
				string mCi = a_messageClass.ToLower();
				if (mCl.Contains(mCi))
				{
					return true;
				}
			}
			else
			{
				if (messageClass.Contains(a_messageClass))
				{
					return true;
				}
			}
			return false;
		}

		protected static  bool SendAppointments(IAppointmentDataOutput sender
												, CalendarAppointmentListData calendarAppointmentListData
												, Stopwatch sw)
		{
			try
			{
				// A null list is not sent and counts as failure, and a null stopwatch only makes
				// the logged time 0 ms; exceptions from the sender are logged and reported as
				// false.
				if (calendarAppointmentListData != null)
				{
					bool success = sender.SendAppointments(calendarAppointmentListData);
					long time = sw == null ? 0 : sw.ElapsedMilliseconds;
					Log.WriteLine($"Loaded {calendarAppointmentListData.GetCountSafe() } appointments in {time}ms");
					return success;
				}
			}
			catch (Exception e)
			{
				ATLog.Write.WARNING(e);
			}
			return false;
		}

		public static CalendarAppointmentListData ConvertComplexAppointmentsToSimple(CalendarAppointmentListData a_input
																					, IATLog a_logger)
		{
			IATLog logger = a_logger.Verify();

			CalendarAppointmentListData input = a_input;

			if (input == null)
			{
				return null;
			}

			try
			{
				// This is thrown inside the try, so it is logged and the method returns null
				// rather than passing it on.
				if (input.ComplexAppointments == null)
					throw new ArgumentException("Property ComplexAppointments must not be null", nameof(a_input));

				DateTime start = input.SyncStartTime;
				// Int32.MaxValue days maps to END_OF_TIME instead of adding days to start.
				// Example: SyncStartTime at noon with SyncDays 7 gives an end seven days later at
				// noon, and the recomputed SyncDays stays 7.
				DateTime end = input.SyncDays == Int32.MaxValue ? CalendarSourceAppointmentSplitter.END_OF_TIME : start + TimeSpan.FromDays(input.SyncDays);
				// The result copies the header fields, puts the split simple appointments for
				// [start, end] into Appointments and leaves ComplexAppointments null.
				return new CalendarAppointmentListData
				{
					// header
					SourceOrigin = input.SourceOrigin,
					SyncSource = input.SyncSource,
					SyncMethod = input.SyncMethod,
					UserGuid = input.UserGuid,
					UserMailbox = input.UserMailbox,

					Version = input.Version,
					SyncStartTime = start,
					SyncDays = Convert.ToInt32((end - start).TotalDays),
					HasAttachment = input.HasAttachment,

					// data
					Appointments = CalendarSourceAppointmentSplitter.TrySplit(input.ComplexAppointments,
																				start,
																				end),

					ComplexAppointments = null,
				};
			}
			catch (Exception e)
			{
				logger.WARNING(e);
			}
			return null;
		}
		#endregion static members
	}
}
