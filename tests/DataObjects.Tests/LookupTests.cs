/*
 * Tests lookups in DBSession and DataObjectsHelper against the shared database. Devices are saved
 * with connections and found again by MAC address, IP address or host name. Assessment logs and
 * recommendations tied to a device, policy and server are found by reference, by assessment id and
 * by server, and the active server configuration is found. Deleted rows are saved alongside active
 * ones to show that they are left out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using DataObjects;
using Xunit;

namespace DataObjects.Tests
{
    [Collection("database")]
    public class LookupTests
    {
        /// <summary>
        /// Runs a device lookup for one connection in the given query mode.
        /// </summary>
        private static IList Find(Connection connection, DeviceQueryMode mode)
        {
            return new DBSession().GetDeviceListViaConnection(connection, mode);
        }

        [Fact]
        public void DevicesAreFoundByTheirActiveConnections()
        {
            // Six characters of a new Guid make the MAC addresses and names unique, so rows left
            // by earlier runs do not match.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            string mac = "AA" + tag + "0001";
            Device device = new Device("find-" + tag);
            device.AddOrMergeConnection(new Connection(mac, "10.2.0.1", "find-" + tag + ".example.invalid"), true, true, true);
            // The second connection has no MAC address, which is what the NoMac mode below looks
            // for.
            device.AddOrMergeConnection(new Connection(string.Empty, "10.2.0.2", "nomac-" + tag + ".example.invalid"), true, false, false);
            device.Save();
            Device deleted = new Device("gone-" + tag);
            deleted.State = State.Deleted;
            deleted.AddOrMergeConnection(new Connection("BB" + tag + "0001", "10.2.0.9", "gone-" + tag), true, true, true);
            deleted.Save();

            Assert.Equal(device.ID, ((Device)Assert.Single(Find(new Connection(mac, string.Empty), DeviceQueryMode.connMacAddress))).ID);
            Assert.Equal(device.ID, ((Device)Assert.Single(Find(new Connection(string.Empty, "10.2.0.2"), DeviceQueryMode.connIPAddressNoMac))).ID);
            Assert.Empty(Find(new Connection(string.Empty, "10.2.0.1"), DeviceQueryMode.connIPAddressNoMac));
            Assert.Equal(device.ID, ((Device)Assert.Single(Find(new Connection(string.Empty, "10.2.0.1"), DeviceQueryMode.connIPAddress))).ID);
            Assert.Equal(device.ID, ((Device)Assert.Single(Find(new Connection(string.Empty, string.Empty, "nomac-" + tag + ".example.invalid"), DeviceQueryMode.connHostName))).ID);
            // The deleted device's MAC address finds nothing, so the lookup skips devices in
            // State.Deleted.
            Assert.Empty(Find(new Connection("BB" + tag + "0001", string.Empty), DeviceQueryMode.connMacAddress));
        }

        [Fact]
        public void AssessmentLogsAndRecommendationsAreFoundForAnAssessment()
        {
            Server server = new Server();
            server.Name = "assessing-" + Guid.NewGuid();
            server.Save();
            PolicyDB policyDB = new PolicyDB();
            policyDB.Name = "policy-" + Guid.NewGuid();
            policyDB.Save();
            Device device = new Device("assessed");
            device.AddOrMergeConnection(new Connection("001122334455", "10.3.0.1", "a1"), true, true, true);
            device.Save();

            Guid assessment = Guid.NewGuid();
            DeviceAssessmentLog log = new DeviceAssessmentLog(new DeviceReference(device), new PolicyReference(policyDB), new ServerReference(server));
            log.AssessmentAndPolicyUniqueID = assessment;
            log.Save();
            DeviceAssessmentLog other = new DeviceAssessmentLog(new DeviceReference(device), new PolicyReference(policyDB), new ServerReference(server));
            other.AssessmentAndPolicyUniqueID = Guid.NewGuid();
            other.State = State.Deleted;
            // This log is saved as Deleted, and every lookup below leaves it out.
            other.Save();
            Recommendation recommendation = new Recommendation();
            recommendation.AssessmentAndPolicyUniqueID = assessment;
            recommendation.DeviceRef = new DeviceReference(device);
            recommendation.ServerRef = new ServerReference(server);
            recommendation.Reasons.Add(new Reason());
            recommendation.Save();

            DBSession db = new DBSession();
            // The log is found both by its three references and by device id, assessment id and IP
            // address together.
            Assert.Equal(log.ID, ((DeviceAssessmentLog)db.GetDeviceAssessmentLog(new PolicyReference(policyDB), new DeviceReference(device), new ServerReference(server))).ID);
            Assert.Equal(log.ID, ((DeviceAssessmentLog)db.GetDeviceAssessmentLog(device.ID, assessment, "10.3.0.1")).ID);
            // Searching with the deleted log's assessment id returns null instead of that log.
            Assert.Null(db.GetDeviceAssessmentLog(device.ID, other.AssessmentAndPolicyUniqueID, "10.3.0.1"));
            Assert.Equal(log.ID, ((DeviceAssessmentLog)db.GetDeviceAssessmentLogForPolicy(policyDB.ID)).ID);

            DataObjectsHelper helper = new DataObjectsHelper();
            Assert.Equal(log.ID, ((DeviceAssessmentLog)Assert.Single(helper.GetDeviceAssessmentLogsForAssessment(assessment))).ID);
            Recommendation found = (Recommendation)Assert.Single(helper.GetRecommendationsForAssessment(assessment));
            Assert.Single(found.Reasons);
            Assert.Equal(device.ID, found.DeviceRef.DeviceDBRef);
            // One active log and one recommendation refer to the server; the deleted log is not
            // counted.
            Assert.Equal(2, helper.GetActiveObjectsWithServerRef(typeof(DeviceAssessmentLog), new ServerReference(server)).Count
                + helper.GetActiveObjectsWithServerRef(typeof(Recommendation), new ServerReference(server)).Count);

            Server match;
            // A server VO built from the saved server matches that server again.
            Assert.True(helper.GetServerMatch(out match, VOHelper.CreateServerVO(server)));
            Assert.Equal(server.Name, match.Name);

            // references keep what they point at; a policy reference loads the policy from its id
            PolicyReference policyRef = new PolicyReference();
            policyRef.InitFromGuid(policyDB.ID);
            // Only the id was given, yet the name comes back from the stored policy.
            Assert.Equal(policyDB.Name, policyRef.PolicyName);
            Assert.Equal(policyDB.ID, policyRef.PolicyDBRef);
            // The device reference built from device keeps the IP address of the device's
            // connection.
            Assert.Equal("10.3.0.1", found.DeviceRef.ConnectionRef.ConnectionRefIPAddress);
            Assert.Equal(server.ID, found.ServerRef.ServerDBRef);
        }

        [Fact]
        public void TheActiveServerConfigurationIsFound()
        {
            ServerConfig config = new ServerConfig();
            config.SmtpServer = "smtp.example.invalid";
            config.SaveWithReturn();
            // Only the state of the config that comes back is checked, not that it is the one just
            // saved.
            ServerConfig found = new DataObjectsHelper().GetServerConfig();
            Assert.NotNull(found);
            Assert.Equal(State.Active, found.State);
        }
    }
}
