/*
 * Tests Device and Connection in memory. They cover how a device adds, merges, finds and removes
 * connections and which one is active. They check how two connections compare, and how
 * UpdateDerivedStatus turns connectivity, credential, support and assessment flags into the UI
 * statuses. They also check which serial numbers and models a device keeps. Several tests start
 * from DeviceWithTwoConnections, whose first connection ends up active.
 */
using System;
using BusinessObjects;
using Common;
using DataObjects;
using Xunit;

namespace DataObjects.Tests
{
    public class DeviceTests
    {
        /// <summary>
        /// The first connection is added with true as its last argument and the second with false.
        /// Both MACs are upper-case, so the lowercase lookup below tests case-insensitive matching.
        /// </summary>
        private static Device DeviceWithTwoConnections()
        {
            Device device = new Device("printer-1");
            device.HostName = "printer-1.example.invalid";
            device.AddOrMergeConnection(new Connection("001122334455", "10.0.0.5", "p1.example.invalid"), true, true, true);
            device.AddOrMergeConnection(new Connection("00112233AABB", "10.0.0.6", "p2.example.invalid"), true, true, false);
            return device;
        }

        [Fact]
        public void ADeviceAddsMergesAndRemovesItsConnections()
        {
            Device device = DeviceWithTwoConnections();
            Assert.Equal(2, device.Connections.Count);
            Assert.True(device.IsActiveConnectionSet());
            Assert.Equal("10.0.0.5", device.GetActiveConnectionIPAddress());
            Assert.Equal("001122334455", device.GetActiveConnectionMacAddress());
            Assert.Equal("p1.example.invalid", device.GetActiveConnectionHostName());

            // a connection added with its host name keeps it, though it is not made the active one
            Connection second;
            // The lowercase MAC finds the connection stored as 00112233AABB, so the lookup ignores
            // case.
            Assert.True(device.TryGetConnectionMatchingMacAndIpAddress("00112233aabb", "10.0.0.6", out second));
            Assert.Equal("p2.example.invalid", second.HostName);

            // the same MAC merges: new address, no new connection
            device.AddOrMergeConnection(new Connection("00112233AABB", "10.0.0.7", "p2b.example.invalid"), true, true, false);
            Assert.Equal(2, device.Connections.Count);
            Assert.Equal("10.0.0.7", second.IPAddress);
            Assert.Equal("p2b.example.invalid", second.HostName);

            Assert.True(device.HasMatchingConnection(new ConnectionReference(device.Connections[0])));
            Assert.False(device.HasMatchingConnection(new ConnectionReference(new Connection("001122334455", "10.9.9.9"))));

            // Removing the active connection by MAC leaves no active connection. The device's own
            // IPAddress then reads the remaining connection's 10.0.0.7.
            device.RemoveConnection("001122334455");
            Assert.Single(device.Connections);
            Assert.False(device.IsActiveConnectionSet());
            Assert.Equal("10.0.0.7", device.IPAddress);
            // Removal also works with a Connection object carrying the same MAC and IP.
            device.RemoveConnection(new Connection("00112233AABB", "10.0.0.7"));
            Assert.Empty(device.Connections);

            // the very connection found goes, though unsaved ones share an empty ID
            device = DeviceWithTwoConnections();
            device.RemoveConnection("00112233AABB");
            // Assert.Single also returns the lone element, so its address can be checked: the
            // connection left is the first, 10.0.0.5.
            Assert.Equal("10.0.0.5", Assert.Single(device.Connections).IPAddress);
            // an address-only connection is no match for another without a host name
            device = new Device("printer-2");
            device.AddOrMergeConnection(new Connection("D0D1D2D3D4D5", "10.55.0.1"), true, true, true);
            device.AddOrMergeConnection(new Connection(string.Empty, "10.55.0.2"), true, false, false);
            // The empty-MAC connection is kept as a second entry instead of merging into the
            // first.
            Assert.Equal(2, device.Connections.Count);
            Assert.Equal("D0D1D2D3D4D5", device.Connections[0].MacAddress.ToUpper());

            // A two-character MAC is rejected with ArgumentException, as is the next connection
            // with a malformed IP and host name.
            Assert.Throws<ArgumentException>(() => device.AddOrMergeConnection(new Connection("12", "10.0.0.8"), true, true, false));
            Assert.Throws<ArgumentException>(() => device.AddOrMergeConnection(new Connection("001122334466", "not an address!", "bad host!"), true, false, false));
        }

        [Fact]
        public void ConnectionsCompareByTheirAddresses()
        {
            Connection connection = new Connection("001122334455", "10.0.0.5", "p1");
            Assert.True(connection.EqualsIpAndMacAddresses(new Connection("001122334455", "10.0.0.5")));
            Assert.False(connection.EqualsIpAndMacAddresses(new Connection("001122334455", "10.0.0.6")));
            Assert.True(connection.EqualsMacAddress(new Connection("001122334455", "10.0.0.9")));
            // Host names compare without regard to case: "P1" equals "p1".
            Assert.True(connection.EqualsHostName(new Connection("x", "y", "P1")));
            // This holds only when the calling connection has an empty MAC and the IPs match. A
            // connection with a MAC gets false even against itself.
            Assert.True(new Connection(string.Empty, "10.0.0.5").EqualsIPAddressWithEmptyMac(connection));
            Assert.False(connection.EqualsIPAddressWithEmptyMac(connection));
            Assert.True(connection.IsActive());
            Assert.True(connection.IsValid());
            Assert.True(new Connection(string.Empty, string.Empty).IsEmpty());
        }

        [Fact]
        public void TheDerivedStatusFollowsConnectivityCredentialsAndSupport()
        {
            Device device = DeviceWithTwoConnections();
            device.UpdateDerivedStatus();
            // Before any flag is set, a device with connections is NewInventory, with Unknown
            // credential and support status and a Compliant assessment.
            Assert.Equal(UIDeviceStatus.NewInventory, device.UIDeviceStatus);
            Assert.Equal(UIDeviceStatusExtended.NewInventory, device.UIDeviceStatusExtended);
            Assert.Equal(LSCredentialStatus.Unknown, device.HasValidCredentials);
            Assert.Equal(LSSupportedStatus.Unknown, device.IsDeviceSupported);
            Assert.Equal(UIAssessmentStatus.Compliant, device.UIAssessmentStatus);

            device.SuccessfullyConnected = true;
            device.IsAuthorized = true;
            device.AdminCredentialWorks = LSCredentialStatus.Valid;
            device.SnmpV1ReadWorks = LSCredentialStatus.Valid;
            device.SnmpV1ReadWriteWorks = LSCredentialStatus.Valid;
            device.SetDeviceSupportedOKFlagsAndTime();
            // With connectivity, authorization, admin and SNMPv1 credentials valid and the support
            // flags set, the statuses become Valid and Supported. AssessmentErrorWithRules shows
            // as Recommended.
            device.MaxAssessmentStatus = MaxAssessmentStatus.AssessmentErrorWithRules;
            device.UpdateDerivedStatus();
            Assert.Equal(UIDeviceStatus.Valid, device.UIDeviceStatus);
            Assert.Equal(UIDeviceStatusExtended.Valid, device.UIDeviceStatusExtended);
            Assert.Equal(LSSupportedStatus.Supported, device.IsDeviceSupported);
            Assert.Equal(UIAssessmentStatus.Recommended, device.UIAssessmentStatus);

            // A skipped SNMPv1 read-write check makes the credentials NotValid, with the reason
            // NotValidSNMPWithoutV3. A valid SNMPv3 check then restores Valid.
            device.SnmpV1ReadWriteWorks = LSCredentialStatus.Skipped;
            device.UpdateDerivedStatus();
            Assert.Equal(LSCredentialStatus.NotValid, device.HasValidCredentials);
            Assert.Equal(UIDeviceStatusExtended.NotValidSNMPWithoutV3, device.UIDeviceStatusExtended);
            device.SnmpV3Works = LSCredentialStatus.Valid;
            device.UpdateDerivedStatus();
            Assert.Equal(UIDeviceStatus.Valid, device.UIDeviceStatus);

            // An address that can't be pinged overrides the credential result: NotValid, reason
            // NotValidConnectivity00, and UnableToAccessError is true.
            device.ConnectivityStatus = ConnectivityStatus.AddressNotPingable;
            device.UpdateDerivedStatus();
            Assert.Equal(UIDeviceStatus.NotValid, device.UIDeviceStatus);
            Assert.Equal(UIDeviceStatusExtended.NotValidConnectivity00, device.UIDeviceStatusExtended);
            Assert.True(device.UnableToAccessError());

            // A failed host name resolution replaces the connectivity reason in the extended
            // status.
            device.HostnameResolutionFailed = true;
            device.UpdateDerivedStatus();
            Assert.Equal(UIDeviceStatusExtended.HostnameResolutionFailed, device.UIDeviceStatusExtended);

            // Licensing makes the device managed and unlicensing undoes it. ResetCredentialStatus
            // puts the admin check back to Unknown.
            device.SetToLicensed();
            Assert.True(device.IsLicensed);
            Assert.True(device.IsManaged);
            device.SetToUnlicensed();
            Assert.False(device.IsManaged);
            device.ResetCredentialStatus();
            Assert.Equal(LSCredentialStatus.Unknown, device.AdminCredentialWorks);
        }

        [Fact]
        public void SerialNumbersAndModelsAreKeptOnlyWhenValid()
        {
            Device device = new Device();
            Assert.False(device.HasValidSerialNumberAndModel());
            // A serial of repeated X with a blank model leaves HasValidSerialNumberAndModel false.
            // Valid values are kept trimmed of spaces, and a null serial is invalid.
            device.UpdateValidSerialNumberAndModel(" XXXXXXXXXX ", "  ");
            Assert.False(device.HasValidSerialNumberAndModel());
            device.UpdateValidSerialNumberAndModel(" CNB1234567 ", " LaserJet M607 ");
            Assert.Equal("CNB1234567", device.SerialNumber);
            Assert.Equal("LaserJet M607", device.Model);
            Assert.True(device.HasValidSerialNumberAndModel());
            Assert.False(Device.IsValidSerialNumber(null));
        }
    }
}
