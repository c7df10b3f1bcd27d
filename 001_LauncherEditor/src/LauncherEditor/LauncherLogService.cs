/*
 * Provides an opt-in, append-only text log whose state is all read and changed under one lock,
 * apart from LogFilePath. Nothing is written until SetEnabled(true). Initialize then picks the log
 * path and writes a session header once per process. Write adds a timestamp and level to each
 * line; if the append fails, it re-resolves the path under the app base directory and retries
 * once. All exceptions are swallowed, so logging never throws to its callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LauncherEditor;

internal static class LauncherLogService
{
    private static readonly object SyncRoot = new();
    /// <summary>
    /// Defaults to log.txt beside the application until Initialize or a failed write resolves
    /// another path.
    /// </summary>
    private static string _logFilePath = Path.Combine(AppContext.BaseDirectory, "log.txt");
    /// <summary>
    /// Keeps the session header to a single write even if Initialize runs again, though a later
    /// call can still move the path.
    /// </summary>
    private static bool _sessionStarted;
    private static bool _enabled;

    /// <summary>
    /// Read without taking the lock.
    /// </summary>
    public static string LogFilePath => _logFilePath;

    public static bool IsEnabled
    {
        get
        {
            lock (SyncRoot)
                return _enabled;
        }
    }

    public static void SetEnabled(bool enabled)
    {
        lock (SyncRoot)
            _enabled = enabled;
    }

    /// <summary>
    /// Does nothing while logging is disabled, so it must follow SetEnabled(true) for the header to
    /// appear. A blank baseDirectory falls back to the app base directory.
    /// </summary>
    public static void Initialize(string? baseDirectory = null)
    {
        try
        {
            lock (SyncRoot)
            {
                if (!_enabled)
                    return;

                var preferredDirectory = string.IsNullOrWhiteSpace(baseDirectory)
                    ? AppContext.BaseDirectory
                    : baseDirectory;
                _logFilePath = ResolveWritableLogPath(preferredDirectory);

                if (!_sessionStarted)
                {
                    TryAppendLine(_logFilePath,
                        $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] [INFO] ===== Launcher Session Started =====");
                    TryAppendLine(_logFilePath,
                        $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] [INFO] ActiveLogPath='{_logFilePath}'");
                    _sessionStarted = true;
                }
            }
        }
        catch
        {
        }
    }

    public static void Info(string message)
        => Write("INFO", message);

    public static void Error(string message)
        => Write("ERROR", message);

    public static void Error(string message, Exception ex)
        => Write("ERROR", $"{message} | {ex}");

    private static void Write(string level, string message)
    {
        try
        {
            lock (SyncRoot)
            {
                if (!_enabled)
                    return;

                // When the append fails, the path is switched, the switch is logged, and the
                // message is retried once; the retry's outcome is ignored.
                if (!TryAppendLine(_logFilePath,
                        $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] [{level}] {message}"))
                {
                    _logFilePath = ResolveWritableLogPath(AppContext.BaseDirectory);
                    TryAppendLine(_logFilePath,
                        $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] [INFO] SwitchedLogPath='{_logFilePath}'");

                    TryAppendLine(_logFilePath,
                        $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] [{level}] {message}");
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Returns the first candidate that CanWriteTo accepts.
    /// </summary>
    private static string ResolveWritableLogPath(string preferredDirectory)
    {
        foreach (var candidatePath in CandidateLogPaths(preferredDirectory))
        {
            if (CanWriteTo(candidatePath))
                return candidatePath;
        }

        // Không ghi được ở bất kỳ vị trí nào → trả về đường dẫn mặc định
        // TryAppendLine sẽ silent fail, không crash UI
        return Path.Combine(AppContext.BaseDirectory, "log.txt");
    }

    /// <summary>
    /// Yields only one candidate; any further yields would be tried in order by
    /// ResolveWritableLogPath.
    /// </summary>
    private static IEnumerable<string> CandidateLogPaths(string preferredDirectory)
    {
        yield return Path.Combine(preferredDirectory, "log.txt");
    }

    /// <summary>
    /// Probes by creating the directory and opening the file for append with ReadWrite sharing,
    /// which creates an empty file if none exists. Any exception, or a path with no directory part,
    /// gives false.
    /// </summary>
    private static bool CanWriteTo(string path)
    {
        try
        {
            var directory = Path.GetDirectoryName(path);
            if (string.IsNullOrWhiteSpace(directory))
                return false;

            Directory.CreateDirectory(directory);
            using var stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Appends a UTF-8 line ending in Environment.NewLine, creating the directory first. It returns
    /// false instead of throwing, which is what lets Write detect a failure and switch paths.
    /// </summary>
    private static bool TryAppendLine(string path, string line)
    {
        try
        {
            var directory = Path.GetDirectoryName(path);
            if (string.IsNullOrWhiteSpace(directory))
                return false;

            Directory.CreateDirectory(directory);
            File.AppendAllText(path, line + Environment.NewLine, Encoding.UTF8);
            return true;
        }
        catch
        {
            return false;
        }
    }
}
