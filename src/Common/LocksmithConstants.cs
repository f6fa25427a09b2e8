namespace Common
{
    /// <summary>
    /// LocksmithConstants
    /// </summary>
    public static class LocksmithConstants
    {
        /// <summary>The event log source of the messages the data layer writes</summary>
        public const string DEFAULT_MESSAGE_LOG_SOURCE = "IXVEVO JetAdvantage Security Manager";
    }

    /// <summary>
    /// SharedConstants
    /// </summary>
    public static class SharedConstants
    {
        /// <summary>The separator of the lists kept in one string</summary>
        public const char CommaChar = ',';
    }
}
