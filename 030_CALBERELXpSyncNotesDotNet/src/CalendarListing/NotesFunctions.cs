/*
 * Reads Notes calendar documents through late-bound COM calls (reflection or dynamic) and turns
 * their attendee items into a list of lowercase SMTP recipients with no duplicates; it also reads
 * single fields such as form, subject and dates. GetMessageRecipientsFromNotesAppointment is the
 * entry point. It resolves the name items through the Notes directory, then adds the internet-name
 * items as they are, then adds the chair, all into one shared list. Because a duplicate address is
 * skipped, the entry added first keeps its DisplayName. COM objects obtained along the way are
 * released in finally blocks. The single-field readers return an empty string or DateTime.MinValue
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.XpSyncNotesDotNet.CalendarListing
{
	public class NotesFunctions
	{
		/// <summary>
		/// Appends raw address values without any directory lookup. Returns false for a null array,
		/// a zero-length array, or a single value that converts to an empty string. Otherwise it
		/// returns true, even if every entry was skipped as invalid. An exception is logged and
		/// gives false, and entries already added stay in a_to.
		/// </summary>
		protected static bool AddMessageRecipients(Array a_from, List<CalendarMessageRecipient> a_to)
		{
			try
			{
				if ((a_from == null) || (a_from.GetLength(0) == 0))
					return false;

				// A one-element array whose only value converts to an empty string is treated the
				// same as an array with no values.
				if ((a_from.GetLength(0) == 1) && (string.IsNullOrEmpty(Convert.ToString(a_from.GetValue(0)))))
					return false;

				foreach (object		oMessageRecipient   in a_from)
				{
					string sMessageRecipient = Convert.ToString(oMessageRecipient);

					if (! ATValidation.IsValidEmail(sMessageRecipient))
					{
						Logger.WARNING("Email address is empty or invalid: '" + sMessageRecipient + "'");
						continue;
					}

					CalendarMessageRecipient newRecipient = new CalendarMessageRecipient() { SmtpAddress = sMessageRecipient.ToLower() };

					if (! a_to.Select(e => e.SmtpAddress).Contains(newRecipient.SmtpAddress))
					{
						a_to.Add(newRecipient);
					}
				}

				return true;
			}
			#region Error-Handling
			catch (Exception	e)
			{
				Logger.WARNING(string.Format("Cannot get message recipients. Exception:\n{0}", e));
			}
			#endregion

			return false;
		}


		/// <summary>
		/// Returns null when notesApp is null or when any step throws, for example when
		/// a_notesAppointment is null or an item value is not an array. Otherwise it returns a
		/// list, which may be empty. The order of calls matters: entries resolved from the
		/// directory come first and may carry a DisplayName, so for the same address they win over
		/// the bare internet-name entries added later.
		/// </summary>
		protected static List<CalendarMessageRecipient>							GetMessageRecipientsFromNotesAppointment(object notesApp, object a_notesAppointment, string a_sChairAbbreviatedName)
		{
			if (notesApp == null)
				return null;

			object						aInternetRequiredNames		= null;
			object						aInternetOptionalNames		= null;
			object						requiredAttendees			= null;
			object						optionalAttendees			= null;

			try
			{
				List<CalendarMessageRecipient>	messageRecipients   = new List<CalendarMessageRecipient>();

				// GetItemValue is invoked with the GetProperty flag. The cast to Array below
				// throws if the result is not an array, and that exception ends in the catch.
				requiredAttendees	= a_notesAppointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_notesAppointment, new object[] { "RequiredAttendees" });
				optionalAttendees	= a_notesAppointment.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_notesAppointment, new object[] { "OptionalAttendees" });

				ResolveAndAddMessageRecipients(notesApp, (Array)requiredAttendees, messageRecipients);
				ResolveAndAddMessageRecipients(notesApp, (Array)optionalAttendees, messageRecipients);

				aInternetRequiredNames	= a_notesAppointment.GetType().InvokeMember("GetItemValue",	BindingFlags.GetProperty, null, a_notesAppointment, new object[] { "InetRequiredNames" });
				aInternetOptionalNames	= a_notesAppointment.GetType().InvokeMember("GetItemValue",	BindingFlags.GetProperty, null, a_notesAppointment, new object[] { "InetOptionalNames" });

				AddMessageRecipients((Array)aInternetRequiredNames, messageRecipients);
				AddMessageRecipients((Array)aInternetOptionalNames, messageRecipients);

				// Add the chair to the list of recipients (if not already contained)
				ResolveAndAddChair(notesApp, a_sChairAbbreviatedName, messageRecipients);

				Logger.INFO($"Found {messageRecipients.Count} message recipients in Notes Appointment incl. chair:\nChairAbbreviatedName: {a_sChairAbbreviatedName}\n\n{string.Join("\n", messageRecipients.Select(e => e.SmtpAddress + " '" + e.DisplayName + "'"))}");

				return messageRecipients;
			}
			#region Error-Handling
			catch (Exception	e)
			{
				Logger.WARNING(string.Format("Cannot get message recipients from Notes Appointment.\n\nException: {0}\n\nInnerException: {1}", e, e.InnerException));
			}
			#endregion
			finally
			{
				// Runs on success and failure alike; variables not yet assigned are still null and
				// are passed along as they are.
				ReleaseComObjectSafe(requiredAttendees, optionalAttendees, aInternetRequiredNames, aInternetOptionalNames);
			}
			return null;
		}

		/// <summary>
		/// Looks up the chair's abbreviated name in the directory opened with an empty server name.
		/// It returns true when a valid address was found, even if that address was already in
		/// a_to. It returns false for a null session, a null lookup result, an invalid address or
		/// an exception.
		/// </summary>
		protected static bool ResolveAndAddChair(object notesApp, string a_chairAbbreviatedName, List<CalendarMessageRecipient> a_to)
		{
			if (notesApp == null)
				return false;

			object notesDir = null;

			try
			{
				notesDir = notesApp.GetType().InvokeMember("GetDirectory", BindingFlags.InvokeMethod, null, notesApp, new object[] { "" });

				if (notesDir == null)
					throw new Exception("Cannot GetDirectory from NotesSession");

				// Search for chair directly in the notes addressbook
				Array mailInfo = (Array)notesDir.GetType().InvokeMember("GetMailInfo", BindingFlags.InvokeMethod, null, notesDir, new object[] { a_chairAbbreviatedName, false, true });

				// A null result from GetMailInfo is treated as "not found or ambiguous", as the
				// warning says. No further lookup is attempted for the chair.
				if (mailInfo == null)
				{
					Log.Write.WARNING(() => $"Cannot resolve chair '{a_chairAbbreviatedName}' or multiple matches in NotesDirectory exist");
					return false;
				}

				// The eighth element of the mail info array is used as the internet address. The
				// whole array is joined only for logging, with a trailing ", ".
				string sEmail = Convert.ToString(mailInfo.GetValue(7));
				string sMailInfo = string.Empty;

				foreach (object mailInfoPart in mailInfo)
				{
					sMailInfo += Convert.ToString(mailInfoPart) + ", ";
				}

				Log.Write.INFO(() => $"Resolved email address for chair '{a_chairAbbreviatedName}':\n'{sEmail}' -> {sMailInfo}");

				if (! ATValidation.IsValidEmail(sEmail))
				{
					Log.Write.WARNING(() => $"Internet email address '{sEmail}' for chair '{a_chairAbbreviatedName}' is empty or invalid.");
					return false;
				}

				CalendarMessageRecipient newRecipient = new CalendarMessageRecipient() { SmtpAddress = sEmail.ToLower() };

				if (! a_to.Select(e => e.SmtpAddress).Contains(newRecipient.SmtpAddress))
				{
					Logger.TRACE($"Add resolved internet email address '{newRecipient.SmtpAddress}' for chair '{a_chairAbbreviatedName}'");
					a_to.Add(newRecipient);
				}

				return true;
			}
			#region Error-Handling
			catch (Exception	e)
			{
				Logger.WARNING($"Cannot resolve email address for chair '{a_chairAbbreviatedName}'.\n\nException: {e}\n\nInnerException: {e.InnerException}");
			}
			#endregion
			finally
			{
				ReleaseComObjectSafe(notesDir);
			}

			return false;
		}

		/// <summary>
		/// Resolves each name through the directory and appends it. The directory is opened once
		/// and shared by all entries. Each entry has its own try, so one failing entry is logged
		/// and skipped without stopping the rest. Returns true once the loop finishes, however many
		/// entries were added. Returns false for a null session, empty input, or a failure to open
		/// the directory.
		/// </summary>
		protected static bool ResolveAndAddMessageRecipients(object notesApp, Array a_from, List<CalendarMessageRecipient> a_to)
		{
			if (notesApp == null)
				return false;

			if ((a_from == null) || (a_from.GetLength(0) == 0))
				return false;

			if ((a_from.GetLength(0) == 1) && (string.IsNullOrEmpty(Convert.ToString(a_from.GetValue(0)))))
				return false;

			object notesDir = null;

			try
			{
				notesDir = notesApp.GetType().InvokeMember("GetDirectory", BindingFlags.InvokeMethod, null, notesApp, new object[] { "" });

				if (notesDir == null)
					throw new Exception("Cannot GetDirectory from NotesSession");

				foreach (object		oMessageRecipient   in a_from)
				{
					object			nameObj				= null;
					Array			mailInfo			= null;

					try
					{
						string		recipient = Convert.ToString(oMessageRecipient);

						if (string.IsNullOrEmpty(recipient))
							continue;

						// Try to resolve the recipient via (Notes) Directory
						string recipientEmailAddress		= string.Empty;
						string recipientDisplayName			= string.Empty;

						Logger.INFO($"Try to resolve '{recipient}'");

						// A value that is already a valid email skips the directory lookup
						// entirely and is added without a DisplayName.
						if (ATValidation.IsValidEmail(recipient))
						{
							recipientEmailAddress = recipient;
						}
						else
						{
							// Each lookup step below runs only while mailInfo is still null, in
							// this order: canonical, abbreviated, common name, raw value. A step
							// that throws resets mailInfo to null, so the next step still runs. If
							// CreateName itself throws, the per-entry catch logs it and this
							// recipient is skipped.
							nameObj = notesApp.GetType().InvokeMember("CreateName", BindingFlags.InvokeMethod,null, notesApp, new object[] { recipient });

							// First try to resolve canonical name
							string		sCanonicalName = "";
							try
							{
								sCanonicalName		= Convert.ToString(nameObj.GetType().InvokeMember("Canonical", BindingFlags.GetProperty, null, nameObj, null));

								mailInfo = (Array)notesDir.GetType().InvokeMember("GetMailInfo", BindingFlags.InvokeMethod,null, notesDir, new object[] { sCanonicalName, false, true });
							}
							catch (Exception ex)
							{
								Log.Write.INFO(() => $"Cannot resolve canonical name '{sCanonicalName}'.\n\nException: {ex}\n\nInnerException: {ex.InnerException}");
								mailInfo = null;
							}

							// Resolve with Abbreviated (if resolve with Canonical has failed)
							string		sAbbreviatedName	= string.Empty;
							try
							{
								if (mailInfo == null)
								{
									sAbbreviatedName	= Convert.ToString(nameObj.GetType().InvokeMember("Abbreviated", BindingFlags.GetProperty, null, nameObj, null));

									mailInfo = (Array)notesDir.GetType().InvokeMember("GetMailInfo", BindingFlags.InvokeMethod,null, notesDir, new object[] { sAbbreviatedName, false, true });
								}
							}
							catch (Exception ex)
							{
								Logger.INFO($"Cannot resolve abbreviated name '{sAbbreviatedName}'.\n\nException: {ex}\n\nInnerException: {ex.InnerException}");
								mailInfo = null;
							}

							// Resolve with Common-Name (if resolve with Canonical AND Abbreviated failed)
							string		sCommonName				= string.Empty;
							try
							{
								if (mailInfo == null)
								{
									sCommonName = Convert.ToString(nameObj.GetType().InvokeMember("Common", BindingFlags.GetProperty, null, nameObj, null));
									// DisplayName is taken from the common name only when the
									// lookup reaches this third step.
									recipientDisplayName = sCommonName;

									mailInfo = (Array)notesDir.GetType().InvokeMember("GetMailInfo", BindingFlags.InvokeMethod,null, notesDir, new object[] { sCommonName, false, true });
								}
							}
							catch (Exception ex)
							{
								Logger.WARNING($"Cannot resolve common name '{sCommonName}'.\n\nException: {ex}\n\nInnerException: {ex.InnerException}");
								mailInfo = null;
							}

							// If does not resolve with name object -> Try resolving the recipient as distinguished name
							string		sMemberName = recipient;
							try
							{
								if (mailInfo == null)
									mailInfo = (Array)notesDir.GetType().InvokeMember("GetMailInfo", BindingFlags.InvokeMethod, null, notesDir, new object[] { sMemberName, false, true });
							}
							catch (Exception ex)
							{
								Logger.WARNING($"Cannot resolve member name '{sMemberName}'.\n\nException: {ex}\n\nInnerException: {ex.InnerException}");
								mailInfo = null;
							}

							// Example: the canonical lookup throws and the abbreviated lookup
							// returns an array. The common-name and raw steps are skipped, the
							// address comes from element 7, and the DisplayName is filled in later
							// from Common.
							if (mailInfo != null)
							{
								recipientEmailAddress = Convert.ToString(mailInfo.GetValue(7));

								string		sMailInfo = string.Empty;
								foreach (object x	in mailInfo)
								{
									sMailInfo += Convert.ToString(x) + ", ";
								}
								Logger.INFO("Resolved: '" + recipientEmailAddress + "' -> " + sMailInfo);
							}
							else
							{
								Logger.WARNING("Cannot resolve '" + recipient + "' or multiple matches in NotesDirectory exist");
								// An unresolved value falls back to the raw string. It survives
								// only if it is itself a valid email address.
								recipientEmailAddress = recipient;
							}

							if (! ATValidation.IsValidEmail(recipientEmailAddress))
							{
								Logger.WARNING("Internet email address is empty or invalid: '" + recipientEmailAddress + "'");
								continue;
							}

							// Fills in DisplayName when the canonical or abbreviated step resolved
							// the name, since only the common-name step sets it earlier. A failure
							// here is only logged, and the recipient is still added.
							if (String.IsNullOrEmpty(recipientDisplayName))
							{
								try
								{
									sCommonName = Convert.ToString(nameObj.GetType().InvokeMember("Common", BindingFlags.GetProperty, null, nameObj, null));
									recipientDisplayName = sCommonName;
								}
								catch (Exception ex)
								{
									Logger.WARNING($"Cannot get common name.\n\nException: {ex}\n\nInnerException: {ex.InnerException}");
								}
							}
						}

						// Add the recipient according to the recipients member name
						CalendarMessageRecipient newRecipient = new CalendarMessageRecipient() { SmtpAddress = recipientEmailAddress.ToLower() };

						if (! String.IsNullOrEmpty(recipientDisplayName))
							newRecipient.DisplayName = recipientDisplayName;

						// The duplicate check keeps the first entry for an address, so a later
						// entry with a DisplayName does not replace an earlier one without it.
						if (! a_to.Select(e => e.SmtpAddress).Contains(newRecipient.SmtpAddress))
						{
							Logger.TRACE($"Add resolved internet email address '{newRecipient.SmtpAddress}'\nDisplayName: {newRecipient.DisplayName}");
							a_to.Add(newRecipient);
						}
					}
					#region Error-Handling
					catch (Exception	e)
					{
						Logger.WARNING($"Cannot ResolveAndAddMessageRecipients 1.\n\nException: {e}\n\nInnerException: {e.InnerException}");
					}
					#endregion
					finally
					{
						// The finally also runs on the continue paths above, so nameObj is
						// released for every entry that created one.
						ReleaseComObjectSafe(nameObj);
					}
				}

				return true;
			}
			#region Error-Handling
			catch (Exception	e)
			{
				Logger.WARNING($"Cannot ResolveAndAddMessageRecipients 2.\n\nException: {e}\n\nInnerException: {e.InnerException}");
			}
			#endregion
			finally
			{
				ReleaseComObjectSafe(notesDir);
			}

			return false;
		}


		/// <summary>
		/// Reads three custom items and uses only the first value of each. A text value that fails
		/// to parse leaves EmptyGuid in that slot. Any exception, such as a null document or an
		/// item value that is not an array, yields the tuple (EmptyGuid, EmptyGuid, empty string).
		/// The three item arrays are released in every case.
		/// </summary>
		protected static (ATGuid gConferenceGuid, ATGuid gConferenceOwnerGuid, string originalEntryId)		GetXphoneConferenceFieldsFromNotesAppointment(object a_notesDocument)
		{
			object				conferenceGuidItems			= null;
			object				conferenceOwnerGuidItems	= null;
			object				originalEntryIdItems		= null;

			try
			{
			conferenceGuidItems			= a_notesDocument.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_notesDocument, new object[] { "c4bconferenceguid" });
			conferenceOwnerGuidItems	= a_notesDocument.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_notesDocument, new object[] { "c4bconferenceownerguid" });
			originalEntryIdItems		= a_notesDocument.GetType().InvokeMember("GetItemValue", BindingFlags.GetProperty, null, a_notesDocument, new object[] { "c4boriginalentryid" });


			ATGuid		gConferenceGuid =			ATGuid.EmptyGuid();
			ATGuid.TryParse(Convert.ToString(((Array)conferenceGuidItems).GetValue(0)),			ref gConferenceGuid);

			ATGuid		gConferenceOwnerGuid =		ATGuid.EmptyGuid();
			ATGuid.TryParse(Convert.ToString(((Array)conferenceOwnerGuidItems).GetValue(0)),	ref gConferenceOwnerGuid);

			string		originalEntryId =			Convert.ToString(((Array)originalEntryIdItems).GetValue(0));


			Log.Write.INFO(() => $@"XPhone conference fields:
ConferenceGuid={gConferenceGuid}
ConferenceOwnerGuid={gConferenceOwnerGuid}
OriginalEntryId={originalEntryId}");

				return (gConferenceGuid, gConferenceOwnerGuid, originalEntryId);
			}
			#region Error-Handling
			catch (Exception	e)
			{
				Logger.WARNING($"Cannot get Xphone conference fields. \n\nException: {e}\n\nInnerException: {e.InnerException}");
				return (ATGuid.EmptyGuid(), ATGuid.EmptyGuid(), string.Empty);
			}
			#endregion
			finally
			{
				ATMarshalHelper.ReleaseComObjectSafe(new object[] { conferenceGuidItems, conferenceOwnerGuidItems, originalEntryIdItems });
			}
		}

		/// <summary>
		/// Compares the full start date and time with the interval end. If the start date cannot be
		/// read, the value is DateTime.MinValue and the result is false.
		/// </summary>
		protected static bool IsStartDateAfterEnd(dynamic a_notesDocument, DateTime a_intervalEnd, string a_form)
		{
			bool		bStartDateAfterEnd = false;

			DateTime	interval_from					= GetDocumentStartDate(a_notesDocument);
			if (interval_from > a_intervalEnd)
				bStartDateAfterEnd = true;

			Logger.INFO($"Document form '{a_form}'\nStartDate: {interval_from}\nStartAfterEnd: {bStartDateAfterEnd}");

			return bStartDateAfterEnd;
		}

		/// <summary>
		/// Truncates the calendar date and time to midnight before comparing. An entry at 18:00 on
		/// a day whose end is 12:00 compares as midnight, which is not later than 12:00, so it does
		/// not count as after the end. A failed read gives MinValue and therefore false.
		/// </summary>
		protected static bool IsCalenderDateTimeAfterEnd(dynamic a_notesDocument, DateTime a_intervalEnd, string a_form)
		{
			bool		bStartDateAfterEnd = false;

			DateTime	interval_from					= GetDocumentCalendarDateTime(a_notesDocument);
			DateTime interval_from_minimum_timestamp	= new DateTime(interval_from.Year, interval_from.Month, interval_from.Day);
			
			if (interval_from_minimum_timestamp > a_intervalEnd)
				bStartDateAfterEnd = true;

			Logger.INFO($"Document form '{a_form}'\nCalenderDateTime: {interval_from} / {interval_from_minimum_timestamp}\nStartAfterEnd: {bStartDateAfterEnd}");

			return bStartDateAfterEnd;
		}

		/// <summary>
		/// Uses dynamic binding, so the item name is resolved at run time on the COM object, and
		/// GetValue(0) takes its first value. Any failure, including a missing item, is logged as
		/// an error and gives an empty string.
		/// </summary>
		protected static string		GetDocumentForm(dynamic a_notesDocument)
		{
			try
			{
				return a_notesDocument.form.GetValue(0);
			}
			#region Error-Handling
			catch (Exception	e)
			{
				Logger.ERROR(e);
				return string.Empty;
			}
			#endregion
		}

		protected static string		GetDocumentAppointmentType(dynamic a_notesDocument)
		{
			try
			{
				return a_notesDocument.appointmenttype.GetValue(0);
			}
			#region Error-Handling
			catch (Exception	e)
			{
				Logger.ERROR(e);
				return string.Empty;
			}
			#endregion
		}

		protected static string		GetDocumentSubject(dynamic a_notesDocument)
		{
			try
			{
				return a_notesDocument.subject.GetValue(0);
			}
			#region Error-Handling
			catch (Exception	e)
			{
				Logger.ERROR(e);
				return string.Empty;
			}
			#endregion
		}

		/// <summary>
		/// Reads universalid directly as a property, without GetValue, unlike the item-based
		/// readers around it.
		/// </summary>
		protected static string		GetDocumentIniversalId(dynamic a_notesDocument)
		{
			try
			{
				return a_notesDocument.universalid;
			}
			#region Error-Handling
			catch (Exception	e)
			{
				Logger.ERROR(e);
				return string.Empty;
			}
			#endregion
		}

		/// <summary>
		/// DateTime.MinValue on failure makes an unreadable start date compare as earlier than any
		/// interval end.
		/// </summary>
		protected static DateTime	GetDocumentStartDate(dynamic a_notesDocument)
		{
			try
			{
				return Convert.ToDateTime(a_notesDocument.StartDate.GetValue(0));
			}
			#region Error-Handling
			catch (Exception	e)
			{
				Logger.ERROR(e);
				return DateTime.MinValue;
			}
			#endregion
		}

		protected static DateTime	GetDocumentStartDateTime(dynamic a_notesDocument)
		{
			try
			{
				return Convert.ToDateTime(a_notesDocument.StartDateTime.GetValue(0));
			}
			#region Error-Handling
			catch (Exception	e)
			{
				Logger.ERROR(e);
				return DateTime.MinValue;
			}
			#endregion
		}

		protected static DateTime	GetDocumentEndDateTime(dynamic a_notesDocument)
		{
			try
			{
				return Convert.ToDateTime(a_notesDocument.EndDateTime.GetValue(0));
			}
			#region Error-Handling
			catch (Exception	e)
			{
				Logger.ERROR(e);
				return DateTime.MinValue;
			}
			#endregion
		}

		protected static DateTime	GetDocumentCalendarDateTime(dynamic a_notesDocument)
		{
			try
			{
				return Convert.ToDateTime(a_notesDocument.CalendarDateTime.GetValue(0));
			}
			#region Error-Handling
			catch (Exception	e)
			{
				Logger.ERROR(e);
				return DateTime.MinValue;
			}
			#endregion
		}

		/// <summary>
		/// Returns early for a null or empty argument array. Otherwise the whole array goes to
		/// ATMarshalHelper, including any null entries in it. Calls with a single non-ref argument,
		/// such as ReleaseComObjectSafe(notesDir), bind to this params overload.
		/// </summary>
		protected static void			ReleaseComObjectSafe(params object[] a_comObjects)
		{
			if (a_comObjects == null)
			{
				return;
			}
			if (a_comObjects.Length < 1)
			{
				return;
			}

			ATMarshalHelper.ReleaseComObjectSafe(a_comObjects);
		}

		/// <summary>
		/// Clears the caller's variable before releasing, so that variable cannot be used again
		/// afterwards. The release goes through NotesFunctionExtensions.ReleaseSafe, not
		/// ATMarshalHelper.
		/// </summary>
		protected static void ReleaseComObjectSafe(ref object	a_comobject)
		{
			object	comobj = a_comobject;
			a_comobject = null;

			if (comobj == null)
			{
				return;
			}

			NotesFunctionExtensions.ReleaseSafe(comobj);
		}

		/// <summary>
		/// Shortcut to Log.Write. Code here that calls Log.Write directly with lambdas goes to the
		/// same logger, only with messages built lazily.
		/// </summary>
		protected static IATLog		Logger
		{
			get { return Log.Write; }
		}
	}
}
