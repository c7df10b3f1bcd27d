using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace SOLRAVIK
{
    /// <summary>
    /// The session, the language and its text table. The session (Email, ToolToken), the language
    /// and the portal region are read from Config.ini [Settings] beside the exe, the session's role
    /// (PhanQuyen) from the portal; the texts from Languages\vi.txt, en.txt and cn.txt
    /// ("STR_KEY=text", \n for a new line).
    /// </summary>
    internal static class RuntimeState
    {
        private static readonly object Sync = new object();
        private static Dictionary<string, string> texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static string loadedLanguage;
        private static string currentLanguage = "vi";
        private static bool initialized;

        public static string Email { get; set; } = "";
        public static string ToolToken { get; set; } = "";
        public static string HWID { get; set; } = "";
        public static int PhanQuyen { get; set; }

        public static string ConfigPath
        {
            get { return Path.Combine(Application.StartupPath, "Config.ini"); }
        }

        /// <summary>
        /// vi, en or cn; null or unknown means vi, zh means cn.
        /// </summary>
        public static string CurrentLanguage
        {
            get { return currentLanguage; }
            set
            {
                string v = (value ?? "").Trim().ToLowerInvariant();
                currentLanguage = v == "en" ? "en" : (v == "cn" || v == "zh") ? "cn" : "vi";
            }
        }

        /// <summary>
        /// Reads the session and language once; later calls do nothing.
        /// </summary>
        public static void Initialize()
        {
            lock (Sync)
            {
                if (initialized) return;
                initialized = true;
            }
            Email = ReadConfigValue(ConfigPath, "Settings", "Email");
            ToolToken = ReadConfigValue(ConfigPath, "Settings", "ToolToken");
            CurrentLanguage = ReadConfigValue(ConfigPath, "Settings", "Language");
            string server = ReadConfigValue(ConfigPath, "Settings", "Server");
            if (server.Length > 0) DomainHelper.CurrentServer = server;
            HWID = LocalHardwareId();
            LoadLanguages();
        }

        /// <summary>
        /// The role the portal answers for the session (gettoolsaccountinfo's role field, the one
        /// the account page shows); 0 when the portal refuses the session or cannot be reached.
        /// </summary>
        public static void LoadRoleFromPortal()
        {
            int role = 0;
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) })
                {
                    var values = new Dictionary<string, string> { { "action", "gettoolsaccountinfo" }, { "email", Email }, { "toolstoken", ToolToken } };
                    HttpResponseMessage response = client.PostAsync(DomainHelper.BuildUrl("/admin/dataload-ajax/register/gettoolsaccountinfo"), new FormUrlEncodedContent(values)).GetAwaiter().GetResult();
                    string[] data = response.Content.ReadAsStringAsync().GetAwaiter().GetResult().Trim().Split('|');
                    if (!response.IsSuccessStatusCode || data[0] != "OK" || data.Length < 10 || !int.TryParse(data[9].Trim(), out role))
                        role = 0;
                }
            }
            catch
            {
            }
            PhanQuyen = role;
        }

        /// <summary>
        /// Loads the table of the current language unless it is loaded already.
        /// </summary>
        public static void LoadLanguages()
        {
            string lang = CurrentLanguage;
            if (lang == loadedLanguage) return;
            var table = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages", lang + ".txt");
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                {
                    int eq = line.IndexOf('=');
                    if (eq <= 0 || line.StartsWith("#")) continue;
                    table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
                }
            }
            texts = table;
            loadedLanguage = lang;
        }

        /// <summary>
        /// The text of key in the current language; an unknown key gives the fallback.
        /// </summary>
        public static string GetLanguageString(string key, string fallback)
        {
            LoadLanguages();
            string value;
            return key != null && texts.TryGetValue(key, out value) ? value : fallback;
        }

        /// <summary>
        /// Switches the language and keeps the choice in Config.ini.
        /// </summary>
        public static void SetLanguage(string lang)
        {
            CurrentLanguage = lang;
            WriteConfigValue(ConfigPath, "Settings", "Language", CurrentLanguage);
            LoadLanguages();
        }

        /// <summary>
        /// A managed read of one INI value: the first key= line of the section, trimmed; "" when
        /// the file, section or key is missing.
        /// </summary>
        public static string ReadConfigValue(string path, string section, string key)
        {
            if (!File.Exists(path)) return "";
            string current = "";
            foreach (string raw in File.ReadAllLines(path, Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(eq + 1).Trim();
            }
            return "";
        }

        /// <summary>
        /// Replaces or appends key=value in the section, keeping every other line as it was.
        /// </summary>
        public static void WriteConfigValue(string path, string section, string key, string value)
        {
            List<string> lines = File.Exists(path) ? File.ReadAllLines(path, Encoding.UTF8).ToList() : new List<string>();
            int start = lines.FindIndex(l => string.Equals(l.Trim(), "[" + section + "]", StringComparison.OrdinalIgnoreCase));
            if (start < 0)
            {
                lines.Add("[" + section + "]");
                lines.Add(key + "=" + value);
            }
            else
            {
                int end = lines.FindIndex(start + 1, l => l.Trim().StartsWith("["));
                if (end < 0) end = lines.Count;
                int at = lines.FindIndex(start + 1, end - start - 1, l => l.IndexOf('=') > 0 && string.Equals(l.Substring(0, l.IndexOf('=')).Trim(), key, StringComparison.OrdinalIgnoreCase));
                if (at >= 0) lines[at] = key + "=" + value;
                else lines.Insert(end, key + "=" + value);
            }
            File.WriteAllLines(path, lines, new UTF8Encoding(false));
        }

        /// <summary>
        /// A SHA-256 of the machine name and the sorted MAC addresses, as 32 upper-case hex digits;
        /// the same on every run of the same machine.
        /// </summary>
        private static string LocalHardwareId()
        {
            var parts = new List<string> { Environment.MachineName };
            try
            {
                parts.AddRange(NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Select(n => n.GetPhysicalAddress().ToString())
                    .Where(m => m.Trim('0').Length > 0)
                    .OrderBy(m => m, StringComparer.Ordinal));
            }
            catch
            {
            }
            using (var sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(string.Join("|", parts)))).Replace("-", "").Substring(0, 32);
        }
    }
}
