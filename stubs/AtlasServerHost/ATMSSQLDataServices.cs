// Stand-in for the MS SQL table services of the XPhone server host (not in the tree): column and index
// descriptions and the statements that create them.
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace CALBEREL.Atlas
{
    public class ATMSSQLColumnInfo
    {
        public string m_name;
        public string m_type;
        public bool m_nullable;
        public bool m_identity;
        public bool m_primaryKey;
        public string m_primaryKeyName;

        public ATMSSQLColumnInfo(string a_name, string a_type, bool a_nullable = true, bool a_identity = false, bool a_primaryKey = false, string a_primaryKeyName = null)
        {
            m_name = a_name;
            m_type = a_type;
            m_nullable = a_nullable;
            m_identity = a_identity;
            m_primaryKey = a_primaryKey;
            m_primaryKeyName = a_primaryKeyName;
        }

        public string GetColumnDefinition()
        {
            var definition = new StringBuilder(m_name + " " + m_type);
            if (m_identity)
            {
                definition.Append(" IDENTITY(1,1)");
            }
            definition.Append(m_nullable ? " NULL" : " NOT NULL");
            if (m_primaryKey)
            {
                definition.Append(m_primaryKeyName != null ? " CONSTRAINT " + m_primaryKeyName + " PRIMARY KEY" : " PRIMARY KEY");
            }
            return definition.ToString();
        }
    }

    public class ATMSSQLIndexInfo
    {
        public class ATMSSQLIndexInfoElement
        {
            public ATMSSQLIndexInfoElement(string a_column, bool a_ascending)
            {
                Column = a_column;
                Ascending = a_ascending;
            }

            public string Column { get; private set; }
            public bool Ascending { get; private set; }
        }

        private readonly string m_name;
        private readonly string m_tableName;
        private readonly ATMSSQLIndexInfoElement[] m_elements;
        private readonly string[] m_includedColumns;
        private readonly bool m_unique;

        public ATMSSQLIndexInfo(string a_name, string a_tableName, ATMSSQLIndexInfoElement[] a_elements, bool a_unique)
            : this(a_name, a_tableName, a_elements, null, a_unique)
        {
        }

        public ATMSSQLIndexInfo(string a_name, string a_tableName, ATMSSQLIndexInfoElement[] a_elements, string[] a_includedColumns, bool a_unique)
        {
            m_name = a_name;
            m_tableName = a_tableName;
            m_elements = a_elements;
            m_includedColumns = a_includedColumns;
            m_unique = a_unique;
        }

        public string GetCreateIndexSQLString()
        {
            var sql = new StringBuilder("CREATE ");
            if (m_unique)
            {
                sql.Append("UNIQUE ");
            }
            sql.AppendFormat("NONCLUSTERED INDEX {0} ON {1} ({2})", m_name, m_tableName,
                string.Join(", ", m_elements.Select(e => e.Column + (e.Ascending ? " ASC" : " DESC"))));
            if (m_includedColumns != null && m_includedColumns.Length > 0)
            {
                sql.AppendFormat(" INCLUDE ({0})", string.Join(", ", m_includedColumns));
            }
            return sql.ToString();
        }
    }

    public static class ATMSSQLDataServices
    {
        /// <summary>
        /// Creates the table with its columns, then its indexes.
        /// </summary>
        public static void CreateDatabaseTable(SqlConnection a_connection, string a_tableName, ATMSSQLColumnInfo[] a_columns, string[] a_constraints = null, ATMSSQLIndexInfo[] a_indexes = null)
        {
            var definitions = a_columns.Select(c => c.GetColumnDefinition());
            if (a_constraints != null)
            {
                definitions = definitions.Concat(a_constraints);
            }
            using (var command = new SqlCommand("CREATE TABLE " + a_tableName + " (" + string.Join(", ", definitions) + ")", a_connection))
            {
                command.ExecuteNonQuery();
            }
            if (a_indexes == null)
            {
                return;
            }
            foreach (ATMSSQLIndexInfo index in a_indexes)
            {
                using (var command = new SqlCommand(index.GetCreateIndexSQLString(), a_connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
