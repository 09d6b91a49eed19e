/*
 * Loads INI-style settings once into a static map from section name to name/value pairs, and
 * serves lookups from it. loadLocalSetting must run before GetSetting returns anything; until then
 * every lookup yields an empty string. The file is read from beside the executing assembly, or
 * from a fixed fallback path under Program Files if absent. Read errors are logged rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Collections.Specialized;
using SolroVel.Utils;

namespace FENTEBEX.BLL
{
    public class INIUtil
    {
        /// <summary>
        /// Captured once, when the class is first used.
        /// </summary>
        public static System.Reflection.Assembly CurrentAssembly = System.Reflection.Assembly.GetExecutingAssembly();
        public const string AppId = "CrxProject";
        /// <summary>
        /// app config srting all
        /// </summary>
        public static Dictionary<string, NameValueCollection> LocalSetting { set; get; }

        /// <summary>
        /// The path is resolved against the assembly's directory, so a relative name like
        /// "setting.ini" does not depend on the working directory.
        /// </summary>
        public static void loadLocalSetting(string pathFile = "setting.ini")
        {
            string dir = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            pathFile = System.IO.Path.Combine(dir, pathFile);
            // Any earlier call, even one that found no file or failed partway, leaves the map
            // non-null, so the file is never re-read.
            if (INIUtil.LocalSetting != null) return;
            Log2.I("LoadLocalSetting...", "");
            INIUtil.LocalSetting = new Dictionary<string, NameValueCollection>();
            try
            {
                FileInfo fi = new FileInfo(pathFile);
                if (!fi.Exists)
                    fi = new FileInfo(@"C:\Program Files\AlneviaTech\CrxProject.ini");
                if (fi.Exists)
                {
                    using (FileStream fs = fi.OpenRead())
                    {
                        using (StreamReader sr = new StreamReader(fs))
                        {
                            var group = "Default";
                            var line = "";
                            // Lines before the first section header land in "Default", which
                            // exists only when a file was found.
                            INIUtil.LocalSetting.Add(group, new NameValueCollection());
                            while ((line = sr.ReadLine()) != null)
                            {
                                // Whitespace-only lines fall through but are dropped below for
                                // having no '='.
                                if (string.IsNullOrEmpty(line) || line.TrimStart().StartsWith(";"))
                                {
                                }
                                else
                                {
                                    line = line.Trim();
                                    if (line.StartsWith("["))
                                    {
                                        // Every bracket is stripped, so "[a]b]" becomes section
                                        // "ab"; a bare "[]" leaves the current section unchanged.
                                        var tmp = line.Replace("[", "").Replace("]", "");
                                        if (string.IsNullOrEmpty(tmp))
                                        {
                                            continue;
                                        }
                                        if (!INIUtil.LocalSetting.ContainsKey(tmp))
                                        {

                                            INIUtil.LocalSetting.Add(tmp, new NameValueCollection());
                                        }
                                        group = tmp;
                                        continue;
                                    }

                                    if (line.IndexOf("=") == -1)
                                    {
                                        continue;
                                    }
                                    {
                                        // Only the first '=' splits, and neither side is trimmed:
                                        // "k = a=b" gives name "k " and value " a=b".
                                        var name = line.Substring(0, line.IndexOf("="));
                                        var v = line.Substring(line.IndexOf("=") + 1);
                                        var nvc = INIUtil.LocalSetting[group];
                                        // A repeated name in the same group, in any letter case,
                                        // keeps the last value.
                                        if (!nvc.AllKeys.Contains(name, StringComparer.InvariantCultureIgnoreCase))
                                            nvc.Add(name, v);
                                        else
                                            nvc[name] = v;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log2.E(ex, "");
            }
        }

        public static string GetSetting(string name, string group = "Default")
        {
            // Empty until loadLocalSetting has run.
            if (INIUtil.LocalSetting == null) return "";
            try
            {
                // Section names match case-sensitively; an unknown section throws here and is
                // turned into "".
                var nvc = INIUtil.LocalSetting[group];
                // Names match ignoring case; an absent name returns null, not "".
                return nvc[name];
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// EXE路径
        /// </summary>
        public static string AssemblyDirectory
        {
            get
            {
                // Works from the CodeBase URI and unescapes it, so an encoded character such as
                // "%20" becomes a space in the returned directory.
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                UriBuilder uri = new UriBuilder(codeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }
    }
}
