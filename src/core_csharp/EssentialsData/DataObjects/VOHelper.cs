/*
 * Converts persisted business objects into value objects by building a fresh VO and copying the
 * source's properties onto it one by one. Nested objects are converted by calling the other Create
 * methods for each reference and each collection element, so a Device brings along its server
 * reference, active connection reference, connections and credentials, and a task brings along its
 * schedule, query filter, server reference, discovery and scheduled report. Every method is static
 * and the class keeps no state, so a result depends only on the arguments passed in. Most methods
 * read their argument without checking it, so a null source or a null nested reference throws
 * NullReferenceException. Only CreateDiscoveryVO, CreateTokenDetailsVO and the one-argument
 * CreateScheduledReportsVO check their source for null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Common;
using BusinessObjects;

namespace DataObjects
{
    /// <summary>
    /// Helper methods to create a VO from a NHibernate Object 
    /// </summary>
    public sealed class VOHelper
    {
        #region ValueObjects

        /// <summary>
        /// Create ConnectionReferenceVO from ConnectionReference
        /// </summary>
        /// <param name="c">ConnectionReference</param>
        /// <returns>ConnectionReferenceVO</returns>
        public static ConnectionReferenceVO CreateConnectionReferenceVO(ConnectionReference c)
        {
            // Copies the identity, version and the four address fields (MAC, IP, host name, port).
            // Reading c.ID throws NullReferenceException on a null c. CreateDeviceReferenceVO and
            // CreateDeviceVO route their connection references through here, so a null reference
            // in either of them fails at this point.
            return new ConnectionReferenceVO
            {
                ID = c.ID,
                DBVersion = c.DBVersion,
                ConnectionRefMacAddress = c.ConnectionRefMacAddress,
                ConnectionRefIPAddress = c.ConnectionRefIPAddress,
                ConnectionRefHostName = c.ConnectionRefHostName,
                ConnectionRefPort = c.ConnectionRefPort
            };
        }


        /// <summary>
        /// Create ConnectionVO from Connection
        /// </summary>
        /// <param name="c">Connection</param>
        /// <returns>ConnectionVO</returns>
        public static ConnectionVO CreateConnectionVO(Connection c)
        {

            // Besides addressing, each connection carries its own assessment summary (last
            // assessed time, policy name, recommendation count, worst status). CreateDeviceVO
            // calls this once per element of Device.Connections.
            ConnectionVO vo = new ConnectionVO();
            vo.ID = c.ID;
            vo.DBVersion = c.DBVersion;
            vo.State = c.State;
            vo.MacAddress = c.MacAddress;
            vo.IPAddress = c.IPAddress;
            vo.HostName = c.HostName;
            vo.Port = c.Port;
            vo.LastAssessed = c.LastAssessed;
            vo.LastAssessedPolicyName = c.LastAssessedPolicyName;
            vo.NumberRecommendations = c.NumberRecommendations;
            vo.MaxAssessmentStatus = c.MaxAssessmentStatus;

            return vo;
        }

        /// <summary>
        /// Create CredentialsVO from Credentials
        /// </summary>
        /// <param name="c">Credentials</param>
        /// <returns>CredentialsVO</returns>
        public static CredentialsVO CreateCredentialsVO(Credentials c)
        {
            // Every secret value (admin, file system, PJL and bootloader passwords, SNMPv1
            // community names, SNMPv3 user, protocols and passwords) is copied verbatim, so the
            // resulting VO holds the actual credentials. Each value has a matching Flag...Set
            // field that is also copied as stored; the flags are not worked out from whether a
            // value is empty.
            return new CredentialsVO
            {
                ID = c.ID,
                DBVersion = c.DBVersion,
                State = c.State,
                AdminPassword = c.AdminPassword,
                FileSystemPassword = c.FileSystemPassword,
                PjlPassword = c.PjlPassword,
                BootloaderPassword = c.BootloaderPassword,
                SnmpV1GetCommunityName = c.SnmpV1GetCommunityName,
                SnmpV1SetCommunityName = c.SnmpV1SetCommunityName,
                SnmpV3UserName = c.SnmpV3UserName,
                SnmpV3AuthenticationProtocol = c.SnmpV3AuthenticationProtocol,
                SnmpV3AuthenticationPassword = c.SnmpV3AuthenticationPassword,
                SnmpV3PrivacyProtocol = c.SnmpV3PrivacyProtocol,
                SnmpV3PrivacyPassword = c.SnmpV3PrivacyPassword,
                FlagAdminPasswordSet = c.FlagAdminPasswordSet,
                FlagFileSystemPasswordSet = c.FlagFileSystemPasswordSet,
                FlagSnmpV1GetCommunityNameSet = c.FlagSnmpV1GetCommunityNameSet,
                FlagSnmpV1SetCommunityNameSet = c.FlagSnmpV1SetCommunityNameSet,
                FlagPjlPasswordSet = c.FlagPjlPasswordSet,
                FlagBootloaderPasswordSet = c.FlagBootloaderPasswordSet,
                FlagSnmpV3UserNameSet = c.FlagSnmpV3UserNameSet,
                FlagSnmpV3AuthenticationProtocolSet = c.FlagSnmpV3AuthenticationProtocolSet,
                FlagSnmpV3AuthenticationPasswordSet = c.FlagSnmpV3AuthenticationPasswordSet,
                FlagSnmpV3PrivacyProtocolSet = c.FlagSnmpV3PrivacyProtocolSet,
                FlagSnmpV3PrivacyPasswordSet = c.FlagSnmpV3PrivacyPasswordSet
            };
        }

        /// <summary>
        /// Create CredentialsSetRequestVO from Credentials
        /// </summary>
        /// <param name="c">Credentials</param>
        /// <returns>CredentialsSetRequestVO</returns>
        public static CredentialsSetRequestVO CreateCredentialsSetVO(Credentials c)
        {
            // Carries the ID and the same Flag...Set fields as CreateCredentialsVO, but of the
            // values it carries only the SNMPv3 user name, the two SNMPv3 protocols and the
            // bootloader password. The admin, file system and PJL passwords, both SNMPv1 community
            // names, the SNMPv3 authentication and privacy passwords, DBVersion and State are not
            // set, so they keep whatever defaults CredentialsSetRequestVO gives them.
            return new CredentialsSetRequestVO
            {
                ID = c.ID,
                FlagAdminPasswordSet = c.FlagAdminPasswordSet,
                FlagFileSystemPasswordSet = c.FlagFileSystemPasswordSet,
                FlagSnmpV1GetCommunityNameSet = c.FlagSnmpV1GetCommunityNameSet,
                FlagSnmpV1SetCommunityNameSet = c.FlagSnmpV1SetCommunityNameSet,
                FlagPjlPasswordSet = c.FlagPjlPasswordSet,
                FlagSnmpV3UserNameSet = c.FlagSnmpV3UserNameSet,
                FlagSnmpV3AuthenticationProtocolSet = c.FlagSnmpV3AuthenticationProtocolSet,
                FlagSnmpV3AuthenticationPasswordSet = c.FlagSnmpV3AuthenticationPasswordSet,
                FlagSnmpV3PrivacyProtocolSet = c.FlagSnmpV3PrivacyProtocolSet,
                FlagSnmpV3PrivacyPasswordSet = c.FlagSnmpV3PrivacyPasswordSet,
                SnmpV3UserName = c.SnmpV3UserName,
                SnmpV3AuthenticationProtocol = c.SnmpV3AuthenticationProtocol,
                SnmpV3PrivacyProtocol = c.SnmpV3PrivacyProtocol,
                BootloaderPassword = c.BootloaderPassword,
                FlagBootloaderPasswordSet = c.FlagBootloaderPasswordSet
            };
        }

        /// <summary>
        /// Create DBNodeIdenityVO from DBNodeIdenity
        /// </summary>
        /// <param name="o">DBNodeIdenity</param>
        /// <returns>DBNodeIdenityVO</returns>
        public static DBNodeIdenityVO CreateDBNodeIdenityVO(DBNodeIdenity o)
        {
            // InitializeQueryFilterVO calls this for each value of QueryFilter.DeviceIDs; only the
            // Guid and the IsFound marker are carried beyond identity, version and state.
            return new DBNodeIdenityVO
            {
                ID = o.ID,
                DBVersion = o.DBVersion,
                State = o.State,
                Guid = o.Guid,
                IsFound = o.IsFound
            };
        }

        /// <summary>
        /// Create DeviceReferenceVO from DeviceReference
        /// </summary>
        /// <param name="o">DeviceReference</param>
        /// <returns>DeviceReferenceVO</returns>
        public static DeviceReferenceVO CreateDeviceReferenceVO(DeviceReference o)
        {
            // The nested ConnectionRef is converted through CreateConnectionReferenceVO, so a
            // device reference whose ConnectionRef is null throws there. CreateRecommendationVO
            // and InitializeQueryFilterVO both go through this method, so they inherit that
            // requirement.
            return new DeviceReferenceVO
            {
                ID = o.ID,
                DBVersion = o.DBVersion,
                DeviceDBRef = o.DeviceDBRef,
                ConnectionRefVO = CreateConnectionReferenceVO(o.ConnectionRef)
            };
        }


        /// <summary>
        /// Create DeviceVO from Device
        /// </summary>
        /// <param name="o">Device</param>
        /// <returns>DeviceVO</returns>
        public static DeviceVO CreateDeviceVO(Device o)
        {
            // Apart from the nested conversions the assignments do not depend on one another, so
            // their order does not matter. The nested calls require o.ServerRef,
            // o.ActiveConnectionRef, o.Connections and o.Credentials to be non-null; any of them
            // being null throws before the VO is returned.
            DeviceVO deviceVO = new DeviceVO();
            deviceVO.ID = o.ID;
            deviceVO.DBVersion = o.DBVersion;
            deviceVO.HostName = o.HostName;
            deviceVO.DeviceHostName = o.DeviceHostName;
            deviceVO.IPAddress = o.IPAddress;
            deviceVO.MacAddress = o.MacAddress;
            deviceVO.Port = o.Port;
            deviceVO.NetworkAddress = o.NetworkAddress;
            deviceVO.Name = o.Name;
            deviceVO.LastAssessed = o.LastAssessed;
            deviceVO.State = o.State;
            deviceVO.Model = o.Model;
            deviceVO.NetworkModel = o.NetworkModel;
            deviceVO.DeviceFWVersion = o.DeviceFWVersion;
            deviceVO.NetworkFWVersion = o.NetworkFWVersion;
            deviceVO.LastAssessedPolicyName = o.LastAssessedPolicyName;
            // The server reference is rebuilt as a new ServerReferenceVO through
            // CreateServerReferenceVO, not assigned from the source object.
            deviceVO.ServerRefVO = CreateServerReferenceVO(o.ServerRef);
            deviceVO.ConnectivityStatus = o.ConnectivityStatus;
            deviceVO.SuccessfullyConnected = o.SuccessfullyConnected;
            deviceVO.MaxAssessmentStatus = o.MaxAssessmentStatus;
            deviceVO.NumberRecommendations = o.NumberRecommendations;
            deviceVO.SerialNumber = o.SerialNumber;
            // The active connection is a ConnectionReference (addresses and port only) and is
            // converted on its own, apart from the Connection entries below, which also carry
            // assessment data.
            deviceVO.ActiveConnectionRefVO = CreateConnectionReferenceVO(o.ActiveConnectionRef);
           
            // GroupMembership is assigned directly rather than rebuilt through a Create method, so
            // the VO gets exactly the value the source property returns.
            deviceVO.GroupMembership = o.GroupMembership;

            // Clearing first makes the list hold only the source's connections, whatever the
            // DeviceVO constructor may have put in it. One ConnectionVO is then added per
            // connection, in source order. An empty Connections yields an empty list.
            deviceVO.ConnectionVOs.Clear();
            foreach (Connection i in o.Connections)
            {
                deviceVO.ConnectionVOs.Add(CreateConnectionVO(i));
            }

            // Credentials go through CreateCredentialsVO, the full form that includes the secret
            // values, not through the reduced CreateCredentialsSetVO.
            deviceVO.CredentialsVO = CreateCredentialsVO(o.Credentials);
            deviceVO.HasCredentialsSet = o.HasCredentialsSet;

            deviceVO.HasCredentialsSet = o.HasCredentialsSet;
            deviceVO.IsManaged = o.IsManaged;
            deviceVO.HasValidCredentials = o.HasValidCredentials;

            deviceVO.IsDeviceSupported = o.IsDeviceSupported;

            // The UI status values are copied as stored on the device. They are not worked out
            // here from the capability flags further down.
            deviceVO.UIDeviceStatus = o.UIDeviceStatus;
            deviceVO.UIDeviceStatusExtended = o.UIDeviceStatusExtended;
            deviceVO.UIAssessmentStatus = o.UIAssessmentStatus;

            deviceVO.IsNewDevice = o.IsNewDevice;

            deviceVO.NetworkModelIsSupported = o.NetworkModelIsSupported;
            deviceVO.ModelIsSupported = o.ModelIsSupported;
            deviceVO.FWIsSupported = o.FWIsSupported;
            deviceVO.NetworkFWIsSupported = o.NetworkFWIsSupported;


            // Each "...When" timestamp below has a matching boolean further down (for example
            // SnmpV3WorksWhen and SnmpV3Works). Each side is copied on its own, so the VO shows
            // whatever combination the source holds.
            deviceVO.IsSupportedUpdatedWhen = o.IsSupportedUpdatedWhen;
            deviceVO.WasHdapDiscoveredWhen = o.WasHdapDiscoveredWhen;

            deviceVO.CreationTime = o.CreationTime;
            deviceVO.IsLicensedWhen = o.IsLicensedWhen;
            deviceVO.IsAuthorizedWhen = o.IsAuthorizedWhen;
            deviceVO.HasCredentialsSetWhen = o.HasCredentialsSetWhen;
            deviceVO.SuccessfullyConnectedWhen = o.SuccessfullyConnectedWhen;
            deviceVO.AdminCredentialWorksWhen = o.AdminCredentialWorksWhen;
            deviceVO.SnmpV1ReadWorksWhen = o.SnmpV1ReadWorksWhen;
            deviceVO.SnmpV1ReadWriteWorksWhen = o.SnmpV1ReadWriteWorksWhen;
            deviceVO.SnmpV3WorksWhen = o.SnmpV3WorksWhen;
            deviceVO.PjlCredentialWorksWhen = o.PjlCredentialWorksWhen;
            deviceVO.BootLoaderCredentialWorksWhen = o.BootLoaderCredentialWorksWhen;
            deviceVO.DiskEncryptionCredentialWorksWhen = o.DiskEncryptionCredentialWorksWhen;
            deviceVO.WhenDeleted = o.WhenDeleted;

            deviceVO.LastChangedWhen = o.LastChangedWhen;

            deviceVO.WasHdapDiscovered = o.WasHdapDiscovered;
            deviceVO.IsLicensed = o.IsLicensed;
            deviceVO.IsAuthorized = o.IsAuthorized;
            deviceVO.AdminCredentialWorks = o.AdminCredentialWorks;
            deviceVO.SnmpV1ReadWorks = o.SnmpV1ReadWorks;
            deviceVO.SnmpV1ReadWriteWorks = o.SnmpV1ReadWriteWorks;
            deviceVO.SnmpV3Works = o.SnmpV3Works;
            deviceVO.PjlCredentialWorks = o.PjlCredentialWorks;
            deviceVO.BootLoaderCredentialWorks = o.BootLoaderCredentialWorks;
            deviceVO.DiskEncryptionCredentialWorks = o.DiskEncryptionCredentialWorks;
            deviceVO.NotLicensedForAssessmentError = o.NotLicensedForAssessmentError;

            // These connection, SSL and credential-retry fields are copied as stored; none of them
            // is derived from the fields above.
            deviceVO.CannotAccessEWS = o.CannotAccessEWS;
            deviceVO.HostnameResolutionFailed = o.HostnameResolutionFailed;
            deviceVO.SslValidCert = o.SslValidCert;
            deviceVO.EnforceSslCertifcateValidation = o.EnforceSslCertifcateValidation;
            deviceVO.Credentialtype = o.Credentialtype;
            deviceVO.VendorType = o.VendorType;
            deviceVO.IsCredentialRetryRequired = o.IsCredentialRetryRequired;

            return deviceVO;
        }

        /// <summary>
        /// Create LSGroupVO from LSGroup
        /// </summary>
        /// <param name="o">LSGroup</param>
        /// <returns>LSGroupVO</returns>
        public static LSGroupVO CreateLSGroupVO(LSGroup o)
        {
            // The VO's ID comes from o.GroupID, not from an ID property. HasChildren is computed,
            // not copied: three children give true and an empty Children gives false. The filter
            // is converted through CreateQueryFilterDeviceVO, so o.Filter must be non-null.
            // GroupFilterCriteria is taken from o.FilterValue.
            return new LSGroupVO
            {
                ID = o.GroupID,
                DBVersion = o.DBVersion,
                State = o.State,
                Name = o.Name,
                ParentID = o.ParentID,
                ParentName = o.ParentName,
                GroupType = o.GroupType,
                HasChildren = o.Children.Count > 0,
                FilterVO = CreateQueryFilterDeviceVO(o.Filter),
                IsAutoGroup = o.IsAutoGroup,
                GroupFilterCriteria = o.FilterValue
            };
        }

        /// <summary>
        /// Create PermissionSetVO from PermissionSet
        /// </summary>
        /// <param name="o">PermissionSet</param>
        /// <returns>PermissionSetVO</returns>
        public static PermissionSetVO CreatePermissionSetVO(PermissionSet o)
        {
            // Clears the VO's list and then adds one PermissionVO per source permission in source
            // order, so an empty permission set gives an empty list. CreateRoleVO uses this for a
            // role's PermissionSet.
            PermissionSetVO permissionSetVO = new PermissionSetVO();
            permissionSetVO.ID = o.ID;
            permissionSetVO.DBVersion = o.DBVersion;
            permissionSetVO.State = o.State;
            permissionSetVO.PermissionVOs.Clear();
            foreach (Permission i in o.Permissions)
            {
                permissionSetVO.PermissionVOs.Add(CreatePermissionVO(i));
            }
            return permissionSetVO;
        }

        /// <summary>
        /// Create PermissionVO from Permission
        /// </summary>
        /// <param name="o">Permission</param>
        /// <returns>PermissionVO</returns>
        public static PermissionVO CreatePermissionVO(Permission o)
        {
            // Unlike PermissionsVO further down, this form carries the AllowVisibility and
            // AllowChange switches along with the permission type.
            return new PermissionVO
            {
                ID = o.ID,
                DBVersion = o.DBVersion,
                State = o.State,
                PermissionType = o.PermissionType,
                AllowVisibility = o.AllowVisibility,
                AllowChange = o.AllowChange
            };
        }

        /// <summary>
        /// Create PolicyLabelReferenceVO from PolicyLabelReference
        /// </summary>
        /// <param name="o">PolicyLabelReference</param>
        /// <returns>PolicyLabelReferenceVO</returns>
        public static PolicyLabelReferenceVO CreatePolicyLabelReferenceVO(PolicyLabelReference o)
        {
            // Copies the label name, severity, remediation text and usage reference name.
            // InitializeQueryFilterVO calls this unconditionally, so a query filter's
            // PolicyLabelRef must be non-null.
            return new PolicyLabelReferenceVO
            {
                ID = o.ID,
                DBVersion = o.DBVersion,
                PolicyLabelName = o.PolicyLabelName,
                PLSeverity = o.PLSeverity,
                Remediation = o.Remediation,
                UsageReferenceName=o.UsageReferenceName

            };
        }

        /// <summary>
        /// Create PolicyReferenceVO from PolicyReference
        /// </summary>
        /// <param name="o">PolicyReference</param>
        /// <returns>PolicyReferenceVO</returns>
        public static PolicyReferenceVO CreatePolicyReferenceVO(PolicyReference o)
        {
            // Copies the policy name, its database reference, version and policy set id. Both
            // CreateRecommendationVO and InitializeQueryFilterVO call this without a null check on
            // the policy reference.
            return new PolicyReferenceVO
            {
                ID = o.ID,
                DBVersion = o.DBVersion,
                PolicyName = o.PolicyName,
                PolicyDBRef = o.PolicyDBRef,
                Version = o.Version,
                PolicySetId = o.PolicySetId
            };
        }

        /// <summary>
        /// Converts one value of a reason. CreateReasonVO calls this for each entry of
        /// Reason.ReasonValues, and only the value goes through it, not the key.
        /// </summary>
        public static ReasonValueVO CreateReasonValueVO(ReasonValue o)
        {
            return new ReasonValueVO
            {
                ID = o.ID,
                DBVersion = o.DBVersion,
                State = o.State,
                LabelValue = o.LabelValue
            };
        }

        /// <summary>
        /// Create ReasonVO from Reason
        /// </summary>
        /// <param name="o">Reason</param>
        /// <returns>ReasonVO</returns>
        public static ReasonVO CreateReasonVO(Reason o)
        {
            // Builds the middle level of the Recommendation → Reason → ReasonValue tree;
            // CreateRecommendationVO calls this once per reason.
            ReasonVO reasonVO = new ReasonVO();
            reasonVO.ID = o.ID;
            reasonVO.DBVersion = o.DBVersion;
            reasonVO.State = o.State;
            reasonVO.ReasonId = o.ReasonId;
            reasonVO.AssessmentStatus = o.AssessmentStatus;            
            // The ReasonValueName key is passed through unchanged while the value is converted, so
            // the VO's map keeps the same keys as the source. Entries are added in source
            // enumeration order.
            foreach(KeyValuePair<ReasonValueName, ReasonValue> i in o.ReasonValues)
            {
                reasonVO.ReasonValuesVO.Add(i.Key, CreateReasonValueVO(i.Value));
            }
            reasonVO.PolicyItemId=o.PolicyItemId;
           
            return reasonVO;
        }

        /// <summary>
        /// Create RecommendationVO from Recommendation
        /// </summary>
        /// <param name="o">Recommendation</param>
        /// <returns>RecommendationVO</returns>
        public static RecommendationVO CreateRecommendationVO(Recommendation o)
        {
            // Converts a recommendation together with its policy, device and server references and
            // its reasons. Each of those three references must be non-null, and the device
            // reference's own ConnectionRef as well.
            RecommendationVO recommendationVO = new RecommendationVO();
            recommendationVO.ID = o.ID;
            recommendationVO.DBVersion = o.DBVersion;
            // IsAccepted is not read from the source; every RecommendationVO produced here starts
            // with it false.
            recommendationVO.IsAccepted = false;
            recommendationVO.Date = o.Date;            
            recommendationVO.WhenDeleted = o.WhenDeleted;
            recommendationVO.State = o.State;
            recommendationVO.RecommendationState = o.RecommendationState;
            recommendationVO.RecAssessmentStatus = o.RecAssessmentStatus;
            recommendationVO.Severity = o.Severity;
            recommendationVO.AssessmentAndPolicyUniqueID = o.AssessmentAndPolicyUniqueID;            
            // Each reference becomes a new VO through its Create method. The device reference
            // conversion also converts its nested connection reference.
            recommendationVO.PolicyRefVO = CreatePolicyReferenceVO(o.PolicyRef);
            recommendationVO.DeviceRefVO = CreateDeviceReferenceVO(o.DeviceRef);
            recommendationVO.ServerRefVO = CreateServerReferenceVO(o.ServerRef);
            recommendationVO.DeviceName = o.DeviceName;
            recommendationVO.AssessmentItemId = o.AssessmentItemId;            
            // The list is cleared and then refilled with one ReasonVO per source reason, each
            // carrying its own converted reason values. No reasons gives an empty list.
            recommendationVO.ReasonVOs.Clear();
            
            foreach(Reason i in o.Reasons)
            {
                recommendationVO.ReasonVOs.Add(CreateReasonVO(i));
            }
            
            return recommendationVO;
        }

         /// <summary>
        /// Create RoleVO from Role
        /// </summary>
        public static RoleVO CreateRoleVO(Role o)
        {
            // Converts a role, its permission set with every permission in it, and its allowed
            // users. A null PermissionSet throws inside CreatePermissionSetVO.
            RoleVO roleVO = new RoleVO();
            roleVO.ID = o.ID;
            roleVO.DBVersion = o.DBVersion;
            roleVO.State = o.State;
            roleVO.PermissionSetVO = CreatePermissionSetVO(o.PermissionSet);
            roleVO.Name = o.Name;
            // The SecurityIdentifier entries are added as they are, not converted through a Create
            // method, in source order after the list is cleared.
            roleVO.AllowedUsers.Clear();
            foreach(SecurityIdentifier i in o.AllowedUsers)
            {
                roleVO.AllowedUsers.Add(i);
            }
            return roleVO;
        }

        /// <summary>
        /// Copies the start time and repeat cycle. InitializeTaskBaseVO calls this without a null
        /// check, so every task passed there needs a Schedule.
        /// </summary>
        public static ScheduleVO CreateScheduleVO(Schedule o)
        {
            return new ScheduleVO
            {
                ID = o.ID,
                DBVersion = o.DBVersion,
                State = o.State,
                StartTime = o.StartTime,
                RepeatCycle = o.RepeatCycle
            };
        }


        /// <summary>
        /// Create ServerConfigVO from ServerConfig
        /// </summary>
        /// <param name="o">ServerConfig</param>
        /// <returns>ServerConfigVO</returns>
        public static ServerConfigVO CreateServerConfigVO(ServerConfig o)
        {
            // Both o.Server and o.ParentServer go through CreateServerVO, which reads its argument
            // without a check and recurses into children, so both must be non-null and each brings
            // its full child tree. HdapConnectCertThumbprint is filled from HdapCertThumbprint
            // even though the names differ. License, SMTP, credential and token fields, including
            // SmtpPassword and the security tokens, are copied verbatim.
            return new ServerConfigVO
            {
                ID = o.ID,
                DBVersion = o.DBVersion,
                State = o.State,
                ReportOnly = o.ReportOnly,
                ResolveIpToHostName = o.ResolveIpToHostName,
                ActiveHdapPolicyID = o.ActiveHdapPolicyID,
                HdapConnectPortNumber = o.HdapConnectPortNumber,
                HdapConnectCertThumbprint = o.HdapCertThumbprint,
                UseHdapListener = o.UseHdapListener,
                ServerVO = CreateServerVO(o.Server),
                ParentServerVO = CreateServerVO(o.ParentServer),
                HdapAuthenticationMode = o.HdapAuthenticationMode,
                GeneratePassedRecommendations = o.GeneratePassedRecommendations,
                DoAutoAssessmentOnHdapAnnouncement = o.DoAutoAssessmentOnHdapAnnouncement,
                DoSerialNumberAuthenticationHdap = o.DoSerialNumberAuthenticationHdap,

                NumberLicensesAssigned = o.NumberLicensesAssigned,
                NumberLicensesAvailable = o.NumberLicensesAvailable,
                NumberLicensesTotal = o.NumberLicensesTotal,
                NumberDaysUntilLicenseExpire = o.NumberDaysUntilLicenseExpire,
                LastTimeConnectedToLicenseServer = o.LastTimeConnectedToLicenseServer,
                LicenseServerConnectionStatus = o.LicenseServerConnectionStatus,
                LicenseServerAddress = o.LicenseServerAddress,
                LicenseServerPortNumber = o.LicenseServerPortNumber,
                LicenseServerEndPoint = o.LicenseServerEndPoint,
                LicenseSession = o.LicenseSession,
                LicenseSecurityToken = o.LicenseSecurityToken,
                LicenseServerSecurityToken = o.LicenseServerSecurityToken,

                SmtpServer = o.SmtpServer,
                SmtpPort = o.SmtpPort,
                SmtpEnableSSL = o.SmtpEnableSSL,
                SmtpUseDefaultCredentials = o.SmtpUseDefaultCredentials,
                SmtpUsername = o.SmtpUsername,
                SmtpPassword = o.SmtpPassword,
                SmtpDomain = o.SmtpDomain,
                SmtpFromAddress = o.SmtpFromAddress,
                SmtpRecipients = o.SmtpRecipients,
                SmtpSubjectLine = o.SmtpSubjectLine,
                GlobalCredentialID=o.GlobalCredentialID,
                DefaultCredentialID=o.DefaultCredentialID
            };
        }

        /// <summary>
        /// Create ServerReferenceVO from ServerReference
        /// </summary>
        /// <param name="o">ServerReference</param>
        /// <returns>ServerReferenceVO</returns>
        public static ServerReferenceVO CreateServerReferenceVO(ServerReference o)
        {
            // Copies the server name, its database reference and its address. CreateDeviceVO,
            // CreateRecommendationVO and InitializeTaskBaseVO each call this on their ServerRef
            // without a null check.
            return new ServerReferenceVO
            {
                ID = o.ID,
                DBVersion = o.DBVersion,
                ServerName = o.ServerName,
                ServerDBRef = o.ServerDBRef,
                ServerAddress = o.ServerAddress
            };
        }

        /// <summary>
        /// Create DiscoveryVO from Discovery
        /// </summary>
        /// <param name="o">Discovery</param>
        /// <returns>DiscoveryVO</returns>
        public static DiscoveryVO CreateDiscoveryVO(Discovery o)
        {
            // A null source does not throw and does not return null. It gives a DiscoveryVO with
            // every field left at its default, which InitializeTaskBaseVO relies on for tasks that
            // have no Discovery.
            DiscoveryVO vo = new DiscoveryVO();
            if (o != null)
            {
                vo.ID = o.ID;
                vo.DBVersion = o.DBVersion;
                vo.State = o.State;
                vo.DiscoveryType = o.DiscoveryType;
                vo.GroupID = o.GroupID;
                vo.Hops = o.Hops;
                vo.StartIPRange = o.StartIPRange;
                vo.EndIPRange = o.EndIPRange;
                vo.IPAddresses = o.IPAddresses;
            }
            return vo;
        }

        /// <summary>
        /// Converts a server and, by recursion, every server beneath it. Each child becomes a full
        /// ServerVO with its own children, so the depth of the call stack equals the depth of the
        /// Children tree.
        /// </summary>
        public static ServerVO CreateServerVO(Server o)
        {
            ServerVO serverVO = new ServerVO();
            serverVO.ID = o.ID;
            serverVO.DBVersion = o.DBVersion;
            serverVO.State = o.State;
            serverVO.Name = o.Name;
            serverVO.Hostname = o.Hostname;
            serverVO.Address = o.Address;
            serverVO.URL = o.URL;
            serverVO.Role = o.Role;
            serverVO.LastSuccessfulConnectionTime = o.LastSuccessfulConnectionTime;
            serverVO.LastAttemptedConnectionTime = o.LastAttemptedConnectionTime;
            serverVO.RetryCount = o.RetryCount;
            serverVO.ServerConnectionStatus = o.ServerConnectionStatus;
            serverVO.IPV4SubNetMask = o.IPV4SubNetMask;

            // The children list is cleared and then refilled in source order. A server with no
            // children ends the recursion at that branch.
            serverVO.ChildrenVO.Clear();
            foreach (Server i in o.Children)
            {
                serverVO.ChildrenVO.Add(CreateServerVO(i));
            }
            return serverVO;
        }

        /// <summary>
        /// Create SortFilterVO from SortFilter
        /// </summary>
        /// <param name="o">SortFilter</param>
        /// <returns>SortFilterVO</returns>
        public static SortFilterVO CreateSortFilterVO(SortFilter o)
        {
            // Copies the table-and-field name and the sort type. InitializeQueryFilterVO calls
            // this once per entry of QueryFilter.SortFilters.
            return new SortFilterVO
            {
                ID = o.ID,
                DBVersion = o.DBVersion,
                State = o.State,
                TableAndFieldName = o.TableAndFieldName,
                Type = o.Type
            };
        }

        /// <summary>
        /// Create TaskInfoVO from TaskInfo
        /// </summary>
        /// <param name="o">TaskInfo</param>
        /// <returns>TaskInfoVO</returns>
        public static TaskInfoVO CreateTaskInfoVO(TaskInfo o)
        {
            // Only the name, Guid, start time and status are carried. Identity, version and state
            // are not set on this VO.
            return new TaskInfoVO
            {
                Name = o.Name,
                Guid = o.Guid,
                StartTime = o.StartTime,
                Status = o.Status
            };
        }

        /// <summary>
        /// Create TokenDetailsVO from TokenDetails
        /// </summary>
        /// <param name="o">TokenDetails</param>
        /// <returns>TokenDetailsVO</returns>
        public static TokenDetailsVO CreateTokenDetailsVO(TokenDetails o)
        {
            // Unlike CreateDiscoveryVO, a null source gives a null result here rather than an
            // empty VO. Otherwise the token value, its type, usage type, creation time and expiry
            // time are copied.
            TokenDetailsVO vo = null;
            if (o != null)
            {
                vo = new TokenDetailsVO();
                vo.ID = o.ID;
                vo.DBVersion = o.DBVersion;
                vo.State = o.State;
                vo.Token = o.Token;
                vo.TokenType = o.TokenType;
                vo.TokenUsageType = o.TokenUsageType;
                vo.CreatedTime = o.CreatedTime;
                vo.ExpiryTime = o.ExpiryTime;
            }
            return vo;
        }

        /// <summary>
        /// ScheduledTaskVO is handed to InitializeTaskBaseVO as a TaskBaseVO and the source as a
        /// TaskBase, so only the fields that method sets are filled.
        /// </summary>
        public static ScheduledTaskVO CreateScheduledTaskVO(ScheduledTask scheduledTask)
        {
            ScheduledTaskVO vo = new ScheduledTaskVO();
            InitializeTaskBaseVO(vo, scheduledTask);
            return vo;
        }

        /// <summary>
        /// convert QueryFilterDevice to vo
        /// </summary>
        /// <param name="qfd">QueryFilterDevice</param>
        /// <returns>QueryFilterDeviceVO</returns>
        public static QueryFilterDeviceVO CreateQueryFilterDeviceVO(QueryFilterDevice qfd)
        {
            // QueryFilterDeviceVO is filled through InitializeQueryFilterVO as a QueryFilterVO, so
            // only the shared query-filter fields are set. CreateLSGroupVO and
            // InitializeTaskBaseVO both come through here.
            QueryFilterDeviceVO qfdVO = new QueryFilterDeviceVO();
            InitializeQueryFilterVO(qfdVO, qfd);
            return qfdVO;
        }

        /// <summary>
        /// This overload resolves a display name for the report's group from the groups passed in.
        /// It always sets FileLocation to the export constant, whereas the one-argument overload
        /// checks the source's FileLocation first. Unlike that overload, it does not check o for
        /// null.
        /// </summary>
        public static ScheduledReportsVO CreateScheduledReportsVO(ScheduledReports o,List<LSGroupVO> groups)
        {
            ScheduledReportsVO vo = new ScheduledReportsVO();
            vo.ID = o.ID;
            vo.DBVersion = o.DBVersion;
            vo.Name = o.Name;
            vo.GroupID = o.GroupID;
            if (groups != null)
            {
                // If groups is null, GroupName keeps its default. If no group has a matching ID,
                // the name becomes "GroupIsDeleted". If exactly one matches, its Name is used. If
                // two or more match, SingleOrDefault throws InvalidOperationException.
                LSGroupVO group = groups.Where(p => p.ID == o.GroupID).SingleOrDefault();
                vo.GroupName = group == null ? "GroupIsDeleted" : group.Name;
            }
            vo.IsPDF = o.IsPDF;
            vo.IsCSV = o.IsCSV;
            // The stored addresses are one comma-separated string. For example "a@x,,b@x" splits
            // into two entries, because RemoveEmptyEntries drops the empty piece between the two
            // commas. An empty string gives an empty list, while a null EmailAddresses throws.
            vo.EmailAddresses = new List<string>(o.EmailAddresses.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            // The location is set to DataConstants.exportReportsFileLocation whatever the source's
            // FileLocation holds.
            vo.FileLocation = DataConstants.exportReportsFileLocation;
            vo.OverWriteFileName = o.OverWriteFileName;
            vo.CreatedDate = o.CreatedDate;
            vo.ScheduledBy = o.ScheduledBy;
            vo.ExecutiveSummary = o.ExecutiveSummary;
            vo.DevicesAssessed = o.DevicesAssessed;
            vo.DevicesNotAssessed = o.DevicesNotAssessed;
            vo.PolicyItemsAssessed = o.PolicyItemsAssessed;
            vo.Recommendation = o.Recommendation;
            vo.Remediation = o.Remediation;
            return vo;
        }

        /// <summary>
        /// Create ScheduledReportsVO from ScheduledReports
        /// </summary>
        /// <param name="o">ScheduledReports</param>
        /// <returns>ScheduledReportsVO</returns>
        public static ScheduledReportsVO CreateScheduledReportsVO(ScheduledReports o)
        {
            // Returns null for a null source, which lets InitializeTaskBaseVO pass a task's
            // ScheduledReports straight through. GroupName is not resolved here.
            ScheduledReportsVO vo = null;
            if (o != null)
            {
                vo = new ScheduledReportsVO();
                vo.ID = o.ID;
                vo.Name = o.Name;
                vo.GroupID = o.GroupID;
                vo.DBVersion = o.DBVersion;
                vo.IsPDF = o.IsPDF;
                vo.IsCSV = o.IsCSV;
                
                // Same comma split as the other overload: empty pieces are dropped and a null
                // string throws.
                vo.EmailAddresses = new List<string>(o.EmailAddresses.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
               
                // The source's FileLocation is only tested, never copied. If it is non-empty, the
                // VO gets the export constant plus a backslash plus the report name, so for a
                // report named Weekly the path ends in "\Weekly". If it is null or empty, the VO
                // gets an empty string.
                vo.FileLocation = !string.IsNullOrEmpty(o.FileLocation) ? DataConstants.exportReportsFileLocation + "\\" + o.Name : string.Empty;
                vo.OverWriteFileName = o.OverWriteFileName;
                vo.CreatedDate = o.CreatedDate;
                vo.ScheduledBy = o.ScheduledBy;
                vo.ExecutiveSummary = o.ExecutiveSummary;
                vo.DevicesAssessed = o.DevicesAssessed;
                vo.DevicesNotAssessed = o.DevicesNotAssessed;
                vo.PolicyItemsAssessed = o.PolicyItemsAssessed;
                vo.Recommendation = o.Recommendation;
                vo.Remediation = o.Remediation;
            }
            return vo;
        }

        /// <summary>
        /// Initialize TaskBaseVO
        /// </summary>
        /// <param name="vo">TaskBaseVO</param>
        /// <param name="task">TaskBase</param>
        private static void InitializeTaskBaseVO(TaskBaseVO vo, TaskBase task)
        {
            // Fills the fields every task VO shares and converts the nested parts. Schedule,
            // QueryFilterDevice and ServerRef must be non-null, because their Create methods read
            // them without checks.
            vo.ID = task.ID;
            vo.ParentID = task.ParentID;
            vo.DBVersion = task.DBVersion;
            vo.Name = task.Name;
            vo.ParentName = task.ParentName;
            vo.WhenDeleted = task.WhenDeleted;
            vo.WhenCompleted = task.WhenCompleted;
            vo.TaskType = task.TaskType;
            vo.TaskJob = task.TaskJob;
            vo.TaskProcessingStep = task.TaskProcessingStep;
            vo.RunCount = task.RunCount;
            vo.State = task.State;
            vo.Status = task.Status;
            vo.ScheduleVO = CreateScheduleVO(task.Schedule);
            vo.LastRunDate = task.LastRunDate;
            vo.NextRunDate = task.NextRunDate;
            vo.QueryFilterDeviceVO = CreateQueryFilterDeviceVO(task.QueryFilterDevice);
            vo.ServerRefVO = CreateServerReferenceVO(task.ServerRef);
            vo.StatusMessage = task.StatusMessage;
            vo.ErrorMessage = task.ErrorMessage;
            vo.RunningTasksCount = task.RunningTasksCount;
            vo.BlockingFlag = task.BlockingFlag;
            vo.CntDevicesRemaining = task.CntDevicesRemaining;
            // These two nested parts may be null: a missing Discovery becomes an empty
            // DiscoveryVO, while missing ScheduledReports becomes null.
            vo.DiscoveryVO = CreateDiscoveryVO(task.Discovery);
            vo.ScheduledReportsVO = CreateScheduledReportsVO(task.ScheduledReports);

            // Clearing before copying leaves the VO with exactly the source's recommendation
            // Guids, in source order. The SendEmail assignment between the clear and the loop does
            // not depend on either.
            vo.RecommendationIDs.Clear();
            vo.SendEmail = task.SendEmail;
            foreach(Guid i in task.RecommendationIDs)
            {
                vo.RecommendationIDs.Add(i);
            }

            // The device entries keep their string keys and Guid values unchanged. The map is
            // cleared first so only source entries remain.
            vo.DevicesRemaining.Clear();
            foreach (KeyValuePair<string, Guid> i in task.DevicesRemaining)
            {
                vo.DevicesRemaining.Add(i.Key, i.Value);
            }

        }

        /// <summary>
        /// Initialize QueryFilterVO
        /// </summary>
        /// <param name="vo">QuertFilterVO</param>
        /// <param name="qf">QuertFilter</param>
        private static void InitializeQueryFilterVO(QueryFilterVO vo, QueryFilter qf)
        {
            // Copies the paging window (StartRecord, EndRecord, NumberOfRecords), the time range
            // and the many filter switches as stored, then converts the nested references and
            // rebuilds each collection.
            vo.ID = qf.ID;
            vo.DBVersion = qf.DBVersion;
            vo.State = qf.State;
            vo.StartTime = qf.StartTime;
            vo.EndTime = qf.EndTime;
            vo.NumberOfRecords = qf.NumberOfRecords;
            vo.StartRecord = qf.StartRecord;
            vo.EndRecord = qf.EndRecord;
            // The policy reference, policy label reference and device reference are converted
            // unconditionally, so each must be non-null. The device reference also needs its own
            // ConnectionRef.
            vo.PolicyRefVO = CreatePolicyReferenceVO(qf.PolicyRef);
            vo.PolicyLabelRefVO = CreatePolicyLabelReferenceVO(qf.PolicyLabelRef);
            vo.GroupName = qf.GroupName;
            vo.GroupID = qf.GroupID;
            vo.QueryName = qf.QueryName;
            vo.TaskName = qf.TaskName;
            vo.TasksPolicyName = qf.TasksPolicyName;
            vo.DeviceRefVO = CreateDeviceReferenceVO(qf.DeviceRef);
            vo.PolicyStateFilter = qf.PolicyStateFilter;
            vo.TaskStateFilter = qf.TaskStateFilter;
            vo.TaskParentID = qf.TaskParentID;
            // The severity and outcome switches (High, Medium, Low, NotAssessed, Passed) are
            // copied one for one, with no combining or defaulting.
            vo.High = qf.High;
            vo.Medium = qf.Medium;
            vo.Low = qf.Low;
            vo.NotAssessed = qf.NotAssessed;
            vo.Passed = qf.Passed;
            vo.IPAddress = qf.IPAddress;
            vo.HostName = qf.HostName;
            vo.LastUsedPolicyName = qf.LastUsedPolicyName;
            vo.ModelName = qf.ModelName;
            vo.FWVersion = qf.FWVersion;
            vo.NetworkFWVersion = qf.NetworkFWVersion;
            vo.NetworkModelName = qf.NetworkModelName;
            vo.CredentialsSetFilter = qf.CredentialsSetFilter;
            vo.IsManagedFilter = qf.IsManagedFilter;
            vo.DeviceConnectivityStateFilter = qf.DeviceConnectivityStateFilter;
            vo.DeviceSupportedStatusError = qf.DeviceSupportedStatusError;
            vo.DeviceSupportedStatusSuccess = qf.DeviceSupportedStatusSuccess;
            vo.DeviceSupportedStatusNoInfo = qf.DeviceSupportedStatusNoInfo;
            vo.DeviceUIStatusError = qf.DeviceUIStatusError;
            vo.DeviceUIStatusSuccess = qf.DeviceUIStatusSuccess;
            vo.DeviceUIStatusNoInfo = qf.DeviceUIStatusNoInfo;
            vo.DeviceUIExtendedStatusSuccess = qf.DeviceUIExtendedStatusSuccess;
            vo.DeviceUIExtendedStatusNoInformation = qf.DeviceUIExtendedStatusNoInformation;
            vo.DeviceUIExtendedStatusErrorNetworkConnection = qf.DeviceUIExtendedStatusErrorNetworkConnection;
            vo.DeviceUIExtendedStatusErrorCredentialsFailedSNMP = qf.DeviceUIExtendedStatusErrorCredentialsFailedSNMP;
            vo.DeviceUIExtendedStatusErrorNotSupported = qf.DeviceUIExtendedStatusErrorNotSupported;
            vo.DeviceUIExtendedStatusErrorEWS = qf.DeviceUIExtendedStatusErrorEWS;
            vo.DeviceUIExtendedStatusErrorCredentialsFailedAdmin = qf.DeviceUIExtendedStatusErrorCredentialsFailedAdmin;
            vo.DeviceUIExtendedStatusErrorNotAuthorized = qf.DeviceUIExtendedStatusErrorNotAuthorized;
            vo.DeviceUIExtendedStatusErrorLicenseRequired = qf.DeviceUIExtendedStatusErrorLicenseRequired;
            vo.DeviceUIExtendedStatusError = qf.DeviceUIExtendedStatusError;
            vo.DeviceUIExtendedStatusErrorHostResolution = qf.DeviceUIExtendedStatusErrorHostResolution;
            vo.DeviceCredentialsStatusInValid = qf.DeviceCredentialsStatusInValid;
            vo.DeviceCredentialsStatusValid = qf.DeviceCredentialsStatusValid;
            vo.DeviceCredentialsStatusNotTried = qf.DeviceCredentialsStatusNotTried;
            vo.IsDeviceHdapDiscoveredFilter = qf.IsDeviceHdapDiscoveredFilter;
            vo.IsDeviceAuthorizedFilter = qf.IsDeviceAuthorizedFilter;
            vo.AssessmentResultDBRef = qf.AssessmentResultDBRef;
            vo.RecommendationStateFilter = qf.RecommendationStateFilter;
            vo.OnlyIncludeCurrentRecommendations = qf.OnlyIncludeCurrentRecommendations;
            vo.AssessmentName = qf.AssessmentName;
            vo.DeviceName = qf.DeviceName;

            // Each Guid list is cleared and then refilled in source order, so the VO holds exactly
            // the source's IDs. An empty source list gives an empty VO list.
            vo.AssessmentAndPolicyUniqueIDs.Clear();
            foreach (Guid i in qf.AssessmentAndPolicyUniqueIDs)
            {
                vo.AssessmentAndPolicyUniqueIDs.Add(i);
            }

            vo.TaskIDs.Clear();
            foreach (Guid i in qf.TaskIDs)
            {
                vo.TaskIDs.Add(i);
            }

            vo.SortFilterVOs.Clear();
            foreach (SortFilter i in qf.SortFilters)
            {
                vo.SortFilterVOs.Add(CreateSortFilterVO(i));
            }

            vo.DeviceIDs.Clear();
            // Device entries keep their Guid keys, and each DBNodeIdenity value is converted to a
            // DBNodeIdenityVO.
            foreach (KeyValuePair<Guid, DBNodeIdenity> i in qf.DeviceIDs)
            {
                vo.DeviceIDs.Add(i.Key, CreateDBNodeIdenityVO(i.Value));
            }

            vo.PolicyIDs.Clear();
            foreach (Guid i in qf.PolicyIDs)
            {
                vo.PolicyIDs.Add(i);
            }
        }

        /// <summary>
        /// Create PermissionsSetVO from PermissionsSet
        /// </summary>
        public static PermissionsSetVO CreatePermissionsSetVO(PermissionsSet o)
        {
            // Counterpart of CreatePermissionSetVO for the PermissionsSet type: the list, named
            // PermissionVO here, is cleared and then filled with one PermissionsVO per source
            // entry.
            PermissionsSetVO permissionSetVO = new PermissionsSetVO();
            permissionSetVO.ID = o.ID;
            permissionSetVO.DBVersion = o.DBVersion;
            permissionSetVO.State = o.State;
            permissionSetVO.PermissionVO.Clear();
            foreach (Permissions i in o.Permissions)
            {
                permissionSetVO.PermissionVO.Add(CreatePermissionsVO(i));
            }
            return permissionSetVO;
        }


        /// <summary>
        /// Create PermissionsVO from Permissions
        /// </summary>
        public static PermissionsVO CreatePermissionsVO(Permissions o)
        {
            // This form carries only the permission type beyond identity, version and state. It
            // has no visibility or change switches.
            return new PermissionsVO
            {
                ID = o.ID,
                DBVersion = o.DBVersion,
                State = o.State,
                PermissionType = o.PermissionType
            };
        }

         /// <summary>
        /// Create RolesVO from Roles
        /// </summary>
        public static RolesVO CreateUserRolesVO(Roles o)
        {
            // The permission set is converted through CreatePermissionsSetVO, so o.PermissionsSet
            // must be non-null. Unlike CreateRoleVO, no allowed-user list is copied; the user role
            // type is carried instead.
            return new RolesVO
            {
                ID = o.ID,
                DBVersion = o.DBVersion,
                State = o.State,
                RolePermissionSetVO = CreatePermissionsSetVO(o.PermissionsSet),
                Name = o.Name,
                UserRoleType = o.UserRoleType,
            };
        }

        #endregion
    }
}
