using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the discovery, handed between the data layer and its callers.
    /// </summary>
    public class DiscoveryVO
    {
        public long DBVersion { get; set; }
        public Common.DiscoveryTaskType DiscoveryType { get; set; }
        public string EndIPRange { get; set; } = String.Empty;
        public Guid GroupID { get; set; }
        public int Hops { get; set; }
        public Guid ID { get; set; }
        public string IPAddresses { get; set; } = String.Empty;
        public string StartIPRange { get; set; } = String.Empty;
        public Common.State State { get; set; }
    }
}
