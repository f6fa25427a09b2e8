/*
 * Keeps a task's start time and repeat cycle together with its identity, version and state, and
 * fills itself from another Schedule or from a ScheduleVO. Both copy methods set the same fields
 * in the same way, and copy the version only when asked to.
 */
using System;
using Common;
using BusinessObjects;

namespace DataObjects
{
    /// <summary>
    /// Schedule
    /// </summary>
    /// <remarks>
    /// When a task first runs and how often it runs again.
    /// </remarks>
    public class Schedule : BaseDataObjects
    {
        #region Properties

        private Guid id = Guid.Empty;
        private long dbVersion;
        private State state = State.Active;
        /// <summary>
        /// DateTime.Now is local time read when the object is built, so a new schedule starts at
        /// the moment of its creation until StartTime is set.
        /// </summary>
        private DateTime startTime = DateTime.Now;
        private RepeatCycle repeatCycle = RepeatCycle.CICLE_NONE;

        public virtual Guid ID
        {
            get { return id; }
            set { id = value; }
        }

        public virtual long DBVersion
        {
            get { return dbVersion; }
            set { dbVersion = value; }
        }

        public virtual State State
        {
            get { return state; }
            set { state = value; }
        }

        public virtual DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        public virtual RepeatCycle RepeatCycle
        {
            get { return repeatCycle; }
            set { repeatCycle = value; }
        }

        #endregion Properties

        public Schedule()
        {
        }

        /// <summary>
        /// Copy Constructor for Schedule
        /// </summary>
        public Schedule(ScheduleVO o)
        {
            // This passes true, so the new object also takes the value object's DBVersion.
            CopyFromVO(o, true);
        }

        public virtual void CopyFrom(Schedule o, bool copyVersionFlag)
        {
            // The ID goes straight into the field, while State, StartTime and RepeatCycle go
            // through their virtual setters, so a subclass that overrides those setters sees the
            // copy. With copyVersionFlag false, the object keeps its own DBVersion.
            this.id = o.ID;
            if (copyVersionFlag)
            {
                this.dbVersion = o.DBVersion;
            }
            this.State = o.State;
            this.StartTime = o.StartTime;
            this.RepeatCycle = o.RepeatCycle;
        }

        public virtual void CopyFromVO(ScheduleVO o, bool copyVersionFlag)
        {
            this.id = o.ID;
            if (copyVersionFlag)
            {
                this.dbVersion = o.DBVersion;
            }
            this.State = o.State;
            this.StartTime = o.StartTime;
            this.RepeatCycle = o.RepeatCycle;
        }

        /// <summary>
        /// True when the task runs again after its start time
        /// </summary>
        public virtual bool HasRepeatCycle()
        {
            // Only CICLE_NONE means a single run. Every other cycle, CICLE_ASAP included, returns
            // true.
            return repeatCycle != RepeatCycle.CICLE_NONE;
        }
    }
}
