// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook; Outlook is a host, not served): the profile
// a user gives it. When Outlook first starts in a process (the first new Application()), it loads the file that the
// environment variable OUTLOOK_STANDIN_PROFILE names into its profile, through the object model itself (Items.Add,
// GetRecurrencePattern, GetOccurrence, Save, Delete, Categories.Add); without the variable the profile starts empty.
//   <Profile>
//     <Category Name="Holiday" Color="olCategoryColorGreen"/>
//     <Appointment Subject="Standup" Start="2030-01-07T09:00:00+01:00" End="2030-01-07T09:15:00+01:00"
//                  StartTimeZone="Europe/Berlin" Location="Room 1" BusyStatus="olBusy" Categories="Holiday">
//       <Recipient Name="Bob" Address="bob@example.test" Type="1"/>  (Type 1 required, 2 optional attendee)
//       <RecurrencePattern RecurrenceType="olRecursDaily" Interval="1" NoEndDate="false" Occurrences="5"
//                          PatternEndDate="2030-01-11"/>  (DayOfWeekMask="olMonday, olThursday" for weekly ones)
//       <Exception OriginalDate="2030-01-09" Start="2030-01-09T14:00:00+01:00" End="2030-01-09T14:30:00+01:00"/>
//       <Exception OriginalDate="2030-01-10" Deleted="true"/>
//     </Appointment>
//     <Contact FullName="Bob Miller" Email1Address="bob@example.test" BusinessTelephoneNumber="+49 30 1234"/>
//   </Profile>
// Every attribute names a property of its item, pattern, recipient or category. Times are local time of this machine
// (as Outlook's Start and End) unless they carry an offset (Z, +01:00); enumerations by member name; StartTimeZone and
// EndTimeZone (which defaults to StartTimeZone) a zone id this machine knows. An Exception changes the occurrence of
// its OriginalDate (with the appointment's attributes) or deletes it (Deleted="true").
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    internal static class ProfileFile
    {
        public const string Setting = "OUTLOOK_STANDIN_PROFILE";

        public static void Load(NameSpace a_session, string a_path)
        {
            if (string.IsNullOrWhiteSpace(a_path))
                return;
            XElement profile = XDocument.Load(a_path).Root;
            foreach (XElement element in profile.Elements("Category"))
                Apply(a_session.Categories.Add((string)element.Attribute("Name")), element);
            foreach (XElement element in profile.Elements("Contact"))
                ((StandInItem)Apply(a_session.GetDefaultFolder(OlDefaultFolders.olFolderContacts).Items.Add(), element)).Save();
            foreach (XElement element in profile.Elements("Appointment"))
                LoadAppointment(a_session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar), element);
        }

        private static void LoadAppointment(MAPIFolder a_calendar, XElement a_element)
        {
            var item = (AppointmentItem)Apply(a_calendar.Items.Add(), a_element);
            if (a_element.Attribute("EndTimeZone") == null)
                item.EndTimeZone = item.StartTimeZone;
            foreach (XElement child in a_element.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "Recipient": Apply(item.Recipients.Add((string)child.Attribute("Name")), child); break;
                    case "RecurrencePattern": Apply(item.GetRecurrencePattern(), child); break;
                    case "Exception": break;
                    default: throw new FormatException($"Profile file: unknown element <{child.Name}> in <{a_element.Name}>.");
                }
            }
            item.Save();
            foreach (XElement child in a_element.Elements("Exception"))
            {
                AppointmentItem occurrence = item.GetRecurrencePattern().GetOccurrence((DateTime)Parse(typeof(DateTime), (string)child.Attribute("OriginalDate")));
                if ((bool?)child.Attribute("Deleted") == true)
                {
                    occurrence.Delete();
                    continue;
                }
                foreach (XAttribute attribute in child.Attributes().Where(x => x.Name != "OriginalDate" && x.Name != "Deleted"))
                    Set(occurrence, attribute, child);
                occurrence.Save();
            }
        }

        /// <summary>Sets each attribute on the property of the same name.</summary>
        private static object Apply(object a_target, XElement a_element)
        {
            foreach (XAttribute attribute in a_element.Attributes())
                Set(a_target, attribute, a_element);
            return a_target;
        }

        private static void Set(object a_target, XAttribute a_attribute, XElement a_element)
        {
            var property = a_target.GetType().GetProperty(a_attribute.Name.LocalName);
            if (property == null || !property.CanWrite)
                throw new FormatException($"Profile file: <{a_element.Name}> has no property {a_attribute.Name}.");
            property.SetValue(a_target, Parse(property.PropertyType, a_attribute.Value));
        }

        private static object Parse(Type a_type, string a_text)
        {
            if (a_type.IsEnum)
                return Enum.Parse(a_type, a_text);
            if (a_type == typeof(DateTime))
                return DateTime.Parse(a_text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
            if (a_type == typeof(TimeZone))
                return new TimeZone(TimeZoneInfo.FindSystemTimeZoneById(a_text));
            return a_type == typeof(object) ? a_text : Convert.ChangeType(a_text, a_type, CultureInfo.InvariantCulture);
        }
    }
}
