using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Collections;
using LocksmithCore;
using Common;

namespace DataObjects
{
	/// <summary>
	/// A set of permissions.
	/// </summary>
	public class PermissionSet : BaseDataObjects
	{
		#region member variables
		private Guid id;
		private Common.State state = Common.State.Valid;						        // VALID/INCOMPLETE/DELETED/ISNEW/ISDIRTY.
		private long dbVersion;
		/// <summary>
		/// A list, so duplicates and order are kept as given.
		/// </summary>
		private IList<Permission> permissions = new List<Permission>();
		#endregion		
		
		public PermissionSet() : base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PermissionSet"/> class.
		/// </summary>
		/// <param name="o">The o.</param>
		public PermissionSet(PermissionSet o) : this()
		{
			CopyFrom(o, true);
		}

		#region IStateData Members

		/// <summary>
		/// Sets various members to be a copy of equivalent fields in the given object.
		/// </summary>
		/// <param name="o">The object from which to copy.</param>
		/// <param name="copyVersionFlag">If true, copy.Version to this.Version.</param>
		public virtual void CopyFrom(PermissionSet o, bool copyVersionFlag)
		{
			// ID is always copied. The same copyVersionFlag is passed on to every nested
			// permission.
			this.id = o.ID;
			if(copyVersionFlag)
				this.dbVersion = o.DBVersion;
			this.state = o.State;
			// Cleared before copying, so o must not be this instance.
			this.permissions.Clear();
			Permission value;
			foreach (Permission aValue in o.Permissions)
			{
				value = new Permission();
				value.CopyFrom(aValue, copyVersionFlag);
				permissions.Add(value);
			}
		}
		#endregion

		#region IStateData Members
		/// <summary>
		/// Constructor to copy from a VO
		/// </summary>
		/// <param name="o">The o.</param>
		public PermissionSet(BusinessObjects.PermissionSetVO o) : this()
		{
			CopyFromVO(o);
		}

		/// <summary>
		/// Unlike CopyFrom, DBVersion is always copied here.
		/// </summary>
		public virtual void CopyFromVO(BusinessObjects.PermissionSetVO oVO)
		{
			this.id = oVO.ID;
			this.dbVersion = oVO.DBVersion;
			this.state = oVO.State;
			this.permissions.Clear();

			foreach (BusinessObjects.PermissionVO value in oVO.PermissionVOs)
			{
				// Each VO becomes a new Permission carrying that VO's version.
				this.permissions.Add (new Permission(value));
			}
		}
		#endregion

		#region Object overrides
		/// <summary>
		/// Returns a hash code for this object.
		/// </summary>
		/// <returns>The hash code.</returns>
		public override int GetHashCode()
		{
			return  ID.GetHashCode();
		}

		/// <summary>
		/// Override validity test.
		/// </summary>
		/// <param name="o">The object to test.</param>
		/// <returns>True iff o is the same as the current object.</returns>
		public override bool Equals(object o)
		{
			if (o==null || GetType() != o.GetType()) return false;

			if (!ID.Equals(((PermissionSet) o).ID)) return false;

			return true;
		}
		#endregion

		#region BaseDataObjects methods

		/// <summary>
		/// Saves this instance.
		/// </summary>
		public override void Save()
		{
			this.Save(this, 0);
		}

		/// <summary>
		/// Saves the specified object.
		/// </summary>
		/// <param name="o">The object.</param>
		/// <param name="cnt">The cnt.</param>
		public virtual void Save(DataObjects.PermissionSet o, int cnt)
		{
			try 
			{
				// Connection and database-full errors pass straight out. Only stale data is
				// retried, at most twice, and a third failure logs and rethrows.
				base.Save(o);
				if(cnt > 0)
				{
					string message = "*** Successful recovered from Database Stale Data error - saving PermissionSet: " + o.ID.ToString();
					LocksmithLog.ServiceLogger.Debug(message);
				}
			}
			catch(ExceptionDatabaseConnection)
			{
				throw;
			}
			catch(ExceptionDatabaseFull)
			{
				throw;
			}
			catch (ExceptionDatabaseStaleData e)
			{
				o.DB = new DBSession();
				if(cnt < 2)
				{
					String stringToLog = "Warning - Database Stale Data error saving PermissionSet object :" + o.ID.ToString() + ": to database (Retry# " + cnt.ToString() + ") Reason: " + e.Message;
					LocksmithLog.ServiceLogger.Warn(stringToLog);
					PermissionSet dbVersionObj = (PermissionSet) DataObjects.BaseDataObjects.Get(o.ID, typeof(DataObjects.PermissionSet));
					// If the stored copy is Deleted or Invalid, the save is skipped without an
					// error.
					if(dbVersionObj.State != Common.State.Deleted && dbVersionObj.State != Common.State.Invalid)
					{
						// The false flag also reaches the nested copies, so the permissions saved
						// on retry are new objects with DBVersion 0.
						dbVersionObj.CopyFrom(o, false);
						Save(dbVersionObj, cnt += 1);
					}
				}
				else
				{
					String stringToLog = "Error saving PermissionSet object :" + o.ID.ToString() + ": to database - Exception Database Stale Data.  Reason: " + e.Message;
					LocksmithLog.ServiceLogger.Error(stringToLog);
					System.Diagnostics.EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", 
						stringToLog, System.Diagnostics.EventLogEntryType.Error);
						throw;
				}
			}
		}

		#endregion

		#region Properties
		public virtual Guid ID
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		public virtual long DBVersion
		{
			get
			{
				return dbVersion;
			}
			set
			{
				dbVersion = value;
			}
		}

		public virtual Common.State State
		{
			get
			{
				return state;
			}
			set
			{
				state = value;
			}
		}

		public virtual IList<Permission> Permissions
		{
			get
			{
				return permissions;
			}
			set
			{
				permissions = value;
			}
		}
		#endregion
		}
}
