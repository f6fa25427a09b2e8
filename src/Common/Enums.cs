namespace Common
{
    /// <summary>
    /// ConnectivityStatus
    /// </summary>
    public enum ConnectivityStatus
    {
        Unknown,
        AddressNotPingable,
        AddressNotPingableAndTimeOut,
        Good
    }

    /// <summary>
    /// CredentialType
    /// </summary>
    public enum CredentialType
    {

    }

    /// <summary>
    /// CredentialsSetFilter
    /// </summary>
    public enum CredentialsSetFilter
    {
        all,
        Invalid,
        Valid
    }

    /// <summary>
    /// DeviceConnectivityStateFilter
    /// </summary>
    public enum DeviceConnectivityStateFilter
    {
        none,
        Available,
        subnetMask,
        unAvailable
    }

    /// <summary>
    /// DeviceQueryMode
    /// </summary>
    public enum DeviceQueryMode
    {
        connHostName,
        connIPAddress,
        connIPAddressNoMac,
        connMacAddress
    }

    /// <summary>
    /// DiscoveryTaskType
    /// </summary>
    public enum DiscoveryTaskType
    {

    }

    /// <summary>
    /// FirmwareIndexFileUpdatedFrom
    /// </summary>
    public enum FirmwareIndexFileUpdatedFrom
    {

    }

    /// <summary>
    /// FirmwareIndexLocationType
    /// </summary>
    public enum FirmwareIndexLocationType
    {

    }

    /// <summary>
    /// FirmwareType
    /// </summary>
    public enum FirmwareType
    {
        Unknown = 0,
        UNKNOWN_FIRMWARE = Unknown,
        PJL = 1,
        PRINTER_FIRMWARE = PJL,
        JetDirect = 2,
        NETWORK_FIRMWARE = JetDirect,
        NetMfp = 3,
        NET_MFP = NetMfp,
        System = 4
    }

    /// <summary>
    /// GroupType
    /// </summary>
    public enum GroupType
    {
        RootDeviceGroup = 1,
        RootUserGroup
    }

    /// <summary>
    /// HdapAuthenticationMode
    /// </summary>
    public enum HdapAuthenticationMode
    {
        None,
        SslPassCode
    }

    /// <summary>
    /// IsAuthorizedFilter
    /// </summary>
    public enum IsAuthorizedFilter
    {
        none,
        Authorized,
        NotAuthorized
    }

    /// <summary>
    /// IsHdapDiscoveredFilter
    /// </summary>
    public enum IsHdapDiscoveredFilter
    {
        none,
        No,
        Yes
    }

    /// <summary>
    /// IsManagedFilter
    /// </summary>
    public enum IsManagedFilter
    {
        none,
        ManagedOnly,
        Unmanaged
    }

    /// <summary>
    /// LSCredentialStatus
    /// </summary>
    public enum LSCredentialStatus
    {
        Unknown,
        Empty,
        NotValid,
        Skipped,
        Valid
    }

    /// <summary>
    /// LSSnmpV3AuthenticationProtocolType
    /// </summary>
    public enum LSSnmpV3AuthenticationProtocolType
    {
        None
    }

    /// <summary>
    /// LSSnmpV3PrivacyProtocolType
    /// </summary>
    public enum LSSnmpV3PrivacyProtocolType
    {
        None
    }

    /// <summary>
    /// LSSortOrder
    /// </summary>
    public enum LSSortOrder
    {
        Ascending,
        Descending
    }

    /// <summary>
    /// LSSupportedStatus
    /// </summary>
    public enum LSSupportedStatus
    {
        Unknown,
        NotSuported,
        Supported
    }

    /// <summary>
    /// LicenseServerConnectionStatus
    /// </summary>
    public enum LicenseServerConnectionStatus
    {
        ErrorConnecting
    }

    /// <summary>
    /// MaxAssessmentStatus
    /// </summary>
    public enum MaxAssessmentStatus
    {
        Unknown = 0,
        Undetermined = Unknown,
        NotAssessed,
        AssessmentOKNoRecommendation,
        AssessmentErrorWithRules,
        AssessmentErrorNoSupportedPoliciesFound,
        DeviceNotSupported
    }

    /// <summary>
    /// PermissionType
    /// </summary>
    public enum PermissionType
    {

    }

    /// <summary>
    /// PermissionsType
    /// </summary>
    public enum PermissionsType
    {

    }

    /// <summary>
    /// PolicyState
    /// </summary>
    public enum PolicyState
    {
        Activated,
        Submitted
    }

    /// <summary>
    /// PolicyStateFilter
    /// </summary>
    public enum PolicyStateFilter
    {
        all,
        active,
        inactive
    }

    /// <summary>
    /// PreferenceName
    /// </summary>
    public enum PreferenceName
    {

    }

    /// <summary>
    /// PreferenceValue
    /// </summary>
    public enum PreferenceValue
    {

    }

    /// <summary>
    /// ReasonId
    /// </summary>
    public enum ReasonId
    {

    }

    /// <summary>
    /// ReasonStatus
    /// </summary>
    public enum ReasonStatus
    {

    }

    /// <summary>
    /// ReasonValueName
    /// </summary>
    public enum ReasonValueName
    {

    }

    /// <summary>
    /// RecommendationAssessmentStatus
    /// </summary>
    public enum RecommendationAssessmentStatus
    {
        UNASSIGNED
    }

    /// <summary>
    /// RecommendationStateFilter
    /// </summary>
    public enum RecommendationStateFilter
    {
        ImplementedAndNotImplemented,
        PartiallyImplemented
    }

    /// <summary>
    /// RemediationType
    /// </summary>
    public enum RemediationType
    {

    }

    /// <summary>
    /// RepeatCycle
    /// </summary>
    public enum RepeatCycle
    {
        //The task runs once (Schedule.HasRepeatCycle)
        CICLE_NONE = 0,
        CICLE_TIMES_PER_HOUR,
        CICLE_4HOURS,
        CICLE_8HOURS,
        CICLE_DAYLY,
        CICLE_7DAYS,
        CICLE_MONTHLY,
        CICLE_ASAP
    }

    /// <summary>
    /// ServerConnectionStatus
    /// </summary>
    public enum ServerConnectionStatus
    {
        NotPreviouslyConnected,
        TryingConnection
    }

    /// <summary>
    /// ServerRole
    /// </summary>
    public enum ServerRole
    {
        SERVER = 0,
        LocksmithServer = SERVER,
        REMOTE = 1
    }

    /// <summary>
    /// SeverityType
    /// </summary>
    public enum SeverityType
    {
        None = 0,
        NONE = None
    }

    /// <summary>
    /// State
    /// </summary>
    public enum State
    {
        None = 0,
        //The live state: what the classes create and what the queries ask for
        Active = 1,
        active = Active,
        Create = Active,
        ADD = Active,
        New = Active,
        NEW = Active,
        CONSTRUCTING = Active,
        Valid = Active,
        VALID = Active,
        Invalid = 2,
        unchanged = 3,
        Deleted = 4,
        DELETED = Deleted,
        deleted = Deleted,
        deletedNew = 5,
        DB_DELETED = 6,
        Delete = 7,
        DELETE = Delete,
        REMOVED = 8,
        Archive = 9,
        Retired = 10,
        Abandoned = 11,
        ForReplication = 12,
        CheckedOut = 13,
        Completed = 14,
        CANCELED = 15
    }

    /// <summary>
    /// TaskJob
    /// </summary>
    public enum TaskJob
    {

    }

    /// <summary>
    /// TaskProcessingStep
    /// </summary>
    public enum TaskProcessingStep
    {
        NOT_STARTED
    }

    /// <summary>
    /// TaskStateFilter
    /// </summary>
    public enum TaskStateFilter
    {
        none,
        pending
    }

    /// <summary>
    /// TaskType
    /// </summary>
    public enum TaskType
    {

    }

    /// <summary>
    /// TokenType
    /// </summary>
    public enum TokenType
    {

    }

    /// <summary>
    /// TokenUsageType
    /// </summary>
    public enum TokenUsageType
    {

    }

    /// <summary>
    /// UIAssessmentStatus
    /// </summary>
    public enum UIAssessmentStatus
    {
        Unassigned,
        Compliant,
        DeviceNotSupported,
        NoPoliciesMatch,
        NotAssessed,
        Recommended
    }

    /// <summary>
    /// UIDeviceStatus
    /// </summary>
    public enum UIDeviceStatus
    {
        NewInventory,
        Deleted,
        NotValid,
        Valid
    }

    /// <summary>
    /// UIDeviceStatusExtended
    /// </summary>
    public enum UIDeviceStatusExtended
    {
        NewInventory,
        DeviceNotSupported,
        HostnameResolutionFailed,
        NotLicensedForAssessmentError,
        NotValidAdminPass,
        NotValidCauseBadCert,
        NotValidCauseCannotReachEWS,
        NotValidConnectivity00,
        NotValidConnectivity01,
        NotValidSNMPWithoutV3,
        Unauthorized,
        Valid
    }

    /// <summary>
    /// UserRoleType
    /// </summary>
    public enum UserRoleType
    {

    }

    /// <summary>
    /// ValueContentsType
    /// </summary>
    public enum ValueContentsType
    {
        unknown = 0,
        notSet = unknown,
        NONE = unknown
    }

    /// <summary>
    /// ValueTypeType
    /// </summary>
    public enum ValueTypeType
    {
        unknown = 0,
        notSet = unknown,
        NONE = unknown,
        ActionsServiceRestricted,
        RevocableRightsHolderRestricted,
        OauthServicesRestricted
    }

    /// <summary>
    /// VendorType
    /// </summary>
    public enum VendorType
    {
        AEC = 1
    }
}
