/*
 * Stores one named preference value with its ID, DB version, State and a User reference. It saves
 * through a stale-data retry that reloads the row and reapplies this object's state and preference
 * fields. Equality and hashing depend only on the Guid ID.
 */
using System;
using System.Diagnostics;
using Common;
using LocksmithCore;
using static Common.LocksmithLog;
using BusinessObjects;

namespace DataObjects
{
	/// <summary>
	/// UserPreference is a DataObject for users' preferences
	/// </summary>
	public class UserPreference : BaseDataObjects 
	{
        #region Constructors
        public UserPreference()
		{
        }
		#endregion

        #region Data Members
        private System.Guid id = System.Guid.Empty;
		private long dbVersion;
		private State state = State.None;
		/// <summary>
		/// Starts as a new User, so User is non-null on a fresh preference. CopyFrom does not copy
		/// it.
		/// </summary>
		private User userRef = new User();
        #endregion

		#region Public Methods

        /// <summary>
        /// Copies ID, State, name and value, and DBVersion only on request. The User reference
        /// stays as it was, so a retried save keeps the reloaded row's user.
        /// </summary>
        public virtual void CopyFrom(UserPreference o, bool copyVersionFlag)
        {
            this.id = o.ID;

            if (copyVersionFlag)
            {
                this.dbVersion = o.DBVersion;
            }

            this.state = o.State;
            this.PreferenceName = o.PreferenceName;
            this.PreferenceValue = o.PreferenceValue;
        }

        public override int GetHashCode()
		{
			return this.ID.GetHashCode();
		}

		public override bool Equals(object o)
		{
			if ( o == null || GetType() != o.GetType() )
				return false;

			if (! this.ID.Equals(((UserPreference)o).ID))
				return false;
			
			return true;
		}

		public override void Save()
		{
			Save( this, 0 );
		}

		/// <summary>
		/// Only stale-data exceptions are caught; every other exception, connection errors
		/// included, propagates. Calls with cnt 0, 1 and 2 give at most three calls to base.Save
		/// before the error branch rethrows.
		/// </summary>
		public virtual void Save( UserPreference o, int cnt )
		{
			string s = "";

			try
			{
				base.Save(o);

				if( cnt > 0 )
				{
					s = "*** Successful recovered from Database Stale Data error - saving UserPreferences: " +
						o.ID.ToString();
					ServiceLogger.Debug( s );
				}

			}
			catch( ExceptionDatabaseStaleData e )
			{
				o.DB = new DBSession();

				if( cnt < 2 )
				{
					s = "Warning - Database Stale Data error saving UserPreferences object :" + o.ID.ToString() + ": to database (Retry# " + 
						cnt.ToString() +") Reason: " + e.Message;

					ServiceLogger.Warn(s);
				
					// If the reloaded row is in Archive or Delete, the method returns without
					// saving and without an error.
					UserPreference u = (UserPreference)Get(o.ID, typeof(UserPreference));

					// if the DB still cares about the row - not in Archive/Delete state
					// copy state change and save.  Otherwise, discard the object i.e., do nothing
					//
					if ( u.State != State.Archive && u.State != State.Delete )
					{
						u.CopyFrom( o, false );
						Save( u, ++cnt );
					}
			
				}
				else
				{
					s = "Error saving Permission object :" + o.ID.ToString() +
						": to database - Exception Database Stale Data.  Reason: " + e.Message;
					ServiceLogger.Error( s );
					EventLog.WriteEntry( "IXVEVO JetAdvantage Security Manager", s, EventLogEntryType.Error );
					throw;
				}
			}
		}

		#endregion

		#region Public Properties
		public virtual System.Guid ID
		{
			get
			{
				return this.id;
			}
			set
			{
				this.id = value; 
			}	

		}

		public virtual long DBVersion
		{
			get
			{
				return this.dbVersion;
			}
			set
			{
				this.dbVersion = value; 
			}
		}

		public virtual State State
		{
			get
			{
				return this.state;
			}
			set
			{
				this.state = value; 
			}
		}

		public virtual User User
		{
			get
			{
				return this.userRef;
			}
			set
			{
				this.userRef = value; 
			}
		}

		/// <summary>
		/// Auto-properties with no setter logic; both start at the default of their types.
		/// </summary>
		public virtual PreferenceName PreferenceName
		{
			get; set;
		}

		public virtual PreferenceValue PreferenceValue
		{
			get; set;
		}
        #endregion
    }
}
