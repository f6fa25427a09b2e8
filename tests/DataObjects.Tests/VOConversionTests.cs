/*
 * Round-trip tests for value objects. Each test builds a data object, turns it into its VO through
 * VOHelper, and reads it back through the object's VO constructor, checking that names,
 * collections, enums and states survive both directions. The first test covers devices with
 * connections and credentials, scheduled tasks with schedule, filter and report addresses, roles,
 * permission sets, discoveries and recommendations. The second covers groups, the server
 * configuration and policies, including the methods that copy UI edits from a VO into an existing
 * object.
 */
using System;
using System.Collections.Generic;
using BusinessObjects;
using Common;
using DataObjects;
using Xunit;

namespace DataObjects.Tests
{
    public class VOConversionTests
    {
        [Fact]
        public void DataObjectsRoundTripThroughTheirVOs()
        {
            Device device = new Device("printer-1");
            device.AddOrMergeConnection(new Connection("001122334455", "10.0.0.5", "p1"), true, true, true);
            device.AddOrMergeConnection(new Connection("00112233AABB", "10.0.0.6", "p2"), true, true, false);
            device.Credentials.SnmpV3UserName = "admin";
            device.VendorType = VendorType.AEC;
            device.DeviceHostName = "printer-1.example.invalid";
            device.IsCredentialRetryRequired = true;
            DeviceVO deviceVO = VOHelper.CreateDeviceVO(device);
            Assert.Equal(2, deviceVO.ConnectionVOs.Count);
            Assert.Equal("10.0.0.5", deviceVO.ActiveConnectionRefVO.ConnectionRefIPAddress);
            // Rebuilding from the VO keeps the connection order, so the second connection comes
            // back at index 1.
            Device back = new Device(deviceVO);
            Assert.Equal("printer-1", back.Name);
            Assert.Equal(2, back.Connections.Count);
            Assert.Equal("p2", back.Connections[1].HostName);
            Assert.Equal("admin", back.Credentials.SnmpV3UserName);
            Assert.Equal(VendorType.AEC, back.VendorType);
            Assert.Equal("printer-1.example.invalid", back.DeviceHostName);
            Assert.True(back.IsCredentialRetryRequired);
            // The MAC address survives a second conversion unchanged, letters included.
            Assert.Equal("00112233AABB", VOHelper.CreateConnectionVO(back.Connections[1]).MacAddress);

            ScheduledTask task = new ScheduledTask();
            task.Name = "nightly";
            task.Schedule.RepeatCycle = RepeatCycle.CICLE_DAYLY;
            task.Schedule.StartTime = new DateTime(2026, 1, 2, 3, 4, 0);
            task.QueryFilterDevice.GroupName = "Floor 2";
            task.RecommendationIDs.Add(Guid.NewGuid());
            task.ScheduledReports.EmailAddresses = "a@example.invalid,b@example.invalid";
            // The VO carries the report addresses as a list, split from the comma-joined string on
            // the task.
            ScheduledTaskVO taskVO = VOHelper.CreateScheduledTaskVO(task);
            Assert.Equal(RepeatCycle.CICLE_DAYLY, taskVO.ScheduleVO.RepeatCycle);
            Assert.Equal(new List<string> { "a@example.invalid", "b@example.invalid" }, taskVO.ScheduledReportsVO.EmailAddresses);
            // Reading the VO back into a TaskBase restores the name, start time, group filter,
            // recommendation IDs and the comma-joined addresses.
            TaskBase taskBack = new TaskBase(taskVO);
            Assert.Equal("nightly", taskBack.Name);
            Assert.Equal(task.Schedule.StartTime, taskBack.Schedule.StartTime);
            Assert.Equal("Floor 2", taskBack.QueryFilterDevice.GroupName);
            Assert.Equal(task.RecommendationIDs, taskBack.RecommendationIDs);
            Assert.Equal("a@example.invalid,b@example.invalid", taskBack.ScheduledReports.EmailAddresses);

            taskVO.Name = "weekly";
            taskVO.ScheduleVO.RepeatCycle = RepeatCycle.CICLE_7DAYS;
            // CopyOnlyUIChangesFromVO updates an existing task in place, and the name and the
            // repeat cycle are among the fields it takes.
            taskBack.CopyOnlyUIChangesFromVO(taskVO);
            Assert.Equal("weekly", taskBack.Name);
            Assert.Equal(RepeatCycle.CICLE_7DAYS, taskBack.Schedule.RepeatCycle);

            Roles roles = new Roles();
            roles.Name = "operators";
            roles.PermissionsSet.Permissions.Add(new Permissions());
            // The role type is set by its number and must come back as the same number.
            roles.UserRoleType = (UserRoleType)2;
            // The permission set's own State is stored apart from the role and must survive the
            // round trip as well.
            roles.PermissionsSet.State = State.Deleted;
            RolesVO rolesVO = VOHelper.CreateUserRolesVO(roles);
            Roles rolesBack = new Roles(rolesVO);
            Assert.Equal("operators", rolesBack.Name);
            Assert.Single(rolesBack.PermissionsSet.Permissions);
            Assert.Equal((UserRoleType)2, rolesBack.UserRoleType);
            Assert.Equal(State.Deleted, rolesBack.PermissionsSet.State);

            Role role = new Role();
            role.Name = "admins";
            role.PermissionSet.Permissions.Add(new Permission());
            role.PermissionSet.State = State.Deleted;
            RoleVO roleVO = VOHelper.CreateRoleVO(role);
            Assert.Equal("admins", roleVO.Name);
            Assert.Single(roleVO.PermissionSetVO.PermissionVOs);
            // A PermissionSet built straight from the VO, without a Role, keeps both the
            // permission count and the state.
            Assert.Single(new PermissionSet(roleVO.PermissionSetVO).Permissions);
            Assert.Equal(State.Deleted, new PermissionSet(roleVO.PermissionSetVO).State);

            Discovery discovery = new Discovery();
            discovery.State = State.Deleted;
            // A discovery's Deleted state survives a round trip through its VO.
            Assert.Equal(State.Deleted, new Discovery(VOHelper.CreateDiscoveryVO(discovery)).State);

            Recommendation recommendation = new Recommendation();
            recommendation.DeviceName = "printer-1";
            recommendation.Reasons.Add(new Reason());
            // The recommendation VO keeps the device name and one reason VO for each reason.
            RecommendationVO recommendationVO = VOHelper.CreateRecommendationVO(recommendation);
            Assert.Equal("printer-1", recommendationVO.DeviceName);
            Assert.Single(recommendationVO.ReasonVOs);
        }

        [Fact]
        public void AGroupAndTheServerConfigurationTakeTheChangesOfTheUI()
        {
            LSGroup group = new LSGroup();
            group.Name = "Floor 2";
            LSGroupVO groupVO = VOHelper.CreateLSGroupVO(group);
            LSGroup groupBack = new LSGroup(groupVO);
            Assert.Equal("Floor 2", groupBack.Name);

            ServerConfig config = new ServerConfig();
            // The VO from a default ServerConfig is edited before it is read back, so the SMTP
            // server can only come from the VO.
            ServerConfigVO configVO = VOHelper.CreateServerConfigVO(config);
            configVO.SmtpServer = "smtp.example.invalid";
            ServerConfig configBack = new ServerConfig(configVO);
            Assert.Equal("smtp.example.invalid", configBack.SmtpServer);
            configVO.SmtpServer = "mail.example.invalid";
            // CopyChangeFromUI applies a second edit of the VO to the existing config object.
            configBack.CopyChangeFromUI(configVO, false);
            Assert.Equal("mail.example.invalid", configBack.SmtpServer);

            PolicyVO policyVO = new PolicyVO();
            policyVO.PolicyMetaDataVO.ID = Guid.NewGuid();
            policyVO.PolicyMetaDataVO.Name = "Baseline";
            policyVO.PolicyXML = "<Policy/>";
            // PolicyDB takes its ID and Name from the VO's metadata and its PolicyData from
            // PolicyXML.
            PolicyDB policy = new PolicyDB(policyVO);
            Assert.Equal(policyVO.PolicyMetaDataVO.ID, policy.ID);
            Assert.Equal("Baseline", policy.Name);
            Assert.Equal("<Policy/>", policy.PolicyData);
        }
    }
}
