// Stand-in for the Word object model (Microsoft.Office.Interop.Word; Word is a host, not served). Documents are
// data: Documents.Add/Open make one (Open needs no parsing: the document knows its file name), the last made or
// activated one is the active document (DocumentChange is raised). A document's mail merge is data too: a test
// gives it a data source (field names and records); Execute to a new document makes one document per record with
// that record's values. PrintOut records the job (printer, document) in PrintJobs instead of printing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
    public delegate void ApplicationEvents4_DocumentChangeEventHandler();

    public enum WdMailMergeActiveRecord { wdNoActiveRecord = -1, wdNextRecord = -2, wdPreviousRecord = -3, wdFirstRecord = -4, wdLastRecord = -5 }
    public enum WdMailMergeDestination { wdSendToNewDocument = 0, wdSendToPrinter = 1 }
    public enum WdMailMergeMainDocType { wdNotAMergeDocument = -1, wdFormLetters = 0 }
    public enum WdMailMergeState { wdNormalDocument = 0, wdMainDocumentOnly = 1, wdMainAndDataSource = 2, wdMainAndHeader = 3, wdMainAndSourceAndHeader = 4, wdDataSource = 5 }
    public enum WdSaveOptions { wdDoNotSaveChanges = 0, wdSaveChanges = -1, wdPromptToSaveChanges = -2 }
    public enum WdBuiltInProperty { wdPropertyTitle = 1, wdPropertySubject = 2, wdPropertyCategory = 18 }
    public enum WdTaskPanes { wdTaskPaneMailMerge = 9 }

    public interface _Application
    {
        Documents Documents { get; }
        Document ActiveDocument { get; }
        string ActivePrinter { get; set; }
        Windows Windows { get; }
        TaskPanes TaskPanes { get; }
        Dialogs Dialogs { get; }
    }

    [ProgId("Word.Application")]
    public class Application : _Application
    {
        private Document m_active;

        public Application()
        {
            Documents = new Documents(this);
            TaskPanes = new TaskPanes();
            Dialogs = new Dialogs();
            // The starting value is a fixed name here, whereas Word reports the name of the
            // printer that is actually active.
            ActivePrinter = "Default Printer";
        }

        public event ApplicationEvents4_DocumentChangeEventHandler DocumentChange;

        public Documents Documents { get; }
        public string ActivePrinter { get; set; }
        public TaskPanes TaskPanes { get; }
        public Dialogs Dialogs { get; }
        public Windows Windows => new Windows(Documents.Count);
        /// <summary>Every PrintOut so far: the printer it went to and the document.</summary>
        public List<KeyValuePair<string, Document>> PrintJobs { get; } = new List<KeyValuePair<string, Document>>();

        public Document ActiveDocument => m_active ?? throw new COMException("This command is not available because no document is open.", unchecked((int)0x800A1098));

        internal void Activate(Document a_document)
        {
            if (m_active == a_document)
                return;
            m_active = a_document;
            DocumentChange?.Invoke();
        }

        internal void Closed(Document a_document)
        {
            Documents.List.Remove(a_document);
            if (m_active == a_document)
                Activate(Documents.List.LastOrDefault());
        }
    }

    public class Documents : IEnumerable
    {
        private readonly Application m_app;
        internal readonly List<Document> List = new List<Document>();

        internal Documents(Application a_app)
        {
            m_app = a_app;
        }

        public int Count => List.Count;

        /// <summary>
        /// A name or full name that matches no document throws InvalidOperationException from First
        /// here, whereas Word raises a COMException when the collection has no such member.
        /// </summary>
        public Document this[object Index] => Index is string name ? List.First(x => x.Name == name || x.FullName == name) : List[Convert.ToInt32(Index) - 1];

        public IEnumerator GetEnumerator() => List.GetEnumerator();

        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            // Template and the other arguments are ignored and the new document starts empty,
            // unlike Word, which bases the new document on the given template.
            return Make("Document" + (List.Count + 1));
        }

        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
            ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            // No file is read, so a path that does not exist still opens without error here,
            // whereas Word raises a COMException. ReadOnly, the passwords and the other arguments
            // are ignored.
            return Make((string)FileName);
        }

        internal Document Make(string a_fullName)
        {
            var document = new Document(m_app, a_fullName);
            List.Add(document);
            m_app.Activate(document);
            return document;
        }
    }

    public class Windows
    {
        internal Windows(int a_count)
        {
            Count = a_count;
        }

        public int Count { get; }
    }

    public class TaskPane
    {
        public bool Visible { get; set; }
    }

    public class TaskPanes
    {
        private readonly Dictionary<WdTaskPanes, TaskPane> m_panes = new Dictionary<WdTaskPanes, TaskPane>();

        public TaskPane this[WdTaskPanes Index] => m_panes.TryGetValue(Index, out TaskPane pane) ? pane : (m_panes[Index] = new TaskPane());
    }

    /// <summary>Word's built-in dialogs; nobody answers them here, Show returns "cancelled" (0).</summary>
    public class Dialog
    {
        public int Show(ref object TimeOut) => 0;
    }

    public class Dialogs
    {
        public Dialog this[object Index] => new Dialog();
    }

    public interface _Document
    {
        object BuiltInDocumentProperties { get; }
        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public class Document : _Document
    {
        private static int s_lastDocId;
        private readonly Application m_app;

        internal Document(Application a_app, string a_fullName)
        {
            m_app = a_app;
            FullName = a_fullName;
            DocID = ++s_lastDocId;
            MailMerge = new MailMerge(this);
            BuiltInDocumentProperties = new DocumentProperties();
        }

        public string FullName { get; }
        public string Name => System.IO.Path.GetFileName(FullName);
        public int DocID { get; }
        public MailMerge MailMerge { get; }
        public object BuiltInDocumentProperties { get; }
        /// <summary>The record a merged document was made from (field name to value).</summary>
        public IDictionary<string, string> MergedRecord { get; internal set; }

        public void Activate() => m_app.Activate(this);

        public void PrintOut(ref object Background, ref object Append, ref object Range, ref object OutputFileName, ref object From,
            ref object To, ref object Item, ref object Copies, ref object Pages, ref object PageType, ref object PrintToFile,
            ref object Collate, ref object FileName, ref object ActivePrinterMacGX, ref object ManualDuplexPrint,
            ref object PrintZoomColumn, ref object PrintZoomRow, ref object PrintZoomPaperWidth)
        {
            m_app.PrintJobs.Add(new KeyValuePair<string, Document>(m_app.ActivePrinter, this));
        }

        /// <summary>
        /// SaveChanges is ignored, so nothing is saved and there is no prompt, unlike Word, which
        /// saves, discards or asks as that argument says.
        /// </summary>
        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) => m_app.Closed(this);

        internal Application App => m_app;
    }

    /// <summary>A document's mail merge: the main document type and state follow the data source it is given.</summary>
    public class MailMerge
    {
        private readonly Document m_document;

        internal MailMerge(Document a_document)
        {
            m_document = a_document;
            DataSource = new MailMergeDataSource();
            MainDocumentType = WdMailMergeMainDocType.wdNotAMergeDocument;
        }

        public WdMailMergeMainDocType MainDocumentType { get; set; }
        public MailMergeDataSource DataSource { get; }
        public WdMailMergeDestination Destination { get; set; }

        public WdMailMergeState State =>
            MainDocumentType == WdMailMergeMainDocType.wdNotAMergeDocument ? WdMailMergeState.wdNormalDocument
            : DataSource.Records.Count == 0 ? WdMailMergeState.wdMainDocumentOnly : WdMailMergeState.wdMainAndDataSource;

        /// <summary>Merges the records FirstRecord..LastRecord into new documents (Destination wdSendToNewDocument).</summary>
        public void Execute(ref object Pause)
        {
            // Destination is never read, so wdSendToPrinter still makes documents here. Word
            // prints for that destination, and when merging to a new document it puts all the
            // records into one document rather than making one per record.
            int first = Math.Max(DataSource.FirstRecord, 1), last = Math.Min(DataSource.LastRecord, DataSource.Records.Count);
            for (int record = first; record <= last; record++)
            {
                var merged = m_document.App.Documents.Make("Letters" + record);
                merged.MergedRecord = DataSource.FieldNames.List.ToDictionary(x => x.Name, x => DataSource.Records[record - 1][x.Index - 1]);
            }
        }
    }

    /// <summary>The merge data source: field names and records (one value per field), set by a test.</summary>
    public class MailMergeDataSource
    {
        private int m_active;

        public MailMergeDataSource()
        {
            FieldNames = new MailMergeFieldNames();
            DataFields = new MailMergeDataFields(this);
            FirstRecord = 1;
            LastRecord = int.MaxValue;
        }

        public MailMergeFieldNames FieldNames { get; }
        public MailMergeDataFields DataFields { get; }
        public List<string[]> Records { get; } = new List<string[]>();
        public int FirstRecord { get; set; }
        public int LastRecord { get; set; }

        /// <summary>The 1-based number of the current record; set to a record number or first/next/previous/last.</summary>
        public WdMailMergeActiveRecord ActiveRecord
        {
            get { return m_active < 1 ? WdMailMergeActiveRecord.wdNoActiveRecord : (WdMailMergeActiveRecord)m_active; }
            set
            {
                switch (value)
                {
                    case WdMailMergeActiveRecord.wdFirstRecord: m_active = Records.Count > 0 ? 1 : 0; break;
                    case WdMailMergeActiveRecord.wdLastRecord: m_active = Records.Count; break;
                    case WdMailMergeActiveRecord.wdNextRecord: m_active = Math.Min(m_active + 1, Records.Count); break;
                    case WdMailMergeActiveRecord.wdPreviousRecord: m_active = Math.Max(m_active - 1, Records.Count > 0 ? 1 : 0); break;
                    default: m_active = (int)value; break;
                }
            }
        }

        internal string Value(int a_index) => m_active < 1 ? null : Records[m_active - 1][a_index - 1];

        public void SetFields(params string[] a_names)
        {
            FieldNames.List.Clear();
            FieldNames.List.AddRange(a_names.Select((x, i) => new MailMergeFieldName(x, i + 1)));
        }
    }

    public class MailMergeFieldNames : IEnumerable
    {
        internal readonly List<MailMergeFieldName> List = new List<MailMergeFieldName>();

        public int Count => List.Count;

        public IEnumerator GetEnumerator() => List.GetEnumerator();
    }

    public class MailMergeFieldName
    {
        internal MailMergeFieldName(string a_name, int a_index)
        {
            Name = a_name;
            Index = a_index;
        }

        public string Name { get; }
        public int Index { get; }
    }

    /// <summary>The values of the current record, by field name or 1-based index.</summary>
    public class MailMergeDataFields
    {
        private readonly MailMergeDataSource m_source;

        internal MailMergeDataFields(MailMergeDataSource a_source)
        {
            m_source = a_source;
        }

        public MailMergeDataField this[object Index]
        {
            get
            {
                int index = Index is string name ? m_source.FieldNames.List.First(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase)).Index : Convert.ToInt32(Index);
                return new MailMergeDataField(m_source.FieldNames.List[index - 1].Name, m_source.Value(index));
            }
        }
    }

    public class MailMergeDataField
    {
        internal MailMergeDataField(string a_name, string a_value)
        {
            Name = a_name;
            Value = a_value;
        }

        public string Name { get; }
        public string Value { get; }
    }
}
