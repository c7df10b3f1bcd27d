/*
 * Builds an absolute path from a target and a base directory. When the exact file is missing, it
 * retries by walking the path one segment at a time from its root and matching each segment
 * against the real directory entries, ignoring case. ResolveExistingFile returns the found path or
 * null. ResolveTargetPath builds the same candidate without checking the disk.
 */
using System;
using System.IO;
using System.Linq;

namespace LauncherEditor
{
    internal static class LocalPathResolver
    {
        public static string? ResolveExistingFile(string target, string baseDirectory)
        {
            // A blank or whitespace target gives null before any Path call.
            if (string.IsNullOrWhiteSpace(target))
            {
                return null;
            }

            var candidate = Path.IsPathRooted(target)
                ? target.Trim()
                : Path.Combine(baseDirectory, target.Trim());

            if (File.Exists(candidate))
            {
                return candidate;
            }

            // Reached when the exact spelling is absent, e.g. a target main.exe on a
            // case-sensitive file system that holds Main.EXE.
            return ResolveExistingFileIgnoreCase(candidate);
        }

        public static string ResolveTargetPath(string target, string baseDirectory)
        {
            return Path.IsPathRooted(target)
                ? target.Trim()
                : Path.Combine(baseDirectory, target.Trim());
        }

        private static string? ResolveExistingFileIgnoreCase(string candidate)
        {
            try
            {
                // GetFullPath collapses relative segments such as "..", so the walk can start from
                // a real root.
                var fullCandidate = Path.GetFullPath(candidate);
                var root = Path.GetPathRoot(fullCandidate);
                if (string.IsNullOrWhiteSpace(root) || !Directory.Exists(root))
                {
                    return null;
                }

                var currentPath = root;
                // For C:\Games\Main.exe the root is C:\ and the walk covers Games, then Main.exe.
                var relativePath = fullCandidate[root.Length..];
                var parts = relativePath.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var part in parts)
                {
                    var exactPath = Path.Combine(currentPath, part);
                    // An exact hit skips enumerating the folder.
                    if (Directory.Exists(exactPath) || File.Exists(exactPath))
                    {
                        currentPath = exactPath;
                        continue;
                    }

                    // currentPath can be a file matched by an earlier step, and nothing can be
                    // listed under a file.
                    if (!Directory.Exists(currentPath))
                    {
                        return null;
                    }

                    // If several entries differ only in case, the first one enumerated wins.
                    var matchedEntry = Directory.EnumerateFileSystemEntries(currentPath)
                        .FirstOrDefault(entry => string.Equals(Path.GetFileName(entry), part, StringComparison.OrdinalIgnoreCase));

                    if (string.IsNullOrWhiteSpace(matchedEntry))
                    {
                        return null;
                    }

                    currentPath = matchedEntry;
                }

                // The final match may be a directory, which counts as not found.
                return File.Exists(currentPath) ? currentPath : null;
            }
            catch
            {
                // Any exception, such as invalid characters or denied access, yields null instead
                // of propagating.
                return null;
            }
        }
    }
}
