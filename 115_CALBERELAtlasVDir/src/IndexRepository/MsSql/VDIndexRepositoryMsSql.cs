/*
 * Stores LDAP contact entries in Microsoft SQL Server index tables and answers LDAP search
 * requests against them. The repository classes choose the table columns and indexes and buffer
 * mapped entries for bulk copy. Each search worker takes exactly one request, adjusts its size
 * limit in the base Execute, then builds a parameterised SELECT on a thread-pool thread and raises
 * OnNewResult once per matching row. Workers share a State that is set under a lock and announced
 * through OnStateChange, and DurationIndex adds up only the time spent in database calls. When the
 * first query finds nothing and the filter is a phone-number search on a fuzzy-search adapter, a
 * second query runs with phone-number conversion and its hits are marked as fuzzy matches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir.IndexRepository.MsSql
{
    /// <summary>
    /// Repository variant whose table holds only the schema's indexed attributes; AddContact fills
    /// BulkDataTable from mapped LDAP entries, and GetSearchWorker returns a worker that reports
    /// matching entries by DN only.
    /// </summary>
    public class VDIndexRepositoryMsSqlCS : VDIndexRepositoryMsSqlBase, IVDIndexRepositoryScanUserIndependent
    {
        /// <summary>
        /// Builds the indexed column list from the schema's indexed attributes, dropping entryID
        /// and recordInfo and adding a companion column after each phone-number attribute. Example:
        /// indexed attributes entryID, telephoneNumber (with PhoneNumberSearch) and cn give
        /// ["telephoneNumber", "telephoneNumber_Cno2Hashcode", "cn"].
        /// </summary>
        protected override List<string> GetColumnNamesForIndex()
        {
            List<string> allIndexedColumns = new List<string>();
            foreach (VDConfigSchemaAttribute indexedAttribute in m_adapter.Schema.GetIndexedAttributes())
            {
                // The two meta-attribute checks ignore case, but the duplicate check uses
                // List.Contains with ordinal, case-sensitive comparison, so "cn" and "CN" would
                // both be added.
                if (// ignore meta ldap attributes
                    !String.Equals(indexedAttribute.AttributeName, "entryID", StringComparison.InvariantCultureIgnoreCase)
                        && !String.Equals(indexedAttribute.AttributeName, "recordInfo", StringComparison.InvariantCultureIgnoreCase)
                        // avoid duplicate names
                        && !allIndexedColumns.Contains(indexedAttribute.AttributeName))
                {
                    allIndexedColumns.Add(indexedAttribute.AttributeName);

                    if (indexedAttribute.Flags.HasFlag(AttributeFlags.PhoneNumberSearch)) // reverse conversion of phonenumbers into integer (for faster search)
                    {
                        // The companion column is placed directly after its source attribute and
                        // is added only once, because the duplicate check above has already let
                        // the source attribute through.
                        allIndexedColumns.Add(indexedAttribute.AttributeName + "_Cno2Hashcode");
                    }
                }
            }
            return allIndexedColumns;
        }

        /// <summary>
        /// In this variant the table columns are exactly the indexed attributes, in schema order.
        /// </summary>
        protected override List<VDConfigSchemaAttribute> GetAttributesForTableColumns()
        {
            return m_adapter.Schema.GetIndexedAttributes().ToList();
        }

        /// <summary>
        /// The strategy argument is not used; each call creates a new worker bound to this
        /// repository and its adapter.
        /// </summary>
        public override IVDSearchWorker GetSearchWorker(IVDIndexStrategy a_indexStrategy)
        {
            return new VDIndexSearchWorkerMsSqlCS(this, m_adapter);
        }

        /// <summary>
        /// Buffers one LDAP entry as a row for bulk copy and flushes the buffer when it reaches
        /// BulkCopyBlockSize; rows below that size stay in BulkDataTable.
        /// </summary>
        public void AddContact(RfcSearchResultEntry a_entry)
        {
            Mapping.IVDValue entryIDValue;
            // An entry without an entryID is dropped, because search results rebuild their DN from
            // the entryID column.
            if (!a_entry.attributes.TryGetValue("entryID", out entryIDValue))
            {
                return;
            }

            // When the mapping transfer fails, the entry is skipped and nothing is added; on
            // success the mapped row is in m_transferer.ResultRow.
            if (!m_mapping.Transfer(m_transferer, a_entry, false, BulkDataTable))
            {
                return;
            }

            BulkDataTable.Rows.Add(m_transferer.ResultRow);

            // With a block size of 1000, the thousandth buffered row triggers ExecuteBulkCopy.
            if (BulkDataTable.Rows.Count >= BulkCopyBlockSize)
            {
                ExecuteBulkCopy();
            }
        }
    }

    /// <summary>
    /// Repository variant that stores every schema attribute, so its search worker can return
    /// complete entries straight from the table instead of DNs alone.
    /// </summary>
    internal class VDIndexRepositoryMsSqlCSR : VDIndexRepositoryMsSqlCS
    {
        public VDIndexRepositoryMsSqlCSR()

        {
            // Installs the image value handler on the shared transferer before any entry is
            // transferred, so mapped rows are built through it.
            m_transferer.SetValueHandler(new Mapping.VDTransferersValueHandlerImages());
        }

        /// <summary>
        /// All schema attributes become columns, not only the indexed ones, because
        /// VDIndexSearchWorkerMsSqlCSR reads whole rows with SELECT *.
        /// </summary>
        protected override List<VDConfigSchemaAttribute> GetAttributesForTableColumns()
        {
            return m_adapter.Schema.Attributes.ToList();
        }

        /// <summary>
        /// Adds an index named IX_entryID over the entryID column to the indexes the base class
        /// defines for the table.
        /// </summary>
        protected override List<ATMSSQLIndexInfo> GetTableIndexInfos(string a_tableName)
        {
            List<ATMSSQLIndexInfo> indexInfos = base.GetTableIndexInfos(a_tableName);
            
            indexInfos.Add(new ATMSSQLIndexInfo(
                "IX_entryID",
                a_tableName,
                new[] { new ATMSSQLIndexInfo.ATMSSQLIndexInfoElement("entryID", true) },
                false));

            return indexInfos;
        }

        /// <summary>
        /// Returns the worker that returns whole attribute rows and checks whether the request's
        /// base DN points at this adapter.
        /// </summary>
        public override IVDSearchWorker GetSearchWorker(IVDIndexStrategy a_indexStrategy)
        {
            return new VDIndexSearchWorkerMsSqlCSR(this, m_adapter);
        }
    }

    /// <summary>
    /// Shared search-worker state: lifecycle State with change notification, error text, index
    /// timing and the request-count and size-limit checks done before a derived worker starts its
    /// background search.
    /// </summary>
    internal class VDIndexSearchWorkerMsSqlBase : IVDSearchWorker
    {
        /// <summary>
        /// Started and stopped only around ExecuteReader and Read calls, so the elapsed time covers
        /// database work and not result handling.
        /// </summary>
        protected readonly Stopwatch m_durationIndex = new Stopwatch();

        /// <summary>
        /// Set from the exception message when a search fails; read through GetErrorMsg and cleared
        /// by Reset.
        /// </summary>
        protected string m_errorMsg = String.Empty;

        protected VDAdapterBase m_adapter;
        protected VDIndexRepositoryMsSqlBase m_repository;

        protected VDIndexSearchWorkerMsSqlBase(VDIndexRepositoryMsSqlBase a_repository, VDAdapterBase a_adapter)
        {
            m_repository = a_repository;
            m_adapter = a_adapter;
            // Execute acts only while State is Initialized, so this constructor puts every new
            // worker in that state.
            State = VDSearchWorker_State.Initialized;
        }

        private VDSearchWorker_State m_state;
        private readonly object m_stateLock = new object();

        public VDAdapterBase Adapter
        {
            get { return m_adapter; }
        }

        /// <summary>
        /// The state is written by the caller's thread (Working, Canceled) and by the pool thread
        /// (Completed, Failed), so writes go through a lock.
        /// </summary>
        public VDSearchWorker_State State
        {
            get
            {
                return m_state;
            }
            // The new value is captured inside the lock and the event is raised outside it, so
            // handlers cannot block other state changes and each handler receives the value this
            // call set.
            protected set
            {
                VDSearchWorker_State l_state;

                lock (m_stateLock)
                {
                    m_state = value;
                    l_state = m_state;
                }

                if (OnStateChange != null)
                {
                    OnStateChange(this, l_state);
                }
            }
        }

        /// <summary>
        /// Only when the worker is still Initialized and exactly one request is given, replaces
        /// each request's sizeLimit with a positive best-priority limit from its filter and resets
        /// the index stopwatch.
        /// </summary>
        public virtual void Execute(List<RfcSearchRequest> a_requests)
        {
            if (State != VDSearchWorker_State.Initialized)
            {
                return;
            }

            // MaxNumberRequestsAggregatable is 1, so only a list of exactly one request passes;
            // null, empty or longer lists return without change.
            if (a_requests == null
                || a_requests.Count == 0 || a_requests.Count > MaxNumberRequestsAggregatable)
            {
                return;
            }

            foreach (RfcSearchRequest request in a_requests)
            {
                // A result of 0 leaves the request's own sizeLimit unchanged; a positive value
                // replaces it, for example 10 makes the database query select TOP 11.
                int prioModifier = GetBestPrioSearchModifier(request);
                if (prioModifier > 0)
                {
                    request.sizeLimit = prioModifier;
                }
            }

            // The reset makes DurationIndex cover only this search, since the stopwatch
            // accumulates across Start/Stop pairs.
            m_durationIndex.Reset();
        }

        /// <summary>
        /// Every worker in this file handles one request per Execute call.
        /// </summary>
        public int MaxNumberRequestsAggregatable
        {
            get { return 1; }
        }

        /// <summary>
        /// Only sets the state; the row loops in SearchInIndex check for Canceled before each row
        /// and return, leaving the state Canceled.
        /// </summary>
        public void CancelOperation()
        {
            State = VDSearchWorker_State.Canceled;
        }

        public string GetErrorMsg()
        {
            return m_errorMsg;
        }

        /// <summary>
        /// Clears only the error message; State is not returned to Initialized.
        /// </summary>
        public void Reset()
        {
            m_errorMsg = string.Empty;    
        }

        public event VDSearchWorker_NewResultDelegate OnNewResult;

        public event VDSearchWorker_StateDelegate OnStateChange;

        /// <summary>
        /// Total milliseconds of the timed database calls of the current search, including both
        /// query passes when the phone-number fallback runs.
        /// </summary>
        public double DurationIndex
        {
            get { return m_durationIndex.ElapsedMilliseconds; }
        }

        /// <summary>
        /// The whole search is counted in DurationIndex, so this reports zero.
        /// </summary>
        public double DurationDB
        {
            get { return 0; }
        }

        /// <summary>
        /// Called from the thread-pool thread, so OnNewResult handlers run on that thread, one call
        /// per returned entry.
        /// </summary>
        protected void FireOnNewResult(IVDSearchWorker a_worker, RfcSearchResultEntry a_resultEntry)
        {
            if (OnNewResult != null)
            {
                OnNewResult(a_worker, a_resultEntry);
            }
        }
        /// <summary>
        /// Reads a result limit from the search filter: it takes the first extensible match with
        /// this OID, splits its assertion value at commas and looks at each part that starts with
        /// BEST_PRIO. A bare BEST_PRIO part yields 0; a part with a number after the prefix yields
        /// that number. Later parts overwrite earlier ones, so with BEST_PRIO followed by "5" and
        /// later BEST_PRIO followed by "20", the result is 20.
        /// </summary>
        private int GetBestPrioSearchModifier(RfcSearchRequest a_request)
        {
            int prioModifier = 0;
            try
            {
                if (a_request.filter != null)
                {
                    var matchingRules = a_request.filter.GetExtensibleMatch("1.3.6.1.4.1.453.33.335");
                    if (matchingRules != null && matchingRules.Count > 0)
                    {
                        var modifier = matchingRules[0].AssertionValue;
                        if (!string.IsNullOrEmpty(modifier))
                        {
                            var modifierParts = modifier.Split(',');
                            foreach (var modpart in modifierParts)
                            {
                                if (!string.IsNullOrEmpty(modpart)
                                    && modpart.StartsWith(Filter.VDSearchModifierFilterHelper.BEST_PRIO))
                                {
                                    // A bare prefix resets the result to 0, which leaves the
                                    // request's own sizeLimit in effect.
                                    if (modpart == Filter.VDSearchModifierFilterHelper.BEST_PRIO)
                                    {
                                        prioModifier = 0;
                                    }
                                    else
                                    {
                                        int searchLimit;
                                        // The text after the prefix must parse as an int; when it
                                        // does not, the value from any earlier part stays.
                                        if (int.TryParse(modpart.Substring(Filter.VDSearchModifierFilterHelper.BEST_PRIO.Length, modpart.Length - Filter.VDSearchModifierFilterHelper.BEST_PRIO.Length), out searchLimit))
                                        {
                                            prioModifier = searchLimit;
                                        }
                                    }
                                }
                            }
                        }

                    }
                }

            }
            catch
            {
                // Any exception during filter inspection yields 0, so a malformed filter leaves
                // the request's size limit alone.
                prioModifier = 0;
            }
            return prioModifier;
        }
    }

    /// <summary>
    /// Worker that searches the index table by filter and returns each hit as a DN with only
    /// fuzzyMatch and priority attributes.
    /// </summary>
    internal class VDIndexSearchWorkerMsSqlCS : VDIndexSearchWorkerMsSqlBase
    {

        public VDIndexSearchWorkerMsSqlCS(VDIndexRepositoryMsSqlBase a_repository, VDAdapterBase a_adapter)
            : base(a_repository, a_adapter)
        { }

        /// <summary>
        /// Runs the base checks first so sizeLimit already holds any best-priority limit when the
        /// background search reads it, then queues that search for the single request.
        /// </summary>
        public override void Execute(List<RfcSearchRequest> a_requests)
        {
            base.Execute(a_requests); // don't remove this line, it sets a prio modifier eventually

            if (a_requests == null
                || a_requests.Count == 0 || a_requests.Count > MaxNumberRequestsAggregatable)
            {
                return;
            }
            // Working is set before queueing, so it is announced before the pool thread can set
            // Completed or Failed.
            State = VDSearchWorker_State.Working;
            System.Threading.ThreadPool.QueueUserWorkItem(SearchInIndex, a_requests[0]);
        }

        /// <summary>
        /// Runs on a thread-pool thread: queries entryIDs matching the request filter, retries once
        /// with phone-number conversion when allowed, then raises one result per non-empty entryID
        /// up to the size limit and finishes with Completed, Failed or an early return on Canceled.
        /// </summary>
        private void SearchInIndex(object a_obj)
        {
            // Clears the authentication call context on the pool thread before any database
            // access.
            Atlas.Security.AuthenticationCallContext.DeleteContext();

            var l_request = a_obj as RfcSearchRequest;
            // A work item that is not a search request ends as Completed with no results.
            if (l_request == null)
            {
                State = VDSearchWorker_State.Completed;
                return;
            }

            IDataReader l_dataReader = null;
            SqlCommand l_sqlCommand = null;

            try
            {
                int l_dbLimit = 0;
                if (l_request.sizeLimit != 0)
                {
                    // The query fetches one row more than sizeLimit, for example sizeLimit 50
                    // gives TOP 51; a sizeLimit of int.MaxValue stays int.MaxValue so the +1
                    // cannot overflow, and 0 means no TOP clause.
                    l_dbLimit = l_request.sizeLimit >= int.MaxValue
                        ? int.MaxValue
                        : l_request.sizeLimit + 1;
                }

                ATDataConnection l_dataConnection = ATDataServices.GetDBConnection(m_repository.DBIdentifier);
                // The connection is disposed when the block ends, including when a return or
                // exception leaves it.
                using (SqlConnection l_sqlConnection = l_dataConnection.SqlConnection)
                {
                    using (l_dataConnection.StartDataAccess(true))
                    {
                        using (l_sqlCommand = new SqlCommand() { Connection = l_sqlConnection })
                        {
                            Boolean l_tryIndexSearchWithPhoneNumberConversion = false;

                            Boolean l_readRecords;

                            // Runs at most twice: the first pass without phone-number conversion,
                            // and a second pass with it only when the first pass found no rows.
                            do
                            {
                                var l_searchStatement = new StringBuilder("SELECT ");

                                if (l_dbLimit != 0)
                                {
                                    l_searchStatement.AppendFormat("TOP {0} ", l_dbLimit);
                                }
                                l_searchStatement.Append("entryID");
                                l_searchStatement.Append(" FROM ");
                                l_searchStatement.Append(m_repository.IndexTableNameForSearch);

                                // A new generator on each pass builds the condition and its
                                // SqlParameters for the current conversion mode.
                                var l_filterGenerator = new MsSqlIndexFilterGenerator(m_repository, l_tryIndexSearchWithPhoneNumberConversion);
                                String l_filter = l_filterGenerator.Create(l_request.filter);
                                if (!String.IsNullOrEmpty(l_filter))
                                {
                                    l_searchStatement.Append(" WHERE ");
                                    l_searchStatement.Append(l_filter);
                                    
                                    //Add the parameters to the current Command
                                    l_sqlCommand.Parameters.Clear();
                                    // Parameters are cleared before adding, so the second pass
                                    // does not keep the first pass's parameters alongside its own.
                                    l_sqlCommand.Parameters.AddRange(l_filterGenerator.Parameters.ToArray());
                                }


                                // build the select statement command
                                l_sqlCommand.CommandText = l_searchStatement.ToString();

                                // Only ExecuteReader and the first Read are timed; the stopwatch
                                // keeps its earlier total.
                                m_durationIndex.Start();
                                l_dataReader = l_sqlCommand.ExecuteReader();
                                l_readRecords = l_dataReader.Read();
                                m_durationIndex.Stop();

                                // The reader stays open here, positioned on the first row, which
                                // the result loop below handles before reading further.
                                if (l_readRecords) // if matching records found take it
                                {
                                    break;
                                }
                                // close reader if there are no matching rows
                                if (!l_dataReader.IsClosed)
                                {
                                    l_dataReader.Close();
                                }

                             
                                // if we got here no matching records found
                                // do another search with reverse phonenumber conversion but only if the filter is a valid phone number
                                // and if the queryString has at least one digit
                                if (l_tryIndexSearchWithPhoneNumberConversion || !m_adapter.UseFuzzySearch || !l_filterGenerator.IsPhoneNumberSearch)
                                {
                                    break;
                                }
                                // The next pass builds the filter with conversion enabled, and its
                                // hits carry fuzzyMatch True and priority 100.
                                l_tryIndexSearchWithPhoneNumberConversion = true;

                            } while (!l_readRecords);
                            
                            // The reader is closed only when the last pass found no rows, so this
                            // ends the search with no results.
                            if (l_dataReader.IsClosed) // if datatreader is already closed because there are no records all results are found
                            {
                                State = VDSearchWorker_State.Completed;
                                return;
                            }

                            // Counts emitted results against l_dbLimit; rows with an empty entryID
                            // are not counted.
                            int l_limitCounter = 0;
                            int entryIDOrdinal = l_dataReader.GetOrdinal("entryID");
                            do
                            {
                                // Checked once per row, so cancellation takes effect before the
                                // next result; State stays Canceled and the finally block closes
                                // the reader.
                                if (State == VDSearchWorker_State.Canceled)
                                {
                                    return;
                                }

                                // With sizeLimit 50 (l_dbLimit 51), this stops after 51 emitted
                                // results; with l_dbLimit 0 there is no limit.
                                if (l_limitCounter >= l_dbLimit
                                    && l_dbLimit != 0)
                                {
                                    break;
                                }

                                var l_entryID = l_dataReader.GetString(entryIDOrdinal);

                                // Rows with an empty entryID produce no result and do not count
                                // toward the limit.
                                if (!string.IsNullOrEmpty(l_entryID))
                                {
                                    // The result DN is the adapter's DN with an entryID RDN added,
                                    // built from the stored entryID value.
                                    var l_dn = new RfcLdapDN(m_adapter.DN, "entryID", l_entryID, true);

                                    var l_partialAttributeList = new RfcPartialAttributeList(2);
                                    // fuzzyMatch is "True" for second-pass hits and "False"
                                    // otherwise; priority is fixed at "100" for second-pass hits
                                    // and the adapter's priority for first-pass hits.
                                    l_partialAttributeList.add(new RfcPartialAttribute("fuzzyMatch", l_tryIndexSearchWithPhoneNumberConversion.ToString(CultureInfo.InvariantCulture)));
                                    l_partialAttributeList.add(new RfcPartialAttribute("priority", l_tryIndexSearchWithPhoneNumberConversion ? "100" : m_adapter.Priority.ToString()));

                                    var l_resultEntry = new RfcSearchResultEntry(l_dn, l_partialAttributeList);

                                    FireOnNewResult(this, l_resultEntry);

                                    l_limitCounter = l_limitCounter + 1;

                                }

                                // Each further Read is timed, so DurationIndex includes the time
                                // spent streaming rows.
                                m_durationIndex.Start();
                                l_readRecords = l_dataReader.Read();
                                m_durationIndex.Stop();
                            } while (l_readRecords);

                            // Reached after the last row or the size-limit break, and only if the
                            // search was not canceled.
                            State = VDSearchWorker_State.Completed;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in connecting, querying or reading sets Failed and stores the
                // message for GetErrorMsg.
                State = VDSearchWorker_State.Failed;
                m_errorMsg = e.Message;
                // The text is "empty" when the failure happened before the command object was
                // created.
                var sqlCommand = l_sqlCommand != null ? l_sqlCommand.CommandText : "empty";
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.IndexRepository.MsSql.VDIndexSearchWorkerMsSqlCS.SearchInIndex", new ATFormatString("Failed Command: {0}. Exception: {1}", sqlCommand, e.ToString()));
            }
            finally
            {
                // The reader is closed on every exit path, including the cancel return and
                // exceptions.
                if (l_dataReader != null && !l_dataReader.IsClosed)
                {
                    l_dataReader.Close();
                }
                // Stops the stopwatch if an exception was thrown between a Start and its Stop.
                m_durationIndex.Stop();
            }
        }

    }

    /// <summary>
    /// Worker that limits every query to one index id, taken from the requesting principal's user
    /// info, before applying the LDAP filter.
    /// </summary>
    internal class VDIndexSearchWorkerMsSqlCSPA : VDIndexSearchWorkerMsSqlBase
    {
        /// <summary>
        /// Set by Execute before the search is queued and read by SearchInIndex on the pool thread.
        /// </summary>
        private int m_indexId;

        private VDIndexStrategyCSPA m_strategy;

        public VDIndexSearchWorkerMsSqlCSPA(VDIndexStrategyCSPA a_indexStrategy, VDIndexRepositoryMsSqlBase a_repository, VDAdapterBase a_adapter)
            : base(a_repository, a_adapter)
        {
            m_strategy = a_indexStrategy;
        }

        /// <summary>
        /// After the base checks, resolves the principal's user info through the strategy, queues
        /// index events when that user has no index yet, stores the index id and starts the
        /// background search.
        /// </summary>
        public override void Execute(List<RfcSearchRequest> a_requests)
        {
            base.Execute(a_requests); // don't remove this line, it sets a prio modifier eventually

            if (a_requests == null
                || a_requests.Count == 0 || a_requests.Count > MaxNumberRequestsAggregatable)
            {
                return;
            }

            // A principal for which no user info can be created or updated sets Failed, and no
            // search is queued.
            VDIndexUserInfoCSPA userInfo = m_strategy.CreateOrUpdateUserInfoFromPrincipal(a_requests[0].Principal);

            if (userInfo == null)
            {
                State = VDSearchWorker_State.Failed;
                return;
            }

            // The user's events are queued through the strategy, and the search still runs with
            // whatever IndexId the user info holds.
            if (!userInfo.HasIndex)
            {
                m_strategy.EnqueueEvents(new List<VDIndexUserInfoCSPA>() { userInfo }, true);
            }

            m_indexId = userInfo.IndexId;

            State = VDSearchWorker_State.Working;
            System.Threading.ThreadPool.QueueUserWorkItem(SearchInIndex, a_requests[0]);
        }

        /// <summary>
        /// Same two-pass query, size limit and result handling as the CS worker, except that every
        /// query carries an IndexId condition.
        /// </summary>
        private void SearchInIndex(object a_obj)
        {
            Atlas.Security.AuthenticationCallContext.DeleteContext();

            var l_request = a_obj as RfcSearchRequest;

            if (l_request == null)
            {
                State = VDSearchWorker_State.Completed;
                return;
            }

            IDataReader l_dataReader = null;
            SqlCommand l_sqlCommand = null;

            try
            {
                // sizeLimit 50 gives TOP 51; int.MaxValue stays int.MaxValue, and 0 adds no TOP
                // clause.
                int l_dbLimit = 0;
                if (l_request.sizeLimit != 0)
                {
                    l_dbLimit = l_request.sizeLimit >= int.MaxValue
                        ? int.MaxValue
                        : l_request.sizeLimit + 1;
                }

                ATDataConnection l_dataConnection = ATDataServices.GetDBConnection(m_repository.DBIdentifier);
                using (SqlConnection l_sqlConnection = l_dataConnection.SqlConnection)
                {
                    using (l_dataConnection.StartDataAccess(true))
                    {
                        using (l_sqlCommand = new SqlCommand() { Connection = l_sqlConnection })
                        {
                            Boolean l_tryIndexSearchWithPhoneNumberConversion = false;

                            Boolean l_readRecords;

                            do
                            {

                                var l_searchStatement = new StringBuilder("SELECT ");

                                if (l_dbLimit != 0)
                                {
                                    l_searchStatement.AppendFormat("TOP {0} ", l_dbLimit);
                                }
                                l_searchStatement.Append("entryID");
                                l_searchStatement.Append(" FROM ");
                                l_searchStatement.Append(m_repository.IndexTableNameForSearch);

                                // The IndexId condition is always present, so the LDAP filter
                                // condition, when any, is joined to it with AND instead of
                                // starting the WHERE clause; for index id 7 and a filter the text
                                // reads "WHERE IndexId=7 AND ...".
                                l_searchStatement.Append(" WHERE ");
                                l_searchStatement.Append("IndexId");           // Filter by index
                                l_searchStatement.Append("=");
                                // The index id is an int written into the statement text rather
                                // than passed as a SqlParameter.
                                l_searchStatement.Append(m_indexId);

                                var l_filterGenerator = new MsSqlIndexFilterGenerator(m_repository, l_tryIndexSearchWithPhoneNumberConversion);
                                String l_filter = l_filterGenerator.Create(l_request.filter);
                                if (!String.IsNullOrEmpty(l_filter))
                                {
                                    l_searchStatement.Append(" AND ");
                                    l_searchStatement.Append(l_filter);

                                    //Add the parameters to the current Command
                                    l_sqlCommand.Parameters.Clear();
                                    // Cleared first so a second pass carries only its own filter
                                    // parameters.
                                    l_sqlCommand.Parameters.AddRange(l_filterGenerator.Parameters.ToArray());
                                }


                                // build the select statement command
                                l_sqlCommand.CommandText = l_searchStatement.ToString();

                                m_durationIndex.Start();
                                l_dataReader = l_sqlCommand.ExecuteReader();
                                l_readRecords = l_dataReader.Read();
                                m_durationIndex.Stop();

                                if (l_readRecords) // if matching records found take it
                                {
                                    break;
                                }
                                // close reader if there are no matching rows
                                if (!l_dataReader.IsClosed)
                                {
                                    l_dataReader.Close();
                                }


                                // if we got here no matching records found
                                // do another search with reverse phonenumber conversion but only if the filter is a valid phone number
                                // and if the queryString has at least one digit
                                if (l_tryIndexSearchWithPhoneNumberConversion || !m_adapter.UseFuzzySearch || !l_filterGenerator.IsPhoneNumberSearch)
                                {
                                    break;
                                }
                                // The next pass builds the filter with phone-number conversion;
                                // its hits get priority 100 and fuzzyMatch True.
                                l_tryIndexSearchWithPhoneNumberConversion = true;

                            } while (!l_readRecords);

                            // A closed reader means the last pass matched nothing for this index
                            // id.
                            if (l_dataReader.IsClosed) // if datatreader is already closed because there are no records all results are found
                            {
                                State = VDSearchWorker_State.Completed;
                                return;
                            }

                            int l_limitCounter = 0;
                            int entryIDOrdinal = l_dataReader.GetOrdinal("entryID");

                            do
                            {
                                // Canceled is checked before each row; returning leaves State
                                // Canceled and the finally block closes the reader.
                                if (State == VDSearchWorker_State.Canceled)
                                {
                                    return;
                                }

                                // Stops once l_dbLimit results are emitted, for example 51 when
                                // sizeLimit is 50.
                                if (l_limitCounter >= l_dbLimit
                                    && l_dbLimit != 0)
                                {
                                    break;
                                }

                                // Only the entryID column is selected, so the result carries no
                                // stored attribute values.
                                var l_entryID = l_dataReader.GetString(entryIDOrdinal);

                                if (!string.IsNullOrEmpty(l_entryID))
                                {
                                    var l_dn = new RfcLdapDN(m_adapter.DN, "entryID", l_entryID, true);

                                    var l_partialAttributeList = new RfcPartialAttributeList(2);
                                    // Second-pass hits are marked fuzzyMatch True and priority
                                    // 100; first-pass hits use False and the adapter's priority.
                                    l_partialAttributeList.add(new RfcPartialAttribute("fuzzyMatch", l_tryIndexSearchWithPhoneNumberConversion.ToString(CultureInfo.InvariantCulture)));
                                    l_partialAttributeList.add(new RfcPartialAttribute("priority", l_tryIndexSearchWithPhoneNumberConversion ? "100" : m_adapter.Priority.ToString()));

                                    var l_resultEntry = new RfcSearchResultEntry(l_dn, l_partialAttributeList);

                                    FireOnNewResult(this, l_resultEntry);

                                    l_limitCounter = l_limitCounter + 1;

                                }

                                m_durationIndex.Start();
                                l_readRecords = l_dataReader.Read();
                                m_durationIndex.Stop();
                            } while (l_readRecords);

                            // Reached only when reading ended without cancellation.
                            State = VDSearchWorker_State.Completed;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Failures set Failed, store the message and log the command text, or "empty" when
                // no command was created yet.
                State = VDSearchWorker_State.Failed;
                m_errorMsg = e.Message;
                var sqlCommand = l_sqlCommand != null ? l_sqlCommand.CommandText : "empty";
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.IndexRepository.MsSql.VDIndexSearchWorkerMsSqlCSPA.SearchInIndex", new ATFormatString("Failed Command: {0}. Exception: {1}", sqlCommand, e.ToString()));
            }
            finally
            {
                // Runs on every exit, closing the reader left open by a cancel return, the limit
                // break or an exception.
                if (l_dataReader != null && !l_dataReader.IsClosed)
                {
                    l_dataReader.Close();
                }
                m_durationIndex.Stop();
            }
        }
    }

    /// <summary>
    /// Worker that reads whole rows from the full-record table and returns each entry with all its
    /// mapped attributes, after checking that the request's base DN and scope address this adapter.
    /// </summary>
    internal class VDIndexSearchWorkerMsSqlCSR : VDIndexSearchWorkerMsSqlBase
    {

        public VDIndexSearchWorkerMsSqlCSR(VDIndexRepositoryMsSqlBase a_repository, VDAdapterBase a_adapter)
            : base(a_repository, a_adapter)
        { }

        /// <summary>
        /// After the base checks, decides from the base DN and scope whether the request reaches
        /// this adapter's entries; when it does not, the worker completes at once with no results.
        /// </summary>
        public override void Execute(List<RfcSearchRequest> a_requests)
        {
            base.Execute(a_requests); // don't remove this line, it sets a prio modifier eventually

            if (a_requests == null
                || a_requests.Count == 0 || a_requests.Count > MaxNumberRequestsAggregatable)
            {
                return;
            }

            var l_request = a_requests[0];

            // Lists the RDNs of the request's base DN relative to the adapter's DN; a count of 0
            // or 1 is required below.
            var l_relativeRDN = l_request.baseObject.GetRelativeRDNList(m_adapter.DN);

            bool l_request_point_to_this_adapter = false;

            if (l_relativeRDN.Count <= 1)
            {
                // SCOPE_BASE is accepted only with exactly one relative RDN, SCOPE_ONE only when
                // the request DN equals the adapter DN, and SCOPE_SUB at either count.
                if ((l_request.scope == Novell.Directory.Ldap.LdapConnection.SCOPE_BASE && l_relativeRDN.Count == 1) || 
                    (l_request.scope == Novell.Directory.Ldap.LdapConnection.SCOPE_ONE && l_request.getRequestDN() == m_adapter.DN) || 
                    (l_request.scope == Novell.Directory.Ldap.LdapConnection.SCOPE_SUB))
                {
                    l_request_point_to_this_adapter = true;
                }
            }

            if (!l_request_point_to_this_adapter)
            {
                // Completed without Working means the caller sees the worker finish with no
                // results and no background work.
                State = VDSearchWorker_State.Completed;
                return;
            }

            State = VDSearchWorker_State.Working;
            System.Threading.ThreadPool.QueueUserWorkItem(SearchInIndex, l_request);
        }

        /// <summary>
        /// Runs on a thread-pool thread: selects whole rows, narrows them to one entry when the
        /// base DN has one relative RDN, retries once with phone-number conversion when allowed,
        /// and builds each result from the mapped columns present in the table.
        /// </summary>
        private void SearchInIndex(object a_obj)
        {
            Atlas.Security.AuthenticationCallContext.DeleteContext();

            var l_request = a_obj as RfcSearchRequest;
            if (l_request == null)
            {
                State = VDSearchWorker_State.Completed;
                return;
            }

            IDataReader l_dataReader = null;

            SqlCommand l_sqlCommand = null;

            try
            {
                // Collected once before querying; the names are matched to result columns by name
                // after the reader opens.
                List<string> l_mappedAttributes = GetAllMappedAttributes();

                int l_dbLimit = 0;
                if (l_request.sizeLimit != 0)
                {
                    // sizeLimit 50 gives TOP 51; int.MaxValue stays int.MaxValue, and 0 means no
                    // TOP clause.
                    l_dbLimit = l_request.sizeLimit >= int.MaxValue
                        ? int.MaxValue
                        : l_request.sizeLimit + 1;
                }

                ATDataConnection l_dataConnection = ATDataServices.GetDBConnection(m_repository.DBIdentifier);
                using (SqlConnection l_sqlConnection = l_dataConnection.SqlConnection)
                {
                    using (l_dataConnection.StartDataAccess(true))
                    {
                        using (l_sqlCommand = new SqlCommand() { Connection = l_sqlConnection })
                        {
                            Boolean l_tryIndexSearchWithPhoneNumberConversion = false;

                            Boolean l_readRecords;

                            do
                            {
                                var l_searchStatement = new StringBuilder("SELECT ");

                                if (l_dbLimit != 0)
                                {
                                    l_searchStatement.AppendFormat("TOP {0} ", l_dbLimit);
                                }
                                // Every column is selected, so the attribute values come straight
                                // from the row.
                                l_searchStatement.Append("* FROM ");
                                l_searchStatement.Append(m_repository.IndexTableNameForSearch);
                                // Cleared at the start of each pass because the RDN parameter
                                // below is added before the filter parameters, and both must come
                                // from the same pass.
                                l_sqlCommand.Parameters.Clear();
                                

                                var l_filterGenerator = new MsSqlIndexFilterGenerator(m_repository, l_tryIndexSearchWithPhoneNumberConversion);
                                String l_filter = l_filterGenerator.Create(l_request.filter);

                                // search inside of a vd 
                                var l_relativeRDN = l_request.baseObject.GetRelativeRDNList(m_adapter.DN);

                                // The RDN type becomes a bracket-quoted column name and its value
                                // a parameter, joined to the filter with AND. Example: RDN
                                // entryID=42 gives "[entryID]=@entryID" with @entryID = "42"; a
                                // "]" in the type is doubled inside the brackets, and the
                                // parameter name keeps only letters and digits.
                                if (l_relativeRDN.Count == 1) // ex.: o=companyA this request points to this RDN itself f.e for search "(objectClass=*)"
                                {
                                    if (!String.IsNullOrEmpty(l_filter))
                                    {
                                        l_filter += " AND "; 
                                    }
                                    string l_rdnType = l_relativeRDN[0].Type ?? string.Empty;
                                    string colname = "@" + new string(l_rdnType.Where(char.IsLetterOrDigit).ToArray());
                                    l_sqlCommand.Parameters.AddWithValue(colname, l_relativeRDN[0].Value);
                                               
                                    l_filter += "[" + l_rdnType.Replace("]", "]]") + "]=" + colname;
                                }

                                // The WHERE clause is added when either the LDAP filter or the RDN
                                // condition produced text.
                                if (!String.IsNullOrEmpty(l_filter))
                                {
                                    l_searchStatement.Append(" WHERE ");
                                    l_searchStatement.Append(l_filter);
                                    
                                    //Add the parameters to the current Command
                                    l_sqlCommand.Parameters.AddRange(l_filterGenerator.Parameters.ToArray());
                                }

                                // build the select statement command
                                l_sqlCommand.CommandText = l_searchStatement.ToString();

                                m_durationIndex.Start();
                                l_dataReader = l_sqlCommand.ExecuteReader();
                                l_readRecords = l_dataReader.Read();
                                m_durationIndex.Stop();

                                if (l_readRecords) // if matching records found take it
                                {
                                    break;
                                }
                                // close reader if there are no matching rows
                                if (!l_dataReader.IsClosed)
                                {
                                    l_dataReader.Close();
                                }

                             
                                // if we got here no matching records found
                                // do another search with reverse phonenumber conversion but only if the filter is a valid phone number
                                // and if the queryString has at least one digit
                                if (l_tryIndexSearchWithPhoneNumberConversion || !m_adapter.UseFuzzySearch || !l_filterGenerator.IsPhoneNumberSearch)
                                {
                                    break;
                                }
                                l_tryIndexSearchWithPhoneNumberConversion = true;

                            } while (!l_readRecords);

                            // A closed reader means the last pass found no rows, so the search
                            // completes with no results.
                            if (l_dataReader.IsClosed) // if datatreader is already closed because there are no records all results are found
                            {
                                State = VDSearchWorker_State.Completed;
                                return;
                            }

                            int l_limitCounter = 0;

                            // Maps each mapped attribute to its column ordinal; GetOrdinal throws
                            // IndexOutOfRangeException for a name with no column, and such
                            // attributes are left out of the results.
                            Dictionary<string, int> l_attributeOrdinalDic = new Dictionary<string, int>();
                            foreach (var l_mappedAttribute in l_mappedAttributes)
                            {
                                try
                                {
                                    l_attributeOrdinalDic.Add(l_mappedAttribute, l_dataReader.GetOrdinal(l_mappedAttribute));
                                }
                                catch (IndexOutOfRangeException)
                                {
                                    // no ordinal for this attribute exists in the table 
                                }
                            }

                            do
                            {
                                // Checked before each row; returning leaves State Canceled and the
                                // finally block closes the reader.
                                if (State == VDSearchWorker_State.Canceled)
                                {
                                    return;
                                }

                                // Stops after l_dbLimit emitted results, for example 51 when
                                // sizeLimit is 50.
                                if (l_limitCounter >= l_dbLimit
                                    && l_dbLimit != 0)
                                {
                                    break;
                                }

                                // entryID must be a mapped attribute with a column; otherwise the
                                // dictionary lookup throws and the outer catch sets Failed.
                                var l_entryID = l_dataReader.GetString(l_attributeOrdinalDic["entryID"]);
                                if (!string.IsNullOrEmpty(l_entryID))
                                {
                                    var l_dn = new RfcLdapDN(m_adapter.DN, "entryID", l_entryID, true);

                                    // Capacity covers every mapped attribute plus two more
                                    // entries.
                                    var l_partialAttributeList = new RfcPartialAttributeList(l_mappedAttributes.Count + 2);
                                    foreach (KeyValuePair<string, int> valuePair in l_attributeOrdinalDic)
                                    {
                                        string l_attributeValue = string.Empty;
                                        // With typesOnly every attribute is sent with an empty
                                        // value; otherwise a NULL column also becomes an empty
                                        // string.
                                        if (!l_request.typesOnly)
                                        {
                                            if (!l_dataReader.IsDBNull(valuePair.Value))
                                            {
                                                l_attributeValue = l_dataReader.GetString(valuePair.Value);
                                            }
                                            else
                                            {
                                                l_attributeValue = string.Empty;
                                            }
                                        }

                                        // jpegPhoto is stored as Base64 text and sent as binary;
                                        // other attributes are sent as strings.
                                        if (valuePair.Key != ("jpegPhoto"))
                                        {                                            
                                            l_partialAttributeList.add(new RfcPartialAttribute(valuePair.Key, l_attributeValue));
                                        }
                                        else
                                        {
                                           
                                            try
                                            {
                                                // The decoded bytes are added as a binary value
                                                // instead of the text.
                                                byte[] l_arr = Convert.FromBase64String(l_attributeValue);
                                                var image = new RfcPartialAttribute();
                                                image.AddValue(l_arr);
                                                image.type = valuePair.Key;
                                                l_partialAttributeList.add(image);
                                            }

                                            catch
                                            {
                                                // Text that is not valid Base64 is sent unchanged as
                                                // a string value.
                                                l_partialAttributeList.add(new RfcPartialAttribute(valuePair.Key, l_attributeValue));
                                                // ignore  this exception 
                                            }
                                        }
                                    }

                                    Mapping.IVDValue l_value;

                                    // fuzzyMatch and priority are overwritten only when the table
                                    // has columns for them; unlike the other workers, this one
                                    // does not add them when missing.
                                    if (l_partialAttributeList.TryGetValue("fuzzyMatch", out l_value))
                                    {
                                        l_value.SetValue(0, l_tryIndexSearchWithPhoneNumberConversion ? bool.TrueString : bool.FalseString );
                                    }

                                    if (l_partialAttributeList.TryGetValue("priority", out l_value))
                                    {
                                        // Second-pass hits get priority 100 and first-pass hits
                                        // the adapter's priority, replacing the stored value.
                                        l_value.SetValue(0, l_tryIndexSearchWithPhoneNumberConversion ? "100" : m_adapter.Priority.ToString());
                                    }

                                    var l_resultEntry = new RfcSearchResultEntry(l_dn, l_partialAttributeList);

                                    FireOnNewResult(this, l_resultEntry);

                                    l_limitCounter = l_limitCounter + 1;

                                }

                                m_durationIndex.Start();
                                l_readRecords = l_dataReader.Read();
                                m_durationIndex.Stop();
                            } while (l_readRecords);

                            // Reached only when reading ended without cancellation.
                            State = VDSearchWorker_State.Completed;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including a missing entryID ordinal, sets Failed, stores the
                // message and logs the command text.
                State = VDSearchWorker_State.Failed;
                m_errorMsg = e.Message;
                var sqlCommand = l_sqlCommand != null ? l_sqlCommand.CommandText : "empty";
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.IndexRepository.MsSql.VDIndexSearchWorkerMsSqlCSR.SearchInIndex", new ATFormatString("Failed Command: {0}. Exception: {1}", sqlCommand, e.ToString()));
            }
            finally
            {
                // Closes the reader on every exit, including the cancel return.
                if (l_dataReader != null && !l_dataReader.IsClosed)
                {
                    l_dataReader.Close();
                }
                m_durationIndex.Stop();
            }
        }

        /// <summary>
        /// Gathers the destination attribute IDs of every item in every adapter mapping; the
        /// HashSet removes duplicates, so the list order does not follow the mapping order.
        /// </summary>
        private List<string> GetAllMappedAttributes()
        {
            HashSet<string> l_mappedAttributes = new HashSet<string>();
            foreach (Mapping.VDMapping l_mapping in m_adapter.Mapping.Values)
            {
                foreach (var l_mappingItem in l_mapping)
                {
                    var l_attribute = l_mappingItem.Destination.ID.ToString();
                    l_mappedAttributes.Add(l_attribute);
                }
            }
            return new List<string>(l_mappedAttributes);
        }
    }
}
