/*
 * Uploads a launcher executable, an updater executable and every file under a local launcher
 * folder to FTP hosting, mapping each one to a remote path derived from the FTP web root and a
 * public URL. The config-based Upload checks the settings, resolves the local paths and then calls
 * the options-based Upload. That overload tests the connection, builds the item list, can clear
 * the target remote directories, and then uploads the items in list order. It reports progress
 * once before the first file, during each transfer and after each file. Progress is weighted by
 * bytes when the total size is known and by file count otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LauncherEditor;

public sealed class LauncherHostingUploadResult
{
    /// <summary>
    /// Files are added in upload order, and only after UploadFile returns, so the count also serves
    /// as the number of completed files in mid-file progress reports.
    /// </summary>
    public List<string> UploadedRemotePaths { get; } = [];
}

public sealed class LauncherHostingUploadProgress
{
    public int CompletedFiles { get; init; }

    public int TotalFiles { get; init; }

    public string CurrentRemotePath { get; init; } = string.Empty;

    public long CompletedBytes { get; init; }

    public long TotalBytes { get; init; }

    /// <summary>
    /// Floors PrecisePercent when a byte total exists, and otherwise uses integer division of the
    /// file counts. For example, 3 of 7 files gives 300 / 7 = 42.
    /// </summary>
    public int Percent => TotalBytes > 0
        ? (int)Math.Floor(PrecisePercent)
        : (TotalFiles <= 0 ? 0 : Math.Max(0, Math.Min(100, CompletedFiles * 100 / TotalFiles)));

    /// <summary>
    /// The result is clamped to 0..100. For example, 1,500 of 6,000 bytes gives 25.0, and when both
    /// totals are zero the result is 0.
    /// </summary>
    public double PrecisePercent => TotalBytes > 0
        ? Math.Max(0, Math.Min(100, CompletedBytes * 100d / TotalBytes))
        : (TotalFiles <= 0 ? 0 : Math.Max(0, Math.Min(100, CompletedFiles * 100d / TotalFiles)));
}

/// <summary>
/// Holds the local inputs chosen by ResolveLocalPaths.
/// </summary>
internal sealed record LauncherHostingLocalPaths(
    string LauncherLocalPath,
    string UpdaterLocalPath,
    string LauncherFolderPath);

public sealed class LauncherHostingUploadService
{
    /// <summary>
    /// Checks run in this order: hosting enabled and named, profile matched by case-insensitive
    /// name, launcher URL, updater URL, then the local files. Each failure throws
    /// InvalidOperationException whose message is a key string.
    /// </summary>
    public LauncherHostingUploadResult Upload(
        UpdateConfigData config,
        string? launcherLocalPathOverride = null,
        string? launcherFolderPathOverride = null,
        IProgress<LauncherHostingUploadProgress>? progress = null,
        string? updaterLocalPathOverride = null)
    {
        ArgumentNullException.ThrowIfNull(config);

        if (!config.UseLauncherHostingFtp || string.IsNullOrWhiteSpace(config.LauncherHostingFtpName))
            throw new InvalidOperationException("LauncherHostingMissingFtp");

        var ftpProfile = config.HostingFtpProfiles.FirstOrDefault(item =>
            string.Equals(item.Name, config.LauncherHostingFtpName, StringComparison.OrdinalIgnoreCase));
        if (ftpProfile is null)
            throw new InvalidOperationException("LauncherHostingMissingFtp");

        if (string.IsNullOrWhiteSpace(config.LauncherExeUploadPath))
            throw new InvalidOperationException("LauncherHostingMissingLauncherUrl");

        if (string.IsNullOrWhiteSpace(config.MuExePath))
            throw new InvalidOperationException("LauncherHostingMissingUpdaterUrl");

        var paths = ResolveLocalPaths(config, launcherLocalPathOverride, launcherFolderPathOverride, updaterLocalPathOverride);
        LauncherLogService.Info(
            $"Launcher hosting upload config. Profile='{config.LauncherHostingFtpName}', LauncherLocal='{paths.LauncherLocalPath}', UpdaterLocal='{paths.UpdaterLocalPath}', LauncherFolder='{paths.LauncherFolderPath}', LauncherUrl='{config.LauncherExeUploadPath}', UpdaterUrl='{config.MuExePath}', CleanRemote={config.CleanLauncherHostingBeforeUpload}.");

        return Upload(new LauncherHostingUploadOptions
        {
            Ftp = ftpProfile.Ftp,
            LauncherPublicUrl = config.LauncherExeUploadPath,
            UpdaterPublicUrl = config.MuExePath,
            LauncherLocalPath = paths.LauncherLocalPath,
            UpdaterLocalPath = paths.UpdaterLocalPath,
            LauncherFolderPath = paths.LauncherFolderPath,
            CleanRemoteBeforeUpload = config.CleanLauncherHostingBeforeUpload
        }, progress);
    }

    /// <summary>
    /// An override wins whenever it is not blank, and otherwise the config value is used. Both
    /// executables must exist on disk, but the launcher folder is not checked here.
    /// </summary>
    internal static LauncherHostingLocalPaths ResolveLocalPaths(
        UpdateConfigData config,
        string? launcherLocalPathOverride = null,
        string? launcherFolderPathOverride = null,
        string? updaterLocalPathOverride = null)
    {
        var launcherLocalPath = string.IsNullOrWhiteSpace(launcherLocalPathOverride)
            ? config.LauncherExeLocalPath
            : launcherLocalPathOverride;
        if (string.IsNullOrWhiteSpace(launcherLocalPath) || !File.Exists(launcherLocalPath))
            throw new InvalidOperationException("LauncherHostingMissingLauncherFile");

        var updaterLocalPath = string.IsNullOrWhiteSpace(updaterLocalPathOverride)
            ? config.MuExeLocalPath
            : updaterLocalPathOverride;
        if (string.IsNullOrWhiteSpace(updaterLocalPath) || !File.Exists(updaterLocalPath))
        {
            throw new InvalidOperationException("LauncherHostingMissingUpdaterFile");
        }

        // The default folder is "Launcher" next to the launcher executable, e.g.
        // C:\Build\launcher.exe gives C:\Build\Launcher. When there is no directory part, the
        // folder is the relative path "Launcher".
        var launcherFolderPath = string.IsNullOrWhiteSpace(launcherFolderPathOverride)
            ? Path.Combine(Path.GetDirectoryName(launcherLocalPath) ?? string.Empty, "Launcher")
            : launcherFolderPathOverride;

        return new LauncherHostingLocalPaths(launcherLocalPath, updaterLocalPath, launcherFolderPath);
    }

    public LauncherHostingUploadResult Upload(LauncherHostingUploadOptions options, IProgress<LauncherHostingUploadProgress>? progress = null)
    {
        ArgumentNullException.ThrowIfNull(options);

        var uploader = new HostingUploadService(options.Ftp);
        // The connection is tested before anything remote is touched, so a connection failure
        // throws before any cleaning or upload.
        uploader.TestConnection();

        var result = new LauncherHostingUploadResult();
        var uploadItems = BuildUploadItems(options);
        // Cleaning works from the same item list, so only directories that are about to receive
        // files are cleared.
        if (options.CleanRemoteBeforeUpload)
            CleanRemoteTargets(uploader, uploadItems);

        var completedFilesBeforeCurrent = 0;
        long completedBytesBeforeCurrent = 0;
        // GetFileLength counts missing files as 0 bytes, so such files add nothing to the byte
        // total.
        var totalBytes = uploadItems.Sum(item => item.Length);
        LauncherLogService.Info($"Launcher hosting upload bat dau. TotalFiles={uploadItems.Count}, TotalBytes={totalBytes}.");
        // Gives listeners the totals at 0% before the first byte is sent.
        progress?.Report(new LauncherHostingUploadProgress
        {
            CompletedFiles = 0,
            TotalFiles = uploadItems.Count,
            CompletedBytes = 0,
            TotalBytes = totalBytes
        });

        foreach (var item in uploadItems)
        {
            LauncherLogService.Info($"Launcher hosting upload file. Local='{item.LocalPath}', Remote='{item.RemotePath}', Size={item.Length}.");
            UploadRequiredFile(uploader, item, completedBytesBeforeCurrent, totalBytes, result, progress);
            // The counters advance only after UploadRequiredFile returns. If it throws, the loop
            // stops, no later items are sent, and the exception reaches the caller without a
            // result.
            completedFilesBeforeCurrent++;
            completedBytesBeforeCurrent += item.Length;
            progress?.Report(new LauncherHostingUploadProgress
            {
                CompletedFiles = completedFilesBeforeCurrent,
                TotalFiles = uploadItems.Count,
                CurrentRemotePath = item.RemotePath,
                CompletedBytes = completedBytesBeforeCurrent,
                TotalBytes = totalBytes
            });
        }

        LauncherLogService.Info($"Launcher hosting upload hoan tat. Uploaded={result.UploadedRemotePaths.Count}, TotalBytes={totalBytes}.");
        return result;
    }

    private static List<UploadItem> BuildUploadItems(LauncherHostingUploadOptions options)
    {
        // The launcher executable is always the first item, and its remote path comes from the web
        // root plus the launcher public URL.
        var uploadItems = new List<UploadItem>
        {
            new(
                options.LauncherLocalPath,
                HostingUploadPathHelper.GetRemoteFilePathForPublicUrl(options.Ftp.WebRootPath, options.LauncherPublicUrl),
                GetFileLength(options.LauncherLocalPath))
        };

        // The updater is added only when its path is not blank. Through the config overload,
        // ResolveLocalPaths has already required that the file exists.
        if (!string.IsNullOrWhiteSpace(options.UpdaterLocalPath))
        {
            uploadItems.Add(new UploadItem(
                options.UpdaterLocalPath,
                HostingUploadPathHelper.GetRemoteFilePathForPublicUrl(options.Ftp.WebRootPath, options.UpdaterPublicUrl),
                GetFileLength(options.UpdaterLocalPath)));
        }

        // A missing folder is skipped silently. Its files are placed in a "Launcher" subdirectory
        // beside the launcher's remote directory, keeping their relative layout, e.g.
        // Launcher\img\a.png becomes <launcher dir>/Launcher/img/a.png.
        if (!string.IsNullOrWhiteSpace(options.LauncherFolderPath) && Directory.Exists(options.LauncherFolderPath))
        {
            var launcherBaseRemoteFolder = HostingUploadPathHelper.GetRemoteDirectoryForPublicUrl(options.Ftp.WebRootPath, options.LauncherPublicUrl, removeFileName: true);
            var launcherSubfolderRemoteFolder = HostingUploadPathHelper.CombineRemotePath(launcherBaseRemoteFolder, "Launcher");

            foreach (var localFilePath in Directory.EnumerateFiles(options.LauncherFolderPath, "*", SearchOption.AllDirectories))
            {
                var relativePath = Path.GetRelativePath(options.LauncherFolderPath, localFilePath).Replace('\\', '/');
                var remoteFilePath = HostingUploadPathHelper.CombineRemotePath(launcherSubfolderRemoteFolder, relativePath);
                uploadItems.Add(new UploadItem(localFilePath, remoteFilePath, GetFileLength(localFilePath)));
            }
        }

        return uploadItems;
    }

    private static void CleanRemoteTargets(HostingUploadService ftp, List<UploadItem> uploadItems)
    {
        // Collects the distinct parent directories (case-insensitive), leaving out root and
        // blanks. It sorts them longest first, so nested directories are handled before their
        // ancestors.
        var directories = uploadItems
            .Select(item => GetRemoteDirectory(item.RemotePath))
            .Where(path => !string.IsNullOrWhiteSpace(path) && path != "/")
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .OrderByDescending(path => path.Length)
            .ToList();

        LauncherLogService.Info($"Launcher hosting clean remote bat dau. DirectoryCount={directories.Count}.");
        foreach (var directory in directories)
        {
            LauncherLogService.Info($"Launcher hosting clean remote directory='{directory}'.");
            ftp.DeleteDirectoryContents(directory);
        }

        LauncherLogService.Info("Launcher hosting clean remote hoan tat.");
    }

    /// <summary>
    /// For example, "/www/app/launcher.exe" gives "/www/app". Both "/launcher.exe" (slash at index
    /// 0) and "launcher.exe" (no slash) give "/", which cleaning then skips.
    /// </summary>
    private static string GetRemoteDirectory(string remotePath)
    {
        if (string.IsNullOrWhiteSpace(remotePath))
            return string.Empty;

        var normalized = remotePath.Replace('\\', '/');
        var lastSlashIndex = normalized.LastIndexOf('/');
        return lastSlashIndex > 0
            ? normalized[..lastSlashIndex]
            : "/";
    }

    /// <summary>
    /// Applies the same rule as Percent but truncates with integer division, e.g. 999 of 1,000
    /// bytes gives 99.
    /// </summary>
    internal static int CalculatePercent(long completedBytes, long totalBytes, int completedFiles = 0, int totalFiles = 0)
    {
        if (totalBytes > 0)
            return Math.Max(0, Math.Min(100, (int)(completedBytes * 100L / totalBytes)));

        return totalFiles <= 0 ? 0 : Math.Max(0, Math.Min(100, completedFiles * 100 / totalFiles));
    }

    /// <summary>
    /// Blank or root remote paths are rejected before any transfer. The callback offsets
    /// uploadedBytes by the bytes from earlier files. TotalFiles is 0 in these reports, so their
    /// Percent comes from bytes whenever totalBytes &gt; 0.
    /// </summary>
    private static void UploadRequiredFile(
        HostingUploadService ftp,
        UploadItem item,
        long completedBytesBeforeFile,
        long totalBytes,
        LauncherHostingUploadResult result,
        IProgress<LauncherHostingUploadProgress>? progress)
    {
        if (string.IsNullOrWhiteSpace(item.RemotePath) || item.RemotePath == "/")
            throw new InvalidOperationException("LauncherHostingMissingRemotePath");

        ftp.UploadFile(item.LocalPath, item.RemotePath, uploadedBytes => progress?.Report(new LauncherHostingUploadProgress
        {
            CompletedFiles = result.UploadedRemotePaths.Count,
            TotalFiles = 0,
            CurrentRemotePath = item.RemotePath,
            CompletedBytes = completedBytesBeforeFile + uploadedBytes,
            TotalBytes = totalBytes
        }));

        // The path is recorded only when UploadFile returns without throwing.
        result.UploadedRemotePaths.Add(item.RemotePath);
    }

    /// <summary>
    /// Returns 0 for a missing file instead of throwing.
    /// </summary>
    private static long GetFileLength(string path)
    {
        if (!File.Exists(path))
            return 0;

        return new FileInfo(path).Length;
    }

    /// <summary>
    /// Length is captured when the item list is built and is used for all progress totals.
    /// </summary>
    private sealed record UploadItem(string LocalPath, string RemotePath, long Length);
}
