using System;
using DataObjects;
using Xunit;

namespace DataObjects.Tests
{
    /// <summary>
    /// The database of the tests: the database that the shipped hibernate.cfg.xml names, made anew once through
    /// the library's installer on the SQL Server replacement, with the tables of the mappings.
    /// </summary>
    public class TestDatabase
    {
        public const string Host = "localhost";
        public const string Instance = "SQLEXPRESS";
        public const string Name = "Locksmith";

        public string MasterConnectionString;
        public string ConnectionString;

        public TestDatabase()
        {
            DBInstaller.BuildConnectionString(Host, Name, Instance, out MasterConnectionString, out ConnectionString);
            DBInstaller.DropDB(Name, MasterConnectionString);
            string msg;
            Assert.True(DBInstaller.CreateDB(Name, MasterConnectionString, out msg), msg);
            Assert.True(DBInstaller.BuildDBTables("DataObjects", ConnectionString, "DataObjects.Tests", out msg), msg);
        }
    }

    [CollectionDefinition("database")]
    public class DatabaseCollection : ICollectionFixture<TestDatabase>
    {
    }
}
