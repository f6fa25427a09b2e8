using log4net;

namespace Common
{
    /// <summary>
    /// LocksmithLog
    /// </summary>
    /// <remarks>
    /// The two log4net loggers of the data layer: the service log and the data (database) log.
    /// </remarks>
    public static class LocksmithLog
    {
        private static readonly ILog serviceLogger = LogManager.GetLogger(typeof(LocksmithLog).Assembly, "ServiceLogger");
        private static readonly ILog dataLogger = LogManager.GetLogger(typeof(LocksmithLog).Assembly, "DataLogger");

        /// <summary>The logger of the service</summary>
        public static ILog ServiceLogger
        {
            get { return serviceLogger; }
        }

        /// <summary>The logger of the database access</summary>
        public static ILog DataLogger
        {
            get { return dataLogger; }
        }
    }
}
