/*
 * Describes one server and its children as a tree of ServerVOs; strings start empty.
 */
using System;
using System.Collections.Generic;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the server, handed between the data layer and its callers.
    /// </summary>
    public class ServerVO
    {
        public string Address { get; set; } = String.Empty;
        /// <summary>
        /// Starts as an empty list, so building a ServerVO creates no child servers and the default
        /// constructor does not recurse.
        /// </summary>
        public IList<ServerVO> ChildrenVO { get; set; } = new List<ServerVO>();
        public long DBVersion { get; set; }
        public string Hostname { get; set; } = String.Empty;
        public Guid ID { get; set; }
        public string IPV4SubNetMask { get; set; } = String.Empty;
        public DateTime LastAttemptedConnectionTime { get; set; }
        public DateTime LastSuccessfulConnectionTime { get; set; }
        public string Name { get; set; } = String.Empty;
        public int RetryCount { get; set; }
        public Common.ServerRole Role { get; set; }
        public Common.ServerConnectionStatus ServerConnectionStatus { get; set; }
        public Common.State State { get; set; }
        public string URL { get; set; } = String.Empty;
    }
}
