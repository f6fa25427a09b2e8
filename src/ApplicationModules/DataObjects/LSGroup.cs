using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Collections;
using LocksmithCore;
using Common;

namespace DataObjects
{
	/// <summary>
	/// A node in a tree.
	/// </summary>
	public class LSGroup : BaseDataObjects
	{
		/// <summary>
		/// The logger.
		/// </summary>
		public static readonly log4net.ILog logger = log4net.LogManager.GetLogger("Locksmith");
        /// <summary>
        /// GroupID is the key that Find matches and children are walked by. ID is what Equals,
        /// GetHashCode and the stale-data reload use, so the two can differ.
        /// </summary>
        private Guid groupID = Guid.Empty;                                          // The group ID
		private Common.State state = Common.State.Valid;						        // VALID/INCOMPLETE/DELETED/ISNEW/ISDIRTY.
		private Guid id;
		private long dbVersion;
		private string name = string.Empty;										// The name to display, or for compares
		private string parentName = string.Empty;								// The parent's name
		private Guid parentID = Guid.Empty;										// The parent's ID.  Used as minimum data to move a device group to another device group.
		private IDictionary<Guid, LSGroup> children = new Dictionary<Guid, LSGroup>();	// The children
		private GroupType groupType;
		private bool isFound;													// used in group merge
		private bool needsToBeDeleted;											// used in group merge
        private bool isAutoGroup;                                               // is auto group
		private QueryFilterDevice filter = new QueryFilterDevice();				// execute this query to get the list of devices assigned to the group
        private string filterValue = string.Empty;                              // the filter criteria

		/// <summary>
		/// Initializes a new instance of the <see cref="LSGroup"/> class.
		/// </summary>
		public LSGroup() : base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LSGroup"/> class.
		/// </summary>
		/// <param name="o">The o.</param>
		public LSGroup(LSGroup o) : this()
		{
			// Copies ID, DBVersion and GroupID, and deep-copies every child. The new object shares
			// no child instances with o.
			this.CopyFrom(o, true, true);
		}

		/// <summary>
		/// ID is left at its default, Guid.Empty. Only GroupID is assigned here.
		/// </summary>
		public LSGroup(GroupType groupType_in, string name_in, Guid parentGroupID,
            string parentName_in, BusinessObjects.QueryFilterDeviceVO filterVO,
            bool synchFilterAndGroupNameAndID, bool isAutoGroup_in = false, string filterCriteria = null)
		{
			Name = name_in;
			GroupType = groupType_in;
			// A new GroupID is made on every call, so two groups built from the same arguments
			// never share one.
			GroupID = Guid.NewGuid();		
			State = Common.State.Valid;
			ParentID = parentGroupID;
			ParentName = parentName_in;

			// This writes into the caller's filterVO. It must follow the GroupID and Name
			// assignments, or the VO would get Guid.Empty and the untruncated name.
			if(synchFilterAndGroupNameAndID)
			{
				// useful when creating a new group to set the groupID value
				filterVO.GroupID = GroupID;
				filterVO.GroupName = Name;
			}

			filter.CopyFromVO(filterVO, true, true);
			isAutoGroup = isAutoGroup_in;
            // A null filterCriteria replaces the string.Empty default, so FilterValue can be null.
            FilterValue = filterCriteria;
		}
		/// <summary>
		/// Deletes the node and all children and save the group tree node.
		/// </summary>
		/// <param name="node">The node to delete.</param>
		public void DeleteNodeAndAllChildrenAndSave(LSGroup node)
		{
			try
			{
				LocksmithLog.ServiceLogger.Debug("LSGroup  - DeleteNodeAndAllChildrenAndSave - for group: "+
					node.name);
				// Children are deleted and saved before their parent. Children not in State.Valid
				// are not recursed or saved, but the Clear below still drops them from this node.
				foreach (KeyValuePair<Guid, LSGroup> pair in node.Children)
				{
					if(pair.Value.State == Common.State.Valid)
					{
						DeleteNodeAndAllChildrenAndSave(pair.Value);
					}
				}
				// Clearing parentID and state before Save means the stored row ends up detached
				// and marked deleted.
				node.parentID = Guid.Empty;
				node.state = Common.State.Deleted;
                DataObjectsHelper dataObjectsHelper = new DataObjectsHelper();

                // Change the group name so that it can be used again and re-use the name with a new ID
                node.Name = dataObjectsHelper.CreateDeletedName(node.Name, 256);
                // The clear runs only after the recursion has finished walking this dictionary.
                node.Children.Clear();
				// Goes through the stale-data retry path. If a later save throws, the children
				// saved earlier stay deleted.
				node.Save();
			}
			catch(ExceptionDatabaseConnection)
			{
				throw;
			}
			catch(ExceptionDatabaseFull)
			{
				throw;
			}
			catch(Exception e)
			{
				// Connection and database-full errors are rethrown without this warning. Every
				// other exception is logged first and then rethrown.
				LocksmithLog.ServiceLogger.Warn("Warning - DeleteNodeAndAllChildrenAndSave - Error: "+  e.Message);
				throw;
			}
		}

		/// <summary>
		/// Inits for group merge.
		/// </summary>
		/// <param name="node">The node.</param>
		public void InitForGroupMerge(LSGroup node)
		{
			foreach (KeyValuePair<Guid, LSGroup> pair in node.Children)
			{
                // Only descendants are reset. The node passed in keeps its own IsFound and
                // NeedsToBeDeleted.
                InitForGroupMerge(pair.Value);
                pair.Value.IsFound = false;
                pair.Value.NeedsToBeDeleted = false;
			}
		}

        /// <summary>
        /// Inits for device merge.
        /// </summary>
		public void InitForDeviceMerge()
		{
			Filter.ClearForDeviceIDsMerge();
		}

        /// <summary>
        /// Finds the LS groups.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="allNodes">All nodes.</param>
		public void FindAllLSGroups(LSGroup node, ref IList<LSGroup> allNodes)
		{
            // Pre-order: a node is added before its children. Siblings follow dictionary
            // enumeration order. allNodes must not be null.
            allNodes.Add(node); 
            foreach (KeyValuePair<Guid, LSGroup> pair in node.Children)
            {
                FindAllLSGroups(pair.Value, ref allNodes);
            }
		}
		/// <summary>
		/// Find a group and it's parent given it's ID
		/// </summary>
		/// <param name="targetID"></param>
		/// <param name="rootnode"></param>
		/// <param name="parent"></param>
		/// <param name="target"></param>
		/// <returns></returns>
		public bool FindLSGroupAndParent(Guid targetID, 
			LSGroup rootnode,
			out LSGroup parent,
			out LSGroup target)
		{			
			bool result;
			// Depth-first, and the first match wins. parent is null both when nothing matches and
			// when rootnode itself is the target.
			if (!(result = Find(targetID, rootnode, out parent, out target)))
			{
				parent = null;
				target = null;
			}
			return result;
		}

        /// <summary>
        /// Finds the specified target ID.
        /// </summary>
        /// <param name="targetID">The target ID.</param>
        /// <param name="node">The node.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="target">The target.</param>
        /// <returns></returns>
		private bool Find(Guid targetID, 
			LSGroup node,
			out LSGroup parent,
			out LSGroup target)
		{			
			// The node's own ID is checked first, so a match at the top returns a null parent.
			if(node.GroupID.Equals(targetID))
			{
				target = node;
				parent = null;
				return true;
			}
			foreach (KeyValuePair<Guid, LSGroup> pair in node.Children)
			{
				if(pair.Value.GroupID.Equals(targetID))
				{
					target = pair.Value;
					parent = node;
					return true;
				}
				else if(Find(targetID, pair.Value, out parent, out target))
					return true;
			}
			parent = null;
			target = null;
			return false;
		}

        /// <summary>
        /// Finds the specified node name.
        /// </summary>
        /// <param name="nodeName">Name of the node.</param>
        /// <param name="node">The node.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="target">The target.</param>
        /// <returns></returns>
		private bool Find(String nodeName, 
			LSGroup node,
			out LSGroup parent,
			out LSGroup target)
		{			
			// Ordinal, case-insensitive. With duplicate names, the first in depth-first order is
			// returned.
			if(node.Name.Equals(nodeName, StringComparison.OrdinalIgnoreCase))
			{
				target = node;
				parent = null;
				return true;
			}
			foreach (KeyValuePair<Guid, LSGroup> pair in node.Children)
			{
				if(pair.Value.Name.Equals(nodeName, StringComparison.OrdinalIgnoreCase))
				{
					target = pair.Value;
					parent = node;
					return true;
				}
				else if(Find(nodeName, pair.Value, out parent, out target))
					return true;
			}
			parent = null;
			target = null;
			return false;
		}

		/// <summary>
		/// Find the query filter of a group given the group's ID
		/// </summary>
		/// <param name="groupID"></param>
		/// <param name="lsNode"></param>
		/// <param name="filter"></param>
		/// <returns></returns>
		public bool FindQueryFilterForGroup(Guid groupID, LSGroup lsNode, 
			out QueryFilterDevice filter)
		{			
			LSGroup target = new LSGroup(); 
			LSGroup parent = new LSGroup();
            bool found = false;

			if (lsNode.Find(groupID, lsNode, out parent, out target ))
			{
                found = true;
			}
            
            if (found == true)
            {
                // Returns the group's own filter instance, not a copy. Changes through it alter
                // the tree.
                filter = target.filter;
                return true;
            }
            
            filter = null;
            return false;
		}
		#region IStateData Members

		/// <summary>
		/// Sets various members to be a copy of equivalent fields in the given object.
		/// </summary>
		/// <param name="o">The object from which to copy.</param>
		/// <param name="copyVersionFlag">If true, copy.Version to this.Version.</param>
		public virtual void CopyFrom(LSGroup o, bool copyVersionFlag)
		{
			CopyFrom(o, copyVersionFlag, true);
		}
		/// <summary>
		/// Children are cleared first, so the copy replaces them rather than merging. o must not be
		/// this instance, or the clear empties the source before it is read.
		/// </summary>
		public virtual void CopyFrom(LSGroup o, bool copyVersionFlag, bool copyIDFlag)
		{
			if(copyIDFlag)
				id = o.ID;
			if(copyVersionFlag)
				dbVersion = o.DBVersion;
			groupID = o.GroupID;
			state = o.State;
			name = o.Name;
			parentName = o.ParentName;
			parentID = o.ParentID;
			groupType = o.GroupType;
			isFound = o.IsFound;
			needsToBeDeleted = o.NeedsToBeDeleted;
			isAutoGroup = o.IsAutoGroup;
			filterValue = o.FilterValue;
			// The filter is copied in place. The existing QueryFilterDevice instance is kept.
			filter.CopyFrom(o.Filter, copyVersionFlag);

			children.Clear();

			LSGroup child;
			foreach (KeyValuePair<Guid, LSGroup> pair in o.Children)
			{
				child = new LSGroup();
				// Nested children always copy ID and DBVersion, whatever flags this call received.
				child.CopyFrom(pair.Value, true);
				children.Add(pair.Key, child);
			}
		}
		#endregion

		public bool FindLSGroupByName(
			String nodeName,
			LSGroup rootnode,
			out LSGroup parent,
			out LSGroup target)
		{			
			bool result = false;
			// Same case-insensitive, first-match rule as the name search.
			if (!(result = Find(nodeName, rootnode, out parent, out target)))
			{
				parent = null;
				target = null;
			}
			return result;
		}

		public LSGroup(BusinessObjects.LSGroupVO o) : this()
		{
			CopyFromVO(o, true, true, true);
		}

		public bool TestRemoveDevice(Guid deviceID)
		{
			return Filter.TestRemoveDeviceID (deviceID);
		}

        public bool RemoveDevice(Guid deviceID)
        {
            return Filter.RemoveDeviceID(deviceID);
        }


        public void RemoveDevices()
        {
            // Clears the filter's list directly rather than going through RemoveDeviceID.
            Filter.DeviceIDs.Clear();
        }

        public bool AddDevice(Guid deviceID)
        {
            return Filter.AddDeviceID(deviceID);
        }

		#region IStateData Members
		/// <summary>
		/// GroupID is always overwritten. State, parent, type and children are untouched, and the
		/// name changes only when copyName is true.
		/// </summary>
		public virtual void CopyFromUI(BusinessObjects.LSGroupVO o, 
                                        bool copyName,
                                        bool copyFilterIDFlag, 
			                            bool copyFilterVersionFlag
            )
		{
			groupID = o.ID;
            if (copyName == true)
            {
                name = o.Name;
            }
			filter.CopyFromVO(o.FilterVO, copyFilterIDFlag, copyFilterVersionFlag);
		}

		/// <summary>
		/// copyIDFlag sets GroupID, not ID. IsAutoGroup, FilterValue and Children are not copied,
		/// and the merge flags are always reset.
		/// </summary>
		public virtual void CopyFromVO(BusinessObjects.LSGroupVO o, 
			bool copyIDFlag, 
			bool copyVersionFlag,
			bool copyGroupType)
		{		
			if(copyIDFlag)
                groupID = o.ID;
			if(copyVersionFlag)
				dbVersion = o.DBVersion;
			if(copyGroupType)
				groupType = o.GroupType;
			state = o.State;
			name = o.Name;
			parentName = o.ParentName;
			parentID = o.ParentID;
			isFound = false;
			needsToBeDeleted = false;
			filter.CopyFromVO(o.FilterVO, copyIDFlag, copyVersionFlag);
		}
		#endregion

		#region Object overrides
		/// <summary>
		/// Returns a hash code for this object.
		/// </summary>
		/// <returns>The hash code.</returns>
		public override int GetHashCode()
		{
			// Equality and hashing use ID, not GroupID. Groups whose ID was never set all share
			// Guid.Empty and compare equal.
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

			if (!ID.Equals(((LSGroup) o).ID)) return false;

			return true;
		}
		#endregion

        /// <summary>
        /// Returns null if the stored group was found deleted. After a retry it returns the
        /// reloaded instance, not this one.
        /// </summary>
        public object SaveWithReturn()
        {
            return this.Save(this, 0);
        }
        
        /// <summary>
        /// Saves this instance.
        /// </summary>
		public override void Save()
		{						
            LocksmithLog.ServiceLogger.Debug("LSGroup save: " + this.Name);
			this.Save(this, 0);
		}
		#region BaseDataObjects methods

		/// <summary>
		/// Saves the specified object.
		/// </summary>
		/// <param name="o">The object.</param>
		/// <param name="cnt">The cnt.</param>
		public virtual object Save(DataObjects.LSGroup o, int cnt)
		{
			try 
			{
				base.Save(o);
				if(cnt > 0)
				{
					string message = "*** Successful recovered from Database Stale Data error - saving LSGroup: " + o.name;
					LocksmithLog.ServiceLogger.Debug(message);
				}
                return o;
			}
			catch (ExceptionDatabaseStaleData e)
			{
				o.DB = new DBSession();
				if(cnt < 2)
				{
                    string stringToLog = "Warning - Database Stale Data error saving LSGroup object :" + o.ID.ToString() +
						": to database (Retry# " + cnt.ToString() + ") Reason: " + e.Message;
					LocksmithLog.ServiceLogger.Warn(stringToLog);
					LSGroup dbVersionObj = 
                        (LSGroup) DataObjects.BaseDataObjects.Get(o.ID, typeof(DataObjects.LSGroup));

                    // If the stored copy is Deleted or Invalid, the changes are dropped and null
                    // is returned instead of throwing.
                    if (dbVersionObj.State != Common.State.Deleted && dbVersionObj.State != Common.State.Invalid)
                    {
                        // ID and DBVersion are not copied, so the retry writes with the stored
                        // version just loaded.
                        dbVersionObj.CopyFrom(o, false, false);
                        // Save() ignores this result, so after a recovered retry this instance
                        // still carries its old DBVersion.
                        return Save(dbVersionObj, cnt += 1);
                    }
                    else
                    {
                        LocksmithLog.ServiceLogger.Warn("*** Trying to save a group that was deleted by someone else skipping save: " + o.Name);
                        return null;
                    }
				}
				else
				{
                    String stringToLog = "Error saving LSGroup object :" + o.ID.ToString() + 
                        ": to database - Exception Database Stale Data.  Reason: " + e.Message;
                    LocksmithLog.ServiceLogger.Error(stringToLog);
					System.Diagnostics.EventLog.WriteEntry("IXVEVO JetAdvantage Security Manager", 
						stringToLog, System.Diagnostics.EventLogEntryType.Error);
                    throw;
				}
			}
		}

        /// <summary>
        /// Is it a root group?
        /// </summary>
        /// <returns></returns>
		public virtual bool IsRootGroup()
		{
			switch(this.groupType)
			{
				case Common.GroupType.RootDeviceGroup:
				case Common.GroupType.RootUserGroup:
					return true;
				default:
					return false;
			}
		}
        /// <summary>
        /// Report us being able to add subgroups based on the type of group being added.
        /// </summary>
        /// <returns></returns>
		public virtual bool CanAddSubGroups()
		{
			// Only the root user group refuses subgroups. The root device group and every non-root
			// type allow them.
			switch(this.groupType)
			{
				case Common.GroupType.RootUserGroup:
					return false;
				default:
					return true;
			}
		}

		public virtual bool CanAddAutoGroup()
		{
			// Only the root device group can take an auto group.
			switch(this.groupType)
			{
                case Common.GroupType.RootUserGroup:
					return false;
                case Common.GroupType.RootDeviceGroup:
                    return true;
				default:
					return false;
			}
		}

		public virtual bool CanDelete()
		{
			// Root groups can never be deleted.
			switch(this.groupType)
			{
				case Common.GroupType.RootDeviceGroup:
				case Common.GroupType.RootUserGroup:
					return false;
				default:
					return true;
			}
		}

        #endregion
		#region Properties
		public virtual Guid GroupID
		{
			get
			{
				return groupID;
			}
			set
			{
				groupID = value;
			}
		}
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
		public virtual string Name
		{
			get 
			{
				return name;
			}
			set
			{
                // TruncateString is passed a limit of 256, matching the limit given to
                // CreateDeletedName.
                name = TruncateString(256, value, false, "LSGroup - name");
			}
		}
        public virtual GroupType GroupType
		{
			get
			{
				return groupType;
			}
			set
			{
				groupType = value;
			}
		}
		public virtual bool IsFound
		{
			get
			{
				return isFound;
			}
			set
			{
				isFound = value;
			}
		}
		public virtual bool NeedsToBeDeleted
		{
			get
			{
				return needsToBeDeleted;
			}
			set
			{
				needsToBeDeleted = value;
			}
		}
		public virtual IDictionary<Guid, LSGroup> Children
		{
			get
			{
				return children;
			}
			set
			{
				// Replaces the reference. CopyFrom instead clears the current dictionary in place,
				// which anyone holding it will see.
				children = value;
			}
		}
		public virtual QueryFilterDevice Filter
		{
			get
			{
				return filter;
			}
			set
			{
				filter = value;
			}
		}

		public virtual Guid ParentID
		{
			get
			{
				return parentID;
			}
			set
			{
				parentID = value;
			}
		}
		public virtual String ParentName
		{
			get
			{
				return parentName;
			}
			set
			{
				// Same 256 limit as Name.
				parentName = TruncateString(256, value, false, "LSGroup - ParentName");
			}
		}

        public virtual bool IsAutoGroup
        {
            get
            {
                return isAutoGroup;
            }
            set
            {
                isAutoGroup = value;
            }
        }

        public virtual string FilterValue
        {
            get
            {
                return filterValue;
            }
            set
            {
                // No truncation here, and null is accepted.
                filterValue = value;
            }
        }
        #endregion
    }
}
