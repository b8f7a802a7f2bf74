/*
 * Collects transfer result records as Lucene documents and hands them out in the order they were
 * added. Each wrapper stores every value of a column as a separate field. A wrapper reads a column
 * back by gathering all fields with that name. A separate analyzer turns a whole field value into
 * one lowercased token.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Mapping;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Util;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CALBEREL.Atlas.VDir.IndexRepository.Lucene
{
    using Document = global::Lucene.Net.Documents.Document;
    public class VDLuceneDocumentTransferer : VDTransferer
    {
        protected List<IVDRecord> m_resultList = new List<IVDRecord>();

        public VDLuceneDocumentTransferer(IVDTransferStrategyFactory a_tsf) : base(a_tsf)
        {
        }

        protected override IVDValue CreateEmptyValue(IVDColumn a_column)
        {
            return new VDValue() { Column = a_column };
        }

        public override IVDRecord CreateEmptyResultRecord()
        {
            return new VDLuceneDocumentWrapper(new Document());
        }

        public override void AddRecordToResult(IVDRecord a_record)
        {
            m_resultList.Add(a_record);
        }

        public override List<IVDRecord> Result { get { return m_resultList; } }

        /// <summary>
        /// Drains the result list from the front, so each document is returned once, in insertion
        /// order. An empty list returns false.
        /// </summary>
        public bool TryGetNextDocument(out Document document)
        {
            document = null;

            if (m_resultList.Count == 0)
            {
                return false;
            }

            // A record that is not a document wrapper is still removed and returns true, but with
            // a null document.
            document = (m_resultList[0] as VDLuceneDocumentWrapper)?.Document;
            m_resultList.RemoveAt(0);
            return true;
        }

    }
    public class VDLuceneDocumentWrapper : IVDRecord
    {
        public VDLuceneDocumentWrapper()
        {
        }

        public VDLuceneDocumentWrapper(Document a_doc)
        {
            Document = a_doc;
        }

        public Document Document { get; set; }

        public bool TryGetValue(object a_key, out IVDValue a_value)
        {
            a_value = null;

            if (a_key == null) { return false; }

            string attributeName = a_key.ToString();

            // A multi-valued attribute is stored as several fields with the same name, and all of
            // them are returned here.
            IIndexableField[] fields = Document.GetFields(attributeName);

            if (fields.Length == 0)
            {
                return false;
            }

            IEnumerable<string> values = fields.Select(field => field.GetStringValue());

            a_value = new VDValue(attributeName, values);

            return true;
        }

        public void AddValue(IVDValue a_value)
        {
            string attributeName = a_value.Column.ID.ToString();

            for (var iCounter = 0; iCounter < a_value.ValueCount; iCounter++)
            {
                // Indexed columns become tokenized stored text fields. All other columns are
                // stored without indexing. Three values produce three fields.
                Document.Add(new Field(attributeName, a_value.GetStringValue(iCounter), 
                    a_value.Column.IsIndexed ? TextField.TYPE_STORED : StoredField.TYPE));
            }


        }

        public bool TryGetValue(object a_key, out IVDValue a_value, object a_param)
        {
            return TryGetValue(a_key, out a_value);
        }
    }
    class KeywordLowercaseAnalyzer : Analyzer
    {
        protected override TokenStreamComponents CreateComponents(string fieldName, System.IO.TextReader reader)
        {
            // The keyword tokenizer emits the whole input as a single token, so "Smith, John" is
            // indexed as "smith, john".
            var source = new KeywordTokenizer(reader);
            LowerCaseFilter result = new LowerCaseFilter(LuceneVersion.LUCENE_48, source);

            return new TokenStreamComponents(source, result);
        }
    }
}
