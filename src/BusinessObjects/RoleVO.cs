using System;
using System.Collections.Generic;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the role, handed between the data layer and its callers.
    /// </summary>
    public class RoleVO
    {
        public IList<System.Security.Principal.SecurityIdentifier> AllowedUsers { get; set; } = new List<System.Security.Principal.SecurityIdentifier>();
        public long DBVersion { get; set; }
        public Guid ID { get; set; }
        public string Name { get; set; } = String.Empty;
        public PermissionSetVO PermissionSetVO { get; set; } = new PermissionSetVO();
        public Common.State State { get; set; }
    }
}
