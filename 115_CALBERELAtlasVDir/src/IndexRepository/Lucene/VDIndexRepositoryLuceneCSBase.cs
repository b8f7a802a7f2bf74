/*
 * Builds a Lucene index of directory entries in scans. PrepareScan opens a writer that creates the
 * index, or clears the index if the writer is already open. For each search result, CreateDocument
 * maps the attributes to stored and indexed fields and FillLuceneIndex adds the document.
 * FinishScan commits and refreshes the searcher manager, so later searches see the new index;
 * AbortScan rolls back and drops the writer. FillLuceneIndex, FinishScan and AbortScan use
 * m_writer without a null check, so PrepareScan must succeed first; Deinitialize disposes the
 * writer.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir.Mapping;
using Lucene.Net.Analysis;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Util;
using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.VDir.IndexRepository.Lucene
{
    using Document = global::Lucene.Net.Documents.Document;
    public abstract class VDIndexRepositoryLuceneCSBase : VDIndexRepositoryLuceneBase
    {
        /// <summary>
        /// Created by PrepareScan, kept open across finished scans, and cleared by AbortScan and
        /// Deinitialize.
        /// </summary>
        protected IndexWriter m_writer;

        public override void CreateRepositoryIfNotExistent()
        {
            // nichts zu tun
        }

        public override void DeactivateRepository()
        {
            // nichts zu tun
        }

        public override void Deinitialize()
        {
            try
            {
                if (null != m_writer)
                    m_writer.Dispose();
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR($"{nameof(VDIndexRepositoryLuceneBase)}.{nameof(Deinitialize)}", ex);
            }
            finally
            {
                // Cleared even when disposal fails, so the next PrepareScan creates a new writer.
                m_writer = null;
            }

            base.Deinitialize();
        }

        public void PrepareScan()
        {
            try
            {
                if (m_writer == null)
                {
                    // OpenMode.CREATE makes the new writer replace any existing index in the
                    // directory.
                    var luceneDir = CreateOrOpenLuceneDirectory(LuceneIndexDir, true);
                    var indexWriterConfig = new IndexWriterConfig(LuceneVersion.LUCENE_48, CreateAnalyzer())
                    {
                        OpenMode = OpenMode.CREATE
                    };
                    m_writer = new IndexWriter(luceneDir, indexWriterConfig);
                }
                else
                {
                    // Reusing the open writer, the index is emptied instead; the deletion takes
                    // effect at the commit in FinishScan or is undone by AbortScan.
                    m_writer.DeleteAll();
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged and the exception is not passed on; a failed creation
                // leaves m_writer null.
                Log.Common.LOG_ERROR($"{nameof(VDIndexRepositoryLuceneCSBase)}.{nameof(PrepareScan)}", ResXEngine.Ids_CreateLuceneIndexFailedObj(ex.Message));
                return;
            }
        }

        /// <summary>
        /// Filly dictionary mapping with attributes from the directory
        /// </summary>
        protected Dictionary<string, (bool indexed, string value)> SetMapping(VDir.LDAP.Rfc2251.RfcSearchResultEntry a_resultEntry)
        {
            Dictionary<string, (bool indexed, string value)> mapping = new Dictionary<string, (bool indexed, string value)>();
            // Each attribute may feed several columns. Assignment overwrites, so if two mappings
            // give the same column name, the later check wins.
            AllAttributeNamesWithColumns.ForEach(attributeName =>
            {
                String value = GetValue(a_resultEntry, attributeName);
                // Missing or empty-valued attributes add no column.
                if (value == null)
                    return;

                if (TryGetNotIndexedColumn(attributeName, out String columnName))
                    mapping[columnName] = (false/*not indexed*/, value);

                if (TryGetIndexColumnForDefaultSearch(attributeName, out columnName))
                    mapping[columnName] = (true/*indexed*/, value);

                if (TryGetIndexColumnForFullTextSearch(attributeName, out columnName))
                    mapping[columnName] = (true/*indexed*/, value);

                if (TryGetIndexColumnForPhoneNumberSearch(attributeName, out columnName))
                {
                    // Indexiere einen Hashcode in der Index-Datenbank und ersetze den Wert mit dem wiederhergestellten Hashcode.
                    String originalValue = VDTelephonyServices.Cno2HashcodeReverted(DialParamGuid, value);
                    mapping[columnName] = (true/*indexed*/, originalValue);
                }

                if (TryGetIndexColumnForXmppSearch(attributeName, out columnName))
                {
                    String normalizedValue = RemovePrefix(value, "xmpp:");
                    mapping[columnName] = (true/*indexed*/, normalizedValue);
                }

                if (TryGetIndexColumnForSipSearch(attributeName, out columnName))
                {
                    String normalizedValue = RemovePrefix(value, "sip:", "sips:");
                    mapping[columnName] = (true/*indexed*/, normalizedValue);
                }

                if (TryGetIndexColumnForEMailSearch(attributeName, out columnName))
                {
                    String normalizedValue = RemovePrefix(value, "mailto:");
                    mapping[columnName] = (true/*indexed*/, normalizedValue);
                }
                return;
            }
            );
            return mapping;
        }

        /// <summary>
        /// Entfernt von der Zeichenfolge am Anfang ein Präfix.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="prefix">
        /// Das Präfix ist bereits in Kleinschrift.
        /// </param>
        private static String RemovePrefix(String value, params String[] prefix)
        {
            // The value is lowercased and trimmed even when no prefix matches, for example "Bob "
            // becomes "bob".
            String normalizedValue = value.ToLower().Trim();
            foreach (String itPrefix in prefix)
            {
                // Only the first matching prefix is removed, for example " SIP: 100" becomes "sip:
                // 100" and then "100". "sips:" values do not match "sip:", because their fourth
                // character differs.
                if (normalizedValue.StartsWith(itPrefix))
                {
                    normalizedValue = normalizedValue.Substring(itPrefix.Length);
                    normalizedValue = normalizedValue.Trim();
                    break;
                }
            }

            return normalizedValue.Trim();
        }

        /// <summary>
        /// Get single value from directory dictionary
        /// </summary>
        protected string GetValue(VDir.LDAP.Rfc2251.RfcSearchResultEntry a_resultEntry, String key)
        {
            String value = null;
            a_resultEntry.TryGetValue(key, out IVDValue _value);
            if (_value != null)
            {
                // Multiple values are joined with ", ", so values "a" and "b" give "a, b"; a
                // missing attribute or zero values give null.
                for (int i = 0; i < _value.ValueCount; i++)
                {
                    if (i == 0)
                        value = _value.GetStringValue(i);
                    else
                        value += ", " + _value.GetStringValue(i);
                }
            }
            return value;
        }

        /// <summary>
        /// The index document of a contact: one field per index column of SetMapping (default,
        /// full-text, phone-number hash code, XMPP, SIP and e-mail columns, analyzed by the
        /// writer's per-field analyzer) and the stored-only columns of the not indexed attributes.
        /// </summary>
        protected Document CreateDocument(VDir.LDAP.Rfc2251.RfcSearchResultEntry a_resultEntry)
        {
            var document = new Document();
            foreach (var column in SetMapping(a_resultEntry))
            {
                if (column.Value.indexed)
                {
                    // TextField is analyzed and searchable and also stored; StoredField below is
                    // only stored, so not indexed columns can be read back but not searched.
                    document.Add(new TextField(column.Key, column.Value.value, Field.Store.YES));
                }
                else
                {
                    document.Add(new StoredField(column.Key, column.Value.value));
                }
            }
            return document;
        }

        protected void FillLuceneIndex(Document document)
        {
            try
            {
                // A document that fails to add is skipped without logging, and the scan continues.
                m_writer.AddDocument(document);
            }
            catch
            {
            }
        }

        public void FinishScan()
        {
            try
            {
                // Commit makes the scan's additions, and a preceding DeleteAll, durable.
                m_writer.Commit();
                // Damit sofort wieder gesucht werdeb kann.
                m_indexSearcherManager.MaybeRefreshBlocking();
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR($"{nameof(VDIndexRepositoryLuceneCSBase)}.{nameof(FinishScan)}", ResXEngine.Ids_CreateLuceneIndexFailedObj(ex.Message));
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn die Indexerstellung unterbrochen wurde.
        /// Änderungen am Index wurden wieder zurückgerollt.
        /// </summary>
        public void AbortScan()
        {
            try
            {
                // Rollback discards everything since the last commit and also closes the writer in
                // Lucene, so the field must be cleared for the next PrepareScan.
                m_writer.Rollback();
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR($"{nameof(VDIndexRepositoryLuceneCSBase)}.{nameof(FinishScan)}", ResXEngine.Ids_CreateLuceneIndexFailedObj(ex.Message));
            }
            finally
            {
                m_writer = null;
            }
        }

        protected void CloseIndex(IndexWriter indexWriter, string luceneIndexDir)
        {
            // Disposing closes the given writer; the directory argument is not used.
            indexWriter.Dispose();
        }

        protected void UpdateLuceneIndex(IndexWriter a_writer)
        {
            // Commits only the given writer, not m_writer.
            a_writer.Commit();
        }
    }
}
