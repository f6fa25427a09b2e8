using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the policy reference, handed between the data layer and its callers.
    /// </summary>
    public class PolicyReferenceVO
    {
        public long DBVersion { get; set; }
        public Guid ID { get; set; }
        public Guid PolicyDBRef { get; set; }
        public string PolicyName { get; set; } = String.Empty;
        public string PolicySetId { get; set; } = String.Empty;
        public string Version { get; set; } = String.Empty;
    }
}
