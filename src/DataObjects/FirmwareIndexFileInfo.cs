/*
 * A stored record for a firmware index file: its name, where it was updated from, its location
 * type, the last-modified text and a timestamp. Save hands the object to the base class and, on a
 * stale-data error, reloads the stored row, moves that row's version onto o and then copies o onto
 * the reloaded object before saving again. After two such retries it logs the failure and
 * rethrows. CopyFrom copies every field except the timestamp, which it resets to the current time,
 * so copies and retried saves carry a new timestamp rather than the source's.
 */
using System;
using LocksmithCore;
using Common;


namespace DataObjects
{
    public class FirmwareIndexFileInfo : BaseDataObjects
    {

        /******************************* ID Property **********************************************/
        private Guid id = Guid.Empty;
        public virtual Guid ID
        {
            get { return id; }
            set { id = value; }
        }
        /******************************* DBVersion Property ****************************************/
        private long dbVersion;
        public virtual long DBVersion 
        {
            get { return dbVersion; }
            set { dbVersion = value; }
        }

        /******************************* Name ******************************************************/
        private string name = string.Empty;
        public virtual string Name
        {
            get { return name; }
            set { name = value; }
        }
        /******************************* UpdatedFrom ***********************************************/
        private FirmwareIndexFileUpdatedFrom updatedFrom;
        public virtual FirmwareIndexFileUpdatedFrom UpdatedFrom
        {
            get { return updatedFrom; }
            set { updatedFrom = value; }
        }
        /******************************* FirmwareIdxLocationType ************************************/
        private FirmwareIndexLocationType firmwareIndexLocationType;
        public virtual FirmwareIndexLocationType FirmwareIdxLocationType
        {
            get { return firmwareIndexLocationType; }
            set { firmwareIndexLocationType = value; }
        }
 
        /******************************* LastModified ***********************************************/
        private string lastModified = string.Empty;
        public virtual string LastModified
        {
            get { return lastModified; }
            set { lastModified = value; }
        }

        /******************************* TimeStamp  *************************************************/
        private DateTime timeStamp = DateTime.Now;
        public virtual DateTime TimeStamp
        {
            get { return timeStamp; }
            set { timeStamp = value; }
        }


        /*************************************************************************************************/
        public FirmwareIndexFileInfo()
            : base()
        {
            timeStamp = DateTime.Now;
        }

        /// <summary>
        /// The copy takes every value of o except TimeStamp, which becomes the current time.
        /// </summary>
        public FirmwareIndexFileInfo(FirmwareIndexFileInfo o)
            : base()
        {
            CopyFrom(o);
        }
        /*********************************  methods ****************************************/
        /// <summary>
        ///  Save FirmwareIndexFileInfo.
        /// </summary>
        public override void Save()
        {
            // Starts the retry counter at 0, which marks this as the first attempt.
            Save( this, 0 );
        }

        /// <summary>
        ///  Save FirmwareIndexFileInfo.
        /// </summary>
        /// <param name="o"> Object to save. </param>
        /// <param name="cnt"> Loop counter. </param>
		public virtual void Save( FirmwareIndexFileInfo o, int cnt )
		{
            try
            {
                base.Save(o);
                if (cnt > 0) LocksmithLog.ServiceLogger.Debug("*** Successful recovered from Database Stale Data error - saving FirmwareIndexFileInfo: " + o.ID.ToString());
            }
            catch (ExceptionDatabaseConnection)
            {
                // Connection and database-full errors are rethrown immediately without any retry.
                throw;
            }
            catch (ExceptionDatabaseFull)
            {
                throw;
            }
            catch (ExceptionDatabaseStaleData e2)
            {
                // Attaches a new DBSession to o before either branch.
                o.DB = new DBSession();
                // Retries only when cnt is 0 or 1, so at most three save attempts are made before
                // the error is rethrown.
                if (cnt < 2)
                {
                    String msg = "Warning - Database Stale Data error saving FirmwareIndexFileInfo object :" + o.ID.ToString() + ": to database (Retry# " + cnt.ToString() + ") Reason: " + e2.Message;
                    LocksmithLog.ServiceLogger.Warn(msg);
                    FirmwareIndexFileInfo dbObject = (FirmwareIndexFileInfo)Get(o.ID, typeof(FirmwareIndexFileInfo));
                    // CopyFrom copies DBVersion as well, so o first takes the stored version;
                    // otherwise the copy would put o's outdated version back onto dbObject.
                    o.DBVersion = dbObject.DBVersion;
                    dbObject.CopyFrom(o);                   
                    // Saves the reloaded object with the counter raised by one; unlike
                    // DeviceAssessmentLog, no check is made on its state.
                    this.Save(dbObject, ++cnt);
                }
                else
                {
                    String msg = "Error saving FirmwareIndexFileInfo object :" + o.ID.ToString() + ": to database - Exception Database Stale Data.  Reason: " + e2.Message;
                    LocksmithLog.ServiceLogger.Error(msg);
                    // The final failure also goes to the Windows event log under the default
                    // source before the original exception is rethrown.
                    System.Diagnostics.EventLog.WriteEntry(Common.LocksmithConstants.DEFAULT_MESSAGE_LOG_SOURCE, msg, System.Diagnostics.EventLogEntryType.Error);
                    throw;
                }
            }

        }

        /// <summary>
        /// Shared by the copy constructor and the stale-data retry; it writes the backing fields
        /// directly, version included.
        /// </summary>
        private void CopyFrom(FirmwareIndexFileInfo o)
        {
            id = o.ID;
            dbVersion = o.DBVersion;
            name = o.Name;
            updatedFrom = o.UpdatedFrom;
            firmwareIndexLocationType = o.FirmwareIdxLocationType;
            lastModified = o.LastModified;
            // The timestamp is deliberately not copied: each copy records the time it was made.
            timeStamp = DateTime.Now;
        }
 
    } // FirmwareIndexFileInfo
} // DataObjects
