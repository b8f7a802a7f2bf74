using System.Collections.Generic;

using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Hands the results of a search job's workers on to the job, one at a time, and stops the
    /// job once its size limit is exceeded. Results of an adapter whose worker has already
    /// finished (its adapter info is removed) are dropped; infrastructure entries come without a
    /// worker and are always passed on.
    /// </summary>
    internal class JobSearchResultProcessor
    {
        private readonly VDJobSearch m_job;
        private readonly HashSet<string> m_adapterNames = new HashSet<string>();
        private readonly object m_sync = new object();
        private int m_resultCountTotal;
        private bool m_sizeLimitExceeded;

        public JobSearchResultProcessor(VDJobSearch a_job)
        {
            m_job = a_job;
        }

        public int ResultCountTotal
        {
            get { lock (m_sync) { return m_resultCountTotal; } }
        }

        public void AddAdapterInfo(VDAdapterBase a_adapter)
        {
            lock (m_sync)
            {
                m_adapterNames.Add(a_adapter.Name);
            }
        }

        public void RemoveAdapterInfo(string a_adapterName)
        {
            lock (m_sync)
            {
                m_adapterNames.Remove(a_adapterName);
            }
        }

        public void ProcessResult(IVDSearchWorker a_worker, RfcSearchResultEntry a_resultEntry)
        {
            lock (m_sync)
            {
                if (m_sizeLimitExceeded || (a_worker != null && !m_adapterNames.Contains(a_worker.Adapter.Name)))
                {
                    return;
                }

                // A size limit of 0 means no limit.
                int sizeLimit = m_job.Request.sizeLimit;
                if (sizeLimit != 0 && m_resultCountTotal >= sizeLimit)
                {
                    m_sizeLimitExceeded = true;
                }
                else
                {
                    m_resultCountTotal++;
                    m_job.OnNewResult(a_resultEntry);
                    return;
                }
            }
            m_job.OnSizeLimitExceeded();
        }
    }
}
