/*
 * Holds a device's state as flat properties with no logic. Strings start empty, and each nested
 * value object or list is a fresh instance, so a new DeviceVO never has a null reference member.
 * Value-type members start at their defaults: Guid.Empty, DateTime.MinValue, 0, false, or an
 * enum's zero value.
 */
using System;
using System.Collections.Generic;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the device, handed between the data layer and its callers.
    /// </summary>
    public class DeviceVO
    {
        /// <summary>
        /// Program reads ActiveConnectionRefVO.ConnectionRefIPAddress directly, without a null
        /// check. The default instance covers that on a new object, but assigning null here would
        /// make that read throw.
        /// </summary>
        public ConnectionReferenceVO ActiveConnectionRefVO { get; set; } = new ConnectionReferenceVO();
        public Common.LSCredentialStatus AdminCredentialWorks { get; set; }
        /// <summary>
        /// Each …Works status is paired with a …WorksWhen time. Nothing here ties the two together,
        /// so an unset time reads as DateTime.MinValue whatever the status says.
        /// </summary>
        public DateTime AdminCredentialWorksWhen { get; set; }
        public Common.LSCredentialStatus BootLoaderCredentialWorks { get; set; }
        public DateTime BootLoaderCredentialWorksWhen { get; set; }
        public bool CannotAccessEWS { get; set; }
        /// <summary>
        /// Starts as an empty List; Program enumerates it for each device it prints.
        /// </summary>
        public IList<ConnectionVO> ConnectionVOs { get; set; } = new List<ConnectionVO>();
        public Common.ConnectivityStatus ConnectivityStatus { get; set; }
        public DateTime CreationTime { get; set; }
        public CredentialsVO CredentialsVO { get; set; } = new CredentialsVO();
        public Common.CredentialType Credentialtype { get; set; }
        public long DBVersion { get; set; }
        public string DeviceFWVersion { get; set; } = String.Empty;
        /// <summary>
        /// DeviceHostName, HostName, IPAddress and the active connection reference's address are
        /// separate properties. Nothing in this class keeps them in step.
        /// </summary>
        public string DeviceHostName { get; set; } = String.Empty;
        public Common.LSCredentialStatus DiskEncryptionCredentialWorks { get; set; }
        public DateTime DiskEncryptionCredentialWorksWhen { get; set; }
        public bool EnforceSslCertifcateValidation { get; set; }
        public Common.LSSupportedStatus FWIsSupported { get; set; }
        public string GroupMembership { get; set; } = String.Empty;
        public bool HasCredentialsSet { get; set; }
        public DateTime HasCredentialsSetWhen { get; set; }
        public Common.LSCredentialStatus HasValidCredentials { get; set; }
        public string HostName { get; set; } = String.Empty;
        public bool HostnameResolutionFailed { get; set; }
        /// <summary>
        /// Guid.Empty until assigned.
        /// </summary>
        public Guid ID { get; set; }
        public string IPAddress { get; set; } = String.Empty;
        public bool IsAuthorized { get; set; }
        public DateTime IsAuthorizedWhen { get; set; }
        public bool IsCredentialRetryRequired { get; set; }
        public Common.LSSupportedStatus IsDeviceSupported { get; set; }
        public bool IsLicensed { get; set; }
        public DateTime IsLicensedWhen { get; set; }
        public bool IsManaged { get; set; }
        public bool IsNewDevice { get; set; }
        public DateTime IsSupportedUpdatedWhen { get; set; }
        public DateTime LastAssessed { get; set; }
        public string LastAssessedPolicyName { get; set; } = String.Empty;
        public DateTime LastChangedWhen { get; set; }
        public string MacAddress { get; set; } = String.Empty;
        public Common.MaxAssessmentStatus MaxAssessmentStatus { get; set; }
        public string Model { get; set; } = String.Empty;
        public Common.LSSupportedStatus ModelIsSupported { get; set; }
        public string Name { get; set; } = String.Empty;
        public string NetworkAddress { get; set; } = String.Empty;
        public Common.LSSupportedStatus NetworkFWIsSupported { get; set; }
        public string NetworkFWVersion { get; set; } = String.Empty;
        public string NetworkModel { get; set; } = String.Empty;
        public Common.LSSupportedStatus NetworkModelIsSupported { get; set; }
        public bool NotLicensedForAssessmentError { get; set; }
        public int NumberRecommendations { get; set; }
        public Common.LSCredentialStatus PjlCredentialWorks { get; set; }
        public DateTime PjlCredentialWorksWhen { get; set; }
        public int Port { get; set; }
        public string SerialNumber { get; set; } = String.Empty;
        /// <summary>
        /// Starts as its own ServerReferenceVO instance, so two DeviceVOs never share one by
        /// default.
        /// </summary>
        public ServerReferenceVO ServerRefVO { get; set; } = new ServerReferenceVO();
        public Common.LSCredentialStatus SnmpV1ReadWorks { get; set; }
        public DateTime SnmpV1ReadWorksWhen { get; set; }
        public Common.LSCredentialStatus SnmpV1ReadWriteWorks { get; set; }
        public DateTime SnmpV1ReadWriteWorksWhen { get; set; }
        public Common.LSCredentialStatus SnmpV3Works { get; set; }
        public DateTime SnmpV3WorksWhen { get; set; }
        public Common.LSCredentialStatus SslValidCert { get; set; }
        public Common.State State { get; set; }
        public bool SuccessfullyConnected { get; set; }
        public DateTime SuccessfullyConnectedWhen { get; set; }
        public Common.UIAssessmentStatus UIAssessmentStatus { get; set; }
        public Common.UIDeviceStatus UIDeviceStatus { get; set; }
        public Common.UIDeviceStatusExtended UIDeviceStatusExtended { get; set; }
        public Common.VendorType VendorType { get; set; }
        public bool WasHdapDiscovered { get; set; }
        public DateTime WasHdapDiscoveredWhen { get; set; }
        public DateTime WhenDeleted { get; set; }
    }
}
