using System.IO;

namespace LauncherEditor;

/// <summary>
/// Writes the launcher updater (the exe at UpdateConfigData.MuExePath's public URL) beside the
/// exported launcher, named by the updater window's TenFileXuat or the URL's file name, with the
/// updater's exe icon. The updater program itself is not part of this source: its stand-in,
/// stubs/Update's Update.exe (built beside the editor), is written in its place.
/// </summary>
public sealed class LauncherUpdaterExporter
{
    public UpdaterExportResult Export(string outputDirectory, UpdateConfigData config, EditorLanguage language)
    {
        Directory.CreateDirectory(outputDirectory);
        string name = config.CauHinhCapNhatLauncher?.TenFileXuat;
        if (string.IsNullOrWhiteSpace(name))
        {
            name = Path.GetFileName(config.MuExePath ?? string.Empty);
        }
        if (string.IsNullOrWhiteSpace(name))
        {
            name = "updater.exe";
        }
        if (!name.EndsWith(".exe", System.StringComparison.OrdinalIgnoreCase))
        {
            name += ".exe";
        }

        string outputExe = Path.Combine(outputDirectory, name);
        LauncherLogService.Info($"Xuat updater. Output='{outputExe}', Language={language}.");
        LauncherExportService.CopyRuntimeHost(outputDirectory, outputExe, "Update.exe");
        string icon = config.CauHinhCapNhatLauncher?.ExeIconPath;
        if (!string.IsNullOrWhiteSpace(icon) && File.Exists(icon))
        {
            LauncherExportService.ApplyLauncherIcon(outputExe, icon);
        }
        return new UpdaterExportResult(outputExe);
    }

    public sealed record UpdaterExportResult(string OutputPath)
    {
        public string GetOutputPath() => OutputPath;

        public bool IsVerified() => File.Exists(OutputPath);

        public string LogFilePath => LauncherLogService.LogFilePath;
    }
}
