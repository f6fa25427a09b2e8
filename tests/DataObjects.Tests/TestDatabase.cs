using System;
using System.Data.SqlClient;
using DataObjects;
using Xunit;

namespace DataObjects.Tests
{
    /// <summary>
    /// The database of the tests: the database that the shipped hibernate.cfg.xml names, installed anew once
    /// through the library's installer on the SQL Server replacement.
    /// </summary>
    public class TestDatabase
    {
        public const string Host = "localhost";
        public const string Instance = "SQLEXPRESS";
        public const string Name = "Locksmith";
        public const int SchemaVersion = 1;

        public string MasterConnectionString;
        public string ConnectionString;
        public string InstallMessage;

        public TestDatabase()
        {
            // Both connection strings come from the same host, instance and name.
            DBInstaller.BuildConnectionString(Host, Name, Instance, out MasterConnectionString, out ConnectionString);
            // The installer's message is used as the failure text, so a failed install stops the
            // tests and shows its reason.
            Assert.True(DBInstaller.InstallCleanDB(Host, Environment.UserName, Name, Instance, "DataObjects.Tests", SchemaVersion, "dbo", out InstallMessage), InstallMessage);
        }

        /// <summary>
        /// Runs the action while every update of the table changes no row, as when another writer changed the row
        /// first each time: each save try of that table is stale.
        /// </summary>
        public void WhileUpdatesAreStale(string table, Action action)
        {
            // A before-update row trigger that returns null drops the update, so the row stays as
            // it was and the update reports no change.
            Execute("create or replace function dbo.skip_update() returns trigger language plpgsql as $$ begin return null; end $$");
            Execute("create trigger skip_update before update on dbo." + table + " for each row execute function dbo.skip_update()");
            try
            {
                action();
            }
            finally
            {
                Execute("drop trigger skip_update on dbo." + table);
            }
        }

        private void Execute(string sql)
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            using (SqlCommand command = new SqlCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Every test class in the "database" collection shares one TestDatabase, so the database is
    /// installed once per run.
    /// </summary>
    [CollectionDefinition("database")]
    public class DatabaseCollection : ICollectionFixture<TestDatabase>
    {
    }
}
