/*
 * Holds launcher settings as plain property classes and works out which update sources are
 * actually in use. UpdateConfigData can list several UpdateServerConfig entries, and each of those
 * can list several UpdatePackageConfig entries. The GetEffective methods drop null entries and
 * entries with nothing set. When none remain, they build one entry from that level's own
 * Md5FileListUrl and UpdateFilesPath, so a setup with only the top-level URL and path still yields
 * one server with one package. SignatureForList ties the top-level list URL to ManifestSignature,
 * and CanStartMoreGameProcesses counts running processes by name against the configured limit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace LauncherRuntime472
{
    public class UpdateServerConfig
    {
        public string Md5FileListUrl { get; set; }

        public string UpdateFilesPath { get; set; }

        public List<UpdatePackageConfig> UpdatePackages { get; set; }

        public string ServerIp { get; set; }

        public int ServerPort { get; set; }

        /// <summary>
        /// True when any single field is filled; whitespace-only strings count as empty. A server
        /// with only ServerIp or a positive ServerPort counts, even though
        /// GetEffectiveUpdatePackages returns no package for it.
        /// </summary>
        public bool HasAnyValue()
        {
            return !string.IsNullOrWhiteSpace(Md5FileListUrl) ||
                !string.IsNullOrWhiteSpace(UpdateFilesPath) ||
                GetEffectiveUpdatePackages().Any(package =>
                    !string.IsNullOrWhiteSpace(package.Md5FileListUrl) ||
                    !string.IsNullOrWhiteSpace(package.UpdateFilesPath)) ||
                !string.IsNullOrWhiteSpace(ServerIp) ||
                ServerPort > 0;
        }

        public List<UpdatePackageConfig> GetEffectiveUpdatePackages()
        {
            var packages = UpdatePackages == null
                ? new List<UpdatePackageConfig>()
                : UpdatePackages.Where(package => package != null && package.HasAnyValue()).ToList();

            if (packages.Count == 0 &&
                (!string.IsNullOrWhiteSpace(Md5FileListUrl) || !string.IsNullOrWhiteSpace(UpdateFilesPath)))
            {
                packages.Add(new UpdatePackageConfig
                {
                    Md5FileListUrl = Md5FileListUrl,
                    UpdateFilesPath = UpdateFilesPath,
                    Version = "1.0.0.0",
                });
            }

            return packages;
        }
    }

    public class UpdatePackageConfig
    {
        public string Md5FileListUrl { get; set; }

        public string UpdateFilesPath { get; set; }

        public string Version { get; set; }

        public bool HasAnyValue()
        {
            return !string.IsNullOrWhiteSpace(Md5FileListUrl) || !string.IsNullOrWhiteSpace(UpdateFilesPath);
        }
    }

    public class UpdateVersionConfig
    {
        public string Name { get; set; }

        public string CreatedDate { get; set; }

        public string Note { get; set; }
    }

    public class UpdateConfigData
    {
        public string Md5FileListUrl { get; set; }

        public string UpdateFilesPath { get; set; }

        public List<UpdateServerConfig> UpdateServers { get; set; }

        public List<string> UpdateVersions { get; set; }

        public List<UpdateVersionConfig> UpdateVersionInfos { get; set; }

        public bool EnableVersionedUpdate { get; set; }

        public string LauncherExeUploadPath { get; set; }

        public string MuExePath { get; set; }

        public string UpdateManifestEncryptionKey { get; set; }

        public string UpdateManifestEncryptionIv { get; set; }

        public string ManifestSignature { get; set; }

        public bool CreateDesktopShortcut { get; set; }

        public string DesktopShortcutName { get; set; }

        public string DesktopShortcutPromptMessage { get; set; }

        public string DesktopShortcutDontAskAgainText { get; set; }

        public string DesktopShortcutYesButtonText { get; set; }

        public string DesktopShortcutNoButtonText { get; set; }

        public bool StartWithWindows { get; set; }

        public bool RunGameOnlyOnce { get; set; }

        public bool HideToTaskbarWithF12 { get; set; }

        public bool ShowOnlineServers { get; set; }

        public bool AllowRegister { get; set; }

        public bool CloseLauncherAfterStart { get; set; }

        public bool AllowMultipleLaunchers { get; set; }

        public bool LimitMainExeInstances { get; set; }

        public int MaxLauncherInstances { get; set; }

        public string MainExeLimitMessage { get; set; }

        public string UpdateFlowMode { get; set; }

        public bool ShowUpdateButtonWithStartButton { get; set; }

        public string SelectServerRequiredMessage { get; set; }

        public bool IgnoreWindowsDpiConfiguration { get; set; }

        public int BATLOG { get; set; }

        public LauncherUpdaterConfig CauHinhCapNhatLauncher { get; set; }

        /// <summary>
        /// Same fallback one level up: the filtered UpdateServers, or, if none survive, one server
        /// holding only the top-level URL and path (no packages, IP or port).
        /// GetEffectiveUpdatePackages then turns that server into a single package. The result is
        /// empty when nothing is configured.
        /// </summary>
        public List<UpdateServerConfig> GetEffectiveUpdateServers()
        {
            var servers = UpdateServers == null
                ? new List<UpdateServerConfig>()
                : UpdateServers.Where(server => server != null && server.HasAnyValue()).ToList();

            if (servers.Count == 0 &&
                (!string.IsNullOrWhiteSpace(Md5FileListUrl) || !string.IsNullOrWhiteSpace(UpdateFilesPath)))
            {
                servers.Add(new UpdateServerConfig
                {
                    Md5FileListUrl = Md5FileListUrl,
                    UpdateFilesPath = UpdateFilesPath,
                });
            }

            return servers;
        }

        /// <summary>
        /// The editor signs one list, the top-level Md5FileListUrl's (which it makes the first
        /// server's): that list is held to ManifestSignature, an unsigned one too. Another server's
        /// list has no signature made for it (null).
        /// </summary>
        public string SignatureForList(string listUrl)
        {
            return string.Equals((listUrl ?? string.Empty).Trim(), (Md5FileListUrl ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase)
                ? ManifestSignature ?? string.Empty
                : null;
        }

        /// <summary>
        /// With LimitMainExeInstances on, at most MaxLauncherInstances copies (1 when unset) of the
        /// program the Start button starts (its link; main.exe when empty) may run at once.
        /// </summary>
        public bool CanStartMoreGameProcesses(string target)
        {
            if (!LimitMainExeInstances) return true;
            // Zero or negative means 1: with one copy already running, 1 < 1 is false and no
            // further start is allowed.
            int limit = MaxLauncherInstances <= 0 ? 1 : MaxLauncherInstances;
            // GetProcessesByName takes a bare process name, so "C:\Game\main.exe" becomes "main";
            // the folder is dropped, so copies started from other folders are counted too.
            Process[] running = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(string.IsNullOrWhiteSpace(target) ? "main.exe" : target.Trim()));
            try
            {
                return running.Length < limit;
            }
            finally
            {
                // Each returned Process holds a handle; the finally disposes them all once the
                // count has been read.
                foreach (Process p in running) p.Dispose();
            }
        }
    }

    public class UpdateEntry
    {
        public string RelativePath { get; set; }

        public string Md5 { get; set; }

        public long Size { get; set; }
    }

    public class LauncherUpdaterConfig
    {
        public string TenFileXuat { get; set; }
    }
}
