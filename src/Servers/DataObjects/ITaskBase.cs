/*
 * Describes a task as a set of paired Get and Set methods covering its identity, database version,
 * naming, state, scheduling, run timing, device filter, shutdown flag and server reference, plus a
 * single DoWork method. Implementations hold the values and supply the work.
 */
namespace DataObjects
{
    using System;

    using Common;

    /// <summary>
    /// No access modifier is given, so the interface is internal and only code in the same assembly
    /// can implement or use it.
    /// </summary>
    interface ITaskBase
    {
        #region Methods

        Guid GetID();

        void SetID(Guid o);

        long GetDBVersion();

        void SetDBVersion(long o);

        string GetName();

        void SetName(string o);

        string GetParentName();

        void SetParentName(string o);

        State GetState();

        void SetState(State o);

        TaskType GetTaskType();

        void SetTaskType(TaskType o);

        TaskJob GetTaskJob();

        void SetTaskJob(TaskJob o);

        TaskStatus GetStatus();

        void SetStatus(TaskStatus o);

        TaskProcessingStep GetTaskProcessingStep();

        void SetTaskProcessingStep(TaskProcessingStep o);

        Schedule GetSchedule();

        void SetSchedule(Schedule o);

        int GetRunCount();

        void SetRunCount(int o);

        DateTime GetLastRunTime();

        void SetLastRunTime(DateTime o);

        DateTime GetDeletedTime();

        void SetDeletedTime(DateTime o);

        DateTime GetNextRunTime();

        void SetNextRunTime(DateTime o);

        QueryFilterDevice GetQueryFilterDevice();

        void SetQueryFilterDevice(QueryFilterDevice o);

        bool GetShutdown();

        void SetShutdown(bool o);

        ServerReference GetServerRef();

        void SetServerRef(ServerReference o);

        /// <summary>
        /// DoWork takes no arguments and returns nothing, so it can only read its inputs from
        /// values set through the setters above and report results through state it changes.
        /// </summary>
        void DoWork(); 
        #endregion
    }
}
