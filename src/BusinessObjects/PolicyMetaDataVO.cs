using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the policy meta data, handed between the data layer and its callers.
    /// Its defaults are those of PolicyMetaData.
    /// </summary>
    public class PolicyMetaDataVO
    {
        public long DBVersion { get; set; }
        public DateTime DateLocked { get; set; } = DateTime.MaxValue;
        public Guid ID { get; set; }
        public DateTime LastUpdated { get; set; } = DateTime.MaxValue;
        public DateTime LastUsed { get; set; } = DateTime.MaxValue;
        public string LockedBy { get; set; } = String.Empty;
        public string LockedID { get; set; } = String.Empty;
        public string Name { get; set; } = String.Empty;
        public string PolicySetId { get; set; } = String.Empty;
        public Common.PolicyState PolicyState { get; set; } = Common.PolicyState.Submitted;
        public ServerReferenceVO ServerRefVO { get; set; } = new ServerReferenceVO();
        public Common.State State { get; set; } = Common.State.Active;
        public string Version { get; set; } = "1";
    }
}
