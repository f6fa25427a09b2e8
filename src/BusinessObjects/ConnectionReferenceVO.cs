using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the connection reference, handed between the data layer and its callers.
    /// </summary>
    public class ConnectionReferenceVO
    {
        public string ConnectionRefHostName { get; set; } = String.Empty;
        public string ConnectionRefIPAddress { get; set; } = String.Empty;
        public string ConnectionRefMacAddress { get; set; } = String.Empty;
        public int ConnectionRefPort { get; set; }
        public long DBVersion { get; set; }
        public Guid ID { get; set; }
    }
}
