/*
 * Holds one recommendation with references to its device, policy and server, and a list of
 * reasons. Every nested object and the list start as fresh instances; value types keep their
 * defaults.
 */
using System;
using System.Collections.Generic;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the recommendation, handed between the data layer and its callers.
    /// </summary>
    public class RecommendationVO
    {
        public Guid AssessmentAndPolicyUniqueID { get; set; }
        public Common.ItemId AssessmentItemId { get; set; }
        public long DBVersion { get; set; }
        public DateTime Date { get; set; }
        public string DeviceName { get; set; } = String.Empty;
        public DeviceReferenceVO DeviceRefVO { get; set; } = new DeviceReferenceVO();
        public Guid ID { get; set; }
        public bool IsAccepted { get; set; }
        public PolicyReferenceVO PolicyRefVO { get; set; } = new PolicyReferenceVO();
        public IList<ReasonVO> ReasonVOs { get; set; } = new List<ReasonVO>();
        public Common.RecommendationAssessmentStatus RecAssessmentStatus { get; set; }
        /// <summary>
        /// RecAssessmentStatus and RecommendationState share one enum type but are separate
        /// properties with no link between them.
        /// </summary>
        public Common.RecommendationAssessmentStatus RecommendationState { get; set; }
        public ServerReferenceVO ServerRefVO { get; set; } = new ServerReferenceVO();
        public Common.SeverityType Severity { get; set; }
        public Common.State State { get; set; }
        /// <summary>
        /// DateTime.MinValue until assigned.
        /// </summary>
        public DateTime WhenDeleted { get; set; }
    }
}
