using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the connection reference, handed between the data layer and its callers.
    /// </summary>
    public class ConnectionReferenceVO
    {
        public string ConnectionRefHostName { get; set; }
        public string ConnectionRefIPAddress { get; set; }
        public string ConnectionRefMacAddress { get; set; }
        public int ConnectionRefPort { get; set; }
        public long DBVersion { get; set; }
        public Guid ID { get; set; }
    }
}
