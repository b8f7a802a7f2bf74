/*
 * Keeps a per-adapter Lucene store in two folders: an Index folder that is searched through a
 * shared SearcherManager, and an Info folder that holds one stored document of scan statistics.
 * Initialize must run first. It derives the folder paths from the adapter type and Guid, and
 * builds the attribute-to-column tables from the adapter's mapping and schema. It then builds a
 * Mapping from those names and opens both directories, the searcher manager, the info writer and
 * the info reader. The column tables feed CreateAnalyzer and the public TryGet and AllIndexColumns
 * members. RemoveRepositoryData empties both stores in place, DeleteRepository removes the whole
 * folder, and Deinitialize disposes and nulls the Lucene objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ExternalProcess;
using CALBEREL.Atlas.Loader;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Extensions;
using CALBEREL.Atlas.VDir.Mapping;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Analysis.Miscellaneous;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Store;
using Lucene.Net.Util;

namespace CALBEREL.Atlas.VDir.IndexRepository.Lucene
{
    using Document = global::Lucene.Net.Documents.Document;
    /// <summary>
    /// Base repository class for Lucene-Index
    /// </summary>
    public abstract class VDIndexRepositoryLuceneBase : IVDIndexRepositoryBase
    {
        /// <summary>
        /// Set in Initialize from the adapter configuration and used only as a prefix in debug log
        /// lines.
        /// </summary>
        private string m_nameForLog = string.Empty;

        /// <summary>
        /// Each table maps a schema attribute name to the Lucene field name used for one kind of
        /// search, with case-insensitive keys. This class only clears this one and reads its keys
        /// into the attribute-name list.
        /// </summary>
        protected readonly Dictionary<string, string> m_columnsForNotIndexedAttributes = new(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Maps an indexed attribute to itself, e.g. "name" to "name", while the full-text table
        /// maps it to "name_FTS".
        /// </summary>
        protected readonly Dictionary<string, string> m_indexColumnsForDefaultSearch = new(StringComparer.InvariantCultureIgnoreCase);
        protected readonly Dictionary<string, string> m_indexColumnsForFullTextSearch = new(StringComparer.InvariantCultureIgnoreCase);
        protected readonly Dictionary<string, string> m_indexColumnsForPhoneNumberSearch = new(StringComparer.InvariantCultureIgnoreCase);
        protected readonly Dictionary<string, string> m_indexColumnsForSipSearch = new(StringComparer.InvariantCultureIgnoreCase);
        protected readonly Dictionary<string, string> m_indexColumnsForXmppSearch = new(StringComparer.InvariantCultureIgnoreCase);
        protected readonly Dictionary<string, string> m_indexColumnsForEmailSearch = new(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Flat field-name lists copied from the tables' values after filling. The IM list has no
        /// keyed table and is filled directly in PrepareMappedAttribute.
        /// </summary>
        private readonly List<string> m_allIndexColumnsForFullTextSearch = new();
        private readonly List<string> m_allIndexColumnsForPhoneNumberSearch = new();
        private readonly List<string> m_allIndexColumnsForSipSearch = new();
        private readonly List<string> m_allIndexColumnsForXmppSearch = new();
        private readonly List<string> m_allIndexColumnsForEmailSearch = new();
        private readonly List<string> m_allIndexColumnsForImSearch = new();
        /// <summary>
        /// Every attribute name that has a column in any table, listed once; CreateMapping builds
        /// one entry per name.
        /// </summary>
        private readonly List<string> m_allAttributeNamesWithColumns = new();

        protected readonly VDLuceneDocumentTransferer m_transferer = new(new VDIndexTransferStrategyFactory());

        protected VDAdapterBase m_adapter;
        /// <summary>
        /// Per-adapter folder name of the form "&lt;adapterType&gt;_&lt;guid with underscores&gt;",
        /// built in Initialize before any path is derived.
        /// </summary>
        private string m_adapterDirectory;
        
        /// <summary>
        /// Field names of the single stored document kept in the Info index.
        /// </summary>
        private const string INFO_LASTSCANDATE = "lastscandate";
        private const string INFO_LASTSCANDURATION = "lastscanduration";
        private const string INFO_LASTSCANCONTACTCOUNT = "lastscancontactcount";

        
        /// <summary>
        /// The contact index folder; this class only reads it through the searcher manager or wipes
        /// it in RemoveRepositoryData.
        /// </summary>
        protected global::Lucene.Net.Store.Directory m_directoryIndex;
        protected global::Lucene.Net.Store.Directory m_directoryInfo;
        /// <summary>
        /// The info writer and reader stay open for the repository's lifetime; the reader is
        /// replaced after each commit so later reads see the new document.
        /// </summary>
        protected IndexWriter m_writerInfo;
        protected SearcherManager m_indexSearcherManager;
        protected DirectoryReader m_readerInfo;

        public abstract void CreateRepositoryIfNotExistent();
        public abstract void DeactivateRepository();
        public abstract IVDSearchWorker GetSearchWorker(IVDIndexStrategy a_indexStrategy);

        /// <summary>
        /// Copied from the adapter in Initialize.
        /// </summary>
        protected ATGuid DialParamGuid { get; private set; }

        /// <summary>
        /// Throws NullReferenceException if Initialize has not assigned an adapter.
        /// </summary>
        public IVDVirtualDirectory VirtualDirectory => m_adapter.VirtualDirectory;

        /// <summary>
        /// All lookups return false, with a null column name, when the attribute has no column of
        /// that kind; keys match regardless of case.
        /// </summary>
        public bool TryGetNotIndexedColumn(string attributeName, out string columnName)
            => m_columnsForNotIndexedAttributes.TryGetValue(attributeName, out columnName);

        public bool TryGetIndexColumnForDefaultSearch(string attributeName, out string indexColumnName)
            => m_indexColumnsForDefaultSearch.TryGetValue(attributeName, out indexColumnName);

        public bool TryGetIndexColumnForFullTextSearch(string attributeName, out string indexColumnName)
            => m_indexColumnsForFullTextSearch.TryGetValue(attributeName, out indexColumnName);

        public bool TryGetIndexColumnForPhoneNumberSearch(string attributeName, out string indexColumnName)
            => m_indexColumnsForPhoneNumberSearch.TryGetValue(attributeName, out indexColumnName);

        public bool TryGetIndexColumnForSipSearch(string attributeName, out string indexColumnName)
            => m_indexColumnsForSipSearch.TryGetValue(attributeName, out indexColumnName);
        public bool TryGetIndexColumnForXmppSearch(string attributeName, out string indexColumnName)
            => m_indexColumnsForXmppSearch.TryGetValue(attributeName, out indexColumnName);
        
        public bool TryGetIndexColumnForEMailSearch(string attributeName, out string indexColumnName)
            => m_indexColumnsForEmailSearch.TryGetValue(attributeName, out indexColumnName);

        /// <summary>
        /// These are read-only views of lists that FillIndexColumnDictionaries clears and refills
        /// in place, so a held reference sees the rebuilt contents.
        /// </summary>
        public IReadOnlyList<string> AllIndexColumnsForFullTextSearch => m_allIndexColumnsForFullTextSearch;

        public IReadOnlyList<string> AllIndexColumnsForPhoneNumberSearch => m_allIndexColumnsForPhoneNumberSearch;

        public IReadOnlyList<string> AllIndexColumnsForSipSearch => m_allIndexColumnsForSipSearch;

        public IReadOnlyList<string> AllIndexColumnsForXmppSearch => m_allIndexColumnsForXmppSearch;
        
        public IReadOnlyList<string> AllIndexColumnsForEmailSearch => m_allIndexColumnsForEmailSearch;

        public IReadOnlyList<string> AllIndexColumnsForImSearch => m_allIndexColumnsForImSearch;

        public IReadOnlyList<string> AllAttributeNamesWithColumns => m_allAttributeNamesWithColumns;

        /// <summary>
        /// Built by CreateMapping from AllAttributeNamesWithColumns.
        /// </summary>
        public VDMapping Mapping { get; private set; }
        
        /// <summary>
        /// Per-adapter base folder; the Index and Info folders are subfolders of it.
        /// </summary>
        protected string LuceneDirBase { get; private set; }

        protected string LuceneIndexDir { get; private set; }

        protected string LuceneInfoDir { get; private set; }

        /// <summary>
        /// Each acquired searcher must be returned through ReleaseIndexSearcher. Acquiring throws
        /// if the manager was never created or was disposed, whereas release tolerates a null
        /// manager.
        /// </summary>
        internal IndexSearcher AcquireIndexSearcher()
        {
            return m_indexSearcherManager.Acquire();
        }

        internal void ReleaseIndexSearcher(IndexSearcher indexSearcher)
        {
            m_indexSearcherManager?.Release(indexSearcher);
        }
        
        /// <summary>
        /// Order matters here: the folder name precedes the base path, the base path precedes the
        /// subpaths, and the column tables must be filled before CreateMapping reads them. Any
        /// exception is logged and swallowed, leaving every later field unset, e.g. no manager or
        /// info writer.
        /// </summary>
        public virtual void Initialize(VDAdapterBase a_adapter)
        {
            try
            {
                m_adapter = a_adapter;

                // For adapter type T and Guid a-b-c this yields "T_a_b_c", so dashes never appear
                // in the folder name.
                m_adapterDirectory = $"{m_adapter.GetAdapterType()}_{m_adapter.Guid.ToString().Replace('-', '_')}";
                m_nameForLog = Extensions4VDAdapterSerial.GetNameForLog(a_adapter.GetConfiguration());

                LuceneDirBase = GetLuceneIndexDirBase();
                LuceneIndexDir = GetLuceneIndexPath("Index");
                LuceneInfoDir = GetLuceneIndexPath("Info");

                DialParamGuid = m_adapter.DialParamGuid;

                FillIndexColumnDictionaries();
                CreateMapping();

                m_directoryIndex = CreateOrOpenLuceneDirectory(LuceneIndexDir);
                // The manager can open a reader immediately because CreateOrOpenLuceneDirectory
                // has already committed an empty index if none existed.
                m_indexSearcherManager = new SearcherManager(m_directoryIndex, null);

                m_directoryInfo = CreateOrOpenLuceneDirectory(LuceneInfoDir);
                // CREATE_OR_APPEND keeps the stored scan document from earlier runs; the reader is
                // opened afterwards on the same committed folder.
                m_writerInfo = new IndexWriter(m_directoryInfo, new IndexWriterConfig(LuceneVersion.LUCENE_48, new StandardAnalyzer(LuceneVersion.LUCENE_48)) { OpenMode = OpenMode.CREATE_OR_APPEND });
                m_readerInfo = DirectoryReader.Open(m_directoryInfo);
            }
            catch (Exception exception)
            {
                Log.Common.LOG_ERROR("VDIndexRepositoryLuceneBase.Initialize", ResXEngine.Ids_CreateLuceneIndexFailedObj(exception.Message));
            }
        }

        /// <summary>
        /// A client process stores its index under the user's local application data; any other
        /// process stores it in a LuceneIndex folder beside the loader's config file.
        /// </summary>
        private string GetLuceneIndexDirBase()
        {
            string sIndexDir;
            if (ATProcessInfo.IsClientProcess)
            {
                sIndexDir = Path.Combine(GetLuceneIndexDirectory(), m_adapterDirectory);
            }
            else
            {
                sIndexDir = Path.Combine(Path.GetDirectoryName(ATLoaderServices.ConfigFilePath), "LuceneIndex", m_adapterDirectory);                
            }

            return sIndexDir;
        }

        /// <summary>
        /// Common root for client-side indexes under the local application data folder.
        /// </summary>
        protected static string GetLuceneIndexDirectory()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CALBEREL", "LuceneIndex");
        }

        /// <summary>
        /// Clears every table first, so it can be rerun. It then visits each mapping entry's
        /// destination ID, skipping fuzzyMatch and priority. Names without a schema attribute are
        /// ignored.
        /// </summary>
        protected virtual void FillIndexColumnDictionaries()
        {
            m_columnsForNotIndexedAttributes.Clear();
            m_indexColumnsForDefaultSearch.Clear();
            m_indexColumnsForFullTextSearch.Clear();
            m_indexColumnsForPhoneNumberSearch.Clear();
            m_indexColumnsForSipSearch.Clear();
            m_indexColumnsForXmppSearch.Clear();
            m_indexColumnsForEmailSearch.Clear();
            
            m_allIndexColumnsForFullTextSearch.Clear();
            m_allIndexColumnsForPhoneNumberSearch.Clear();
            m_allIndexColumnsForSipSearch.Clear();
            m_allIndexColumnsForXmppSearch.Clear();
            m_allIndexColumnsForEmailSearch.Clear();
            m_allIndexColumnsForImSearch.Clear();
            m_allAttributeNamesWithColumns.Clear();
            
            
            foreach (var mapping in m_adapter.Mapping.Values)
            {
                foreach (var entry in mapping)
                {
                    var sourceAttributeName = entry.Destination.ID.ToString();
                    if (sourceAttributeName == "fuzzyMatch" || sourceAttributeName == "priority")
                    {
                        continue;
                    }

                    var attribute = m_adapter.Schema.GetAttribute(sourceAttributeName);
                    if (attribute != null)
                    {
                        PrepareMappedAttribute(attribute);
                    }
                }
            }

            // These three names are dropped after filling, so they get no full-text column and
            // fall back to the keyword-lowercase analyzer, though they stay in the default-search
            // table.
            m_indexColumnsForFullTextSearch.Remove("internalXmppAddress");

            m_indexColumnsForFullTextSearch.Remove("entryID");

            m_indexColumnsForFullTextSearch.Remove("recordInfo");

            // The flat lists are copied only after the removals, so they contain exactly the
            // remaining values.
            m_allIndexColumnsForPhoneNumberSearch.AddRange(m_indexColumnsForPhoneNumberSearch.Values);
            m_allIndexColumnsForFullTextSearch.AddRange(m_indexColumnsForFullTextSearch.Values);
            m_allIndexColumnsForXmppSearch.AddRange(m_indexColumnsForXmppSearch.Values);
            m_allIndexColumnsForSipSearch.AddRange(m_indexColumnsForSipSearch.Values);
            m_allIndexColumnsForEmailSearch.AddRange(m_indexColumnsForEmailSearch.Values);

            // Merges names that occur in several tables, e.g. an attribute flagged Index and
            // PhoneNumberSearch sits in three tables but is listed once.
            var hSet = new HashSet<string>();
            m_indexColumnsForDefaultSearch.Keys.ForEach(val => hSet.Add(val));
            m_indexColumnsForFullTextSearch.Keys.ForEach(val => hSet.Add(val));
            m_indexColumnsForPhoneNumberSearch.Keys.ForEach(val => hSet.Add(val));
            m_indexColumnsForXmppSearch.Keys.ForEach(val => hSet.Add(val));
            m_indexColumnsForSipSearch.Keys.ForEach(val => hSet.Add(val));
            m_indexColumnsForEmailSearch.Keys.ForEach(val => hSet.Add(val));
            m_columnsForNotIndexedAttributes.Keys.ForEach(val => hSet.Add(val));
            m_allAttributeNamesWithColumns.AddRange(hSet);
        }

        /// <summary>
        /// Translates schema flags into field names. For example, attribute "p" with Index and
        /// PhoneNumberSearch yields "p", "p_FTS" and "p_Cno2Hashcode". IMSearch adds a column only
        /// together with XMPP, SIP or Email search. Because Add is used, an attribute met twice
        /// across the mappings throws, and Initialize logs it.
        /// </summary>
        protected virtual void PrepareMappedAttribute(VDConfigSchemaAttribute attribute)
        {
            if ((attribute.Flags & AttributeFlags.Index) != 0)
            {
                m_indexColumnsForDefaultSearch.Add(attribute.AttributeName, attribute.AttributeName);
                m_indexColumnsForFullTextSearch.Add(attribute.AttributeName, $"{attribute.AttributeName}_FTS");
            }

            if ((attribute.Flags & AttributeFlags.PhoneNumberSearch) != 0)
            {
                m_indexColumnsForPhoneNumberSearch.Add(attribute.AttributeName, $"{attribute.AttributeName}_Cno2Hashcode");
            }

            if ((attribute.Flags & AttributeFlags.XMPPSearch) != 0)
            {
                m_indexColumnsForXmppSearch.Add(attribute.AttributeName, $"{attribute.AttributeName}_XMPP");

                if ((attribute.Flags & AttributeFlags.IMSearch) != 0)
                {
                    m_allIndexColumnsForImSearch.Add($"{attribute.AttributeName}_XMPP");
                }
            }

            if ((attribute.Flags & AttributeFlags.SIPSearch) != 0)
            {
                m_indexColumnsForSipSearch.Add(attribute.AttributeName, $"{attribute.AttributeName}_SIP");

                if ((attribute.Flags & AttributeFlags.IMSearch) != 0)
                {
                    m_allIndexColumnsForImSearch.Add($"{attribute.AttributeName}_SIP");
                }
            }
            
            if ((attribute.Flags & AttributeFlags.EmailSearch) != 0)
            {
                m_indexColumnsForEmailSearch.Add(attribute.AttributeName, $"{attribute.AttributeName}_EMAIL");

                if ((attribute.Flags & AttributeFlags.IMSearch) != 0)
                {
                    m_allIndexColumnsForImSearch.Add($"{attribute.AttributeName}_EMAIL");
                }
            }
        }

        /// <summary>
        /// Each attribute name becomes an entry whose source and destination share that name, with
        /// type Other, the Index flag and default transfer settings. An error is logged and leaves
        /// the entries added so far.
        /// </summary>
        protected virtual void CreateMapping()
        {
            Mapping = new VDMapping();

            try
            {
                foreach (var attributeType in AllAttributeNamesWithColumns)
                {
                    var transferSettings = new VDIndexTransferStrategySettings();
                    
                    var mappingEntry = CreateMappingEntry(attributeType, attributeType, AttributeType.Other, AttributeFlags.Index, transferSettings);
                    Mapping.AddMappingEntry(mappingEntry);
                }
            }
            catch (Exception exception)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.IndexRepository.Lucene.VDIndexRepositoryLuceneBase.CreateMapping", exception);
            }
        }

        /// <summary>
        /// Builds an entry with one source attribute and no entry flags.
        /// </summary>
        protected static VDMappingEntry CreateMappingEntry(string sourceName, string destName, AttributeType destType, AttributeFlags destFlags, IVDTransferStrategySettings transferSettings)
        {
            var mappingEntry = new VDMappingEntry();
            var attributeDest = new VDConfigSchemaAttribute(destName, destType, destFlags);
            var attributeSrc = new VDConfigSchemaAttribute(sourceName);

            mappingEntry.Destination = attributeDest;
            mappingEntry.Source = new[] { attributeSrc };
            mappingEntry.Flags = VDMappingEntryFlags.None;
            mappingEntry.TransferStrategySettings = transferSettings;
            return mappingEntry;
        }

        /// <summary>
        /// Routes fields to analyzers by name. The entryID column keeps its exact case through
        /// KeywordAnalyzer. Every full-text column is split on whitespace and lowercased. All other
        /// fields are kept whole but lowercased.
        /// </summary>
        internal virtual Analyzer CreateAnalyzer()
        {
            IDictionary<string, Analyzer> analyzerPerField = new Dictionary<string, Analyzer>();

            // The default-search column of an attribute has the attribute's own name, so this
            // finds entryID's field if the schema indexes it.
            if (this.TryGetIndexColumnForDefaultSearch("entryID", out string columnName))
            {
                analyzerPerField[columnName] = new KeywordAnalyzer();
            }

            m_allIndexColumnsForFullTextSearch.ForEach(column =>
            {
                analyzerPerField[column] = new WhitespaceLowercaseAnalyzer();
            });

            return new PerFieldAnalyzerWrapper(new KeywordLowercaseAnalyzer(), analyzerPerField);
        }

        /// <summary>
        /// Defaults to requesting a scan, so a repository whose manager was never created asks for
        /// one. Otherwise a scan is needed only when the index holds no live documents.
        /// </summary>
        public virtual void ActivateRepository(out bool a_needScan)
        {
            a_needScan = true;

            var indexSearcher = m_indexSearcherManager?.Acquire();
            if (indexSearcher == null) { return; }

            try
            {
                a_needScan = indexSearcher.IndexReader?.NumDocs == 0;
            }
            finally
            {
                m_indexSearcherManager.Release(indexSearcher);
            }
        }

        /// <summary>
        /// Removes the base folder with both Index and Info inside; the open Lucene objects are not
        /// disposed here. A failed deletion is logged, not thrown.
        /// </summary>
        public virtual void DeleteRepository()
        {
            try
            {
                if (System.IO.Directory.Exists(LuceneDirBase))
                {
                    System.IO.Directory.Delete(LuceneDirBase, true);

                    if (Log.Common.IsDebugEnabled)
                    {
                        Log.Common.LOG_DEBUG("CALBEREL.Atlas.VDir.IndexRepository.Lucene.VDIndexRepositoryLuceneBase.DeleteRepository", $"{ m_nameForLog} - Repository deleted");
                    }
                }
            }
            catch (Exception exception)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.IndexRepository.Lucene.VDIndexRepositoryLuceneBase.DeleteRepository", exception);
            }
        }

        /// <summary>
        /// Empties both stores without removing folders. It needs a successful Initialize, and a
        /// null field or a write lock held elsewhere ends in a logged error.
        /// </summary>
        public virtual void RemoveRepositoryData()
        {
            try
            {
                // Open index and Close index for delete
                var idxWriter = new IndexWriter(m_directoryIndex, new IndexWriterConfig(LuceneVersion.LUCENE_48, CreateAnalyzer()) { OpenMode = OpenMode.CREATE });
                // Opening with CREATE and disposing commits an empty index over the old contents.
                idxWriter.Dispose();

                // Reopen searcher manager for precise results
                m_indexSearcherManager.MaybeRefreshBlocking();

                // Deleting and committing empties the Info store, and the reader is then replaced
                // so ReadIndexStrategyInfo finds no document.
                m_writerInfo.DeleteAll();
                m_writerInfo.Commit();
                m_readerInfo = m_readerInfo.ReopenAndClose();

                if (Log.Common.IsDebugEnabled)
                {
                    Log.Common.LOG_DEBUG("CALBEREL.Atlas.VDir.IndexRepository.Lucene.VDIndexRepositoryLuceneBase.RemoveRepositoryData", $"{m_nameForLog} - RepositoryData cleaned");
                }
            }
            catch (Exception exception)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.IndexRepository.Lucene.VDIndexRepositoryLuceneBase.RemoveRepositoryData", exception);
            }
        }

        /// <summary>
        /// Disposes the manager, the index folder, the info writer, the info reader and the info
        /// folder in that order. If one throws, the rest are skipped, but the finally block still
        /// nulls all of them. A second call does nothing thanks to the null checks.
        /// </summary>
        public virtual void Deinitialize()
        {
            try
            {
                m_indexSearcherManager?.Dispose();

                m_directoryIndex?.Dispose();
                m_writerInfo?.Dispose();
                m_readerInfo?.Dispose();
                m_directoryInfo?.Dispose();
            }
            catch (Exception exception)
            {
                Log.Common.LOG_ERROR("VDIndexRepositoryLuceneBase.Deinitialize", exception);
            }
            finally
            {
                m_indexSearcherManager = null;
                m_directoryIndex = null;
                m_writerInfo = null;
                m_readerInfo = null;
                m_directoryInfo = null;
            }
        }

        /// <summary>
        /// Reads the first document, the only one PersistIndexStrategyInfo leaves. An empty store
        /// leaves the target untouched. A parse failure is logged and keeps any fields already
        /// assigned, e.g. the date but not the count.
        /// </summary>
        public virtual void ReadIndexStrategyInfo(IndexStrategyInfo a_strategyInfo)
        {
            try
            {
                var docCount = m_readerInfo.NumDocs;

                if (docCount == 0) { return; }

                var doc = m_readerInfo.Document(0);

                if (doc == null) { return; }

                // Parsed with the invariant culture to match how PersistIndexStrategyInfo writes
                // the date.
                a_strategyInfo.LastScanDate = DateTime.Parse(doc.Get(INFO_LASTSCANDATE), System.Globalization.CultureInfo.InvariantCulture);
                a_strategyInfo.LastScanDuration = GetLastScanDurationConsiderMaxValue(doc);
                a_strategyInfo.LastScanContactCount = int.Parse(doc.Get(INFO_LASTSCANCONTACTCOUNT));
            }
            catch (Exception exception)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.IndexRepository.Lucene.VDIndexRepositoryLuceneBase.ReadIndexStrategyInfo", exception);
            }
        }
        
        /// <summary>
        /// Caps the stored duration. A stored 00:50:00 exceeds 45 minutes, so a warning is logged
        /// and one minute is returned. Exactly 00:45:00 is returned unchanged.
        /// </summary>
        private TimeSpan GetLastScanDurationConsiderMaxValue(Document a_doc)
        {
            var scanDuration = TimeSpan.Parse(a_doc.Get(INFO_LASTSCANDURATION));
            var maxAllowedScanDuration = TimeSpan.FromMinutes(45);

            if (scanDuration <= maxAllowedScanDuration)
            {
                return scanDuration;
            }

            // Fallback scenario
            Log.Common.LOG_WARNING(
                CALBEREL.Atlas.Log.ATLogEventType.Warning,
                "CALBEREL.Atlas.VDir.IndexRepository.Lucene.VDIndexRepositoryLuceneBase.ReadIndexStrategyInfo",
                $"LastScanDuration ({scanDuration}) exceeds maximum ({maxAllowedScanDuration}). Resetting to default.");

            scanDuration = TimeSpan.FromMinutes(1); // Fallback to a minimal reasonable scan duration
            return scanDuration;
        }

        /// <summary>
        /// A null argument is ignored. The three values are stored-only fields, so they can be read
        /// back but not searched.
        /// </summary>
        public virtual void PersistIndexStrategyInfo(IndexStrategyInfo a_strategyInfo)
        {
            try
            {
                if (a_strategyInfo == null) { return; }

                var doc = new Document
                {
                    new Field(INFO_LASTSCANDATE, a_strategyInfo.LastScanDate.ToString(System.Globalization.CultureInfo.InvariantCulture), StoredField.TYPE),
                    new Field(INFO_LASTSCANDURATION, a_strategyInfo.LastScanDuration.ToString(), StoredField.TYPE),
                    new Field(INFO_LASTSCANCONTACTCOUNT, a_strategyInfo.LastScanContactCount.ToString(), StoredField.TYPE),
                };

                // DeleteAll and AddDocument take effect together at Commit, so the store ends up
                // holding exactly the new document.
                m_writerInfo.DeleteAll();
                m_writerInfo.AddDocument(doc);
                m_writerInfo.Commit();
                m_readerInfo = m_readerInfo.ReopenAndClose();
            }
            catch (Exception exception)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.IndexRepository.Lucene.VDIndexRepositoryLuceneBase.PersistIndexStrategyInfo", exception);
            }
        }

        /// <summary>
        /// Needs LuceneDirBase to be set first; base B and "Index" give B/Index.
        /// </summary>
        protected string GetLuceneIndexPath(string a_index)
        {
            // The original joined with a hand-written backslash (the same path on Windows);
            // Path.Combine gives the subfolder on every system.
            return Path.Combine(LuceneDirBase, a_index);
        }

        /// <summary>
        /// Opens a folder as a Lucene directory, creating the folder and an empty index when
        /// missing. Other exceptions propagate to the caller, which is Initialize's catch block.
        /// </summary>
        protected global::Lucene.Net.Store.Directory CreateOrOpenLuceneDirectory(string a_indexPath, bool a_withVersionCheck = true)
        {
            DirectoryInfo dirInfo;
            if (!System.IO.Directory.Exists(a_indexPath))
            {
                dirInfo = System.IO.Directory.CreateDirectory(a_indexPath);
            }
            else
            {
                dirInfo = new DirectoryInfo(a_indexPath);
            }

            var result = FSDirectory.Open(dirInfo);

            // Any existing write lock is removed unconditionally before the folder is used.
            if (IndexWriter.IsLocked(result))
            {
                IndexWriter.Unlock(result);
            }

            // An empty committed index is needed so the searcher manager and DirectoryReader.Open
            // can open this folder.
            bool create = !DirectoryReader.IndexExists(result);
            if (create)
            {
                var writer = new IndexWriter(result, new IndexWriterConfig(LuceneVersion.LUCENE_48, new StandardAnalyzer(LuceneVersion.LUCENE_48)) { OpenMode = OpenMode.CREATE });
                writer.Dispose();
            }
            else
            {
                if (a_withVersionCheck)
                {
                    DirectoryReader reader = null;
                    try
                    {
                        // The reader only tests whether the index format can be read and is always
                        // disposed in the finally block.
                        reader = DirectoryReader.Open(result);
                    }
                    catch (IndexFormatTooOldException)
                    {
                        // An index in a format too old to read is discarded: the directory is
                        // disposed and its folder deleted.
                        result?.Dispose();
                        reader?.Dispose();
                        reader = null;
                        System.IO.Directory.Delete(a_indexPath, true);
                        // The retry passes false so it cannot loop, and on the now-missing folder
                        // it takes the create path.
                        return CreateOrOpenLuceneDirectory(a_indexPath, false);
                    }
                    finally
                    {
                        reader?.Dispose();
                    }
                }
            }
            return result;
        }
    }
}
