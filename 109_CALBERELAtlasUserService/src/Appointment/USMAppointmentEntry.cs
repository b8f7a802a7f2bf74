/*
 * Defines a serializable appointment record. Subject, times, location, organizer and the privacy
 * flag are stored through the base class's AutoGet/AutoSet, while the origin and conference fields
 * are plain auto-properties. Id is fixed in the constructor. CopyData overwrites every other field
 * from another entry, and ToString masks the subject and location of private entries.
 */
using System;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.Atlas.UserService.Appointment
{
	[DataContract]
	public class USMAppointmentEntry : ATPropertyChangedBase
	{
		/// <summary>
		/// Id is assigned only in the constructor and is not copied by CopyData, so an entry keeps
		/// its identity when its content is refreshed from another entry.
		/// </summary>
		[DataMember]
		public Guid Id { get; private set; }

		[ATSupportPropertyChanged(true)]
        [DataMember]
		public string Subject
		{
			get { return AutoGet<string>(); }
			set { AutoSet<string>(value); }
		}

		[ATSupportPropertyChanged(true)]
        [DataMember]
		public DateTime? StartTime
		{
			get { return AutoGet<DateTime?>(); }
			set { AutoSet<DateTime?>(value); }
		}

		[ATSupportPropertyChanged(true)]
        [DataMember]
		public DateTime? EndTime
		{
			get { return AutoGet<DateTime?>(); }
			set { AutoSet<DateTime?>(value); }
		}

		[ATSupportPropertyChanged(true)]
        [DataMember]
		public string Location
		{
			get { return AutoGet<string>(); }
			set { AutoSet<string>(value); }
		}

		[ATSupportPropertyChanged(true)]
        [DataMember]
		public string Organizer
		{
			get { return AutoGet<string>(); }
			set { AutoSet<string>(value); }
		}

		[ATSupportPropertyChanged(true)]
        [DataMember]
		public bool IsPrivate
		{
			get { return AutoGet<bool>(false); }
			set { AutoSet<bool>(value); }
		}

		[DataMember]
		public CalendarSyncSource OriginType { get; set; }

		[DataMember]
		public string OriginItemId { get; set; }

		[DataMember]
		public ATGuid? ConferenceDbGuid { get; set; }

		[DataMember]
		public ATGuid? ConferenceOwnerGuid { get; set; }

		public USMAppointmentEntry(Guid a_id)
		{
			Id = a_id;
		}

		public void CopyData(USMAppointmentEntry a_from)
		{
			// A null source leaves this entry unchanged instead of throwing.
			if (a_from == null)
				return;

			Subject = a_from.Subject;
			Location = a_from.Location;
			Organizer = a_from.Organizer;
			StartTime = a_from.StartTime;
			EndTime = a_from.EndTime;
			OriginItemId = a_from.OriginItemId;
			OriginType = a_from.OriginType;
			IsPrivate = a_from.IsPrivate;
			ConferenceDbGuid = a_from.ConferenceDbGuid;
			ConferenceOwnerGuid = a_from.ConferenceOwnerGuid;
		}

		/// <summary>
		///     Convert class data to string
		/// </summary>
		/// <returns>class data as string</returns>
		public override string ToString()
		{
			var subject = Subject;
			var location = Location;
			// Private entries print *** for subject and location so log text does not reveal their
			// content, while organizer and times are still printed.
			if (IsPrivate)
			{
				subject = "***";
				location = "***";
			}

			// Null times and null conference guids print as empty text here.
			return "USMAppointmentEntry(" +
				$"Id={Id}, " +
				$"Organizer={Organizer}, " +
				$"Subject={subject}, " +
				$"Location={location}, " +
				$"StartTime={StartTime}, " +
				$"EndTime={EndTime}, " +
				$"IsPrivate={IsPrivate}, " +
				$"OriginType={OriginType}, " +
				$"OriginItemId={OriginItemId}, " +
				$"ConferenceDbGuid={ConferenceDbGuid}, " +
				$"ConferenceOwnerGuid={ConferenceOwnerGuid})";
		}

		public static readonly ATPropertyInfo SubjectProperty
			= ATPropertyInfo.Create<USMAppointmentEntry>(a_entry => a_entry.Subject, true, false);
	}
}
