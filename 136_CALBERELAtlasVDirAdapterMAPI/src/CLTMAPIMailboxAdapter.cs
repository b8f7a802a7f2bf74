/*
 * Serves directory queries from one MAPI mailbox store and folder through a MAPIMailboxClient. The
 * constructor keeps a clone of the configuration. Startup builds the index and search event
 * handlers, starts and advises the client, and then attaches the handlers; it must succeed before
 * Search can reach the client. Search evaluates a CLTMAPIArguments and then either reads a single
 * entry synchronously or queues the query with the event handlers and starts an asynchronous
 * search or index run. Close disposes the adapter: outstanding requests are signalled to cancel
 * and the client is closed.
 */
using System;
using System.Collections.Generic;

using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    class CLTMAPIMailboxAdapter : ICLTMAPIAdapter
    {
        /// <summary>
        /// Return codes mix HRESULTs with small plain numbers. Callers compare against ErrorSuccess
        /// (0), and some paths also return the bare values 10001 and 10002.
        /// </summary>
        public const uint ErrorSuccess = 0;                    // S_OK
        public const uint ErrorUnknown = 0x80004005;           // E_FAIL
        public const uint ErrorInvalidState = 19;              // ERROR_WRITE_PROTECT
        public const uint ErrorInvalidParameter = 0x80070057;  // E_INVALIDARG
        public const uint ErrorNotSupported = 26;
        public const uint ErrorNotInitialized = 0x80040605;    // MAPI_E_NOT_INITIALIZED

        /// <summary>
        /// Set once by dispose and never cleared. Startup, IsValid and CloseSearch check it first.
        /// </summary>
        bool m_disposed;

        //----------------
        protected CLTMAPISearchResultTransferer m_srt;
        private CLTMAPIConfigBase m_config;

        //----------------
        private string m_profile;
        private string m_storeId;
        private string m_folderId;

        //----------------
        private readonly Object m_lock = new Object();

        // Client MAPI
        private MAPIMailboxClient m_mapi = null;
        /// <summary>
        /// Created in Startup. It combines the index and search handlers and holds the queries
        /// queued for asynchronous runs.
        /// </summary>
        private CLTMAPIMailboxEvents m_searchEvents;
        /// <summary>
        /// Also created in Startup. searchEntry applies it to synchronous results only when it is
        /// set.
        /// </summary>
        private ICLTMAPIRecordFilter m_recordFilter;

        #region Constructors/Destructor
        public CLTMAPIMailboxAdapter(CLTMAPIConfigBase a_config)
        {
            init(a_config);
        }

        private void init(CLTMAPIConfigBase a_config)
        {
            // The adapter works on the object returned by Clone, and reads the profile, store and
            // folder from it once here.
            m_config = a_config.Clone();
            m_cancelRequest = false;
            m_profile = m_config.ProfileName;
            m_storeId = m_config.StoreId;
            m_folderId = m_config.FolderId;
            // Search hands each query's arguments to this transferer, and searchEntry uses it to
            // turn a record into a search result entry.
            m_srt = new CLTMAPISearchResultTransferer(new CLTMAPITransferStrategyFactory(), m_config.Adapter);
        }

        /// <summary>
        /// The finalizer passes false, so GC.SuppressFinalize is skipped while the client is still
        /// closed.
        /// </summary>
        ~CLTMAPIMailboxAdapter()
        {
            this.Dispose(false);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Both Close and the finalizer end up here. After the first call, the m_disposed check
        /// turns later calls into no-ops.
        /// </summary>
        protected override void Dispose(bool bDisposing)
        {
            if (m_disposed)
                return;
            dispose();
            if (bDisposing)
                GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag is set before the cleanup, so a failing step never leads to a second attempt.
        /// Exceptions are logged and not rethrown, which keeps the finalizer from throwing.
        /// </summary>
        private void dispose()
        {
            if (m_disposed)
                return;
            //---
            m_disposed = true;
            //---
            try {
                signalCancelOutstandingRequests();
                //--
                closeMapi();
                //--
                clear();
            } catch (Exception e) {
                this.logex("dispose", e);
            }
        }

        private void clear()
        {
        }
        #endregion



        #region RFC2554 Adapter Members
        public override void Close()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// True only between a successful Startup and disposal, because startupMapi and closeMapi
        /// leave m_mapi null after a failure and after a close.
        /// </summary>
        public override bool IsValid()
        {
            if (m_disposed)
                return false;
            if (m_mapi == null)
                return false;
            return true;
        }

        /// <summary>
        /// Asks the client to cancel by queuing a CancelIndex task. It does nothing before Startup
        /// or after disposal, and a failure is only logged.
        /// </summary>
        public override void CloseSearch()
        {
            if (m_disposed)
                return;

            if (m_mapi == null)
                return;

            try
            {
                m_mapi.AddTask(MAPIMailboxTaskType.CancelIndex);
            }
            catch (Exception ex)
            {
                this.logex("CloseSearch()", ex);
            }
        }

        /// <summary>
        /// The checks run in order. A disposed adapter returns 10001, and a missing configuration
        /// or mapping returns MAPI_E_NOT_INITIALIZED. An already started client returns
        /// ErrorInvalidState, so a second Startup without a Close is refused.
        /// </summary>
        public override uint Startup()
        {
            if (m_disposed)
                return 10001;

            if (m_config == null)
                return ErrorNotInitialized;

            MAPIFieldMapping mapping = m_config.Mapping;
            if (mapping == null)
                return ErrorNotInitialized;

            if (m_mapi != null)
                return ErrorInvalidState;

            uint ret = ErrorUnknown;

            // The index and search handlers each get their own transferer and their own copy of
            // the mapping, plus the store and folder ids read in init.
            CLTMAPIMailboxIndexEvents indexEvents = new CLTMAPIMailboxIndexEvents(new CLTMAPISearchResultTransferer(new CLTMAPITransferStrategyFactory(), m_config.Adapter));
            indexEvents.Mapping = new MAPIFieldMapping(mapping.Mapping);
            indexEvents.StoreId = m_storeId;
            indexEvents.FolderId = m_folderId;
            //---
            CLTMAPIMailboxSearchEvents searchEvents = new CLTMAPIMailboxSearchEvents(new CLTMAPISearchResultTransferer(new CLTMAPITransferStrategyFactory(), m_config.Adapter));
            searchEvents.Mapping = new MAPIFieldMapping(mapping.Mapping);
            searchEvents.StoreId = m_storeId;
            searchEvents.FolderId = m_folderId;
            //---
            m_recordFilter = new CLTMAPIRecordFilterRemoveDistList();
            // The same record filter goes into the combined handler for asynchronous results and
            // is also kept for searchEntry.
            m_searchEvents = new CLTMAPIMailboxEvents(indexEvents, searchEvents, m_recordFilter);

            try
            {
                ret = startupMapi();
            }
            catch (Exception ex)
            {
                this.logex("Startup()", ex);
                // The exception's HResult becomes the return code. If that is 0, 10002 is used
                // instead, so a failure is never reported as ErrorSuccess.
                ret = (uint)ex.HResult;
                if (ret == ErrorSuccess)
                    ret = 10002;
            }

            // Past this check m_mapi is set, because startupMapi closes and nulls the client on
            // every failure path. The handlers are attached only after that.
            if (ret != ErrorSuccess)
                return ret;

            // attach the callback handlers
            m_mapi.SetClientEvents(m_searchEvents);
            ret = ErrorSuccess;
            return ret;
        }

        /// <summary>
        /// Clears the cancel flag and builds fresh arguments from the configured mapping, store and
        /// folder. It hands them to m_srt before evaluating, so the transferer holds this query's
        /// arguments even when evaluation fails.
        /// </summary>
        public override uint Search(IMAPIQuery a_query)
        {
            if (a_query == null)
                return ErrorInvalidParameter;

            uint ret = ErrorUnknown;
            m_cancelRequest = false;

            CLTMAPIArguments args = new CLTMAPIArguments(m_config.Mapping);
            args.Query = a_query;
            args.MapiStoreId = m_storeId;
            args.MapiFolderId = m_folderId;
            m_srt.Arguments = args;

            ret = args.Evaluate();
            // On a failed evaluation, the error is reported through execQueryError and logged.
            // Search itself then returns ErrorSuccess.
            if (ret != ErrorSuccess)
            {
                execQueryError(args);
                string message = string.Format(
                    "RfcSearchRequest evaluation failed ({0}); ending CLTMAPIMailboxAdapter",
                    ret
                );
                this.loge("search", message);
                return ErrorSuccess;
            }

            // A Query goes to searchEntries and an IndexQuery to searchIndex. Any other type
            // completes the query at once and returns E_INVALIDARG.
            switch (a_query.QueryType)
            {
                case MAPIQueryType.Query:
                    ret = searchEntries(args);
                    break;

                case MAPIQueryType.IndexQuery:
                    ret = searchIndex(args);
                    break;

                default:
                    execQueryCompleted(a_query);
                    ret = ErrorInvalidParameter;
                    break;
            }
            return ret;
        }

        private uint searchEntries(CLTMAPIArguments args)
        {
            uint ret = ErrorUnknown;

            // A null or empty entry id means the whole container is searched asynchronously; a
            // given id is read directly.
            if (String.IsNullOrEmpty(args.GetEntryId()))
            {
                // Message Search by Container without entryId
                ret = searchEntriesAsync(args);
            }
            else
            {
                // Message Search by Container
                ret = searchEntry(args);
            }

            return ret;
        }

        /// <summary>
        /// Reads a single entry synchronously. The record is filtered when a filter exists and is
        /// then converted by the transferer. A null result maps to the client's last error or to
        /// NotFound. An exception is logged and leaves ErrorUnknown as the result.
        /// </summary>
        private uint searchEntry(CLTMAPIArguments args)
        {
            uint ret = ErrorUnknown;
            IVDRecord acol = null;
            IVDRecord filteredRecord = null;
            RfcSearchResultEntry rfc2251Entry = null;
            MAPIMessageSearchResult sr = null;

            var messageConfig = new MAPIMessageSearchConfig();
            messageConfig.hexStoreId = args.MapiStoreId;
            messageConfig.hexFolderId = args.MapiFolderId;
            messageConfig.hexEntryId = args.GetEntryId();
            messageConfig.ColumnTags = args.GetColList();

            try
            {
                sr = m_mapi.SearchEntry(messageConfig);

                if (sr != null)
                {
                    acol = args.SetRow(sr);
                    filteredRecord = m_recordFilter != null ? m_recordFilter.OnFilterSearchRecord(acol) : acol;
                    rfc2251Entry = CLTMAPISearchResultTransferer.TransferRecord(filteredRecord, args, m_srt);

                    ret = ErrorSuccess;
                }
                else
                {
                    ret = getLastError(eMapiError.NotFound);
                }
            }
            catch (Exception ex) 
            {
                this.logex("searchEntry()", ex);
            }


            // Reached on every path, so timing is always stopped and the query gets exactly one
            // Completed result. That result is null when the entry was not found or the read
            // threw.
            args.StopTiming();

            args.Query.AddResult(rfc2251Entry, VDSearchWorker_State.Completed);
            return ret;
        }

        /// <summary>
        /// Needs a CLTMAPIQuery; any other query type is completed and rejected with E_INVALIDARG.
        /// </summary>
        private uint searchEntriesAsync(CLTMAPIArguments args)
        {
            uint ret = ErrorUnknown;

            var query = args.Query as CLTMAPIQuery;
            if (query == null)
            {
                execQueryCompleted(args.Query);
                return ErrorInvalidParameter;
            }
            // Runs before MessageId and MessageTimestamp are read from the query into the config
            // below.
            query.CreateMessageIdentifier();

            bool queued;

            var messageConfig = new MAPIMessageSearchConfig();
            messageConfig.hexStoreId = args.MapiStoreId;
            messageConfig.hexFolderId = args.MapiFolderId;
            messageConfig.hexEntryId = args.GetEntryId();
            messageConfig.ColumnTags = args.GetColList();
            messageConfig.MessageId = query.MessageId;
            messageConfig.MessageTimestamp = query.MessageTimestamp;

            try
            {
                // The query is queued with the event handlers before the client starts the search.
                // If queuing fails or throws, the query is completed and ErrorUnknown is returned
                // without starting anything.
                queued = m_searchEvents.EnqueueSearch(query);
            }
            catch (Exception ex)
            {
                this.logex("searchEntriesAsync()", ex);
                queued = false;
            }

            if (!queued)
            {
                execQueryCompleted(query);
                return ErrorUnknown;
            }

            try {
                ret = m_mapi.SearchEntriesAsync(messageConfig);
            } catch (Exception ex) {
                this.logex("searchEntriesAsync()", ex);
                ret = 10002;
            }

            // A failed start undoes the queuing and completes the query, so nothing stays
            // registered for a search that never began. On success the query stays queued and is
            // not completed here.
            if (ret != ErrorSuccess)
            {
                m_searchEvents.RemoveSearch(query);
                execQueryCompleted(query);
                return ret;
            }

            return ret;
        }

        /// <summary>
        /// Follows the same flow as searchEntriesAsync, but for index queries. It requires a
        /// CLTMAPIQueryIndex, queues with EnqueueIndex, starts SearchIndexAsync, and undoes the
        /// queuing with RemoveIndex on failure.
        /// </summary>
        private uint searchIndex(CLTMAPIArguments args)
        {
            uint ret = ErrorUnknown;

            var query = args.Query as CLTMAPIQueryIndex;
            if (query == null)
            {
                execQueryCompleted(args.Query);
                return ErrorInvalidParameter;
            }
            query.CreateMessageIdentifier();

            bool queued;
            var messageConfig = new MAPIMessageSearchConfig();
            messageConfig.hexStoreId = args.MapiStoreId;
            messageConfig.hexFolderId = args.MapiFolderId;
            messageConfig.hexEntryId = args.GetEntryId();
            messageConfig.ColumnTags = args.GetColList();
            messageConfig.MessageId = query.MessageId;
            messageConfig.MessageTimestamp = query.MessageTimestamp;

            try
            {
                queued = m_searchEvents.EnqueueIndex(query);
            }
            catch (Exception ex)
            {
                this.logex("searchIndex()", ex);
                queued = false;
            }

            if (!queued)
            {
                execQueryCompleted(query);
                return ErrorUnknown;
            }

            try {
                ret = m_mapi.SearchIndexAsync(messageConfig);
            } catch (Exception ex) {
                this.logex("searchIndex()", ex);
                ret = 10002;
            }

            if (ret != ErrorSuccess)
            {
                m_searchEvents.RemoveIndex(query);
                execQueryCompleted(query);
                return ret;
            }

            return ret;
        }

        /// <summary>
        /// A null-guarded wrapper around execQueryCompleted.
        /// </summary>
        private void finishQuery(IMAPIQuery a_query)
        {
            if (a_query == null)
                return;
            execQueryCompleted(a_query);
        }
        #endregion


        #region MAPI Helper
        /// <summary>
        /// Nulling the field after Close makes IsValid report false and lets Startup create a new
        /// client.
        /// </summary>
        private void closeMapi()
        {
            if (m_mapi != null)
            {
                m_mapi.Close();
                m_mapi = null;
            }
        }

        /// <summary>
        /// Builds the admin configuration first, then creates the client and starts it. Advise is
        /// called only if the start succeeded. Any non-success code or exception closes the client,
        /// so a half-started client is never kept.
        /// </summary>
        private uint startupMapi()
        {
            if (m_mapi != null)
                return ErrorInvalidState;

            uint ret;
            MAPIMessageAdminConfig cfgAdmin;
            ret = createConfigurationMessage(out cfgAdmin);
            if (ret != ErrorSuccess)
                return ret;

            try
            {
                m_mapi = new MAPIMailboxClient();
                ret = MAPIMailboxClientStarter.Startup(m_mapi, MAPIMailboxStartupMode.Default, cfgAdmin);

                if (ret == ErrorSuccess)
                {
                    ret = m_mapi.Advise();
                }
            }
            catch (Exception ex)
            {
                this.logex("startupMapi()", ex);
                ret = (uint)ex.HResult;
                if (ret == ErrorSuccess)
                    ret = ErrorUnknown;
            }

            if (ret != ErrorSuccess)
            {
                closeMapi();
            }

            return ret;
        }

        #endregion

        #region External Scripts
        /// <summary>
        /// Copies the adapter, store, folder, profile and container settings into a new admin
        /// config. When the adapter name is null, the out value stays null and E_INVALIDARG is
        /// returned. ColumnMapping may be null when no columns are mapped.
        /// </summary>
        private uint createConfigurationMessage(out MAPIMessageAdminConfig a_cfgAdmin)
        {
            a_cfgAdmin = null;
            if (m_config == null)
                return ErrorNotInitialized;

            MAPIFieldMapping mapping = m_config.Mapping;
            MAPIMessageCols cols = null;
            createMessageCols(mapping, out cols);

            MAPIMessageAdminConfig cfgAdmin = new MAPIMessageAdminConfig();
            cfgAdmin.AdapterDN = m_config.AdapterBaseDN;
            cfgAdmin.AdapterName = m_config.Name;
            if (cfgAdmin.AdapterName == null)
                return ErrorInvalidParameter;
            cfgAdmin.StoreId = m_config.StoreId;
            cfgAdmin.StoreName = m_config.StoreName;
            cfgAdmin.FolderId = m_config.FolderId;
            cfgAdmin.FolderName = m_config.FolderName;
            cfgAdmin.ProfileName = m_config.ProfileName;
            cfgAdmin.ContainerClass = m_config.ContainerClass;
            cfgAdmin.ColumnMapping = cols;

            a_cfgAdmin = cfgAdmin;
            return ErrorSuccess;
        }

        /// <summary>
        /// Always returns ErrorSuccess. a_cols stays null when the mapping is null or maps no
        /// columns; an empty mapping, for example, gives a Count of 0 and returns before
        /// conversion.
        /// </summary>
        private uint createMessageCols(MAPIFieldMapping a_mapping, out MAPIMessageCols a_cols)
        {
            a_cols = null;
            if (a_mapping == null)
                return ErrorSuccess;

            Dictionary<uint, IMAPIColumn> mappedCols = new Dictionary<uint, IMAPIColumn>();
            a_mapping.ToMap(mappedCols);
            if (mappedCols.Count < 1)
                return ErrorSuccess;

            // add additional columns that are required for filter decisions
            addFilterColumns(mappedCols);
            MAPIMessageConverter.Convert(mappedCols, out a_cols);

            return ErrorSuccess;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Adds PR_MESSAGE_CLASS to the columns sent to the client. A column the mapping already
        /// contains is left as it is.
        /// </summary>
        private uint addFilterColumns(Dictionary<uint, IMAPIColumn> mappedCols)
        {
            if (mappedCols == null)
                return ErrorSuccess;
            addCol(mappedCols, 0x001A001E /* PR_MESSAGE_CLASS */);
            return ErrorSuccess;
        }

        /// <summary>
        /// The ContainsKey check avoids a duplicate-key exception. Any other failure yields
        /// ErrorUnknown, which addFilterColumns ignores.
        /// </summary>
        private uint addCol(Dictionary<uint, IMAPIColumn> mappedCols, uint nCol)
        {
            uint ret = ErrorSuccess;
            try
            {
                if (!mappedCols.ContainsKey(nCol))
                {
                   mappedCols.Add(nCol, new MAPICol(nCol));
                }
            }
            catch (Exception)
            {
                ret = ErrorUnknown;
            }
            return ret;
        }

        /// <summary>
        /// Prefers the client's own error code. It falls back to defaultError when there is no
        /// client or when GetError returns 0; for example, GetError returning 0 makes searchEntry
        /// report NotFound.
        /// </summary>
        uint getLastError(eMapiError defaultError)
        {
            uint lastError = (uint)defaultError;
            if (m_mapi == null)
                return lastError;

            lastError = m_mapi.GetError();
            if (lastError == ErrorSuccess)
                return (uint)defaultError;
            return lastError;
        }
        #endregion 
    }
}
