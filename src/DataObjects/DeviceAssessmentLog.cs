/*
 * Holds one assessment record that ties a device, a policy and a server reference to an assessment
 * time, the highest recommendation state and severity found, a lifecycle State and a combined
 * assessment/policy identifier. Hashing and equality depend only on ID, so two records with the
 * same ID count as equal whatever their other fields hold. Saving goes through Save(o, cnt), which
 * hands the object to the base class. On a stale-data error it reloads the stored row by ID,
 * copies this object's values onto it without the version, and saves again. After two such retries
 * it logs the failure and rethrows. CopyFrom is the shared step for both the copy constructor and
 * that retry path.
 */
using System;
using Common;
using LocksmithCore;

namespace DataObjects
{
    /// <summary>
    /// Summary description for DeviceAssessmentLog.
    /// </summary>
    public class DeviceAssessmentLog : BaseDataObjects
    {

        /// <summary>
        /// The DB version
        /// </summary>
        private long dbVersion;

        /// <summary>   Type of the highest assessed policy severity. </summary>
        private Common.SeverityType highestAssessedPLSeverityLevel;

        /// <summary>   Identifier for the assessment and policy unique. </summary>
        private Guid assessmentAndPolicyUniqueID;

        /// <summary>
        /// Leaves every field at its initializer: empty references, Date at DateTime.MaxValue,
        /// State NEW and recommendation state UNASSIGNED.
        /// </summary>
        public DeviceAssessmentLog(  )
            : base (  )
		{

		}

        /// <summary>
        /// Assigns the backing fields directly, so overrides of the virtual setters are not invoked
        /// during construction.
        /// </summary>
        public DeviceAssessmentLog( DeviceReference deviceRef_in, PolicyReference policyRef_in, DateTime assesementTime_in, ServerReference serverRef_in )
            : base (  )
		{
            this.deviceRef  = deviceRef_in;
            this.policyRef   = policyRef_in;
            this.date = assesementTime_in;
            this.serverRef = serverRef_in;
		}

        /// <summary>
        /// No time is given here, so Date stays at DateTime.MaxValue until it is set.
        /// </summary>
        public DeviceAssessmentLog( DeviceReference deviceRef_in, PolicyReference policyRef_in, ServerReference serverRef_in )
            : base( )
        {
            this.deviceRef = deviceRef_in;
            this.policyRef = policyRef_in;
            this.serverRef = serverRef_in;
        }

        /// <summary>
        /// Passes true, so the copy also takes o's DBVersion along with all other values.
        /// </summary>
        public DeviceAssessmentLog( DeviceAssessmentLog o )
            : base(  )
        {
            CopyFrom( o, true );
        }

        /// <summary>
        /// The reference properties are assigned, not cloned, so afterwards both objects share the
        /// same DeviceReference, PolicyReference and ServerReference instances.
        /// </summary>
        public virtual void CopyFrom( DeviceAssessmentLog o, bool copyVersionFlag )
        {
            this.ID   = o.ID;
            // The stale-data retry in Save passes false here, so the version just read from the
            // database survives while every other value comes from the object being saved.
            if (copyVersionFlag) this.DBVersion = o.DBVersion;
            this.DeviceRef  = o.DeviceRef;
            this.PolicyRef  = o.PolicyRef;
            this.ServerRef  = o.ServerRef;
            this.Date = o.Date;
            this.HighestAssessedRecommendationState = o.HighestAssessedRecommendationState;
            this.HighestAssessedPLSeverityLevel = o.HighestAssessedPLSeverityLevel;
            this.State  = o.State;
            this.AssessmentAndPolicyUniqueID = o.AssessmentAndPolicyUniqueID;
        }


        /// <summary>
        /// Every new instance has ID Guid.Empty, so unsaved records all hash alike and compare
        /// equal.
        /// </summary>
        override public int GetHashCode()
        {
            return this.ID.GetHashCode();
        }

        override public bool Equals( object o)
        {
            // Uses an exact type match, so an instance of a subclass never equals a plain
            // DeviceAssessmentLog, even when the IDs match.
            if (o == null || this.GetType() != o.GetType())
            {
                return false;
            }

            DeviceAssessmentLog other_DeviceAssessmentLog = (DeviceAssessmentLog) o;
            if (!this.ID.Equals(other_DeviceAssessmentLog.ID)) return false;
            return true;
        }
        /// <summary>   The unique Id of the DeviceAssessmentLog.</summary>
        private Guid id = Guid.Empty;
        /// <summary>
        /// DeviceAssessmentLog Id.
        /// </summary>
        public virtual Guid ID
        {
            get { return id; }
            set { id = value; }
        }
        /**************************************** DBVersion property **************/
        public virtual long DBVersion
        {
            get { return dbVersion; }
            set { dbVersion = value; }
        }


		private State state = State.NEW;		
		public virtual State State
		{
			get { return state; }
			set { state = value; }
		}


        /// <summary>   The reference to the DeviceReferenceID.</summary>
        private DeviceReference deviceRef = new DeviceReference();
        /// <summary>
        /// Device Reference.
        /// </summary>
        public virtual DeviceReference DeviceRef
        {
            get { return deviceRef; }
            set { deviceRef = value;}
        }


        private PolicyReference policyRef = new PolicyReference();
        /// <summary>
        /// Policy Reference.
        /// </summary>
        public virtual PolicyReference PolicyRef
        {
            get { return policyRef; }
            set { policyRef = value;}
        }


        /// <summary>Date of the assessment.</summary>
        private DateTime date = DateTime.MaxValue;
        /// <summary>
        /// Assessment date.
        /// </summary>
        public virtual DateTime Date
        {
            get { return date; }
            set { date = value;}
        }

        /// <summary>   Gets or sets the identifier for the assessment and policy unique.   
        /// 
        /// </summary>
        /// <returns>   The assessment and policy unique identifier. </returns>
        public virtual Guid AssessmentAndPolicyUniqueID
        {
            get { return assessmentAndPolicyUniqueID; }
            set { assessmentAndPolicyUniqueID = value; }
        }

        
        private ServerReference serverRef = new ServerReference(); 
        /// <summary>
        /// Reference to Locksmith Server Object.
        /// </summary>
        public virtual ServerReference ServerRef
        {
            get { return serverRef; }
            set { serverRef = value; }
        }
        

        /// <summary>   Gets or sets Type of the highest assessed policy severity. </summary>
        public virtual Common.SeverityType HighestAssessedPLSeverityLevel
        {
            get { return this.highestAssessedPLSeverityLevel; }
            set { this.highestAssessedPLSeverityLevel = value; }
        }

        /// <summary>The RecommendationState assessment status property.</summary>
        private Common.RecommendationAssessmentStatus highestAssessedRecommendationState = Common.RecommendationAssessmentStatus.UNASSIGNED;

        /// <summary>
        /// The Recommendation state device assement status property.
        /// </summary>
        public virtual Common.RecommendationAssessmentStatus HighestAssessedRecommendationState
        {
            get { return this.highestAssessedRecommendationState; }
            set { this.highestAssessedRecommendationState = value; }
        }

        /// <summary>
        /// Save this instance.
        /// </summary>
        public override void Save()
        {
            // Starts the retry counter at 0, which marks this as the first attempt.
            Save( this, 0 );
        }

        /// <summary>
        ///  Save DeviceAssessmentLog.
        /// </summary>
        /// <param name="o"> Object to save. </param>
        /// <param name="cnt"> Loop counter. </param>
		public virtual void Save( DeviceAssessmentLog o, int cnt )
		{
            try
            {
                // A DELETED record is only logged as an error here; the save still goes ahead.
                if (o.state == State.DELETED)
                {
                    string dbErrorMessage = "Saving DeviceAssessmentLog with Deleted state - id: " + o.ID.ToString() + " device: " + o.DeviceRef.ConnectionInfoString() + " policy: " + o.PolicyRef.PolicyName;
                    LocksmithLog.ServiceLogger.Error(dbErrorMessage);
                }
                base.Save(o);
                // A cnt above 0 means an earlier attempt hit stale data, so a success here is
                // logged as a recovery.
                if (cnt > 0) LocksmithLog.ServiceLogger.Debug("*** Successful recovered from Database Stale Data error - saving DeviceAssessmentLog: " + o.ID.ToString());
            }
            catch (ExceptionDatabaseConnection)
            {
                // Connection and database-full errors are rethrown at once with no retry, unlike
                // stale data.
                throw;
            }
            catch (ExceptionDatabaseFull)
            {
                throw;
            }
            catch (ExceptionDatabaseStaleData e2)
            {
                // Attaches a new DBSession to o before either branch, whether or not a retry
                // follows.
                o.DB = new DBSession();
                // Retries only when cnt is 0 or 1. Trace: the first call (cnt 0) fails and retries
                // with 1, that fails and retries with 2, and that failure falls to the else
                // branch. At most three save attempts are made.
                if (cnt < 2)
                {
                    String msg = "Warning - Database Stale Data error saving DeviceAssessmentLog object :" + o.ID.ToString() + ": to database (Retry# " + cnt.ToString() + ") Reason: " + e2.Message;
                    LocksmithLog.ServiceLogger.Warn(msg);
                    // Reloads the current stored row with the same ID so the retry starts from its
                    // latest version.
                    DeviceAssessmentLog dbObject = (DeviceAssessmentLog)Get(o.ID, typeof(DeviceAssessmentLog));
                    // When the stored row is DELETED or DB_DELETED, no retry is made and the
                    // method returns normally without saving.
                    if (dbObject.State != State.DELETED && dbObject.State != State.DB_DELETED)
                    {
                        dbObject.CopyFrom(o, false);
                        // Saves the reloaded object rather than o, with the counter raised by one
                        // before the call.
                        this.Save(dbObject, ++cnt);
                    }
                }
                else
                {
                    String msg = "Error saving DeviceAssessmentLog object :" + o.ID.ToString() + ": to database - Exception Database Stale Data.  Reason: " + e2.Message;
                    LocksmithLog.ServiceLogger.Error(msg);
                    // The final failure also goes to the Windows event log under the default
                    // source, then the original exception is rethrown.
                    System.Diagnostics.EventLog.WriteEntry(Common.LocksmithConstants.DEFAULT_MESSAGE_LOG_SOURCE, msg, System.Diagnostics.EventLogEntryType.Error);
                    throw;

                }
            }

        }

        /// <summary>   Resets the highest assessed status and severity values to their default state. </summary>
        public void ResetStatusAndSeverity()
        {
            // Restores the recommendation state to UNASSIGNED, the same as the field initializer,
            // and sets the severity to NONE.
            this.HighestAssessedRecommendationState = Common.RecommendationAssessmentStatus.UNASSIGNED;
            this.HighestAssessedPLSeverityLevel = Common.SeverityType.NONE;
        }


    }  // class DeviceAssessmentLog


} // namespace DataObjects
