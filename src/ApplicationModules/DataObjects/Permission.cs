using System;
using System.Data.SqlClient;
using Common;
using LocksmithCore;

namespace DataObjects
{
	/// <summary>
	/// A single permission.
	/// </summary>
	public class Permission : BaseDataObjects
	{
		#region member variables
		private Guid id = Guid.Empty;
		private Common.State state = Common.State.Valid;						        // VALID/INCOMPLETE/DELETED/ISNEW/ISDIRTY.
		private long dbVersion;
        private Common.PermissionType permissionType;
		private bool allowVisibility;
		private bool allowChange;
		#endregion
		
		public Permission() : base()
		{
		}
		/// <summary>
		/// ID stays Guid.Empty and DBVersion stays 0, so such permissions compare equal until an ID
		/// is assigned.
		/// </summary>
		public Permission(PermissionType type, bool allowVisibility_in, bool allowChange_in)
		{
			permissionType = type;
			allowVisibility = allowVisibility_in;
			allowChange = allowChange_in;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Permission"/> class.
		/// </summary>
		/// <param name="o">The o.</param>
		public Permission(Permission o) : this()
		{
			CopyFrom(o, true);
		}

		#region IStateData Members

		/// <summary>
		/// Sets various members to be a copy of equivalent fields in the given object.
		/// </summary>
		/// <param name="o">The object from which to copy.</param>
		/// <param name="copyVersionFlag">If true, copy.Version to this.Version.</param>
		public virtual void CopyFrom(Permission o, bool copyVersionFlag)
		{
			// ID is always copied. Only DBVersion is governed by the flag.
			this.id = o.ID;
			if(copyVersionFlag)
				this.dbVersion = o.DBVersion;
			this.state = o.State;
			this.permissionType = o.PermissionType;
			this.allowVisibility = o.AllowVisibility;
			this.allowChange = o.AllowChange;
		}
		#endregion

		#region IStateData Members
		/// <summary>
		/// Same fields as CopyFrom, read from a VO.
		/// </summary>
		public virtual void CopyFromVO(BusinessObjects.PermissionVO o, bool copyVersionFlag)
		{
			this.id = o.ID;
			if(copyVersionFlag)
				this.dbVersion = o.DBVersion;
			this.state = o.State;
			this.permissionType = o.PermissionType;
			this.allowVisibility = o.AllowVisibility;
			this.allowChange = o.AllowChange;
		}

		public Permission(BusinessObjects.PermissionVO o) : this()
		{
			CopyFromVO(o, true);
		}

		#endregion

		#region Object overrides
		/// <summary>
		/// Returns a hash code for this object.
		/// </summary>
		/// <returns>The hash code.</returns>
		public override int GetHashCode()
		{
			// Equality and hashing use ID only, so type and flags play no part.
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

			if (!ID.Equals(((Permission) o).ID)) return false;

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
		public virtual void Save(DataObjects.Permission o, int cnt)
		{
			try 
			{
				// Connection and database-full errors pass straight out. Only stale data is
				// retried, at most twice, and a third failure logs and rethrows.
				base.Save(o);
				if(cnt > 0)
				{
					string message = "*** Successful recovered from Database Stale Data error - saving Permission: " + o.ID.ToString();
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
					String stringToLog = "Warning - Database Stale Data error saving Permission object :" + o.ID.ToString() + ": to database (Retry# " + cnt.ToString() + ") Reason: " + e.Message;
					LocksmithLog.ServiceLogger.Warn(stringToLog);
					Permission dbVersionObj = (Permission) DataObjects.BaseDataObjects.Get(o.ID, typeof(DataObjects.Permission));
					// If the stored copy is Deleted or Invalid, the save is skipped without an
					// error.
					if(dbVersionObj.State != Common.State.Deleted && dbVersionObj.State != Common.State.Invalid)
					{
						// The loaded DBVersion is kept so the retry writes against the current
						// stored version.
						dbVersionObj.CopyFrom(o, false);
						Save(dbVersionObj, cnt += 1);
					}
				}
				else
				{
					String stringToLog = "Error saving Permission object :" + o.ID.ToString() + ": to database - Exception Database Stale Data.  Reason: " + e.Message;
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

		public virtual Common.PermissionType PermissionType
		{
			get
			{
				return permissionType;
			}
			set
			{
				permissionType = value;
			}
		}

		public virtual bool AllowVisibility
		{
			get
			{
				return allowVisibility;
			}
			set
			{
				allowVisibility = value;
			}
		}

		public virtual bool AllowChange
		{
			get
			{
                return allowChange;
			}
			set
			{
                allowChange = value;
			}
		}
		#endregion
	}
}
