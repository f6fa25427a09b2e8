using System;
using System.Collections.Generic;
using Common;
using DataObjects;
using Xunit;

namespace DataObjects.Tests
{
    public class RecordTests
    {
        private static LabelValue Value(string value, ValueTypeType type)
        {
            LabelValue labelValue = new LabelValue(ValueContentsType.unknown, type);
            labelValue.Value = value;
            return labelValue;
        }

        [Fact]
        public void ADeviceChangeComesFromARecommendationAction()
        {
            Device device = new Device("printer-1");
            device.AddOrMergeConnection(new Connection("001122334455", "10.0.0.5", "p1"), true, true, true);
            Recommendation recommendation = new Recommendation();
            recommendation.ID = Guid.NewGuid();
            recommendation.DeviceName = "printer-1";
            recommendation.DeviceRef = new DeviceReference(device);
            recommendation.PolicyRef.PolicyName = "Baseline";
            recommendation.Severity = SeverityType.None;
            ItemId item = new ItemId("PLSnmpV1") { Usage = "set", Index = 1 };
            recommendation.Reasons.Add(new Reason(default(ReasonId), new Dictionary<ReasonValueName, ReasonValue>(), item, default(ReasonStatus)));

            RecommendationAction action = new RecommendationAction();
            action.ActionValue = Value("off", ValueTypeType.unknown);
            action.ActionValue.ItemId = new ItemId("PLSnmpV1") { Usage = "set", Index = 1 };
            action.OriginalValue = Value("on", ValueTypeType.unknown);

            DeviceChange change = new DeviceChange(recommendation, action, "nightly", DateTime.Now, Value("off", ValueTypeType.unknown));
            Assert.Equal(recommendation.ID, change.RecommendationID);
            Assert.Equal("10.0.0.5", change.IPAddress);
            Assert.Equal("001122334455", change.MacAddress);
            Assert.Equal("PLSnmpV1", change.PolicyItemId.Name);
            Assert.Contains(" from: on to: off", change.DebugString());

            // a restricted action service records no values
            action.OriginalValue = Value("secret", ValueTypeType.OauthServicesRestricted);
            DeviceChange restricted = new DeviceChange(recommendation, action, "nightly", DateTime.Now, Value("other", ValueTypeType.unknown));
            Assert.Equal(string.Empty, restricted.ToLabelValue.ValueAsString());
            Assert.Equal(string.Empty, restricted.FromLabelValue.ValueAsString());
        }
    }
}
