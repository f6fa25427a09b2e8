/*
 * Represents a server record with naming, address and connection-tracking data plus a tree of
 * child servers. It is filled either from another Server through CopyFrom or from a
 * BusinessObjects.ServerVO through CopyFromVO; both clear and rebuild the child list recursively
 * as new Server objects. String properties pass through TruncateString in their setters with fixed
 * length limits. Save writes through the base class and, on a stale-data error, reloads the stored
 * record, copies this object's fields onto it while keeping the reloaded version, and retries.
 * Equality and hashing depend only on ID.
 */
using Common;
using System;
using System.Collections.Generic;

namespace DataObjects
{
    public class Server : BaseDataObjects
    {
        public Server()
        {
        }

        /// <summary>
        /// Creates a New Server from current instance.
        /// </summary>
        public Server(Server o)
        {
            // Passes true so the new instance also takes o's DBVersion.
            this.CopyFrom(o, true);
        }

        /// <summary>
        /// Copy Data Members
        /// </summary>
        virtual public void CopyFrom(Server o, Boolean copyVersionFlag)
        {
            this.id = o.ID;
            if (copyVersionFlag)
                this.dbVersion = o.DBVersion;
            this.State = o.State;
            this.Name = o.Name;
            this.Hostname = o.Hostname;
            this.Address = o.Address;
            this.URL = o.URL;
            this.Role = o.Role;
            this.LastSuccessfulConnectionTime = o.LastSuccessfulConnectionTime;
            this.LastAttemptedConnectionTime = o.LastAttemptedConnectionTime;
            this.RetryCount = o.RetryCount;
            this.ServerConnectionStatus = o.ServerConnectionStatus;
            this.IPV4SubNetMask = o.IPV4SubNetMask;
            this.children.Clear();
            foreach (Server current in o.Children)
            {
                Server child = new Server();
                child.CopyFrom(current, true);
                this.children.Add(child);
            }
        }

        /// <summary>
        /// Creates a copy of 'o' with BusinessObjects types
        /// </summary>
        /// <param name="o"></param>
        public Server(BusinessObjects.ServerVO o)
        {
            this.CopyFromVO(o, true, true);
        }

        /// <summary>
        /// Copy Data Members from value object
        /// </summary>
        /// <param name="o">Value object to copy from.</param>
        virtual public void CopyFromVO(BusinessObjects.ServerVO o, Boolean copyRole, Boolean copyConnectionInfo)
        {
            // Role is written to the field directly rather than through the virtual Role setter.
            if (copyRole)
                this.role = o.Role;
            this.id = o.ID;
            this.dbVersion = o.DBVersion;
            this.State = o.State;
            this.Name = o.Name;
            this.Hostname = o.Hostname;
            this.Address = o.Address;
            this.URL = o.URL;
            this.IPV4SubNetMask = o.IPV4SubNetMask;
            if (copyConnectionInfo)
            {
                this.LastSuccessfulConnectionTime = o.LastSuccessfulConnectionTime;
                this.LastAttemptedConnectionTime = o.LastAttemptedConnectionTime;
                this.RetryCount = o.RetryCount;
                this.ServerConnectionStatus = o.ServerConnectionStatus;
            }
            this.children.Clear();
            foreach (BusinessObjects.ServerVO currentVO in o.ChildrenVO)
            {
                this.children.Add(new Server(currentVO));
            }
        }

        /// <summary>
        /// Calc Hash Key
        /// </summary>
        public override int GetHashCode()
        {
            // Hashing and equality use only ID, so two servers with the same ID but different
            // names or addresses are equal; Equals also requires the exact same runtime type.
            return ID.GetHashCode();
        }

        /// <summary>
        /// Test Equals
        /// </summary>
        /// <param name="o">Instance to check for equality against.</param>
        public override bool Equals(object o)
        {
            if (o == null)
                return false;
            if (this.GetType() != o.GetType())
                return false;
            if (!this.ID.Equals(((Server)o).ID))
                return false;
            return true;
        }

        public override void Save()
        {
            Save(this, 0);
        }

        /// <summary>
        /// Attempts run with cnt 0, 1 and 2: a stale-data error at cnt 0 or 1 reloads the stored
        /// Server and saves again with cnt plus one, so at most three attempts are made; at cnt 2
        /// the error is logged to the service log and the Windows event log and rethrown.
        /// </summary>
        virtual public void Save(Server o, int cnt)
        {
            try
            {
                base.Save(o);
                if (cnt > 0)
                {
                    String message = "*** Successful recovered from Database Stale Data error - saving Server: " + o.ID.ToString(); // this is Server id
                    LocksmithLog.ServiceLogger.Debug(message);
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
                // A new DBSession is assigned before the reload so the reload and retry run in a
                // fresh session.
                o.DB = new DBSession();

                if (cnt < 2)
                {
                    String msg = "Warning - Database Stale Data error saving Server object :" + o.ID.ToString() + ": to database (Retry# " + cnt.ToString() + ") Reason: " + e.Message;
                    LocksmithLog.ServiceLogger.Warn(msg);
                    Server so = (Server)Get(o.ID, typeof(Server));
                    // When the stored copy is Deleted or ForReplication nothing is saved and the
                    // stale-data exception is not rethrown.
                    if (so.State != Common.State.Deleted && so.State != Common.State.ForReplication)
                    {
                        // Passing false keeps the DBVersion just read, so the retry writes this
                        // object's data against the stored record's version instead of the stale
                        // one.
                        so.CopyFrom(o, false);
                        this.Save(so, cnt = cnt + 1);
                    }
                }
                else
                {
                    String msg = "Error saving Server object :" + o.ID + ": to database - Exception Database Stale Data.  Reason: " + e.Message;
                    LocksmithLog.ServiceLogger.Error(msg);
                    System.Diagnostics.EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", msg, System.Diagnostics.EventLogEntryType.Error);
                    throw;
                }
            }
        }

        /// <summary>
        /// Checks to see if this instance represents the Locksmith server (meaning me.)
        /// </summary>
        /// <returns></returns>
        public Boolean IsLocksmithServer()
        {
            Boolean result = false;

            // role defaults to LocksmithServer, so a Server built with the parameterless
            // constructor reports true until Role is changed.
            result = (this.role == Common.ServerRole.LocksmithServer);
            return result;
        }

		/// <summary>
		/// Marks the start of a new connection attempt: retry count back to 0, attempt time set to
		/// local DateTime.Now and status TryingConnection; LastSuccessfulConnectionTime is left
		/// unchanged.
		/// </summary>
		public void ResetStatusIndicatingTryingNewConnection()
		{
            this.retryCount = 0;
            this.LastAttemptedConnectionTime = System.DateTime.Now;
            this.serverConnectionStatus = Common.ServerConnectionStatus.TryingConnection;
		}

        public override string ToString()
        {
            return "Server: " + this.name;
        }

        virtual public Common.State State
        {
            get { return state; }
            set { state = value; }
        }

        virtual public Common.ServerConnectionStatus ServerConnectionStatus
        {
            get { return serverConnectionStatus; }
            set { serverConnectionStatus = value; }
        }

        virtual public Int32 RetryCount
        {
            get { return retryCount; }
            set { retryCount = value; }
        }

        virtual public DateTime LastAttemptedConnectionTime
        {
            get { return lastAttemptedConnectionTime; }
            set { lastAttemptedConnectionTime = value; }
        }
 
        /// <summary>
        /// Human Readable Name of Server
        /// </summary>
        virtual public string Name
        {
            get { return this.name; }
            // The stored name is limited to 80 characters through TruncateString.
            set { this.name = TruncateString(80, value, true, "Server - name"); }
        }

        /// <summary>
        /// Fully Qualified DNS Hostname of Host Server.
        /// </summary>
        virtual public string Hostname
        {
            get { return this.hostname; }
            set
            {
                // Hostname, Address and IPV4SubNetMask share a 256-character limit.
                this.hostname = TruncateString(256, value, true, "Server - Hostname");
            }
        }

        /// <summary>
        /// The passed in value will be modified as follows:
        /// If the length of the 'value' is greater than 256
        /// then substringed(o, 256)
        /// </summary>
        virtual public string Address
        {
            get { return this.address; }
            set { this.address = TruncateString(256, value, true, "Server - Address"); }
        }

        /// <summary>
        /// The passed in value will be modified as follows:
        /// If the length of the 'value' is greater than MAX_DB_STRING_URL
        /// then substringed(o, MAX_DB_STRING_URL)
        /// </summary>
        virtual public string URL
        {
            get { return this.url; }
            // URL alone uses the 512-character MAX_DB_STRING_URL limit.
            set { this.url = TruncateString(MAX_DB_STRING_URL, value, true, "Server - URL"); }
        }

        /// <summary>
        /// Server Role
        /// </summary>
        virtual public Common.ServerRole Role
        {
            get { return role; }
            set { role = value; }
        }

        virtual public IList<Server> Children
        {
            // The setter stores the given list reference itself, so the caller's list becomes this
            // server's child list.
            get { return children; }
            set { children = value; }
        }

        virtual public DateTime LastSuccessfulConnectionTime
        {
            get { return this.lastSuccessfulConnectionTime; }
            set { this.lastSuccessfulConnectionTime = value; }
	}

        virtual public string IPV4SubNetMask
        {
            get {return this.ipV4SubNetMask;}
            set {this.ipV4SubNetMask = TruncateString(256, value, true, "Server - IPV4SubNetMask");}
        }

        virtual public Guid ID
        {
            get { return id; }
            set { id = value; }
        }

        virtual public long DBVersion
        {
            get { return dbVersion; }
            set { dbVersion = value; }
        }

        const int MAX_DB_STRING_URL = 512;
        private System.Guid id;
        private long dbVersion;
		/// <summary>
		/// Starts at 0 and returns to 0 whenever ResetStatusIndicatingTryingNewConnection runs.
		/// </summary>
		private int retryCount = 0;
        Common.State state = Common.State.Active;
        Common.ServerConnectionStatus serverConnectionStatus = Common.ServerConnectionStatus.NotPreviouslyConnected;
        public static readonly log4net.ILog logger = log4net.LogManager.GetLogger("Locksmith");
        private string name = String.Empty;
        private string hostname = String.Empty;
        private string address = String.Empty;
        private string ipV4SubNetMask = String.Empty;
        private string url = String.Empty;
        /// <summary>
        /// This default is what makes IsLocksmithServer true for a freshly constructed Server.
        /// </summary>
        private Common.ServerRole role = Common.ServerRole.LocksmithServer;
        private IList<Server> children = new List<Server>();
        /// <summary>
        /// Both connection times start at DateTime.MaxValue, so a server never connected or tried
        /// holds that value rather than DateTime.MinValue.
        /// </summary>
        private DateTime lastSuccessfulConnectionTime = DateTime.MaxValue;
        private DateTime lastAttemptedConnectionTime = DateTime.MaxValue;
    }
}
