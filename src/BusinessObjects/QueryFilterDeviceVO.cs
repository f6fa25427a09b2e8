using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the query filter device, handed between the data layer and its callers.
    /// </summary>
    public class QueryFilterDeviceVO : QueryFilterVO
    {
        public Guid GroupID { get; set; }
        public string GroupName { get; set; } = String.Empty;
    }
}
