// Stand-in for System.Data.SqlClient.SqlConnection (SQL Server replaced by the local PostgreSQL through Npgsql).
// The SQL Server connection string (Server=host\instance;initial catalog=db;Integrated Security=SSPI) is mapped to
// the PostgreSQL server that the environment names (PGHOST, PGPORT, PGUSER, PGPASSWORD; by default the local
// socket and the current user): the host and instance of the SQL Server string are not used. "master" is the
// server's maintenance database. On the first open of a database, the schemas dbo (the default) and sys, with
// the views sys.databases and sys.tables, are made.
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : DbConnection
    {
        private const string MASTER = "master";
        private static readonly HashSet<string> preparedDatabases = new HashSet<string>();
        private readonly NpgsqlConnection inner = new NpgsqlConnection();
        private string connectionString = String.Empty;
        private string database = MASTER;

        public SqlConnection()
        {
        }

        public SqlConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        internal NpgsqlConnection Inner
        {
            get { return inner; }
        }

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value ?? String.Empty;
                DbConnectionStringBuilder sqlServer = new DbConnectionStringBuilder { ConnectionString = connectionString };
                object catalog;
                if (!sqlServer.TryGetValue("initial catalog", out catalog) && !sqlServer.TryGetValue("database", out catalog))
                {
                    catalog = MASTER;
                }
                // Unlike SqlClient, Database is lowercased here and becomes master when the string
                // names no catalog.
                database = catalog.ToString().ToLowerInvariant();
                inner.ConnectionString = ToPostgreSql(database);
            }
        }

        public override string Database
        {
            get { return database; }
        }

        public override string DataSource
        {
            get { return inner.DataSource; }
        }

        public override string ServerVersion
        {
            get { return inner.ServerVersion; }
        }

        public override ConnectionState State
        {
            get { return inner.State; }
        }

        public override void ChangeDatabase(string databaseName)
        {
            // Always throws here, whereas SqlClient's ChangeDatabase switches the open connection
            // to the named database.
            throw new NotSupportedException("ChangeDatabase");
        }

        public override void Close()
        {
            inner.Close();
        }

        public override void Open()
        {
            try
            {
                inner.Open();
            }
            catch (Exception e)
            {
                throw SqlException.From(e, this);
            }
            // SqlClient runs nothing on open; here the first successful open of each database in
            // the process also runs the setup script, and an error from that script is not turned
            // into SqlException.
            Prepare();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // Gives Npgsql's transaction type rather than the SqlTransaction that SqlClient
            // returns.
            return inner.BeginTransaction(isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlCommand(null, this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                inner.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>The PostgreSQL name of a database that SQL Server names</summary>
        internal static string PostgreSqlDatabase(string name)
        {
            return name == MASTER ? "postgres" : name;
        }

        private static string ToPostgreSql(string database)
        {
            NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder();
            builder.Host = Environment.GetEnvironmentVariable("PGHOST") ?? "/var/run/postgresql";
            string port = Environment.GetEnvironmentVariable("PGPORT");
            if (!String.IsNullOrEmpty(port))
            {
                builder.Port = Int32.Parse(port);
            }
            builder.Username = Environment.GetEnvironmentVariable("PGUSER") ?? Environment.UserName;
            builder.Password = Environment.GetEnvironmentVariable("PGPASSWORD");
            builder.Database = PostgreSqlDatabase(database);
            builder.SearchPath = "dbo,public";
            return builder.ConnectionString;
        }

        /// <summary>Makes the SQL Server schemas and catalog views in a database, once</summary>
        private void Prepare()
        {
            lock (preparedDatabases)
            {
                if (preparedDatabases.Contains(database))
                {
                    return;
                }
                const string setup =
                    "create schema if not exists dbo; create schema if not exists sys; " +
                    "create or replace view sys.databases as select datname::text as name from pg_database; " +
                    "create or replace view sys.tables as select table_name::text as name from information_schema.tables " +
                    " where table_schema = 'dbo' and table_type = 'BASE TABLE'; " +
                    "create or replace function dbo.bool_int_eq(boolean, integer) returns boolean as 'select $1::int = $2' language sql immutable; " +
                    "create or replace function dbo.bool_int_ne(boolean, integer) returns boolean as 'select $1::int <> $2' language sql immutable; " +
                    "do $$ begin " +
                    " if not exists (select 1 from pg_operator o join pg_namespace n on n.oid = o.oprnamespace " +
                    "  where n.nspname = 'dbo' and o.oprname = '=') then " +
                    "  create operator dbo.= (leftarg = boolean, rightarg = integer, function = dbo.bool_int_eq); " +
                    "  create operator dbo.<> (leftarg = boolean, rightarg = integer, function = dbo.bool_int_ne); " +
                    " end if; end $$;";
                using (NpgsqlCommand command = new NpgsqlCommand(setup, inner))
                {
                    command.ExecuteNonQuery();
                }
                preparedDatabases.Add(database);
            }
        }

        /// <summary>Forgets that a dropped database was prepared, and closes the pooled connections to it</summary>
        internal static void Forget(string database)
        {
            lock (preparedDatabases)
            {
                preparedDatabases.Remove(database);
            }
            NpgsqlConnection.ClearAllPools();
        }
    }
}
