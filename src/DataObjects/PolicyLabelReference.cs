/*
 * Stores the policy label name, severity, remediation and usage reference name as a persisted
 * record. It can be built from another instance, from a BusinessObjects VO or from a
 * PolicyFramework label. Save follows the same stale-data retry scheme as the other data objects:
 * up to three attempts, each retry reloading the current row and overlaying this object's values.
 * Identity and equality depend only on ID.
 */
using Common;
using Common.HelperExtensions;
using LocksmithCore;
using PolicyFramework;
using System;

namespace DataObjects
{
	/// <summary>
	/// Summary description for PolicyLabelReference.
	/// </summary>

	public class PolicyLabelReference : BaseDataObjects
	{
        long dbVersion;
        private Guid id = Guid.Empty;
        string policyLabelName = string.Empty;
        /// <summary>
        /// Always assigned directly, never through the PLSeverity setter.
        /// </summary>
        SeverityType plSeverity;
        RemediationType remediation;
        /// <summary>
        /// Limited to 256 characters when set through UsageReferenceName, but the four-argument
        /// constructor assigns it untruncated.
        /// </summary>
        string usageReferenceName = string.Empty;

		public PolicyLabelReference()
		{
		}

        /// <summary>
        /// Assigns fields directly, so none of these values go through the truncation in the
        /// property setters.
        /// </summary>
        public PolicyLabelReference(string policyLabelName, SeverityType plSeverity, RemediationType remediation, string usageReferenceName)
        {
            this.policyLabelName = policyLabelName;
            this.plSeverity = plSeverity;
            this.remediation = remediation;
            this.usageReferenceName = usageReferenceName;
        }

		public PolicyLabelReference(PolicyLabelReference o)
		{
            CopyFrom(o, true);
		}
        /// <summary>
        /// Name, remediation and usage reference go through the setters, so their length limits
        /// apply. With copyVersionFlag false the target's version is kept, which the stale-data
        /// retry depends on.
        /// </summary>
        public virtual void CopyFrom(PolicyLabelReference o, bool copyVersionFlag)
        {
            this.id = o.ID;
            if (copyVersionFlag)
            {
                this.dbVersion = o.DBVersion;
            }
            this.PolicyLabelName = o.PolicyLabelName;
            this.plSeverity = o.PLSeverity;
            this.Remediation = o.Remediation;
            this.UsageReferenceName = o.UsageReferenceName;
        }

        /// <summary>
        /// copyIDFlag false keeps this object's current ID, so the VO's values can be copied onto a
        /// new or different record without taking its identity.
        /// </summary>
        public virtual void CopyFromVO(BusinessObjects.PolicyLabelReferenceVO o, bool copyVersionFlag, bool copyIDFlag)
        {
            if (copyIDFlag)
            {
                this.id = o.ID;
            }
            if (copyVersionFlag)
            {
                this.dbVersion = o.DBVersion;
            }
   
               this.PolicyLabelName = o.PolicyLabelName;
               this.plSeverity = o.PLSeverity;
               this.Remediation = o.Remediation;
               this.UsageReferenceName = o.UsageReferenceName;
        }

        public PolicyLabelReference(BusinessObjects.PolicyLabelReferenceVO o, bool copyIDFlag)
        {
            CopyFromVO(o, true, copyIDFlag);
        }

        /// <summary>
        /// Only name, severity and remediation come from the label; ID stays Guid.Empty and
        /// UsageReferenceName stays empty.
        /// </summary>
        public PolicyLabelReference(PolicyFramework.PolicyLabel o)
        {
            this.PolicyLabelName = o.Name;
            this.plSeverity = o.Severity;
            this.Remediation = o.Remediation;
        }

        public override int GetHashCode()
        {
            return this.ID.GetHashCode();
        }

        public override bool Equals(Object o)
        {
            // Exact type match required; after that only ID is compared, so two unsaved instances
            // with Guid.Empty are equal.
            if (o == null || this.GetType() != o.GetType())
            {
                return (false);
            }

            if (!(this.ID.Equals(((PolicyLabelReference)o).ID)))
            {
                return (false);
            }

            return (true);
        }

        public override void Save()
        {
            this.Save(this, 0);
        }

        /// <summary>
        /// Same pattern as the other data objects: connection and database-full errors pass
        /// through. On stale data, a retry with cnt below 2 reloads the row, copies this object's
        /// values without the version and tries again. The third failure is logged to the Windows
        /// event log and rethrown. Unlike PolicyDB, the reloaded row's state is not checked.
        /// </summary>
        public virtual void Save(PolicyLabelReference o, int cnt)
        {
            try
            {
                base.Save(o);
                if (cnt > 0)
                {
                    string message = "*** Successful recovered from Database Stale Data error - saving PolicyLabelReference: " +
                        o.policyLabelName;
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
                    string message = "Warning - Database Stale Data error saving PolicyLabelReference object :" +
                            o.ID.ToString() + ": to database (Retry# " + cnt.ToString() + ") Reason: " + e.Message;
                    LocksmithLog.ServiceLogger.Warn(message);
                    // Reload by ID to obtain the current DBVersion before overlaying the values.
                    PolicyLabelReference sis = (PolicyLabelReference)PolicyLabelReference.Get(o.ID, typeof(PolicyLabelReference));
                    sis.CopyFrom(o, false);
                    this.Save(sis, cnt = cnt + 1);
                }
                else
                {
                    string message = "Error saving PolicyLabelReference object :" +
                            o.ID.ToString() + ": to database - Exception Database Stale Data.  Reason: " + e.Message;
                    LocksmithLog.ServiceLogger.Error(message);
                    System.Diagnostics.EventLog.WriteEntry("Policy Guard Service", message, System.Diagnostics.EventLogEntryType.Error);
                    throw;
                }
            }
        }

         // Expire memory - meaning not persisted properties:
        public virtual bool HasValidName()
        {
            // Null and "" both count as no name.
            return !string.IsNullOrEmpty(policyLabelName);
        }

		//Persisted properties:
		// Summary for PolicyLabelReference.PolicyLabelReference.PolicyLabelName
		public string PolicyLabelName
		{
            get { return policyLabelName; }
            // Limited to 80 characters through TruncateString.
            set { policyLabelName = TruncateString(80, value, true, "PolicyLabelRef - name"); }
		}
        // Persisted object identifier
        public virtual Guid ID
        {
            get { return (id); }
            set { id = value; }
        }
        // Optimistic lock version number.
        public virtual long DBVersion
        {
            get { return dbVersion; }
            set { dbVersion = value; }
        }
        public virtual string UsageReferenceName
        {
            get { return usageReferenceName; }
            set { usageReferenceName = TruncateString(256, value, true, "PolicyLabelRef - UsageReferenceName"); }
        }
        public virtual SeverityType PLSeverity
        {
            get { return plSeverity; }
            set { plSeverity = value; }
        }
        public virtual bool IsEmpty()
        {
            // Empty means no label name and severity None; remediation and usage reference are not
            // considered.
            if (policyLabelName.Equals(string.Empty) && plSeverity == SeverityType.None)
            {
                return (true);
            }
            return (false);
        }

        public virtual RemediationType Remediation
        {
            get { return remediation; }
            set { remediation = value; }
        }
	}
}
