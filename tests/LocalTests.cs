/*
 * Covers the helpers that need no database. XmlUtil is checked turning process XML into a card
 * model plus an ordered list of steps, and CaXaUtil.GetDescDir mapping a drawing name to a folder.
 * Log2 is checked writing entries into a dated file in a logs folder beside its assembly. INIUtil
 * is checked reading the shipped setting.ini.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FENTEBEX.BLL;
using FENTEBEX.Model;
using NUnit.Framework;
using SolroVel.Utils;

namespace Tests
{
    public class LocalTests
    {
        [Test]
        public void XmlUtilReadsTheCardAndTheStepsInOrder()
        {
            // Attributes of Common map onto properties of the same name; Unknown has no property
            // and is ignored, D2 is absent and stays null, and the Step elements must come back in
            // document order.
            string xml = "<CappInfo><Common Itemlingjiantuhao='DWG-1' D1='a' D38='z' Unknown='x'/>"
                + "<Step GxName='下料' GxHour='1'/><Step GxName='折弯' GxMould='M'/></CappInfo>";
            Assert.IsTrue(new XmlUtil().LoadCaxaXMLData(xml, out GarviliaXMLDataModel info, out List<GarviliaXmlGXDataModel> steps));
            Assert.AreEqual("DWG-1", info.Itemlingjiantuhao);
            Assert.AreEqual("z", info.D38);
            Assert.IsNull(info.D2);
            CollectionAssert.AreEqual(new[] { "下料", "折弯" }, steps.Select(s => s.GxName));
            Assert.AreEqual("1", steps[0].GxHour);
            Assert.IsNull(steps[0].GxMould);
        }

        [Test]
        public void XmlUtilRefusesMalformedTextAndTextWithoutCommon()
        {
            // On malformed text the result is false, but info is still non-null with null fields
            // and steps is an empty list rather than null.
            Assert.IsFalse(new XmlUtil().LoadCaxaXMLData("<CappInfo><Common D1='a'>", out GarviliaXMLDataModel info, out List<GarviliaXmlGXDataModel> steps));
            Assert.IsNull(info.D1);
            Assert.IsEmpty(steps);
            // Well-formed XML that has a Step but no Common element is also refused, and its step
            // is not returned.
            Assert.IsFalse(new XmlUtil().LoadCaxaXMLData("<CappInfo><Step GxName='a'/></CappInfo>", out info, out steps));
            Assert.IsEmpty(steps);
        }

        [Test]
        public void GetDescDirMapsTheThirdPartOfTheName()
        {
            CaXaUtil cu = new CaXaUtil();
            // The third underscore-separated part, "dccc", is matched regardless of case, and the
            // leading folders of the path make no difference; an unknown code such as NONE, or a
            // name with fewer than three parts, gives "".
            Assert.AreEqual("DCCC_大连中集\\02_零件库\\02_工艺数据", cu.GetDescDir("/cards/JJ_01_dccc_A.exb"));
            Assert.AreEqual("", cu.GetDescDir("JJ_01_NONE_A.exb"));
            Assert.AreEqual("", cu.GetDescDir("JJ_DCCC.exb"));
        }

        [Test]
        public void LogWritesTypeModuleAndMessageIntoTheDaysFile()
        {
            Log2.Init(typeof(Log2).Assembly);
            string message = Helpers.NewName("message");
            Log2.I(message, "Module");
            // Entries logged while the writer takes earlier ones from the queue all arrive, once each.
            for (int i = 0; i < 40000; i++)
            {
                Log2.I(message + " #" + i);
                // Pausing after entry 2000, the 2001st, gives the writer time to start, so the
                // remaining 37999 entries are queued while it is already writing.
                if (i == 2000)
                    Thread.Sleep(300);
            }
            string file = Path.Combine(Path.GetDirectoryName(typeof(Log2).Assembly.Location), "logs", DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            // The file is read once the writer has gone quiet: a write that meets a reader is dropped.
            long size;
            // The size is sampled, then compared with the size one second later; the loop ends
            // only after a full second with no growth.
            do
            {
                size = File.Exists(file) ? new FileInfo(file).Length : 0;
                Thread.Sleep(1000);
            }
            while (size != new FileInfo(file).Length);
            string text = File.ReadAllText(file);
            StringAssert.Contains(" -INFO Module : " + message, text);
            // The log file keeps entries from earlier runs, but the message's new suffix matches
            // only this run's lines; equal distinct and total counts of 40000 mean that no entry
            // was lost and none was written twice.
            string[] lines = text.Split('\n').Where(l => l.Contains(message + " #")).ToArray();
            Assert.AreEqual(40000, lines.Distinct().Count());
            Assert.AreEqual(40000, lines.Length);
        }

        [Test]
        public void GetSettingReadsTheShippedSettingFile()
        {
            INIUtil.loadLocalSetting();
            Assert.AreEqual("GARVILIA_PDM", INIUtil.GetSetting("VaultName", "PDM"));
            Assert.AreEqual("GARVILIA_PLM", INIUtil.GetSetting("Database", "Manage"));
            // A group that is not in the file gives "" rather than null or an exception.
            Assert.AreEqual("", INIUtil.GetSetting("VaultName", "NoSuchGroup"));
        }
    }
}
