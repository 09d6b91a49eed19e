// Stand-in for the PDM vault and its API (ALNEVIA.PDM.dll): a vault is a folder named after it
// under the folder that the environment variable PDM_VAULTS names, and the text file vault.txt
// at its root holds per file its id, workflow state, check-out flag, card variables and
// references (the format is in the README). Members that the add-in does not call throw.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BELROVAN;

namespace ALNEVIA.PDM
{
    public class Api2 : IApi2
    {
        public const string StateFileName = "vault.txt";

        private class Entry
        {
            public int Id;
            public string State = "";
            public bool CheckedOut;
            public Dictionary<string, string> Vars = new Dictionary<string, string>();
            public Dictionary<string, string> Refs = new Dictionary<string, string>();
        }

        private string root;
        private readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);

        public IApi2 Init(string vaultName, string uid, string pwd)
        {
            root = Path.Combine(Environment.GetEnvironmentVariable("PDM_VAULTS") ?? "", vaultName);
            if (!Directory.Exists(root))
                throw new DirectoryNotFoundException("No vault folder: " + root);
            Load();
            return this;
        }

        public int GetFileIdByPath(string filePath, out int folderId)
        {
            folderId = Lookup(Path.GetDirectoryName(filePath)).Id;
            return Lookup(filePath).Id;
        }

        public Dictionary<string, object> GetFileInfo(int fileId)
        {
            Entry e = ById(fileId);
            return new Dictionary<string, object> { { "CurrentState", e.State } };
        }

        public Dictionary<string, string> GetCardData(int fileId, int folderId, string configuration)
        {
            return new Dictionary<string, string>(ById(fileId).Vars);
        }

        public bool CheckOut(int fileId)
        {
            return SetCheckedOut(ById(fileId), true);
        }

        public bool CheckIn(int fileId)
        {
            return SetCheckedOut(ById(fileId), false);
        }

        public bool IsLocked(int fileId)
        {
            return ById(fileId).CheckedOut;
        }

        public List<ParamV1> FindFiles2(List<ParamV1> variableConditions, string startFolder = "", bool recursive = true, string state = null, string fileName = "")
        {
            Regex name = new Regex("^" + Regex.Escape(string.IsNullOrEmpty(fileName) ? "*" : fileName).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
            List<ParamV1> found = new List<ParamV1>();
            foreach (string file in Directory.GetFiles(startFolder == "" ? root : startFolder, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
            {
                string key = Key(file);
                if (!name.IsMatch(Path.GetFileName(file)) || key == StateFileName) continue;
                Entry e;
                entries.TryGetValue(key, out e);
                if (variableConditions.All(c => e != null && e.Vars.TryGetValue((string)c.Item1, out string v) && "=" + v == (string)c.Item2))
                    found.Add(new ParamV1 { Item1 = file, Item2 = Lookup(file).Id });
            }
            return found;
        }

        public void AddReference2(string partpath, string path, int qty = 1, bool inBom = false)
        {
            Entry e = CheckedOut(partpath);
            e.Refs[Key(path)] = qty + "," + (inBom ? 1 : 0);
            Save();
        }

        public void SetPDMVar(string FileName, Dictionary<string, object> data, string cfg = "@")
        {
            Entry e = CheckedOut(FileName);
            foreach (KeyValuePair<string, object> kv in data)
                e.Vars[kv.Key] = Convert.ToString(kv.Value);
            Save();
        }

        public string GetFolderPath(string filepath)
        {
            return Path.GetDirectoryName(filepath);
        }

        public bool FileinReference(string mainfilepath, string subfilepath)
        {
            return Lookup(mainfilepath).Refs.ContainsKey(Key(subfilepath));
        }

        public string GetFilePathById(int fileId) { throw new NotSupportedException(); }
        public List<string> GetVaultList() { throw new NotSupportedException(); }
        public string[] GetConfigurations(int fileId) { throw new NotSupportedException(); }
        public void SetCardData(int fileId, string configuration, Dictionary<string, object> data, bool bOnlyIfPartOfCard = false) { throw new NotSupportedException(); }
        public object GetFile(int fileId) { throw new NotSupportedException(); }
        public DataTable GetBomData(int fileId, string configuration, string layoutName) { throw new NotSupportedException(); }
        public List<ParamV1> FindFiles1(List<ParamV1> variableConditions, string startFolder, bool recursive = true, string state = null) { throw new NotSupportedException(); }
        public bool AddPDMFile(string _SrcFile, string _DesFile) { throw new NotSupportedException(); }
        public string GetRootFolderPath() { throw new NotSupportedException(); }
        public List<int> GetReferenceList(string filepath) { throw new NotSupportedException(); }

        /// <summary>
        /// The path relative to the vault folder, with '/' between its parts; "" for the vault folder.
        /// </summary>
        private string Key(string path)
        {
            string full = Path.GetFullPath(path.Replace('\\', '/')).TrimEnd('/');
            string top = Path.GetFullPath(root).TrimEnd('/');
            if (full != top && !full.StartsWith(top + "/"))
                throw new ArgumentException("Not in the vault " + top + ": " + path);
            return full.Substring(top.Length).TrimStart('/');
        }

        private Entry Lookup(string path)
        {
            string key = Key(path);
            Entry e;
            if (!entries.TryGetValue(key, out e))
            {
                string full = Path.Combine(root, key);
                if (!File.Exists(full) && !Directory.Exists(full))
                    throw new FileNotFoundException("Not in the vault: " + path);
                e = new Entry { Id = entries.Values.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1 };
                entries.Add(key, e);
                Save();
            }
            return e;
        }

        private Entry ById(int fileId)
        {
            Entry e = entries.Values.FirstOrDefault(x => x.Id == fileId);
            if (e == null) throw new ArgumentException("No file with id " + fileId);
            return e;
        }

        /// <summary>
        /// False when the file already is in that check-out state.
        /// </summary>
        private bool SetCheckedOut(Entry e, bool checkedOut)
        {
            if (e.CheckedOut == checkedOut) return false;
            e.CheckedOut = checkedOut;
            Save();
            return true;
        }

        private Entry CheckedOut(string path)
        {
            Entry e = Lookup(path);
            if (!e.CheckedOut) throw new InvalidOperationException("Not checked out: " + path);
            return e;
        }

        private void Load()
        {
            entries.Clear();
            string file = Path.Combine(root, StateFileName);
            if (!File.Exists(file)) return;
            Entry e = null;
            foreach (string raw in File.ReadAllLines(file, Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line == "" || line.StartsWith(";")) continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    e = new Entry();
                    entries[line.Substring(1, line.Length - 2).Replace('\\', '/').Trim('/')] = e;
                    continue;
                }
                int eq = line.IndexOf('=');
                if (e == null || eq < 0) continue;
                string name = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
                if (name == "Id") e.Id = int.Parse(value);
                else if (name == "State") e.State = value;
                else if (name == "CheckedOut") e.CheckedOut = value == "1";
                else if (name.StartsWith("Var.")) e.Vars[name.Substring(4)] = value;
                else if (name.StartsWith("Ref.")) e.Refs[name.Substring(4).Replace('\\', '/')] = value;
            }
        }

        private void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, Entry> kv in entries)
            {
                sb.AppendLine("[" + kv.Key + "]");
                sb.AppendLine("Id=" + kv.Value.Id);
                sb.AppendLine("State=" + kv.Value.State);
                sb.AppendLine("CheckedOut=" + (kv.Value.CheckedOut ? 1 : 0));
                foreach (KeyValuePair<string, string> v in kv.Value.Vars) sb.AppendLine("Var." + v.Key + "=" + v.Value);
                foreach (KeyValuePair<string, string> r in kv.Value.Refs) sb.AppendLine("Ref." + r.Key + "=" + r.Value);
                sb.AppendLine();
            }
            File.WriteAllText(Path.Combine(root, StateFileName), sb.ToString(), new UTF8Encoding(false));
        }
    }
}
