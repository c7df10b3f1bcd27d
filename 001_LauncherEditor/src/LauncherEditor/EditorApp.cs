using System.Windows;
using LauncherSupport;

namespace LauncherEditor;

/// <summary>
/// The editor's start. SOLRAVIK.exe opens it with its tool key as the first command-line
/// argument; a missing or wrong key ends the start. Then the server and language are chosen and
/// the main window opens with that profile.
/// </summary>
public static class EditorApp
{
    [STAThread]
    public static void Main(string[] args)
    {
        FileLogger.Initialize(AppContext.BaseDirectory);
        var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };

        string key = args.Length > 0 ? args[0] : string.Empty;
        if (!LauncherSecurity.IsValidKey(key))
        {
            MessageBox.Show(Lang.Instance.T("InvalidKey", EditorLanguage.Vietnamese), Lang.Instance.T("StartupTitle", EditorLanguage.Vietnamese), MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        var startup = new StartupDialog(EditorServer.Vietnam, EditorLanguage.Vietnamese);
        if (startup.ShowDialog() != true)
            return;

        LaunchProfile defaults = LaunchProfile.Default();
        var profile = new LaunchProfile(startup.GetSelectedServer(), startup.GetSelectedLanguage(), defaults.ProductCode(), defaults.ChannelName(), defaults.DirectoryName());
        var window = new MainWindow(profile);
        app.MainWindow = window;
        app.ShutdownMode = ShutdownMode.OnMainWindowClose;
        app.Run(window);
    }
}
