/*
 * Holds the arguments for one MAPI query: the adapter base DN, the store and folder ids, the query
 * itself and a private copy of the field mapping. Evaluate parses the query and builds the
 * request, and turns every failure into an HRESULT-style code. SetRow wraps result rows into
 * records, decoded or not depending on UseDecoder. StartTiming and StopTiming bracket a request,
 * so StartTiming must run first; StopTiming writes the elapsed milliseconds onto the query and
 * logs them.
 */
using System;
using System.Collections.Generic;

using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    class CLTMAPIArguments : ICLTMAPIArguments
    {
        string m_adapterBaseDN;
        IMAPIQuery m_query;

        // transfer control vars
        protected DateTime m_start;
        protected DateTime m_stop;
        /// <summary>
        /// Shared by every instance: each StopTiming call that has a query adds its duration here,
        /// so the field sums all timed queries in the process.
        /// </summary>
        protected static int DebugTotalDur = 0;

        protected bool m_bUseDecoder = true;

        /// <summary>
        /// A null mapping leaves the mapping field unset. Otherwise the instance gets a new
        /// MAPIFieldMapping built from the given one's Mapping, instead of keeping the caller's
        /// object.
        /// </summary>
        public CLTMAPIArguments(MAPIFieldMapping a_mapping) {
            if( a_mapping != null ) {
                this.m_mapping = new MAPIFieldMapping(a_mapping.Mapping);
            }
        }
        #region ICLTMAPIArguments Members

        public string AdapterBaseDN {
            get { return m_adapterBaseDN; }
            set { m_adapterBaseDN = value; }
        }

        public string MapiStoreId { get; set; }

        public string MapiFolderId { get; set; }

        public IMAPIQuery Query {
            get { return m_query; }
            set { m_query = value; }
        }

        /// <summary>
        /// Returns E_INVALIDARG for a null query. It returns E_FAIL when ParseRequest rejects the
        /// query or anything throws, and logs the exception in that case. Otherwise it returns the
        /// result of Create, cast to uint.
        /// </summary>
        public uint Evaluate(IMAPIQuery a_query)
        {
            if (a_query == null)
                return 0x80070057 /*E_INVALIDARG*/;

            uint ret = 0x80004005 /* E_FAIL */;

            try
            {
                if (this.ParseRequest(a_query) == true)
                {
                    ret = (uint)this.Create(a_query);
                }
            } catch (Exception ex) {
                this.logex(
                    "CLTMAPIArguments.Evaluate()",
                    ex
                );
                ret = 0x80004005 /* E_FAIL */;
            }

            return ret;
        }

        public uint Evaluate() {
            return this.Evaluate(this.m_query);
        }

        public bool UseDecoder {
            get {
                return m_bUseDecoder;
            }
            set {
                m_bUseDecoder = value;
            }
        }

        public IVDRecord SetRow(CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol.MAPIMessageSearchResult Row) {
            CLTMAPIRecord acol = new CLTMAPIRecord();
            acol.SetRow(Row, m_bUseDecoder);
            return acol;
        }

        /// <summary>
        /// A null set yields an empty record rather than an error; nRow goes straight to the set's
        /// indexer.
        /// </summary>
        public IVDRecord SetRow(CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol.MAPIMessageSearchResultSet Rows, int nRow)
        {
            CLTMAPIRecord acol = new CLTMAPIRecord();
            if( Rows == null ) {
                return acol;
            }
            acol.SetRow(Rows[nRow], m_bUseDecoder);
            return acol;
        }

        public virtual void StartTiming()
        {
            m_start = DateTime.Now;
        }

        /// <summary>
        /// StartTiming must have set m_start first. Without a query, only m_stop is updated and
        /// nothing is stored or logged. The int cast truncates: 12.7 ms is stored on the query as
        /// 12.7 but is logged and added to the total as 12.
        /// </summary>
        public virtual void StopTiming()
        {
            m_stop = DateTime.Now;
            if (m_query != null)
            {
                m_query.Duration = this.calculateDuration();
                int totalDur = (int)m_query.Duration;
                DebugTotalDur += totalDur;
                string message = string.Format(
                    "Args MAPIQuery duration DUR({0}), EB({1} {2}), ({3})", 
                    totalDur, m_stop.Millisecond, m_start.Millisecond, this.m_start
                );
                this.logd("ArgumentsStopTiming", message);
            }
        }

        /// <summary>
        /// Same as StopTiming() but appends the given id to the log message.
        /// </summary>
        public virtual void StopTiming(int nId)
        {
            m_stop = DateTime.Now;
            if (m_query != null) 
            {
                m_query.Duration = this.calculateDuration();
                int totalDur = (int)m_query.Duration;
                DebugTotalDur += totalDur;
                string message = string.Format(
                    "Args MAPIQuery duration DUR({0}), EB({1} {2}), ({3}, ID({4})",
                    totalDur, m_stop.Millisecond, m_start.Millisecond, this.m_start, nId
                );
                this.logd("ArgumentsStopTiming", message);
            }
        }

        #endregion

        /// <summary>
        /// Makes sure PR_MESSAGE_CLASS is among the requested tags, with an empty string value. The
        /// ContainsKey check keeps a second call from throwing on a duplicate key.
        /// </summary>
        protected override void AddFilterCols(Dictionary<uint, string> tags) {
            if (tags.ContainsKey(0x001A001E /* PR_MESSAGE_CLASS */))
                return;
            tags.Add(0x001A001E /* PR_MESSAGE_CLASS */, "");
        }

        /// <summary>
        /// Returns the time between m_start and m_stop in milliseconds, clamped at 0. If the clock
        /// moved back so that stop reads 50 ms before start, the result is 0 instead of -50.
        /// </summary>
        protected double calculateDuration()
        {
            DateTime start = m_start;
            DateTime stop = m_stop;
            TimeSpan timeSpan = stop - start;
            double duration = timeSpan.TotalMilliseconds;
            if( 0.0 > duration) {
                duration = 0;
            }
            return duration;
        }
    }
}
