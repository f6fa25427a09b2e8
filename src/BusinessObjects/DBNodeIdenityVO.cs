using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the dbnode idenity, handed between the data layer and its callers.
    /// </summary>
    public class DBNodeIdenityVO
    {
        public long DBVersion { get; set; }
        public Guid Guid { get; set; }
        public Guid ID { get; set; }
        public bool IsFound { get; set; }
        public Common.State State { get; set; }
    }
}
