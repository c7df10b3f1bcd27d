using System;
using System.Windows.Forms;

namespace SOLRAVIK
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            RuntimeState.Initialize();
            RuntimeState.LoadRoleFromPortal();
            // A newer SOLRAVIK.exe on the update server: Update.exe takes over and this copy ends.
            if (AppUpdateBootstrapper.TryStartUpdaterIfNeeded()) return;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
