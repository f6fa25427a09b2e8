using System;
using System.Collections.Generic;
using Common;

namespace PolicyFramework
{
    /// <summary>
    /// Policy
    /// </summary>
    /// <remarks>
    /// A security policy: its identity and its labels (the settings it asks of a device).
    /// </remarks>
    public class Policy
    {
        public Guid PolicyID { get; set; }
        public string PolicyName { get; set; }
        public string PolicySetId { get; set; }
        public string Version { get; set; }
        public IList<PolicyLabel> PolicyLabels { get; set; } = new List<PolicyLabel>();

        /// <summary>
        /// The label of the policy with the item id's name, or null when the policy has none
        /// </summary>
        public virtual PolicyLabel GetPolicyLabelInstance(ItemId itemId)
        {
            foreach (PolicyLabel policyLabel in PolicyLabels)
            {
                if (policyLabel.ItemId != null && String.Equals(policyLabel.ItemId.Name, itemId.Name))
                {
                    return policyLabel;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// PolicyLabel
    /// </summary>
    /// <remarks>
    /// One setting of a policy: its item id, name, value, severity and remediation.
    /// </remarks>
    public class PolicyLabel
    {
        public ItemId ItemId { get; set; }
        public string Name { get; set; }
        public LabelValue Value { get; set; }
        public SeverityType Severity { get; set; }
        public RemediationType Remediation { get; set; }
    }
}
