// Stand-in for the Windows event log (System.Diagnostics.EventLog), which .NET on Linux does not have:
// only the members the data layer calls. An entry is recorded through the project's service log.
namespace System.Diagnostics
{
    /// <summary>
    /// EventLogEntryType: the kinds of entries the data layer writes
    /// </summary>
    public enum EventLogEntryType
    {
        Error = 1,
        Information = 4
    }

    /// <summary>
    /// EventLog: records each entry in the service log instead of the Windows event log
    /// </summary>
    public static class EventLog
    {
        public static void WriteEntry(string source, string message, EventLogEntryType type)
        {
            string entry = source + ": " + message;
            switch (type)
            {
                case EventLogEntryType.Error:
                    Common.LocksmithLog.ServiceLogger.Error(entry);
                    break;
                default:
                    Common.LocksmithLog.ServiceLogger.Info(entry);
                    break;
            }
        }
    }
}
