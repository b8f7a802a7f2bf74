// Stand-in for the database services of the XPhone server host (not in the tree). The server host keeps
// its database configurations by name; here the hosting code (or a test) registers a connection string
// under a name with SetDatabaseConfiguration. Without a registered configuration there is no database.
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Data.SqlClient;

namespace CALBEREL.Atlas
{
    public static class ATDataServices
    {
        private static readonly ConcurrentDictionary<string, string> s_configurations = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static void SetDatabaseConfiguration(string a_name, string a_connectionString)
        {
            s_configurations[a_name] = a_connectionString;
        }

        /// <summary>
        /// The connection string registered under this name, or null.
        /// </summary>
        public static string GetDatabaseConfiguration(string a_name)
        {
            string connectionString;
            return s_configurations.TryGetValue(a_name, out connectionString) ? connectionString : null;
        }

        public static ATDataConnection GetDBConnection(string a_name)
        {
            string connectionString = GetDatabaseConfiguration(a_name);
            if (connectionString == null)
            {
                throw new InvalidOperationException("No database configuration '" + a_name + "'.");
            }
            return new ATDataConnection(new SqlConnection(connectionString));
        }
    }

    /// <summary>
    /// A connection to one of the server's databases.
    /// </summary>
    public class ATDataConnection
    {
        public ATDataConnection(SqlConnection a_connection)
        {
            SqlConnection = a_connection;
        }

        public SqlConnection SqlConnection { get; private set; }

        /// <summary>
        /// Opens the connection (when asked to) for the data access that ends when the result is disposed.
        /// </summary>
        public IDisposable StartDataAccess(bool a_open)
        {
            if (a_open && SqlConnection.State != ConnectionState.Open)
            {
                SqlConnection.Open();
            }
            return new DataAccess(SqlConnection);
        }

        private sealed class DataAccess : IDisposable
        {
            private readonly SqlConnection m_connection;

            public DataAccess(SqlConnection a_connection)
            {
                m_connection = a_connection;
            }

            public void Dispose()
            {
                m_connection.Close();
            }
        }
    }

    public class ATDataTableCreationException : Exception
    {
        public ATDataTableCreationException(string a_tableName, Exception a_innerException)
            : base("The table '" + a_tableName + "' could not be created.", a_innerException)
        {
        }
    }
}
