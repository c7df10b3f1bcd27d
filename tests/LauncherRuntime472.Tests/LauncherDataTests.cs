using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;
using LauncherRuntime472;
using SylaRia;
using Xunit;

namespace LauncherRuntime472.Tests
{
    public class LauncherDataTests
    {
        private static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "launcher-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Reads a private const by reflection so the test uses the runtime's own values;
        /// GetRawConstantValue works only on const fields.
        /// </summary>
        private static T Constant<T>(Type type, string name)
        {
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();
        }

        /// <summary>
        /// Launcher\launcher.pkg as the editor exports it: the magic, a salt and an IV, then the
        /// zip of project.json and the assets, AES-256-CBC under the package secret.
        /// </summary>
        private static void WritePackage(string path, Dictionary<string, byte[]> entries)
        {
            byte[] zip;
            using (var buffer = new MemoryStream())
            {
                // leaveOpen keeps the buffer usable after the archive is disposed; disposing is
                // what writes the zip's central directory, so ToArray must come after it.
                using (var archive = new ZipArchive(buffer, ZipArchiveMode.Create, true))
                    foreach (var entry in entries)
                        using (Stream s = archive.CreateEntry(entry.Key).Open()) s.Write(entry.Value, 0, entry.Value.Length);
                zip = buffer.ToArray();
            }
            // A fixed salt and IV keep the package reproducible. Layout: magic, 16-byte salt,
            // 16-byte IV, then cipher text.
            byte[] salt = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
            byte[] iv = Enumerable.Range(40, 16).Select(i => (byte)i).ToArray();
            string secret = Constant<string>(typeof(EmbeddedPayload), "PackageSecret");
            // PBKDF2 with SHA-256 and 60000 iterations, 32 bytes out for AES-256; any difference
            // from the runtime's derivation makes decryption fail.
            using (var derive = new Rfc2898DeriveBytes(secret, salt, 60000, HashAlgorithmName.SHA256))
            using (Aes aes = Aes.Create())
            {
                aes.Key = derive.GetBytes(32);
                aes.IV = iv;
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(zip, 0, zip.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, Encoding.ASCII.GetBytes(Constant<string>(typeof(EmbeddedPayload), "PackageMagic")).Concat(salt).Concat(iv).Concat(cipher).ToArray());
            }
        }

        [Fact]
        public void Package_RoundTripsTheProjectAndItsAsset_AndTheLoadOrderFallsBackToTheFile()
        {
            // The package sits next to the test assembly, where the runtime looks for it; the
            // finally block removes it so no other test finds it.
            string packagePath = Path.Combine(AppContext.BaseDirectory, EmbeddedPayload.PackageDirectoryName, EmbeddedPayload.PackageFileName);
            var project = new ProjectFile
            {
                ToolVersion = "1.1",
                CanvasWidth = 900,
                Elements = new List<ElementData> { new ElementData { Type = "Image", ImagePath = "assets/bg.png", Width = 900 } },
                UpdateConfig = new UpdateConfigData { ShowOnlineServers = true }
            };
            byte[] asset = Enumerable.Range(0, 4096).Select(i => (byte)(i * 31)).ToArray();
            try
            {
                // No payload in the running executable: the package is next.
                Assert.Null(EmbeddedPayload.TryLoadFromCurrentExecutable());
                WritePackage(packagePath, new Dictionary<string, byte[]>
                {
                    { EmbeddedPayload.PackageProjectEntryName, Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(project)) },
                    { "assets/bg.png", asset }
                });
                // Returns the path of the extracted project.json, with the assets unpacked beside
                // it.
                string projectPath = EmbeddedPayload.TryPrepareEncryptedPackage();
                ProjectFile loaded = new JavaScriptSerializer().Deserialize<ProjectFile>(File.ReadAllText(projectPath));
                Assert.Equal("1.1", loaded.ToolVersion);
                Assert.Equal("assets/bg.png", loaded.Elements.Single().ImagePath);
                Assert.True(loaded.UpdateConfig.ShowOnlineServers);
                Assert.Equal(asset, File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(projectPath), "assets", "bg.png")));

                // A package that is not one is refused; the command line or launcher.solravik is then used.
                File.WriteAllText(packagePath, "not a package");
                // A malformed package gives null rather than an exception, so loading can fall
                // through to the next source.
                Assert.Null(EmbeddedPayload.TryPrepareEncryptedPackage());
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(packagePath), true);
            }
            MethodInfo resolve = typeof(LauncherApp).GetMethod("ResolveRuntimeProject", BindingFlags.NonPublic | BindingFlags.Static);
            string file = Path.Combine(NewDir(), "my.solravik");
            File.WriteAllText(file, "{}");
            // Unrelated arguments are skipped, and the --launcher-project= value is used because
            // that file exists.
            Assert.Equal(file, resolve.Invoke(null, new object[] { new[] { "--other", "--launcher-project=" + file } }));
            // A path that does not exist falls back to launcher.solravik next to the executable.
            Assert.Equal(Path.Combine(AppContext.BaseDirectory, "launcher.solravik"), resolve.Invoke(null, new object[] { new[] { "--launcher-project=" + file + ".missing" } }));
        }

        /// <summary>
        /// plugin.dat's line encoding: 0xAF, then each data byte every fourth byte, the data
        /// reversed, rotated and XORed with the MD5 hex of the seed.
        /// </summary>
        private static string EncodeLine(string text)
        {
            string seed = Constant<string>(typeof(PluginDatSeasonGuard), "SharedSecretSeed");
            byte[] key;
            using (MD5 md5 = MD5.Create())
                key = Encoding.UTF8.GetBytes(BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(seed))).Replace("-", ""));
            byte[] plain = Encoding.UTF8.GetBytes(text);
            var payload = new List<byte>();
            for (int i = 0; i < plain.Length; i++)
            {
                byte value = (byte)(plain[i] ^ key[i % key.Length]);
                // Rotates left by three within the byte, e.g. 0x81 becomes 0x0C.
                payload.Add((byte)((value << 3) | (value >> 5)));
            }
            payload.Reverse();
            var data = new List<byte> { 0xAF };
            // Three filler bytes follow each data byte, so data sits at offsets 1, 5, 9 and so on
            // after the 0xAF marker.
            foreach (byte b in payload) data.AddRange(new byte[] { b, 0x11, 0x22, 0x33 });
            return Convert.ToBase64String(data.ToArray());
        }

        private static string Sha256Hex(string text)
        {
            using (SHA256 sha = SHA256.Create()) return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
        }

        private static bool Validate(string[] signed, out string error)
        {
            string dir = NewDir();
            // Select applies only to the inner sequence: the 50 leading lines stay plain text and
            // the guard is expected to pass over them, while the season block and signed lines are
            // encoded.
            var lines = Enumerable.Repeat("ignored", 50).Concat(new[] { "[SEASON]", "SeasonVer: 19", "ToolVersion: 1.1" }.Concat(signed).Select(EncodeLine));
            File.WriteAllLines(Path.Combine(dir, "plugin.dat"), lines);
            return PluginDatSeasonGuard.ValidatePluginDatInDirectory(dir, out error);
        }

        [Fact]
        public void PluginGuard_RefusesAMissingFile_AMissingOrWrongHash_AndABadSignature()
        {
            string error;
            Assert.False(PluginDatSeasonGuard.ValidatePluginDatInDirectory(NewDir(), out error));
            Assert.Equal("plugin.dat not found.", error);

            // Season lines present but no signature block at all.
            Assert.False(Validate(new string[0], out error));
            Assert.Equal("plugin.dat signature missing.", error);

            // The payload hash covers the three season lines joined with "\n", with no trailing
            // newline.
            string payloadHash = Sha256Hex("[SEASON]\nSeasonVer: 19\nToolVersion: 1.1");
            Assert.False(Validate(new[] { "[SIGNATURE]", "KeyId: k1", "Alg: RSA-SHA256", "PayloadHash: " + Sha256Hex("other"), "Sig: AAAA" }, out error));
            Assert.Equal("plugin.dat payload hash mismatch.", error);

            // The hash is right, but Sig is 256 zero bytes, the size of an RSA-2048 signature, so
            // the failure comes from the signature check itself.
            Assert.False(Validate(new[] { "[SIGNATURE]", "KeyId: k1", "Alg: RSA-SHA256", "PayloadHash: " + payloadHash, "Sig: " + Convert.ToBase64String(new byte[256]) }, out error));
            // Only the prefix is asserted, leaving the exact wording of the signature failure
            // open.
            Assert.StartsWith("plugin.dat signature", error);
        }

        [Fact]
        public void MainExeLimit_CountsTheProgramTheStartButtonStarts()
        {
            string dir = NewDir();
            string name = "game" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string exe = Path.Combine(dir, name);
            // A random name makes sure the process search finds only this copy; the test relies on
            // /bin/sleep and chmod.
            File.Copy("/bin/sleep", exe);
            Process.Start("chmod", "+x \"" + exe + "\"").WaitForExit();
            // The editor fills MuExePath with the updater's URL.
            var config = new UpdateConfigData { LimitMainExeInstances = true, MaxLauncherInstances = 1, MuExePath = "http://downloads.example/updater.exe" };
            // The name is passed with ".exe", while the running process is listed without that
            // extension.
            Assert.True(config.CanStartMoreGameProcesses(name + ".exe"));
            using (Process game = Process.Start(exe, "30"))
            {
                try
                {
                    // Waits up to five seconds (50 × 100 ms) for the process to appear.
                    for (int i = 0; i < 50 && Process.GetProcessesByName(name).Length == 0; i++) System.Threading.Thread.Sleep(100);
                    // One running copy reaches MaxLauncherInstances = 1. The count follows the
                    // program passed in, not MuExePath, which here holds a URL.
                    Assert.False(config.CanStartMoreGameProcesses(name + ".exe"));
                    // With LimitMainExeInstances left off, starting more is allowed even while the
                    // game runs.
                    Assert.True(new UpdateConfigData { MuExePath = name }.CanStartMoreGameProcesses(name + ".exe"));
                }
                finally
                {
                    game.Kill();
                    Directory.Delete(dir, true);
                }
            }
        }

        [Fact]
        public void GroupStates_ShowTheDefaultState_ThenTheStateASwitchChooses()
        {
            var on = new ElementData { GroupName = "music", GroupState = "on", IsDefaultGroupState = true };
            var off = new ElementData { GroupName = "music", GroupState = "off" };
            var other = new ElementData { GroupName = "tabs", GroupState = "news" };
            var free = new ElementData();
            // Per group the state marked default is shown. "tabs" has no default, yet its single
            // element still shows, and an element without a group always shows.
            Dictionary<string, string> shown = ElementGroupStates.Defaults(new[] { off, on, other, free });
            Assert.Equal(new[] { true, false, true, true }, new[] { on, off, other, free }.Select(e => ElementGroupStates.IsShown(e, shown)));

            // Switching the group hides "on" and shows "off"; the other group and the free element
            // are unaffected.
            shown["music"] = "off";
            Assert.Equal(new[] { false, true, true, true }, new[] { on, off, other, free }.Select(e => ElementGroupStates.IsShown(e, shown)));
        }

        [Fact]
        public void EffectiveServersAndPackages_DropEmptiesAndFallBackToTheTopLevelUrls()
        {
            var config = new UpdateConfigData
            {
                Md5FileListUrl = "http://127.0.0.1/list.dat",
                UpdateServers = new List<UpdateServerConfig> { null, new UpdateServerConfig(), new UpdateServerConfig { ServerIp = "127.0.0.1", ServerPort = 44405 } }
            };
            // The null entry and the empty server are dropped; only the one with an address and
            // port remains.
            UpdateServerConfig server = config.GetEffectiveUpdateServers().Single();
            Assert.Equal(44405, server.ServerPort);
            // That server has no packages and no list URL of its own, and the top-level URL is not
            // lent to it.
            Assert.Empty(server.GetEffectiveUpdatePackages());

            config.UpdateServers = null;
            UpdateServerConfig fallback = config.GetEffectiveUpdateServers().Single();
            UpdatePackageConfig package = fallback.GetEffectiveUpdatePackages().Single();
            Assert.Equal("http://127.0.0.1/list.dat", package.Md5FileListUrl);
            Assert.Equal("1.0.0.0", package.Version);
            // With neither a list URL nor servers there is no server at all.
            Assert.Empty(new UpdateConfigData().GetEffectiveUpdateServers());
        }
    }
}
