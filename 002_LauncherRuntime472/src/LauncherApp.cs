/*
 * Entry point of the runtime. It configures the process, then picks the project source in this
 * order: the payload appended to the exe, Launcher\launcher.pkg, a --launcher-project= argument,
 * and finally launcher.solravik beside the exe. It then takes a per-exe-path named mutex so that
 * only one runtime window opens. Finally it shows LauncherWindow inside a WPF Application loop.
 * The mutex lives in a static field until the finally block in Main releases it.
 */
using System;
using LauncherEditor;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;

namespace LauncherRuntime472
{
    public static class LauncherApp
    {
        /// <summary>
        /// Kept in a static field so the named mutex stays open for the whole run; it is released
        /// in Main's finally block.
        /// </summary>
        private static Mutex _runtimeSingleInstanceMutex;

        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                // Runs before any window exists, so the registry value is in place when a
                // WebBrowser control is created.
                BrowserEmulation.EnsureIe11ForCurrentProcess();
                // Forces software rendering for every WPF window in this process.
                RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
                LauncherLogService.Info("Khoi dong launcher net472.");
                LauncherLogService.Info("Thong tin tien trinh launcher: ProcessPath='" + (Process.GetCurrentProcess().MainModule != null ? Process.GetCurrentProcess().MainModule.FileName : string.Empty) + "', BaseDirectory='" + AppContext.BaseDirectory + "', CommandLine='" + Environment.CommandLine + "'.");
                LauncherLogService.Info("Quyen tien trinh launcher: IsAdministrator=" + IsRunningAsAdministrator() + ".");

                // Enables TLS 1.0 to 1.2 for .NET web requests. A failure in this block is only
                // logged and startup continues.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls
                    | SecurityProtocolType.Tls11
                    | SecurityProtocolType.Tls12;
                LauncherLogService.Info("Da cau hinh TLS.");
            }
            catch (Exception ex)
            {
                LauncherLogService.Error("Khong cau hinh duoc TLS: " + ex);
            }

            try
            {
                LauncherLogService.Info("Bat dau resolve du lieu launcher.");
                ProjectFile embeddedProject = EmbeddedPayload.TryLoadFromCurrentExecutable();
                LauncherLogService.Info("Ket qua payload nhung: " + (embeddedProject != null ? "Co payload" : "Khong co payload") + ".");

                // The package is tried only when no embedded payload was found.
                string projectPath = embeddedProject == null
                    ? EmbeddedPayload.TryPrepareEncryptedPackage()
                    : null;

                if (string.IsNullOrWhiteSpace(projectPath))
                {
                    // Reached when the package is missing or failed. The fallback always yields a
                    // non-empty path.
                    projectPath = ResolveRuntimeProject(args);
                }
                // Logging is decided only now, because the BATLOG flag is read from the project
                // that was just resolved.
                LauncherLogService.SetEnabled(IsBatLogEnabled(embeddedProject, projectPath));
                LauncherLogService.Initialize();
                LauncherLogService.Info("Khoi dong launcher net472.");
                LauncherLogService.Info("BATLOG=" + (LauncherLogService.IsEnabled ? "1" : "0") + ".");
                LauncherLogService.Info("Thong tin tien trinh launcher: ProcessPath='" + (Process.GetCurrentProcess().MainModule != null ? Process.GetCurrentProcess().MainModule.FileName : string.Empty) + "', BaseDirectory='" + AppContext.BaseDirectory + "', CommandLine='" + Environment.CommandLine + "'.");
                LauncherLogService.Info("Quyen tien trinh launcher: IsAdministrator=" + IsRunningAsAdministrator() + ".");
                LauncherLogService.Info("Ket qua file project runtime: '" + projectPath + "'.");

                // Because the fallback path is never empty, File.Exists is what actually detects
                // that no project data exists.
                if (embeddedProject == null && (string.IsNullOrWhiteSpace(projectPath) || !File.Exists(projectPath)))
                {
                    MessageBox.Show("Launcher data was not found in launcher.exe, Launcher\\launcher.pkg, or launcher.solravik.", "Launcher", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // A second instance exits without showing a window. The finally block still runs.
                if (!TryAcquireRuntimeSingleInstance())
                {
                    LauncherLogService.Info("Da co launcher runtime dang chay. Khong mo them cua so launcher thu hai.");
                    return;
                }

                Application app = new Application();
                LauncherLogService.Info("Bat dau tao LauncherWindow.");
                LauncherWindow window = embeddedProject != null
                    ? new LauncherWindow(embeddedProject)
                    : new LauncherWindow(projectPath);
                app.MainWindow = window;
                // Closing the launcher window ends app.Run and so ends Main.
                app.ShutdownMode = ShutdownMode.OnMainWindowClose;
                LauncherLogService.Info("Bat dau Show LauncherWindow.");
                window.Show();
                LauncherLogService.Info("Da goi Show LauncherWindow thanh cong.");
                app.Run();
            }
            catch (Exception ex)
            {
                LauncherLogService.Error("Loi khoi dong launcher cap cao: " + ex);
                // Shows the full exception text, and adds the log file path only when logging is
                // enabled.
                MessageBox.Show(
                    ex + (LauncherLogService.IsEnabled ? Environment.NewLine + Environment.NewLine + "Log: " + LauncherLogService.LogFilePath : string.Empty),
                    "Launcher Startup Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
            finally
            {
                ReleaseRuntimeSingleInstance();
            }
        }

        /// <summary>
        /// Only BATLOG == 1 enables logging. A path-based project is parsed with
        /// DataContractJsonSerializer, and any read or parse error gives false.
        /// </summary>
        private static bool IsBatLogEnabled(ProjectFile embeddedProject, string projectPath)
        {
            try
            {
                if (embeddedProject != null)
                {
                    return embeddedProject.UpdateConfig != null && embeddedProject.UpdateConfig.BATLOG == 1;
                }

                if (string.IsNullOrWhiteSpace(projectPath) || !File.Exists(projectPath))
                {
                    return false;
                }

                using (FileStream fs = File.OpenRead(projectPath))
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ProjectFile));
                    ProjectFile project = serializer.ReadObject(fs) as ProjectFile;
                    return project != null && project.UpdateConfig != null && project.UpdateConfig.BATLOG == 1;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The mutex name holds the SHA-256 of the lower-cased exe path as 64 hex characters.
        /// Copies in different folders can therefore run side by side, while the same path shares
        /// one mutex. The Global\ prefix makes the name shared across sessions.
        /// </summary>
        private static bool TryAcquireRuntimeSingleInstance()
        {
            string exePath = Process.GetCurrentProcess().MainModule != null
                ? Process.GetCurrentProcess().MainModule.FileName
                : AppContext.BaseDirectory;
            if (string.IsNullOrWhiteSpace(exePath)) exePath = AppContext.BaseDirectory;
            string key = System.BitConverter.ToString(
                System.Security.Cryptography.SHA256.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(exePath.ToLowerInvariant()))
            ).Replace("-", string.Empty);
            bool createdNew;
            // Requests initial ownership. createdNew is true only when no other process already
            // holds this name.
            _runtimeSingleInstanceMutex = new Mutex(true, "Global\\TSWMU_LAUNCHER_RUNTIME_" + key, out createdNew);
            return createdNew;
        }

        /// <summary>
        /// Releases and disposes the mutex once, then clears the field. Any exception is ignored so
        /// that shutdown proceeds.
        /// </summary>
        private static void ReleaseRuntimeSingleInstance()
        {
            try
            {
                if (_runtimeSingleInstanceMutex != null)
                {
                    _runtimeSingleInstanceMutex.ReleaseMutex();
                    _runtimeSingleInstanceMutex.Dispose();
                    _runtimeSingleInstanceMutex = null;
                }
            }
            catch { }
        }

        /// <summary>
        /// Used only for logging. Any failure reports false.
        /// </summary>
        private static bool IsRunningAsAdministrator()
        {
            try
            {
                using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
                {
                    WindowsPrincipal principal = new WindowsPrincipal(identity);
                    return principal.IsInRole(WindowsBuiltInRole.Administrator);
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The first --launcher-project= argument whose file exists wins. Otherwise the default
        /// path is returned even when that file does not exist.
        /// </summary>
        private static string ResolveRuntimeProject(string[] args)
        {
            if (args != null)
            {
                foreach (string arg in args)
                {
                    if (!arg.StartsWith("--launcher-project=", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // Splitting at the first '=' keeps later '=' signs, so
                    // "--launcher-project=C:\a=b\p.json" gives "C:\a=b\p.json".
                    string[] parts = arg.Split(new[] { '=' }, 2);
                    if (parts.Length == 2 && File.Exists(parts[1]))
                    {
                        return parts[1];
                    }
                }
            }

            string basePath = Path.Combine(AppContext.BaseDirectory, "launcher.solravik");
            return basePath;
        }
    }
}
