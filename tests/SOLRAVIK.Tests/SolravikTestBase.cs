using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

// The tools keep their state in statics and in Config.ini beside the exe: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOLRAVIK.Tests
{
    /// <summary>
    /// Each test starts with no Config.ini beside the tool, in Vietnamese, and gets a scratch
    /// folder. Under the test host, Application.StartupPath (where the tools keep Config.ini and
    /// Logs) is the test host's folder.
    /// </summary>
    public abstract class SolravikTestBase : IDisposable
    {
        protected static readonly string ConfigIni = Path.Combine(Application.StartupPath, "Config.ini");
        protected readonly string Scratch = Path.Combine(Path.GetTempPath(), "solravik-" + Guid.NewGuid().ToString("N"));

        protected SolravikTestBase()
        {
            // Nothing listens there: a page's portal call that no test set up fails at once.
            Environment.SetEnvironmentVariable("PORTAL_BASE_URL", "http://127.0.0.1:1");
            File.Delete(ConfigIni);
            Directory.CreateDirectory(Scratch);
            RuntimeState.Initialize();
            RuntimeState.CurrentLanguage = "vi";
            RuntimeState.PhanQuyen = 0;
        }

        public void Dispose()
        {
            File.Delete(ConfigIni);
            File.Delete(Path.Combine(Application.StartupPath, "solravik_payment_log.txt"));
            string logs = Path.Combine(Application.StartupPath, "Logs");
            if (Directory.Exists(logs)) Directory.Delete(logs, true);
            Directory.Delete(Scratch, true);
        }

        protected static void WriteConfig(string text)
        {
            File.WriteAllText(ConfigIni, text);
        }
    }
}
