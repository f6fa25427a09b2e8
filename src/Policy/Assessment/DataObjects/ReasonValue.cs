#region

using System;
using System.Diagnostics;
using LocksmithCore;
using Common;
using log4net;

#endregion

namespace DataObjects
{
	/// <summary>
	/// A single LabelValue stored as its own row. Equality and hash use only id.
	/// </summary>
	public class ReasonValue : BaseDataObjects
	{

		Guid id = System.Guid.Empty;  // will get value from DB
		long dbVersion;         // Version column in DB
		State state = State.unchanged;   // State of this obj since last save
		/// <summary>
		/// Starts as a notSet/notSet LabelValue, so LabelValue is not null after the default
		/// constructor.
		/// </summary>
		LabelValue labelValue = new LabelValue(ValueContentsType.notSet, ValueTypeType.notSet);

		public ReasonValue()
		{
		}

		public ReasonValue(LabelValue labelValue)
		{
			this.labelValue = labelValue;
		}

		public ReasonValue(ReasonValue o) 
		{
			CopyFrom(o, true);
		}



		public virtual void CopyFrom(ReasonValue o, Boolean copyVersionFlag)
		{
			
			ID = o.ID;
			
			if (copyVersionFlag) DBVersion = o.dbVersion;
			State = o.state;
			// A new LabelValue is built from the source's, so the two objects never share one.
			LabelValue = new LabelValue(o.LabelValue);
		}


		public override int GetHashCode()
		{
			return id.GetHashCode();
		}


		public override bool Equals(Object o)
		{
			if (o == null || GetType() != o.GetType()) return false;
			if (!id.Equals(((ReasonValue)o).ID)) return false;
			return true;
		}

		#region Database Access

		public override void Save()
		{
			Save(this, 0);
		}

		public virtual void Save(ReasonValue o, int cnt)
		{
			try
			{
				base.Save(o);

				if (cnt > 0)
				{
					String msg = "*** Successful recovered from Database Stale Data error - saving ReasonValue: " + o.ID.ToString();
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
				// cnt 0 and 1 retry and cnt 2 rethrows. If Get finds no row, the method returns
				// with no log entry. A deleted row logs a warning and skips the save.
				if (cnt < 2)
				{
					String msg = "Warning - Database Stale Data error saving ReasonValue object :" + o.ID.ToString() + ": to database (Retry# " + cnt.ToString() + ") Reason: " + e.Message;
					LocksmithLog.ServiceLogger.Warn(msg);

					// Make a copy of the out of date object from the DB
					DataObjects.ReasonValue newest;
					try
					{
						newest = (DataObjects.ReasonValue)DataObjects.ReasonValue.Get(o.ID, typeof(DataObjects.ReasonValue));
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
						LocksmithLog.ServiceLogger.Warn("*** Trying to save a ReasonValue that was deleted by someone else skipping save: " + o.LabelValue.ToString());
					}
				}
				else
				{
					String msg = "Error saving ReasonValue object :" + o.ID.ToString() + ": to database - Exception Database Stale Data.  ReasonValue: " + e.Message;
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

		public virtual LabelValue LabelValue
		{
			get { return labelValue; } 
			set { labelValue = value; } 
		}

		/// <summary>
		/// The getter serializes labelValue and passes the result through TruncateString with a
		/// limit of 1000000. The setter parses the string and replaces labelValue.
		/// </summary>
		public virtual string LabelValueXML
		{
			get { return TruncateString(1000000, CommonObjectParser.CreateLabelValueXmlString(labelValue), true, "ReasonValue - LabelValue"); }
			set { labelValue =  CommonObjectParser.ParseLabelValue(value); }
		}

		#endregion

	}
}
