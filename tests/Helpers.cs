using System;
using System.IO;
using System.Text;
using ALNEVIASyncTool.BLL;
using FENTEBEX.BLL;
using SolroVel.DAL;

namespace Tests
{
    /// <summary>
    /// Vaults under a new PDM_VAULTS folder, and Manage connections made from the shipped setting.ini.
    /// </summary>
    public static class Helpers
    {
        private static int nextId = new Random().Next(1000000, 100000000);

        public static int NewId()
        {
            return ++nextId;
        }

        public static string NewName(string prefix)
        {
            return prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        public static Db2 Manage()
        {
            new CaXaUtil();
            ManageDb.init(INIUtil.GetSetting("DBServer", "Manage"), INIUtil.GetSetting("DBUid", "Manage"),
                INIUtil.GetSetting("DBPwd", "Manage"), INIUtil.GetSetting("Database", "Manage"), null);
            return ManageDb.open();
        }

        /// <summary>
        /// Makes the vault GARVILIA_PDM with the given files and state file; returns its folder.
        /// </summary>
        public static string NewVault(string stateFile, params string[] files)
        {
            string vaults = Path.Combine(Path.GetTempPath(), NewName("vaults"));
            string vault = Path.Combine(vaults, "GARVILIA_PDM");
            Directory.CreateDirectory(vault);
            Environment.SetEnvironmentVariable("PDM_VAULTS", vaults);
            foreach (string file in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(vault, file)));
                File.WriteAllText(Path.Combine(vault, file), "");
            }
            File.WriteAllText(Path.Combine(vault, "vault.txt"), stateFile, Encoding.UTF8);
            return vault;
        }
    }
}
