/*
 * Tests DBInstaller and DBSchemaVersion against the server reached through the TestDatabase
 * fixture. They check the install message, database existence, the table list, login and owner
 * setup, and how the schema version row is read, updated and reset. A scratch database is created
 * and dropped to show that an initial version row takes the id it is given, and a missing database
 * is checked to fail each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataObjects;
using Xunit;

namespace DataObjects.Tests
{
    [Collection("database")]
    public class InstallerTests
    {
        /// <summary>
        /// The fixture shared by the "database" collection, received through the constructor.
        /// </summary>
        private readonly TestDatabase database;

        public InstallerTests(TestDatabase database)
        {
            this.database = database;
        }

        [Fact]
        public void ACleanDatabaseIsInstalledWithItsTablesOwnerAndSchemaVersion()
        {
            Assert.Equal("Sucessfull DB connection", database.InstallMessage);
            Assert.True(DBInstaller.DatabaseExists(TestDatabase.Name, database.MasterConnectionString));
            // The existence check finds the database under an upper-cased name as well.
            Assert.True(DBInstaller.DatabaseExists(TestDatabase.Name.ToUpperInvariant(), database.MasterConnectionString));
            IList<string> tables = DBInstaller.BuildListOfTableNames(database.ConnectionString);
            foreach (string table in new[] { "dbo.DeviceTable", "dbo.ServerConfigTable", "dbo.TaskBaseTable", "dbo.DBSchemaVersionTable" })
            {
                // The table names come back prefixed with their schema and are compared without
                // regard to case.
                Assert.Contains(tables, t => t.Equals(table, StringComparison.OrdinalIgnoreCase));
            }
            string msg;
            // Each installer call reports success as a bool and its message through out, and the
            // message is passed as Assert's failure text.
            Assert.True(DBInstaller.TestDBConnection(database.ConnectionString, out msg), msg);
            Assert.True(DBInstaller.CreateLoginForUser(Environment.UserName, database.MasterConnectionString, out msg), msg);
            Assert.True(DBInstaller.MakeUserDBOwner(Environment.UserName, database.ConnectionString, out msg), msg);
            Assert.True(DBInstaller.TurnOffAutoCloseInDB(database.ConnectionString, TestDatabase.Name, out msg), msg);
        }

        [Fact]
        public void TheSchemaVersionIsRecordedAndUpdated()
        {
            string msg;
            Guid id = DBSchemaVersion.GetDBSchemaVersionID(database.ConnectionString, "dbo");
            // The installed database already holds a version row with a non-empty id.
            Assert.NotEqual(Guid.Empty, id);
            Assert.True(DBInstaller.UpdateDBSchemaVersion(TestDatabase.Host, Environment.UserName, TestDatabase.Name, TestDatabase.Instance, 2, "dbo", out msg), msg);
            DBSchemaVersion version = DBSchemaVersion.GetDBSchemaVersion(database.ConnectionString, "dbo");
            Assert.Equal(id, version.ID);
            // This update keeps the row's id and changes only the version number.
            Assert.Equal(2, version.SchemaVersion);
            Assert.True(DBInstaller.SetInitialDBSchemaVersionIdenitier(TestDatabase.Host, Environment.UserName, TestDatabase.Name, TestDatabase.Instance, 3, "dbo", id, out msg), msg);
            // The fixture's schema version is written back under the same id.
            Assert.True(DBSchemaVersion.UpdateDBSchemaVersion(database.ConnectionString, "dbo", TestDatabase.SchemaVersion, id));
            // This overload returns false when the id it is given does not match the row.
            Assert.False(DBInstaller.UpdateDBSchemaVersion(database.ConnectionString, 4, "dbo", Guid.NewGuid(), out msg));

            // the initial row takes the id it is given
            string scratch = "LocksmithSchema";
            string master, connection;
            DBInstaller.BuildConnectionString(TestDatabase.Host, scratch, TestDatabase.Instance, out master, out connection);
            // The result of this drop is not checked, so it runs whether or not a scratch database
            // is left from an earlier run.
            DBInstaller.DropDB(scratch, master);
            Assert.True(DBInstaller.CreateDB(scratch, master, out msg), msg);
            Assert.True(DBInstaller.BuildDBTables("DataObjects", connection, "DataObjects.Tests", out msg), msg);
            Guid given = Guid.NewGuid();
            Assert.True(DBSchemaVersion.SetInitialDBSchemaVersion(connection, "dbo", 5, given));
            Assert.Equal(given, DBSchemaVersion.GetDBSchemaVersionID(connection, "dbo"));
            Assert.True(DBInstaller.DropDB(TestDatabase.Host, Environment.UserName, scratch, TestDatabase.Instance));
            // After the drop through the overload that takes host and user, the existence check no
            // longer finds the scratch database.
            Assert.False(DBInstaller.DatabaseExists(scratch, master));
        }

        [Fact]
        public void AMissingDatabaseIsReportedAsSuch()
        {
            string master, connection, msg;
            DBInstaller.BuildConnectionString(TestDatabase.Host, "LocksmithMissing", TestDatabase.Instance, out master, out connection);
            Assert.False(DBInstaller.DatabaseExists("LocksmithMissing", master));
            // The connection test fails, and the server's "Cannot open database" error comes back
            // in msg.
            Assert.False(DBInstaller.TestDBConnection(connection, out msg));
            Assert.Contains("Cannot open database", msg);
            // Dropping a database that does not exist returns false.
            Assert.False(DBInstaller.DropDB("LocksmithMissing", master));
        }
    }
}
