using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the task info, handed between the data layer and its callers.
    /// </summary>
    public class TaskInfoVO
    {
        public Guid Guid { get; set; }
        public string Name { get; set; } = String.Empty;
        public DateTime StartTime { get; set; }
        public DataObjects.TaskStatus Status { get; set; }
    }
}
