using System;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the schedule, handed between the data layer and its callers.
    /// </summary>
    public class ScheduleVO
    {
        public long DBVersion { get; set; }
        public Guid ID { get; set; }
        public Common.RepeatCycle RepeatCycle { get; set; }
        public DateTime StartTime { get; set; }
        public Common.State State { get; set; }
    }
}
