/*
 * Checks Db2's own calls against the Manage database. Each test opens its own connection through
 * Helpers.Manage inside a using block. Rows, tables and version values get new GUID-based names,
 * so repeated runs on the same database neither collide nor pass on leftover data. The one test
 * that changes Db2's static connection settings puts GlobalConnString back in a finally block.
 */
using System;
using FENTEBEX.Model;
using NUnit.Framework;
using SolroVel.DAL;

namespace Tests
{
    /// <summary>
    /// Db2's own calls, against the SQL Server stand-in.
    /// </summary>
    public class Db2Tests
    {
        [Test]
        public void QueryMapsColumnsOntoAModelIgnoringCase()
        {
            using (Db2 db = Helpers.Manage())
            {
                string guid = Guid.NewGuid().ToString();
                // insert takes the table, then alternating column names and values, and is
                // expected to report one affected row; the apostrophe in the value checks that
                // quoting does not break the statement and that the text is stored as given.
                Assert.AreEqual(1, db.insert("obj112", "RecordGuid", guid, "_System_ObjDescription", "设备'1", "deleted", 0));
                // The column aliases differ in case from the properties ComponentName and
                // ComponentReference yet must still map onto them; a property with no matching
                // column, such as AssyName, stays null.
                FileInfoModel m = db.query<FileInfoModel>("select _System_ObjDescription as COMPONENTNAME, RecordGuid as componentreference from obj112 where RecordGuid = @g",
                    db.getParam("@g", guid))[0];
                Assert.AreEqual("设备'1", m.ComponentName);
                Assert.AreEqual(guid, m.ComponentReference);
                Assert.IsNull(m.AssyName);
            }
        }

        public class TypedRow
        {
            public int Number { get; set; }
            public bool Flag { get; set; }
            public DateTime Stamp { get; set; }
        }

        [Test]
        public void QueryMapsIntBitAndDatetimeColumnsOntoTheirTypes()
        {
            using (Db2 db = Helpers.Manage())
            {
                // The N format gives 32 hex digits with no dashes, so prefixing T makes a legal
                // table name that differs on each run.
                string table = "T" + Guid.NewGuid().ToString("N");
                db.exec("create table " + table + "(Number int, Flag bit, Stamp datetime)");
                // Whole seconds only, so the value survives the datetime column's rounding and
                // compares equal after the round trip.
                DateTime stamp = new DateTime(2026, 12, 14, 10, 30, 15);
                db.insert(table, "Number", 42, "Flag", true, "Stamp", stamp);
                TypedRow row = db.query<TypedRow>("select * from " + table)[0];
                Assert.AreEqual(42, row.Number);
                Assert.IsTrue(row.Flag);
                Assert.AreEqual(stamp, row.Stamp);
            }
        }

        [Test]
        public void CheckConnectionNeedsAConnectionString()
        {
            // With GlobalConnString and the string given to init both cleared, checkConnection has
            // no connection string to try and must report false.
            string global = Db2.GlobalConnString;
            Db2.GlobalConnString = null;
            Db2.init(null);
            try
            {
                Assert.IsFalse(Db2.checkConnection());
                using (Db2 db = Helpers.Manage())
                    Db2.init(db.CurrentConnString);
                Assert.IsTrue(Db2.checkConnection());
            }
            finally
            {
                Db2.GlobalConnString = global;
            }
        }

        [Test]
        public void UpdateRefusesAnEmptyWhere()
        {
            // A where clause of only a space must count as empty; Assert.Throws wants exactly
            // System.Exception, so a derived exception type would fail the test.
            using (Db2 db = Helpers.Manage())
                Assert.Throws<Exception>(() => db.update("obj112", " ", "deleted", 1));
        }

        [Test]
        public void RollbackDiscardsARowAndCommitKeepsOne()
        {
            using (Db2 db = Helpers.Manage())
            {
                string guid = Guid.NewGuid().ToString();
                // The same GUID is inserted twice: after rollback its count must be 0, and after
                // commit it must be 1, which also shows that the rolled-back row left nothing
                // behind.
                db.beginTransaction();
                db.insert("obj115", "RecordGuid", guid, "deleted", 0);
                db.rollback();
                Assert.AreEqual(0, db.scalarInt("select count(1) from obj115 where RecordGuid = @g", db.getParam("@g", guid)));
                db.beginTransaction();
                db.insert("obj115", "RecordGuid", guid, "deleted", 0);
                db.commit();
                Assert.AreEqual(1, db.scalarInt("select count(1) from obj115 where RecordGuid = @g", db.getParam("@g", guid)));
            }
        }

        [Test]
        public void ExistsTableAndColumnTellWhatTheSchemaHolds()
        {
            using (Db2 db = Helpers.Manage())
            {
                // ConfigurationData and the column obj113.fld025125 are ones the other tests write
                // to, so the schema is expected to hold them.
                Assert.IsTrue(db.existsTable("ConfigurationData"));
                Assert.IsFalse(db.existsTable("NoSuchTable"));
                Assert.IsTrue(db.existsColumn("obj113", "fld025125"));
                Assert.IsFalse(db.existsColumn("obj113", "NoSuchColumn"));
            }
        }

        [Test]
        public void TableVersionKeepsTheLastValueSet()
        {
            using (Db2 db = Helpers.Manage())
            {
                // The version is set twice, each time to a newly made name, so the assertion only
                // passes if the second call replaced the first and not because of a value left by
                // an earlier run.
                db.setTableVersion("obj10140", Helpers.NewName("v1"));
                string second = Helpers.NewName("v2");
                db.setTableVersion("obj10140", second);
                Assert.AreEqual(second, db.getTableVersion("obj10140"));
            }
        }
    }
}
