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
    public class VDIndexRepositoryLuceneCS : VDIndexRepositoryLuceneCSBase, IVDIndexRepositoryScanUserIndependent
    {
        public override IVDSearchWorker GetSearchWorker(IVDIndexStrategy a_indexStrategy)
        {
            // The strategy argument is not used; every worker gets this repository and its
            // adapter.
            return new VDIndexSearchWorkerLuceneCS(this, m_adapter);
        }

        public void AddContact(RfcSearchResultEntry a_entry)
        {
            // Entries the mapping does not transfer are skipped and nothing is added to the index.
            if (!Mapping.Transfer(m_transferer, a_entry, false, null))
                return;
            Document document;
            // Only the first document the transferer yields for this entry is indexed.
            if (m_transferer.TryGetNextDocument(out document))
                FillLuceneIndex(document);
        }
    }
}
