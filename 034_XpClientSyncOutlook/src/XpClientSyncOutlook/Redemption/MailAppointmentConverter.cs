/*
 * Reads the appointments in an Outlook calendar folder through Redemption's MAPI table and turns
 * each row into a MailAppointmentData for a caller-supplied callback. The store-level
 * LoadAppointments opens the folder's store and wraps the caller's callback. The table-level
 * overload sets the columns, keeps only rows that end now or later or are recurring, and fetches
 * rows in batches. Each row becomes a tag-to-value dictionary through RowToDictionary, is built
 * into appointment data by CreateAppointmentData and CreateAppointment, and is then handed to the
 * caller. A callback that returns false or throws stops the enumeration.
 */
using System;
using System.Collections.Generic;
using Unity;
using System.Linq;
using System.Runtime.InteropServices;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using Redemption64CALBEREL;
using UMSMAPICalWrapper;

namespace XpClientSyncOutlook.Redemption
{
	/// <summary>
	/// Converter from Redemption Outlook mails to XPhone/XOffice appointments
	/// </summary>
	public class MailAppointmentConverter : MailNameIDLoader
	{
		/// <summary>
		/// Passes the folder to the inherited Load and returns its result unchanged.
		/// </summary>
		public bool LoadNameIds(RDOFolder2 calendarFolder)
		{
			return Load(calendarFolder);
		}
		
		/// <summary>
		/// Returns false for a null folder or callback, when the store cannot be opened, or when an
		/// exception escapes. Otherwise it returns the table-level overload's result, which is true
		/// even when the callback stopped the enumeration early.
		/// </summary>
		public bool LoadAppointments(RDOFolder2 calendarFolder, Func<RDOStore, MailAppointmentData, bool> a_fnDict2Appointment)
		{
			if (calendarFolder == null)
			{
				return false;
			}
			Func<RDOStore, MailAppointmentData, bool> fnLoadSourceAppointment = a_fnDict2Appointment;
			if (fnLoadSourceAppointment == null)
			{
				return false;
			}
			RDOStore calendarStore = null;
			try
			{
				// The closure below captures this one store and passes it with every row; the
				// finally block releases it after the enumeration has finished.
				calendarStore = OpenParentStore(calendarFolder);
				if (calendarStore == null)
				{
					return false;
				}
				return LoadAppointments(calendarFolder, delegate(Dictionary<int, object> dict)
				{
					// A null result means the row had no usable entry id; returning true skips
					// that row and keeps the enumeration going.
					MailAppointmentData mailAppointmentData = CreateAppointmentData(dict);
					if (mailAppointmentData == null)
					{ // Skip ... continue with next row
						return true;
					}
					if (mailAppointmentData.IsRecurring)
					{
						mailAppointmentData.Appointment.RecurrencePattern = mailAppointmentData.BlobRecurrencePattern;
					}
					try
					{
						// An exception from the caller's callback is logged as a warning and turns
						// into false, which ends the enumeration instead of propagating.
						return fnLoadSourceAppointment(calendarStore, mailAppointmentData);
					}
					catch (Exception ex)
					{
						MailNameIDLoader.Logger.WARNING(ex);
					}
					return false; // break/exit enumerator
				});
			}
			catch (Exception e)
			{
				MailNameIDLoader.Logger.ERROR(e);
			}
			finally
			{
				calendarStore.ReleaseComObjectSafe();
			}
			return false;
		}
		
		/// <summary>
		/// Execute given Func with Dictionary/Map of MAPI-Tags plus corresponding values from given RDOFolder2.item.MapiTable
		///
		/// Key   = MAPI-Tag (PropId+PropType)
		/// Value = Value of this MAPI tag, there is a column in our MAPI-table
		///
		/// </summary>
		/// <param name="calendarFolder"></param>
		/// <param name="a_fnDict2Appointment"></param>
		/// <returns></returns>
		public bool LoadAppointments(RDOFolder2 calendarFolder, Func<Dictionary<int, object>, bool> a_fnDict2Appointment)
		{
			Func<Dictionary<int, object>, bool> fnLoadSourceAppointment = a_fnDict2Appointment;
			if (fnLoadSourceAppointment == null)
			{
				return false;
			}
			MAPITable table = null;
			try
			{
				table = calendarFolder.Items.MAPITable;
				// colPropertys must line up with the columns set on the table by position, because
				// RowToDictionary keys each row value by the tag at the same index.
				var (columns, colPropertys) = GetTagsForOpenEntryEx();
				table.Columns = columns;
				SetRestrictionForEndTimeOrIsRecurring(table);
				table.GoToFirst();
				// The row count is read after the restriction, so it counts only the matching rows
				// and tells the loop when all of them have been fetched.
				int rowCount = table.RowCount;
				int rowsProcessed = 0;
				bool fContinue = true;
				do
				{
					// Each batch holds up to 20 rows, and each element is itself an object[] of
					// column values; a null, non-array or empty batch ends the loop.
					object rows = table.GetRows(20);
					if (rows == null)
					{ break;
					}
					object[] objRows = rows as object[];
					if (objRows == null)
					{ break;
					}
					int n = objRows.GetLength(0);
					if (n < 1)
					{ break;
					}
					// Skipped rows are counted as well. With 45 matching rows the batches hold 20,
					// 20 and 5, and after the third batch 45 >= 45 ends the loop without another
					// GetRows call.
					rowsProcessed += n;
					for (int i = 0; i < n; i++)
					{ // Enumerate Rows of returned MAPI Table
						// Once the callback has returned false, the rest of the current batch is
						// skipped, and the while condition then ends the outer loop.
						if (!fContinue)
						{ break; // Exit
						}
						object[] values = objRows[i] as object[];
						Dictionary<int, object> dictionary = RowToDictionary(colPropertys, values);
						// A row that cannot be converted is passed over without calling the
						// callback.
						if (dictionary != null)
						{
							try
							{
								fContinue = fnLoadSourceAppointment(dictionary);
							}
							catch (Exception ex)
							{
								MailNameIDLoader.Logger.ERROR(ex);
								fContinue = false; // exit
							}
						}
					}
					if (rowsProcessed >= rowCount)
					{
						break; // Exit
					}
				}
				while (fContinue);

				// True marks any normal end, including a stop asked for by the callback; false
				// only means an exception escaped the table setup or the reading.
				return true;
			}
			catch (Exception e)
			{
				MailNameIDLoader.Logger.ERROR(e);
			}
			finally
			{
				table.ReleaseComObjectSafe();
			}
			return false;
		}

		/// <summary>
		/// Returns null for a null folder or when reading Store throws (the exception is logged);
		/// the caller must release the store it gets back.
		/// </summary>
		protected static RDOStore OpenParentStore(RDOFolder2 folder)
		{
			if (folder == null)
			{ return null;
			}
			try
			{
				return folder.Store;
			}
			catch (Exception e)
			{
				MailNameIDLoader.Logger.ERROR(e);
			}
			return null;
		}

		/// <summary>
		/// </summary>
		/// <param name="a_mapiTags"></param>
		/// <returns>can return null</returns>
		public MailAppointmentData CreateAppointmentData(Dictionary<int, object> a_mapiTags)
		{
			// Returns null when the dictionary is null or CreateAppointment rejects the row;
			// otherwise the result carries the appointment plus its recurrence, time zone and
			// attendee details.
			if (a_mapiTags == null)
			{ return null;
			}
			// Create CalendarSourceAppointment/appointment
			CalendarSourceAppointment appointment = CreateAppointment(a_mapiTags);
			if ((object)appointment == null)
			{ return null;
			}
			var data = new MailAppointmentData
			{
				Appointment = appointment,
				IsRecurring = IsRecurringValue(a_mapiTags),
				TimeZone = GetRecurrenceTimeZoneName(a_mapiTags)
			};
			(RecurrencePatternBlob_t? blob, CalAppointmentRecurrencePattern cal) recurValue = GetRecurrencePatternClasses(a_mapiTags);
			RecurrencePatternBlob_t? recurrenceBlob = recurValue.blob;
			CalAppointmentRecurrencePattern recurrenceCal = recurValue.cal;
			appointment.RecurrencePattern = recurrenceBlob;
			data.BlobRecurrencePattern = recurrenceBlob;
			data.CalRecurrencePattern = recurrenceCal;
			data.RequiredAttendees = RequiredAttendeesValue(a_mapiTags);
			data.OptionalAttendees = OptionalAttendeesValue(a_mapiTags);
			return data;
		}

		/// <summary>
		/// </summary>
		/// <param name="a_mapiTags"></param>
		/// <returns>can return null</returns>
		public CalendarSourceAppointment CreateAppointment(Dictionary<int, object> a_mapiTags)
		{
			if (a_mapiTags == null)
			{ return null;
			}
			// The entry id is required. When its bytes are missing or cannot be turned into a
			// string, a warning is logged and the row yields null.
			byte[] arrIDBin = GetByteArray(a_mapiTags, 0x66700102);
			if (arrIDBin == null)
			{
				MailNameIDLoader.Logger.WARNING("MailAppointmentConverter.CreateAppointment()  entryID MUST NOT be empty!");
				return null;
			}
			var sourceAppointment = new CalendarSourceAppointment();
			sourceAppointment.EntryId = ByteArrayToString(arrIDBin);
			if (sourceAppointment.EntryId == null)
			{
				MailNameIDLoader.Logger.WARNING("MailAppointmentConverter.CreateAppointment()  entryID MUST NOT be empty!");
				return null;
			}
			// SpecifyKind only marks these values as UTC; the clock value read from the tags is
			// not converted.
			sourceAppointment.StartTime = DateTime.SpecifyKind(StartTimeValue(a_mapiTags), DateTimeKind.Utc);
			sourceAppointment.EndTime = DateTime.SpecifyKind(EndTimeValue(a_mapiTags), DateTimeKind.Utc);
			// TimeZoneId is left null here; the recurrence time zone name is carried on
			// MailAppointmentData.TimeZone by CreateAppointmentData.
			sourceAppointment.TimeZoneId = null;
			sourceAppointment.LastModificationTime = DateTime.SpecifyKind(ModificationTimeValue(a_mapiTags), DateTimeKind.Utc);
			sourceAppointment.Duration = DurationValue(a_mapiTags);
			sourceAppointment.AllDayEvent = AppointmentSubTypeValue(a_mapiTags);
			sourceAppointment.Private = SensitivityPrivateValue(a_mapiTags);
			sourceAppointment.BusyState = BusyStatusValue(a_mapiTags);
			sourceAppointment.ResponseState = ResponseStatusValue(a_mapiTags);
			sourceAppointment.AppointmentStateFlags = AppointmentStateFlagsValue(a_mapiTags);
			sourceAppointment.AppointmentAuxiliaryFlags = AppointmentAuxiliaryFlagsValue(a_mapiTags);
			sourceAppointment.Category = CategoryValue(a_mapiTags);
			sourceAppointment.Subject = SubjectValue(a_mapiTags);
			sourceAppointment.ConferenceGuid = GetGuid(a_mapiTags, PropertyCALBERELConferenceGuid);
			sourceAppointment.ConferenceOwnerGuid = GetGuid(a_mapiTags, PropertyCALBERELConferenceOwnerGuid);
			sourceAppointment.ConferenceOriginalEntryId = GetCALBERELOriginalEntryIdValue(a_mapiTags);
			// Each conference field is first read from its own named property. The two GUIDs fall
			// back to the web add-in blob when they equal ATGuid.EmptyGuid(), and the original
			// entry id falls back when it is null or empty. Each field falls back on its own.
			if(sourceAppointment.ConferenceGuid == ATGuid.EmptyGuid())
			{
				sourceAppointment.ConferenceGuid = GetGuidFromWebAddinBlob(a_mapiTags, PropertyWebAddinCustomProps, "x-c4bconferenceguid");
			}
			if(sourceAppointment.ConferenceOwnerGuid == ATGuid.EmptyGuid())
			{
				sourceAppointment.ConferenceOwnerGuid = GetGuidFromWebAddinBlob(a_mapiTags, PropertyWebAddinCustomProps, "x-c4bconferenceownerguid");
			}
			if(string.IsNullOrEmpty(sourceAppointment.ConferenceOriginalEntryId))
			{
				sourceAppointment.ConferenceOriginalEntryId = GetWebAddinCustomProperty(a_mapiTags, PropertyWebAddinCustomProps, "x-c4boriginalentryid");
			}
			sourceAppointment.Location = LocationValue(a_mapiTags);
			sourceAppointment.OrganizerName = OrganizerNameValue(a_mapiTags);
			sourceAppointment.OrganizerEmail = OrganizerEmailValue(a_mapiTags);
			sourceAppointment.HasAttachment = HasAttachValue(a_mapiTags);
			return sourceAppointment;
		}

		/// <summary>
		/// Set restriction to MAPITable,
		/// where PropEndTime is greater than or equal to now OR PropIsRecurring == true
		/// </summary>
		/// <param name="table"></param>
		/// <returns></returns>
		protected bool SetRestrictionForEndTimeOrIsRecurring(MAPITable table)
		{
			// Builds an OR of two property restrictions: end time >= normalized UTC now, or
			// IsRecurring == true. A one-off appointment that ended yesterday is dropped, while a
			// recurring one with the same end time is kept. Any exception is logged and gives
			// false.
			if (table == null)
			{ return false;
			}

			try
			{
				TableFilter filter = table.Filter;
				// Clearing first means conditions from an earlier call on the same table do not
				// remain.
				filter.Clear();
				IRestrictionOr or = filter.SetKind(RestrictionKind.RES_OR) as IRestrictionOr;
				IRestrictionProperty prop;

				// PropEndTime is greater than or equal to now
				prop = or.Add(RestrictionKind.RES_PROPERTY) as IRestrictionProperty;
				prop.ulPropTag = PropertyEndTime;
				prop.relop = PropsRelop.RELOP_GE;
				DateTime now = GetUtcNowNormalized();
				prop.lpProp = now;
				//
				// Or  IsRecurring = true
				//
				prop = or.Add(RestrictionKind.RES_PROPERTY) as IRestrictionProperty;
				prop.ulPropTag = PropertyIsRecurring;
				prop.relop = PropsRelop.RELOP_EQ;
				prop.lpProp = true;

				// Applies the filter to the table; the caller positions the cursor afterwards with
				// GoToFirst.
				filter.Restrict();
				return true;
			}
			catch (Exception e)
			{
				MailNameIDLoader.Logger.ERROR(e);
			}
			return false;
		}

		/// <summary>
		/// Return <ID, VALUE> dictionary for non intl Property IDs
		/// </summary>
		/// <param name="a_colProps"></param>
		/// <param name="row"></param>
		/// <returns></returns>
		public static Dictionary<int, object> RowToDictionary(int[] a_colProps, object[] row)
		{
			// Returns null for a null or empty tag array, a null row, or a row whose length
			// differs from the tag count. Columns tagged 0 are skipped, and a repeated tag keeps
			// its first value: tags {A,0,A} with row {1,2,3} give {A:1}.
			Dictionary<int, object> dictionary = new Dictionary<int, object>();
			int[] colProps = a_colProps;
			if (colProps == null)
			{ return null;
			}
			int n = colProps.GetLength(0);
			if (n < 1)
			{ return null;
			}
			if (row == null)
			{ return null;
			}
			try
			{
				if (row.GetLength(0) != n)
				{ return null;
				}
				for (int i = 0; i < n; i++)
				{
					int intTagProp = colProps[i];
					if (intTagProp != 0)
					{ // Ignore non-existent/null properties
						try
						{
							object value = row[i];
							if (!dictionary.ContainsKey(intTagProp))
							{
								dictionary.Add(intTagProp, value);
							}
						}
						catch (Exception e)
						{ // Skip invalid column property
							MailNameIDLoader.Logger.WARNING(e);
						}
					}
				}
			}
			catch (Exception e)
			{ // Skip invalid row
				MailNameIDLoader.Logger.WARNING(e);
				dictionary = null;
			}
			return dictionary;
		}
		
		/// <summary>
		/// Return <ID, VALUE> dictionary for non intl Property IDs
		/// </summary>
		/// <param name="a_offsetColMap">Key: Rowoffset, Value: MapiTag of column/field. Contains only intl and non-deleted columns! </param>
		/// <param name="row">Array of values just retrieved from the MAPI.Table </param>
		/// <returns></returns>
		public static Dictionary<int, object> RowToDictionary(Dictionary<int, int> a_offsetColMap, object[] row)
		{
			// The column count is the number of map entries, and row indices missing from the map
			// are treated as tag 0. With the map {0:A, 2:B} and a row of length 2, index 0 maps to
			// A, index 1 is skipped and index 2 is never reached.
			Dictionary<int, object> mapiTable = new Dictionary<int, object>();
			Dictionary<int, int> offsetColMap = a_offsetColMap;
			if (offsetColMap == null)
			{
				return null;
			}
			int colCount = offsetColMap.Count;
			if (colCount < 1)
			{
				return null;
			}
			if (row == null)
			{
				return null;
			}
			try
			{
				if (row.GetLength(0) != colCount)
				{
					return null;
				}
				for (int i = 0; i < colCount; i++)
				{
					int intTagProp;
					if (!offsetColMap.TryGetValue(i, out intTagProp))
					{ 
						intTagProp = 0; // Cache miss
					}
					if (intTagProp != 0)
					{ // Ignore non-existent/null properties
						try
						{
							object value = row[i];
							if (!mapiTable.ContainsKey(intTagProp))
							{
								mapiTable.Add(intTagProp, value);
							}
						}
						catch (Exception e)
						{ // Skip invalid column property
							MailNameIDLoader.Logger.WARNING(e);
						}
					}
				}
			}
			catch (Exception e)
			{ // Skip invalid row
				MailNameIDLoader.Logger.WARNING(e);
				mapiTable = null;
			}
			return mapiTable;
		}

		/// <summary>
		/// Dump values of given Dictionary to Console.Out in format: Prop(0x{id}), Value({value})
		/// </summary>
		/// <param name="row"></param>
		public static void LogRow(Dictionary<int, object> row)
		{
			// Writes to Console rather than to the logger. Keys are printed in unpadded hex, so
			// the key 0x0042001F prints as Prop(0x42001F).
			if (row == null)
			{ return;
			}
			int count = row.Count;
			if (count < 1)
			{ return;
			}
			int index = 0;
			foreach (KeyValuePair<int, object> pair in row)
			{
				Console.WriteLine(String.Format("{0}. Prop(0x{1}), Value({2})", index, pair.Key.ToString("X"), pair.Value));
				index++;
			}
		}

		/// <summary>
		/// Load selected MAPI-Properties from given Outlook mail item
		/// </summary>
		/// <param name="olMail"></param>
		/// <returns></returns>
		protected Dictionary<int, object> LoadProps(IRDOMail olMail)
		{
			// GetProps results are matched to the tag array by position. A repeated non-zero tag
			// makes Add throw, and that exception is caught, logged and gives null.
			try
			{
				object[] mapiTagsOrig = new object[] { 
					_propStartTime,
					_propEndTime,
					_propBusyStatus,
					_propResponseStatus,
					_propLocation,
					_propDuration,
					_propIsRecurring,
					_propRecurrencePattern,
					_propRecurrenceTimeZone,
					_propAppointmentSubType,
					_propAppointmentStateFlags,
					0x0042001F, // PR_SENT_REPRESENTING_NAME
					0x0E04001F, // PR_DISPLAY_TO
					0x0E03001F // PR_DISPLAY_CC
				};
				object[] resultsOrig = olMail.GetProps(mapiTagsOrig);

				Dictionary<int, object> mapiDictionary = new Dictionary<int, object>();
				int n = mapiTagsOrig.Length;
				for (int i = 0; i < n; i++)
				{
					int intPropId = (int)mapiTagsOrig[i];
					// Only non-zero tags are stored, so a tag that could not be resolved is left out
					// of the result.
					if (intPropId != 0)
					{ mapiDictionary.Add(intPropId, resultsOrig[i]); }
				}
				
				IsRecurringValue(mapiDictionary);
				return mapiDictionary;
			}
			catch (Exception e)
			{
				MailNameIDLoader.Logger.WARNING(e);
			}
			return null;
		}
	}
}
