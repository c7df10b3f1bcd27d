using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace SOLRAVIK
{
    /// <summary>
    /// Plain text logs under Logs\ beside the exe: solravik.log for the tools, update.log for the
    /// self-update check. A failed write is ignored.
    /// </summary>
    internal static class SolravikLog
    {
        private static readonly object Sync = new object();

        public static void Write(string category, string message)
        {
            Append(Application.StartupPath, "solravik.log", "[" + category + "] " + message);
        }

        public static void WriteUpdate(string appDir, string message)
        {
            Append(appDir, "update.log", message);
        }

        internal static void Append(string appDir, string fileName, string message)
        {
            try
            {
                string folder = Path.Combine(appDir, "Logs");
                Directory.CreateDirectory(folder);
                lock (Sync)
                    File.AppendAllText(Path.Combine(folder, fileName), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine, Encoding.UTF8);
            }
            catch
            {
            }
        }
    }
}
