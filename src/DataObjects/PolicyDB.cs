/*
 * Maps a stored policy record onto an in-memory PolicyVO: the ID and DBVersion fields are mirrored
 * into the VO's metadata, and every other property reads or writes that metadata or the policy XML
 * directly. Save retries after stale-data errors by reloading the current row and copying this
 * object's values onto it. The lock methods keep a per-policy lock in the LockedBy, LockedID and
 * DateLocked columns. They always re-read the active row through a separate DBSession in
 * GetLockInfo rather than trusting in-memory values. A lock counts only while it is inside an hour
 * window, so a lock left behind by a failure expires on its own. Delete is a soft delete that
 * marks State as Deleted and saves.
 */
using BusinessObjects;
using Common;
using Common.HelperExtensions;
using LocksmithCore;
using System;

namespace DataObjects
{
	/// <summary>
	/// Summary description for PolicyDB.
	/// </summary>
	public class PolicyDB : BaseDataObjects
	{
        /// <summary>
        /// Kept in step with PolicyVO.PolicyMetaDataVO.DBVersion by the DBVersion setter, but
        /// CopyFrom writes it directly.
        /// </summary>
        long dbVersion;
        /// <summary>
        /// Guid.Empty until the object has been given an identity; Equals and GetHashCode rely only
        /// on this value.
        /// </summary>
        Guid id = Guid.Empty;
        /// <summary>
        /// Backing value object that holds all persisted data except id and dbVersion; the
        /// properties below delegate to it.
        /// </summary>
        PolicyVO policyVO = new PolicyVO();

		public PolicyDB()
		{ 
		}

		public PolicyDB(PolicyDB o)
		{
            CopyFrom(o, true);
		}
        public PolicyDB(PolicyVO o)
        {
            CopyFrom(o, true);
        }

        /// <summary>
        /// With copyVersionFlag false the target keeps its own DBVersion. The stale-data retry in
        /// Save relies on this, because it overlays stale values onto a freshly loaded row without
        /// losing that row's current optimistic-lock version.
        /// </summary>
        public virtual void CopyFrom(PolicyDB o, bool copyVersionFlag)
        {
            this.id = o.ID;
            if (copyVersionFlag)
            {
                this.dbVersion = o.DBVersion;
            }
            this.policyVO.CopyFrom(o.PolicyVO, copyVersionFlag);
        }

        /// <summary>
        /// The VO is copied first, then id and (optionally) dbVersion are taken from its metadata
        /// so the local fields match what was just copied.
        /// </summary>
        public virtual void CopyFrom(PolicyVO o, bool copyVersionFlag)
        {
            this.policyVO.CopyFrom(o, copyVersionFlag);
            this.id = o.PolicyMetaDataVO.ID;
            if (copyVersionFlag)
            {
                this.dbVersion = o.PolicyMetaDataVO.DBVersion;
            }           
        }

        /// <summary>
        /// Hashes only the ID, so two unsaved objects that both hold Guid.Empty share a hash and,
        /// through Equals, compare equal.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ID.GetHashCode();
        }

        public override bool Equals(Object o)
        {
            // Requires the exact runtime type, so a subclass instance never equals a PolicyDB with
            // the same ID.
            if (o == null || this.GetType() != o.GetType())
            {
                return (false);
            }

            if (!(this.ID.Equals(((PolicyDB)o).ID)))
            {
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// Enters the retrying Save overload with a retry count of 0.
        /// </summary>
        public override void Save()
        {
            this.Save(this, 0);
        }
        public void Save(bool okToFederate)
        {
            if (this.ID.Equals(Guid.Empty))
            {
                this.Save(this, 0);
                return;
            }
            this.Save(this, 0);
        }

        /// <summary>
        /// Persists o through the base Save. cnt counts stale-data retries so far. Connection and
        /// database-full errors pass straight through. A stale-data error is retried until cnt
        /// reaches 2. Each retry reloads the row, copies o's values onto it without the version,
        /// and calls this method again with cnt + 1. That makes at most three attempts: cnt 0, 1
        /// and 2.
        /// </summary>
        public virtual void Save(PolicyDB o, int cnt)
        {
            try
            {
                base.Save(o);
                if (cnt > 0)
                {
                    string message = "*** Successful recovered from Database Stale Data error - saving PolicyDB: " +
                        o.Name;
                    LocksmithLog.ServiceLogger.Debug(message);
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
            catch (ExceptionDatabaseStaleData e)
            {
                // Gives the failed object a new DBSession before the row is reloaded and saved
                // again.
                o.DB = new DBSession();
                
                if (cnt < 2)
                {
                    string message = "Warning - Database Stale Data error saving PolicyDB object :" +
                        o.ID.ToString() + ": to database (Retry# " + cnt.ToString() + ") Reason: " + e.Message;
                    LocksmithLog.ServiceLogger.Warn(message);
                    // Reloads the stored row so the retry uses its current DBVersion.
                    PolicyDB sis = (PolicyDB)PolicyDB.Get(o.ID, typeof(PolicyDB));
                    
                    // If the stored policy is Deleted or CheckedOut, the save is dropped with only
                    // a warning and no exception reaches the caller.
                    if (sis.State != State.Deleted && sis.State != State.CheckedOut)
                    {
                        sis.CopyFrom(o, false);
                        // Recursion on the reloaded copy; a further stale-data error lands in this
                        // same handler with the higher count.
                        this.Save(sis, cnt = cnt + 1);
                    }
                    else
                    {
                        LocksmithLog.ServiceLogger.Warn("*** Trying to save a policy that was deleted by someone else skipping save: " +
                            o.PolicyMetaDataVO.Name);
                    }

                }
                else
                {
                    // Third consecutive stale-data failure (cnt is 2): logged to the service log
                    // and the Windows event log, then rethrown.
                    string message = "Error saving PolicyDB object :" +
                        o.ID.ToString() + ": to database - Exception Database Stale Data.  Reason: " + e.Message;   
                    LocksmithLog.ServiceLogger.Error(message);
                    System.Diagnostics.EventLog.WriteEntry("Policy Guard Service", message, System.Diagnostics.EventLogEntryType.Error);
                    throw;
                }
            }
        }

        // We can't return a PolicyMetaData object because persisting it would confuse NHibernate because it doesn't
        // know about this type.  It uses the .hbm file to know about what is persisted.
        public LockInfo GetLockInfo()
        {
            // Opens its own session so the lock fields come from the current database row, not
            // from this possibly stale in-memory object.
            DBSession db = null;
            LockInfo lockInfo = new LockInfo();
            try
            {
                db = new DBSession();
                // Only the row with this ID and State Active is looked at; a missing or deleted
                // row leaves lockInfo as newly constructed.
                PolicyDB pp = (PolicyDB)db.Get(typeof(PolicyDB), "ID", ID, "State", State.Active);
                if (pp == null)
                    return(lockInfo);

                lockInfo.when = pp.DateLocked;
                lockInfo.who = pp.LockedBy;
                lockInfo.id = pp.LockedID;
                LocksmithLog.DataLogger.Debug("Policy Lock info - id:  " + lockInfo.id +
                    " user: " + lockInfo.who + "  when: " + lockInfo.when.ToString("M/d/yy h tt"));
                   
            }
            finally
            {
                if (db != null)
                {
                    db.CloseSession();
                }
            }
            return(lockInfo);
        }

        public bool IsLocked(int lockWindowInHours)
        {
            // When someone requests a password, we will only hand it to them if it has been saved correctly.
            // It is not considered correctly saved until it is no longer in lock status.
            // When a new password is saved, it is issued in "locked" status and must be marked
            // as unlocked before it is considered correctly saved.
            // This is intended to prevent clear text password from permanently remaining in the
            // database if anything goes wrong before they are persisted by BIOSEncryption. The lock
            // timeout is intended to prevent a failure from permanently preventing password updates.
            LockInfo currentLock = GetLockInfo();
            // A lock needs a holder name, a lock id and a real timestamp. DateTime.MaxValue is the
            // "unlocked" value that ReleaseLockAndSave writes. This test has to come before
            // AddHours, because DateTime.MaxValue.AddHours(n) with n > 0 would throw
            // ArgumentOutOfRangeException.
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
            // Example: locked at 10:00 with a 2-hour window gives 12:00. At 12:30 the comparison
            // is negative and the lock is treated as expired. At 11:00 it is still held.
            lockWindow = lockWindow.AddHours(lockWindowInHours);
            if (DateTime.Compare(lockWindow, System.DateTime.Now) < 0)
            {
                return(false);
            }

            // On a live lock this object's lock fields are overwritten with the database values,
            // which SetLockAndSave then reads through LockedID.
            LockedBy = currentLock.who;
            DateLocked = currentLock.when;
            LockedID = currentLock.id;

            return (true);
        }  


        /// <summary>
        /// True only when a live lock exists within the 2-hour window and its id matches, ignoring
        /// case. This reads the database twice, once inside IsLocked and once here.
        /// </summary>
        public bool IHaveLock(string id)
        {
            return(this.IsLocked(2) && this.GetLockInfo().id.Equals(id, StringComparison.InvariantCultureIgnoreCase));
        }

        public void ReleaseLock(string userName, string id)
        {
            ReleaseLock(userName, id, false);
        }

        /// <summary>
        /// Logs the request, then defers to ReleaseLockAndSave, which may do nothing if the caller
        /// does not hold the lock.
        /// </summary>
        public void ReleaseLock(string userName, string id, bool overrideLock)
        {
            LocksmithLog.DataLogger.Debug("Policy Releasing lock by:  " + id + " user: " + userName);
            this.ReleaseLockAndSave(id, overrideLock);
        }
        /// <summary>
        /// Returns false when someone else holds a live lock and overrideLock is false; otherwise
        /// the lock is taken and saved.
        /// </summary>
        public bool Lock(bool overrideLock, string userName, string id)
        {
            return (this.SetLockAndSave(overrideLock, userName, id));
        }

        private bool SetLockAndSave(bool overrideLock, string userName, string id)
        {
            if (!overrideLock)
            {
                // IsLocked must run first because it refreshes LockedID from the database. With &&
                // short-circuiting, an unlocked or expired policy skips the id check, so anyone
                // may take it. A caller whose id already holds the lock (case-insensitive)
                // re-locks and gets a new timestamp.
                if (this.IsLocked(2) && !this.LockedID.Equals(id, StringComparison.InvariantCultureIgnoreCase))
                {
                    LocksmithLog.DataLogger.Debug("Policy Already Locked by:  " + this.LockedID +
                        " user: " + this.LockedBy + "  on: " + this.DateLocked.ToString("M/d/yy h tt"));
                    return (false);
                }

                // Get the lock.

                LocksmithLog.DataLogger.Debug("Policy Locking by:  " + this.LockedID +
                        " user: " + this.LockedBy + "  on: " + this.DateLocked.ToString("M/d/yy h tt"));
                this.LockedBy = userName;
                this.DateLocked = System.DateTime.Now;
                this.LockedID = id;
                // Calls the base Save directly rather than the retrying Save(PolicyDB, int)
                // overload.
                base.Save();
                return (true);
            }

            // The override path takes the lock without consulting the current holder; the old
            // values are only logged.
            LocksmithLog.DataLogger.Debug("Policy override locking from:  " + this.LockedID +
                " user: " + this.LockedBy + "  on: " + this.DateLocked.ToString("M/d/yy h tt"));
            LocksmithLog.DataLogger.Debug("                locking with:  " + id +
                " user: " + userName);
            this.LockedBy = userName;
            this.LockedID = id;
            this.DateLocked = System.DateTime.Now;
            base.Save();
            return (true);
        }

        private void ReleaseLockAndSave(string id, bool overrideLock)
        {
            // Clears the lock if forced or if this id holds a live lock; otherwise returns
            // silently with nothing saved.
            if (overrideLock || this.IHaveLock(id)){
                    LocksmithLog.DataLogger.Debug("Policy releasing Locked by:  " + this.LockedID);
                    this.LockedBy = String.Empty;
                    this.LockedID = String.Empty;
                    // DateTime.MaxValue is the sentinel IsLocked treats as "not locked".
                    this.DateLocked = System.DateTime.MaxValue;
                    base.Save();
            }
        }

        /// <summary>
        /// Soft delete: the row stays and only its State changes. Save then goes through the retry
        /// path, whose reload check skips rows already Deleted.
        /// </summary>
        public override void Delete()
        {
            this.PolicyMetaDataVO.State = State.Deleted;
            this.Save();
        }

        // Persisted properties:

        // Persisted object identifier
        public virtual Guid ID
        {
            get { return (id); }
            // Also writes the metadata ID so PolicyVO and this object agree on identity.
            set { id = value; this.PolicyVO.PolicyMetaDataVO.ID = value; }
        }
        // Optimistic lock version number.
        public virtual long DBVersion
        {
            get { return (dbVersion); }
            set
            {
                this.dbVersion = value; 
                // Mirrors the version into the metadata, like the ID setter.
                this.PolicyVO.PolicyMetaDataVO.DBVersion = value;
            }
        }

        public virtual State  State
        {
            get { return this.policyVO.PolicyMetaDataVO.State; }
            set { this.policyVO.PolicyMetaDataVO.State = value; }
        }

        // A convenience method to inspect the state to determine if this policy is valid.   This is true if the
        // policy has been successfully tested by someone.
        public virtual bool IsValid
        {
            // True only for PolicyState.Activated; every other PolicyState counts as not valid.
            get { return (policyVO.PolicyMetaDataVO.PolicyState == PolicyState.Activated); }
        }

        public virtual PolicyState PolicyState
        {
            get { return this.policyVO.PolicyMetaDataVO.PolicyState; }
            set { this.policyVO.PolicyMetaDataVO.PolicyState = value; }
        }
        public virtual string Name
        {
            get { return (this.policyVO.PolicyMetaDataVO.Name); }
            // Stored values are limited to 80 characters through TruncateString.
            set { this.policyVO.PolicyMetaDataVO.Name = TruncateString(80, value, false, "PolicyDB - name"); }
        }
        public virtual string Version
        {
            get { return (this.policyVO.PolicyMetaDataVO.Version); }
            set { this.policyVO.PolicyMetaDataVO.Version = TruncateString(80, value, false, "PolicyDB - version"); }
        }
        /// <summary>
        /// Read-only view of the in-memory XML, without the Encrypt step that PolicyXML applies.
        /// </summary>
        public virtual string PolicyXmlString
        {
            get { return (this.policyVO.PolicyXML); }
        }
        public virtual DateTime LastUpdated
        {
            get { return (this.policyVO.PolicyMetaDataVO.LastUpdated); }
            set { this.policyVO.PolicyMetaDataVO.LastUpdated = value; }
        }
        public virtual string LockedBy
        {
            get { return this.policyVO.PolicyMetaDataVO.LockedBy; }
            // LockedBy and LockedID are limited to 256 characters, so an id longer than that is
            // stored shortened and later matched against the shortened value.
            set { this.policyVO.PolicyMetaDataVO.LockedBy = TruncateString(256, value, false, "PolicyDB - LockedBy"); }
        }
        public virtual string LockedID
        {
            get { return this.policyVO.PolicyMetaDataVO.LockedID; }
            set { this.policyVO.PolicyMetaDataVO.LockedID = TruncateString(256, value, false, "PolicyDB - LockedID"); }
        }
        public virtual ServerReferenceVO ServerRefVO
        {
            get { return this.policyVO.PolicyMetaDataVO.ServerRefVO; }
            set { this.policyVO.PolicyMetaDataVO.ServerRefVO = value; }
        }
        public virtual DateTime DateLocked
        {
            get { return this.policyVO.PolicyMetaDataVO.DateLocked; }
            set { this.policyVO.PolicyMetaDataVO.DateLocked = value; }
        }
        public virtual DateTime LastUsed
        {
            get { return (this.policyVO.PolicyMetaDataVO.LastUsed); }
            set { this.policyVO.PolicyMetaDataVO.LastUsed = value; }
        }

        // Expire memory - meaning not persisted properties:
        public virtual PolicyMetaDataVO PolicyMetaDataVO
        {
            get { return this.policyVO.PolicyMetaDataVO; }
            set { this.policyVO.PolicyMetaDataVO = value; }
        }
        // Expire memory - meaning not persisted properties:
        public virtual PolicyVO PolicyVO
        {
            get { return this.policyVO; }
            set { this.policyVO = value; }
        }
        public virtual string PolicySetId
        {
            get { return this.policyVO.PolicyMetaDataVO.PolicySetId; }
            set { this.policyVO.PolicyMetaDataVO.PolicySetId= TruncateString(80, value, true, "PolicyDB - PolicySetId"); }
        }
        public virtual string PolicyData
        {
            get { return (this.policyVO.PolicyXML); }
            // Writes the in-memory XML directly with a 5,000,000 character limit, bypassing the
            // Decrypt step in the PolicyXML setter.
            set { this.policyVO.PolicyXML = TruncateStringForPassWord(5000000, value, true, "PolicyDB - PolicyData"); }
        }
        public virtual string PolicyXML
        {
            // The getter returns the in-memory XML after Encrypt with the static key data, and the
            // setter stores the result of Decrypt. The mapped value and PolicyVO.PolicyXML are
            // therefore different forms of the same text.
            get { return this.Encrypt(this.policyVO.PolicyXML, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue,
                "PolicyDB - DBPolicyData", false); }
            set { this.policyVO.PolicyXML = this.Decrypt(value, DataKeys.StaticPassPhrase, DataKeys.StaticSaltValue,
                "PolicyDB - DBPolicyData", false); }
        }

    }
}
