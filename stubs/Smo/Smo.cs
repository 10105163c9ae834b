// Stand-in for SQL Server Management Objects (Microsoft.SqlServer.Smo), which takes a
// Microsoft.Data.SqlClient connection and needs a SQL Server; neither is had here. It holds only
// the members that InstallerBase calls, and runs the scripts on the SQLite database file that the
// connection's Data Source names, through Mono's SQLite provider.
using System.Data.Common;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        private readonly SqlConnection sqlConnection;

        public ServerConnection(SqlConnection sqlConnection)
        {
            this.sqlConnection = sqlConnection;
        }

        // Splits the script into batches on lines that hold only GO, as SMO does, runs each batch
        // and returns the rows affected by all of them.
        public int ExecuteNonQuery(string sqlCommand)
        {
            int rowsAffected = 0;
            DbProviderFactory factory = DbProviderFactories.GetFactory("Mono.Data.Sqlite");

            using (DbConnection connection = factory.CreateConnection())
            {
                connection.ConnectionString = "Data Source=" + sqlConnection.DataSource;
                connection.Open();

                foreach (string batch in Regex.Split(sqlCommand, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    if (batch.Trim().Length == 0)
                        continue;

                    using (DbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = batch;
                        rowsAffected += command.ExecuteNonQuery();
                    }
                }
            }

            return rowsAffected;
        }
    }
}

namespace Microsoft.SqlServer.Management.Smo
{
    using Microsoft.SqlServer.Management.Common;

    public class Server
    {
        private readonly ServerConnection connectionContext;

        public Server(ServerConnection serverConnection)
        {
            connectionContext = serverConnection;
        }

        public ServerConnection ConnectionContext
        {
            get { return connectionContext; }
        }
    }
}
