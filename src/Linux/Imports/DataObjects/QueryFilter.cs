/*
 * Holds the criteria for a query over policies, devices, tasks, groups and assessment results, and
 * reports for each criterion whether it is active. Most criteria start at a neutral default: -1
 * record bounds, DateTime.MaxValue times, Guid.Empty IDs, empty strings, enum values such as none
 * or all, and status flags set to true. The Has... methods report a criterion only when its value
 * differs from that default. A filter can be filled one property at a time, deep-copied from
 * another QueryFilter through CopyFrom, or loaded from a QueryFilterVO through CopyFromVO. Both
 * copy paths rebuild the collections rather than sharing them, and Equals and GetHashCode use ID
 * alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using BusinessObjects;
using Common;

namespace DataObjects
{
    /// <summary>
    /// Serializable marks the type for runtime serialization, so every field type, including
    /// PolicyReference, DeviceReference, PolicyLabelReference, SortFilter and DBNodeIdenity, must
    /// itself be serializable for the formatter to succeed.
    /// </summary>
    [Serializable]
	public class QueryFilter : BaseDataObjects
	{
		#region Constructors
		
		/// <summary>
		/// Leaves every field at its declared default, so the new filter is in the neutral state;
		/// for example, HasTimeRange, HasPagingFilter and HasDeviceIDs all return false on it.
		/// </summary>
		public QueryFilter() 
		{
		}

		/// <summary>
		/// Always carries over the source's ID and DBVersion, because it passes true for
		/// copyVersionFlag. Field initializers run before this body, so the collections that
		/// CopyFrom clears and refills are this instance's own new lists.
		/// </summary>
		public QueryFilter(QueryFilter o)  
		{ 
			this.CopyFrom(o, true); 
		}

		/// <summary>
		/// Makes this filter a deep copy of o. The three reference objects are rebuilt with their
		/// copy constructors, each SortFilter and DBNodeIdenity is duplicated through CopyFrom, and
		/// the Guid lists are cleared and refilled, so later edits to o's collections do not reach
		/// this filter. ID is always taken from o; DBVersion is taken only when copyVersionFlag is
		/// true, and the same flag is passed on to each SortFilter and DBNodeIdenity copy. The
		/// collections of o are enumerated directly, so they must not be null.
		/// </summary>
		public virtual void CopyFrom(QueryFilter o, bool copyVersionFlag)
		{
			this.id = o.ID;
			if (copyVersionFlag) 
			{
				this.dbVersion = o.DBVersion;
			}
			this.State = o.State;
			this.StartTime = o.StartTime;
			this.EndTime = o.EndTime;
			this.NumberOfRecords = o.NumberOfRecords;
			this.EndRecord = o.EndRecord;
			this.StartRecord = o.StartRecord;
			this.PolicyRef = new PolicyReference(o.PolicyRef);
			this.PolicyLabelRef = new PolicyLabelReference(o.PolicyLabelRef);
            this.GroupName = o.GroupName;
            this.QueryName = o.QueryName;
            this.TaskName = o.TaskName;
            this.TasksPolicyName = o.TasksPolicyName;
			this.GroupID = o.GroupID;
			this.DeviceRef = new DeviceReference(o.DeviceRef);
			this.PolicyStateFilter = o.PolicyStateFilter;
			this.TaskStateFilter = o.TaskStateFilter;
			this.TaskParentID = o.TaskParentID;
			this.ModelName = o.ModelName;					
			this.FWVersion = o.FWVersion;		
			this.NetworkFWVersion = o.NetworkFWVersion;
			this.NetworkModelName = o.NetworkModelName;
			this.High = o.High;
			this.Medium = o.Medium;			
			this.Low = o.Low;
			this.NotAssessed = o.NotAssessed;
			this.Passed = o.Passed;
			this.IPAddress = o.IPAddress;
			this.HostName = o.HostName;
			this.LastUsedPolicyName = o.LastUsedPolicyName;
			this.CredentialsSetFilter = o.CredentialsSetFilter;
			this.IsManagedFilter = o.IsManagedFilter;
			this.DeviceConnectivityStateFilter = o.DeviceConnectivityStateFilter;			
			this.DeviceSupportedStatusError = o.DeviceSupportedStatusError;
			this.DeviceSupportedStatusSuccess = o.DeviceSupportedStatusSuccess;
			this.DeviceSupportedStatusNoInfo = o.DeviceSupportedStatusNoInfo;
			this.DeviceUIStatusError = o.DeviceUIStatusError;
			this.DeviceUIStatusSuccess = o.DeviceUIStatusSuccess;
			this.DeviceUIStatusNoInfo = o.DeviceUIStatusNoInfo;
			this.DeviceUIExtendedStatusSuccess = o.DeviceUIExtendedStatusSuccess;
			this.DeviceUIExtendedStatusNoInformation = o.DeviceUIExtendedStatusNoInformation;
			this.DeviceUIExtendedStatusErrorNetworkConnection = o.DeviceUIExtendedStatusErrorNetworkConnection;
			this.DeviceUIExtendedStatusErrorCredentialsFailedSNMP=o.DeviceUIExtendedStatusErrorCredentialsFailedSNMP;
			this.DeviceUIExtendedStatusErrorNotSupported=o.DeviceUIExtendedStatusErrorNotSupported;
			this.DeviceUIExtendedStatusErrorEWS=o.DeviceUIExtendedStatusErrorEWS;
			this.DeviceUIExtendedStatusErrorCredentialsFailedAdmin=o.DeviceUIExtendedStatusErrorCredentialsFailedAdmin;
			this.DeviceUIExtendedStatusErrorNotAuthorized=o.DeviceUIExtendedStatusErrorNotAuthorized;
			this.DeviceUIExtendedStatusErrorLicenseRequired=o.DeviceUIExtendedStatusErrorLicenseRequired;
			this.DeviceUIExtendedStatusError=o.DeviceUIExtendedStatusError;
			this.DeviceUIExtendedStatusErrorHostResolution=o.DeviceUIExtendedStatusErrorHostResolution;
			this.IsDeviceHdapDiscoveredFilter = o.IsDeviceHdapDiscoveredFilter;
			this.IsDeviceAuthorizedFilter = o.IsDeviceAuthorizedFilter;
			this.DeviceCredentialsStatusInValid=o.DeviceCredentialsStatusInValid;
			this.DeviceCredentialsStatusValid=o.DeviceCredentialsStatusValid;
			this.DeviceCredentialsStatusNotTried=o.DeviceCredentialsStatusNotTried;
			this.AssessmentResultDBRef = o.AssessmentResultDBRef;
			this.RecommendationStateFilter = o.RecommendationStateFilter;
			this.OnlyIncludeCurrentRecommendations = o.OnlyIncludeCurrentRecommendations;
			// Clearing before the loop keeps this instance's own list object and drops any IDs it
			// held. The result holds exactly o's IDs in o's order, with any repeats kept.
			this.AssessmentAndPolicyUniqueIDs.Clear();
			foreach ( Guid id in o.AssessmentAndPolicyUniqueIDs )
			{
				this.AssessmentAndPolicyUniqueIDs.Add( id );
			}
			this.TaskIDs.Clear();
			foreach ( Guid id in o.TaskIDs )
			{
				this.TaskIDs.Add( id );
			}
			this.AssessmentName = o.AssessmentName;
            this.DeviceName = o.DeviceName;


			// Each SortFilter is copied into a new instance rather than added by reference, so
			// editing a sort on one filter does not change the other.
			this.SortFilters.Clear();
			foreach ( SortFilter sf in o.SortFilters )
			{
				SortFilter sfCopy = new SortFilter();
				sfCopy.CopyFrom(sf, copyVersionFlag);
				this.SortFilters.Add(sfCopy);
			}
			// Keys are reused as they are, but each DBNodeIdenity value is duplicated, so flags
			// such as IsFound that are set later on one filter's entries stay local to it. Add
			// cannot meet a duplicate key here, because the dictionary was just cleared and o's
			// keys are already unique.
			this.DeviceIDs.Clear();
			
			foreach ( KeyValuePair<Guid, DBNodeIdenity> existingPair in o.DeviceIDs )
			{
				DBNodeIdenity DBNodeIdenityCopy = new DBNodeIdenity();
				DBNodeIdenityCopy.CopyFrom(existingPair.Value, copyVersionFlag);
				this.DeviceIDs.Add(existingPair.Key, DBNodeIdenityCopy);
			}
            // PolicyIDs is a list, not a set, so any repeated IDs in o are copied as repeats.
            this.PolicyIDs.Clear();
            foreach (Guid policyID in o.PolicyIDs)
            {
                this.PolicyIDs.Add(policyID);
            }
            
		}

		/// <summary>
		/// Loads this filter from a value object. ID and DBVersion are taken only when their flags
		/// are set, which lets a caller refresh an existing record's criteria without changing its
		/// identity or version. Unlike CopyFrom, this method does not replace the device, policy
		/// and label references. It updates the existing instances in place through their own
		/// CopyFromVO, so any holder of one of those references sees the new values.
		/// </summary>
		public virtual void CopyFromVO(QueryFilterVO o, bool copyIDFlag, bool copyVersionFlag)
		{
			if (copyIDFlag) 
			{
				this.id = o.ID;
			}
			if (copyVersionFlag) 
			{
				this.dbVersion = o.DBVersion;
			}

			this.State = o.State;			
			this.StartTime = o.StartTime;
			this.EndTime = o.EndTime;
			this.NumberOfRecords = o.NumberOfRecords;
			this.EndRecord = o.EndRecord;
			this.StartRecord = o.StartRecord;		
			this.GroupName = o.GroupName;		
			this.GroupID = o.GroupID;
            this.QueryName = o.QueryName;
            this.TaskName = o.TaskName;
            this.TasksPolicyName = o.TasksPolicyName;
			this.PolicyStateFilter = o.PolicyStateFilter;
			this.TaskStateFilter = o.TaskStateFilter;
			this.TaskParentID = o.TaskParentID;
			this.ModelName = o.ModelName;					
			this.FWVersion = o.FWVersion;
			this.NetworkFWVersion = o.NetworkFWVersion;
			this.NetworkModelName = o.NetworkModelName;
			// Each reference's CopyFromVO receives the version flag first and the ID flag second,
			// which is the reverse of this method's own parameter order.
			this.DeviceRef.CopyFromVO(o.DeviceRefVO, copyVersionFlag, copyIDFlag);
			this.PolicyRef.CopyFromVO(o.PolicyRefVO, copyVersionFlag, copyIDFlag);
			this.PolicyLabelRef.CopyFromVO(o.PolicyLabelRefVO, copyVersionFlag, copyIDFlag); 
			this.High = o.High;
			this.Medium = o.Medium;			
			this.Low = o.Low;
			this.NotAssessed = o.NotAssessed;
			this.Passed = o.Passed;
			this.IPAddress = o.IPAddress;
			this.HostName = o.HostName;
			this.LastUsedPolicyName = o.LastUsedPolicyName;
			this.CredentialsSetFilter = o.CredentialsSetFilter;
			this.IsManagedFilter = o.IsManagedFilter;
			this.DeviceConnectivityStateFilter = o.DeviceConnectivityStateFilter;			
			this.DeviceSupportedStatusError = o.DeviceSupportedStatusError;
			this.DeviceSupportedStatusSuccess = o.DeviceSupportedStatusSuccess;
			this.DeviceSupportedStatusNoInfo = o.DeviceSupportedStatusNoInfo;
			this.DeviceUIExtendedStatusSuccess = o.DeviceUIExtendedStatusSuccess;
			this.DeviceUIExtendedStatusNoInformation = o.DeviceUIExtendedStatusNoInformation;
			this.DeviceUIExtendedStatusErrorNetworkConnection = o.DeviceUIExtendedStatusErrorNetworkConnection;
			this.DeviceUIExtendedStatusErrorCredentialsFailedSNMP=o.DeviceUIExtendedStatusErrorCredentialsFailedSNMP;
			this.DeviceUIExtendedStatusErrorNotSupported=o.DeviceUIExtendedStatusErrorNotSupported;
			this.DeviceUIExtendedStatusErrorEWS=o.DeviceUIExtendedStatusErrorEWS;
			this.DeviceUIExtendedStatusErrorCredentialsFailedAdmin=o.DeviceUIExtendedStatusErrorCredentialsFailedAdmin;
			this.DeviceUIExtendedStatusErrorNotAuthorized=o.DeviceUIExtendedStatusErrorNotAuthorized;
			this.DeviceUIExtendedStatusErrorLicenseRequired=o.DeviceUIExtendedStatusErrorLicenseRequired;
			this.DeviceUIExtendedStatusError=o.DeviceUIExtendedStatusError;
			this.DeviceUIExtendedStatusErrorHostResolution=o.DeviceUIExtendedStatusErrorHostResolution;
			this.DeviceUIStatusError = o.DeviceUIStatusError;
			this.DeviceUIStatusSuccess = o.DeviceUIStatusSuccess;
			this.DeviceUIStatusNoInfo = o.DeviceUIStatusNoInfo;
			this.DeviceCredentialsStatusInValid=o.DeviceCredentialsStatusInValid;
			this.DeviceCredentialsStatusValid=o.DeviceCredentialsStatusValid;
			this.DeviceCredentialsStatusNotTried=o.DeviceCredentialsStatusNotTried;
			this.IsDeviceHdapDiscoveredFilter = o.IsDeviceHdapDiscoveredFilter;
			this.IsDeviceAuthorizedFilter = o.IsDeviceAuthorizedFilter;
			this.AssessmentResultDBRef = o.AssessmentResultDBRef;
			this.RecommendationStateFilter = o.RecommendationStateFilter;
			this.OnlyIncludeCurrentRecommendations = o.OnlyIncludeCurrentRecommendations;
			// These two lines write the backing fields directly instead of going through the
			// AssessmentName and DeviceName setters, so TruncateString is not applied to these
			// values on this path.
			this.assessmentName = o.AssessmentName; 
			this.deviceName = o.DeviceName;
			this.AssessmentAndPolicyUniqueIDs.Clear();
			foreach ( Guid id in o.AssessmentAndPolicyUniqueIDs )
			{
				this.AssessmentAndPolicyUniqueIDs.Add( id );
			}
			this.TaskIDs.Clear();
			foreach ( Guid id in o.TaskIDs )
			{
				this.TaskIDs.Add( id );
			}

			// Sort criteria and device entries are built fresh from their value objects through
			// the SortFilter and DBNodeIdenity constructors, so nothing from o is stored by
			// reference.
			this.SortFilters.Clear();
			foreach (SortFilterVO sfVO in o.SortFilterVOs)
			{
				this.SortFilters.Add(new SortFilter(sfVO));
			}		
			this.DeviceIDs.Clear();
			
			foreach (KeyValuePair<Guid, DBNodeIdenityVO> existingPairVO in o.DeviceIDs)
			{
				this.DeviceIDs.Add(existingPairVO.Key, new DBNodeIdenity(existingPairVO.Value) );
			}
			this.PolicyIDs.Clear();
			foreach ( Guid policyID in o.PolicyIDs )
			{
				this.PolicyIDs.Add( policyID );
			}
		}

		/// <summary>
		/// Sets IsFound to false on every device entry without removing any. Only a property of
		/// each value changes and the dictionary's structure does not, so changing it during the
		/// foreach is allowed.
		/// </summary>
		public virtual void ClearForDeviceIDsMerge()
		{
			foreach ( KeyValuePair<Guid, DBNodeIdenity> pairIDFoundFlag in this.DeviceIDs )
			{
				pairIDFoundFlag.Value.IsFound = false;
			}
		}

		/// <summary>
		/// Builds a filter from a value object and takes its ID and DBVersion as well as all
		/// criteria.
		/// </summary>
		public QueryFilter(QueryFilterVO oVO) { CopyFromVO(oVO, true, true); }

		#endregion

		#region object overrides

		/// <summary>
		/// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <param name="o">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
		/// <returns>
		/// true if the specified <see cref="T:System.Object"/> is equal to the current
		/// <see cref="T:System.Object"/>; otherwise, false.
		/// </returns>
		/// <filterpriority>2</filterpriority>
		public override bool Equals(object o)
		{
			// Equality requires the exact same runtime type, so a subclass instance never equals a
			// plain QueryFilter. After that check, only ID is compared and the criteria are
			// ignored. Two new filters both carry Guid.Empty, so they compare equal until an ID is
			// assigned.
			if (o == null || this.GetType() != o.GetType())
				return false;

			if (this.ID.Equals(((QueryFilter)o).ID) == false)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Sets High, Medium, Low and Passed to the given values and leaves NotAssessed as it is.
		/// For example, (true, false, false, true) leaves only High and Passed on, and
		/// HasPLHighMediumLowAssessmentStatusFilters still returns true afterwards.
		/// </summary>
		public void SetPLAndPassFilters(bool highOn, bool medOn, bool lowOn, bool passOn)
		{
			if (highOn)
				this.High = true;
			else
				this.High = false;

			if (medOn)
				this.Medium = true;
			else
				this.Medium = false;

			if (lowOn)
				this.Low = true;
			else
				this.Low = false;

			if (passOn)
				this.Passed = true;
			else
				this.Passed = false;
		}


		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>
		/// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
		/// </returns>
		/// <filterpriority>2</filterpriority>
		public override int GetHashCode()
		{
			// Hashes ID only, which matches Equals. If ID changes while the filter is held in a
			// hashed collection, lookups there no longer find it.
			return this.ID.GetHashCode();
		}

		#endregion

		/// <summary>
		/// Appends the given instance itself, not a copy, and does not check for duplicates; sorts
		/// stay in the order they were added.
		/// </summary>
		public virtual void AddSortFilter(SortFilter sortFilter)
		{
			this.sortFilters.Add(sortFilter);
		}

		public virtual void ClearSortFilters()
		{
			this.sortFilters.Clear();
		}
		/// <summary>
		/// Replaces the current policy reference with v itself and appends v.PolicyDBRef to
		/// PolicyIDs without a duplicate check. Two calls with the same policy therefore list its
		/// ID twice, and HasPolicyIDs is true after the first call.
		/// </summary>
		public virtual void AddPolicyRef(PolicyReference v)
		{
			this.policyRef = v;
            this.policyIDs.Add(v.PolicyDBRef);
        }
        /// <summary>
        /// Performs the same steps as AddPolicyRef: it replaces the policy reference and appends
        /// its database ID.
        /// </summary>
        public virtual void AddPolicyID(PolicyReference v)
        {
            this.policyRef = v;
            this.policyIDs.Add(v.PolicyDBRef);
        }
		/// <summary>
		/// Replaces the current device reference with v. A new DBNodeIdenity keyed by v.DeviceDBRef
		/// is added only when that key is absent; an existing entry is kept along with its IsFound
		/// state.
		/// </summary>
		public virtual void AddDeviceRef(DeviceReference v)
		{
			this.deviceRef = v;
			if (!deviceIDs.ContainsKey(v.DeviceDBRef))
			{
				DBNodeIdenity newID = new DBNodeIdenity(v.DeviceDBRef);
				deviceIDs.Add(v.DeviceDBRef, newID);
			}
		}
		public virtual string DeviceName
		{
			get { return deviceName; }
			// The setter passes the value through the inherited TruncateString with 80 as the
			// length argument.
			set	{ deviceName = TruncateString(80, value, true, " QueryFilter - device name");}
		}

		public virtual void ClearDeviceIDs()
		{
			this.deviceIDs.Clear();
		}

		/// <summary>
		/// When the ID is present, removes the entry, logs the group name and device ID at debug
		/// level, and returns true. An absent ID returns false and logs nothing. RemoveDevice
		/// performs the same removal without logging and returns nothing.
		/// </summary>
		public virtual bool RemoveDeviceID(Guid id)
		{
			if (this.deviceIDs.ContainsKey(id))
			{
				this.deviceIDs.Remove(id);
				LocksmithLog.ServiceLogger.Debug("QueryFilter - RemoveDeviceID from group: " + this.GroupName + " device id: " + id.ToString());
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only checks whether RemoveDeviceID would find the ID; the dictionary is not changed.
		/// </summary>
		public virtual bool TestRemoveDeviceID(Guid id)
		{
			return this.deviceIDs.ContainsKey(id);
		}

		/// <summary>
		/// Appends without a duplicate check, unlike AddAssessmentID, so adding the same task ID
		/// twice leaves it in TaskIDs twice.
		/// </summary>
		public virtual void AddTaskID ( Guid id )
		{
			TaskIDs.Add( id );
		}

        /// <summary>
        /// Adds the ID only when it is absent. Contains scans the list, so each call takes time
        /// linear in the number of IDs held.
        /// </summary>
        public virtual void AddAssessmentID(Guid id)
        {
            if (!assessmentAndPolicyUniqueIDs.Contains(id))
            {
                assessmentAndPolicyUniqueIDs.Add(id);
            }
        }

		/// <summary>
		/// Returns true only when a new entry was created. An ID that is already present keeps its
		/// existing DBNodeIdenity, and the method returns false.
		/// </summary>
		public virtual bool AddDeviceID(Guid id)
		{
			if (!this.deviceIDs.ContainsKey(id))
			{
				DBNodeIdenity newID = new DBNodeIdenity(id); 
				deviceIDs.Add(id, newID);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Behaves like AddDeviceID but goes through the virtual DeviceIDs property instead of the
		/// field, so a subclass that overrides DeviceIDs changes which dictionary this method works
		/// on.
		/// </summary>
		public virtual bool AddDevice(Guid deviceID)
		{
			if (!DeviceIDs.ContainsKey(deviceID))
			{
				DBNodeIdenity newID = new DBNodeIdenity(deviceID); 
				DeviceIDs.Add(deviceID, newID);
				return true;
			}

			return false;
		}

		public virtual void ClearAllDevices ()
		{
			DeviceIDs.Clear();
		}

		/// <summary>
		/// Resets both group criteria to their defaults, after which HasGroup and HasGroupName both
		/// return false.
		/// </summary>
		public virtual void ClearGroupInformation()
		{
			this.GroupName = String.Empty;
			this.GroupID = Guid.Empty;
		}
		/// <summary>
		/// Clears the policy reference in place and leaves PolicyIDs unchanged, so HasPolicyIDs can
		/// still return true afterwards.
		/// </summary>
		public virtual void ClearPolicyInformation() { this.PolicyRef.Clear(); }
		public virtual void RemoveDevice(Guid deviceID)
		{
			if (DeviceIDs.ContainsKey(deviceID))
			{
				DeviceIDs.Remove(deviceID);
			}
		}
		/// <summary>
		/// Returns the live dictionary, not a copy, so callers that add or remove entries change
		/// this filter.
		/// </summary>
		public virtual IDictionary<Guid, DBNodeIdenity> GetDeviceIDs()
		{
			return this.DeviceIDs;
		}

		/// <summary>
		/// These three checks read the backing fields and rely on each reference's own IsEmpty, so
		/// the reference fields must be non-null when they are called.
		/// </summary>
		public virtual bool IsPolicyRefEmpty() { return policyRef.IsEmpty(); }
		public virtual bool IsDeviceRefEmpty() { return deviceRef.IsEmpty(); }
		public virtual bool IsPolicyLabelRefEmpty() { return policyLabelRef.IsEmpty(); }
		/// <summary>
		/// A group counts as set when GroupID is anything other than Guid.Empty. GroupName is not
		/// consulted, so a filter with a name but an empty ID returns false.
		/// </summary>
		public virtual bool HasGroup() 
		{ 
			if (this.GroupID.Equals(Guid.Empty) == true)
			{
				return false;
			}
			return true; 
		}

		public virtual bool HasGroupName() 
		{ 
			// Checks the field for null before calling Equals on the property, so a null name
			// returns false instead of throwing.
			if (this.groupName == null || this.GroupName.Equals(String.Empty) == true)
			{
				return false;
			}
			return true; 
		}

		public virtual bool HasTimeRange()
		{
			// Both times default to DateTime.MaxValue, and any value later than one day before
			// MaxValue is treated as unset. The method returns false only when both times are
			// unset, so setting either one is enough. For example, StartTime set to a real date
			// with EndTime left at MaxValue returns true.
			if (this.StartTime.CompareTo(DateTime.MaxValue.AddDays(-1)) > 0
				&& this.EndTime.CompareTo(DateTime.MaxValue.AddDays(-1)) > 0)
			{
				return false;
			}
			return true; 
		}

		public virtual bool HasPolicyIDs()
		{
			if (this.policyIDs.Count > 0)
			{
				return true;
			}
			return false;
		}

		public virtual bool HasDeviceIDs()
		{
			if (this.deviceIDs.Count > 0)
			{
				return true;
			}
			return false;
		}
		public virtual bool HasStartEndRecordRange()
		{
			// A bound at its -1 default means there is no record range. Other negative values
			// still count as a range here, whereas PageSize rejects them.
			if (startRecord == -1 || endRecord == -1)
			{
				return false;
			}
			return true;
		} 

		public virtual bool HasDeviceHostName()
		{
			// This check and the string checks after it call Equals on the property value, so they
			// need a non-null string; an empty string means the criterion is off.
			if (this.HostName.Equals(String.Empty) == true)
			{
				return false;
			}
			return true; 
		}
		public virtual bool HasDeviceModelName()
		{
			if (this.ModelName.Equals(String.Empty) == true)
			{
				return false;
			}
			return true;
		}
		public virtual bool HasDeviceFWVersion()
		{
			if (this.FWVersion.Equals(String.Empty) == true)
			{
				return false;
			}
			return true;
		}
		public virtual bool HasNetworkModelName()
		{
			if (this.NetworkModelName.Equals(String.Empty) == true)
			{
				return false;
			}
			return true;
		}
		public virtual bool HasNetworkFWVersion()
		{
			if (this.NetworkFWVersion.Equals(String.Empty) == true)
			{
				return false;
			}
			return true;
		}
		public virtual bool HasDeviceName()
		{
			if (this.DeviceName.Equals(String.Empty) == true)
			{
				return false;
			}
			return true; 
		}
		public virtual bool HasIpAddress()
		{
			if (this.IPAddress.Equals(String.Empty) == true)
			{
				return false;
			}
			return true; 
		}
		public virtual bool HasTaskStatusFilter()
		{
			// The default TaskStateFilter is pending, not none, so a new filter reports a task
			// status criterion; only an explicit none turns it off.
			if (this.TaskStateFilter == Common.TaskStateFilter.none)
			{
				return false;
			}
			return true; 
		}
		public virtual bool HasLastUsedPolicyName()
		{
			if (this.LastUsedPolicyName.Equals(String.Empty) == true)
			{
				return false;
			}
			return true; 
		}
		public virtual bool HasPolicyName()
		{
			// Reads the name through PolicyRef, so the result reflects whichever reference
			// AddPolicyRef, the PolicyRef setter or CopyFromVO last supplied.
			if (this.PolicyRef.PolicyName.Equals(String.Empty) == true)
			{
				return false;
			}
			return true; 
		}
		public virtual bool HasPolicyLabelName()
		{
			// Delegates the check to the label reference's own HasValidName.
			return this.policyLabelRef.HasValidName();
		}
	
		public virtual bool HasFeatureUsageName()
		{
			// Null and empty names both count as absent.
			return !String.IsNullOrEmpty(this.policyLabelRef.UsageReferenceName);
		}
		public virtual bool HasValidPolicyDatabaseID()
		{
			return policyRef.HasValidDatabaseID();
		}

		public virtual bool HasAssessmentFiltersExcludingNotAssessed()
		{
			// Combines the High/Medium/Low check with the Passed flag and leaves NotAssessed out;
			// HasAssessmentFilters below also counts NotAssessed.
			if (HasPLHighMediumLowAssessmentStatusFilters() || HasDevicePassStatusFilter())
			{
				return true;
			}
			return false;
		}
		public virtual bool HasAssessmentFilters()
		{
			if (HasPLHighMediumLowAssessmentStatusFilters() || HasDeviceNotAssessedOrPassStatusFilters())
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// True when any of device name, last used policy name or IP address is non-empty; host
		/// name is not included.
		/// </summary>
		public virtual bool HasIPAddressOrNameOrPolicyFilter()
		{
			if (HasDeviceName() || HasLastUsedPolicyName() || HasIpAddress())
			{
				return true;
			}
			return false;
		}

		public virtual bool HasCredentialSetFilter()
		{
			// Only Valid and Invalid count as a credential set criterion. The default all, like
			// any other value, means no criterion.
			if (this.credentialsSetFilter == Common.CredentialsSetFilter.Valid || 
				this.credentialsSetFilter == Common.CredentialsSetFilter.Invalid )
			{
				return true;
			}

			return false;
		}

		public virtual bool HasCredentialStateFilter()
		{
			// The three credential status flags default to true, meaning every status is included.
			// A criterion is reported as soon as any one of them is false.
			if (deviceCredentialsStatusInValid==true && deviceCredentialsStatusValid==true && deviceCredentialsStatusNotTried==true )
			{
				return false;
			}
			return true; 
		}

		public virtual bool HasTaskName()
		{
			// A null or empty task name returns false without throwing.
			if (this.taskName != null && this.taskName.Length > 0)
				return true;

			return false;
		}

		public virtual bool HasTasksPolicyName()
		{
			if (this.tasksPolicyName != null && this.tasksPolicyName.Length > 0)
				return true;

			return false;
		}

		public virtual bool HasIsManagedFilter()
		{
			// Only ManagedOnly and Unmanaged count; the default none returns false.
			if (this.isManagedFilter == Common.IsManagedFilter.ManagedOnly ||
				this.isManagedFilter == Common.IsManagedFilter.Unmanaged )
			{
				return true;
			}

			return false;
		}

		public virtual bool HasDeviceConnectivityStateFilter()
		{
			// Available, unAvailable and subnetMask count as a connectivity criterion; the default
			// none does not.
			if (this.deviceConnectivityStateFilter == Common.DeviceConnectivityStateFilter.Available || 
				this.deviceConnectivityStateFilter == Common.DeviceConnectivityStateFilter.unAvailable || 
				this.deviceConnectivityStateFilter == Common.DeviceConnectivityStateFilter.subnetMask)
			{
				return true;
			}

			return false;
		}

		public virtual bool HasIsDeviceSupportedFilter()
		{
			// The supported status flags start true, and clearing any one of them makes this
			// return true. For example, Error false with the other two true returns true.
			if (this.deviceSupportedStatusError == false || 
				this.deviceSupportedStatusSuccess == false ||
				this.deviceSupportedStatusNoInfo == false )
			{
				return true;
			}
			return false;
		}

		public virtual bool HasUIDeviceStatusFilter()
		{
			// Applies the same rule as the supported status check to the three UI status flags.
			if (this.deviceUIStatusError == false || this.deviceUIStatusSuccess == false || this.deviceUIStatusNoInfo == false)
			{
				return true;
			}

			return false;
		}

		public virtual bool HasUIDeviceExtendedStatusFilter()
		{
			// Reports a criterion when any extended UI status flag is false. All of them default
			// to true, so a new filter returns false.
			if (this.DeviceUIExtendedStatusSuccess == false
				|| this.DeviceUIExtendedStatusNoInformation == false
				|| this.DeviceUIExtendedStatusErrorNetworkConnection == false
				|| this.DeviceUIExtendedStatusErrorCredentialsFailedSNMP==false
				|| this.DeviceUIExtendedStatusErrorNotSupported==false
				|| this.DeviceUIExtendedStatusErrorEWS==false
				|| this.DeviceUIExtendedStatusErrorCredentialsFailedAdmin==false
				|| this.DeviceUIExtendedStatusErrorNotAuthorized==false
				|| this.DeviceUIExtendedStatusErrorLicenseRequired==false
				|| this.DeviceUIExtendedStatusError==false
				|| this.DeviceUIExtendedStatusErrorHostResolution==false
				|| this.DeviceUIExtendedStatusErrorNetworkConnection==false)
			{
				return true;
			}

			return false;
		}

		public virtual bool HasPolicyStateFilters()
		{
			// Only active and inactive count; the default all returns false.
			return  (policyStateFilter == Common.PolicyStateFilter.active  || policyStateFilter == Common.PolicyStateFilter.inactive);
		}

		public virtual bool HasPLHighMediumLowAssessmentStatusFilters()
		{
			// True if any of the three levels is on. All three default to true, so a new filter
			// returns true, and only turning all three off returns false.
			return high || medium || low;
		}

		public virtual bool HasTaskParentIDFilter()
		{
			// Any parent ID other than Guid.Empty is a criterion.
			return (this.taskParentID.Equals(Guid.Empty) == false);
		}
		public virtual bool HasIsDeviceAuthorizedFilter()
		{
			// Only Authorized and NotAuthorized count; the default none returns false.
			if (this.isDeviceAuthorizedFilter == Common.IsAuthorizedFilter.Authorized || 
				this.isDeviceAuthorizedFilter == Common.IsAuthorizedFilter.NotAuthorized )
			{
				return true;
			}

			return false;
		}
		public virtual bool HasDeviceWasHdapDiscoveredFilter()
		{
			// Only Yes and No count; the default none returns false.
			if (this.isDeviceHdapDiscoveredFilter == Common.IsHdapDiscoveredFilter.Yes || 
				this.isDeviceHdapDiscoveredFilter == Common.IsHdapDiscoveredFilter.No )
			{
				return true;
			}

			return false;
		}

		public virtual bool HasDeviceNotAssessedOrPassStatusFilters()
		{
			// True when Passed or NotAssessed is on; both default to true.
			return HasDevicePassStatusFilter() || notAssessed;
		}
		public virtual bool HasDevicePassStatusFilter()
		{
			return passed;
		}
		public virtual bool HasPagingFilter()
		{
			// A page size of zero still counts, so StartRecord 5 and EndRecord 5 give a paging
			// filter of size 0; only the -1 result from PageSize means no paging.
			if (PageSize() >= 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns EndRecord minus StartRecord, or -1 when either bound is -1 or otherwise
		/// negative, or when the end comes before the start. For example, StartRecord 10 and
		/// EndRecord 30 give 20, while StartRecord 30 and EndRecord 10 give -1. The end is not
		/// counted inclusively, so 10 to 30 yields 20, not 21.
		/// </summary>
		public virtual int PageSize()
		{
			if (StartRecord == -1 || EndRecord == -1 ||
				EndRecord < 0 || StartRecord < 0 || EndRecord < StartRecord)
			{
				return -1;
			}

			return EndRecord - StartRecord;
		}
		public virtual bool HasTaskIDs()
		{
			if ( taskIDs.Count == 0 )
			{
				return false;
			}

			return true;
		}
		public virtual bool HasAssessmentAndPolicyUniqueIDs()
		{
			if ( assessmentAndPolicyUniqueIDs.Count == 0 )
			{
				return false;
			}

			return true;
		}
		public virtual bool OnlyIncludeCurrentRecommendations
		{
			get { return onlyIncludeCurrentRecommendations; }
			set { onlyIncludeCurrentRecommendations = value; }
		}
		public virtual bool HasRecommenadationStateFilter() 
		{
			// The default ImplementedAndNotImplemented and PartiallyImplemented both mean no
			// criterion, and any other value means there is one.
			if (this.recommendationStateFilter == RecommendationStateFilter.ImplementedAndNotImplemented ||
				this.recommendationStateFilter == RecommendationStateFilter.PartiallyImplemented ) 
			{
				return false;
			}
			return true;
		}

		public virtual void ClearAssessmentAndPolicyUniqueIDs()
		{
			assessmentAndPolicyUniqueIDs.Clear();
		}
		/// <summary>
		/// Performs the same test as HasAssessmentAndPolicyUniqueIDs.
		/// </summary>
		public virtual bool HasUniqueIDs()
		{
			if (assessmentAndPolicyUniqueIDs.Count > 0)
			{
				return true;
			}
			return false;
		}

        #region Properties

        /// <summary>
        /// ID is the only value that Equals and GetHashCode use.
        /// </summary>
        public virtual System.Guid ID
		{
			get { return this.id; }
			set { this.id = value; }
		}

        public virtual System.Guid TaskParentID
		{
			get { return this.taskParentID; }
			set { this.taskParentID = value; }
		}

        public virtual  long DBVersion
		{
			get { return this.dbVersion; }
			set { this.dbVersion = value; }
		}

        public virtual  Common.State State
		{
			get { return this.state; }
			set { this.state = value; }
		}

        public virtual PolicyReference PolicyRef
		{
			get { return this.policyRef; }
			set { this.policyRef = value; }
		}
        public virtual DeviceReference DeviceRef
		{
			get { return this.deviceRef; }
			set { this.deviceRef = value; }
		}
		public virtual PolicyLabelReference PolicyLabelRef
        {
            get { return this.policyLabelRef; }
            set { this.policyLabelRef = value; }
        }
        public virtual System.DateTime StartTime
		{
			get { return this.startTime; }
			set { this.startTime = value; }
		}

        public virtual System.DateTime EndTime
		{
			get { return this.endTime; }
			set { this.endTime = value; }
		}

        public virtual int NumberOfRecords
		{
			get { return this.numberOfRecords; }
			set { this.numberOfRecords = value; }
		}

        public virtual int StartRecord
		{
			get { return this.startRecord; }
			set { this.startRecord = value; }
		}

        public virtual int EndRecord
        {
            get { return this.endRecord; }
            set { this.endRecord = value; }
        }

        /// <summary>
        /// The setter replaces the list object itself. CopyFrom and CopyFromVO later clear and
        /// refill whichever list is current, so a list passed in here is changed by a later copy.
        /// </summary>
        public virtual System.Collections.Generic.IList<SortFilter> SortFilters
		{
			get { return this.sortFilters; }
			set { this.sortFilters = value; }
		}

	    /// <summary>
	    /// Has no backing field of its own: it reads and writes PolicyName on the current policy
	    /// reference. The value therefore changes when PolicyRef is replaced, and writes reach any
	    /// other holder of that reference object.
	    /// </summary>
	    public virtual string PolicyName
	    {
	        get { return this.policyRef.PolicyName; }
		    set { this.policyRef.PolicyName = TruncateString(80, value, true, "QueryFilter - PolicyName"); }
	    }

		public virtual string TaskName
		{
			get { return this.taskName; }
			set { this.taskName = TruncateString(80, value, true, "QueryFilter - TaskName "); }
		}

		public virtual string TasksPolicyName
		{
			get { return this.tasksPolicyName; }
			set { this.tasksPolicyName = TruncateString(80, value, true, "QueryFilter - TasksPolicyName "); }
		}
		public virtual string ModelName
		{
			get { return this.modelName; }
			set	{ this.modelName = TruncateString(256, value, false, "QueryFilter - modelName"); }
		}
		public virtual string NetworkModelName
		{
			get { return this.networkModelName; }
			set	{ this.networkModelName = TruncateString(256, value, false, "QueryFilter - NetworkModelName"); }
		}
		public virtual string NetworkFWVersion
		{
			get { return this.networkFWVersion; }
			set	{ this.networkFWVersion = TruncateString(80, value, false, "QueryFilter - networkFWVersion"); }
		}
		public virtual string FWVersion
		{
			get { return this.fwVersion; }
			set	{ this.fwVersion = TruncateString(80, value, false, "QueryFilter - FWVersion"); }
		}

        public virtual string QueryName
        {
            get { return this.queryName; }
            set { this.queryName = TruncateString(80, value, true, "QueryFilter - QueryName "); }
        }

		public virtual string GroupName
		{
			get { return this.groupName; }
			set	{ this.groupName = TruncateString(256, value, true, "QueryFilter - GroupName");}
		}

        public virtual Guid GroupID
		{
			get { return this.groupID; }
			set { this.groupID = value; }
		}

		/// <summary>
		/// The setter swaps the whole dictionary. AddDeviceID works on the field and AddDevice on
		/// the property, and both see the swapped dictionary because the property writes the field.
		/// </summary>
		public virtual IDictionary<Guid, DBNodeIdenity> DeviceIDs
		{
			get { return this.deviceIDs; }
			set { this.deviceIDs = value; }
		}
		
		public virtual IList<Guid> PolicyIDs
		{
			get { return this.policyIDs; }
			set { this.policyIDs = value; }
		}

		public virtual Common.PolicyStateFilter PolicyStateFilter
		{
			get { return this.policyStateFilter; }
			set { this.policyStateFilter = value; }
		}

		public virtual Common.TaskStateFilter TaskStateFilter
		{
			get { return this.taskStateFilter; }
			set { this.taskStateFilter = value; }
		}
 		public virtual bool High
		{
			get { return high; }
			set { high = value; }
		}

		public virtual bool Medium
		{
			get { return medium; }
			set { medium = value; }
		}

		public virtual bool Low
		{
			get { return low; }
			set	{ low = value; }
		}
		public virtual bool NotAssessed
		{
			get { return notAssessed; }
			set { notAssessed = value; }
		}

		public virtual bool Passed
		{
			get { return passed; }
			set { passed = value; }
		}
		public virtual string IPAddress
		{
			get { return ipAddress; }
			set	{ this.ipAddress = TruncateString(256, value, true, "QueryFilterDevice - IPAddress"); }
		}
		public virtual string HostName
		{
			get { return hostName; }
			set	{ this.hostName = TruncateString(256, value, false, "QueryFilterDevice - hostname"); }
		}
		public virtual string LastUsedPolicyName
		{
			get { return lastUsedPolicyName; }
			set	{  this.lastUsedPolicyName = TruncateString(80, value, true, "QueryFilterDevice - LastUsedPolicyName"); }
		}


		public virtual System.Guid AssessmentResultDBRef
		{
			get { return this.assessmentResultDBRef; }
			set { this.assessmentResultDBRef = value; }
		}

        public virtual IList<System.Guid> AssessmentAndPolicyUniqueIDs
		{
			get { return this.assessmentAndPolicyUniqueIDs; }
			set { this.assessmentAndPolicyUniqueIDs = value; }
		}

		public virtual IList<System.Guid> TaskIDs
		{
			get { return this.taskIDs; }
			set { this.taskIDs = value; }
		}

        public virtual Common.RecommendationStateFilter RecommendationStateFilter
        {
            get { return this.recommendationStateFilter; }
            set { this.recommendationStateFilter = value; }
        }

		public virtual string AssessmentName
		{
			get { return assessmentName; }
			set	{ this.assessmentName = TruncateString(80, value, true, "QueryFilterAssessmentResult - AssessmentName"); }
		}

		public virtual Common.CredentialsSetFilter CredentialsSetFilter
		{
			get { return credentialsSetFilter; }
			set { credentialsSetFilter = value; }
		}
		public virtual Common.IsManagedFilter IsManagedFilter
		{
			get { return isManagedFilter; }
			set { isManagedFilter = value; }
		}

		public virtual Common.DeviceConnectivityStateFilter DeviceConnectivityStateFilter
		{		
			get { return deviceConnectivityStateFilter; }
			set { deviceConnectivityStateFilter = value; }
		}

		public virtual bool DeviceUIStatusError
		{
			get { return deviceUIStatusError; }
			set { deviceUIStatusError = value; }
		}
		public virtual bool DeviceUIStatusSuccess
		{
			get { return deviceUIStatusSuccess; }
			set { deviceUIStatusSuccess = value; }
		}
		public virtual bool DeviceUIStatusNoInfo
		{
			get { return deviceUIStatusNoInfo; }
			set { deviceUIStatusNoInfo = value; }
		}

		public virtual Common.IsAuthorizedFilter IsDeviceAuthorizedFilter
		{
			get { return isDeviceAuthorizedFilter; }
			set { isDeviceAuthorizedFilter = value; }
		}

		public virtual Common.IsHdapDiscoveredFilter IsDeviceHdapDiscoveredFilter
		{
			get { return isDeviceHdapDiscoveredFilter; }
			set { isDeviceHdapDiscoveredFilter = value; }
		}
		public virtual bool DeviceCredentialsStatusInValid
		{
			get { return deviceCredentialsStatusInValid; }
			set { deviceCredentialsStatusInValid = value; }
		}
		public virtual bool DeviceCredentialsStatusValid
		{
			get { return deviceCredentialsStatusValid; }
			set { deviceCredentialsStatusValid = value; }
		}
		public virtual bool DeviceCredentialsStatusNotTried
		{
			get { return deviceCredentialsStatusNotTried; }
			set { deviceCredentialsStatusNotTried = value; }
		}

		public virtual bool DeviceSupportedStatusError
		{
			get { return deviceSupportedStatusError; }
			set { deviceSupportedStatusError = value; }
		}
		public virtual bool DeviceSupportedStatusSuccess
		{
			get { return deviceSupportedStatusSuccess; }
			set { deviceSupportedStatusSuccess = value; }
		}
		public virtual bool DeviceSupportedStatusNoInfo
		{
			get { return deviceSupportedStatusNoInfo; }
			set { deviceSupportedStatusNoInfo = value; }
		}

		public virtual bool DeviceUIExtendedStatusSuccess
		{
			get { return deviceUIExtendedStatusSuccess; }
			set { deviceUIExtendedStatusSuccess = value; }
		}

		public virtual bool DeviceUIExtendedStatusNoInformation
		{
			get { return deviceUIExtendedStatusNoInformation; }
			set { deviceUIExtendedStatusNoInformation = value; }
		}
		public virtual bool DeviceUIExtendedStatusErrorNetworkConnection
		{
			get { return deviceUIExtendedStatusErrorNetworkConnection; }
			set { deviceUIExtendedStatusErrorNetworkConnection = value; }
		}

		public virtual bool DeviceUIExtendedStatusErrorCredentialsFailedSNMP
		{
			get { return deviceUIExtendedStatusErrorCredentialsFailedSNMP; }
			set { deviceUIExtendedStatusErrorCredentialsFailedSNMP = value; }
		}
		public virtual bool DeviceUIExtendedStatusErrorNotSupported
		{
			get { return deviceUIExtendedStatusErrorNotSupported; }
			set { deviceUIExtendedStatusErrorNotSupported = value; }
		}
		public virtual bool DeviceUIExtendedStatusErrorEWS
		{
			get { return deviceUIExtendedStatusErrorEWS; }
			set { deviceUIExtendedStatusErrorEWS = value; }
		}
		public virtual bool DeviceUIExtendedStatusErrorCredentialsFailedAdmin
		{
			get { return deviceUIExtendedStatusErrorCredentialsFailedAdmin; }
			set { deviceUIExtendedStatusErrorCredentialsFailedAdmin = value; }
		}
		public virtual bool DeviceUIExtendedStatusErrorNotAuthorized
		{
			get { return deviceUIExtendedStatusErrorNotAuthorized; }
			set { deviceUIExtendedStatusErrorNotAuthorized = value; }
		}
		public virtual bool DeviceUIExtendedStatusErrorLicenseRequired
		{
			get { return deviceUIExtendedStatusErrorLicenseRequired; }
			set { deviceUIExtendedStatusErrorLicenseRequired = value; }
		}
		public virtual bool DeviceUIExtendedStatusError
		{
			get { return deviceUIExtendedStatusError; }
			set { deviceUIExtendedStatusError = value; }
		}
		public virtual bool DeviceUIExtendedStatusErrorHostResolution
		{
			get { return deviceUIExtendedStatusErrorHostResolution; }
			set { deviceUIExtendedStatusErrorHostResolution = value; }
		}
        #endregion

        #region Private Data

        /// <summary>
        /// dbVersion changes only through the DBVersion setter or when a copy method is asked to
        /// copy the version.
        /// </summary>
        private long dbVersion = 0; 
		private Guid id = Guid.Empty;
		private Guid assessmentResultDBRef;
        private Common.State state = Common.State.active;
		private string queryName = String.Empty;
		private PolicyReference policyRef = new PolicyReference();	
		private DeviceReference deviceRef = new DeviceReference();	
		private PolicyLabelReference policyLabelRef = new PolicyLabelReference();	
		/// <summary>
		/// MaxValue marks an unset time for HasTimeRange.
		/// </summary>
		private System.DateTime startTime = DateTime.MaxValue;
		private System.DateTime endTime = DateTime.MaxValue;
		/// <summary>
		/// -1 marks an unset count or bound; HasStartEndRecordRange and PageSize test for it.
		/// </summary>
		private int numberOfRecords = -1;
		private int startRecord = -1;
		private int endRecord = -1;
		private IList<SortFilter> sortFilters = new List<SortFilter>();
		private string groupName = String.Empty;
		private Guid groupID = Guid.Empty;
		private IDictionary<Guid, DBNodeIdenity> deviceIDs = new Dictionary<Guid, DBNodeIdenity>();
		private IList<Guid> policyIDs = new List<Guid>();
		private Common.PolicyStateFilter policyStateFilter = Common.PolicyStateFilter.all;
		/// <summary>
		/// Defaults to pending, so HasTaskStatusFilter returns true on a new filter.
		/// </summary>
		private Common.TaskStateFilter taskStateFilter = Common.TaskStateFilter.pending;
		private System.Guid taskParentID = Guid.Empty;
		private string taskName = String.Empty;
		private string tasksPolicyName = String.Empty;
		/// <summary>
		/// The severity and result flags start true, which
		/// HasPLHighMediumLowAssessmentStatusFilters and HasDeviceNotAssessedOrPassStatusFilters
		/// read as on.
		/// </summary>
		private bool high = true;
		private bool medium = true;
		private bool low = true;
		private bool notAssessed = true;
		private bool passed = true;
		private string ipAddress = String.Empty;
		private string lastUsedPolicyName = String.Empty;
		private string hostName = String.Empty;
		private string deviceName = String.Empty;

		private string modelName = String.Empty;
		private string fwVersion = String.Empty;
		
		private string networkModelName = String.Empty;
		private string networkFWVersion = String.Empty;
		private Common.CredentialsSetFilter credentialsSetFilter = Common.CredentialsSetFilter.all;
		private Common.IsManagedFilter isManagedFilter = Common.IsManagedFilter.none; 	
		private Common.DeviceConnectivityStateFilter deviceConnectivityStateFilter = Common.DeviceConnectivityStateFilter.none;
		private Common.IsAuthorizedFilter isDeviceAuthorizedFilter = Common.IsAuthorizedFilter.none;
		private Common.IsHdapDiscoveredFilter isDeviceHdapDiscoveredFilter = Common.IsHdapDiscoveredFilter.none;
		/// <summary>
		/// All status flags start true, which is the state in which the matching Has... checks
		/// report no criterion; clearing any one of them turns that check on.
		/// </summary>
		private bool deviceUIStatusError = true; 
		private bool deviceUIStatusSuccess = true;
		private bool deviceUIStatusNoInfo = true;
		private bool deviceUIExtendedStatusSuccess = true;
		private bool deviceUIExtendedStatusNoInformation = true; 
		private bool deviceUIExtendedStatusErrorNetworkConnection = true; 
		private bool deviceUIExtendedStatusErrorCredentialsFailedSNMP=true;
		private bool deviceUIExtendedStatusErrorNotSupported=true;
		private bool deviceUIExtendedStatusErrorEWS=true;
		private bool deviceUIExtendedStatusErrorCredentialsFailedAdmin=true;
		private bool deviceUIExtendedStatusErrorNotAuthorized=true;
		private bool deviceUIExtendedStatusErrorLicenseRequired=true;
		private bool deviceUIExtendedStatusError=true;
		private bool deviceUIExtendedStatusErrorHostResolution=true;
		private bool deviceCredentialsStatusInValid = true;
		private bool deviceCredentialsStatusValid = true;
		private bool deviceCredentialsStatusNotTried = true;
		private bool deviceSupportedStatusError=true;
		private bool deviceSupportedStatusSuccess=true;
		private bool deviceSupportedStatusNoInfo=true;
        /// <summary>
        /// Defaults to one of the two values that HasRecommenadationStateFilter treats as no
        /// criterion.
        /// </summary>
        private Common.RecommendationStateFilter recommendationStateFilter = Common.RecommendationStateFilter.ImplementedAndNotImplemented;
        private IList<Guid> assessmentAndPolicyUniqueIDs = new List<Guid> ();
		private IList<Guid> taskIDs = new List<Guid>();

        /// <summary>
        /// Defaults to true, and both copy methods carry it over.
        /// </summary>
        private bool onlyIncludeCurrentRecommendations = true;
		private string assessmentName = String.Empty;

        #endregion

    }
}
