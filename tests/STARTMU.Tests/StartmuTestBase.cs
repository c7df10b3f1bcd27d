using System;
using System.IO;
using START_MU;

namespace STARTMU.Tests
{
    /// <summary>
    /// Each test starts with no Setting.ini, block files or logs beside the tool, in Vietnamese.
    /// </summary>
    public abstract class StartmuTestBase : IDisposable
    {
        protected static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;
        protected static readonly string SettingIni = Path.Combine(BaseDir, "Setting.ini");

        protected StartmuTestBase()
        {
            // Nothing listens there: a page's portal call that no test set up fails at once.
            Environment.SetEnvironmentVariable("PORTAL_BASE_URL", "http://127.0.0.1:1");
            Clean();
        }

        public void Dispose()
        {
            Clean();
        }

        private static void Clean()
        {
            File.Delete(SettingIni);
            File.Delete(Path.Combine(BaseDir, "connect.dat"));
            foreach (string dir in new[] { "Block", "Log", "vip" })
                if (Directory.Exists(Path.Combine(BaseDir, dir))) Directory.Delete(Path.Combine(BaseDir, dir), true);
            ServerAuthState.Load();
            Lang.SetLanguage("vi");
        }
    }
}
