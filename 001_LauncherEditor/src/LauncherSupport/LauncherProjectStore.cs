/*
 * Converts between the editor's live canvas, a project object serialized as JSON, and a ZIP
 * package that bundles that JSON with copies of the asset files it uses. Saving runs BuildProject,
 * then SaveProjectPackage. That step copies each referenced file that exists into the archive and
 * rewrites the project's paths to entry names before it writes the JSON entry. Loading detects a
 * ZIP by its first bytes, extracts it to a temp folder and reads the JSON. ApplyProject then turns
 * relative paths into absolute ones against projectDirectory, and CreateElementFromData builds one
 * WPF widget per element. RefreshElementData goes the other way, reading widget state back into
 * element data, and every path resolution depends on projectDirectory and the single kept
 * extraction folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Launcher;
using LauncherEditor;
using Localization;

namespace LauncherSupport
{
    /// <summary>
    /// Phụ trách toàn bộ quy trình chuyển đổi giữa dữ liệu editor, JSON project và file ZIP đóng gói.
    /// </summary>
    public sealed class LauncherProjectStore
    {
        /// <summary>
        /// The editor window that supplies canvas contents, sizes and element lists, and that
        /// rebuilds the UI when a project is applied; every read and write of live editor state
        /// goes through it.
        /// </summary>
        private readonly LauncherEditor.MainWindow _host;
        /// <summary>
        /// Used for both reading and writing, so enums are stored by name and read back the same
        /// way; indented output keeps project JSON readable.
        /// </summary>
        private static readonly System.Text.Json.JsonSerializerOptions ProjectJsonOptions = new()
        {
            WriteIndented = true,
            Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() }
        };
        private const string ProjectJsonEntryName = "project.json";
        private const string AssetsFolderName = "assets";
        private const string AssetsFolderPrefix = "assets/";
        /// <summary>
        /// Base folder for turning relative asset paths into absolute ones. For a plain JSON
        /// project it is the file's folder; for a ZIP project it is the temp extraction folder,
        /// where archive entry names resolve to the extracted files.
        /// </summary>
        private string? projectDirectory;
        /// <summary>
        /// The only extraction folder kept on disk; it is deleted when another ZIP project has been
        /// read successfully.
        /// </summary>
        private string? extractedProjectDirectory;
        private LauncherEditor.LauncherProjectFile? currentProject;
        public LauncherProjectStore(MainWindow host) { _host = host; }
        /// <summary>
        /// Set by CreateProject, LoadProject and ApplyProject; after a save it holds the archive
        /// entry names written into the package rather than absolute paths.
        /// </summary>
        public LauncherEditor.LauncherProjectFile? CurrentProject { get => currentProject; private set => currentProject = value; } // Project hiện tại thường dùng để lưu lại cấu hình gốc vừa nạp.

        /// <summary>
        /// Snapshots the editor into a new project. With cloneUpdateConfig true the update config
        /// is passed through ManifestSigner.WithManifestSignature; otherwise a clone is stored, or
        /// a fresh config when null is passed.
        /// </summary>
        public LauncherEditor.LauncherProjectFile BuildProject(LaunchProfile form, LauncherEditor.UpdateConfigData updateConfig, bool cloneUpdateConfig = true)
        {
            // Gom toàn bộ state đang hiển thị trên canvas/ bảng thuộc tính thành một project chuẩn để ghi ra JSON.
            _host.RebuildElementLists();
            // Read after RebuildElementLists so the source and pending lists reflect the current
            // canvas.
            var rawElements = _host.GetSourceElements().Select(d => LauncherEditor.LauncherElementDataExtensions.CloneElementData(d)).ToList();
            // Background frames are dropped from the saved list, but they still reach
            // BuildLauncherExportRect through rawElements, so a frame's bounds survive only as the
            // LauncherExport position and size fields.
            var launcherElements = rawElements
                .Where(d => !IsBackgroundFrame(d))
                .ToList();
            // Settings elements are not filtered for frames; only ButtonKindNormalizer adjusts
            // them.
            var settingsElements = _host.GetPendingElements().Select(d => LauncherEditor.LauncherElementDataExtensions.CloneElementData(d)).ToList();
            ButtonKindNormalizer.NormalizeElements(settingsElements);
            var launcherExportRect = BuildLauncherExportRect(
                rawElements,
                _host.GetDefaultPresetName(),
                _host.GetSidebarWidth(),
                _host.GetToolbarHeight(),
                _host.GetMinWindowWidth(),
                _host.GetMinWindowHeight(),
                _host.GetDesignWidth(),
                _host.GetDesignHeight());
            // The settings rectangle follows the same rule as the launcher one, applied to the
            // settings element list and the host values passed here.
            var settingsExportRect = BuildLauncherExportRect(
                settingsElements,
                _host.GetProjectFolderPath(),
                _host.GetSnapSize(),
                _host.GetSnapOffset(),
                _host.GetPreviewWidth(),
                _host.GetPreviewHeight(),
                _host.GetPanelWidth(),
                _host.GetPanelHeight());
            // Each export rectangle is split into four fields; canvas sizes are stored as they
            // are, so zero values are written unchanged and only defaulted when loading.
            var project = new LauncherEditor.LauncherProjectFile
            {
                ToolVersion = form.DirectoryName(),
                Server = form.Server(),
                Language = form.Language(),
                UpdateConfig = cloneUpdateConfig ? ManifestSigner.WithManifestSignature(updateConfig) : (updateConfig ?? new()).Clone(),
                CanvasWidth = _host.GetDesignWidth(),
                CanvasHeight = _host.GetDesignHeight(),
                LauncherExportSizeMode = _host.GetDefaultPresetName(),
                LauncherExportWidth = launcherExportRect.Width,
                LauncherExportHeight = launcherExportRect.Height,
                LauncherExportX = launcherExportRect.X,
                LauncherExportY = launcherExportRect.Y,
                Elements = launcherElements,
                SettingsCanvasWidth = _host.GetPanelWidth(),
                SettingsCanvasHeight = _host.GetPanelHeight(),
                SettingsExportSizeMode = _host.GetProjectFolderPath(),
                SettingsExportWidth = settingsExportRect.Width,
                SettingsExportHeight = settingsExportRect.Height,
                SettingsExportX = settingsExportRect.X,
                SettingsExportY = settingsExportRect.Y,
                SettingsElements = settingsElements,
            };
            // Normalizing and balancing run on the finished project, so they see both element
            // lists and the final update config.
            project.UpdateConfig.NormalizeUpdateServers();
            ButtonServerBalancer.BalanceButtonServers(project);
            return project;
        }

        /// <summary>
        /// Returns the export rectangle. Unless the size mode equals StringTable.Wz() (ignoring
        /// case), it uses the given position, and a width or height of zero or less falls back to
        /// the canvas size: exportWidth 0 with canvasWidth 1280 gives width 1280. Otherwise the
        /// first matching Background element supplies the bounds, and if none matches the same
        /// fallback applies.
        /// </summary>
        private static System.Windows.Rect BuildLauncherExportRect(
            IReadOnlyList<LauncherEditor.LauncherElementData> elements,
            string exportSizeMode,
            double exportX,
            double exportY,
            double exportWidth,
            double exportHeight,
            double canvasWidth,
            double canvasHeight)
        {
            if (!string.Equals(
                    exportSizeMode,
                    StringTable.Wz(),
                    StringComparison.OrdinalIgnoreCase))
            {
                return new System.Windows.Rect(
                    exportX,
                    exportY,
                    exportWidth > 0 ? exportWidth : canvasWidth,
                    exportHeight > 0 ? exportHeight : canvasHeight);
            }

            // Zero-size frames are passed over here, even though IsBackgroundFrame still removes
            // them from the saved list.
            var frame = elements
                .FirstOrDefault(d => d.Type == LauncherEditor.LauncherElementType.Background
                    && d.Width > 0
                    && d.Height > 0
                    && string.Equals(d.Text, StringTable.FT(), StringComparison.Ordinal));
            if (frame != null)
            {
                return new System.Windows.Rect(frame.X, frame.Y, frame.Width, frame.Height);
            }

            return new System.Windows.Rect(
                exportX,
                exportY,
                exportWidth > 0 ? exportWidth : canvasWidth,
                exportHeight > 0 ? exportHeight : canvasHeight);
        }

        /// <summary>
        /// Matches on type and text only; size isn't checked, unlike the lookup in
        /// BuildLauncherExportRect.
        /// </summary>
        private static bool IsBackgroundFrame(LauncherEditor.LauncherElementData data)
        {
            return data.Type == LauncherEditor.LauncherElementType.Background
                && string.Equals(
                    data.Text,
                    StringTable.FT(),
                    StringComparison.Ordinal);
        }

        /// <summary>
        /// Only widgets tagged with element data are read; each one becomes a new data object from
        /// RefreshElementData, in layer order.
        /// </summary>
        public System.Collections.Generic.List<LauncherEditor.LauncherElementData> ReadCanvasElements()
        {
            // Đồng bộ đọc lại state từ các control WPF đang hiển thị để project và editor luôn khớp nhau.
            return _host.GetDesignCanvas().Children.OfType<System.Windows.FrameworkElement>()
                .Where(element => element.Tag is LauncherEditor.LauncherElementData)
                .OrderBy(GetLayerOrder)
                .Select(RefreshElementData)
                .ToList();
        }

        /// <summary>
        /// Sort key for ReadCanvasElements. The host's background element sorts first with 0,
        /// positive LayerIndex values sort by value, and zero or less goes last. OrderBy is stable,
        /// so ties keep canvas child order; indexes 3, 0 and 1 plus a background come out as
        /// background, 1, 3, 0.
        /// </summary>
        private static int GetLayerOrder(System.Windows.FrameworkElement element)
        {
            if (MainWindow.IsBackgroundElement(element))
                return 0;
            if (element.Tag is not LauncherEditor.LauncherElementData data)
                return int.MaxValue;
            return data.LayerIndex > 0 ? data.LayerIndex : int.MaxValue;
        }

        /// <summary>
        /// Order matters here. The update config is made non-null and normalized before the host
        /// sees the project, and settings elements get absolute paths before the settings canvas
        /// loads. Only after that is the design canvas cleared and resized and its widgets rebuilt.
        /// ResolveUpdateConfigPaths is not called here.
        /// </summary>
        public void ApplyProject(LauncherEditor.LauncherProjectFile data)
        {
            // Clear toàn bộ preview, chuẩn hóa path ảnh về tuyệt đối để dựng lại phần tử theo đúng editor.
            CurrentProject = data;
            // A project saved without an update config still gets one, so the normalizing calls
            // below and later readers of UpdateConfig have an object to work on.
            if (data.UpdateConfig == null)
            {
                data.UpdateConfig = new();
            }
            data.UpdateConfig.NormalizeUpdateServers();
            ButtonServerBalancer.BalanceButtonServers(data);
            ButtonKindNormalizer.NormalizeSettings(data);
            _host.LoadProject(data);
            // A null settings list is treated as empty, both here and when the settings canvas is
            // loaded.
            foreach (var settingsElement in data.SettingsElements ?? new System.Collections.Generic.List<LauncherEditor.LauncherElementData>())
            {
                ResolveAssetPaths(settingsElement);
                ResolveSoundAssetPath(settingsElement);
            }
            // A settings canvas size of zero or less defaults to 420 by 390.
            _host.LoadSettingsElements(
                data.SettingsCanvasWidth <= 0 ? 420 : data.SettingsCanvasWidth,
                data.SettingsCanvasHeight <= 0 ? 390 : data.SettingsCanvasHeight,
                data.SettingsElements ?? new System.Collections.Generic.List<LauncherEditor.LauncherElementData>());
            // An export width or height of zero or less falls back to the stored settings canvas
            // size, not to the 420 by 390 default used above.
            _host.SetExportSettings(
                data.SettingsExportSizeMode,
                data.SettingsExportWidth > 0 ? data.SettingsExportWidth : data.SettingsCanvasWidth,
                data.SettingsExportHeight > 0 ? data.SettingsExportHeight : data.SettingsCanvasHeight);
            _host.GetDesignCanvas().Children.Clear();
            _host.SelectedElement = null;
            // A design canvas size of zero or less defaults to 1280 by 720.
            _host.SetCanvasSize(
                data.CanvasWidth <= 0 ? 1280 : data.CanvasWidth,
                data.CanvasHeight <= 0 ? 720 : data.CanvasHeight);
            // Null entries are skipped, but the list itself must be non-null or the loop throws.
            foreach (var item in data.Elements)
            {
                if (item == null) continue;
                ResolveAssetPaths(item);
                ResolveSoundAssetPath(item);
                _host.GetDesignCanvas().Children.Add(CreateElementFromData(item));
            }
            // Layers are refreshed once, after every widget is on the canvas.
            _host.RefreshLayers();
        }

        /// <summary>
        /// Image and progress paths are resolved whether or not the file exists. The executable and
        /// link fields change only when the resolved file exists, so a value that isn't an existing
        /// file stays exactly as stored. SoundPath is handled by ResolveSoundAssetPath.
        /// </summary>
        private void ResolveAssetPaths(LauncherEditor.LauncherElementData item)
        {
            // Project JSON có thể lưu đường dẫn tương đối, nên phải resolve sang đường dẫn thực trước khi dựng lại UI.
            if (string.IsNullOrWhiteSpace(projectDirectory)) return;
            item.ImagePath = ResolvePath(item.ImagePath);
            item.HoverImagePath = ResolvePath(item.HoverImagePath);
            item.PressedImagePath = ResolvePath(item.PressedImagePath);
            item.ProgressTrackImagePath = ResolvePath(item.ProgressTrackImagePath);
            item.ProgressFillImagePath = ResolvePath(item.ProgressFillImagePath);
            item.UpdateLauncherExecutable = ResolveExistingFile(item.UpdateLauncherExecutable);
            item.ButtonLink = ResolveExistingFile(item.ButtonLink);
        }

        /// <summary>
        /// Applies the same rules to update-config image paths; without a project directory nothing
        /// changes, and a null result becomes an empty string.
        /// </summary>
        public void ResolveUpdateConfigPaths(LauncherEditor.UpdateConfigData config)
        {
            if (string.IsNullOrWhiteSpace(projectDirectory)) return;
            config.LauncherExeIconPath = ResolvePath(config.LauncherExeIconPath) ?? string.Empty;
            if (config.CauHinhCapNhatLauncher != null)
            {
                config.CauHinhCapNhatLauncher.AnhNenPath = ResolvePath(config.CauHinhCapNhatLauncher.AnhNenPath) ?? string.Empty;
                config.CauHinhCapNhatLauncher.IconPath = ResolvePath(config.CauHinhCapNhatLauncher.IconPath) ?? string.Empty;
                config.CauHinhCapNhatLauncher.ExeIconPath = ResolvePath(config.CauHinhCapNhatLauncher.ExeIconPath) ?? string.Empty;
                config.CauHinhCapNhatLauncher.AnhNenTrackPath = ResolvePath(config.CauHinhCapNhatLauncher.AnhNenTrackPath) ?? string.Empty;
                config.CauHinhCapNhatLauncher.AnhTienTrinhPath = ResolvePath(config.CauHinhCapNhatLauncher.AnhTienTrinhPath) ?? string.Empty;
            }
        }

        /// <summary>
        /// Same rule as ResolvePath, applied to SoundPath: a blank or rooted value, or a missing
        /// project directory, leaves it unchanged.
        /// </summary>
        private void ResolveSoundAssetPath(LauncherEditor.LauncherElementData item)
        {
            if (string.IsNullOrWhiteSpace(item.SoundPath)) return;
            if (Path.IsPathRooted(item.SoundPath)) return;
            if (string.IsNullOrWhiteSpace(projectDirectory)) return;

            item.SoundPath = Path.GetFullPath(Path.Combine(projectDirectory, item.SoundPath));
        }

        /// <summary>
        /// Blank input or no project directory returns the input, and rooted paths come back as
        /// they are. Relative ones are joined to projectDirectory and normalized: with C:\Proj,
        /// 'assets\bg.png' gives C:\Proj\assets\bg.png and '..\bg.png' gives C:\bg.png. If
        /// combining or normalizing throws, the input comes back unchanged.
        /// </summary>
        private string? ResolvePath(string? relativeOrAbsolutePath)
        {
            if (string.IsNullOrWhiteSpace(relativeOrAbsolutePath) || string.IsNullOrWhiteSpace(projectDirectory)) return relativeOrAbsolutePath;
            try
            {
                return Path.IsPathRooted(relativeOrAbsolutePath)
                    ? relativeOrAbsolutePath
                    : Path.GetFullPath(Path.Combine(projectDirectory, relativeOrAbsolutePath));
            }
            catch
            {
                return relativeOrAbsolutePath;
            }
        }

        /// <summary>
        /// Returns the stored value, not the resolved one, when the resolved path is blank or no
        /// file exists there.
        /// </summary>
        private string? ResolveExistingFile(string? relativeOrAbsolutePath)
        {
            var resolved = ResolvePath(relativeOrAbsolutePath);
            if (string.IsNullOrWhiteSpace(resolved) || !File.Exists(resolved))
                return relativeOrAbsolutePath;
            return resolved;
        }

        /// <summary>
        /// Paths are rewritten to archive entry names during the save, so CurrentProject afterwards
        /// holds those names. projectDirectory changes only after saving, so the save still looks
        /// for relative assets in the previously loaded project folder first.
        /// </summary>
        public void CreateProject(string path, LaunchProfile form, LauncherEditor.UpdateConfigData updateConfig)
        {
            // Lưu project hiện tại kèm metadata cấu hình ngoài để khi mở lại có thể giữ được cả giao diện lẫn dữ liệu build.
            var project = BuildProject(form, updateConfig, true);
            SaveProjectPackage(path, project);
            CurrentProject = project;
            projectDirectory = Path.GetDirectoryName(path);
        }

        /// <summary>
        /// Does nothing when the file yields no project. Otherwise the store state is set before
        /// ApplyProject, because its path resolution reads projectDirectory.
        /// </summary>
        public void LoadProject(string path)
        {
            var project = LoadProjectPackage(path, out var loadedProjectDirectory);
            if (project == null) return;
            CurrentProject = project;
            projectDirectory = loadedProjectDirectory;
            ApplyProject(project);
        }

        private LauncherEditor.LauncherProjectFile? LoadProjectPackage(string path, out string? loadedProjectDirectory)
        {
            // The format is chosen by file content, not by extension.
            if (LooksLikeZipProject(path))
            {
                var extractedDirectory = ExtractProjectPackage(path);
                loadedProjectDirectory = extractedDirectory;
                var projectPath = Path.Combine(extractedDirectory, StringTable.FK());
                // A package without the project entry yields null. The caller then leaves the
                // current project unchanged, and its extraction folder stays; the new one is
                // deleted.
                var project = File.Exists(projectPath)
                    ? System.Text.Json.JsonSerializer.Deserialize<LauncherEditor.LauncherProjectFile>(File.ReadAllText(projectPath), ProjectJsonOptions)
                    : null;
                if (project == null) { try { Directory.Delete(extractedDirectory, true); } catch { } return null; }
                // The previous extraction folder is deleted only after the new project has been
                // read.
                CleanupExtractedProject();
                extractedProjectDirectory = extractedDirectory;
                return project;
            }

            // Plain JSON: relative paths resolve against the file's own folder. A JSON body of
            // null returns null, and malformed JSON throws to the caller.
            loadedProjectDirectory = Path.GetDirectoryName(path);
            return System.Text.Json.JsonSerializer.Deserialize<LauncherEditor.LauncherProjectFile>(File.ReadAllText(path), ProjectJsonOptions);
        }

        /// <summary>
        /// Writes a package without changing CurrentProject or projectDirectory, but the passed
        /// project's asset paths are still rewritten to entry names.
        /// </summary>
        internal void SaveProject(string path, LauncherEditor.LauncherProjectFile data) => SaveProjectPackage(path, data);

        /// <summary>
        /// Builds the archive in a uniquely named temp file beside the target, then replaces the
        /// target. If building throws, the finally block deletes the partial temp file and any
        /// existing target is left untouched. After a successful move the temp file is gone, so the
        /// finally block does nothing.
        /// </summary>
        private void SaveProjectPackage(string path, LauncherEditor.LauncherProjectFile data)
        {
            var directory = Path.GetDirectoryName(path);
            // A bare file name has no directory part, so the current directory is used.
            if (string.IsNullOrWhiteSpace(directory))
                directory = Environment.CurrentDirectory;

            Directory.CreateDirectory(directory);
            // A new GUID in the temp name keeps it apart from other saves and leftover temp files
            // in the same folder.
            var tempPath = Path.Combine(directory, string.Concat(StringTable.aA(), Path.GetFileName(path), StringTable.aA(), Guid.NewGuid().ToString(StringTable.Fe()), StringTable.afQ()));
            try
            {
                using (var archive = System.IO.Compression.ZipFile.Open(tempPath, System.IO.Compression.ZipArchiveMode.Create))
                {
                    // Assets are added first because copying them rewrites the project's paths to
                    // entry names, and the JSON written next must contain those names.
                    CollectProjectAssetsForZip(data, archive, directory);

                    var entry = archive.CreateEntry(StringTable.FK(), System.IO.Compression.CompressionLevel.Optimal);
                    using var stream = entry.Open();
                    System.Text.Json.JsonSerializer.Serialize(stream, data, ProjectJsonOptions);
                }

                // File.Move throws when the destination exists, so an existing project file is
                // deleted first.
                if (File.Exists(path))
                    File.Delete(path);
                File.Move(tempPath, path);
            }
            finally
            {
                if (File.Exists(tempPath))
                    File.Delete(tempPath);
            }
        }

        /// <summary>
        /// Checks for the two-byte 'PK' signature at the start of ZIP files. A file shorter than
        /// two bytes or one that can't be opened counts as not ZIP and goes down the plain JSON
        /// path.
        /// </summary>
        private static bool LooksLikeZipProject(string path)
        {
            try
            {
                using var stream = File.OpenRead(path);
                return stream.Length >= 2 && stream.ReadByte() == 'P' && stream.ReadByte() == 'K';
            }
            catch
            {
                return false;
            }
        }

        private string ExtractProjectPackage(string path)
        {
            // Only one extracted copy is kept. The caller deletes the previous extraction folder
            // once the new project has been read, so paths that point into the old folder stop
            // working then.
            var extractedDirectory = Path.Combine(Path.GetTempPath(), string.Concat(StringTable.aGO(), Guid.NewGuid().ToString(StringTable.Fe())));
            // Each load extracts into a new GUID-named folder under the system temp path.
            Directory.CreateDirectory(extractedDirectory);
            using var archive = System.IO.Compression.ZipFile.OpenRead(path);
            foreach (var entry in archive.Entries)
            {
                // Entries with an empty file name that end with the checked suffix are skipped;
                // folders are created below from each file's own parent path.
                if (string.IsNullOrWhiteSpace(entry.Name) && entry.FullName.EndsWith(StringTable.eB(), StringComparison.Ordinal))
                    continue;
                // ZIP entry names use '/', which is converted to the platform separator before
                // joining.
                var destination = Path.GetFullPath(Path.Combine(extractedDirectory, entry.FullName.Replace('/', Path.DirectorySeparatorChar)));
                // The root ends with a separator so the prefix test can't match a sibling folder:
                // with root C:\Temp\abc\, a destination in C:\Temp\abcd\ is rejected. Any entry
                // that resolves outside the root, for example through '..' segments, is skipped
                // rather than extracted.
                var normalizedRoot = Path.GetFullPath(extractedDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!destination.StartsWith(normalizedRoot, StringComparison.OrdinalIgnoreCase))
                    continue;
                var parent = Path.GetDirectoryName(destination);
                if (!string.IsNullOrWhiteSpace(parent)) Directory.CreateDirectory(parent);
                // Overwrite is on, so for a repeated entry name the last entry's contents remain.
                entry.ExtractToFile(destination, true);
            }
            return extractedDirectory;
        }

        /// <summary>
        /// The field is cleared even when the delete fails, so a folder that can't be deleted is
        /// left on disk and no longer tracked.
        /// </summary>
        private void CleanupExtractedProject()
        {
            if (string.IsNullOrWhiteSpace(extractedProjectDirectory) || !Directory.Exists(extractedProjectDirectory)) return;
            try { Directory.Delete(extractedProjectDirectory, true); } catch { }
            extractedProjectDirectory = null;
        }

        /// <summary>
        /// Visits every element of both lists and the update config. Each file that exists is
        /// copied into the archive and its path replaced with the entry name; paths whose file
        /// isn't found stay as they are. The two collections last for the whole call, so a file
        /// referenced many times is stored once. Both element lists and UpdateConfig must be
        /// non-null.
        /// </summary>
        private void CollectProjectAssetsForZip(LauncherEditor.LauncherProjectFile data, System.IO.Compression.ZipArchive archive, string projectDirectory)
        {
            var copiedAssets = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var usedEntryNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var item in data.Elements.Concat(data.SettingsElements))
            {
                item.ImagePath = RewriteAssetPath(item.ImagePath, projectDirectory, archive, copiedAssets, usedEntryNames);
                item.HoverImagePath = RewriteAssetPath(item.HoverImagePath, projectDirectory, archive, copiedAssets, usedEntryNames);
                item.PressedImagePath = RewriteAssetPath(item.PressedImagePath, projectDirectory, archive, copiedAssets, usedEntryNames);
                item.SoundPath = RewriteAssetPath(item.SoundPath, projectDirectory, archive, copiedAssets, usedEntryNames);
                item.ProgressTrackImagePath = RewriteAssetPath(item.ProgressTrackImagePath, projectDirectory, archive, copiedAssets, usedEntryNames);
                item.ProgressFillImagePath = RewriteAssetPath(item.ProgressFillImagePath, projectDirectory, archive, copiedAssets, usedEntryNames);
                item.UpdateLauncherExecutable = RewriteAssetPath(item.UpdateLauncherExecutable, projectDirectory, archive, copiedAssets, usedEntryNames);
                item.ButtonLink = RewriteAssetPath(item.ButtonLink, projectDirectory, archive, copiedAssets, usedEntryNames);
            }

            // A null config path comes back as an empty string because of the fallback.
            data.UpdateConfig.LauncherExeIconPath = RewriteAssetPath(data.UpdateConfig.LauncherExeIconPath, projectDirectory, archive, copiedAssets, usedEntryNames) ?? string.Empty;
            if (data.UpdateConfig.CauHinhCapNhatLauncher != null)
            {
                data.UpdateConfig.CauHinhCapNhatLauncher.AnhNenPath = RewriteAssetPath(data.UpdateConfig.CauHinhCapNhatLauncher.AnhNenPath, projectDirectory, archive, copiedAssets, usedEntryNames) ?? string.Empty;
                data.UpdateConfig.CauHinhCapNhatLauncher.IconPath = RewriteAssetPath(data.UpdateConfig.CauHinhCapNhatLauncher.IconPath, projectDirectory, archive, copiedAssets, usedEntryNames) ?? string.Empty;
                data.UpdateConfig.CauHinhCapNhatLauncher.ExeIconPath = RewriteAssetPath(data.UpdateConfig.CauHinhCapNhatLauncher.ExeIconPath, projectDirectory, archive, copiedAssets, usedEntryNames) ?? string.Empty;
                data.UpdateConfig.CauHinhCapNhatLauncher.AnhNenTrackPath = RewriteAssetPath(data.UpdateConfig.CauHinhCapNhatLauncher.AnhNenTrackPath, projectDirectory, archive, copiedAssets, usedEntryNames) ?? string.Empty;
                data.UpdateConfig.CauHinhCapNhatLauncher.AnhTienTrinhPath = RewriteAssetPath(data.UpdateConfig.CauHinhCapNhatLauncher.AnhTienTrinhPath, projectDirectory, archive, copiedAssets, usedEntryNames) ?? string.Empty;
            }
        }

        /// <summary>
        /// Rooted paths are used directly. A relative path is tried first against the loaded
        /// project folder (the field, which for ZIP projects is the extraction folder). If no file
        /// exists there, it is resolved against the save directory passed in. Returns null when a
        /// path can't be normalized.
        /// </summary>
        private string? ResolveArchiveSourcePath(string assetPath, string projectDirectory)
        {
            try
            {
                if (Path.IsPathRooted(assetPath))
                    return Path.GetFullPath(assetPath);

                if (!string.IsNullOrWhiteSpace(this.projectDirectory))
                {
                    var fromCurrentProject = Path.GetFullPath(Path.Combine(this.projectDirectory, assetPath));
                    if (File.Exists(fromCurrentProject))
                        return fromCurrentProject;
                }

                return Path.GetFullPath(Path.Combine(projectDirectory, assetPath));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the path unchanged when it is blank or when no file exists at the resolved
        /// source. Sources are matched ignoring case, so two references to the same file share one
        /// entry.
        /// </summary>
        private string? RewriteAssetPath(
            string? assetPath,
            string projectDirectory,
            System.IO.Compression.ZipArchive archive,
            Dictionary<string, string> copiedAssets,
            HashSet<string> usedEntryNames)
        {
            if (string.IsNullOrWhiteSpace(assetPath)) return assetPath;
            var sourcePath = ResolveArchiveSourcePath(assetPath, projectDirectory);
            if (string.IsNullOrWhiteSpace(sourcePath) || !File.Exists(sourcePath)) return assetPath;
            if (copiedAssets.TryGetValue(sourcePath, out var existingEntry)) return existingEntry;
            var entryName = CreateAssetEntryName(sourcePath, usedEntryNames);
            archive.CreateEntryFromFile(sourcePath, entryName, System.IO.Compression.CompressionLevel.Optimal);
            copiedAssets[sourcePath] = entryName;
            return entryName;
        }

        /// <summary>
        /// Builds an entry name under the StringTable.Fl() prefix, comparing names ignoring case.
        /// Runs of invalid file-name characters collapse to one join text and leading or trailing
        /// runs drop out; a blank result gets a GUID. On a clash a counter goes between name and
        /// extension, so a second, different bg.png gets bg, the separator, 1 and .png, and a third
        /// gets 2.
        /// </summary>
        private static string CreateAssetEntryName(string sourcePath, HashSet<string> usedEntryNames)
        {
            var fileName = Path.GetFileName(sourcePath);
            var safeName = string.Join(StringTable.afW(), fileName.Split(Path.GetInvalidFileNameChars(), StringSplitOptions.RemoveEmptyEntries));
            if (string.IsNullOrWhiteSpace(safeName))
                safeName = string.Concat(StringTable.afw(), Guid.NewGuid().ToString(StringTable.Fe()));

            var name = Path.GetFileNameWithoutExtension(safeName);
            var extension = Path.GetExtension(safeName);
            var candidate = string.Concat(StringTable.Fl(), safeName);
            var suffix = 1;
            while (!usedEntryNames.Add(candidate))
            {
                candidate = $"{StringTable.Fl()}{name}{StringTable.afX()}{suffix++}{extension}";
            }
            return candidate;
        }

        /// <summary>
        /// True when any of the six image, progress or sound paths is set; the executable and link
        /// fields aren't counted.
        /// </summary>
        private static bool HasAssetPath(LauncherEditor.LauncherElementData item)
        {
            return !string.IsNullOrWhiteSpace(item.ImagePath)
                || !string.IsNullOrWhiteSpace(item.HoverImagePath)
                || !string.IsNullOrWhiteSpace(item.PressedImagePath)
                || !string.IsNullOrWhiteSpace(item.SoundPath)
                || !string.IsNullOrWhiteSpace(item.ProgressTrackImagePath)
                || !string.IsNullOrWhiteSpace(item.ProgressFillImagePath);
        }

        /// <summary>
        /// Copies assets into a folder beside the given file, named from the file name plus a table
        /// suffix, and rewrites each path to one relative to that folder. Only elements with an
        /// asset path are visited. The update config paths, LauncherExeIconPath included, are
        /// handled only when CauHinhCapNhatLauncher is non-null.
        /// </summary>
        private static void CopyStandaloneProjectAssets(string filePath, LauncherEditor.LauncherProjectFile data)
        {
            var projectDirectory = Path.GetDirectoryName(filePath);
            if (string.IsNullOrWhiteSpace(projectDirectory)) return;

            var assetsFolderName = string.Concat(Path.GetFileNameWithoutExtension(filePath), StringTable.aGo());
            var assetsDirectory = Path.Combine(projectDirectory, assetsFolderName);
            Directory.CreateDirectory(assetsDirectory);

            foreach (var item in data.Elements.Concat(data.SettingsElements).Where(HasAssetPath))
            {
                item.ImagePath = CopyPluginAsset(item.ImagePath, projectDirectory, assetsDirectory, assetsFolderName);
                item.HoverImagePath = CopyPluginAsset(item.HoverImagePath, projectDirectory, assetsDirectory, assetsFolderName);
                item.PressedImagePath = CopyPluginAsset(item.PressedImagePath, projectDirectory, assetsDirectory, assetsFolderName);
                item.SoundPath = CopyPluginAsset(item.SoundPath, projectDirectory, assetsDirectory, assetsFolderName);
                item.ProgressTrackImagePath = CopyPluginAsset(item.ProgressTrackImagePath, projectDirectory, assetsDirectory, assetsFolderName);
                item.ProgressFillImagePath = CopyPluginAsset(item.ProgressFillImagePath, projectDirectory, assetsDirectory, assetsFolderName);
            }

            if (data.UpdateConfig.CauHinhCapNhatLauncher != null)
            {
                data.UpdateConfig.LauncherExeIconPath = CopyPluginAsset(data.UpdateConfig.LauncherExeIconPath, projectDirectory, assetsDirectory, assetsFolderName) ?? string.Empty;
                data.UpdateConfig.CauHinhCapNhatLauncher.AnhNenPath = CopyPluginAsset(data.UpdateConfig.CauHinhCapNhatLauncher.AnhNenPath, projectDirectory, assetsDirectory, assetsFolderName) ?? string.Empty;
                data.UpdateConfig.CauHinhCapNhatLauncher.IconPath = CopyPluginAsset(data.UpdateConfig.CauHinhCapNhatLauncher.IconPath, projectDirectory, assetsDirectory, assetsFolderName) ?? string.Empty;
                data.UpdateConfig.CauHinhCapNhatLauncher.ExeIconPath = CopyPluginAsset(data.UpdateConfig.CauHinhCapNhatLauncher.ExeIconPath, projectDirectory, assetsDirectory, assetsFolderName) ?? string.Empty;
                data.UpdateConfig.CauHinhCapNhatLauncher.AnhNenTrackPath = CopyPluginAsset(data.UpdateConfig.CauHinhCapNhatLauncher.AnhNenTrackPath, projectDirectory, assetsDirectory, assetsFolderName) ?? string.Empty;
                data.UpdateConfig.CauHinhCapNhatLauncher.AnhTienTrinhPath = CopyPluginAsset(data.UpdateConfig.CauHinhCapNhatLauncher.AnhTienTrinhPath, projectDirectory, assetsDirectory, assetsFolderName) ?? string.Empty;
            }
        }

        /// <summary>
        /// Copies one existing file into the assets folder under its own name and returns the
        /// folder name joined with that file name. Relative inputs resolve against
        /// projectDirectory, and blank inputs or missing files return the input. Copies overwrite,
        /// so two sources with the same file name end up as one file holding the later copy; a
        /// source already at the target isn't copied onto itself.
        /// </summary>
        private static string? CopyPluginAsset(string? assetPath, string projectDirectory, string assetsDirectory, string assetsFolderName)
        {
            if (string.IsNullOrWhiteSpace(assetPath)) return assetPath;
            var sourcePath = assetPath;
            if (!Path.IsPathRooted(sourcePath))
                sourcePath = Path.GetFullPath(Path.Combine(projectDirectory, sourcePath));
            if (!File.Exists(sourcePath)) return assetPath;

            var fileName = Path.GetFileName(sourcePath);
            var targetPath = Path.Combine(assetsDirectory, fileName);
            if (!string.Equals(sourcePath, targetPath, StringComparison.OrdinalIgnoreCase))
                File.Copy(sourcePath, targetPath, true);
            return Path.Combine(assetsFolderName, fileName);
        }

        /// <summary>
        /// Builds a widget for one element: it resolves paths on the passed data first, as
        /// ApplyProject does, then builds the widget.
        /// </summary>
        public System.Windows.FrameworkElement CreateCanvasElement(LauncherEditor.LauncherElementData data)
        {
            ResolveAssetPaths(data);
            ResolveSoundAssetPath(data);
            return CreateElementFromData(data);
        }

        private LauncherEditor.LauncherElementData RefreshElementData(System.Windows.FrameworkElement element)
        {
            // Tách dữ liệu mượt ra khỏi state model, đặc biệt phần text/style đang được ghi trực tiếp lên FrameworkElement.
            var data = LauncherEditor.LauncherElementDataExtensions.CloneElementData((LauncherEditor.LauncherElementData)element.Tag);
            // Position and size come from the widget, since dragging and resizing change the
            // widget rather than the tag; values that were never set read back as NaN.
            data.X = System.Windows.Controls.Canvas.GetLeft(element);
            data.Y = System.Windows.Controls.Canvas.GetTop(element);
            data.Width = element.Width;
            data.Height = element.Height;
            data.RotationAngle = MainWindow.GetRotation(element);
            var tagData = element.Tag as LauncherEditor.LauncherElementData;

            // The branches are tested in order and only the first match runs, so a widget shape
            // that fits an earlier test never reaches a later one.
            if (tagData is { Type: LauncherEditor.LauncherElementType.Input or LauncherEditor.LauncherElementType.Button }
                && element is System.Windows.Controls.Border borderText
                && borderText.Child is System.Windows.Controls.TextBlock textBlock)
            {
                data.Text = textBlock.Text;
                data.FontSize = textBlock.FontSize;
                data.Foreground = ToHex(textBlock.Foreground);
                data.FontFamily = textBlock.FontFamily.Source;
                data.FontStyleKey = ToFontStyleKey(textBlock.FontWeight, textBlock.FontStyle);
                data.TextAlignment = textBlock.HorizontalAlignment.ToString();
                // ToHex gives null for non-solid brushes, so the stored value is kept.
                data.Background = ToHex(borderText.Background) ?? tagData.Background;
                data.CornerRadius = borderText.CornerRadius.TopLeft;
            }
            else if (tagData is { Type: LauncherEditor.LauncherElementType.Input or LauncherEditor.LauncherElementType.Button }
                && element is System.Windows.Controls.CheckBox checkBox)
            {
                data.IsChecked = checkBox.IsChecked.GetValueOrDefault();
                if (checkBox.Content is System.Windows.Controls.TextBlock contentText)
                {
                    data.Text = contentText.Text;
                    data.FontSize = contentText.FontSize;
                    data.Foreground = ToHex(contentText.Foreground);
                    data.FontFamily = contentText.FontFamily.Source;
                    data.FontStyleKey = ToFontStyleKey(contentText.FontWeight, contentText.FontStyle);
                    data.TextAlignment = contentText.HorizontalAlignment.ToString();
                }
            }
            else if (tagData is { Type: LauncherEditor.LauncherElementType.Input or LauncherEditor.LauncherElementType.Button }
                && element is System.Windows.Controls.ComboBox launcherCombo)
            {
                // Items are joined with '|' and blank ones dropped; items A, an empty one and B
                // are stored as A|B.
                data.SelectOptions = string.Join('|', launcherCombo.Items.OfType<object>().Select(item => item?.ToString()).Where(text => !string.IsNullOrWhiteSpace(text)));
            }
            else if (
                tagData is { Type: LauncherEditor.LauncherElementType.Input }
                && TryGetInputTextBox(element, out var currentInput) && currentInput is not null)
            {
                data.Text = currentInput.Text;
                data.FontSize = currentInput.FontSize;
                data.Foreground = ToHex(currentInput.Foreground) ?? tagData.Foreground;
                data.FontFamily = currentInput.FontFamily.Source;
            }
            else if (element is System.Windows.Controls.Border borderImage
                && borderImage.Child is System.Windows.Controls.Image
                && data.Type == LauncherEditor.LauncherElementType.Text)
            {
                // A Text element shown as a rendered bitmap only updates background and corner
                // radius; its text and style keep their stored values.
                data.Background = ToHex(borderImage.Background);
                data.CornerRadius = borderImage.CornerRadius.TopLeft;
            }
            else if (element is System.Windows.Controls.Border border
                && border.Child is System.Windows.Controls.TextBlock imageOnlyText)
            {
                // For Text elements the label shows case-changed or placeholder text and a
                // computed brush, so Text and Foreground keep their stored values.
                if (data.Type != LauncherEditor.LauncherElementType.Text)
                    data.Text = imageOnlyText.Text;
                data.FontSize = imageOnlyText.FontSize;
                data.Foreground = data.Type == LauncherEditor.LauncherElementType.Text ? data.Foreground : ToHex(imageOnlyText.Foreground);
                data.FontFamily = imageOnlyText.FontFamily.Source;
                data.FontStyleKey = ToFontStyleKey(imageOnlyText.FontWeight, imageOnlyText.FontStyle);
                data.TextAlignment = imageOnlyText.TextAlignment.ToString();
                data.Background = ToHex(border.Background);
                data.CornerRadius = border.CornerRadius.TopLeft;
                // Background elements store their border brush as Foreground.
                if (data.Type == LauncherEditor.LauncherElementType.Background)
                    data.Foreground = ToHex(border.BorderBrush) ?? data.Foreground;
            }
            else if (element is System.Windows.Controls.Border frameBorder && data.Type == LauncherEditor.LauncherElementType.Background)
            {
                data.Background = ToHex(frameBorder.Background) ?? data.Background;
                data.Foreground = ToHex(frameBorder.BorderBrush) ?? data.Foreground;
                // Only the left side of the border thickness is read.
                data.FrameBorderThickness = frameBorder.BorderThickness.Left;
            }
            else if (element is System.Windows.Controls.Button button)
            {
                // A plain Button stores the string form of its content as Text.
                data.Text = button.Content?.ToString();
                data.Background = ToHex(button.Background);
                data.Foreground = ToHex(button.Foreground);
            }
            else if (element is System.Windows.Controls.Border buttonOrBackgroundHost
                && buttonOrBackgroundHost.Child is System.Windows.Controls.Border innerVisualHost)
            {
                // Only the inner border's background is read for this nested shape.
                data.Background = ToHex(innerVisualHost.Background);
            }
            else if (tagData is { Type: LauncherEditor.LauncherElementType.Sound } soundData)
            {
                // Sound and website settings are taken from the tag data rather than from the
                // placeholder widget.
                data.SoundPath = soundData.SoundPath;
                data.SoundEmbeddedAssetKey = soundData.SoundEmbeddedAssetKey;
                data.SoundMode = soundData.SoundMode;
                data.AutoPlaySound = soundData.AutoPlaySound;
                data.LoopSound = soundData.LoopSound;
                data.ShowSoundToggle = soundData.ShowSoundToggle;
                data.SoundToggleText = soundData.SoundToggleText;
                data.Volume = soundData.Volume;
            }
            else if (tagData is { Type: LauncherEditor.LauncherElementType.Website } websiteData)
            {
                data.WebsiteUrl = websiteData.WebsiteUrl;
                data.WebsiteMode = websiteData.WebsiteMode;
            }

            return data;
        }

        private System.Windows.FrameworkElement CreateElementFromData(LauncherEditor.LauncherElementData data)
        {
            // Khóa mapping giữa một element type và widget WPF cụ thể để khi mở lại project có thể khôi phục đúng các thuộc tính đã lưu.
            NormalizeMediaPlayback(data);
            // Unknown types fall back to a text widget; builders such as CreateInputElement may
            // change fields on data before the tag copy below is made.
            var visual = data.Type switch
            {
                LauncherEditor.LauncherElementType.Background => CreateImageElement(data),
                LauncherEditor.LauncherElementType.Logo => CreateImageElement(data),
                LauncherEditor.LauncherElementType.Image => CreateImageElement(data),
                LauncherEditor.LauncherElementType.Text => CreateTextElement(data),
                LauncherEditor.LauncherElementType.Input => CreateInputElement(data),
                LauncherEditor.LauncherElementType.Button or LauncherEditor.LauncherElementType.ButtonGroup => CreateButtonElement(data),
                LauncherEditor.LauncherElementType.Progress => CreateProgressElement(data),
                LauncherEditor.LauncherElementType.Sound => CreateSoundElement(data),
                LauncherEditor.LauncherElementType.Website => CreateWebsiteElement(data),
                _ => CreateTextElement(data)
            };
            // The tag is set after the builder has run, so fields a builder changed are stored
            // with the widget.
            visual.Tag = LauncherEditor.LauncherElementDataExtensions.CloneElementData(data);
            _host.PlaceNewElement(visual, data.X, data.Y, data.Width, data.Height);
            _host.AttachElementHandlers(visual);
            // Only Text elements are animated, and only after the widget has been placed.
            if (data.Type == LauncherEditor.LauncherElementType.Text)
                ElementAnimator.Animate(visual, data.TextMotionStyle, data.TextMotionSpeed);
            return visual;
        }

        /// <summary>
        /// For the two media kinds, an empty chroma key mode is set to the table default and
        /// auto-detection is turned off. A mode that is already set is left alone, and other kinds
        /// are untouched. It runs before the widget is built so the media control sees the
        /// filled-in mode.
        /// </summary>
        private static void NormalizeMediaPlayback(LauncherEditor.LauncherElementData data)
        {
            var kind = LauncherEditor.ImageTool.NormalizeMediaKind(data);
            var isMediaFrame = kind == StringTable.GL()
                || kind == StringTable.Gl();
            if (!isMediaFrame)
                return;

            if (string.IsNullOrWhiteSpace(data.FrameChromaKeyMode))
            {
                data.FrameChromaKeyMode = StringTable.BP();
                data.MediaAutoDetectChroma = false;
            }
        }

        /// <summary>
        /// Three outcomes: a Background with no image becomes an empty styled border frame; the two
        /// media kinds become a chroma-key video control at least 10 by 10; everything else becomes
        /// an Image stretched to fill. The image path must already be absolute, and a missing file
        /// leaves the image empty instead of failing.
        /// </summary>
        private static System.Windows.FrameworkElement CreateImageElement(LauncherEditor.LauncherElementData data)
        {
            if (data.Type == LauncherEditor.LauncherElementType.Background
                && string.IsNullOrWhiteSpace(data.ImagePath))
            {
                var emptyFrame = new System.Windows.Controls.Border();
                ElementPropertyPanel.ApplyVisualStyle(emptyFrame, data);
                return emptyFrame;
            }

            var kind = LauncherEditor.ImageTool.NormalizeMediaKind(data);
            if (kind == StringTable.GL()
                || kind == StringTable.Gl())
            {
                var chromaVideo = new LauncherEditor.ChromaKeyVideoControl
                {
                    Width = Math.Max(10, data.Width),
                    Height = Math.Max(10, data.Height),
                };
                chromaVideo.Apply(data, null);
                return chromaVideo;
            }

            var image = new System.Windows.Controls.Image { Stretch = System.Windows.Media.Stretch.Fill };
            if (!string.IsNullOrWhiteSpace(data.ImagePath) && File.Exists(data.ImagePath))
                image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(data.ImagePath));
            return image;
        }

        /// <summary>
        /// Motion effects come first, then rendered text effects as a bitmap, then a plain label.
        /// Each result sits in a transparent Border, the shape RefreshElementData reads back. Blank
        /// text shows localized placeholder text, which is not saved back for Text elements.
        /// </summary>
        private System.Windows.FrameworkElement CreateTextElement(LauncherEditor.LauncherElementData data)
        {
            if (TextEffectBuilder.IsMotionEnabled(data))
            {
                return new System.Windows.Controls.Border
                {
                    Background = System.Windows.Media.Brushes.Transparent,
                    Child = TextEffectBuilder.BuildTextEffectElement(data)
                };
            }
            if (TextEffectRenderer.NeedsTextEffects(data))
            {
                return new System.Windows.Controls.Border
                {
                    Background = System.Windows.Media.Brushes.Transparent,
                    Child = new System.Windows.Controls.Image
                    {
                        Source = TextEffectRenderer.RenderTextBitmap(data),
                        Stretch = System.Windows.Media.Stretch.Uniform,
                        SnapsToDevicePixels = true
                    }
                };
            }
            var previewText = string.IsNullOrWhiteSpace(data.Text)
                ? _host.GetAppSettings().GetText(StringTable.hH(), _host.GetCurrentLanguage())
                : data.Text;
            return new System.Windows.Controls.Border
            {
                Background = System.Windows.Media.Brushes.Transparent,
                Child = CreateTextLabel(data, previewText)
            };
        }

        /// <summary>
        /// A font size of zero or less defaults to 24, and the line height is that size times the
        /// spacing factor, so size 0 with a factor of 1.5 gives 36. A width of zero or less stays
        /// automatic (NaN), and wrapping is off. Opacity is the clamped percent over 100, so a
        /// clamped 80 gives 0.8.
        /// </summary>
        private static System.Windows.Controls.TextBlock CreateTextLabel(
            LauncherEditor.LauncherElementData data,
            string previewText)
        {
            var borderOrElement = new System.Windows.Controls.TextBlock
            {
                Text = TextStyles.ChangeCase(previewText, data.TextCaseMode),
                Width = data.Width > 0 ? data.Width : double.NaN,
                FontSize = data.FontSize <= 0 ? 24 : data.FontSize,
                FontFamily = new System.Windows.Media.FontFamily(
                    string.IsNullOrWhiteSpace(data.FontFamily)
                        ? StringTable.aGP()
                        : data.FontFamily),
                FontWeight = GetFontWeightAndStyle(data.FontStyleKey).FontWeight,
                FontStyle = GetFontWeightAndStyle(data.FontStyleKey).FontStyle,
                Foreground = TextStyles.GetTextBrush(data),
                TextAlignment = TextStyles.ToTextAlignment(data.TextAlignment),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                TextWrapping = System.Windows.TextWrapping.NoWrap,
                Opacity = TextStyles.ClampPercent(data.TextOpacity) / 100.0,
                LineHeight = (data.FontSize <= 0 ? 24 : data.FontSize) * TextStyles.ToMinimumLineHeight(data.TextLineSpacing),
                LineStackingStrategy = System.Windows.LineStackingStrategy.BlockLineHeight
            };
            TextStyles.ApplyTextDecoration(borderOrElement, data.TextDecorationStyle);
            BlurEffectApplier.ApplyBlur(borderOrElement, data.TextBlurRadius);
            return borderOrElement;
        }

        /// <summary>
        /// Input elements are built as buttons. These three fields are forced on the passed data,
        /// and CreateElementFromData then stores them in the tag.
        /// </summary>
        private static System.Windows.FrameworkElement CreateInputElement(LauncherEditor.LauncherElementData data)
        {
            data.ButtonKind = StringTable.Bv();
            data.ButtonVisualSource = StringTable.ba();
            data.UseImageBackground = false;
            return LauncherEditor.ButtonElementFactory.Create(data);
        }

        /// <summary>
        /// Accepts a TextBox directly or one wrapped as a Border's child; anything else returns
        /// false with a null box.
        /// </summary>
        private static bool TryGetInputTextBox(System.Windows.FrameworkElement element, out System.Windows.Controls.TextBox? textBox)
        {
            if (element is System.Windows.Controls.TextBox directTextBox)
            {
                textBox = directTextBox;
                return true;
            }
            if (element is System.Windows.Controls.Border { Child: System.Windows.Controls.TextBox wrappedTextBox })
            {
                textBox = wrappedTextBox;
                return true;
            }

            textBox = null;
            return false;
        }

        private static System.Windows.FrameworkElement CreateButtonElement(LauncherEditor.LauncherElementData data)
        {
            return LauncherEditor.ButtonElementFactory.Create(data);
        }

        private static System.Windows.Controls.Border CreateProgressElement(LauncherEditor.LauncherElementData data)
        {
            return LauncherEditor.ProgressElementFactory.CreateProgressElement(data);
        }

        /// <summary>
        /// Design-canvas placeholder: a dark rounded box with a localized label. When
        /// ShowSoundToggle is set it shows a checkbox with the toggle text instead, or a localized
        /// default. The checkbox isn't hit-testable, so clicking it doesn't toggle it in the
        /// editor.
        /// </summary>
        private System.Windows.FrameworkElement CreateSoundElement(LauncherEditor.LauncherElementData data)
        {
            var host = new System.Windows.Controls.Border
            {
                Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(28, 28, 32)),
                BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(94, 129, 244)),
                BorderThickness = new System.Windows.Thickness(1),
                CornerRadius = new System.Windows.CornerRadius(6)
            };

            System.Windows.FrameworkElement content;
            if (!data.ShowSoundToggle)
            {
                content = new System.Windows.Controls.TextBlock
                {
                    Text = _host.GetAppSettings().GetText(StringTable.wM(), _host.GetCurrentLanguage()),
                    Foreground = System.Windows.Media.Brushes.White,
                    FontSize = 12,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    Margin = new System.Windows.Thickness(8, 4, 8, 4),
                    TextWrapping = System.Windows.TextWrapping.Wrap
                };
            }
            else
            {
                content = new System.Windows.Controls.CheckBox
                {
                    Content = string.IsNullOrWhiteSpace(data.SoundToggleText)
                        ? _host.GetAppSettings().GetText(StringTable.wJ(), _host.GetCurrentLanguage())
                        : data.SoundToggleText,
                    Foreground = System.Windows.Media.Brushes.White,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    Margin = new System.Windows.Thickness(12, 0, 12, 0),
                    IsHitTestVisible = false
                };
            }
            host.Child = content;

            return host;
        }

        /// <summary>
        /// Placeholder that shows the URL, or the table default when the URL is blank; no page is
        /// loaded.
        /// </summary>
        private static System.Windows.FrameworkElement CreateWebsiteElement(LauncherEditor.LauncherElementData data)
        {
            var label = new System.Windows.Controls.TextBlock
            {
                Text = string.IsNullOrWhiteSpace(data.WebsiteUrl) ? StringTable.Jk() : data.WebsiteUrl,
                Foreground = System.Windows.Media.Brushes.White,
                FontSize = 14,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                TextWrapping = System.Windows.TextWrapping.Wrap,
                Margin = new System.Windows.Thickness(8)
            };

            var border = new System.Windows.Controls.Border
            {
                Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(18, 18, 20)),
                BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(14, 139, 216)),
                BorderThickness = new System.Windows.Thickness(1),
                CornerRadius = new System.Windows.CornerRadius(6),
                Child = label
            };

            return border;
        }

        /// <summary>
        /// Only solid brushes convert, to WPF's #AARRGGBB text. Any other brush, or null, gives
        /// null, which several callers replace with the stored value.
        /// </summary>
        private static string? ToHex(System.Windows.Media.Brush? brush)
        {
            if (brush is not System.Windows.Media.SolidColorBrush solid) return null;
            return solid.Color.ToString();
        }

        /// <summary>
        /// Bold together with italic is checked first so it gets its own key; any weight other than
        /// Bold maps as not bold.
        /// </summary>
        private static string ToFontStyleKey(System.Windows.FontWeight weight, System.Windows.FontStyle style)
        {
            if (weight == System.Windows.FontWeights.Bold && style == System.Windows.FontStyles.Italic) return StringTable.CN();
            if (weight == System.Windows.FontWeights.Bold) return StringTable.Cm();
            if (style == System.Windows.FontStyles.Italic) return StringTable.Cn();
            return StringTable.Lh();
        }

        /// <summary>
        /// Inverse of ToFontStyleKey. An unknown or null key gives normal weight and style, and
        /// each of the four keys maps back to itself through ToFontStyleKey.
        /// </summary>
        private static (System.Windows.FontWeight FontWeight, System.Windows.FontStyle FontStyle) GetFontWeightAndStyle(string? key)
        {
            return key switch
            {
                var value when value == StringTable.Cm() => (System.Windows.FontWeights.Bold, System.Windows.FontStyles.Normal),
                var value when value == StringTable.Cn() => (System.Windows.FontWeights.Normal, System.Windows.FontStyles.Italic),
                var value when value == StringTable.CN() => (System.Windows.FontWeights.Bold, System.Windows.FontStyles.Italic),
                _ => (System.Windows.FontWeights.Normal, System.Windows.FontStyles.Normal)
            };
        }
    }
}
