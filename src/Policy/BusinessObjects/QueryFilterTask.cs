#region

using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using LocksmithCore;
using Common;
using log4net;
using BusinessObjects;

#endregion

namespace DataObjects
{
	/// <summary>
	/// Under DataContract serialization only members marked DataMember are serialized, and this
	/// class declares none itself.
	/// </summary>
	[DataContract()]
	public class QueryFilterTask : QueryFilter
	{

		public QueryFilterTask()
		{
		}

		public QueryFilterTask(QueryFilterTask o) 
		{
			CopyFrom(o, true);
		}



		public virtual void CopyFrom(QueryFilterTask o, Boolean copyVersionFlag)
		{
			base.CopyFrom(o, copyVersionFlag);
		}


		public QueryFilterTask(QueryFilterTaskVO o) : base(o)
		{
		}


		/// <summary>
		/// Two task filters are equal when their runtime type and ID match.
		/// </summary>
		public override bool Equals(Object o)
		{
			if (o == null || GetType() != o.GetType()) return false;
			if (!ID.Equals(((QueryFilterTask)o).ID)) return false;
			return true;
		}


		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#region Database Access

		public override void Save()
		{
			Save(this, 0);
		}

		/// <summary>
		/// Starts at cnt 0. Stale errors at 0 and 1 are retried and at 2 rethrown, for at most
		/// three attempts. Other database errors are rethrown at once.
		/// </summary>
		public virtual void Save(QueryFilterTask o, int cnt)
		{
			try
			{
				base.Save(o);

				if (cnt > 0)
				{
					String msg = "*** Successful recovered from Database Stale Data error - saving QueryFilterTask: " + o.ID.ToString();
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
				if (cnt < 2)
				{
					String msg = "Warning - Database Stale Data error saving QueryFilterTask object :" + o.ID.ToString() + ": to database (Retry# " + cnt.ToString() + ") Reason: " + e.Message;
					LocksmithLog.ServiceLogger.Warn(msg);

					// Make a copy of the out of date object from the DB
					DataObjects.QueryFilterTask newest = (DataObjects.QueryFilterTask)DataObjects.QueryFilterTask.Get(o.ID, typeof(DataObjects.QueryFilterTask));

					// Refressh the out of date object from the DB but only do it if is in a nonDeleted.
					// No reason to refresh this stale object if it got deleted since no further saves will 
					// happen until the change is detected and this entire object will get deleted
					if (newest.State != State.deleted && newest.State != State.deletedNew)
					{
						// Version is not copied, so the retry carries the fresh DBVersion. A
						// deleted row ends the method without an exception.
						newest.CopyFrom(o, false);

						// Recursively try to update the new fresh object in hopes that it will succeed this time
						Save(newest, ++cnt);
					}
				}
				else
				{
					String msg = "Error saving QueryFilterTask object :" + o.ID.ToString() + ": to database - Exception Database Stale Data.  Reason: " + e.Message;
					LocksmithLog.ServiceLogger.Error(msg);
					EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", msg, System.Diagnostics.EventLogEntryType.Error);
					throw;
				}
			}
		}

		#endregion

	}        
}
