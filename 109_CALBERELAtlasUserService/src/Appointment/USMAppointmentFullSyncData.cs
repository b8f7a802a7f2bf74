/*
 * Holds a full appointment snapshot keyed by appointment Guid, together with a timestamp and a
 * synchronized flag; the constructor and Clear both leave an empty collection, an empty timestamp
 * and IsSynchronized false.
 */
using System.Collections.Concurrent;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.UserService.Appointment
{
	[DataContract]
	public class USMAppointmentFullSyncData
	{
		[DataMember]
		public bool IsSynchronized { get; set; }

		[DataMember]
		public string Timestamp { get; set; }

		[DataMember]
		public ConcurrentDictionary<System.Guid, USMAppointmentEntry> AppointmentCollection { get; set; }

		public USMAppointmentFullSyncData()
		{
			AppointmentCollection = new ConcurrentDictionary<System.Guid, USMAppointmentEntry>();
			Timestamp = string.Empty;
			IsSynchronized = false;
		}

		public void Clear()
		{
			AppointmentCollection.Clear();
			Timestamp = string.Empty;
			IsSynchronized = false;
		}

		/// <summary>
		///     Convert class data to string
		/// </summary>
		/// <returns>class data as string</returns>
		public override string ToString()
		{
			// The null check is needed because the public setter, or deserialization without the
			// constructor, can leave the collection null; the count then prints as 0.
			var appointmentCount = AppointmentCollection?.Count ?? 0;
			return
				string.Format(
					"USMAppointmentFullSyncData(Timestamp={0}, IsSynchronized={1}, Appointment(Count)={2}", Timestamp, IsSynchronized,
					appointmentCount);
		}
	}
}
