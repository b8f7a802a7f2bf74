// Stand-in for the EWS managed API (Exchange is a server that is not here): items, appointments and their
// properties as plain data. Bind, BindToRecurringMaster and Load return what the service's CalendarStore holds,
// with the extended properties the property set asks for, as a server returns them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum AppointmentType { Single, Occurrence, Exception, RecurringMaster }

    public enum LegacyFreeBusyStatus { Free, Tentative, Busy, OOF, NoData, WorkingElsewhere }

    public enum MeetingResponseType { Unknown, Organizer, Tentative, Accept, Decline, NoResponseReceived }

    public enum Sensitivity { Normal, Personal, Private, Confidential }

    public enum MapiPropertyType { Binary, String, SystemTime }

    public sealed class ItemId
    {
        public ItemId(string uniqueId) { UniqueId = uniqueId; }

        public string UniqueId { get; }
    }

    public class EmailAddress
    {
        public string Name { get; set; }

        public string Address { get; set; }
    }

    public sealed class Attendee : EmailAddress
    {
        public MeetingResponseType? ResponseType { get; set; }
    }

    public sealed class AttendeeCollection : List<Attendee> { }

    public sealed class StringList : List<string>
    {
        public StringList() { }

        public StringList(IEnumerable<string> strings) : base(strings) { }
    }

    public sealed class OccurrenceInfo
    {
        public DateTime Start { get; set; }

        public DateTime OriginalStart { get; set; }
    }

    public sealed class OccurrenceInfoCollection : List<OccurrenceInfo> { }

    public sealed class DeletedOccurrenceInfo
    {
        public DateTime OriginalStart { get; set; }
    }

    public sealed class DeletedOccurrenceInfoCollection : List<DeletedOccurrenceInfo> { }

    public abstract class PropertyDefinitionBase { }

    /// <summary>Equal when property set, name or id, and type are equal, so a new definition finds a stored value.</summary>
    public sealed class ExtendedPropertyDefinition : PropertyDefinitionBase
    {
        public ExtendedPropertyDefinition(Guid propertySetId, string name, MapiPropertyType mapiType)
        {
            PropertySetId = propertySetId;
            Name = name;
            MapiType = mapiType;
        }

        public ExtendedPropertyDefinition(Guid propertySetId, int id, MapiPropertyType mapiType)
        {
            PropertySetId = propertySetId;
            Id = id;
            MapiType = mapiType;
        }

        public Guid? PropertySetId { get; }

        public string Name { get; }

        public int? Id { get; }

        public MapiPropertyType MapiType { get; }

        public override bool Equals(object obj) => obj is ExtendedPropertyDefinition d
            && d.PropertySetId == PropertySetId && d.Name == Name && d.Id == Id && d.MapiType == MapiType;

        public override int GetHashCode() => (Name ?? string.Empty).GetHashCode() ^ Id.GetHashCode();

        public static bool operator ==(ExtendedPropertyDefinition a, ExtendedPropertyDefinition b) => Equals(a, b);

        public static bool operator !=(ExtendedPropertyDefinition a, ExtendedPropertyDefinition b) => !Equals(a, b);
    }

    public sealed class ExtendedProperty
    {
        internal ExtendedProperty(ExtendedPropertyDefinition propertyDefinition, object value)
        {
            PropertyDefinition = propertyDefinition;
            Value = value;
        }

        public ExtendedPropertyDefinition PropertyDefinition { get; }

        public object Value { get; }
    }

    public sealed class ExtendedPropertyCollection : List<ExtendedProperty> { }

    public class Item
    {
        internal Item(ExchangeService service) { Service = service; }

        public ExchangeService Service { get; }

        public ItemId Id { get; set; }

        public string Subject { get; set; }

        public DateTime LastModifiedTime { get; set; }

        public StringList Categories { get; set; } = new StringList();

        public Sensitivity Sensitivity { get; set; }

        public ExtendedPropertyCollection ExtendedProperties { get; internal set; } = new ExtendedPropertyCollection();

        public void SetExtendedProperty(ExtendedPropertyDefinition extendedPropertyDefinition, object value)
        {
            ExtendedProperties.RemoveAll(p => p.PropertyDefinition == extendedPropertyDefinition);
            ExtendedProperties.Add(new ExtendedProperty(extendedPropertyDefinition, value));
        }

        /// <summary>Reloads the extended properties that the property set names from the store.</summary>
        public void Load(PropertySet propertySet)
        {
            // Only ExtendedProperties is replaced here. It takes the store's item with the same
            // id, keeping just the extended properties the set names, and every other property
            // keeps its value. The library's Load instead fetches every property the set names
            // from the server.
            ExtendedProperties = Service.Find(Id?.UniqueId).With(propertySet).ExtendedProperties;
        }

        /// <summary>A copy holding only the extended properties that the property set names.</summary>
        internal Item With(PropertySet propertySet)
        {
            // The copy is shallow, so Categories, the attendee lists, Recurrence and
            // DeletedOccurrences stay the very objects the stored item holds. The library builds a
            // fresh item from each server response.
            var copy = (Item)MemberwiseClone();
            copy.ExtendedProperties = new ExtendedPropertyCollection();
            copy.ExtendedProperties.AddRange(ExtendedProperties.Where(p => propertySet != null && propertySet.Contains(p.PropertyDefinition)));
            return copy;
        }
    }

    public class Appointment : Item
    {
        public Appointment(ExchangeService service) : base(service) { }

        public static Appointment Bind(ExchangeService service, ItemId id, PropertySet propertySet)
        {
            // Every first-class property comes back whatever the property set names, and only
            // extended properties are filtered by it. The library leaves unnamed properties
            // unloaded and throws when one is read.
            return (Appointment)service.Find(id?.UniqueId).With(propertySet);
        }

        /// <summary>The master of the series that the given occurrence, exception or master belongs to.</summary>
        public static Appointment BindToRecurringMaster(ExchangeService service, ItemId occurrenceId, PropertySet propertySet)
        {
            Appointment instance = service.Find(occurrenceId?.UniqueId);
            Appointment master = service.GetStore().Appointments.FirstOrDefault(a =>
                a.AppointmentType == AppointmentType.RecurringMaster && a.ICalUid == instance.ICalUid);
            if (master == null)
                throw new ServiceResponseException("The specified object was not found in the store.");
            return (Appointment)master.With(propertySet);
        }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public DateTime OriginalStart { get; set; }

        public TimeZoneInfo StartTimeZone { get; set; }

        public TimeZoneInfo EndTimeZone { get; set; }

        public string TimeZone { get; set; }

        public bool IsAllDayEvent { get; set; }

        public bool IsCancelled { get; set; }

        public bool IsRecurring => AppointmentType != AppointmentType.Single;

        public string Location { get; set; }

        public LegacyFreeBusyStatus LegacyFreeBusyStatus { get; set; } = LegacyFreeBusyStatus.Busy;

        public MeetingResponseType MyResponseType { get; set; }

        public EmailAddress Organizer { get; set; }

        public AttendeeCollection RequiredAttendees { get; set; } = new AttendeeCollection();

        public AttendeeCollection OptionalAttendees { get; set; } = new AttendeeCollection();

        public int AppointmentState { get; set; }

        public AppointmentType AppointmentType { get; set; }

        public string ICalUid { get; set; }

        public Recurrence Recurrence { get; set; }

        public DeletedOccurrenceInfoCollection DeletedOccurrences { get; set; } = new DeletedOccurrenceInfoCollection();
    }
}
