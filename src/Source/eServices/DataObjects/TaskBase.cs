/*
 * Holds one scheduled task's persisted state: identity, schedule, status, target devices and
 * recommendations. It also works out when a repeating task should next run.
 * SetNextRunTimeAndUpdateStatus first asks CanBeScheduledToRunAgain, which needs a VALID state, a
 * repeat cycle and a status accepted by HasGoodStatus. It then picks one of the
 * Determine*NextRunTime helpers, all of which build dates through CalculateBaseTime. The CopyFrom*
 * methods load this task from another task, a scheduled task or a value object. Save reuses
 * CopyFrom to merge changes into the stored copy when the database reports stale data. The
 * remaining-devices dictionary and its count are kept in step by UpdateDevicesRemainingCount.
 */
using System;
using System.Diagnostics;
using Common;
using System.Collections.Generic;
using BusinessObjects;
using LocksmithCore;

namespace DataObjects
{
    /// <summary>
    /// TaskBase is the base class from which all Tasks are derived.
    /// 
    /// It defines the behavior and atrributes common to all tasks as well as
    /// some commonly shared routines.
    /// </summary>
    public class TaskBase : BaseDataObjects, ITaskBase
    {
        /// <summary>
        /// Length cap that the StatusMessage and ErrorMessage property setters pass to
        /// TruncateString; the legacy SetStatusMessage and SetErrorMessage write the fields
        /// directly and do not apply it.
        /// </summary>
        private const int MAX_DB_STRING_MSG = 256;  // Maximum length of strings used in database

        private Guid id = Guid.Empty;
        private long dbVersion;
        private string name = string.Empty;

        private string parentName = string.Empty;
        private Guid parentID = Guid.Empty;
  
        private Schedule schedule = new Schedule();

        private TaskStatus status = TaskStatus.TASK_QUEUED;
        private TaskProcessingStep taskProcessingStep = TaskProcessingStep.NOT_STARTED;
        private TaskJob taskJob;
        private TaskType taskType;
        private bool blockingFlag;
        private int runCount;
        /// <summary>
        /// Cached size of devicesRemaining. Each method here that changes that dictionary ends by
        /// calling UpdateDevicesRemainingCount to refresh it, while the CntDevicesRemaining setter
        /// and SetCntDevicesRemaining write it directly.
        /// </summary>
        private int cntDevicesRemaining;
        private int runningTasksCount;
        
        /// <summary>
        /// A new task starts as CONSTRUCTING, so CanBeScheduledToRunAgain stays false until
        /// something sets State to VALID.
        /// </summary>
        private State state = State.CONSTRUCTING;

        /// <summary>
        /// DateTime.MaxValue marks these dates as not yet reached; IsMaxDateForNextRunTime tests
        /// nextRunDate against it, and setting State to DELETED or Status to TASK_STOPPED stamps
        /// the matching field.
        /// </summary>
        private DateTime whenDeleted = DateTime.MaxValue;
        private DateTime whenCompleted = DateTime.MaxValue;

        private DateTime lastRunDate = DateTime.MaxValue;
        private DateTime nextRunDate = DateTime.MaxValue;

        private QueryFilterDevice queryFilterDevice = new QueryFilterDevice();

        private IList<Guid> recommendationIDs = new List<Guid>();
        /// <summary>
        /// Keyed by device IP string with the device's Guid as value; AddDeviceToDevicesRemaining
        /// keeps the first Guid when the same IP is added twice.
        /// </summary>
        private IDictionary<string, Guid> devicesRemaining = new Dictionary<string, Guid>();

        private string statusMessage = string.Empty;
        private string errorMessage = string.Empty;

        /// <summary>
        /// Set by ProcessShutdown and cleared only through the property, the legacy setter,
        /// CopyFrom or the value-object constructor.
        /// </summary>
        private bool shutdown;

        private ServerReference serverRef = new ServerReference();
        /// <summary>
        /// Copied entry by entry by CopyFrom and CopyFromScheduledTask, but CopyFromVO empties it,
        /// so a task built from a value object starts with no entries here.
        /// </summary>
        private IDictionary<string, Recommendation> eapIDToRecommendations = new Dictionary<string, Recommendation>();
        private Discovery discovery = new Discovery();
        private ScheduledReports scheduledReports = new ScheduledReports();

        private bool sendEmail;

        public TaskBase() { }

        /// <summary>
        /// Copy Constructor to Shallow Copy object
        /// </summary>
        public TaskBase(TaskBase o)
        {
            // Passing true copies the source's DBVersion as well. The three collections are
            // refilled entry by entry into this instance's own list and dictionaries, so later
            // adds or removes on either task leave the other's collections alone.
            CopyFrom(o, true);
        }

        /// <summary>
        /// Constructor to Shallow Copy object
        /// </summary>
        public TaskBase(TaskBaseVO o)
        {
            // All three flags are true, so status, the query filter IDs and the versions all come
            // from the value object; CopyFromVO never touches shutdown, so it is set here.
            CopyFromVO(o, true, true, true);
            shutdown = false;
        }

        /// <summary>
        /// All three conditions must hold. For example, a VALID task with a daily repeat cycle and
        /// status TASK_RUNNING_WITH_ERRORS gives true, while the same task with TASK_STOPPED gives
        /// false because HasGoodStatus rejects it.
        /// </summary>
        public virtual bool CanBeScheduledToRunAgain()
        {
            if (State == State.VALID &&  Schedule.HasRepeatCycle() && HasGoodStatus())                
            {               
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts the queued, running and waiting statuses plus TASK_COMPLETED_WITH_ERRORS; any
        /// other value, TASK_STOPPED among them, falls to the default and counts as not good.
        /// </summary>
        public virtual bool HasGoodStatus()
        {
            switch (status)
            {
                case TaskStatus.TASK_QUEUED:
                case TaskStatus.TASK_QUEUED_WITH_ERRORS:
                case TaskStatus.TASK_QUEUEING:
                case TaskStatus.TASK_RUNNING:
                case TaskStatus.TASK_RUNNING_WITH_ERRORS:
                case TaskStatus.TASK_WAITING_TO_BE_RUN:
                case TaskStatus.TASK_COMPLETED_WITH_ERRORS:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A task that can run again may always be marked completed; otherwise the same status list
        /// as HasGoodStatus decides. With the base implementations both branches give the same
        /// answer as HasGoodStatus, and they can differ only when a subclass overrides one of those
        /// two methods.
        /// </summary>
        public virtual bool CanSetStatusToCompleted()
        {           
            if (!CanBeScheduledToRunAgain())
            {
                switch (status)
                {
                    case TaskStatus.TASK_QUEUED:
                    case TaskStatus.TASK_QUEUED_WITH_ERRORS:
                    case TaskStatus.TASK_QUEUEING:
                    case TaskStatus.TASK_RUNNING:
                    case TaskStatus.TASK_RUNNING_WITH_ERRORS:
                    case TaskStatus.TASK_WAITING_TO_BE_RUN:
                    case TaskStatus.TASK_COMPLETED_WITH_ERRORS:
                        return true;
                    default:
                        return false;
                }
            }  
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Builds a date by offsets from 1 January of the current year, so values past their range
        /// roll over instead of throwing. For example, month 3, day 15, hours 9, minutes 30 gives
        /// 15 March 09:30. Month 13 gives 1 January of next year, and hours 24 gives 00:00 of the
        /// following day. Callers depend on this rollover to move to the next hour, day or month.
        /// </summary>
        private DateTime CalculateBaseTime(int year, int month, int day, int hours, int minutes)
        {
            int targetDay;
            int targetMonth;

            // Months and days are 1-based, so one is subtracted to get an offset; zero or negative
            // input is clamped to the first month or day rather than going backwards.
            if (month <= 0)
            {
                targetMonth = 0;
            }
            else
            {
                targetMonth = month - 1;
            }
            if (day <= 0)
            {
                targetDay = 0;
            }
            else
            {
                targetDay = day - 1;
            }
            // AddMonths is applied before AddDays, so a day past the end of the month spills into
            // the next month; for example, month 2 with day 31 lands in early March.
            // AdjustDaysForTargetMonth exists to prevent that.
            DateTime myDate = new DateTime(DateTime.Now.Year, 1, 1);
            DateTime newDate = myDate.AddMonths(targetMonth);
            DateTime dayDate = newDate.AddDays(targetDay);
            DateTime hourDate = dayDate.AddHours(hours);
            return hourDate.AddMinutes(minutes);
        }

        /// <summary>
        /// Only the minute of the start time matters. For example, with minutes 45, a current time
        /// of 10:20 gives 10:45 today, and 10:50 gives 11:45. A current minute equal to 45 also
        /// moves to the next hour, because the comparison is strict.
        /// </summary>
        private DateTime DetermineHourlyNextRunTime(int month, int days, int hours, int minutes)
        {
            // if now is before the minutes for the next hour, then the next run time is now
            // otherwise add an hour to now and that is the next run time

            if (DateTime.Now.Minute < minutes)
            {
                return CalculateBaseTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, minutes);
            }
            // At 23:xx the hour becomes 24, and CalculateBaseTime's AddHours carries this into
            // 00:xx of the next day.
            return CalculateBaseTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour + 1, minutes);
        }

        /// <summary>
        /// For example, with hours 9 and minutes 30, 08:00 and 09:10 both give 09:30 today, while
        /// 09:30 itself and 14:00 give 09:30 tomorrow. Day + 1 on the last day of a month rolls
        /// into the next month through CalculateBaseTime.
        /// </summary>
        private DateTime DetermineDailyNextRunTime(int month, int days, int hours, int minutes)
        {
            // if now is before the hour for the next day, then the next run time is at that hour
            // otherwise set the date to tomorrow
            if (DateTime.Now.Hour < hours)
            {
                return CalculateBaseTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hours, minutes);
            }
            if (DateTime.Now.Hour == hours)
            {
                if (DateTime.Now.Minute < minutes)
                {
                    return CalculateBaseTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hours, minutes);
                }
            }
          return CalculateBaseTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day + 1, hours, minutes);
        }

        /// <summary>
        /// Steps forward from the original start time in whole weeks, keeping its weekday and time
        /// of day. For example, a start on the 1st at 09:00 with today the 20th passes through the
        /// 8th and 15th and returns the 22nd at 09:00. A start time not earlier than now is
        /// returned unchanged.
        /// </summary>
        private DateTime Determine7DaysNextRunTime(DateTime startTime)
        {
            DateTime next7DaysBase = startTime;
            while (next7DaysBase < DateTime.Now)
            {
                next7DaysBase = next7DaysBase.AddDays(7);
            }

            return next7DaysBase;
        }

        /// <summary>
        /// Tries this month first and falls back to next month. For example, with days 31 and hours
        /// 8 in April, the first candidate is clamped to 30 April 08:00; once that has passed, the
        /// result is 31 May 08:00. In December, month 13 rolls to January of next year.
        /// </summary>
        private DateTime DetermineMonthlyNextRunTime(int month, int days, int hours, int minutes)
        {
            // if now is before the month for the next run, then the next run time is on the specified day, hour and minute
            // otherwise set the month to next month
            DateTime thisMonthsRunTime = CalculateBaseTime(DateTime.Now.Year, DateTime.Now.Month, AdjustDaysForTargetMonth(DateTime.Now.Month, days), hours, minutes);
            if (DateTime.Now < thisMonthsRunTime)
            {
                return thisMonthsRunTime;
            }
            return CalculateBaseTime(DateTime.Now.Year, DateTime.Now.Month + 1, AdjustDaysForTargetMonth(DateTime.Now.Month + 1, days), hours, minutes);       
        }

        /// <summary>
        /// Clamps a day number to the length of the target month so CalculateBaseTime cannot spill
        /// into the following month. For example, days 31 in February of a non-leap year returns
        /// 28. Month 13 is first resolved through CalculateBaseTime to next January, and q.Year is
        /// used so leap years are judged for the right year.
        /// </summary>
        private int AdjustDaysForTargetMonth(int month, int days)
        {
            int DaysInMonth;

            DateTime q = CalculateBaseTime(DateTime.Now.Year, month, 1, 0, 0);
            DaysInMonth = DateTime.DaysInMonth(q.Year, q.Month);
            if (days > DaysInMonth)
            {
                return (DaysInMonth);
            }
            else
            {
                return days;
            }

        }

        //----------------------------------------------------------------------------
        private DateTime Determine4HourNextRunTime(int month, int days, int hours, int minutes)
        {
            //--- q is the orginal scheduled task time. SortedList keeps the candidate run times in order.
            SortedList<DateTime, DateTime> runtimes = new SortedList<DateTime, DateTime>();
            int c = 6; //-- required for loop counter.
            int cInc = 4; //-- required for loop incrementor.
            for (int i = 0; i < c; i++)
            {
                DateTime myNextScheduledTime = CalculateBaseTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hours, minutes);
                DateTime q = myNextScheduledTime.AddHours(i * cInc);
                int hour = q.Hour;

                {
                    DateTime myNextRunDate = CalculateBaseTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hours, minutes);
                    // Only q.Hour is kept and today's date is reused, so candidates that wrap past
                    // midnight still fall on today. With hours 22 they become 22, 02, 06, 10, 14
                    // and 18. Six steps of four hours cover 24 distinct hours, so SortedList.Add
                    // never meets a duplicate key.
                    myNextRunDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hour, minutes, 0);
                    runtimes.Add(myNextRunDate, myNextRunDate);
                }
            }
            foreach (DateTime key in runtimes.Keys)
            {
                if (key > DateTime.Now)
                {
                    return key;
                }
            }
            // Every candidate today has passed, so the earliest one, moved to tomorrow, is the
            // next run.
            return runtimes.Keys[0].AddDays(1);
        }

        /// <summary>
        /// Same approach as Determine4HourNextRunTime but with three candidates eight hours apart;
        /// for example, hours 5 gives 05:xx, 13:xx and 21:xx today, and after 21:xx the result is
        /// 05:xx tomorrow.
        /// </summary>
        private DateTime Determine8HourNextRunTime(int month, int days, int hours, int minutes)
        {
            //--- q is the orginal scheduled task time. SortedList keeps the candidate run times in order.
            SortedList<DateTime, DateTime> runtimes = new SortedList<DateTime, DateTime>();
            int c = 3;       //-- required for loop counter.
            int cInc = 8;    //-- required for loop incrementor.
            for (int i = 0; i < c; i++)
            {
                DateTime myNextScheduledTime = CalculateBaseTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hours, minutes);
                DateTime q = myNextScheduledTime.AddHours(i * cInc);
                int hour = q.Hour;

                {
                    DateTime myNextRunDate = CalculateBaseTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hours, minutes);
                    // As in the four-hour case, wrapped hours stay on today's date, and three
                    // steps of eight hours give three distinct keys.
                    myNextRunDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hour, minutes, 0);
                    runtimes.Add(myNextRunDate, myNextRunDate);
                }
            }
            foreach (DateTime key in runtimes.Keys)
            {
                if (key > DateTime.Now)
                {
                    return key;
                }
            }
            return runtimes.Keys[0].AddDays(1);
        }

        /// <summary>
        /// Returns the new NextRunDate and reports through willRunAgain whether the task is
        /// rescheduled. A task that cannot run again gets DateTime.MaxValue and keeps its current
        /// status. Any task that can run again is set to TASK_WAITING_TO_BE_RUN, even when its
        /// first start is still in the future.
        /// </summary>
        public virtual DateTime SetNextRunTimeAndUpdateStatus(out bool willRunAgain)
        {
            // if we cannot schedule it to run again, just set the next run time to maxdate
            if (!CanBeScheduledToRunAgain())
            {
                NextRunDate = DateTime.MaxValue;
                willRunAgain = false;
            }
            else
            {
                // If the start time has not been reached yet, it is the next run time.  If the start time is in the past, calculate a new
                // time to run it again and save that in the task

                if (DateTime.Now >= Schedule.StartTime)
                {   
                    // The hourly, four-hour, eight-hour, daily and monthly helpers work from these
                    // parts of the start time, while the seven-day cycle needs the full start date
                    // to keep its weekday.
                    int minutes = schedule.StartTime.Minute;
                    int hours = schedule.StartTime.Hour;
                    int days = schedule.StartTime.Day;
                    int month = schedule.StartTime.Month;

                    // Determine the next run time based on the RepeatCycle in the task schedule
                    if (Schedule.RepeatCycle == RepeatCycle.CICLE_TIMES_PER_HOUR)
                    {
                        // A RepeatCycle value not matched by any branch below leaves nextRunDate
                        // as it was before this call.
                        nextRunDate = DetermineHourlyNextRunTime(month, days, hours, minutes);
                    }
                    else if (Schedule.RepeatCycle == RepeatCycle.CICLE_4HOURS)
                    {
                        nextRunDate = Determine4HourNextRunTime(month, days, hours, minutes);
                    }
                    else if (Schedule.RepeatCycle == RepeatCycle.CICLE_8HOURS)
                    {
                        nextRunDate = Determine8HourNextRunTime(month, days, hours, minutes);
                    }
                    else if (Schedule.RepeatCycle == RepeatCycle.CICLE_DAYLY)
                    {
                        nextRunDate = DetermineDailyNextRunTime(month, days, hours, minutes);
                    }
                    else if (Schedule.RepeatCycle == RepeatCycle.CICLE_7DAYS)
                    {
                        nextRunDate = Determine7DaysNextRunTime(schedule.StartTime);
                    }
                    else if (Schedule.RepeatCycle == RepeatCycle.CICLE_MONTHLY)
                    {
                        nextRunDate = DetermineMonthlyNextRunTime(month, days, hours, minutes);
                    }
                    else if (Schedule.RepeatCycle == RepeatCycle.CICLE_ASAP)
                    {
                        // ASAP repeats are not tied to the start time; each reschedule places the
                        // next run two minutes from now.
                        nextRunDate = DateTime.Now.AddMinutes(2);
                        LocksmithLog.ServiceLogger.Debug("TaskBase.SetNextRunTimeAndUpdateStatus - repeat cycle-ASAP:  " + nextRunDate.ToString("M/d/yy hh:mm"));
                    }
                }
                else
                {
                    // The first run has not happened yet, so the configured start time is the next
                    // run.
                    nextRunDate = Schedule.StartTime;
                }
                Status = TaskStatus.TASK_WAITING_TO_BE_RUN;
                willRunAgain = true;
            }
            LocksmithLog.ServiceLogger.Debug("TaskBase - SetNextRunTime name: " + Name + " type: " + this.taskType + " status: " + status + " next run:" + NextRunDate.ToString("M/d/yy hh:mm"));
            return NextRunDate;
        }

        /// <summary>
        /// Loads every field from another task. copyVersionFlag decides whether DBVersion is taken
        /// from the source and is passed on to the nested CopyFrom calls. Save's stale-data retry
        /// passes false so the freshly loaded database version survives the merge.
        /// </summary>
        public virtual void CopyFrom(TaskBase o, bool copyVersionFlag)
        {
            this.ID = o.ID;
            this.ParentID = o.ParentID;

            if (copyVersionFlag)
            {
                this.DBVersion = o.DBVersion;
            }
            this.Name = o.Name;
            this.ParentName = o.ParentName;
            this.whenDeleted = o.WhenDeleted;
            this.WhenCompleted = o.WhenCompleted;
            this.RunCount = o.RunCount;

            // State and status are written to the fields, not through the properties, so copying a
            // DELETED or TASK_STOPPED value keeps the source's WhenDeleted and WhenCompleted
            // instead of stamping the current time.
            this.state = o.State;
            this.status = o.status;

            this.Schedule.CopyFrom(o.Schedule, copyVersionFlag);

            this.LastRunDate = o.LastRunDate;
            this.NextRunDate = o.NextRunDate;

            this.QueryFilterDevice.CopyFrom(o.QueryFilterDevice, copyVersionFlag);
            this.Discovery.CopyFrom(o.Discovery, copyVersionFlag);
            // A source without ScheduledReports leaves this task's existing ScheduledReports
            // unchanged.
            if (o.ScheduledReports != null)
            {
                this.ScheduledReports.CopyFrom(o.ScheduledReports, copyVersionFlag);
            }
            this.Shutdown = o.Shutdown;
            this.ServerRef = o.ServerRef;
            this.TaskType = o.TaskType;
            this.TaskJob = o.TaskJob;
            this.TaskProcessingStep = o.TaskProcessingStep;
            this.StatusMessage = o.StatusMessage;
            this.ErrorMessage = o.ErrorMessage;
            this.RunningTasksCount = o.RunningTasksCount;
            this.BlockingFlag = o.BlockingFlag;
            
            this.RecommendationIDs.Clear();
            foreach (Guid recommendationId in o.RecommendationIDs)
            {
                this.RecommendationIDs.Add(recommendationId);
            }

            this.eapIDToRecommendations.Clear();
            foreach (KeyValuePair<string, Recommendation> pair in o.EapIDToRecommendations)
            {
                this.eapIDToRecommendations.Add(pair.Key, pair.Value);
            }

            this.DevicesRemaining.Clear();
            foreach (KeyValuePair<string, Guid> pair in o.DevicesRemaining)
            {
                this.DevicesRemaining.Add(pair.Key, pair.Value);
            }

            this.SendEmail = o.SendEmail;
            // The dictionary was refilled through the property getter, so the cached count is
            // refreshed here.
            UpdateDevicesRemainingCount();
        }

        /// <summary>
        /// Mirrors CopyFrom for a ScheduledTask source, except that DBVersion is never copied;
        /// copyVersionFlag only reaches the nested schedule, query filter, discovery and report
        /// copies.
        /// </summary>
        public virtual void CopyFromScheduledTask(ScheduledTask o, bool copyVersionFlag)
        {
            this.id = o.ID;
            this.ParentID = o.ParentID;
            this.Name = o.Name;
            this.ParentName = o.ParentName;
            this.whenDeleted = o.WhenDeleted;
            this.WhenCompleted = o.WhenCompleted;
            this.RunCount = o.RunCount;

            this.state = o.State;
            this.status = o.status;

            this.Schedule.CopyFrom(o.Schedule, copyVersionFlag);

            this.LastRunDate = o.LastRunDate;
            this.NextRunDate = o.NextRunDate;

            this.QueryFilterDevice.CopyFrom(o.QueryFilterDevice, copyVersionFlag);
            this.Discovery.CopyFrom(o.Discovery, copyVersionFlag);
            if (o.ScheduledReports != null)
            {
                this.ScheduledReports.CopyFrom(o.ScheduledReports, copyVersionFlag);
            }
            this.Shutdown = o.Shutdown;
            this.ServerRef = o.ServerRef;
            this.TaskType = o.TaskType;
            this.TaskJob = o.TaskJob;
            this.TaskProcessingStep = o.TaskProcessingStep;
            this.StatusMessage = o.StatusMessage;
            this.ErrorMessage = o.ErrorMessage;
            this.RunningTasksCount = o.RunningTasksCount;
            this.BlockingFlag = o.BlockingFlag;
            this.RecommendationIDs.Clear();
            foreach (Guid recommendationId in o.RecommendationIDs)
            {
                this.RecommendationIDs.Add(recommendationId);
            }

            this.eapIDToRecommendations.Clear();
            foreach (KeyValuePair<string, Recommendation> pair in o.EapIDToRecommendations)
            {
                this.eapIDToRecommendations.Add(pair.Key, pair.Value);
            }
            this.DevicesRemaining.Clear();
            foreach (KeyValuePair<string, Guid> pair in o.DevicesRemaining)
            {
                this.DevicesRemaining.Add(pair.Key, pair.Value);
            }
            this.SendEmail = o.SendEmail;
            UpdateDevicesRemainingCount();
        }

        /// <summary>
        /// ID and DBVersion are always copied. copyStatusFlag gates only status, copyIDFlag is
        /// passed only to the query filter copy, and copyVersionFlag only to the nested copies.
        /// RunCount and Shutdown are not copied and keep their current values.
        /// </summary>
        public virtual void CopyFromVO(TaskBaseVO o, bool copyStatusFlag, bool copyIDFlag, bool copyVersionFlag)
        {
            this.ID = o.ID;
            this.ParentID = o.ParentID;
            this.DBVersion = o.DBVersion;
            this.Name = o.Name;
            this.ParentName = o.ParentName;
            this.whenDeleted = o.WhenDeleted;
            this.WhenCompleted = o.WhenCompleted;

            this.state = o.State;

            if (copyStatusFlag)
            {
                this.status = o.Status;
            }
            this.Schedule.CopyFromVO(o.ScheduleVO, copyVersionFlag);

            this.LastRunDate = o.LastRunDate;
            this.NextRunDate = o.NextRunDate;

            this.QueryFilterDevice.CopyFromVO(o.QueryFilterDeviceVO, copyIDFlag, copyVersionFlag);
            this.Discovery.CopyFromVO(o.DiscoveryVO, copyVersionFlag);
            this.ScheduledReports.CopyFromVO(o.ScheduledReportsVO, copyVersionFlag);
            // ServerRef becomes a new object built from the value object, so this task does not
            // share the server reference with any other task.
            this.ServerRef = new ServerReference(o.ServerRefVO);
            this.TaskType = o.TaskType;
            this.TaskJob = o.TaskJob;
            this.TaskProcessingStep = o.TaskProcessingStep;
            this.StatusMessage = o.StatusMessage;
            this.ErrorMessage = o.ErrorMessage;
            this.RunningTasksCount = o.RunningTasksCount;
            this.BlockingFlag = o.BlockingFlag;
            this.RecommendationIDs.Clear();
            foreach (Guid recommendationId in o.RecommendationIDs)
            {
                this.RecommendationIDs.Add(recommendationId);
            }

            this.DevicesRemaining.Clear();
            foreach (KeyValuePair<string, Guid> pair in o.DevicesRemaining)
            {
                this.DevicesRemaining.Add(pair.Key, pair.Value);
            }
            this.SendEmail = o.SendEmail;
            UpdateDevicesRemainingCount();

            // EapIDToRecommendations is emptied rather than copied, so any entries built up
            // earlier on this instance are discarded.
            this.eapIDToRecommendations.Clear();
        }

        /// <summary>
        /// Applies the fields a user can edit and leaves device progress, run counts, messages and
        /// server data as they are. Schedule, QueryFilterDevice, Discovery and ScheduledReports are
        /// replaced by new objects, so references held to the old ones no longer track this task.
        /// </summary>
        public virtual void CopyOnlyUIChangesFromVO(ScheduledTaskVO o)
        {
            this.ID = o.ID;
            this.Name = o.Name;
            this.DBVersion = o.DBVersion;
            // These go through the property setters, so a DELETED state stamps WhenDeleted and a
            // TASK_STOPPED status stamps WhenCompleted with the current time.
            this.State = o.State;
            this.Status = o.Status;
            this.Schedule = new Schedule(o.ScheduleVO);
            this.QueryFilterDevice = new QueryFilterDevice(o.QueryFilterDeviceVO);
            this.Discovery = new Discovery(o.DiscoveryVO);
            this.ScheduledReports = new ScheduledReports(o.ScheduledReportsVO);

            this.RecommendationIDs.Clear();
            foreach (Guid recommendationId in o.RecommendationIDs)
            {
                this.RecommendationIDs.Add(recommendationId);
            }
            this.SendEmail = o.SendEmail;
            // The next run is reset to the edited start time, so the task follows the new schedule
            // instead of a run time worked out from the old one.
            this.NextRunDate = o.ScheduleVO.StartTime;
        }

        public virtual void UpdateDevicesRemainingCount()
        {
            this.CntDevicesRemaining = DevicesRemaining.Count;
        }

        /// <summary>
        /// Only raises the flag; the running work has to read Shutdown to act on it.
        /// </summary>
        public virtual void ProcessShutdown()
        {
            LocksmithLog.ServiceLogger.Debug("TaskBase - ProcessShutdown: set shut down msg to true: " + this.id.ToString());
            shutdown = true;
            
        }
        public virtual Boolean IsTaskBlocking()
        {
            return BlockingFlag;
        }

        public virtual bool HasParent()
        {
            return this.parentID != Guid.Empty;
        }

        public virtual void ClearDevicesRemaining()
        {
            this.DevicesRemaining.Clear();
            UpdateDevicesRemainingCount();
        }

        public virtual void ClearRecommendationsToEapID()
        {
            this.EapIDToRecommendations.Clear();
        }

        /// <summary>
        /// Replaces the current contents with the given entries. A null argument throws in the
        /// foreach after the existing entries have already been cleared.
        /// </summary>
        public virtual void InitializeDevicesRemaining(IDictionary<string, Guid> devicesRemainingIn)
        {
            ClearDevicesRemaining();
            foreach (KeyValuePair<string, Guid> pair in devicesRemainingIn)
            {
                AddDeviceToDevicesRemaining(pair.Key, pair.Value);
            }

            UpdateDevicesRemainingCount();
        }

        public virtual bool HasDevicesRemaining()
        {
            if (this.DevicesRemaining.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A repeated IP is ignored and keeps its first Guid, but the count is still refreshed.
        /// </summary>
        public virtual void AddDeviceToDevicesRemaining(string deviceIp, Guid id)
        {
            if (!DevicesRemaining.ContainsKey(deviceIp))
            {
                this.DevicesRemaining.Add(deviceIp, id);
            }
            UpdateDevicesRemainingCount();
        }

        /// <summary>
        /// Removing an IP that is not present does nothing apart from refreshing the count.
        /// </summary>
        public virtual void RemoveDeviceFromDevicesRemaining(string deviceIp)
        {
            if (this.DevicesRemaining.ContainsKey(deviceIp))
            {
                this.DevicesRemaining.Remove(deviceIp);
            }
            UpdateDevicesRemainingCount();
        }

        /// <summary>
        /// Resets the device and group selection in the query filter; the DevicesRemaining progress
        /// list is left untouched.
        /// </summary>
        public virtual void ClearDevicesAndGroupsInfo()
        {
            this.QueryFilterDevice.ClearDeviceIDs();
            this.QueryFilterDevice.GroupID = Guid.Empty;
            this.QueryFilterDevice.GroupName = string.Empty;
        }

       /// <summary>
       /// Only the year is compared, so any next run date in the same year as DateTime.MaxValue
       /// counts as unscheduled.
       /// </summary>
       public virtual bool IsMaxDateForNextRunTime()
       {
          if (this.nextRunDate.Year == DateTime.MaxValue.Year) 
          { 
             return true;
          }

          return false;
       }

        #region Overridden Methods

        /// <summary>
        /// Hash and equality both use only ID, which keeps them consistent. Two tasks that still
        /// have Guid.Empty therefore compare equal when their runtime types match.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ID.GetHashCode();
        }

        public override bool Equals(object o)
        {
            // A subclass instance never equals a base TaskBase with the same ID, because the exact
            // runtime types must match.
            if (o == null || GetType() != o.GetType())
            {
                return false;
            }

            TaskBase other = (TaskBase)o;
            if (!this.ID.Equals(other.ID))
            {
                return false;
            }

            // Everytime you add a property update this to include it in the equals,
            //     unless the property should be ignored, say a DateTime.Now, or the like

            return true;
        }
        
        public override void Save()
        {
            Save(this, 0);
        }
 
        /// <summary>
        /// cnt counts stale-data retries and starts at 0. Connection and database-full errors are
        /// rethrown at once. On stale data with cnt 0 or 1, the stored copy is reloaded, merged
        /// with o, and saved again with cnt + 1. A third stale error, at cnt 2, is logged to the
        /// event log and rethrown.
        /// </summary>
        public virtual void Save(TaskBase o, int cnt)
        {
             try
             {
                base.Save(o);

                // cnt above zero means this call is a retry, so reaching this line shows the
                // stale-data recovery worked.
                if (cnt > 0)  // so we can see recovery message
                {
                    string myMsg = "*** Successful recovered from Database Stale Data error - saving TaskBase: " + o.ID.ToString();
                    LocksmithLog.ServiceLogger.Debug(myMsg);
                }
             } 
            catch (ExceptionDatabaseConnection )
             {
                throw;
             }
            catch (ExceptionDatabaseFull)
             {                
                throw;
             }
            catch (ExceptionDatabaseStaleData e)
             {
                // o gets a new session before the stored copy is loaded; the retry itself saves
                // the reloaded object tP, not o.
                o.DB = new DBSession();

                if (cnt < 2)
                {
                   string myDesc = "Warning - Database Stale Data error saving TaskBase object :" + o.ID.ToString() + ": to database (Retry# " + cnt.ToString() + ") Reason: " + e.Message;
                   LocksmithLog.ServiceLogger.Debug(myDesc);
         
                   //Special recover code to ensure successful save.

                   TaskBase tP = (TaskBase)DataObjects.BaseDataObjects.Get(o.ID, typeof(TaskBase));  // Get the DB version

                   // If the task state is currently Canceled or Deleted we have no need of saving the thread
                   // simply exiting and letting the stored version from the DB remain in place is the
                   // preferred way to allow the scheduler to handle the shutdown.
                   //
                   if ((tP.State != State.DELETED) && (tP.State != State.CANCELED))
                   {
                       // copyVersionFlag is false, so tP keeps the DBVersion just read from the
                       // database while all other fields come from o.
                       tP.CopyFrom(o, false); // Merge the content from the passed in object over the top (excluding things that don't matter, like LogMessages)
                    // When the stored task is already DELETED or CANCELED, no retry happens and
                    // the method returns without saving or throwing.
                    Save(tP, cnt = cnt + 1);  // try again.  
                   }

                }
                else
                {
                   string myDesc = "Error saving TaskBase object :" + o.ID.ToString() + ": to database - Exception Database Stale Data.  Reason: " + e.Message;
                   LocksmithLog.ServiceLogger.Debug(myDesc);
                   EventLog.WriteEntry("Fleet Guard Service", myDesc, EventLogEntryType.Error);
                   throw;
                }
            }
        }
        
        /// <summary>
        /// Both DoWork overloads throw, so each concrete task type must override the overload it is
        /// run through.
        /// </summary>
        public virtual void DoWork(object o)
        {
            throw new System.NotImplementedException("TaskBase - DoWork is not implemented");
        }

        public virtual void DoWork()
        {
            throw new System.NotImplementedException("TaskBase - DoWork is not implemented");
        }

        #endregion Overridden Methods

        #region Properties

        public virtual Guid ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public virtual long DBVersion
        {
            get { return this.dbVersion; }
            set { this.dbVersion = value; }
        }

        public virtual string Name
        {
            get { return this.name; }
            // Name is capped at 1,000,000 characters while ParentName is capped at 80; the legacy
            // SetName and SetParentName skip truncation.
            set { this.name = TruncateString(1000000, value, true, "TaskBase - Name"); }
        }

        public virtual string ParentName
        {
            get { return this.parentName; }
            set { this.parentName = TruncateString(80, value, true, "TaskBase - ParentName"); }
        }

        public virtual Schedule Schedule
        {
            get { return this.schedule; }
            set { this.schedule = value; }
        }

        public virtual int CntDevicesRemaining
        {
            get { return this.cntDevicesRemaining; }
            set { this.cntDevicesRemaining = value; }
        }

        public virtual int RunCount
        {
            get { return this.runCount; }
            set { this.runCount = value; }
        }

        public virtual bool Shutdown
        {
            get { return this.shutdown; }
            set { this.shutdown = value; }
        }

        public virtual bool BlockingFlag
        {
            get { return this.blockingFlag; }
            set { this.blockingFlag = value; }
        }

        public virtual State State
        {
            get { return this.state; }
            // Each assignment of DELETED stamps WhenDeleted with the current local time, even if
            // the task was already deleted; other states leave WhenDeleted alone.
            set
            {
                this.state = value;
                if (value == State.DELETED)
                {
                    this.WhenDeleted = DateTime.Now;
                }
            }
        }

        public virtual ServerReference ServerRef
        {
            get { return this.serverRef; }
            set { this.serverRef = value; }
        }

        public virtual TaskStatus Status
        {
            get { return this.status; }
            // Only TASK_STOPPED stamps WhenCompleted with the current time; no other status
            // changes WhenCompleted.
            set
            {
                this.status = value;
                if (value == TaskStatus.TASK_STOPPED)
                {
                    this.WhenCompleted = DateTime.Now;
                }
            }
        }

        public virtual DateTime WhenCompleted
        {
            get { return this.whenCompleted; }
            set { this.whenCompleted = value; }
        }

        public virtual DateTime WhenDeleted
        {
            get { return this.whenDeleted; }
            set { this.whenDeleted = value; }
        }

        public virtual DateTime LastRunDate
        {
            get { return this.lastRunDate; }
            set { this.lastRunDate = value; }
        }

        public virtual DateTime NextRunDate
        {
            get { return this.nextRunDate; }
            set { this.nextRunDate = value; }
        }

        public virtual QueryFilterDevice QueryFilterDevice
        {
            get { return this.queryFilterDevice; }
            set { this.queryFilterDevice = value; }
        }

        public virtual Discovery Discovery
        {
            get { return this.discovery; }
            set { this.discovery = value; }
        }

        public virtual ScheduledReports ScheduledReports
        {
            get { return this.scheduledReports; }
            set { this.scheduledReports = value; }
        }

        public virtual TaskType TaskType
        {
            get { return this.taskType; }
            set { this.taskType = value; }
        }

        public virtual TaskJob TaskJob
        {
            get { return this.taskJob; }
            set { this.taskJob = value; }
        }

        public virtual TaskProcessingStep TaskProcessingStep
        {
            get { return this.taskProcessingStep; }
            set { this.taskProcessingStep = value; }
        }

        public virtual Guid ParentID
        {
            get { return this.parentID; }
            set { this.parentID = value; }
        }

        public virtual string StatusMessage
        {
            get { return this.statusMessage; }
            // Both message setters cap at MAX_DB_STRING_MSG but pass different values for
            // TruncateString's flag argument.
            set { this.statusMessage = TruncateString(MAX_DB_STRING_MSG, value, true, "TaskBase - StatusMessage"); }
        }

        public virtual string ErrorMessage
        {
            get { return this.errorMessage; }
            set { this.errorMessage = TruncateString(MAX_DB_STRING_MSG, value, false, "TaskBase - ErrorMessage"); }
        }

        public virtual int RunningTasksCount
        {
            get { return this.runningTasksCount; }
            set { this.runningTasksCount = value; }
        }

        public virtual IList<Guid> RecommendationIDs
        {
            get { return this.recommendationIDs; }
            set { this.recommendationIDs = value; }
        }

        public IDictionary<string, Guid> DevicesRemaining
        {
            get { return this.devicesRemaining; }
            // The count is refreshed right after the swap, so assigning null throws inside
            // UpdateDevicesRemainingCount after the field has already been replaced.
            set
            {
                this.devicesRemaining = value;
                UpdateDevicesRemainingCount();
            }
        }

        public IDictionary<string, Recommendation> EapIDToRecommendations
        {
            get { return this.eapIDToRecommendations; }
            set { this.eapIDToRecommendations = value; }
        }

        public bool SendEmail
        {
            get { return this.sendEmail; }
            set { this.sendEmail = value; }
        }

        #region Old Setters/Getters
        /// <summary>
        /// These accessors read and write the fields directly, so they skip the property logic: no
        /// truncation, and no WhenDeleted or WhenCompleted stamps. SetDevicesRemaining is the one
        /// that still refreshes the cached count.
        /// </summary>
        public virtual IList<Guid> GetRecommendationIDs()
        {
            return recommendationIDs;
        }

        public virtual void SetRecommendationIDs(IList<Guid> value)
        {
            recommendationIDs = value;
        }

        public virtual IDictionary<string, Guid> GetDevicesRemaining()
        {
            return devicesRemaining;
        }

        public virtual void SetDevicesRemaining(IDictionary<string, Guid> value)
        {
            this.devicesRemaining = value;
            UpdateDevicesRemainingCount();
        }

        public virtual Guid GetID()
        {
            return id;
        }

        public virtual void SetID(Guid value)
        {
            id = value;
        }

        public virtual Guid GetParentID()
        {
            return parentID;
        }

        public virtual void SetParentID(Guid value)
        {
            this.parentID = value;
        }

        public virtual long GetDBVersion()
        {
            return this.dbVersion;
        }

        public virtual void SetDBVersion(long value)
        {
            this.dbVersion = value;
        }

        public virtual string GetName()
        {
            return name;
        }

        public virtual void SetName(string value)
        {
            name = value;
        }

        public virtual string GetParentName()
        {
            return parentName;
        }

        public virtual void SetParentName(string value)
        {
            this.parentName = value;
        }

        public virtual State GetState()
        {
            return state;
        }

        /// <summary>
        /// Unlike the State property, this does not stamp WhenDeleted when the value is DELETED.
        /// </summary>
        public virtual void SetState(State value)
        {
            state = value;
        }

        public virtual Schedule GetSchedule()
        {
            return schedule;
        }

        public virtual void SetSchedule(Schedule value)
        {
            schedule = value;
        }

        public virtual TaskStatus GetStatus()
        {
            return status;
        }

        /// <summary>
        /// Unlike the Status property, this does not stamp WhenCompleted when the value is
        /// TASK_STOPPED.
        /// </summary>
        public virtual void SetStatus(TaskStatus value)
        {
            this.status = value;
        }

        public virtual int GetRunCount()
        {
            return runCount;
        }

        public virtual void SetRunCount(int value)
        {
            runCount = value;
        }

        public virtual int GetCntDevicesRemaining()
        {
            return cntDevicesRemaining;
        }

        public virtual void SetCntDevicesRemaining(int value)
        {
            cntDevicesRemaining = value;
        }

        /// <summary>
        /// Reads lastRunDate, the same field as the LastRunDate property.
        /// </summary>
        public virtual DateTime GetLastRunTime()
        {
            return lastRunDate;
        }

        public virtual void SetLastRunTime(DateTime value)
        {
            lastRunDate = value;
        }

        public virtual DateTime GetNextRunTime()
        {
            return nextRunDate;
        }

        public virtual void SetNextRunTime(DateTime value)
        {
            nextRunDate = value;
        }

        public virtual DateTime GetDeletedTime()
        {
            return whenDeleted;
        }

        public virtual void SetDeletedTime(DateTime value)
        {
            whenDeleted = value;
        }

        /// <summary>
        /// Sets the next run date and also copies it into the query filter's StartTime, which
        /// SetNextRunTime does not do.
        /// </summary>
        public virtual void SetRunTime(DateTime value)
        {
            nextRunDate = value;
            this.queryFilterDevice.StartTime = value;
        }

        public virtual QueryFilterDevice GetQueryFilterDevice()
        {
            return queryFilterDevice;
        }

        public virtual void SetQueryFilterDevice(QueryFilterDevice value)
        {
            queryFilterDevice = value;
        }

        public virtual bool GetShutdown()
        {
            return shutdown;
        }

        public virtual void SetShutdown(bool value)
        {
            this.shutdown = value;
        }

        public virtual ServerReference GetServerRef()
        {
            return serverRef;
        }

        public virtual void SetServerRef(ServerReference value)
        {
            serverRef = value;
        }

        public virtual TaskType GetTaskType()
        {
            return taskType;
        }

        public virtual void SetTaskType(TaskType value)
        {
            taskType = value;
        }

        public virtual TaskJob GetTaskJob()
        {
            return taskJob;
        }

        public virtual void SetTaskJob(TaskJob value)
        {
            this.taskJob = value;
        }

        public virtual TaskProcessingStep GetTaskProcessingStep()
        {
            return taskProcessingStep;
        }

        public virtual void SetTaskProcessingStep(TaskProcessingStep value)
        {
            taskProcessingStep = value;
        }

        public virtual string GetStatusMessage()
        {
            return statusMessage;
        }

        /// <summary>
        /// Writes the field without the MAX_DB_STRING_MSG cap that the StatusMessage property
        /// applies.
        /// </summary>
        public virtual void SetStatusMessage(string value)
        {
            statusMessage = value;
        }


        public virtual string GetErrorMessage()
        {
            return errorMessage;
        }

        public virtual void SetErrorMessage(string value)
        {
            this.errorMessage = value;
        }

        public virtual int GetRunningTasksCount()
        {
            return runningTasksCount;
        }


        public virtual void SetRunningTasksCount(int value)
        {
            this.runningTasksCount = value;
        }

        public virtual bool GetSendEmail()
        {
            return sendEmail;
        }

        public virtual void SetSendEmail(bool value)
        {
            this.sendEmail = value;
        }
        #endregion Old Setters/Getters
        #endregion Properties


    }
}
