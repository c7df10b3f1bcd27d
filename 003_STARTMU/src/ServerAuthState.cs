/*
 * Keeps the signed-in session (email, token, hardware id, server code) in static properties and
 * persists it to the [Auth] section of Setting.ini beside the executable. Load reads and decrypts
 * the stored values, Save replaces them and writes them encrypted, and Clear blanks them. Every
 * write goes through WriteIni, which rewrites the whole file for each key. Server is stored as
 * plain lowercase text, while the other three values go through SecureConfig.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace START_MU
{
    internal static class ServerAuthState
    {
        private static readonly string IniPath =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setting.ini");

        public static string Email { get; private set; } = "";
        public static string ToolToken { get; private set; } = "";
        public static string Hwid { get; private set; } = "";
        public static string Server { get; private set; } = "";
        public static bool Remember { get; private set; }

        /// <summary>
        /// A session needs both a non-blank email and a non-blank token; the hardware id and server
        /// are not checked.
        /// </summary>
        public static bool HasSession
        {
            get
            {
                return !string.IsNullOrWhiteSpace(Email) &&
                       !string.IsNullOrWhiteSpace(ToolToken);
            }
        }

        /// <summary>
        /// Remember is set to true whatever the file holds, because the Remember key is never read
        /// here. A blank stored server falls back to Lang.Current, and the result is HasSession
        /// after loading.
        /// </summary>
        public static bool Load()
        {
            Email = SecureConfig.Decrypt(Lang.ReadIni("Auth", "Email", ""));
            ToolToken = SecureConfig.Decrypt(Lang.ReadIni("Auth", "Token", ""));
            Hwid = SecureConfig.Decrypt(Lang.ReadIni("Auth", "HWID", ""));
            Server = Lang.ReadIni("Auth", "Server", "").Trim().ToLowerInvariant();

            // Luôn ghi nhớ
            Remember = true;

            if (string.IsNullOrWhiteSpace(Server))
            {
                Server = Lang.Current;
            }

            return HasSession;
        }

        /// <summary>
        /// The properties are set before any file write, so they hold the new values even if a
        /// later write throws. Each of the six WriteIni calls reads and rewrites the file
        /// separately.
        /// </summary>
        public static void Save(string email, string token, string hwid, string server)
        {
            Email = email ?? "";
            ToolToken = token ?? "";
            Hwid = hwid ?? "";
            Server = string.IsNullOrWhiteSpace(server)
                ? Lang.Current
                : server.Trim().ToLowerInvariant();

            Remember = true;

            WriteIni("Auth", "Email", SecureConfig.Encrypt(Email));
            WriteIni("Auth", "Token", SecureConfig.Encrypt(ToolToken));
            WriteIni("Auth", "HWID", SecureConfig.Encrypt(Hwid));
            WriteIni("Auth", "Server", Server);

            WriteIni("Auth", "Remember", "1");

            WriteIni("Auth", "ExpiresAt", "");
        }

        public static void Clear()
        {
            Email = "";
            ToolToken = "";
            Hwid = "";
            Server = "";
            Remember = false;

            WriteIni("Auth", "Email", "");
            WriteIni("Auth", "Token", "");
            WriteIni("Auth", "HWID", "");
            WriteIni("Auth", "Server", "");
            WriteIni("Auth", "Remember", "0");
            WriteIni("Auth", "ExpiresAt", "");
        }

        /// <summary>
        /// Lines before any section header go into the "Default" bucket, which is written back
        /// without a header and skipped when empty. Section names match case-insensitively, so
        /// repeated headers merge into one section.
        /// </summary>
        private static void WriteIni(string section, string key, string value)
        {
            var lines = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase)
            {
                ["Default"] = new List<string>()
            };

            string current = "Default";

            if (File.Exists(IniPath))
            {
                string[] raw = File.ReadAllLines(IniPath, Encoding.UTF8);

                foreach (string line in raw)
                {
                    string t = line.Trim();

                    if (t.StartsWith("[") && t.EndsWith("]"))
                    {
                        current = t.Substring(1, t.Length - 2);

                        if (!lines.ContainsKey(current))
                        {
                            lines[current] = new List<string>();
                        }

                        continue;
                    }

                    lines[current].Add(line);
                }
            }

            if (!lines.ContainsKey(section))
            {
                lines[section] = new List<string>();
            }

            // Only the first line whose trimmed text starts with key + "=" is replaced, ignoring
            // case. A line like "Token = x", with a space, does not match, so a new "Token=..."
            // line is appended instead.
            int index = lines[section].FindIndex(x =>
                x.Trim().StartsWith(key + "=", StringComparison.OrdinalIgnoreCase)
            );

            if (index >= 0)
            {
                lines[section][index] = key + "=" + value;
            }
            else
            {
                lines[section].Add(key + "=" + value);
            }

            StringBuilder sb = new StringBuilder();

            foreach (var pair in lines)
            {
                if (pair.Key == "Default" && pair.Value.Count == 0)
                {
                    continue;
                }

                if (pair.Key != "Default")
                {
                    sb.AppendLine("[" + pair.Key + "]");
                }

                foreach (string line in pair.Value)
                {
                    // Blank lines are dropped from every section, and a single empty line is
                    // written after each section instead.
                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        sb.AppendLine(line);
                    }
                }

                sb.AppendLine();
            }

            File.WriteAllText(IniPath, sb.ToString(), Encoding.UTF8);
        }
    }
}
