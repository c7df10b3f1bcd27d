using System.IO;
using System.Security.Cryptography;
using System.Text;
using LauncherEditor;

namespace LauncherSupport;

/// <summary>
/// Builds a task's game-update file list and publishes it with the files to the hosting of the
/// task's servers. The list is the one the launcher's GameUpdateEngine reads: UTF-8 lines
/// "relative/path|md5|size", stored AES-256-CBC encrypted (key = SHA-256 of
/// UpdateManifestEncryptionKey, IV = MD5 of UpdateManifestEncryptionIv, PKCS7).
/// </summary>
internal static class UpdateListBuilder
{
    public sealed record Entry(string RelativePath, string Md5, long Size, string LocalPath);

    /// <summary>
    /// Every file under the folder, in ordinal order of its relative path.
    /// </summary>
    public static List<Entry> Scan(string folder)
    {
        string root = Path.GetFullPath(folder);
        return Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories)
            .Select(path =>
            {
                using var stream = File.OpenRead(path);
                string md5 = Convert.ToHexString(MD5.HashData(stream)).ToLowerInvariant();
                return new Entry(Path.GetRelativePath(root, path).Replace('\\', '/'), md5, new FileInfo(path).Length, path);
            })
            .OrderBy(entry => entry.RelativePath, StringComparer.Ordinal)
            .ToList();
    }

    public static string Format(IEnumerable<Entry> entries)
    {
        return string.Concat(entries.Select(entry => $"{entry.RelativePath}|{entry.Md5}|{entry.Size}\n"));
    }

    public static byte[] Encrypt(string list, string key, string iv)
    {
        using var aes = Aes.Create();
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key ?? string.Empty));
        aes.IV = MD5.HashData(Encoding.UTF8.GetBytes(iv ?? string.Empty));
        byte[] plain = Encoding.UTF8.GetBytes(list);
        return aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
    }

    /// <summary>
    /// The FTP account a server uploads through: its named hosting profile, else its own.
    /// </summary>
    public static HostingFtpConfig? ResolveFtp(UpdateConfigData config, UpdateServerConfig server)
    {
        if (!server.UseHostingFtp)
            return null;
        HostingFtpProfileConfig? profile = (config.HostingFtpProfiles ?? new List<HostingFtpProfileConfig>())
            .FirstOrDefault(p => string.Equals(p.Name, server.HostingFtpName, StringComparison.OrdinalIgnoreCase));
        HostingFtpConfig ftp = profile?.Ftp ?? server.HostingFtp;
        return ftp != null && ftp.HasConnectionInfo() ? ftp : null;
    }

    /// <summary>
    /// Lists the task's folder, then for each of its servers uploads the files under the server's
    /// UpdateFilesPath and the encrypted list to its Md5FileListUrl (emptying the files folder
    /// first when the task says so). Returns the number of files listed.
    /// </summary>
    public static int BuildAndUpload(UpdateConfigData config, UpdateBuildTaskConfig task, Func<HostingFtpConfig, HostingUploadService>? connect = null)
    {
        connect ??= ftp => new HostingUploadService(ftp);
        string folder = string.IsNullOrWhiteSpace(task.LocalFolderPath) ? config.DefaultUpdateBuildLocalFolderPath : task.LocalFolderPath;
        if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder))
            throw new DirectoryNotFoundException(folder);
        List<Entry> entries = Scan(folder);
        byte[] stored = Encrypt(Format(entries), config.UpdateManifestEncryptionKey, config.UpdateManifestEncryptionIv);
        string listFile = Path.Combine(Path.GetTempPath(), "update-list-" + Guid.NewGuid().ToString("N") + ".dat");
        File.WriteAllBytes(listFile, stored);
        try
        {
            List<UpdateServerConfig> servers = config.GetEffectiveUpdateServers();
            foreach (int index in task.Clone().ServerIndexes.Where(i => i < servers.Count))
            {
                UpdateServerConfig server = servers[index];
                HostingFtpConfig ftp = ResolveFtp(config, server) ?? throw new InvalidOperationException("No FTP hosting for server " + (index + 1) + ".");
                HostingUploadService upload = connect(ftp);
                string filesDirectory = HostingUploadPathHelper.GetRemoteDirectoryForPublicUrl(ftp.WebRootPath, server.UpdateFilesPath, false);
                if (task.CleanRemoteBeforeUpload)
                    upload.DeleteDirectoryContents(filesDirectory);
                foreach (Entry entry in entries)
                    upload.UploadFile(entry.LocalPath, HostingUploadPathHelper.CombineRemotePath(filesDirectory, entry.RelativePath));
                upload.UploadFile(listFile, HostingUploadPathHelper.GetRemoteFilePathForPublicUrl(ftp.WebRootPath, server.Md5FileListUrl));
            }
        }
        finally
        {
            File.Delete(listFile);
        }
        return entries.Count;
    }
}
