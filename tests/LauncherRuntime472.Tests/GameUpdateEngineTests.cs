using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using LauncherRuntime472;
using Xunit;

namespace LauncherRuntime472.Tests
{
    /// <summary>
    /// The update server is a plain static HTTP listener on 127.0.0.1 serving a folder.
    /// </summary>
    public sealed class GameUpdateEngineTests : IDisposable
    {
        /// <summary>
        /// Key and IV are plain text; Encrypt hashes them into a 32-byte key and a 16-byte IV.
        /// </summary>
        private const string Key = "list-key-2026";
        private const string Iv = "list-iv";
        private readonly string root = Path.Combine(Path.GetTempPath(), "update-" + Guid.NewGuid().ToString("N"));
        private readonly string served;
        private readonly string launcher;
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// The serving thread adds to this list while the test reads it, so every access takes the
        /// lock.
        /// </summary>
        private readonly List<string> requests = new List<string>();
        private readonly string baseUrl;

        public GameUpdateEngineTests()
        {
            served = Path.Combine(root, "server");
            launcher = Path.Combine(root, "launcher");
            Directory.CreateDirectory(served);
            Directory.CreateDirectory(launcher);
            int port = FreePort();
            baseUrl = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(baseUrl + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Binding port 0 lets the system choose a free port; it is released before the listener
        /// takes it, so another process could claim it in between.
        /// </summary>
        private static int FreePort()
        {
            var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch { return; }
                // Slashes become the platform separator so nested list paths map to nested
                // folders, and unescaping lets "same file.txt" be found.
                string path = Path.Combine(served, Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/')).Replace('/', Path.DirectorySeparatorChar));
                lock (requests) requests.Add(context.Request.Url.AbsolutePath);
                byte[] data = File.Exists(path) ? File.ReadAllBytes(path) : null;
                context.Response.StatusCode = data == null ? 404 : 200;
                if (data != null) context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
            Directory.Delete(root, true);
        }

        private static string Md5(byte[] data)
        {
            // Lower-case hex without dashes, 32 characters, the same form the list lines carry.
            using (MD5 md5 = MD5.Create()) return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>
        /// The list as the editor stores it: AES-256-CBC, key SHA-256 of the key text, IV MD5 of the IV text.
        /// </summary>
        private static byte[] Encrypt(byte[] plain)
        {
            using (Aes aes = Aes.Create())
            using (SHA256 sha = SHA256.Create())
            using (MD5 md5 = MD5.Create())
            {
                // SHA-256 yields exactly 32 bytes, an AES-256 key; MD5 yields exactly 16, one AES
                // block, as the IV.
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(Key));
                aes.IV = md5.ComputeHash(Encoding.UTF8.GetBytes(Iv));
                return aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
            }
        }

        /// <summary>
        /// Serves the files and their encrypted list; returns the config a launcher would hold.
        /// </summary>
        private UpdateConfigData Publish(Dictionary<string, byte[]> files, string listLineOverride = null, string server = "")
        {
            var list = new StringBuilder();
            foreach (var file in files)
            {
                string path = Path.Combine(served, server, "files", file.Key.Replace('/', Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, file.Value);
                // One line per file: forward-slash path, MD5 hex, byte length, e.g. "main.exe|<32
                // hex>|8" for "new main".
                list.Append(file.Key + "|" + Md5(file.Value) + "|" + file.Value.Length + "\n");
            }
            // Adds an entry with no published file behind it, for lines the engine has to refuse.
            if (listLineOverride != null) list.Append(listLineOverride + "\n");
            byte[] stored = Encrypt(Encoding.UTF8.GetBytes(list.ToString()));
            Directory.CreateDirectory(Path.Combine(served, server));
            File.WriteAllBytes(Path.Combine(served, server, "list.dat"), stored);
            // A server name puts its list and files under their own folder, e.g. /s1/list.dat and
            // /s1/files.
            string root = baseUrl + (server.Length > 0 ? "/" + server : "");
            return new UpdateConfigData
            {
                Md5FileListUrl = root + "/list.dat",
                UpdateFilesPath = root + "/files",
                UpdateManifestEncryptionKey = Key,
                UpdateManifestEncryptionIv = Iv,
                ManifestSignature = GameUpdateEngine.Signature(stored)
            };
        }

        [Fact]
        public void OutdatedFolder_IsBroughtUpToDate_AndThenNothingIsDownloaded()
        {
            var files = new Dictionary<string, byte[]>
            {
                { "main.exe", Encoding.ASCII.GetBytes("new main") },
                { "Data/Local/item.bmd", Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray() },
                { "Data/same file.txt", Encoding.ASCII.GetBytes("unchanged") }
            };
            UpdateConfigData config = Publish(files);
            File.WriteAllText(Path.Combine(launcher, "main.exe"), "old main");
            Directory.CreateDirectory(Path.Combine(launcher, "Data"));
            File.WriteAllText(Path.Combine(launcher, "Data", "same file.txt"), "unchanged");

            var engine = new GameUpdateEngine(launcher, null);
            // Two of three: main.exe differs and item.bmd is missing; "same file.txt" already
            // matches by hash and size.
            Assert.Equal(2, engine.Update(config));
            foreach (var file in files)
                Assert.Equal(file.Value, File.ReadAllBytes(Path.Combine(launcher, file.Key.Replace('/', Path.DirectorySeparatorChar))));
            // A file that already matches is never requested from the server.
            lock (requests) Assert.DoesNotContain(requests, r => r.Contains("same"));

            lock (requests) requests.Clear();
            // On a second run everything matches, so the list is the only request.
            Assert.Equal(0, new GameUpdateEngine(launcher, null).Update(config));
            lock (requests) Assert.Equal(new[] { "/list.dat" }, requests);
        }

        [Fact]
        public void NoListConfigured_NothingToUpdate()
        {
            // An empty config has no list URL; the engine returns 0 instead of throwing.
            Assert.Equal(0, new GameUpdateEngine(launcher, null).Update(new UpdateConfigData()));
        }

        [Fact]
        public void EachFilesProgress_IsReportedWhileItDownloads()
        {
            // 400000 bytes, large enough that progress is reported several times before the file
            // completes.
            UpdateConfigData config = Publish(new Dictionary<string, byte[]> { { "big.bin", Enumerable.Range(0, 400000).Select(i => (byte)i).ToArray() } });
            var filePercents = new List<double>();
            var engine = new GameUpdateEngine(launcher, null) { Progress = (done, total, file, filePercent) => { if (file == "big.bin") filePercents.Add(filePercent); } };
            engine.Update(config);
            // At least one report falls strictly inside the file, and the final report for it is
            // 100.
            Assert.Contains(filePercents, p => p > 0 && p < 100);
            Assert.Equal(100, filePercents.Last());
        }

        /// <summary>
        /// The editor signs the top-level list (the first server's); a second server's list is
        /// taken as served, and the signed list keeps its check.
        /// </summary>
        [Fact]
        public void SecondServersList_IsNotHeldToTheFirstListsSignature()
        {
            UpdateConfigData first = Publish(new Dictionary<string, byte[]> { { "main.exe", new byte[] { 1 } } }, null, "s1");
            UpdateConfigData second = Publish(new Dictionary<string, byte[]> { { "main.exe", new byte[] { 2 } } }, null, "s2");
            first.UpdateServers = new List<UpdateServerConfig>
            {
                new UpdateServerConfig { Md5FileListUrl = first.Md5FileListUrl, UpdateFilesPath = first.UpdateFilesPath },
                new UpdateServerConfig { Md5FileListUrl = second.Md5FileListUrl, UpdateFilesPath = second.UpdateFilesPath }
            };
            Func<UpdateServerConfig, UpdateConfigData> active = server => new UpdateConfigData
            {
                Md5FileListUrl = server.Md5FileListUrl,
                UpdateFilesPath = server.UpdateFilesPath,
                UpdateManifestEncryptionKey = Key,
                UpdateManifestEncryptionIv = Iv,
                ManifestSignature = first.SignatureForList(server.Md5FileListUrl)
            };

            Assert.Equal(1, new GameUpdateEngine(launcher, null).Update(active(first.UpdateServers[1])));
            Assert.Equal(new byte[] { 2 }, File.ReadAllBytes(Path.Combine(launcher, "main.exe")));

            // s1 now serves s2's list, which decrypts correctly under the same key, so only the
            // signature check can refuse it.
            File.WriteAllBytes(Path.Combine(served, "s1", "list.dat"), File.ReadAllBytes(Path.Combine(served, "s2", "list.dat")));
            Assert.Throws<InvalidDataException>(() => new GameUpdateEngine(launcher, null).Update(active(first.UpdateServers[0])));
        }

        [Fact]
        public void ListChangedOnTheServerWithoutResigning_IsRefused()
        {
            UpdateConfigData config = Publish(new Dictionary<string, byte[]> { { "main.exe", new byte[] { 1, 2, 3 } } });
            byte[] stored = File.ReadAllBytes(Path.Combine(served, "list.dat"));
            // Flipping the last byte damages the final cipher block, so the stored bytes no longer
            // match the signature.
            stored[stored.Length - 1] ^= 0xFF;
            File.WriteAllBytes(Path.Combine(served, "list.dat"), stored);

            Assert.Throws<InvalidDataException>(() => new GameUpdateEngine(launcher, null).Update(config));
            // The refusal comes before any file is written.
            Assert.False(File.Exists(Path.Combine(launcher, "main.exe")));
        }

        [Fact]
        public void PathClimbingOutOfTheLauncherFolder_IsRefused()
        {
            // Nothing is published; the only line points one level above the launcher folder.
            UpdateConfigData config = Publish(new Dictionary<string, byte[]>(), "../outside.txt|" + Md5(new byte[] { 9 }) + "|1");
            Assert.Throws<InvalidDataException>(() => new GameUpdateEngine(launcher, null).Update(config));
            // root is the launcher folder's parent, where that path would have landed.
            Assert.False(File.Exists(Path.Combine(root, "outside.txt")));
        }
    }
}
