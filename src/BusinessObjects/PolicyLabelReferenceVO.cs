using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the policy label reference, handed between the data layer and its callers.
    /// </summary>
    public class PolicyLabelReferenceVO
    {
        public long DBVersion { get; set; }
        public Guid ID { get; set; }
        public Common.SeverityType PLSeverity { get; set; }
        public string PolicyLabelName { get; set; } = String.Empty;
        public Common.RemediationType Remediation { get; set; }
        public string UsageReferenceName { get; set; } = String.Empty;
    }
}
