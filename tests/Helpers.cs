/*
 * Shared fixtures for the tests: unique ids and names, Manage database connections built from the
 * settings file, a runner that closes message boxes while a call is in progress, and throwaway
 * vault folders. NewVault also sets the process-wide PDM_VAULTS variable, so any vault opened
 * afterwards in the same process resolves under the newest folder. Manage must be called before
 * each Db2 use, because it re-initialises ManageDb's static connection string on every call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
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
        /// <summary>
        /// The starting point is random in [1000000, 100000000), so ids from separate runs are
        /// unlikely to meet rows already in the shared database; NewId increments before returning,
        /// so the first id is start + 1.
        /// </summary>
        private static int nextId = new Random().Next(1000000, 100000000);

        public static int NewId()
        {
            return ++nextId;
        }

        public static string NewName(string prefix)
        {
            // Eight hex characters of a new GUID, giving for example "v1-3f2a9c1b".
            return prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        public static Db2 Manage()
        {
            // The CaXaUtil object is discarded; it is only built before the settings are read.
            new CaXaUtil();
            // Passing null as the last argument adds nothing to the connection string, because C#
            // string concatenation treats null as empty.
            ManageDb.init(INIUtil.GetSetting("DBServer", "Manage"), INIUtil.GetSetting("DBUid", "Manage"),
                INIUtil.GetSetting("DBPwd", "Manage"), INIUtil.GetSetting("Database", "Manage"), null);
            return ManageDb.open();
        }

        /// <summary>
        /// Runs the call, closing each message box that it shows; the boxes' captions go into captions.
        /// </summary>
        public static int ClosingMessageBoxes(Func<int> call, List<string> captions)
        {
            bool done = false;
            new Thread(() =>
            {
                // This loop polls every 200 ms until done is set. The seen set counts each box
                // only once, even if it is still open on the next pass. BeginInvoke makes the
                // close run on the box's own UI thread.
                for (HashSet<Form> seen = new HashSet<Form>(); !done; Thread.Sleep(200))
                    foreach (Form box in Application.OpenForms.Cast<Form>().ToArray())
                        if (box.GetType().Name == "MessageBoxForm" && box.IsHandleCreated && seen.Add(box))
                        {
                            captions.Add(box.Text);
                            box.BeginInvoke((Action)box.Close);
                        }
            }) { IsBackground = true }.Start();
            try
            {
                return call();
            }
            finally
            {
                // Set in finally, so the watcher stops after at most one more pass, whether the
                // call returned or threw.
                done = true;
            }
        }

        /// <summary>
        /// Makes the vault GARVILIA_PDM with the given files and state file; returns its folder.
        /// </summary>
        public static string NewVault(string stateFile, params string[] files)
        {
            // Each call gets a new parent folder under the temp path, so vaults never share files
            // or state; the name GARVILIA_PDM matches the VaultName that the shipped settings
            // hold.
            string vaults = Path.Combine(Path.GetTempPath(), NewName("vaults"));
            string vault = Path.Combine(vaults, "GARVILIA_PDM");
            Directory.CreateDirectory(vault);
            Environment.SetEnvironmentVariable("PDM_VAULTS", vaults);
            foreach (string file in files)
            {
                // A file entry may name subfolders, for example "sub/a.exb", so its folder is
                // created first; every file is written empty.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(vault, file)));
                File.WriteAllText(Path.Combine(vault, file), "");
            }
            File.WriteAllText(Path.Combine(vault, ALNEVIA.PDM.Api2.StateFileName), stateFile, Encoding.UTF8);
            return vault;
        }
    }
}
