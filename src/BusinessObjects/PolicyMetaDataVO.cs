using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the policy meta data, handed between the data layer and its callers.
    /// </summary>
    public class PolicyMetaDataVO
    {
        public long DBVersion { get; set; }
        public DateTime DateLocked { get; set; }
        public Guid ID { get; set; }
        public DateTime LastUpdated { get; set; }
        public DateTime LastUsed { get; set; }
        public string LockedBy { get; set; } = String.Empty;
        public string LockedID { get; set; } = String.Empty;
        public string Name { get; set; } = String.Empty;
        public string PolicySetId { get; set; } = String.Empty;
        public Common.PolicyState PolicyState { get; set; }
        public ServerReferenceVO ServerRefVO { get; set; }
        public Common.State State { get; set; }
        public string Version { get; set; } = String.Empty;
    }
}
