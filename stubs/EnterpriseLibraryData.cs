// Stand-in for Enterprise Library's Data block (Microsoft.Practices.EnterpriseLibrary.Data), which no registry serves.
// Only the members the DALC code calls; each call runs a stored procedure on MariaDB through MySqlConnector.
using System;
using System.Configuration;
using System.Data;
using MySqlConnector;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public static class DatabaseFactory
    {
        public static Database CreateDatabase(string name)
        {
            return new Database(ConfigurationManager.ConnectionStrings[name].ConnectionString);
        }
    }

    public class Database
    {
        private readonly string connectionString;

        public Database(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public int ExecuteNonQuery(string storedProcedureName, params object[] parameterValues)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                return CreateCommand(connection, storedProcedureName, parameterValues).ExecuteNonQuery();
            }
        }

        public IDataReader ExecuteReader(string storedProcedureName, params object[] parameterValues)
        {
            MySqlConnection connection = new MySqlConnection(connectionString);
            connection.Open();
            return CreateCommand(connection, storedProcedureName, parameterValues).ExecuteReader(CommandBehavior.CloseConnection);
        }

        private static MySqlCommand CreateCommand(MySqlConnection connection, string storedProcedureName, object[] parameterValues)
        {
            MySqlCommand command = new MySqlCommand(storedProcedureName, connection);
            command.CommandType = CommandType.StoredProcedure;
            MySqlCommandBuilder.DeriveParameters(command);
            // Values bind to the derived parameters by position; Enterprise Library throws
            // InvalidOperationException when the counts differ, whereas this stub leaves trailing
            // parameters without a value and throws on surplus values.
            for (int i = 0; i < parameterValues.Length; i++)
            {
                command.Parameters[i].Value = parameterValues[i] ?? DBNull.Value;
            }
            return command;
        }
    }
}
