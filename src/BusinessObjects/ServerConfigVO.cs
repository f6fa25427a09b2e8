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
        public string HdapConnectCertThumbprint { get; set; }
        public int HdapConnectPortNumber { get; set; }
        public Guid ID { get; set; }
        public DateTime LastTimeConnectedToLicenseServer { get; set; }
        public string LicenseSecurityToken { get; set; }
        public string LicenseServerAddress { get; set; }
        public Common.LicenseServerConnectionStatus LicenseServerConnectionStatus { get; set; }
        public string LicenseServerEndPoint { get; set; }
        public int LicenseServerPortNumber { get; set; }
        public string LicenseServerSecurityToken { get; set; }
        public string LicenseSession { get; set; }
        public int NumberDaysUntilLicenseExpire { get; set; }
        public int NumberLicensesAssigned { get; set; }
        public int NumberLicensesAvailable { get; set; }
        public int NumberLicensesTotal { get; set; }
        public ServerVO ParentServerVO { get; set; }
        public bool ReportOnly { get; set; }
        public bool ResolveIpToHostName { get; set; }
        public ServerVO ServerVO { get; set; }
        public string SmtpDomain { get; set; }
        public bool SmtpEnableSSL { get; set; }
        public string SmtpFromAddress { get; set; }
        public string SmtpPassword { get; set; }
        public int SmtpPort { get; set; }
        public string SmtpRecipients { get; set; }
        public string SmtpServer { get; set; }
        public string SmtpSubjectLine { get; set; }
        public bool SmtpUseDefaultCredentials { get; set; }
        public string SmtpUsername { get; set; }
        public Common.State State { get; set; }
        public bool UseHdapListener { get; set; }
    }
}
