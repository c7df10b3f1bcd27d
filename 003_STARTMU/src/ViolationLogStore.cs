/*
 * Keeps a log of client violations in one file whose bytes are XORed with a fixed key, each line
 * holding a timestamp and Base64-encoded fields separated by '|'. Append decodes the whole file,
 * adds one line and writes it all back. ReadSummary and DeleteSummary decode the file the same way
 * and parse each line with ParseLine. ReadSummary groups lines into totals per account, character,
 * type and software, and DeleteSummary removes every line of one such group. All three find the
 * file through GetLogFile, so they agree on its location when given the same configured path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace START_MU
{
    internal static class ViolationLogStore
    {
        /// <summary>
        /// XOR with one key undoes itself, so the same routine both encodes and decodes the file.
        /// </summary>
        private const byte XorKey = 0x4D;

        public static string GetLogFile(string configuredPath)
        {
            string path = string.IsNullOrWhiteSpace(configuredPath)
                ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ViolationLog")
                : configuredPath.Trim();

            // A path ending in .dat, in any case, is taken as the file itself and anything else as
            // a directory. For example, "logs" gives "logs/violation_log.dat", a blank value gives
            // ViolationLog under the application base directory, and "x.DAT" is returned
            // unchanged.
            if (Path.GetExtension(path).Equals(".dat", StringComparison.OrdinalIgnoreCase))
                return path;

            return Path.Combine(path, "violation_log.dat");
        }

        public static void Append(
            string configuredPath,
            ClientMonitor client,
            string violationType,
            string softwareName,
            DateTime detectedAt)
        {
            // A null client writes nothing.
            if (client == null)
                return;

            string filePath = GetLogFile(configuredPath);
            // Creates the folder so the write below does not fail when it is missing; nothing
            // changes if it already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));

            // Eight fields: the timestamp as plain text, then seven Base64 values. Base64 output
            // never contains '|', so ParseLine can split on it.
            string line =
                string.Join("|",
                    detectedAt.ToString("yyyy-MM-dd HH:mm:ss"),
                    Escape(client.AccountName),
                    Escape(client.CharacterName),
                    Escape(violationType),
                    Escape(softwareName),
                    Escape(client.IP),
                    Escape(client.HWID),
                    Escape(client.PID));

            // The whole file is decoded, extended in memory, re-encoded and rewritten, so each
            // call costs the full file size.
            byte[] oldBytes = File.Exists(filePath) ? DecodeBytes(File.ReadAllBytes(filePath)) : new byte[0];
            string oldText = Encoding.UTF8.GetString(oldBytes);
            string newText = oldText + line + Environment.NewLine;

            File.WriteAllBytes(filePath, EncodeBytes(Encoding.UTF8.GetBytes(newText)));
        }

        public static List<ViolationLogRecord> ReadSummary(string configuredPath, string accountFilter, string characterFilter, DateTime? fromDate = null, DateTime? toDate = null)
        {
            string filePath = GetLogFile(configuredPath);
            if (!File.Exists(filePath))
                return new List<ViolationLogRecord>();

            var lines = Encoding.UTF8.GetString(DecodeBytes(File.ReadAllBytes(filePath)))
                .Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

            string account = (accountFilter ?? "").Trim();
            string character = (characterFilter ?? "").Trim();

            // Filters match substrings case-insensitively, and blank filters match everything.
            // Date bounds compare only the date part and include both ends, so an entry at 23:59
            // on the toDate day is kept. For example, three lines with the same four key fields at
            // 08:00, 12:00 and 20:00 become one record with Total 3 and DetectedAt 20:00. Results
            // come newest first, then by account name.
            return lines
                .Select(ParseLine)
                .Where(x => x != null)
                .Where(x => string.IsNullOrWhiteSpace(account) || x.AccountName.IndexOf(account, StringComparison.OrdinalIgnoreCase) >= 0)
                .Where(x => string.IsNullOrWhiteSpace(character) || x.CharacterName.IndexOf(character, StringComparison.OrdinalIgnoreCase) >= 0)
                .Where(x => !fromDate.HasValue || x.DetectedAt.Date >= fromDate.Value.Date)
                .Where(x => !toDate.HasValue || x.DetectedAt.Date <= toDate.Value.Date)
                .GroupBy(x => new { x.AccountName, x.CharacterName, x.ViolationType, x.SoftwareName })
                .Select(g => new ViolationLogRecord
                {
                    AccountName = g.Key.AccountName,
                    CharacterName = g.Key.CharacterName,
                    ViolationType = g.Key.ViolationType,
                    SoftwareName = g.Key.SoftwareName,
                    DetectedAt = g.Max(x => x.DetectedAt),
                    Total = g.Count()
                })
                .OrderByDescending(x => x.DetectedAt)
                .ThenBy(x => x.AccountName)
                .ToList();
        }

        public static bool DeleteSummary(string configuredPath, ViolationLogRecord target)
        {
            if (target == null)
                return false;

            string filePath = GetLogFile(configuredPath);
            if (!File.Exists(filePath))
                return false;

            var lines = Encoding.UTF8.GetString(DecodeBytes(File.ReadAllBytes(filePath)))
                .Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries)
                .ToList();

            // The count taken before filtering shows whether anything was removed, so an unchanged
            // file is not rewritten and false is returned.
            int before = lines.Count;
            lines = lines.Where(line =>
            {
                var parsed = ParseLine(line);
                // Lines that do not parse are kept as they are.
                if (parsed == null)
                    return true;

                // Compares the four grouping fields case-insensitively and ignores the time, so
                // every line of the summarized group is removed.
                return !(string.Equals(parsed.AccountName, target.AccountName, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(parsed.CharacterName, target.CharacterName, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(parsed.ViolationType, target.ViolationType, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(parsed.SoftwareName, target.SoftwareName, StringComparison.OrdinalIgnoreCase));
            }).ToList();

            if (lines.Count == before)
                return false;

            // An empty list writes an empty file; the file itself is not deleted.
            string newText = lines.Count == 0 ? "" : string.Join(Environment.NewLine, lines) + Environment.NewLine;
            File.WriteAllBytes(filePath, EncodeBytes(Encoding.UTF8.GetBytes(newText)));
            return true;
        }

        private static ViolationLogRecord ParseLine(string line)
        {
            string[] parts = line.Split('|');
            // Lines with fewer than four fields, or with a first field that is not a date, give
            // null.
            if (parts.Length < 4 || !DateTime.TryParse(parts[0], out DateTime time))
                return null;

            // With eight or more fields, field 3 is the type and field 4 the software. With fewer,
            // field 3 is the software and the type is inferred from its text.
            bool hasType = parts.Length >= 8;
            string violationType = hasType
                ? Unescape(parts[3])
                : GuessViolationType(Unescape(parts[3]));

            return new ViolationLogRecord
            {
                DetectedAt = time,
                AccountName = Unescape(parts[1]),
                CharacterName = Unescape(parts[2]),
                ViolationType = NormalizeViolationType(violationType),
                SoftwareName = hasType ? Unescape(parts[4]) : Unescape(parts[3])
            };
        }

        private static string GuessViolationType(string softwareName)
        {
            string value = softwareName ?? "";
            // Any of these markers in the software text marks the entry as hardware; all other
            // text counts as software.
            if (value.IndexOf("VirtualMachine", StringComparison.OrdinalIgnoreCase) >= 0 ||
                value.IndexOf("reg=", StringComparison.OrdinalIgnoreCase) >= 0 ||
                value.IndexOf("pnp=", StringComparison.OrdinalIgnoreCase) >= 0 ||
                value.IndexOf("score=h", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return "Phần cứng";
            }

            return "Phần mềm";
        }

        /// <summary>
        /// Maps the English, Vietnamese or Chinese labels for hardware and software to "Hardware"
        /// or "Software". Any other text becomes "Hardware" only if it contains "virtual".
        /// </summary>
        private static string NormalizeViolationType(string value)
        {
            string text = (value ?? "").Trim();
            if (text.Equals("Hardware", StringComparison.OrdinalIgnoreCase) ||
                text.Equals("Phần cứng", StringComparison.OrdinalIgnoreCase) ||
                text.Equals("硬件", StringComparison.OrdinalIgnoreCase))
            {
                return "Hardware";
            }

            if (text.Equals("Software", StringComparison.OrdinalIgnoreCase) ||
                text.Equals("Phần mềm", StringComparison.OrdinalIgnoreCase) ||
                text.Equals("软件", StringComparison.OrdinalIgnoreCase))
            {
                return "Software";
            }

            return text.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0
                ? "Hardware"
                : "Software";
        }

        private static string Escape(string value)
        {
            // Values are trimmed before encoding, and null or whitespace values are stored as
            // "ABC".
            string text = string.IsNullOrWhiteSpace(value) ? "ABC" : value.Trim();
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        private static string Unescape(string value)
        {
            // Input that is not valid Base64 throws inside FromBase64String and reads back as
            // "ABC", the same text Escape stores for blanks.
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(value ?? ""));
            }
            catch
            {
                return "ABC";
            }
        }

        private static byte[] EncodeBytes(byte[] data)
        {
            return Xor(data);
        }

        private static byte[] DecodeBytes(byte[] data)
        {
            return Xor(data);
        }

        private static byte[] Xor(byte[] data)
        {
            // Example: 0x41 XOR 0x4D is 0x0C, and 0x0C XOR 0x4D gives 0x41 back. The input array
            // is left unchanged.
            byte[] result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = (byte)(data[i] ^ XorKey);
            }
            return result;
        }
    }
}
