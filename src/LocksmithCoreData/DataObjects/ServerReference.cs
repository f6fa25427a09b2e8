using System;
using Common;
using LocksmithCore;

namespace DataObjects
{
	/// <summary>
	/// A reference to a server by its database ID, name and address
	/// </summary>
	public class ServerReference : BaseDataObjects
	{
		#region Schema Fields
		private System.Guid id = System.Guid.Empty;
		private Int64 dbVersion = 0;    // used for transaction processing amd stale data checks

		/// <summary>
		/// DBRef to the host server this collection represents.  Allows
		/// Locksmith to track number of "enterprise-discovered" printers.  May be IDEMPOTENT
		/// with serverName (depending on config).
		/// </summary>
		private Guid serverDBRef = System.Guid.Empty;

		/// <summary>
		/// Name of the host this collection represents.  Allows
		/// Locksmith to track number of "enterprise-discovered" printers.  May be IDEMPOTENT
		/// with serverRef (depending on config).
		/// </summary>
		private string serverName = string.Empty;

		/// <summary>
		/// IP address of the host this collection represents.  Allows
		/// Locksmith to track number of "enterprise-discovered" printers.  May be IDEMPOTENT
		/// with serverName (depending on config).
		/// </summary>
		private string serverAddress = string.Empty;
		#endregion // schema definition columns

		#region Constructors
		/// <summary>
		/// Default Constructor
		/// </summary>
		public ServerReference() { }

		/// <summary>
		/// Copy Constructor from an DataObjects object
		/// </summary>
		public ServerReference(ServerReference o) // reutrns shallow copy
		{ CopyFrom(o, true); }

		/// <summary>
		/// Override method to copy the local fields from another object.  This sort initialization is handy when trying
		/// to updating the object along side a "dirty" database (managed externally) and we don't want to get
		/// into optimistic lock-failure situations that could leave a workflow in a horrible state.
		/// </summary>
		public virtual void CopyFrom(ServerReference o, bool copyVersionFlag)
		{
			id = o.ID;
			if (copyVersionFlag)
				dbVersion = o.DBVersion;

			ServerDBRef = o.ServerDBRef;
			ServerName = o.ServerName;
			ServerAddress = o.ServerAddress;
		}

		/// <summary>
		/// Copy Constructor from a BusinessObjects object
		/// </summary>
		public ServerReference(BusinessObjects.ServerReferenceVO o)
		{
			id = o.ID;
			// The VO's DBVersion is always taken here.
			dbVersion = o.DBVersion;
			ServerDBRef = o.ServerDBRef;
			ServerName = o.ServerName;
			ServerAddress = o.ServerAddress;
		}

		/// <summary>
		/// ID stays Guid.Empty and DBVersion stays 0, so the result is a new, unsaved reference to
		/// serverIn.
		/// </summary>
		public ServerReference(Server serverIn)
		{
			this.ServerName = serverIn.Name;
			this.ServerDBRef = serverIn.ID;
			this.ServerAddress = serverIn.Address;
		}

		/// <summary>
		/// Name and address stay empty, so IsEmpty returns false only when serverID is not
		/// Guid.Empty.
		/// </summary>
		public ServerReference(System.Guid serverID)
		{
			this.ServerDBRef = serverID;
		}
		#endregion //constructors

		#region Overides
		/// <summary>
		/// HashCode override
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Identity is the ID alone, so two unsaved references holding Guid.Empty compare equal
			// and hash alike.
			return (ID.GetHashCode());
		}

		/// <summary>
		/// Equals
		/// </summary>
		/// <param name="o">Object</param>
		/// <returns>bool</returns>
		public override bool Equals(object o)
		{
			if (o == null || this.GetType() != o.GetType())
				return false;
			if (!this.ID.Equals(((ServerReference)o).ID))
				return false;
			return true;
		}
		#endregion // overides

		#region Methods
		/// <summary>
		/// Override for base save method.  This casts the object to this type and
		/// calls session save.  This override assumes that the object might be
		/// a subcluss with "extra" info (which they are, indeed).
		/// </summary>
		public override void Save()
		{ Save(this, 0); }

		/// <summary>
		/// Occasionally in saving this object, there is simply no where to get the enclosing transaction
		/// We want to handle the error in one place - so if we are here do our best to try
		/// to save to the database.  Do retry save if database throws "stale data" error because
		/// of optimistic lock.
		/// </summary>
		/// <param name="o">object</param>
		/// <param name="cnt">count</param>
		public virtual void Save(ServerReference o, Int32 cnt)
		{
			string logMessage;
			try {
				base.Save(o);
				if (cnt > 0) {
					logMessage = "*** Successful recovered from Database Stale Data error - saving ServerReference: " + o.ID.ToString();
					LocksmithLog.ServiceLogger.Debug(logMessage);
				}
			}
            catch (ExceptionDatabaseConnection) {
                // if we cannot recover from these exceptions then leave immediatly
                throw;
            }
            catch (ExceptionDatabaseFull) {
                // if we cannot recover from these exceptions then leave immediately
                throw;
            }
            catch (ExceptionDatabaseStaleData e)
            {
                o.DB = new DBSession();       // force update of database tracking info

                // Retries happen at cnt 0 and 1, and the third failure is rethrown, so at most
                // three attempts are made. The reloaded row is merged and saved whatever its
                // state.
                if (cnt < 2)
                {		// max out at 3 retry
                    logMessage = "Warning - Database Stale Data error saving ServerReference object :" + o.ID.ToString() + ": to database" +
                        " (Retry# " + cnt.ToString() + ") Reason: " + e.Message;
                    LocksmithLog.ServiceLogger.Warn(logMessage);

                    // attempt to get the latest data, copy our gross to the latest and save it.  Simple merge of data
					ServerReference tmp = (ServerReference)BaseDataObjects.Get(o.ID, typeof(DataObjects.ServerReference));
                    // False keeps the reloaded DBVersion so the retry passes the optimistic-lock
                    // check. Only the three server fields come from o.
                    tmp.CopyFrom(o, false);
                    Save(tmp, cnt += 1);       // back in default DB transaction scope
                }
				else {
					logMessage = "Error saving ServerReference object :" + o.ID.ToString() + ": to database" +
						" - Exception Database Stale Data.  Reason: " + e.Message;
					LocksmithLog.ServiceLogger.Error(logMessage);

					// LOGBack is too fast - if the service is immediatly stopped because of this failure there will be no chance to properly write error log
					System.Diagnostics.EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", logMessage, System.Diagnostics.EventLogEntryType.Error);
					throw;
				}
			}
		} // end save method

		/// <summary>
		/// ID Property accessor for the ServerReference object
		/// </summary>
		public virtual System.Guid ID {
			get { return id; }
			set { this.id = value; }
		}

		/// <summary>
		/// Property accessor for the database version for optimistic locking, Hibernate.
		/// Its value is the number of times the Server-Link object has been updated.  This
		/// is used to provide optimistic locking - so while an edit transaction may likely take seconds to complete, we
		/// ditribute the "locks" to avoid a "resource hold" during that long period of time (which is extremely bad for a
		/// production caliber architecture)
		/// @hibernate.property null="true"
		/// </summary>
		public virtual long DBVersion {
			get { return dbVersion; }
			set { this.dbVersion = value; }
		}

		/// <summary>
		/// Name string accessor for the ServerRef object.
		/// </summary>
		public string ServerName {
			get { return serverName; }
			// Cut to 80 characters without trimming.
			set { this.serverName = TruncateString(80, value, true, "ServerRef - name"); }  // must be in sync with .hbm.xml 
		}

		/// <summary>
		/// getter for the ServerAddress.  Maybe empty always if we're in an "IDEMOPTENT MODE".  Just
		/// because the database can hold the info doesn't mean it will be used.
		/// </summary>
		public string ServerAddress {
			get { return serverAddress; }
			// Cut to 256 characters without trimming.
			set { this.serverAddress = TruncateString(256, value, true, "ServerRef - address"); }
		}

		/// <summary>
		/// Foreign-Key accessor for the Host Server (Server object)
		/// </summary>
		public Guid ServerDBRef {
				get { return serverDBRef; }
				set { this.serverDBRef = value; }
			}

		/// <summary>
		/// A method to determine if this ServerReference is "empty"
		/// </summary>
		/// <returns></returns>
		public virtual bool IsEmpty()
		{
			// ID and DBVersion are ignored, so a saved reference with all three fields blank still
			// counts as empty.
			if (serverDBRef.Equals(Guid.Empty) && serverName.Equals(string.Empty) && serverAddress.Equals(string.Empty))
				return true;
			return false;
		}

		#endregion // AccessorMethods
	} // end class ServerReference
}
