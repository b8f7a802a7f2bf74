// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook; Outlook is a host, not served): the
// items. Each item keeps its properties as data; Save puts a new item into its folder (the one it was added to, else
// the default folder of its kind) with an entry id and raises the folder's ItemAdd, a later Save raises ItemChange,
// Delete removes it (ItemRemove). Display opens an inspector, Send raises Application.ItemSend and moves the item to
// Sent Items. The item events are plain .NET events raised by these calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public delegate void ItemEvents_10_OpenEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_SendEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_CloseEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_WriteEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_PropertyChangeEventHandler(string Name);
    public delegate void ItemEvents_10_CustomPropertyChangeEventHandler(string Name);
    public delegate void ItemEvents_10_BeforeCheckNamesEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_AttachmentAddEventHandler(Attachment Attachment);
    public delegate void ItemEvents_10_BeforeDeleteEventHandler(object Item, ref bool Cancel);

    public interface ItemEvents_10_Event
    {
        event ItemEvents_10_OpenEventHandler Open;
        event ItemEvents_10_SendEventHandler Send;
        event ItemEvents_10_CloseEventHandler Close;
        event ItemEvents_10_WriteEventHandler Write;
        event ItemEvents_10_PropertyChangeEventHandler PropertyChange;
        event ItemEvents_10_CustomPropertyChangeEventHandler CustomPropertyChange;
        event ItemEvents_10_BeforeCheckNamesEventHandler BeforeCheckNames;
        event ItemEvents_10_AttachmentAddEventHandler AttachmentAdd;
        event ItemEvents_10_BeforeDeleteEventHandler BeforeDelete;
    }

    /// <summary>What all Outlook items share; the properties live in a bag by name.</summary>
    public abstract class StandInItem : ItemEvents_10_Event
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
        private ItemEvents_10_OpenEventHandler m_open;
        private ItemEvents_10_SendEventHandler m_send;
        private ItemEvents_10_CloseEventHandler m_close;
        private ItemEvents_10_WriteEventHandler m_write;
        private Inspector m_inspector;

        protected StandInItem(string a_messageClass)
        {
            MessageClass = a_messageClass;
            UserProperties = new UserProperties(this);
            PropertyAccessor = new PropertyAccessor(this);
            Attachments = new Attachments(this);
            Recipients = new Recipients(this);
            Saved = true;
        }

        internal static StandInItem Create(OlItemType a_type, string a_messageClass, MAPIFolder a_folder)
        {
            StandInItem item;
            switch (a_type)
            {
                case OlItemType.olAppointmentItem: item = new AppointmentItem(); break;
                case OlItemType.olContactItem: item = new ContactItem(); break;
                case OlItemType.olTaskItem: item = new TaskItem(); break;
                case OlItemType.olJournalItem: item = new JournalItem(); break;
                case OlItemType.olPostItem: item = new PostItem(); break;
                default: item = new MailItem(); break;
            }
            if (a_messageClass != null)
                item.MessageClass = a_messageClass;
            item.Parent = a_folder;
            return item;
        }

        internal abstract OlDefaultFolders DefaultFolder { get; }
        internal Items TargetItems { get; set; }
        /// <summary>The items (or hidden items) of the folder that holds the saved item.</summary>
        internal Items OwnerItems { get; private set; }

        event ItemEvents_10_OpenEventHandler ItemEvents_10_Event.Open { add { m_open += value; } remove { m_open -= value; } }
        event ItemEvents_10_SendEventHandler ItemEvents_10_Event.Send { add { m_send += value; } remove { m_send -= value; } }
        event ItemEvents_10_CloseEventHandler ItemEvents_10_Event.Close { add { m_close += value; } remove { m_close -= value; } }
        event ItemEvents_10_WriteEventHandler ItemEvents_10_Event.Write { add { m_write += value; } remove { m_write -= value; } }
        public event ItemEvents_10_PropertyChangeEventHandler PropertyChange;
        public event ItemEvents_10_CustomPropertyChangeEventHandler CustomPropertyChange;
        public event ItemEvents_10_BeforeCheckNamesEventHandler BeforeCheckNames;
        public event ItemEvents_10_AttachmentAddEventHandler AttachmentAdd;
        public event ItemEvents_10_BeforeDeleteEventHandler BeforeDelete;

        public _Application Application => new Application();
        public NameSpace Session => Application.Session;
        public object Parent { get; internal set; }
        public string EntryID { get; private set; }
        public bool Saved { get; private set; }
        public DateTime LastModificationTime { get; private set; }
        public DateTime CreationTime { get; private set; }
        public UserProperties UserProperties { get; }
        public PropertyAccessor PropertyAccessor { get; }
        public Attachments Attachments { get; }
        public Recipients Recipients { get; }
        public string MessageClass { get => Get<string>(); set => Set(value); }
        public string Subject { get => Get<string>(); set => Set(value); }
        public string Body { get => Get<string>(); set => Set(value); }
        public string Categories { get => Get<string>(); set => Set(value); }

        protected T Get<T>([CallerMemberName] string a_name = null)
        {
            return m_values.TryGetValue(a_name, out object value) ? (T)value : default(T);
        }

        protected void Set(object a_value, [CallerMemberName] string a_name = null)
        {
            m_values[a_name] = a_value;
            Saved = false;
            PropertyChange?.Invoke(a_name);
        }

        internal void CustomPropertyChanged(string a_name)
        {
            Saved = false;
            CustomPropertyChange?.Invoke(a_name);
        }

        internal void AttachmentAdded(Attachment a_attachment)
        {
            Saved = false;
            AttachmentAdd?.Invoke(a_attachment);
        }

        public virtual void Save()
        {
            bool cancel = false;
            m_write?.Invoke(ref cancel);
            if (cancel)
                return;
            LastModificationTime = DateTime.Now;
            Saved = true;
            if (EntryID == null)
            {
                var items = TargetItems ?? (Parent as MAPIFolder)?.Items ?? Session.GetDefaultFolder(DefaultFolder).Items;
                Parent = items.Parent;
                EntryID = NameSpace.NewEntryID();
                CreationTime = LastModificationTime;
                Session.Register(this);
                OwnerItems = items;
                items.Added(this);
            }
            else
                OwnerItems.Changed(this);
        }

        /// <summary>
        /// Only olSave saves here. olPromptForSave asks nothing and acts like olDiscard, whereas
        /// Outlook asks the user whether to save the changes.
        /// </summary>
        public void Close(OlInspectorClose SaveMode)
        {
            bool cancel = false;
            m_close?.Invoke(ref cancel);
            if (cancel)
                return;
            if (SaveMode == OlInspectorClose.olSave)
                Save();
            m_inspector?.Closed();
        }

        /// <summary>
        /// Modal is ignored, so the call returns at once. In Outlook, passing true shows the
        /// inspector modally and the call waits until it is closed.
        /// </summary>
        public void Display(object Modal = null)
        {
            bool cancel = false;
            m_open?.Invoke(ref cancel);
            if (!cancel)
                Application.Inspectors.Add(this);
        }

        /// <summary>
        /// The item is dropped from its folder and from the session outright. Outlook's Delete
        /// moves an item to Deleted Items, unless it already lies there.
        /// </summary>
        public virtual void Delete()
        {
            bool cancel = false;
            BeforeDelete?.Invoke(this, ref cancel);
            if (cancel)
                return;
            m_inspector?.Closed();
            Session.Unregister(this);
            OwnerItems?.Removed(this);
            OwnerItems = null;
        }

        public Inspector GetInspector => m_inspector ?? (m_inspector = new Inspector(this));

        public object Move(MAPIFolder DestFldr)
        {
            // As in Outlook, the source folder's ItemRemove comes when the item already lies in the destination.
            var source = OwnerItems;
            Parent = DestFldr;
            if (EntryID != null && source != DestFldr.Items)
            {
                OwnerItems = DestFldr.Items;
                DestFldr.Items.Added(this);
                source?.Removed(this);
            }
            return this;
        }

        /// <summary>
        /// Nothing is transmitted, and the item goes straight into Sent Items. Outlook first places
        /// it in the Outbox and files a copy in Sent Items after transport, if the user's options
        /// keep one.
        /// </summary>
        internal void SendItem()
        {
            bool cancel = false;
            m_send?.Invoke(ref cancel);
            if (cancel || Outlook.Application.RaiseItemSend(this))
                return;
            m_inspector?.Closed();
            if (EntryID == null)
            {
                TargetItems = Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail).Items;
                Save();
            }
            else
                Move(Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail));
        }

        /// <summary>
        /// This only raises BeforeCheckNames and resolves no recipient against an address book,
        /// which Outlook does on Send.
        /// </summary>
        internal bool CheckNames()
        {
            bool cancel = false;
            BeforeCheckNames?.Invoke(ref cancel);
            return !cancel;
        }
    }

    public interface _MailItem
    {
        string EntryID { get; }
        string MessageClass { get; set; }
        string Subject { get; set; }
        string Body { get; set; }
        string HTMLBody { get; set; }
        string To { get; set; }
        string SenderName { get; }
        string SenderEmailAddress { get; }
        object Parent { get; }
        Attachments Attachments { get; }
        Actions Actions { get; }
        void Save();
        void Close(OlInspectorClose SaveMode);
        void Display(object Modal = null);
    }

    public class MailItem : StandInItem, _MailItem
    {
        public MailItem() : base("IPM.Note")
        {
            // Plain text is a fixed starting format here. In Outlook, a new message takes its
            // format from the user's mail settings.
            Actions = new Actions();
            FormDescription = new FormDescription(this);
            BodyFormat = OlBodyFormat.olFormatPlain;
            Importance = OlImportance.olImportanceNormal;
        }

        internal override OlDefaultFolders DefaultFolder => OlDefaultFolders.olFolderDrafts;

        public Actions Actions { get; }
        public FormDescription FormDescription { get; }
        public string To { get => Get<string>(); set => Set(value); }
        public string CC { get => Get<string>(); set => Set(value); }
        /// <summary>COM dispatch names are case-insensitive: a late-bound "Cc" reaches CC.</summary>
        public string Cc { get => CC; set => CC = value; }
        public string BCC { get => Get<string>(); set => Set(value); }
        public string HTMLBody { get => Get<string>(); set => Set(value); }
        // Late-bound callers set these with plain numbers, which COM converts to the enum; so does the setter.
        public object BodyFormat { get => Get<OlBodyFormat>(); set => Set((OlBodyFormat)Convert.ToInt32(value)); }
        public object Importance { get => Get<OlImportance>(); set => Set((OlImportance)Convert.ToInt32(value)); }
        public string SenderName { get => Get<string>(); set => Set(value); }
        public string SenderEmailAddress { get => Get<string>(); set => Set(value); }
        public string SenderEmailType { get => Get<string>(); set => Set(value); }
        public AddressEntry Sender { get => Get<AddressEntry>(); set => Set(value); }
        public DateTime ReceivedTime { get => Get<DateTime>(); set => Set(value); }
        public bool Sent { get; private set; }
        public bool UnRead { get => Get<bool>(); set => Set(value); }

        public void Send()
        {
            if (CheckNames())
            {
                Sent = true;
                SendItem();
            }
        }
    }

    public interface _MeetingItem
    {
        string SenderName { get; }
        string SenderEmailAddress { get; }
    }

    public class MeetingItem : StandInItem, _MeetingItem
    {
        public MeetingItem() : base("IPM.Schedule.Meeting.Request")
        {
        }

        internal override OlDefaultFolders DefaultFolder => OlDefaultFolders.olFolderInbox;

        public string SenderName { get => Get<string>(); set => Set(value); }
        public string SenderEmailAddress { get => Get<string>(); set => Set(value); }
        public string SenderEmailType { get => Get<string>(); set => Set(value); }
        /// <summary>The appointment the request is about; set by whoever delivers the request.</summary>
        public AppointmentItem AssociatedAppointment { get; set; }

        public AppointmentItem GetAssociatedAppointment(bool AddToCalendar)
        {
            if (AddToCalendar && AssociatedAppointment != null && AssociatedAppointment.EntryID == null)
                AssociatedAppointment.Save();
            return AssociatedAppointment;
        }
    }

    public interface _TaskItem
    {
        string Subject { get; set; }
        string Body { get; set; }
        void Display(object Modal = null);
    }

    public class TaskItem : StandInItem, _TaskItem
    {
        public TaskItem() : base("IPM.Task")
        {
        }

        internal override OlDefaultFolders DefaultFolder => OlDefaultFolders.olFolderTasks;
    }

    public class TaskRequestItem : StandInItem
    {
        public TaskRequestItem() : base("IPM.TaskRequest")
        {
        }

        internal override OlDefaultFolders DefaultFolder => OlDefaultFolders.olFolderInbox;

        /// <summary>The task the request is about; set by whoever delivers the request.</summary>
        public TaskItem AssociatedTask { get; set; }

        public TaskItem GetAssociatedTask(bool AddToTaskList)
        {
            if (AddToTaskList && AssociatedTask != null && AssociatedTask.EntryID == null)
                AssociatedTask.Save();
            return AssociatedTask;
        }
    }

    public class PostItem : StandInItem
    {
        public PostItem() : base("IPM.Post")
        {
        }

        internal override OlDefaultFolders DefaultFolder => OlDefaultFolders.olFolderInbox;
    }

    public class JournalItem : StandInItem
    {
        public JournalItem() : base("IPM.Activity")
        {
        }

        internal override OlDefaultFolders DefaultFolder => OlDefaultFolders.olFolderJournal;
    }

    public class ContactItem : StandInItem
    {
        public ContactItem() : base("IPM.Contact")
        {
        }

        internal override OlDefaultFolders DefaultFolder => OlDefaultFolders.olFolderContacts;

        public string FullName { get => Get<string>(); set => Set(value); }
        public string FirstName { get => Get<string>(); set => Set(value); }
        public string LastName { get => Get<string>(); set => Set(value); }
        public string Title { get => Get<string>(); set => Set(value); }
        public string CompanyName { get => Get<string>(); set => Set(value); }
        public string Department { get => Get<string>(); set => Set(value); }
        public string JobTitle { get => Get<string>(); set => Set(value); }
        public string Account { get => Get<string>(); set => Set(value); }
        public string CustomerID { get => Get<string>(); set => Set(value); }
        public DateTime Birthday { get => Get<DateTime?>() ?? new DateTime(4501, 1, 1); set => Set(value); }
        public string WebPage { get => Get<string>(); set => Set(value); }
        public string User1 { get => Get<string>(); set => Set(value); }
        public string User2 { get => Get<string>(); set => Set(value); }
        public string User3 { get => Get<string>(); set => Set(value); }
        public string User4 { get => Get<string>(); set => Set(value); }
        public string Email1Address { get => Get<string>(); set => Set(value); }
        public string Email1AddressType { get => Get<string>(); set => Set(value); }
        public string Email1EntryID { get => Get<string>(); set => Set(value); }
        public string Email2Address { get => Get<string>(); set => Set(value); }
        public string Email2AddressType { get => Get<string>(); set => Set(value); }
        public string Email2EntryID { get => Get<string>(); set => Set(value); }
        public string Email3Address { get => Get<string>(); set => Set(value); }
        public string Email3AddressType { get => Get<string>(); set => Set(value); }
        public string Email3EntryID { get => Get<string>(); set => Set(value); }
        public string BusinessAddressStreet { get => Get<string>(); set => Set(value); }
        public string BusinessAddressCity { get => Get<string>(); set => Set(value); }
        public string BusinessAddressPostalCode { get => Get<string>(); set => Set(value); }
        public string BusinessAddressState { get => Get<string>(); set => Set(value); }
        public string BusinessAddressCountry { get => Get<string>(); set => Set(value); }
        public string HomeAddressStreet { get => Get<string>(); set => Set(value); }
        public string HomeAddressCity { get => Get<string>(); set => Set(value); }
        public string HomeAddressPostalCode { get => Get<string>(); set => Set(value); }
        public string HomeAddressState { get => Get<string>(); set => Set(value); }
        public string HomeAddressCountry { get => Get<string>(); set => Set(value); }
        public string BusinessTelephoneNumber { get => Get<string>(); set => Set(value); }
        public string Business2TelephoneNumber { get => Get<string>(); set => Set(value); }
        public string CompanyMainTelephoneNumber { get => Get<string>(); set => Set(value); }
        public string HomeTelephoneNumber { get => Get<string>(); set => Set(value); }
        public string Home2TelephoneNumber { get => Get<string>(); set => Set(value); }
        public string MobileTelephoneNumber { get => Get<string>(); set => Set(value); }
        public string CarTelephoneNumber { get => Get<string>(); set => Set(value); }
        public string CallbackTelephoneNumber { get => Get<string>(); set => Set(value); }
        public string AssistantTelephoneNumber { get => Get<string>(); set => Set(value); }
        public string OtherTelephoneNumber { get => Get<string>(); set => Set(value); }
        public string PrimaryTelephoneNumber { get => Get<string>(); set => Set(value); }
        public string RadioTelephoneNumber { get => Get<string>(); set => Set(value); }
        public string TTYTDDTelephoneNumber { get => Get<string>(); set => Set(value); }
        public string ISDNNumber { get => Get<string>(); set => Set(value); }
        public string PagerNumber { get => Get<string>(); set => Set(value); }
        public string TelexNumber { get => Get<string>(); set => Set(value); }
        public string BusinessFaxNumber { get => Get<string>(); set => Set(value); }
        public string HomeFaxNumber { get => Get<string>(); set => Set(value); }
        public string OtherFaxNumber { get => Get<string>(); set => Set(value); }
    }

    public enum OlBusyStatus { olFree = 0, olTentative = 1, olBusy = 2, olOutOfOffice = 3 }

    public enum OlSensitivity { olNormal = 0, olPersonal = 1, olPrivate = 2, olConfidential = 3 }

    /// <summary>A time zone of an appointment, from the system's time zones.</summary>
    public class TimeZone
    {
        internal TimeZone(TimeZoneInfo a_info)
        {
            Info = a_info;
        }

        internal TimeZoneInfo Info { get; }
        public string ID => Info.Id;
        public string Name => Info.DisplayName;
        public int Bias => -(int)Info.BaseUtcOffset.TotalMinutes;
    }

    public interface _AppointmentItem
    {
        string Subject { get; set; }
        string Body { get; set; }
        string Organizer { get; }
        Recipients Recipients { get; }
        void Display(object Modal = null);
    }

    /// <summary>
    /// An appointment. Start/End are local time, StartUTC/EndUTC the same instants in UTC. GetRecurrencePattern
    /// makes it recurring; an occurrence got from the pattern becomes an exception when saved or deleted.
    /// </summary>
    public class AppointmentItem : StandInItem, _AppointmentItem
    {
        private RecurrencePattern m_pattern;

        public AppointmentItem() : base("IPM.Appointment")
        {
            Start = DateTime.Today.AddHours(DateTime.Now.Hour + 1);
            End = Start.AddMinutes(30);
            BusyStatus = OlBusyStatus.olBusy;
            StartTimeZone = EndTimeZone = new TimeZone(TimeZoneInfo.Local);
        }

        internal override OlDefaultFolders DefaultFolder => OlDefaultFolders.olFolderCalendar;

        /// <summary>The series this occurrence or exception belongs to.</summary>
        internal AppointmentItem Master { get; set; }
        internal DateTime OriginalDate { get; set; }

        public DateTime Start { get => Get<DateTime>(); set => Set(value); }
        public DateTime End { get => Get<DateTime>(); set => Set(value); }
        public DateTime StartUTC { get => Start.ToUniversalTime(); set => Start = value.ToLocalTime(); }
        public DateTime EndUTC { get => End.ToUniversalTime(); set => End = value.ToLocalTime(); }
        public DateTime StartInStartTimeZone { get => TimeZoneInfo.ConvertTime(Start, TimeZoneInfo.Local, StartTimeZone.Info); }
        public TimeZone StartTimeZone { get => Get<TimeZone>(); set => Set(value); }
        public TimeZone EndTimeZone { get => Get<TimeZone>(); set => Set(value); }
        public int Duration { get => (int)(End - Start).TotalMinutes; set => End = Start.AddMinutes(value); }
        public bool AllDayEvent { get => Get<bool>(); set => Set(value); }
        public string Location { get => Get<string>(); set => Set(value); }
        public OlBusyStatus BusyStatus { get => Get<OlBusyStatus>(); set => Set(value); }
        public OlSensitivity Sensitivity { get => Get<OlSensitivity>(); set => Set(value); }
        public OlMeetingStatus MeetingStatus { get => Get<OlMeetingStatus>(); set => Set(value); }
        public OlResponseStatus ResponseStatus { get => Get<OlResponseStatus>(); set => Set(value); }
        public string Organizer { get => Get<string>() ?? Session.CurrentUser.Name; set => Set(value); }
        public string RequiredAttendees { get => Attendees(OlMeetingRecipientType.olRequired); set => Set(value); }
        public string OptionalAttendees { get => Attendees(OlMeetingRecipientType.olOptional); set => Set(value); }
        /// <summary>
        /// When no RTF body was set, this gives the plain Body's bytes in Encoding.Default rather
        /// than RTF markup, which Outlook returns.
        /// </summary>
        public object RTFBody { get => Get<byte[]>() ?? System.Text.Encoding.Default.GetBytes(Body ?? string.Empty); set => Set(value); }
        public bool ReminderSet { get => Get<bool>(); set => Set(value); }
        public bool IsRecurring => m_pattern != null;

        public OlRecurrenceState RecurrenceState =>
            Master != null ? (Master.m_pattern.Exceptions.List.Any(x => x.AppointmentItem == this) ? OlRecurrenceState.olApptIsExceptionAppointment : OlRecurrenceState.olApptOccurrence)
            : m_pattern != null ? OlRecurrenceState.olApptMaster : OlRecurrenceState.olApptNotRecurring;

        public RecurrencePattern GetRecurrencePattern()
        {
            return m_pattern ?? (m_pattern = new RecurrencePattern(this));
        }

        public void ClearRecurrencePattern()
        {
            m_pattern = null;
        }

        public override void Save()
        {
            if (Master == null)
            {
                base.Save();
                return;
            }
            Master.m_pattern.SetException(this, false);
            Master.Save();
        }

        public override void Delete()
        {
            if (Master == null)
                base.Delete();
            else
                Master.m_pattern.SetException(this, true);
        }

        private string Attendees(OlMeetingRecipientType a_type)
        {
            var names = Recipients.List.Where(x => x.Type == (int)a_type).Select(x => x.Name).ToList();
            return names.Count > 0 ? string.Join("; ", names) : Get<string>(a_type == OlMeetingRecipientType.olRequired ? nameof(RequiredAttendees) : nameof(OptionalAttendees));
        }
    }

    /// <summary>The recurrence of an appointment, with the exceptions made by saving or deleting occurrences.</summary>
    public class RecurrencePattern
    {
        private readonly AppointmentItem m_master;

        internal RecurrencePattern(AppointmentItem a_master)
        {
            m_master = a_master;
            // DayOfWeekMask stays 0 here. Outlook's default weekly pattern recurs on the weekday
            // of the appointment's start.
            RecurrenceType = OlRecurrenceType.olRecursWeekly;
            Interval = 1;
            PatternStartDate = a_master.Start.Date;
            NoEndDate = true;
            PatternEndDate = new DateTime(4501, 1, 1);
            Exceptions = new Exceptions();
        }

        public OlRecurrenceType RecurrenceType { get; set; }
        public int Interval { get; set; }
        public OlDaysOfWeek DayOfWeekMask { get; set; }
        public int DayOfMonth { get; set; }
        public int MonthOfYear { get; set; }
        public int Instance { get; set; }
        public DateTime PatternStartDate { get; set; }
        public DateTime PatternEndDate { get; set; }
        public bool NoEndDate { get; set; }
        public int Occurrences { get; set; }
        public DateTime StartTime { get => m_master.Start; set => m_master.Start = m_master.Start.Date + value.TimeOfDay; }
        public DateTime EndTime => m_master.End;
        public int Duration => m_master.Duration;
        public Exceptions Exceptions { get; }

        /// <summary>The occurrence on the given day (date, start time and time zones of the series).</summary>
        public AppointmentItem GetOccurrence(DateTime StartDate)
        {
            var known = Exceptions.List.FirstOrDefault(x => x.OriginalDate.Date == StartDate.Date);
            if (known != null && !known.Deleted)
                return known.AppointmentItem;
            var occurrence = new AppointmentItem { Master = m_master, OriginalDate = StartDate.Date + m_master.Start.TimeOfDay };
            occurrence.Subject = m_master.Subject;
            occurrence.Location = m_master.Location;
            occurrence.AllDayEvent = m_master.AllDayEvent;
            occurrence.StartTimeZone = m_master.StartTimeZone;
            occurrence.EndTimeZone = m_master.EndTimeZone;
            occurrence.Start = occurrence.OriginalDate;
            occurrence.End = occurrence.Start.AddMinutes(m_master.Duration);
            occurrence.Parent = m_master.Parent;
            return occurrence;
        }

        internal void SetException(AppointmentItem a_occurrence, bool a_deleted)
        {
            Exceptions.List.RemoveAll(x => x.OriginalDate == a_occurrence.OriginalDate);
            Exceptions.List.Add(new Exception(a_occurrence.OriginalDate, a_deleted, a_deleted ? null : a_occurrence));
        }
    }

    public class Exceptions : StandInCollection<Exception>
    {
    }

    /// <summary>One changed or deleted occurrence of a series.</summary>
    public class Exception
    {
        internal Exception(DateTime a_originalDate, bool a_deleted, AppointmentItem a_item)
        {
            OriginalDate = a_originalDate;
            Deleted = a_deleted;
            AppointmentItem = a_item;
        }

        public DateTime OriginalDate { get; }
        public bool Deleted { get; }
        public AppointmentItem AppointmentItem { get; }
    }
}
