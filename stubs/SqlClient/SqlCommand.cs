// Stand-in for System.Data.SqlClient.SqlCommand: runs the command on PostgreSQL through Npgsql, after TSql.Translate
// rewrote the T-SQL forms that the data layer and NHibernate's SQL Server dialect send; PostgreSQL's errors come back
// as SqlException in SQL Server's wording.
using System.Data;
using System.Data.Common;
using Npgsql;
using NpgsqlTypes;

namespace System.Data.SqlClient
{
    public sealed class SqlCommand : DbCommand
    {
        private readonly NpgsqlCommand inner = new NpgsqlCommand();
        private readonly SqlParameterCollection parameters;
        private SqlConnection connection;
        private DbTransaction transaction;
        private string commandText = String.Empty;

        public SqlCommand()
        {
            parameters = new SqlParameterCollection(inner.Parameters);
        }

        public SqlCommand(string commandText) : this()
        {
            CommandText = commandText;
        }

        public SqlCommand(string commandText, SqlConnection connection) : this(commandText)
        {
            Connection = connection;
        }

        public override string CommandText
        {
            get { return commandText; }
            set { commandText = value ?? String.Empty; }
        }

        public override int CommandTimeout
        {
            get { return inner.CommandTimeout; }
            set { inner.CommandTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return inner.CommandType; }
            set { inner.CommandType = value; }
        }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource
        {
            get { return inner.UpdatedRowSource; }
            set { inner.UpdatedRowSource = value; }
        }

        public new SqlConnection Connection
        {
            get { return connection; }
            set
            {
                connection = value;
                inner.Connection = value == null ? null : value.Inner;
            }
        }

        public new SqlParameterCollection Parameters
        {
            get { return parameters; }
        }

        protected override DbConnection DbConnection
        {
            get { return connection; }
            set { Connection = (SqlConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return parameters; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return transaction; }
            set
            {
                transaction = value;
                inner.Transaction = (NpgsqlTransaction)value;
            }
        }

        public override void Cancel()
        {
            inner.Cancel();
        }

        /// <summary>
        /// Empty here, whereas SqlClient's Prepare makes a prepared version of the command on the
        /// server.
        /// </summary>
        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return inner.CreateParameter();
        }

        public override int ExecuteNonQuery()
        {
            try
            {
                return Ready().ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw SqlException.From(e, connection);
            }
            finally
            {
                // Not in SqlClient: after each execution, failed or not, if TSql.DroppedDatabase
                // finds a database in the sent text, that database is forgotten and every Npgsql
                // pool is cleared.
                AfterDrop();
            }
        }

        public override object ExecuteScalar()
        {
            try
            {
                return Ready().ExecuteScalar();
            }
            catch (Exception e)
            {
                throw SqlException.From(e, connection);
            }
            finally
            {
                AfterDrop();
            }
        }

        public new SqlDataReader ExecuteReader()
        {
            return (SqlDataReader)ExecuteDbDataReader(CommandBehavior.Default);
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            try
            {
                return new SqlDataReader(Ready().ExecuteReader(behavior));
            }
            catch (Exception e)
            {
                throw SqlException.From(e, connection);
            }
            finally
            {
                AfterDrop();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                inner.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>Translates the command text, hands the DateTimes on as timestamps without time zone and the strings
        /// untyped, so that PostgreSQL takes them as the column's type as SQL Server converts them</summary>
        private NpgsqlCommand Ready()
        {
            string database = connection == null ? null : connection.Database;
            // SqlClient sends the text as given; here TSql.Translate rewrites it on every
            // execution, using the connection's database.
            inner.CommandText = TSql.Translate(commandText, database);
            foreach (NpgsqlParameter parameter in inner.Parameters)
            {
                // DateTime values lose their kind and go as timestamp without time zone, and
                // strings go untyped, where SqlClient would infer DateTime and NVarChar from the
                // value.
                if (parameter.Value is DateTime)
                {
                    parameter.NpgsqlDbType = NpgsqlDbType.Timestamp;
                    parameter.Value = DateTime.SpecifyKind((DateTime)parameter.Value, DateTimeKind.Unspecified);
                }
                else if (parameter.Value is string)
                {
                    parameter.NpgsqlDbType = NpgsqlDbType.Unknown;
                }
            }
            return inner;
        }

        private void AfterDrop()
        {
            string dropped = TSql.DroppedDatabase(inner.CommandText);
            if (dropped != null)
            {
                SqlConnection.Forget(dropped);
            }
        }
    }
}
