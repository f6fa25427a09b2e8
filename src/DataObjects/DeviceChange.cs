/*
 * Represents one recorded change made to a device by a recommendation action. It holds the old and
 * new label values plus a snapshot of the device's name, addresses and policy details taken at
 * creation. The two recommendation constructors fill it from a Recommendation and its action,
 * blanking both values for restricted value types; they differ only in whether the reason id is
 * looked up or supplied. Label values are also exposed as XML strings, and string setters run
 * through TruncateString with fixed limits. Save retries stale-data errors by reloading the stored
 * row, unless it was removed or marked deleted.
 */
using System;
using NHibernate;
using NHibernate.Criterion;
using Common;
using LocksmithCore;
using System.Diagnostics;

namespace DataObjects
{
	public class DeviceChange : BaseDataObjects
	{
		#region Database fields

		private System.Guid id = System.Guid.Empty;
		private long dbVersion;
		private Common.State state = Common.State.Active;
		private System.Guid recommendationID = System.Guid.Empty;
		private System.Guid deviceID = System.Guid.Empty;
		private System.String policyName = String.Empty;
		private ItemId policyItemId = new ItemId ();	
		private String policySetId = String.Empty;
		private System.String taskName = String.Empty;

		// These are recorded to have historical references they can't
		// be derived from any existing table data and are needed
		// for reporting.
		private System.String deviceName = String.Empty; // from recommendation
		private System.String macAddress = String.Empty;  // from recommendation
		private System.String ipAddress = String.Empty;  // from recommendation
		private System.String hostName = String.Empty;  // from recommendation
				
		/// <summary>
		/// DateTime.MaxValue marks an unset date; the recommendation constructors replace Date with
		/// the given time and WhenDeleted with the recommendation's value.
		/// </summary>
		private System.DateTime date = DateTime.MaxValue;
		private System.DateTime whenDeleted = DateTime.MaxValue;
		private SeverityType plSeverity;
		/// <summary>
		/// Both values start as a LabelValue of content and type NONE rather than null.
		/// </summary>
		private LabelValue toLabelValue = new LabelValue (ValueContentsType.NONE, ValueTypeType.NONE);
		private LabelValue fromLabelValue = new LabelValue (ValueContentsType.NONE, ValueTypeType.NONE);
		/// <summary>
		/// Left at its default when the first recommendation constructor cannot find a reason.
		/// </summary>
		private ReasonId reasonId;
		private ItemId assessmentItemId = new ItemId ();
		#endregion

		public DeviceChange ()
		{
		}

		public DeviceChange (System.Guid id)
		{
			// Loads the stored row by id through BaseDataObjects.Get and copies every field
			// including dbVersion, so the new object mirrors the stored row.
			this.CopyFrom ((DeviceChange)BaseDataObjects.Get (id, typeof(DeviceChange)), true);
		}

		public DeviceChange (DeviceChange o)
		{
			this.CopyFrom (o, true);
		}

		/**
		 * Copy the all the values from another DeviceChange object in to this DeviceChange.
		 */
		public virtual void CopyFrom (DeviceChange o, bool copyVersionFlag)
		{
			// id is always copied; only dbVersion depends on the flag, which Save's retry passes
			// as false so the reloaded row keeps its version.
			this.id = o.ID;
			if (copyVersionFlag) {
				this.dbVersion = o.DBVersion;
			}
			// Most fields go through the property setters, so string values pass through
			// TruncateString again; policyItemId is assigned to the field directly.
			this.RecommendationID = o.RecommendationID;
			this.DeviceID = o.DeviceID;
			this.Date = o.Date;
			this.WhenDeleted = o.WhenDeleted;
			this.State = o.State;
			this.PolicyName = o.PolicyName;
			this.policyItemId = o.PolicyItemId;
			this.PLSeverity = o.PLSeverity;
			this.TaskName = o.TaskName;
			this.DeviceName = o.DeviceName;
			this.MacAddress = o.MacAddress;
			this.IPAddress = o.IPAddress;
			this.HostName = o.HostName;
			this.PolicySetId = o.PolicySetId;
			this.ReasonId = o.ReasonId;
			this.AssessmentItemId = o.AssessmentItemId;
			// The label values pass through the LabelValue(LabelValue) constructor instead of
			// being assigned directly like the other members.
			this.ToLabelValue = new LabelValue (o.ToLabelValue);
			this.FromLabelValue = new LabelValue (o.FromLabelValue);


		}

		public DeviceChange (Recommendation rec, RecommendationAction recAction, String taskNameIn, System.DateTime when, LabelValue deviceValue)
		{
			// ID, DBVersion and State are not set here, so the new record keeps Guid.Empty, 0 and
			// Active until they are assigned.
			this.RecommendationID = rec.ID;

			this.Date = when;
			this.WhenDeleted = rec.WhenDeleted;
			this.PolicyName = rec.PolicyRef.PolicyName;
			this.policyItemId = recAction.ActionValue.ItemId;
			this.TaskName = taskNameIn;
			this.DeviceName = rec.DeviceName;
			this.DeviceID = rec.DeviceRef.DeviceDBRef;
			this.PolicySetId = rec.PolicyRef.PolicySetId;
			this.AssessmentItemId = rec.AssessmentItemId;


			// Address details are taken from the recommendation's device connection at this moment
			// and stored, rather than looked up later.
			this.MacAddress = rec.DeviceRef.ConnectionRef.ConnectionRefMacAddress;
			this.IPAddress = rec.DeviceRef.ConnectionRef.ConnectionRefIPAddress;
			this.HostName = rec.DeviceRef.ConnectionRef.ConnectionRefHostName;

			// We can not have access to a restricted action service.
			// Device change just takes the final states of the recommendation action 
			if ((recAction.OriginalValue.ValueType == ValueTypeType.ActionsServiceRestricted) ||
				(recAction.OriginalValue.ValueType == ValueTypeType.RevocableRightsHolderRestricted) ||
				(recAction.OriginalValue.ValueType == ValueTypeType.OauthServicesRestricted)) {

				this.ToLabelValue = new LabelValue ();
				this.FromLabelValue = new LabelValue ();

			} else {

				// To is the value read from the device and From is the action's original value.
				this.ToLabelValue = deviceValue;
				this.FromLabelValue = recAction.OriginalValue;
			}

			this.PLSeverity = rec.Severity;
			 

			Reason r;
			// The reason is looked up on the recommendation for this action. When none is found,
			// only an error is logged and ReasonId keeps its default, so the record is still
			// built.
			if (rec.GetReasonForRecommendationAction (recAction, out r )) {
				this.ReasonId = r.ReasonId;	
			} else {
				LocksmithLog.ServiceLogger.Error ("DeviceChange.ctor reason not found for recommendation action: " + recAction.ActionValue.ItemId.Name + " " + recAction.ActionValue.ItemId.Usage + " " + recAction.ActionValue.ItemId.Index.ToString ());	
			}

			LocksmithLog.ServiceLogger.Debug ("Created device change record from rec: " + DebugString ());
		}

		/// <summary>
		/// Same as the other recommendation constructor, except that the reason id is supplied, so
		/// no lookup or missing-reason logging happens.
		/// </summary>
		public DeviceChange (Recommendation rec, RecommendationAction recAction, ReasonId reasonId, String taskNameIn, System.DateTime when, LabelValue deviceValue)
		{
			this.RecommendationID = rec.ID;

			this.Date = when;
			this.WhenDeleted = rec.WhenDeleted;
			this.PolicyName = rec.PolicyRef.PolicyName;
			this.policyItemId = recAction.ActionValue.ItemId;
			this.TaskName = taskNameIn;
			this.DeviceName = rec.DeviceName;
			this.DeviceID = rec.DeviceRef.DeviceDBRef;
			this.PolicySetId = rec.PolicyRef.PolicySetId;
			this.AssessmentItemId = rec.AssessmentItemId;

			this.MacAddress = rec.DeviceRef.ConnectionRef.ConnectionRefMacAddress;
			this.IPAddress = rec.DeviceRef.ConnectionRef.ConnectionRefIPAddress;
			this.HostName = rec.DeviceRef.ConnectionRef.ConnectionRefHostName;

			// We can not have access to a restricted action service.
			// Device change just takes the final states of the recommendation action 
			if ((recAction.OriginalValue.ValueType == ValueTypeType.ActionsServiceRestricted) ||
				(recAction.OriginalValue.ValueType == ValueTypeType.RevocableRightsHolderRestricted) ||
				(recAction.OriginalValue.ValueType == ValueTypeType.OauthServicesRestricted)) {

				this.ToLabelValue = new LabelValue ();
				this.FromLabelValue = new LabelValue ();
			} else {

				this.ToLabelValue = deviceValue;
				this.FromLabelValue = recAction.OriginalValue;
			}
			this.PLSeverity = rec.Severity;
			this.ReasonId = reasonId;

			LocksmithLog.ServiceLogger.Debug ("Created device change record from rec: " + DebugString ());

		}

		/// <summary>
		/// Hash and equality use the id alone with an exact runtime type match, so records not yet
		/// given an id all share Guid.Empty and compare equal.
		/// </summary>
		public override int GetHashCode ()
		{
			return id.GetHashCode ();
		}

		public override bool Equals (System.Object o)
		{
			if (o == null || this.GetType () != o.GetType ()) {
				return false;
			}

			if (!this.id.Equals (((DeviceChange)o).ID)) {
				return false;
			}

			return true;
		}

		public override void Save ()
		{
			// Starts with a retry count of 0.
			Save (this, 0);
		}

		public virtual void Save (DeviceChange o, int cnt)
		{

			try {
				base.Save (o);

				if (cnt > 0) {
					String s = "*** Successful recovered from Database Stale Data error - saving DeviceChange: " + o.ID.ToString ();
					LocksmithLog.ServiceLogger.Debug (s);
				}
					
			} catch (ExceptionDatabaseConnection) {

				//A db connection error has occurred.  Just rethrow it.
				throw;
			} catch (ExceptionDatabaseFull) {

				//The database is full.  Just rethrow it.
				throw;
			} catch (ExceptionDatabaseStaleData e) {
				// The data table has been updated since we tried to save our changes.
				// Log a warning.  Get the updated data and save our changes.
				o.DB = new DBSession ();
				// cnt counts retries already made: 0 and 1 retry, while 2 logs, writes the event
				// log and rethrows, so at most three save attempts are made in all.
				if (cnt < (2)) {
					String s = "Warning - Database Stale Data error saving DeviceChange object :" + o.ID.ToString () + ": to database (Retry# " + cnt.ToString () + ") Reason: " + e.Message;
					LocksmithLog.ServiceLogger.Warn (s);

					DeviceChange dbl;
					try {
						// A row removed from the table in the meantime ends the save quietly,
						// returning without rethrowing the stale-data error.
						dbl = (DeviceChange)Get (o.ID, typeof(DeviceChange));
					} catch (ExceptionNotFound) {
						// No need to re-save the device change summary if it has been deleted.
						return;
					}

					// A row marked State.Deleted is likewise left alone. Otherwise the caller's
					// values, except dbVersion, are copied onto the reloaded row, which is saved
					// with the next count.
					if (dbl.State != State.Deleted) {
						dbl.CopyFrom (o, false);
						Save (dbl, cnt = cnt + 1);
					}
				} else {

					String s = "Error saving DeviceChange object :" + o.ID.ToString () + ": to database - Exception Database Stale Data.  Reason: " + e.Message;
					LocksmithLog.ServiceLogger.Error (s);
					EventLog.WriteEntry ("IXVEVO JetAdvantage Security Manager", s, EventLogEntryType.Error);
					throw;
				}
			}
		}

		/// <summary>
		/// Returns a string with all of the identifying data for this device change.
		/// </summary>
		public virtual string DebugString ()
		{
			// The first form calls ValueAsString on both label values. If building it throws for
			// any reason, the second form repeats the identifying fields and reports the values as
			// unknown.
			try {
				return "DeviceChange for:  " + ipAddress + " hostname: " + hostName +
				"  mac: " + macAddress + " Policy: " + policyName +
				" PL: " + policyItemId.Name + " severity: " + plSeverity +
				"  task: " + taskName + "  at: " + date.ToString ("M/d/yy hh:mm") +
				" from: " + fromLabelValue.ValueAsString () +
				" to: " + toLabelValue.ValueAsString ();
			} catch (Exception) {
				return "DeviceChange for:  " + ipAddress + " hostname: " + hostName +
				"  mac: " + macAddress + " Policy: " + policyName +
				" PL: " + policyItemId.Name + " severity: " + plSeverity +
				" UIAssessmentStatus: " + 
				"  task: " + taskName + "  at: " + date.ToString ("M/d/yy hh:mm") +
				" from: unknown to: unknown";
			}
		}

		#region public properties

		public virtual Guid ID {
			get { return id; }
			set { id = value; }
		}

		/// <summary>
		/// Recommendation id that this device change is derived from.
		/// </summary>
		public virtual Guid RecommendationID {
			get { return recommendationID; }
			set { recommendationID = value; }
		}

		public virtual Guid DeviceID {
			get { return deviceID; }
			set { deviceID = value; }
		}

		public virtual long DBVersion {
			get { return dbVersion; }
			set { dbVersion = value; }
		}

		/// <summary>
		/// The state enum value
		/// </summary>
		public virtual State State {
			get { return state; }
			set { state = value; }
		}

		public virtual String TaskName {
			get { return taskName; }
			set { 
				// TaskName, PolicyName and PolicySetId use a limit of 80, MacAddress 20 and
				// IPAddress 256, each passing true as the third argument; DeviceName (80) and
				// HostName (256) pass false.
				taskName = TruncateString (80, value, true, "DeviceChange - TaskName");
			}
		}

		public virtual String DeviceName {
			get { return deviceName; }
			set { 
				deviceName = TruncateString (80, value, false, "DeviceChange - DeviceName");
			}
		}


		public virtual String PolicyName {
			get { return policyName; }
			set { 
				policyName = TruncateString (80, value, true, "DeviceChange - policyName");
			}
		}


		public virtual DateTime Date {
			get { return date; }
			set { date = value; }
		}


		public virtual DateTime WhenDeleted {
			get { return whenDeleted; }
			set { whenDeleted = value; }
		}


		public virtual String MacAddress {
			get { return macAddress; }
			set { 
				macAddress = TruncateString (20, value, true, "DeviceChange - MacAddress");
			}
		}


		public virtual SeverityType PLSeverity {
			get { return plSeverity; }
			set { plSeverity = value; }
		}


		public virtual String IPAddress {
			get { return ipAddress; }
			set { 
				ipAddress = TruncateString (256, value, true, "DeviceChange - IPAddress");
			}
		}


		public virtual String HostName {
			get { return hostName; }
			set {
				hostName = TruncateString (256, value, false, "DeviceChange - hostname");
			}
		}


		public virtual LabelValue FromLabelValue {
			get { return fromLabelValue; }
			set { fromLabelValue = value; }
		}


		public virtual String PolicySetId {
			get { return policySetId; }
			set { policySetId = TruncateString (80, value, true, "DeviceChange - PolicySetId");}
		}

		public virtual LabelValue ToLabelValue {
			get { return toLabelValue; }
			set { toLabelValue = value; }
		}


		public virtual String FromLabelValueXML {
			get {
				// Reading serializes the current FromLabelValue through CommonObjectParser and
				// passes it through TruncateString with a limit of 1000000.
				String s = CommonObjectParser.CreateLabelValueXmlString (fromLabelValue);
				return TruncateString (1000000, s, true, "DeviceChange - FromLabelValueXML");
			}
			set {
				// Writing parses the string and replaces the FromLabelValue object, so this
				// property and FromLabelValue share one backing field.
				fromLabelValue = CommonObjectParser.ParseLabelValue (value);
			}
		}


		public virtual String ToLabelValueXML {
			get {
				// Same pairing as FromLabelValueXML, applied to ToLabelValue.
				String s = CommonObjectParser.CreateLabelValueXmlString (toLabelValue);
				return TruncateString (1000000, s, true, "DeviceChange - ToLabelValueXML");
			}
			set {
				toLabelValue = CommonObjectParser.ParseLabelValue (value);
			}
		}


		public virtual ReasonId ReasonId {
			get { return reasonId; }
			set { reasonId = value; }
		}


		public virtual ItemId PolicyItemId {
			get { return policyItemId; }
			// CopyFrom reads this property but writes the policyItemId field directly, so this
			// setter is not used there.
			set { policyItemId = value; }
		}


		public virtual ItemId AssessmentItemId {
			get { return assessmentItemId; }
			set { assessmentItemId = value; }
		}
		#endregion
	}
}
