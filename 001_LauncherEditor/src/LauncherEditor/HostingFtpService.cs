/*
 * Defines result types for FTP hosting operations and static helpers that map a public URL onto a
 * remote path under a web root. Every helper builds its output through CombineRemotePath, which
 * always returns a rooted, slash-separated path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace LauncherEditor;

public sealed class HostingFtpConnectionResult
{
    public bool UsedFallbackHost { get; init; }
    public string Host { get; init; } = string.Empty;
    public string Status { get; init; } = string.Empty;
    public List<string> PreviewItems { get; init; } = new();
}

public sealed class HostingDirectoryEnsureResult
{
    public List<string> ExistingDirectories { get; } = new();
    public List<string> CreatedDirectories { get; } = new();
    /// <summary>
    /// CreatedAny is derived from the list, so it is true once any directory has been added to it.
    /// </summary>
    public bool CreatedAny => CreatedDirectories.Count > 0;
}

public static class HostingUploadPathHelper
{
    public static string GetRemoteDirectoryForPublicUrl(string webRootPath, string? publicUrl, bool removeFileName)
    {
        var webRoot = NormalizeRemoteDirectory(webRootPath);
        if (!Uri.TryCreate(publicUrl?.Trim(), UriKind.Absolute, out var uri))
        {
            return webRoot;
        }

        var raw = Uri.UnescapeDataString(uri.AbsolutePath).Replace('\\', '/').Trim('/');
        if (removeFileName)
        {
            var slash = raw.LastIndexOf('/');
            raw = slash >= 0 ? raw[..slash] : string.Empty;
        }
        return CombineRemotePath(webRoot, raw);
    }

    public static string GetRemoteFilePathForPublicUrl(string webRootPath, string? publicUrl)
    {
        var webRoot = NormalizeRemoteDirectory(webRootPath);
        if (!Uri.TryCreate(publicUrl?.Trim(), UriKind.Absolute, out var uri))
        {
            // For a value that is not an absolute URL, only its file name part is kept, and null
            // becomes "listupload.txt".
            return CombineRemotePath(webRoot, Path.GetFileName(publicUrl ?? "listupload.txt"));
        }
        var raw = Uri.UnescapeDataString(uri.AbsolutePath).Replace('\\', '/').Trim('/');
        return CombineRemotePath(webRoot, raw);
    }

    /// <summary>
    /// A ".." segment pops the previous segment but never climbs above the root: ("/www",
    /// "../../x") gives "/x", and empty input gives "/".
    /// </summary>
    public static string CombineRemotePath(params string[] parts)
    {
        var output = new List<string>();
        foreach (var part in parts.Where(part => !string.IsNullOrWhiteSpace(part)))
        {
            foreach (var segment in part.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                var cleanSegment = segment.Trim();
                if (string.IsNullOrWhiteSpace(cleanSegment) || cleanSegment == ".")
                {
                    continue;
                }
                if (cleanSegment == "..")
                {
                    if (output.Count > 0) output.RemoveAt(output.Count - 1);
                    continue;
                }
                output.Add(cleanSegment);
            }
        }
        return "/" + string.Join("/", output);
    }

    public static string NormalizeRemoteDirectory(string? path)
    {
        return CombineRemotePath(path);
    }
}
