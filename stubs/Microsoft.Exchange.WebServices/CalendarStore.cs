// Stand-in for the EWS managed API (Exchange is a server that is not here): the mailbox it serves. A caller fills
// Appointments and UserConfigurations in code, or Load reads a calendar file like this one (times in UTC unless
// they carry an offset; zone ids as this machine knows them; every attribute names a property of its element):
//   <Calendar>
//     <Appointment Id="a1" Subject="Review" Start="2030-01-07T09:00:00Z" End="2030-01-07T10:00:00Z"
//                  StartTimeZone="Europe/Berlin" LegacyFreeBusyStatus="Busy" MyResponseType="Organizer">
//       <Organizer Name="Ann" Address="ann@example.test"/>
//       <RequiredAttendee Name="Bob" Address="bob@example.test" ResponseType="Accept"/>  (also OptionalAttendee)
//       <WeeklyPattern DaysOfTheWeek="Monday Thursday" Interval="1" NumberOfOccurrences="10"/>  (any Recurrence.*Pattern)
//       <DeletedOccurrence OriginalStart="2030-01-10T09:00:00Z"/>
//       <Exception Id="a1x" OriginalStart="2030-01-14T09:00:00Z" Start="2030-01-14T13:00:00Z" End="2030-01-14T14:00:00Z"/>
//       <ExtendedProperty PropertySetId="00062002-0000-0000-c000-000000000046" Id="0x8216" Type="Binary" Value="(base64)"/>
//       <ExtendedProperty PropertySetId="00020329-0000-0000-c000-000000000046" Name="x-c4bconferenceguid" Type="String" Value="..."/>
//     </Appointment>
//     <UserConfiguration Name="CategoryList"><categories xmlns="CategoryList.xsd">...</categories></UserConfiguration>
//   </Calendar>
// An appointment with a pattern is a recurring master; an Exception takes the master's values and overrides them.
// A master gets the recurrence blob and its zone's definition (0x8216, 0x8260) from its pattern, Exceptions and
// DeletedOccurrences, as a server sends them, unless the file gives them as ExtendedProperty.
// Id defaults to a new GUID, ICalUid to the Id, the pattern's StartDate to the master's start day, LastModifiedTime
// to the item's creation: the time the calendar file was written (a server never answers without one).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public sealed class CalendarStore
    {
        /// <summary>Single appointments, recurring masters and their exceptions.</summary>
        public List<Appointment> Appointments { get; } = new List<Appointment>();

        public Dictionary<string, byte[]> UserConfigurations { get; } = new Dictionary<string, byte[]>();

        public string FilePath { get; private set; }

        public static CalendarStore Load(ExchangeService service, string path)
        {
            var store = new CalendarStore { FilePath = path };
            XElement calendar = XDocument.Load(path).Root;
            foreach (XElement element in calendar.Elements("Appointment"))
            {
                Appointment master = Read(new Appointment(service), element);
                store.Appointments.Add(master);
                foreach (XElement exceptionElement in element.Elements("Exception"))
                {
                    Appointment exception = Read(Read(new Appointment(service), element), exceptionElement);
                    exception.AppointmentType = AppointmentType.Exception;
                    exception.ICalUid = master.ICalUid;
                    exception.Recurrence = null;
                    exception.DeletedOccurrences = null;
                    if (exceptionElement.Attribute("Id") == null)
                        exception.Id = new ItemId(master.Id.UniqueId + "#" + ExchangeService.Utc(exception.OriginalStart).ToString("yyyyMMddTHHmmssZ"));
                    store.Appointments.Add(exception);
                }
                if (master.Recurrence != null)
                    RecurrenceBlob.Add(master, store.Appointments.Where(a => a.AppointmentType == AppointmentType.Exception && a.ICalUid == master.ICalUid).ToList());
            }
            foreach (Appointment appointment in store.Appointments.Where(a => a.LastModifiedTime == default))
                appointment.LastModifiedTime = File.GetLastWriteTimeUtc(path);
            foreach (XElement element in calendar.Elements("UserConfiguration"))
                store.UserConfigurations[(string)element.Attribute("Name")] = Encoding.UTF8.GetBytes(element.Elements().FirstOrDefault()?.ToString() ?? string.Empty);
            return store;
        }

        /// <summary>Writes the user configurations back into the calendar file (stores given in code keep them in memory).</summary>
        internal void Save()
        {
            if (FilePath == null)
                return;
            XDocument document = XDocument.Load(FilePath);
            document.Root.Elements("UserConfiguration").Remove();
            foreach (KeyValuePair<string, byte[]> configuration in UserConfigurations)
                document.Root.Add(new XElement("UserConfiguration", new XAttribute("Name", configuration.Key),
                    XElement.Parse(Encoding.UTF8.GetString(configuration.Value).TrimStart('\uFEFF'))));
            document.Save(FilePath);
        }

        private static Appointment Read(Appointment appointment, XElement element)
        {
            Apply(appointment, element);
            foreach (XElement child in element.Elements())
            {
                Type pattern = typeof(Recurrence).GetNestedType(child.Name.LocalName);
                if (pattern != null && typeof(Recurrence).IsAssignableFrom(pattern) && !pattern.IsAbstract)
                {
                    appointment.Recurrence = Apply((Recurrence)Activator.CreateInstance(pattern), child);
                    appointment.AppointmentType = AppointmentType.RecurringMaster;
                    continue;
                }
                switch (child.Name.LocalName)
                {
                    case "Organizer": appointment.Organizer = Apply(new EmailAddress(), child); break;
                    case "RequiredAttendee": appointment.RequiredAttendees.Add(Apply(new Attendee(), child)); break;
                    case "OptionalAttendee": appointment.OptionalAttendees.Add(Apply(new Attendee(), child)); break;
                    case "DeletedOccurrence": appointment.DeletedOccurrences.Add(Apply(new DeletedOccurrenceInfo(), child)); break;
                    case "ExtendedProperty": ReadExtendedProperty(appointment, child); break;
                    case "Exception": break;
                    default: throw new FormatException($"Calendar file: unknown element <{child.Name}> in <{element.Name}>.");
                }
            }
            appointment.Id ??= new ItemId(Guid.NewGuid().ToString("N"));
            appointment.ICalUid ??= appointment.Id.UniqueId;
            appointment.EndTimeZone ??= appointment.StartTimeZone;
            appointment.TimeZone ??= appointment.StartTimeZone?.Id;
            if (appointment.Recurrence != null && appointment.Recurrence.StartDate == default)
                appointment.Recurrence.StartDate = TimeZoneInfo.ConvertTimeFromUtc(ExchangeService.Utc(appointment.Start), appointment.StartTimeZone ?? TimeZoneInfo.Utc).Date;
            return appointment;
        }

        private static void ReadExtendedProperty(Item item, XElement element)
        {
            var type = (MapiPropertyType)Enum.Parse(typeof(MapiPropertyType), (string)element.Attribute("Type"));
            var propertySetId = new Guid((string)element.Attribute("PropertySetId"));
            string id = (string)element.Attribute("Id"), value = (string)element.Attribute("Value");
            ExtendedPropertyDefinition definition = id != null
                ? new ExtendedPropertyDefinition(propertySetId, Convert.ToInt32(id, id.StartsWith("0x") ? 16 : 10), type)
                : new ExtendedPropertyDefinition(propertySetId, (string)element.Attribute("Name"), type);
            item.SetExtendedProperty(definition, type == MapiPropertyType.Binary ? Convert.FromBase64String(value)
                : type == MapiPropertyType.SystemTime ? Parse(typeof(DateTime), value) : value);
        }

        /// <summary>Sets each attribute on the property of the same name.</summary>
        private static T Apply<T>(T target, XElement element)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                var property = target.GetType().GetProperty(attribute.Name.LocalName);
                if (property == null || !property.CanWrite)
                    throw new FormatException($"Calendar file: <{element.Name}> has no property {attribute.Name}.");
                property.SetValue(target, Parse(property.PropertyType, attribute.Value));
            }
            return target;
        }

        private static object Parse(Type type, string text)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            if (type == typeof(TimeZoneInfo))
                return TimeZoneInfo.FindSystemTimeZoneById(text);
            if (type == typeof(ItemId))
                return new ItemId(text);
            if (type == typeof(StringList))
                return new StringList(text.Split(';'));
            if (type == typeof(DayOfTheWeekCollection))
                return new DayOfTheWeekCollection(text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(d => (DayOfTheWeek)Enum.Parse(typeof(DayOfTheWeek), d)));
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
