using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the roles, handed between the data layer and its callers.
    /// </summary>
    public class RolesVO
    {
        public long DBVersion { get; set; }
        public Guid ID { get; set; }
        public string Name { get; set; } = String.Empty;
        public PermissionsSetVO RolePermissionSetVO { get; set; } = new PermissionsSetVO();
        public Common.State State { get; set; }
        public Common.UserRoleType UserRoleType { get; set; }
    }
}
