using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace START_MU
{
    internal static class ServerApiSecurity
    {
        /// <summary>
        /// The key is kept only as bytes XORed with this value and is rebuilt on every read of
        /// ToolKey.
        /// </summary>
        private const byte ToolKeyXor = 61;

        public static string ToolKey
        {
            get
            {
                var chars = new char[EncodedToolKey.Length];
                for (int i = 0; i < EncodedToolKey.Length; i++)
                {
                    chars[i] = (char)(EncodedToolKey[i] ^ ToolKeyXor);
                }
                return new string(chars);
            }
        }

        /// <summary>
        /// Returns true when the request may proceed; null limits, a non-positive maxCount or a
        /// non-positive window turn limiting off and always allow.
        /// </summary>
        public static bool TryConsumeRateLimit(ConcurrentDictionary<string, RateLimitState> limits, string remoteIp, int maxCount, TimeSpan window)
        {
            if (limits == null || maxCount <= 0 || window <= TimeSpan.Zero)
                return true;

            // Blank addresses share one "-" bucket, so all callers without an address are counted
            // together.
            string ip = string.IsNullOrWhiteSpace(remoteIp) ? "-" : remoteIp.Trim();
            DateTime now = DateTime.UtcNow;
            RateLimitState state = limits.GetOrAdd(ip, _ => new RateLimitState { WindowStartUtc = now, Count = 0 });
            // GetOrAdd can hand the same state to several threads, so the reset and increment must
            // happen under one lock.
            lock (state)
            {
                // A fixed window starts at the first request after expiry; with maxCount 5 and a
                // 60 s window, the sixth call inside that minute returns false.
                if (now - state.WindowStartUtc > window)
                {
                    state.WindowStartUtc = now;
                    state.Count = 0;
                }

                // Rejected calls still increment Count, but the next reset clears it.
                state.Count++;
                return state.Count <= maxCount;
            }
        }

        public static bool IsValidTcpPacketSize(byte[] data, int maxBytes)
        {
            // Empty packets are rejected, and a maxBytes of zero or less rejects everything.
            return data != null && data.Length > 0 && data.Length <= maxBytes;
        }

        public static bool IsSafeAsciiPacket(byte[] data)
        {
            if (data == null) return false;
            for (int i = 0; i < data.Length; i++)
            {
                byte b = data[i];
                // Tab, line feed and carriage return are the only control bytes allowed;
                // everything else must be printable ASCII 32 to 126.
                if (b == 9 || b == 10 || b == 13) continue;
                if (b < 32 || b > 126) return false;
            }
            return true;
        }

        public static bool IsValidHexPayload(string hex, int maxChars)
        {
            // An odd length can't form whole bytes; two hex characters make one byte.
            if (string.IsNullOrWhiteSpace(hex) || (hex.Length % 2) != 0 || hex.Length > maxChars) return false;
            for (int i = 0; i < hex.Length; i++)
            {
                char c = hex[i];
                bool ok = (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
                if (!ok) return false;
            }
            return true;
        }

        public static bool IsValidPid(string value)
        {
            // Only digit counts of 1 to 12 are checked, not the numeric range.
            return IsDigits(value, 1, 12);
        }

        public static bool IsValidPortText(string value)
        {
            int port;
            return int.TryParse((value ?? "").Trim(), out port) && port > 0 && port <= 65535;
        }

        public static bool IsValidIdentity(string value, int maxLength)
        {
            // A null identity counts as valid; callers that need a value must check for it
            // themselves.
            if (value == null) return true;
            value = value.Trim();
            if (value.Length > maxLength) return false;
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                // The pipe is refused because it is the field separator in connect rows.
                if (char.IsControl(c) || c == '|') return false;
            }
            return true;
        }

        public static string SanitizeForDisplay(string value, int maxLength = 180)
        {
            if (string.IsNullOrEmpty(value)) return "";
            string v = value.Replace("\r", " ").Replace("\n", " ").Replace("\t", " ").Trim();
            // Masks values after known secret keys, e.g. "token=abc123&x=1" becomes
            // "token=***&x=1".
            v = Regex.Replace(v, @"(toolstoken|token|keytools|matkhau|password)\s*[:=]\s*[^\s&|,;]+", "$1=***", RegexOptions.IgnoreCase);
            // Any run of 24 or more hex digits is masked as a likely token or hash, even if it has
            // no key name.
            v = Regex.Replace(v, @"[a-fA-F0-9]{24,}", "***");
            // The cut happens after masking, so a masked value is never partly shown; the result
            // can be up to three characters longer than maxLength.
            if (v.Length > maxLength)
                v = v.Substring(0, maxLength) + "...";
            return v;
        }

        private static bool IsDigits(string value, int minLength, int maxLength)
        {
            value = (value ?? "").Trim();
            if (value.Length < minLength || value.Length > maxLength) return false;
            for (int i = 0; i < value.Length; i++)
            {
                if (!char.IsDigit(value[i])) return false;
            }
            return true;
        }

        // Placeholder: each byte is a key character XOR ToolKeyXor.
        private static readonly byte[] EncodedToolKey = new byte[] { 0x7e, 0x75, 0x7c, 0x73, 0x7a, 0x78, 0x62, 0x70, 0x78 };

        public sealed class RateLimitState
        {
            public DateTime WindowStartUtc;
            public int Count;
        }
    }

    internal static class VipLauncherConnectSync
    {
        private const string Prefix = "LAUNCHER_VIP|";

        public static void SyncConnectDat(string connectDatPath)
        {
            string connectContent = ReadConnectContent(connectDatPath);
            // The VIP file content is read but MergeVipRows does not use it; only the connect
            // content sets the endpoint.
            string merged = MergeVipRows(connectContent, ReadVipEncryptedContent());
            WriteConnectContent(connectDatPath, merged);
        }

        public static string ReadVipEncryptedContent()
        {
            string vipFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vip", "loginvip.dat");
            return File.Exists(vipFile) ? File.ReadAllText(vipFile, Encoding.UTF8) : "";
        }

        public static string MergeVipRows(string connectContent, string vipEncryptedContent)
        {
            // Existing launcher rows are dropped so exactly one remains, appended last.
            var rows = SplitLines(connectContent)
                .Where(line => !line.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase))
                .ToList();

            LauncherVipEndpoint endpoint = ResolveLauncherVipEndpoint(connectContent);
            rows.Add(FormatLauncherVipRow(endpoint.ServerIp, endpoint.Port));
            return string.Join(Environment.NewLine, rows);
        }

        private static string FormatLauncherVipRow(string serverIp, string port)
        {
            return Prefix + serverIp + "|" + port + "|TCP";
        }

        internal static LauncherVipEndpoint ResolveLauncherVipEndpoint(string connectContent)
        {
            foreach (string line in SplitLines(connectContent))
            {
                if (line.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase))
                {
                    string[] vipParts = line.Split('|');
                    int vipPort;
                    if (vipParts.Length >= 3 && !string.IsNullOrWhiteSpace(vipParts[1]) &&
                        int.TryParse(vipParts[2].Trim(), out vipPort))
                        return new LauncherVipEndpoint(vipParts[1].Trim(), vipParts[2].Trim());
                }

                string[] parts = line.Split('|');
                int port;
                if (parts.Length >= 2 && !string.IsNullOrWhiteSpace(parts[0]) &&
                    int.TryParse(parts[1].Trim(), out port))
                    return new LauncherVipEndpoint(parts[0].Trim(), parts[1].Trim());
            }

            // Fallback used when the connect file is missing, empty or has no parsable row.
            return new LauncherVipEndpoint("127.0.0.1", "4000");
        }

        private static List<string> SplitLines(string content)
        {
            return (content ?? "")
                .Replace("\r", "")
                .Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Trim())
                .Where(line => line.Length > 0)
                .ToList();
        }

        internal static string ReadConnectContent(string connectDatPath)
        {
            if (!File.Exists(connectDatPath))
                return "";

            byte[] data = File.ReadAllBytes(connectDatPath);
            // The file is stored as UTF-8 with every byte XORed with 119; WriteConnectContent
            // applies the same XOR, so the two must stay in step.
            for (int i = 0; i < data.Length; i++)
                data[i] = (byte)(data[i] ^ 119);
            return Encoding.UTF8.GetString(data);
        }

        private static void WriteConnectContent(string connectDatPath, string content)
        {
            string dir = Path.GetDirectoryName(connectDatPath);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);

            string plain = (content ?? "").Replace("\r", "").TrimEnd('\n');
            // A plain-text copy is also written next to the executable, separate from
            // connectDatPath.
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "connect.txt"), plain, Encoding.UTF8);

            byte[] data = Encoding.UTF8.GetBytes(plain);
            for (int i = 0; i < data.Length; i++)
                data[i] = (byte)(data[i] ^ 119);
            File.WriteAllBytes(connectDatPath, data);
        }

        internal sealed class LauncherVipEndpoint
        {
            public LauncherVipEndpoint(string serverIp, string port)
            {
                ServerIp = serverIp;
                Port = port;
            }

            public string ServerIp { get; private set; }
            public string Port { get; private set; }
        }
    }
}
