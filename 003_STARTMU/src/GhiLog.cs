using System;
using System.IO;
using System.Text;

namespace START_MU
{
    /// <summary>
    /// Appends "time [category] message" lines to Log\yyyy-MM-dd.txt beside the executable.
    /// </summary>
    internal static class GhiLog
    {
        private static readonly object Sync = new object();

        public static void Write(string category, string message)
        {
            try
            {
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                Directory.CreateDirectory(folder);
                string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + category + "] " + ServerApiSecurity.SanitizeForDisplay(message, 1000) + Environment.NewLine;
                lock (Sync)
                    File.AppendAllText(Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + ".txt"), line, Encoding.UTF8);
            }
            catch
            {
            }
        }
    }
}
