/*
 * Checks CaXaUtil's writes into the Manage database. Each test first seeds master and document
 * rows through NewStep and NewDocument, on a connection from Helpers.Manage. It then calls
 * CaXaUtil and reads the outcome back with its own queries. Names come from Helpers.NewName and
 * document ids from Helpers.NewId, so tests sharing the database do not see each other's rows.
 * Which document table and content column UpdateManageGX uses depends on the PDM VaultName
 * setting, which one test changes and then restores.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ALNEVIASyncTool.BLL;
using FENTEBEX.BLL;
using FENTEBEX.Model;
using NUnit.Framework;
using SolroVel.DAL;

namespace Tests
{
    /// <summary>
    /// The Manage half of the sync, against the SQL Server stand-in.
    /// </summary>
    public class ManageTests
    {
        /// <summary>
        /// Master rows for a step type, an equipment and a mould, and a drawing document; returns the step.
        /// </summary>
        public static GarviliaXmlGXDataModel NewStep(Db2 db, string content, string prefix = "")
        {
            // Every name gets its own NewName suffix, so CaXaUtil can only find it among the rows
            // inserted below; the content is free text that no master row checks.
            GarviliaXmlGXDataModel step = new GarviliaXmlGXDataModel
            {
                GxName = Helpers.NewName(prefix + "step"), GxEquipment = Helpers.NewName(prefix + "equipment"), GxMould = Helpers.NewName(prefix + "mould"), GxContent = content
            };
            // Step types are found in obj113 by fld025125, equipment in obj112 and moulds in
            // obj115 by _System_ObjDescription; each row is inserted with deleted set to 0.
            db.insert("obj113", "RecordGuid", Guid.NewGuid().ToString(), "_System_objNBS", Helpers.NewName("GX"), "fld025125", step.GxName, "deleted", 0);
            db.insert("obj112", "RecordGuid", Guid.NewGuid().ToString(), "_System_ObjDescription", step.GxEquipment, "deleted", 0);
            db.insert("obj115", "RecordGuid", Guid.NewGuid().ToString(), "_System_ObjDescription", step.GxMould, "deleted", 0);
            return step;
        }

        public static string NewDocument(Db2 db, int docId, int version, string table = "obj135")
        {
            string guid = Guid.NewGuid().ToString();
            // Returns the row's RecordGuid, which the tests below use to find ConfigurationData
            // rows through ParentGuid and FilesReferences rows through ParentRecordGuid.
            db.insert(table, "RecordGuid", guid, "SWPDMDocumentId", docId, "VersionIndex", version, "deleted", 0);
            return guid;
        }

        [Test]
        public void CheckGxModelPassesKnownNames()
        {
            using (Db2 db = Helpers.Manage())
            {
                string msg = "";
                // The "O'Neil " prefix puts an apostrophe into all three names of the second step,
                // so the lookups must cope with a quote in the value.
                Assert.IsTrue(new CaXaUtil().CheckGxModel(new List<GarviliaXmlGXDataModel> { NewStep(db, "a"), NewStep(db, "b", "O'Neil ") }, ref msg));
                Assert.AreEqual("", msg);
            }
        }

        [Test]
        public void CheckGxModelListsEachUnknownName()
        {
            using (Db2 db = Helpers.Manage())
            {
                GarviliaXmlGXDataModel known = NewStep(db, "a");
                // None of these names is in the master tables; msg must name each one, with the
                // step type followed by ";" and the equipment and the mould each followed by ",".
                GarviliaXmlGXDataModel unknown = new GarviliaXmlGXDataModel { GxName = "no-step", GxEquipment = "no-equipment", GxMould = "no-mould" };
                string msg = "";
                Assert.IsFalse(new CaXaUtil().CheckGxModel(new List<GarviliaXmlGXDataModel> { known, unknown }, ref msg));
                StringAssert.Contains("工序类型：no-step;", msg);
                StringAssert.Contains("设备：no-equipment,", msg);
                StringAssert.Contains("模具：no-mould,", msg);
                StringAssert.DoesNotContain(known.GxName, msg);
            }
        }

        /// <summary>
        /// The vault name selects the document table and the content column: GARVILIA_PDM uses
        /// obj135 and fld025726, while NCSE_PDM uses obj10140 and fld025732.
        /// </summary>
        [TestCase("GARVILIA_PDM", "obj135", "fld025726")]
        [TestCase("NCSE_PDM", "obj10140", "fld025732")]
        public void UpdateManageGXInsertsTheStepsAndReplacesThemOnARerun(string vault, string documents, string content)
        {
            using (Db2 db = Helpers.Manage())
            {
                int docId = Helpers.NewId();
                NewDocument(db, docId, 1, documents);
                // The same document id gets versions 1 and 2; the query below only looks under
                // version 2's GUID with ParentVersion 2, so the steps are expected on the latest
                // version.
                string parent = NewDocument(db, docId, 2, documents);
                List<GarviliaXmlGXDataModel> steps = new List<GarviliaXmlGXDataModel> { NewStep(db, "first"), NewStep(db, "second") };
                // LocalSetting is static and shared by every test, so the finally block sets it
                // back to GARVILIA_PDM even if an assertion fails.
                INIUtil.LocalSetting["PDM"]["VaultName"] = vault;
                try
                {
                    CaXaUtil cu = new CaXaUtil();
                    Assert.IsTrue(cu.UpdateManageGX(steps, docId, true));
                    Assert.IsTrue(cu.UpdateManageGX(steps, docId, true));
                }
                finally
                {
                    INIUtil.LocalSetting["PDM"]["VaultName"] = "GARVILIA_PDM";
                }
                // Rows in insertion order: the first run's two rows, then the rerun's two.
                DataTable rows = db.query($"select {content}, Marker, OrderIndex, isDeleted from ConfigurationData where ParentGuid = @p and ParentVersion = 2 order by idConfigurationData",
                    db.getParam("@p", parent));
                Assert.AreEqual(4, rows.Rows.Count);
                // Each string is content|Marker|OrderIndex|isDeleted; for example "second|002|1|0"
                // is the second step with marker 002, index 1, not deleted. The first run's rows
                // end with 1, so a rerun marks the old rows deleted and adds new ones.
                string[] expected = { "first|001|0|1", "second|002|1|1", "first|001|0|0", "second|002|1|0" };
                for (int i = 0; i < 4; i++)
                    Assert.AreEqual(expected[i], string.Join("|", rows.Rows[i].ItemArray));
            }
        }

        [Test]
        public void UpdateManageItemnumberMarksAKnownItemOnly()
        {
            using (Db2 db = Helpers.Manage())
            {
                string item = Helpers.NewName("ITEM");
                db.insert("OBJ121", "RecordGuid", Guid.NewGuid().ToString(), "_System_objNBS", item, "revision", 0, "deleted", 0);
                // A known item has fld036752 set to the text checked below; a newly made, unknown
                // item number gives false.
                Assert.IsTrue(new CaXaUtil().UpdateManageItemnumber(item));
                Assert.AreEqual("已完成工艺设计", db.scalarStr("select fld036752 from OBJ121 where _System_objNBS = @i", db.getParam("@i", item)));
                Assert.IsFalse(new CaXaUtil().UpdateManageItemnumber(Helpers.NewName("ITEM")));
            }
        }

        [Test]
        public void UpdateManageRefAddsOneReferenceOnly()
        {
            using (Db2 db = Helpers.Manage())
            {
                int docId = Helpers.NewId();
                string parent = NewDocument(db, docId, 1);
                string item = Helpers.NewName("ITEM");
                db.insert("OBJ121", "RecordGuid", Guid.NewGuid().ToString(), "_System_objNBS", item, "revision", 0, "deleted", 0);
                CaXaUtil cu = new CaXaUtil();
                // The second call also succeeds but must not add a row, so exactly one reference
                // remains under the document.
                Assert.IsTrue(cu.UpdateManageRef(item, docId));
                Assert.IsTrue(cu.UpdateManageRef(item, docId));
                Assert.AreEqual(1, db.scalarInt("select count(1) from FilesReferences where ParentRecordGuid = @p", db.getParam("@p", parent)));
            }
        }

        [Test]
        public void ExistGXTellsWhetherAVersionHasSteps()
        {
            using (Db2 db = Helpers.Manage())
            {
                int docId = Helpers.NewId();
                NewDocument(db, docId, 3);
                CaXaUtil cu = new CaXaUtil();
                // Version 3 exists but has no steps yet, so the answer is false.
                Assert.IsFalse(cu.ExistGX(docId.ToString(), 3));
                cu.UpdateManageGX(new List<GarviliaXmlGXDataModel> { NewStep(db, "a") }, docId);
                // ManageDb now holds an empty connection string, yet the following call must still
                // find the steps, so ExistGX is expected to answer without ManageDb's settings.
                ManageDb.init("", "", "", "", null);
                Assert.IsTrue(cu.ExistGX(docId.ToString(), 3));
                Assert.IsFalse(cu.ExistGX(docId.ToString(), 2));
                // An id that is not a number, such as "D-123", gives false rather than an
                // exception.
                Assert.IsFalse(cu.ExistGX("D-" + docId, 3));
            }
        }
    }
}
