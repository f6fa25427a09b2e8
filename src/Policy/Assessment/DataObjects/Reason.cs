#region

using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using LocksmithCore;
using Common;
using log4net;


#endregion

namespace DataObjects
{
	/// <summary>
	/// A stored reason: a ReasonId with named values, the policy item it belongs to and an
	/// assessment status. Equality and hash use only id.
	/// </summary>
	public class Reason : BaseDataObjects
	{

		/// <summary>
		/// Stays Guid.Empty until the database assigns an ID, so any two unsaved Reasons compare
		/// equal.
		/// </summary>
		Guid id = System.Guid.Empty;  // will get value from DB
		long dbVersion;         // Version column in DB
		State state = State.unchanged;   // State of this obj since last save
		ReasonId reasonId;
		IDictionary<ReasonValueName, ReasonValue> reasonValues = new Dictionary<ReasonValueName, ReasonValue>();
		ItemId policyItemId = new ItemId();
		ReasonStatus assessmentStatus;

		public Reason()
		{
		}

		/// <summary>
		/// Keeps the given dictionary itself, not a copy, so later changes made by the caller show
		/// through.
		/// </summary>
		public Reason(ReasonId reasonId, IDictionary<ReasonValueName, ReasonValue> reasonValues, ItemId policyItemId, ReasonStatus assessmentStatus)
		{
			this.reasonId = reasonId;
			this.reasonValues = reasonValues;
			this.policyItemId = policyItemId;
			this.assessmentStatus = assessmentStatus;
		}

		public Reason(Reason o) 
		{
			CopyFrom(o, true);
		}



		/// <summary>
		/// ReasonValues is a deep copy. This dictionary is cleared first, then each value is copied
		/// into a new ReasonValue, so the two Reasons share no ReasonValue instances.
		/// </summary>
		public virtual void CopyFrom(Reason o, Boolean copyVersionFlag)
		{

			ID = o.ID;
			
			if (copyVersionFlag) DBVersion = o.dbVersion;
			State = o.state;

			ReasonId = o.reasonId;
			ReasonValues.Clear();
			foreach (KeyValuePair<ReasonValueName, ReasonValue> kvp in o.reasonValues)
			{
				ReasonValue copy = new ReasonValue();
				// Passing true copies each value's ID and DBVersion even when copyVersionFlag is
				// false.
				copy.CopyFrom(kvp.Value, true);
				ReasonValues.Add(kvp.Key, copy);

			}
			PolicyItemId = o.PolicyItemId;
			AssessmentStatus = o.AssessmentStatus;
		}


		public override int GetHashCode()
		{
			return id.GetHashCode();
		}


		public override bool Equals(Object o)
		{
			if (o == null || GetType() != o.GetType()) return false;
			if (!id.Equals(((Reason)o).ID)) return false;
			return true;
		}

		#region Database Access

		public override void Save()
		{
			Save(this, 0);
		}

		public virtual void Save(Reason o, int cnt)
		{
			try
			{
				base.Save(o);

				if (cnt > 0)
				{
					String msg = "*** Successful recovered from Database Stale Data error - saving Reason: " + o.ID.ToString();
					LocksmithLog.ServiceLogger.Debug(msg);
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
				// DB is stale that means this object has been updated by someone else since I last read it from the DB
				o.DB = new DBSession();
				// Unlike the QueryFilter types, a row that is missing or deleted ends the save
				// here without an exception. Only the third stale error is rethrown.
				if (cnt < 2)
				{
					String msg = "Warning - Database Stale Data error saving Reason object :" + o.ID.ToString() + ": to database (Retry# " + cnt.ToString() + ") Reason: " + e.Message;
					LocksmithLog.ServiceLogger.Warn(msg);

					// Make a copy of the out of date object from the DB
					Reason newest;
					try
					{
						newest = (Reason)DataObjects.Reason.Get(o.ID, typeof(DataObjects.Reason));
					}
					catch (ExceptionNotFound)
					{
						return;
					}
						
					// Refressh the out of date object from the DB but only do it if is in a nonDeleted.
					// No reason to refresh this stale object if it got deleted since no further saves will 
					// happen until the change is detected and this entire object will get deleted
					if (newest.State != State.deleted && newest.State != State.deletedNew)
					{
						newest.CopyFrom(o, false);

						// Recursively try to update the new fresh object in hopes that it will succeed this time
						Save(newest, ++cnt);
					}
					else
					{
						// The warning identifies the Reason by ReasonId rather than by ID.
						LocksmithLog.ServiceLogger.Warn("*** Trying to save a Reason that was deleted by someone else skipping save: " + o.ReasonId.ToString());
					}
				}
				else
				{
					String msg = "Error saving Reason object :" + o.ID.ToString() + ": to database - Exception Database Stale Data.  Reason: " + e.Message;
					LocksmithLog.ServiceLogger.Error(msg);
					EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", msg, System.Diagnostics.EventLogEntryType.Error);
					throw;
				}
			}
		}

		#endregion


		#region Public Properties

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

		public virtual ReasonId ReasonId
		{
			get { return reasonId; } 
			set { reasonId = value; } 
		}

		public virtual IDictionary<ReasonValueName, ReasonValue> ReasonValues
		{
			get { return reasonValues; } 
			set { reasonValues = value; } 
		}

		public virtual ItemId PolicyItemId
		{
			get { return policyItemId; } 
			set { policyItemId = value; } 
		}

		public virtual ReasonStatus AssessmentStatus
		{
			get { return assessmentStatus; } 
			set { assessmentStatus = value; } 
		}

		#endregion

	}
}
