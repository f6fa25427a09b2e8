/*
 * Holds a policy's descriptive and lock metadata as a plain object that does not derive from
 * BaseDataObjects and has no Save of its own. It can be filled from another instance or from a
 * PolicyMetaDataVO. The lock checks read the active PolicyDB row with the same ID through a
 * separate DBSession. Taking or releasing a lock here changes only this object's fields and writes
 * nothing to the database.
 */
using Common;
using LocksmithCore;
using System;

namespace DataObjects
{
	/// <summary>
	/// Summary description for PolicyMetaData.
	/// </summary>
	
	public class PolicyMetaData
	{
        long dbVersion;
        Guid policyID = Guid.Empty;
        string name = String.Empty;
        /// <summary>
        /// New metadata starts at version "1".
        /// </summary>
        string version = "1";
        /// <summary>
        /// DateTime.MaxValue serves as the "not set" value for the date fields, and for dateLocked
        /// it is what the lock check treats as unlocked.
        /// </summary>
        DateTime lastUpdated = DateTime.MaxValue;
        DateTime lastUsed = DateTime.MaxValue;
        /// <summary>
        /// New policies start as Submitted and Active.
        /// </summary>
        PolicyState  policyState = PolicyState.Submitted;
        State state = State.Active;
        // lock information.
        string lockedBy = String.Empty;
        string lockedID = String.Empty;
        DateTime dateLocked = DateTime.MaxValue;
        ServerReference serverRef = new ServerReference();
        string policySetId = string.Empty;

		public PolicyMetaData()
		{
		}

		public PolicyMetaData(PolicyMetaData o)
		{
            this.CopyFrom(o, true);
		}
        /// <summary>
        /// ID goes through its property and everything else straight to fields; with
        /// copyVersionFlag false this object's DBVersion is left alone.
        /// </summary>
        public virtual void CopyFrom(PolicyMetaData o, bool copyVersionFlag)
        {
            this.ID = o.ID;
            if (copyVersionFlag)
            {
                this.dbVersion = o.DBVersion;
            }
            this.name = o.Name;
            this.policyState = o.PolicyState;
            this.lastUpdated = o.LastUpdated;
            this.lastUsed = o.LastUsed;
            this.state = o.State;
            this.version = o.Version;
            this.dateLocked = o.DateLocked;
            this.lockedBy = o.LockedBy;
            this.lockedID = o.LockedID;
            this.serverRef = o.ServerRef;
            this.policySetId = o.PolicySetId;
        }
        /// <summary>
        /// Copies everything including DBVersion, and builds a new ServerReference from the VO's
        /// server reference.
        /// </summary>
        public PolicyMetaData(BusinessObjects.PolicyMetaDataVO o)
        {
            this.ID = o.ID;
            this.dbVersion = o.DBVersion;
            this.name = o.Name;
            this.policyState = o.PolicyState;
            this.lastUpdated = o.LastUpdated;
            this.lastUsed = o.LastUsed;
            this.state = o.State;
            this.version = o.Version;
            this.dateLocked = o.DateLocked;
            this.lockedBy = o.LockedBy;
            this.lockedID = o.LockedID;
            this.serverRef = new ServerReference(o.ServerRefVO);
            this.policySetId = o.PolicySetId;
        }

        public override int GetHashCode()
        {
            return this.ID.GetHashCode();
        }

        public override bool Equals(Object o)
        {
            // Exact type match, then ID only; two unsaved instances (Guid.Empty) are equal.
            if (o == null || this.GetType() != o.GetType())
            {
                return (false);
            }

            if (!(this.ID.Equals(((PolicyMetaData)o).ID)))
            {
                return (false);
            }

            return (true);
        }

        public LockInfo GetLockInfo()
        {
            DBSession db = null;
            LockInfo lockInfo = new LockInfo();
            // An unsaved object cannot have a stored row, so the database is not queried and a
            // fresh LockInfo is returned.
            if (!this.HasBeenSaved())
            {
                return(lockInfo);
            }

            try
            {
                db = new DBSession();
                // Reads the PolicyDB row with this ID, because the lock is held there; only an
                // Active row counts.
                PolicyDB pp = (PolicyDB)db.Get(typeof(PolicyDB), "ID", ID, "State", State.Active);
                if (pp == null)
                    return(lockInfo);

                lockInfo.when = pp.DateLocked;
                lockInfo.who = pp.LockedBy;
                lockInfo.id = pp.LockedID;
                LocksmithLog.DataLogger.Debug("Policy Lock info - id:  " + this.lockedID +
                    " user: " + this.lockedBy + "  when: " + this.dateLocked.ToString("M/d/yy h tt"));
                  
            }
            catch (ExceptionDatabaseConnection)
            {
                throw;
            }
            catch (ExceptionDatabaseFull)
            {
                throw;
            }
            catch (Exception e)
            {
                LocksmithLog.DataLogger.Error("PolicyMetaData.GetLockInfo - Unexpected Error:  " +
                                               this.Name + " : " + e.Message);
                throw;
            }
            finally 
            {
                // Closes the session on every path that opened one, including the early return for
                // a missing row.
                if (db != null)
                        db.CloseSession();
            }
            return (lockInfo);
        }

        public bool HasBeenSaved()
        {
            // Guid.Empty is the "never saved" value for ID.
            return (!this.ID.Equals(Guid.Empty));

        }

        private bool IsLocked(int lockWindowInHours)
        {
            // When someone requests a password, we will only hand it to them if it has been saved correctly.
            // It is not considered correctly saved until it is no longer in lock status.
            // When a new password is saved, it is issued in "locked" status and must be marked
            // as unlocked before it is considered correctly saved.
            // This is intended to prevent clear text password from permanently remaining in the
            // database if anything goes wrong before they are persisted by BIOSEncryption. The lock
            // timeout is intended to prevent a failure from permanently preventing password updates.
            LockInfo currentLock = this.GetLockInfo();
            // MaxValue is checked before AddHours because adding hours to DateTime.MaxValue would
            // throw.
            if (string.IsNullOrEmpty(currentLock.who) || string.IsNullOrEmpty(currentLock.id) || 
                DateTime.Equals(currentLock.when, DateTime.MaxValue))
            {
                // policy is not locked 
                return (false);
            }

            // Determine if the lock window has expired.  Add hours to the locked time and then see if that
            // time is smaller then the current time.  If so then the lock window has expired.  This implies
            // someone else has the lock.
            DateTime lockWindow = currentLock.when;
            // Example: locked at 08:00 with a 2-hour window expires at 10:00, so a check at 10:01
            // finds it unlocked.
            lockWindow = lockWindow.AddHours(lockWindowInHours);
            if (DateTime.Compare(lockWindow, System.DateTime.Now) < 0)
            {
                return(false);
            }

            // A live lock's holder values are copied into this object's fields, which SetLock then
            // compares against.
            this.lockedBy = currentLock.who;
            this.dateLocked = currentLock.when;
            this.lockedID = currentLock.id;

            return (true);
        }

        private bool IHaveLock(string lockIdIn)
        {
            // Unlike PolicyDB.IHaveLock, this uses string.Equals without a comparison argument, so
            // the id match is ordinal and case-sensitive.
            return(this.IsLocked(2) && this.GetLockInfo().id.Equals(lockIdIn));
        }

        /// <summary>
        /// Same decision as PolicyDB.SetLockAndSave, but a conflicting live lock raises
        /// ExceptionObjectLocked instead of returning false, and success only changes fields in
        /// memory.
        /// </summary>
        private void SetLock(bool overrideLock, string userName, string id)
        {
            if (!overrideLock)
            {
			
                // IsLocked runs first so that lockedID holds the database value when it is
                // compared.
                if (this.IsLocked(2) && !this.lockedID.Equals(id))
                {
                    LocksmithLog.DataLogger.Debug("Policy Already Locked by:  " + this.lockedID +
                        " user: " + this.lockedBy + "  on: " + this.dateLocked.ToString("M/d/yy h tt"));
                    throw(new LocksmithCore.ExceptionObjectLocked());
                }

                // Get the lock.

                LocksmithLog.DataLogger.Debug("Policy locking by:  " + this.lockedID +
                        " user: " + this.lockedBy + "  on: " + this.dateLocked.ToString("M/d/yy h tt"));
                this.lockedBy = userName;
                this.dateLocked = System.DateTime.Now;
                this.lockedID = id;
                return;
            }

            LocksmithLog.DataLogger.Debug("Policy override locking from:  " + this.LockedID +
                " user: " + this.LockedBy + "  on: " + this.DateLocked.ToString("M/d/yy h tt"));
            LocksmithLog.DataLogger.Debug("                locking with:  " + id +
                " user: " + userName);
            this.LockedBy = userName;
            this.DateLocked = System.DateTime.Now;
            this.LockedID = id;
            return;
        }

        /// <summary>
        /// Clears the in-memory lock fields only if this id holds a live lock; nothing is
        /// persisted. Unexpected errors are logged with the user and policy ID and then rethrown.
        /// </summary>
        public void ReleaseLock(string userName, string id)
        {
            try
            {
                if (this.IHaveLock(id))
                {
                    LocksmithLog.DataLogger.Debug("Policy Releasing lock by:  " + this.LockedID +
                        " user: " + userName);
                    this.LockedBy = String.Empty;
                    // MaxValue marks the lock as released for IsLocked.
                    this.DateLocked = System.DateTime.MaxValue;
                    this.LockedID = String.Empty;
                }
            }
            catch (ExceptionDatabaseConnection)
            {
                throw;
            }
            catch (ExceptionDatabaseFull)
            {
                throw;
            }
            catch (Exception e)
            {
                LocksmithLog.DataLogger.Error("Error releasing policyDB lock information:  " + userName + " policyID: " + this.ID.ToString() + " " + e.Message);
                throw;
            }
        }

		// Persisted properties:

		// Summary for PolicyMetaData.PolicyMetaDataVO.PolicyID
        // Persisted object identifier
        public virtual Guid ID
        {
            get { return (policyID); }
            set { policyID = value; }
        }

        // Optimistic lock version number.
        public virtual long DBVersion
        {
            get { return (dbVersion); }
            set { dbVersion = value; }
        }

        // Summary for PolicyMetaData.PolicyMetaDataVO.PolicyState
        public virtual PolicyState PolicyState
        {
            get { return this.policyState; }
            set { this.policyState = value; }
        }

        public virtual State State
        {
            get { return this.state; }
            set { this.state = value; }
        }

		// Summary for PolicyMetaData.PolicyMetaDataVO.Name
		public virtual string Name
		{
			get{ return(this.name); }
			set{ this.name = value; }
		}

		// Summary for PolicyMetaData.PolicyMetaDataVO.Version
		public virtual string Version
		{
			get{ return(this.version); }
			set{ this.version = value; }
		}

		// Summary for PolicyMetaData.PolicyMetaDataVO.LastUpdated
		public virtual DateTime LastUpdated
		{
			get{ return(this.lastUpdated); }
			set{ this.lastUpdated = value; }
		}

		// Summary for PolicyMetaData.PolicyMetaDataVO.LockedBy
		public virtual string LockedBy
		{
			get{ return(this.lockedBy); }
			set{ this.lockedBy = value; }
		}

		// Summary for PolicyMetaData.PolicyMetaDataVO.LockedID
		public virtual string LockedID
		{
			get{ return(this.lockedID); }
			set{ this.lockedID = value; }
		}

        public virtual ServerReference ServerRef
        {
            get { return (this.serverRef); }
            set { this.serverRef = value; }
        }

        public virtual DateTime DateLocked
        {
            get { return (this.dateLocked); }
            set { this.dateLocked = value; }
        }

        public virtual DateTime LastUsed
        {
            get { return (this.lastUsed); }
            set { this.lastUsed = value; }
        }
        public virtual string PolicySetId
        {
            get { return (this.policySetId); }
            set { this.policySetId = value; }
        }
	}
}
