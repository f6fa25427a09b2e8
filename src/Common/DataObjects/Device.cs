using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;

namespace DataObjects
{
    using System;
    using System.Diagnostics;
    using NHibernate;


    /// <summary>A Device class.</summary>
    public class Device : BaseDataObjects
    {
        /// <summary>
        /// This 80-character limit also applies to Name, LastAssessedPolicyName, DeviceFWVersion
        /// and NetworkFWVersion, not only the serial number.
        /// </summary>
        private const int MAX_DB_STRING_SERIAL_NUMBER = 80;  //Don't forget to update DataAccess.DBObjects.StringTruncationDefinitions.cs if max values change

        private System.Guid id;
        private long dbVersion;

        private Common.State state = Common.State.Active;

        private string macAddress = string.Empty;
        private string ipAddress = string.Empty;
        private string hostName = string.Empty;
        private string deviceHostName = string.Empty;
        private string networkAddress = string.Empty;
        private int port;
        private string name = string.Empty;
        private string model = string.Empty;
        private string networkModel = string.Empty;
        private string deviceFWVersion = string.Empty;
        private string networkFWVersion = string.Empty;
        private string serialNumber = string.Empty;
        /// <summary>
        /// DateTime.MaxValue is the "not yet happened" marker for this and every other When field
        /// below.
        /// </summary>
        private DateTime lastAssessed = DateTime.MaxValue;
        private string lastAssessedPolicyName = string.Empty;
        private System.Guid lastAssessedPolicyId = System.Guid.Empty;
        private ServerReference serverRef = new ServerReference();
        private Common.ConnectivityStatus connectivityStatus = Common.ConnectivityStatus.Unknown;
        private bool successfullyConnected;
        private Common.MaxAssessmentStatus maxAssessmentStatus = Common.MaxAssessmentStatus.Unknown;
        private int numberRecommendations;
        /// <summary>
        /// The capacity of two is only an initial size. There is no limit on the number of
        /// connections.
        /// </summary>
        private IList<Connection> connections = new List<Connection>(2);
        private Credentials credentials = new Credentials();
        private bool hasCredentialsSet;
        private bool isManaged;
        private Common.LSCredentialStatus hasValidCredentials;
        private Common.LSSupportedStatus isDeviceSupported;
        private Common.UIDeviceStatus uiDeviceStatus;
        private Common.UIDeviceStatusExtended uiDeviceStatusExtended;
        private Common.UIAssessmentStatus uiAssessmentStatus;
        private bool isNewDevice;
        private Common.LSSupportedStatus networkModelIsSupported = Common.LSSupportedStatus.Unknown;
        private Common.LSSupportedStatus modelIsSupported = Common.LSSupportedStatus.Unknown;
        private Common.LSSupportedStatus fwIsSupported = Common.LSSupportedStatus.Unknown;
        private Common.LSSupportedStatus networkFWIsSupported = Common.LSSupportedStatus.Unknown;
        private DateTime isSupportedUpdatedWhen = DateTime.MaxValue;
        private bool wasHdapDiscovered;
        private DateTime wasHdapDiscoveredWhen = DateTime.MaxValue;
        /// <summary>
        /// This is local time taken when the object is built. CopyFrom and CopyFromVO overwrite it.
        /// </summary>
        private DateTime creationTime = DateTime.Now;
        private bool isLicensed;
        private bool notLicensedForAssessmentError;
        private bool cannotAccessEWS;
        private bool hostnameResolutionFailed;
        private DateTime isLicensedWhen = DateTime.MaxValue;
        /// <summary>
        /// A new device counts as authorized until a check says otherwise.
        /// </summary>
        private bool isAuthorized = true;
        private DateTime isAuthorizedWhen = DateTime.MaxValue;
        private DateTime hasCredentialsSetWhen = DateTime.MaxValue;
        private DateTime successfullyConnectedWhen = DateTime.MaxValue;
        private DateTime adminCredentialWorksWhen = DateTime.MaxValue;
        private DateTime snmpV1ReadWorksWhen = DateTime.MaxValue;
        private DateTime snmpV1ReadWriteWorksWhen = DateTime.MaxValue;
        private DateTime snmpV3WorksWhen = DateTime.MaxValue;
        private DateTime pjlCredentialWorksWhen = DateTime.MaxValue;
        private DateTime bootLoaderCredentialWorksWhen = DateTime.MaxValue;
        private DateTime diskEncryptionCredentialWorksWhen = DateTime.MaxValue;
        private DateTime whenDeleted = DateTime.MaxValue;
        private Common.LSCredentialStatus sslValidCert = Common.LSCredentialStatus.Unknown;
        private Common.LSCredentialStatus adminCredentialWorks = Common.LSCredentialStatus.Unknown;
        private Common.LSCredentialStatus snmpV1ReadWorks = Common.LSCredentialStatus.Unknown;
        private Common.LSCredentialStatus snmpV1ReadWriteWorks = Common.LSCredentialStatus.Unknown;
        private Common.LSCredentialStatus snmpV3Works = Common.LSCredentialStatus.Unknown;
        private Common.LSCredentialStatus pjlCredentialWorks = Common.LSCredentialStatus.Unknown;
        private Common.LSCredentialStatus bootLoaderCredentialWorks = Common.LSCredentialStatus.Unknown;
        private Common.LSCredentialStatus diskEncryptionCredentialWorks = Common.LSCredentialStatus.Unknown;
        private DateTime lastChangedWhen = DateTime.MaxValue;
        private bool enforceSslCertifcateValidation = false;
        private string identityCertThumbprint = string.Empty;
        private int caRequestID = 0;
        private bool certifcateApprovalPending = false;
        private string deviceIdentityCsr = string.Empty;
        private ConnectionReference activeConnectionRef = new ConnectionReference();
        private Common.CredentialType credentialType;
        private bool isCredentialRetryRequired = false;
        private string groupMembership = string.Empty;
        private Common.VendorType vendorType;

        /// <summary>Initializes a new instance of the Device class.</summary>
        public Device() { }

        /// <summary>Initializes a new instance of the Device class.</summary>
        /// <param name="name_in">The name in.</param>
        public Device(string name_in)
        {
            this.Name = name_in;
        }

        /// <summary>Initializes a new instance of the Device class.</summary>
        /// <param name="o">The o.</param>
        public Device(Device o)
        {
            // Copies everything, including ID and database version, so the new object stands for
            // the same stored row.
            CopyFrom(o, true, true);
        }

        /// <summary>Initializes a new instance of the Device class.</summary>
        /// <param name="o">The o.</param>
        public Device(BusinessObjects.DeviceVO o)
        {
            // The ID is always taken from the value object, and the version is taken here as well.
            CopyFromVO(o, true);
        }


        /// <summary>Copies from.</summary>
        /// <param name="o">The o.</param>
        /// <param name="copyVersionFlag">True to copy version flag.</param>
        /// <param name="copyIDFlag">True to copy identifier flag.</param>
        public virtual void CopyFrom(Device o, bool copyVersionFlag, bool copyIDFlag)
        {
            if (copyIDFlag)
            {
                this.ID = o.ID;
            }

            if (copyVersionFlag)
            {
                this.DBVersion = o.DBVersion;
            }

            this.Name = o.Name;
            // This value never survives the copy. The HostName setter below replaces it with a
            // non-empty host name; otherwise the IPAddress setter replaces it with the IP address.
            this.NetworkAddress = o.NetworkAddress;
            this.HostName = o.HostName;
            this.deviceHostName = o.deviceHostName;
            this.IPAddress = o.IPAddress;
            this.MacAddress = o.MacAddress;
            this.Port = o.Port;
            this.Model = o.Model;
            this.NetworkModel = o.NetworkModel;
            this.DeviceFWVersion = o.DeviceFWVersion;
            this.NetworkFWVersion = o.NetworkFWVersion;
            this.LastAssessed = o.LastAssessed;
            this.LastAssessedPolicyName = o.LastAssessedPolicyName;
            this.LastAssessedPolicyId = o.LastAssessedPolicyId;
            this.State = o.State;
            this.ServerRef = o.ServerRef;
            // ConnectivityStatus must be assigned before SuccessfullyConnected. Its setter may
            // force the flag to true, and the next line then restores the source's own value.
            this.ConnectivityStatus = o.ConnectivityStatus;
            this.SuccessfullyConnected = o.SuccessfullyConnected;
            this.MaxAssessmentStatus = o.MaxAssessmentStatus;
            this.NumberRecommendations = o.NumberRecommendations;
            this.SerialNumber = o.SerialNumber;
            // This is set after the IP, MAC, host name and port on purpose. A non-empty reference
            // overwrites all four with its own values, so the active connection wins over the
            // copied top-level fields.
            this.ActiveConnectionRef = o.ActiveConnectionRef;
            this.GroupMembership = o.GroupMembership;
            this.Credentialtype = o.Credentialtype;
            this.IsCredentialRetryRequired = o.IsCredentialRetryRequired;

            // The list is cleared before the deep copy so that repeated copies do not pile up
            // connections. This also means o must not be this instance, or the source list would
            // already be empty.
            this.connections.Clear();
            Connection newConn;
            foreach (Connection c in o.Connections)
            {
                newConn = new Connection();
                // Each connection is a new object, so the two devices never share Connection
                // instances. The third argument is always true here, whatever the caller passed as
                // copyIDFlag.
                newConn.CopyFrom(c, copyVersionFlag, true);
                this.connections.Add(newConn);
            }

            // This copies into the existing Credentials object rather than replacing the
            // reference.
            this.Credentials.CopyFrom(o.Credentials, copyVersionFlag);
            this.HasCredentialsSet = o.HasCredentialsSet;
            this.IsManaged = o.IsManaged;
            this.HasValidCredentials = o.HasValidCredentials;
            this.IsDeviceSupported = o.IsDeviceSupported;
            this.UIDeviceStatus = o.UIDeviceStatus;
            this.UIDeviceStatusExtended = o.UIDeviceStatusExtended;
            this.UIAssessmentStatus = o.UIAssessmentStatus;
            this.IsNewDevice = o.IsNewDevice;
            this.NetworkModelIsSupported = o.NetworkModelIsSupported;
            this.ModelIsSupported = o.ModelIsSupported;
            this.FWIsSupported = o.FWIsSupported;
            this.NetworkFWIsSupported = o.NetworkFWIsSupported;
            this.IsSupportedUpdatedWhen = o.IsSupportedUpdatedWhen;
            this.WasHdapDiscoveredWhen = o.WasHdapDiscoveredWhen;
            this.CreationTime = o.CreationTime;
            this.IsLicensedWhen = o.IsLicensedWhen;
            this.IsAuthorizedWhen = o.IsAuthorizedWhen;
            this.HasCredentialsSetWhen = o.HasCredentialsSetWhen;
            this.SuccessfullyConnectedWhen = o.SuccessfullyConnectedWhen;
            this.AdminCredentialWorksWhen = o.AdminCredentialWorksWhen;
            this.SnmpV1ReadWorksWhen = o.SnmpV1ReadWorksWhen;
            this.SnmpV1ReadWriteWorksWhen = o.SnmpV1ReadWriteWorksWhen;
            this.SnmpV3WorksWhen = o.SnmpV3WorksWhen;
            this.PjlCredentialWorksWhen = o.PjlCredentialWorksWhen;
            this.BootLoaderCredentialWorksWhen = o.BootLoaderCredentialWorksWhen;
            this.DiskEncryptionCredentialWorksWhen = o.DiskEncryptionCredentialWorksWhen;
            this.WhenDeleted = o.WhenDeleted;
            this.LastChangedWhen = o.LastChangedWhen;
            this.WasHdapDiscovered = o.WasHdapDiscovered;
            this.IsLicensed = o.IsLicensed;
            this.IsAuthorized = o.IsAuthorized;
            this.NotLicensedForAssessmentError = o.NotLicensedForAssessmentError;
            this.CannotAccessEWS = o.CannotAccessEWS;
            this.HostnameResolutionFailed = o.HostnameResolutionFailed;
            this.AdminCredentialWorks = o.AdminCredentialWorks;
            this.SnmpV1ReadWorks = o.SnmpV1ReadWorks;
            this.SnmpV1ReadWriteWorks = o.SnmpV1ReadWriteWorks;
            this.SnmpV3Works = o.SnmpV3Works;
            this.PjlCredentialWorks = o.PjlCredentialWorks;
            this.BootLoaderCredentialWorks = o.BootLoaderCredentialWorks;
            this.DiskEncryptionCredentialWorks = o.DiskEncryptionCredentialWorks;
            this.SslValidCert = o.SslValidCert;
            this.EnforceSslCertifcateValidation = o.EnforceSslCertifcateValidation;
            this.IdentityCertThumbprint = o.IdentityCertThumbprint;
            this.CaRequestId = o.CaRequestId;
            this.CertifcateApprovalPending = o.CertifcateApprovalPending;
            this.DeviceIdentityCsr = o.DeviceIdentityCsr;
            this.vendorType = o.vendorType;
        }


        /// <summary>Copies from v o.</summary>
        /// <param name="o">The o.</param>
        /// <param name="copyVersionFlag">True to copy version flag.</param>
        public virtual void CopyFromVO(BusinessObjects.DeviceVO o, bool copyVersionFlag)
        {
            // Unlike CopyFrom, the ID is copied unconditionally.
            this.ID = o.ID;

            if (copyVersionFlag)
            {
                this.DBVersion = o.DBVersion;
            }

            this.Name = o.Name;
            this.NetworkAddress = o.NetworkAddress;
            this.HostName = o.HostName;
            this.deviceHostName = o.DeviceHostName;
            this.IPAddress = o.IPAddress;
            this.MacAddress = o.MacAddress;
            this.Port = o.Port;
            this.Model = o.Model;
            this.NetworkModel = o.NetworkModel;
            this.DeviceFWVersion = o.DeviceFWVersion;
            this.NetworkFWVersion = o.NetworkFWVersion;
            this.LastAssessed = o.LastAssessed;
            this.LastAssessedPolicyName = o.LastAssessedPolicyName;
            this.State = o.State;
            // New reference objects are built from the value object, so this device does not hold
            // the value object's own reference data.
            this.ServerRef = new ServerReference(o.ServerRefVO);
            // This is assigned before SuccessfullyConnected so the copied flag overrides the
            // setter's side effect.
            this.ConnectivityStatus = o.ConnectivityStatus;
            this.SuccessfullyConnected = o.SuccessfullyConnected;
            this.MaxAssessmentStatus = o.MaxAssessmentStatus;
            this.NumberRecommendations = o.NumberRecommendations;
            this.SerialNumber = o.SerialNumber;
            // As in CopyFrom, this overwrites the IP, MAC, host name and port set above when the
            // reference is not empty.
            this.ActiveConnectionRef = new ConnectionReference(o.ActiveConnectionRefVO);
            this.GroupMembership = o.GroupMembership;
            this.Credentialtype = o.Credentialtype;
            this.IsCredentialRetryRequired = o.IsCredentialRetryRequired;

            // The connections are rebuilt from the value objects, so this list never mixes old and
            // new entries.
            this.connections.Clear();
            Connection newConn;
            foreach (BusinessObjects.ConnectionVO c in o.ConnectionVOs)
            {
                newConn = new Connection();
                newConn.CopyFromVO(c, copyVersionFlag);
                this.connections.Add(newConn);
            }

            this.Credentials.CopyFromVO(o.CredentialsVO, copyVersionFlag);
            this.HasCredentialsSet = o.HasCredentialsSet;
            this.IsManaged = o.IsManaged;
            this.HasValidCredentials = o.HasValidCredentials;
            this.IsDeviceSupported = o.IsDeviceSupported;
            this.UIDeviceStatus = o.UIDeviceStatus;
            this.UIDeviceStatusExtended = o.UIDeviceStatusExtended;
            this.UIAssessmentStatus = o.UIAssessmentStatus;
            this.IsNewDevice = o.IsNewDevice;
            this.NetworkModelIsSupported = o.NetworkModelIsSupported;
            this.ModelIsSupported = o.ModelIsSupported;
            this.FWIsSupported = o.FWIsSupported;
            this.NetworkFWIsSupported = o.NetworkFWIsSupported;
            this.IsSupportedUpdatedWhen = o.IsSupportedUpdatedWhen;
            this.WasHdapDiscoveredWhen = o.WasHdapDiscoveredWhen;
            this.CreationTime = o.CreationTime;
            this.IsLicensedWhen = o.IsLicensedWhen;
            this.IsAuthorizedWhen = o.IsAuthorizedWhen;
            this.HasCredentialsSetWhen = o.HasCredentialsSetWhen;
            this.SuccessfullyConnectedWhen = o.SuccessfullyConnectedWhen;
            this.AdminCredentialWorksWhen = o.AdminCredentialWorksWhen;
            this.SnmpV1ReadWorksWhen = o.SnmpV1ReadWorksWhen;
            this.SnmpV1ReadWriteWorksWhen = o.SnmpV1ReadWriteWorksWhen;
            this.SnmpV3WorksWhen = o.SnmpV3WorksWhen;
            this.PjlCredentialWorksWhen = o.PjlCredentialWorksWhen;
            this.BootLoaderCredentialWorksWhen = o.BootLoaderCredentialWorksWhen;
            this.DiskEncryptionCredentialWorksWhen = o.DiskEncryptionCredentialWorksWhen;
            this.WhenDeleted = o.WhenDeleted;
            this.LastChangedWhen = o.LastChangedWhen;

            this.WasHdapDiscovered = o.WasHdapDiscovered;
            this.IsLicensed = o.IsLicensed;
            this.IsAuthorized = o.IsAuthorized;
            this.NotLicensedForAssessmentError = o.NotLicensedForAssessmentError;
            this.CannotAccessEWS = o.CannotAccessEWS;
            this.HostnameResolutionFailed = o.HostnameResolutionFailed;
            this.AdminCredentialWorks = o.AdminCredentialWorks;
            this.SnmpV1ReadWorks = o.SnmpV1ReadWorks;
            this.SnmpV1ReadWriteWorks = o.SnmpV1ReadWriteWorks;
            this.SnmpV3Works = o.SnmpV3Works;
            this.PjlCredentialWorks = o.PjlCredentialWorks;
            this.BootLoaderCredentialWorks = o.BootLoaderCredentialWorks;
            this.DiskEncryptionCredentialWorks = o.DiskEncryptionCredentialWorks;
            this.SslValidCert = o.SslValidCert;
            this.EnforceSslCertifcateValidation = o.EnforceSslCertifcateValidation;
            this.vendorType = o.VendorType;
        }


        /// <summary>Determines if we the device is supported.</summary>
        /// <returns>Common.LSSupportedStatus indicating if device is supported.</returns>
        private Common.LSSupportedStatus DetermineIfSupported()
        {
            // All four Unknown means nothing has been checked yet. This happens right after
            // ResetDeviceSupportedFlagsAndTime.
            if (this.networkModelIsSupported == Common.LSSupportedStatus.Unknown
                && this.modelIsSupported == Common.LSSupportedStatus.Unknown
                && this.fwIsSupported == Common.LSSupportedStatus.Unknown
                && this.networkFWIsSupported == Common.LSSupportedStatus.Unknown)
            {
                return Common.LSSupportedStatus.Unknown;
            }

            // A single NotSuported result is enough to mark the whole device as not supported.
            if (this.networkModelIsSupported == Common.LSSupportedStatus.NotSuported
                || this.modelIsSupported == Common.LSSupportedStatus.NotSuported
                || this.fwIsSupported == Common.LSSupportedStatus.NotSuported
                || this.networkFWIsSupported == Common.LSSupportedStatus.NotSuported)
            {
                return Common.LSSupportedStatus.NotSuported;
            }

            // This is reached even when some checks are still Unknown. For example, model
            // Supported with the other three Unknown gives Supported.
            return Common.LSSupportedStatus.Supported;
        }


        /// <summary>Determines if we [the device] [if managed].</summary>
        /// <returns>The boolean.</returns>
        private bool DetermineIfManaged()
        {
            // Managed status is simply the licensed flag.
            return this.IsLicensed;
        }

        private Common.UIAssessmentStatus DetermineUIAssessmentStatus()
        {
            switch (this.MaxAssessmentStatus)
            {
                case Common.MaxAssessmentStatus.AssessmentErrorNoSupportedPoliciesFound:
                    return Common.UIAssessmentStatus.NoPoliciesMatch;

                case Common.MaxAssessmentStatus.DeviceNotSupported:
                    return Common.UIAssessmentStatus.DeviceNotSupported;

                case Common.MaxAssessmentStatus.NotAssessed:
                    return Common.UIAssessmentStatus.NotAssessed;

                case Common.MaxAssessmentStatus.AssessmentErrorWithRules:
                    return Common.UIAssessmentStatus.Recommended;

                // An Unknown assessment status is shown as Compliant, the same as an assessment
                // with no recommendations.
                case Common.MaxAssessmentStatus.Unknown:
                case Common.MaxAssessmentStatus.AssessmentOKNoRecommendation:
                    return Common.UIAssessmentStatus.Compliant;

                // Any status not listed here, including values added to the enum later, shows as
                // Unassigned.
                default:
                    return Common.UIAssessmentStatus.Unassigned;
            }
        }

        private Common.UIDeviceStatus DetermineUIDeviceStatus()
        {
            // irregardless of other statuses, if the HostName cannot be resolved there is nothing else we can do - set the UIDeviceStatus to NotValid
            if (this.HostnameResolutionFailed)
            {
                // A failed host name lookup overrides every other status, including a successful
                // connection.
                return Common.UIDeviceStatus.NotValid;
            }

            // This tests the credential status freshly rather than the stored HasValidCredentials.
            // A device that has never connected, or has connected but has all credential results
            // still Unknown, is either NotValid (on a connectivity or licensing error) or
            // NewInventory.
            if (!this.SuccessfullyConnected || ((this.DetermineIfInValidCredentials() == Common.LSCredentialStatus.Unknown) && this.SuccessfullyConnected))
            {
                if (this.HasConnectivityError() || this.NotLicensedForAssessmentError)
                {
                    return Common.UIDeviceStatus.NotValid;
                }

                return Common.UIDeviceStatus.NewInventory;
            }

            // Past this point the device has connected and has a known credential outcome. Any
            // single failing condition here makes it NotValid.
            if (this.IsDeviceSupported == Common.LSSupportedStatus.NotSuported
                    || this.NotLicensedForAssessmentError
                    || this.CannotAccessEWS
                    || this.HasValidCredentials == Common.LSCredentialStatus.NotValid
                    || !this.IsAuthorized
                    || this.HasConnectivityError())
            {
                return Common.UIDeviceStatus.NotValid;
            }

            return Common.UIDeviceStatus.Valid;
        }

        private bool HasConnectivityError()
        {
            // Unknown counts as no error, matching HasGoodConnectivity. An unchecked device is
            // therefore never reported as having a connectivity problem.
            if (this.ConnectivityStatus == Common.ConnectivityStatus.Unknown
                || this.ConnectivityStatus == Common.ConnectivityStatus.Good)
            {
                return false;
            }

            return true;
        }

        public bool HasLastAssessedPolicyId()
        {
            return !this.LastAssessedPolicyId.Equals(System.Guid.Empty);
        }


        /// <summary>Determines if we the device is in valid credentials.</summary>
        /// <returns>Common.LSCredentialStatus indicating if the device has an invalid credential.</returns>
        private Common.LSCredentialStatus DetermineIfInValidCredentials()
        {
            // Some devices (AEC) do not use any of the admin, PJL, snmpV1, snmpV3 credentials
            // and instead use the device's web page login
            if (this.VendorType.Equals(Common.VendorType.AEC))
            {
                // For this vendor only SnmpV1ReadWorks is consulted. A value other than Valid,
                // NotValid or Unknown, such as Skipped or Empty, leaves the switch and ends up as
                // Valid below.
                switch (this.SnmpV1ReadWorks)
                {
                    case Common.LSCredentialStatus.Valid:
                        return Common.LSCredentialStatus.Valid;
                    case Common.LSCredentialStatus.NotValid:
                        return Common.LSCredentialStatus.NotValid;
                    case Common.LSCredentialStatus.Unknown:
                        return Common.LSCredentialStatus.Unknown;
                }
            }
            else
            {
                // The result is Unknown only when all seven checks are Unknown. A single known
                // result moves the device into the rules below, and any check still Unknown is
                // then treated as not failing.
                if (this.AdminCredentialWorks == Common.LSCredentialStatus.Unknown
                    && this.SnmpV1ReadWorks == Common.LSCredentialStatus.Unknown
                    && this.SnmpV1ReadWriteWorks == Common.LSCredentialStatus.Unknown
                    && this.SnmpV3Works == Common.LSCredentialStatus.Unknown
                    && this.PjlCredentialWorks == Common.LSCredentialStatus.Unknown
                    && this.BootLoaderCredentialWorks == Common.LSCredentialStatus.Unknown
                    && this.DiskEncryptionCredentialWorks == Common.LSCredentialStatus.Unknown)
                {
                    return Common.LSCredentialStatus.Unknown;
                }

                // A NotValid result from any of these four fails the device outright, whatever the
                // SNMP results. Skipped or Empty on these four does not fail it.
                if (this.AdminCredentialWorks == Common.LSCredentialStatus.NotValid
                    || this.PjlCredentialWorks == Common.LSCredentialStatus.NotValid
                    || this.BootLoaderCredentialWorks == Common.LSCredentialStatus.NotValid
                    || this.DiskEncryptionCredentialWorks == Common.LSCredentialStatus.NotValid)
                {
                    return Common.LSCredentialStatus.NotValid;
                }

                // A failed, skipped or empty SNMP v1 read-write check is tolerated only if SNMP v3
                // works. Example: read-write Skipped and v3 Unknown gives NotValid, while
                // read-write Skipped and v3 Valid continues on.
                if ((this.SnmpV1ReadWriteWorks == Common.LSCredentialStatus.NotValid
                    || this.SnmpV1ReadWriteWorks == Common.LSCredentialStatus.Skipped
                    || this.SnmpV1ReadWriteWorks == Common.LSCredentialStatus.Empty))
                {
                    if (this.SnmpV3Works != Common.LSCredentialStatus.Valid)
                    {
                        return Common.LSCredentialStatus.NotValid;
                    }
                }

                // A working SNMP v3 likewise makes up for a failed v1 read. Unlike read-write, a
                // Skipped or Empty read result is not a failure here.
                if ((this.SnmpV1ReadWorks == Common.LSCredentialStatus.NotValid))
                {
                    if (this.SnmpV3Works != Common.LSCredentialStatus.Valid)
                    {
                        return Common.LSCredentialStatus.NotValid;
                    }
                }
            }

            return Common.LSCredentialStatus.Valid;
        }

        /// <summary>Update derived status.</summary>
        public void UpdateDerivedStatus()
        {
            // Order matters. DetermineUIDeviceStatus reads HasValidCredentials and
            // IsDeviceSupported, so those two must be refreshed first.
            this.HasValidCredentials = this.DetermineIfInValidCredentials();
            this.IsDeviceSupported = this.DetermineIfSupported();
            this.IsManaged = this.DetermineIfManaged();
            this.UIAssessmentStatus = this.DetermineUIAssessmentStatus();
            this.UIDeviceStatus = this.DetermineUIDeviceStatus();
            // This must run after UIDeviceStatus is assigned, because the extended status branches
            // on it.
            this.UIDeviceStatusExtended = this.DetermineExtendedUIDeviceStatus();
        }

        private Common.UIDeviceStatusExtended DetermineExtendedUIDeviceStatus()
        {
            // Deleted devices get the same reason analysis as NotValid ones. Any UI status not
            // listed falls to NewInventory.
            switch (this.UIDeviceStatus)
            {
                case Common.UIDeviceStatus.Deleted:
                case Common.UIDeviceStatus.NotValid:
                    if (this.HostnameResolutionFailed)
                    {
                        return Common.UIDeviceStatusExtended.HostnameResolutionFailed;
                    }

                    // The order of these checks decides which single reason is shown when several
                    // apply. For example, a connectivity error hides a bad certificate, and an
                    // SNMP read failure without working v3 hides an unsupported device.
                    if (this.HasConnectivityError())
                    {
                        // Only AddressNotPingable maps to NotValidConnectivity00. Every other
                        // error status maps to NotValidConnectivity01.
                        if (this.ConnectivityStatus == Common.ConnectivityStatus.AddressNotPingable)
                        {
                            return Common.UIDeviceStatusExtended.NotValidConnectivity00;
                        }

                        return Common.UIDeviceStatusExtended.NotValidConnectivity01;
                    }
                    else if ((this.SnmpV1ReadWorks == Common.LSCredentialStatus.NotValid) && (this.SnmpV3Works != Common.LSCredentialStatus.Valid))
                    {
                        return Common.UIDeviceStatusExtended.NotValidSNMPWithoutV3;
                    }
                    else if (this.IsDeviceSupported == Common.LSSupportedStatus.NotSuported)
                    {
                        return Common.UIDeviceStatusExtended.DeviceNotSupported;
                    }
                    else if (this.CannotAccessEWS)
                    {
                        if (this.SslValidCert == Common.LSCredentialStatus.NotValid)
                        {
                            return Common.UIDeviceStatusExtended.NotValidCauseBadCert;
                        }
                        else
                        {
                            return Common.UIDeviceStatusExtended.NotValidCauseCannotReachEWS;
                        }
                    }
                    else if (((this.SnmpV1ReadWriteWorks == Common.LSCredentialStatus.NotValid)
                            || (this.SnmpV1ReadWriteWorks == Common.LSCredentialStatus.Skipped)
                            || (this.SnmpV1ReadWriteWorks == Common.LSCredentialStatus.Empty)) && (this.SnmpV3Works != Common.LSCredentialStatus.Valid))
                    {
                        return Common.UIDeviceStatusExtended.NotValidSNMPWithoutV3;
                    }
                    else if ((this.AdminCredentialWorks == Common.LSCredentialStatus.NotValid
                        || this.AdminCredentialWorks == Common.LSCredentialStatus.Skipped))
                    {
                        return Common.UIDeviceStatusExtended.NotValidAdminPass;
                    }
                    else if (!(this.IsAuthorized))
                    {
                        return Common.UIDeviceStatusExtended.Unauthorized;
                    }
                    else if (this.NotLicensedForAssessmentError)
                    {
                        return Common.UIDeviceStatusExtended.NotLicensedForAssessmentError;
                    }
                    else
                    {
                        // This is the fallback when no specific cause matches, for example when
                        // the device is NotValid only because its combined credential status is
                        // NotValid from a failed PJL, boot loader or disk encryption check.
                        return Common.UIDeviceStatusExtended.NotValidConnectivity00;
                    }

                case Common.UIDeviceStatus.NewInventory:
                    return Common.UIDeviceStatusExtended.NewInventory;
                case Common.UIDeviceStatus.Valid:
                    return Common.UIDeviceStatusExtended.Valid;
                default:
                    return Common.UIDeviceStatusExtended.NewInventory;
            }
        }

        /// <summary>Sets the device to licensed.</summary>
        public void SetToLicensed()
        {
            // The timestamp is updated on every call, even when the device was already licensed.
            this.IsLicensedWhen = DateTime.Now;
            this.IsLicensed = true;
            this.IsManaged = true;
            if (this.NotLicensedForAssessmentError)
            {
                this.NotLicensedForAssessmentError = false;
            }
        }

        /// <summary>Sets the device to unlicensed.</summary>
        public void SetToUnlicensed()
        {
            this.IsLicensedWhen = DateTime.Now;
            this.IsLicensed = false;
            // This writes the field directly. The effect is the same as the IsManaged setter,
            // which only stores the value.
            this.isManaged = false;
            if (this.NotLicensedForAssessmentError)
            {
                this.NotLicensedForAssessmentError = false;
            }
        }

        /// <summary>Searches for the first matching connection and connection.</summary>
        /// <param name="MacAddress_in">The MAC address in.</param>
        /// <param name="IpAddress_in">The IP address in.</param>
        /// <param name="connection">[out] The connection.</param>
        /// <returns>The found matching connection.</returns>
        public bool TryGetConnectionMatchingMacAndIpAddress(string MacAddress_in, string IpAddress_in, out Connection connection)
        {
            bool retStatus = false;
            connection = null;
            // This probe connection exists only for comparison. It is never added to the list.
            Connection startingConnection = new Connection(MacAddress_in, IpAddress_in);

            // The first match wins. When nothing matches, connection stays null and the method
            // returns false.
            foreach (Connection conn in this.Connections)
            {
                if (conn.EqualsIpAndMacAddresses(startingConnection))
                {
                    connection = conn;
                    retStatus = true;
                    break;
                }
            }
            return retStatus;
        }


        /// <summary>Removes the connection.</summary>
        /// <param name="c_in">    The in.</param>
        /// <param name="matchOnlyMacAddress">True to match only MAC address.</param>
        private void RemoveConnection(Connection c_in, bool matchOnlyMacAddress)
        {
            Connection connectionToDelete = new Connection();
            bool found = false;

            // Only the first match is removed. Duplicates with the same MAC or addresses stay in
            // the list.
            foreach (Connection connection in this.Connections)
            {
                if (matchOnlyMacAddress)
                {
                    if (connection.EqualsMacAddress(c_in))
                    {
                        connectionToDelete = connection;
                        found = true;
                        break;
                    }
                }
                else
                {
                    if (connection.EqualsAddresses(c_in))
                    {
                        connectionToDelete = connection;
                        found = true;
                        break;
                    }
                }
            }
            if (found)
            {
                // The index is found by reference on a temporary copy, because IList has no
                // FindIndex. Matching by reference means only the exact instance found above is
                // removed, not another connection that compares equal to it.
                this.Connections.RemoveAt(new List<Connection>(this.Connections).FindIndex(c => ReferenceEquals(c, connectionToDelete)));
                // When the removed connection was the active one, the device falls back to the
                // first remaining usable connection through ClearActiveConnection.
                if ((this.IsActiveConnectionSet()) && (this.ActiveConnectionRef.EqualsAddresses(new ConnectionReference(connectionToDelete))))
                {
                    this.ClearActiveConnection();
                }
            }
        }


        /// <summary>Removes the connection.</summary>
        /// <param name="MacAddress">The MAC address.</param>
        public void RemoveConnection(string MacAddress)
        {
            // Logged before the lookup, so the entry appears even when no connection matches.
            Common.LocksmithLog.ServiceLogger.Debug("Device - RemoveConnection(mac): " + MacAddress + " from device: " + this.IdInfoString());
            // This is a probe with an empty IP, so the lookup below matches on MAC address only.
            Connection c = new Connection(MacAddress, string.Empty);
            this.RemoveConnection(c, true);
        }


        /// <summary>Removes the connection.</summary>
        /// <param name="c">The connection.</param>
        public void RemoveConnection(Connection c)
        {
            Common.LocksmithLog.ServiceLogger.Debug("Device - RemoveConnection(connection): " + c.ConnectionInfoString() + " from device: " + this.IdInfoString());
            this.RemoveConnection(c, false);
        }


        /// <summary>Adds an or merge connection if a match isn't found.</summary>
        /// <param name="c_in">                 The in.</param>
        /// <param name="updateHostName">       true to update host name.</param>
        /// <param name="validateMacAddress">   true to validate MAC address.</param>
        /// <param name="makeActiveConnection"> true to make active connection.</param>
        public void AddOrMergeConnection(Connection c_in, bool updateHostName, bool validateMacAddress, bool makeActiveConnection)
        {
            Common.LocksmithLog.ServiceLogger.Debug("Device - AddOrMergeConnection: " + c_in.ConnectionInfoString() + "   to device: " + this.IdInfoString() + "   ok to update HostName: " + updateHostName.ToString() + "   make Active Connection: " + makeActiveConnection.ToString());
            string error;
            bool found = false;
            Connection conn = null;

            // An invalid MAC is rejected only when the caller asks for MAC validation. An invalid
            // MAC with validation off is accepted and stored.
            if (validateMacAddress)
            {
                if (!c_in.IsMacAddressValid(c_in.MacAddress))
                {
                    error = "Device - AddOrMergeConnection: Error, invalid Mac Address: " + c_in.MacAddress;
                    Common.LocksmithLog.ServiceLogger.Error(error);
                    throw new ArgumentException(error);
                }
            }

            // At least one of IP address or host name must be valid, or the call throws
            // ArgumentException before the list is touched.
            if (!c_in.IsIpAddressValid(c_in.IPAddress) && !c_in.IsHostNameValid(c_in.HostName))
            {
                error = "Device - AddOrMergeConnection: Error, invalid Ip and hostName Addresses: " + c_in.IPAddress + " hostname: " + c_in.HostName;
                Common.LocksmithLog.ServiceLogger.Error(error);
                throw new ArgumentException(error);
            }

            // The first connection is always added as-is, with no matching attempt.
            if (this.Connections.Count == 0)
            {
                Common.LocksmithLog.ServiceLogger.Debug("Device - Adding Connection: " + c_in.ConnectionInfoString());
                Connection newConn = new Connection();
                newConn.CopyFrom(c_in, false, updateHostName);
                this.connections.Add(newConn);
                conn = newConn;
                found = true;
            }
            if (!found)
            {
                if (validateMacAddress)
                {
                    // With MAC validation on, the match is by MAC only. A connection with the same
                    // IP but a different MAC is not merged and is added as a new entry below.
                    foreach (Connection con in this.Connections)
                    {
                        if (con.EqualsMacAddress(c_in))
                        {
                            con.IPAddress = c_in.IPAddress;
                            con.Port = c_in.Port;
                            // The stored host name is replaced only when allowed and when the
                            // incoming one is non-empty, so an empty value never erases a known
                            // name.
                            if (updateHostName && !c_in.HostName.Equals(string.Empty))
                            {
                                con.HostName = c_in.HostName;
                            }
                            conn = con;
                            found = true;
                            Common.LocksmithLog.ServiceLogger.Debug("Device - Adding Connection - Found via MAC -  updated connection: " + conn.ConnectionInfoString());
                            break;
                        }
                    }
                }

                // Without MAC validation the incoming connection can fill in the MAC of an
                // existing entry. That entry is found by IP (through EqualsIPAddressWithEmptyMac)
                // or, when a host name is given, by host name.
                if (!found && !validateMacAddress)
                {
                    foreach (Connection con in this.Connections)
                    {
                        if (con.EqualsIPAddressWithEmptyMac(c_in))
                        {
                            con.MacAddress = c_in.MacAddress;
                            con.Port = c_in.Port;
                            if (updateHostName && !c_in.HostName.Equals(string.Empty))
                            {
                                con.HostName = c_in.HostName;
                            }
                            conn = con;
                            found = true;
                            Common.LocksmithLog.ServiceLogger.Debug("Device - Adding Connection - Found via IP with empty Mac - updated connection: " + conn.ConnectionInfoString());
                            break;
                        }
                        else if (!c_in.HostName.Equals(string.Empty) && con.EqualsHostName(c_in))
                        {
                            con.MacAddress = c_in.MacAddress;
                            con.Port = c_in.Port;
                            conn = con;
                            if (updateHostName && !c_in.HostName.Equals(string.Empty))
                            {
                                con.HostName = c_in.HostName;
                            }
                            found = true;
                            Common.LocksmithLog.ServiceLogger.Debug("Device - Adding Connection - Found via IP with empty Mac - updated connection: " + conn.ConnectionInfoString());
                            break;
                        }
                    }
                }
            }

            if (!found)
            {
                Connection newConn = new Connection();
                newConn.CopyFrom(c_in, false, updateHostName);
                this.connections.Add(newConn);
                conn = newConn;
                Common.LocksmithLog.ServiceLogger.Debug("Device - Adding Connection - Not found - Adding connection: " + conn.ConnectionInfoString());
            }
            if (makeActiveConnection && conn != null)
            {
                // When host name updates are not allowed, the connection takes the device's
                // current host name. The ActiveConnectionRef setter below then copies that same
                // name back, so the device's host name stays unchanged.
                if (!updateHostName)
                {
                    conn.HostName = this.HostName;
                }
                this.ActiveConnectionRef = new ConnectionReference(conn);
                Common.LocksmithLog.ServiceLogger.Debug("Device Setting Active connection to: " + (conn != null ? conn.ConnectionInfoString() : string.Empty)
                    + " for device: " + this.IdInfoString());
            }
        }


        /// <summary>Clears the active connection.</summary>
        public void ClearActiveConnection()
        {
            // Fields are cleared before the fallback search, so they end up empty when no usable
            // connection exists.
            ActiveConnectionRef = new ConnectionReference();
            this.IPAddress = string.Empty;
            this.MacAddress = string.Empty;
            HostName = string.Empty;
            Port = 0;
            // NetworkAddress must be cleared explicitly. The IPAddress and HostName setters above
            // leave it in place because a host name was still set when the IP was cleared, and an
            // empty host name does not touch it.
            NetworkAddress = string.Empty;
            // Only the device fields are filled from the fallback connection. ActiveConnectionRef
            // stays empty, so IsActiveConnectionSet remains false.
            foreach (Connection c in Connections)
            {
                if (!c.IsEmpty() && c.State == Common.State.Active)
                {
                    // The IP is set while the host name is still empty, so NetworkAddress first
                    // takes the IP. The host name line then replaces it when it is non-empty.
                    this.IPAddress = c.IPAddress;
                    this.MacAddress = c.MacAddress;
                    HostName = c.HostName;
                    Port = c.Port;
                    break;
                }
            }
        }


        /// <summary>Resets the device supported flags and time.</summary>
        public void ResetDeviceSupportedFlagsAndTime()
        {
            this.networkModelIsSupported = Common.LSSupportedStatus.Unknown;
            this.modelIsSupported = Common.LSSupportedStatus.Unknown;
            this.fwIsSupported = Common.LSSupportedStatus.Unknown;
            this.networkFWIsSupported = Common.LSSupportedStatus.Unknown;
            // MaxValue marks the support check as never done. After this reset,
            // DetermineIfSupported returns Unknown.
            this.isSupportedUpdatedWhen = DateTime.MaxValue;
        }


        /// <summary>Sets the device supported OK flags and time.</summary>
        public void SetDeviceSupportedOKFlagsAndTime()
        {
            this.networkModelIsSupported = Common.LSSupportedStatus.Supported;
            this.modelIsSupported = Common.LSSupportedStatus.Supported;
            this.fwIsSupported = Common.LSSupportedStatus.Supported;
            this.networkFWIsSupported = Common.LSSupportedStatus.Supported;
            // After this call, DetermineIfSupported returns Supported until some flag is changed.
            this.isSupportedUpdatedWhen = DateTime.Now;
        }


        /// <summary>Query if we the device has matching connection.</summary>
        /// <param name="connectionRef">The connection reference.</param>
        /// <returns>True if we have matching connection, false if not.</returns>
        public bool HasMatchingConnection(ConnectionReference connectionRef)
        {
            Common.LocksmithLog.ServiceLogger.Debug("Device - HasMatchingConnection : " + connectionRef.ConnectionInfoString()
                + " for device: " + this.ConnectionInfoString());
            foreach (Connection connection in this.Connections)
            {
                // Inactive connections are ignored even when their addresses match.
                if (connection.IsActive() && connection.EqualsAddresses(connectionRef))
                {
                    Common.LocksmithLog.ServiceLogger.Debug("Device - HasMatchingConnection -- Found Matching Connection ");
                    return true;
                }
            }
            Common.LocksmithLog.ServiceLogger.Debug("Device - HasMatchingConnection -- NO matching Connection ");
            return false;
        }


        /// <summary>Query if serialNumberIn is valid serial number.</summary>
        /// <param name="serialNumberIn">The serial number in.</param>
        /// <returns>true if valid serial number, false if not.</returns>
        public static bool IsValidSerialNumber(string serialNumberIn)
        {
            // Null, blank and whitespace-only values are rejected, and so is the literal string of
            // ten X's after trimming. For example, " XXXXXXXXXX " is invalid.
            if (serialNumberIn != null && !serialNumberIn.Trim().Equals(string.Empty) && !(serialNumberIn.Trim().Equals("XXXXXXXXXX")))
            {
                return true;
            }
            return false;
        }


        /// <summary>Query if modelIn is valid model.</summary>
        /// <param name="modelIn">The model in.</param>
        /// <returns>true if valid model, false if not.</returns>
        public static bool IsValidModel(string modelIn)
        {
            if (modelIn != null && !modelIn.Trim().Equals(string.Empty))
            {
                return true;
            }
            return false;
        }


        /// <summary>Query if this object has valid serial number and model.</summary>
        /// <returns>true if valid serial number and model, false if not.</returns>
        public bool HasValidSerialNumberAndModel()
        {
            return (Device.IsValidModel(this.model) && Device.IsValidSerialNumber(this.serialNumber));
        }


        /// <summary>Updates the valid serial number and model described by serialNumber_in.</summary>
        /// <param name="serialNumber_in">The serial number in.</param>
        /// <param name="model_in">       The model in.</param>
        public void UpdateValidSerialNumberAndModel(string serialNumber_in, string model_in)
        {
            // Both arguments must be non-null, because Trim runs before the validity checks. Each
            // value is applied on its own: an invalid serial number does not stop a valid model
            // being set, and the other way round.
            string tempSerialNumber = serialNumber_in.Trim();
            string strTempModel = model_in.Trim();
            if (Device.IsValidSerialNumber(tempSerialNumber))
            {
                SerialNumber = tempSerialNumber;
                Common.LocksmithLog.ServiceLogger.Debug("Device UpdateValidSerialNumberAndModel - Setting serial#: " + tempSerialNumber);
            }

            if (Device.IsValidModel(strTempModel))
            {
                this.Model = strTempModel;
                Common.LocksmithLog.ServiceLogger.Debug("Device UpdateValidSerialNumberAndModel - Setting model: " + strTempModel);
            }
        }


        /// <summary>See <see cref="M:System.Object.GetHashCode()"/>. HashCode is a requirement of the NHibernate framework.</summary>
        /// <returns>See <see cref="M:System.Object.GetHashCode()"/>.</returns>
        public override int GetHashCode()
        {
            // The hash depends only on ID. Changing ID while the device sits in a hashed
            // collection makes it unfindable there.
            return id.GetHashCode();
        }


        /// <summary>Checks if two hashable objects are equivalent.</summary>
        /// <param name="o">An Object which contains the hasCode to compare against this object's hashCode.</param>
        /// <returns>true if the two hashCodes are the same, false if they are not.</returns>
        public override bool Equals(object o)
        {
            // Equality requires the exact same runtime type and the same ID. Every other field is
            // ignored, so two copies with different data but the same ID are equal.
            if (o == null || this.GetType() != o.GetType())
            {
                return false;
            }
            if (!this.id.Equals(((Device)o).ID))
            {
                return false;
            }
            return true;
        }


        /// <summary>Saves this object and handles database stale data.</summary>
        public override void Save()
        {
            Common.LocksmithLog.ServiceLogger.Debug(" *** Saving Device: " + this.IdInfoString());

            // Derived statuses are recomputed before every save so the stored UI and support
            // fields match the raw check results. Retries copy these already computed values.
            UpdateDerivedStatus();
            Save(this, 0);
        }


        /// <summary>Saves the specified object and handles database stale data.</summary>
        /// <param name="o">The object to save.</param>
        /// <param name="cnt">The counter.</param>
        public virtual void Save(Device o, int cnt)
        {
            try
            {
                base.Save(o);

                if (cnt > 0)
                {
                    string strmessage = 
                        "*** Successful recovered from Database Stale Data error - saving Device: "
                        + o.Model + " serial#: " + o.serialNumber;
                    Common.LocksmithLog.ServiceLogger.Debug(strmessage);
                }
            }
            catch (LocksmithCore.ExceptionDatabaseConnection)
            {
                throw;
            }
            catch (LocksmithCore.ExceptionDatabaseFull)
            {
                throw;
            }
            catch (LocksmithCore.ExceptionDatabaseStaleData sdex)
            {
                // A new session replaces the one that raised the stale data error, before the
                // current row is read again.
                o.DB = new DBSession();

                // Attempts run with cnt 0, 1 and 2, so a device gets the first save plus at most
                // two retries. The third stale data error is logged and rethrown.
                if (cnt < 2)
                {
                    string debugMessage = 
                        "Warning - Database Stale Data error saving Device object :" + o.ID.ToString() 
                        + ": to database (Retry# " + cnt.ToString() + ") Reason: " + sdex.Message;
                    Common.LocksmithLog.ServiceLogger.Debug(debugMessage);

                    //Get the latest device from teh DB
                    Device currentDeviceFromDB = (Device)Get(o.ID, typeof(Device));

                    //check if device is deleted before saving. Two instances of Service Processors handling the same device
                    //could cause stale data issues like this.
                    if (currentDeviceFromDB.State != Common.State.Abandoned && currentDeviceFromDB.State != Common.State.Deleted)
                    {
                        // The caller's values are copied onto the freshly loaded row with
                        // copyVersionFlag false. The retry therefore saves under the database's
                        // current version, while the ID still matches.
                        currentDeviceFromDB.CopyFrom(o, false, true);
                        // A stale data error from this nested save leaves this catch block and
                        // reaches the caller. Only the nested call's own handler retries it.
                        Save(currentDeviceFromDB, cnt = cnt + 1);
                    }
                    else
                    {
                        // No exception is raised in this case. The caller sees a normal return
                        // even though nothing was written.
                        Common.LocksmithLog.ServiceLogger.Warn("*** Trying to save a device that was deleted by someone else skipping save: " + o.IPAddress);
                    }
                }
                else
                {
                    string strmessage = "Error saving Device object :" + o.ID.ToString() + ": to database - Exception Database Stale Data.  Reason: " + sdex.Message;
                    Common.LocksmithLog.ServiceLogger.Error(strmessage);
                    //I Log this to the event log because the bottom layers warn in the debug log.
                    EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", strmessage, EventLogEntryType.Error);
                    throw;
                }
            }
        }


        /// <summary>Specifies the string to display similar to the ToString method. This is primarily used for debugging.</summary>
        /// <returns>The string to display.</returns>
        public string IdInfoString()
        {
            // Built from the fields directly, so no setter side effects apply. This is used in log
            // lines.
            string infoString = " " + ipAddress + " " + Name + " serial#: " + serialNumber + " model: " + model;
            return infoString;
        }


        /// <summary>Specifies the connection information display string similar to the ToString method. This is primarily used for debugging.</summary>
        /// <returns>The display string.</returns>
        public string ConnectionInfoString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (Connection conn in Connections)
            {
                stringBuilder.Append(conn.ConnectionInfoString());
                // Every connection is followed by a separator, and the active connection is
                // appended last, empty when not set.
                stringBuilder.Append(" | ");
            }
            stringBuilder.Append(" ActiveConnection: ").Append(ActiveConnectionInfoString());
            return stringBuilder.ToString();
        }


        /// <summary>Searches for the first ip connection.</summary>
        /// <returns>The found ip connection.</returns>
        public string FirstIpConnection()
        {
            foreach (Connection conn in Connections)
            {
                // Only active connections with a valid IP count. The result is empty when there is
                // none.
                if (conn.IsActive() && conn.IsIpAddressValid(conn.IPAddress))
                {
                    return conn.IPAddress;
                }
            }
            return string.Empty;
        }

        public string ActiveConnectionInfoString()
        {
            if (IsActiveConnectionSet())
            {
                return ActiveConnectionRef.ConnectionInfoString();
            }
            return string.Empty;
        }

        public bool IsActiveConnectionSet()
        {
            // A null reference and an empty reference both count as not set.
            if (this.ActiveConnectionRef != null && !this.ActiveConnectionRef.IsEmpty())
            {
                return true;
            }
            return false;
        }

        public string GetActiveConnectionIPAddress()
        {
            // A reference with an invalid IP is treated the same as no active connection, and a
            // warning is logged.
            if (IsActiveConnectionSet() && IsIpAddressValid(this.ActiveConnectionRef.ConnectionRefIPAddress))
            {
                return ActiveConnectionRef.ConnectionRefIPAddress;
            }
            Common.LocksmithLog.ServiceLogger.Warn("Device - GetActiveConnectionIPAddress: Not set");
            return string.Empty;
        }

        public string GetActiveConnectionMacAddress()
        {
            if (IsActiveConnectionSet() && IsMacAddressValid(ActiveConnectionRef.ConnectionRefMacAddress))
            {
                return ActiveConnectionRef.ConnectionRefMacAddress;
            }
            Common.LocksmithLog.ServiceLogger.Warn("Device - GetActiveConnectionMacAddress: Not set");
            return string.Empty;
        }

        public string GetActiveConnectionHostName()
        {
            // Unlike the IP and MAC getters, the host name is returned without any validity check.
            if (IsActiveConnectionSet())
            {
                return ActiveConnectionRef.ConnectionRefHostName;
            }
            Common.LocksmithLog.ServiceLogger.Warn("Device - GetActiveConnectionHostName: Not set");
            return string.Empty;
        }

        public bool HasHostName()
        {
            // Null and empty both count as having no host name.
            if (hostName == null || hostName.Equals(string.Empty) || hostName.Length == 0)
            {
                return false;
            }
            return true;
        }

        public bool WasSuccessfullyAssessed()
        {
            // Unknown connectivity counts as good here. A device with an assessment time and
            // unchecked connectivity therefore reports as assessed.
            if (HasGoodConnectivity() || SuccessfullyConnected)
            {   // has been tested (i.e. not the default 1/1/9999 value)
                // and has a positive status of Assessed, Assessed With Recommendations or Device Not Supported
                if (LastAssessed.CompareTo(DateTime.MaxValue.AddDays(-1)) < 0)
                {
                    return true;
                }
            }
            return false;
        }

        public bool UnableToAccessError()
        {
            switch (this.connectivityStatus)
            {
                // Both not-pingable statuses count as unable to access. Other error statuses do
                // not.
                case Common.ConnectivityStatus.AddressNotPingableAndTimeOut: //set but not reported in Results
                case Common.ConnectivityStatus.AddressNotPingable:
                    return true;
                default:
                    return false;
            }
        }

        public bool HasGoodConnectivity()
        {
            switch (this.connectivityStatus)
            {
                case Common.ConnectivityStatus.Good:
                // Unknown is treated as good, the opposite of HasConnectivityError.
                case Common.ConnectivityStatus.Unknown:
                    return true;
                default:
                    return false;
            }
        }

        public void ResetCredentialStatus()
        {
            // Only the statuses are reset. The matching When timestamps keep their values.
            // Afterwards the combined credential status evaluates to Unknown.
            this.adminCredentialWorks = Common.LSCredentialStatus.Unknown;
            this.snmpV1ReadWorks = Common.LSCredentialStatus.Unknown;
            this.snmpV1ReadWriteWorks = Common.LSCredentialStatus.Unknown;
            this.snmpV3Works = Common.LSCredentialStatus.Unknown;
            this.pjlCredentialWorks = Common.LSCredentialStatus.Unknown;
            this.bootLoaderCredentialWorks = Common.LSCredentialStatus.Unknown;
            this.diskEncryptionCredentialWorks = Common.LSCredentialStatus.Unknown;
        }


        #region Main Object Properties

        /// <summary>Gets or sets the identifier.</summary>
        /// <value>The identifier.</value>
        public virtual System.Guid ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }


        /// <summary>Gets or sets the database version.</summary>
        /// <value>The database version.</value>
        public virtual long DBVersion
        {
            get
            {
                return dbVersion;
            }
            set
            {
                dbVersion = value;
            }
        }

        /// <summary>Gets or sets the state.</summary>
        /// <value>The state.</value>
        public virtual Common.State State
        {
            get
            {
                return this.state;
            }
            set
            {
                this.state = value;
            }
        }

        /// <summary>Gets or sets the connections.</summary>
        /// <value>The connections.</value>
        public virtual IList<Connection> Connections
        {
            get
            {
                return this.connections;
            }
            set
            {
                this.connections = value;
            }
        }

        /// <summary>Gets or sets the  name.</summary>
        /// <value>The  name.</value>
        public virtual string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                // Name is capped at the same 80-character limit as the serial number.
                this.name = base.TruncateString(MAX_DB_STRING_SERIAL_NUMBER, value, false, "Device - name");
            }
        }

        /// <summary>Gets or sets the last name of the assessed policy.</summary>
        /// <value>The name of the last assessed policy.</value>
        public virtual string LastAssessedPolicyName
        {
            get
            {
                return this.lastAssessedPolicyName;
            }
            set
            {
                this.lastAssessedPolicyName = base.TruncateString(MAX_DB_STRING_SERIAL_NUMBER, value, false, "Device - LastAssessedPolicyName");
            }
        }

        /// <summary>Gets or sets the identifier of the last assessed policy.</summary>
        /// <value>The les identifier of the last assessed policy.</value>
        public virtual System.Guid LastAssessedPolicyId
        {
            get
            {
                return this.lastAssessedPolicyId;
            }
            set
            {
                this.lastAssessedPolicyId = value;
            }
        }

        /// <summary>Gets or sets the server reference.</summary>
        /// <value>The server reference.</value>
        public virtual ServerReference ServerRef
        {
            get
            {
                return this.serverRef;
            }
            set
            {
                this.serverRef = value;
            }
        }

        /// <summary>Gets or sets the last time the device was assessed.</summary>
        /// <value>The last time assessed.</value>
        public virtual DateTime LastAssessed
        {
            get
            {
                return this.lastAssessed;
            }
            set
            {
                this.lastAssessed = value;
            }
        }

        /// <summary>Gets or sets the connectivity status.</summary>
        /// <value>The connectivity status.</value>
        public virtual Common.ConnectivityStatus ConnectivityStatus
        {
            get
            {
                return this.connectivityStatus;
            }
            set
            {
                // Any assignment of Good or Unknown also forces SuccessfullyConnected to true. No
                // value ever clears it here, so a later error status leaves the flag as it was.
                this.connectivityStatus = value;
                if (this.HasGoodConnectivity())
                {
                    this.SuccessfullyConnected = true;
                }
            }
        }

        /// <summary>Gets or sets the maximum assessment status.</summary>
        /// <value>The maximum assessment status.</value>
        public virtual Common.MaxAssessmentStatus MaxAssessmentStatus
        {
            get
            {
                return this.maxAssessmentStatus;
            }
            set
            {
                this.maxAssessmentStatus = value;
            }
        }

        /// <summary>Gets or sets the number of recommendations.</summary>
        /// <value>The number of recommendations.</value>
        public virtual int NumberRecommendations
        {
            get
            {
                return this.numberRecommendations;
            }
            set
            {
                this.numberRecommendations = value;
            }
        }

        /// <summary>Gets or sets a value indicating whether the device was successfully connected.</summary>
        /// <value>true if device was successfully connected, false if not.</value>
        public virtual bool SuccessfullyConnected
        {
            get
            {
                return this.successfullyConnected;
            }
            set
            {
                this.successfullyConnected = value;
            }
        }

        /// <summary>Gets or sets the serial number.</summary>
        /// <value>The serial number.</value>
        public virtual string SerialNumber
        {
            get
            {
                return this.serialNumber;
            }
            set
            {
                this.serialNumber = base.TruncateString(MAX_DB_STRING_SERIAL_NUMBER, value, false, "Device - serial number");
            }
        }

        /// <summary>Gets or sets the model.</summary>
        /// <value>The model.</value>
        public virtual string Model
        {
            get
            {
                return this.model;
            }
            set
            {
                // Model is capped at 256 characters.
                this.model = base.TruncateString(256, value, false, "Device - model");
            }
        }

        /// <summary>Sets the active connection.</summary>
        /// <value>The active connection.</value>
        public virtual Connection ActiveConnection
        {
            set
            {
                // This writes the field directly and bypasses the ActiveConnectionRef setter. The
                // device's IP, MAC, host name and port therefore stay as they were, and an empty
                // connection is ignored.
                if (!value.IsEmpty())
                {
                    this.activeConnectionRef = new ConnectionReference(value);
                }
            }
        }

        /// <summary>Gets or sets the active connection ref.</summary>
        /// <value>The active connection ref.</value>
        public virtual ConnectionReference ActiveConnectionRef
        {
            get
            {
                return this.activeConnectionRef;
            }
            set
            {
                // Assigning null or an empty reference stores it but leaves IP, MAC, host name and
                // port untouched. Only a non-empty reference pushes its addresses onto the device
                // fields.
                this.activeConnectionRef = value;
                if (activeConnectionRef != null && !activeConnectionRef.IsEmpty())
                {
                    this.IPAddress = this.activeConnectionRef.ConnectionRefIPAddress;
                    this.MacAddress = this.activeConnectionRef.ConnectionRefMacAddress;
                    this.HostName = this.activeConnectionRef.ConnectionRefHostName;
                    this.Port = this.activeConnectionRef.ConnectionRefPort;
                }
            }
        }

        /// <summary>Gets or sets the ip address.</summary>
        /// <value>The ip address.</value>
        public virtual string IPAddress
        {
            get
            {
                return this.ipAddress;
            }
            set
            {
                this.ipAddress = base.TruncateString(256, value, true, "Device - IPAddress");
                // The network address follows the IP only while there is no host name. With a host
                // name set, that name keeps priority in NetworkAddress.
                if (!this.HasHostName())
                {
                    this.NetworkAddress = this.ipAddress;
                }
            }
        }

        /// <summary>Gets or sets the MAC address.</summary>
        /// <value>The MAC address.</value>
        public virtual string MacAddress
        {
            get
            {
                return this.macAddress;
            }
            set
            {
                // MAC address is capped at 20 characters.
                this.macAddress = base.TruncateString(20, value, true, "Device - MacAddress");
            }
        }

        /// <summary>Gets or sets the network address.</summary>
        /// <value>The network address.</value>
        public virtual string NetworkAddress
        {
            get
            {
                return this.networkAddress;
            }
            set
            {
                int MAX_DB_STRING_NETWORK_ADDRESS = 256;
                this.networkAddress = base.TruncateString(MAX_DB_STRING_NETWORK_ADDRESS, value, true, "Device - networkAddress");
            }
        }

        /// <summary>Gets or sets the name of the host.</summary>
        /// <value>The name of the host.</value>
        public virtual string HostName
        {
            get
            {
                return this.hostName;
            }
            set
            {
                this.hostName = base.TruncateString(256, value, false, "Device - hostname");

                // An empty host name leaves NetworkAddress unchanged. It is not reset back to the
                // IP address.
                if (HasHostName())
                {
                    this.NetworkAddress = this.hostName;
                }
            }
        }

        /// <summary>Gets or sets the port.</summary>
        /// <value>The port.</value>
        public virtual int Port
        {
            get
            {
                return this.port;
            }
            set
            {
                this.port = value;
            }
        }

        /// <summary>Gets or sets the group membership.</summary>
        /// <value>The group membership.</value>
        public virtual string GroupMembership
        {
            get
            {
                return groupMembership;
            }
            set
            {
                groupMembership = value;
            }
        }

        /// <summary>Gets or sets the network model.</summary>
        /// <value>The network model.</value>
        public virtual string NetworkModel
        {
            get
            {
                return this.networkModel;
            }
            set
            {
                this.networkModel = base.TruncateString(256, value, false, "Device - NetworkModel");
            }
        }

        /// <summary>Gets or sets the version of the network f.</summary>
        /// <value>The network f version.</value>
        public virtual string NetworkFWVersion
        {
            get
            {
                return this.networkFWVersion;
            }
            set
            {
                this.networkFWVersion = base.TruncateString(MAX_DB_STRING_SERIAL_NUMBER, value, false, "Device - networkFWVersion");
            }
        }

        /// <summary>Gets or sets the name of the device host.</summary>
        /// <value>The name of the device host.</value>
        public virtual string DeviceHostName
        {
            get
            {
                return this.deviceHostName;
            }
            set
            {
                // Unlike HostName, this is stored without truncation and has no effect on
                // NetworkAddress.
                this.deviceHostName = value;
            }
        }

        /// <summary>Gets or sets the version of the device f.</summary>
        /// <value>The device f version.</value>
        public virtual string DeviceFWVersion
        {
            get
            {
                return this.deviceFWVersion;
            }
            set
            {
                this.deviceFWVersion = base.TruncateString(MAX_DB_STRING_SERIAL_NUMBER, value, false, "Device - deviceFWVersion");
            }
        }

        /// <summary>Gets or sets the credentials.</summary>
        /// <value>The credentials.</value>
        public virtual Credentials Credentials
        {
            get
            {
                return this.credentials;
            }
            set
            {
                this.credentials = value;
            }
        }


        /// <summary>Gets or sets a value indicating whether this object has credentials set.</summary>
        /// <value>true if this object has credentials set, false if not.</value>
        public virtual bool HasCredentialsSet
        {
            get
            {
                return this.hasCredentialsSet;
            }
            set
            {
                this.hasCredentialsSet = value;
            }
        }

        /// <summary>Gets or sets a value indicating whether this object is managed.</summary>
        /// <value>true if this object is managed, false if not.</value>
        public virtual bool IsManaged
        {
            get
            {
                return this.isManaged;
            }
            set
            {
                this.isManaged = value;
            }
        }

        /// <summary>Gets or sets the has valid credentials.</summary>
        /// <value>The has valid credentials.</value>
        public virtual Common.LSCredentialStatus HasValidCredentials
        {
            get
            {
                return this.hasValidCredentials;
            }
            set
            {
                this.hasValidCredentials = value;
            }
        }

        /// <summary>Gets or sets the is device supported.</summary>
        /// <value>The is device supported.</value>
        public virtual Common.LSSupportedStatus IsDeviceSupported
        {
            get
            {
                return this.isDeviceSupported;
            }
            set
            {
                this.isDeviceSupported = value;
            }
        }

        /// <summary>Gets or sets the network model is supported.</summary>
        /// <value>The network model is supported.</value>
        public virtual Common.LSSupportedStatus NetworkModelIsSupported
        {
            get
            {
                return this.networkModelIsSupported;
            }
            set
            {
                this.networkModelIsSupported = value;
            }
        }

        /// <summary>Gets or sets the model is supported.</summary>
        /// <value>The model is supported.</value>
        public virtual Common.LSSupportedStatus ModelIsSupported
        {
            get
            {
                return this.modelIsSupported;
            }
            set
            {
                this.modelIsSupported = value;
            }
        }

        /// <summary>Gets or sets the is FW supported.</summary>
        /// <value>The is FW supported.</value>
        public virtual Common.LSSupportedStatus FWIsSupported
        {
            get
            {
                return this.fwIsSupported;
            }
            set
            {
                this.fwIsSupported = value;
            }
        }

        /// <summary>Gets or sets the is network FW supported.</summary>
        /// <value>The is network FW supported.</value>
        public virtual Common.LSSupportedStatus NetworkFWIsSupported
        {
            get
            {
                return this.networkFWIsSupported;
            }
            set
            {
                this.networkFWIsSupported = value;
            }
        }

        /// <summary>Gets or sets a value indicating whether this object was hdap discovered.</summary>
        /// <value>true if this object was HDAP discovered, false if not.</value>
        public virtual bool WasHdapDiscovered
        {
            get
            {
                return this.wasHdapDiscovered;
            }
            set
            {
                this.wasHdapDiscovered = value;
            }
        }


        /// <summary>Gets or sets a value indicating whether this object is licensed.</summary>
        /// <value>true if this object is licensed, false if not.</value>
        public virtual bool IsLicensed
        {
            get
            {
                return this.isLicensed;
            }
            set
            {
                this.isLicensed = value;
            }
        }

        /// <summary>Gets or sets a value indicating whether this object is authorized.</summary>
        /// <value>true if this object is authorized, false if not.</value>
        public virtual bool IsAuthorized
        {
            get
            {
                return this.isAuthorized;
            }
            set
            {
                this.isAuthorized = value;
            }
        }

        /// <summary>Gets or sets a value indicating whether not licensed for assessment error.</summary>
        /// <value>true if not licensed for assessment error, false if not.</value>
        public virtual bool NotLicensedForAssessmentError
        {
            get
            {
                return this.notLicensedForAssessmentError;
            }
            set
            {
                this.notLicensedForAssessmentError = value;
            }
        }

        /// <summary>Gets or sets a value indicating whether the cannot access ews.</summary>
        /// <value>true if cannot access ews, false if not.</value>
        public virtual bool CannotAccessEWS
        {
            get
            {
                return this.cannotAccessEWS;
            }
            set
            {
                this.cannotAccessEWS = value;
            }
        }

        /// <summary>Gets or sets when is supported becomes updated.</summary>
        /// <value>When is supported updated.</value>
        public virtual DateTime IsSupportedUpdatedWhen
        {
            get
            {
                return this.isSupportedUpdatedWhen;
            }
            set
            {
                this.isSupportedUpdatedWhen = value;
            }
        }

        /// <summary>Gets or sets when was hdap discovered.</summary>
        /// <value>When was hdap discovered.</value>
        public virtual DateTime WasHdapDiscoveredWhen
        {
            get
            {
                return this.wasHdapDiscoveredWhen;
            }
            set
            {
                this.wasHdapDiscoveredWhen = value;
            }
        }

        /// <summary>Gets or sets the creation time.</summary>
        /// <value>The creation time.</value>
        public virtual DateTime CreationTime
        {
            get
            {
                return this.creationTime;
            }
            set
            {
                this.creationTime = value;
            }
        }

        /// <summary>Gets or sets when is licensed.</summary>
        /// <value>When is licensed.</value>
        public virtual DateTime IsLicensedWhen
        {
            get
            {
                return this.isLicensedWhen;
            }
            set
            {
                this.isLicensedWhen = value;
            }
        }

        /// <summary>Gets or sets when is authorized.</summary>
        /// <value>When is authorized.</value>
        public virtual DateTime IsAuthorizedWhen
        {
            get
            {
                return this.isAuthorizedWhen;
            }
            set
            {
                this.isAuthorizedWhen = value;
            }
        }

        /// <summary>Gets or sets when has credentials set.</summary>
        /// <value>When has credentials set.</value>
        public virtual DateTime HasCredentialsSetWhen
        {
            get
            {
                return this.hasCredentialsSetWhen;
            }
            set
            {
                this.hasCredentialsSetWhen = value;
            }
        }

        /// <summary>Gets or sets when successfully connected.</summary>
        /// <value>When successfully connected.</value>
        public virtual DateTime SuccessfullyConnectedWhen
        {
            get
            {
                return this.successfullyConnectedWhen;
            }
            set
            {
                this.successfullyConnectedWhen = value;
            }
        }

        /// <summary>Gets or sets when admin credential works.</summary>
        /// <value>When admin credential works.</value>
        public virtual DateTime AdminCredentialWorksWhen
        {
            get
            {
                return this.adminCredentialWorksWhen;
            }
            set
            {
                this.adminCredentialWorksWhen = value;
            }
        }

        /// <summary>Gets or sets when snm p version 1 read works.</summary>
        /// <value>When snm p version 1 read works.</value>
        public virtual DateTime SnmpV1ReadWorksWhen
        {
            get
            {
                return this.snmpV1ReadWorksWhen;
            }
            set
            {
                this.snmpV1ReadWorksWhen = value;
            }
        }

        /// <summary>Gets or sets when snm p version 1 read write works.</summary>
        /// <value>When snm p version 1 read write works.</value>
        public virtual DateTime SnmpV1ReadWriteWorksWhen
        {
            get
            {
                return this.snmpV1ReadWriteWorksWhen;
            }
            set
            {
                this.snmpV1ReadWriteWorksWhen = value;
            }
        }

        /// <summary>Gets or sets when snm p version 3 works.</summary>
        /// <value>When snm p version 3 works.</value>
        public virtual DateTime SnmpV3WorksWhen
        {
            get
            {
                return this.snmpV3WorksWhen;
            }
            set
            {
                this.snmpV3WorksWhen = value;
            }
        }

        /// <summary>Gets or sets when PJL credential works.</summary>
        /// <value>When PJL credential works.</value>
        public virtual DateTime PjlCredentialWorksWhen
        {
            get
            {
                return this.pjlCredentialWorksWhen;
            }
            set
            {
                this.pjlCredentialWorksWhen = value;
            }
        }

        /// <summary>Gets or sets when boot loader credential works.</summary>
        /// <value>When boot loader credential works.</value>
        public virtual DateTime BootLoaderCredentialWorksWhen
        {
            get
            {
                return this.bootLoaderCredentialWorksWhen;
            }
            set
            {
                this.bootLoaderCredentialWorksWhen = value;
            }
        }

        /// <summary>Gets or sets when disk encryption credential works.</summary>
        /// <value>When disk encryption credential works.</value>
        public virtual DateTime DiskEncryptionCredentialWorksWhen
        {
            get
            {
                return this.diskEncryptionCredentialWorksWhen;
            }
            set
            {
                this.diskEncryptionCredentialWorksWhen = value;
            }
        }

        /// <summary>Gets or sets the when deleted.</summary>
        /// <value>When deleted.</value>
        public virtual DateTime WhenDeleted
        {
            get
            {
                return this.whenDeleted;
            }
            set
            {
                this.whenDeleted = value;
            }
        }

        /// <summary>Gets or sets the admin credential works.</summary>
        /// <value>The admin credential works.</value>
        public virtual Common.LSCredentialStatus AdminCredentialWorks
        {
            get
            {
                return this.adminCredentialWorks;
            }
            set
            {
                this.adminCredentialWorks = value;
            }
        }

        /// <summary>Gets or sets the snm p version 1 read works.</summary>
        /// <value>The snm p version 1 read works.</value>
        public virtual Common.LSCredentialStatus SnmpV1ReadWorks
        {
            get
            {
                return this.snmpV1ReadWorks;
            }
            set
            {
                this.snmpV1ReadWorks = value;
            }
        }

        /// <summary>Gets or sets the snm p version 1 read write works.</summary>
        /// <value>The snm p version 1 read write works.</value>
        public virtual Common.LSCredentialStatus SnmpV1ReadWriteWorks
        {
            get
            {
                return this.snmpV1ReadWriteWorks;
            }
            set
            {
                this.snmpV1ReadWriteWorks = value;
            }
        }

        /// <summary>Gets or sets the snm p version 3 works.</summary>
        /// <value>The snm p version 3 works.</value>
        public virtual Common.LSCredentialStatus SnmpV3Works
        {
            get
            {
                return this.snmpV3Works;
            }
            set
            {
                this.snmpV3Works = value;
            }
        }

        /// <summary>Gets or sets the PJL credential works.</summary>
        /// <value>The PJL credential works.</value>
        public virtual Common.LSCredentialStatus PjlCredentialWorks
        {
            get
            {
                return this.pjlCredentialWorks;
            }
            set
            {
                this.pjlCredentialWorks = value;
            }
        }

        /// <summary>Gets or sets the boot loader credential works.</summary>
        /// <value>The boot loader credential works.</value>
        public virtual Common.LSCredentialStatus BootLoaderCredentialWorks
        {
            get
            {
                return this.bootLoaderCredentialWorks;
            }
            set
            {
                this.bootLoaderCredentialWorks = value;
            }
        }

        /// <summary>Gets or sets the disk encryption credential works.</summary>
        /// <value>The disk encryption credential works.</value>
        public virtual Common.LSCredentialStatus DiskEncryptionCredentialWorks
        {
            get
            {
                return this.diskEncryptionCredentialWorks;
            }
            set
            {
                this.diskEncryptionCredentialWorks = value;
            }
        }


        /// <summary>Gets or sets the UI device status.</summary>
        /// <value>The UI device status.</value>
        public virtual Common.UIDeviceStatus UIDeviceStatus
        {
            get
            {
                return this.uiDeviceStatus;
            }
            set
            {
                this.uiDeviceStatus = value;
            }
        }


        /// <summary>Gets or sets the UI device status extended.</summary>
        /// <value>The UI device status extended.</value>
        public virtual Common.UIDeviceStatusExtended UIDeviceStatusExtended
        {
            get
            {
                return this.uiDeviceStatusExtended;
            }
            set
            {
                this.uiDeviceStatusExtended = value;
            }
        }

        /// <summary>Gets or sets the UI assessment status.</summary>
        /// <value>The UI assessment status.</value>
        public virtual Common.UIAssessmentStatus UIAssessmentStatus
        {
            get
            {
                return this.uiAssessmentStatus;
            }
            set
            {
                this.uiAssessmentStatus = value;
            }
        }
        /// <summary>Gets or sets a value indicating whether this object is new device.</summary>
        /// <value>true if this object is new device, false if not.</value>
        public virtual bool IsNewDevice
        {
            get
            {
                return this.isNewDevice;
            }
            set
            {
                this.isNewDevice = value;
            }
        }

        /// <summary>Gets or sets the last time the changed when.</summary>
        /// <value>The last changed when.</value>
        public virtual DateTime LastChangedWhen
        {
            get
            {
                return this.lastChangedWhen;
            }
            set
            {
                this.lastChangedWhen = value;
            }
        }

        /// <summary>Gets or sets the hostname resolution failed.</summary>
        /// <value>The hostname resolution failed flag.</value>
        public virtual bool HostnameResolutionFailed
        {
            get
            {
                return this.hostnameResolutionFailed;
            }
            set
            {
                this.hostnameResolutionFailed = value;
            }
        }

        /// <summary>Gets or sets the SSL valid certifcate.</summary>
        /// <value>The SSL valid certifcate.</value>
        public virtual Common.LSCredentialStatus SslValidCert
        {
            get
            {
                return this.sslValidCert;
            }
            set
            {
                this.sslValidCert = value;
            }
        }


        /// <summary>Gets or sets the enforce SSL certifcate validation.</summary>
        /// <value>The enforce SSL certifcate validation.</value>
        public virtual bool EnforceSslCertifcateValidation
        {
            get
            {
                return this.enforceSslCertifcateValidation;
            }
            set
            {
                this.enforceSslCertifcateValidation = value;
            }
        }

        /// <summary>Gets or sets the identity certificate thumbprint.</summary>
        /// <value>The SSL identity certificate thumbprint.</value>
        public virtual string IdentityCertThumbprint
        {
            get
            {
                return this.identityCertThumbprint;
            }
            set
            {
                this.identityCertThumbprint = value;
            }
        }

        /// <summary>Gets or sets the identifier of the ca request.</summary>
        /// <value>The identifier of the ca request.</value>
        public virtual int CaRequestId
        {
            get
            {
                return this.caRequestID;
            }
            set
            {
                this.caRequestID = value;
            }
        }


        /// <summary>Gets or sets the certifcate approval pending.</summary>
        /// <value>The certifcate approval pending.</value>
        public virtual bool CertifcateApprovalPending
        {
            get
            {
                return this.certifcateApprovalPending;
            }
            set
            {
                this.certifcateApprovalPending = value;
            }
        }

        /// <summary>Gets or sets the device identity CSR.</summary>
        /// <value>The device identity CSR.</value>
        public virtual string DeviceIdentityCsr
        {
            get
            {
                return this.deviceIdentityCsr;
            }
            set
            {
                this.deviceIdentityCsr = value;
            }
        }

        /// <summary>Gets or sets the credentialtype.</summary>
        /// <value>The credentialtype.</value>
        public virtual Common.CredentialType Credentialtype
        {
            get
            {
                return this.credentialType;
            }
            set
            {
                this.credentialType = value;
            }
        }

        /// <summary>Gets or sets a value indicating whether this object is credential retry required.</summary>
        /// <value>true if this object is credential retry required, false if not.</value>
        public virtual bool IsCredentialRetryRequired
        {
            get
            {
                return this.isCredentialRetryRequired;
            }
            set
            {
                this.isCredentialRetryRequired = value;
            }
        }

        /// <summary>Gets or sets the type of the vendor.</summary>
        /// <value>The type of the vendor.</value>
        public virtual Common.VendorType VendorType
        {
            get
            {
                return this.vendorType;
            }
            set
            {
                this.vendorType = value;
            }
        }
        #endregion
    }


}
