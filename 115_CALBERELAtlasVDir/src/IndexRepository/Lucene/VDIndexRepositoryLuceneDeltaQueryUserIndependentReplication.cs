/*
 * Keeps a Lucene contact index that is written only through full scans and delta queries.
 * Repository creation, activation and deactivation do nothing here, and activation never asks for
 * a scan. One IndexWriter is opened lazily by FullScanPrepare or DeltaQueryPrepare; the add,
 * update and remove calls write through it. The Finish methods commit and refresh the searcher
 * manager, while the Abort methods roll back and drop the writer so the next Prepare opens it
 * again. Callers are expected to run Prepare, then the contact calls, then Finish or Abort. Errors
 * are logged and, where a bool is returned, reported as false.
 */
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

namespace CALBEREL.Atlas.VDir.IndexRepository.Lucene
{
    using Document = global::Lucene.Net.Documents.Document;
    using Directory = global::Lucene.Net.Store.Directory;
    #region VDIndexRepositoryLuceneDeltaQueryUserIndependentReplication
    /// <summary>
    /// Index repositiory for Lucene.Net index of installation directory
    /// </summary>
    /// <remarks>
    /// Contains data info the index and implements a further search method
    /// </remarks>
    internal class VDIndexRepositoryLuceneDeltaQueryUserIndependentReplication : VDIndexRepositoryLuceneBase, IVDIndexRepositoryDeltaQueryUserIndependent
    {
        #region members
        /// <summary>
        /// Null until the first Prepare and again after an Abort or Deinitialize. After a Finish it
        /// stays open and is reused by the next Prepare.
        /// </summary>
        private IndexWriter m_writer;
        #endregion 

        #region VDIndexRepositoryLuceneBase Members
        /// <summary>
        /// Gets the search worker.
        /// </summary>
        /// <param name="a_indexStrategy">IndexStrategy</param>
        /// <returns>Search Worker instance</returns>
        public override IVDSearchWorker GetSearchWorker(IVDIndexStrategy a_indexStrategy)
        {
            return new VDIndexSearchWorkerLuceneDeltaQueryUserIndependentReplication(this, m_adapter);
        }

        protected override void PrepareMappedAttribute(VDConfigSchemaAttribute attribute)
        {
            // Every mapped attribute, indexed or not, is added to the not-indexed columns. The
            // ContainsKey check adds each name only once.
            base.PrepareMappedAttribute(attribute);

            // add all attributes to the non-indexed dictionary since we declare all attribute values as stored, so we also should request all from the index
            // This allows returning all results for a given filter and also returns non-indexed attributes
            if (!m_columnsForNotIndexedAttributes.ContainsKey(attribute.AttributeName))
            {
                m_columnsForNotIndexedAttributes.Add(attribute.AttributeName, attribute.AttributeName);
            }
        }

        /// <summary>
        /// Necessary intialization of the data repository: in case a not existing repository, so create it
        /// </summary>
        public override void CreateRepositoryIfNotExistent()
        {
        }

        public override void ActivateRepository(out bool a_needScan)
        {
            // Always false: the index is filled only by full scans and delta queries driven from
            // outside.
            a_needScan = false;
        }

        public override void DeactivateRepository()
        {
        }

        public override void Deinitialize()
        {
            try
            {
                // A failed Dispose is logged, and the writer is set to null either way before the
                // base class deinitializes.
                m_writer?.Dispose();
            }
            catch (System.Exception ex)
            {
                Log.Common.LOG_ERROR("VDIndexRepositoryLuceneDeltaQueryUserIndependentReplication.Deinitialize", ex);
            }
            finally
            {
                m_writer = null;
            }

            base.Deinitialize();
        }
        #endregion 

        #region IVDIndexRepositoryDeltaQuery implementation
        public void FullScanPrepare()
        {
            try
            {
                if (m_writer == null)
                {
                    // With no open writer, a new one opens in CREATE mode, so the first commit
                    // replaces any existing index contents.
                    Directory indexDir = CreateOrOpenLuceneDirectory(base.LuceneIndexDir, true);
                    IndexWriterConfig config = new IndexWriterConfig(LuceneVersion.LUCENE_48, base.CreateAnalyzer())
                    {
                        OpenMode = OpenMode.CREATE
                    };
                    m_writer = new IndexWriter(indexDir, config);
                }
                else
                {
                    // With an open writer, DeleteAll marks every document for removal. Nothing
                    // becomes visible until FullScanFinish commits.
                    m_writer.DeleteAll();
                }
            }
            catch (System.Exception ex)
            {
                Log.Common.LOG_ERROR("VDIndexRepositoryLuceneDeltaQueryUserIndependentReplication.FullScanPrepare", ex);
            }
        }

        public void FullScanFinish()
        {
            try
            {
                // Commits first and then refreshes the searcher manager, so searchers acquired
                // afterwards see the committed state.
                m_writer.Commit();
                m_indexSearcherManager.MaybeRefreshBlocking();
            }
            catch (System.Exception ex)
            {
                Log.Common.LOG_ERROR("VDIndexRepositoryLuceneDeltaQueryUserIndependentReplication.FullScanFinish", ex);
            }
        }

        public void FullScanAbort()
        {
            try
            {
                // Rollback discards uncommitted changes and closes the writer, so the field is
                // cleared to make the next Prepare open a new one.
                m_writer.Rollback();
            }
            catch (System.Exception ex)
            {
                Log.Common.LOG_ERROR("VDIndexRepositoryLuceneDeltaQueryUserIndependentReplication.FullScanAbort", ex);
            }
            finally
            {
                m_writer = null;
            }
        }

        public bool FullScanAddContact(LDAP.Rfc2251.RfcSearchResultEntry a_entry)
        {
            try
            {
                // A false result from Transfer skips the contact and returns false.
                if (!Mapping.Transfer(m_transferer, a_entry, false, null))
                {
                    return false;
                }

                // When the transferer yields no document, nothing is added but the call still
                // returns true.
                if (m_transferer.TryGetNextDocument(out Document doc))
                {
                    m_writer.AddDocument(doc);
                }

                return true;
            }
            catch (System.Exception ex)
            {
                Log.Common.LOG_ERROR("VDIndexRepositoryLuceneDeltaQueryUserIndependentReplication.FullScanAddContact", ex);
            }
            return false;
        }

        public void DeltaQueryPrepare()
        {
            try
            {
                if (m_writer == null)
                {
                    // Opens in CREATE_OR_APPEND mode so the delta changes build on the existing
                    // index. An open writer is reused as is.
                    Directory indexDir = CreateOrOpenLuceneDirectory(LuceneIndexDir, true);
                    IndexWriterConfig config = new IndexWriterConfig(LuceneVersion.LUCENE_48, base.CreateAnalyzer())
                    {
                        OpenMode = OpenMode.CREATE_OR_APPEND
                    };
                    m_writer = new IndexWriter(indexDir, config);
                }
            }
            catch (System.Exception ex)
            {
                Log.Common.LOG_ERROR("VDIndexRepositoryLuceneDeltaQueryUserIndependentReplication.DeltaQueryPrepare", ex);
            }
        }

        public void DeltaQueryFinish()
        {
            try
            {
                m_writer.Commit();
                m_indexSearcherManager.MaybeRefreshBlocking();
            }
            catch (System.Exception ex)
            {
                Log.Common.LOG_ERROR("VDIndexRepositoryLuceneDeltaQueryUserIndependentReplication.DeltaQueryFinish", ex);
            }
        }

        public void DeltaQueryAbort()
        {

            try
            {
                m_writer.Rollback();
            }
            catch (System.Exception ex)
            {
                Log.Common.LOG_ERROR("VDIndexRepositoryLuceneDeltaQueryUserIndependentReplication.DeltaQueryAbort", ex);
            }
            finally
            {
                m_writer = null;
            }
        }

        public bool DeltaQueryAddContact(LDAP.Rfc2251.RfcSearchResultEntry a_entry)
        {
            try
            {
                if (!Mapping.Transfer(m_transferer, a_entry, false, null))
                {
                    return false;
                }

                if (m_transferer.TryGetNextDocument(out Document doc))
                {
                    m_writer.AddDocument(doc);
                }

                return true;
            }
            catch (System.Exception ex)
            {
                Log.Common.LOG_ERROR("VDIndexRepositoryLuceneDeltaQueryUserIndependentReplication.DeltaQueryAddContact", ex);
            }
            return false;
        }

        public bool DeltaQueryUpdateContact(LDAP.Rfc2251.RfcSearchResultEntry a_entry)
        {
            try
            {
                // An update needs an entryID default-search column and a non-empty entryID value
                // in the entry; otherwise it returns false and changes nothing.
                if (!TryGetIndexColumnForDefaultSearch("entryID", out string entryIDSearchColumn) ||
                    !a_entry.TryGetValue("entryID", out IVDValue vdValue) || vdValue.ValueCount == 0)
                {
                    return false;
                }
                string entryID = vdValue.GetStringValue(0);
                if (string.IsNullOrEmpty(entryID))
                {
                    return false;
                }

                // Prepare a new index entry
                if (!Mapping.Transfer(m_transferer, a_entry, false, null))
                {
                    return false;
                }
                if (m_transferer.TryGetNextDocument(out Document doc))
                {
                    // Every document whose entryID column holds this value is deleted and the new
                    // document is added. For example, entryID "42" replaces the older documents
                    // for 42. If no document is produced, nothing is deleted.
                    Term term = new Term(entryIDSearchColumn, entryID);
                    m_writer.DeleteDocuments(term);
                    m_writer.AddDocument(doc);
                }

                return true;
            }
            catch (System.Exception ex)
            {
                Log.Common.LOG_ERROR("VDIndexRepositoryLuceneDeltaQueryUserIndependentReplication.DeltaQueryUpdateContact", ex);
            }
            return false;
        }

        public bool DeltaQueryRemoveContact(string a_entryId)
        {
            try
            {
                // Returns false for an empty id or a missing entryID column. Otherwise it returns
                // true even if no document matched, since DeleteDocuments reports no count.
                if (!TryGetIndexColumnForDefaultSearch("entryID", out string entryIDSearchColumn) || string.IsNullOrEmpty(a_entryId))
                {
                    return false;
                }
                Term term = new Term(entryIDSearchColumn, a_entryId);
                m_writer.DeleteDocuments(term);

                return true;
            }
            catch (System.Exception ex)
            {
                Log.Common.LOG_ERROR("VDIndexRepositoryLuceneDeltaQueryUserIndependentReplication.DeltaQueryRemoveContact", ex);
            }
            return false;
        }

        public int ContactCount
        {
            get
            {
                // Counts the live documents of the searcher last refreshed. Uncommitted writer
                // changes are not included. Returns 0 when no searcher is available or on an
                // error, and releases the searcher in every case.
                IndexSearcher searcher = m_indexSearcherManager.Acquire();
                if (searcher == null)
                {
                    return 0;
                }
                try
                {
                    return searcher.IndexReader.NumDocs;
                }
                catch (System.Exception ex)
                {
                    Log.Common.LOG_ERROR("VDIndexRepositoryLuceneDeltaQueryUserIndependentReplication.ContactCount - get", ex);
                }
                finally
                {
                    m_indexSearcherManager.Release(searcher);                    
                }
                return 0;
            }
        }
        #endregion
    }
    #endregion

}
