/*
 * Builds an exported launcher by copying a prebuilt runtime host exe into the output folder,
 * stamping it with an optional icon and a generated application manifest, and writing an encrypted
 * package beside it. The package holds a rewritten copy of the project plus the local files that
 * project references. Export drives the sequence: BuildRuntimeProject clones the project into a
 * fresh temp package root and copies each local asset into a launcher_assets subfolder there,
 * rewriting element paths to point at those copies. The host is then copied, with a timestamped
 * fallback name if launcher.exe cannot be written, and WriteRuntimePackage serializes the clone as
 * project.json, zips the package root and encrypts the zip into Launcher/launcher.pkg. The temp
 * package root is deleted in a finally block whether export succeeds or throws.
 */
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LauncherEditor;

/// <summary>
/// Holds no instance state; every call to Export works only on its own temp folders and the given
/// output directory.
/// </summary>
public sealed class LauncherExportService
{
    public const string PayloadMarker = "SOLRAVIK_LAUNCHER_PAYLOAD_V1";
    public const string PayloadMarkerV2 = "SOLRAVIK_LAUNCHER_PAYLOAD_V2";
    public const string EmbeddedFileAssetPrefix = "solravik-file:";
    public const string SafeExportIconNoticeToken = "__SAFE_EXPORT_ICON_NOTICE__";
    private const string ExportAssetDirectoryName = "launcher_assets";
    private const string ExportPackageDirectoryName = "Launcher";
    private const string ExportPackageFileName = "launcher.pkg";
    private const string ExportPackageProjectEntryName = "project.json";
    /// <summary>
    /// Written as plain ASCII at the start of launcher.pkg, followed by the 16-byte salt and
    /// 16-byte IV, so a reader skips 7 + 16 + 16 = 39 bytes before the ciphertext.
    /// </summary>
    private const string ExportPackageMagic = "TSWPKG2";
    /// <summary>
    /// Passphrase fed to PBKDF2 in EncryptPackage; whatever reads launcher.pkg must derive its key
    /// from the same string.
    /// </summary>
    private const string ExportPackageSecret = "PACKAGE_SECRET_PLACEHOLDER";
    /// <summary>
    /// The string enum converter makes project.json carry enum members by name rather than by
    /// number.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = false,
        Converters = { new JsonStringEnumConverter() }
    };

    /// <summary>
    /// The result path is the exe actually written, either launcher.exe or a timestamped fallback.
    /// Relative paths in the project are resolved against the folder of sourceProjectPath; when
    /// that is null they stay as written and are checked against the current directory.
    /// </summary>
    public ExportResult Export(string outputDirectory, LauncherProjectFile project, string? sourceProjectPath = null)
    {
        Directory.CreateDirectory(outputDirectory);
        // The "N" GUID format gives 32 hex digits with no hyphens, so concurrent exports never
        // share a package root.
        var packageRoot = Path.Combine(Path.GetTempPath(), $"solravik-launcher-package-{Guid.NewGuid():N}");
        Directory.CreateDirectory(packageRoot);
        var outputExe = Path.Combine(outputDirectory, "launcher.exe");
        LauncherLogService.Info($"Bat dau xuat launcher. OutputDirectory='{outputDirectory}', OutputExe='{outputExe}', SourceProject='{sourceProjectPath ?? "<none>"}'.");
        var usedFallback = false;
        string? safeExportIconNotice = null;
        try
        {
            // Resolved from the caller's project before BuildRuntimeProject runs, because the
            // clone's LauncherExeIconPath is later rewritten to a launcher_assets-relative path
            // that does not exist on disk here.
            var launcherIconPath = ResolveLauncherIconPath(project.UpdateConfig?.LauncherExeIconPath, sourceProjectPath);
            var runtimeProject = BuildRuntimeProject(project, sourceProjectPath, packageRoot);
            // Only IO and access failures while writing the host trigger the fallback;
            // CopyFileWithRetry has already spent its six attempts by then, and any other
            // exception type leaves Export.
            try
            {
                CopyRuntimeHost(outputDirectory, outputExe);
                ApplyLauncherIcon(outputExe, launcherIconPath);
                ApplyLauncherManifest(outputExe, project.UpdateConfig?.IgnoreWindowsDpiConfiguration ?? false);
            }
            catch (Exception ex) when (IsExportWriteException(ex))
            {
                // The name uses the local time to the second; a second fallback within the same
                // second reuses that name, and CopyFileWithRetry deletes and replaces it.
                var fallbackExe = Path.Combine(outputDirectory, $"launcher_{DateTime.Now:yyyyMMdd_HHmmss}.exe");
                LauncherLogService.Error($"Khong ghi de duoc launcher.exe, chuyen sang file du phong '{fallbackExe}'.", ex);
                CopyRuntimeHost(outputDirectory, fallbackExe);
                ApplyLauncherIcon(fallbackExe, launcherIconPath);
                ApplyLauncherManifest(fallbackExe, project.UpdateConfig?.IgnoreWindowsDpiConfiguration ?? false);
                outputExe = fallbackExe;
                usedFallback = true;
                // The message is set only on this fallback path, so ExportResult.Message is null
                // after a normal export.
                safeExportIconNotice = Lang.Instance.T("ExportOutputFileInUse", project.Language);
            }
            // The package is written after the exe; if both the normal and fallback exe writes
            // fail, the exception leaves before any package is produced.
            WriteRuntimePackage(outputDirectory, runtimeProject, packageRoot);
            // Removes a launcher.solravik file and a loose launcher_assets folder from the output
            // directory, since assets now travel only inside the encrypted package.
            DeleteIfExists(Path.Combine(outputDirectory, "launcher.solravik"));
            DeleteDirectoryIfExists(Path.Combine(outputDirectory, ExportAssetDirectoryName));
            LauncherLogService.Info($"Xuat launcher hoan tat. OutputExe='{outputExe}', UsedFallback={usedFallback}.");
        }
        finally
        {
            // Only the package root is removed here; the temp zip is cleaned up inside
            // WriteRuntimePackage.
            DeleteDirectoryIfExists(packageRoot);
        }
        return new ExportResult(outputExe, usedFallback, safeExportIconNotice);
    }

    /// <summary>
    /// A blank path is a no-op, which is how a missing icon file (returned as null by
    /// ResolveLauncherIconPath) is skipped without error.
    /// </summary>
    internal static void ApplyLauncherIcon(string outputExe, string? iconPath)
    {
        if (string.IsNullOrWhiteSpace(iconPath))
        {
            return;
        }

        LauncherLogService.Info($"Ap dung icon launcher vao exe. Output='{outputExe}', Icon='{iconPath}'.");
        PeIconResourceUpdater.ApplyIcon(outputExe, iconPath);
        // The write time is set again after the resource update so the exe's timestamp reflects
        // the last change.
        File.SetLastWriteTimeUtc(outputExe, DateTime.UtcNow);
    }

    private static void ApplyLauncherManifest(string outputExe, bool ignoreWindowsDpiConfiguration)
    {
        LauncherLogService.Info($"Ap dung manifest launcher. Output='{outputExe}', IgnoreWindowsDpiConfiguration={ignoreWindowsDpiConfiguration}.");
        PeIconResourceUpdater.ApplyManifest(outputExe, BuildLauncherManifest(ignoreWindowsDpiConfiguration));
        File.SetLastWriteTimeUtc(outputExe, DateTime.UtcNow);
    }

    /// <summary>
    /// The manifest always requests requireAdministrator, so Windows prompts for elevation each
    /// time the exported launcher starts; only the DPI block varies with the flag.
    /// </summary>
    private static string BuildLauncherManifest(bool ignoreWindowsDpiConfiguration)
    {
        // With the flag set, the process declares itself per-monitor DPI aware (dpiAwareness lists
        // PerMonitorV2 before PerMonitor, and Windows uses the first value it recognizes);
        // otherwise dpiAware is false and Windows bitmap-scales the window.
        var dpiAwareness = ignoreWindowsDpiConfiguration
            ? "      <dpiAware xmlns=\"http://schemas.microsoft.com/SMI/2005/WindowsSettings\">true/pm</dpiAware>\n" +
              "      <dpiAwareness xmlns=\"http://schemas.microsoft.com/SMI/2016/WindowsSettings\">PerMonitorV2, PerMonitor</dpiAwareness>"
            : "      <dpiAware xmlns=\"http://schemas.microsoft.com/SMI/2005/WindowsSettings\">false</dpiAware>";

        // The assemblyIdentity name matches the default host file name used by CopyRuntimeHost.
        return
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
            "<assembly manifestVersion=\"1.0\" xmlns=\"urn:schemas-microsoft-com:asm.v1\">\n" +
            "  <assemblyIdentity version=\"1.0.0.0\" name=\"LauncherRuntime472.app\"/>\n" +
            "  <trustInfo xmlns=\"urn:schemas-microsoft-com:asm.v3\">\n" +
            "    <security>\n" +
            "      <requestedPrivileges>\n" +
            "        <requestedExecutionLevel level=\"requireAdministrator\" uiAccess=\"false\" />\n" +
            "      </requestedPrivileges>\n" +
            "    </security>\n" +
            "  </trustInfo>\n" +
            "  <application xmlns=\"urn:schemas-microsoft-com:asm.v3\">\n" +
            "    <windowsSettings>\n" +
            dpiAwareness +
            "    </windowsSettings>\n" +
            "  </application>\n" +
            "  <compatibility xmlns=\"urn:schemas-microsoft-com:compatibility.v1\">\n" +
            "    <application>\n" +
            "      <supportedOS Id=\"{8e0f7a12-bfb3-4fe8-b9a5-48fd50a15a9a}\" />\n" +
            "      <supportedOS Id=\"{1f676c76-80e1-4239-95bb-83d0f6d0da78}\" />\n" +
            "      <supportedOS Id=\"{4a2f28e3-53b9-4441-ba9c-d69d4a4a6e38}\" />\n" +
            "      <supportedOS Id=\"{35138b9a-5d96-4fbd-8e2d-a2440225f93a}\" />\n" +
            "      <supportedOS Id=\"{e2011457-1546-43c5-a5fe-008deee3d3f0}\" />\n" +
            "    </application>\n" +
            "  </compatibility>\n" +
            "</assembly>";
    }

    /// <summary>
    /// Blank input gives null. A relative path is joined to the project file's folder, e.g.
    /// "icons\app.ico" with project "D:\Work\demo.json" becomes "D:\Work\icons\app.ico". A path to
    /// a file that does not exist also gives null, so the icon step is skipped rather than failing.
    /// </summary>
    private static string? ResolveLauncherIconPath(string? iconPath, string? sourceProjectPath)
    {
        if (string.IsNullOrWhiteSpace(iconPath))
        {
            return null;
        }

        var trimmed = iconPath.Trim();
        if (!Path.IsPathRooted(trimmed) && !string.IsNullOrWhiteSpace(sourceProjectPath))
        {
            var projectDirectory = Path.GetDirectoryName(sourceProjectPath);
            if (!string.IsNullOrWhiteSpace(projectDirectory))
            {
                trimmed = Path.GetFullPath(Path.Combine(projectDirectory, trimmed));
            }
        }

        return File.Exists(trimmed) ? trimmed : null;
    }

    /// <summary>
    /// project.json is written into the package root next to launcher_assets, so the zip carries
    /// the project and its copied files together.
    /// </summary>
    private static void WriteRuntimePackage(string outputDirectory, LauncherProjectFile project, string packageRoot)
    {
        // The inner using closes the JSON file before zipping; with FileShare.None still held,
        // CreateEntryFromFile could not open it.
        using (var stream = new FileStream(Path.Combine(packageRoot, ExportPackageProjectEntryName), FileMode.Create, FileAccess.Write, FileShare.None))
        {
            JsonSerializer.Serialize(stream, project, JsonOptions);
        }

        var tempZipPath = Path.Combine(Path.GetTempPath(), $"solravik-launcher-package-{Guid.NewGuid():N}.zip");
        try
        {
            ZipPackageRoot(packageRoot, tempZipPath);
            var packageDirectory = Path.Combine(outputDirectory, ExportPackageDirectoryName);
            Directory.CreateDirectory(packageDirectory);
            // The encrypted file is the only package artifact left in the output; the plain zip
            // exists only in the temp folder.
            EncryptPackage(tempZipPath, Path.Combine(packageDirectory, ExportPackageFileName));
        }
        finally
        {
            DeleteIfExists(tempZipPath);
        }

        // These two files are removed from the output folder if present, so only the host exe, its
        // package and other unrelated files remain.
        DeleteIfExists(Path.Combine(outputDirectory, "launcher.deps.json"));
        DeleteIfExists(Path.Combine(outputDirectory, "launcher.runtimeconfig.json"));
    }

    /// <summary>
    /// Entry names are relative to the package root with forward slashes, e.g.
    /// packageRoot\launcher_assets\bg.png becomes "launcher_assets/bg.png".
    /// </summary>
    private static void ZipPackageRoot(string packageRoot, string zipPath)
    {
        // ZipArchiveMode.Create opens the file as new and would throw if a file already sat at
        // that path.
        DeleteIfExists(zipPath);
        using var archive = ZipFile.Open(zipPath, ZipArchiveMode.Create);
        foreach (var file in Directory.EnumerateFiles(packageRoot, "*", SearchOption.AllDirectories))
        {
            var entryName = Path.GetRelativePath(packageRoot, file).Replace('\\', '/');
            archive.CreateEntryFromFile(file, entryName, CompressionLevel.Optimal);
        }
    }

    /// <summary>
    /// Output layout is magic, salt, IV, then the AES-256-CBC, PKCS7-padded ciphertext of the zip.
    /// The key is 32 bytes from PBKDF2-SHA256 over the fixed secret with 60000 iterations. Salt and
    /// IV are fresh random bytes on every call, so identical inputs encrypt to different files.
    /// </summary>
    private static void EncryptPackage(string sourcePath, string destinationPath)
    {
        byte[] salt = RandomNumberGenerator.GetBytes(16);
        byte[] iv = RandomNumberGenerator.GetBytes(16);
        using var keyDerivation = new Rfc2898DeriveBytes(ExportPackageSecret, salt, 60000, HashAlgorithmName.SHA256);
        using var aes = Aes.Create();
        aes.KeySize = 256;
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        aes.Key = keyDerivation.GetBytes(32);
        aes.IV = iv;

        using var input = new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        using var output = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None);
        // The header is written directly to the file before the CryptoStream wraps it, so it stays
        // unencrypted.
        output.Write(Encoding.ASCII.GetBytes(ExportPackageMagic));
        output.Write(salt);
        output.Write(iv);
        // Using-declarations dispose in reverse order, so the CryptoStream is disposed first and
        // writes the final padded block before the file stream closes; dropping that disposal
        // would truncate the ciphertext.
        using var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write);
        input.CopyTo(crypto);
    }

    /// <summary>
    /// A missing file is a no-op; an existing one is logged and then deleted.
    /// </summary>
    private static void DeleteIfExists(string path)
    {
        if (File.Exists(path))
        {
            LauncherLogService.Info($"Xoa file cu khi xuat launcher: '{path}'.");
            File.Delete(path);
        }
    }

    private static void DeleteDirectoryIfExists(string path)
    {
        if (Directory.Exists(path))
        {
            LauncherLogService.Info($"Xoa thu muc cu khi xuat launcher: '{path}'.");
            Directory.Delete(path, recursive: true);
        }
    }

    /// <summary>
    /// The host is taken from the running editor's own folder. FileNotFoundException derives from
    /// IOException, so in Export a missing host also enters the fallback branch, where this same
    /// check throws again and the export ends.
    /// </summary>
    internal static void CopyRuntimeHost(string outputDirectory, string outputExe, string hostFileName = "LauncherRuntime472.exe")
    {
        var stubExe = Path.Combine(AppContext.BaseDirectory, hostFileName);
        if (!File.Exists(stubExe))
        {
            throw new FileNotFoundException($"Khong tim thay {hostFileName} da build.", stubExe);
        }

        LauncherLogService.Info($"Copy runtime host. Stub='{stubExe}', Output='{outputExe}'.");
        CopyFileWithRetry(stubExe, outputExe);
        File.SetLastWriteTimeUtc(outputExe, DateTime.UtcNow);

        // A "<exe>.config" file left beside the target, e.g. launcher.exe.config, is removed so it
        // does not apply to the new host.
        DeleteStaleExportConfig(outputExe + ".config");
    }

    private static void DeleteStaleExportConfig(string outputConfig)
    {
        if (File.Exists(outputConfig))
        {
            LauncherLogService.Info($"Xoa file config cu khi xuat launcher: '{outputConfig}'.");
            File.Delete(outputConfig);
        }
    }

    /// <summary>
    /// Copies to a temp file in the destination folder, deletes the old destination, then renames,
    /// so a half-copied file never sits under the final name. Up to 6 attempts retry only IO and
    /// access errors, with 250 ms sleeps after each failure (about 1.5 s in total), and the last
    /// error is thrown once all attempts fail.
    /// </summary>
    private static void CopyFileWithRetry(string sourcePath, string destinationPath)
    {
        const int maxAttempts = 6;
        Exception? lastException = null;
        Directory.CreateDirectory(Path.GetDirectoryName(destinationPath) ?? AppContext.BaseDirectory);
        for (var attempt = 1; attempt <= maxAttempts; attempt++)
        {
            // The temp name starts with a dot and carries a GUID, e.g. ".launcher.exe.<guid>.tmp";
            // being in the same folder keeps File.Move a rename on one volume.
            var tempPath = Path.Combine(
                Path.GetDirectoryName(destinationPath) ?? AppContext.BaseDirectory,
                $".{Path.GetFileName(destinationPath)}.{Guid.NewGuid():N}.tmp");
            try
            {
                LauncherLogService.Info($"Ghi file tam de xuat. Attempt={attempt}/{maxAttempts}, Temp='{tempPath}', Destination='{destinationPath}'.");
                File.Copy(sourcePath, tempPath, overwrite: true);
                // File.Move without overwrite throws when the destination exists, hence the delete
                // first; between the two calls the destination briefly does not exist.
                if (File.Exists(destinationPath))
                {
                    File.Delete(destinationPath);
                }

                File.Move(tempPath, destinationPath);
                LauncherLogService.Info($"Ghi file xuat thanh cong. Destination='{destinationPath}', Attempt={attempt}.");
                return;
            }
            catch (IOException ex)
            {
                lastException = ex;
                LauncherLogService.Error($"Ghi file xuat bi khoa hoac loi IO. Destination='{destinationPath}', Attempt={attempt}/{maxAttempts}.", ex);
                TryDeleteTempExportFile(tempPath);
                // The sleep also runs after the sixth failure, just before the throw.
                Thread.Sleep(250);
            }
            catch (UnauthorizedAccessException ex)
            {
                lastException = ex;
                LauncherLogService.Error($"Khong co quyen ghi file xuat. Destination='{destinationPath}', Attempt={attempt}/{maxAttempts}.", ex);
                TryDeleteTempExportFile(tempPath);
                Thread.Sleep(250);
            }
        }

        throw lastException ?? new IOException($"Cannot write export file '{destinationPath}'.");
    }

    /// <summary>
    /// Failures are logged and swallowed so cleanup never replaces the copy error being retried or
    /// thrown.
    /// </summary>
    private static void TryDeleteTempExportFile(string tempPath)
    {
        try
        {
            if (File.Exists(tempPath))
            {
                File.Delete(tempPath);
            }
        }
        catch (Exception ex)
        {
            LauncherLogService.Error($"Khong xoa duoc file tam export '{tempPath}'.", ex);
        }
    }

    /// <summary>
    /// Decides which failures during the host write switch Export to the fallback exe name.
    /// </summary>
    private static bool IsExportWriteException(Exception ex)
    {
        return ex is IOException or UnauthorizedAccessException;
    }

    /// <summary>
    /// Works on clones, so the caller's project and its elements are never modified. An export
    /// width or height above 0 replaces the canvas size, e.g. CanvasWidth 1280 with
    /// LauncherExportWidth 960 gives 960, while 0 keeps 1280. Settings elements drop the
    /// ExportFrame design background, and Assets starts empty.
    /// </summary>
    private static LauncherProjectFile BuildRuntimeProject(LauncherProjectFile project, string? sourceProjectPath, string packageRoot)
    {
        var sourceProjectDirectory = string.IsNullOrWhiteSpace(sourceProjectPath)
            ? null
            : Path.GetDirectoryName(sourceProjectPath);
        var assetOutputDirectory = Path.Combine(packageRoot, ExportAssetDirectoryName);
        var copiedAssets = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var usedAssetNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var runtimeProject = new LauncherProjectFile
        {
            Version = project.Version,
            ToolVersion = project.ToolVersion,
            Server = project.Server,
            Language = project.Language,
            UpdateConfig = project.UpdateConfig?.Clone() ?? new UpdateConfigData(),
            CanvasWidth = project.LauncherExportWidth > 0 ? project.LauncherExportWidth : project.CanvasWidth,
            CanvasHeight = project.LauncherExportHeight > 0 ? project.LauncherExportHeight : project.CanvasHeight,
            LauncherExportSizeMode = project.LauncherExportSizeMode,
            LauncherExportWidth = project.LauncherExportWidth,
            LauncherExportHeight = project.LauncherExportHeight,
            LauncherExportX = project.LauncherExportX,
            LauncherExportY = project.LauncherExportY,
            Elements = project.Elements.Select(element => element.CloneElementData()).ToList(),
            SettingsCanvasWidth = project.SettingsCanvasWidth,
            SettingsCanvasHeight = project.SettingsCanvasHeight,
            SettingsExportSizeMode = project.SettingsExportSizeMode,
            SettingsExportWidth = project.SettingsExportWidth,
            SettingsExportHeight = project.SettingsExportHeight,
            SettingsExportX = project.SettingsExportX,
            SettingsExportY = project.SettingsExportY,
            SettingsElements = project.SettingsElements
                .Where(element => !IsSettingsDesignBackground(element))
                .Select(element => element.CloneElementData())
                .ToList(),
            Assets = new Dictionary<string, string>()
        };
        // Both normalizers run on the clone before the asset pass, so that pass sees their
        // results.
        ServerButtonIndexNormalizer.NormalizeProject(runtimeProject);
        SettingsControlNormalizer.NormalizeProject(runtimeProject);

        // Order per element matters: rasterizing may turn a Text element into an Image whose
        // ImagePath is a temp PNG, which the following CopyAsset calls then copy into
        // launcher_assets.
        foreach (var element in runtimeProject.Elements.Concat(runtimeProject.SettingsElements))
        {
            RasterizeTextEffectForRuntime(element);
            NormalizeStartGameExecutableLink(element);
            element.ImagePath = CopyAsset(element.ImagePath, sourceProjectDirectory, assetOutputDirectory, copiedAssets, usedAssetNames);
            element.HoverImagePath = CopyAsset(element.HoverImagePath, sourceProjectDirectory, assetOutputDirectory, copiedAssets, usedAssetNames);
            element.PressedImagePath = CopyAsset(element.PressedImagePath, sourceProjectDirectory, assetOutputDirectory, copiedAssets, usedAssetNames);
            element.ProgressTrackImagePath = CopyAsset(element.ProgressTrackImagePath, sourceProjectDirectory, assetOutputDirectory, copiedAssets, usedAssetNames);
            element.ProgressFillImagePath = CopyAsset(element.ProgressFillImagePath, sourceProjectDirectory, assetOutputDirectory, copiedAssets, usedAssetNames);
            element.SoundPath = CopyAsset(element.SoundPath, sourceProjectDirectory, assetOutputDirectory, copiedAssets, usedAssetNames);
            // Embedded keys are cleared after the paths are rewritten, so the runtime copy refers
            // to assets only through the path fields.
            ClearEmbeddedAssetKeys(element);
        }

        // Uses the same dictionaries as the element pass, so a file used both by an element and by
        // the update config is copied once under one name.
        CopyUpdateConfigAssets(runtimeProject.UpdateConfig, sourceProjectDirectory, assetOutputDirectory, copiedAssets, usedAssetNames);

        return runtimeProject;
    }

    /// <summary>
    /// Only Button and ServerButton elements with the StartGame action and a local link ending in
    /// .exe are changed. The link is cut to its file name, e.g. "C:\Games\Client\game.exe" becomes
    /// "game.exe"; http(s) links and other extensions stay untouched.
    /// </summary>
    private static void NormalizeStartGameExecutableLink(LauncherElementData element)
    {
        if (element.Type is not (LauncherElementType.Button or LauncherElementType.ServerButton) ||
            !string.Equals(element.ButtonAction, "StartGame", StringComparison.OrdinalIgnoreCase) ||
            string.IsNullOrWhiteSpace(element.ButtonLink) ||
            IsRemoteUri(element.ButtonLink))
        {
            return;
        }

        var trimmed = element.ButtonLink.Trim();
        if (!string.Equals(Path.GetExtension(trimmed), ".exe", StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        element.ButtonLink = Path.GetFileName(trimmed);
    }

    /// <summary>
    /// Matches only Image elements whose Text is exactly "ExportFrame" (case-sensitive); these are
    /// dropped from the exported settings elements.
    /// </summary>
    private static bool IsSettingsDesignBackground(LauncherElementData element)
    {
        return element.Type == LauncherElementType.Image &&
               string.Equals(element.Text, "ExportFrame", StringComparison.Ordinal);
    }

    /// <summary>
    /// A Text element with an enabled effect is baked into a PNG only when its motion style is not
    /// per-glyph and the runtime cannot draw the effect itself. The element then becomes an Image
    /// pointing at the PNG, with its effect style set to "None". The PNG is written to the system
    /// temp folder and reaches the package through the CopyAsset call that follows in
    /// BuildRuntimeProject.
    /// </summary>
    private static void RasterizeTextEffectForRuntime(LauncherElementData element)
    {
        if (element.Type != LauncherElementType.Text || !SkiaTextEffectRenderer.IsEnabled(element))
        {
            return;
        }

        if (TextMotionVisualFactory.IsPerGlyphStyle(element.TextMotionStyle))
        {
            return;
        }

        if (CanRuntimeRenderTextEffect(element))
        {
            return;
        }

        var tempPath = Path.Combine(Path.GetTempPath(), $"solravik_text_effect_{Guid.NewGuid():N}.png");
        using (var png = SkiaTextEffectRenderer.RenderPng(element))
        using (var fileStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.Read))
        {
            png.CopyTo(fileStream);
        }

        element.Type = LauncherElementType.Image;
        element.ImagePath = tempPath;
        element.TextEffectStyle = "None";
    }

    /// <summary>
    /// True only when every tweak is at its neutral value and the style is one of the six listed.
    /// Neutral means curve and letter spacing within 0.1 of 0, blur at most 0.1, opacity 0 or at
    /// least 99.9, and roundness and spread within 0.1 of 50. For example, "Neon" with spread 60
    /// returns false and gets baked.
    /// </summary>
    private static bool CanRuntimeRenderTextEffect(LauncherElementData element)
    {
        if (Math.Abs(element.TextEffectCurve) > 0.1 ||
            Math.Abs(element.TextLetterSpacing) > 0.1 ||
            element.TextBlurRadius > 0.1 ||
            (element.TextEffectOpacity > 0 && element.TextEffectOpacity < 99.9) ||
            Math.Abs(element.TextEffectRoundness - 50) > 0.1 ||
            Math.Abs(element.TextEffectSpread - 50) > 0.1)
        {
            return false;
        }

        return element.TextEffectStyle is "Shadow" or "Neon" or "Outline" or "ThreeD" or "Glitch" or "Bubble";
    }

    /// <summary>
    /// Each path is copied through CopyAsset and a null result is stored as an empty string; the
    /// nested CauHinhCapNhatLauncher paths are skipped when that object is null.
    /// </summary>
    private static void CopyUpdateConfigAssets(
        UpdateConfigData updateConfig,
        string? sourceProjectDirectory,
        string assetOutputDirectory,
        Dictionary<string, string> copiedAssets,
        HashSet<string> usedAssetNames)
    {
        // CopyAsset returns its input unchanged when nothing is copied, so a null icon path comes
        // back null and is stored as "".
        updateConfig.LauncherExeIconPath = CopyAsset(
            updateConfig.LauncherExeIconPath,
            sourceProjectDirectory,
            assetOutputDirectory,
            copiedAssets,
            usedAssetNames) ?? string.Empty;

        if (updateConfig.CauHinhCapNhatLauncher is null)
        {
            return;
        }

        updateConfig.CauHinhCapNhatLauncher.AnhNenPath = CopyAsset(
            updateConfig.CauHinhCapNhatLauncher.AnhNenPath,
            sourceProjectDirectory,
            assetOutputDirectory,
            copiedAssets,
            usedAssetNames) ?? string.Empty;
        updateConfig.CauHinhCapNhatLauncher.IconPath = CopyAsset(
            updateConfig.CauHinhCapNhatLauncher.IconPath,
            sourceProjectDirectory,
            assetOutputDirectory,
            copiedAssets,
            usedAssetNames) ?? string.Empty;
        updateConfig.CauHinhCapNhatLauncher.ExeIconPath = CopyAsset(
            updateConfig.CauHinhCapNhatLauncher.ExeIconPath,
            sourceProjectDirectory,
            assetOutputDirectory,
            copiedAssets,
            usedAssetNames) ?? string.Empty;
        updateConfig.CauHinhCapNhatLauncher.AnhNenTrackPath = CopyAsset(
            updateConfig.CauHinhCapNhatLauncher.AnhNenTrackPath,
            sourceProjectDirectory,
            assetOutputDirectory,
            copiedAssets,
            usedAssetNames) ?? string.Empty;
        updateConfig.CauHinhCapNhatLauncher.AnhTienTrinhPath = CopyAsset(
            updateConfig.CauHinhCapNhatLauncher.AnhTienTrinhPath,
            sourceProjectDirectory,
            assetOutputDirectory,
            copiedAssets,
            usedAssetNames) ?? string.Empty;
    }

    private static void ClearEmbeddedAssetKeys(LauncherElementData element)
    {
        element.EmbeddedAssetKey = null;
        element.HoverEmbeddedAssetKey = null;
        element.PressedEmbeddedAssetKey = null;
        element.ProgressTrackEmbeddedAssetKey = null;
        element.ProgressFillEmbeddedAssetKey = null;
        element.SoundEmbeddedAssetKey = null;
    }

    /// <summary>
    /// Blank values, http(s) URLs and paths to files that do not exist are returned exactly as
    /// given. Otherwise the full source path, compared case-insensitively, is the dedupe key: the
    /// first use copies the file and records "launcher_assets\&lt;name&gt;", and later uses of the
    /// same file get that recorded path without copying again.
    /// </summary>
    private static string? CopyAsset(
        string? filePath,
        string? sourceProjectDirectory,
        string assetDirectory,
        Dictionary<string, string> copiedAssets,
        HashSet<string> usedAssetNames)
    {
        var sourcePath = ResolveExportAssetPath(filePath, sourceProjectDirectory);
        if (string.IsNullOrWhiteSpace(sourcePath) || IsRemoteUri(sourcePath) || !File.Exists(sourcePath))
        {
            return filePath;
        }

        sourcePath = Path.GetFullPath(sourcePath);
        if (copiedAssets.TryGetValue(sourcePath, out var existingRuntimePath))
        {
            return existingRuntimePath;
        }

        Directory.CreateDirectory(assetDirectory);
        var runtimeFileName = CreateUniqueExportAssetFileName(sourcePath, usedAssetNames);
        var destinationPath = Path.Combine(assetDirectory, runtimeFileName);
        // Skips the copy when source and destination are the same file, which happens only if the
        // source already lies in the asset folder under its chosen name.
        if (!string.Equals(sourcePath, destinationPath, StringComparison.OrdinalIgnoreCase))
        {
            File.Copy(sourcePath, destinationPath, overwrite: true);
        }

        // The returned path is relative to the package root, built with the platform separator,
        // e.g. "launcher_assets\bg.png" on Windows.
        var runtimePath = Path.Combine(ExportAssetDirectoryName, runtimeFileName);
        copiedAssets[sourcePath] = runtimePath;
        return runtimePath;
    }

    /// <summary>
    /// Characters invalid in file names are dropped, with "_" joining the pieces, and a name left
    /// empty becomes "asset-&lt;guid&gt;&lt;ext&gt;". Names are unique case-insensitively: two
    /// different files both named bg.png become "bg.png" and "bg-1.png", and a third "BG.png"
    /// becomes "BG-2.png".
    /// </summary>
    private static string CreateUniqueExportAssetFileName(string sourcePath, HashSet<string> usedAssetNames)
    {
        var originalName = Path.GetFileName(sourcePath);
        var safeName = string.Join("_", originalName.Split(Path.GetInvalidFileNameChars(), StringSplitOptions.RemoveEmptyEntries));
        if (string.IsNullOrWhiteSpace(safeName))
        {
            safeName = $"asset-{Guid.NewGuid():N}{Path.GetExtension(sourcePath)}";
        }

        var baseName = Path.GetFileNameWithoutExtension(safeName);
        var extension = Path.GetExtension(safeName);
        var candidate = safeName;
        var suffix = 1;
        while (!usedAssetNames.Add(candidate))
        {
            candidate = $"{baseName}-{suffix++}{extension}";
        }

        return candidate;
    }

    /// <summary>
    /// Blank values, rooted paths, or a missing project folder return the input unchanged;
    /// otherwise the path is made absolute against the project folder.
    /// </summary>
    private static string? ResolveExportAssetPath(string? assetPath, string? sourceProjectDirectory)
    {
        if (string.IsNullOrWhiteSpace(assetPath))
        {
            return assetPath;
        }

        if (Path.IsPathRooted(assetPath))
        {
            return assetPath;
        }

        if (string.IsNullOrWhiteSpace(sourceProjectDirectory))
        {
            return assetPath;
        }

        return Path.GetFullPath(Path.Combine(sourceProjectDirectory, assetPath));
    }

    /// <summary>
    /// Only absolute http and https URIs count as remote; file URIs and other schemes are treated
    /// as local paths. Callers pass non-blank values, since Trim would throw on null.
    /// </summary>
    private static bool IsRemoteUri(string value)
    {
        return Uri.TryCreate(value.Trim(), UriKind.Absolute, out var uri) &&
               (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }

    /// <summary>
    /// Message holds the localized notice set on the fallback path and is null otherwise.
    /// </summary>
    public sealed record ExportResult(string OutputPath, bool UsedFallbackPath, string? Message)
    {
        public string GetOutputPath() => OutputPath;

        /// <summary>The exe was written and the package the runtime reads sits beside it.</summary>
        public bool IsVerified() =>
            File.Exists(OutputPath)
            && File.Exists(Path.Combine(Path.GetDirectoryName(OutputPath) ?? string.Empty, ExportPackageDirectoryName, ExportPackageFileName));

        /// <summary>The text the success dialog shows with the result (the safe-export notice).</summary>
        public string? LogFilePath => Message;
    }
}

/// <summary>
/// Plain settings bag with no logic here; all strings default to empty, CleanRemoteBeforeUpload
/// defaults to false, and Ftp starts as a new config object.
/// </summary>
public sealed class LauncherHostingUploadOptions
{
    public HostingFtpConfig Ftp { get; set; } = new();
    public bool CleanRemoteBeforeUpload { get; set; }
    public string LauncherPublicUrl { get; set; } = string.Empty;
    public string UpdaterPublicUrl { get; set; } = string.Empty;
    public string LauncherLocalPath { get; set; } = string.Empty;
    public string UpdaterLocalPath { get; set; } = string.Empty;
    public string LauncherFolderPath { get; set; } = string.Empty;
}
