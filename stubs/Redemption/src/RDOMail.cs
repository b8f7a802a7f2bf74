// Stand-in for Redemption (RDO over the MAPI profile; a COM library no registry serves): messages and
// appointments as views over the Outlook stand-in's items, with recurrence, exceptions, recipients and user
// properties, and MAPI tables with restrictions evaluated over the items' properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;

#if REDEMPTION64
namespace Redemption64CALBEREL
#else
namespace RedemptionCALBEREL
#endif
{
    public interface IRDOMail
    {
        string EntryID { get; }
        string Subject { get; set; }
        string MessageClass { get; set; }
        string Categories { get; }
        DateTime LastModificationTime { get; }
        int Sensitivity { get; }
        RDOAddressEntry Sender { get; }
        RDOAddressEntry SentOnBehalfOf { get; }
        string SenderEmailAddress { get; }
        RDORecipients Recipients { get; }
        RDOUserProperties UserProperties { get; }
        object[] GetProps(object PropTags);
        /// <summary>A MAPI property by tag, or by DASL name.</summary>
        object this[object PropTag] { get; set; }
    }

    public class RDOMail : IRDOMail
    {
        internal RDOMail(RDOSession a_session, Outlook.StandInItem a_item)
        {
            Session = a_session;
            Item = a_item;
        }

        internal static RDOMail Wrap(RDOSession a_session, Outlook.StandInItem a_item)
        {
            if (a_item == null)
                return null;
            return a_item is Outlook.AppointmentItem appointment ? new RDOAppointmentItem(a_session, appointment) : new RDOMail(a_session, a_item);
        }

        internal RDOSession Session { get; }
        internal Outlook.StandInItem Item { get; }

        public string EntryID => Item.EntryID;
        public string Subject { get => Item.Subject; set => Item.Subject = value; }
        public string MessageClass { get => Item.MessageClass; set => Item.MessageClass = value; }
        public string Body { get => Item.Body; set => Item.Body = value; }
        public string Categories => Item.Categories;
        public DateTime LastModificationTime => Item.LastModificationTime;
        public virtual int Sensitivity => 0;
        public virtual string SenderEmailAddress => (Item as Outlook.MailItem)?.SenderEmailAddress;
        public virtual RDOAddressEntry Sender => Item is Outlook.MailItem mail && mail.SenderEmailAddress != null ? new RDOAddressEntry(mail.SenderName, mail.SenderEmailAddress) : null;
        public RDOAddressEntry SentOnBehalfOf => null;
        public RDORecipients Recipients => new RDORecipients(Item.Recipients);
        public RDOUserProperties UserProperties => new RDOUserProperties(Item.UserProperties);

        /// <summary>A MAPI property by tag, or by DASL name.</summary>
        [IndexerName("Fields")]
        public object this[object PropTag]
        {
            get { return PropTag is string name ? Item.PropertyAccessor.GetProperties(new object[] { name }) is object[] v && !(v[0] is System.Exception) ? v[0] : null : Tags.Value(Item, Convert.ToInt32(PropTag)); }
            set { if (PropTag is string name) Item.PropertyAccessor.SetProperty(name, value); else Tags.Set(Item, Convert.ToInt32(PropTag), value); }
        }

        public object[] GetProps(object PropTags) => ((IEnumerable)PropTags).Cast<object>().Select(x => Tags.Value(Item, Convert.ToInt32(x))).ToArray();

        public void Save() => Item.Save();

        public void Delete() => Item.Delete();

        public string To { get => (Item as Outlook.MailItem)?.To; set => ((Outlook.MailItem)Item).To = value; }

        public RDOAttachments Attachments => new RDOAttachments(Item.Attachments);

        /// <summary>The tag of a named property (type bits clear), as the session hands it out.</summary>
        public int GetIDsFromNames(string GUID, object ID) => RDOSession.GetIDsFromNames(GUID, ID);

        /// <summary>Sends the message: it goes to Sent Items, as Outlook's Send.</summary>
        public void Send() => ((Outlook.MailItem)Item).Send();
    }

    public class RDOAttachments
    {
        private readonly Outlook.Attachments m_attachments;

        internal RDOAttachments(Outlook.Attachments a_attachments)
        {
            m_attachments = a_attachments;
        }

        public int Count => m_attachments.Count;

        /// <summary>Attaches a copy of the file.</summary>
        public Outlook.Attachment Add(object Source) => m_attachments.Add(Source);
    }

    [Guid("4959BA11-F9D0-4E57-AA7E-125636EEE44A")]
    public interface IRDOAppointmentItem : IRDOMail
    {
        DateTime StartUTC { get; }
        DateTime EndUTC { get; }
        DateTime StartInStartTimeZone { get; }
        DateTime EndInEndTimeZone { get; }
        RDOTimeZone StartTimeZone { get; }
        RDOTimeZone EndTimeZone { get; }
        int Duration { get; }
        bool AllDayEvent { get; }
        string Location { get; }
        rdoBusyStatus BusyStatus { get; }
        rdoResponseStatus ResponseStatus { get; }
        string Organizer { get; }
        string RequiredAttendees { get; }
        string OptionalAttendees { get; }
        bool IsRecurring { get; }
        RDORecurrencePattern GetRecurrencePattern();
    }

    public class RDOAppointmentItem : RDOMail, IRDOAppointmentItem
    {
        internal RDOAppointmentItem(RDOSession a_session, Outlook.AppointmentItem a_item) : base(a_session, a_item)
        {
            Appointment = a_item;
        }

        internal Outlook.AppointmentItem Appointment { get; }

        public DateTime Start => Appointment.Start;
        public DateTime End => Appointment.End;
        public DateTime StartUTC => Appointment.StartUTC;
        public DateTime EndUTC => Appointment.EndUTC;
        public DateTime StartInStartTimeZone => Appointment.StartInStartTimeZone;
        public DateTime EndInEndTimeZone => TimeZoneInfo.ConvertTime(Appointment.End, TimeZoneInfo.Local, EndTimeZone.Info);
        public RDOTimeZone StartTimeZone => new RDOTimeZone(TimeZoneInfo.FindSystemTimeZoneById(Appointment.StartTimeZone.ID));
        public RDOTimeZone EndTimeZone => new RDOTimeZone(TimeZoneInfo.FindSystemTimeZoneById(Appointment.EndTimeZone.ID));
        public int Duration => Appointment.Duration;
        public bool AllDayEvent => Appointment.AllDayEvent;
        public string Location => Appointment.Location;
        public rdoBusyStatus BusyStatus => (rdoBusyStatus)Appointment.BusyStatus;
        public rdoResponseStatus ResponseStatus => (rdoResponseStatus)Appointment.ResponseStatus;
        public string Organizer => Appointment.Organizer;
        public string RequiredAttendees => Appointment.RequiredAttendees;
        public string OptionalAttendees => Appointment.OptionalAttendees;
        public bool IsRecurring => Appointment.IsRecurring;
        public override int Sensitivity => (int)Appointment.Sensitivity;
        public override string SenderEmailAddress => Session.Profile?.CurrentUser.Address;
        public override RDOAddressEntry Sender => new RDOAddressEntry(Appointment.Organizer, SenderEmailAddress);

        public RDORecurrencePattern GetRecurrencePattern() => new RDORecurrencePattern(Session, Appointment);
    }

    public interface IRDORecurrencePattern
    {
        DateTime StartTime { get; }
        DateTime PatternEndDate { get; }
        int Duration { get; }
        rdoRecurrenceEndKind PatternEndKind { get; }
        RDOExceptions Exceptions { get; }
    }

    public class RDORecurrencePattern : IRDORecurrencePattern
    {
        private readonly RDOSession m_session;
        private readonly Outlook.RecurrencePattern m_pattern;

        internal RDORecurrencePattern(RDOSession a_session, Outlook.AppointmentItem a_item)
        {
            m_session = a_session;
            m_pattern = a_item.GetRecurrencePattern();
        }

        public rdoRecurrenceType RecurrenceType => (rdoRecurrenceType)m_pattern.RecurrenceType;
        public int Interval => m_pattern.Interval;
#if REDEMPTION64
        public rdoDaysOfWeek DayOfWeekMask => (rdoDaysOfWeek)m_pattern.DayOfWeekMask;
#else
        // the 32-bit library declares the mask as a plain number
        public int DayOfWeekMask => (int)m_pattern.DayOfWeekMask;
#endif
        public int DayOfMonth => m_pattern.DayOfMonth;
        public int MonthOfYear => m_pattern.MonthOfYear;
        public int Instance => m_pattern.Instance;
        public DateTime PatternStartDate => m_pattern.PatternStartDate;
        public DateTime PatternEndDate => m_pattern.PatternEndDate;
        public int Occurrences => m_pattern.Occurrences;
        public DateTime StartTime => m_pattern.StartTime;
        public DateTime EndTime => m_pattern.EndTime;
        public int Duration => m_pattern.Duration;
        public rdoCalendarType CalendarType => rdoCalendarType.ctGregorian;
        public rdoDaysOfWeek FirstDayOfWeek => (rdoDaysOfWeek)(1 << (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
        public string Description => $"{m_pattern.RecurrenceType} every {m_pattern.Interval}";

        public rdoRecurrenceEndKind PatternEndKind =>
            m_pattern.NoEndDate ? rdoRecurrenceEndKind.rekEndNever : m_pattern.Occurrences > 0 ? rdoRecurrenceEndKind.rekEndAfterOccurrences : rdoRecurrenceEndKind.rekEndByDate;

        public RDOExceptions Exceptions => new RDOExceptions(m_session, m_pattern.Exceptions);
    }

    public class RDOExceptions : IEnumerable
    {
        private readonly List<RDOException> m_list;

        internal RDOExceptions(RDOSession a_session, Outlook.Exceptions a_exceptions)
        {
            m_list = a_exceptions.Cast<Outlook.Exception>().Select(x => new RDOException(a_session, x)).ToList();
        }

        public int Count => m_list.Count;

        public RDOException Item(object Index) => m_list[Convert.ToInt32(Index) - 1];

        public IEnumerator GetEnumerator() => m_list.GetEnumerator();
    }

    public interface IRDOException
    {
        DateTime OriginalDate { get; }
        bool Deleted { get; }
        DateTime StartDateTime { get; }
        DateTime EndDateTime { get; }
        object Item { get; }
    }

    /// <summary>A changed or deleted occurrence; a deleted one has no item and no times (4501-01-01).</summary>
    public class RDOException : IRDOException
    {
        private static readonly DateTime None = new DateTime(4501, 1, 1);
        private readonly RDOSession m_session;
        private readonly Outlook.Exception m_exception;

        internal RDOException(RDOSession a_session, Outlook.Exception a_exception)
        {
            m_session = a_session;
            m_exception = a_exception;
        }

        public DateTime OriginalDate => m_exception.OriginalDate;
        public bool Deleted => m_exception.Deleted;
        public object Item => m_exception.AppointmentItem == null ? null : new RDOAppointmentItem(m_session, m_exception.AppointmentItem);
        public DateTime StartDateTime => m_exception.AppointmentItem?.Start ?? None;
        public DateTime EndDateTime => m_exception.AppointmentItem?.End ?? None;
        public string ModifiedSubject => m_exception.AppointmentItem?.Subject;
        public string ModifiedLocation => m_exception.AppointmentItem?.Location;
        public bool OverrideSubject => m_exception.AppointmentItem != null && m_exception.AppointmentItem.Subject != Master()?.Subject;
        public bool OverrideLocation => m_exception.AppointmentItem != null && m_exception.AppointmentItem.Location != Master()?.Location;

        private Outlook.AppointmentItem Master() => m_session.Profile?.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderCalendar).Items
            .Cast<Outlook.AppointmentItem>().FirstOrDefault(x => x.IsRecurring && x.GetRecurrencePattern().Exceptions.Cast<Outlook.Exception>().Contains(m_exception));
    }

    /// <summary>A time zone; UTC has the id "tzone://Microsoft/Utc".</summary>
    public class RDOTimeZone
    {
        internal RDOTimeZone(TimeZoneInfo a_info)
        {
            Info = a_info;
        }

        internal TimeZoneInfo Info { get; }
        public string ID => Info.BaseUtcOffset == TimeSpan.Zero && !Info.SupportsDaylightSavingTime ? "tzone://Microsoft/Utc" : Info.Id;
        public string Name => Info.DisplayName;

        public DateTime LocalTimeToUTC(DateTime Value) => TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(Value, DateTimeKind.Unspecified), Info);

        public DateTime UTCToLocalTime(DateTime Value) => TimeZoneInfo.ConvertTimeFromUtc(Value, Info);
    }

    public class RDORecipients : IEnumerable
    {
        private readonly Outlook.Recipients m_recipients;

        internal RDORecipients(Outlook.Recipients a_recipients)
        {
            m_recipients = a_recipients;
        }

        public int Count => m_recipients.Count;

        public RDORecipient this[object Index] => new RDORecipient(m_recipients, m_recipients[Index]);

        public IEnumerator GetEnumerator() => m_recipients.Cast<Outlook.Recipient>().Select(x => new RDORecipient(m_recipients, x)).GetEnumerator();
    }

    public interface IRDORecipient
    {
        bool ExpandDL(object ShowDialogs = null, object ParentWndHandle = null);
    }

    public class RDORecipient : IRDORecipient
    {
        private readonly Outlook.Recipients m_owner;
        private readonly Outlook.Recipient m_recipient;

        internal RDORecipient(Outlook.Recipients a_owner, Outlook.Recipient a_recipient)
        {
            m_owner = a_owner;
            m_recipient = a_recipient;
        }

        public string Name => m_recipient.Name;
        public string SMTPAddress => m_recipient.Address;
        public string EntryID => m_recipient.EntryID;
        public int Type => m_recipient.Type;
        public int MeetingResponseStatus => (int)m_recipient.MeetingResponseStatus;

        /// <summary>A MAPI property of the recipient by tag (its type and tracking status are its own).</summary>
        public object this[object PropTag]
        {
            get
            {
                switch ((MAPITags)Convert.ToInt32(PropTag))
                {
                    case MAPITags.PR_RECIPIENT_DISPLAY_NAME: return m_recipient.Name;
                    case MAPITags.PR_RECIPIENT_TRACKSTATUS: return MeetingResponseStatus;
                    default: return ((object[])m_recipient.PropertyAccessor.GetProperties(new object[] { "http://schemas.microsoft.com/mapi/proptag/0x" + Convert.ToInt32(PropTag).ToString("X8") }))[0] is System.Exception ? null : m_recipient.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x" + Convert.ToInt32(PropTag).ToString("X8"));
                }
            }
        }

        /// <summary>A distribution list is replaced by its members, appended at the end with the list's type.</summary>
        public bool ExpandDL(object ShowDialogs = null, object ParentWndHandle = null)
        {
            var members = m_recipient.AddressEntry?.Members;
            if (members == null || members.Count == 0)
                return false;
            m_recipient.Delete();
            foreach (Outlook.AddressEntry member in members)
            {
                var added = m_owner.Add(member.Name);
                added.Address = member.Address;
                added.Type = m_recipient.Type;
                added.MeetingResponseStatus = m_recipient.MeetingResponseStatus;
            }
            return true;
        }
    }

    public class RDOUserProperties : IEnumerable
    {
        private readonly Outlook.UserProperties m_properties;

        internal RDOUserProperties(Outlook.UserProperties a_properties)
        {
            m_properties = a_properties;
        }

        public int Count => m_properties.Count;

        public RDOUserProperty Find(string Name) => m_properties.Find(Name) is Outlook.UserProperty p ? new RDOUserProperty(p) : null;

        public IEnumerator GetEnumerator() => m_properties.Cast<Outlook.UserProperty>().Select(x => new RDOUserProperty(x)).GetEnumerator();
    }

    public interface IRDOUserProperty
    {
        string Name { get; }
        rdoUserPropertyType Type { get; }
        object Value { get; }
    }

    public class RDOUserProperty : IRDOUserProperty
    {
        private readonly Outlook.UserProperty m_property;

        internal RDOUserProperty(Outlook.UserProperty a_property)
        {
            m_property = a_property;
        }

        public string Name => m_property.Name;
        public rdoUserPropertyType Type => (rdoUserPropertyType)m_property.Type;
        public object Value => m_property.Value;
    }

    /// <summary>MAPI property tags of the stand-in's items.</summary>
    internal static class Tags
    {
        private const string AppointmentSet = "00062002-0000-0000-C000-000000000046";

        public static object Value(Outlook.StandInItem a_item, int a_tag)
        {
            int id = (a_tag >> 16) & 0xFFFF;
            switch (id)
            {
                case 0x001A: return a_item.MessageClass;
                case 0x0037: return a_item.Subject;
                case 0x1000: return a_item.Body;
                case 0x0FFF:
                case 0x0FF6:
                case 0x6670: return (byte[])a_item.PropertyAccessor.StringToBinary(a_item.EntryID ?? string.Empty);
                case 0x0FFB:
                case 0x0FFA: return (byte[])a_item.PropertyAccessor.StringToBinary(((Outlook.MAPIFolder)a_item.Parent)?.StoreID ?? string.Empty);
                case 0x0036: return (int)((a_item as Outlook.AppointmentItem)?.Sensitivity ?? 0);
                case 0x0E1B: return a_item.Attachments.Count > 0;
                case 0x0042:
                case 0x3FF8: return (a_item as Outlook.AppointmentItem)?.Organizer ?? (a_item as Outlook.MailItem)?.SenderName;
                case 0x0065: return (a_item as Outlook.MailItem)?.SenderEmailAddress ?? (a_item is Outlook.AppointmentItem ? a_item.Session.CurrentUser.Address : null);
                case 0x3008:
                case 0x6820: return a_item.LastModificationTime.ToUniversalTime();
            }
            if (id >= 0x8000)
            {
                string name = RDOSession.NameOf(a_tag);
                if (name != null && a_item is Outlook.AppointmentItem appointment && name.StartsWith(AppointmentSet, StringComparison.OrdinalIgnoreCase))
                {
                    switch (Convert.ToInt32(name.Substring(AppointmentSet.Length + 1)))
                    {
                        case 0x820D: return appointment.StartUTC;
                        case 0x820E: return appointment.EndUTC;
                        case 0x8223: return appointment.IsRecurring;
                        case 0x8208: return appointment.Location;
                        case 0x8205: return (int)appointment.BusyStatus;
                        case 0x8213: return appointment.Duration;
                        case 0x8215: return appointment.AllDayEvent;
                    }
                }
                return name == null ? null : a_item.PropertyAccessor.GetProperties(new object[] { Schema(name, a_tag) }) is object[] values && !(values[0] is System.Exception) ? values[0] : null;
            }
            var known = (object[])a_item.PropertyAccessor.GetProperties(new object[] { Schema(a_tag) });
            return known[0] is System.Exception ? null : known[0];
        }

        public static void Set(Outlook.StandInItem a_item, int a_tag, object a_value)
        {
            switch ((a_tag >> 16) & 0xFFFF)
            {
                case 0x001A: a_item.MessageClass = (string)a_value; return;
                case 0x0037: a_item.Subject = (string)a_value; return;
                case 0x1000: a_item.Body = (string)a_value; return;
            }
            string name = RDOSession.NameOf(a_tag);
            a_item.PropertyAccessor.SetProperty(name != null && ((a_tag >> 16) & 0xFFFF) >= 0x8000 ? Schema(name, a_tag) : Schema(a_tag), a_value);
        }

        // string properties come as PT_STRING8 (001E) and PT_UNICODE (001F); both name the same value
        private static string Schema(int a_tag) => "http://schemas.microsoft.com/mapi/proptag/0x" + ((a_tag & 0xFFFF) == 0x001F ? a_tag ^ 0x1 : a_tag).ToString("X8");

        private static string Schema(string a_name, int a_tag)
        {
            string[] parts = a_name.Split('/');
            return int.TryParse(parts[1], out int id)
                ? $"http://schemas.microsoft.com/mapi/id/{{{parts[0]}}}/{id:X4}{a_tag & 0xFFFF:X4}"
                : $"http://schemas.microsoft.com/mapi/string/{{{parts[0]}}}/{parts[1]}";
        }
    }
}
