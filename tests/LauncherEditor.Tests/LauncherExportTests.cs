/*
 * Tests that an export writes a runtime host exe whose Win32 resources carry the chosen icon and a
 * manifest requiring administrator rights, plus an encrypted package holding project.json and the
 * assets it names. They also test that the hosting upload sends the launcher, the updater and the
 * Launcher folder over FTP. Each test gets its own temp folder, created by the constructor and
 * removed recursively by Dispose. OpenPackage reads the service's private constants by reflection,
 * so the decryption follows whatever magic and secret the service declares. The upload test runs a
 * local pyftpdlib server and kills it in finally.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using AsmResolver;
using AsmResolver.PE;
using AsmResolver.PE.Win32Resources;
using AsmResolver.PE.Win32Resources.Icon;
using Xunit;

namespace LauncherEditor.Tests;

/// <summary>
/// Export to a folder (the runtime host from beside the assembly, its icon and manifest, the
/// encrypted Launcher/launcher.pkg, the updater's stand-in) and the hosting upload of what was exported, against
/// pyftpdlib with a user and password.
/// </summary>
public sealed class LauncherExportTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets a fresh, uniquely named folder.
    /// </summary>
    private readonly string root = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N"));

    public LauncherExportTests() => Directory.CreateDirectory(root);

    public void Dispose() => Directory.Delete(root, true);

    /// <summary>An .ico file with one 16x16 image whose data is the given bytes.</summary>
    private static byte[] Icon(byte[] image)
    {
        var ico = new MemoryStream();
        var writer = new BinaryWriter(ico);
        // ICONDIR header: reserved 0, type 1 for an icon, then a count of 1 image.
        writer.Write((ushort)0);
        writer.Write((ushort)1);
        writer.Write((ushort)1);
        // ICONDIRENTRY: width 16, height 16, colour count 0, reserved 0, then 1 plane and 32 bits
        // per pixel.
        writer.Write(new byte[] { 16, 16, 0, 0 });
        writer.Write((ushort)1);
        writer.Write((ushort)32);
        writer.Write(image.Length);
        // The image data starts at offset 22, which is the 6-byte header plus the one 16-byte
        // entry, so it follows the directory directly.
        writer.Write(22);
        writer.Write(image);
        return ico.ToArray();
    }

    /// <summary>
    /// Reads a private static const of the service. A missing name makes GetField return null, and
    /// the call then throws NullReferenceException.
    /// </summary>
    private static T Constant<T>(string name) =>
        (T)typeof(LauncherExportService).GetField(name, BindingFlags.NonPublic | BindingFlags.Static)!.GetRawConstantValue()!;

    /// <summary>Reads the package as its format is written: magic, salt, IV, then AES-CBC of a zip.</summary>
    private static ZipArchive OpenPackage(string path)
    {
        byte[] data = File.ReadAllBytes(path);
        // The layout is m magic bytes, a 16-byte salt at [m, m+16), a 16-byte IV at [m+16, m+32),
        // and ciphertext from m+32 to the end.
        int magic = Constant<string>("ExportPackageMagic").Length;
        Assert.Equal(Constant<string>("ExportPackageMagic"), Encoding.ASCII.GetString(data, 0, magic));
        using var derive = new Rfc2898DeriveBytes(Constant<string>("ExportPackageSecret"), data[magic..(magic + 16)], 60000, HashAlgorithmName.SHA256);
        using Aes aes = Aes.Create();
        // 32 bytes from PBKDF2-SHA256 with 60000 iterations give an AES-256 key. Aes.Create
        // defaults to CBC with PKCS7 padding, which the final transform strips.
        aes.Key = derive.GetBytes(32);
        aes.IV = data[(magic + 16)..(magic + 32)];
        byte[] zip = aes.CreateDecryptor().TransformFinalBlock(data, magic + 32, data.Length - magic - 32);
        return new ZipArchive(new MemoryStream(zip));
    }

    [Fact]
    public void Export_WritesTheRuntimeHostWithIconAndManifest_AndThePackageWithItsAssets()
    {
        // The byte casts wrap modulo 256, giving varied patterns so that a truncated or misplaced
        // copy fails the comparisons.
        byte[] pixels = Enumerable.Range(0, 1064).Select(i => (byte)(i * 7)).ToArray();
        byte[] picture = Enumerable.Range(0, 3000).Select(i => (byte)(i * 13)).ToArray();
        string iconPath = Path.Combine(root, "launcher.ico");
        string picturePath = Path.Combine(root, "bg.png");
        File.WriteAllBytes(iconPath, Icon(pixels));
        File.WriteAllBytes(picturePath, picture);
        var project = new LauncherProjectFile
        {
            Elements = { new LauncherElementData { ElementId = "bg", Type = LauncherElementType.Image, ImagePath = picturePath, Width = 900, Height = 600 } },
            UpdateConfig = new UpdateConfigData { LauncherExeIconPath = iconPath }
        };
        string output = Path.Combine(root, "out");

        // The output folder does not exist yet, so the export has to create it.
        LauncherExportService.ExportResult result = new LauncherExportService().Export(output, project);

        Assert.Equal(Path.Combine(output, "launcher.exe"), result.GetOutputPath());
        Assert.True(result.IsVerified());
        // Still the runtime's managed assembly after its resources were rewritten.
        Assert.Equal("LauncherRuntime472", AssemblyName.GetAssemblyName(result.GetOutputPath()).Name);
        PEImage exe = PEImage.FromFile(result.GetOutputPath());
        var resources = (ResourceDirectory)exe.Resources!;
        // Each Single asserts exactly one icon group with exactly one image.
        IconEntry icon = IconResource.FromDirectory(resources, IconType.Icon)!.Groups.Single().Icons.Single();
        Assert.Equal(pixels, ((IReadableSegment)icon.PixelData!).ToArray());
        // Manifest resources nest as type, then name directory, then language data. Both Single
        // calls assert there is one name and one language entry.
        var manifest = (ResourceData)resources.GetDirectory(ResourceType.Manifest).Entries.OfType<ResourceDirectory>().Single().Entries.Single();
        Assert.Contains("requireAdministrator", Encoding.UTF8.GetString(((IReadableSegment)manifest.Contents!).ToArray()));

        using ZipArchive package = OpenPackage(Path.Combine(output, "Launcher", "launcher.pkg"));
        using var json = package.GetEntry("project.json")!.Open();
        var exported = JsonSerializer.Deserialize<LauncherProjectFile>(json, new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } })!;
        // The exported project must point at an entry inside the package rather than the original
        // absolute path.
        string assetEntry = exported.Elements.Single().ImagePath;
        Assert.False(Path.IsPathRooted(assetEntry));
        using var asset = new MemoryStream();
        package.GetEntry(assetEntry.Replace('\\', '/'))!.Open().CopyTo(asset);
        Assert.Equal(picture, asset.ToArray());

        // The updater goes beside it under the name of its URL; the program is not in this source, so
        // it is the Update.exe stand-in.
        string updater = new LauncherUpdaterExporter().Export(output, new UpdateConfigData { MuExePath = "http://downloads.example/dl/mu.exe" }, EditorLanguage.English).GetOutputPath();
        Assert.Equal(Path.Combine(output, "mu.exe"), updater);
        Assert.Equal("Update", AssemblyName.GetAssemblyName(updater).Name);
    }

    [Fact]
    public void HostingUpload_SendsLauncherUpdaterAndFolderToTheirUrls_CleaningFirst_AndAWrongPasswordIsReported()
    {
        string ftpRoot = Path.Combine(root, "ftp");
        Directory.CreateDirectory(Path.Combine(ftpRoot, "dl", "Launcher"));
        // A leftover file in the remote Launcher folder lets the test check that
        // CleanLauncherHostingBeforeUpload removes it.
        File.WriteAllText(Path.Combine(ftpRoot, "dl", "Launcher", "stale.pkg"), "old");
        string local = Path.Combine(root, "local");
        Directory.CreateDirectory(Path.Combine(local, "Launcher"));
        File.WriteAllText(Path.Combine(local, "launcher.exe"), "launcher");
        File.WriteAllText(Path.Combine(local, "updater.exe"), "updater");
        File.WriteAllText(Path.Combine(local, "Launcher", "launcher.pkg"), "package");
        int port = LocalServers.FreePort();
        using Process ftp = LocalServers.StartFtp(ftpRoot, port, "editor", "s3cret");
        try
        {
            // WebRootPath "/" maps a URL path such as /dl/launcher.exe onto
            // ftpRoot/dl/launcher.exe. The config names the profile "main", so the lookup must
            // ignore case.
            var profile = new HostingFtpProfileConfig { Name = "Main", Ftp = new HostingFtpConfig { FtpHost = "127.0.0.1", FtpPort = port, FtpUser = "editor", FtpPassword = "s3cret", WebRootPath = "/" } };
            var config = new UpdateConfigData
            {
                UseLauncherHostingFtp = true,
                LauncherHostingFtpName = "main",
                HostingFtpProfiles = new() { profile },
                LauncherExeUploadPath = "http://downloads.example/dl/launcher.exe",
                MuExePath = "http://downloads.example/dl/updater.exe",
                LauncherExeLocalPath = Path.Combine(local, "launcher.exe"),
                MuExeLocalPath = Path.Combine(local, "updater.exe"),
                CleanLauncherHostingBeforeUpload = true
            };
            var progress = new List<LauncherHostingUploadProgress>();

            // The arguments the export's auto-upload passes: the exported launcher and updater, and no folder
            // of its own, so the Launcher folder beside the launcher goes where the update dialog sends it.
            LauncherHostingUploadResult result = new LauncherHostingUploadService().Upload(config, Path.Combine(local, "launcher.exe"), null, new SyncProgress(progress.Add), Path.Combine(local, "updater.exe"));

            // The three uploads are launcher.exe, updater.exe and Launcher/launcher.pkg.
            Assert.Equal(3, result.UploadedRemotePaths.Count);
            Assert.Equal("launcher", File.ReadAllText(Path.Combine(ftpRoot, "dl", "launcher.exe")));
            Assert.Equal("updater", File.ReadAllText(Path.Combine(ftpRoot, "dl", "updater.exe")));
            Assert.Equal("package", File.ReadAllText(Path.Combine(ftpRoot, "dl", "Launcher", "launcher.pkg")));
            Assert.False(File.Exists(Path.Combine(ftpRoot, "dl", "Launcher", "stale.pkg")));
            // The final progress report must reach 100 percent.
            Assert.Equal(100, progress.Last().Percent);

            // The profile's Test button: the right login connects, a wrong one is refused before anything is sent.
            Assert.NotEmpty(new HostingUploadService(profile.Ftp).TestConnection().Status);
            // Changing the local launcher after the password change means the next assertion can
            // tell whether anything was uploaded.
            profile.Ftp.FtpPassword = "wrong";
            File.WriteAllText(Path.Combine(local, "launcher.exe"), "launcher v2");
            // The config-only overload uploads from LauncherExeLocalPath. The wrong password must
            // make it throw.
            Assert.ThrowsAny<Exception>(() => new LauncherHostingUploadService().Upload(config));
            // The remote file still has the first upload's content, so the failed login sent
            // nothing.
            Assert.Equal("launcher", File.ReadAllText(Path.Combine(ftpRoot, "dl", "launcher.exe")));
        }
        finally
        {
            // Killing the server in finally keeps it from outliving a failed assertion.
            ftp.Kill();
        }
    }

    /// <summary>Progress&lt;T&gt; posts to the thread pool; the test needs the reports in order.</summary>
    private sealed class SyncProgress(Action<LauncherHostingUploadProgress> report) : IProgress<LauncherHostingUploadProgress>
    {
        /// <summary>
        /// Invokes the callback on the reporting thread, so the list receives reports in the order
        /// they were sent.
        /// </summary>
        public void Report(LauncherHostingUploadProgress value) => report(value);
    }
}
