/*
 * A Lucene repository variant that hands out LuceneCS search workers built over itself and its
 * adapter. It can also add one LDAP search result entry to the index by turning it into a Lucene
 * document and passing that to FillLuceneIndex.
 */
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Extensions;
using CALBEREL.Atlas.VDir.Filter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Util;

namespace CALBEREL.Atlas.VDir.IndexRepository.Lucene
{
    using Document = global::Lucene.Net.Documents.Document;
    public class VDIndexRepositoryLuceneCS : VDIndexRepositoryLuceneCSBase, IVDIndexRepositoryScanUserIndependent
    {
        public override IVDSearchWorker GetSearchWorker(IVDIndexStrategy a_indexStrategy)
        {
            // The worker shares this repository and m_adapter.
            return new VDIndexSearchWorkerLuceneCS(this, m_adapter);
        }

        public void AddContact(RfcSearchResultEntry a_entry)
        {
            // The document carries the search columns of SetMapping (the search workers query
            // "<attr>_FTS", "<attr>_Cno2Hashcode", ...).
            FillLuceneIndex(CreateDocument(a_entry));
        }
    }
}
