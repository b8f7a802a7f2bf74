using CALBEREL.Atlas.Telephony;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.UserService.Reminder
{

    [DataContract]
    public class USMReminderEntry
    {
        #region Constructor

        /// <summary>
        /// DataContractSerializer does not run this constructor, so a received entry does not get
        /// PresenceType set to None here.
        /// </summary>
        public USMReminderEntry(System.Guid a_id)
        {
            this.Id           = a_id;
            this.PresenceType = USMDataType.None;
        }

        #endregion

        #region Properties and Fields

        /// <summary>
        /// The private setter is still filled on deserialization because DataMember works on
        /// non-public setters. Outside the class, Id can only be set through the constructor.
        /// </summary>
        [DataMember] public Guid     Id               { get; private set; }
        [DataMember] public DateTime Created          { get;         set; }
        [DataMember] public DateTime? DueDate         { get;         set; } // Entry is due since this date and time is lapsed, if date is null it is not listed at all
        [DataMember] public Boolean  IsNotifyWhenPresent { get;      set; } // Entry only raises the due event when user is present
        [DataMember] public Boolean  Notified         { get;         set; } // Entry already notified today
        [DataMember] public Boolean  IsRecognized     { get;         set; } // Entry is recognized after attributes or data were changed


        /// <summary>
        /// This has no DataMember, so it is never sent. A received entry holds the enum's default
        /// value, not the server's value.
        /// </summary>
        public USMDataType PresenceType
        {
            get;set;
        }                                                        // specifies which presence interpretees this entry, only used on server

        [DataMember] public String   Subject          { get;         set; }
        [DataMember] public String   Description      { get;         set; }
        [DataMember] public DateTime? Completed       { get;         set; }
        [DataMember] public DateTime? Deleted         { get;         set; }
        

        
        [DataMember] public String ContactVdirRefId    { get; set; }
        [DataMember] public ATGuid? ContactUserRefGuid { get; set; }
        [DataMember] public ATUri[] ContactSubscription { get; set; }
        [DataMember] public String ContactDisplayName { get; set; }
        [DataMember] public String ContactCompany     { get; set; }
        [DataMember] public String ContactDepartment    { get; set; }
        [DataMember] public String ContactCno         { get; set; }
        [DataMember] public ATTCallSerial CallSerial  { get; set; }       // id of the corresponding telephone call
        [DataMember] public ATTCallNumber PartnerCallNumber { get; set; } // number of the partner to call
                
        #endregion

        #region Public methods

        /// <summary>
        /// Copy the user relevant data from the given entry
        /// </summary>
        public void CopyData(USMReminderEntry a_from)
        {
            // A null source leaves this entry untouched rather than clearing it.
            if (a_from == null)
                return;

            // Every field except Id is copied, so the target keeps its own identity.
            this.Completed            = a_from.Completed;
            this.ContactCno           = a_from.ContactCno;
            this.ContactCompany       = a_from.ContactCompany;
            this.ContactDepartment    = a_from.ContactDepartment;
            this.ContactDisplayName  = a_from.ContactDisplayName;
            this.ContactVdirRefId     = a_from.ContactVdirRefId;
            this.ContactUserRefGuid   = a_from.ContactUserRefGuid;
            // The array reference is shared, not cloned, so changing its elements afterwards
            // affects both entries.
            this.ContactSubscription  = a_from.ContactSubscription;
            this.Created              = a_from.Created;
            this.Deleted              = a_from.Deleted;
            this.Description          = a_from.Description;
            this.DueDate              = a_from.DueDate;
            this.IsNotifyWhenPresent  = a_from.IsNotifyWhenPresent;
            this.IsRecognized         = a_from.IsRecognized;
            this.PresenceType         = a_from.PresenceType;
            this.Subject              = a_from.Subject;
            this.CallSerial           = a_from.CallSerial;
            this.PartnerCallNumber    = a_from.PartnerCallNumber;
            this.Notified             = a_from.Notified;
        }




        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            var t_subscriptionStr = this.ContactSubscription == null ? "null" : string.Join("|", this.ContactSubscription.Select(e => e.ToString()));
            var t_dueDate         = this.DueDate.HasValue ? $"{this.DueDate.Value}" : "null";
            var t_completed       = this.Completed.HasValue ? $"{this.Completed.Value}" : "null";
            
            return $"USMReminderEntry:\n(Id={this.Id}\nContactDisplayName={this.ContactDisplayName}\nContactVdirRefId={this.ContactVdirRefId}\nContactUserRefGuid={this.ContactUserRefGuid}\nPresenceType={this.PresenceType}\nCompleted={t_completed}\nDueDate={t_dueDate}\nIsNotifyWhenPresent={this.IsNotifyWhenPresent}\nIsRecognized={this.IsRecognized}\nNotified={this.Notified}\nContactSubscription={t_subscriptionStr})";
        }

        /// <summary>
        /// Set the entry back the uncompleted state
        /// </summary>
        public void Uncomplete()
        {
            // DueDate and Created are kept, so the entry becomes due again at its old time.
            Completed = null;
            IsRecognized = false;
            // Notified is reset so that the due event can be raised again for this entry.
            Notified = false;
        }
       
        #endregion                
    }

    /// <summary>
    /// This is the complete reminder set of a user together with the server timestamp it belongs
    /// to.
    /// </summary>
    [DataContract]
    public class USMReminderFullSyncData
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="USMReminderFullSyncData"/> class.
        /// </summary>
        public USMReminderFullSyncData()
        {
            // The dictionary is keyed by reminder Id, so adding the same Id again replaces the
            // earlier entry instead of duplicating it.
            ReminderCollection = new System.Collections.Concurrent.ConcurrentDictionary<Guid, USMReminderEntry>();
            Timestamp          = String.Empty;
            IsSynchronized     = false;
        }

        #endregion  

        #region Public

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // Clear keeps the same dictionary instance, so holders of a reference see it become
            // empty.
            ReminderCollection.Clear();
            Timestamp          = String.Empty;
            IsSynchronized     = false;
        }

        #endregion

        #region  Properties and Fields

        [DataMember] public Boolean IsSynchronized { get; set; } // describes if all data are synchronized
        [DataMember] public String  Timestamp  { get; set; }     // the server's timestamp of the synchronized data

        [DataMember]
        public System.Collections.Concurrent.ConcurrentDictionary<Guid, USMReminderEntry> ReminderCollection { get; set; } // the server collection of informations for the user
        
        #endregion // Properties and fields
        #region Public methods

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // The null check covers a deserialized message in which the collection was not sent.
            var t_recordCount = (this.ReminderCollection == null) ? 0 : this.ReminderCollection.Count;
            return $"USMReminderFullSyncData:\n(Timestamp={Timestamp}\nIsSynchronized={IsSynchronized}\nCount={t_recordCount})";
        }
        #endregion
    }


    /// <summary>
    /// This lists every reminder id with its last change time. The receiver can compare it with its
    /// own entries and request only those that differ.
    /// </summary>
    [DataContract]
    public class USMReminderIdsListSyncData
    {
        #region Constructor
        
        /// <summary>
        /// Initializes a new instance of the <see cref="USMReminderIdsListSyncData"/> class.
        /// </summary>
        public USMReminderIdsListSyncData()
        {
            //format of tuple item2: Items format: "yyyyMMddHHmmss" time when the item was last updated, will be ommited in protocol
            Reminders = new System.Collections.Generic.List<System.ValueTuple<Guid, string>>(); 
            // The cache has no DataMember and the constructor is skipped on deserialization, so a
            // received instance has this property null.
            ReminderEntriesCache = new System.Collections.Concurrent.ConcurrentDictionary<Guid, USMReminderEntry>();
            CurrentTimestamp   = string.Empty;
            PreviousTimestamp  = string.Empty;
            // For a received instance this holds the sender's value, because the constructor does
            // not run on deserialization.
            UtcSaved = System.DateTime.UtcNow;
        }

        #endregion

        #region Properties & Fields

        [DataMember]
        public string CurrentTimestamp { get; set; } // the current timestamp of all data

        [DataMember]
        public string PreviousTimestamp { get; set; } // the previous timestamp
        
        [DataMember]
        public System.Collections.Generic.List<System.ValueTuple<Guid, string>> Reminders { get; set; } // list of reminder ids with their last changed time

        //cached reminder entries, not transferred
        public System.Collections.Concurrent.ConcurrentDictionary<Guid, USMReminderEntry> ReminderEntriesCache { get; set; }

        [DataMember]
        public System.DateTime UtcSaved { get; set; } // time when this data are collected from server

        /// <summary>
        /// This is not set by the constructor, so it keeps its default until the sender fills it
        /// in.
        /// </summary>
        [DataMember]
        public ATGuid UserGuid { get; set; } // the guid of the relevant user

        #endregion // Properties and Fields

        #region Public methods

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // Only the ids are logged; the change times in Item2 are left out.
            var t_reminders = string.Join(",", this.Reminders.Select(a_r => a_r.Item1).ToList());
            return $"USMReminderIdsListSyncData:\n(CurrentTimestamp={this.CurrentTimestamp ?? "null"}\nPreviousTimestamp={this.PreviousTimestamp ?? "null"}\nUtcSaved={this.UtcSaved.ToString("dd.MM.yyyy HH:mm:ss")}\nReminderIds={t_reminders})";
        }
        #endregion       
    }


    /// <summary>
    /// This is a delta: new or changed entries are in Reminders, and deleted ones appear only by id
    /// in RemindersRemoved.
    /// </summary>
    [DataContract]
    public class USMReminderListSyncData
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="USMReminderListSyncData"/> class.
        /// </summary>
        public USMReminderListSyncData()
        {
            Reminders           = new System.Collections.Generic.List<USMReminderEntry>();
            // A removed reminder is sent only as its Guid, not as a full entry with Deleted set.
            RemindersRemoved     = new System.Collections.Generic.List<System.Guid>();
            CurrentTimestamp   = string.Empty;
            PreviousTimestamp  = string.Empty;
            UtcSaved = System.DateTime.UtcNow;
            // UserGuid has no DataMember, so this value stays local. A received instance does not
            // carry the sender's user.
            UserGuid = ATGuid.Empty;
        }

        #endregion

        #region Properties & Fields

        /// <summary>
        /// This is not serialized, so it is set only on the side that builds the message.
        /// </summary>
        public ATGuid UserGuid { get; set; } // the relevant user

        [DataMember]
        public string CurrentTimestamp { get; set; } // the current timestamp of all data

        [DataMember]
        public string PreviousTimestamp { get; set; } // the previous timestamp

        [DataMember]
        public System.Collections.Generic.List<USMReminderEntry> Reminders { get; set; } // the list of changed or new reminders

        [DataMember]
        public System.Collections.Generic.List<Guid> RemindersRemoved { get; set; } // the removed reminders

        [DataMember]
        public System.DateTime UtcSaved { get; set; } // time when this data are collected from server

        #endregion // Properties and Fields

        #region Public methods

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            var t_dataStr = $"USMReminderListSyncData:\n(UserGuid={this.UserGuid}\nCurrentTimestamp={this.CurrentTimestamp ?? "null"}\nPreviousTimestamp={this.PreviousTimestamp ?? "null"}\nUtcSaved={this.UtcSaved.ToString("dd.MM.yyyy HH:mm:ss")}\nReminders(Count)={this.Reminders.Count}\nRemindersRemoved(Count)={this.RemindersRemoved.Count})";

            return t_dataStr;
        }
        #endregion       
    }


    /// <summary>
    /// This carries a single reminder change. PreviousTimestamp and CurrentTimestamp give the
    /// server state the change applies to and the state it produces.
    /// </summary>
    [DataContract]
    public class USMReminderSyncData
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="USMReminderSyncData"/> class.
        /// </summary>
        public USMReminderSyncData()
        {
            // This makes a fresh message start without an entry, leaving ReminderId at Guid.Empty
            // until a reminder is assigned.
            this.Reminder           = null;
            CurrentTimestamp   = string.Empty;
            PreviousTimestamp  = string.Empty;
        }

        #endregion



        #region Properties & Fields

        [DataMember]
        public System.Guid ReminderId { get; set; } // the id of the relevant reminder

        [DataMember]
        public string CurrentTimestamp { get; set; } // the current timestamp of all data

        [DataMember]
        public string PreviousTimestamp { get; set; } // the previous timestamp

        USMReminderEntry m_entry;

        [DataMember]
        public USMReminderEntry Reminder
        {
            get { return m_entry; }
            set
            {
                m_entry = value;
                // A null value leaves ReminderId unchanged, so the id of an earlier entry stays in
                // place after Reminder is cleared.
                if (m_entry != null) {
                  // ReminderId follows the entry's Id whenever an entry is assigned. After
                  // deserialization the sent ReminderId wins, because DataContractSerializer
                  // applies members alphabetically by default and ReminderId comes after Reminder.
                  this.ReminderId = m_entry.Id;
                }
        }
        }


        #endregion // Properties and Fields

        #region Public methods

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {

            // Reminder is formatted through USMReminderEntry.ToString, and a null entry shows as
            // empty text.
            var t_dataStr = $"USMReminderSyncData:\n(CurrentTimestamp={this.CurrentTimestamp}\nPreviousTimestamp={this.PreviousTimestamp}\nReminder={this.Reminder})";

            return t_dataStr;
        }
        #endregion
    }
}
