/*
 * Unit tests for task scheduling and task working state. Most scheduling tests build an active
 * task with a repeat cycle and start time, call SetNextRunTimeAndUpdateStatus, and check the
 * returned time against the current clock. Because times come from DateTime.Now, most asserted
 * ranges are windows around the moment the test runs. Further tests check that a task which cannot
 * repeat, is stopped or is deleted reports the max date or refuses rescheduling. The last test
 * exercises the remaining-device, parent, blocking, recommendation, chunking and copy members of
 * ScheduledTask, TaskBase, ScheduledReports, Discovery and TaskInfo.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BusinessObjects;
using Common;
using DataObjects;
using Xunit;

namespace DataObjects.Tests
{
    public class TaskTests
    {
        /// <summary>
        /// Builds a TaskBase in the Active state whose schedule repeats on the given cycle from the
        /// given start; the scheduling tests here start from it.
        /// </summary>
        private static TaskBase TaskRepeating(RepeatCycle cycle, DateTime start)
        {
            TaskBase task = new TaskBase();
            task.State = State.Active;
            task.Schedule.RepeatCycle = cycle;
            task.Schedule.StartTime = start;
            return task;
        }

        /// <summary>
        /// Asks a fresh repeating task for its next run time and asserts its side effects: it must
        /// say it will run again, hold a waiting status and not carry the max date. Checking the
        /// returned time is left to the caller.
        /// </summary>
        private static DateTime NextRun(RepeatCycle cycle, DateTime start)
        {
            TaskBase task = TaskRepeating(cycle, start);
            bool willRunAgain;
            DateTime next = task.SetNextRunTimeAndUpdateStatus(out willRunAgain);
            Assert.True(willRunAgain);
            Assert.Equal(TaskStatus.TASK_WAITING_TO_BE_RUN, task.Status);
            Assert.Equal(TaskStatus.Unstarted, task.Status);
            // The max date marks a task that will not run again, as the test of a task that cannot
            // repeat shows.
            Assert.False(task.IsMaxDateForNextRunTime());
            return next;
        }

        [Fact]
        public void EachRepeatCycleGivesItsNextRunTime()
        {
            DateTime now = DateTime.Now;
            // The start is forty days back, at the current hour and minute 30, so every cycle has
            // many periods to roll forward through; at 14:05 today the start is 14:30 forty days
            // ago.
            DateTime start = now.Date.AddDays(-40).AddHours(now.Hour).AddMinutes(30);

            DateTime hourly = NextRun(RepeatCycle.CICLE_TIMES_PER_HOUR, start);
            Assert.Equal(30, hourly.Minute);
            // The hourly run keeps minute 30 and lands at most an hour ahead; the lower bound
            // allows one minute before now.
            Assert.InRange(hourly, now.AddMinutes(-1), now.AddHours(1));

            foreach (RepeatCycle cycle in new[] { RepeatCycle.CICLE_4HOURS, RepeatCycle.CICLE_8HOURS, RepeatCycle.CICLE_DAYLY })
            {
                // Maps each cycle to its period in hours so that one loop can check all three
                // cycles.
                int hours = cycle == RepeatCycle.CICLE_4HOURS ? 4 : cycle == RepeatCycle.CICLE_8HOURS ? 8 : 24;
                DateTime next = NextRun(cycle, start);
                Assert.Equal(30, next.Minute);
                // The next hour must differ from the start hour by a whole number of periods.
                // Adding 24 keeps the difference non-negative before the modulo: with start hour
                // 22 and next hour 6 on an 8-hour cycle, (6 - 22 + 24) % 8 = 0.
                Assert.Equal(0, (next.Hour - start.Hour + 24) % hours);
                Assert.InRange(next, now.AddMinutes(-1), now.AddHours(hours));
            }

            DateTime weekly = NextRun(RepeatCycle.CICLE_7DAYS, start);
            // A weekly run must fall a whole number of weeks after the start, so the tick
            // difference divides evenly by seven days.
            Assert.Equal(0, (weekly - start).Ticks % TimeSpan.FromDays(7).Ticks);
            Assert.InRange(weekly, now, now.AddDays(7));

            DateTime asap = NextRun(RepeatCycle.CICLE_ASAP, start);
            // An ASAP cycle ignores the old start and schedules between one and three minutes
            // after now.
            Assert.InRange(asap, now.AddMinutes(1), now.AddMinutes(3));

            DateTime future = now.AddDays(3);
            // A start that is still in the future comes back unchanged, with no period added.
            Assert.Equal(future, NextRun(RepeatCycle.CICLE_DAYLY, future));
        }

        [Fact]
        public void AMonthlyRunKeepsItsDayClampedToTheMonth()
        {
            DateTime now = DateTime.Now;
            // The start is 31 January of last year at 06:15, so rolling forward month by month
            // must pass through shorter months.
            DateTime start = new DateTime(now.Year - 1, 1, 31, 6, 15, 0);
            DateTime next = NextRun(RepeatCycle.CICLE_MONTHLY, start);
            // The day stays 31 where the month has one and otherwise becomes the month's last day,
            // such as 30 in April; the time of day is kept.
            Assert.Equal(Math.Min(31, DateTime.DaysInMonth(next.Year, next.Month)), next.Day);
            Assert.Equal(new TimeSpan(6, 15, 0), next.TimeOfDay);
            Assert.InRange(next, now.AddDays(-1), now.AddMonths(2));

            // this month's run while it is ahead, else next month's
            DateTime ahead = now.Date.AddHours(now.Hour).AddMinutes(now.Minute + 2);
            // The start lies in January 2020, yet the result falls in the current month, so the
            // roll forward keeps the start's day and time and only advances the month.
            Assert.Equal(ahead, NextRun(RepeatCycle.CICLE_MONTHLY, new DateTime(2020, 1, ahead.Day, ahead.Hour, ahead.Minute, 0)));
            DateTime passed = now.Date.AddHours(now.Hour).AddMinutes(now.Minute - 1);
            Assert.Equal(passed.AddMonths(1), NextRun(RepeatCycle.CICLE_MONTHLY, new DateTime(2020, 1, passed.Day, passed.Hour, passed.Minute, 0)));
        }

        [Fact]
        public void ATaskThatCannotRepeatGetsTheMaxDate()
        {
            // CICLE_NONE, with a start already passed and a running status, leaves no further run.
            TaskBase once = TaskRepeating(RepeatCycle.CICLE_NONE, DateTime.Now.AddDays(-1));
            once.Status = TaskStatus.TASK_RUNNING;
            bool willRunAgain;
            Assert.Equal(DateTime.MaxValue, once.SetNextRunTimeAndUpdateStatus(out willRunAgain));
            Assert.False(willRunAgain);
            Assert.True(once.IsMaxDateForNextRunTime());
            Assert.True(once.CanSetStatusToCompleted());

            TaskBase stopped = TaskRepeating(RepeatCycle.CICLE_DAYLY, DateTime.Now.AddDays(-1));
            // Rescheduling depends on status as well as on the cycle: the same daily task is
            // refused once it is stopped.
            Assert.True(stopped.CanBeScheduledToRunAgain());
            stopped.Status = TaskStatus.TASK_STOPPED;
            Assert.False(stopped.HasGoodStatus());
            Assert.False(stopped.CanBeScheduledToRunAgain());
            Assert.False(stopped.CanSetStatusToCompleted());

            TaskBase deleted = TaskRepeating(RepeatCycle.CICLE_DAYLY, DateTime.Now.AddDays(-1));
            // Changing State alone to Deleted blocks rescheduling and gives WhenDeleted a value
            // other than the max date.
            deleted.State = State.Deleted;
            Assert.False(deleted.CanBeScheduledToRunAgain());
            Assert.NotEqual(DateTime.MaxValue, deleted.WhenDeleted);

            TaskBase later = new TaskBase();
            // SetRunTime writes the same time both to NextRunDate and to the StartTime of the
            // device query filter.
            later.SetRunTime(new DateTime(2030, 1, 2));
            Assert.Equal(new DateTime(2030, 1, 2), later.NextRunDate);
            Assert.Equal(new DateTime(2030, 1, 2), later.QueryFilterDevice.StartTime);
        }

        [Fact]
        public void ATaskHoldsItsWorkingState()
        {
            ScheduledTask task = new ScheduledTask();
            Guid printer = Guid.NewGuid();
            task.InitializeDevicesRemaining(new Dictionary<string, Guid> { { "10.0.0.1", printer }, { "10.0.0.2", Guid.NewGuid() } });
            // Adding an address that is already present leaves the count at two, so the remaining
            // devices behave as a set keyed by address.
            task.AddDeviceToDevicesRemaining("10.0.0.1", printer);
            Assert.Equal(2, task.CntDevicesRemaining);
            task.RemoveDeviceFromDevicesRemaining("10.0.0.2");
            Assert.Equal(1, task.CntDevicesRemaining);
            Assert.True(task.HasDevicesRemaining());
            task.ClearDevicesRemaining();
            Assert.False(task.HasDevicesRemaining());

            Assert.False(task.HasParent());
            task.ParentID = Guid.NewGuid();
            Assert.True(task.HasParent());
            task.BlockingFlag = true;
            Assert.True(task.IsTaskBlocking());
            // ProcessShutdown sets the flag that GetShutdown reads.
            task.ProcessShutdown();
            Assert.True(task.GetShutdown());
            task.EapIDToRecommendations.Add("eap", new Recommendation());
            task.ClearRecommendationsToEapID();
            Assert.Empty(task.EapIDToRecommendations);

            task.QueryFilterDevice.GroupID = Guid.NewGuid();
            task.QueryFilterDevice.GroupName = "Floor 2";
            // ResetForChunking clears the group filter to an empty Guid and an empty name.
            task.ResetForChunking();
            Assert.Equal(Guid.Empty, task.QueryFilterDevice.GroupID);
            Assert.Equal(string.Empty, task.QueryFilterDevice.GroupName);

            // The policy ID counts as valid once PolicyDBRef in the query filter holds a new Guid;
            // ProcessTask then returns true.
            Assert.False(task.HasValidPolicyID());
            task.QueryFilterDevice.PolicyRef.PolicyDBRef = Guid.NewGuid();
            Assert.True(task.HasValidPolicyID());
            Assert.True(task.ProcessTask());

            task.State = State.Active;
            task.Status = TaskStatus.READYTOPROCESS;
            // READYTOPROCESS counts as waiting or being processed, while a stopped status does
            // not.
            Assert.True(task.IsWaitingForProcessingOrBeingProcessed());
            task.Status = TaskStatus.TASK_STOPPED;
            Assert.False(task.IsWaitingForProcessingOrBeingProcessed());
            // After the stop, WhenCompleted holds a value other than the max date.
            Assert.NotEqual(DateTime.MaxValue, task.WhenCompleted);
            // a copy keeps when the task stopped and was deleted, and its blocking
            task.State = State.DELETED;
            task.WhenCompleted = new DateTime(2026, 1, 2);
            task.WhenDeleted = new DateTime(2026, 1, 3);
            TaskBase copied = new TaskBase(task);
            Assert.Equal(new DateTime(2026, 1, 2), copied.WhenCompleted);
            Assert.Equal(new DateTime(2026, 1, 3), copied.WhenDeleted);
            Assert.True(copied.IsTaskBlocking());

            // ScheduledReports joins the VO's address list with commas and no spaces, and its copy
            // constructor keeps Locale.
            ScheduledReports reports = new ScheduledReports(new ScheduledReportsVO { EmailAddresses = new List<string> { "a@example.invalid", "b@example.invalid" } });
            Assert.Equal("a@example.invalid,b@example.invalid", reports.EmailAddresses);
            reports.Locale = "de-DE";
            Assert.Equal("de-DE", new ScheduledReports(reports).Locale);
            // The range ends are the fourth and fifth constructor arguments; CopyFrom then carries
            // the end address into an empty Discovery.
            Discovery discovery = new Discovery(Guid.NewGuid(), default(DiscoveryTaskType), 2, "10.0.0.1", "10.0.0.9", string.Empty);
            Discovery copy = new Discovery();
            copy.CopyFrom(discovery, true);
            Assert.Equal("10.0.0.9", copy.EndIPRange);

            // TaskInfo wraps the current thread and the task: it starts as Running, takes its Guid
            // from the task's ID and holds the same task instance.
            TaskInfo info = new TaskInfo("nightly", Thread.CurrentThread, task);
            Assert.Equal(TaskStatus.Running, info.Status);
            Assert.Equal(task.ID, info.Guid);
            Assert.Same(task, info.TaskBase);
        }
    }
}
