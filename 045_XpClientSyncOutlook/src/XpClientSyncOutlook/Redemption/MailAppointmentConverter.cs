/*
 * Reads calendar rows from a MAPI table through Redemption and turns them into appointment objects
 * for the sync. The folder's table receives a column set and a restriction (end time not before
 * now, or recurring) and is then read in batches. Each row becomes a tag-to-value dictionary, then
 * a MailAppointmentData wrapping a CalendarSourceAppointment, and is passed to a caller callback
 * together with the folder's parent store. A false result from a callback ends the walk. The table
 * loader calls LoadNameIds before LoadAppointments, and the property tags and value readers used
 * here come from the MailNameIDLoader base.
 */
using RedemptionCALBEREL;
using System;
using System.Collections.Generic;

using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using UMSMAPICalWrapper;

using AtCalendarSource = CALBEREL.Atlas.UserPresence.CalendarSync.CalendarSource;
using AtCalendarSourceAppointment = CALBEREL.Atlas.UserPresence.CalendarSync.CalendarSourceAppointment;

//============================================================

namespace XpClientSyncOutlook.Redemption
{
	public class MailAppointmentConverter : MailNameIDLoader
	{

		public MailAppointmentConverter() : base()
		{
		}

		#region Publics; ctor
		//---------------------------------------------------------

		public bool LoadNameIds(RDOFolder2 calendarFolder)
		{
			return Load(calendarFolder);
		}

		/// <summary>
		/// Wraps the dictionary-based overload so that the caller gets the store and a fully built
		/// MailAppointmentData for each row. It returns false on a null folder, a null callback, a
		/// store that cannot be opened, or an exception outside the row callback.
		/// </summary>
		public bool LoadAppointments(RDOFolder2 calendarFolder,
			Func<RDOStore, MailAppointmentData, bool> a_fnDict2Appointment)
		{
			if (calendarFolder == null)
				return false;

			Func<RDOStore, MailAppointmentData, bool> fnLoadSourceAppointment = a_fnDict2Appointment;
			if (fnLoadSourceAppointment == null)
				return false;

			RDOStore calendarStore = null;

			try
			{
				// On a shared calendar this is the shared mailbox's store. It stays open across
				// every callback and is released only in the finally block.
				calendarStore = OpenParentStore(calendarFolder);
				if (calendarStore == null)
					return false;

				return LoadAppointments(
					calendarFolder,
					(dict) =>
						{
							MailAppointmentData pData = CreateAppointmentData(dict);
							// Rows that cannot be converted, such as those without an entry id,
							// are skipped rather than ending the walk.
							if (pData == null)
								return true;

							if (pData.IsRecurring == true)
								pData.Appointment.RecurrencePattern = pData.BlobRecurrencePattern;

							try
							{
								return fnLoadSourceAppointment(calendarStore, pData);
							}
							catch (Exception e2)
							{
								// A throwing callback is logged and then treated as false, which
								// stops the remaining rows.
								Logger.WARNING(e2);
							}
							return false;
						}
					);
			}
			catch (Exception e)
			{
				Logger.ERROR(e);
			}
			finally
			{
				calendarStore.ReleaseComObjectSafe();
			}
			return false;
		}

		/// <summary>
		/// Walks the restricted table 20 rows at a time and hands each row, as a dictionary, to the
		/// callback. The walk stops on an empty or null batch, when the callback returns false or
		/// throws, or when RowCount rows have been read. For RowCount 45, the batches bring the
		/// total to 20, 40 and 45, and the third batch ends the loop. Stopping early through the
		/// callback still returns true; false comes only from a null callback or an exception while
		/// setting up or reading the table.
		/// </summary>
		public bool LoadAppointments(RDOFolder2 calendarFolder,
			Func<Dictionary<int, object>, bool> a_fnDict2Appointment)
		{
			Func<Dictionary<int, object>, bool> fnDict2Appointment = a_fnDict2Appointment;
			if (fnDict2Appointment == null)
				return false;

			MAPITable table = null;

			try
			{
				table = calendarFolder.Items.MAPITable;
				(object[] columns, int[] colProps) = GetTagsForOpenEntryEx();
				// The columns must be set before the restriction and GoToFirst; colProps keeps the
				// tag for each column position, which RowToDictionary uses to label the cells.
				table.Columns = columns;
				SetRestrictionForEndTimeOrIsRecurring(table);
				table.GoToFirst();

				int nRowCount = table.RowCount;
				int nRowsRead = 0;
				bool bContinue = true;
				while (bContinue)
				{
					object[] rows = table.GetRows(20) as object[];
					if (rows == null)
						break;
					int nRows = rows.GetLength(0);
					if (nRows < 1)
						break;
					nRowsRead += nRows;

					for (int i = 0; i < nRows; i++)
					{
						// Once a callback has returned false, the rest of the current batch is
						// skipped and the while condition ends the outer loop.
						if (!bContinue)
							break;
						object[] row = rows[i] as object[];
						Dictionary<int, object> dict = RowToDictionary(colProps, row);
						if (dict == null)
							continue;
						try
						{
							bContinue = fnDict2Appointment(dict);
						}
						catch (Exception e2)
						{
							Logger.ERROR(e2);
							bContinue = false;
						}
					}

					if (nRowsRead >= nRowCount)
						break;
				}
				return true;
			}
			catch (Exception e)
			{
				Logger.ERROR(e);
			}
			finally
			{
				table.ReleaseComObjectSafe();
			}
			return false;
		}

		protected static RDOStore OpenParentStore(RDOFolder2 folder)
		{
			// on shared resources this is the shared mailbox store, not the store of the current user 
			// to be used for deleting ressource occurence
			if (folder == null)
				return null;
			try
			{
				return folder.Store;
			}
			catch (Exception e)
			{
				Logger.ERROR(e);
			}
			return null;
		}

		/// <summary>
		/// Builds the appointment first and returns null if that fails. It then adds the recurrence
		/// flag, time zone name, both forms of the recurrence pattern and the attendee strings read
		/// from the same tag dictionary.
		/// </summary>
		public MailAppointmentData CreateAppointmentData(Dictionary<int, object> a_mapiTags)
		{
			MailAppointmentData data;
			RecurrencePatternBlob_t? pattern;
			CalAppointmentRecurrencePattern rp;

			if (a_mapiTags == null)
				return null;

			CalendarSourceAppointment appointment = CreateAppointment(a_mapiTags);
			if (appointment == null)
				return null;
			data = new MailAppointmentData()
				{
					Appointment = appointment,
					IsRecurring = (bool)IsRecurringValue(a_mapiTags),
					TimeZone = GetRecurrenceTimeZoneName(a_mapiTags),

				};
			(pattern, rp) = GetRecurrencePatternClasses(a_mapiTags);

			appointment.RecurrencePattern = pattern;
			data.BlobRecurrencePattern = pattern;
			data.CalRecurrencePattern = rp;
			data.RequiredAttendees = RequiredAttendeesValue(a_mapiTags);
			data.OptionalAttendees = OptionalAttendeesValue(a_mapiTags);
			return data;
		}

		public CalendarSourceAppointment CreateAppointment(Dictionary<int, object> a_mapiTags)
		{
			if (a_mapiTags == null)
				return null;

			// The entry id identifies the appointment, so a row without one yields null and is
			// skipped by the caller.
			byte[] entryIdBytes = GetByteArray(a_mapiTags, 0x66700102);
			if (entryIdBytes == null)
			{
				Logger.WARNING("MailAppointmentConverter.CreateAppointment()  entryID MUST NOT be empty!");
				return null;
			}

			AtCalendarSourceAppointment appointment = new CalendarSourceAppointment();

			appointment.EntryId = ByteArrayToString(entryIdBytes);
			if (appointment.EntryId == null)
			{
				Logger.WARNING("MailAppointmentConverter.CreateAppointment()  entryID MUST NOT be empty!");
				return null;
			}

			// SpecifyKind only labels the stored value as UTC; the time itself is not converted.
			appointment.StartTime = DateTime.SpecifyKind(StartTimeValue(a_mapiTags), DateTimeKind.Utc);
			appointment.EndTime = DateTime.SpecifyKind(EndTimeValue(a_mapiTags), DateTimeKind.Utc);
			appointment.TimeZoneId = null;
			appointment.LastModificationTime = DateTime.SpecifyKind(ModificationTimeValue(a_mapiTags), DateTimeKind.Utc);
			appointment.Duration = DurationValue(a_mapiTags);
			appointment.AllDayEvent = AppointmentSubTypeValue(a_mapiTags);
			appointment.Private = SensitivityPrivateValue(a_mapiTags);
			appointment.BusyState = BusyStatusValue(a_mapiTags);
			appointment.ResponseState = ResponseStatusValue(a_mapiTags);
			appointment.AppointmentStateFlags = AppointmentStateFlagsValue(a_mapiTags);
			appointment.AppointmentAuxiliaryFlags = AppointmentAuxiliaryFlagsValue(a_mapiTags);
			appointment.Category = CategoryValue(a_mapiTags);
			appointment.Subject = SubjectValue(a_mapiTags);
			appointment.ConferenceGuid = GetGuid(a_mapiTags, PropertyCALBERELConferenceGuid);
			appointment.ConferenceOwnerGuid = GetGuid(a_mapiTags, PropertyCALBERELConferenceOwnerGuid);
			appointment.ConferenceOriginalEntryId = GetCALBERELOriginalEntryIdValue(a_mapiTags);
			// When the dedicated conference property yields the empty GUID, the value is read
			// instead from the web add-in custom property blob under the named key. The owner GUID
			// and the original entry id below fall back in the same way.
			if (appointment.ConferenceGuid == CALBEREL.Atlas.ATGuid.EmptyGuid())
				appointment.ConferenceGuid = GetGuidFromWebAddinBlob(a_mapiTags, PropertyWebAddinCustomProps, "x-c4bconferenceguid");
			if (appointment.ConferenceOwnerGuid == CALBEREL.Atlas.ATGuid.EmptyGuid())
				appointment.ConferenceOwnerGuid = GetGuidFromWebAddinBlob(a_mapiTags, PropertyWebAddinCustomProps, "x-c4bconferenceownerguid");
			if (string.IsNullOrEmpty(appointment.ConferenceOriginalEntryId))
				appointment.ConferenceOriginalEntryId = GetWebAddinCustomProperty(a_mapiTags, PropertyWebAddinCustomProps,
				"x-c4boriginalentryid");
			appointment.Location = LocationValue(a_mapiTags);
			appointment.OrganizerName = OrganizerNameValue(a_mapiTags);
			appointment.OrganizerEmail = OrganizerEmailValue(a_mapiTags);
			appointment.HasAttachment = HasAttachValue(a_mapiTags);
			return appointment;
		}

		#endregion

		//---------------------------------------------------------

		protected bool SetRestrictionForEndTimeOrIsRecurring(MAPITable table)
		{
			// table->restriction ( PR_END_DATE >= now ) 
			//	                OR (PR_IS_RECURRING = true)
			if (table == null)
				return false;
			// The existing filter is cleared first so that this OR restriction replaces any
			// earlier one instead of combining with it. MAPI then drops past single appointments
			// before any rows are read, while every recurring item passes regardless of its end
			// time.
			try
			{
				TableFilter filter = table.Filter;
				filter.Clear();

				IRestrictionOr or = filter.SetKind(RestrictionKind.RES_OR) as IRestrictionOr;
				IRestrictionProperty res1 = or.Add(RestrictionKind.RES_PROPERTY) as IRestrictionProperty;
				// PR_END_DATE >= now
				res1.ulPropTag = PropertyEndTime;
				res1.relop = PropsRelop.RELOP_GE;
				// The comparison uses a normalized UTC now, so the cut-off matches the UTC end
				// times stored in the table.
				DateTime now = GetUtcNowNormalized();
				res1.lpProp = now;

				// or
				IRestrictionProperty res2 = or.Add(RestrictionKind.RES_PROPERTY) as IRestrictionProperty;
				// PR_IS_RECURRING = true
				res2.ulPropTag = PropertyIsRecurring;
				res2.relop = PropsRelop.RELOP_EQ;
				res2.lpProp = true;

				filter.Restrict();
				return true;
			}
			catch (Exception e)
			{
				Logger.ERROR(e);
			}
			return false;
		}

		//---------------------------------------------------------
		#region Load set of properties

		#region Statics ... (TlsLoader (as replacement for TAPMsgLoader))

		public static Dictionary<int, object> RowToDictionary(int[] a_colProps, object[] row)
		{
			// Pairs each cell with the tag at the same column position. It returns null if the tag
			// array is null or empty, the row is null, or the row length differs from the column
			// count. Columns tagged 0 are skipped, and a repeated tag keeps its first value: tags
			// {A, 0, B, A} with cells {1, 2, 3, 4} give {A:1, B:3}.
			Dictionary<int, object> result = new Dictionary<int, object>();
			if (a_colProps == null)
				return null;
			int nColumns = a_colProps.GetLength(0);
			if (nColumns < 1)
				return null;
			if (row == null)
				return null;

			try
			{
				int i;
				if (row.GetLength(0) != nColumns)
					return null;
				for (i = 0; i < nColumns; i++)
				{
					int prop = a_colProps[i];
					if (prop == 0) // we can have multiple 0 -> e.g. merge table results: AllAppointments and RecurringAppointments
						continue;
					try
					{
						object value = row[i];
						if (!(result.ContainsKey(prop)))
							result.Add(prop, value);
					}
					catch (Exception e)
					{
						Logger.WARNING(e);
					}

				}
			}
			catch (Exception e)
			{
				Logger.WARNING(e);
				result = null;
			}
			return result;
		}

		public static Dictionary<int, object> RowToDictionary(Dictionary<int, int> a_offsetColMap, object[] row)
		{
			// Same as the array overload, but the column-to-tag mapping comes from a dictionary
			// keyed by column offset. Offsets 0 to Count-1 are walked, and an offset missing from
			// the map is treated as tag 0 and skipped.
			Dictionary<int, object> result = new Dictionary<int, object>();
			if (a_offsetColMap == null)
				return null;
			int nColumns = a_offsetColMap.Count;
			if (nColumns < 1)
				return null;
			if (row == null)
				return null;

			try
			{
				int i;
				if (row.GetLength(0) != nColumns)
					return null;
				for (i = 0; i < nColumns; i++)
				{
					int prop;
					if (!(a_offsetColMap.TryGetValue(i, out prop)))
						prop = 0;
					if (prop == 0) // we can have multiple 0 -> e.g. merge table results: AllAppointments and RecurringAppointments
						continue;
					try
					{
						object value = row[i];
						if (!(result.ContainsKey(prop)))
							result.Add(prop, value);
					}
					catch (Exception e)
					{
						Logger.WARNING(e);
					}

				}
			}
			catch (Exception e)
			{
				Logger.WARNING(e);
				result = null;
			}
			return result;
		}

		public static void LogRow(Dictionary<int, object> row)
		{
			//............................... Arrange
			if (row == null)
				return;
			if (row.Count < 1)
				return;

			//................... Act
			int ct = 0;
			foreach (var item in row)
			{
				// Writes one numbered line per entry with the tag in hexadecimal, for example key
				// 255 prints as Prop(0xFF); a null or empty dictionary prints nothing.
				Console.WriteLine(String.Format("{0}. Prop(0x{1}), Value({2})", ct, item.Key.ToString("X"), item.Value));
				ct++;
			}
		}

		#endregion

		/// <summary>
		/// Reads a fixed set of properties from one item in a single GetProps call; the values come
		/// back in the same order as the requested tags. Any exception, including a duplicate tag
		/// on Add, is logged and yields null.
		/// </summary>
		protected Dictionary<int, object> LoadProps(IRDOMail olMail)
		{
			try
			{
				object[] nProps = {  _propStartTime, _propEndTime, _propBusyStatus, _propResponseStatus, _propLocation,
					_propDuration, _propIsRecurring, _propRecurrencePattern, _propRecurrenceTimeZone, _propAppointmentSubType ,
					_propAppointmentStateFlags  , 0x0042001F , 0x0E04001F , 0x0E03001F };
				Dictionary<int, object> result;

				object[] each = olMail.GetProps(nProps);
				result = new Dictionary<int, object>();
				int nCount = nProps.Length;
				for (int i = 0; i < nCount; i++)
				{
					int tag = (int)nProps[i];
					// Named property tags have the high bit set and are negative as int; only 0, a tag
					// that could not be resolved, is skipped.
					if (tag == 0)
						continue;
					result.Add(tag, each[i]);
				}

				IsRecurringValue(result);
				return result;
			}
			catch (Exception e)
			{
				Logger.WARNING(e);
			}
			return null;
		}
		#endregion
	}
}
