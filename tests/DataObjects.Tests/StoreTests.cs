/*
 * Checks what the storage layer writes and what it refuses. It covers typed exceptions for
 * duplicate names, stale data, missing rows and a lost connection, firmware records read back as
 * their subclass, encrypted policy XML and the policy edit lock, and secrets kept out of raw
 * columns. The last test checks that a save which stays stale through its retries fails. Row and
 * Column read raw values over their own SqlConnection to the fixture's database, so the assertions
 * see what was actually stored. AssertStaysStale relies on the fixture to keep updates to one
 * table stale while a save runs.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Xml.Serialization;
using BusinessObjects;
using Common;
using DataObjects;
using LocksmithCore;
using Xunit;

namespace DataObjects.Tests
{
    [Collection("database")]
    public class StoreTests
    {
        /// <summary>
        /// The fixture comes from the collection and supplies the connection string and
        /// WhileUpdatesAreStale.
        /// </summary>
        private readonly TestDatabase database;

        public StoreTests(TestDatabase database)
        {
            this.database = database;
        }

        /// <summary>
        /// Returns the first value of the row, so only one column should be asked for.
        /// </summary>
        private object Column(string table, string column, Guid id)
        {
            return Row(table, column, id)[0];
        }

        /// <summary>
        /// Table and column text are joined into the SQL and only the ID is bound as a parameter.
        /// Passing "*" returns every column in table order, and the test fails at Assert.True when
        /// no row has the ID.
        /// </summary>
        private object[] Row(string table, string columns, Guid id)
        {
            using (SqlConnection connection = new SqlConnection(database.ConnectionString))
            using (SqlCommand command = new SqlCommand("select " + columns + " from dbo." + table + " where ID = @id", connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("@id", id);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    object[] values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    return values;
                }
            }
        }

        /// <summary>
        /// The first save creates the row outside the stale window. The change is then saved inside
        /// WhileUpdatesAreStale and must end in ExceptionDatabaseStaleData rather than merge.
        /// </summary>
        private void AssertStaysStale(string table, BaseDataObjects o, Action change)
        {
            o.Save();
            change();
            Assert.Throws<ExceptionDatabaseStaleData>(() => database.WhileUpdatesAreStale(table, o.Save));
        }

        [Fact]
        public void DatabaseErrorsComeBackTyped()
        {
            PolicyDB first = new PolicyDB();
            first.Name = "unique-" + Guid.NewGuid();
            first.Save();
            PolicyDB second = new PolicyDB();
            second.Name = first.Name;
            // A second PolicyDB with the same name is refused with ExceptionDuplicateName.
            Assert.Throws<ExceptionDuplicateName>(() => new DBSession().Save(second));
            Role role = new Role();
            role.Name = first.Name;
            // A Role may share the policy's name, but a second Role may not, so names are unique
            // per kind. TaskBase and QueryFilterDevice, by QueryName, follow the same rule below.
            new DBSession().Save(role);
            Assert.Throws<ExceptionDuplicateName>(() => new DBSession().Save(new Role { Name = first.Name }));
            TaskBase task = new TaskBase();
            task.Name = first.Name;
            new DBSession().Save(task);
            Assert.Throws<ExceptionDuplicateName>(() => new DBSession().Save(new TaskBase { Name = first.Name }));
            QueryFilterDevice query = new QueryFilterDevice();
            query.QueryName = first.Name;
            new DBSession().Save(query);
            Assert.Throws<ExceptionDuplicateName>(() => new DBSession().Save(new QueryFilterDevice { QueryName = first.Name }));
            // another kind of object with a name in use is no duplicate
            Server server = new Server();
            server.Name = first.Name;
            new DBSession().Save(server);

            PolicyDB stale = (PolicyDB)BaseDataObjects.Get(first.ID, typeof(PolicyDB));
            first.Version = "2";
            first.Save();
            // first was saved with a new Version, so saving the older copy through a DBSession
            // throws instead of merging.
            Assert.Throws<ExceptionDatabaseStaleData>(() => new DBSession().Save(stale));

            // ReadByID with an unknown ID throws rather than returning null.
            Assert.Throws<ExceptionNotFound>(() => new DBSession().ReadByID(typeof(PolicyDB), Guid.NewGuid()));

            string port = Environment.GetEnvironmentVariable("PGPORT");
            // PGPORT is set to 1 for the two calls, and both the save and the query report
            // ExceptionDatabaseConnection. The finally restores the earlier value, and setting
            // null removes the variable if it was unset, so later tests connect again.
            Environment.SetEnvironmentVariable("PGPORT", "1");
            try
            {
                Assert.Throws<ExceptionDatabaseConnection>(() => new DBSession().Save(new Server()));
                Assert.Throws<ExceptionDatabaseConnection>(() => new DBSession().GetList(typeof(Server), "Name", "x"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PGPORT", port);
            }
        }

        [Fact]
        public void TheFirmwareLibraryIsSavedOneByOneAndAsAList()
        {
            string tag = Guid.NewGuid().ToString("N");
            FirmwareInfo single = new PJLFirmwareInfo("single-" + tag + ".rfu", "1.0", new DateTime(2024, 1, 2), "M607");
            single.Save();
            List<object> library = new List<object>
            {
                new JetdirectFirmwareInfo("jd-" + tag + ".dld", "V.45.31", new DateTime(2024, 2, 3), "2900nw"),
                new NetMfpFirmwareInfo("mfp-" + tag + ".bdl", "5.7", new DateTime(2024, 3, 4), "E50145"),
                new UnknownFirmwareInfo()
            };
            // The list is saved through the single record's instance, along with the argument 2.
            single.Save(library, 2);

            FirmwareInfo loaded = (FirmwareInfo)BaseDataObjects.Get(((FirmwareInfo)library[0]).ID, typeof(FirmwareInfo));
            // Reading by the base type FirmwareInfo returns the saved subclass.
            Assert.IsType<JetdirectFirmwareInfo>(loaded);
            Assert.Equal("V.45.31", loaded.Version);
            Assert.IsType<NetMfpFirmwareInfo>(BaseDataObjects.Get(((FirmwareInfo)library[1]).ID, typeof(FirmwareInfo)));

            // a stale copy is merged into the fresh row
            FirmwareInfo stale = (FirmwareInfo)BaseDataObjects.Get(single.ID, typeof(FirmwareInfo));
            single.Location = "https://example.invalid/a";
            single.Save();
            stale.Version = "1.1";
            stale.Description = "patched";
            // Both fields set on the stale copy survive the merge, as the next two reads show.
            stale.Save();
            Assert.Equal("1.1", ((FirmwareInfo)BaseDataObjects.Get(single.ID, typeof(FirmwareInfo))).Version);
            Assert.Equal("patched", ((FirmwareInfo)BaseDataObjects.Get(single.ID, typeof(FirmwareInfo))).Description);

            FirmwareIndexFileInfo index = new FirmwareIndexFileInfo();
            index.Name = "index-" + tag;
            // LastModified is held as text, not as a date.
            index.LastModified = "2026-11-30";
            index.Save();
            FirmwareIndexFileInfo staleIndex = (FirmwareIndexFileInfo)BaseDataObjects.Get(index.ID, typeof(FirmwareIndexFileInfo));
            index.TimeStamp = DateTime.Now;
            index.Save();
            staleIndex.LastModified = "2026-12-01";
            // The index's stale copy also merges after the original's save.
            staleIndex.Save();
            Assert.Equal("2026-12-01", ((FirmwareIndexFileInfo)BaseDataObjects.Get(index.ID, typeof(FirmwareIndexFileInfo))).LastModified);
        }

        [Fact]
        public void APolicyIsStoredEncryptedAndItsEditLockIsHeld()
        {
            PolicyDB policy = new PolicyDB();
            policy.Name = "locked-" + Guid.NewGuid();
            policy.PolicyData = "<Policy><Label>PLSnmpV1</Label></Policy>";
            policy.Save();
            // The raw PolicyXML column does not contain the label text, while Get below returns
            // the plain XML.
            Assert.DoesNotContain("PLSnmpV1", (string)Column("PolicyDBTable", "PolicyXML", policy.ID));

            PolicyDB mine = (PolicyDB)BaseDataObjects.Get(policy.ID, typeof(PolicyDB));
            Assert.Equal("<Policy><Label>PLSnmpV1</Label></Policy>", mine.PolicyData);
            // No one holds the lock until Lock is called.
            Assert.False(mine.IsLocked(2));
            Assert.True(mine.Lock(false, "alice", "session-a"));
            Assert.True(mine.IHaveLock("session-a"));
            // the lock is read from the stored policy, not from the copy asking
            Assert.Equal("alice", policy.GetLockInfo().who);

            PolicyDB theirs = (PolicyDB)BaseDataObjects.Get(policy.ID, typeof(PolicyDB));
            Assert.Equal("alice", theirs.GetLockInfo().who);
            Assert.True(theirs.IsLocked(2));
            Assert.False(theirs.IHaveLock("session-b"));
            // A second session cannot take the lock, and its ReleaseLock with its own name and
            // session leaves the first lock in place.
            Assert.False(theirs.Lock(false, "bob", "session-b"));
            theirs.ReleaseLock("bob", "session-b");
            Assert.True(mine.IsLocked(2));

            mine = (PolicyDB)BaseDataObjects.Get(policy.ID, typeof(PolicyDB));
            // mine is read again, and releasing with the holder's name and session frees the lock.
            mine.ReleaseLock("alice", "session-a");
            theirs = (PolicyDB)BaseDataObjects.Get(policy.ID, typeof(PolicyDB));
            Assert.False(theirs.IsLocked(2));
            // With the lock freed, the second session can take it.
            Assert.True(theirs.Lock(true, "bob", "session-b"));

            // a policy rebuilt from the VO of the stored one updates it and finds its lock
            PolicyDB edited = new PolicyDB(((PolicyDB)BaseDataObjects.Get(policy.ID, typeof(PolicyDB))).PolicyVO);
            edited.Version = "2";
            edited.Save();
            Assert.Equal("2", ((PolicyDB)BaseDataObjects.Get(policy.ID, typeof(PolicyDB))).Version);
            // PolicyMetaData built from the edited policy's VO reports the lock taken on the
            // stored row.
            PolicyMetaData metaData = new PolicyMetaData(edited.PolicyVO.PolicyMetaDataVO);
            Assert.Equal("bob", metaData.GetLockInfo().who);

            PolicyDB deleted = (PolicyDB)BaseDataObjects.Get(policy.ID, typeof(PolicyDB));
            // Delete on a policy keeps the row and marks it Deleted, unlike the Device in
            // PersistenceTests. After the delete, the policy reports no lock holder.
            deleted.Delete();
            Assert.Equal(State.Deleted, ((PolicyDB)BaseDataObjects.Get(policy.ID, typeof(PolicyDB))).State);
            Assert.Equal(string.Empty, deleted.GetLockInfo().who);
        }

        [Fact]
        public void StoredSecretsAreEncryptedWithTheSavedKeys()
        {
            DataKeys keys = new DataKeys();
            keys.PassPhrase = "pass phrase " + Guid.NewGuid();
            keys.SaltValue = "salt value";
            StringWriter entropy = new StringWriter();
            // Entropy is stored as the XML text of an EntropyConfig.
            new XmlSerializer(typeof(EntropyConfig)).Serialize(entropy, new EntropyConfig { Entropy = new byte[] { 1, 2, 3, 4 } });
            keys.Entropy = entropy.ToString();
            Assert.NotNull(keys.SaveWithReturn());
            // The raw PassPhraseEncrypted column differs from the pass phrase, while Get returns
            // the plain value.
            Assert.NotEqual(keys.PassPhrase, (string)Column("DataKeysTable", "PassPhraseEncrypted", keys.ID));
            DataKeys loaded = (DataKeys)BaseDataObjects.Get(keys.ID, typeof(DataKeys));
            Assert.Equal(keys.PassPhrase, loaded.PassPhrase);

            Credentials credentials = new Credentials();
            credentials.AdminPassword = "admin-secret";
            credentials.SnmpV3PrivacyPassword = "privacy-secret";
            credentials.Save();
            // Neither ToString nor DebugString shows the secrets, and the loop checks every raw
            // column of the row as well.
            Assert.DoesNotContain("-secret", credentials.ToString() + credentials.DebugString());
            foreach (object stored in Row("CredentialsTable", "*", credentials.ID))
            {
                Assert.DoesNotContain("-secret", stored.ToString());
            }
            Credentials back = (Credentials)BaseDataObjects.Get(credentials.ID, typeof(Credentials));
            Assert.Equal("admin-secret", back.AdminPassword);
            Assert.Equal("privacy-secret", back.SnmpV3PrivacyPassword);

            ServerConfig config = new ServerConfig();
            config.SmtpPassword = "smtp-secret";
            config.SaveWithReturn();
            // The SMTP password is stored only in its encrypted column and comes back plain
            // through Get.
            Assert.DoesNotContain("smtp-secret", (string)Column("ServerConfigTable", "SmtpEncryptedPassword", config.ID));
            Assert.Equal("smtp-secret", ((ServerConfig)BaseDataObjects.Get(config.ID, typeof(ServerConfig))).SmtpPassword);

            AssessmentValue value = new AssessmentValue();
            LabelValue label = new LabelValue(ValueContentsType.unknown, ValueTypeType.unknown);
            label.Value = "label-secret";
            value.LabelValue = label;
            value.Save();
            // The label value's text does not appear in the raw LabelValueXML column.
            Assert.DoesNotContain("label-secret", (string)Column("AssessmentValueTable", "LabelValueXML", value.ID));
            Assert.Equal("label-secret", ((AssessmentValue)BaseDataObjects.Get(value.ID, typeof(AssessmentValue))).LabelValue.ValueAsString());

            BaseDataObjects o = new BaseDataObjects();
            // EncryptData and DecryptData round-trip a string.
            string data = o.EncryptData("data");
            Assert.NotEqual("data", data);
            Assert.Equal("data", o.DecryptData(data));
            // The DPAPI round trip passes the same "test" and false to both calls.
            string dpapi = o.EncryptUsingDPAPI("dpapi", "test", false);
            Assert.NotEqual("dpapi", dpapi);
            Assert.Equal("dpapi", o.DecryptUsingDPAPI(dpapi, "test", false));
        }

        [Fact]
        public void ASaveThatStaysStaleThroughItsRetriesFails()
        {
            string tag = Guid.NewGuid().ToString("N");
            Credentials credentials = new Credentials();
            // Each kind of record is saved once, changed, and saved again while its table's
            // updates are kept stale. Every one must fail with ExceptionDatabaseStaleData.
            AssertStaysStale("CredentialsTable", credentials, () => credentials.AdminPassword = "changed");
            Connection connection = new Connection("001122334466", "10.1.0.9", "p9");
            AssertStaysStale("ConnectionTable", connection, () => connection.IPAddress = "10.1.0.10");
            Server server = new Server();
            AssertStaysStale("ServerTable", server, () => server.Name = "server-stale");
            SerialNumberFilters filters = new SerialNumberFilters();
            // Setting State to unchanged still gives the second save a change to write.
            AssertStaysStale("SerialNumberFiltersTable", filters, () => filters.State = State.unchanged);
            User user = new User();
            AssertStaysStale("UserTable", user, () => user.Name = "bob");
            UserPreference preference = new UserPreference();
            AssertStaysStale("UserPreferenceTable", preference, () => preference.PreferenceValue = (PreferenceValue)4);
            LSGroup group = new LSGroup(default(GroupType), "stale-" + tag, Guid.Empty, string.Empty, new QueryFilterDeviceVO(), true);
            AssertStaysStale("LSGroupTable", group, () => group.Name = "stale-2-" + tag);
            LSGroups groups = new LSGroups();
            AssertStaysStale("LSGroupsTable", groups, () => groups.State = State.unchanged);
            Permission permission = new Permission();
            AssertStaysStale("PermissionTable", permission, () => permission.State = State.unchanged);
            PermissionSet permissionSet = new PermissionSet();
            AssertStaysStale("PermissionSetTable", permissionSet, () => permissionSet.State = State.unchanged);
            Permissions permissions = new Permissions();
            AssertStaysStale("PermissionsTable", permissions, () => permissions.State = State.unchanged);
            PermissionsSet permissionsSet = new PermissionsSet();
            AssertStaysStale("PermissionsSetTable", permissionsSet, () => permissionsSet.State = State.unchanged);
            SortFilter sort = new SortFilter { TableAndFieldName = "a-" + tag };
            AssertStaysStale("SortFilterTable", sort, () => sort.TableAndFieldName = "stale-" + tag);
            DeviceAssessmentLog log = new DeviceAssessmentLog();
            AssertStaysStale("DeviceAssessmentLogTable", log, () => log.State = State.unchanged);
            DeviceChange change = new DeviceChange();
            AssertStaysStale("DeviceChangeTable", change, () => change.State = State.unchanged);
            AssessmentValue value = new AssessmentValue();
            AssertStaysStale("AssessmentValueTable", value, () => value.State = State.unchanged);
            // All six query filter kinds share QueryFilterTable. Each change uses a new GUID name,
            // so no two saves reuse a name.
            foreach (QueryFilter query in new QueryFilter[] { new QueryFilterDevice(), new QueryFilterDeviceAssessmentLog(), new QueryFilterDeviceChange(),
                new QueryFilterDeviceRecommendation(), new QueryFilterTask(), new QueryFilterPolicy() })
            {
                AssertStaysStale("QueryFilterTable", query, () => query.QueryName = "stale-" + Guid.NewGuid());
            }
            ScheduledReports report = new ScheduledReports();
            AssertStaysStale("ScheduledReportsTable", report, () => report.Name = "report-" + tag);
            TokenDetails token = new TokenDetails();
            AssertStaysStale("TokenDetailsTable", token, () => token.Token = "token-" + tag);
        }
    }
}
