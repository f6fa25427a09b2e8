/*
 * Creates, fills and removes the SQL Server database the service uses, and runs single
 * administrative steps on it. Most statements go through Execute, which runs raw SQL text on a
 * fresh connection and throws on failure. The public wrappers catch that failure and report a
 * bool, with a message in errorMsg. BuildConnectionString supplies two connection strings: one for
 * master, which creating or dropping a database and adding logins require, and one for the target
 * database. InstallCleanDB chains the steps in a fixed order: drop, create, build tables through
 * NHibernate, add the login, make it db_owner, turn off auto-close, write the schema version row,
 * then test the connection. Identifiers placed into SQL text are bracket-quoted by QuoteName.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Collections;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Security.Principal;

using log4net.Config;
using log4net;

using NHibernate;
using NHibernate.Cfg;
using NHibernate.Tool.hbm2ddl;
using System.Xml.XPath;
using Common;

namespace DataObjects
{
    public class DBInstaller
    {
        const string DB_MASTER_NAME = "master";
        /// <summary>
        /// Format slots are host, instance and database. Integrated Security=SSPI makes the Windows
        /// identity of the running process log in, so no user name or password ever appears in the
        /// string.
        /// </summary>
        const string DB_CONNECTION_STRING_TEMPLATE = "Server={0}\\{1};initial catalog={2};Integrated Security=SSPI";

        /// <summary>
        /// The fragments are padded with spaces so they can be joined directly to quoted names; for
        /// example, DROP_DB_COMMAND + QuoteName("x") gives " drop database [x]".
        /// </summary>
        const string DROP_DB_COMMAND = " drop database ";
        const string CREATE_DB_COMMAND = " create database ";
        const string DROP_TABLE_COMMAND = " drop table ";
        const string CREATE_LOGIN_COMMAND_BASE = " create login ";
        const string CREATE_LOGIN_COMMAND_BASE2 = " from windows ";
        const string GRANT_PRIVILAGES_COMMAND_BASE = " grant all on ";
        /// <summary>
        /// sp_MsForEachDB takes the statement as a single-quoted string, which is why
        /// TurnOffAutoCloseInDB doubles apostrophes in the name it places between these two parts.
        /// </summary>
        const string AUTOLOG_OFF_COMMAND_BASE = "EXEC sp_MsForEachDB ' ALTER DATABASE ";
        const string AUTOLOG_OFF_COMMAND = " Set AUTO_CLOSE OFF ' ";
        const string GRANT_PRIVILAGES_TO_LOGIN_USER = " EXEC sp_addrolemember 'db_owner', ";
        const string TO = " to ";
        const string BRACKET_LEFT = "[";
        const string BRACKET_RIGHT = "]";
        
        string TEST_DB_CONNECTION_QUERY = "select * from " + DataConstants.QUERY_TABLE_PREFIX + ".ServerConfigTable ";

        #region Constructors


        /// <summary>
        /// Private, because every member is static and the class is never instantiated.
        /// </summary>
        private DBInstaller()
        {
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Reads every table name in the database that dbConnectionString points at and qualifies
        /// each with DataConstants.QUERY_TABLE_PREFIX; a prefix P and a table Foo yield "P.Foo". A
        /// database with no tables gives an empty list, and connection or query errors propagate to
        /// the caller.
        /// </summary>
        public static IList<string> BuildListOfTableNames(string dbConnectionString)
        {
            IList<string> list = new List<string>();

            using (SqlConnection tableConnection =
               new SqlConnection(dbConnectionString))
            {
                tableConnection.Open();

                SqlDataReader reader;
                using (SqlCommand cmdTableExist = new SqlCommand())
                {
                    cmdTableExist.Connection = tableConnection;
                    cmdTableExist.CommandText = "SELECT name FROM sys.Tables";
                    // The reader stays open after the command's using block ends, because
                    // disposing the command does not close its reader; it is closed explicitly
                    // before the connection is disposed.
                    reader = cmdTableExist.ExecuteReader();
                }
                while (reader.Read())
                {
                    list.Add(DataConstants.QUERY_TABLE_PREFIX+"."+(string)reader[0]);
                }
                reader.Close();
            }
            return list;
        }

        /// <summary>
        /// Needs a connection to master or to some database other than dbName, since SQL Server
        /// refuses to drop the database the connection is using. Any failure, including a database
        /// that does not exist, returns false.
        /// </summary>
        public static bool DropDB(string dbName, string dbConnectionString)
        {
            try
            {
                // want to force a delete - exception if it fails
                Execute(DROP_DB_COMMAND + QuoteName(dbName), dbConnectionString);
                return true;
            }
            catch (Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the master connection from host and instance and drops dbName. If the first
        /// attempt throws, it hands off to DropDBAfterWait for one delayed retry, so the result is
        /// true when either attempt succeeds.
        /// </summary>
        public static bool DropDB(string hostname, string userAccountName, string dbName, string dbInstanceName)
        {
            string masterConnectionStr = string.Empty;
            string locksmithDBConnectionStr = string.Empty;
            
            try
            {
                BuildConnectionString(hostname, dbName, dbInstanceName, out masterConnectionStr, out locksmithDBConnectionStr);

                Execute(DROP_DB_COMMAND + QuoteName(dbName), masterConnectionStr);
                return true;
            }
            catch (Exception )
            {
                return DropDBAfterWait(hostname, userAccountName, dbName, dbInstanceName);

            }

        }

        /// <summary>
        /// Blocks the calling thread for 10 seconds (10000 ms) before a single retry; any further
        /// failure returns false.
        /// </summary>
        private static bool DropDBAfterWait(string hostname, string userAccountName, string dbName, string dbInstanceName)
        {
            string masterConnectionStr = string.Empty;
            string locksmithDBConnectionStr = string.Empty;

            try
            {
                System.Threading.Thread.Sleep(10000);
                BuildConnectionString(hostname, dbName, dbInstanceName, out masterConnectionStr, out locksmithDBConnectionStr);
                Execute(DROP_DB_COMMAND + QuoteName(dbName), masterConnectionStr);
                return true;
            }
            catch (Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// Must run against master. errorMsg receives a text on success as well as on failure, so
        /// only the return value signals failure.
        /// </summary>
        public static bool CreateDB(string dbName, string dbConnectionString, out string errorMsg)
        {
            try
            {
                Execute(CREATE_DB_COMMAND + QuoteName(dbName), dbConnectionString);
                errorMsg = "Created DB : " + dbName;
                return true;
            }
            catch (Exception e)
            {
                errorMsg = "Error creating DB (may be in use): " + e.ToString();
                return false;
            }
        }

        /// <summary>
        /// Adds a server login for a Windows account (CREATE LOGIN [account] FROM WINDOWS), so it
        /// needs the master connection. An account that already has a login makes SQL Server raise
        /// an error, and the method then returns false with the exception text.
        /// </summary>
        public static bool CreateLoginForUser(string userAccount, string dbConnectionString, out string errorMsg)
        {
            try
            {
                errorMsg = string.Empty;
                Execute(CREATE_LOGIN_COMMAND_BASE + QuoteName(userAccount) + CREATE_LOGIN_COMMAND_BASE2, dbConnectionString);
                return true;
            }
            catch (Exception e)
            {
                errorMsg = e.ToString();
                return false;
            }

        }

        /// <summary>
        /// Adds the account to the db_owner role of the database that dbConnectionString points at,
        /// so it needs the target-database connection rather than master. The account is passed as
        /// a string literal with apostrophes doubled and null treated as empty; a'b becomes 'a''b'.
        /// </summary>
        public static bool MakeUserDBOwner(string userAccount, string dbConnectionString, out string errorMsg)
        {
            try
            {
                Execute(GRANT_PRIVILAGES_TO_LOGIN_USER + "'" + (userAccount ?? string.Empty).Replace("'", "''") + "'", dbConnectionString);
            }
            catch (Exception e)
            {
                errorMsg = "Error making DB owner for : " + userAccount + " reason: " + e.ToString();
                return false;
            }

            errorMsg = "Made DB Owner: ";
            return true;
        }

        public static bool TurnOffAutoCloseInDB(string dbConnectionString, string dbName, out string errorMsg)
        {
            try
            {

                // QuoteName doubles ']' and this Replace then doubles apostrophes, because the
                // whole ALTER DATABASE text sits inside sp_MsForEachDB's quoted argument; a name
                // a'b becomes [a''b] inside that string. Only e.Message is reported here, whereas
                // other steps report e.ToString().
                Execute(AUTOLOG_OFF_COMMAND_BASE + QuoteName(dbName).Replace("'", "''") + AUTOLOG_OFF_COMMAND, dbConnectionString);

            }
            catch (Exception e)
            {
                errorMsg = "Error turning off AutoClose: " + dbName + " " + e.Message;
                return false;
            }

            errorMsg = "Turning off AutoClose: " + dbName;
            return true;
        }

        /// <summary>
        /// Generates the schema from the NHibernate mappings embedded in domainAssembly and applies
        /// it to the database of connectionString. It either returns true or logs to the event log
        /// and rethrows, so it never returns false.
        /// </summary>
        public static bool BuildDBTables(string domainAssembly, string connectionString, string eventSourceName, out string errorMsg)
        {
            errorMsg = string.Empty;
            // Settings are collected in a Hashtable and copied to the Configuration one by one.
            // Every value is a string, so the 60-second command timeout is given as "60".
            IDictionary properties = new Hashtable();
            try
            {

                Configuration cfg = new Configuration();

                // The default assembly and the default namespace both take the assembly name, so
                // mapping files can name classes without qualifying them. AddAssembly then loads
                // every embedded mapping resource of that assembly.
                cfg.SetDefaultAssembly(domainAssembly);
                cfg.SetDefaultNamespace(domainAssembly);

                properties["connection.provider"] = "NHibernate.Connection.DriverConnectionProvider";
                properties["dialect"] = "NHibernate.Dialect.MsSql2005Dialect";
                properties["connection.driver_class"] = "NHibernate.Driver.SqlClientDriver";
                properties["connection.connection_string"] = connectionString;
                properties["command_timeout"] = "60";

                foreach (DictionaryEntry de in properties)
                {
                    cfg.SetProperty(de.Key.ToString(), de.Value.ToString());
                }

                cfg.AddAssembly(domainAssembly);

                // Create(true, true) both prints the DDL script and executes it against the
                // database. SchemaExport drops the mapped tables before creating them, so any data
                // in them is lost.
                new SchemaExport(cfg).Create(true, true);
                errorMsg = "DB table rebuild successed";

                return true;

            }
            catch (NHibernate.Exceptions.GenericADOException ge)
            {
                    string strError = "IXVEVO IPSC DB initialization/rebuild error.  Reason: " + ge.ToString();
                // Each error is written twice: the full exception under eventSourceName, and the
                // inner exception's message under a fixed source name. WriteEntry fails if the
                // source cannot be found or registered by the process.
                System.Diagnostics.EventLog.WriteEntry(eventSourceName, strError, System.Diagnostics.EventLogEntryType.Error);
                if (ge.InnerException != null)
                {
                    string ie = "IXVEVO IPSC DB initialization/rebuild error.  Inner Exception: " + ge.InnerException.Message;
                    System.Diagnostics.EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", ie, System.Diagnostics.EventLogEntryType.Error);
                }
                // throw; rethrows with the original stack trace kept. This branch differs from the
                // general one below only in the exception type it matches.
                throw;
            }
            catch (Exception e)
            {
                
                    string strError = "IXVEVO IPSC DB initialization/rebuild error.  Reason: " + e.ToString();
                System.Diagnostics.EventLog.WriteEntry(eventSourceName, strError, System.Diagnostics.EventLogEntryType.Error);
                if (e.InnerException != null)
                {
                    string ie = "IXVEVO IPSC DB initialization/rebuild error.  Inner Exception: " + e.InnerException.Message;
                    System.Diagnostics.EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", ie, System.Diagnostics.EventLogEntryType.Error);
                }
                throw;
            }


            
        }

        /// <summary>
        /// Both strings share host and instance and differ only in the catalog. Host h, instance i
        /// and database d give Server=h\i;initial catalog=master;Integrated Security=SSPI and
        /// Server=h\i;initial catalog=d;Integrated Security=SSPI. Always returns true.
        /// </summary>
        public static bool BuildConnectionString(string hostname, string dbName, string dbInstanceName, out string dbMasterConnectionString, out string dbLocksmithConnectionString)
        {
            dbMasterConnectionString = String.Format(DB_CONNECTION_STRING_TEMPLATE, hostname, dbInstanceName, DB_MASTER_NAME);
            dbLocksmithConnectionString = String.Format(DB_CONNECTION_STRING_TEMPLATE, hostname, dbInstanceName, dbName);

            return true;
        }

        /// <summary>
        /// The name is sent as a query parameter, so it needs no quoting; null is sent as an empty
        /// name. Returns true only when exactly one database has that name, and connection errors
        /// propagate.
        /// </summary>
        public static bool DatabaseExists(string dbName, string dbConnectionString)
        {
            int dbCount = 0;
            using (SqlConnection dBConnection = new SqlConnection(dbConnectionString))
            {
                dBConnection.Open();
                using (SqlCommand cmdDbExist = new SqlCommand())
                {
                    cmdDbExist.Connection = dBConnection;
                    cmdDbExist.CommandText = "SELECT Count(*) FROM sys.databases WHERE [name]=@name";
                    cmdDbExist.Parameters.AddWithValue("@name", dbName ?? string.Empty);

                    dbCount = (int)cmdDbExist.ExecuteScalar();
                }
            }

            if (dbCount != 1)
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Rebuilds dbName from scratch on hostname\dbInstanceName and stops at the first step that
        /// returns false, leaving that step's message in errorMsg. BuildDBTables throws instead of
        /// returning false, so its failures reach the caller as exceptions.
        /// </summary>
        public static bool InstallCleanDB(string hostname, string userAccountName, string dbName, string dbInstanceName, string eventSourceName, int currentDBVersion, string dbOwner, out string errorMsg)
        {
            string master_dbConnectionString;
            string locksmith_dbConnectionString;

            BuildConnectionString(hostname, dbName, dbInstanceName, out master_dbConnectionString, out locksmith_dbConnectionString);
            string currentDir = System.IO.Directory.GetCurrentDirectory();

            string entry = "IXVEVO IPSC Install Clean DB using: " + locksmith_dbConnectionString + " from: " + currentDir;
            System.Diagnostics.EventLog.WriteEntry(eventSourceName, entry, System.Diagnostics.EventLogEntryType.Information);

            // The drop result is ignored, so a missing database does not stop the install.
            DropDB(dbName, master_dbConnectionString);

            if (false == CreateDB(dbName, master_dbConnectionString, out errorMsg))
            {
                return false;
            }


            //switch over to database before create schema
            if (false == BuildDBTables("DataObjects", locksmith_dbConnectionString, eventSourceName, out errorMsg))
            {
                return false;
            }

            // Runs against master because logins are server-level. Its result is not checked and
            // its errorMsg is overwritten by the next step, so an existing login does not stop the
            // install.
            CreateLoginForUser(userAccountName,master_dbConnectionString, out errorMsg);
            if (false == MakeUserDBOwner(userAccountName, locksmith_dbConnectionString, out errorMsg))
            {
                return false;
            }

            if (false == TurnOffAutoCloseInDB(locksmith_dbConnectionString, dbName, out errorMsg))
            {
                return false;
            }
           
            // Writes the first schema version row with a new Guid, using dbOwner and
            // currentDBVersion.
            if (false == SetInitialDBSchemaVersionIdenitier(locksmith_dbConnectionString,currentDBVersion, dbOwner, out errorMsg))
            {
                return false;
            }

            entry = "IXVEVO IPSC Install Clean DB - Completed";
            System.Diagnostics.EventLog.WriteEntry(eventSourceName, entry, System.Diagnostics.EventLogEntryType.Information);

            // The final result is the outcome of a test query on the new database, so a run that
            // completes every step can still return false here.
            return TestDBConnection(locksmith_dbConnectionString, out errorMsg);
        }


        /// <summary>
        /// Runs the test query held by a new DataConstants instance. A failure of the connection or
        /// of the query, for example a missing table, yields false with the exception text.
        /// </summary>
        public static bool TestDBConnection(string dbConnectionString, out string errorMsg)
        {
            Common.DataConstants common = new Common.DataConstants();

            try
            {
                Execute(common.TEST_DB_CONNECTION_QUERY, dbConnectionString);
            }
            catch (Exception e)
            {
                errorMsg = "Error testing connection: " + e.ToString();
                return false;
            }

            errorMsg = "Sucessfull DB connection";
            return true;
        }


        /// <summary>
        /// Builds the target-database connection string and passes the caller's id and version to
        /// UpdateDBSchemaVersion, not to DBSchemaVersion.SetInitialDBSchemaVersion.
        /// </summary>
        public static bool SetInitialDBSchemaVersionIdenitier(string hostname, string userAccountName, string dbName, string dbInstanceName, int DBVersion, string dbOwner, Guid id, out string errorMsg)
        {
            string master_dbConnectionString;
            string locksmith_dbConnectionString;
            BuildConnectionString(hostname, dbName, dbInstanceName, out master_dbConnectionString, out locksmith_dbConnectionString);
            return UpdateDBSchemaVersion(locksmith_dbConnectionString, DBVersion, dbOwner, id, out errorMsg);
        }

        /// <summary>
        /// Called by InstallCleanDB to create the version record with a new Guid. An exception
        /// becomes false with its text in errorMsg; otherwise the method returns whatever
        /// DBSchemaVersion.SetInitialDBSchemaVersion reported.
        /// </summary>
        private static bool SetInitialDBSchemaVersionIdenitier(string dbConnectionString, int currentSchemaVersion, string dbOwner, out string errorMsg)
        {
            bool ret;
            try
            {
                ret = DBSchemaVersion.SetInitialDBSchemaVersion(dbConnectionString, dbOwner, currentSchemaVersion, Guid.NewGuid());
            }
            catch (Exception e)
            {
                errorMsg = "Error SetInitialDBSchemaVersion: " + e.ToString();
                return false;
            }

            errorMsg = "Sucessfull Set Initial DBSchema Version";
            return ret;
        }

        /// <summary>
        /// First looks up the Guid of the existing version record, because the update is keyed on
        /// it. A Guid.Empty result counts as no record and returns false without updating.
        /// </summary>
        public static bool UpdateDBSchemaVersion(string hostname, string userAccountName, string dbName, string dbInstanceName, int DBVersion, string dbOwner, out string errorMsg)
        {
            string master_dbConnectionString;
            string locksmith_dbConnectionString;

            BuildConnectionString(hostname, dbName, dbInstanceName, out master_dbConnectionString, out locksmith_dbConnectionString);

            // want to retrieve existing Guid of the schema version record
            Guid initialSchemaVersionID = DBSchemaVersion.GetDBSchemaVersionID(locksmith_dbConnectionString, dbOwner);

            if (initialSchemaVersionID.Equals(Guid.Empty))
            {
                errorMsg = "Error getting DBSchemaVersion record from DB";
                return false;
            }
            return UpdateDBSchemaVersion(locksmith_dbConnectionString, DBVersion, dbOwner, initialSchemaVersionID, out errorMsg);
        }

        /// <summary>
        /// Has three outcomes: true on success, false with a failure text when DBSchemaVersion
        /// reports false, and false with the exception text when it throws.
        /// </summary>
        public static bool UpdateDBSchemaVersion(string dbConnectionString, int currentSchemaVersion, string dbOwner, Guid id, out string errorMsg)
        {
            try
            {
                if (DBSchemaVersion.UpdateDBSchemaVersion(dbConnectionString, dbOwner, currentSchemaVersion, id))
                {
                    errorMsg = "Sucessfull Updated DBSchema Version";
                    return true;
                }

                errorMsg = "Failed Updated DBSchema Version";
                return false;
            }
            catch (Exception e)
            {
                errorMsg = "Error UpdateDBSchemaVersion: " + e.ToString();
                return false;
            }
        }

        #endregion Public Methods

        #region Private Methods


        /// <summary>
        /// Runs any SQL text through SqlDataAdapter.Fill, which opens the connection itself and
        /// also handles statements that return no rows. Returns true or throws; the new exception's
        /// message carries the query, the connection string and the original exception text, and
        /// its InnerException is not set.
        /// </summary>
        private static bool Execute(String query, String dbconnection)
        {
            SqlConnection myConnection = null;

            try
            {

                myConnection = new SqlConnection(dbconnection);

                using (DataSet DS = new DataSet())
                using (SqlDataAdapter myCommand = new SqlDataAdapter(query, myConnection))
                {
                    // The DataSet and table name exist only because Fill requires them; any result
                    // rows are discarded.
                    DS.DataSetName = "fun";
                    myCommand.Fill(DS, "fun");
                }

                return true;
            }
            catch (Exception e)
            {
                throw new Exception(" Exception using cmd: " + query + "  to db: " + dbconnection + " error: " + e.ToString());
            }
            finally
            {
                // Closes the connection on every path, including when Fill threw after the
                // connection was created.
                if (myConnection != null)
                {
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Bracket-quotes a SQL identifier as T-SQL QUOTENAME does, doubling each ] so it cannot
        /// end the name early. a]b becomes [a]]b], and null becomes [].
        /// </summary>
        private static string QuoteName(string name)
        {
            return BRACKET_LEFT + (name ?? string.Empty).Replace(BRACKET_RIGHT, BRACKET_RIGHT + BRACKET_RIGHT) + BRACKET_RIGHT;
        }
        #endregion Private Methods

    }
}
