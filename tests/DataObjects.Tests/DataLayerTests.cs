/*
 * Checks that creating the first Device takes under five seconds and leaves the session factory
 * built. It then checks that a DBSession opens a session, commits an empty transaction, and closes
 * the session on CloseSession.
 */
using System;
using System.Diagnostics;
using DataObjects;
using NHibernate;
using Xunit;

namespace DataObjects.Tests
{
    /// <summary>
    /// xUnit runs tests of the same collection one at a time, never in parallel with each other.
    /// </summary>
    [Collection("database")]
    public class DataLayerTests
    {
        [Fact]
        public void TheFactoryIsBuiltAtOnceAndASessionRunsATransaction()
        {
            Stopwatch watch = Stopwatch.StartNew();
            Device device = new Device();
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(5));
            Assert.NotNull(DSSessionVariables.Instance.SessionFactory);

            DBSession db = new DBSession();
            ISession session = db.GetSession();
            Assert.True(session.IsOpen);
            db.BeginTransaction();
            db.CommitTransaction();
            db.CloseSession();
            Assert.False(session.IsOpen);
        }
    }
}
