/*
 * Reads and writes key=value entries in a sectioned text file stored as UTF-8 without a byte-order
 * mark, matching section and key names case-insensitively. ReadValue scans lines in order and
 * returns the first match in the named section. WriteValue loads the whole file into in-memory
 * sections through GetOrCreateSection, replaces or appends one entry, and rewrites the entire
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace START_MU
{
    internal static class Utf8Ini
    {
        /// <summary>
        /// Passing false means no byte-order mark is written.
        /// </summary>
        private static readonly UTF8Encoding Utf8 = new UTF8Encoding(false);

        public static string ReadValue(string filePath, string section, string key, string defaultValue = "")
        {
            try
            {
                if (!File.Exists(filePath))
                    return defaultValue;

                string currentSection = "";

                foreach (string raw in File.ReadAllLines(filePath, Utf8))
                {
                    string line = raw.Trim();

                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        currentSection = line.Substring(1, line.Length - 2).Trim();
                        continue;
                    }

                    if (!string.Equals(currentSection, section, StringComparison.OrdinalIgnoreCase))
                        continue;

                    // The untrimmed line is searched, so a line with no '=' or starting with '='
                    // is skipped.
                    int index = raw.IndexOf('=');
                    if (index <= 0)
                        continue;

                    string currentKey = raw.Substring(0, index).Trim();
                    if (string.Equals(currentKey, key, StringComparison.OrdinalIgnoreCase))
                        return raw.Substring(index + 1).Trim();
                }
            }
            catch
            {
            }

            // Reached when the file is missing, reading throws, or no key matches.
            return defaultValue;
        }

        public static void WriteValue(string filePath, string section, string key, string value)
        {
            value = value ?? "";

            List<IniSection> sections = new List<IniSection>();
            // Lines before the first header collect here and are later written under a "[Default]"
            // header.
            IniSection current = GetOrCreateSection(sections, "Default");

            if (File.Exists(filePath))
            {
                foreach (string raw in File.ReadAllLines(filePath, Utf8))
                {
                    string line = raw.Trim();

                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        // Repeated headers with the same name (any case) merge into the first one,
                        // which keeps its first spelling.
                        current = GetOrCreateSection(sections, line.Substring(1, line.Length - 2).Trim());
                        continue;
                    }

                    current.Lines.Add(raw);
                }
            }

            // A missing section is created at the end, so it is written after all existing ones.
            IniSection target = GetOrCreateSection(sections, section);
            List<string> lines = target.Lines;

            // Only the first matching line is replaced; later duplicates of the key stay in the
            // file.
            int replaceIndex = lines.FindIndex(line =>
            {
                int idx = line.IndexOf('=');
                if (idx <= 0)
                    return false;

                return string.Equals(line.Substring(0, idx).Trim(), key, StringComparison.OrdinalIgnoreCase);
            });

            string newLine = key + "=" + value;
            if (replaceIndex >= 0)
                lines[replaceIndex] = newLine;
            else
                lines.Add(newLine);

            StringBuilder sb = new StringBuilder();
            foreach (IniSection group in sections)
            {
                // This check is case-sensitive, and an empty "Default" section is dropped only
                // under that exact spelling.
                if (group.Name == "Default" && group.Lines.Count == 0)
                    continue;

                sb.AppendLine("[" + group.Name + "]");
                foreach (string line in group.Lines)
                {
                    // Blank lines are dropped, so spacing inside sections is not preserved.
                    if (string.IsNullOrWhiteSpace(line))
                        continue;

                    sb.AppendLine(line);
                }

                sb.AppendLine();
            }

            string directory = Path.GetDirectoryName(filePath);
            // A bare file name has no directory part, so the application base directory is passed
            // instead.
            Directory.CreateDirectory(string.IsNullOrEmpty(directory) ? AppDomain.CurrentDomain.BaseDirectory : directory);
            File.WriteAllText(filePath, sb.ToString(), Utf8);
        }

        private static IniSection GetOrCreateSection(List<IniSection> sections, string name)
        {
            for (int i = 0; i < sections.Count; i++)
            {
                if (string.Equals(sections[i].Name, name, StringComparison.OrdinalIgnoreCase))
                    return sections[i];
            }

            IniSection created = new IniSection { Name = name };
            sections.Add(created);
            return created;
        }

        private sealed class IniSection
        {
            public string Name;
            public List<string> Lines = new List<string>();
        }
    }
}
