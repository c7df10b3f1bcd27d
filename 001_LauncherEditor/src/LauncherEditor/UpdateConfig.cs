/*
 * Holds the editor's update and launcher settings and repairs them into a consistent shape
 * whenever they are copied. UpdateConfigData.Clone carries over every property, fills defaults for
 * blank or out-of-range values, then runs NormalizeUpdateServers on the copy. That step drops
 * blank servers, rebuilds FTP profiles from the servers' connection details, and rebuilds the
 * version lists. Server and package lists are reduced the same way: blank entries are dropped,
 * survivors are cloned, older single-field values become the only entry when nothing else is left,
 * and an empty placeholder is added last so index 0 always exists.
 */
using Localization;
using System;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using Microsoft.Win32;
using SkiaSharp;

namespace LauncherEditor
{
    public sealed class UpdateServerConfig
    {
        public string DisplayName { get; set; } = string.Empty;

        /// <summary>
        /// Older single-location field. GetEffectiveUpdatePackages turns it into a fallback package
        /// when the list has nothing usable, and NormalizeUpdatePackages overwrites it with the
        /// first package's value.
        /// </summary>
        public string Md5FileListUrl { get; set; } = string.Empty;

        public string UpdateFilesPath { get; set; } = string.Empty;

        /// <summary>
        /// May hold null or blank entries as loaded; code that needs a usable list goes through
        /// GetEffectiveUpdatePackages.
        /// </summary>
        public List<UpdatePackageConfig> UpdatePackages { get; set; } = new();

        public string ServerIp { get; set; } = string.Empty;

        public int ServerPort { get; set; }

        public HostingFtpConfig HostingFtp { get; set; } = new();

        public bool UseHostingFtp { get; set; }

        public string HostingFtpName { get; set; } = string.Empty;

        /// <summary>
        /// GetEffectiveUpdateServers uses this to drop blank servers. A ServerPort of zero or below
        /// counts as unset. The older fields are checked both directly and through the effective
        /// packages, because those packages fall back to them.
        /// </summary>
        public bool HasAnyValue() =>
            !string.IsNullOrWhiteSpace(Md5FileListUrl) ||
            !string.IsNullOrWhiteSpace(DisplayName) ||
            !string.IsNullOrWhiteSpace(UpdateFilesPath) ||
            GetEffectiveUpdatePackages().Any(package =>
                !string.IsNullOrWhiteSpace(package.Md5FileListUrl) ||
                !string.IsNullOrWhiteSpace(package.UpdateFilesPath)) ||
            HostingFtp.HasConnectionInfo() ||
            UseHostingFtp ||
            !string.IsNullOrWhiteSpace(HostingFtpName) ||
            !string.IsNullOrWhiteSpace(ServerIp) ||
            ServerPort > 0;

        /// <summary>
        /// Returns cloned copies, so changes to the result do not touch UpdatePackages. The result
        /// is never empty: real packages first, else one built from the older fields, else one
        /// blank package.
        /// </summary>
        public List<UpdatePackageConfig> GetEffectiveUpdatePackages()
        {
            List<UpdatePackageConfig> result = (UpdatePackages ?? new List<UpdatePackageConfig>())
                .Where(package => package != null && package.HasAnyValue())
                .Select(package => package.Clone())
                .ToList();

            if (result.Count == 0)
            {
                if (!string.IsNullOrWhiteSpace(Md5FileListUrl) ||
                    !string.IsNullOrWhiteSpace(UpdateFilesPath))
                {
                    // Only reached when no listed package has a value, so older configs keep
                    // working as a single package tagged with the first version name.
                    result.Add(new UpdatePackageConfig
                    {
                        Md5FileListUrl = Md5FileListUrl,
                        UpdateFilesPath = UpdateFilesPath,
                        Version = StringTable.FirstVersion()
                    });
                }
            }

            if (result.Count == 0)
            {
                // This placeholder lets callers index [0] without a count check.
                result.Add(new UpdatePackageConfig());
            }

            return result;
        }

        public void NormalizeUpdatePackages()
        {
            // Replaces the stored list with its cleaned form and copies the first package back
            // into the older fields. For example, a package list with one filled package
            // overwrites whatever Md5FileListUrl held before.
            UpdatePackages = GetEffectiveUpdatePackages();
            UpdatePackageConfig first = UpdatePackages[0];
            Md5FileListUrl = first.Md5FileListUrl;
            UpdateFilesPath = first.UpdateFilesPath;
        }

        /// <summary>
        /// Trims DisplayName and HostingFtpName, and replaces a null HostingFtp with an empty one.
        /// The packages are then normalized on the copy, so its older fields match its first
        /// package.
        /// </summary>
        public UpdateServerConfig Clone()
        {
            var clone = new UpdateServerConfig
            {
                DisplayName = DisplayName?.Trim() ?? string.Empty,
                Md5FileListUrl = Md5FileListUrl,
                UpdateFilesPath = UpdateFilesPath,
                UpdatePackages = GetEffectiveUpdatePackages(),
                ServerIp = ServerIp,
                ServerPort = ServerPort,
                HostingFtp = HostingFtp?.Clone() ?? new HostingFtpConfig(),
                UseHostingFtp = UseHostingFtp,
                HostingFtpName = HostingFtpName?.Trim() ?? string.Empty
            };
            clone.NormalizeUpdatePackages();
            return clone;
        }
    }

    public sealed class HostingFtpProfileConfig
    {
        public string Name { get; set; } = string.Empty;

        public HostingFtpConfig Ftp { get; set; } = new();

        public bool HasAnyValue() => !string.IsNullOrWhiteSpace(Name) || Ftp.HasConnectionInfo();

        /// <summary>
        /// A blank name becomes the default FTP name, so every cloned profile has a usable name for
        /// matching by name later.
        /// </summary>
        public HostingFtpProfileConfig Clone() => new()
        {
            Name = string.IsNullOrWhiteSpace(Name) ? StringTable.DefaultFtpName() : Name.Trim(),
            Ftp = Ftp?.Clone() ?? new HostingFtpConfig()
        };
    }

    public sealed class UpdateBuildTaskConfig
    {
        /// <summary>
        /// Older single-server field; -1 means no server. Clone rebuilds it as the first entry of
        /// ServerIndexes.
        /// </summary>
        public int ServerIndex { get; set; } = -1;

        public List<int> ServerIndexes { get; set; } = new();

        public string LocalFolderPath { get; set; } = string.Empty;

        public bool CleanRemoteBeforeUpload { get; set; }

        /// <summary>
        /// Drops negative indexes, removes duplicates and sorts. For example, [3, 1, 3, -1] becomes
        /// [1, 3], with ServerIndex 1.
        /// </summary>
        public UpdateBuildTaskConfig Clone()
        {
            List<int> indexes = (ServerIndexes ?? new List<int>())
                .Where(index => index >= 0)
                .Distinct()
                .OrderBy(index => index)
                .ToList() ?? new List<int>();

            // A task with ServerIndex 0 and every other field blank is taken as an untouched
            // default, so it gets no server instead of server 0.
            bool hasOnlyLegacyEmptyServer =
                indexes.Count == 0 &&
                ServerIndex == 0 &&
                string.IsNullOrWhiteSpace(LocalFolderPath) &&
                !CleanRemoteBeforeUpload;

            // Only when the list is empty is the older single index carried over into the list.
            if (indexes.Count == 0 && ServerIndex >= 0 && !hasOnlyLegacyEmptyServer)
            {
                indexes.Add(ServerIndex);
            }

            return new UpdateBuildTaskConfig
            {
                ServerIndex = indexes.FirstOrDefault(-1),
                ServerIndexes = indexes,
                LocalFolderPath = LocalFolderPath?.Trim() ?? string.Empty,
                CleanRemoteBeforeUpload = CleanRemoteBeforeUpload
            };
        }
    }

    public sealed class UpdateConfigData
    {
        /// <summary>
        /// After NormalizeUpdateServers this mirrors the first server's first package; before that
        /// it may be the only place an older config stores the address.
        /// </summary>
        public string Md5FileListUrl { get; set; }

        public string UpdateFilesPath { get; set; }

        public List<UpdateServerConfig> UpdateServers { get; set; }

        public List<HostingFtpProfileConfig> HostingFtpProfiles { get; set; }

        /// <summary>
        /// Kept in step with UpdateVersionInfos by NormalizeUpdateServers: each name here gets a
        /// matching info entry.
        /// </summary>
        public List<string> UpdateVersions { get; set; }

        public List<UpdateVersionConfig> UpdateVersionInfos { get; set; }

        public bool EnableVersionedUpdate { get; set; }

        public string LauncherExeUploadPath { get; set; }

        public string MuExePath { get; set; }

        public bool UseLauncherHostingFtp { get; set; }

        public string LauncherHostingFtpName { get; set; }

        public string LauncherExeLocalPath { get; set; }

        public string MuExeLocalPath { get; set; }

        public bool AutoUploadLauncherAfterExport { get; set; }

        public bool CleanLauncherHostingBeforeUpload { get; set; }

        /// <summary>
        /// Clone replaces a blank key or IV with the StringTable default and trims any other value.
        /// </summary>
        public string UpdateManifestEncryptionKey { get; set; }

        public string UpdateManifestEncryptionIv { get; set; }

        public string DefaultUpdateBuildLocalFolderPath { get; set; }

        public List<UpdateBuildTaskConfig> UpdateBuildTasks { get; set; }

        public string LauncherExeIconPath { get; set; }

        /// <summary>
        /// Clone stores 1 only when this is exactly 1, and 0 for any other value.
        /// </summary>
        public int BATLOG { get; set; }

        public bool IgnoreWindowsDpiConfiguration { get; set; }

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

        /// <summary>
        /// Clone raises zero or negative values to 1.
        /// </summary>
        public int MaxLauncherInstances { get; set; }

        public string MainExeLimitMessage { get; set; }
        /// <summary>
        /// Clone replaces a blank value with StringTable.DefaultUpdateFlowMode.
        /// </summary>
        public string UpdateFlowMode { get; set; }

        public bool ShowUpdateButtonWithStartButton { get; set; }

        public string SelectServerRequiredMessage { get; set; }

        public CauHinhCapNhatLauncherData CauHinhCapNhatLauncher { get; set; }

        /// <summary>
        /// Same rules as GetEffectiveUpdatePackages, one level up. Servers with values are cloned,
        /// which also normalizes their packages; otherwise the older top-level fields become one
        /// server; otherwise one blank server.
        /// </summary>
        public List<UpdateServerConfig> GetEffectiveUpdateServers()
        {
            List<UpdateServerConfig> result = (UpdateServers ?? new List<UpdateServerConfig>())
                .Where(server => server != null && server.HasAnyValue())
                .Select(server => server.Clone())
                .ToList();

            if (result.Count == 0)
            {
                if (!string.IsNullOrWhiteSpace(Md5FileListUrl) ||
                    !string.IsNullOrWhiteSpace(UpdateFilesPath))
                {
                    // This fallback server is not built through UpdateServerConfig.Clone, so its
                    // package list stays empty until NormalizeUpdateServers normalizes the first
                    // server.
                    result.Add(new UpdateServerConfig
                    {
                        Md5FileListUrl = Md5FileListUrl,
                        UpdateFilesPath = UpdateFilesPath
                    });
                }
            }

            if (result.Count == 0)
            {
                result.Add(new UpdateServerConfig());
            }

            return result;
        }

        /// <summary>
        /// Order matters. Servers are rebuilt before FTP profiles are derived from them. The first
        /// server's packages are normalized before its values are mirrored up. Version names are
        /// gathered before version infos, which fill in one entry per name.
        /// </summary>
        public void NormalizeUpdateServers()
        {
            UpdateServers = GetEffectiveUpdateServers();
            NormalizeHostingFtpProfiles();
            UpdateServerConfig first = UpdateServers[0];
            // Needed for the fallback server from GetEffectiveUpdateServers, whose packages were
            // never normalized.
            first.NormalizeUpdatePackages();
            Md5FileListUrl = first.Md5FileListUrl;
            UpdateFilesPath = first.UpdateFilesPath;
            // Gathers version names from the stored list, every server's packages and the existing
            // version infos.
            UpdateVersions = NormalizeVersions(UpdateVersions, UpdateServers, UpdateVersionInfos);
            UpdateVersionInfos = NormalizeVersionInfos(UpdateVersionInfos, UpdateVersions);
        }

        /// <summary>
        /// Rebuilds the profile list so that each server with FTP connection info has a matching
        /// profile, and keeps name references consistent with that list.
        /// </summary>
        private void NormalizeHostingFtpProfiles()
        {
            List<HostingFtpProfileConfig> profiles = (HostingFtpProfiles ?? new List<HostingFtpProfileConfig>())
                .Where(profile => profile != null && profile.HasAnyValue())
                .Select(profile => profile.Clone())
                .ToList();

            foreach (UpdateServerConfig server in UpdateServers)
            {
                // Servers without connection info keep their UseHostingFtp flag here; the later
                // loop clears their name if the flag is off.
                if (server.HostingFtp?.HasConnectionInfo() != true)
                {
                    continue;
                }

                // Matches on connection details, not on name, so two servers pointing at the same
                // host and user share one profile.
                HostingFtpProfileConfig profile = profiles.FirstOrDefault(item => SameFtp(item.Ftp, server.HostingFtp));
                if (profile == null)
                {
                    profile = new HostingFtpProfileConfig
                    {
                        Name = GetUniqueFtpProfileName(profiles, StringTable.FtpProfileNamePrefix() + (profiles.Count + 1)),
                        Ftp = server.HostingFtp.Clone()
                    };
                    profiles.Add(profile);
                }

                // A server that already names a profile keeps that name, even when the matched
                // profile has another name.
                if (string.IsNullOrWhiteSpace(server.HostingFtpName))
                {
                    server.HostingFtpName = profile.Name;
                }

                // Having connection info forces FTP hosting on for the server.
                server.UseHostingFtp = true;
            }

            // Keeps the first profile of each name, compared without regard to case. Cloning again
            // trims names and fills blank ones.
            HostingFtpProfiles = profiles
                .GroupBy(profile => profile.Name, StringComparer.OrdinalIgnoreCase)
                .Select(group => group.First().Clone())
                .ToList();

            foreach (UpdateServerConfig server in UpdateServers)
            {
                if (!server.UseHostingFtp)
                {
                    server.HostingFtpName = string.Empty;
                }
            }

            // If the launcher's chosen profile no longer exists, it falls back to the first
            // profile, or to an empty name when there are none.
            if (!UseLauncherHostingFtp)
            {
                LauncherHostingFtpName = string.Empty;
            }
            else if (!HostingFtpProfiles.Any(profile => string.Equals(profile.Name, LauncherHostingFtpName, StringComparison.OrdinalIgnoreCase)))
            {
                LauncherHostingFtpName = HostingFtpProfiles.FirstOrDefault()?.Name ?? string.Empty;
            }
        }

        /// <summary>
        /// Compares only these six fields; host, user and web root ignore case, while port and both
        /// flags must match exactly.
        /// </summary>
        private static bool SameFtp(HostingFtpConfig left, HostingFtpConfig right) =>
            string.Equals(left.FtpHost, right.FtpHost, StringComparison.OrdinalIgnoreCase) &&
            left.FtpPort == right.FtpPort &&
            string.Equals(left.FtpUser, right.FtpUser, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(left.WebRootPath, right.WebRootPath, StringComparison.OrdinalIgnoreCase) &&
            left.UseSsl == right.UseSsl &&
            left.UsePassive == right.UsePassive;

        /// <summary>
        /// Tries the preferred name first, then appends the separator and 2, 3 and so on until no
        /// existing profile uses the name, ignoring case.
        /// </summary>
        private static string GetUniqueFtpProfileName(IEnumerable<HostingFtpProfileConfig> profiles, string preferred)
        {
            string baseName = string.IsNullOrWhiteSpace(preferred) ? StringTable.DefaultFtpName() : preferred.Trim();
            string name = baseName;
            int index = 2;
            while (profiles.Any(profile => string.Equals(profile.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                name = baseName + StringTable.FtpNameSeparator() + index++;
            }

            return name;
        }

        /// <summary>
        /// Blank names become the first version name, duplicates are dropped ignoring case, and one
        /// name is added if none remain.
        /// </summary>
        private static List<string> NormalizeVersions(
            List<string> versions,
            List<UpdateServerConfig> servers)
        {
            var normalized = new List<string>();
            foreach (string item in versions ?? new List<string>())
            {
                AddVersion(normalized, item);
            }

            foreach (UpdatePackageConfig package in servers.SelectMany(server => server.GetEffectiveUpdatePackages()))
            {
                AddVersion(normalized, package.Version);
            }

            if (normalized.Count == 0)
            {
                normalized.Add(StringTable.FirstVersion());
            }

            return normalized
                .OrderBy(version => Version.TryParse(version, out Version parsed) ? parsed : new Version(0, 0, 0, 0))
                .ThenBy(version => version, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// Adds the names of existing version infos, so an info whose name is not in the list is
        /// not lost, and then sorts again because the additions went on the end.
        /// </summary>
        private static List<string> NormalizeVersions(
            List<string> versions,
            List<UpdateServerConfig> servers,
            IEnumerable<UpdateVersionConfig> versionInfos)
        {
            List<string> normalized = NormalizeVersions(versions, servers);
            foreach (UpdateVersionConfig info in versionInfos ?? Array.Empty<UpdateVersionConfig>())
            {
                AddVersion(normalized, info?.Name);
            }

            return normalized
                .OrderBy(version => Version.TryParse(version, out Version parsed) ? parsed : new Version(0, 0, 0, 0))
                .ThenBy(version => version, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// The first spelling seen is kept; a later name that differs only in case is ignored.
        /// </summary>
        private static void AddVersion(List<string> versions, string version)
        {
            version = string.IsNullOrWhiteSpace(version) ? StringTable.FirstVersion() : version.Trim();
            if (!versions.Any(item => string.Equals(item, version, StringComparison.OrdinalIgnoreCase)))
            {
                versions.Add(version);
            }
        }

        /// <summary>
        /// Cloned infos come first, so an existing entry wins over the blank one added for a
        /// version name. Null entries are skipped. Duplicate names keep the first entry.
        /// </summary>
        private static List<UpdateVersionConfig> NormalizeVersionInfos(
            List<UpdateVersionConfig> infos,
            List<string> versions)
        {
            var normalized = new List<UpdateVersionConfig>();
            foreach (UpdateVersionConfig info in infos ?? new List<UpdateVersionConfig>())
            {
                if (info == null)
                {
                    continue;
                }

                AddVersionInfo(normalized, info.Clone());
            }

            foreach (string version in versions)
            {
                if (normalized.Any(item => string.Equals(item.Name, version, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }

                // Every version name ends up with an info, even if it has no settings yet.
                normalized.Add(new UpdateVersionConfig { Name = version });
            }

            // Uses the same ordering as NormalizeVersions, so both lists line up by position.
            return normalized
                .OrderBy(info => Version.TryParse(info.Name, out Version parsed) ? parsed : new Version(0, 0, 0, 0))
                .ThenBy(info => info.Name, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        private static void AddVersionInfo(List<UpdateVersionConfig> infos, UpdateVersionConfig info)
        {
            if (infos.Any(item => string.Equals(item.Name, info.Name, StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }

            infos.Add(info);
        }

        /// <summary>
        /// Servers are taken through GetEffectiveUpdateServers, so blank ones are already gone
        /// before normalization runs.
        /// </summary>
        public UpdateConfigData Clone()
        {
            var clone = new UpdateConfigData
            {
                Md5FileListUrl = Md5FileListUrl,
                UpdateFilesPath = UpdateFilesPath,
                UpdateServers = GetEffectiveUpdateServers()
            };
            // A new config has no lists yet; a missing list copies as an empty one.
            clone.HostingFtpProfiles = (HostingFtpProfiles ?? new List<HostingFtpProfileConfig>()).Select(profile => profile.Clone()).ToList();
            clone.UpdateVersions = (UpdateVersions ?? new List<string>()).ToList();
            clone.UpdateVersionInfos = (UpdateVersionInfos ?? new List<UpdateVersionConfig>()).Select(info => info.Clone()).ToList();
            clone.EnableVersionedUpdate = EnableVersionedUpdate;
            clone.LauncherExeUploadPath = LauncherExeUploadPath;
            clone.MuExePath = MuExePath;
            clone.UseLauncherHostingFtp = UseLauncherHostingFtp;
            clone.LauncherHostingFtpName = LauncherHostingFtpName?.Trim() ?? string.Empty;
            clone.LauncherExeLocalPath = LauncherExeLocalPath;
            clone.MuExeLocalPath = MuExeLocalPath;
            clone.AutoUploadLauncherAfterExport = AutoUploadLauncherAfterExport;
            clone.CleanLauncherHostingBeforeUpload = CleanLauncherHostingBeforeUpload;
            clone.UpdateManifestEncryptionKey = string.IsNullOrWhiteSpace(UpdateManifestEncryptionKey)
                ? StringTable.DefaultManifestEncryptionKey()
                : UpdateManifestEncryptionKey.Trim();
            clone.UpdateManifestEncryptionIv = string.IsNullOrWhiteSpace(UpdateManifestEncryptionIv)
                ? StringTable.DefaultManifestEncryptionIv()
                : UpdateManifestEncryptionIv.Trim();
            clone.DefaultUpdateBuildLocalFolderPath = DefaultUpdateBuildLocalFolderPath;
            clone.UpdateBuildTasks = (UpdateBuildTasks ?? new List<UpdateBuildTaskConfig>()).Select(task => task.Clone()).ToList();
            clone.LauncherExeIconPath = LauncherExeIconPath;
            // Any value other than 1, such as 2 or -1, is stored as 0.
            clone.BATLOG = BATLOG == 1 ? 1 : 0;
            clone.IgnoreWindowsDpiConfiguration = IgnoreWindowsDpiConfiguration;
            clone.ManifestSignature = ManifestSignature;
            clone.CreateDesktopShortcut = CreateDesktopShortcut;
            clone.DesktopShortcutName = DesktopShortcutName;
            clone.DesktopShortcutPromptMessage = DesktopShortcutPromptMessage;
            clone.DesktopShortcutDontAskAgainText = DesktopShortcutDontAskAgainText;
            clone.DesktopShortcutYesButtonText = DesktopShortcutYesButtonText;
            clone.DesktopShortcutNoButtonText = DesktopShortcutNoButtonText;
            clone.StartWithWindows = StartWithWindows;
            clone.RunGameOnlyOnce = RunGameOnlyOnce;
            clone.HideToTaskbarWithF12 = HideToTaskbarWithF12;
            clone.ShowOnlineServers = ShowOnlineServers;
            clone.AllowRegister = AllowRegister;
            clone.CloseLauncherAfterStart = CloseLauncherAfterStart;
            clone.AllowMultipleLaunchers = AllowMultipleLaunchers;
            clone.LimitMainExeInstances = LimitMainExeInstances;
            // Zero or negative becomes 1, for example -5 gives 1.
            clone.MaxLauncherInstances = MaxLauncherInstances <= 0 ? 1 : MaxLauncherInstances;
            clone.MainExeLimitMessage = MainExeLimitMessage;
            clone.UpdateFlowMode = string.IsNullOrWhiteSpace(UpdateFlowMode)
                ? StringTable.DefaultUpdateFlowMode()
                : UpdateFlowMode;
            clone.ShowUpdateButtonWithStartButton = ShowUpdateButtonWithStartButton;
            clone.SelectServerRequiredMessage = SelectServerRequiredMessage;
            clone.CauHinhCapNhatLauncher = CauHinhCapNhatLauncher?.Clone() ?? new CauHinhCapNhatLauncherData();
            // Runs on the copy's own lists after every field is set, because profile naming reads
            // UseLauncherHostingFtp and LauncherHostingFtpName.
            clone.NormalizeUpdateServers();
            return clone;
        }
    }
}
