/*
 * Holds a credentials set request as independent properties. Each Flag…Set bool defaults to false
 * and each enum defaults to its zero value.
 */
using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the credentials set request, handed between the data layer and its callers.
    /// </summary>
    public class CredentialsSetRequestVO
    {
        public string BootloaderPassword { get; set; } = String.Empty;
        /// <summary>
        /// The flags sit apart from the values. Only BootloaderPassword, SnmpV3UserName and the two
        /// SNMPv3 protocol enums carry values in this class.
        /// </summary>
        public bool FlagAdminPasswordSet { get; set; }
        public bool FlagBootloaderPasswordSet { get; set; }
        public bool FlagFileSystemPasswordSet { get; set; }
        public bool FlagPjlPasswordSet { get; set; }
        public bool FlagSnmpV1GetCommunityNameSet { get; set; }
        public bool FlagSnmpV1SetCommunityNameSet { get; set; }
        public bool FlagSnmpV3AuthenticationPasswordSet { get; set; }
        public bool FlagSnmpV3AuthenticationProtocolSet { get; set; }
        public bool FlagSnmpV3PrivacyPasswordSet { get; set; }
        public bool FlagSnmpV3PrivacyProtocolSet { get; set; }
        public bool FlagSnmpV3UserNameSet { get; set; }
        public Guid ID { get; set; }
        public Common.LSSnmpV3AuthenticationProtocolType SnmpV3AuthenticationProtocol { get; set; }
        public Common.LSSnmpV3PrivacyProtocolType SnmpV3PrivacyProtocol { get; set; }
        public string SnmpV3UserName { get; set; } = String.Empty;
    }
}
