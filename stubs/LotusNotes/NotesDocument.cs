// Stand-in for Lotus Notes documents (host automation objects, not served). The callers reach them late-bound,
// as a COM client would: GetItemValue through InvokeMember with GetProperty (an indexed property) and with
// InvokeMethod, and items as dynamic members (doc.subject). Item names are case-insensitive; every item value is
// an array, a missing item reads as one empty string.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Notes
{
    public abstract class NotesItemHolder : DynamicObject
    {
        internal readonly Dictionary<string, object[]> Items = new Dictionary<string, object[]>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Item values, reached as InvokeMember("GetItemValue", GetProperty, ..., { name }).</summary>
        [IndexerName("GetItemValue")]
        public object[] this[string a_name] => Items.TryGetValue(a_name, out object[] values) ? (object[])values.Clone() : new object[] { string.Empty };

        public override bool TryGetMember(GetMemberBinder a_binder, out object a_result)
        {
            a_result = this[a_binder.Name];
            return true;
        }
    }

    public class NotesDocument : NotesItemHolder
    {
        private static int s_nextId;

        public NotesDocument()
        {
            universalid = (++s_nextId).ToString("X32");
            LastModified = DateTime.Now;
        }

        public string universalid { get; }

        public DateTime LastModified { get; private set; }

        /// <summary>Saves made (the document lives in its database already).</summary>
        public int SaveCount { get; private set; }

        public new object[] GetItemValue(string a_name) => this[a_name];

        /// <summary>An array value becomes the item's values, any other value its single value.</summary>
        public void replaceitemvalue(string a_name, object a_value)
        {
            Items[a_name] = a_value is Array array ? array.Cast<object>().ToArray() : new[] { a_value };
            LastModified = DateTime.Now;
        }

        public bool Save(bool a_force, bool a_createResponse)
        {
            SaveCount++;
            return true;
        }
    }

    /// <summary>A view keeps one entry per date of a document's CalendarDateTime item, sorted by date.</summary>
    public class NotesView
    {
        private readonly NotesDatabase m_database;
        private List<Tuple<DateTime, NotesDocument>> m_entries;
        private int m_position = -1;

        internal NotesView(NotesDatabase a_database)
        {
            m_database = a_database;
        }

        /// <summary>The first entry whose date is the key's date.</summary>
        public NotesDocument GetDocumentByKey(NotesDateTime a_key)
        {
            m_entries = m_database.Documents
                .SelectMany(d => d.Items.TryGetValue("CalendarDateTime", out object[] dates) ? dates.Select(t => Tuple.Create(Convert.ToDateTime(t), d)) : Enumerable.Empty<Tuple<DateTime, NotesDocument>>())
                .OrderBy(e => e.Item1)
                .ToList();
            m_position = m_entries.FindIndex(e => e.Item1.Date == a_key.lslocaltime.Date);
            return m_position < 0 ? null : m_entries[m_position].Item2;
        }

        public NotesDocument GetNextDocument(NotesDocument a_document)
        {
            if (m_entries == null)
                return null;
            if (m_position < 0 || m_entries[m_position].Item2 != a_document)
                m_position = m_entries.FindIndex(e => e.Item2 == a_document);
            if (m_position < 0 || ++m_position >= m_entries.Count)
                return null;
            return m_entries[m_position].Item2;
        }
    }

    public class NotesDatabase
    {
        private readonly Dictionary<string, NotesDocument> m_profiles = new Dictionary<string, NotesDocument>(StringComparer.OrdinalIgnoreCase);

        public NotesDatabase(string a_server, string a_filePath)
        {
            Server = a_server;
            FilePath = a_filePath;
        }

        public string Server { get; }

        public string FilePath { get; }

        public bool IsOpen { get; private set; }

        /// <summary>The database's documents, a view lists the calendar among them.</summary>
        public List<NotesDocument> Documents { get; } = new List<NotesDocument>();

        public bool openmail(object a_options)
        {
            IsOpen = true;
            return true;
        }

        public NotesView GetView(string a_name) => IsOpen && a_name.Equals("calendar", StringComparison.OrdinalIgnoreCase) ? new NotesView(this) : null;

        /// <summary>The profile document of that name, created on first use.</summary>
        public NotesDocument getprofiledocument(string a_name)
        {
            if (!m_profiles.TryGetValue(a_name, out NotesDocument profile))
                m_profiles[a_name] = profile = new NotesDocument();
            return profile;
        }
    }

    public class NotesDbDirectory
    {
        /// <summary>The user's mail database, whatever the file type asked for.</summary>
        public NotesDatabase GetFirstDatabase(int a_fileType) => NotesSession.MailDatabase;
    }
}
