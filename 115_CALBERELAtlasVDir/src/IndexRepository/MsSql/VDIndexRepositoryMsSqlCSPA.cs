/*
 * Keeps a per-user MS SQL index, in which every contact row carries the IndexId of its owner's row
 * in a separate Users table. CreateRepositoryIfNotExistent first lets the base class create the
 * index tables. It then drops legacy PACS tables, creates or checks the Users table, and links
 * both index tables to it through ON DELETE CASCADE foreign keys. A user scan starts with
 * CreateOrUpdateUserInfo, which inserts the user row and returns the generated IndexId. AddContact
 * buffers mapped rows tagged with that id, and the scan ends in UserScanFinished or
 * UserScanAborted. DeleteExpiredUserInfos removes expired user rows, and with them, through the
 * cascade, their contacts, then returns the remaining users.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.IndexRepository.MsSql
{
    class VDIndexRepositoryMsSqlCSPA : VDIndexRepositoryMsSqlBase, IVDIndexRepositoryScanUserDependent
    {
        public VDIndexRepositoryMsSqlCSPA() { }

        #region IVDIndexRepository

        public override Adapter.IVDSearchWorker GetSearchWorker(IVDIndexStrategy a_indexStrategy)
        {
            // The strategy is cast with "as", so a strategy of another type reaches the worker as
            // null.
            return new VDIndexSearchWorkerMsSqlCSPA(a_indexStrategy as VDIndexStrategyCSPA, this, m_adapter);
        }

        #endregion

        #region Member

        /// <summary>
        /// Column names of the Users table; INDEX_ID is also the link column in both index tables.
        /// </summary>
        const string HAS_INDEX = "HasIndex";
        internal const string INDEX_ID = "IndexId";
        const string USER_ID = "UserId";
        const string EXPIRE_DATE = "ExpireDate";

        #endregion

        #region Overrides for VDIndexRepositoryMsSqlBase

        protected override List<string> GetColumnNamesForIndex()
        {
            List<string> ret = new List<string>();
            // Index fields 
            foreach (VDConfigSchemaAttribute schemaAttribute in m_adapter.Schema.GetIndexedAttributes())
            {
                // entryID and recordInfo are excluded here, compared without regard to case, so
                // they are not among the returned index column names.
                if (!(
                    String.Equals(schemaAttribute.AttributeName, "entryID", StringComparison.InvariantCultureIgnoreCase) ||
                    String.Equals(schemaAttribute.AttributeName, "recordInfo", StringComparison.InvariantCultureIgnoreCase)
                ))
                {
                    if (!ret.Contains(schemaAttribute.AttributeName))
                    {
                        ret.Add(schemaAttribute.AttributeName);
                        // Phone-number attributes get an extra hash column next to them;
                        // duplicate attribute names are added only once.
                        if ((schemaAttribute.Flags & AttributeFlags.PhoneNumberSearch) != 0)  
                        {
                            ret.Add(schemaAttribute.AttributeName + "_Cno2Hashcode");
                        }
                    }
                }
            }
            return ret;
        }

        protected override List<VDConfigSchemaAttribute> GetAttributesForTableColumns()
        {
            return m_adapter.Schema.GetIndexedAttributes();
        }

        /// <summary>
        /// Appends IndexId as an INT column to the base index columns, so every contact row can
        /// point to its user row.
        /// </summary>
        protected override List<ATMSSQLColumnInfo> GetTableColumnInfos
        {
            get
            {
                List<ATMSSQLColumnInfo> ret = base.GetTableColumnInfos;
                // the IndexUserInfo key
                ret.Add(new ATMSSQLColumnInfo(INDEX_ID, "INT", false, false, false, null));
                return ret;
            }
        }

        public override void CreateRepositoryIfNotExistent()
        {
            // The base call must run first, because the foreign keys added below need the index
            // tables to exist.
            base.CreateRepositoryIfNotExistent();

            try
            {
                // deleting the old repository, if it was not deleted before
                DeleteTableIfExist(String.Format("Index_PACS_{0}_{1}_Info",
                       m_adapter.GetAdapterType(),
                       m_adapter.Guid.ToString().Replace('-', '_')));
                DeleteTableIfExist(String.Format("Index_PACS_{0}_{1}",
                    m_adapter.GetAdapterType(),
                    m_adapter.Guid.ToString().Replace('-', '_')));


                ATDataConnection myDBConnection = ATDataServices.GetDBConnection(DBIdentifier);
                using (SqlConnection myConnection = myDBConnection.SqlConnection)
                using (myDBConnection.StartDataAccess(true))
                {
                    // A new Users table is created. An existing one is checked against the
                    // expected column list instead.
                    if (!DbTableExists(UserInfoTableName))
                    {
                        try
                        {
                            // create the table for the UserInfo
                            ATMSSQLDataServices.CreateDatabaseTable(myConnection, UserInfoTableName, GetUserInfoTableColumns.ToArray());
                        }
                        catch (Exception ex)
                        {
                            // The creation error is wrapped here but caught by the outer handler,
                            // which only logs it. The method therefore never throws for these
                            // steps.
                            throw new ATDataTableCreationException(UserInfoTableName, ex);
                        }
                    }
                    else
                    {
                        // check the columns
                        CheckTableStructure(myConnection, UserInfoTableName, GetUserInfoTableColumns);
                    }
                }

                // Both foreign keys need the Users table to exist. Because of ON DELETE CASCADE,
                // deleting a user row also deletes that user's contacts in both index tables.
                CreateForeignKey(IndexTableName1, UserInfoTableName, INDEX_ID);
                CreateForeignKey(IndexTableName2, UserInfoTableName, INDEX_ID);
            }
            catch (Exception e)
            {
                Log.Common.LOG_ERROR("VDIndexStrategyCSPA.InitializePersistentData", e);
            }
        }

        /// <summary>
        /// The table name is built from the adapter type and GUID, with dashes turned into
        /// underscores because dashes are not allowed in an unquoted SQL identifier, giving
        /// "Index_&lt;type&gt;_&lt;guid&gt;_Users".
        /// </summary>
        string UserInfoTableName
        {
            get
            {
                return String.Format("Index_{0}_{1}_Users",
                    m_adapter.GetAdapterType(),
                    m_adapter.Guid.ToString().Replace('-', '_'));
            }
        }

        /// <summary>
        /// IndexId is the key column; the other columns store the user id, whether the user's
        /// contacts are already in the search table, and an expiry date.
        /// </summary>
        List<ATMSSQLColumnInfo> GetUserInfoTableColumns
        {
            get
            {
                return new List<ATMSSQLColumnInfo>
                {
                    new ATMSSQLColumnInfo(INDEX_ID, "INT", false, true, true, "PK_" + UserInfoTableName),  // key 
                    new ATMSSQLColumnInfo(USER_ID, "NVARCHAR(250)"),
                    new ATMSSQLColumnInfo(HAS_INDEX, "BIT"),
                    new ATMSSQLColumnInfo(EXPIRE_DATE, "DATETIME", true)
                };
            }
        }

        /// <summary>
        /// The constraint is named FK_&lt;table&gt;_&lt;column&gt;_Ref. The IF NOT EXISTS check
        /// lets repeated startups run this without error once the key exists.
        /// </summary>
        void CreateForeignKey(string a_alterTable, string a_refTable, string a_column)
        {
            string sql = String.Format("IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE object_id = OBJECT_ID(N'FK_{0}_{1}_Ref')) " +
                "ALTER TABLE {0} ADD CONSTRAINT FK_{0}_{1}_Ref FOREIGN KEY ({1}) REFERENCES {2} ({1}) ON DELETE CASCADE",
                a_alterTable, a_column, a_refTable);
            ExecuteNonQueryCommand(sql);
            Log.Common.LOG_DEBUGHIGH("VDIndexStrategyCSPA.CreateForeignKeys", sql);
        }

        public override void DeleteRepository()
        {
            // The index tables are dropped first because they hold foreign keys into the users table.
            base.DeleteRepository();
            DeleteTableIfExist(UserInfoTableName);
        }

        public override void RemoveRepositoryData()
        {
            // Resetting HasIndex for all users makes the next UserScanFinished for each user copy
            // that user's rows into the search table again.
            ExecuteNonQueryCommand(String.Format("UPDATE {0} SET {1}=0", UserInfoTableName, HAS_INDEX));
            base.RemoveRepositoryData();
        }

        #endregion

        #region IVDIndexRepositoryScanUserDependent Implementation

        public void PrepareForUserScan(VDIndexUserInfoCSPA a_userInfo)
        {
        }

        public void AddContact(RfcSearchResultEntry a_entry, VDIndexUserInfoCSPA a_userInfo)
        {
            // Entries without an entryID, or entries the mapping cannot transfer, are skipped
            // silently.
            if (!a_entry.attributes.TryGetValue("entryID", out IVDValue entryID))
                return;
            if (!m_mapping.Transfer(m_transferer, a_entry, false, BulkDataTable))
                return;

            var resultRow = m_transferer.ResultRow;

            if (resultRow.Table.Columns.Contains("recordInfo"))  // some adapters don't have a recordInfo column
                resultRow["recordInfo"] = "";

            // Tagging the row with the user's IndexId lets UserScanFinished and UserScanAborted
            // find this user's buffered rows in BulkDataTable.
            if (resultRow.Table.Columns.Contains(INDEX_ID))
                resultRow[INDEX_ID] = a_userInfo.IndexId;

            BulkDataTable.Rows.Add(resultRow);

            // do bulk copy if the block size is exceeded
            if (BulkDataTable.Rows.Count >= BulkCopyBlockSize)
            {
                ExecuteBulkCopy();
            }
        }

        public void UserScanFinished(VDIndexUserInfoCSPA a_userInfo)
        {
            // Only a user not yet indexed gets this step. The filter reads, for example,
            // "IndexId='42'" and selects the buffered rows added for this user. They go straight
            // into the search table, so searches see them without waiting for a table switch.
            if (!a_userInfo.HasIndex)
            {
                // index contacts can be copied to the index table
                DataRow[] contactsToCopy = BulkDataTable.Select(String.Format("{0}='{1}'", INDEX_ID, a_userInfo.IndexId));
                if (!AddUserContactsToSearchTable(contactsToCopy))
                {
                    // If the insert fails, HasIndex stays false in the database and in memory, so
                    // a later finished scan tries again.
                    return;
                }

                // remove user from user info cache
                m_adapter.ClearUserCache(a_userInfo.UserId);
                // update user info
                ExecuteNonQueryCommand(String.Format("UPDATE {0} SET {1}=1 WHERE {2}={3}",
                    UserInfoTableName, HAS_INDEX, INDEX_ID, a_userInfo.IndexId));
                a_userInfo.HasIndex = true;
            }
        }

        public void UserScanAborted(VDIndexUserInfoCSPA a_userInfo)
        {
            // remove unwritten contacts and delete existing contacts
            for (int i = BulkDataTable.Rows.Count - 1; i >= 0; --i)
            {
                DataRow row = BulkDataTable.Rows[i];
                if (row[INDEX_ID].ToString() == a_userInfo.IndexId.ToString())
                {
                    BulkDataTable.Rows.Remove(row);
                }
            }
            DeleteUserContacts(a_userInfo.IndexId.ToString(), IndexTableNameForScan);

            // if user already has an index, the search table should be respected
            if (a_userInfo.HasIndex)
            {
                // A user who already had an index gets the old contacts copied back from the
                // search table, so the scan table is not left empty for that user.
                CopyUserContacts(a_userInfo.IndexId.ToString(), IndexTableNameForSearch, IndexTableNameForScan);
            }
        }

        public VDIndexUserInfoCSPA CreateOrUpdateUserInfo(string a_userId, DateTime a_expireDate)
        {
            VDIndexUserInfoCSPA userInfo = new VDIndexUserInfoCSPA(a_userId);

            ATDataConnection myDBConnection = ATDataServices.GetDBConnection(DBIdentifier);
            using (SqlConnection myConnection = myDBConnection.SqlConnection)
            using (myDBConnection.StartDataAccess(true))
            {
                using (SqlCommand com = new SqlCommand())
                {
                    com.Connection = myConnection;
                    // OUTPUT INSERTED.IndexId returns the key generated for the new row, which
                    // ExecuteScalar reads. Each call inserts a new row with HasIndex=0.
                    com.CommandText = String.Format("INSERT INTO {0} ({1},{2},{3}) OUTPUT INSERTED.{4} VALUES (@userId,0,@expireDate)",
                        UserInfoTableName, USER_ID, HAS_INDEX, EXPIRE_DATE, INDEX_ID);
                    com.Parameters.AddWithValue("@userId", (object)a_userId ?? string.Empty);
                    // Only the date part is stored, while the returned object keeps the full
                    // a_expireDate.
                    com.Parameters.AddWithValue("@expireDate", a_expireDate.Date);
                    userInfo.IndexId = Convert.ToInt32(com.ExecuteScalar());
                    userInfo.HasIndex = false;
                    userInfo.ExpireDate = a_expireDate;
                }
            }
            return userInfo;
        }

        /// <summary>Deletes all out-of-date userInfos and returns them as list.</summary>
        public List<VDIndexUserInfoCSPA> DeleteExpiredUserInfos()
        {
            // User-Infos deleten, die Ablaufdatum überschritten haben
            ExecuteNonQueryCommand(String.Format("DELETE FROM {0} WHERE {1}<'{2}'", UserInfoTableName, EXPIRE_DATE, DateTime.Today.ToString("yyyyMMdd")));

            // Rest der User-Infos laden
            List<VDIndexUserInfoCSPA> ret = new List<VDIndexUserInfoCSPA>();
            // The DELETE above keeps users whose ExpireDate is today or later. Its yyyyMMdd
            // literal is read by SQL Server as a date regardless of language settings. The
            // remaining rows are then loaded in one query.
            ATDataConnection myDBConnection = ATDataServices.GetDBConnection(DBIdentifier);
            using (SqlConnection myConnection = myDBConnection.SqlConnection)
            using (myDBConnection.StartDataAccess(true))
            {
                using (SqlDataAdapter adapter = new SqlDataAdapter("SELECT * FROM " + UserInfoTableName, myConnection))
                {
                    DataSet ds = new DataSet();
                    adapter.Fill(ds);

                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        try
                        {
                            VDIndexUserInfoCSPA userInfo = new VDIndexUserInfoCSPA();
                            userInfo.IndexId = Convert.ToInt32(row[INDEX_ID]);
                            userInfo.UserId = row[USER_ID].ToString();
                            userInfo.HasIndex = Convert.ToBoolean(row[HAS_INDEX]);
                            // A null ExpireDate leaves the object's default expiry unchanged.
                            if (row[EXPIRE_DATE] != DBNull.Value)
                            {
                                userInfo.ExpireDate = DateTime.Parse(row[EXPIRE_DATE].ToString());
                            }
                            ret.Add(userInfo);
                        }
                        catch(ArgumentException)
                        {
                            // IndexId was null ... try deleting the wrong row (so it will be null next time)
                            try
                            {
                                // On an ArgumentException the row is deleted by its IndexId, and
                                // any failure of that delete is ignored. Other exceptions are
                                // logged, and the row is left out of the result.
                                ExecuteNonQueryCommand(String.Format("DELETE FROM {0} WHERE {1}={2}", UserInfoTableName, INDEX_ID, Convert.ToInt32(row[INDEX_ID])));
                            }
                            catch { }
                        }
                        catch (Exception ex)
                        {
                            Log.Common.LOG_ERROR("VDIndexRepositoryMsSqlCSPA.DeleteExpiredUserInfos", ex);
                        }
                    }
                }
            }
            return ret;
        }

        bool AddUserContactsToSearchTable(DataRow[] a_rows)
        {
            if (a_rows == null || a_rows.Length == 0)
            {
                // nothing to do
                return true;
            }

            try
            {
                ATDataConnection myDBConnection = ATDataServices.GetDBConnection(DBIdentifier);
                using (SqlConnection myConnection = myDBConnection.SqlConnection)
                using (myDBConnection.StartDataAccess(true))
                {
                    // "WHERE 1=0" returns the schema with no rows, which is enough for
                    // SqlCommandBuilder to build an INSERT command. Update then runs it for each
                    // row in the Added state, which is how rows put into BulkDataTable with
                    // Rows.Add are marked.
                    using (SqlDataAdapter adapter = new SqlDataAdapter(String.Format("Select * from {0} WHERE 1=0", IndexTableNameForSearch), myConnection))
                    {
                        adapter.InsertCommand = new SqlCommandBuilder(adapter).GetInsertCommand();
                        adapter.Update(a_rows);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("VDIndexRepositoryMsSqlCSPA.AddUserContactsToSearchTable", ex);
                return false;
            }
            return true;
        }

        void DeleteUserContacts(string a_userIndexId, string a_tableName)
        {
            // The id is written directly into the SQL text as a number, without a parameter.
            string sql = String.Format("DELETE FROM {0} WHERE {1}={2}", a_tableName, INDEX_ID, a_userIndexId);
            ExecuteNonQueryCommand(sql);
        }

        void CopyUserContacts(string a_userIndexId, string a_sourceTableName, string a_destTableName)
        {
            // The same column list is used for both the INSERT and the SELECT, so source and
            // target columns line up by position; INDEX_ID_COLUMN is left out of both.
            List<string> columns = GetTableColumnInfos.Select(columnInfo => columnInfo.m_name).ToList();
            columns.Remove(INDEX_ID_COLUMN);
            string commaSeparatedColumns = string.Join(",", columns.ToArray());

            string sql = string.Format("INSERT INTO {0} ({1}) SELECT {1} FROM {2} WHERE {3}={4}",
                a_destTableName, commaSeparatedColumns, a_sourceTableName, INDEX_ID, a_userIndexId);
            ExecuteNonQueryCommand(sql);
        }

        #endregion

    }
}
