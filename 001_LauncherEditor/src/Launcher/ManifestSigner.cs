/*
 * Builds a copy of an update config whose manifest signature is the uppercase SHA-256 hex of the
 * file downloaded from its file-list URL. It keeps the previous signature whenever the download
 * yields nothing.
 */
using System.Net.Http;
using System.Security.Cryptography;
using LauncherEditor;

namespace Launcher;

internal static class ManifestSigner
{
    private static readonly HttpClient HttpClient = new()
    {
        Timeout = TimeSpan.FromSeconds(8)
    };

    public static UpdateConfigData WithManifestSignature(UpdateConfigData config)
    {
        var prepared = (config ?? new UpdateConfigData()).Clone();
        var signature = ComputeRemoteManifestHash(prepared.Md5FileListUrl);
        prepared.ManifestSignature = signature ?? prepared.ManifestSignature;
        prepared.NormalizeUpdateServers();
        return prepared;
    }

    public static string? ComputeRemoteManifestHash(string? url)
    {
        if (string.IsNullOrWhiteSpace(url))
            return null;

        try
        {
            var bytes = HttpClient.GetByteArrayAsync(url.Trim()).GetAwaiter().GetResult();
            // A blank URL, an empty body or any failure, including the eight-second timeout, all
            // give null.
            return bytes.Length == 0 ? null : Convert.ToHexString(SHA256.HashData(bytes));
        }
        catch
        {
            return null;
        }
    }
}
