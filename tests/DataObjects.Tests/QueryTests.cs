/*
 * Checks the criteria queries of DBSession against Server rows built by SavedServer. Each test
 * tags its rows with a fresh GUID fragment, so exact counts hold even when earlier runs have left
 * rows behind. The first test matches one to three column/value pairs in single lookups, plain
 * lists, IN and OR lists, ordered lists and counts. The remaining tests check the active-row count
 * of a named table and DeleteAll by column value.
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
    [Collection("database")]
    public class QueryTests
    {
        /// <summary>
        /// Builds, fills and saves a Server in one step. State defaults to Active, so only the
        /// Deleted case has to pass it.
        /// </summary>
        private static Server SavedServer(string name, string hostname, int retryCount, State state = State.Active)
        {
            Server server = new Server();
            server.Name = name;
            server.Hostname = hostname;
            server.RetryCount = retryCount;
            server.State = state;
            server.Save();
            return server;
        }

        [Fact]
        public void CriteriaFindListAndCountObjects()
        {
            // Eight hex characters of a new GUID make this run's names and hostname unique.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            Server a = SavedServer("a-" + tag, "h-" + tag, 1);
            Server b = SavedServer("b-" + tag, "h-" + tag, 2);
            Server c = SavedServer("c-" + tag, "h-" + tag, 3, State.Deleted);
            DBSession db = new DBSession();

            Assert.Equal(a.ID, ((Server)db.Get(typeof(Server), "Name", "a-" + tag)).ID);
            // With no match this Get returns null, whereas BaseDataObjects.Get by ID throws
            // ExceptionNotFound.
            Assert.Null(db.Get(typeof(Server), "Name", "none-" + tag));
            // The trailing true lets the % in "b-%"+tag match, so the server named "b-"+tag is
            // still found.
            Assert.Equal(b.ID, ((Server)db.Get(typeof(Server), "Name", "b-%" + tag, true)).ID);
            Assert.Equal(b.ID, ((Server)db.Get(typeof(Server), "Hostname", "h-" + tag, "RetryCount", 2)).ID);
            Assert.Equal(c.ID, ((Server)db.Get(typeof(Server), "Hostname", "h-" + tag, "RetryCount", 3, "State", State.Deleted)).ID);
            Assert.Equal(a.ID, ((Server)db.Get(typeof(Server), new Dictionary<string, object> { { "Hostname", "h-" + tag }, { "RetryCount", 1 } })).ID);

            // All three rows share the hostname, the Deleted one included, so a plain column match
            // does not filter by state.
            Assert.Equal(3, db.GetList(typeof(Server), "Hostname", "h-" + tag).Count);
            // Adding the state pair narrows the list to the two servers that are not deleted.
            Assert.Equal(2, db.GetList(typeof(Server), "Hostname", "h-" + tag, "State", State.active).Count);
            Assert.Single(db.GetList(typeof(Server), new Dictionary<string, object> { { "Hostname", "h-" + tag }, { "RetryCount", 3 } }));
            // GetListIn matches the last column against any value in the ArrayList, so retry
            // counts 1 and 3 pick a and c.
            Assert.Equal(2, db.GetListIn(typeof(Server), "Hostname", "h-" + tag, "RetryCount", new ArrayList { 1, 3 }).Count);
            // With State Active and counts 1, 2 and 3, c drops out for being Deleted, which leaves
            // a and b.
            Assert.Equal(2, db.GetListIn(typeof(Server), "Hostname", "h-" + tag, "State", State.Active, "RetryCount", new ArrayList { 1, 2, 3 }).Count);
            // Hostname and State must match and RetryCount must differ from 1, so of a and b only
            // b is left.
            Assert.Single(db.GetListMatchParm1AndParm2NotParm3(typeof(Server), "Hostname", "h-" + tag, "State", State.Active, "RetryCount", 1));
            // The OR of two names returns a and c, even though c is Deleted.
            Assert.Equal(2, db.GetListWithAnOR(typeof(Server), "Name", "a-" + tag, "Name", "c-" + tag).Count);

            // With false as the last argument, b (RetryCount 2) comes back before a (RetryCount
            // 1), so the highest count is first.
            IList ordered = db.GetOrderedList(typeof(Server), "Hostname", "h-" + tag, "State", State.Active, "URL", string.Empty, "RetryCount", false);
            Assert.Equal(new[] { b.ID, a.ID }, new[] { ((Server)ordered[0]).ID, ((Server)ordered[1]).ID });

            Assert.Equal(2, db.GetCount(typeof(Server), "Hostname", "h-" + tag, "State", State.Active));
            Assert.Equal(1, db.GetCount(typeof(Server), "Hostname", "h-" + tag, "State", State.Active, "RetryCount", 2));
            // GetCountOf counts every Server in the table, including rows from other tests, so
            // only a lower bound of three can be asserted.
            Assert.True(db.GetCountOf(typeof(Server)) >= 3);
            // The one session served every query above, so it is closed here.
            db.CloseSession();
        }

        [Fact]
        public void ActiveRowsOfATableAreCountedAndAnUnsafeNameIsRefused()
        {
            DBSession db = new DBSession();
            // A baseline is taken first because other tests leave rows, and only the difference is
            // asserted.
            int before = db.GetActiveCount("dbo.ServerTable");
            SavedServer("count-" + Guid.NewGuid(), "h", 0);
            SavedServer("count-" + Guid.NewGuid(), "h", 0, State.Deleted);
            // Two servers were added but one is Deleted, so the active count rises by exactly one.
            // The bracketed [dbo].[ServerTable] form is accepted as well as the dbo. form.
            Assert.Equal(before + 1, new DBSession().GetActiveCount("[dbo].[ServerTable]"));
            // A table name that carries a statement separator and further SQL is refused with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => new DBSession().GetActiveCount("ServerTable; drop table ServerTable"));
        }

        [Fact]
        public void AllObjectsOfAKindAreDeletedByColumnValue()
        {
            string tag = Guid.NewGuid().ToString("N");
            SavedServer("keep", "del-" + tag, 1);
            SavedServer("drop", "del-" + tag, 1);
            SavedServer("drop", "del-" + tag, 2);
            // This deletes every Server named "drop", whatever its hostname, so the check below
            // looks only at this run's tag.
            new DBSession().DeleteAll("Server", "Name", "drop", true);
            IList left = new DBSession().GetList(typeof(Server), "Hostname", "del-" + tag);
            Assert.Equal("keep", ((Server)Assert.Single(left)).Name);
            // a number column is compared with the value given as text
            int retryCount = new Random().Next(1000, int.MaxValue);
            SavedServer("by number", "del-" + tag, retryCount);
            // DeleteAll is called through a fresh Server instance, and the number is passed as its
            // text form.
            new Server().DeleteAll("Server", "RetryCount", retryCount.ToString(), true);
            Assert.Equal("keep", ((Server)Assert.Single(new DBSession().GetList(typeof(Server), "Hostname", "del-" + tag))).Name);
            // An unknown column comes back as NHibernate's GenericADOException rather than as one
            // of the store's own exceptions.
            Assert.Throws<NHibernate.Exceptions.GenericADOException>(() => new Server().DeleteAll("Server", "NoSuchColumn", "x", true));

            foreach (string name in new[] { "a-" + tag, "b-" + tag })
            {
                SortFilter sortFilter = new SortFilter();
                sortFilter.TableAndFieldName = name;
                sortFilter.Save();
            }
            // With false as the last argument, the row whose TableAndFieldName equals the value
            // survives and the b- row is the one removed.
            new SortFilter().DeleteAll("SortFilter", "TableAndFieldName", "a-" + tag, false);
            Assert.Single(new DBSession().GetList(typeof(SortFilter), "TableAndFieldName", "a-" + tag));
            Assert.Empty(new DBSession().GetList(typeof(SortFilter), "TableAndFieldName", "b-" + tag));
        }
    }
}
