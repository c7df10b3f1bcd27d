/*
 * Uploads local files to an FTP server, creates missing remote folders, empties remote folders
 * recursively and tests the connection. Every server call goes through CreateRequest, which builds
 * a new FtpWebRequest from the stored config with keep-alive turned off. Folder creation walks
 * each path prefix, and _ensuredDirectories remembers the prefixes already confirmed so repeated
 * uploads skip those round trips; deleting a folder removes it from that cache. WebExceptions from
 * uploads, folder creation and connection tests are turned by CreateFriendlyFtpException into
 * InvalidOperationExceptions whose messages are keys such as "FtpConnectFailure|host".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace LauncherEditor;

public sealed class HostingUploadService
{
    private readonly HostingFtpConfig _config;
    /// <summary>
    /// Normalized folder paths known to exist, compared case-insensitively, so "/A" and "/a" count
    /// as one entry. Entries are dropped only when this instance removes the folder, so a folder
    /// removed some other way stays cached.
    /// </summary>
    private readonly HashSet<string> _ensuredDirectories = new(StringComparer.OrdinalIgnoreCase);

    public HostingUploadService(HostingFtpConfig config)
    {
        _config = config.Clone();
    }

    /// <summary>
    /// Ensures every ancestor in order: for parts a and b it handles the prefix for a, then the one
    /// for a/b, so a parent always exists before its child is made. Cached prefixes go to
    /// ExistingDirectories with no server call; a path with no parts gives an empty result.
    /// </summary>
    public HostingDirectoryEnsureResult EnsureDirectory(string remoteDirectory)
    {
        var result = new HostingDirectoryEnsureResult();
        var normalized = HostingUploadPathHelper.NormalizeRemoteDirectory(remoteDirectory);
        var parts = normalized.Split('/', StringSplitOptions.RemoveEmptyEntries);
        var current = string.Empty;

        foreach (var part in parts)
        {
            current = HostingUploadPathHelper.CombineRemotePath(current, part);
            if (_ensuredDirectories.Contains(current))
            {
                result.ExistingDirectories.Add(current);
                continue;
            }

            EnsureSingleDirectory(current, result);
            // Cached only after EnsureSingleDirectory returns, so a prefix that threw is retried
            // on the next call.
            _ensuredDirectories.Add(current);
        }

        return result;
    }

    public void DeleteDirectoryContents(string remoteDirectory)
    {
        var normalized = HostingUploadPathHelper.NormalizeRemoteDirectory(remoteDirectory);
        // The server root is never emptied.
        if (normalized == "/")
        {
            throw new InvalidOperationException("FtpRefuseDeleteRoot");
        }

        LauncherLogService.Info($"FTP clean directory begin. RemoteDirectory='{normalized}'.");
        // Creates the folder if it is missing, so the listing below does not fail on an absent
        // folder.
        EnsureDirectory(normalized);
        // Seeded with the target itself, so a listing that echoes the folder's own path is skipped
        // rather than deleted.
        var visited = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            normalized
        };
        foreach (var child in ListDirectoryNames(normalized))
        {
            DeleteRemoteEntry(child, visited);
        }

        LauncherLogService.Info($"FTP clean directory done. RemoteDirectory='{normalized}'.");
    }

    /// <summary>
    /// progress receives cumulative byte counts: 0 first, then after each chunk, then the full
    /// length once the server has answered.
    /// </summary>
    public void UploadFile(string localPath, string remotePath, Action<long>? progress = null)
    {
        if (string.IsNullOrWhiteSpace(localPath) || !File.Exists(localPath))
        {
            throw new FileNotFoundException("FtpLocalFileNotFound", localPath);
        }

        var length = new FileInfo(localPath).Length;
        LauncherLogService.Info($"FTP upload bat dau. Local='{localPath}', Remote='{remotePath}', Size={length}.");
        // Uses OS separators only so Path.GetDirectoryName can split the path, then switches back
        // to '/'. "/games/a.zip" yields "/games"; a bare "a.zip" yields nothing and no folder is
        // ensured.
        var directory = Path.GetDirectoryName(remotePath.Replace('/', Path.DirectorySeparatorChar));
        if (!string.IsNullOrWhiteSpace(directory))
        {
            EnsureDirectory(directory.Replace('\\', '/'));
        }

        try
        {
            var request = CreateRequest(remotePath, WebRequestMethods.Ftp.UploadFile);
            request.ContentLength = length;
            LauncherLogService.Info($"FTP upload request stream open. Remote='{remotePath}'.");
            // The request stream must be disposed before GetResponse, since the server sends its
            // completion status only after the upload data ends.
            using (var destination = request.GetRequestStream())
            using (var source = File.OpenRead(localPath))
            {
                CopyToWithProgress(source, destination, progress);
            }

            LauncherLogService.Info($"FTP upload request stream closed. Waiting response. Remote='{remotePath}'.");
            using var response = (FtpWebResponse)request.GetResponse();
            // Reported only after the server confirms, so callers see 100% only for a finished
            // upload.
            progress?.Invoke(length);
            LauncherLogService.Info($"FTP upload hoan tat. Local='{localPath}', Remote='{remotePath}', Status='{response.StatusDescription?.Trim()}'.");
        }
        catch (Exception ex)
        {
            throw CreateFriendlyFtpException(ex, NormalizeFtpHost(_config.FtpHost));
        }
    }

    /// <summary>
    /// Copies in 64 KB chunks and logs at each 1 MiB step: with full reads, a 2.5 MiB file logs
    /// after chunk 16 (1,048,576 bytes) and chunk 32 (2,097,152 bytes).
    /// </summary>
    private static void CopyToWithProgress(Stream source, Stream destination, Action<long>? progress)
    {
        var buffer = new byte[64 * 1024];
        long copied = 0;
        const long logEveryBytes = 1024 * 1024;
        long nextLogAt = logEveryBytes;
        progress?.Invoke(0);
        int read;
        while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
        {
            destination.Write(buffer, 0, read);
            copied += read;
            progress?.Invoke(copied);
            if (copied >= nextLogAt)
            {
                LauncherLogService.Info($"FTP upload progress bytes={copied}.");
                nextLogAt += logEveryBytes;
            }
        }
    }

    /// <summary>
    /// Sends PWD to each candidate host in turn. A name-resolution failure moves on to the next
    /// candidate only if one remains; any other failure, or one on the last candidate, is thrown at
    /// once. UsedFallbackHost is true when a later candidate answered, and the preview lists the
    /// whole root.
    /// </summary>
    public HostingFtpConnectionResult TestConnection()
    {
        var hostCandidates = GetCandidateHosts().ToList();
        Exception? lastException = null;

        for (var index = 0; index < hostCandidates.Count; index++)
        {
            var candidateHost = hostCandidates[index];
            try
            {
                var request = CreateRequest("/", WebRequestMethods.Ftp.PrintWorkingDirectory, candidateHost);
                using var response = (FtpWebResponse)request.GetResponse();
                return new HostingFtpConnectionResult
                {
                    Host = candidateHost,
                    Status = response.StatusDescription?.Trim() ?? response.StatusCode.ToString(),
                    UsedFallbackHost = index > 0,
                    PreviewItems = ListPreviewItems(candidateHost, int.MaxValue)
                };
            }
            catch (Exception ex) when (IsNameResolutionFailure(ex) && index + 1 < hostCandidates.Count)
            {
                lastException = ex;
            }
            catch (Exception ex)
            {
                throw CreateFriendlyFtpException(ex, candidateHost);
            }
        }

        // Reached only when there are no candidates, that is a blank host, which throws
        // InvalidOperationException("FtpCannotTest") unchanged.
        throw CreateFriendlyFtpException(lastException ?? new InvalidOperationException("FtpCannotTest"), hostCandidates.FirstOrDefault() ?? _config.FtpHost);
    }

    public static string NormalizeFtpHost(string rawHost)
    {
        var host = rawHost?.Trim() ?? string.Empty;
        if (string.IsNullOrWhiteSpace(host))
        {
            return string.Empty;
        }

        if (Uri.TryCreate(host, UriKind.Absolute, out var uri) && !string.IsNullOrWhiteSpace(uri.Host))
        {
            return uri.Host;
        }

        foreach (var prefix in new[] { "ftp://", "ftps://", "http://", "https://" })
        {
            if (host.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                host = host[prefix.Length..];
                break;
            }
        }

        var slashIndex = host.IndexOfAny(new[] { '/', '\\' });
        if (slashIndex >= 0)
        {
            host = host[..slashIndex];
        }

        var atIndex = host.LastIndexOf('@');
        // The user part is cut only when something follows the '@'.
        if (atIndex >= 0 && atIndex + 1 < host.Length)
        {
            host = host[(atIndex + 1)..];
        }

        // Only a single colon is read as a port, so text with several colons, such as an IPv6
        // literal, keeps them.
        if (host.Count(ch => ch == ':') == 1)
        {
            host = host[..host.LastIndexOf(':')];
        }

        return host.Trim();
    }

    /// <summary>
    /// If MKD fails, the folder is checked again, so a folder that exists by then still counts as
    /// success; the final check makes sure an MKD that reported success really produced a listable
    /// folder.
    /// </summary>
    private void EnsureSingleDirectory(string remoteDirectory, HostingDirectoryEnsureResult result)
    {
        if (DirectoryExists(remoteDirectory))
        {
            result.ExistingDirectories.Add(remoteDirectory);
            return;
        }

        try
        {
            using var createRequest = (FtpWebResponse)CreateRequest(remoteDirectory, WebRequestMethods.Ftp.MakeDirectory).GetResponse();
        }
        catch (Exception ex)
        {
            if (!DirectoryExists(remoteDirectory))
            {
                throw CreateFriendlyFtpException(ex, NormalizeFtpHost(_config.FtpHost));
            }
        }

        if (!DirectoryExists(remoteDirectory))
        {
            throw new InvalidOperationException("FtpCannotConfirmDirectory|" + remoteDirectory);
        }

        result.CreatedDirectories.Add(remoteDirectory);
    }

    /// <summary>
    /// Uses NLST and turns each listed name into a full path under the folder; blank, "." and ".."
    /// lines are dropped and a missing response stream reads as empty.
    /// </summary>
    private List<string> ListDirectoryNames(string remoteDirectory)
    {
        var directory = HostingUploadPathHelper.NormalizeRemoteDirectory(remoteDirectory);
        using var response = (FtpWebResponse)CreateRequest(directory, WebRequestMethods.Ftp.ListDirectory).GetResponse();
        using var responseStream = response.GetResponseStream();
        using var reader = new StreamReader(responseStream ?? Stream.Null);
        var output = new List<string>();
        while (!reader.EndOfStream)
        {
            var line = reader.ReadLine()?.Trim();
            if (string.IsNullOrWhiteSpace(line) || line == "." || line == "..")
            {
                continue;
            }

            var normalized = NormalizeListedChildPath(directory, line);
            if (string.IsNullOrWhiteSpace(normalized))
            {
                continue;
            }

            output.Add(normalized);
        }

        return output;
    }

    /// <summary>
    /// Keeps only the text after the last slash and joins it to the parent, so a server that lists
    /// "/games/a.zip" or "a.zip" under "/games" gives the same child path.
    /// </summary>
    private static string NormalizeListedChildPath(string parentDirectory, string listedName)
    {
        var trimmed = listedName.Replace('\\', '/').Trim();
        var slashIndex = trimmed.LastIndexOf('/');
        if (slashIndex >= 0)
        {
            trimmed = trimmed[(slashIndex + 1)..];
        }

        if (string.IsNullOrWhiteSpace(trimmed) || trimmed == "." || trimmed == "..")
        {
            return string.Empty;
        }

        if (trimmed.StartsWith("/", StringComparison.Ordinal))
        {
            return HostingUploadPathHelper.NormalizeRemoteDirectory(trimmed);
        }

        return HostingUploadPathHelper.CombineRemotePath(parentDirectory, trimmed);
    }

    /// <summary>
    /// Depth-first: tries a file delete first, and only if that fails and the path lists as a
    /// folder does it empty the folder and remove it. visited.Add rejects repeats, so each path is
    /// handled once and a listing that names a parent cannot loop.
    /// </summary>
    private void DeleteRemoteEntry(string remotePath, HashSet<string> visited)
    {
        remotePath = HostingUploadPathHelper.NormalizeRemoteDirectory(remotePath);
        if (string.IsNullOrWhiteSpace(remotePath) || remotePath == "/" || !visited.Add(remotePath))
        {
            LauncherLogService.Info($"FTP clean skip visited/invalid entry '{remotePath}'.");
            return;
        }

        if (TryDeleteRemoteFile(remotePath))
        {
            return;
        }

        // A path that can be neither deleted as a file nor listed is treated as already gone.
        if (!DirectoryExists(remotePath))
        {
            LauncherLogService.Info($"FTP clean skip missing entry '{remotePath}'.");
            return;
        }

        foreach (var child in ListDirectoryNames(remotePath))
        {
            DeleteRemoteEntry(child, visited);
        }

        // Best-effort chmod before RMD; its failure is ignored and RMD is still tried.
        TryChmod(remotePath, "755");

        try
        {
            using var response = (FtpWebResponse)CreateRequest(remotePath, WebRequestMethods.Ftp.RemoveDirectory).GetResponse();
            // Uncached so a later EnsureDirectory creates the folder again instead of trusting a
            // stale entry.
            _ensuredDirectories.Remove(HostingUploadPathHelper.NormalizeRemoteDirectory(remotePath));
            LauncherLogService.Info($"FTP clean deleted directory '{remotePath}'. Status='{response.StatusDescription?.Trim()}'.");
        }
        catch (Exception ex)
        {
            LauncherLogService.Error($"FTP clean cannot delete directory '{remotePath}'.", ex);
            // A folder that cannot be removed ends the whole clean, rising through every level of
            // recursion.
            throw new InvalidOperationException("FtpCannotDeleteRemoteEntry|" + remotePath, ex);
        }
    }

    /// <summary>
    /// Sends DELE, and after a WebException chmods to 644 and sends it once more; a second failure
    /// returns false so the caller tests the path as a folder. Exceptions other than WebException
    /// propagate.
    /// </summary>
    private bool TryDeleteRemoteFile(string remotePath)
    {
        try
        {
            using var response = (FtpWebResponse)CreateRequest(remotePath, WebRequestMethods.Ftp.DeleteFile).GetResponse();
            LauncherLogService.Info($"FTP clean deleted file '{remotePath}'. Status='{response.StatusDescription?.Trim()}'.");
            return true;
        }
        catch (WebException ex)
        {
            LauncherLogService.Info($"FTP clean delete file failed, will chmod then retry. Path='{remotePath}', Status='{ex.Status}'.");
        }

        TryChmod(remotePath, "644");
        try
        {
            using var response = (FtpWebResponse)CreateRequest(remotePath, WebRequestMethods.Ftp.DeleteFile).GetResponse();
            LauncherLogService.Info($"FTP clean deleted file after chmod '{remotePath}'. Status='{response.StatusDescription?.Trim()}'.");
            return true;
        }
        catch (WebException ex)
        {
            LauncherLogService.Info($"FTP clean delete file retry failed, will test as directory. Path='{remotePath}', Status='{ex.Status}'.");
            return false;
        }
    }

    /// <summary>
    /// Sends the raw "SITE CHMOD" text as the request method; any exception, from building the
    /// request or from the server, is logged and ignored.
    /// </summary>
    private void TryChmod(string remotePath, string mode)
    {
        try
        {
            using var response = (FtpWebResponse)CreateRequest(remotePath, "SITE CHMOD " + mode).GetResponse();
            LauncherLogService.Info($"FTP chmod {mode} '{remotePath}' status='{response.StatusDescription?.Trim()}'.");
        }
        catch (Exception ex)
        {
            LauncherLogService.Info($"FTP chmod {mode} ignored for '{remotePath}': {ex.Message}");
        }
    }

    /// <summary>
    /// Any WebException counts as missing, so network errors here also read as "does not exist";
    /// other exceptions propagate.
    /// </summary>
    private bool DirectoryExists(string remoteDirectory)
    {
        try
        {
            using var response = (FtpWebResponse)CreateRequest(remoteDirectory, WebRequestMethods.Ftp.ListDirectory).GetResponse();
            return true;
        }
        catch (WebException)
        {
            return false;
        }
    }

    /// <summary>
    /// Returns raw trimmed lines up to maxItems, and any error gives an empty list, so the preview
    /// never fails a connection test that has already succeeded.
    /// </summary>
    private List<string> ListPreviewItems(string host, int maxItems)
    {
        try
        {
            using var response = (FtpWebResponse)CreateRequest("/", WebRequestMethods.Ftp.ListDirectory, host).GetResponse();
            using var responseStream = response.GetResponseStream();
            using var reader = new StreamReader(responseStream ?? Stream.Null);
            var items = new List<string>();
            while (!reader.EndOfStream && items.Count < maxItems)
            {
                var line = reader.ReadLine();
                if (!string.IsNullOrWhiteSpace(line))
                {
                    items.Add(line.Trim());
                }
            }

            return items;
        }
        catch
        {
            return new List<string>();
        }
    }

    private FtpWebRequest CreateRequest(string remotePath, string method)
    {
        return CreateRequest(remotePath, method, NormalizeFtpHost(_config.FtpHost));
    }

    /// <summary>
    /// The configured host must be set even when an explicit host is passed. The port is floored at
    /// 1 and both timeouts at 3000 ms, so FtpPort 0 becomes port 1 and a 500 ms timeout becomes
    /// 3000.
    /// </summary>
    private FtpWebRequest CreateRequest(string remotePath, string method, string host)
    {
        if (string.IsNullOrWhiteSpace(_config.FtpHost))
        {
            throw new InvalidOperationException("FtpMissingHost");
        }

        host = NormalizeFtpHost(host);
        if (string.IsNullOrWhiteSpace(host))
        {
            throw new InvalidOperationException("FtpMissingHost");
        }

        var uri = new Uri($"ftp://{host}:{Math.Max(1, _config.FtpPort)}{HostingUploadPathHelper.NormalizeRemoteDirectory(remotePath)}");
        var request = (FtpWebRequest)WebRequest.Create(uri);
        request.Method = method;
        request.Credentials = new NetworkCredential(_config.FtpUser, _config.FtpPassword);
        request.EnableSsl = _config.UseSsl;
        request.UsePassive = _config.UsePassive;
        request.UseBinary = true;
        // Each request opens its own connection; Proxy null skips any system proxy, and binary
        // mode sends bytes without line-ending changes.
        request.KeepAlive = false;
        request.Proxy = null;
        request.Timeout = Math.Max(3000, _config.TimeoutMilliseconds);
        request.ReadWriteTimeout = Math.Max(3000, _config.TimeoutMilliseconds);
        return request;
    }

    /// <summary>
    /// Lazily yields the configured host, then that host without a leading "ftp.":
    /// "ftp.example.com" gives "ftp.example.com" and then "example.com". A host of just "ftp."
    /// gives no second candidate.
    /// </summary>
    private IEnumerable<string> GetCandidateHosts()
    {
        var host = NormalizeFtpHost(_config.FtpHost);
        if (string.IsNullOrWhiteSpace(host))
        {
            yield break;
        }

        yield return host;

        if (host.StartsWith("ftp.", StringComparison.OrdinalIgnoreCase) && host.Length > 4)
        {
            yield return host[4..];
        }
    }

    /// <summary>
    /// Looks at the exception and its direct inner exception only.
    /// </summary>
    private static bool IsNameResolutionFailure(Exception ex)
    {
        if (ex is WebException webEx && webEx.Status == WebExceptionStatus.NameResolutionFailure)
        {
            return true;
        }

        return ex.InnerException is WebException inner && inner.Status == WebExceptionStatus.NameResolutionFailure;
    }

    /// <summary>
    /// Only WebExceptions are translated; anything else is returned unchanged. A protocol error
    /// keeps the numeric FTP code, such as "FtpProtocolError|550 ...".
    /// </summary>
    private static Exception CreateFriendlyFtpException(Exception ex, string host)
    {
        if (ex is WebException webEx)
        {
            return webEx.Status switch
            {
                WebExceptionStatus.NameResolutionFailure => new InvalidOperationException("FtpNameResolutionFailure|" + host, ex),
                WebExceptionStatus.ConnectFailure => new InvalidOperationException("FtpConnectFailure|" + host, ex),
                WebExceptionStatus.TrustFailure or WebExceptionStatus.SecureChannelFailure => new InvalidOperationException("FtpFtpsFailure", ex),
                WebExceptionStatus.ProtocolError when webEx.Response is FtpWebResponse response => new InvalidOperationException($"FtpProtocolError|{(int)response.StatusCode} {response.StatusDescription?.Trim()}", ex),
                _ => new InvalidOperationException("FtpGenericFailure|" + webEx.Message, ex)
            };
        }

        return ex;
    }
}
