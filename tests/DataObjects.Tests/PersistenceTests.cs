/*
 * Exercises the whole life of a stored object against the shared database. A Device is saved, read
 * back by ID and by column pairs, then updated from two copies, so the later save from the stale
 * copy is merged rather than lost. The device is then deleted and checked to be gone. The test
 * ends by saving User objects through an unrelated BaseDataObjects instance, first one at a time
 * and then as a list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using DataObjects;
using LocksmithCore;
using Xunit;

namespace DataObjects.Tests
{
    /// <summary>
    /// Test classes in the "database" collection share one fixture, and xUnit never runs them in
    /// parallel with each other, so rows written here are not raced by the other classes in the
    /// collection.
    /// </summary>
    [Collection("database")]
    public class PersistenceTests
    {
        [Fact]
        public void ADataObjectIsSavedLoadedChangedAndDeleted()
        {
            Device device = new Device("printer-save");
            device.AddOrMergeConnection(new Connection("001122334455", "10.1.0.5", "p1"), true, true, true);
            device.AddOrMergeConnection(new Connection("00112233AABB", "10.1.0.6", "p2"), true, true, false);
            device.Credentials.AdminPassword = "secret";
            device.Save();
            Assert.NotEqual(Guid.Empty, device.ID);
            Assert.Equal(1, device.DBVersion);

            Device loaded = (Device)BaseDataObjects.Get(device.ID, typeof(Device));
            Assert.Equal("printer-save", loaded.Name);
            Assert.Equal(2, loaded.Connections.Count);
            Assert.Equal("10.1.0.5", loaded.ActiveConnectionRef.ConnectionRefIPAddress);

            // a stale copy is merged into the fresh row and saved again
            Device stale = (Device)BaseDataObjects.Get(device.ID, typeof(Device));
            loaded.Model = "M607";
            loaded.Save();
            stale.SerialNumber = "CN123";
            // The stale copy still has the version that loaded just replaced, yet its save is
            // expected to merge rather than throw, and it keeps the SerialNumber set here.
            stale.Save();
            Device fresh = (Device)BaseDataObjects.Get(device.ID, typeof(Device));
            Assert.Equal("CN123", fresh.SerialNumber);
            // Each save raises DBVersion by one: 1 from the first save, 2 from loaded, and 3 from
            // the merged stale save.
            Assert.Equal(3, fresh.DBVersion);

            Device found = (Device)BaseDataObjects.Get(typeof(Device), "ID", device.ID, "SerialNumber", "CN123");
            Assert.Equal(device.ID, found.ID);

            fresh.Delete();
            // After a delete, Get by ID throws ExceptionNotFound instead of returning null.
            Assert.Throws<ExceptionNotFound>(() => BaseDataObjects.Get(device.ID, typeof(Device)));
            // a delete that fails is no success
            Assert.Throws<NHibernate.StaleObjectStateException>(() => stale.Delete());

            // any object is saved through another one, alone or in a list
            User user = new User { Name = "saved-through" };
            new BaseDataObjects().Save(user);
            Assert.Equal("saved-through", ((User)BaseDataObjects.Get(user.ID, typeof(User))).Name);
            List<object> users = new List<object> { new User { Name = "u1" }, new User { Name = "u2" }, new User { Name = "u3" } };
            // The list holds three users and the call passes 2 as well, yet all three are read
            // back below.
            new BaseDataObjects().Save(users, 2);
            foreach (User each in users)
            {
                Assert.Equal(each.Name, ((User)BaseDataObjects.Get(each.ID, typeof(User))).Name);
            }
        }
    }
}
