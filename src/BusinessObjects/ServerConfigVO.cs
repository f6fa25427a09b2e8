/*
 * Holds server-wide settings for the licensing, SMTP and Hdap areas, plus two nested ServerVOs.
 * There are no methods or checks: each setting is independent, strings start empty, and numbers,
 * flags, Guids and enums start at their defaults.
 */
using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the server config, handed between the data layer and its callers.
    /// </summary>
    public class ServerConfigVO
    {
        public Guid ActiveHdapPolicyID { get; set; }
        public long DBVersion { get; set; }
        public Guid DefaultCredentialID { get; set; }
        public bool DoAutoAssessmentOnHdapAnnouncement { get; set; }
        public bool DoSerialNumberAuthenticationHdap { get; set; }
        public bool GeneratePassedRecommendations { get; set; }
        public Guid GlobalCredentialID { get; set; }
        public Common.HdapAuthenticationMode HdapAuthenticationMode { get; set; }
        public string HdapConnectCertThumbprint { get; set; } = String.Empty;
        /// <summary>
        /// Port numbers default to 0 here; nothing in this class supplies a usable port.
        /// </summary>
        public int HdapConnectPortNumber { get; set; }
        public Guid ID { get; set; }
        public DateTime LastTimeConnectedToLicenseServer { get; set; }
        public string LicenseSecurityToken { get; set; } = String.Empty;
        public string LicenseServerAddress { get; set; } = String.Empty;
        public Common.LicenseServerConnectionStatus LicenseServerConnectionStatus { get; set; }
        public string LicenseServerEndPoint { get; set; } = String.Empty;
        public int LicenseServerPortNumber { get; set; }
        public string LicenseServerSecurityToken { get; set; } = String.Empty;
        public string LicenseSession { get; set; } = String.Empty;
        /// <summary>
        /// The license counts are independent ints. No relation between assigned, available and
        /// total is enforced, so a caller that changes one must keep the others consistent.
        /// </summary>
        public int NumberDaysUntilLicenseExpire { get; set; }
        public int NumberLicensesAssigned { get; set; }
        public int NumberLicensesAvailable { get; set; }
        public int NumberLicensesTotal { get; set; }
        /// <summary>
        /// ParentServerVO and ServerVO are separate fresh instances, each with its own empty
        /// ChildrenVO list.
        /// </summary>
        public ServerVO ParentServerVO { get; set; } = new ServerVO();
        public bool ReportOnly { get; set; }
        public bool ResolveIpToHostName { get; set; }
        public ServerVO ServerVO { get; set; } = new ServerVO();
        public string SmtpDomain { get; set; } = String.Empty;
        public bool SmtpEnableSSL { get; set; }
        public string SmtpFromAddress { get; set; } = String.Empty;
        public string SmtpPassword { get; set; } = String.Empty;
        public int SmtpPort { get; set; }
        public string SmtpRecipients { get; set; } = String.Empty;
        public string SmtpServer { get; set; } = String.Empty;
        public string SmtpSubjectLine { get; set; } = String.Empty;
        public bool SmtpUseDefaultCredentials { get; set; }
        public string SmtpUsername { get; set; } = String.Empty;
        public Common.State State { get; set; }
        public bool UseHdapListener { get; set; }
    }
}
