using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Collections;
using LocksmithCore;
using Common;

namespace DataObjects
{
	/// <summary>
	/// A collection of groups.
	/// </summary>
	public class LSGroups : BaseDataObjects
	{
		private Guid id;
		private long dbVersion;
		private IDictionary<Guid, LSGroup> groups = new Dictionary<Guid, LSGroup>();
		private Common.State state = Common.State.Valid;						        // VALID/INCOMPLETE/DELETED/ISNEW/ISDIRTY.

		/// <summary>
		/// Initializes a new instance of the <see cref="LSGroups"/> class.
		/// </summary>
		public LSGroups() : base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LSGroups"/> class.
		/// </summary>
		/// <param name="o">The o.</param>
		public LSGroups(LSGroups o) : this()
		{
			CopyFrom(o, true);
		}

		#region IStateData Members

		/// <summary>
		/// Sets various members to be a copy of equivalent fields in the given object.
		/// </summary>
		/// <param name="o">The object from which to copy.</param>
		/// <param name="copyVersionFlag">If true, copy.Version to this.Version.</param>
		public virtual void CopyFrom(LSGroups o, bool copyVersionFlag)
		{
			// ID is always copied. Only DBVersion is governed by the flag.
			this.id = o.ID;
			if(copyVersionFlag)
				this.dbVersion = o.DBVersion;
			this.state = o.State;

			// Cleared before copying, so o must not be this instance.
			this.groups.Clear ();
			
			LSGroup group;
			foreach (KeyValuePair<Guid, LSGroup> pair in o.Groups)
			{
				group = new LSGroup();
				// Each group is deep-copied with its version, whatever copyVersionFlag says.
				group.CopyFrom(pair.Value, true);
				this.groups.Add (pair.Key, group);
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

			if (!ID.Equals(((LSGroups) o).ID)) return false;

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
		public virtual void Save(DataObjects.LSGroups o, int cnt)
		{
			try 
			{
				// Connection and database-full errors pass straight out. Only stale data is
				// retried, at most twice, and a third failure logs and rethrows.
				base.Save(o);
				if(cnt > 0)
				{
					string message = "*** Successful recovered from Database Stale Data error - saving LSGroups: " + o.ID.ToString();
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
					String stringToLog = "Warning - Database Stale Data error saving Groups object :" + o.ID.ToString() + ": to database (Retry# " + cnt.ToString() + ") Reason: " + e.Message;
					LocksmithLog.ServiceLogger.Warn(stringToLog);
					LSGroups dbVersionObj = (LSGroups) DataObjects.BaseDataObjects.Get(o.ID, typeof(DataObjects.LSGroups));
					// If the stored copy is Deleted or Invalid, the save is skipped without an
					// error, so the caller cannot tell.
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
					String stringToLog = "Error saving Groups object :" + o.ID.ToString() + 
						": to database - Exception Database Stale Data.  Reason: " + e.Message;
					LocksmithLog.ServiceLogger.Error(stringToLog);
					System.Diagnostics.EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", 
						stringToLog, System.Diagnostics.EventLogEntryType.Error);
						throw;
				}
			}
		}

		#endregion

        /// <summary>
        /// Sets to not found.
        /// </summary>
		public virtual void SetToNotFound()
		{
            // Only the top-level groups are reset, not their children.
            foreach (KeyValuePair<Guid, LSGroup> pair in this.groups)
            {
                pair.Value.IsFound = false;
            }
		}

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
				state= value;
			}
		}

		public virtual IDictionary<Guid, LSGroup> Groups
		{
			get
			{
				return groups;
			}
			set
			{
				groups = value;
			}
		}
		#endregion
		}
}
