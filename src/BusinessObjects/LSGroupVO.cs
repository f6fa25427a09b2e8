using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the lsgroup, handed between the data layer and its callers.
    /// </summary>
    public class LSGroupVO
    {
        public long DBVersion { get; set; }
        public QueryFilterDeviceVO FilterVO { get; set; } = new QueryFilterDeviceVO();
        public string GroupFilterCriteria { get; set; } = String.Empty;
        public Common.GroupType GroupType { get; set; }
        public bool HasChildren { get; set; }
        public Guid ID { get; set; }
        public bool IsAutoGroup { get; set; }
        public string Name { get; set; } = String.Empty;
        public Guid ParentID { get; set; }
        public string ParentName { get; set; } = String.Empty;
        public Common.State State { get; set; }
    }
}
