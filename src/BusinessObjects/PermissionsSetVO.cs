using System;
using System.Collections.Generic;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the permissions set, handed between the data layer and its callers.
    /// </summary>
    public class PermissionsSetVO
    {
        public long DBVersion { get; set; }
        public Guid ID { get; set; }
        public IList<PermissionsVO> PermissionVO { get; set; } = new List<PermissionsVO>();
        public Common.State State { get; set; }
    }
}
