/*
 * Holds an update manifest: a base URL plus a list of files, each with its path, URL, size and
 * SHA-256 hash.
 */
using System.Collections.Generic;

namespace SOLRAVIK
{
    internal sealed class AppUpdateManifest
    {
        public string baseUrl { get; set; }
        public List<AppUpdateManifestFile> files { get; set; }
    }

    internal sealed class AppUpdateManifestFile
    {
        public string path { get; set; }
        public string url { get; set; }
        public long size { get; set; }
        public string sha256 { get; set; }
    }
}
