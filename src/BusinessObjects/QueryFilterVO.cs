/*
 * Bundles every criterion a query can carry, from paging and time ranges to status flags, id lists
 * and sort order. The class checks nothing itself: each property is independent and starts empty,
 * false, zero or as a fresh nested object, so an untouched filter holds only default values.
 */
using System;
using System.Collections.Generic;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the query filter, handed between the data layer and its callers.
    /// </summary>
    public class QueryFilterVO
    {
        /// <summary>
        /// Each Guid list starts empty rather than null, so callers can add to it or enumerate it
        /// directly.
        /// </summary>
        public IList<Guid> AssessmentAndPolicyUniqueIDs { get; set; } = new List<Guid>();
        public string AssessmentName { get; set; } = String.Empty;
        public Guid AssessmentResultDBRef { get; set; }
        public Common.CredentialsSetFilter CredentialsSetFilter { get; set; }
        public long DBVersion { get; set; }
        public Common.DeviceConnectivityStateFilter DeviceConnectivityStateFilter { get; set; }
        public bool DeviceCredentialsStatusInValid { get; set; }
        public bool DeviceCredentialsStatusNotTried { get; set; }
        public bool DeviceCredentialsStatusValid { get; set; }
        /// <summary>
        /// The Dictionary's Add throws on a duplicate Guid key, while its indexer overwrites the
        /// existing entry.
        /// </summary>
        public IDictionary<Guid, DBNodeIdenityVO> DeviceIDs { get; set; } = new Dictionary<Guid, DBNodeIdenityVO>();
        public string DeviceName { get; set; } = String.Empty;
        /// <summary>
        /// DeviceRefVO, PolicyLabelRefVO and PolicyRefVO start as new instances, each with its own
        /// empty strings and Guid.Empty.
        /// </summary>
        public DeviceReferenceVO DeviceRefVO { get; set; } = new DeviceReferenceVO();
        public bool DeviceSupportedStatusError { get; set; }
        public bool DeviceSupportedStatusNoInfo { get; set; }
        public bool DeviceSupportedStatusSuccess { get; set; }
        public bool DeviceUIExtendedStatusError { get; set; }
        public bool DeviceUIExtendedStatusErrorCredentialsFailedAdmin { get; set; }
        public bool DeviceUIExtendedStatusErrorCredentialsFailedSNMP { get; set; }
        public bool DeviceUIExtendedStatusErrorEWS { get; set; }
        public bool DeviceUIExtendedStatusErrorHostResolution { get; set; }
        public bool DeviceUIExtendedStatusErrorLicenseRequired { get; set; }
        public bool DeviceUIExtendedStatusErrorNetworkConnection { get; set; }
        public bool DeviceUIExtendedStatusErrorNotAuthorized { get; set; }
        public bool DeviceUIExtendedStatusErrorNotSupported { get; set; }
        public bool DeviceUIExtendedStatusNoInformation { get; set; }
        public bool DeviceUIExtendedStatusSuccess { get; set; }
        public bool DeviceUIStatusError { get; set; }
        public bool DeviceUIStatusNoInfo { get; set; }
        public bool DeviceUIStatusSuccess { get; set; }
        /// <summary>
        /// EndRecord, StartRecord and NumberOfRecords are separate ints starting at 0. No relation
        /// among them is enforced here, so a caller that sets one must keep the others consistent.
        /// </summary>
        public int EndRecord { get; set; }
        /// <summary>
        /// StartTime and EndTime default to DateTime.MinValue; nothing enforces their order.
        /// </summary>
        public DateTime EndTime { get; set; }
        public string FWVersion { get; set; } = String.Empty;
        public Guid GroupID { get; set; }
        public string GroupName { get; set; } = String.Empty;
        /// <summary>
        /// High, Medium, Low, Passed and NotAssessed are independent bools that all start false.
        /// </summary>
        public bool High { get; set; }
        public string HostName { get; set; } = String.Empty;
        public Guid ID { get; set; }
        public string IPAddress { get; set; } = String.Empty;
        /// <summary>
        /// Each filter enum starts at its zero value.
        /// </summary>
        public Common.IsAuthorizedFilter IsDeviceAuthorizedFilter { get; set; }
        public Common.IsHdapDiscoveredFilter IsDeviceHdapDiscoveredFilter { get; set; }
        public Common.IsManagedFilter IsManagedFilter { get; set; }
        public string LastUsedPolicyName { get; set; } = String.Empty;
        public bool Low { get; set; }
        public bool Medium { get; set; }
        public string ModelName { get; set; } = String.Empty;
        public string NetworkFWVersion { get; set; } = String.Empty;
        public string NetworkModelName { get; set; } = String.Empty;
        public bool NotAssessed { get; set; }
        public int NumberOfRecords { get; set; }
        public bool OnlyIncludeCurrentRecommendations { get; set; }
        public bool Passed { get; set; }
        public IList<Guid> PolicyIDs { get; set; } = new List<Guid>();
        public PolicyLabelReferenceVO PolicyLabelRefVO { get; set; } = new PolicyLabelReferenceVO();
        public PolicyReferenceVO PolicyRefVO { get; set; } = new PolicyReferenceVO();
        public Common.PolicyStateFilter PolicyStateFilter { get; set; }
        public string QueryName { get; set; } = String.Empty;
        public Common.RecommendationStateFilter RecommendationStateFilter { get; set; }
        /// <summary>
        /// Starts as an empty list of sort entries.
        /// </summary>
        public IList<SortFilterVO> SortFilterVOs { get; set; } = new List<SortFilterVO>();
        public int StartRecord { get; set; }
        public DateTime StartTime { get; set; }
        public Common.State State { get; set; }
        public IList<Guid> TaskIDs { get; set; } = new List<Guid>();
        public string TaskName { get; set; } = String.Empty;
        public Guid TaskParentID { get; set; }
        public Common.TaskStateFilter TaskStateFilter { get; set; }
        public string TasksPolicyName { get; set; } = String.Empty;
    }
}
