/*
 * Holds a task's schedule, run counts and status as plain settable properties, with no logic of
 * its own. The nested value objects and the collections start as new empty instances, so a newly
 * built object can be read without null checks. The value-type members keep their defaults until
 * they are set.
 */
using System;
using System.Collections.Generic;

namespace BusinessObjects
{
    /// <summary>
    /// Value object of the task base, handed between the data layer and its callers.
    /// </summary>
    public class TaskBaseVO
    {
        public bool BlockingFlag { get; set; }
        /// <summary>
        /// Nothing here ties this count to the size of DevicesRemaining, so callers set each one
        /// separately.
        /// </summary>
        public int CntDevicesRemaining { get; set; }
        public long DBVersion { get; set; }
        public IDictionary<string, Guid> DevicesRemaining { get; set; } = new Dictionary<string, Guid>();
        public DiscoveryVO DiscoveryVO { get; set; } = new DiscoveryVO();
        public string ErrorMessage { get; set; } = String.Empty;
        public Guid ID { get; set; }
        public DateTime LastRunDate { get; set; }
        public string Name { get; set; } = String.Empty;
        public DateTime NextRunDate { get; set; }
        public Guid ParentID { get; set; }
        public string ParentName { get; set; } = String.Empty;
        public QueryFilterDeviceVO QueryFilterDeviceVO { get; set; } = new QueryFilterDeviceVO();
        public IList<Guid> RecommendationIDs { get; set; } = new List<Guid>();
        public int RunCount { get; set; }
        public int RunningTasksCount { get; set; }
        public ScheduleVO ScheduleVO { get; set; } = new ScheduleVO();
        public ScheduledReportsVO ScheduledReportsVO { get; set; } = new ScheduledReportsVO();
        public bool SendEmail { get; set; }
        public ServerReferenceVO ServerRefVO { get; set; } = new ServerReferenceVO();
        /// <summary>
        /// This has no initializer, so it starts at State.None (0), not at State.Active.
        /// </summary>
        public Common.State State { get; set; }
        /// <summary>
        /// TaskStatus gives several names one value, so comparing against Running or against
        /// TASK_RUNNING gives the same result.
        /// </summary>
        public DataObjects.TaskStatus Status { get; set; }
        public string StatusMessage { get; set; } = String.Empty;
        public Common.TaskJob TaskJob { get; set; }
        public Common.TaskProcessingStep TaskProcessingStep { get; set; }
        public Common.TaskType TaskType { get; set; }
        public DateTime WhenCompleted { get; set; }
        public DateTime WhenDeleted { get; set; }
    }
}
