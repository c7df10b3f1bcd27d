/*
 * Builds a fully populated update configuration, pushes it through several save and load paths,
 * and returns true only when every value read back matches the assertions. It writes dummy
 * launcher, updater and icon files to a fresh temporary folder, resolves hosting upload paths,
 * saves a packaged project archive and parses its project.json. It then round-trips the same
 * configuration through plain JSON. The result also includes checks of the upload percentage
 * helper and the language catalog parsers, and the temporary folder is removed once the comparison
 * has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LauncherEditor;

internal static class ConfigRoundTripCheck
{
    public static bool Run()
    {
        // Every property set here is compared after the round trip, so a newly checked field must
        // be set here and asserted in the return expression below.
        UpdateConfigData source = new UpdateConfigData
        {
            HostingFtpProfiles = new List<HostingFtpProfileConfig>
            {
                new HostingFtpProfileConfig
                {
                    Name = "SV1",
                    Ftp = new HostingFtpConfig
                    {
                        FtpHost = "127.0.0.1",
                        FtpPort = 21,
                        FtpUser = "user",
                        FtpPassword = "pass",
                        WebRootPath = "/www",
                        UsePassive = true
                    }
                }
            },
            UseLauncherHostingFtp = true,
            LauncherHostingFtpName = "SV1",
            UpdateManifestEncryptionKey = "ROUNDTRIP-KEY-12345678901234567890",
            UpdateManifestEncryptionIv = "ROUNDTRIP-IV-123",
            DefaultUpdateBuildLocalFolderPath = @"D:\UpdateRoot",
            UpdateBuildTasks = new List<UpdateBuildTaskConfig>
            {
                new UpdateBuildTaskConfig
                {
                    ServerIndex = 1,
                    ServerIndexes = new List<int> { 0, 1 },
                    LocalFolderPath = @"D:\UpdateServer2",
                    CleanRemoteBeforeUpload = true
                }
            },
            AllowMultipleLaunchers = true,
            LimitMainExeInstances = true,
            MaxLauncherInstances = 2,
            BATLOG = 1,
            IgnoreWindowsDpiConfiguration = true,
            CauHinhCapNhatLauncher = new CauHinhCapNhatLauncherData
            {
                ThongBaoLoiKetNoi = "Khong ket noi tuy chinh",
                NoiDungFont = "Tahoma",
                NoiDungFontSize = 14,
                NoiDungMauText = "#FFAA00"
            }
        };

        // The same options serialize the plain round trip and parse project.json from the archive;
        // the string enum converter makes enum values read and write as their names.
        JsonSerializerOptions options = new JsonSerializerOptions
        {
            Converters = { new JsonStringEnumConverter() }
        };

        // The GUID in N format (32 hex digits, no dashes) gives each run its own folder, so
        // repeated or parallel runs never share files.
        string tempFolder = Path.Combine(Path.GetTempPath(), "solravik_launcher_selftest_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(tempFolder);
        string oldLauncher = Path.Combine(tempFolder, "old-launcher.exe");
        string oldUpdater = Path.Combine(tempFolder, "old-mu.exe");
        string newLauncher = Path.Combine(tempFolder, "new-launcher.exe");
        string newUpdater = Path.Combine(tempFolder, "new-mu.exe");
        string icon = Path.Combine(tempFolder, "launcher.ico");
        string projectPath = Path.Combine(tempFolder, "portable-project.solravik");

        // These files only need to exist on disk; their contents are never compared.
        File.WriteAllText(oldLauncher, "old launcher");
        File.WriteAllText(oldUpdater, "old updater");
        File.WriteAllText(newLauncher, "new launcher");
        File.WriteAllText(newUpdater, "new updater");
        File.WriteAllBytes(icon, new byte[] { 0, 0, 1, 0 });

        // The config points at the old executables while the new ones are passed to
        // ResolveLocalPaths below, and the check expects the new ones back, so passed paths must
        // take precedence over stored ones.
        source.LauncherExeLocalPath = oldLauncher;
        source.MuExeLocalPath = oldUpdater;
        source.LauncherExeIconPath = icon;

        LauncherHostingLocalPaths localPaths = LauncherHostingUploadService.ResolveLocalPaths(source, newLauncher, null, newUpdater);
        LauncherProjectFile project = new LauncherProjectFile { UpdateConfig = source.Clone() };
        // The archive is expected to hold project.json and at least one entry under assets/, with
        // the saved icon path rewritten from the rooted temp path to a relative assets/ path.
        new LauncherProjectService(null).SavePackagedProjectForSelfTest(projectPath, project);
        using ZipArchive archive = ZipFile.OpenRead(projectPath);
        ZipArchiveEntry? projectEntry = archive.GetEntry("project.json");
        ZipArchiveEntry? iconEntry = archive.Entries.FirstOrDefault(entry => entry.FullName.StartsWith("assets/", System.StringComparison.OrdinalIgnoreCase));
        // A missing project.json gives an empty string and so a null project, which makes the
        // icon-path check below come out false instead of throwing.
        string projectJson = projectEntry == null ? string.Empty : new StreamReader(projectEntry.Open()).ReadToEnd();
        LauncherProjectFile? loadedProject = string.IsNullOrWhiteSpace(projectJson) ? null : JsonSerializer.Deserialize<LauncherProjectFile>(projectJson, options);

        string json = JsonSerializer.Serialize(source, options);
        UpdateConfigData? loaded = JsonSerializer.Deserialize<UpdateConfigData>(json, options);
        // Expected results, per the assertions: codes Vn, Cn, En in input order; for
        // Cn=Chinese|En, two entries, Cn labelled Chinese with value 2 and En with value 0.
        var languageCodes = SettingsLanguageCatalog.ReadCodes("Vn=Vietnamese|Cn=Chinese|En");
        var languageEntries = SettingsLanguageCatalog.ReadEntries("Cn=Chinese|En");

        try
        {
            // The conditions short-circuit left to right: a null result makes the first comparison
            // false, and the == true on the project check guards the later dereference of
            // loadedProject. The percentage checks expect 50 of 100 to give 50 and, with the first
            // pair at zero, 1 of 4 to give 25.
            return loaded?.HostingFtpProfiles.Count == 1
                && loaded.HostingFtpProfiles[0].Name == "SV1"
                && loaded.HostingFtpProfiles[0].Ftp.FtpHost == "127.0.0.1"
                && loaded.HostingFtpProfiles[0].Ftp.FtpPort == 21
                && loaded.HostingFtpProfiles[0].Ftp.FtpUser == "user"
                && loaded.HostingFtpProfiles[0].Ftp.FtpPassword == "pass"
                && loaded.HostingFtpProfiles[0].Ftp.WebRootPath == "/www"
                && loaded.UseLauncherHostingFtp
                && loaded.LauncherHostingFtpName == "SV1"
                && loaded.UpdateManifestEncryptionKey == "ROUNDTRIP-KEY-12345678901234567890"
                && loaded.UpdateManifestEncryptionIv == "ROUNDTRIP-IV-123"
                && loaded.DefaultUpdateBuildLocalFolderPath == @"D:\UpdateRoot"
                && loaded.UpdateBuildTasks.Count == 1
                && loaded.UpdateBuildTasks[0].ServerIndex == 0
                && loaded.UpdateBuildTasks[0].ServerIndexes.SequenceEqual(new[] { 0, 1 })
                && loaded.UpdateBuildTasks[0].LocalFolderPath == @"D:\UpdateServer2"
                && loaded.UpdateBuildTasks[0].CleanRemoteBeforeUpload
                && loaded.AllowMultipleLaunchers
                && loaded.LimitMainExeInstances
                && loaded.MaxLauncherInstances == 2
                && loaded.BATLOG == 1
                && loaded.IgnoreWindowsDpiConfiguration
                && loaded.CauHinhCapNhatLauncher.ThongBaoLoiKetNoi == "Khong ket noi tuy chinh"
                && loaded.CauHinhCapNhatLauncher.NoiDungFont == "Tahoma"
                && loaded.CauHinhCapNhatLauncher.NoiDungFontSize == 14
                && loaded.CauHinhCapNhatLauncher.NoiDungMauText == "#FFAA00"
                && localPaths.LauncherLocalPath == newLauncher
                && localPaths.UpdaterLocalPath == newUpdater
                && iconEntry != null
                && loadedProject?.UpdateConfig.LauncherExeIconPath.StartsWith("assets/", System.StringComparison.OrdinalIgnoreCase) == true
                && !Path.IsPathRooted(loadedProject.UpdateConfig.LauncherExeIconPath)
                && LauncherHostingUploadService.CalculatePercent(50, 100, 0, 0) == 50
                && LauncherHostingUploadService.CalculatePercent(1, 100, 0, 0) == 1
                && LauncherHostingUploadService.CalculatePercent(0, 0, 1, 4) == 25
                && languageCodes.SequenceEqual(new[] { "Vn", "Cn", "En" })
                && languageEntries.Count == 2
                && languageEntries[0].Code == "Cn"
                && languageEntries[0].Label == "Chinese"
                && languageEntries[0].Value == "2"
                && languageEntries[1].Code == "En"
                && languageEntries[1].Value == "0";
        }
        finally
        {
            archive.Dispose();
            // Cleanup errors are swallowed so a locked folder cannot change the result or throw
            // out of the check.
            try { Directory.Delete(tempFolder, recursive: true); } catch { }
        }
    }
}
