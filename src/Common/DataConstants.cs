using System;
using System.Configuration;

namespace Common
{
    /// <summary>
    /// DataConstants
    /// </summary>
    /// <remarks>
    /// The settings of the data layer. The defaults below stand until InitializeFromAppConfig
    /// reads the keys of the same names from the application's configuration file.
    /// </remarks>
    public class DataConstants
    {
        #region Properties

        /// <summary>The default schema of the tables (SQL Server's dbo)</summary>
        public static string QUERY_TABLE_PREFIX = "dbo";

        /// <summary>The port on which the server listens for direct connections</summary>
        public static int directConnectPortNumber = 3329;

        /// <summary>The folder in which the exported reports are written</summary>
        public static string exportReportsFileLocation = String.Empty;

        /// <summary>This server is the Locksmith server (not a remote one)</summary>
        public static bool isLocksmithServer = true;

        /// <summary>This server only reports</summary>
        public static bool isReportOnly = false;

        /// <summary>The subject name of the RA certificate</summary>
        public static string raCertificateSubjectName = String.Empty;

        /// <summary>The query that tells whether the database can be read</summary>
        public string TEST_DB_CONNECTION_QUERY = "select * from " + QUERY_TABLE_PREFIX + ".ServerConfigTable ";

        #endregion Properties

        public DataConstants()
        {
        }

        /// <summary>
        /// Reads the settings from the application's configuration file, keeping the defaults of the absent keys
        /// </summary>
        public virtual void InitializeFromAppConfig()
        {
            directConnectPortNumber = ReadSetting("directConnectPortNumber", directConnectPortNumber);
            exportReportsFileLocation = ReadSetting("exportReportsFileLocation", exportReportsFileLocation);
            isLocksmithServer = ReadSetting("isLocksmithServer", isLocksmithServer);
            isReportOnly = ReadSetting("isReportOnly", isReportOnly);
            raCertificateSubjectName = ReadSetting("raCertificateSubjectName", raCertificateSubjectName);
        }

        private static T ReadSetting<T>(string key, T defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            if (String.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            return (T)Convert.ChangeType(value, typeof(T));
        }
    }
}
