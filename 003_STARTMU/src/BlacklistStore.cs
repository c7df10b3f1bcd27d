using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace START_MU
{
    /// <summary>
    /// One row of a list file: "TYPE|VALUE|yyyy-MM-dd HH:mm:ss", one row a line.
    /// </summary>
    internal sealed class ListFileEntry
    {
        public string Type { get; set; }
        public string Value { get; set; }
        public DateTime UpdatedAt { get; set; }
    }

    /// <summary>
    /// The block list (Block\blacklist.txt) and any other list file of the same form; types are
    /// CHAR, ACCOUNT, HWID and IP.
    /// </summary>
    internal static class BlacklistStore
    {
        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        public static string NormalizeType(string type)
        {
            string value = (type ?? "").Trim().ToUpperInvariant();
            return value == "CHARACTER" ? "CHAR" : value;
        }

        public static List<ListFileEntry> Load(string path)
        {
            var entries = new List<ListFileEntry>();
            if (!File.Exists(path)) return entries;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] parts = line.Split('|');
                if (parts.Length < 2 || string.IsNullOrWhiteSpace(parts[1])) continue;
                DateTime updatedAt;
                DateTime.TryParse(parts.Length > 2 ? parts[2] : "", out updatedAt);
                entries.Add(new ListFileEntry { Type = NormalizeType(parts[0]), Value = parts[1].Trim(), UpdatedAt = updatedAt });
            }
            return entries;
        }

        /// <summary>
        /// Adds the value, or refreshes its time when the same type and value (any case) is there.
        /// </summary>
        public static void AddOrUpdate(string path, string type, string value)
        {
            string t = NormalizeType(type);
            string v = (value ?? "").Trim();
            if (v.Length == 0 || !ServerApiSecurity.IsValidIdentity(v, 128)) return;
            List<ListFileEntry> entries = Load(path);
            entries.RemoveAll(x => x.Type == t && string.Equals(x.Value, v, StringComparison.OrdinalIgnoreCase));
            entries.Add(new ListFileEntry { Type = t, Value = v, UpdatedAt = DateTime.Now });
            Save(path, entries);
        }

        /// <summary>
        /// Removes the value under every type; returns how many rows went.
        /// </summary>
        public static int Remove(string path, string value)
        {
            string v = (value ?? "").Trim();
            List<ListFileEntry> entries = Load(path);
            int removed = entries.RemoveAll(x => string.Equals(x.Value, v, StringComparison.OrdinalIgnoreCase));
            if (removed > 0) Save(path, entries);
            return removed;
        }

        private static void Save(string path, List<ListFileEntry> entries)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, entries.Select(x => x.Type + "|" + x.Value + "|" + x.UpdatedAt.ToString(TimeFormat)), new UTF8Encoding(false));
        }
    }

    /// <summary>
    /// Values the anti-hack checks leave alone, kept in Block\antihack_exception.txt in the block
    /// list's form.
    /// </summary>
    internal static class AntihackExceptionStore
    {
        public static readonly string FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Block", "antihack_exception.txt");

        /// <summary>
        /// A null path means the default file.
        /// </summary>
        public static void AddOrUpdate(string type, string value, string path)
        {
            BlacklistStore.AddOrUpdate(path ?? FilePath, type, value);
        }
    }
}
