/*
 * Carries an incremental appointment change: changed entries, removed Guids, the timestamps before
 * and after, the origin and a UTC save time. Only members marked DataMember are serialized;
 * IsSynchronized, UserGuid and UserName stay on the side that built the object.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.Atlas.UserService.Appointment
{
	[DataContract]
	public class USMAppointmentUpdateSyncData
	{
		[DataMember]
		public CalendarSyncSource OriginType { get; set; }

		[DataMember]
		public string CurrentTimestamp { get; set; }

		[DataMember]
		public string PreviousTimestamp { get; set; }

		[DataMember]
		public List<USMAppointmentEntry> AppointmentsChanged { get; set; }

		[DataMember]
		public List<Guid> AppointmentsRemoved { get; set; }

		[DataMember]
		public DateTime UtcSaved { get; set; }

		/// <summary>
		/// These members are not serialized, and the data contract serializer does not run the
		/// constructor, so on a received instance they hold type defaults rather than false and
		/// empty text.
		/// </summary>
		public bool IsSynchronized { get; set; }

		public ATGuid UserGuid { get; set; }
		public string UserName { get; set; }

		public USMAppointmentUpdateSyncData()
		{
			AppointmentsChanged = new List<USMAppointmentEntry>();
			AppointmentsRemoved = new List<Guid>();
			CurrentTimestamp = string.Empty;
			PreviousTimestamp = string.Empty;
			UtcSaved = DateTime.UtcNow;
			IsSynchronized = false;
			OriginType = CalendarSyncSource.Unknown;
			UserName = string.Empty;
		}

		public override string ToString()
		{
			// Changed entries are printed through their own ToString, which keeps private entries
			// masked; null timestamps print as "null".
			return
				string.Format(
					"USMAppointmentUpdateSyncData(UserGuid={0}, UserName='{1}', OriginType={2}, IsSynchronized={3}, CurrentTimestamp={4}, PreviousTimestamp={5}, UtcSaved={6}" +
					", AppointmentsChanged(Count)={7}, AppointmentsRemoved(Count)={8}, AppointmentsChanged={9}, AppointmentsRemoved={10}", UserGuid,
					UserName, OriginType, IsSynchronized, CurrentTimestamp ?? "null", PreviousTimestamp ?? "null",
					UtcSaved.ToString("dd.MM.yyyy HH:mm:ss"), AppointmentsChanged.Count, AppointmentsRemoved.Count,
					string.Join(",", AppointmentsChanged), string.Join(",", AppointmentsRemoved));
		}
	}
}
