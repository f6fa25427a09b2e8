/*
 * Links a device, a policy and a server reference to the reasons behind an assessment result, and
 * finds the reason that explains a given recommended action. Every field starts at a non-null
 * default, with State set to Active and both dates set to DateTime.MaxValue.
 * GetReasonForRecommendationAction walks the Reasons list, matching against the ItemId carried by
 * the action's ActionValue.
 */
using System;
using System.Collections.Generic;
using Common;

namespace DataObjects
{
    /// <summary>
    /// Recommendation
    /// </summary>
    /// <remarks>
    /// What an assessment recommends to change on a device for a policy, with the reasons of each action.
    /// </remarks>
    public class Recommendation : BaseDataObjects
    {
        #region Properties

        private Guid id = Guid.Empty;
        private long dbVersion;
        private State state = State.Active;
        private Guid assessmentAndPolicyUniqueID = Guid.Empty;
        private ItemId assessmentItemId = new ItemId();
        /// <summary>
        /// MaxValue stays until a date is set, so a plain earliest/latest comparison treats an
        /// unset date as later than any real one.
        /// </summary>
        private DateTime date = DateTime.MaxValue;
        private DateTime whenDeleted = DateTime.MaxValue;
        private string deviceName = String.Empty;
        private DeviceReference deviceRef = new DeviceReference();
        private PolicyReference policyRef = new PolicyReference();
        private ServerReference serverRef = new ServerReference();
        /// <summary>
        /// The setter accepts any list, but GetReasonForRecommendationAction enumerates it, so it
        /// must hold a list, not null, when that method runs.
        /// </summary>
        private IList<Reason> reasons = new List<Reason>();
        private RecommendationAssessmentStatus recAssessmentStatus = RecommendationAssessmentStatus.UNASSIGNED;
        private RecommendationAssessmentStatus recommendationState = RecommendationAssessmentStatus.UNASSIGNED;
        private SeverityType severity = SeverityType.None;

        public virtual Guid ID
        {
            get { return id; }
            set { id = value; }
        }

        public virtual long DBVersion
        {
            get { return dbVersion; }
            set { dbVersion = value; }
        }

        public virtual State State
        {
            get { return state; }
            set { state = value; }
        }

        public virtual Guid AssessmentAndPolicyUniqueID
        {
            get { return assessmentAndPolicyUniqueID; }
            set { assessmentAndPolicyUniqueID = value; }
        }

        public virtual ItemId AssessmentItemId
        {
            get { return assessmentItemId; }
            set { assessmentItemId = value; }
        }

        public virtual DateTime Date
        {
            get { return date; }
            set { date = value; }
        }

        public virtual DateTime WhenDeleted
        {
            get { return whenDeleted; }
            set { whenDeleted = value; }
        }

        public virtual string DeviceName
        {
            get { return deviceName; }
            // The setter stores what TruncateString returns for a limit of 80 and this label, not
            // the raw value.
            set { deviceName = TruncateString(80, value, true, "Recommendation - DeviceName"); }
        }

        public virtual DeviceReference DeviceRef
        {
            get { return deviceRef; }
            set { deviceRef = value; }
        }

        public virtual PolicyReference PolicyRef
        {
            get { return policyRef; }
            set { policyRef = value; }
        }

        public virtual ServerReference ServerRef
        {
            get { return serverRef; }
            set { serverRef = value; }
        }

        public virtual IList<Reason> Reasons
        {
            get { return reasons; }
            set { reasons = value; }
        }

        public virtual RecommendationAssessmentStatus RecAssessmentStatus
        {
            get { return recAssessmentStatus; }
            set { recAssessmentStatus = value; }
        }

        public virtual RecommendationAssessmentStatus RecommendationState
        {
            get { return recommendationState; }
            set { recommendationState = value; }
        }

        public virtual SeverityType Severity
        {
            get { return severity; }
            set { severity = value; }
        }

        #endregion Properties

        public Recommendation()
        {
        }

        /// <summary>
        /// Finds the reason given for the policy item that the recommendation action sets
        /// </summary>
        /// <returns>true when a reason names the action's item</returns>
        public virtual bool GetReasonForRecommendationAction(RecommendationAction recAction, out Reason reason)
        {
            // ActionValue must be set. If its ItemId is null, the first reason with a non-null
            // PolicyItemId throws when its Name is compared.
            ItemId actionItem = recAction.ActionValue.ItemId;
            foreach (Reason r in reasons)
            {
                ItemId reasonItem = r.PolicyItemId;
                // A match needs Name, Usage (ordinal, case-sensitive string equality) and Index
                // all to be equal. For example, an action item with Index 2 matches a reason item
                // with the same name, usage and Index 2, but not one with Index 0. Reasons with a
                // null PolicyItemId are skipped.
                if (reasonItem != null && reasonItem.Name == actionItem.Name &&
                    reasonItem.Usage == actionItem.Usage && reasonItem.Index == actionItem.Index)
                {
                    // The first match in list order wins, so later reasons for the same item are
                    // never returned.
                    reason = r;
                    return true;
                }
            }
            // With an empty list or no match, the out value is null and the result is false.
            reason = null;
            return false;
        }
    }
}
