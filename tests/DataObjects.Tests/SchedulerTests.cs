/*
 * Saves ScheduledTask rows with a chosen status, next-run time, job, parent and query filter, then
 * checks which rows each scheduler query of DBSession returns. Names carry a new GUID, and parent,
 * group and policy IDs are fresh GUIDs, so exact ID lists can be asserted. The first test covers
 * waiting, child and group/policy lookups. The second covers duplicate detection by group, device
 * or recent run.
 */
using System;
using System.Collections;
using System.Linq;
using Common;
using DataObjects;
using Xunit;

namespace DataObjects.Tests
{
    [Collection("database")]
    public class SchedulerTests
    {
        /// <summary>
        /// Every task is saved Active with a GUID-suffixed name. Job and parent default to their
        /// type's default when not passed.
        /// </summary>
        private static ScheduledTask SavedTask(string name, TaskStatus status, DateTime nextRun, TaskJob job = default(TaskJob), Guid parent = default(Guid))
        {
            ScheduledTask task = new ScheduledTask();
            task.Name = name + "-" + Guid.NewGuid();
            task.State = State.Active;
            task.Status = status;
            task.NextRunDate = nextRun;
            task.TaskJob = job;
            task.ParentID = parent;
            task.Save();
            return task;
        }

        /// <summary>
        /// Turns a query result into an array of IDs. Cast throws if any element is not a TaskBase.
        /// </summary>
        private static Guid[] IDs(IList tasks)
        {
            return tasks.Cast<TaskBase>().Select(t => t.ID).ToArray();
        }

        [Fact]
        public void TheSchedulerSelectsTasksByStatusTimeParentAndTarget()
        {
            DateTime now = DateTime.Now;
            ScheduledTask due = SavedTask("due", TaskStatus.TASK_WAITING_TO_BE_RUN, now.AddMinutes(-5));
            ScheduledTask later = SavedTask("later", TaskStatus.Unstarted, now.AddDays(1));
            ScheduledTask running = SavedTask("running", TaskStatus.TASK_RUNNING, now.AddMinutes(-5));

            DBSession db = new DBSession();
            // With the cutoff at now, only the waiting task due five minutes ago qualifies. The
            // task due tomorrow is not due yet, and the running task is excluded by its status.
            Guid[] waiting = IDs(db.GetListOfScheduledTasksWaitingToBeProcessed(now));
            Assert.Contains(due.ID, waiting);
            Assert.DoesNotContain(later.ID, waiting);
            Assert.DoesNotContain(running.ID, waiting);
            // Moving the cutoff two days ahead brings in the Unstarted task, so Unstarted counts
            // as waiting once it is due.
            Assert.Contains(later.ID, IDs(new DBSession().GetListOfScheduledTasksWaitingToBeProcessed(now.AddDays(2))));

            Guid parent = Guid.NewGuid();
            ScheduledTask child = SavedTask("child", TaskStatus.CreatingTaskChildren, now, parent: parent);
            SavedTask("child-done", TaskStatus.TASK_STOPPED, now, parent: parent);
            // Of the two children of a fresh parent, the stopped one counts as done, leaving only
            // the one still creating children.
            Assert.Equal(new[] { child.ID }, IDs(new DBSession().GetListOfChildernTasksNotDone(parent)));

            ScheduledTask grouped = SavedTask("grouped", TaskStatus.TASK_QUEUED, now);
            // The group and policy IDs are set after the first save and then saved again.
            grouped.QueryFilterDevice.GroupID = Guid.NewGuid();
            grouped.QueryFilterDevice.PolicyRef.PolicyDBRef = Guid.NewGuid();
            grouped.Save();
            // true looks the ID up as a group ID and false as a policy ID, and an unknown GUID
            // finds nothing.
            Assert.Equal(new[] { grouped.ID }, IDs(new DBSession().GetTasksWithGroupIDOrPolicyID(grouped.QueryFilterDevice.GroupID, true)));
            Assert.Equal(new[] { grouped.ID }, IDs(new DBSession().GetTasksWithGroupIDOrPolicyID(grouped.QueryFilterDevice.PolicyRef.PolicyDBRef, false)));
            Assert.Empty(new DBSession().GetTasksWithGroupIDOrPolicyID(Guid.NewGuid(), true));
        }

        [Fact]
        public void ADuplicateTaskIsFoundForAGroupADeviceOrARecentRun()
        {
            TaskJob job = (TaskJob)7;
            ScheduledTask forGroup = SavedTask("dup-group", TaskStatus.Unstarted, DateTime.Now, job);
            forGroup.QueryFilterDevice.GroupID = Guid.NewGuid();
            forGroup.Save();
            // A task in Error status still counts as a duplicate for its device.
            ScheduledTask forDevice = SavedTask("dup-device", TaskStatus.Error, DateTime.Now, job);
            Guid printer = Guid.NewGuid();
            forDevice.QueryFilterDevice.AddDeviceID(printer);
            forDevice.Save();

            DBSession db = new DBSession();
            // With the third argument true, the string is matched as a group ID. The same group
            // with another job value, or another group with the same job, gives no match.
            Assert.True(db.HasDuplicateTask(job, true, true, forGroup.QueryFilterDevice.GroupID.ToString(), 10));
            Assert.False(new DBSession().HasDuplicateTask(job, true, true, Guid.NewGuid().ToString(), 10));
            Assert.False(new DBSession().HasDuplicateTask((TaskJob)8, true, true, forGroup.QueryFilterDevice.GroupID.ToString(), 10));
            // With the third argument false, the string is matched against the device IDs in the
            // task's filter.
            Assert.True(new DBSession().HasDuplicateTask(job, true, false, printer.ToString(), 10));
            Assert.False(new DBSession().HasDuplicateTask(job, true, false, Guid.NewGuid().ToString(), 10));

            TaskJob runJob = (TaskJob)9;
            ScheduledTask ran = SavedTask("ran", TaskStatus.Cancelled, DateTime.Now, runJob);
            ran.LastRunDate = DateTime.Now.AddMinutes(-30);
            ran.Save();
            // With no group or device, the last argument sets a window, read as minutes. The run
            // 30 minutes ago falls outside a window of 10 but inside one of 60, even though the
            // task is Cancelled.
            Assert.False(new DBSession().HasDuplicateTask(runJob, false, false, null, 10));
            Assert.True(new DBSession().HasDuplicateTask(runJob, false, false, null, 60));
        }
    }
}
