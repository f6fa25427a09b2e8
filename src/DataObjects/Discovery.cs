/*
 * Persisted description of a network discovery task: its group, task type, hop count and the
 * addresses to search, given as a start/end range or as a list. Save wraps the base save with a
 * stale-data retry: it reloads the stored row, copies this object's values onto it while keeping
 * the loaded version, and saves again, giving up after the third attempt. Equality is by ID.
 */
using System;
using Common;
using LocksmithCore;
using NHibernate;

namespace DataObjects
{
    public class Discovery : BaseDataObjects
    {
        private long dbVersion;
        private DiscoveryTaskType discoveryType;
        private Guid groupID = Guid.Empty;
        private Guid id = Guid.Empty;
        /// <summary>
        /// Four hops unless the constructor or a copy sets otherwise; the address strings default
        /// to empty rather than null.
        /// </summary>
        private int hops = 4;
        private string startIPRange = string.Empty;
        private string endIPRange = string.Empty;
        private string ipAddresses = string.Empty;
        private State state = State.Active;

        #region constuctors

        public Discovery()
        {
        }

        /// <summary>
        /// ID stays Guid.Empty and State stays Active.
        /// </summary>
        public Discovery(Guid groupID_in, DiscoveryTaskType type, int hops_in, string startIP_in, string endIP_in, string ipAddresses_in)
        {
            groupID = groupID_in;
            discoveryType = type;
            hops = hops_in;
            startIPRange = startIP_in;
            endIPRange = endIP_in;
            ipAddresses = ipAddresses_in;
        }

        /// <summary>
        /// With copyVersionFlag false this object's DBVersion is kept, which is how the retry in
        /// Save keeps the reloaded row's version.
        /// </summary>
        public virtual void CopyFrom(Discovery o, bool copyVersionFlag)
        {
            id = o.ID;
            if (copyVersionFlag)
            {
                dbVersion = o.DBVersion;
            }
            state = o.State;
            groupID = o.GroupID;
            discoveryType = o.DiscoveryType;
            hops = o.Hops;
            startIPRange = o.StartIPRange;
            endIPRange = o.EndIPRange;
            ipAddresses = o.IPAddresses;
        }

        public virtual void CopyFromVO(BusinessObjects.DiscoveryVO o, bool copyVersionFlag)
        {
            id = o.ID;
            if (copyVersionFlag)
            {
                dbVersion = o.DBVersion;
            }
            state = o.State;
            discoveryType = o.DiscoveryType;
            hops = o.Hops;
            startIPRange = o.StartIPRange;
            endIPRange = o.EndIPRange;
            groupID = o.GroupID;
            ipAddresses = o.IPAddresses;

        }


        public Discovery(BusinessObjects.DiscoveryVO o)
        {
            CopyFromVO(o, true);
        }


        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }
        public override bool Equals(object o)
        {
            if (o == null || GetType() != o.GetType())
            {
                return false;
            }
            if (!(ID.Equals(((Discovery)o).ID)))
            {
                return false;
            }
            return true;
        }

        #endregion Constructors




        #region Database

        public override void Save()
        {
            Save(this, 0);
        }

        /// <summary>
        /// cnt counts the retries already made; Save() starts it at 0.
        /// </summary>
        public virtual void Save(Discovery o, int cnt)
        {
            String strMsg;
            String strErrMsg;
            try
            {
                base.Save(o);
                if (cnt > 0) // worked after retry - log it
                {
                    strMsg = "*** Successful recovered from Database Stale Data error - saving Permission: " + o.ID.ToString();
                    LocksmithLog.ServiceLogger.Debug(strMsg);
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
            catch (ExceptionDatabaseStaleData eStaleData)
            {
                // The failed session is replaced before reloading, so Get and the next save run on
                // a fresh session.
                o.DB = new DBSession();
                // Retries while cnt is 0 or 1: a save with cnt 0 fails, the retry with 1 fails,
                // the retry with 2 fails and rethrows, three attempts in all.
                if (cnt < 2)
                {
                    strMsg = "Warning - Database Stale Data error saving Permission object :" + o.ID.ToString() + ": to database (Retry# " + cnt.ToString() + ") Reason: " + eStaleData.Message;
                    LocksmithLog.ServiceLogger.Warn(strMsg);
                    var loc = (Discovery)Get(o.ID, typeof(Discovery));
                    // If the stored row has since been Retired or Deleted, the changes are dropped
                    // without error or log.
                    if (loc.State != State.Retired
                        && loc.State != State.Deleted)
                    {
                        loc.CopyFrom(o, false);
                        // The pre-increment passes the new count to the recursive call.
                        Save(loc, ++cnt);
                    }
                }
                else
                {
                    strErrMsg = "Error saving Permission object :" + o.ID.ToString() + ": to database - Exception Database Stale Data.  Reason: " + eStaleData.Message;
                    LocksmithLog.ServiceLogger.Error(strErrMsg);
                    System.Diagnostics.EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", strErrMsg, System.Diagnostics.EventLogEntryType.Error);
                    // Rethrows the stale-data exception after logging it to the service log and
                    // the event log.
                    throw;
                }
            }
        }

        #endregion

        #region Properties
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

        public virtual Guid GroupID
        {
            get { return groupID; }
            set { groupID = value; }
        }

        public virtual DiscoveryTaskType DiscoveryType
        {
            get { return discoveryType; }
            set { discoveryType = value; }
        }

        public virtual int Hops
        {
            get { return hops; }
            set { hops = value; }
        }

        public virtual string StartIPRange
        {
            get { return startIPRange; }
            set { startIPRange = value; }
        }

        public virtual string EndIPRange
        {
            get { return endIPRange; }
            set { endIPRange = value; }
        }
        public string IPAddresses
        {
            get { return ipAddresses; }
            set { ipAddresses = value; }
        }

        #endregion Properties


    }

}
