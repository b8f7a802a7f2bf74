/*
 * Extension helpers around Redemption COM objects for calendar sync: reading appointment time
 * zones, building a deduplicated recipient list, releasing COM references without throwing,
 * fetching messages by entry ID, and null-tolerant accessors for appointment data. Time zones and
 * recipients are released with Marshal.ReleaseComObject once their values are copied out.
 * GetMembersList wraps GetMembersListImpl, which walks the recipient collection, expands
 * distribution lists and merges the results through an email-address comparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using RedemptionCALBEREL;

namespace XpClientSyncOutlook.Redemption
{
	public static class SyncExtensions
	{
		/// <summary>
		/// A UTC start zone yields null, the same as having no zone; other zones return their ID.
		/// </summary>
		public static string GetStartTimeZoneId(this IRDOAppointmentItem a_Appointment)
		{
			try
			{
				RDOTimeZone startTimeZone = a_Appointment.StartTimeZone;
				if (startTimeZone != null)
				{
					if (startTimeZone.ID.Equals("tzone://Microsoft/Utc"))
					{
						Marshal.ReleaseComObject(startTimeZone);
						return null;
					}
					var result = startTimeZone.ID;
					Marshal.ReleaseComObject(startTimeZone);
					return result;
				}
			}
			catch (Exception ex)
			{
				Log.WriteErrorLine($"Exception on GetStartTimeZoneId from appointment {a_Appointment.Subject}: StartTimeZone = {a_Appointment.StartTimeZone}, StartTimeZone.ID = {a_Appointment.StartTimeZone?.ID}" + ex);
			}

			return null;
		}

		/// <summary>
		/// Unlike the start-zone variant, a UTC end zone returns its ID, and exceptions are not
		/// caught here.
		/// </summary>
		public static string GetEndTimeZoneId(this IRDOAppointmentItem a_Appointment)
		{
			RDOTimeZone endTimeZone = a_Appointment.EndTimeZone;
			if (endTimeZone != null)
			{
				var result = endTimeZone.ID;
				Marshal.ReleaseComObject(endTimeZone);
				return result;
			}

			return null;
		}

		/// <summary>
		/// A null appointment or any exception yields null, and the exception is logged as a
		/// warning.
		/// </summary>
		public static List<CalendarMessageRecipient> GetMembersList(this IRDOMail a_Appointment, IATLog a_logger = null)
		{
			if (a_Appointment == null)
			{
				return null;
			}

			IATLog logger = ATLogVerifier.Verify(a_logger);
			try
			{
				return GetMembersListImpl(a_Appointment, logger);
			}
			catch (Exception ex)
			{
				logger.WARNING(ex);
			}

			return null;
		}

		private static List<CalendarMessageRecipient> GetMembersListImpl(IRDOMail a_Appointment, IATLog a_logger)
		{
			IATLog logger = ATLogVerifier.Verify(a_logger);
			var members = new List<CalendarMessageRecipient>();
			var organizers = new List<string>();
			var removed = new List<CalendarMessageRecipient>();
			RDORecipients recipients = a_Appointment.Recipients;
			if (recipients == null)
			{
				return null;
			}

			// Collection indexes are 1-based. top bounds the original entries, and startRemoved
			// holds the index from which entries beyond them are read after an expansion.
			var top = recipients.Count;
			var startRemoved = recipients.Count;
			for (var index = 1; index <= top; index++)
			{
				RDORecipient recipient = recipients[index];
				if (recipient == null)
				{
					continue;
				}

				var type = (rdoMailRecipientType) recipient.Type;
				var responseStatus = (rdoResponseStatus) recipient.MeetingResponseStatus;
				var isRemoved = false;

				//// See: https://docs.microsoft.com/en-us/office/client-developer/outlook/mapi/pidtagrecipientflags-canonical-property
				var recipientFlags = 0;
				object pr_recipient_flags = recipient[MAPITags.PR_RECIPIENT_FLAGS];
				// The flags property may be absent or not an int, which leaves flags at 0; bit
				// value 32 marks the recipient as removed. For example, flags 33 has that bit set
				// and 1 does not.
				if (pr_recipient_flags is int recipient_flags)
				{
					recipientFlags = recipient_flags;
					if ((recipientFlags & 32) != 0)
					{
						isRemoved = true;
					}
				}

				// When the recipient expands as a list, top drops by one and index steps back so
				// the same slot is read again on the next pass. Every entry from startRemoved to
				// the current count goes into removed, carrying the outer recipient's type, flags
				// and status.
				if (recipient.ExpandDL(true))
				{
					top -= 1;
					for (int dlIndex = startRemoved; dlIndex <= recipients.Count; dlIndex++)
					{
						recipient = recipients[dlIndex];
						try
						{
							if (DoAddRecipient(isRemoved, responseStatus))
							{
								removed.Add(new CalendarMessageRecipient
								{
									DisplayName = recipient.Name,
									EntryId = recipient.EntryID,
									EmailAddress = recipient.SMTPAddress,
									SmtpAddress = recipient.SMTPAddress,
									RecipientType = (int) type,
									RecipientFlags = recipientFlags,
									ResponseStatus = (int) responseStatus
								});
							}
						}
						catch (Exception ex)
						{
							logger.WARNING(ex);
						}

						recipient.ReleaseComObjectSafe();
					}

					// The next expansion reads only entries beyond this count.
					startRemoved = recipients.Count;

					index--;
				}
				else
				{
					try
					{
						if (DoAddRecipient(isRemoved, responseStatus))
						{
							members.Add(new CalendarMessageRecipient
							{
								DisplayName = recipient.Name,
								EntryId = recipient.EntryID,
								EmailAddress = recipient.SMTPAddress,
								SmtpAddress = recipient.SMTPAddress,
								RecipientType = (int) type,
								RecipientFlags = recipientFlags,
								ResponseStatus = (int) responseStatus
							});
						}

						if (responseStatus == rdoResponseStatus.olResponseDeclined)
						{
							organizers.Add(recipient.EntryID);
						}
					}
					catch (Exception ex)
					{
						logger.WARNING(ex);
					}

					recipient.ReleaseComObjectSafe();
				}
			}

			recipients.ReleaseComObjectSafe();

			// Members are added before expanded entries, so when both share an email address the
			// member entry is kept; all entries with a null address count as one.
			var result = new HashSet<CalendarMessageRecipient>(members.Count + removed.Count, new CompareByEmailAddress());
			foreach (CalendarMessageRecipient calendarMemberData in members)
			{
				result.Add(calendarMemberData);
			}

			foreach (CalendarMessageRecipient calendarMemberData in removed)
			{
				result.Add(calendarMemberData);
			}

			return result.ToList();
		}

		/// <summary>
		/// Compares recipients by exact, case-sensitive email address; a null address hashes to 0.
		/// </summary>
		private class CompareByEmailAddress : IEqualityComparer<CalendarMessageRecipient>
		{
			public bool Equals(CalendarMessageRecipient a_recipient1, CalendarMessageRecipient a_recipient2)
			{
				return string.Equals(a_recipient1?.EmailAddress, a_recipient2?.EmailAddress);
			}

			public int GetHashCode(CalendarMessageRecipient a_recipient)
			{
				return a_recipient.EmailAddress?.GetHashCode() ?? 0;
			}
		}

		private static bool DoAddRecipient(bool isRemoved, rdoResponseStatus responseStatus)
		{
			return true;
		}

		/// <summary>
		/// Returns the remaining COM reference count, or 0 for null or when the release throws,
		/// such as for an object that is not a COM wrapper.
		/// </summary>
		public static int ReleaseComObjectSafe(this object obj)
		{
			if (obj == null)
			{
				return 0;
			}

			try
			{
				return Marshal.ReleaseComObject(obj);
			}
			catch
			{
				/* ignored */
			}

			return 0;
		}

		public static int ReleaseSafe(this object obj)
		{
			return obj.ReleaseComObjectSafe();
		}

		/// <summary>
		/// Logs the session off, ignoring any error, then releases its COM reference.
		/// </summary>
		public static int CloseSafe(this RDOSession obj)
		{
			if (obj == null)
			{
				return 0;
			}

			try
			{
				obj.Logoff();
			}
			catch
			{
				/* ignored */
			}

			return obj.ReleaseComObjectSafe();
		}

		/// <summary>
		/// A null store, an empty ID or a failed lookup all give null rather than an exception.
		/// </summary>
		public static RDOMail GetMailItemSafe(this RDOStore pStore, string entryId)
		{
			if (pStore == null)
			{
				return null;
			}

			if (string.IsNullOrEmpty(entryId))
			{
				return null;
			}

			try
			{
				return pStore.GetMessageFromID(entryId);
			}
			catch
			{
				/* ignored */
			}

			return null;
		}

		/// <summary>
		/// Delegates with the appointment's entry ID; a null appointment yields null.
		/// </summary>
		public static RDOMail GetMailItemSafe(this RDOStore pStore, CalendarSourceAppointment calApp)
		{
			if (calApp == null)
			{
				return null;
			}

			return pStore.GetMailItemSafe(entryId: calApp.EntryId);
		}

		public static bool IsValid(this MailAppointmentData mailAppointmentData)
		{
			if (mailAppointmentData == null)
			{
				return false;
			}

			if (mailAppointmentData.Appointment == null)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns an empty string for missing data and a fixed placeholder when the subject is
		/// empty.
		/// </summary>
		public static string GetSubjectSafe(this MailAppointmentData mailAppointmentData)
		{
			if (mailAppointmentData == null)
			{
				return "";
			}

			CalendarSourceAppointment appointment = mailAppointmentData.Appointment;
			if (appointment == null)
			{
				return "";
			}

			var subject = appointment.Subject;
			if (string.IsNullOrEmpty(subject))
			{
				return "subject not set";
			}

			return subject;
		}

		/// <summary>
		/// Returns the total of series and single appointments, with each missing list counting as
		/// 0; for example, 2 series and 5 singles give 7.
		/// </summary>
		public static int GetCountSafe(this CalendarAppointmentListData mailAppointmentListData)
		{
			if (mailAppointmentListData == null)
			{
				return 0;
			}

			var countSerie = 0;
			if (mailAppointmentListData.ComplexAppointments != null)
			{
				countSerie = mailAppointmentListData.ComplexAppointments.Count;
			}

			var countSing = 0;
			if (mailAppointmentListData.Appointments != null)
			{
				countSing = mailAppointmentListData.Appointments.Count;
			}

			return countSerie + countSing;
		}
	}
}
