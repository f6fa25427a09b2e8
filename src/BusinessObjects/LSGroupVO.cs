using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the lsgroup, handed between the data layer and its callers.
    /// </summary>
    public class LSGroupVO
    {
        public long DBVersion { get; set; }
        public QueryFilterDeviceVO FilterVO { get; set; }
        public string GroupFilterCriteria { get; set; }
        public Common.GroupType GroupType { get; set; }
        public bool HasChildren { get; set; }
        public Guid ID { get; set; }
        public bool IsAutoGroup { get; set; }
        public string Name { get; set; }
        public Guid ParentID { get; set; }
        public string ParentName { get; set; }
        public Common.State State { get; set; }
    }
}
