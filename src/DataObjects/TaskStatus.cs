namespace DataObjects
{
    /// <summary>
    /// TaskStatus
    /// </summary>
    /// <remarks>
    /// The status of a task. The scheduler (DBSession) and the tasks (TaskBase, ScheduledTask, TaskInfo)
    /// name the same status in their own words: those names share one value.
    /// </remarks>
    public enum TaskStatus
    {
        Unknown = 0,
        TASK_WAITING_TO_BE_RUN = 1,
        Unstarted = TASK_WAITING_TO_BE_RUN,
        READYTOPROCESS = TASK_WAITING_TO_BE_RUN,
        TASK_QUEUED = 2,
        TASK_QUEUEING = 3,
        TASK_QUEUED_WITH_ERRORS = 4,
        TASK_RUNNING = 5,
        Running = TASK_RUNNING,
        PROCESSING = TASK_RUNNING,
        TASK_RUNNING_WITH_ERRORS = 6,
        TASK_COMPLETED_WITH_ERRORS = 7,
        TASK_STOPPED = 8,
        PROCESSED = 9,
        CreatingTaskChildren = 10,
        Cancelled = 11,
        Error = 12
    }
}
