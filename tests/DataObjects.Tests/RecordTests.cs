/*
 * Builds a DeviceChange from a Recommendation and one of its RecommendationActions without
 * touching the database. It checks which values the change takes from each source, and that a
 * restricted value type blanks both recorded values. A second class, in the database collection,
 * saves assessment logs, reasons, device changes, users, preferences and tokens. It reads each
 * back, including saves made from stale copies that must keep their changes.
 */
using System;
using System.Collections.Generic;
using Common;
using DataObjects;
using Xunit;

namespace DataObjects.Tests
{
    public class RecordTests
    {
        /// <summary>
        /// Makes a LabelValue of unknown contents with the given value type and value. The type is
        /// what the restricted case below varies.
        /// </summary>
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
            // The reason's ItemId has the same name, usage and index as the action's ItemId set
            // below.
            recommendation.Reasons.Add(new Reason(default(ReasonId), new Dictionary<ReasonValueName, ReasonValue>(), item, default(ReasonStatus)));

            RecommendationAction action = new RecommendationAction();
            action.ActionValue = Value("off", ValueTypeType.unknown);
            action.ActionValue.ItemId = new ItemId("PLSnmpV1") { Usage = "set", Index = 1 };
            action.OriginalValue = Value("on", ValueTypeType.unknown);

            // The recommendation supplies the change's ID, address, MAC and item name. DebugString
            // reports the action's original value "on" as from and "off" as to.
            DeviceChange change = new DeviceChange(recommendation, action, "nightly", DateTime.Now, Value("off", ValueTypeType.unknown));
            Assert.Equal(recommendation.ID, change.RecommendationID);
            Assert.Equal("10.0.0.5", change.IPAddress);
            Assert.Equal("001122334455", change.MacAddress);
            Assert.Equal("PLSnmpV1", change.PolicyItemId.Name);
            Assert.Contains(" from: on to: off", change.DebugString());

            // a restricted action service records no values
            action.OriginalValue = Value("secret", ValueTypeType.OauthServicesRestricted);
            // Only the original value is marked OauthServicesRestricted, yet both recorded values
            // come back empty, including the one built from "other" of unknown type.
            DeviceChange restricted = new DeviceChange(recommendation, action, "nightly", DateTime.Now, Value("other", ValueTypeType.unknown));
            Assert.Equal(string.Empty, restricted.ToLabelValue.ValueAsString());
            Assert.Equal(string.Empty, restricted.FromLabelValue.ValueAsString());
        }
    }
}

namespace DataObjects.Tests
{
    /// <summary>
    /// The database collection shares the fixture, and its classes never run at the same time.
    /// </summary>
    [Collection("database")]
    public class StoredRecordTests
    {
        [Fact]
        public void AssessmentResultsAndDeviceChangesAreSavedAndReadBack()
        {
            DeviceAssessmentLog log = new DeviceAssessmentLog();
            // A nonzero severity is set so that the reset below has something to clear back to
            // NONE.
            log.HighestAssessedPLSeverityLevel = (SeverityType)2;
            log.Save();
            DeviceAssessmentLog loadedLog = (DeviceAssessmentLog)BaseDataObjects.Get(log.ID, typeof(DeviceAssessmentLog));
            // A freshly saved log reads back in State.NEW without the test setting any state.
            Assert.Equal(State.NEW, loadedLog.State);
            loadedLog.ResetStatusAndSeverity();
            Assert.Equal(SeverityType.NONE, loadedLog.HighestAssessedPLSeverityLevel);

            LabelValue value = new LabelValue(ValueContentsType.unknown, ValueTypeType.unknown);
            value.Value = "public";
            ReasonValue reasonValue = new ReasonValue(value);
            Reason reason = new Reason(default(ReasonId), new Dictionary<ReasonValueName, ReasonValue> { { default(ReasonValueName), reasonValue } },
                new ItemId("PLSnmpV1") { Usage = "get", Index = 2 }, default(ReasonStatus));
            reason.Save();
            Reason loadedReason = (Reason)BaseDataObjects.Get(reason.ID, typeof(Reason));
            Assert.Equal("get", loadedReason.PolicyItemId.Usage);
            Assert.Equal(2, loadedReason.PolicyItemId.Index);
            Assert.Equal("public", loadedReason.ReasonValues[default(ReasonValueName)].LabelValue.ValueAsString());

            DeviceChange change = new DeviceChange();
            change.TaskName = "nightly";
            change.FromLabelValue = value;
            // The copy gets its own Value, and FromLabelValue still reads "public" afterwards, so
            // the two values are stored separately.
            change.ToLabelValue = new LabelValue(value) { Value = "private" };
            change.Save();
            DeviceChange loadedChange = (DeviceChange)BaseDataObjects.Get(change.ID, typeof(DeviceChange));
            Assert.Contains(" from: public to: private", loadedChange.DebugString());
            // The Guid constructor of DeviceChange gives the same stored values as
            // BaseDataObjects.Get.
            Assert.Contains(" from: public to: private", new DeviceChange(change.ID).DebugString());
        }

        [Fact]
        public void UsersPreferencesAndTokensAreSavedAndReadBack()
        {
            User user = new User();
            user.Name = "alice";
            user.Save();
            UserPreference preference = new UserPreference();
            preference.User = user;
            preference.PreferenceValue = (PreferenceValue)3;
            preference.Save();
            UserPreference loaded = (UserPreference)BaseDataObjects.Get(preference.ID, typeof(UserPreference));
            Assert.Equal("alice", loaded.User.Name);
            Assert.Equal((PreferenceValue)3, loaded.PreferenceValue);

            // stale copies keep their changes through the merge
            UserPreference stalePreference = (UserPreference)BaseDataObjects.Get(preference.ID, typeof(UserPreference));
            User staleUser = (User)BaseDataObjects.Get(user.ID, typeof(User));
            // loaded is saved with State unchanged, which moves the row on and leaves
            // stalePreference one save behind.
            loaded.State = State.unchanged;
            loaded.Save();
            stalePreference.PreferenceValue = (PreferenceValue)4;
            stalePreference.Save();
            // The stale copy's value 4 survives the merge.
            Assert.Equal((PreferenceValue)4, ((UserPreference)BaseDataObjects.Get(preference.ID, typeof(UserPreference))).PreferenceValue);
            user.State = State.unchanged;
            // The same is done for the user, so staleUser is behind when it renames.
            user.Save();
            staleUser.Name = "bob";
            staleUser.Save();
            Assert.Equal("bob", ((User)BaseDataObjects.Get(user.ID, typeof(User))).Name);

            TokenDetails token = new TokenDetails();
            token.Token = "token-" + Guid.NewGuid();
            token.ExpiryTime = new DateTime(2030, 1, 1);
            token.Save();
            TokenDetails stale = (TokenDetails)BaseDataObjects.Get(token.ID, typeof(TokenDetails));
            // Saving the original again puts stale behind the stored row.
            token.CreatedTime = DateTime.Now;
            token.Save();
            stale.Token = "renewed";
            stale.Save();
            TokenDetails renewed = (TokenDetails)BaseDataObjects.Get(token.ID, typeof(TokenDetails));
            Assert.Equal("renewed", renewed.Token);
            // The expiry set at creation survives the merged stale save and the conversion to a
            // VO.
            Assert.Equal(new DateTime(2030, 1, 1), VOHelper.CreateTokenDetailsVO(renewed).ExpiryTime);
        }
    }
}
