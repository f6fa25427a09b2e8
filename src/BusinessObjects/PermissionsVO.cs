using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the permissions, handed between the data layer and its callers.
    /// </summary>
    public class PermissionsVO
    {
        public long DBVersion { get; set; }
        public Guid ID { get; set; }
        public Common.PermissionsType PermissionType { get; set; }
        public Common.State State { get; set; }
    }
}
