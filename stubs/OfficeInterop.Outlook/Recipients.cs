// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook; Outlook is a host, not served):
// recipients, the address book and the parts of an item (user properties, MAPI properties, attachments, actions,
// form description). The address book is data: address lists with their entries, which a test fills; a recipient
// resolves against them, then against the contacts folder, and an SMTP address resolves to itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public class Recipients : StandInCollection<Recipient>
    {
        private readonly StandInItem m_item;

        internal Recipients(StandInItem a_item)
        {
            m_item = a_item;
        }

        public Recipient Add(string Name)
        {
            var recipient = new Recipient(m_item?.Session ?? new Application().Session, Name) { Owner = this };
            List.Add(recipient);
            return recipient;
        }

        public void Remove(int Index)
        {
            List.RemoveAt(Index - 1);
        }

        public bool ResolveAll()
        {
            if (m_item != null && !m_item.CheckNames())
                return false;
            return List.Aggregate(true, (all, x) => x.Resolve() && all);
        }
    }

    public class Recipient
    {
        internal Recipient(NameSpace a_session, string a_name)
        {
            Session = a_session;
            Name = a_name;
            Type = (int)OlMailRecipientType.olTo;
            EntryID = NameSpace.NewEntryID();
            PropertyAccessor = new PropertyAccessor(this);
        }

        internal Recipients Owner { get; set; }
        public NameSpace Session { get; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string EntryID { get; }
        public int Type { get; set; }
        public bool Resolved { get; internal set; }
        public AddressEntry AddressEntry { get; set; }
        public OlResponseStatus MeetingResponseStatus { get; set; }
        public PropertyAccessor PropertyAccessor { get; }

        public bool Resolve()
        {
            if (Resolved)
                return true;
            // The first address entry whose name or address matches wins, taking address lists in
            // list order with ResolutionOrder unused; Outlook leaves a name that matches several
            // entries unresolved.
            var entry = Session.AllAddressEntries().FirstOrDefault(x => Same(x.Name) || Same(x.Address));
            if (entry == null)
            {
                var contact = Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts).Items.List.OfType<ContactItem>()
                    .FirstOrDefault(x => Same(x.FullName) || Same(x.Email1Address));
                if (contact != null)
                    entry = new AddressEntry { Name = contact.FullName, Address = contact.Email1Address, Type = "SMTP", AddressEntryUserType = OlAddressEntryUserType.olOutlookContactAddressEntry, Contact = contact };
                else if (Name != null && Name.Contains("@"))
                    entry = new AddressEntry { Name = Name, Address = Name, Type = "SMTP", AddressEntryUserType = OlAddressEntryUserType.olSmtpAddressEntry };
            }
            if (entry == null)
                return false;
            AddressEntry = entry;
            Address = entry.Address;
            Name = entry.Name;
            Resolved = true;
            return true;
        }

        public void Delete()
        {
            Owner?.List.Remove(this);
        }

        private bool Same(string a_value) => a_value != null && string.Equals(a_value, Name, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>An address book entry; an Exchange user or distribution list is its subclass.</summary>
    public class AddressEntry
    {
        public AddressEntry()
        {
            ID = NameSpace.NewEntryID();
            Type = "SMTP";
            Members = new AddressEntries();
            PropertyAccessor = new PropertyAccessor(this);
        }

        public string ID { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        /// <summary>"SMTP" or "EX".</summary>
        public string Type { get; set; }
        public OlAddressEntryUserType AddressEntryUserType { get; set; }
        public OlDisplayType DisplayType { get; set; }
        /// <summary>The members of a distribution list.</summary>
        public AddressEntries Members { get; }
        /// <summary>The contact an Outlook address book entry stands for.</summary>
        public ContactItem Contact { get; set; }
        public PropertyAccessor PropertyAccessor { get; }
        public NameSpace Session => new Application().Session;

        public ContactItem GetContact() => Contact;

        public ExchangeUser GetExchangeUser() => this as ExchangeUser;

        public ExchangeDistributionList GetExchangeDistributionList() => this as ExchangeDistributionList;
    }

    public class ExchangeUser : AddressEntry
    {
        public ExchangeUser()
        {
            Type = "EX";
            AddressEntryUserType = OlAddressEntryUserType.olExchangeUserAddressEntry;
        }

        public string PrimarySmtpAddress { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CompanyName { get; set; }
        public string Department { get; set; }
        public string JobTitle { get; set; }
        public string StreetAddress { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string StateOrProvince { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
    }

    public class ExchangeDistributionList : AddressEntry
    {
        public ExchangeDistributionList()
        {
            Type = "EX";
            AddressEntryUserType = OlAddressEntryUserType.olExchangeDistributionListAddressEntry;
            DisplayType = OlDisplayType.olDistList;
        }

        public AddressEntries GetExchangeDistributionListMembers() => Members;
    }

    public class AddressEntries : StandInCollection<AddressEntry>
    {
        public AddressEntry Add(AddressEntry a_entry)
        {
            List.Add(a_entry);
            return a_entry;
        }
    }

    /// <summary>An address list of the address book: the global list or an Outlook contacts folder.</summary>
    public class AddressList
    {
        public AddressList()
        {
            ID = NameSpace.NewEntryID();
            AddressEntries = new AddressEntries();
            ResolutionOrder = 1;
        }

        public string ID { get; set; }
        public string Name { get; set; }
        public OlAddressListType AddressListType { get; set; }
        public int ResolutionOrder { get; set; }
        public AddressEntries AddressEntries { get; }
        /// <summary>The contacts folder an Outlook address list shows.</summary>
        public MAPIFolder ContactsFolder { get; set; }

        public MAPIFolder GetContactsFolder() => ContactsFolder;
    }

    public class AddressLists : StandInCollection<AddressList>
    {
        public AddressList Add(AddressList a_list)
        {
            List.Add(a_list);
            return a_list;
        }
    }

    public class SelectNamesDialog
    {
        internal SelectNamesDialog(NameSpace a_session)
        {
            Recipients = new Recipients(null);
        }

        public Recipients Recipients { get; }
        public OlRecipientSelectors NumberOfRecipientSelectors { get; set; }
        public string ToLabel { get; set; }
        public string Caption { get; set; }

        /// <summary>No one picks names here: the dialog closes at once with the recipients it was given.</summary>
        public bool Display() => Recipients.Count > 0;
    }

    public class Category
    {
        public string Name { get; set; }
        public OlCategoryColor Color { get; set; }
        public string CategoryID { get; } = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
    }

    /// <summary>The master category list of the profile.</summary>
    public class Categories : StandInCollection<Category>
    {
        public Category Add(string Name, object Color = null, object ShortcutKey = null)
        {
            var category = new Category { Name = Name, Color = Color == null || Color == System.Type.Missing ? OlCategoryColor.olCategoryColorNone : (OlCategoryColor)Convert.ToInt32(Color) };
            List.Add(category);
            return category;
        }

        public void Remove(object Index)
        {
            List.RemoveAll(x => Index is string name ? x.Name == name : x == this[Index]);
        }
    }

    /// <summary>Outlook answers an IDispatch property-get for Find as the method (late-bound callers use it).</summary>
    public class UserPropertiesLookup
    {
        [IndexerName("Find")]
        public UserProperty this[string Name] => ((UserProperties)this).Find(Name);
    }

    public class UserProperties : UserPropertiesLookup, IEnumerable
    {
        private readonly List<UserProperty> m_list = new List<UserProperty>();
        private readonly StandInItem m_item;

        internal UserProperties(StandInItem a_item)
        {
            m_item = a_item;
        }

        public int Count => m_list.Count;

        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
        {
            var property = Find(Name) ?? new UserProperty(this, Name, Type);
            if (!m_list.Contains(property))
                m_list.Add(property);
            return property;
        }

        /// <summary>
        /// Custom is ignored, so only properties made through Add are found; in Outlook, Custom set
        /// to false looks among the item's built-in properties instead.
        /// </summary>
        public UserProperty Find(string Name, object Custom = null) => m_list.FirstOrDefault(x => x.Name == Name);

        public IEnumerator GetEnumerator() => m_list.GetEnumerator();

        internal void Remove(UserProperty a_property) => m_list.Remove(a_property);

        internal void Changed(string a_name) => m_item.CustomPropertyChanged(a_name);
    }

    public class UserProperty
    {
        private readonly UserProperties m_owner;
        private object m_value;

        internal UserProperty(UserProperties a_owner, string a_name, OlUserPropertyType a_type)
        {
            m_owner = a_owner;
            Name = a_name;
            Type = a_type;
        }

        public string Name { get; }
        public OlUserPropertyType Type { get; }

        public object Value
        {
            get { return m_value ?? (Type == OlUserPropertyType.olYesNo ? (object)false : Type == OlUserPropertyType.olText ? string.Empty : null); }
            set { m_value = value; m_owner.Changed(Name); }
        }

        public void Delete() => m_owner.Remove(this);
    }

    /// <summary>
    /// MAPI properties of an item or address entry by schema name ("http://schemas.microsoft.com/mapi/..."). The
    /// appointment's start, end and recurring flag are also reachable under their MAPI names, as in Outlook.
    /// </summary>
    public class PropertyAccessor
    {
        private const string AppointmentSet = "http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/";
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly object m_owner;

        internal PropertyAccessor(object a_owner)
        {
            m_owner = a_owner;
        }

        internal object Find(string a_name)
        {
            if (m_owner is AppointmentItem appointment && a_name.StartsWith(AppointmentSet, StringComparison.OrdinalIgnoreCase))
            {
                switch (a_name.Substring(AppointmentSet.Length).ToUpperInvariant())
                {
                    case "820D0040": return appointment.StartUTC;
                    case "820E0040": return appointment.EndUTC;
                    case "8223000B": return appointment.IsRecurring;
                }
            }
            return m_values.TryGetValue(a_name, out object value) ? value : null;
        }

        public object GetProperty(string SchemaName)
        {
            return Find(SchemaName) ?? throw new COMException($"The property \"{SchemaName}\" is unknown or cannot be found.", unchecked((int)0x8004010F));
        }

        public void SetProperty(string SchemaName, object Value)
        {
            m_values[SchemaName] = Value;
        }

        public object GetProperties(object SchemaNames)
        {
            return ((IEnumerable)SchemaNames).Cast<object>().Select(x => Find(x.ToString()) ?? (object)new COMException("not found", unchecked((int)0x8004010F))).ToArray();
        }

        public void DeleteProperty(string SchemaName)
        {
            m_values.Remove(SchemaName);
        }

        public string BinaryToString(object Value)
        {
            return BitConverter.ToString((byte[])Value).Replace("-", string.Empty);
        }

        public object StringToBinary(string Value)
        {
            return Enumerable.Range(0, Value.Length / 2).Select(i => Convert.ToByte(Value.Substring(i * 2, 2), 16)).ToArray();
        }
    }

    public class Attachments : StandInCollection<Attachment>
    {
        private readonly StandInItem m_item;

        internal Attachments(StandInItem a_item)
        {
            m_item = a_item;
        }

        /// <summary>Attaches a copy of the file.</summary>
        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            string path = (string)Source;
            var attachment = new Attachment(this, Path.GetFileName(path), DisplayName as string ?? Path.GetFileName(path), File.ReadAllBytes(path),
                Type == null || Type == System.Type.Missing ? OlAttachmentType.olByValue : (OlAttachmentType)Convert.ToInt32(Type));
            List.Add(attachment);
            m_item.AttachmentAdded(attachment);
            return attachment;
        }

        public void Remove(int Index) => List.RemoveAt(Index - 1);
    }

    public class Attachment
    {
        private readonly Attachments m_owner;
        private readonly byte[] m_content;

        internal Attachment(Attachments a_owner, string a_fileName, string a_displayName, byte[] a_content, OlAttachmentType a_type)
        {
            m_owner = a_owner;
            FileName = a_fileName;
            DisplayName = a_displayName;
            m_content = a_content;
            Type = a_type;
        }

        public string FileName { get; }
        public string DisplayName { get; set; }
        public OlAttachmentType Type { get; }
        public int Size => m_content.Length;

        public void SaveAsFile(string Path) => File.WriteAllBytes(Path, m_content);

        public void Delete() => m_owner.List.Remove(this);
    }

    /// <summary>A reply/forward action of an item's form.</summary>
    public class Action
    {
        public string Name { get; set; }
        public string Prefix { get; set; }
        public OlActionCopyLike CopyLike { get; set; }
        public bool Enabled { get; set; } = true;
        public string MessageClass { get; set; }
    }

    public class Actions : StandInCollection<Action>
    {
        public Action Add(Action a_action)
        {
            List.Add(a_action);
            return a_action;
        }
    }

    /// <summary>
    /// The form an item uses. PublishForm puts it into the personal forms registry: a hidden form description
    /// message in the "Common Views" folder of the default store (message class
    /// IPM.Microsoft.FolderDesign.FormsDescription, the form's message class in property 0x6800001E), replacing
    /// one of the same message class.
    /// </summary>
    public class FormDescription
    {
        public const string RegistryFolderName = "Common Views";
        public const string DescriptionClassTag = "http://schemas.microsoft.com/mapi/proptag/0x6800001E";
        private readonly MailItem m_item;

        internal FormDescription(MailItem a_item)
        {
            m_item = a_item;
        }

        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Category { get; set; }
        public string CategorySub { get; set; }
        public string MessageClass { get; set; }

        /// <summary>
        /// Registry is ignored. Each call publishes to Folder when one is given and otherwise to
        /// the personal registry folder, whereas Outlook publishes to the default, personal, folder
        /// or organization registry that Registry picks.
        /// </summary>
        public void PublishForm(OlFormRegistry Registry, object Folder = null)
        {
            var session = m_item.Session;
            var root = session.DefaultStore.GetRootFolder();
            var registry = Folder as MAPIFolder ?? root.Folders[RegistryFolderName] ?? root.Folders.Add(RegistryFolderName);
            foreach (var old in registry.HiddenItems.List.Cast<StandInItem>().Where(x => Equals(x.PropertyAccessor.Find(DescriptionClassTag), MessageClass)).ToList())
                old.Delete();
            var description = new MailItem { MessageClass = "IPM.Microsoft.FolderDesign.FormsDescription", Subject = DisplayName ?? Name };
            description.PropertyAccessor.SetProperty(DescriptionClassTag, MessageClass);
            description.TargetItems = registry.HiddenItems;
            description.Save();
        }
    }
}
