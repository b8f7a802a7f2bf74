using System;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Mapping;
using Lucene.Net.Analysis.Reverse;
using Lucene.Net.Analysis.Synonym;
using Lucene.Net.Analysis.Util;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Search.Spans;
using Lucene.Net.Store;
using Lucene.Net.Util;
using CALBEREL.Atlas.Resource;

namespace CALBEREL.Atlas.VDir.IndexRepository.Lucene
{
    using Document = global::Lucene.Net.Documents.Document;
    using Directory = global::Lucene.Net.Store.Directory;
    #region VDIndexRepositoryLuceneCSPA
    /// <summary>
    /// Index repositiory for Lucene.Net index
    /// </summary>
    /// <remarks>
    /// Contains data info the index and implements a further search method
    /// </remarks>
    internal class VDIndexRepositoryLuceneCSPA : VDIndexRepositoryLuceneCSBase, IVDIndexRepositoryScanUserDependent
    {
        #region Members
        /// <summary>
        /// A separate writer for the users index, which holds one document per user keyed by
        /// UserId.
        /// </summary>
        private IndexWriter m_writerUsers;
        #endregion 

        #region Internal Const 
        // Internal document fields
        private const string HAS_INDEX = "HasIndex";
        private const string EXPIRE_DATE = "ExpireDate";
        private const string USER_ID = "UserId";
        internal const string INDEX_ID = "IndexId";

        #endregion

        /// <summary>
        /// Index path for the Luucene index that stored users data
        /// We cannot store this within the LuceneIndexDir because this could cause ambiguities 
        /// in the search worker during enumeration of the data entries in the index.
        /// </summary>
        internal string LuceneUsersIndexDir { get; private set; }

        #region VDIndexRepositoryLuceneCSBase Members

        /// <summary>
        /// Gets the search worker.
        /// </summary>
        /// <param name="a_indexStrategy">IndexStrategy</param>
        /// <returns>Search Worker instance</returns>
        public override IVDSearchWorker GetSearchWorker(IVDIndexStrategy a_indexStrategy)
        {
            return new VDIndexSearchWorkerLuceneCSPA(a_indexStrategy as VDIndexStrategyCSPA, this, m_adapter);
        }

        /// <summary>
        /// Initalizes the repository
        /// </summary>
        /// <param name="a_adapter">adapter</param>
        public override void Initialize(VDAdapterBase a_adapter)
        {
            base.Initialize(a_adapter);
            // User records are kept in their own index directory, so enumerating contacts never
            // sees them.
            LuceneUsersIndexDir = GetLuceneIndexPath("Users");
        }

        protected override void FillIndexColumnDictionaries()
        {
            // Fill dictionary with indexed columns used for default search
            //In a CSPA search, the index column for this default search has to be set (otherwisw exception in FillLuceneIndex.AddField)
            m_indexColumnsForDefaultSearch.Add(INDEX_ID, INDEX_ID);
            base.FillIndexColumnDictionaries();
        }

        /// <summary>
        /// Necessary intialization of the data repository: in case a not existing repository, so create it
        /// </summary>
        public override void CreateRepositoryIfNotExistent()
        {
            base.CreateRepositoryIfNotExistent();
            CreateLuceneUsersIndex();
        }

        public override void DeactivateRepository()
        {
            // Deactivation discards uncommitted user-index changes before the contact index is
            // deactivated.
            m_writerUsers.Rollback();
            base.DeactivateRepository();
        }
        public override void DeleteRepository()
        {
            CloseIndex(m_writerUsers, LuceneUsersIndexDir);
            base.DeleteRepository();
        }

        public override void RemoveRepositoryData()
        {
            // The user records are wiped and committed before the contact data is removed, so no
            // user is still marked HasIndex for contacts that are gone.
            m_writerUsers.DeleteAll();
            UpdateLuceneIndex(m_writerUsers);
            base.RemoveRepositoryData();
        }
        #endregion

        #region UserDependent methods

        private void CreateLuceneUsersIndex()
        {
            try
            {
                Directory indexDir = CreateOrOpenLuceneDirectory(LuceneUsersIndexDir, true);
                // The CREATE_OR_APPEND mode keeps any existing users index, so user records are
                // preserved when the repository is created again. The keyword lowercase analyzer keeps
                // each UserId as a single lowercased term.
                m_writerUsers = new IndexWriter(indexDir, new IndexWriterConfig(LuceneVersion.LUCENE_48, new KeywordLowercaseAnalyzer())
                {                       
                    OpenMode = OpenMode.CREATE_OR_APPEND
                });
            }
            catch (System.Exception ex)
            {
                // On failure m_writerUsers stays null, and later calls that use it will throw.
                Log.Common.LOG_ERROR("VDIndexRepositoryLuceneCSPA.CreateLuceneIndex", ResXEngine.Ids_CreateLuceneIndexFailedObj(ex.Message));
            }
        }

        #region IVDIndexRepositoryUserDependent implementation
        /// <summary>
        /// Does nothing, because this implementation assumes only full scans are done for users.
        /// </summary>
        public void PrepareForUserScan(VDIndexUserInfoCSPA a_userInfo)
        {
            // Nothing to do so far: this Lucene implementation is expecting that there are only
            // full scans for the users. So, we do not check OSS-specific modes like the
            // Pseudo LastStateMode or the additional requirement to continue a full scan
        }

        public void AddContact(LDAP.Rfc2251.RfcSearchResultEntry a_entry,
            VDIndexUserInfoCSPA a_userInfo)
        {
            // As in the CS repository: the document carries the search columns of SetMapping.
            Document doc = CreateDocument(a_entry);
            // add a filterable IndexId filed to each document
            doc.Add(new Field(VDIndexRepositoryLuceneCSPA.INDEX_ID, a_userInfo.IndexId.ToString(), TextField.TYPE_STORED));

            FillLuceneIndex(doc);
        }

        public void UserScanFinished(VDIndexUserInfoCSPA a_userInfo)
        {
            // Only the first completed scan changes anything: it clears the user cache, marks the
            // index as existing and commits. Later scans for the same user do not touch the user
            // record.
            if (!a_userInfo.HasIndex)
            {
                // refresh (update) user cache
                m_adapter.ClearUserCache(a_userInfo.UserId);
                a_userInfo.HasIndex = true;
                this.FillLuceneUserIndex(a_userInfo);

                // Commit changes
                UpdateLuceneIndex(m_writerUsers);
            }
        }

        public void UserScanAborted(VDIndexUserInfoCSPA a_userInfo)
        {
            // Rolls back only the users index, so contacts already added for this scan are not
            // removed here. The rollback closes the writer, so it is opened again.
            m_writerUsers.Rollback();
            CreateLuceneUsersIndex();
        }

        /// <summary>
        /// Always builds a new record with HasIndex false and the next free id, and replaces any
        /// stored record with the same UserId.
        /// </summary>
        public VDIndexUserInfoCSPA CreateOrUpdateUserInfo(string a_userId, DateTime a_expireDate)
        {
            VDIndexUserInfoCSPA userInfo = new VDIndexUserInfoCSPA(a_userId);

            // get a new unique integer index id for the new index entry
            // this integer updated the standard 'search' field of the index entry. This allows for faster filtering results when
            // searching by the user context
            int indexId = 1;
            // The new id is one more than the highest stored id, starting at 1. For example,
            // stored ids 1, 2 and 5 give 6. The id is not unique if two callers run at the same
            // time, because the read and the commit are not locked together.
            foreach (VDIndexUserInfoCSPA info in this.GetAllUserInfos())
            {
                if (info.IndexId >= indexId)
                {
                    indexId = (info.IndexId + 1);
                }
            }

            userInfo.IndexId = indexId;
            userInfo.HasIndex = false;
            userInfo.ExpireDate = a_expireDate;

            this.FillLuceneUserIndex(userInfo);

            // Commit changes
            UpdateLuceneIndex(m_writerUsers);

            return userInfo;
        }

        public System.Collections.Generic.List<VDIndexUserInfoCSPA> DeleteExpiredUserInfos()
        {
            System.Collections.Generic.List<VDIndexUserInfoCSPA> allUserInfos = GetAllUserInfos();
            System.Collections.Generic.List<VDIndexUserInfoCSPA> outdatedUserInfos = new System.Collections.Generic.List<VDIndexUserInfoCSPA>();
            foreach (VDIndexUserInfoCSPA info in allUserInfos)
            {
                // Records whose ExpireDate is after today are written back unchanged and returned,
                // as the known users; all other records are deleted.
                if (info.ExpireDate > DateTime.Today)
                {
                    this.FillLuceneUserIndex(info);
                    outdatedUserInfos.Add(info);
                }
                else
                {
                    m_writerUsers.DeleteDocuments(new Term(USER_ID, info.UserId.ToLowerInvariant()));
                }
            }
            // Commit changes
            UpdateLuceneIndex(m_writerUsers);

            return outdatedUserInfos;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Replaces the document whose UserId matches, or adds one if there is none. Nothing is
        /// committed here, so callers must commit themselves. Any exception is silently ignored,
        /// and a null argument is a no-op.
        /// </summary>
        private void FillLuceneUserIndex(VDIndexUserInfoCSPA a_userInfo)
        {
            try
            {
                if (a_userInfo != null)
                {
                    // Add a new or update entry
                    Document doc = new Document();
                    doc.Add(new Field(INDEX_ID, a_userInfo.IndexId.ToString(), TextField.TYPE_STORED));
                    doc.Add(new Field(USER_ID, a_userInfo.UserId, TextField.TYPE_STORED));
                    doc.Add(new Field(HAS_INDEX, a_userInfo.HasIndex.ToString(), TextField.TYPE_STORED));
                    // The date is written with the current culture and read back with
                    // DateTime.Parse, so both sides must run under the same culture.
                    doc.Add(new Field(EXPIRE_DATE, a_userInfo.ExpireDate.ToString(), TextField.TYPE_STORED));

                    m_writerUsers.UpdateDocument(new Term(USER_ID, a_userInfo.UserId.ToLowerInvariant()), doc);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Reads only committed state from disk, so uncommitted updates are not visible. On any
        /// error the result may be partial or empty, and the error is only logged.
        /// </summary>
        private System.Collections.Generic.List<VDIndexUserInfoCSPA> GetAllUserInfos()
        {
            System.Collections.Generic.List<VDIndexUserInfoCSPA> result = new System.Collections.Generic.List<VDIndexUserInfoCSPA>();
            Directory directory = null;
            DirectoryReader dirReader = null;
            try
            {
                var fsDirInfo = new System.IO.DirectoryInfo(LuceneUsersIndexDir);
                directory = FSDirectory.Open(fsDirInfo);
                dirReader = DirectoryReader.Open(directory);
                IndexSearcher searcher = new IndexSearcher(dirReader);

                var query = new MatchAllDocsQuery();
                // Asking for Int32.MaxValue hits returns every user document.
                var topdocs = searcher.Search(query, Int32.MaxValue);
                int i = 0;
                while (i < topdocs.ScoreDocs.Length)
                {
                    VDIndexUserInfoCSPA info = new VDIndexUserInfoCSPA();
                    Document document = searcher.Doc(topdocs.ScoreDocs[i].Doc);
                    info.IndexId = Convert.ToInt32(document.Get(INDEX_ID));
                    info.UserId = document.Get(USER_ID);
                    info.HasIndex = Convert.ToBoolean(document.Get(HAS_INDEX));
                    info.ExpireDate = DateTime.Parse(document.Get(EXPIRE_DATE));

                    result.Add(info);
                    i = i + 1;
                }

            }
            catch (System.Exception ex)
            {
                Log.Common.LOG_ERROR("VDIndexRepositoryLuceneCSPA.GetAllInfos", ex);
            }
            finally
            {
                directory?.Dispose();
                dirReader?.Dispose();
            }

            return result;
        }
        #endregion

        #endregion
    }
    #endregion
}
