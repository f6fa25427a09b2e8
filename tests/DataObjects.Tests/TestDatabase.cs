using System;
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
            DBInstaller.BuildConnectionString(Host, Name, Instance, out MasterConnectionString, out ConnectionString);
            Assert.True(DBInstaller.InstallCleanDB(Host, Environment.UserName, Name, Instance, "DataObjects.Tests", SchemaVersion, "dbo", out InstallMessage), InstallMessage);
        }
    }

    [CollectionDefinition("database")]
    public class DatabaseCollection : ICollectionFixture<TestDatabase>
    {
    }
}
