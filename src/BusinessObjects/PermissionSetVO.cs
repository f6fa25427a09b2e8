using System;
using System.Collections.Generic;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the permission set, handed between the data layer and its callers.
    /// </summary>
    public class PermissionSetVO
    {
        public long DBVersion { get; set; }
        public Guid ID { get; set; }
        public IList<PermissionVO> PermissionVOs { get; set; } = new List<PermissionVO>();
        public Common.State State { get; set; }
    }
}
