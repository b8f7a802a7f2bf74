// Stand-in for Redemption (RDO over the MAPI profile; a COM library no registry serves). No MAPI runs here: the
// profile is the Outlook stand-in's (Microsoft.Office.Interop.Outlook), so a session that logs on, or whose
// MAPIOBJECT is set to an Outlook session, sees the same store, folders and items. RDO objects are views over those
// items; properties by tag come from the item's typed values (subject, message class, entry id, the appointment's
// named properties) or from its MAPI properties. Members are reached typed and late-bound alike (method and
// property names as the library's); ProgId lets a caller that activates the library's ProgIDs be pointed here. Its
// objects are released as COM objects are (ComRelease.cs).
using System;
using System.Collections;
using System.Collections.Generic;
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
    public enum rdoDefaultFolders
    {
        olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6, olFolderCalendar = 9,
        olFolderContacts = 10, olFolderDrafts = 16, olPublicFoldersAllPublicFolders = 18
    }

    public enum rdoSensitivity { olNormal = 0, olPersonal = 1, olPrivate = 2, olConfidential = 3 }

#if REDEMPTION64
    [ProgId("Redemption64CALBEREL.RDOSessionCALBEREL")]
#else
    [ProgId("RedemptionCALBEREL.RDOSessionCALBEREL")]
#endif
    public class RDOSession
    {
        static RDOSession()
        {
            ComRelease.Enable();
        }

        internal Outlook.NameSpace Profile { get; private set; }

        public bool LoggedOn => Profile != null;

        /// <summary>The MAPI session; an Outlook session's MAPIOBJECT attaches this session to it.</summary>
        public object MAPIOBJECT
        {
            get { return Profile; }
            set { Profile = (Outlook.NameSpace)value; }
        }

        public string ProfileName => Profile?.CurrentProfileName;

        public void Logon(object ProfileName)
        {
            Profile = new Outlook.Application().Session;
            Profile.Logon(ProfileName as string);
        }

        public void Logon(object ProfileName, object Password, object ShowDialog, object NewSession, object ParentWindowHandle, object NoMailbox)
        {
            Logon(ProfileName);
        }

        public void Logoff()
        {
            Profile = null;
        }

        /// <summary>The master category list of the profile.</summary>
        public RDOCategories Categories => new RDOCategories(Session().Categories);

        public RDOAddressEntry CurrentUser => new RDOAddressEntry(Session().CurrentUser.Name, Session().CurrentUser.Address);

        public RDOFolder GetDefaultFolder(object FolderType)
        {
            return new RDOFolder2(this, Session().GetDefaultFolder((Outlook.OlDefaultFolders)Convert.ToInt32(FolderType)));
        }

        public RDOMail GetMessageFromID(string EntryID, object EntryIDStore = null, object Flags = null)
        {
            return RDOMail.Wrap(this, (Outlook.StandInItem)Session().GetItemFromID(EntryID));
        }

        public RDOStore GetStoreFromID(string StoreID, object Flags = null)
        {
            return new RDOStore(this, Session().Stores.Cast<Outlook.Store>().First(x => x.StoreID == StoreID));
        }

        internal Outlook.NameSpace Session()
        {
            return Profile ?? throw new COMException("Not logged on.", unchecked((int)0x80040111));
        }

        // Named properties get ids from 0x8500 on, one per (property set, id), as MAPI hands them out per profile.
        private static readonly Dictionary<string, int> s_names = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        internal static int GetIDsFromNames(string a_guid, object a_id)
        {
            string key = a_guid.Trim('{', '}') + "/" + Convert.ToString(a_id);
            lock (s_names)
            {
                if (!s_names.TryGetValue(key, out int id))
                    s_names[key] = id = 0x8500 + s_names.Count;
                return id << 16;
            }
        }

        internal static string NameOf(int a_tag)
        {
            int id = (a_tag >> 16) & 0xFFFF;
            lock (s_names)
                return s_names.FirstOrDefault(x => x.Value == id).Key;
        }
    }

#if REDEMPTION64
    [ProgId("Redemption64CALBEREL.MAPIUtilsCALBEREL")]
#else
    [ProgId("RedemptionCALBEREL.MAPIUtilsCALBEREL")]
#endif
    public class MAPIUtils
    {
        private readonly RDOSession m_session = new RDOSession();

        /// <summary>The Outlook session to work in; without it the profile of the running Outlook.</summary>
        public object MAPIOBJECT
        {
            get { return m_session.MAPIOBJECT; }
            set { m_session.MAPIOBJECT = value; }
        }

        public string CurrentProfileName => Profile().CurrentProfileName ?? "Outlook";

        public object GetItemFromID(string EntryID)
        {
            return RDOMail.Wrap(m_session, (Outlook.StandInItem)Profile().GetItemFromID(EntryID));
        }

        public object GetItemFromID(string EntryID, object EntryIDStore)
        {
            return GetItemFromID(EntryID);
        }

        public int GetIDsFromNames(object MAPIProp, string GUID, object ID, bool bCreate)
        {
            return RDOSession.GetIDsFromNames(GUID, ID);
        }

        public void Cleanup()
        {
        }

        private Outlook.NameSpace Profile()
        {
            return m_session.Profile ?? new Outlook.Application().Session;
        }
    }

    public class RDOStore
    {
        private readonly RDOSession m_session;

        internal RDOStore(RDOSession a_session, Outlook.Store a_store)
        {
            m_session = a_session;
            Store = a_store;
        }

        internal Outlook.Store Store { get; }
        public string Name => Store.DisplayName;
        public string EntryID => Store.StoreID;
        /// <summary>0: a file store.</summary>
        public int StoreKind => 0;
        public RDOFolder RootFolder => new RDOFolder2(m_session, Store.GetRootFolder());

        public RDOMail GetMessageFromID(string EntryID, object Flags = null) => m_session.GetMessageFromID(EntryID);
    }

    /// <summary>A folder; FolderKind is 0 for a store's root, 1 (generic) for every other folder.</summary>
    public class RDOFolder
    {
        internal RDOFolder(RDOSession a_session, Outlook.MAPIFolder a_folder)
        {
            Session = a_session;
            Folder = a_folder;
        }

        internal RDOSession Session { get; }
        internal Outlook.MAPIFolder Folder { get; }
        public string Name => Folder.Name;
        public string EntryID => Folder.EntryID;
        public string StoreID => Folder.StoreID;
        public int FolderKind => Folder.Parent == null ? 0 : 1;
        public RDOStore Store => new RDOStore(Session, Folder.Store);
        public RDOItems Items => new RDOItems(Session, Folder.Items);
        public RDOItems HiddenItems => new RDOItems(Session, Folder.HiddenItems);
        public RDOFolders Folders => new RDOFolders(Session, Folder.Folders);

        public RDOMail GetMessageFromID(string EntryID, object Flags = null) => Session.GetMessageFromID(EntryID);

        public int GetIDsFromNames(string GUID, object ID) => RDOSession.GetIDsFromNames(GUID, ID);
    }

    public class RDOFolder2 : RDOFolder
    {
        internal RDOFolder2(RDOSession a_session, Outlook.MAPIFolder a_folder) : base(a_session, a_folder)
        {
        }
    }

    public class RDOFolders : IEnumerable
    {
        private readonly RDOSession m_session;
        private readonly Outlook.Folders m_folders;

        internal RDOFolders(RDOSession a_session, Outlook.Folders a_folders)
        {
            m_session = a_session;
            m_folders = a_folders;
        }

        public int Count => m_folders.Count;

        public RDOFolder Item(object Index) => new RDOFolder2(m_session, Index is string name ? m_folders[name] : m_folders[Index]);

        public IEnumerator GetEnumerator() => m_folders.Cast<Outlook.MAPIFolder>().Select(x => new RDOFolder2(m_session, x)).GetEnumerator();
    }

    /// <summary>A folder's items, 1-based; Find/FindNext take Outlook's filter language, DASL property names included.</summary>
    public class RDOItems : IEnumerable
    {
        private readonly RDOSession m_session;
        private readonly Outlook.Items m_items;

        internal RDOItems(RDOSession a_session, Outlook.Items a_items)
        {
            m_session = a_session;
            m_items = a_items;
        }

        public int Count => m_items.Count;
        public MAPITable MAPITable => new MAPITable(m_session, this);
        internal IEnumerable<Outlook.StandInItem> List => m_items.Cast<Outlook.StandInItem>();

        public RDOMail Item(object Index) => RDOMail.Wrap(m_session, (Outlook.StandInItem)m_items[Index]);

        public RDOMail Find(string Filter) => RDOMail.Wrap(m_session, (Outlook.StandInItem)m_items.Find(Filter));

        public RDOMail FindNext() => RDOMail.Wrap(m_session, (Outlook.StandInItem)m_items.FindNext());

        public void Remove(int Index) => ((Outlook.StandInItem)m_items[Index]).Delete();

        public RDOMail Add(object Type = null) => RDOMail.Wrap(m_session, (Outlook.StandInItem)m_items.Add(Type));

        public IEnumerator GetEnumerator() => List.Select(x => RDOMail.Wrap(m_session, x)).GetEnumerator();
    }

    public class RDOCategories
    {
        private readonly Outlook.Categories m_categories;

        internal RDOCategories(Outlook.Categories a_categories)
        {
            m_categories = a_categories;
        }

        public int Count => m_categories.Count;

        public Outlook.Category Item(object Index) => Index is string name ? m_categories.Cast<Outlook.Category>().FirstOrDefault(x => x.Name == name) : m_categories[Index];

        public Outlook.Category Add(string Name, object Color, object ShortcutKey) => m_categories.Add(Name, Color, ShortcutKey);

        public void Remove(object Key) => m_categories.Remove(Key);
    }

    public class RDOAddressEntry
    {
        internal RDOAddressEntry(string a_name, string a_address)
        {
            Name = a_name;
            SMTPAddress = a_address;
        }

        public string Name { get; }
        public string SMTPAddress { get; }
        public string Address => SMTPAddress;
    }
}
