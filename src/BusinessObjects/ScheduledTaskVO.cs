using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the scheduled task, handed between the data layer and its callers.
    /// </summary>
    public class ScheduledTaskVO : TaskBaseVO
    {
    }
}
