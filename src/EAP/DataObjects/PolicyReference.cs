/*
 * Stores a persisted pointer to a PolicyDB record: its ID in PolicyDBRef, plus copies of the
 * policy name, version and policy set id. It can be built from a PolicyDB, a PolicyFramework
 * policy, another reference or a VO, and InitFromGuid loads the target policy to fill it. Save
 * uses the shared stale-data retry scheme, and IsEmpty, HasValidDatabaseID and HasValidName let
 * callers tell an unset reference from a usable one.
 */
using Common;
using Common.HelperExtensions;
using LocksmithCore;
using System;


namespace DataObjects
{
	/// <summary>
	/// Summary description for PolicyReference.
	/// </summary>
	
	public class PolicyReference : BaseDataObjects
	{
        long dbVersion;
        private Guid id = Guid.Empty;
        string policyName = string.Empty;
        /// <summary>
        /// Guid.Empty means the reference points at no policy; HasValidDatabaseID and IsEmpty test
        /// for it.
        /// </summary>
        Guid policyDBRef = Guid.Empty;
        string version = string.Empty;
        string policySetId = string.Empty;

		public PolicyReference()
		{
		}

        /// <summary>
        /// The reference's own ID stays Guid.Empty; only the target's ID goes into PolicyDBRef.
        /// </summary>
        public PolicyReference(PolicyDB o)
        {
            this.PolicyName = o.Name;
            this.PolicyDBRef = o.ID;
            this.Version = o.Version;
            // Assigned to the field directly, so the 80-character limit of the PolicySetId setter
            // is not applied here.
            this.policySetId = o.PolicyMetaDataVO.PolicySetId;
        }
        /// <summary>
        /// Unlike the PolicyDB constructor, the policy set id goes through the truncating setter.
        /// </summary>
        public PolicyReference(PolicyFramework.Policy o)
        {
            this.PolicyName = o.PolicyName;
            this.PolicyDBRef = o.PolicyID;
            this.Version = o.Version;
            this.PolicySetId = o.PolicySetId;
        }
        public PolicyReference(PolicyReference o)
        {
            CopyFrom(o, true);
        }

        /// <summary>
        /// Copies ID and DBVersion as well, so the result stands for the same stored row as the VO.
        /// </summary>
        public PolicyReference(BusinessObjects.PolicyReferenceVO o)
        {
            this.id = o.ID;
            this.dbVersion = o.DBVersion;
            this.PolicyName = o.PolicyName;
            this.PolicyDBRef = o.PolicyDBRef;
            this.Version = o.Version;
            this.policySetId = o.PolicySetId;
        }

        /// <summary>
        /// With copyVersionFlag false the target's current DBVersion is kept, which the stale-data
        /// retry needs.
        /// </summary>
        public virtual void CopyFrom(PolicyReference o, bool copyVersionFlag)
        {
            id = o.ID;
            if (copyVersionFlag)
            {
                this.dbVersion = o.DBVersion;
            }
            this.PolicyName = o.PolicyName;
            this.PolicyDBRef = o.PolicyDBRef;
            this.Version = o.Version;
            this.policySetId = o.PolicySetId;
        }
        /// <summary>
        /// copyIDFlag false keeps this object's ID while taking the VO's content.
        /// </summary>
        public virtual void CopyFromVO(BusinessObjects.PolicyReferenceVO o, bool copyVersionFlag, bool copyIDFlag)
        {
            if (copyIDFlag)
            {
                this.id = o.ID;
            }
            if (copyVersionFlag)
            {
                this.dbVersion = o.DBVersion;
            }

            this.PolicyName = o.PolicyName;
            this.PolicyDBRef = o.PolicyDBRef;
            this.Version = o.Version;
            this.policySetId = o.PolicySetId;
        }


        public override int GetHashCode()
        {
            return this.ID.GetHashCode();
        }

        public override bool Equals(Object o)
        {
            // Exact type match, then only ID; the target PolicyDBRef is not compared.
            if (o == null || this.GetType() != o.GetType())
            {
                return (false);
            }

            if (!(this.ID.Equals(((PolicyReference)o).ID)))
            {
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// This must be overridden to call PolicyReference.Save instead of base.Save
        /// </summary>
        public override void Save()
        {
            this.Save(this, 0);
        }
        /// <summary>
        /// Connection and database-full errors pass through. A stale-data error triggers a retry
        /// for cnt 0 and 1: the current row is reloaded, this object's values are copied onto it
        /// without the version, and the save is tried again. The third failure is logged to the
        /// Windows event log and rethrown.
        /// </summary>
        public virtual void Save(PolicyReference o, int cnt)
        {
            try
            {
                base.Save(o);
                if (cnt > 0)
                {
                    string message = "*** Successful recovered from Database Stale Data error - saving PolicyReference: " +
                        o.policyName;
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
                o.DB = new DBSession();
               
                if (cnt < 2)
                {
                    string message = "Warning - Database Stale Data error saving PolicyReference object :" +
                            o.ID.ToString() + ": to database (Retry# " + cnt.ToString() + ") Reason: " + e.Message;
                    LocksmithLog.ServiceLogger.Warn(message);
                    // Reload by ID to pick up the row's current DBVersion.
                    PolicyReference sis = (PolicyReference)PolicyReference.Get(o.ID, typeof(PolicyReference));
                    sis.CopyFrom(o, false);
                    this.Save(sis, cnt = cnt + 1);
                }
                else
                {
                    string message = "Error saving PolicyReference object :" +
                            o.ID.ToString() + ": to database - Exception Database Stale Data.  Reason: " + e.Message;
                    LocksmithLog.ServiceLogger.Error(message);
                    System.Diagnostics.EventLog.WriteEntry("Policy Guard Service", message, System.Diagnostics.EventLogEntryType.Error);
                    throw;
                }
            }
        }

        #region public void Clear()
        /// <summary>
        /// Resets the target fields to their empty values but keeps ID and DBVersion, so the stored
        /// row itself remains.
        /// </summary>
        public void Clear()
        {
            this.PolicyName = string.Empty;
            this.PolicyDBRef = Guid.Empty;
            this.Version = string.Empty;
            this.policySetId = String.Empty;
        }
        #endregion
        public void InitFromGuid(Guid policyGuid)
        {
            // Loads the policy by its Guid through the base Get; the cast requires a PolicyDB
            // result.
            PolicyDB o = (PolicyDB)DataObjects.BaseDataObjects.Get(policyGuid,
                typeof(DataObjects.PolicyDB));
            // Fields are written directly, so no truncation is applied and policySetId keeps its
            // previous value.
            this.policyName = o.Name;
            this.policyDBRef = o.ID;
            this.version = o.Version;
        }

		//Persisted properties:

        // Persisted object identifier
        public virtual Guid ID
        {
            get { return (id); }
            set { id = value; }
        }

        // Optimistic lock version number.
        public virtual long DBVersion
        {
            get { return (dbVersion); }
            set { dbVersion = value; }
        }
        public virtual string PolicyName
        {
            get { return policyName; }
            set { policyName = TruncateString(80, value, true, "PolicyRef - policyName"); }
        }
        public virtual string Version
        {
            get { return version; }
            set { version = TruncateString(80, value, true, "PolicyRef - Version"); }
        }
        public virtual string PolicySetId
        {
            get { return policySetId; }
            set { policySetId = TruncateString(80, value, true, "PolicyRef - PolicySetId"); }
        }
        public virtual Guid PolicyDBRef
        {
            get { return policyDBRef; }
            set { policyDBRef = value; }
        }
        // Expire memory - meaning not persisted properties:
        public virtual bool IsEmpty()
        {
            // Empty means no name, no target Guid and no version; policySetId is not considered.
            if (policyName.Equals(string.Empty) && policyDBRef.Equals(Guid.Empty) && version.Equals(string.Empty))
            {
                return (true);
            }
            return (false);
        }

        public virtual bool HasValidDatabaseID()
        {
            if (policyDBRef.Equals(Guid.Empty))
            {
                return (false);
            }
            return (true);
        }

        public virtual bool HasValidName()
        {
            if (policyName.Equals(string.Empty))
            {
                return (false);
            }
            return (true);
        }
	}
}
