/*
 * Resolves a path against a base directory and returns an existing file path, or null. When the
 * exact path is missing, a fallback walks from the root one component at a time and matches each
 * missing name case-insensitively against directory entries. Any failed step returns null.
 */
using System;
using System.IO;
using System.Linq;

namespace LauncherSupport;

internal static class FilePaths
{
    public static string ResolveFile(string path, string baseDirectory)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return null;
        }
        // Only relative input is joined to baseDirectory. Rooted input is just trimmed.
        string text = (Path.IsPathRooted(path) ? path.Trim() : Path.Combine(baseDirectory, path.Trim()));
        if (File.Exists(text))
        {
            return text;
        }
        return FilePaths.FindPathIgnoringCase(text);
    }

    public static string MakeAbsolutePath(string path, string baseDirectory)
    {
        if (!Path.IsPathRooted(path))
        {
            return Path.Combine(baseDirectory, path.Trim());
        }
        return path.Trim();
    }

    private static string FindPathIgnoringCase(string path)
    {
        try
        {
            string fullPath = Path.GetFullPath(path);
            string pathRoot = Path.GetPathRoot(fullPath);
            if (string.IsNullOrWhiteSpace(pathRoot) || !Directory.Exists(pathRoot))
            {
                return null;
            }
            string text = pathRoot;
            // Splits the part after the root on both separator kinds and drops empty parts, so
            // "a//b" gives "a" and "b".
            string[] array = fullPath.Substring(pathRoot.Length).Split(new char[2]
            {
                Path.DirectorySeparatorChar,
                Path.AltDirectorySeparatorChar
            }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < array.Length; i++)
            {
                string componentName = array[i];
                string text2 = Path.Combine(text, componentName);
                if (Directory.Exists(text2) || File.Exists(text2))
                {
                    text = text2;
                    continue;
                }
                if (!Directory.Exists(text))
                {
                    return null;
                }
                // Takes the first entry whose name matches ignoring case, so "Data" finds "data".
                // If several entries differ only in case, enumeration order decides which one
                // wins.
                string text3 = Directory.EnumerateFileSystemEntries(text).FirstOrDefault((string entry) => string.Equals(Path.GetFileName(entry), componentName, StringComparison.OrdinalIgnoreCase));
                if (string.IsNullOrWhiteSpace(text3))
                {
                    return null;
                }
                text = text3;
            }
            // The walk can end on a directory, and only a file counts as a result.
            if (!File.Exists(text))
            {
                return null;
            }
            return text;
        }
        catch
        {
            // Any path or I/O error gives null instead of an exception.
            return null;
        }
    }
}
