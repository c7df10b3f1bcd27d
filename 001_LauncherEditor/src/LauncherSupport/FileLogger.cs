/*
 * Appends timestamped lines to a UTF-8 log file and swallows every exception, so logging never
 * throws to callers. Nothing is written until SetEnabled(true) is called, and Initialize also does
 * nothing while logging is disabled. All shared state is read and changed under one lock. If a
 * write fails, the path is moved back under the application base directory, a notice naming the
 * new path is written, and the entry is retried once.
 */
using LauncherEditor;

namespace LauncherSupport
{
    internal static class FileLogger
    {
        /// <summary>
        /// Guards enabled, headerWritten and logPath, so a path change and a write never overlap.
        /// </summary>
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// Set after the first enabled Initialize; later calls may still move the path but add no
        /// header.
        /// </summary>
        private static bool headerWritten;
        private static bool enabled;
        /// <summary>
        /// Used until Initialize or a failed write replaces it.
        /// </summary>
        private static string logPath = System.IO.Path.Combine(
            System.AppContext.BaseDirectory,
            Localization.StringTable.aGn());
        public static string GetLogPath() => logPath;
        public static void SetEnabled(bool value)
        {
            lock (SyncRoot) enabled = value;
        }
        /// <summary>
        /// A null or whitespace directory means the base directory. Call SetEnabled(true) first, or
        /// the path is never resolved and no header is written.
        /// </summary>
        public static void Initialize(
            string directory = null)
        {
            try
            {
                lock (SyncRoot)
                {
                    if (!enabled) return;
                    logPath = ResolveLogPath(
                        string.IsNullOrWhiteSpace(directory)
                            ? System.AppContext.BaseDirectory
                            : directory);
                    if (headerWritten) return;
                    TryAppendLine(
                        logPath,
                        $"{Localization.StringTable.aGI()}{System.DateTime.Now.ToString(Localization.StringTable.aGi())}{Localization.StringTable.aGJ()}");
                    TryAppendLine(
                        logPath,
                        $"{Localization.StringTable.aGI()}{System.DateTime.Now.ToString(Localization.StringTable.aGi())}{Localization.StringTable.aGj()}{logPath}{Localization.StringTable.aGK()}");
                    // Set even if both header appends failed, because their results are ignored.
                    headerWritten = true;
                }
            }
            catch
            {
            }
        }
        public static void LogInfo(
            string message) => WriteEntry(
            Localization.StringTable.aGk(),
            message);
        public static void LogMessage(
            string message) => WriteEntry(
            Localization.StringTable.aGL(),
            message);
        /// <summary>
        /// The exception is formatted with its ToString output and uses the same level string as
        /// LogMessage.
        /// </summary>
        public static void LogException(
            string message,
            System.Exception exception) => WriteEntry(
            Localization.StringTable.aGL(),
            $"{message}{Localization.StringTable.aGl()}{exception}");
        /// <summary>
        /// Each line is timestamp, level and message. If the retry under the base directory also
        /// fails, the entry is dropped silently.
        /// </summary>
        private static void WriteEntry(
            string level,
            string message)
        {
            try
            {
                lock (SyncRoot)
                {
                    if (!enabled) return;
                    if (!TryAppendLine(
                        logPath,
                        $"{Localization.StringTable.aGI()}{System.DateTime.Now.ToString(Localization.StringTable.aGi())}{Localization.StringTable.aGM()}{level}{Localization.StringTable.aGm()}{message}"))
                    {
                        logPath = ResolveLogPath(
                            System.AppContext.BaseDirectory);
                        TryAppendLine(
                            logPath,
                            $"{Localization.StringTable.aGI()}{System.DateTime.Now.ToString(Localization.StringTable.aGi())}{Localization.StringTable.aGN()}{logPath}{Localization.StringTable.aGK()}");
                        TryAppendLine(
                            logPath,
                            $"{Localization.StringTable.aGI()}{System.DateTime.Now.ToString(Localization.StringTable.aGi())}{Localization.StringTable.aGM()}{level}{Localization.StringTable.aGm()}{message}");
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// The only candidate is the given directory joined with the log file name. If it can't be
        /// opened, the base-directory path is returned without being probed.
        /// </summary>
        private static string ResolveLogPath(
            string directory)
        {
            foreach (string candidate in GetCandidatePaths(directory))
                if (CanOpenForAppend(candidate)) return candidate;
            return System.IO.Path.Combine(
                System.AppContext.BaseDirectory,
                Localization.StringTable.aGn());
            static System.Collections.Generic.IEnumerable<string> GetCandidatePaths(
                string basePath)
            {
                yield return System.IO.Path.Combine(
                    basePath,
                    Localization.StringTable.aGn());
            }
        }
        /// <summary>
        /// Opens and disposes an append stream as a probe, which creates the directory and the file
        /// if they are missing. ReadWrite sharing keeps a file that is already open elsewhere from
        /// failing the check.
        /// </summary>
        private static bool CanOpenForAppend(
            string path)
        {
            try
            {
                string directory = System.IO.Path.GetDirectoryName(
                    path);
                // A bare file name has no directory part and is rejected here.
                if (string.IsNullOrWhiteSpace(directory))
                    return false;
                System.IO.Directory.CreateDirectory(directory);
                using System.IO.FileStream stream = new System.IO.FileStream(
                    path,
                    System.IO.FileMode.Append,
                    System.IO.FileAccess.Write,
                    System.IO.FileShare.ReadWrite);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Opens and closes the file on every call. It returns false instead of throwing, and that
        /// result drives WriteEntry's fallback.
        /// </summary>
        private static bool TryAppendLine(
            string path,
            string line)
        {
            try
            {
                string directory = System.IO.Path.GetDirectoryName(
                    path);
                if (string.IsNullOrWhiteSpace(directory))
                    return false;
                System.IO.Directory.CreateDirectory(directory);
                System.IO.File.AppendAllText(
                    path,
                    line + System.Environment.NewLine,
                    System.Text.Encoding.UTF8);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
