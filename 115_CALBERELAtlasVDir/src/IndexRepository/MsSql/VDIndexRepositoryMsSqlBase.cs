/*
 * Keeps a searchable index of directory entries in SQL Server. It uses two identically shaped
 * tables that take turns: one serves searches while the other is filled by a scan, and a one-row
 * info table records which table is searched plus the last scan's date, duration and contact
 * count. Initialize reads configuration and derives the table names. CreateRepositoryIfNotExistent
 * then builds the column lists, the mapping, the tables and the optional full-text infrastructure,
 * and ActivateRepository picks the search and scan tables. A scan runs PrepareScan, buffers rows
 * in BulkDataTable, and ends with FinishScan (flush, rebuild indexes, swap roles) or AbortScan.
 * Derived classes supply the column and index lists and the search worker.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Xml.XPath;
using CALBEREL.Atlas.Loader;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Adapter;
using System.Text.RegularExpressions;
using CALBEREL.Atlas.Resource;
using System.Diagnostics;
using System.Data;
using System.Threading;
using System.Linq;
using System.Text;

namespace CALBEREL.Atlas.VDir.IndexRepository.MsSql
{
    public abstract class VDIndexRepositoryMsSqlBase : IVDIndexRepositoryBase
    {
        #region Constants

        /// <summary>
        /// ExecuteNonQueryCommand decrements this before each deadlock retry and gives up when it
        /// reaches zero, so one command runs at most 100 times in total.
        /// </summary>
        private const int FAILED_QUERY_RETRY_COUNT = 100;
		/// <summary>
		/// Random.Next(1000) yields 0 to 999, so each deadlock retry sleeps for less than one
		/// second.
		/// </summary>
		private const int MAX_RETRY_INTERVAL = 1000;

		/// <summary>
		/// Column names of the info table, used by WriteInfo and GetInfoTableColumnInfos.
		/// TryReadInfo reads the same columns by position 0 to 4, so their order in
		/// GetInfoTableColumnInfos must stay ScanId, SearchTable, LastScanDate, Duration,
		/// ContactCount.
		/// </summary>
		private const string SCAN_ID = "ScanId";
		private const string SEARCH_TABLE = "SearchTable";
		private const string LAST_SCAN = "LastScanDate";
		private const string LAST_SCAN_DURATION = "Duration";
		private const string CONTACT_COUNT = "ContactCount";
        /// <summary>
        /// BIGINT column appended last to both index tables. The unique IX_id index and the
        /// full-text key are built on it, and CreateRepositoryIfNotExistent drops all tables when
        /// table 1 lacks it.
        /// </summary>
        protected const string INDEX_ID_COLUMN = "id";

        #endregion

        #region Members

        /// <summary>
        /// Row buffer for scans, created lazily from table 1's column names through BulkDataTable
        /// and flushed by ExecuteBulkCopy.
        /// </summary>
        private DataTable m_bulkDataTable;

        protected VDAdapterBase m_adapter;
        private string m_adapterName;

        /// <summary>
        /// Set in Initialize from the FullTextSearchEngine attribute of the config file. It gates
        /// full-text creation and rebuilding.
        /// </summary>
        private bool m_useMsSqlFulltextEngine;
        /// <summary>
        /// Set in Initialize from the EnableTrigger attribute. It makes SqlBulkCopy fire insert
        /// triggers.
        /// </summary>
        private bool m_enableTrigger;

        #endregion

        #region Properties

        /// <summary>
        /// Three table names, all derived in Initialize from the adapter type and GUID. They stay
        /// null if Initialize received a null adapter.
        /// </summary>
        private string IndexInfoTableName { get; set; }
        protected string IndexTableName1 { get; set; }
        protected string IndexTableName2 { get; set; }

        public IVDVirtualDirectory VirtualDirectory
        {
            get { return m_adapter.VirtualDirectory; }
        }

        public ATGuid DialParamGuid
        {
            get { return m_adapter.DialParamGuid; }
        }

        public VDConfigSchema Schema
        {
            get { return m_adapter.Schema; }
        }

        public bool UseMsSqlFulltextEngine
        {
            get { return m_useMsSqlFulltextEngine; }
        }


        public List<string> MappedSearchableColumnNames { get; private set; }
        public List<string> MappedCno2HashColumnNames { get; private set; }

        #endregion



        #region IVDIndexRepositoryBase Members

        #region Initialize / Deinitialize

        /// <summary>
        /// A null adapter returns at once and leaves every name, flag and m_info unset. Otherwise,
        /// configuration is read before the names are built, and the stored info is loaded last
        /// because TryReadInfo needs IndexInfoTableName.
        /// </summary>
        public void Initialize(VDAdapterBase a_adapter)
        {
            if (a_adapter == null)
            {
                return;
            }

            m_adapter = a_adapter;
            m_adapterName = m_adapter.Name;

            m_useMsSqlFulltextEngine = CheckIfMsSqlFulltextEngineShouldBeUsed();

            m_enableTrigger = CheckIfTriggersShouldbeEnabled();

            ExtractAndSetSpecialConfigurationOptions();

			// The GUID's dashes become underscores so the name is a plain SQL identifier. For
			// example, adapter type X with GUID 0a1b-2c gives Index_X_0a1b_2c_Info,
			// Index_X_0a1b_2c_1 and Index_X_0a1b_2c_2.
			IndexInfoTableName = string.Format("Index_{0}_{1}_Info", a_adapter.GetAdapterType(), m_adapter.Guid.ToString().Replace('-', '_'));
			IndexTableName1 = string.Format("Index_{0}_{1}_1", a_adapter.GetAdapterType(), m_adapter.Guid.ToString().Replace('-', '_'));
			IndexTableName2 = string.Format("Index_{0}_{1}_2", a_adapter.GetAdapterType(), m_adapter.Guid.ToString().Replace('-', '_'));
            // These two names are only used to drop those tables at the start of
            // CreateRepositoryIfNotExistent.
            m_oldTable1 = string.Format("Index_{0}_{1}", a_adapter.GetAdapterType(), m_adapter.Guid.ToString().Replace('-', '_'));
            m_oldTable2 = string.Format("Index_{0}_{1}_Temp", a_adapter.GetAdapterType(), m_adapter.Guid.ToString().Replace('-', '_'));

			// When the info table is missing, empty or unreadable, m_info becomes null here.
			// ReadIndexStrategyInfo and PersistIndexStrategyInfo then do nothing until
			// ActivateRepository writes a new info object.
			TryReadInfo(out m_info);
		}

        public void Deinitialize()
        {
        }



        /// <summary>
        /// Opens and parses the config file on each call. Only a value equal to MSSQL, ignoring
        /// case, gives true; a missing attribute or any read or parse error gives false.
        /// </summary>
        private bool CheckIfMsSqlFulltextEngineShouldBeUsed()
        {
            try
            {
                XPathDocument doc = new XPathDocument(ATLoaderServices.ConfigFilePath);
                XPathNavigator nav = doc.CreateNavigator();

                XPathNavigator fullTextEngineNav = nav.SelectSingleNode("//configuration/VDir/@FullTextSearchEngine");
                if (fullTextEngineNav != null && fullTextEngineNav.Value.ToLower() == "MSSQL".ToLower())
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Accepts true or 1, ignoring case. Any other value, a missing attribute or any exception
        /// while reading the config file gives false.
        /// </summary>
        private bool CheckIfTriggersShouldbeEnabled()
        {
            try
            {
                XPathDocument doc = new XPathDocument(ATLoaderServices.ConfigFilePath);
                XPathNavigator nav = doc.CreateNavigator();

                XPathNavigator tiggerEnableNav = nav.SelectSingleNode("//configuration/VDir/@EnableTrigger");
                if (tiggerEnableNav != null)
                {
                    if (tiggerEnableNav.Value.ToLower() == "true" || tiggerEnableNav.Value.ToLower() == "1")
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// The current property values (100000 and 300 from the initializers) are passed as
        /// fallbacks, so absent keys keep the defaults. A non-numeric value makes Convert throw and
        /// is only logged; because block size is assigned first, a bad timeout value still leaves a
        /// valid new block size in place.
        /// </summary>
        private void ExtractAndSetSpecialConfigurationOptions()
        {
            VDAdapterSerial adapterConfig = m_adapter.GetConfiguration();
            if (adapterConfig != null)
            {
                try
                {
                    BulkCopyBlockSize = Convert.ToInt32(adapterConfig.GetConfigValue("BULK_COPY_BLOCK_SIZE", BulkCopyBlockSize.ToString()));
                    CommandTimeout = Convert.ToInt32(adapterConfig.GetConfigValue("SQL_COMMAND_TIMEOUT", CommandTimeout.ToString()));
                }
                catch (Exception ex)
                {
                    Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.IndexRepository.MsSql.VDIndexRepositoryMsSqlBase.Initialize", ex);
                }
            }
        }

        #endregion

        /// <summary>
        /// Default row count of 100000, overridable by BULK_COPY_BLOCK_SIZE in the adapter
        /// configuration.
        /// </summary>
        public int BulkCopyBlockSize { get; set; } = 100000;

        /// <summary>
        /// Timeout in seconds for most SQL commands here and for SqlBulkCopy. It is overridable by
        /// SQL_COMMAND_TIMEOUT.
        /// </summary>
        public int CommandTimeout { get; set; } = 300;


        /// <summary>
        /// Both lists stay empty until CreateRepositoryIfNotExistent fills them from the derived
        /// class. Until then, GetTableColumnInfos yields only the id column and GetTableIndexInfos
        /// yields no indexes.
        /// </summary>
        private List<string> m_columnNamesForIndex = new List<string>();
        private List<VDConfigSchemaAttribute> m_attributesForTableColumns = new List<VDConfigSchemaAttribute>();

        #region Activate / Deactivate / Delete / RemoveData

        /// <summary>
        /// The order matters: column lists come first because mapping, table creation and index
        /// creation all read them, and the searchable names must exist before the hash names are
        /// derived from them. Any exception, including a table creation failure, is logged and
        /// skips the remaining steps.
        /// </summary>
        public virtual void CreateRepositoryIfNotExistent()
        {
            try
            {
                m_columnNamesForIndex = GetColumnNamesForIndex();
                m_attributesForTableColumns = GetAttributesForTableColumns();
                MappedSearchableColumnNames = GetMappedSearchableColumnNames();
                MappedCno2HashColumnNames = GetMappedCno2HashColumnNames();
                m_mapping = CreateMapping();

                // delete old tables
                DeleteTableIfExist(m_oldTable1);
                DeleteTableIfExist(m_oldTable2);

                // A table 1 without the id column cannot carry the full-text key index, so all
                // three tables are dropped and recreated below with the current structure.
                if (DbTableExists(IndexTableName1) && !DbColumnExists(IndexTableName1, INDEX_ID_COLUMN))
				{
					DeleteRepository();
				}

                List<string> newColumns = null;
				GetAndUseSqlConnection(dbConn =>
				{
                    // Holds only table 1's added columns, because both index tables share one
                    // column set. It is null when table 1 was newly created or no column was
                    // missing.
                    newColumns = CreateNewTableOrCheckExistingTableStructure(dbConn, IndexTableName1, GetTableColumnInfos, GetTableIndexInfos(IndexTableName1).ToArray());
					CreateNewTableOrCheckExistingTableStructure(dbConn, IndexTableName2, GetTableColumnInfos, GetTableIndexInfos(IndexTableName2).ToArray());
					CreateNewTableOrCheckExistingTableStructure(dbConn, IndexInfoTableName, GetInfoTableColumnInfos);
				});

				// Does nothing unless the MSSQL full-text engine was chosen in the config file.
				CheckAndCreateFullTextSearchInfrastructure(newColumns);

                GetAndUseSqlConnection(delegate(SqlConnection dbConn)
                {
                    // With the stop list off, the full-text index does not skip the server's noise
                    // words. A failure on either table is logged at information level only.
                    if (IsSqlServerFulltextIndexEnabled(dbConn))
                    {
                        DeactivateSqlServerFullTextStopList(dbConn, IndexTableName1);
                        DeactivateSqlServerFullTextStopList(dbConn, IndexTableName2);
                    }
                });

                // Dropping the cached buffer forces BulkDataTable to be rebuilt from table 1's
                // possibly changed columns on next use.
                BulkDataTable = null;
			}
			catch (Exception ex)
			{
				Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.IndexRepository.MsSql.VDIndexRepositoryMsSqlBase.CreateRepositoryIfNotExistent", ex);
			}
		}

        /// <summary>
        /// Gathers destination IDs of all indexed entries across all adapter mappings. The HashSet
        /// merges duplicates, and entryID and recordInfo are removed afterwards. The resulting
        /// order follows HashSet enumeration, not mapping order.
        /// </summary>
        private List<string> GetMappedSearchableColumnNames()
        {
            HashSet<string> searchableColumnHashSet = new HashSet<string>();
            foreach (VDMapping mapping in m_adapter.Mapping.Values)
            {
                using (IVDMappingEnumerator mappingEnumerator = mapping.GetEnumerator())
                {
                    while (mappingEnumerator.MoveNext())
                    {
                        VDMappingEntry entry = mappingEnumerator.Current;
                        if (entry.Destination.IsIndexed)
                        {
                            searchableColumnHashSet.Add(entry.Destination.ID.ToString());
                        }
                    }
                }
            }
            searchableColumnHashSet.Remove("entryID");
            searchableColumnHashSet.Remove("recordInfo");

            return new List<string>(searchableColumnHashSet);
        }

        /// <summary>
        /// For example, searchable columns [phone, mail] with only phone flagged PhoneNumberSearch
        /// give [phone_Cno2Hashcode].
        /// </summary>
        private List<string> GetMappedCno2HashColumnNames()
        {
            List<string> phoneAttributes = m_adapter.Schema.GetAttributeNames(AttributeFlags.PhoneNumberSearch);
            HashSet<string> cnoHashColumns = new HashSet<string>();
            foreach (string column in MappedSearchableColumnNames)
            {
                if (phoneAttributes.Contains(column))
                {
                    cnoHashColumns.Add(column + "_Cno2Hashcode");
                }
            }
            return new List<string>(cnoHashColumns);
        }

        /// <summary>
        /// Maps each table column to the same-named source attribute. The flags are tested in the
        /// order SIP, XMPP, email, so an attribute with several flags only gets the first prefix
        /// stripped. If an exception occurs, it is logged and the entries added so far are
        /// returned.
        /// </summary>
        private VDMapping CreateMapping()
        {
            VDMapping mapping = new VDMapping();
            try
            {
                foreach (VDConfigSchemaAttribute attr in m_attributesForTableColumns)
                {
                    VDMappingEntry mappingEntry = new VDMappingEntry();

                    mappingEntry.Destination = attr;
                    mappingEntry.Source = new IVDColumn[] { attr };

                    // configure transfer strategies
                    if (attr.IsIndexed && attr.AttributeName != "entryID")
                    {
                        // strip sip:
                        if ((attr.Flags & AttributeFlags.SIPSearch) != 0)
                        {
                            VDEditTransferStrategySettings settings = new VDEditTransferStrategySettings();
                            // The case-insensitive pattern removes the prefix wherever it occurs.
                            // For example, SIP:user@host is stored as user@host.
                            settings.Operations = new IVDEditOperation[] {
                            new VDRegularExpressionOperation(attr.ID,"sip:",string.Empty,RegexOptions.IgnoreCase)
                        };
                            mappingEntry.TransferStrategySettings = settings;
                        }
                        // strip xmpp:
                        else if ((attr.Flags & AttributeFlags.XMPPSearch) != 0)
                        {
                            VDEditTransferStrategySettings settings = new VDEditTransferStrategySettings();
                            settings.Operations = new IVDEditOperation[] {
                            new VDRegularExpressionOperation(attr.ID,"xmpp:",string.Empty,RegexOptions.IgnoreCase)
                        };
                            mappingEntry.TransferStrategySettings = settings;
                        }
                        // strip mailto
                        else if ((attr.Flags & AttributeFlags.EmailSearch) != 0)
                        {
                            VDEditTransferStrategySettings settings = new VDEditTransferStrategySettings();
                            settings.Operations = new IVDEditOperation[] {
                            new VDRegularExpressionOperation(attr.ID,"mailto:",string.Empty,RegexOptions.IgnoreCase)
                        };
                            mappingEntry.TransferStrategySettings = settings;
                        }
                        else
                        {
                            mappingEntry.TransferStrategySettings = new VDIndexTransferStrategySettings();
                        }
                    }
                    else
                    {
                        mappingEntry.TransferStrategySettings = new VDCopyTransferStrategySettings();
                    }

                    mapping.AddMappingEntry(mappingEntry);

                    // handle hashcode creation. Make sure the '_Cno2Hashcode' column follows directly after the column 'attr' in the select query to the scan data source
                    // (important for scanners that build a list of columns via parsing the xml file and adding the '_Cno2Hashcode' suffix)
                    if ((attr.Flags & AttributeFlags.PhoneNumberSearch) != 0)
                    {
                        // The hash attribute copies type and flags from its base attribute. Its
                        // own entry uses the base attribute as source and the DialParamGuid for
                        // the hash strategy.
                        VDConfigSchemaAttribute attrHashCode = new VDConfigSchemaAttribute(attr.AttributeName + "_Cno2Hashcode", attr.AttributeType, attr.Flags);

                        VDMappingEntry mappingEntryHashCode = new VDMappingEntry();

                        mappingEntryHashCode.Destination = attrHashCode;
                        mappingEntryHashCode.Source = new IVDColumn[] { attr };
                        mappingEntryHashCode.TransferStrategySettings = new VDCno2HashcodeTransferStrategySettings(DialParamGuid);

                        mapping.AddMappingEntry(mappingEntryHashCode);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.IndexRepository.MsSql.VDIndexRepositoryMsSqlBase.Mapping_get", ex);
            }

            return mapping;
        }


        /// <summary>
        /// a_needScan is true only when both tables are empty. IsTableEmpty returns false on error,
        /// so a failed check never requests a scan. The scan table is always the one that is not
        /// searched.
        /// </summary>
        public void ActivateRepository(out bool a_needScan)
		{
			bool isIndexTable1Empty = IsTableEmpty(IndexTableName1);
			bool isIndexTable2Empty = IsTableEmpty(IndexTableName2);

			a_needScan = isIndexTable1Empty && isIndexTable2Empty;

			if (!TryReadInfo(out m_info))
			{
				m_info = new VDIndexRepositoryCsMsSqlInfo();
                // With no stored info, a filled table 2 becomes the search table; otherwise table
                // 1 does. For example, if table 1 is empty and table 2 has rows, search uses table
                // 2 and scans fill table 1.
                m_info.SearchTableName = isIndexTable2Empty ? IndexTableName1 : IndexTableName2;
				WriteInfo(m_info);
			}

			IndexTableNameForSearch = m_info.SearchTableName;
			IndexTableNameForScan = IndexTableNameForSearch == IndexTableName1 ? IndexTableName2 : IndexTableName1;
		}

		/// <summary>
		/// Copies nothing when no info was read or created, so the caller's values stay as they
		/// were.
		/// </summary>
		public void ReadIndexStrategyInfo(IndexStrategyInfo a_strategyInfo)
		{
			if (m_info == null)
			{
				return;
			}
			a_strategyInfo.LastScanDate = m_info.LastScanDate;
			a_strategyInfo.LastScanContactCount = m_info.LastScanContactCount;
			a_strategyInfo.LastScanDuration = m_info.LastScanDuration;
		}

		/// <summary>
		/// Persists through WriteInfo, which also assigns a fresh ScanId to m_info. A null m_info
		/// skips the write.
		/// </summary>
		public void PersistIndexStrategyInfo(IndexStrategyInfo a_strategyInfo)
		{
			if (m_info == null)
			{
				return;
			}
            m_info.LastScanContactCount = a_strategyInfo.LastScanContactCount;
			m_info.LastScanDuration = a_strategyInfo.LastScanDuration;
			m_info.LastScanDate = a_strategyInfo.LastScanDate;
			WriteInfo(m_info);
		}

		/// <summary>
		/// Only the scan table is emptied; the search table keeps its data and indexes.
		/// </summary>
		public void DeactivateRepository()
		{
            BulkDataTable?.Clear();

            DisableAllTableIndexes(IndexTableNameForScan);
			ClearTable(IndexTableNameForScan);
		}

		/// <summary>
		/// The buffer is cleared but keeps its columns, since it is not reset to null here.
		/// </summary>
		public virtual void DeleteRepository()
        {
            BulkDataTable?.Clear();

            DeleteTableIfExist(IndexTableName1);
			DeleteTableIfExist(IndexTableName2);
			DeleteTableIfExist(IndexInfoTableName);
		}

		/// <summary>
		/// The info table and its search table name are kept; only both index tables are truncated.
		/// </summary>
		public virtual void RemoveRepositoryData()
        {
			ClearTable(IndexTableName1);
			ClearTable(IndexTableName2);
            BulkDataTable?.Clear();
        }

        #endregion

        #region Scan Control

        /// <summary>
        /// Indexes and the full-text index of the scan table are disabled before truncation. Rows
        /// loaded afterwards do not maintain them until FinishScan rebuilds them.
        /// </summary>
        public void PrepareScan()
		{
            BulkDataTable?.Clear();

            DisableAllTableIndexes(IndexTableNameForScan);
			ClearTable(IndexTableNameForScan);
		}

		/// <summary>
		/// Flushes the buffered rows, rebuilds indexes, then swaps roles. For example, with search
		/// T1 and scan T2, searching moves to T2, the info row records T2, and T1 becomes the scan
		/// table and is emptied.
		/// </summary>
		public void FinishScan()
		{
			ExecuteBulkCopy();
			RebuildAllTableIndexes(IndexTableNameForScan);
            IndexTableNameForSearch = IndexTableNameForScan;
			IndexTableNameForScan = IndexTableNameForSearch == IndexTableName1 ? IndexTableName2 : IndexTableName1;

            // persist auto repository info
            m_info.SearchTableName = IndexTableNameForSearch;
            WriteInfo(m_info);

            // clean up unused table in case multiple scans where executed 
            DisableAllTableIndexes(IndexTableNameForScan);
            ClearTable(IndexTableNameForScan);
        }

        /// <summary>
        /// Discards buffered rows and whatever was loaded into the scan table so far. Searching
        /// continues on the unchanged search table.
        /// </summary>
        public void AbortScan()
		{
            BulkDataTable?.Clear();

            DisableAllTableIndexes(IndexTableNameForScan);
			ClearTable(IndexTableNameForScan);
		}

        #endregion

        #region Helper

        /// <summary>
        /// Runs the action inside the wrapper's data access scope and disposes the connection
        /// afterwards. Exceptions from the action reach the caller.
        /// </summary>
        private void GetAndUseSqlConnection(Action<SqlConnection> a_useConnection)
        {
            ATDataConnection dbConnWrapper = ATDataServices.GetDBConnection(DBIdentifier);
            using (SqlConnection dbConn = dbConnWrapper.SqlConnection)
            {
                using (dbConnWrapper.StartDataAccess(true))
                {
                    a_useConnection(dbConn);
                }
            }
        }

        /// <summary>
        /// A missing table is created with the given columns and indexes, and null is returned. An
        /// existing table is checked for missing columns instead. The index column list is passed
        /// only when index infos were given, so new columns in the info table never get indexes.
        /// </summary>
        private List<string> CreateNewTableOrCheckExistingTableStructure(SqlConnection a_dbConn, string a_tableName, List<ATMSSQLColumnInfo> a_tableColumnInfos, ATMSSQLIndexInfo[] a_tableIndexInfos = null)
        {
            if (!DbTableExists(a_tableName))
            {
                try
                {
                    ATMSSQLDataServices.CreateDatabaseTable(a_dbConn, a_tableName, a_tableColumnInfos.ToArray(), null, a_tableIndexInfos);
                    return null;
                }
                catch (Exception exception)
                {
                    throw new ATDataTableCreationException(a_tableName, exception);
                }
            }
            
            return CheckTableStructure(a_dbConn, a_tableName, a_tableColumnInfos.ToList(), a_tableIndexInfos != null ? m_columnNamesForIndex : null);
        }

        /// <summary>
        /// Returns the names of columns added to the table, or null when none were added or any
        /// step failed (the failure is logged). The Lazy list is only created on the first
        /// addition.
        /// </summary>
        protected static List<string> CheckTableStructure(SqlConnection a_connection, string a_tableName, List<ATMSSQLColumnInfo> a_columns, List<string> a_indexColumns = null)
        {
            try
            {
                Lazy<List<string>> newColumns = new Lazy<List<string>>();
                // WHERE 1=0 returns no rows, so Fill only loads the column schema used for the
                // Contains checks below.
                using (SqlDataAdapter adapter = new SqlDataAdapter("Select * from " + a_tableName + " WHERE 1=0", a_connection))
                {
                    DataSet ds = new DataSet();
                    adapter.Fill(ds);

                    foreach (ATMSSQLColumnInfo column in a_columns)
                    {
                        if (!ds.Tables[0].Columns.Contains(column.m_name))
                        {
                            // Each missing column is added. A column that GetTableIndexInfos
                            // indexes in new tables is then given the same nonclustered index on
                            // itself that includes entryID. Nothing is ever dropped, so columns
                            // removed from the schema stay in the table.
                            using (SqlCommand command = new SqlCommand("Alter Table " + a_tableName + " ADD " + column.m_name + " " + column.m_type, a_connection))
                                command.ExecuteNonQuery();

                            if (a_indexColumns != null && a_indexColumns.Contains(column.m_name))
                            {
                                using (SqlCommand command = new SqlCommand(new ATMSSQLIndexInfo("IX_" + column.m_name, a_tableName, new ATMSSQLIndexInfo.ATMSSQLIndexInfoElement[] { new ATMSSQLIndexInfo.ATMSSQLIndexInfoElement(column.m_name, true) }, new string[] { "entryID" }, false).GetCreateIndexSQLString(), a_connection))
                                    command.ExecuteNonQuery();
                            }

                            newColumns.Value.Add(column.m_name);
                        }
                    }
                }
                // IsValueCreated distinguishes "no column added" (null) from a non-empty list.
                return newColumns.IsValueCreated ? newColumns.Value : null;
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.IndexRepository.MsSql.VDIndexRepositoryMsSqlBase.CheckTableStructure", ex);

                return null;
            }
        }

        /// <summary>
        /// The query returns 1 when full-text search is installed. Any other value, no row, or an
        /// error (logged at information level) gives false.
        /// </summary>
        private bool IsSqlServerFulltextIndexEnabled(SqlConnection a_connection)
		{
			SqlDataAdapter adapter = null;

			try
			{
				adapter = new SqlDataAdapter("SELECT FULLTEXTSERVICEPROPERTY('IsFullTextInstalled')", a_connection);
				DataTable dt = new DataTable();
				adapter.Fill(dt);

				if (dt.Rows.Count > 0)
				{
					return dt.Rows[0][0].ToString() == "1";
				}
			}

			catch (Exception ex)
			{
				Log.Common.LOG_ERROR(ATLogEventType.Information, "CALBEREL.Atlas.VDir.IndexRepository.MsSql.VDIndexRepositoryMsSqlBase.IsFulltextIndexEnabled", string.Format("Error: {0}", ex));
			}

			finally
			{
				if (adapter != null)
				{
					adapter.Dispose();
				}
			}

			return false;
		}

		/// <summary>
		/// Errors are logged at information level and not rethrown, so a table without a full-text
		/// index does not stop CreateRepositoryIfNotExistent.
		/// </summary>
		private void DeactivateSqlServerFullTextStopList(SqlConnection a_connection, string a_table)
		{
			SqlCommand cmd = null;
			try
			{
				cmd = new SqlCommand(string.Format("ALTER FULLTEXT INDEX ON {0} SET STOPLIST = OFF", a_table), a_connection);
				cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Log.Common.LOG_ERROR(ATLogEventType.Information, "CALBEREL.Atlas.VDir.IndexRepository.MsSql.VDIndexRepositoryMsSqlBase.DeactivateSqlServerFulltextStopList", string.Format("Table: '{0}' - Error: {1}", a_table, ex));
			}
			finally
			{
				if (cmd != null)
				{
					cmd.Dispose();
				}
			}
		}

		/// <summary>
		/// Reads only the first row, by column position. Duration is stored as whole seconds and
		/// returned as a TimeSpan. Returns false when the table is missing or empty, or on any
		/// error. If a field read throws after the object was created, a_info stays partly filled
		/// while false is returned.
		/// </summary>
		private bool TryReadInfo(out VDIndexRepositoryCsMsSqlInfo a_info)
		{
			a_info = null;

			try
			{
				if (!DbTableExists(IndexInfoTableName))
					return false;

				ATDataConnection dbConnWrapper = ATDataServices.GetDBConnection(DBIdentifier);
				using (SqlConnection dbConn = dbConnWrapper.SqlConnection)
				{
					using (dbConnWrapper.StartDataAccess(true))
					{
						using (SqlCommand cmd = new SqlCommand() { Connection = dbConn })
						{
							cmd.CommandTimeout = CommandTimeout;
							cmd.CommandText = string.Format("SELECT * FROM {0}", IndexInfoTableName);
							SqlDataReader reader = cmd.ExecuteReader();
							try
							{
								if (reader.Read())
								{
									a_info = new VDIndexRepositoryCsMsSqlInfo();
									a_info.ScanId = reader.GetInt32(0);
									a_info.SearchTableName = reader.GetString(1);
									a_info.LastScanDate = reader.GetDateTime(2);
									a_info.LastScanDuration = TimeSpan.FromSeconds(reader.GetInt32(3));
									a_info.LastScanContactCount = reader.GetInt32(4);

									return true;
								}
							}
							finally
							{
								if (!reader.IsClosed)
									reader.Close();
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Common.LOG_ERROR("VDIndexRepositoryMsSqlBase.ReadInfo", ex);
			}

			return false;
		}

		/// <summary>
		/// OBJECT_ID with type U matches user tables only. The query yields the string true or
		/// false, which Convert.ToBoolean parses. Errors are not caught here.
		/// </summary>
		protected bool DbTableExists(string a_tableName)
		{
			ATDataConnection dbConnWrapper = ATDataServices.GetDBConnection(DBIdentifier);
			using (SqlConnection dbConn = dbConnWrapper.SqlConnection)
			{
				using (dbConnWrapper.StartDataAccess(true))
				{
					using (SqlCommand cmd = new SqlCommand() { Connection = dbConn })
					{
						cmd.CommandTimeout = CommandTimeout;
						cmd.CommandText = string.Format("IF OBJECT_ID('{0}', 'U') IS NOT NULL SELECT 'true' ELSE SELECT 'false'", a_tableName);
						return Convert.ToBoolean(cmd.ExecuteScalar());
					}
				}
			}
		}

		/// <summary>
		/// Looks the column up in sys.columns for the named table and returns the same true or
		/// false strings as DbTableExists.
		/// </summary>
		private bool DbColumnExists(string a_tableName, string a_columnName)
		{
			ATDataConnection dbConnWrapper = ATDataServices.GetDBConnection(DBIdentifier);
			using (SqlConnection dbConn = dbConnWrapper.SqlConnection)
			{
				using (dbConnWrapper.StartDataAccess(true))
				{
					using (SqlCommand cmd = new SqlCommand() { Connection = dbConn })
					{
						cmd.CommandTimeout = CommandTimeout;
						cmd.CommandText = string.Format("IF EXISTS (SELECT * FROM sys.columns WHERE Name = N'{0}' and Object_ID = Object_ID(N'{1}')) SELECT 'true' ELSE SELECT 'false'", a_columnName, a_tableName);
						return Convert.ToBoolean(cmd.ExecuteScalar());
					}
				}
			}
		}

		/// <summary>
		/// Truncating first keeps the info table at a single row. If the insert then fails, the
		/// table is left empty and the next TryReadInfo returns false. ScanId is not in the insert
		/// list, so its value comes from the database via OUTPUT INSERTED and is written back to
		/// a_info. Duration is cut to whole seconds, so 90.7 s is stored as 90.
		/// </summary>
		private void WriteInfo(VDIndexRepositoryCsMsSqlInfo a_info)
		{
			ClearTable(IndexInfoTableName);

			try
			{
				ATDataConnection dbConnWrapper = ATDataServices.GetDBConnection(DBIdentifier);
				using (SqlConnection dbConn = dbConnWrapper.SqlConnection)
				{
					using (dbConnWrapper.StartDataAccess(true))
					{
						using (SqlCommand cmd = new SqlCommand() { Connection = dbConn })
						{
							cmd.CommandText = string.Format("INSERT INTO {0} ({1},{2},{3},{4}) OUTPUT INSERTED.{5} VALUES ({6},{7},'{8}','{9}')",
                                IndexInfoTableName, SEARCH_TABLE, LAST_SCAN, LAST_SCAN_DURATION, CONTACT_COUNT, SCAN_ID, "@SearchTable", "@LastScanDate", (int)a_info.LastScanDuration.TotalSeconds, a_info.LastScanContactCount);
							cmd.Parameters.AddWithValue("@SearchTable", (object)a_info.SearchTableName ?? DBNull.Value);
							cmd.Parameters.AddWithValue("@LastScanDate", a_info.LastScanDate);

							a_info.ScanId = Convert.ToInt32(cmd.ExecuteScalar());
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Common.LOG_ERROR("VDIndexRepositoryMsSqlBase.WriteInfo", ex);
			}
		}

		/// <summary>
		/// DATALENGTH counts bytes, and NVARCHAR uses 2 bytes per character. A NULL maximum (empty
		/// table or all NULL values) or at most 900 bytes gives true. For example, a 450-character
		/// value is 900 bytes and passes, while 451 characters are 902 bytes and fail. Errors give
		/// false.
		/// </summary>
		private bool CanCreateIndex(string a_columnName, string a_tableName)
		{
			bool canCreateIndex = false;

			try
			{
				ATDataConnection dbConnWrapper = ATDataServices.GetDBConnection(DBIdentifier);
				using (SqlConnection dbConn = dbConnWrapper.SqlConnection)
				{
					using (dbConnWrapper.StartDataAccess(true))
					{
						using (SqlCommand cmd = new SqlCommand() { Connection = dbConn })
						{
							cmd.CommandText = string.Format("SELECT MAX(DATALENGTH({0})) FROM {1}", a_columnName, a_tableName);

							object result = cmd.ExecuteScalar();
							if (result == DBNull.Value)
							{
								canCreateIndex = true;
							}
							else if (Convert.ToInt32(result) <= 900)
							{
								canCreateIndex = true;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Common.LOG_ERROR("VDIndexRepositoryMsSqlBase.GetMaxValueLength", ex);
			}

			return canCreateIndex;
		}

		/// <summary>
		/// Goes through ExecuteNonQueryCommand, so deadlocks are retried and other failures are
		/// only logged. A missing table is skipped.
		/// </summary>
		protected void DeleteTableIfExist(string a_tableName)
		{
			ExecuteNonQueryCommand(string.Format("IF OBJECT_ID('{0}', 'U') IS NOT NULL DROP TABLE {0}", a_tableName));
		}

		/// <summary>
		/// Returns the affected row count, or -1 after a logged failure. Only deadlock errors are
		/// retried, after a random pause. Every other error, or running out of retries, ends the
		/// loop.
		/// </summary>
		protected int ExecuteNonQueryCommand(string a_cmdText)
		{
			int retryCount = FAILED_QUERY_RETRY_COUNT;

			while (true)
			{
				try
				{
					ATDataConnection dbConnWrapper = ATDataServices.GetDBConnection(DBIdentifier);
					using (SqlConnection dbConn = dbConnWrapper.SqlConnection)
					{
						using (dbConnWrapper.StartDataAccess(true))
						{
							using (SqlCommand cmd = new SqlCommand(a_cmdText, dbConn))
							{
								cmd.CommandTimeout = CommandTimeout;
								return cmd.ExecuteNonQuery();
							}
						}
					}
				}
				catch (SqlException ex)
				{
					if (ex.Number == 1205) //Transaction (Process ID %d) was deadlocked...
					{
						if (--retryCount != 0)
						{
							Thread.Sleep(new Random(retryCount).Next(MAX_RETRY_INTERVAL));
							continue;
						}
					}

					Log.Common.LOG_ERROR("VDIndexRepositoryMsSqlBase.ExecuteNonQueryCommand", new ATFormatString("Failed Command: {0}. Exception: {1}", a_cmdText, ex.ToString()));
					break;
				}
				catch (Exception ex)
				{
					Log.Common.LOG_ERROR("VDIndexRepositoryMsSqlBase.ExecuteNonQueryCommand", new ATFormatString("Failed Command: {0}. Exception: {1}", a_cmdText, ex.ToString()));
					break;
				}
			}

			return -1;
		}

		/// <summary>
		/// Resolved on first access and then cached, since it is non-empty afterwards. It is Main
		/// unless a VDir database configuration exists, and it stays Main if that check throws.
		/// </summary>
		private string m_dbIdentifier = string.Empty;
		internal string DBIdentifier
		{
			get
			{
				if (string.IsNullOrEmpty(m_dbIdentifier))
				{
					try
					{
						m_dbIdentifier = "Main";
						if (ATDataServices.GetDatabaseConfiguration("VDir") != null)
							m_dbIdentifier = "VDir";
					}
					catch { }
				}
				return m_dbIdentifier;
			}
        }

        /// <summary>
        /// Checks sys.fulltext_indexes for the table. Errors are not caught here.
        /// </summary>
        private bool TableHasFulltextIndex(string a_tableName)
		{
			ATDataConnection dbConnWrapper = ATDataServices.GetDBConnection(DBIdentifier);
			using (SqlConnection dbConn = dbConnWrapper.SqlConnection)
			{
				using (dbConnWrapper.StartDataAccess(true))
				{
					using (SqlCommand cmd = new SqlCommand() { Connection = dbConn })
					{
						cmd.CommandTimeout = CommandTimeout;
						cmd.CommandText = string.Format("IF EXISTS (SELECT * FROM sys.fulltext_indexes WHERE Object_ID = Object_ID(N'{0}')) SELECT 'true' ELSE SELECT 'false'", a_tableName);
						return Convert.ToBoolean(cmd.ExecuteScalar());
					}
				}
			}
		}

        /// <summary>
        /// Checks the current search table. Only a TableHasActiveFulltextIndex value of 1 gives
        /// true; a missing table or a query error gives false.
        /// </summary>
        internal bool SearchTableHasActiveFulltextIndex
        {
            get
            {
                ATDataConnection dbConnWrapper = ATDataServices.GetDBConnection(DBIdentifier);
                using (SqlConnection dbConn = dbConnWrapper.SqlConnection)
                {
                    using (dbConnWrapper.StartDataAccess(true))
                    {
                        using (SqlCommand cmd = new SqlCommand() { Connection = dbConn })
                        {
                            try
                            {
                                cmd.CommandTimeout = CommandTimeout;
                                cmd.CommandText = string.Format("IF (OBJECTPROPERTY(OBJECT_ID(N'{0}'), 'TableHasActiveFulltextIndex') = 1) SELECT 'true' ELSE SELECT 'false'", IndexTableNameForSearch);
                                return Convert.ToBoolean(cmd.ExecuteScalar());
                            }
                            catch
                            {
                                return false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only a TableFulltextPopulateStatus value of 1 counts as populating. Any other status or
        /// a query error gives false, which ends the wait loop in RebuildMSSQLFullTextIndex.
        /// </summary>
        private bool TableFulltextIndexIsPopulating(string a_tableName)
		{
			ATDataConnection dbConnWrapper = ATDataServices.GetDBConnection(DBIdentifier);
			using (SqlConnection dbConn = dbConnWrapper.SqlConnection)
			{
				using (dbConnWrapper.StartDataAccess(true))
				{
					using (SqlCommand cmd = new SqlCommand() { Connection = dbConn })
					{
						try
						{
							cmd.CommandTimeout = CommandTimeout;
							cmd.CommandText = string.Format("IF (OBJECTPROPERTY(OBJECT_ID(N'{0}'), 'TableFulltextPopulateStatus') = 1) SELECT 'true' ELSE SELECT 'false'", a_tableName);
							return Convert.ToBoolean(cmd.ExecuteScalar());
						}
						catch
						{
							return false;
						}
					}
				}
			}
		}

		private void CheckAndCreateFullTextSearchInfrastructure(List<string> a_newColumns)
		{
			if (m_useMsSqlFulltextEngine)
			{
				CreateMSSQLFullTextSearchInfrastructure(a_newColumns);
			}
		}

		/// <summary>
		/// The steps run in this order: check that full-text is installed, create the default
		/// catalog, create a unique IX_id index on id in both tables as the full-text key, create
		/// the full-text indexes, then add columns that were new to table 1. Each failure is logged
		/// and stops the later steps. A failure while adding columns is only logged.
		/// </summary>
		private void CreateMSSQLFullTextSearchInfrastructure(List<string> a_newColumns)
		{
			ATDataConnection dbConnWrapper = ATDataServices.GetDBConnection(DBIdentifier);
			using (SqlConnection dbConn = dbConnWrapper.SqlConnection)
			{
				using (dbConnWrapper.StartDataAccess(true))
				{
					using (SqlCommand cmd = new SqlCommand() { Connection = dbConn })
					{
						try
						{
							cmd.CommandTimeout = CommandTimeout;
							cmd.CommandText = "SELECT fulltextserviceproperty('IsFulltextInstalled')";
							if (Convert.ToInt32(cmd.ExecuteScalar()) != 1)
							{
								Log.Common.LOG_WARNING("VDIndexRepositoryMsSqlBase.CreateMSSQLFullTextSearchInfrastructure", ResXEngine.Ids_FullTextEngineNotInstalledObj(dbConn.DataSource));
								return;
							}
						}
						catch (Exception ex)
						{
							Log.Common.LOG_ERROR("VDIndexRepositoryMsSqlBase.CreateMSSQLFullTextSearchInfrastructure", ex);
							return;
						}

						//----Create Fulltexttable Catalog----
						string cattable = "VDir_Default_Catalog";
						try
						{
							// Creates the catalog accent-insensitive and as the database's
							// default, only if no catalog of that name exists yet.
							cmd.CommandText = string.Format("IF NOT EXISTS (SELECT * FROM sysfulltextcatalogs ftc WHERE ftc.name = N'{0}') CREATE FULLTEXT CATALOG [{0}] WITH ACCENT_SENSITIVITY = OFF AS DEFAULT", cattable);
							cmd.ExecuteNonQuery();
						}
						catch (Exception ex)
						{
							Log.Common.LOG_ERROR("VDIndexRepositoryMsSqlBase.CreateMSSQLFullTextSearchInfrastructure", ResXEngine.Ids_FullTextCatalogCreateFailedObj(ex.Message));
							return;
						}
						try
						{
							string indexID = "IX_id";

							cmd.CommandText = string.Format("IF NOT EXISTS (SELECT * FROM sys.indexes WHERE Name = N'{0}' and Object_ID = Object_ID(N'{1}')) CREATE UNIQUE NONCLUSTERED INDEX {0} ON {1} ({2} ASC)", indexID, IndexTableName1, INDEX_ID_COLUMN);
							cmd.ExecuteNonQuery();

							cmd.CommandText = string.Format("IF NOT EXISTS (SELECT * FROM sys.indexes WHERE Name = N'{0}' and Object_ID = Object_ID(N'{1}')) CREATE UNIQUE NONCLUSTERED INDEX {0} ON {1} ({2} ASC)", indexID, IndexTableName2, INDEX_ID_COLUMN);
							cmd.ExecuteNonQuery();

							// Builds a bracketed list from the index columns. For example, [name,
							// phone] becomes "[name], [phone]" after the trailing ", " is cut off.
							string allIndexColumns = string.Empty;
							foreach (string entry in m_columnNamesForIndex)
							{
								allIndexColumns += "[" + entry + "]" + ", ";
							}
							if (allIndexColumns.Length > 0)
								allIndexColumns = allIndexColumns.Substring(0, allIndexColumns.Length - 2);

							// IF NOT EXISTS makes this a no-op for tables that already have a
							// full-text index. Such indexes receive new columns only through the
							// block below.
							cmd.CommandText = string.Format("IF NOT EXISTS (SELECT * FROM sys.fulltext_indexes WHERE Object_ID = Object_ID(N'{0}')) CREATE FULLTEXT INDEX ON [{0}] ({1}) KEY INDEX [{2}] ON [{3}] WITH (CHANGE_TRACKING AUTO)", IndexTableName1, allIndexColumns, indexID, cattable);
							cmd.ExecuteNonQuery();

							cmd.CommandText = string.Format("IF NOT EXISTS (SELECT * FROM sys.fulltext_indexes WHERE Object_ID = Object_ID(N'{0}')) CREATE FULLTEXT INDEX ON [{0}] ({1}) KEY INDEX [{2}] ON [{3}] WITH (CHANGE_TRACKING AUTO)", IndexTableName2, allIndexColumns, indexID, cattable);
							cmd.ExecuteNonQuery();


							#region Add New Columns To FullText-Index

							// Every column that CheckTableStructure added to table 1 is added to
							// both full-text indexes. A full population is then started so that
							// existing rows are indexed for those columns.
							if (a_newColumns != null && a_newColumns.Count > 0)
							{
								try
								{
									foreach (string column in a_newColumns)
									{
										cmd.CommandText = string.Format("IF EXISTS (SELECT * FROM sys.fulltext_indexes WHERE Object_ID = Object_ID(N'{0}')) ALTER FULLTEXT INDEX ON [{0}] ADD ({1})", IndexTableName1, column);
										cmd.ExecuteNonQuery();

										cmd.CommandText = string.Format("IF EXISTS (SELECT * FROM sys.fulltext_indexes WHERE Object_ID = Object_ID(N'{0}')) ALTER FULLTEXT INDEX ON [{0}] ADD ({1})", IndexTableName2, column);
										cmd.ExecuteNonQuery();
									}

									cmd.CommandText = string.Format("ALTER FULLTEXT INDEX ON {0} START FULL POPULATION", IndexTableName1);
									cmd.ExecuteNonQuery();

									cmd.CommandText = string.Format("ALTER FULLTEXT INDEX ON {0} START FULL POPULATION", IndexTableName2);
									cmd.ExecuteNonQuery();
								}
								catch (Exception ex)
								{
									Log.Common.LOG_ERROR("VDIndexRepositoryMsSqlBase.CreateMSSQLFullTextSearchInfrastructure", ex);
								}
							}

							#endregion
						}
						catch (Exception ex)
						{
							Log.Common.LOG_ERROR("VDIndexRepositoryMsSqlBase.CreateMSSQLFullTextSearchInfrastructure", ex);
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// DisableAllTableIndexes turned the full-text index off, so it is enabled again before
		/// change tracking and a full population are started. The method then blocks, polling every
		/// 2 seconds, until the populating check returns false.
		/// </summary>
		private void RebuildMSSQLFullTextIndex(string a_tableName)
		{
			if (TableHasFulltextIndex(a_tableName))
			{
				ExecuteNonQueryCommand(string.Format("ALTER FULLTEXT INDEX ON {0} ENABLE", a_tableName));
				ExecuteNonQueryCommand(string.Format("ALTER FULLTEXT INDEX ON {0} SET CHANGE_TRACKING AUTO", a_tableName));
				ExecuteNonQueryCommand(string.Format("ALTER FULLTEXT INDEX ON {0} START FULL POPULATION", a_tableName));

				bool isPopulation = true;
				while (isPopulation)
				{
					isPopulation = TableFulltextIndexIsPopulating(a_tableName);
					if (isPopulation)
					{
						Thread.Sleep(TimeSpan.FromSeconds(2));
					}
				}
			}
		}

		#endregion

		#region Scan Data Table Handling

		/// <summary>
		/// Each get rebuilds the table if it is null, so after a failed CreateBulkDataTable the
		/// next access tries again.
		/// </summary>
		protected DataTable BulkDataTable
        {
            get
            {
                return m_bulkDataTable ?? (m_bulkDataTable = CreateBulkDataTable());
            }
            set
            {
                m_bulkDataTable = value;
            }
        }

        /// <summary>
        /// Table 1 serves as the template for both index tables because they share columns. The
        /// schema-only reader returns no rows, and each column is added by name only, so all buffer
        /// columns use the default string type. Errors are logged and give null.
        /// </summary>
        private DataTable CreateBulkDataTable()
		{
			try
			{
				ATDataConnection dbConnWrapper = ATDataServices.GetDBConnection(DBIdentifier);
				using (SqlConnection dbConn = dbConnWrapper.SqlConnection)
				{
					using (dbConnWrapper.StartDataAccess(true))
					{
						using (SqlCommand cmd = new SqlCommand("SELECT * FROM " + IndexTableName1, dbConn))
						{
							IDataReader reader = null;

							try
							{
								reader = cmd.ExecuteReader(CommandBehavior.SchemaOnly);
								DataTable dataTable = new DataTable();
								foreach (DataRow row in reader.GetSchemaTable().Rows)
								{
									// Column 0 of the schema table holds the column name, in the
									// table's column order.
									dataTable.Columns.Add(row[0].ToString());
								}
								return dataTable;
							}
							finally
							{
								if (reader != null)
									reader.Close();
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.IndexRepository.MsSql.VDIndexRepositoryMsSqlBase.CreateBulkDataTable", ex);
				return null;
			}
		}

		/// <summary>
		/// Without column mappings, SqlBulkCopy matches columns by position. This works because the
		/// buffer was built from table 1 in the same column order. The buffer is cleared after the
		/// attempt whether or not the write succeeded, so rows from a failed write are dropped
		/// after the error is logged.
		/// </summary>
		protected void ExecuteBulkCopy()
		{
			if (BulkDataTable.Rows.Count == 0)
				return;

			try
			{
				ATDataConnection dbConnWrapper = ATDataServices.GetDBConnection(DBIdentifier);
				using (SqlConnection dbConn = dbConnWrapper.SqlConnection)
				{
					using (dbConnWrapper.StartDataAccess(true))
					{
						// Trigger firing follows the EnableTrigger setting. Null means no external
						// transaction is used.
						using (SqlBulkCopy bulkCopy = new SqlBulkCopy(dbConn, m_enableTrigger ? SqlBulkCopyOptions.FireTriggers : SqlBulkCopyOptions.Default, null))
						{
							bulkCopy.DestinationTableName = IndexTableNameForScan;
							bulkCopy.BulkCopyTimeout = CommandTimeout;

							try
							{
								Stopwatch stopWatch = new Stopwatch();
								stopWatch.Start();
								bulkCopy.WriteToServer(BulkDataTable);
								stopWatch.Stop();

								Log.Common.LOG_DEBUGHIGH("VDIndexRepositoryMsSqlBase.ExecuteBulkCopy", "Copying of {0} contacts for datasource '{1}' is finished. Execution time: {2:0}ms.", BulkDataTable.Rows.Count, m_adapterName, stopWatch.ElapsedMilliseconds);
							}
							catch (Exception ex)
							{
								Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.IndexRepository.MsSql.VDIndexRepositoryMsSqlBase.ExecuteBulkCopy", ex);
							}
							BulkDataTable.Clear();
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.IndexRepository.MsSql.VDIndexRepositoryMsSqlBase.ExecuteBulkCopy", ex);
			}
		}

		#endregion

		#region Table Handling

		/// <summary>
		/// Both names are null until ActivateRepository sets them. FinishScan swaps them, and
		/// DisableAllTableIndexes and RebuildAllTableIndexes return early for a null name.
		/// </summary>
		public string IndexTableNameForSearch { get; protected set; }
		protected string IndexTableNameForScan { get; set; }

		/// <summary>
		/// ExecuteScalar returns null only when no row exists, so a row with a NULL entryID still
		/// counts as non-empty. On error the table counts as non-empty.
		/// </summary>
		private bool IsTableEmpty(string a_tableName)
        {
			try
			{
				ATDataConnection dbConnWrapper = ATDataServices.GetDBConnection(DBIdentifier);
				using (SqlConnection dbConn = dbConnWrapper.SqlConnection)
				{
					using (dbConnWrapper.StartDataAccess(true))
					{
						using (SqlCommand cmd = new SqlCommand(string.Format("SELECT TOP 1 {0} FROM {1}", "entryID", a_tableName), dbConn))
						{
							cmd.CommandTimeout = CommandTimeout;
							return cmd.ExecuteScalar() == null;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.IndexRepository.MsSql.VDIndexRepositoryMsSqlBase.IsTableEmpty", ex);
				return false;
			}
		}

		/// <summary>
		/// TRUNCATE runs only when the table exists, so clearing a dropped table is a no-op.
		/// </summary>
		protected void ClearTable(string a_tableName)
		{
			ExecuteNonQueryCommand(string.Format("IF OBJECT_ID('{0}', 'U') IS NOT NULL TRUNCATE TABLE {0}", a_tableName));
		}

		/// <summary>
		/// Lists every real index of the table, including the unique IX_id, by skipping heaps
		/// (index_id 0) and hypothetical indexes. On error the names gathered so far are returned,
		/// possibly none.
		/// </summary>
		private List<string> GetAllIndexNames(string a_tableName)
		{
			List<string> indexNames = new List<string>(40);

			try
			{
				ATDataConnection dbConnWrapper = ATDataServices.GetDBConnection(DBIdentifier);
				using (SqlConnection dbConn = dbConnWrapper.SqlConnection)
				{
					using (dbConnWrapper.StartDataAccess(true))
					{
						using (SqlDataAdapter adapter = new SqlDataAdapter("SELECT i.name AS index_name FROM sys.indexes AS i INNER JOIN sys.data_spaces AS ds ON i.data_space_id = ds.data_space_id WHERE     is_hypothetical = 0 AND i.index_id <> 0       AND i.object_id = OBJECT_ID('" + a_tableName + "')", dbConn))
						{
							DataSet ds = new DataSet();
							adapter.Fill(ds);
							foreach (DataRow row in ds.Tables[0].Rows)
							{
								indexNames.Add(row[0].ToString());
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.IndexRepository.MsSql.VDIndexRepositoryMsSqlBase.GetAllIndexNames", ex);
			}

			return indexNames;
		}

		/// <summary>
		/// The full-text index is disabled first, then each relational index, each with its own
		/// ALTER INDEX command through the retry path.
		/// </summary>
		protected void DisableAllTableIndexes(string a_tableName)
		{
			if (string.IsNullOrEmpty(a_tableName))
			{
				return;
			}

			DisableMSSQLFullTextIndex(a_tableName);

			foreach (string index in GetAllIndexNames(a_tableName))
			{
				ExecuteNonQueryCommand(string.Format("ALTER INDEX {0} ON {1} DISABLE", index, a_tableName));
			}
		}

		private void DisableMSSQLFullTextIndex(string a_tableName)
		{
			string statement = string.Format("IF EXISTS (SELECT * FROM sys.fulltext_indexes WHERE Object_ID = Object_ID(N'{0}')) ALTER FULLTEXT INDEX ON {0} DISABLE", a_tableName);
			ExecuteNonQueryCommand(statement);
		}

		/// <summary>
		/// Indexed attributes get NVARCHAR(450), which is at most 900 bytes and matches the limit
		/// checked in CanCreateIndex. entryID, recordInfo and non-indexed attributes get
		/// NVARCHAR(4000); these names are compared ignoring case. The id column is always added
		/// last.
		/// </summary>
		protected virtual List<ATMSSQLColumnInfo> GetTableColumnInfos
		{
			get
			{
				List<ATMSSQLColumnInfo> tableColumnInfos = new List<ATMSSQLColumnInfo>();

				foreach (VDConfigSchemaAttribute attr in m_attributesForTableColumns)
				{
                    ATMSSQLColumnInfo column;
                    if (string.Equals(attr.AttributeName, "entryID", StringComparison.InvariantCultureIgnoreCase)
                        || string.Equals(attr.AttributeName, "recordInfo", StringComparison.InvariantCultureIgnoreCase)
                        || !attr.IsIndexed)
                    {
                        column = new ATMSSQLColumnInfo(attr.AttributeName, "NVARCHAR(4000)");
                    }
                    else
                    {
                        column = new ATMSSQLColumnInfo(attr.AttributeName, "NVARCHAR(450)");
                    }
                    tableColumnInfos.Add(column);

                    // also add a column for HashCode. Make sure that it follows directly after the column it is based on
                    // (important for scanners that build a list of columns via parsing the search table and adding the '_Cno2Hashcode' suffix)
                    if ((attr.Flags & AttributeFlags.PhoneNumberSearch) != 0)
                    {
                        column = new ATMSSQLColumnInfo(attr.AttributeName + "_Cno2Hashcode", "NVARCHAR(450)");
                        tableColumnInfos.Add(column);
                    }
				}

                tableColumnInfos.Add(new ATMSSQLColumnInfo(INDEX_ID_COLUMN, "BIGINT", false, true));

                return tableColumnInfos;
			}
		}

		/// <summary>
		/// Creates one IX_ plus column-name index per column from GetColumnNamesForIndex.
		/// CheckTableStructure builds the same index for columns added later.
		/// </summary>
		protected virtual List<ATMSSQLIndexInfo> GetTableIndexInfos(string a_tableName)
		{
			List<ATMSSQLIndexInfo> tableIndexInfos = new List<ATMSSQLIndexInfo>();

			foreach (string column in m_columnNamesForIndex)
			{
				ATMSSQLIndexInfo indexInfo = new ATMSSQLIndexInfo("IX_" + column, a_tableName, new ATMSSQLIndexInfo.ATMSSQLIndexInfoElement[] { new ATMSSQLIndexInfo.ATMSSQLIndexInfoElement(column, true) }, new string[] { "entryID" }, false);
				tableIndexInfos.Add(indexInfo);
			}

			return tableIndexInfos;
		}

		/// <summary>
		/// This column order fixes the ordinals that TryReadInfo reads, from 0 for ScanId to 4 for
		/// ContactCount.
		/// </summary>
		private List<ATMSSQLColumnInfo> GetInfoTableColumnInfos
		{
			get
			{
				return new List<ATMSSQLColumnInfo>()
				{
					new ATMSSQLColumnInfo(SCAN_ID,"INT",false,true,true,"PK_" + IndexInfoTableName),
					new ATMSSQLColumnInfo(SEARCH_TABLE,"NVARCHAR(250)",false),
					new ATMSSQLColumnInfo(LAST_SCAN,"DATETIME",false),
					new ATMSSQLColumnInfo(LAST_SCAN_DURATION,"INT",false),
					new ATMSSQLColumnInfo(CONTACT_COUNT,"INT")
				};
			}
		}

		/// <summary>
		/// ALTER INDEX REBUILD also re-enables the indexes disabled by DisableAllTableIndexes. The
		/// full-text index is rebuilt last, and only when the MSSQL engine is configured.
		/// </summary>
		protected void RebuildAllTableIndexes(string a_tableName)
		{
			if (string.IsNullOrEmpty(a_tableName))
			{
				return;
			}

			foreach (string index in GetAllIndexNames(a_tableName))
			{
				// IX_entryID is rebuilt only when CanCreateIndex finds no entryID value longer
				// than 900 bytes. Otherwise it stays disabled.
				if (index == "IX_entryID")
				{
					if (CanCreateIndex("entryID", a_tableName))
					{
						ExecuteNonQueryCommand(string.Format("ALTER INDEX {0} ON {1} REBUILD", index, a_tableName));
					}
				}
				else
				{
					ExecuteNonQueryCommand(string.Format("ALTER INDEX {0} ON {1} REBUILD", index, a_tableName));
				}
			}

			if (m_useMsSqlFulltextEngine)
			{
				RebuildMSSQLFullTextIndex(a_tableName);
			}
		}

		#endregion

		#endregion

        #region Abstract

        /// <summary>
        /// One transferer per repository instance, built with an index transfer strategy factory.
        /// </summary>
        protected readonly VDDataRowTransferer m_transferer = new VDDataRowTransferer(new VDIndexTransferStrategyFactory());

        public abstract IVDSearchWorker GetSearchWorker(IVDIndexStrategy a_indexStrategy);
        /// <summary>
        /// Names the columns that get IX_ indexes and that form the full-text index column list.
        /// </summary>
        protected abstract List<string> GetColumnNamesForIndex();

        /// <summary>
        /// Supplies the attributes that define both index tables' columns and the mapping built in
        /// CreateMapping.
        /// </summary>
        protected abstract List<VDConfigSchemaAttribute> GetAttributesForTableColumns();

        /// <summary>
        /// Starts empty and is replaced by CreateMapping in CreateRepositoryIfNotExistent.
        /// </summary>
        protected VDMapping m_mapping = new VDMapping();

        private string m_oldTable1;

        private string m_oldTable2;

        /// <summary>
        /// Replaced in Initialize by whatever TryReadInfo returns, which may be null.
        /// </summary>
        protected VDIndexRepositoryCsMsSqlInfo m_info = new VDIndexRepositoryCsMsSqlInfo();

        #endregion
    }
}
