#region

using System.Diagnostics;

#endregion

namespace DataObjects
{
	/// <summary>
	/// Has no VO constructor. It is built empty or copied from another instance.
	/// </summary>
	public class QueryFilterDeviceAssessmentLog :
		QueryFilter
	{

		public QueryFilterDeviceAssessmentLog()
		{
		}

		public QueryFilterDeviceAssessmentLog(QueryFilterDeviceAssessmentLog o)
		{
			CopyFrom(o, true);
		}

		public virtual void CopyFrom(QueryFilterDeviceAssessmentLog o, bool copyVersionFlag)
		{
			base.CopyFrom(o, copyVersionFlag);
		}

		/// <summary>
		/// Two logs are equal only when the runtime type and the ID both match.
		/// </summary>
		public override bool Equals(object o)
		{
			if (o == null || GetType() != o.GetType())
				return false;
			if (!ID.Equals(((QueryFilterDeviceAssessmentLog)o).ID))
				return false;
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
		/// Save() passes cnt 0. Stale errors retry at cnt 0 and 1 on a freshly read copy. At cnt 2
		/// the error goes to both logs and is rethrown. Connection and full errors pass straight
		/// through.
		/// </summary>
		public virtual void Save(QueryFilterDeviceAssessmentLog o, int cnt)
		{
			try
			{
				base.Save(o);

				if (cnt > 0)
				{
					string msg = "*** Successful recovered from Database Stale Data error - saving QueryFilterDeviceAssessmentLog: " + o.ID.ToString();
					Common.LocksmithLog.ServiceLogger.Debug(msg);
				}
			}
			catch (LocksmithCore.ExceptionDatabaseConnection)
			{
				throw;
			}
			catch (LocksmithCore.ExceptionDatabaseFull)
			{
				throw;
			}
			catch (LocksmithCore.ExceptionDatabaseStaleData e)
			{
				// DB is stale that means this object has been updated by someone else since I last read it from the DB
				o.DB = new DBSession();
				if (cnt < 2)
				{
					// cnt is printed before the increment, so the first retry reads "Retry# 0".
					string msg = "Warning - Database Stale Data error saving QueryFilterDeviceAssessmentLog object :" + o.ID.ToString() + ": to database (Retry# " + cnt.ToString() + ") Reason: " + e.Message;
					Common.LocksmithLog.ServiceLogger.Warn(msg);

					// Make a copy of the out of date object from the DB
					DataObjects.QueryFilterDeviceAssessmentLog newest = (DataObjects.QueryFilterDeviceAssessmentLog)DataObjects.QueryFilterDeviceAssessmentLog.Get(o.ID, typeof(DataObjects.QueryFilterDeviceAssessmentLog));

					// Refressh the out of date object from the DB but only do it if is in a nonDeleted.
					// No reason to refresh this stale object if it got deleted since no further saves will 
					// happen until the change is detected and this entire object will get deleted
					if (newest.State != Common.State.deleted && newest.State != Common.State.deletedNew)
					{
						// false keeps newest's fresh DBVersion. The retried object is newest, so o
						// is not updated by a successful retry.
						newest.CopyFrom(o, false);

						// Recursively try to update the new fresh object in hopes that it will succeed this time
						Save(newest, ++cnt);
					}
				}
				else
				{
					string msg = "Error saving QueryFilterDeviceAssessmentLog object :" + o.ID.ToString() + ": to database - Exception Database Stale Data.  Reason: " + e.Message;
					Common.LocksmithLog.ServiceLogger.Error(msg);
					EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", msg, System.Diagnostics.EventLogEntryType.Error);
					throw;
				}
			}
		}

		#endregion
	}
}
