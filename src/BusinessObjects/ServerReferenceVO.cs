using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the server reference, handed between the data layer and its callers.
    /// </summary>
    public class ServerReferenceVO
    {
        public long DBVersion { get; set; }
        public Guid ID { get; set; }
        public string ServerAddress { get; set; } = String.Empty;
        public Guid ServerDBRef { get; set; }
        public string ServerName { get; set; } = String.Empty;
    }
}
