using System;
using System.Text;
using Common;
using BusinessObjects;
using NHibernate;
using NHibernate.Collection;
using LocksmithCore;

#region Comments

#endregion //END Comment NOTE

namespace DataObjects
{
    /// <summary>
    /// Persisted network endpoint. Equals and GetHashCode use only the ID. The Equals*Address
    /// methods compare address fields instead, and each uses its own case rule.
    /// </summary>
    public class Connection : BaseDataObjects
    {
        private Guid id = Guid.Empty;
        // This is used to verify that data being updated is not stale
        private Int64 dbVersion;
      
        private State state = State.Create;
        private string macAddress = string.Empty;
        private string ipAddress = string.Empty;
        private string hostName = string.Empty;
        private int port = 0;
        private DateTime lastAssessed = DateTime.MaxValue;
        private String lastAssessedPolicyName = String.Empty;
        private int numberRecommendations = 0;
        private MaxAssessmentStatus maxAssessmentStatus = MaxAssessmentStatus.Undetermined;


        public Connection()
        {
            
        }

        /// <summary>
        /// Assigns fields directly, so these constructors skip the length checks the setters apply.
        /// </summary>
        public Connection(string mac, string ip, string host)
        {
            macAddress = mac;
            ipAddress = ip;
            hostName = host;
        }

        public Connection(string mac, string ip)
        {
            macAddress = mac;
            ipAddress = ip;
        }

        public Connection(Connection o)
        {
            // Copies everything, including the version and the host name.
            CopyFrom(o, true, true);
        }

        /// <summary>
        /// copyVersionFlag false keeps this object's DBVersion, and copyHostName false keeps its
        /// host name. Fields are copied through the setters, so a MAC over 20 or an IP over 256
        /// characters throws, while a host name over 256 characters is cut.
        /// </summary>
        public virtual void CopyFrom(Connection o, bool copyVersionFlag, bool copyHostName)
        {
            ID = o.ID;
            if (copyVersionFlag)
            {
                DBVersion = o.DBVersion;
            }
            State = o.State;
            MacAddress = o.MacAddress;
            IPAddress = o.IPAddress;
            if (copyHostName)
            {
                HostName = o.HostName;
            }

            Port = o.Port;
            LastAssessed = o.LastAssessed;
            LastAssessedPolicyName = o.LastAssessedPolicyName;
            NumberRecommendations = o.NumberRecommendations;
            MaxAssessmentStatus = o.MaxAssessmentStatus;
        }

        /// <summary>Copy constructor from a value object - Make sure these values are current
        /// </summary>
        public virtual void CopyFromVO(BusinessObjects.ConnectionVO o, bool copyVersionFlag)
        {
            // The ID and version go straight to the fields. The rest go through the setters with
            // their length rules, so this can throw partway through, after the ID is already set.
            id = o.ID;
            if (copyVersionFlag)
            {
                dbVersion = o.DBVersion;
            }
            State = o.State;
            MacAddress = o.MacAddress;
            IPAddress = o.IPAddress;
            HostName = o.HostName;
            Port = o.Port;
            LastAssessed = o.LastAssessed;
            LastAssessedPolicyName = o.LastAssessedPolicyName;
            NumberRecommendations = o.NumberRecommendations;
            MaxAssessmentStatus = o.MaxAssessmentStatus;
        }

        public Connection(BusinessObjects.ConnectionVO o)
        {
            CopyFromVO(o, true);
        }

        public override int GetHashCode()
        {
            // The hash follows the ID, so changing the ID of a connection already in a hash-based
            // collection loses it there.
            return ID.GetHashCode();
        }

        public override bool Equals(object o)
        {
            if (o == null || GetType() != o.GetType())
            {
                return false;
            }

            if (!ID.Equals (((Connection)o).ID))
            {
                return false;
            }
            
            return true;
        }

        /// <summary>Compares IpAddress, MacAddress and Port
        /// </summary>
        public bool EqualsAddresses(object o)
        {
            if (o == null || GetType() != o.GetType())
            {
                return false;
            }

            // Ordinal and case-sensitive, unlike EqualsIpAndMacAddresses, so "001122aabbcc" and
            // "001122AABBCC" differ here. The port must match as well.
            if (!IPAddress.Equals(((Connection)o).IPAddress))
            {
                return false;
            }

            if (!MacAddress.Equals(((Connection)o).MacAddress))
            {
                return false;
            }

            if (!Port.Equals(((Connection)o).Port))
            {
                return false;
            }

            return true;
        }

        /// <summary>Compares IpAddress, MacAddress and Port
        /// </summary>
        public bool EqualsAddresses(ConnectionReference o)
        {
            // Null gives false. There is no type check, and the same case-sensitive rules apply to
            // the reference's fields.
            if (o == null)
            {
                return false;
            }

            if (!IPAddress.Equals(o.ConnectionRefIPAddress))
            {
                return false;
            }

            if (!MacAddress.Equals(o.ConnectionRefMacAddress))
            {
                return false;
            }

            if (!Port.Equals(o.ConnectionRefPort))
            {
                return false;
            }

            return true;
        }

        public bool EqualsIpAndMacAddresses(object o)
        {
            if (o == null || GetType() != o.GetType())
            {
                return false;
            }

            // Ignores case and ignores the port.
            if (!IPAddress.Equals(((Connection)o).IPAddress, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (!MacAddress.Equals(((Connection)o).MacAddress, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }

        /// <summary>Compares IpAddress when the macaddress is empty
        /// </summary>
        public bool EqualsIPAddressWithEmptyMac(object o)
        {
            if (o == null || GetType() != o.GetType())
            {
                return false;
            }

            // The IP comparison ignores case. Only this object's MAC must be empty; the other
            // object's MAC is not checked.
            if (!IPAddress.Equals(((Connection)o).IPAddress, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (!MacAddress.Equals(String.Empty))
            {
                return false;
            }

            return true;
        }

        /// <summary>Compares MacAddress
        /// </summary>
        public bool EqualsMacAddress(object o)
        {
            if (o == null || GetType() != o.GetType())
            {
                return false;
            }

            if (!MacAddress.Equals(((Connection)o).MacAddress, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }

        /// <summary>Compares HostName
        /// </summary>
        public bool EqualsHostName(object o)
        {
            if (o == null || GetType() != o.GetType())
            {
                return false;
            }

            if (!HostName.Equals(((Connection)o).HostName, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }

        /// <summary>Returns true if the MacAddress and IP address are empty the connection is invalid.
        /// </summary>
        public virtual bool IsEmpty()
        {
            // Either field being non-empty is enough, even if it is not a valid address.
            if (macAddress.Equals(string.Empty) && ipAddress.Equals(string.Empty))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>Returns true if the connection is in the Create state otherwise false
        /// </summary>
        public virtual bool IsActive()
        {
            // Only Create counts as active. Every other state returns false.
            if (state == State.Create)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public virtual bool IsValid()
        {
            // Needs both an IP that IPAddress.Parse accepts and a MAC of exactly 12 hex digits.
            if (IsIpAddressValid(IPAddress) && IsMacAddressValid(MacAddress))
            {
                return true;
            }
            else
            {
                return false;
            }

        }
        /// <summary> Used to create a string from the combinataion of ip Address and MAC Address.
        /// </summary>
        public virtual string ConnectionInfoString()
        {
            if (!IsEmpty())
            {
                StringBuilder buf = new StringBuilder();
                if (IsIpAddressValid(IPAddress))
                {
                    buf.Append(" Ip: ").Append(IPAddress.ToString()).Append(" ");
                }
                if (IsMacAddressValid(MacAddress))
                {
                    buf.Append(" Mac: ").Append(MacAddress.ToString()).Append(" ");
                }
                return buf.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        public override void Save()
        {
            // The retry count starts at 0.
            Save(this, 0);
        }

        /// <summary> Used to Save the Object.
        /// This will handle any instances of the database having Stale Data during a save.
        /// Typically this happens due to another client deleting the entry between reads/writes.
        /// </summary>
        public virtual void Save(Connection o, int cnt)
        {
            try
            {
                // Saves through this instance's session. On a stale-data error, base.Save has
                // already closed it and set it to null.
                base.Save(o);
                
                if (cnt > 0)
                {
                    string err = "*** Successful recovered from Database Stale Data error - saving Connection: " + o.ID.ToString();
                    LocksmithLog.ServiceLogger.Debug(err);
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
                // The active db session is stale so reset and attempt to recover
                o.DB = new DBSession();

                // Calls with cnt 0 and 1 retry, so there are at most three attempts. A stale
                // failure on the third is logged and rethrown.
                if (cnt < 2)
                {
                    string err1 = "Warning - Database Stale Data error saving Connection object :" + o.ID.ToString() + ": to database (Retry# " + cnt + ") Reason: " + e.Message;
                    LocksmithLog.ServiceLogger.Warn(err1);
                    Connection ce;

                    // If the row is gone, ExceptionNotFound escapes this catch block and reaches
                    // the caller.
                    ce = (Connection)Connection.Get(o.ID, typeof(Connection));

                    //we need to check the object state if this has been deleted then skip the save
                    if (ce.State != State.Delete && ce.State != State.Deleted)
                    {
                        //this will overwite all data in the database so only call when it stales!!
                        ce.CopyFrom(o, false, true);
                        // The fresh copy keeps its current DBVersion and takes every other field,
                        // host name included, from o. When the stored copy is marked deleted,
                        // nothing is saved or logged.
                        Save(ce, ++cnt);
                    }

                }
                else
                {
                    //We've tried to save a bunch of times so give up - this is a catch all to prevent saving in loop.
                    string err = "Error saving Connection object :" + o.ID.ToString() + ": to database - Exception Database Stale Data.  Reason: " + e.Message;
                    LocksmithLog.ServiceLogger.Error(err);

                    // Log to the Event log to insure that we have at least one record of this event!
                    System.Diagnostics.EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", err, System.Diagnostics.EventLogEntryType.Error);
                    // The original stale-data exception reaches the caller only after both log
                    // entries.
                    throw;
                }

            }
        }

        ///<summary>Gets or sets the ID through NHibernate</summary>
        public virtual Guid ID
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>Gets or sets the DBVersion
        /// </summary>
        public virtual Int64 DBVersion
        {
            get { return dbVersion; }
            set { dbVersion = value; }
        }

        /// <summary>Gets or sets the State
        /// </summary>
        public virtual State State
        {
            get { return state; }
            set { state = value; }
        }

        /// <summary>Gets or sets the MacAddress
        /// </summary>
        public virtual string MacAddress
        {
            get { return macAddress; }
            // Throws ExceptionDatabase above 20 characters and throws on null. This only caps
            // storage; IsMacAddressValid applies the stricter 12-hex-digit rule.
            set { macAddress = TruncateString(20, value, true, "Connection - MacAddress");}
        }
        /// <summary>Gets or sets the IPAddress
        /// </summary>
        public virtual string IPAddress
        {
            get { return ipAddress; }
            // Throws ExceptionDatabase above 256 characters and throws on null.
            set { ipAddress = TruncateString(256, value, true, "Connection - IPAddress");}
        }

        /// <summary>Gets or sets the HostName
        /// </summary>
        public virtual string HostName
        {
            get { return hostName; }
            // A host name over 256 characters is cut to 256 and logged rather than rejected.
            set { hostName = TruncateString(256, value, false, "Connection - hostname");}
        }

        /// <summary>Gets or sets the Port
        /// </summary>
        public virtual int Port
        {
            get { return port; }
            set { port = value; }
        }

        /// <summary>Gets or sets the LastAssessment Time
        /// </summary>
        public virtual DateTime LastAssessed
        {
            get { return lastAssessed; }
            set { lastAssessed = value; }
        }

        /// <summary>Gets or sets the LastAssessedPolicyName
        /// </summary>
        public virtual String LastAssessedPolicyName
        {
            get { return lastAssessedPolicyName; }
            set { lastAssessedPolicyName = value; }
        }

        /// <summary>Gets or sets the NumberRecommendations
        /// </summary>
        public virtual int NumberRecommendations
        {
            get { return numberRecommendations; }
            set { numberRecommendations = value; }
        }

        /// <summary>We set the Max Assessment Status from the policy
        /// </summary>
        public virtual MaxAssessmentStatus MaxAssessmentStatus
        {
            get { return maxAssessmentStatus; }
            set { maxAssessmentStatus = value; }
        }

    }


}
