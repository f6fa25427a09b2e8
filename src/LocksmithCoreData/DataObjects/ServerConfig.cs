using System;
using System.Linq;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Common;
using LocksmithCore;
using BusinessObjects;

namespace DataObjects
{
	/// <summary>
	/// A list of the various configuration parameters related to this server.
	/// </summary>
	public class ServerConfig : BaseDataObjects
	{
        /// <summary>
        /// 2 * 128 = 256 characters. Every setter below that truncates to this length trims the
        /// value first, so none of them accepts null.
        /// </summary>
        private const int MAX_DB_STRING_HASH = 2 * 128;   // NOTE: MUST be <= to value in SecurityManager.hbm.xml.  ADD a COMMENT is this is changed

        #region Fields
        private Guid id = Guid.Empty;
		private long dbVersion = 0;    // used for transaction processing amd stale data checks

		/// <summary>Global state indicator for this object</summary>
		private State state = Common.State.ADD;

        /// <summary>
        /// Boolean indicator which specifies whether IP addresses are resolved to host names
        /// </summary>
        private bool resolveIpToHostName = true;
		/// <summary>
		/// Symbol for the report-only mode.  When selected, the package does not actually attempt to fix the
		/// problems it finds.  It simply reports them to the user such that IXVEVO services can come in and use
		/// the information to determine what a future service engagement might involve.
		/// </summary>
		private bool reportOnly;

		/// <summary>
		/// The last known date-time the server has communicated with the License Server. May not be accurate if this server's
		/// IXVEVO Network Service is not running.
		/// </summary>
		private DateTime lastTimeConnectedToLicenseServer = DateTime.MaxValue;

		/// <summary>
		/// The last known Connection Status this server was able to contact the License Server. May not be accurate if this server's
		/// IXVEVO Network Service is not running.
		/// </summary>
		private LicenseServerConnectionStatus licenseServerConnectionStatus = LicenseServerConnectionStatus.ErrorConnecting;

		/// <summary>
		/// String address of the License Server this server will contact. Defaults to localhost.
		/// </summary>
		private string licenseServerAddress = "localhost";

		/// <summary>
		/// The port number where the License Server network service will be listening for incoming connections.
		/// </summary>
		private Int32 licenseServerPortNumber = 8888;

		/// <summary>
		/// The endpoint portion of this server's connection contact string.
		/// </summary>
		private string licenseServerEndPoint = "/LicenseServer";

		/// <summary>
		/// The session id returned by License Server during authentication. Must be emptied when authentication is broken.
		/// </summary>
		private string licenseSession = string.Empty;

		/// <summary>
		/// The security token of this server for the License Server
		/// </summary>
		private string licenseSecurityToken = string.Empty;

		/// <summary>
		/// The security token of the License Server
		/// </summary>
		private string licenseServerSecurityToken = string.Empty;

        /// <summary>
        /// An instance of the server that is receiving data - this.
        /// In report-only mode this default to me.
        /// In remediation mode this is set to the Locksmith Server when this server register
        /// with the Locksmith Server.
        /// </summary>
        private Server server = new Server();

		/// <summary>
		/// Reference to the parent Locksmith server.
		/// </summary>
		private Server parentServer = new Server();

        /// <summary>
        /// Indicator for whether or not he Server process generates and saves assessment information
        /// for devices passing a soultion, even if it is not manageable 
        /// </summary>
        private bool generatePassedRecommendations = true;

        /// <summary>
        /// The authentication mode for the Hdap listener
        /// </summary>
        private HdapAuthenticationMode hdapAuthenticationMode = HdapAuthenticationMode.None;
        /// <summary>
        /// The Port Number for the Hdap listener
        /// </summary>
        private int hdapConnectPortNumber = 3329;

		/// <summary>
		/// Hdap cert thumbprint
		/// </summary>
		private string hdapCertThumbprint = string.Empty;

		/// <summary>
		/// The ID of the active policy
		/// </summary>
		private Guid activeHdapPolicyID = System.Guid.Empty;

		/// <summary>
		/// Flag to indicator a MAC should be started on an hdap Annoucent from a device
		/// </summary>
		private bool doAutoAssessmentOnHdapAnnouncement = true;

        /// <summary>
        /// Flag for serial number authentication on hdap
        /// </summary>
        private bool doSerialNumberAuthenticationHdap = false;

		/// <summary>
		/// Number of licenses assigned to remediate devices from session
		/// </summary>
		private int numberLicensesAssigned = 0;

		/// <summary>
		/// Number of licences currently available to assign to remediate devices
		/// </summary>
		private int numberLicensesAvailable = 0;

		/// <summary>
		/// Total number of licenses
		/// </summary>
		private int numberLicensesTotal = 0;

		/// <summary>
		/// Number of days until the current license expires
		/// </summary>
		private int numberDaysUntilLicenseExpire = 0;

		/// <summary>
		/// Should we listner on a sockect?
		/// </summary>
		private bool useHdapListener = false;

		/// <summary>
		/// SMTP server to use in the discovery task.  If empty don't send out an email containing
		/// the results of the discovery process nor enable the "email" button.
		/// </summary>
		private string smtpServer = string.Empty;

		/// <summary>
		/// SMTP port id to use in the discovery task.
		/// </summary>
		private int smtpPort = 0;

		/// <summary>
		/// Enable SMTP SSL flag (bool)
		/// </summary>
		private bool smtpEnableSSL = true;

		/// <summary>
		/// Use default credentials SMTP flag (bool)
		/// </summary>
		private bool smtpUseDefaultCredentials = false;

		/// <summary>
		/// SMTP User Name
		/// </summary>
		private string smtpUsername = string.Empty;

		/// <summary>
		/// SMTP domain
		/// </summary>
		private string smtpDomain = string.Empty;

		/// <summary>
		/// SMTP from address field
		/// </summary>
		private string smtpFromAddress = string.Empty;

		/// <summary>
		/// SMTP recipients.  The To: field of the email message.
		/// </summary>
		private string smtpRecipients = string.Empty;

		/// <summary>
		/// SMTP subject line.  Put here so we can customize subject lines easily via external configuration.
		/// </summary>
		private string smtpSubjectLine = string.Empty;

		/// <summary>
		/// Global Credential ID or GUID.Empty if not used.  Used for remote execution over the network when 
		/// local machine network credentials are not appropriate.
		/// </summary>
		private Guid globalCredentialID = System.Guid.Empty;

		/// <summary>
		/// Default Credential ID or GUID.Empty if not used.  Used for remote execution over the network when 
		/// local machine network credentials are not appropriate.
		/// </summary>
		private Guid defaultCredentialID = System.Guid.Empty;

		#endregion //fields

		#region Constructors
		/// <summary>
		/// Default Constructor
		/// </summary>
		public ServerConfig() { }

		/// <summary>
		/// Copy Constructor from a BusinessObjects ServerConfigVO
		/// </summary>
		/// <param name="o">BusinessObjects ServerConfigVO</param>
		public ServerConfig(BusinessObjects.ServerConfigVO o) { CopyFromVO(o, true); }

        /// <summary>
        /// Copy Constructor from an DataObjects ServerConfig
        /// </summary>
        /// <param name="o">DataObjects ServerConfig</param>
        public ServerConfig(ServerConfig o) { CopyFrom(o, true); }

      #endregion //constructors

		#region Methods
		/// <summary>
		/// Method to copy the contents of the object
		/// </summary>
		/// <param name="o">object</param>
		/// <param name="copyVersionFlag">bool</param>
		public virtual void CopyFrom(ServerConfig o, bool copyVersionFlag)
		{
			id = o.ID;
			// With copyVersionFlag false the target keeps its own DBVersion. The stale-data retry
			// in Save relies on this when it merges into a freshly loaded row.
			if (copyVersionFlag)
				dbVersion = o.DBVersion;

			State = o.State;
            ReportOnly = o.ReportOnly;
            ResolveIpToHostName = o.ResolveIpToHostName;
            ActiveHdapPolicyID = o.ActiveHdapPolicyID;
            HdapConnectPortNumber = o.HdapConnectPortNumber;
			HdapCertThumbprint = o.HdapCertThumbprint;
			UseHdapListener = o.UseHdapListener;

			// Server and ParentServer keep their own instances and receive o's values, so neither
			// reference is taken from o. Both must be non-null here.
			Server.CopyFrom(o.Server, copyVersionFlag);
			ParentServer.CopyFrom(o.ParentServer, copyVersionFlag);

			HdapAuthenticationMode = o.HdapAuthenticationMode;
			GeneratePassedRecommendations = o.GeneratePassedRecommendations;
			DoAutoAssessmentOnHdapAnnouncement = o.DoAutoAssessmentOnHdapAnnouncement;
            DoSerialNumberAuthenticationHdap = o.DoSerialNumberAuthenticationHdap;

			NumberLicensesAssigned = o.NumberLicensesAssigned;
			NumberLicensesAvailable = o.NumberLicensesAvailable;
			NumberLicensesTotal = o.NumberLicensesTotal;
			NumberDaysUntilLicenseExpire = o.NumberDaysUntilLicenseExpire;
			LastTimeConnectedToLicenseServer = o.LastTimeConnectedToLicenseServer;
			LicenseServerConnectionStatus = o.LicenseServerConnectionStatus;
			LicenseServerAddress = o.LicenseServerAddress;
			LicenseServerPortNumber = o.LicenseServerPortNumber;
			LicenseServerEndPoint = o.LicenseServerEndPoint;
			LicenseSession = o.LicenseSession;
			LicenseSecurityToken = o.LicenseSecurityToken;
			LicenseServerSecurityToken = o.LicenseServerSecurityToken;

			// we can leave the server name, server address and Server role UNCHANGED.  We handle those 
			// ourselves in our Init()

			SmtpServer = o.smtpServer;
			SmtpPort = o.smtpPort;
			SmtpEnableSSL = o.smtpEnableSSL;
			SmtpUseDefaultCredentials = o.smtpUseDefaultCredentials;
			SmtpUsername = o.smtpUsername;
			SmtpPassword = o.SmtpPassword;           // use accessor to deal with encrypted field
			SmtpDomain = o.smtpDomain;
			SmtpFromAddress = o.smtpFromAddress;
			SmtpRecipients = o.smtpRecipients;
			SmtpSubjectLine = o.smtpSubjectLine;

			globalCredentialID = o.globalCredentialID;
			defaultCredentialID = o.defaultCredentialID;
		}

		/// <summary>
		/// Method to copy the contents of the VO object
		/// </summary>
		/// <param name="o">BusinessObjects ServerConfigVO</param>
		/// <param name="copyVersionFlag">bool</param>
		public virtual void CopyFromVO(BusinessObjects.ServerConfigVO o, bool copyVersionFlag)
		{
			id = o.ID;
			if (copyVersionFlag)
				dbVersion = o.DBVersion;

			State = o.State;
			ReportOnly = o.ReportOnly;
			ResolveIpToHostName = o.ResolveIpToHostName;
            ActiveHdapPolicyID = o.ActiveHdapPolicyID;
			HdapConnectPortNumber = o.HdapConnectPortNumber;
			HdapCertThumbprint = o.HdapConnectCertThumbprint;
			UseHdapListener = o.UseHdapListener;

			// The nested servers always take the VO's version, whatever copyVersionFlag says.
			Server.CopyFromVO(o.ServerVO, true, true);
            ParentServer.CopyFromVO(o.ParentServerVO, true, true);

			HdapAuthenticationMode = o.HdapAuthenticationMode;
			GeneratePassedRecommendations = o.GeneratePassedRecommendations;
			DoAutoAssessmentOnHdapAnnouncement = o.DoAutoAssessmentOnHdapAnnouncement;
            DoSerialNumberAuthenticationHdap = o.DoSerialNumberAuthenticationHdap;

			NumberLicensesAssigned = o.NumberLicensesAssigned;
			NumberLicensesAvailable = o.NumberLicensesAvailable;
			NumberLicensesTotal = o.NumberLicensesTotal;
			NumberDaysUntilLicenseExpire = o.NumberDaysUntilLicenseExpire;
			LastTimeConnectedToLicenseServer = o.LastTimeConnectedToLicenseServer;
			LicenseServerConnectionStatus = o.LicenseServerConnectionStatus;
			LicenseServerAddress = o.LicenseServerAddress;
			LicenseServerPortNumber = o.LicenseServerPortNumber;
			LicenseServerEndPoint = o.LicenseServerEndPoint;
			LicenseSession = o.LicenseSession;
			LicenseSecurityToken = o.LicenseSecurityToken;
			LicenseServerSecurityToken = o.LicenseServerSecurityToken;

			// we can leave the server name, server address and Server role UNCHANGED.  We handle those 
			// ourselves in our Init()

			SmtpServer = o.SmtpServer;
			SmtpPort = o.SmtpPort;
			SmtpEnableSSL = o.SmtpEnableSSL;
			SmtpUseDefaultCredentials = o.SmtpUseDefaultCredentials;
			SmtpUsername = o.SmtpUsername;
			SmtpPassword = o.SmtpPassword;           // use accessor to deal with encrypted field
			SmtpDomain = o.SmtpDomain;
			SmtpFromAddress = o.SmtpFromAddress;
			SmtpRecipients = o.SmtpRecipients;
			SmtpSubjectLine = o.SmtpSubjectLine;
			globalCredentialID = o.GlobalCredentialID;
			defaultCredentialID = o.DefaultCredentialID;
		}

		/// <summary>
		/// Method to copy a subset of the contents of a UI VO into this object.  Copy all fields, but don't copy
		/// system-owned information.
		/// </summary>
		/// <param name="o">object</param>
		/// <param name="copyVersionFlag">bool</param>
		public virtual void CopyChangeFromUI(BusinessObjects.ServerConfigVO o, bool copyVersionFlag)
		{
			id = o.ID;
			if (copyVersionFlag)
				dbVersion = o.DBVersion;

            // caller is responsible for setting an save state to success or failure

			ReportOnly = o.ReportOnly;
            ResolveIpToHostName = o.ResolveIpToHostName;
			ActiveHdapPolicyID = o.ActiveHdapPolicyID;
			HdapConnectPortNumber = o.HdapConnectPortNumber;
			HdapCertThumbprint = o.HdapConnectCertThumbprint;
			UseHdapListener = o.UseHdapListener;

			Server.CopyFromVO(o.ServerVO, true, true);
			ParentServer.CopyFromVO(o.ParentServerVO, true, true);

			HdapAuthenticationMode = o.HdapAuthenticationMode;
			GeneratePassedRecommendations = o.GeneratePassedRecommendations;
			DoAutoAssessmentOnHdapAnnouncement = o.DoAutoAssessmentOnHdapAnnouncement;
            DoSerialNumberAuthenticationHdap = o.DoSerialNumberAuthenticationHdap;

			// Only the license server location is taken from the UI. License counts, connection
			// status, last-connect time, session, security tokens and credential IDs stay as
			// stored.
			LicenseServerAddress = o.LicenseServerAddress;
			LicenseServerPortNumber = o.LicenseServerPortNumber;
			LicenseServerEndPoint = o.LicenseServerEndPoint;

			SmtpServer = o.SmtpServer;
			SmtpPort = o.SmtpPort;
			SmtpEnableSSL = o.SmtpEnableSSL;
			SmtpUseDefaultCredentials = o.SmtpUseDefaultCredentials;
			SmtpUsername = o.SmtpUsername;
			SmtpPassword = o.SmtpPassword;           // use accessor to deal with encrypted field
			SmtpDomain = o.SmtpDomain;
			SmtpFromAddress = o.SmtpFromAddress;
			SmtpRecipients = o.SmtpRecipients;
			SmtpSubjectLine = o.SmtpSubjectLine;
		}

        /// <summary>
        /// The request object (this DataObjects.ServerConfig) is the SAVED state of the server object
        /// The passed in UI object (this ServerConfigVO) has the same ID but new modified data.
        /// Compare the new modified data to the current state of the Server object to see
        /// if the port listeners need to be restarted
        /// </summary>
        /// <param name="o">Server Configuration object with the new state of the data</param>
        /// <param name="portListenerMustBeRestarted">Parameter indicating if the listener used by HDAP discovery need to be restarted</param>
        /// <returns>indicator wether or not the service needs to be restarted. The component/method calling this code is responsible
        /// for calling the service restart - it cannot run in the context of the ui and have it properly shutdown</returns>
        public bool HasPortListenerConfigChanged(BusinessObjects.ServerConfigVO o, out bool portListenerMustBeRestarted)
        {
			// && binds tighter than ||. The listener must be on both before and after, and then
			// either the port changed or the mode switched into SslPassCode from another mode.
			// Switching out of SslPassCode, or changing only the thumbprint, leaves the flag
			// false.
			if (o.UseHdapListener && this.UseHdapListener && (o.HdapAuthenticationMode == HdapAuthenticationMode.SslPassCode && this.HdapAuthenticationMode != HdapAuthenticationMode.SslPassCode
				|| o.HdapConnectPortNumber != this.HdapConnectPortNumber)) {
				portListenerMustBeRestarted = true;
			} else {
				portListenerMustBeRestarted = false;
			}

			// the service must be restarted when the listener is switched on or off
			if (this.UseHdapListener != o.UseHdapListener) {
				return true;
			}
			
			return false;
        }

		/// <summary>
		/// The request object (this DataObjects.ServerConfig) is the SAVED state of the server object
		/// The passed in UI object (this ServerConfigVO) has the same ID but new modified data.
		/// Compare the new modified data to the current state of the Server object to see
		/// if the port listeners need to be restarted
		/// </summary>
		/// <param name="o">Server Configuration object with the new state of the data</param>
		/// <returns>indicator wether or not the service needs to be restarted. The component/method calling this code is responsible
		/// for calling the service restart - it cannot run in the context of the ui and have it properly shutdown</returns>
		public bool HasLicensingConfigChanged(BusinessObjects.ServerConfigVO o)
		{
			// always restart Listeners when license configuration changes
			if (!this.LicenseServerAddress.Equals(o.LicenseServerAddress)
				|| !this.LicenseServerPortNumber.Equals(o.LicenseServerPortNumber)
				|| !this.LicenseServerEndPoint.Equals(o.LicenseServerEndPoint)) {
				// String.Equals here is ordinal and case-sensitive, so "LOCALHOST" against
				// "localhost" counts as a change. The stored side was already trimmed by its
				// setters.
				return true;
			}

			return false;
		}

		/// <summary>
		/// Initialize server configuration after an INSERT
		/// </summary>
		public void Init()
		{
			LocksmithLog.ServiceLogger.Debug("ServerConfig Init() ");

			// The listener port and report-only mode come from DataConstants, so the field
			// defaults (port 3329) do not survive an Init.
			HdapConnectPortNumber = DataConstants.directConnectPortNumber;
			ReportOnly = DataConstants.isReportOnly;

            // Besides the server address and name, this replaces LicenseServerAddress with the
            // first non-loopback IPv4 address whenever one exists.
            UpdateLocalAddresses();
			Server.Address = IPV4Addresses;
			Server.Hostname = Hostname;

			// Role is what IsLocksmithServer reads, and it selects which branch
			// BuildDebugInfoString logs.
			if (DataConstants.isLocksmithServer) {
				Server.Role = ServerRole.SERVER;
			} else {
				Server.Role = ServerRole.REMOTE;
			}
		}

		/// <summary>
		/// Put most of Display method out to the log.
		/// </summary>
		public string BuildDebugInfoString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("Server Configuration: ");

			if (ReportOnly) {
				sb.Append(" :Report only mode: ");
			} else {
				sb.Append(" :Remediation Mode: ");
			}

			sb.Append(" License Information: ");
			sb.Append("  # License available:  ").Append(this.NumberLicensesAvailable.ToString());		
			sb.Append("  # License assigned:  ").Append(this.NumberLicensesAssigned.ToString());		
			sb.Append("  # Days to Expires:  ").Append(this.NumberDaysUntilLicenseExpire.ToString());	
			// "M/d/yy hh:mm" uses a 12-hour clock with no AM/PM. The default DateTime.MaxValue
			// prints as 12/31/99 11:59 where the culture's date separator is "/".
			sb.Append("  Last time connect to License Server:  ").Append(this.LastTimeConnectedToLicenseServer.ToString("M/d/yy hh:mm"));

			sb.Append("  Connection :  ").Append(this.LicenseServerConnectionStatus.ToString());

            if (IsLocksmithServer()) {
                sb.Append(" :UI Is Locksmith Server: ");
            }
            else {
                sb.Append(" :UI Is NOT Locksmith Server:");
            }

            if (this.GeneratePassedRecommendations) {
                sb.Append(" : Generate PASSed recommendations: ");
            } else {
                sb.Append(" : Do NOT Generate PASSed recommendations: ");
            }

            if (this.UseHdapListener) {
                sb.Append(" :Use direct Listner port#: ").Append(this.HdapConnectPortNumber).Append(" ");
            }
            else {
                sb.Append(" :Do NOT use direct listner:");
            }

            if (this.DoAutoAssessmentOnHdapAnnouncement) {
                sb.Append(" Do Auto Assessment On Announcement: " + " ");
            }
            else {
                sb.Append(" Do NOT Auto Assessment On Announcement: " + " ");
            }

            sb.Append(" :Server name=  ").Append(this.Server.Name).Append(" address= ").Append(this.Server.Address).Append(" state:").Append(this.Server.State).Append(" ");
            sb.Append(" : Discovery authentication mode=  ").Append(this.HdapAuthenticationMode.ToString()).Append(" ");

            if (this.DoSerialNumberAuthenticationHdap) {
                sb.Append(" Do Serial Number Authentication: " + " ");
            }
            else {
                sb.Append(" Do NOT Serial Number Authentication: " + " ");
            }

            if (!IsLocksmithServer()) {
				// The parent is only logged on a node that is not the Locksmith server. On the
				// server the children are listed instead.
				if (ParentServer != null) {
					sb.Append(" :Parent address=  ").Append(ParentServer.Address).Append(" ");
				} else {
					sb.Append(" : No Parent ");
				}
			} else {
				sb.Append(" :Children #:  ").Append(this.Server.Children.Count);
				// Children are numbered from 1 in the log.
				int i = 1;
				foreach (Server child in this.Server.Children) {
					sb.Append(" child-").Append(i++).Append(": ").Append(child.Name).Append(" ").Append(child.Address).Append(": ");
				}
			}

			return sb.ToString();
		}

        public bool StartSSLListner()
        {
            // Depends only on UseHdapListener. The authentication mode is not consulted.
            if (this.useHdapListener) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Collect the local IpV4 address(es) and store them, comma separated, in the Server business object.
        /// If no IpV4 address is found, the first IpV6 address is used instead.
        /// </summary>
        public void UpdateLocalAddresses()
        {
            string LogonServer = Dns.GetHostName();

            // cant capture ip4 and ip6 in vm, cant all public addr.
            string allInetAddr4 = string.Empty;
			string allInetAddr6 = string.Empty;
			// If the host name cannot be resolved, Dns.GetHostEntry throws before anything on this
			// object has changed.
			IPHostEntry ip_entrity = Dns.GetHostEntry(LogonServer);

			int i = 0;

            // Loopback addresses are skipped. i counts IPv4 addresses only, so just the first one
            // becomes LicenseServerAddress. Only the first IPv6 address is kept, and only as a
            // fallback.
            foreach (IPAddress addr in ip_entrity.AddressList) {
                if (! IPAddress.IsLoopback(addr)){
                    if (addr.AddressFamily == AddressFamily.InterNetwork) {
                        if (i == 0) { // save first IPV4 address as defalut License Server address 
                            this.LicenseServerAddress = addr.ToString().Trim();
						}
						allInetAddr4 = allInetAddr4 + addr.ToString().Trim() + ",";
                        i++;
					}  else if (addr.AddressFamily == AddressFamily.InterNetworkV6 && string.IsNullOrEmpty(allInetAddr6)) {
						allInetAddr6 = addr.ToString().Trim();
                    }
                }
			}

			// These writes go to server directly rather than through the IPV4Addresses setter, so
			// the 256-character cap is not applied here.
			this.server.Address = allInetAddr4.Trim(SharedConstants.CommaChar);
            this.server.Name = LogonServer;

			// if we have no V4 addresses, try to capture V6
			if (string.IsNullOrEmpty(this.server.Address) && !string.IsNullOrEmpty(allInetAddr6)) {
				LocksmithLog.ServiceLogger.Debug("ServerConfig.UpdateLocalAddresses: overriding IpV4 with IpV6 address - no V4 found ");
				this.server.Address = allInetAddr6;
			}

			LocksmithLog.ServiceLogger.Debug("ServerConfig.UpdateLocalAddresses: IP address(es): " + this.server.Address.ToString());
		}


        /// <summary>
        /// HashCode override
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
		{
			// Identity is the ID alone, matching Equals. Two configs still holding Guid.Empty
			// compare equal and hash alike.
			return (ID.GetHashCode());
		}

		/// <summary>
		/// Equals
		/// </summary>
		/// <param name="o">Object</param>
		/// <returns>bool</returns>
		public override bool Equals(object o)
		{
			// The exact-type test means a subclass instance never equals a ServerConfig with the
			// same ID.
			if (o == null || this.GetType() != o.GetType())
				return false;
			if (!this.ID.Equals(((ServerConfig)o).ID))
				return false;
			return true;
		}

        /// <summary>
        /// A utility routine to enable the server accessor methods to know if
        /// the server is a Loksmith Server or a report-only client.
        /// </summary>
        /// <returns></returns>
        public bool IsLocksmithServer()
        {
            // True only for ServerRole.SERVER, which Init sets from
            // DataConstants.isLocksmithServer.
            return (this.server.Role == ServerRole.SERVER) ? true : false;
        }

		/// <summary>
		/// Save the ServerConfig object.  Always timestamp last save time, if we're successful.
		/// </summary>
		/// <returns>a DataObjects.ServerConfig</returns>
		public object SaveWithReturn()
		{ return Save(this, 0); }

		/// <summary>
		/// Override for base save method.  This casts the object to this type and
		/// calls session save.  This override assumes that the object might be
		/// a subcluss with "extra" info (which they are, indeed).
		/// </summary>
		public override void Save()
		{
			Save(this, 0);
		}

		/// <summary>
		/// Occasionally in saving this object, there is simply no where to get the enclosing transaction
		/// We want to handle the error in one place - so if we are here do our best to try
		/// to save to the database.  Do retry save if database throws "stale data" error because
		/// of optimistic lock.
		/// </summary>
		/// <param name="o">object</param>
		/// <param name="cnt">count</param>
		/// <returns>a DataObjects.ServerConfig</returns>
		public virtual object Save(ServerConfig o, Int32 cnt)
		{
			object rc;

			string logMessage;
			try {
				base.Save(o);
				if (cnt > 0) {
					logMessage = "*** Successful recovered from Database Stale Data error - saving ServerConfig: " + o.ID.ToString();
					LocksmithLog.ServiceLogger.Debug(logMessage);
				}

                // Every successful save, including one reached through a retry, writes the full
                // debug string to the service log.
                string s = o.BuildDebugInfoString();
				LocksmithLog.ServiceLogger.Debug(s);

				// A save that succeeds the first time returns the argument itself.
				rc = o;
			}
			catch (ExceptionDatabaseConnection) {
				// if we cannot recover from these exceptions then leave immediatly
				throw;
			}
			catch (ExceptionDatabaseFull) {
				// if we cannot recover from these exceptions then leave immediately
				throw;
			}
			catch (ExceptionDatabaseStaleData e) {
				o.DB = new DBSession();       // force an update of database tracking info

				// cnt counts the retries already made. A first failure (cnt 0) and a second (cnt
				// 1) each retry, and a third (cnt 2) logs and rethrows, so a save is attempted at
				// most three times.
				if (cnt < 2) {		// max out at 3 retry
					logMessage = "Warning - Database Stale Data error saving ServerConfig object :" + o.ID.ToString() + ": to database" +
						" (Retry# " + cnt.ToString() + ") Reason: " + e.Message;
					LocksmithLog.ServiceLogger.Warn(logMessage);

					// attempt to get the latest data, copy our gross to the latest and save it.  Simple merge of data
					ServerConfig tmp = (ServerConfig)BaseDataObjects.Get(o.ID, typeof(DataObjects.ServerConfig));
					// When the stored row is already marked DELETE or REMOVED, the merge and save
					// are skipped and the reloaded object is returned unsaved.
					if (tmp.State != Common.State.DELETE && tmp.State != Common.State.REMOVED) {
						// Passing false keeps the DBVersion of the row just reloaded, so the
						// retried save carries the current optimistic-lock version instead of the
						// stale one held by o.
						tmp.CopyFrom(o, false);
						// The nested call runs its own catch blocks, so a failure on the last
						// retry is logged and rethrown from there and then leaves this catch block
						// as well.
						Save(tmp, cnt += 1);       // back in default DB transaction scope
					}

					// After any stale-data recovery the caller gets tmp, not o, and the nested
					// Save's return value is not used. Callers of SaveWithReturn should keep the
					// object it returns.
					rc = tmp;
				}
				else {
					logMessage = "Error saving ServerConfig object :" + o.ID.ToString() + ": to database" +
						" - Exception Database Stale Data.  Reason: " + e.Message;
					LocksmithLog.ServiceLogger.Error(logMessage);

					// LOGBack is too fast - if the service is immediatly stopped because of this failure there will be no chance to properly write error log
					EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", logMessage, EventLogEntryType.Error);

					throw;
				}
			}

			return rc;
		}

		/// <summary>
		/// Method to return a string with valid debugging information.
		/// </summary>
		/// <returns>a string</returns>
		public string DebugInfoString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("ServerConfig");
			sb.Append(" - reportOnly: ").Append(reportOnly.ToString());
			sb.Append(" Hdap Listner: ").Append(useHdapListener.ToString());
			sb.Append(" discovery SSL mode: ").Append(this.HdapAuthenticationMode.ToString());
			sb.Append(" do Auto Assessment On Announcement: ").Append(doAutoAssessmentOnHdapAnnouncement.ToString());
			return sb.ToString();
		}
		#endregion


		#region AccessorMethods
		/// <summary>
		/// ID property accessor</summary>
		public virtual System.Guid ID {
				get { return id; }
				set { this.id = value; }
			}

		/// <summary>
		/// Property accessor for the database version used for optimistic locking.
		/// </summary>
		public virtual long DBVersion {
			get { return dbVersion; }
			set { this.dbVersion = value; }
		}

		/// <summary>
		/// Property accessor for Saved State information.
		/// @hibernate.property not-null="true"
		/// </summary>
		public virtual Common.State State {
			get { return state; }
			set { this.state = value; }
		}

        /// <summary>
        /// Property accessor for the Server that implements this Server-Config
        /// </summary>
        public virtual Server Server {
            get { return server; }
            set { this.server = value; }
        }

		/// <summary>
		/// Parent Server ref property accessor. Convienance overrides
		/// </summary>
		public virtual Server ParentServer {
			get { return parentServer; }
			set { this.parentServer = value; }
		}


		/// <summary>
		/// Flag property accessor to determine if an actual fix should be made or only
		/// printing a report to the UI.
		/// </summary>
		public virtual bool ReportOnly {
			get { return reportOnly; }
			set { this.reportOnly = value; }
		}

		/// <summary>
		/// A method to determine if the server is a report only server.  Be careful not to
		/// confuse this method with server-specific business logic.  This method is intended
		/// to be used in code that's running on the Server.
		/// </summary>
		/// <returns></returns>
		public virtual bool IsReportOnly()
		{
			return this.reportOnly;
		}

        /// <summary>
        /// Flag property accessor for determining if the Solution Invoke during a PullPrintAssessment should
        /// determine if the IP address should be resolved to a host name by looking up the IP address via a call to
        /// Dns.GetHostentry.
        /// </summary>
        public virtual bool ResolveIpToHostName
        {
            get { return this.resolveIpToHostName; }
            set { this.resolveIpToHostName = value; }
        }

        /// <summary>
        /// The ID of the Policy Object that is the ACTIVE POLICY
        /// </summary>
        public virtual System.Guid ActiveHdapPolicyID {
            get { return activeHdapPolicyID; }
            set { this.activeHdapPolicyID = value; }
        }

		/// <summary>
		/// Accessor method to determine of this server is the Server or an Agent 
		/// </summary>
		public virtual ServerRole ServerRole {
			// There is no field of its own. The role lives on server, so assigning a new Server
			// also changes ServerRole.
			get { return server.Role; }
			set { server.Role = value; }
		}

        /// <summary>
        /// Hdap Listener flag accessor method
        /// </summary>
        public virtual bool UseHdapListener
        {
            get { return this.useHdapListener; }
            set { this.useHdapListener = value; }
        }

        /// <summary>
        /// Hdap listening Port Number accessor method
        /// </summary>
        public virtual int HdapConnectPortNumber
        {
            get { return this.hdapConnectPortNumber; }
            set { this.hdapConnectPortNumber = value; }
        }

        /// <summary>
        /// The IPV4 list associated with this server (the this.Server.Address accessor).
        /// As the addresses change over machine reboots, we want to update this data.
        /// The way we store it in the database is insuffient to keep up with the abstract
        /// object model, so to keep it simple - use an accessor method to get at the network
        /// data.
        /// By definition, this list only contains IPV4 addresses.
        /// </summary>
        public virtual string IPV4Addresses
        {
            get { return this.server.Address; }
            // The value is trimmed and then cut to 256 characters. Because UpdateLocalAddresses
            // can write an IPv6 fallback straight into server.Address, this getter may return an
            // IPv6 address.
            set { this.server.Address = TruncateString(MAX_DB_STRING_HASH, value.Trim(), true, "ServerConfig IPV4Addresses"); }
        }

		/// <summary>
		/// Hostname accessor and setter
		/// </summary>
		public virtual string Hostname
		{
			get { return this.server.Hostname; }
			set { this.server.Hostname = TruncateString(MAX_DB_STRING_HASH, value.Trim(), true, "ServerConfig Hostname"); }
		}

		/// <summary>
		/// Accessor method to allow us to clearly identify active policy setting.
		/// </summary>
		/// <param name="guid"></param>
		public virtual void SetActivePolicy(Guid guid)
		{
			string logMessage = "Set Active Policy to: " + guid.ToString();
			LocksmithLog.ServiceLogger.Debug(logMessage);

			ActiveHdapPolicyID = guid;
		}

		/// <summary>
		/// And accessor to the Hdap AuthticationMode
		/// </summary>
		public virtual HdapAuthenticationMode HdapAuthenticationMode {
			get { return hdapAuthenticationMode; }
			set { this.hdapAuthenticationMode = value; }
		}

        /// <summary>
        /// An accessor to the generatePassedRecommendations flag
        /// </summary>
        public virtual bool GeneratePassedRecommendations {
            get {return generatePassedRecommendations;}
            set {this.generatePassedRecommendations = value;}
        }
  
        /// <summary>
        /// An accessor to the doAutoAssessmentOnHdapAnnouncements flag
        /// </summary>
        public virtual bool DoAutoAssessmentOnHdapAnnouncement
        {
            get { return doAutoAssessmentOnHdapAnnouncement; }
            set { this.doAutoAssessmentOnHdapAnnouncement = value; }
        }

        /// <summary>
        /// An accessor to the DoSerialNumberAuthentication flag
        /// </summary>
        public virtual bool DoSerialNumberAuthenticationHdap
        {
            get { return doSerialNumberAuthenticationHdap; }
            set { this.doSerialNumberAuthenticationHdap = value; }
        }

		/// <summary>
		/// Number of licenses assigned to remediate devices from session
		/// </summary>
		public virtual Int32 NumberLicensesAssigned {
			get { return numberLicensesAssigned; }
			set { this.numberLicensesAssigned = value; }
		}

		/// <summary>
		/// Number of licences currently available to assign to remediate devices
		/// </summary>
		public virtual Int32 NumberLicensesAvailable {
			get { return numberLicensesAvailable; }
			set { this.numberLicensesAvailable = value; }
		}

		/// <summary>
		/// Total number of licenses
		/// </summary>
		public virtual Int32 NumberLicensesTotal {
			get { return numberLicensesTotal; }
			set { this.numberLicensesTotal = value; }
		}

		/// <summary>
		/// Number of days until the current license expires
		/// </summary>
		public virtual Int32 NumberDaysUntilLicenseExpire {
			get { return numberDaysUntilLicenseExpire; }
			set { this.numberDaysUntilLicenseExpire = value; }
		}

		/// <summary>
		/// The last known date-time the server has communicated with the License Server. May not be accurate if this server's
		/// IXVEVO Network Service is not running.
		/// </summary>
		public virtual DateTime LastTimeConnectedToLicenseServer {
			get { return lastTimeConnectedToLicenseServer; }
			set { this.lastTimeConnectedToLicenseServer = value; }
		}

		/// <summary>
		/// The last known Connection Status this server was able to contact the License Server. May not be accurate if this server's
		/// IXVEVO Network Service is not running.
		/// </summary>
		public virtual LicenseServerConnectionStatus LicenseServerConnectionStatus {
			get { return licenseServerConnectionStatus; }
			set { this.licenseServerConnectionStatus = value; }
		}

		/// <summary>
		/// The endpoint portion of this server's connection contact string.
		/// </summary>
		public virtual string LicenseServerEndPoint {
			get { return licenseServerEndPoint; }
			set { this.licenseServerEndPoint = TruncateString(MAX_DB_STRING_HASH, value.Trim(), true, "ServerConfig LicenseServerEndPoint"); } 
		}

		/// <summary>
		/// The port number where the License Server network service will be listening for incoming connections.
		/// </summary>
		public virtual Int32 LicenseServerPortNumber {
			get { return licenseServerPortNumber; }
			set { this.licenseServerPortNumber = value; }
		}

		/// <summary>
		/// String address of the License Server this server will contact. Defaults to localhost.
		/// </summary>
		public virtual string LicenseServerAddress {
			get { return licenseServerAddress; }
			set { this.licenseServerAddress = TruncateString(MAX_DB_STRING_HASH, value.Trim(), true, "ServerConfig LicenseServerAddress"); }
		}

		/// <summary>
		/// The session id returned by License Server during authentication. Must be emptied when authentication is broken.
		/// </summary>
		public virtual string LicenseSession {
			get { return licenseSession; }
			set { this.licenseSession = TruncateString(MAX_DB_STRING_HASH, value.Trim(), true, "ServerConfig LicenseSession"); } 
		}

		/// <summary>
		/// The security token of this server for the License Server.
		/// </summary>
		public virtual string LicenseSecurityToken {
			get { return licenseSecurityToken; }
			set { this.licenseSecurityToken = TruncateString(MAX_DB_STRING_HASH, value.Trim(), true, "ServerConfig LicenseSecurityToken"); } 
		}

		/// <summary>
		/// The security token of the License Server.
		/// </summary>
		public virtual string LicenseServerSecurityToken {
			get { return licenseServerSecurityToken; }
			set { this.licenseServerSecurityToken = TruncateString(MAX_DB_STRING_HASH, value.Trim(), true, "ServerConfig LicenseServerSecurityToken"); } 
		}

		/// <summary>
		/// Hdap Cert Thumbprint
		/// </summary>
		public virtual string HdapCertThumbprint {
			get { return hdapCertThumbprint; }
			set { this.hdapCertThumbprint = TruncateString(MAX_DB_STRING_HASH, value.Trim(), true, "ServerConfig HdapCertThumbprint"); }
		}

		/// <summary>
		/// SMTP server to use in the discovery task.  If empty don't send out an email containing
		/// the results of the discovery process nor enable the "email" button.
		/// </summary>
		public virtual string SmtpServer {
			get { return smtpServer; }
			// Unlike the license and HDAP string setters, the SMTP setters store values as given:
			// no trim, no length cap, and null is accepted.
			set { smtpServer = value; }
		}

		/// <summary>
		/// SMTP port id to use in the discovery task.
		/// </summary>
		public virtual int SmtpPort {
			get { return smtpPort; }
			set { smtpPort = value; }
		}

		/// <summary>
		/// Enable SMTP SSL flag (bool)
		/// </summary>
		public virtual bool SmtpEnableSSL {
			get { return smtpEnableSSL; }
			set { smtpEnableSSL = value; }
		}

		/// <summary>
		/// Use default credentials SMTP flag (bool)
		/// </summary>
		public virtual bool SmtpUseDefaultCredentials {
			get { return smtpUseDefaultCredentials; }
			set { smtpUseDefaultCredentials = value; }
		}

		/// <summary>
		/// SMTP User Name
		/// </summary>
		public virtual string SmtpUsername {
			get { return smtpUsername; }
			set { smtpUsername = value; }
		}

		/// <summary>
		/// SMTP password, encrypted.  Don't use this unless you know what you're doing.   Shared XML Parser works with SmtpPassword and
		/// writes SmtpEncryptedPassword via this accessor method.
		/// </summary>
		public virtual string SmtpEncryptedPassword {
			get; set;
		}

		/// <summary>
		/// SMTP password, encrypted (but doesn't have to be, set it encrypted)
		/// </summary>
		public virtual string SmtpPassword
		{
			get { 
                // SmtpEncryptedPassword starts out null, so a null or empty stored value returns
                // empty without calling Decrypt.
                if (string.IsNullOrEmpty(this.SmtpEncryptedPassword)) {
                    return string.Empty;
                }
        		return Decrypt(SmtpEncryptedPassword, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue, "ServerConfig - SmtpPassword", true);
            }
			set {
				// the DB has not-null type, so if value is null brew up an empty string, e.g. -
				if (string.IsNullOrEmpty(value)) {
					this.SmtpEncryptedPassword = string.Empty;
				} else {
					// Every write re-encrypts with the static pass phrase and salt. Copying
					// SmtpPassword between objects therefore goes through a full decrypt and
					// encrypt.
					this.SmtpEncryptedPassword = Encrypt(value, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue, "ServerConfig - SmtpPassword", true);
				}
			}
		}

		/// <summary>
		/// SMTP domain
		/// </summary>
		public virtual string SmtpDomain {
			get { return smtpDomain; }
			set { smtpDomain = value; }
		}

		/// <summary>
		/// SMTP from address field
		/// </summary>
		public virtual string SmtpFromAddress {
			get { return smtpFromAddress; }
			set { smtpFromAddress = value; }
		}

		/// <summary>
		/// SMTP recipients.  The To: field of the email message.
		/// </summary>
		public virtual string SmtpRecipients {
			get { return smtpRecipients; }
			set { smtpRecipients = value; }
		}

		/// <summary>
		/// SMTP subject line.  Put here so we can customize subject lines easily via external configuration.
		/// </summary>
		public virtual string SmtpSubjectLine {
			get { return smtpSubjectLine; }
			set { smtpSubjectLine = value; }
		}

		/// <summary>
		/// Global Credential ID or GUID.Empty if not used.  Used for remote execution over the network when 
		/// local machine network credentials are not appropriate.
		/// </summary>
		public virtual Guid GlobalCredentialID {
			get { return globalCredentialID; }
			set { globalCredentialID = value; }
		}

		/// <summary>
		/// Default Credential ID or GUID.Empty if not used.  Used for remote execution over the network when 
		/// local machine network credentials are not appropriate.
		/// </summary>
		public virtual Guid DefaultCredentialID {
			get { return defaultCredentialID; }
			set { defaultCredentialID = value; }
		}
		#endregion //AccessorMethods
	} // end class ServerConfig
}
