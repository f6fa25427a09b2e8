/*
 * Exercises query filters and the group tree against a shared database. The first test fills a
 * device query filter through its Add and Set members and checks that each Has predicate changes.
 * It then saves the filter, reads it back through BaseDataObjects.Get, and saves every other
 * filter kind while forcing a stale-data conflict on a second loaded copy. The second test builds
 * a three-level group tree in memory, searches it by id and by name, and saves it through
 * LSGroups. It then merges a stale copy's edits into fresher rows and finally deletes a subtree.
 * The steps in each test depend on their order, because every save changes what the later reads
 * return.
 */
using System;
using System.Collections.Generic;
using BusinessObjects;
using Common;
using DataObjects;
using Xunit;

namespace DataObjects.Tests
{
    /// <summary>
    /// Classes in the "database" collection are run one after another by xUnit, because they all
    /// write to the same database.
    /// </summary>
    [Collection("database")]
    public class FilterAndGroupTests
    {
        [Fact]
        public void QueryFiltersAreBuiltSavedAndReadBack()
        {
            // A new filter reports nothing set, which gives the baseline for the Has checks
            // further down.
            QueryFilterDevice filter = new QueryFilterDevice();
            Assert.False(filter.HasDeviceIDs());
            Assert.False(filter.HasGroup());
            Assert.False(filter.HasPolicyIDs());
            Assert.False(filter.HasRecommenadationStateFilter());

            Guid first = Guid.NewGuid();
            Assert.True(filter.AddDeviceID(first));
            // Adding an id that is already present returns false, so the device id set never holds
            // duplicates and first counts once.
            Assert.False(filter.AddDeviceID(first));
            // This second device id is the only one left after first is removed below, which is
            // why the loaded filter has exactly one device id.
            filter.AddDevice(Guid.NewGuid());
            filter.GroupID = Guid.NewGuid();
            filter.GroupName = "Floor 3";
            PolicyReference policyRef = new PolicyReference();
            policyRef.PolicyDBRef = Guid.NewGuid();
            policyRef.PolicyName = "Baseline";
            filter.AddPolicyRef(policyRef);
            filter.AddTaskID(Guid.NewGuid());
            filter.AddAssessmentID(Guid.NewGuid());
            SortFilter sort = new SortFilter();
            sort.TableAndFieldName = "Device.Name";
            filter.AddSortFilter(sort);
            filter.PolicyLabelRef = new PolicyLabelReference(new PolicyFramework.PolicyLabel { Name = "PLSnmpV1", Severity = (SeverityType)2 });
            // With these four flags the loaded filter has High and Low set and Medium clear, and
            // HasDevicePassStatusFilter stays false.
            filter.SetPLAndPassFilters(true, false, true, false);
            filter.StartTime = DateTime.Now.AddDays(-1);
            filter.CredentialsSetFilter = CredentialsSetFilter.Valid;
            Assert.True(filter.HasDeviceIDs() && filter.HasGroup() && filter.HasGroupName() && filter.HasPolicyIDs());
            // HasUniqueIDs turns true through the AddAssessmentID call above, and that id loads
            // back as the single entry of AssessmentAndPolicyUniqueIDs.
            Assert.True(filter.HasTimeRange() && filter.HasTaskIDs() && filter.HasUniqueIDs() && filter.HasCredentialSetFilter());
            Assert.True(filter.HasPLHighMediumLowAssessmentStatusFilters() && filter.HasAssessmentFiltersExcludingNotAssessed());
            Assert.False(filter.HasDevicePassStatusFilter());
            Assert.True(filter.RemoveDeviceID(first));
            // Once RemoveDeviceID has succeeded, TestRemoveDeviceID on the same id returns false,
            // so an absent id is reported rather than ignored.
            Assert.False(filter.TestRemoveDeviceID(first));
            // The save comes after the removal, so the stored row holds one device id instead of
            // two.
            filter.Save();

            // Get takes the concrete type to build, and the result has to be cast back to it.
            QueryFilterDevice loaded = (QueryFilterDevice)BaseDataObjects.Get(filter.ID, typeof(QueryFilterDevice));
            Assert.Single(loaded.DeviceIDs);
            Assert.Equal("Floor 3", loaded.GroupName);
            Assert.Equal(policyRef.PolicyDBRef, loaded.PolicyRef.PolicyDBRef);
            // PolicyName is read through the policy reference, so it returns the name set on
            // policyRef before saving.
            Assert.Equal("Baseline", loaded.PolicyName);
            Assert.Single(loaded.PolicyIDs);
            Assert.Equal("PLSnmpV1", loaded.PolicyLabelRef.PolicyLabelName);
            Assert.Equal((SeverityType)2, loaded.PolicyLabelRef.PLSeverity);
            Assert.Single(loaded.TaskIDs);
            Assert.Single(loaded.AssessmentAndPolicyUniqueIDs);
            Assert.Equal("Device.Name", Assert.Single(loaded.SortFilters).TableAndFieldName);
            Assert.True(loaded.High && loaded.Low && !loaded.Medium);
            // a copy has its own policy reference
            new QueryFilter(loaded).ClearPolicyInformation();
            // Clearing policy information on the copy leaves loaded untouched, so the source's
            // name still reads "Baseline".
            Assert.Equal("Baseline", loaded.PolicyName);

            // each kind is saved as itself, with the stale-data retry
            QueryFilter[] kinds = { new QueryFilterDeviceAssessmentLog(), new QueryFilterDeviceChange(), new QueryFilterDeviceRecommendation(),
                new QueryFilterTask(), new QueryFilterPolicy(), new QueryFilterRecommendation(), new QueryFilterServer() };
            // For each kind, one instance is saved, a second is loaded, the first is changed and
            // saved again, and only then does the second try to write.
            foreach (QueryFilter kind in kinds)
            {
                kind.Save();
                // Loading through the base type QueryFilter still returns the saved subclass,
                // which is what IsType checks.
                QueryFilter stale = (QueryFilter)BaseDataObjects.Get(kind.ID, typeof(QueryFilter));
                Assert.IsType(kind.GetType(), stale);
                kind.TaskName = "fresh";
                kind.Save();
                stale.TaskName = "retried";
                // A plain DBSession save of the outdated copy throws ExceptionDatabaseStaleData,
                // because the row changed after the copy was read.
                Assert.Throws<LocksmithCore.ExceptionDatabaseStaleData>(() => new DBSession().Save(stale));
                stale.Save();
                // After the object's own Save, the row holds "retried", so the later write
                // replaced "fresh".
                Assert.Equal("retried", ((QueryFilter)BaseDataObjects.Get(kind.ID, typeof(QueryFilter))).TaskName);
            }
        }

        [Fact]
        public void TheGroupTreeIsSearchedChangedAndDeleted()
        {
            // A root group takes Guid.Empty and an empty string as its parent id and parent name,
            // and each child is linked under its parent's Children, keyed by its GroupID.
            LSGroup root = new LSGroup(GroupType.RootDeviceGroup, "All devices", Guid.Empty, string.Empty, new QueryFilterDeviceVO(), true);
            LSGroup floor = new LSGroup(default(GroupType), "Floor 4", root.GroupID, root.Name, new QueryFilterDeviceVO(), true);
            LSGroup room = new LSGroup(default(GroupType), "Room 401", floor.GroupID, floor.Name, new QueryFilterDeviceVO(), true);
            floor.Children.Add(room.GroupID, room);
            root.Children.Add(floor.GroupID, floor);
            // A root device group can't be deleted and accepts subgroups and auto groups, while a
            // default-type child can be deleted but takes no auto group.
            Assert.True(root.IsRootGroup() && !root.CanDelete() && root.CanAddSubGroups() && root.CanAddAutoGroup());
            Assert.True(!floor.IsRootGroup() && floor.CanDelete() && !floor.CanAddAutoGroup());
            // A root user group takes no subgroups, unlike the root device group above.
            Assert.False(new LSGroup(GroupType.RootUserGroup, "Users", Guid.Empty, string.Empty, new QueryFilterDeviceVO(), true).CanAddSubGroups());

            LSGroup parent, target;
            // The search starts at the node passed in and returns the same object instances, so
            // room's parent comes back as floor.
            Assert.True(root.FindLSGroupAndParent(room.GroupID, root, out parent, out target));
            Assert.Same(floor, parent);
            Assert.Same(room, target);
            // Names match without regard to case, so "ROOM 401" finds "Room 401".
            Assert.True(root.FindLSGroupByName("ROOM 401", root, out parent, out target));
            Assert.Same(room, target);
            // An id that isn't in the tree returns false.
            Assert.False(root.FindLSGroupAndParent(Guid.NewGuid(), root, out parent, out target));
            QueryFilterDevice roomFilter;
            Assert.True(root.FindQueryFilterForGroup(room.GroupID, root, out roomFilter));
            // The filter found for a group carries that group's GroupID.
            Assert.Equal(room.GroupID, roomFilter.GroupID);
            IList<LSGroup> all = new List<LSGroup>();
            // Every node, the root included, is appended to the list passed by ref, which gives
            // three for this tree.
            root.FindAllLSGroups(root, ref all);
            Assert.Equal(3, all.Count);

            Guid printer = Guid.NewGuid();
            Assert.True(room.AddDevice(printer));
            // TestRemoveDevice returns true but leaves printer in place, as the loaded room's
            // filter still contains it further down.
            Assert.True(room.TestRemoveDevice(printer));
            room.IsFound = true;
            // InitForGroupMerge, started at the root, clears IsFound on the descendants, as room
            // shows.
            root.InitForGroupMerge(root);
            Assert.False(room.IsFound);
            root.Save();

            LSGroups groups = new LSGroups();
            groups.Groups.Add(root.GroupID, root);
            // Saving the LSGroups container stores the whole tree, so loading by groups.ID
            // rebuilds the nested children.
            groups.Save();
            LSGroups loadedGroups = (LSGroups)BaseDataObjects.Get(groups.ID, typeof(LSGroups));
            LSGroup loadedRoot = loadedGroups.Groups[root.GroupID];
            Assert.True(loadedRoot.FindLSGroupAndParent(room.GroupID, loadedRoot, out parent, out target));
            Assert.True(target.Filter.DeviceIDs.ContainsKey(printer));

            // a stale tree is merged with its sub-groups into the fresh rows
            LSGroups staleGroups = (LSGroups)BaseDataObjects.Get(groups.ID, typeof(LSGroups));
            LSGroup other = new LSGroup(GroupType.RootUserGroup, "Users", Guid.Empty, string.Empty, new QueryFilterDeviceVO(), true);
            loadedGroups.Groups.Add(other.GroupID, other);
            // This save adds a second root and makes staleGroups out of date.
            loadedGroups.Save();
            staleGroups.Groups[root.GroupID].Children[floor.GroupID].Name = "Floor 5";
            // Saving the stale container does not throw: its rename of floor is merged into the
            // current rows, as the next read shows.
            staleGroups.Save();
            Assert.Equal("Floor 5", ((LSGroup)BaseDataObjects.Get(floor.ID, typeof(LSGroup))).Name);
            LSGroup staleFloor = (LSGroup)BaseDataObjects.Get(floor.ID, typeof(LSGroup));
            // Two separate copies of floor are loaded, so one can be made stale by saving the
            // other.
            LSGroup freshFloor = (LSGroup)BaseDataObjects.Get(floor.ID, typeof(LSGroup));
            freshFloor.Name = "Floor 6";
            freshFloor.Save();
            staleFloor.Name = "Floor 7";
            staleFloor.IsAutoGroup = true;
            staleFloor.FilterValue = "model = M607";
            // SaveWithReturn on a stale group returns a different instance from staleFloor.
            Assert.NotSame(staleFloor, staleFloor.SaveWithReturn());
            LSGroup mergedFloor = (LSGroup)BaseDataObjects.Get(floor.ID, typeof(LSGroup));
            // The stale copy's Name, IsAutoGroup and FilterValue win over "Floor 6", and room
            // stays floor's only child.
            Assert.Equal("Floor 7", mergedFloor.Name);
            Assert.True(mergedFloor.IsAutoGroup);
            Assert.Equal("model = M607", mergedFloor.FilterValue);
            Assert.Single(mergedFloor.Children);
            loadedGroups = (LSGroups)BaseDataObjects.Get(groups.ID, typeof(LSGroups));
            loadedRoot = loadedGroups.Groups[root.GroupID];

            LSGroup loadedFloor = loadedRoot.Children[floor.GroupID];
            // Deleting floor also deletes room: both rows stay in the database with State set to
            // Deleted.
            loadedFloor.DeleteNodeAndAllChildrenAndSave(loadedFloor);
            LSGroup deletedRoom = (LSGroup)BaseDataObjects.Get(room.ID, typeof(LSGroup));
            Assert.Equal(State.Deleted, deletedRoom.State);
            Assert.StartsWith("Room 401", deletedRoom.Name);
            // A deleted group's name keeps its old name as a prefix but gets something appended,
            // so it no longer equals the old name.
            Assert.NotEqual("Room 401", deletedRoom.Name);
            Assert.Equal(State.Deleted, ((LSGroup)BaseDataObjects.Get(floor.ID, typeof(LSGroup))).State);
        }
    }
}
