/*
 * Persisted user record with a name, lifecycle state and row version, compared by ID. Save retries
 * a stale-data conflict up to two times: it reloads the stored user, copies name and state onto it
 * without the version, and saves again. A Retired or Deleted stored user ends the retry without an
 * error.
 */
using System;
using Common;
using LocksmithCore;
using NHibernate;


namespace DataObjects
{
    public class User : BaseDataObjects
    {
        private long dbVersion;

        private Guid id = Guid.Empty;
        private State state = State.Active;

        public User()
        {
        }
        /// <summary>
        /// Copies Name through its property; with copyVersionFlag false the target's version is
        /// kept.
        /// </summary>
        public virtual void CopyFrom(User o, bool copyVersionFlag)
        {
            id = o.ID;
            if (copyVersionFlag)
            {
                dbVersion = o.DBVersion;
            }
            state = o.State;
            Name = o.Name;
        }
        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }
        public override bool Equals(object o)
        {
            if (o == null || GetType() != o.GetType())
            {
                return false;
            }
            if (!(ID.Equals(((User)o).ID)))
            {
                return false;
            }
            return true;
        }

        public override void Save()
        {
            Save(this, 0);
        }

        /// <summary>
        /// Attempts run with cnt 0, 1 and 2, after which the stale-data exception is rethrown. Only
        /// ExceptionDatabaseStaleData is caught, so connection and other errors reach the caller on
        /// the first attempt.
        /// </summary>
        public virtual void Save(User o, int cnt)
        {
            String strMsg;

            User user;
            String strErrMsg;
            try
            {
                base.Save(o);
                if (cnt > 0) // worked after retry - log it
                {
                    strMsg = "*** Successful recovered from Database Stale Data error - saving User: " + o.ID.ToString();
                    LocksmithLog.ServiceLogger.Debug(strMsg);
                }
            }
            catch (ExceptionDatabaseStaleData eStaleData)
            {
                // A new session replaces the one the failed save used before the user is reloaded.
                o.DB = new DBSession();
                if (cnt < 2)
                {
                    strMsg = "Warning - Database Stale Data error saving User object :" + o.ID.ToString() + ": to database (Retry# " + cnt.ToString() + ") Reason: " + eStaleData.Message;
                    LocksmithLog.ServiceLogger.Warn(strMsg);
                    user = (User)Get(o.ID, typeof(User));
                    // A Retired or Deleted stored user ends the method without saving or logging.
                    if (user.State != State.Retired
                        && user.State != State.Deleted)
                    {
                        user.CopyFrom(o, false);
                        Save(user, ++cnt);
                    }
                }
                else
                {
                    strErrMsg = "Error saving Permission object :" + o.ID.ToString() + ": to database - Exception Database Stale Data.  Reason: " + eStaleData.Message;
                    LocksmithLog.ServiceLogger.Error(strErrMsg);
                    System.Diagnostics.EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", strErrMsg, System.Diagnostics.EventLogEntryType.Error);
                    throw;
                }
            }
        }

        #region Properties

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

        /// <summary>
        /// Auto-property, null until set.
        /// </summary>
        public virtual String Name { get; set; }

        #endregion Properties

    }
}
