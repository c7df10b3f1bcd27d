/*
 * Converts between the editor window's WPF canvases and a serializable LauncherProjectFile, and
 * saves or opens projects as either plain JSON or a zip package that holds project.json plus
 * copies of the asset files it references. BuildProject takes a cloned snapshot of the window's
 * surface lists. Save passes that snapshot to SavePackagedProject, which rewrites asset paths into
 * archive entry names and replaces the target file. Open sniffs the leading bytes, extracts
 * packages to a fresh temp folder, deserializes, and LoadProject rebuilds the canvas through
 * CreateElement. _currentProjectDirectory is shared state: it anchors relative asset paths on load
 * and is searched first for asset sources on save, so Open sets it before calling LoadProject.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LauncherEditor
{
    /// <summary>
    /// Every public method reads or changes the MainWindow passed in, including its canvas
    /// children, which are WPF objects, so calls belong on that window's dispatcher thread.
    /// </summary>
    public sealed class LauncherProjectService
    {
        private const string PackagedProjectEntryName = "project.json";
        private const string PackagedAssetDirectoryName = "assets";
        /// <summary>
        /// Archive entry names use '/' as the separator; ExtractPackagedProject swaps it for the
        /// platform separator when writing files back to disk.
        /// </summary>
        private const string PackagedAssetEntryPrefix = PackagedAssetDirectoryName + "/";
        /// <summary>
        /// Shared by reading and writing; enums are stored by member name, so renaming an enum
        /// member stops older project files from loading.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            WriteIndented = true,
            Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() }
        };
        private readonly MainWindow _window;
        /// <summary>
        /// Base folder for relative asset paths. Save sets it to the package file's folder, Open
        /// sets it to the extraction folder or the JSON file's folder, and while it is null or
        /// blank every path resolver returns its input unchanged.
        /// </summary>
        private string _currentProjectDirectory;
        /// <summary>
        /// Temp folder holding the extracted package that is currently open, or null; it is
        /// replaced and deleted only after another package has been read successfully.
        /// </summary>
        private string _currentPackageDirectory;

        public LauncherProjectService(MainWindow window)
        {
            _window = window;
        }

        /// <summary>
        /// Set by Save and Open. After Save it holds the built project whose asset fields were
        /// already rewritten to archive entry names such as assets/logo.png, because packaging
        /// changes the object in place.
        /// </summary>
        public LauncherProjectFile CurrentProject { get; private set; }

        /// <summary>
        /// Clones both surface lists so later changes to the project, such as path rewriting during
        /// packaging, never reach the window's own element lists. When refreshUpdateSignature is
        /// false the update config is cloned as it is, or a default one is used when null.
        /// </summary>
        public LauncherProjectFile BuildProject(LauncherEditorContext context, UpdateConfigData updateConfig, bool refreshUpdateSignature = true)
        {
            // Pushes any pending edits on the active canvas into the surface lists before they are
            // read; without this the most recent changes would be missing from the saved file.
            _window.SyncCurrentEditingSurface();
            var allElements = _window.LauncherSurfaceElements.Select(item => item.Clone()).ToList();
            // Launcher export-frame elements leave the element list but stay in allElements, which
            // is what ResolveExportBounds searches. Settings frames are not filtered out here.
            var elements = allElements.Where(item => !IsLauncherArtboardFrame(item)).ToList();
            var settingsElements = _window.SettingsSurfaceElements.Select(item => item.Clone()).ToList();
            SettingsControlNormalizer.NormalizeSettingsElements(settingsElements);
            // Bounds are computed from allElements so that Background mode can still find the
            // launcher's ExportFrame element after it has been dropped from the saved list.
            var launcherExportBounds = ResolveExportBounds(
                allElements,
                _window.LauncherExportSizeMode,
                _window.LauncherExportX,
                _window.LauncherExportY,
                _window.LauncherExportWidth,
                _window.LauncherExportHeight,
                _window.LauncherSurfaceWidth,
                _window.LauncherSurfaceHeight);
            var settingsExportBounds = ResolveExportBounds(
                settingsElements,
                _window.SettingsExportSizeMode,
                _window.SettingsExportX,
                _window.SettingsExportY,
                _window.SettingsExportWidth,
                _window.SettingsExportHeight,
                _window.SettingsSurfaceWidth,
                _window.SettingsSurfaceHeight);
            var project = new LauncherProjectFile
            {
                ToolVersion = context.ToolVersion,
                Server = context.Server,
                Language = context.Language,
                UpdateConfig = refreshUpdateSignature
                    ? UpdateManifestService.WithLatestSignature(updateConfig)
                    : (updateConfig ?? new UpdateConfigData()).Clone(),
                CanvasWidth = _window.LauncherSurfaceWidth,
                CanvasHeight = _window.LauncherSurfaceHeight,
                LauncherExportSizeMode = _window.LauncherExportSizeMode,
                LauncherExportWidth = launcherExportBounds.Width,
                LauncherExportHeight = launcherExportBounds.Height,
                LauncherExportX = launcherExportBounds.X,
                LauncherExportY = launcherExportBounds.Y,
                Elements = elements,
                SettingsCanvasWidth = _window.SettingsSurfaceWidth,
                SettingsCanvasHeight = _window.SettingsSurfaceHeight,
                SettingsExportSizeMode = _window.SettingsExportSizeMode,
                SettingsExportWidth = settingsExportBounds.Width,
                SettingsExportHeight = settingsExportBounds.Height,
                SettingsExportX = settingsExportBounds.X,
                SettingsExportY = settingsExportBounds.Y,
                SettingsElements = settingsElements
            };
            // LoadProject runs the same normalizers, so files written here and files opened from
            // disk end up in the same form.
            project.UpdateConfig.NormalizeUpdateServers();
            ServerButtonIndexNormalizer.NormalizeProject(project);
            return project;
        }

        /// <summary>
        /// Produces the export rectangle. When the mode is anything other than Background (compared
        /// without regard to case), the stored rectangle is used, and a non-positive width or
        /// height takes the surface size: for example width 0 with fallback 1280 gives 1280. In
        /// Background mode the first ExportFrame Background element with a positive size sets the
        /// rectangle exactly; a frame at (100, 50) sized 800×600 yields Rect(100, 50, 800, 600)
        /// whatever the stored values are. When no such frame exists it falls back to the
        /// non-Background rule.
        /// </summary>
        private static Rect ResolveExportBounds(
            IReadOnlyList<LauncherElementData> elements,
            string mode,
            double currentX,
            double currentY,
            double currentWidth,
            double currentHeight,
            double fallbackWidth,
            double fallbackHeight)
        {
            if (!string.Equals(mode, "Background", StringComparison.OrdinalIgnoreCase))
            {
                return new Rect(
                    currentX,
                    currentY,
                    currentWidth > 0 ? currentWidth : fallbackWidth,
                    currentHeight > 0 ? currentHeight : fallbackHeight);
            }

            // The text match is exact and case-sensitive, and a frame with zero or negative size
            // is ignored; when several frames qualify, the first in list order wins.
            var frame = elements.FirstOrDefault(item =>
                item.Type == LauncherElementType.Background &&
                item.Width > 0 &&
                item.Height > 0 &&
                string.Equals(item.Text, "ExportFrame", StringComparison.Ordinal));
            return frame is null
                ? new Rect(
                    currentX,
                    currentY,
                    currentWidth > 0 ? currentWidth : fallbackWidth,
                    currentHeight > 0 ? currentHeight : fallbackHeight)
                : new Rect(frame.X, frame.Y, frame.Width, frame.Height);
        }

        /// <summary>
        /// Unlike the frame search in ResolveExportBounds there is no size check here, so a
        /// zero-sized ExportFrame is still removed from the saved elements even though it can never
        /// supply bounds.
        /// </summary>
        private static bool IsLauncherArtboardFrame(LauncherElementData item)
        {
            return item.Type == LauncherElementType.Background &&
                   string.Equals(item.Text, "ExportFrame", StringComparison.Ordinal);
        }

        /// <summary>
        /// Builds data for every canvas child tagged with element data. The artboard frame sorts
        /// first with key 0, elements with a positive LayerIndex follow in ascending order, and the
        /// rest get int.MaxValue and go last. OrderBy is stable, so ties keep their canvas order:
        /// layers 3, 0, 1 come out as 1, 3, 0.
        /// </summary>
        public List<LauncherElementData> CaptureEditorElements()
        {
            return _window.EditorCanvas.Children
                .OfType<FrameworkElement>()
                .Where(element => element.Tag is LauncherElementData)
                .OrderBy(element =>
                {
                    if (MainWindow.IsArtboardFrameElement(element))
                    {
                        return 0;
                    }

                    return element.Tag is LauncherElementData data && data.LayerIndex > 0
                        ? data.LayerIndex
                        : int.MaxValue;
                })
                .Select(CreateElementData)
                .ToList();
        }

        /// <summary>
        /// Order matters here. Normalization and the surface caches come first. Settings paths are
        /// resolved before the settings design is stored, and the canvas is cleared and resized
        /// before launcher elements are added. Relative paths resolve only if
        /// _currentProjectDirectory was already set, which Open does before it calls this method.
        /// </summary>
        public void LoadProject(LauncherProjectFile project)
        {
            CurrentProject = project;
            // An older or hand-edited file may have no update config; a default one is created so
            // the normalizers below always get an object.
            project.UpdateConfig ??= new UpdateConfigData();
            project.UpdateConfig.NormalizeUpdateServers();
            ServerButtonIndexNormalizer.NormalizeProject(project);
            SettingsControlNormalizer.NormalizeProject(project);
            _window.SetLoadedSurfaceCaches(project);
            foreach (var loadedSettingsElement in project.SettingsElements)
            {
                ResolveImagePath(loadedSettingsElement);
                ResolveSoundPath(loadedSettingsElement);
            }
            // A non-positive settings canvas size falls back to 420×390, and a missing settings
            // list is stored as an empty one.
            _window.SaveSettingsSurfaceDesign(
                project.SettingsCanvasWidth <= 0 ? 420 : project.SettingsCanvasWidth,
                project.SettingsCanvasHeight <= 0 ? 390 : project.SettingsCanvasHeight,
                project.SettingsElements ?? new List<LauncherElementData>());
            // A non-positive export size falls back to the settings canvas size that was stored in
            // the file, not to the 420×390 default above.
            _window.SetSettingsExportSize(
                project.SettingsExportSizeMode,
                project.SettingsExportWidth > 0 ? project.SettingsExportWidth : project.SettingsCanvasWidth,
                project.SettingsExportHeight > 0 ? project.SettingsExportHeight : project.SettingsCanvasHeight);
            // The selection is cleared together with the children so it never points at an element
            // that has been removed from the canvas.
            _window.EditorCanvas.Children.Clear();
            _window.SelectedElement = null;
            // A non-positive launcher canvas size falls back to 1280×720.
            _window.ApplyCanvasResolution(
                project.CanvasWidth <= 0 ? 1280 : project.CanvasWidth,
                project.CanvasHeight <= 0 ? 720 : project.CanvasHeight);
            foreach (var data in project.Elements)
            {
                // Null entries, which deserialization can produce from a JSON null, are skipped
                // rather than turned into elements.
                if (data is null)
                {
                    continue;
                }
                ResolveImagePath(data);
                ResolveSoundPath(data);
                _window.EditorCanvas.Children.Add(CreateElement(data));
            }
            // Layer order is refreshed once, after every element is on the canvas.
            _window.RefreshPidLayerOrder();
        }

        /// <summary>
        /// Image fields are turned into absolute paths under the project folder even when that file
        /// does not exist. The executable and link fields change only if the resolved file exists,
        /// so a value that is not a file under the project folder, such as a web address, stays
        /// exactly as written. Nothing changes while no project folder is known.
        /// </summary>
        private void ResolveImagePath(LauncherElementData data)
        {
            if (string.IsNullOrWhiteSpace(_currentProjectDirectory))
            {
                return;
            }
            data.ImagePath = ResolveAssetPath(data.ImagePath);
            data.HoverImagePath = ResolveAssetPath(data.HoverImagePath);
            data.PressedImagePath = ResolveAssetPath(data.PressedImagePath);
            data.ProgressTrackImagePath = ResolveAssetPath(data.ProgressTrackImagePath);
            data.ProgressFillImagePath = ResolveAssetPath(data.ProgressFillImagePath);
            data.UpdateLauncherExecutable = ResolveExistingAssetPath(data.UpdateLauncherExecutable);
            data.ButtonLink = ResolveExistingAssetPath(data.ButtonLink);
        }

        /// <summary>
        /// Applies the same relative-to-absolute resolution to the update config's image and icon
        /// paths. A null result is stored as an empty string, and the nested CauHinhCapNhatLauncher
        /// block is skipped when it is absent.
        /// </summary>
        public void ResolveUpdateConfigAssets(UpdateConfigData updateConfig)
        {
            if (string.IsNullOrWhiteSpace(_currentProjectDirectory))
            {
                return;
            }

            updateConfig.LauncherExeIconPath = ResolveAssetPath(updateConfig.LauncherExeIconPath) ?? string.Empty;
            if (updateConfig.CauHinhCapNhatLauncher is not null)
            {
                updateConfig.CauHinhCapNhatLauncher.AnhNenPath = ResolveAssetPath(updateConfig.CauHinhCapNhatLauncher.AnhNenPath) ?? string.Empty;
                updateConfig.CauHinhCapNhatLauncher.IconPath = ResolveAssetPath(updateConfig.CauHinhCapNhatLauncher.IconPath) ?? string.Empty;
                updateConfig.CauHinhCapNhatLauncher.ExeIconPath = ResolveAssetPath(updateConfig.CauHinhCapNhatLauncher.ExeIconPath) ?? string.Empty;
                updateConfig.CauHinhCapNhatLauncher.AnhNenTrackPath = ResolveAssetPath(updateConfig.CauHinhCapNhatLauncher.AnhNenTrackPath) ?? string.Empty;
                updateConfig.CauHinhCapNhatLauncher.AnhTienTrinhPath = ResolveAssetPath(updateConfig.CauHinhCapNhatLauncher.AnhTienTrinhPath) ?? string.Empty;
            }
        }

        /// <summary>
        /// Rooted or blank sound paths are left unchanged. Unlike ResolveAssetPath there is no
        /// catch here, so an exception from combining or normalizing the path reaches the caller.
        /// </summary>
        private void ResolveSoundPath(LauncherElementData data)
        {
            if (string.IsNullOrWhiteSpace(data.SoundPath) || Path.IsPathRooted(data.SoundPath) || string.IsNullOrWhiteSpace(_currentProjectDirectory))
            {
                return;
            }
            data.SoundPath = Path.GetFullPath(Path.Combine(_currentProjectDirectory, data.SoundPath));
        }

        /// <summary>
        /// With project folder C:\tmp\pkg, the value assets/logo.png becomes
        /// C:\tmp\pkg\assets\logo.png, and GetFullPath normalizes the separators. Rooted paths are
        /// returned unchanged, and any exception while combining returns the input, so a bad path
        /// never stops a load.
        /// </summary>
        private string ResolveAssetPath(string assetPath)
        {
            if (string.IsNullOrWhiteSpace(assetPath) || string.IsNullOrWhiteSpace(_currentProjectDirectory))
            {
                return assetPath;
            }

            try
            {
                return Path.IsPathRooted(assetPath)
                    ? assetPath
                    : Path.GetFullPath(Path.Combine(_currentProjectDirectory, assetPath));
            }
            catch
            {
                return assetPath;
            }
        }

        /// <summary>
        /// Returns the absolute form only when a file actually exists there; otherwise the original
        /// string is kept.
        /// </summary>
        private string ResolveExistingAssetPath(string assetPath)
        {
            var resolved = ResolveAssetPath(assetPath);
            return !string.IsNullOrWhiteSpace(resolved) && File.Exists(resolved) ? resolved : assetPath;
        }

        /// <summary>
        /// Steps run in order, so if building or writing the package throws, CurrentProject and the
        /// project folder keep their previous values. _currentPackageDirectory is not touched, so
        /// the extracted files that the canvas still points at remain usable after saving.
        /// </summary>
        public void Save(string path, LauncherEditorContext context, UpdateConfigData updateConfig)
        {
            var project = BuildProject(context, updateConfig);
            SavePackagedProject(path, project);
            CurrentProject = project;
            _currentProjectDirectory = Path.GetDirectoryName(path);
        }

        /// <summary>
        /// When the package has no readable project.json the method returns without changing
        /// anything. A plain JSON file that fails to parse throws to the caller instead.
        /// </summary>
        public void Open(string path)
        {
            var project = LoadProjectFile(path, out var projectDirectory);
            if (project is null) return;
            // Any package folder change was made by LoadProjectFile only after the new project
            // was read.
            CurrentProject = project;
            _currentProjectDirectory = projectDirectory;
            LoadProject(project);
        }

        /// <summary>
        /// For a package, the new temp folder is deleted in the finally block whenever no project
        /// came out, including when deserialization throws; that exception still propagates after
        /// the delete. projectDirectory is assigned on every path because it is an out parameter,
        /// but callers use it only when a project is returned.
        /// </summary>
        private LauncherProjectFile LoadProjectFile(string path, out string projectDirectory)
        {
            if (IsPackagedProject(path))
            {
                var packageDirectory = ExtractPackagedProject(path);
                projectDirectory = packageDirectory;
                var projectJsonPath = Path.Combine(packageDirectory, PackagedProjectEntryName);
                LauncherProjectFile packagedProject = null;
                try
                {
                    packagedProject = File.Exists(projectJsonPath)
                        ? JsonSerializer.Deserialize<LauncherProjectFile>(File.ReadAllText(projectJsonPath), JsonOptions)
                        : null;
                }
                finally
                {
                    if (packagedProject is null)
                    {
                        try
                        {
                            Directory.Delete(packageDirectory, recursive: true);
                        }
                        catch
                        {
                            // Leaving a short-lived temp folder is safer than failing project open.
                        }
                    }
                }

                // The previous package folder is swapped out only on success, so a failed open
                // leaves the folder whose files the current canvas still displays.
                if (packagedProject is not null)
                {
                    CleanupCurrentPackageDirectory();
                    _currentPackageDirectory = packageDirectory;
                }
                return packagedProject;
            }

            // Plain JSON projects keep their own folder as the asset base, and their read and
            // parse errors are not caught.
            projectDirectory = Path.GetDirectoryName(path);
            return JsonSerializer.Deserialize<LauncherProjectFile>(File.ReadAllText(path), JsonOptions);
        }

        /// <summary>
        /// Writes a package without touching CurrentProject or the project folder. The passed
        /// project still has its asset paths rewritten in place.
        /// </summary>
        internal void SavePackagedProjectForSelfTest(string path, LauncherProjectFile project)
        {
            SavePackagedProject(path, project);
        }

        /// <summary>
        /// Writes the package to a temp file in the target's own folder, so the final File.Move is
        /// a rename on the same volume. For C:\p\game.lproj the temp file is
        /// C:\p\.game.lproj.&lt;32 hex digits&gt;.tmp. Assets are added before project.json because
        /// packaging rewrites the project's paths, and the JSON must record those entry names.
        /// </summary>
        private void SavePackagedProject(string path, LauncherProjectFile project)
        {
            var directory = Path.GetDirectoryName(path);
            if (string.IsNullOrWhiteSpace(directory))
            {
                // A bare file name has no directory part, so the process's current directory is
                // used for the temp file.
                directory = Environment.CurrentDirectory;
            }

            Directory.CreateDirectory(directory);
            var tempPath = Path.Combine(directory, $".{Path.GetFileName(path)}.{Guid.NewGuid():N}.tmp");
            try
            {
                // The archive must be disposed, which writes its central directory, before the
                // file is moved; the move sits after this using block for that reason.
                using (var archive = ZipFile.Open(tempPath, ZipArchiveMode.Create))
                {
                    PackageProjectAssets(project, archive, directory);

                    var projectEntry = archive.CreateEntry(PackagedProjectEntryName, CompressionLevel.Optimal);
                    using (var projectStream = projectEntry.Open())
                    {
                        JsonSerializer.Serialize(projectStream, project, JsonOptions);
                    }
                }

                // File.Move without an overwrite flag throws when the destination exists, so any
                // existing file is deleted first.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                File.Move(tempPath, path);
            }
            finally
            {
                // After a successful move the temp file no longer exists, so this removes it only
                // when something failed earlier.
                if (File.Exists(tempPath))
                {
                    File.Delete(tempPath);
                }
            }
        }

        /// <summary>
        /// Treats a file as a package when its first two bytes are 0x50 0x4B, the ZIP signature. A
        /// file that cannot be opened returns false, and the plain JSON path then throws its own
        /// error.
        /// </summary>
        private static bool IsPackagedProject(string path)
        {
            try
            {
                using var stream = File.OpenRead(path);
                return stream.Length >= 2 && stream.ReadByte() == 0x50 && stream.ReadByte() == 0x4B;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Each entry is written only if its resolved path stays under the extraction root. With
        /// root T, the entry assets/logo.png goes to T\assets\logo.png, while ../x.json resolves
        /// outside T and is skipped without an error. Entries with the same name overwrite each
        /// other, so the last one wins.
        /// </summary>
        private string ExtractPackagedProject(string path)
        {
            // Only one extracted package is kept at a time; the folder from the previous open is
            // deleted by the caller once the new project has been read. If the delete fails the
            // old folder stays on disk and its path is still dropped.
            var packageDirectory = Path.Combine(Path.GetTempPath(), $"solravik-project-{Guid.NewGuid():N}");
            Directory.CreateDirectory(packageDirectory);

            using var archive = ZipFile.OpenRead(path);
            foreach (var entry in archive.Entries)
            {
                // Directory entries, which have an empty Name and a trailing '/', carry no data;
                // the folders they describe are created below as files need them.
                if (string.IsNullOrWhiteSpace(entry.Name) && entry.FullName.EndsWith("/", StringComparison.Ordinal))
                {
                    continue;
                }

                var destinationPath = Path.GetFullPath(Path.Combine(packageDirectory, entry.FullName.Replace('/', Path.DirectorySeparatorChar)));
                // The trailing separator stops a sibling folder whose name only starts with the
                // root name, such as root…abc2 beside root…abc, from passing the prefix check.
                var rootPath = Path.GetFullPath(packageDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!destinationPath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                var destinationDirectory = Path.GetDirectoryName(destinationPath);
                if (!string.IsNullOrWhiteSpace(destinationDirectory))
                {
                    Directory.CreateDirectory(destinationDirectory);
                }

                entry.ExtractToFile(destinationPath, overwrite: true);
            }

            return packageDirectory;
        }

        /// <summary>
        /// Does nothing when no folder is recorded or the folder is already gone; in that case the
        /// field is left as it was and is overwritten by the caller. A failed delete is swallowed
        /// so opening the new project can continue.
        /// </summary>
        private void CleanupCurrentPackageDirectory()
        {
            if (string.IsNullOrWhiteSpace(_currentPackageDirectory) ||
                !Directory.Exists(_currentPackageDirectory))
            {
                return;
            }

            try
            {
                Directory.Delete(_currentPackageDirectory, recursive: true);
            }
            catch
            {
                // Leaving a short-lived temp folder is safer than failing project open.
            }
            _currentPackageDirectory = null;
        }

        /// <summary>
        /// Copies each referenced file into the archive once and replaces every field that pointed
        /// at it with its entry name, changing the project in place. Blank values, paths that
        /// cannot be resolved, and files that do not exist keep their original string, so a
        /// non-file link survives unchanged. Launcher elements come first, then settings elements,
        /// then the update config; this order decides which duplicate file name receives a numeric
        /// suffix.
        /// </summary>
        private void PackageProjectAssets(LauncherProjectFile project, ZipArchive archive, string projectDirectory)
        {
            // Maps an absolute source path to its entry name, ignoring case, so one file used by
            // several fields or elements is stored only once.
            var packagedAssets = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Tracks entry names already issued so that different source files with the same file
            // name get distinct entries.
            var usedEntryNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            string Package(string assetPath)
            {
                if (string.IsNullOrWhiteSpace(assetPath))
                {
                    return assetPath;
                }

                var sourcePath = ResolveSourceAssetPath(assetPath, projectDirectory);
                if (string.IsNullOrWhiteSpace(sourcePath) || !File.Exists(sourcePath))
                {
                    return assetPath;
                }

                if (packagedAssets.TryGetValue(sourcePath, out var existingEntryName))
                {
                    return existingEntryName;
                }

                var entryName = CreateUniqueAssetEntryName(sourcePath, usedEntryNames);
                archive.CreateEntryFromFile(sourcePath, entryName, CompressionLevel.Optimal);
                packagedAssets[sourcePath] = entryName;
                return entryName;
            }

            foreach (var element in project.Elements.Concat(project.SettingsElements))
            {
                element.ImagePath = Package(element.ImagePath);
                element.HoverImagePath = Package(element.HoverImagePath);
                element.PressedImagePath = Package(element.PressedImagePath);
                element.SoundPath = Package(element.SoundPath);
                element.ProgressTrackImagePath = Package(element.ProgressTrackImagePath);
                element.ProgressFillImagePath = Package(element.ProgressFillImagePath);
                element.UpdateLauncherExecutable = Package(element.UpdateLauncherExecutable);
                element.ButtonLink = Package(element.ButtonLink);
            }

            // Config fields turn a null result into an empty string, as ResolveUpdateConfigAssets
            // does on load.
            project.UpdateConfig.LauncherExeIconPath = Package(project.UpdateConfig.LauncherExeIconPath) ?? string.Empty;
            if (project.UpdateConfig.CauHinhCapNhatLauncher is not null)
            {
                project.UpdateConfig.CauHinhCapNhatLauncher.AnhNenPath = Package(project.UpdateConfig.CauHinhCapNhatLauncher.AnhNenPath) ?? string.Empty;
                project.UpdateConfig.CauHinhCapNhatLauncher.IconPath = Package(project.UpdateConfig.CauHinhCapNhatLauncher.IconPath) ?? string.Empty;
                project.UpdateConfig.CauHinhCapNhatLauncher.ExeIconPath = Package(project.UpdateConfig.CauHinhCapNhatLauncher.ExeIconPath) ?? string.Empty;
                project.UpdateConfig.CauHinhCapNhatLauncher.AnhNenTrackPath = Package(project.UpdateConfig.CauHinhCapNhatLauncher.AnhNenTrackPath) ?? string.Empty;
                project.UpdateConfig.CauHinhCapNhatLauncher.AnhTienTrinhPath = Package(project.UpdateConfig.CauHinhCapNhatLauncher.AnhTienTrinhPath) ?? string.Empty;
            }
        }

        /// <summary>
        /// A rooted path is only normalized. A relative path is first tried under
        /// _currentProjectDirectory, which after opening a package is its extraction folder, and is
        /// used there if the file exists. Otherwise it is resolved under the destination folder,
        /// even if nothing exists there, because Package checks existence itself. Any exception
        /// returns null, which Package treats as a missing file.
        /// </summary>
        private string ResolveSourceAssetPath(string assetPath, string projectDirectory)
        {
            try
            {
                if (Path.IsPathRooted(assetPath))
                {
                    return Path.GetFullPath(assetPath);
                }

                if (!string.IsNullOrWhiteSpace(_currentProjectDirectory))
                {
                    var previouslyResolved = Path.GetFullPath(Path.Combine(_currentProjectDirectory, assetPath));
                    if (File.Exists(previouslyResolved))
                    {
                        return previouslyResolved;
                    }
                }

                return Path.GetFullPath(Path.Combine(projectDirectory, assetPath));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Generates an entry name under assets/. Three different files named logo.png receive
        /// assets/logo.png, assets/logo-1.png and assets/logo-2.png. The check ignores case, so
        /// Logo.PNG collides with logo.png. Characters invalid in file names split the name and the
        /// pieces are joined with '_'; a name with nothing left receives a GUID-based name.
        /// </summary>
        private static string CreateUniqueAssetEntryName(string sourcePath, HashSet<string> usedEntryNames)
        {
            var fileName = Path.GetFileName(sourcePath);
            var safeName = string.Join("_", fileName.Split(Path.GetInvalidFileNameChars(), StringSplitOptions.RemoveEmptyEntries));
            if (string.IsNullOrWhiteSpace(safeName))
            {
                safeName = $"asset-{Guid.NewGuid():N}";
            }

            var baseName = Path.GetFileNameWithoutExtension(safeName);
            var extension = Path.GetExtension(safeName);
            var candidate = PackagedAssetEntryPrefix + safeName;
            var index = 1;
            // Add returns false when the name is already taken, so the counter climbs until it
            // reaches a free name; an existing logo-1.png pushes the next logo.png to logo-2.png.
            while (!usedEntryNames.Add(candidate))
            {
                candidate = $"{PackagedAssetEntryPrefix}{baseName}-{index++}{extension}";
            }

            return candidate;
        }

        private static void PrepareAssetsForSave(string projectPath, LauncherProjectFile project)
        {
            var projectDirectory = Path.GetDirectoryName(projectPath);
            if (string.IsNullOrWhiteSpace(projectDirectory))
            {
                return;
            }
            string assetDirectoryName = Path.GetFileNameWithoutExtension(projectPath) + "_assets";
            var assetDirectory = Path.Combine(projectDirectory, assetDirectoryName);
            Directory.CreateDirectory(assetDirectory);
            foreach (var element in project.Elements.Concat(project.SettingsElements)
                .Where(element => !string.IsNullOrWhiteSpace(element.ImagePath) ||
                                  !string.IsNullOrWhiteSpace(element.HoverImagePath) ||
                                  !string.IsNullOrWhiteSpace(element.PressedImagePath) ||
                                  !string.IsNullOrWhiteSpace(element.SoundPath) ||
                                  !string.IsNullOrWhiteSpace(element.ProgressTrackImagePath) ||
                                  !string.IsNullOrWhiteSpace(element.ProgressFillImagePath)))
            {
                element.ImagePath = CopyAssetPath(element.ImagePath, projectDirectory, assetDirectory, assetDirectoryName);
                element.HoverImagePath = CopyAssetPath(element.HoverImagePath, projectDirectory, assetDirectory, assetDirectoryName);
                element.PressedImagePath = CopyAssetPath(element.PressedImagePath, projectDirectory, assetDirectory, assetDirectoryName);
                element.SoundPath = CopyAssetPath(element.SoundPath, projectDirectory, assetDirectory, assetDirectoryName);
                element.ProgressTrackImagePath = CopyAssetPath(element.ProgressTrackImagePath, projectDirectory, assetDirectory, assetDirectoryName);
                element.ProgressFillImagePath = CopyAssetPath(element.ProgressFillImagePath, projectDirectory, assetDirectory, assetDirectoryName);
            }

            if (project.UpdateConfig.CauHinhCapNhatLauncher is not null)
            {
                project.UpdateConfig.LauncherExeIconPath = CopyAssetPath(project.UpdateConfig.LauncherExeIconPath, projectDirectory, assetDirectory, assetDirectoryName) ?? string.Empty;
                project.UpdateConfig.CauHinhCapNhatLauncher.AnhNenPath = CopyAssetPath(project.UpdateConfig.CauHinhCapNhatLauncher.AnhNenPath, projectDirectory, assetDirectory, assetDirectoryName) ?? string.Empty;
                project.UpdateConfig.CauHinhCapNhatLauncher.IconPath = CopyAssetPath(project.UpdateConfig.CauHinhCapNhatLauncher.IconPath, projectDirectory, assetDirectory, assetDirectoryName) ?? string.Empty;
                project.UpdateConfig.CauHinhCapNhatLauncher.ExeIconPath = CopyAssetPath(project.UpdateConfig.CauHinhCapNhatLauncher.ExeIconPath, projectDirectory, assetDirectory, assetDirectoryName) ?? string.Empty;
                project.UpdateConfig.CauHinhCapNhatLauncher.AnhNenTrackPath = CopyAssetPath(project.UpdateConfig.CauHinhCapNhatLauncher.AnhNenTrackPath, projectDirectory, assetDirectory, assetDirectoryName) ?? string.Empty;
                project.UpdateConfig.CauHinhCapNhatLauncher.AnhTienTrinhPath = CopyAssetPath(project.UpdateConfig.CauHinhCapNhatLauncher.AnhTienTrinhPath, projectDirectory, assetDirectory, assetDirectoryName) ?? string.Empty;
            }
        }

        private static string CopyAssetPath(string assetPath, string projectDirectory, string assetDirectory, string assetDirectoryName)
        {
            if (string.IsNullOrWhiteSpace(assetPath))
            {
                return assetPath;
            }

            var source = assetPath;
            if (!Path.IsPathRooted(source))
            {
                source = Path.GetFullPath(Path.Combine(projectDirectory, source));
            }

            if (!File.Exists(source))
            {
                return assetPath;
            }

            var fileName = Path.GetFileName(source);
            var destination = Path.Combine(assetDirectory, fileName);
            if (!string.Equals(source, destination, StringComparison.OrdinalIgnoreCase))
            {
                File.Copy(source, destination, overwrite: true);
            }

            return Path.Combine(assetDirectoryName, fileName);
        }

        /// <summary>
        /// Resolves the data's relative paths against the current project folder before building
        /// the element, the same per-element steps LoadProject runs. The passed object is modified
        /// in place.
        /// </summary>
        public FrameworkElement CreateEditorElement(LauncherElementData data)
        {
            ResolveImagePath(data);
            ResolveSoundPath(data);
            return CreateElement(data);
        }

        /// <summary>
        /// Starts from a clone of the element's tag, overwrites position, size and rotation from
        /// the canvas, and then lets the first matching branch copy visual state back into the
        /// data. Branch order matters because several visual shapes match more than one test; for
        /// example, an Input drawn as a Border with a TextBlock is caught by the first branch
        /// before the TextBox branch is reached.
        /// </summary>
        private LauncherElementData CreateElementData(FrameworkElement element)
        {
            var data = ((LauncherElementData)element.Tag).Clone();
            data.X = Canvas.GetLeft(element);
            data.Y = Canvas.GetTop(element);
            data.Width = element.Width;
            data.Height = element.Height;
            data.RotationAngle = MainWindow.GetElementRotationAngle(element);

            if (element.Tag is LauncherElementData elementDataInfo && elementDataInfo.Type is LauncherElementType.Input or LauncherElementType.Button &&
                element is Border border && border.Child is TextBlock textBlock)
            {
                data.Text = textBlock.Text;
                data.FontSize = textBlock.FontSize;
                data.Foreground = BrushToString(textBlock.Foreground);
                data.FontFamily = textBlock.FontFamily.Source;
                data.FontStyleKey = GetFontStyleKey(textBlock.FontWeight, textBlock.FontStyle);
                data.TextAlignment = textBlock.HorizontalAlignment.ToString();
                // BrushToString returns null for brushes that are not solid, such as gradients or
                // images, so the tag's stored background is kept in that case.
                data.Background = BrushToString(border.Background) ?? elementDataInfo.Background;
                data.CornerRadius = border.CornerRadius.TopLeft;
            }
            else if (element.Tag is LauncherElementData checkboxDataInfo && checkboxDataInfo.Type is LauncherElementType.Input or LauncherElementType.Button &&
                element is CheckBox checkBox)
            {
                data.IsChecked = checkBox.IsChecked == true;
                if (checkBox.Content is TextBlock checkText)
                {
                    data.Text = checkText.Text;
                    data.FontSize = checkText.FontSize;
                    data.Foreground = BrushToString(checkText.Foreground);
                    data.FontFamily = checkText.FontFamily.Source;
                    data.FontStyleKey = GetFontStyleKey(checkText.FontWeight, checkText.FontStyle);
                    data.TextAlignment = checkText.HorizontalAlignment.ToString();
                }
            }
            else if (element.Tag is LauncherElementData comboDataInfo && comboDataInfo.Type is LauncherElementType.Input or LauncherElementType.Button &&
                element is ComboBox comboBox)
            {
                // Items are joined with '|' and blank items are dropped, so Low, an empty item and
                // High are stored as Low|High.
                data.SelectOptions = string.Join(
                    '|',
                    comboBox.Items.OfType<object?>()
                        .Select(item => item?.ToString())
                        .Where(text => !string.IsNullOrWhiteSpace(text)));
            }
            else if ((element.Tag as LauncherElementData) is { Type: LauncherElementType.Input } inputData && TryGetInputTextBox(element, out var inputTextBox))
            {
                data.Text = inputTextBox.Text;
                data.FontSize = inputTextBox.FontSize;
                data.Foreground = BrushToString(inputTextBox.Foreground) ?? inputData.Foreground;
                data.FontFamily = inputTextBox.FontFamily.Source;
            }
            else if (element is Border imagePanel && imagePanel.Child is Image && data.Type == LauncherElementType.Text)
            {
                data.Background = BrushToString(imagePanel.Background);
                data.CornerRadius = imagePanel.CornerRadius.TopLeft;
            }
            else if (element is Border transparentFrame && transparentFrame.Child is TextBlock transparentText)
            {
                // For Text elements the stored text is kept, because the displayed block may show
                // the placeholder substituted by CreateText or case changed by ApplyCase; reading
                // it back would save those instead.
                if (data.Type != LauncherElementType.Text)
                {
                    data.Text = transparentText.Text;
                }
                data.FontSize = transparentText.FontSize;
                // Text elements keep their stored foreground instead of the block's brush, which
                // BrushToString would turn into null if it were not a SolidColorBrush.
                data.Foreground = data.Type == LauncherElementType.Text
                    ? data.Foreground
                    : BrushToString(transparentText.Foreground);
                data.FontFamily = transparentText.FontFamily.Source;
                data.FontStyleKey = GetFontStyleKey(transparentText.FontWeight, transparentText.FontStyle);
                data.TextAlignment = transparentText.TextAlignment.ToString();
                data.Background = BrushToString(transparentFrame.Background);
                data.CornerRadius = transparentFrame.CornerRadius.TopLeft;
                // Background frames keep their border colour in the Foreground field.
                if (data.Type == LauncherElementType.Background)
                {
                    data.Foreground = BrushToString(transparentFrame.BorderBrush) ?? data.Foreground;
                }
            }
            else if (element is Border solidFrame && data.Type == LauncherElementType.Background)
            {
                data.Background = BrushToString(solidFrame.Background) ?? data.Background;
                data.Foreground = BrushToString(solidFrame.BorderBrush) ?? data.Foreground;
                // Only the left border width is read, so this one value stands for all four sides
                // of the frame.
                data.FrameBorderThickness = solidFrame.BorderThickness.Left;
            }
            else if (element is Button configuredButton)
            {
                data.Text = configuredButton.Content?.ToString();
                data.Background = BrushToString(configuredButton.Background);
                data.Foreground = BrushToString(configuredButton.Foreground);
            }
            else if (element is Border border2 && border2.Child is Border innerBorder)
            {
                data.Background = BrushToString(innerBorder.Background);
            }
            else if (element.Tag is LauncherElementData soundData && soundData.Type == LauncherElementType.Sound)
            {
                data.SoundPath = soundData.SoundPath;
                data.SoundEmbeddedAssetKey = soundData.SoundEmbeddedAssetKey;
                data.SoundMode = soundData.SoundMode;
                data.AutoPlaySound = soundData.AutoPlaySound;
                data.LoopSound = soundData.LoopSound;
                data.ShowSoundToggle = soundData.ShowSoundToggle;
                data.SoundToggleText = soundData.SoundToggleText;
                data.Volume = soundData.Volume;
            }
            else if (element.Tag is LauncherElementData websiteData && websiteData.Type == LauncherElementType.Website)
            {
                data.WebsiteUrl = websiteData.WebsiteUrl;
                data.WebsiteMode = websiteData.WebsiteMode;
            }

            return data;
        }

        /// <summary>
        /// Builds the visual for one element by type, and unknown types are drawn as text. The tag
        /// receives a clone, so later changes the caller makes to data do not reach the element,
        /// and it is assigned after the factory runs, so it replaces any tag a factory may have
        /// set. Changes the factories make to data first, such as CreateInput's, are carried into
        /// that clone.
        /// </summary>
        private FrameworkElement CreateElement(LauncherElementData data)
        {
            NormalizeMediaDefaults(data);
            var element = data.Type switch
            {
                LauncherElementType.Background or LauncherElementType.Logo or LauncherElementType.Image => CreateImage(data),
                LauncherElementType.Text => CreateText(data),
                LauncherElementType.Input => CreateInput(data),
                LauncherElementType.Button or LauncherElementType.ButtonGroup => CreateButton(data),
                LauncherElementType.Progress => CreateProgress(data),
                LauncherElementType.Sound => CreateSound(data),
                LauncherElementType.Website => CreateWebsite(data),
                _ => CreateText(data)
            };
            element.Tag = data.Clone();
            _window.SetCommonProperties(element, data.X, data.Y, data.Width, data.Height);
            _window.AttachElementBehavior(element);
            if (data.Type == LauncherElementType.Text)
            {
                TextMotionRuntimeHelper.Apply(element, data.TextMotionStyle, data.TextMotionSpeed);
            }
            return element;
        }

        /// <summary>
        /// Only for Video and Gif media: a blank chroma-key mode becomes None with auto-detection
        /// off, while any stored mode is kept. It runs before the factory so
        /// ChromaKeyVideoControl.Apply sees these values, and it changes the caller's data.
        /// </summary>
        private static void NormalizeMediaDefaults(LauncherElementData data)
        {
            var mediaKind = ImageTool.NormalizeMediaKind(data);
            if (mediaKind is not "Video" and not "Gif")
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(data.FrameChromaKeyMode))
            {
                data.FrameChromaKeyMode = "None";
                data.MediaAutoDetectChroma = false;
            }
        }

        /// <summary>
        /// A Background with no image is drawn as a Border by ExportFrameTool. Video and Gif get a
        /// player at least 10×10. Other media becomes an Image stretched to fill, whose source is
        /// set only when the file exists, so a missing file leaves an empty image instead of
        /// throwing. new Uri needs an absolute path here, which the path resolvers supply.
        /// </summary>
        private static FrameworkElement CreateImage(LauncherElementData data)
        {
            if (data.Type == LauncherElementType.Background && string.IsNullOrWhiteSpace(data.ImagePath))
            {
                var frame = new Border();
                ExportFrameTool.RefreshPreview(frame, data);
                return frame;
            }

            var mediaKind = ImageTool.NormalizeMediaKind(data);
            if (mediaKind is "Video" or "Gif")
            {
                var player = new ChromaKeyVideoControl
                {
                    Width = Math.Max(10, data.Width),
                    Height = Math.Max(10, data.Height)
                };
                player.Apply(data, null);
                return player;
            }

            var image = new Image
            {
                Stretch = Stretch.Fill
            };
            if (!string.IsNullOrWhiteSpace(data.ImagePath) && File.Exists(data.ImagePath))
            {
                image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(data.ImagePath));
            }
            return image;
        }

        /// <summary>
        /// Tries motion text first, then Skia-rendered effects, then a plain TextBlock. Each result
        /// sits in a Border with a Transparent rather than null background, which WPF hit-tests
        /// across the whole box, so the element can be clicked anywhere inside it. Blank text
        /// displays the window's string for the key Home.
        /// </summary>
        private FrameworkElement CreateText(LauncherElementData data)
        {
            if (TextMotionVisualFactory.ShouldUse(data))
            {
                var motionHost = new Border
                {
                    Background = Brushes.Transparent
                };
                motionHost.Child = TextMotionVisualFactory.Create(data);
                return motionHost;
            }

            if (SkiaTextEffectRenderer.IsEnabled(data))
            {
                var effectHost = new Border
                {
                    Background = Brushes.Transparent
                };
                effectHost.Child = new Image
                {
                    Source = SkiaTextEffectRenderer.CreateImageSource(data),
                    Stretch = Stretch.Uniform,
                    SnapsToDevicePixels = true
                };
                return effectHost;
            }

            var panel = new Border
            {
                Background = Brushes.Transparent
            };
            panel.Child = CreateTextBlock(data, string.IsNullOrWhiteSpace(data.Text) ? _window.Texts.T("Home", _window.EditorLanguage) : data.Text);
            return panel;
        }

        /// <summary>
        /// Defaults are font size 24 and Arial, and a non-positive width becomes NaN so the block
        /// sizes itself. The value from ResolveOpacity is read as a percentage, so 80 gives opacity
        /// 0.8. Line height is the font size times the resolved spacing, so 24 × 1.5 = 36, and
        /// BlockLineHeight makes every line use exactly that height.
        /// </summary>
        private static TextBlock CreateTextBlock(LauncherElementData data, string text)
        {
            var textBlock = new TextBlock
            {
                Text = TextFormattingHelper.ApplyCase(text, data.TextCaseMode),
                Width = data.Width > 0 ? data.Width : double.NaN,
                FontSize = data.FontSize <= 0 ? 24 : data.FontSize,
                FontFamily = new FontFamily(string.IsNullOrWhiteSpace(data.FontFamily) ? "Arial" : data.FontFamily),
                FontWeight = ResolveFontStyle(data.FontStyleKey).Weight,
                FontStyle = ResolveFontStyle(data.FontStyleKey).Style,
                Foreground = TextFormattingHelper.CreateTextBrush(data),
                TextAlignment = TextFormattingHelper.ParseTextAlignment(data.TextAlignment),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Top,
                TextWrapping = TextWrapping.NoWrap,
                Opacity = TextFormattingHelper.ResolveOpacity(data.TextOpacity) / 100.0,
                LineHeight = (data.FontSize <= 0 ? 24 : data.FontSize) * TextFormattingHelper.ResolveSafeLineSpacing(data.TextLineSpacing),
                LineStackingStrategy = LineStackingStrategy.BlockLineHeight
            };
            TextFormattingHelper.ApplyDecorations(textBlock, data.TextDecorationStyle);
            TextVisualHelper.ApplyBlur(textBlock, data.TextBlurRadius);
            return textBlock;
        }

        /// <summary>
        /// Forces the Input variant of the button factory with shape drawing and no image
        /// background; these changes to data are carried into the element's tag by CreateElement.
        /// </summary>
        private static FrameworkElement CreateInput(LauncherElementData data)
        {
            data.ButtonKind = "Input";
            data.ButtonVisualSource = "Shape";
            data.UseImageBackground = false;
            return ButtonElementFactory.Create(data);
        }

        /// <summary>
        /// Accepts a TextBox placed directly on the canvas or one wrapped in a Border; on failure
        /// the out value is null and must not be used.
        /// </summary>
        private static bool TryGetInputTextBox(FrameworkElement element, out TextBox textBox)
        {
            if (element is TextBox directTextBox)
            {
                textBox = directTextBox;
                return true;
            }

            if (element is Border border && border.Child is TextBox borderTextBox)
            {
                textBox = borderTextBox;
                return true;
            }

            textBox = null!;
            return false;
        }

        private static FrameworkElement CreateButton(LauncherElementData data)
        {
            return ButtonElementFactory.Create(data);
        }

        private static Border CreateProgress(LauncherElementData data)
        {
            return ProgressElementFactory.Create(data);
        }

        /// <summary>
        /// Editor-only placeholder for a sound element. When the toggle is shown, the check box has
        /// hit testing turned off so clicks reach the surrounding border instead of toggling it.
        /// Labels come from the window's string table when the element has no text of its own.
        /// </summary>
        private FrameworkElement CreateSound(LauncherElementData data)
        {
            var border = new Border
            {
                Background = new SolidColorBrush(Color.FromRgb(28, 28, 32)),
                BorderBrush = new SolidColorBrush(Color.FromRgb(94, 129, 244)),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(6)
            };
            FrameworkElement content;
            if (!data.ShowSoundToggle)
            {
                content = new TextBlock
                {
                    Text = _window.Texts.T("SoundPlaceholderHidden", _window.EditorLanguage),
                    Foreground = Brushes.White,
                    FontSize = 12,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Margin = new Thickness(8, 4, 8, 4),
                    TextWrapping = TextWrapping.NoWrap
                };
            }
            else
            {
                content = new CheckBox
                {
                    Content = string.IsNullOrWhiteSpace(data.SoundToggleText) ? _window.Texts.T("SoundDefaultToggleText", _window.EditorLanguage) : data.SoundToggleText,
                    Foreground = Brushes.White,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(12, 0, 12, 0),
                    IsHitTestVisible = false
                };
            }
            border.Child = content;
            return border;
        }

        /// <summary>
        /// Editor-only placeholder that shows the URL, or Website when it is blank, with wrapping
        /// so long addresses stay inside the box.
        /// </summary>
        private static FrameworkElement CreateWebsite(LauncherElementData data)
        {
            var label = new TextBlock
            {
                Text = string.IsNullOrWhiteSpace(data.WebsiteUrl) ? "Website" : data.WebsiteUrl,
                Foreground = Brushes.White,
                FontSize = 14,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(8)
            };
            var border = new Border
            {
                Background = new SolidColorBrush(Color.FromRgb(18, 18, 20)),
                BorderBrush = new SolidColorBrush(Color.FromRgb(14, 139, 216)),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(6),
                Child = label
            };
            return border;
        }

        /// <summary>
        /// Only solid colours survive. WPF formats the colour as #AARRGGBB, for example opaque red
        /// as #FFFF0000, and any other brush, or no brush, gives null.
        /// </summary>
        private static string BrushToString(Brush brush)
        {
            return brush is SolidColorBrush solidColorBrush ? solidColorBrush.Color.ToString() : null;
        }

        /// <summary>
        /// Only the exact Bold weight counts, so SemiBold italic text comes out as Italic and
        /// SemiBold upright text as Regular. Oblique is not Italic and maps to Regular.
        /// </summary>
        private static string GetFontStyleKey(FontWeight weight, FontStyle style)
        {
            if (weight == FontWeights.Bold && style == FontStyles.Italic)
            {
                return "BoldItalic";
            }

            if (weight == FontWeights.Bold)
            {
                return "Bold";
            }

            if (style == FontStyles.Italic)
            {
                return "Italic";
            }

            return "Regular";
        }

        /// <summary>
        /// The inverse of GetFontStyleKey: Bold, Italic and BoldItalic round-trip exactly, while
        /// null or any other key gives normal weight and style.
        /// </summary>
        private static (FontWeight Weight, FontStyle Style) ResolveFontStyle(string key)
        {
            return key switch
            {
                "Bold" => (FontWeights.Bold, FontStyles.Normal),
                "Italic" => (FontWeights.Normal, FontStyles.Italic),
                "BoldItalic" => (FontWeights.Bold, FontStyles.Italic),
                _ => (FontWeights.Normal, FontStyles.Normal)
            };
        }
    }
}
