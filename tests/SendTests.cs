/*
 * Exercises Yixipdm.SetPdmCard end to end. Before each test, SetUp builds a fresh vault with one
 * drawing and one part. It adds matching Manage rows: two process steps, a parent document and an
 * OBJ121 item. It also writes the drawing file as XML carrying 38 card attributes and the step
 * list. The tests then check the vault card, the reference, the lock state, and the
 * ConfigurationData, OBJ121 and FilesReferences rows. The Timeout attribute caps each test at
 * 120000 ms.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ALNEVIA.PDM;
using BELROVAN;
using FENTEBEX;
using FENTEBEX.BLL;
using FENTEBEX.Model;
using NUnit.Framework;
using SolroVel.DAL;

namespace Tests
{
    /// <summary>
    /// Sending a drawing, from the host's call to the vault and the Manage tables.
    /// </summary>
    [Timeout(120000)]
    public class SendTests
    {
        /// <summary>
        /// Set fresh by SetUp for each test: drawing and part are full vault paths, item keys both
        /// the drawing's plm_条目号 variable and the OBJ121 row, and parent is the ParentGuid the step
        /// rows are matched on.
        /// </summary>
        private string drawing, part, item, parent;
        private List<GarviliaXmlGXDataModel> steps;

        [SetUp]
        public void MakeVaultAndManageRows()
        {
            int docId = Helpers.NewId();
            string number = Helpers.NewName("DWG");
            item = Helpers.NewName("ITEM");
            // The drawing gets Id docId and the item variable, and these are the same values the
            // Manage rows below use. The part gets the number that the drawing XML names.
            string vault = Helpers.NewVault($"[Drawings/GX_01_DCCC_A.exb]\nId={docId}\nState=编辑中\nVar.plm_条目号={item}\n\n"
                + $"[Parts/P1.SLDPRT]\nId={Helpers.NewId()}\nVar.swm_图号={number}\n", "Parts/P1.SLDPRT", "Drawings/GX_01_DCCC_A.exb");
            drawing = Path.Combine(vault, "Drawings", "GX_01_DCCC_A.exb");
            part = Path.Combine(vault, "Parts", "P1.SLDPRT");
            using (Db2 db = Helpers.Manage())
            {
                // The steps go into the XML in this order, and the ConfigurationData assertion
                // depends on that order.
                steps = new List<GarviliaXmlGXDataModel> { ManageTests.NewStep(db, "切割"), ManageTests.NewStep(db, "折弯") };
                parent = ManageTests.NewDocument(db, docId, 1);
                db.insert("OBJ121", "RecordGuid", item, "_System_objNBS", item, "revision", 0, "deleted", 0);
                // Inserted only when the table is empty, so repeated setups don't add duplicate
                // rows.
                if (db.scalarInt("select count(1) from ObjectsFileStructure") == 0)
                    db.insert("ObjectsFileStructure", "ObjectId", 121, "FileStructureName", "工艺文件");
            }
            // Builds " D1='v1' D2='v2' … D38='v38'"; the test expects v1 in plm_产品名称 and v38 in
            // plm_caxa日期.
            string card = string.Concat(Enumerable.Range(1, 38).Select(i => $" D{i}='v{i}'"));
            // Itemlingjiantuhao holds the part's number, and the test later expects the drawing to
            // reference the part.
            File.WriteAllText(drawing, $"<CappInfo><Common Itemlingjiantuhao='{number}'{card}/>"
                + string.Concat(steps.Select(s => $"<Step GxName='{s.GxName}' GxContent='{s.GxContent}' GxEquipment='{s.GxEquipment}' GxMould='{s.GxMould}'/>"))
                + "</CappInfo>");
        }

        [Test]
        public void SetPdmCardSendsTheDrawingAndARerunReplacesTheSteps()
        {
            // Expects 1 here; the failing case below expects 0.
            Assert.AreEqual(1, Yixipdm.SetPdmCard(drawing));
            IApi2 api = new Api2().Init("GARVILIA_PDM", "", "");
            int drawingId = api.GetFileIdByPath(drawing, out int folderId);
            Dictionary<string, string> card = api.GetCardData(drawingId, folderId, "");
            Assert.AreEqual("v1", card["plm_产品名称"]);
            Assert.AreEqual("v38", card["plm_caxa日期"]);
            Assert.IsTrue(api.FileinReference(part, drawing));
            // After the send, neither the drawing nor the part may be left locked.
            Assert.IsFalse(api.IsLocked(drawingId));
            Assert.IsFalse(api.IsLocked(api.GetFileIdByPath(part, out folderId)));

            Assert.AreEqual(1, Yixipdm.SetPdmCard(drawing));
            using (Db2 db = Helpers.Manage())
            {
                // Ordered by id, the first run's two steps are now marked isDeleted 1 and the
                // rerun added two rows with 0, so a rerun replaces the steps instead of appending
                // them.
                CollectionAssert.AreEqual(new[] { "1|切割", "1|折弯", "0|切割", "0|折弯" },
                    db.query("select isDeleted, fld025726 from ConfigurationData where ParentGuid = @p order by idConfigurationData", db.getParam("@p", parent))
                        .Rows.Cast<System.Data.DataRow>().Select(r => string.Join("|", r.ItemArray)));
                Assert.AreEqual("已完成工艺设计", db.scalarStr("select fld036752 from OBJ121 where _System_objNBS = @i", db.getParam("@i", item)));
                // Still one reference row after two runs, so the rerun doesn't duplicate it.
                Assert.AreEqual(1, db.scalarInt("select count(1) from FilesReferences where ParentRecordGuid = @p", db.getParam("@p", parent)));
            }
        }

        [Test]
        public void SetPdmCardTellsWhenTheStepsAreNotStored()
        {
            // A vault whose name has no Manage document table: the steps can't be stored.
            string vault = Path.GetDirectoryName(Path.GetDirectoryName(drawing));
            // Moving the folder and changing the configured vault name together keep the path and
            // the setting consistent under the new name.
            Directory.Move(vault, Path.Combine(Path.GetDirectoryName(vault), "OTHER_PDM"));
            INIUtil.LocalSetting["PDM"]["VaultName"] = "OTHER_PDM";
            List<string> captions = new List<string>();
            try
            {
                // Message boxes raised during the call are closed so the test doesn't block, and
                // their captions are collected for the check below.
                Assert.AreEqual(0, Helpers.ClosingMessageBoxes(() => Yixipdm.SetPdmCard(drawing.Replace("GARVILIA_PDM", "OTHER_PDM")), captions));
            }
            finally
            {
                // Restored in finally so a failing assertion doesn't leave later tests pointed at
                // the other vault name.
                INIUtil.LocalSetting["PDM"]["VaultName"] = "GARVILIA_PDM";
            }
            // Exactly one message box is expected.
            CollectionAssert.AreEqual(new[] { "Manage数据写入异常" }, captions);
        }

        [Test]
        public void SetPdmCard2ThroughTheInterfaceSendsTheDrawing()
        {
            // The call goes through the interface, so it reaches Yixipdm's implementation of
            // SetPdmCard2.
            Assert.AreEqual(1, ((BelroVanInterface)new Yixipdm()).SetPdmCard2(drawing));
            using (Db2 db = Helpers.Manage())
                Assert.AreEqual(2, db.scalarInt("select count(1) from ConfigurationData where ParentGuid = @p and isDeleted = 0", db.getParam("@p", parent)));
        }
    }
}
