// Stand-in for System.Data.SqlClient, whose real package speaks only to SQL Server.
// Only what WorkflowTriggerDALC.TriggerExistInWorkflow calls, each class wrapping its MySqlConnector counterpart.
using System;
using System.Data;
using MySqlConnector;

namespace System.Data.SqlClient
{
    /// <summary>
    /// Unlike System.Data.SqlClient, this connection derives from no DbConnection and has no Close
    /// or State; the connection string goes straight to MySqlConnector.
    /// </summary>
    public class SqlConnection : IDisposable
    {
        private readonly MySqlConnection connection;

        public SqlConnection(string connectionString)
        {
            connection = new MySqlConnection(connectionString);
        }

        public void Open()
        {
            connection.Open();
        }

        public SqlCommand CreateCommand()
        {
            return new SqlCommand(connection.CreateCommand());
        }

        public void Dispose()
        {
            connection.Dispose();
        }
    }

    /// <summary>
    /// The real SqlCommand is IDisposable and also offers ExecuteReader and ExecuteScalar; this
    /// stub can run only ExecuteNonQuery and cannot be disposed itself.
    /// </summary>
    public class SqlCommand
    {
        private readonly MySqlCommand command;

        public SqlCommand(MySqlCommand command)
        {
            this.command = command;
            Parameters = new SqlParameterCollection(command.Parameters);
        }

        public CommandType CommandType
        {
            get { return command.CommandType; }
            set { command.CommandType = value; }
        }

        public string CommandText
        {
            get { return command.CommandText; }
            set { command.CommandText = value; }
        }

        public SqlParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            return command.ExecuteNonQuery();
        }
    }

    public class SqlParameterCollection
    {
        private readonly MySqlParameterCollection parameters;

        public SqlParameterCollection(MySqlParameterCollection parameters)
        {
            this.parameters = parameters;
        }

        public SqlParameter AddWithValue(string parameterName, object value)
        {
            return Add(new SqlParameter { ParameterName = parameterName, Value = value });
        }

        public SqlParameter Add(SqlParameter parameter)
        {
            parameters.Add(parameter.Inner);
            return parameter;
        }
    }

    public class SqlParameter
    {
        internal MySqlParameter Inner { get; } = new MySqlParameter();

        public string ParameterName
        {
            get { return Inner.ParameterName; }
            set { Inner.ParameterName = value; }
        }

        public ParameterDirection Direction
        {
            get { return Inner.Direction; }
            set { Inner.Direction = value; }
        }

        public DbType DbType
        {
            get { return Inner.DbType; }
            set { Inner.DbType = value; }
        }

        public object Value
        {
            get { return Inner.Value; }
            set { Inner.Value = value; }
        }
    }
}
