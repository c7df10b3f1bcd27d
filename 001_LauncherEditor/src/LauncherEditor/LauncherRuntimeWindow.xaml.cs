/*
 * Runs a published launcher project from the runtime window, but only in preview mode with ready
 * export settings; otherwise it logs both flags and returns. It finds the first in-use element's
 * executable path, awaits EditLauncher.caf on a worker thread with a single-server config, then
 * closes on success or warns with that path.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using LauncherSupport;

namespace LauncherEditor;

public partial class LauncherRuntimeWindow : Window
{
    private static class LogHolder
    {
        public static Action<string> OnLog;
    }

    private async Task RunPublishedProjectAsync(LauncherProjectFile projectFile)
    {
        if (!isPreviewMode || !exportSettings.Ready)
        {
            FileLogger.LogInfo(Localization.StringTable.GetString4045() + isPreviewMode + Localization.StringTable.ahD() + exportSettings.Ready + Localization.StringTable.aA());
            return;
        }
        // Blank or whitespace paths are skipped; if none remain, targetPath stays null and the
        // warning shows an empty string.
        var targetPath = projectFile.Elements.Where((LauncherElementData element) => element.InUse && !string.IsNullOrWhiteSpace(element.ExecutableFile)).Select((LauncherElementData element) => element.ExecutableFile).FirstOrDefault((string? path) => path != null);
        FileLogger.LogInfo(Localization.StringTable.GetString4046() + targetPath + Localization.StringTable.ac());
        var cfg = BuildSingleServerConfig();
        // Task.Run keeps the call off the UI thread, and the await resumes there for Close and
        // MessageBox.
        var runResult = await Task.Run(() => EditLauncher.caf(cfg));
        if (runResult)
        {
            FileLogger.LogInfo(Localization.StringTable.GetString4047());
            Close();
        }
        else
        {
            FileLogger.LogMessage(Localization.StringTable.GetString4048() + targetPath + Localization.StringTable.ac());
            MessageBox.Show(FormatLocalized(Localization.StringTable.aAr(), targetPath ?? string.Empty), Localize(Localization.StringTable.aAp(), Localization.StringTable.aAQ()), MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }
    }
}
