/*
 * Checks two vault reads against vaults built from a short description: GetFileStatus returns a
 * file's State value, and CaXaUtil.GetPdmCardValue returns the plm_条目号 variable or an empty
 * string.
 */
using System.IO;
using BELROVAN;
using FENTEBEX;
using FENTEBEX.BLL;
using NUnit.Framework;

namespace Tests
{
    public class VaultTests
    {
        [Test]
        public void GetFileStatusTellsTheStateFromTheVault()
        {
            string vault = Helpers.NewVault("[Drawings/A.exb]\nId=7\nState=审批中\n", "Drawings/A.exb");
            Assert.AreEqual("审批中", new Yixipdm().GetFileStatus(Path.Combine(vault, "Drawings", "A.exb")));
        }

        [Test]
        public void GetPdmCardValueGivesTheValueOrEmpty()
        {
            // There are three cases: A has a value, B's value is only spaces, and C is listed with
            // no section; B and C must both give "".
            string vault = Helpers.NewVault("[A.exb]\nId=1\nVar.plm_条目号=ITEM-1\n\n[B.exb]\nId=2\nVar.plm_条目号=  \n", "A.exb", "B.exb", "C.exb");
            CaXaUtil cu = new CaXaUtil();
            // The API is loaded by type name from the DLL in the configured directory, not
            // constructed directly.
            IApi2 api = Loader.LoadInstance<IApi2>(Path.Combine(INIUtil.AssemblyDirectory, INIUtil.GetSetting("BelroVanDir", "Dir"), "ALNEVIA.PDM.dll"),
                "ALNEVIA.PDM.Api2", false).Init("GARVILIA_PDM", "", "");
            Assert.AreEqual("ITEM-1", cu.GetPdmCardValue(api, Path.Combine(vault, "A.exb")));
            Assert.AreEqual("", cu.GetPdmCardValue(api, Path.Combine(vault, "B.exb")));
            Assert.AreEqual("", cu.GetPdmCardValue(api, Path.Combine(vault, "C.exb")));
        }
    }
}
