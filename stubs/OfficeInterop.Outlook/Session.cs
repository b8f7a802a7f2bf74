// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook; Outlook is a host, not served): the
// MAPI session of the running Outlook. It holds one store (the mailbox) with its folders as data; default folders
// are made on first use. Items and folders get entry ids when saved, and GetItemFromID/GetFolderFromID find them
// again. MAPIOBJECT hands this session to MAPI-level callers (the Redemption stand-in reads it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public class NameSpace
    {
        private readonly Dictionary<string, StandInItem> m_items = new Dictionary<string, StandInItem>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, MAPIFolder> m_folders = new Dictionary<string, MAPIFolder>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<OlDefaultFolders, MAPIFolder> m_defaultFolders = new Dictionary<OlDefaultFolders, MAPIFolder>();

        internal NameSpace()
        {
            Stores = new Stores();
            Stores.List.Add(new Store(this, "Mailbox"));
            AddressLists = new AddressLists();
            Categories = new Categories();
            CurrentUser = new Recipient(this, "User") { Address = "user@example.invalid", Resolved = true };
            CurrentUser.AddressEntry = new AddressEntry { Name = CurrentUser.Name, Address = CurrentUser.Address };
        }

        public NameSpace Session => this;
        public _Application Application => new Application();
        /// <summary>The profile the session logged on to; null before Logon.</summary>
        public string CurrentProfileName { get; private set; }
        /// <summary>The signed-in user; set it to the mailbox owner a test needs.</summary>
        public Recipient CurrentUser { get; set; }
        public AddressLists AddressLists { get; }
        public Categories Categories { get; }
        public Stores Stores { get; }
        public Store DefaultStore => Stores.List[0];
        public object MAPIOBJECT => this;

        /// <summary>
        /// Password, ShowDialog and NewSession are ignored, and the profile name is only recorded,
        /// not opened or checked as Outlook does.
        /// </summary>
        public void Logon(object Profile = null, object Password = null, object ShowDialog = null, object NewSession = null)
        {
            CurrentProfileName = Profile as string ?? "Outlook";
        }

        public void Logoff()
        {
            CurrentProfileName = null;
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            if (!m_defaultFolders.TryGetValue(FolderType, out MAPIFolder folder))
            {
                // The folder is named after the enumeration member with olFolder cut off
                // (olFolderCalendar gives Calendar), while Outlook's default folders already exist
                // and carry the store's own display names.
                folder = DefaultStore.GetRootFolder().Folders.Add(FolderType.ToString().Substring("olFolder".Length), DefaultItemType(FolderType));
                m_defaultFolders[FolderType] = folder;
            }
            return folder;
        }

        /// <summary>Late-bound callers pass the folder kind as a number, as IDispatch accepts it.</summary>
        public MAPIFolder GetDefaultFolder(int FolderType) => GetDefaultFolder((OlDefaultFolders)FolderType);

        public AddressList GetGlobalAddressList()
        {
            return AddressLists.List.FirstOrDefault(x => x.AddressListType == OlAddressListType.olExchangeGlobalAddressList);
        }

        /// <summary>
        /// EntryIDStore is ignored, and ids are looked up across every item saved in this session,
        /// whichever store holds it.
        /// </summary>
        public object GetItemFromID(string EntryIDItem, object EntryIDStore = null)
        {
            if (EntryIDItem != null && m_items.TryGetValue(EntryIDItem, out StandInItem item))
                return item;
            throw new COMException("The item could not be found.", unchecked((int)0x8004010F));
        }

        public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore = null)
        {
            if (EntryIDFolder != null && m_folders.TryGetValue(EntryIDFolder, out MAPIFolder folder))
                return folder;
            throw new COMException("The folder could not be found.", unchecked((int)0x8004010F));
        }

        public Recipient CreateRecipient(string RecipientName)
        {
            return new Recipient(this, RecipientName);
        }

        public Recipient GetRecipientFromID(string EntryID)
        {
            var entry = AllAddressEntries().FirstOrDefault(x => x.ID == EntryID);
            if (entry == null)
                throw new COMException("The address entry could not be found.", unchecked((int)0x8004010F));
            return new Recipient(this, entry.Name) { AddressEntry = entry, Address = entry.Address, Resolved = true };
        }

        public SelectNamesDialog GetSelectNamesDialog()
        {
            return new SelectNamesDialog(this);
        }

        internal IEnumerable<AddressEntry> AllAddressEntries()
        {
            return AddressLists.List.SelectMany(x => x.AddressEntries.List);
        }

        internal void Register(StandInItem a_item)
        {
            m_items[a_item.EntryID] = a_item;
        }

        internal void Unregister(StandInItem a_item)
        {
            if (a_item.EntryID != null)
                m_items.Remove(a_item.EntryID);
        }

        internal void Register(MAPIFolder a_folder)
        {
            m_folders[a_folder.EntryID] = a_folder;
        }

        internal static string NewEntryID()
        {
            return "00000000" + Guid.NewGuid().ToString("N").ToUpperInvariant();
        }

        private static OlItemType DefaultItemType(OlDefaultFolders a_folder)
        {
            switch (a_folder)
            {
                case OlDefaultFolders.olFolderCalendar: return OlItemType.olAppointmentItem;
                case OlDefaultFolders.olFolderContacts: return OlItemType.olContactItem;
                case OlDefaultFolders.olFolderTasks: return OlItemType.olTaskItem;
                case OlDefaultFolders.olFolderJournal: return OlItemType.olJournalItem;
                case OlDefaultFolders.olPublicFoldersAllPublicFolders: return OlItemType.olPostItem;
                default: return OlItemType.olMailItem;
            }
        }
    }

    public enum OlExchangeStoreType { olPrimaryExchangeMailbox = 0, olNotExchange = 3 }

    /// <summary>A message store of the profile: a file store holding a tree of folders.</summary>
    public class Store
    {
        private readonly MAPIFolder m_root;

        internal Store(NameSpace a_session, string a_name)
        {
            DisplayName = a_name;
            StoreID = NameSpace.NewEntryID();
            m_root = new Folder(a_session, this, null, "Root", OlItemType.olMailItem);
        }

        public string DisplayName { get; }
        public string StoreID { get; }
        /// <summary>
        /// FilePath and the flags below are fixed values: Outlook gives the data file's path for a
        /// data file store and reports the store's real state, while here the path is always empty
        /// and the flags never change.
        /// </summary>
        public string FilePath => string.Empty;
        public bool IsOpen => true;
        public bool IsDataFileStore => true;
        public bool IsCachedExchange => false;
        public bool IsConversationEnabled => false;
        public bool IsInstantSearchEnabled => false;
        public OlExchangeStoreType ExchangeStoreType => OlExchangeStoreType.olNotExchange;

        public MAPIFolder GetRootFolder() => m_root;
    }

    public class Stores : StandInCollection<Store>
    {
    }

    /// <summary>
    /// A folder: its items, its hidden (associated) items, which hold the forms registry and configuration
    /// messages, and its subfolders.
    /// </summary>
    public class MAPIFolder : System.Dynamic.DynamicObject
    {
        internal MAPIFolder(NameSpace a_session, Store a_store, MAPIFolder a_parent, string a_name, OlItemType a_defaultItemType)
        {
            Session = a_session;
            Store = a_store;
            Parent = a_parent;
            Name = a_name;
            DefaultItemType = a_defaultItemType;
            EntryID = NameSpace.NewEntryID();
            Items = new Items(this);
            HiddenItems = new Items(this);
            Folders = new Folders(this);
            a_session.Register(this);
        }

        public NameSpace Session { get; }
        public Store Store { get; }
        public object Parent { get; }
        public string Name { get; set; }
        public string EntryID { get; }
        public string StoreID => Store.StoreID;
        public OlItemType DefaultItemType { get; }
        public Items Items { get; }
        /// <summary>The folder's associated (hidden) messages: in Outlook reached through GetTable(olHiddenItems) and MAPI.</summary>
        public Items HiddenItems { get; }
        public Folders Folders { get; }

        public string DefaultMessageClass
        {
            get
            {
                switch (DefaultItemType)
                {
                    case OlItemType.olAppointmentItem: return "IPM.Appointment";
                    case OlItemType.olContactItem: return "IPM.Contact";
                    case OlItemType.olTaskItem: return "IPM.Task";
                    case OlItemType.olJournalItem: return "IPM.Activity";
                    case OlItemType.olPostItem: return "IPM.Post";
                    default: return "IPM.Note";
                }
            }
        }

        public Table GetTable(object Filter = null, object TableContents = null)
        {
            var source = TableContents is OlTableContents contents && contents == OlTableContents.olHiddenItems ? HiddenItems : Items;
            return new Table(Filter is string filter && filter.Length > 0 ? source.Restrict(filter) : source);
        }
    }

    public class Folder : MAPIFolder
    {
        internal Folder(NameSpace a_session, Store a_store, MAPIFolder a_parent, string a_name, OlItemType a_defaultItemType)
            : base(a_session, a_store, a_parent, a_name, a_defaultItemType)
        {
        }

        /// <summary>Outlook answers an IDispatch method call for Items as for the property (late-bound callers invoke it).</summary>
        public new Items Items() => base.Items;

        /// <summary>Late-bound callers that read Items as a property (C# dynamic) get the items too.</summary>
        public override bool TryGetMember(System.Dynamic.GetMemberBinder a_binder, out object a_result)
        {
            a_result = base.Items;
            return a_binder.Name == nameof(Items);
        }
    }

    public class Folders : StandInCollection<MAPIFolder>
    {
        private readonly MAPIFolder m_parent;

        internal Folders(MAPIFolder a_parent)
        {
            m_parent = a_parent;
        }

        /// <summary>
        /// A name that no subfolder has gives null here, which PublishForm relies on; Outlook
        /// raises an error instead.
        /// </summary>
        public MAPIFolder this[string Name] => List.FirstOrDefault(x => string.Equals(x.Name, Name, StringComparison.OrdinalIgnoreCase));

        public MAPIFolder Add(string Name, object Type = null)
        {
            // Type is read as an OlItemType value, whereas Outlook takes an OlDefaultFolders
            // value. Without Type, the folder holds mail items here, while Outlook gives it the
            // type of the parent folder.
            var folder = new Folder(m_parent.Session, m_parent.Store, m_parent, Name, Type == null ? OlItemType.olMailItem : (OlItemType)Convert.ToInt32(Type));
            List.Add(folder);
            return folder;
        }
    }

    /// <summary>Rows of a folder table; the stand-in keeps the matching items.</summary>
    public class Table
    {
        private readonly Items m_rows;
        private int m_position;

        internal Table(Items a_rows)
        {
            m_rows = a_rows;
        }

        public bool EndOfTable => m_position >= m_rows.Count;

        /// <summary>
        /// Rows are the matching items themselves, not Row objects with column values as in
        /// Outlook, and Table has no columns. The position starts at 0 and is raised before
        /// indexing, so the first call reads item 1 of the 1-based view.
        /// </summary>
        public object GetNextRow()
        {
            return EndOfTable ? null : m_rows[++m_position];
        }
    }

    public delegate void ItemsEvents_ItemAddEventHandler(object Item);
    public delegate void ItemsEvents_ItemChangeEventHandler(object Item);
    public delegate void ItemsEvents_ItemRemoveEventHandler();

    [Guid("00063041-0000-0000-C000-000000000046")]
    public interface _Items : IEnumerable
    {
        object Add(object Type = null);
    }

    /// <summary>
    /// A folder's items (1-based like all Outlook collections). Restrict and Sort give new views over the items
    /// that match: conditions "[Property] op 'value'" joined by AND/OR, values of date properties read in the
    /// current culture as Outlook does.
    /// </summary>
    public class Items : StandInCollection<object>, _Items
    {
        private readonly MAPIFolder m_folder;
        private int m_findPosition;
        private string m_findFilter;

        internal Items(MAPIFolder a_folder)
        {
            m_folder = a_folder;
        }

        public event ItemsEvents_ItemAddEventHandler ItemAdd;
        public event ItemsEvents_ItemChangeEventHandler ItemChange;
        public event ItemsEvents_ItemRemoveEventHandler ItemRemove;

        public object Parent => m_folder;
        public bool IncludeRecurrences { get; set; }

        public object Add(object Type = null)
        {
            var item = Type is string messageClass
                ? StandInItem.Create(m_folder.DefaultItemType, messageClass, m_folder)
                : StandInItem.Create(Type == null || Type == System.Type.Missing ? m_folder.DefaultItemType : (OlItemType)Convert.ToInt32(Type), null, m_folder);
            item.TargetItems = this;
            return item;
        }

        public Items Restrict(string Filter)
        {
            var view = new Items(m_folder);
            view.List.AddRange(List.Where(x => ItemFilter.Matches((StandInItem)x, Filter)));
            return view;
        }

        public void Sort(string Property)
        {
            Sort(Property, false);
        }

        public void Sort(string Property, object Descending)
        {
            string name = Property.Trim('[', ']', ' ');
            var sorted = List.OrderBy(x => ItemFilter.Value((StandInItem)x, name) as IComparable).ToList();
            if (Descending is bool descending && descending)
                sorted.Reverse();
            List.Clear();
            List.AddRange(sorted);
        }

        public object Find(string Filter)
        {
            m_findFilter = Filter;
            m_findPosition = 0;
            return FindNext();
        }

        public object FindNext()
        {
            while (m_findFilter != null && m_findPosition < List.Count)
            {
                var item = List[m_findPosition++];
                if (ItemFilter.Matches((StandInItem)item, m_findFilter))
                    return item;
            }
            return null;
        }

        internal void Added(StandInItem a_item)
        {
            List.Add(a_item);
            ItemAdd?.Invoke(a_item);
        }

        internal void Changed(StandInItem a_item)
        {
            ItemChange?.Invoke(a_item);
        }

        internal void Removed(StandInItem a_item)
        {
            List.Remove(a_item);
            ItemRemove?.Invoke();
        }
    }

    /// <summary>Outlook's filter language, as far as the callers use it.</summary>
    internal static class ItemFilter
    {
        public static bool Matches(StandInItem a_item, string a_filter)
        {
            string filter = a_filter.StartsWith("@SQL=", StringComparison.OrdinalIgnoreCase) ? a_filter.Substring(5) : a_filter;
            return Split(filter, " OR ").Any(or => Split(or, " AND ").All(and => Condition(a_item, and.Trim())));
        }

        public static object Value(StandInItem a_item, string a_name)
        {
            if (a_name.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                return a_item.PropertyAccessor.Find(a_name);
            var property = a_item.GetType().GetProperty(a_name);
            return property?.GetValue(a_item, null);
        }

        private static IEnumerable<string> Split(string a_text, string a_separator)
        {
            // separators inside quotes belong to a value
            var parts = new List<string>();
            int start = 0;
            bool quoted = false;
            for (int i = 0; i < a_text.Length; i++)
            {
                if (a_text[i] == '\'')
                    quoted = !quoted;
                else if (!quoted && string.Compare(a_text, i, a_separator, 0, a_separator.Length, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    parts.Add(a_text.Substring(start, i - start));
                    start = i + a_separator.Length;
                    i = start - 1;
                }
            }
            parts.Add(a_text.Substring(start));
            return parts;
        }

        private static bool Condition(StandInItem a_item, string a_condition)
        {
            string condition = a_condition.Trim('(', ')', ' ');
            int nameEnd = condition[0] == '[' ? condition.IndexOf(']') + 1 : condition.IndexOf('"', 1) + 1;
            string name = condition.Substring(0, nameEnd).Trim('[', ']', '"');
            string rest = condition.Substring(nameEnd).Trim();
            string op = new[] { "<>", "<=", ">=", "=", "<", ">" }.First(x => rest.StartsWith(x, StringComparison.Ordinal));
            string text = rest.Substring(op.Length).Trim().Trim('\'');
            object value = Value(a_item, name);
            int compare;
            if (value is DateTime date)
                compare = date.CompareTo(DateTime.Parse(text));
            else if (value is bool flag)
                compare = flag.CompareTo(text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase));
            else if (value is int || value is Enum || value is double)
                compare = Convert.ToDouble(value).CompareTo(double.Parse(text, System.Globalization.CultureInfo.InvariantCulture));
            else
                compare = string.Compare(Convert.ToString(value), text, StringComparison.OrdinalIgnoreCase);
            switch (op)
            {
                case "=": return compare == 0;
                case "<>": return compare != 0;
                case "<": return compare < 0;
                case ">": return compare > 0;
                case "<=": return compare <= 0;
                default: return compare >= 0;
            }
        }
    }

    /// <summary>A collection as Outlook hands it out: Count, a 1-based indexer and enumeration.</summary>
    public class StandInCollection<T> : IEnumerable
    {
        internal readonly List<T> List = new List<T>();

        public int Count => List.Count;

        /// <summary>
        /// Only a number works as Index here, and a string that is not a number makes
        /// Convert.ToInt32 throw. Outlook also accepts a value of the item's default property, such
        /// as a subject or folder name, for Index.
        /// </summary>
        [IndexerName("Item")]
        public T this[object Index] => List[Convert.ToInt32(Index) - 1];

        public IEnumerator GetEnumerator() => List.GetEnumerator();
    }
}
