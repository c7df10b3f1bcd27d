using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace LauncherRuntime472
{
    /// <summary>
    /// The game update, free of WPF. The file list at Md5FileListUrl is stored encrypted with
    /// AES-256-CBC (key = SHA-256 of UpdateManifestEncryptionKey, IV = MD5 of
    /// UpdateManifestEncryptionIv, PKCS7); ManifestSignature is the upper-case hex SHA-256 of the
    /// stored bytes. Decrypted, the list is UTF-8 text, one file a line:
    /// "relative/path|md5|size". Files live under UpdateFilesPath at the same relative path.
    /// </summary>
    internal sealed class GameUpdateEngine
    {
        private readonly string rootDirectory;
        // The URL, and what to tell of the bytes received so far (may be null).
        private readonly Func<string, Action<long>, byte[]> download;

        public GameUpdateEngine(string rootDirectory, Func<string, Action<long>, byte[]> download)
        {
            this.rootDirectory = Path.GetFullPath(rootDirectory);
            this.download = download ?? DownloadWithHttp;
        }

        /// <summary>
        /// Files done out of the files to download, the file being downloaded and its percent.
        /// </summary>
        public Action<int, int, string, double> Progress { get; set; }

        public static byte[] DownloadWithHttp(string url, Action<long> received)
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromMinutes(10) })
            using (HttpResponseMessage response = client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult())
            {
                response.EnsureSuccessStatusCode();
                using (Stream input = response.Content.ReadAsStreamAsync().GetAwaiter().GetResult())
                using (var output = new MemoryStream())
                {
                    var buffer = new byte[81920];
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        if (received != null) received(output.Length);
                    }
                    return output.ToArray();
                }
            }
        }

        public static string Signature(byte[] stored)
        {
            using (SHA256 sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(stored)).Replace("-", string.Empty);
        }

        public static byte[] Decrypt(byte[] stored, string key, string iv)
        {
            using (Aes aes = CreateAes(key, iv))
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
                return decryptor.TransformFinalBlock(stored, 0, stored.Length);
        }

        private static Aes CreateAes(string key, string iv)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (SHA256 sha = SHA256.Create())
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? string.Empty));
            using (MD5 md5 = MD5.Create())
                aes.IV = md5.ComputeHash(Encoding.UTF8.GetBytes(iv ?? string.Empty));
            return aes;
        }

        public static List<UpdateEntry> ParseList(string text)
        {
            var entries = new List<UpdateEntry>();
            foreach (string raw in (text ?? string.Empty).Split('\n'))
            {
                string[] parts = raw.Trim().Split('|');
                long size;
                if (parts.Length < 3 || parts[0].Trim().Length == 0 || !long.TryParse(parts[2].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out size))
                    continue;
                entries.Add(new UpdateEntry { RelativePath = parts[0].Trim(), Md5 = parts[1].Trim().ToLowerInvariant(), Size = size });
            }
            return entries;
        }

        public static string Md5Of(string path)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(path))
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
        }

        /// <summary>
        /// Downloads, checks and decrypts the list; a list whose bytes do not match the signature
        /// is refused. A null signature means none was made for this list (see
        /// UpdateConfigData.SignatureForList).
        /// </summary>
        public List<UpdateEntry> LoadList(UpdateConfigData config)
        {
            if (config == null || string.IsNullOrWhiteSpace(config.Md5FileListUrl))
                throw new InvalidOperationException("No update file list is configured.");
            byte[] stored = download(config.Md5FileListUrl.Trim(), null);
            if (config.ManifestSignature != null && !string.Equals(Signature(stored), config.ManifestSignature.Trim(), StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("The update file list does not match its signature.");
            byte[] plain = Decrypt(stored, config.UpdateManifestEncryptionKey, config.UpdateManifestEncryptionIv);
            return ParseList(Encoding.UTF8.GetString(plain));
        }

        /// <summary>
        /// The full local path of an entry; a path that climbs out of the root is refused.
        /// </summary>
        public string LocalPath(UpdateEntry entry)
        {
            string relative = (entry.RelativePath ?? string.Empty).Replace('\\', '/').TrimStart('/');
            string full = Path.GetFullPath(Path.Combine(rootDirectory, relative.Replace('/', Path.DirectorySeparatorChar)));
            string root = rootDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("Update path leaves the launcher folder: " + entry.RelativePath);
            return full;
        }

        /// <summary>
        /// Entries whose local file is missing or differs in size or MD5.
        /// </summary>
        public List<UpdateEntry> FindOutdated(IEnumerable<UpdateEntry> entries)
        {
            return entries.Where(entry =>
            {
                string path = LocalPath(entry);
                return !File.Exists(path) || new FileInfo(path).Length != entry.Size || !string.Equals(Md5Of(path), entry.Md5, StringComparison.OrdinalIgnoreCase);
            }).ToList();
        }

        /// <summary>
        /// Brings the root folder up to date; each download is checked against the list's MD5
        /// before it replaces the local file. Returns the number of files written; with no list
        /// configured there is nothing to update.
        /// </summary>
        public int Update(UpdateConfigData config)
        {
            List<UpdateEntry> outdated = config == null || string.IsNullOrWhiteSpace(config.Md5FileListUrl) ? new List<UpdateEntry>() : FindOutdated(LoadList(config));
            string baseUrl = (config.UpdateFilesPath ?? string.Empty).Trim().TrimEnd('/');
            for (int i = 0; i < outdated.Count; i++)
            {
                UpdateEntry entry = outdated[i];
                if (Progress != null) Progress(i, outdated.Count, entry.RelativePath, 0);
                string url = baseUrl + "/" + string.Join("/", entry.RelativePath.Replace('\\', '/').Split('/').Select(Uri.EscapeDataString));
                byte[] data = download(url, received =>
                {
                    if (Progress != null) Progress(i, outdated.Count, entry.RelativePath, entry.Size <= 0 ? 100 : Math.Min(100, received * 100.0 / entry.Size));
                });
                string md5;
                using (MD5 hasher = MD5.Create())
                    md5 = BitConverter.ToString(hasher.ComputeHash(data)).Replace("-", string.Empty).ToLowerInvariant();
                if (!string.Equals(md5, entry.Md5, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidDataException("Downloaded file does not match the list: " + entry.RelativePath);
                string path = LocalPath(entry);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path + ".part", data);
                if (File.Exists(path)) File.Delete(path);
                File.Move(path + ".part", path);
            }
            if (Progress != null) Progress(outdated.Count, outdated.Count, string.Empty, 100);
            return outdated.Count;
        }
    }
}
