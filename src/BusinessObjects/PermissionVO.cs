using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the permission, handed between the data layer and its callers.
    /// </summary>
    public class PermissionVO
    {
        public bool AllowChange { get; set; }
        public bool AllowVisibility { get; set; }
        public long DBVersion { get; set; }
        public Guid ID { get; set; }
        public Common.PermissionType PermissionType { get; set; }
        public Common.State State { get; set; }
    }
}
