using System;
using LauncherEditor;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace LauncherRuntime472
{
    /// <summary>
    /// The core of the launcher window: its state, the two ways it is opened (an embedded project
    /// or a project file), the canvas the design is drawn on, the timers and the window hook, and
    /// the actions the other parts call.
    /// </summary>
    public partial class LauncherWindow : Window
    {
        /// <summary>
        /// 81920 bytes stays below the 85000-byte large object heap threshold.
        /// </summary>
        private const int AssetCopyBufferSize = 81920;
        // Matches the editor's export (LauncherExportService): an asset stored as a range of the exe.
        private const string EmbeddedFileAssetPrefix = "solravik-file:";
        // The token main.exe is started with is a secret this source does not hold.
        private const string LauncherStartToken = "LAUNCHER_START_TOKEN_PLACEHOLDER";

        private ProjectFile _project;
        private string _projectBaseDirectory = AppContext.BaseDirectory;
        private Canvas _canvas;
        private double _designWindowWidth;
        private double _designWindowHeight;
        private HwndSource _hwndSource;
        private bool _windowsDpiBypassActive;

        private readonly List<ChromaKeyVideoControl> _videoHosts = new List<ChromaKeyVideoControl>();
        private readonly List<ElementData> _websiteItems = new List<ElementData>();
        // The elements of a group (GroupName) and the state shown of each group.
        private readonly List<KeyValuePair<FrameworkElement, ElementData>> _groupMembers = new List<KeyValuePair<FrameworkElement, ElementData>>();
        private Dictionary<string, string> _groupStates = new Dictionary<string, string>();
        private readonly List<WebsiteOverlayWindow> _websiteWindows = new List<WebsiteOverlayWindow>();
        private readonly DispatcherTimer _websiteWindowUpdateTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(60) };
        private readonly DispatcherTimer _serverOnlineTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(30) };
        private readonly Dictionary<int, bool> _serverOnlineStates = new Dictionary<int, bool>();
        private int _serverOnlineCheckVersion;
        private int _updateStateRefreshVersion;
        /// <summary>
        /// -1 means no update server is selected.
        /// </summary>
        private int _selectedUpdateServerIndex = -1;

        private bool _isDraggingWindow;
        private bool _isGameUpdateRunning;
        private bool _isStartGameWorkflowRunning;
        private bool _gameUpdateRequired;
        private bool _launcherUpdateRequired;
        private bool _hasCompletedGameUpdateInSession;
        private bool _hasCompletedManualUpdateStepInSession;
        /// <summary>
        /// MinValue means no cooldown is in effect.
        /// </summary>
        private DateTime _startGameCooldownUntilUtc = DateTime.MinValue;

        private readonly List<string> _temporaryAssetFiles = new List<string>();
        private readonly List<ProgressVisual> _progressVisuals = new List<ProgressVisual>();
        private readonly object _progressUpdateLock = new object();
        private bool _progressUpdateQueued;
        private double _pendingFilePercent;
        private double _pendingTotalPercent;
        private bool _pendingProgressCompleted;
        private string _pendingProgressStatusText;

        private MediaPlayer _backgroundAudioPlayer;
        private bool _backgroundAudioConfigured;
        private bool _backgroundAudioLoop;
        private bool _backgroundAudioMuted;
        private CheckBox _soundToggleCheckBox;

        public LauncherWindow(ProjectFile project)
        {
            InitializeWindow();
            LoadProject(project, AppContext.BaseDirectory);
        }

        /// <summary>
        /// A project file (launcher.solravik or the file the package gave): assets it names by a
        /// relative path resolve against its folder.
        /// </summary>
        public LauncherWindow(string path)
        {
            InitializeWindow();
            var serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
            ProjectFile project = serializer.Deserialize<ProjectFile>(File.ReadAllText(path));
            LoadProject(project, Path.GetDirectoryName(Path.GetFullPath(path)));
        }

        private void InitializeWindow()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            _canvas = new Canvas { ClipToBounds = true, Background = Brushes.Transparent };
            Content = _canvas;

            _websiteWindowUpdateTimer.Tick += (s, e) =>
            {
                // Stopping on the first tick makes each start of the timer produce one update 60
                // ms later, not a repeating one.
                _websiteWindowUpdateTimer.Stop();
                UpdateWebsiteWindows();
            };
            _serverOnlineTimer.Tick += ServerOnlineTimer_Tick;

            MouseLeftButtonDown += (s, e) =>
            {
                if (IsInteractiveElementSource(e.OriginalSource as DependencyObject)) return;
                BeginWindowDrag();
                try
                {
                    // DragMove throws InvalidOperationException when the left button is no longer
                    // down. Catching it keeps EndWindowDrag paired with BeginWindowDrag.
                    DragMove();
                }
                catch (InvalidOperationException)
                {
                }
                EndWindowDrag();
            };
            LocationChanged += (s, e) => ScheduleWebsiteWindowUpdate();
            SizeChanged += (s, e) => ScheduleWebsiteWindowUpdate();
            SourceInitialized += (s, e) =>
            {
                // The HWND exists only from SourceInitialized on, so the message hook and the DPI
                // scale are applied here and not in the constructor.
                _hwndSource = PresentationSource.FromVisual(this) as HwndSource;
                if (_hwndSource != null) _hwndSource.AddHook(WndProc);
                ApplyWindowsDpiBypassFromSource();
            };
            Loaded += LauncherWindow_Loaded;
            Closed += LauncherWindow_Closed;
        }

        private void LoadProject(ProjectFile project, string baseDirectory)
        {
            // Null lists and config are replaced here, so the rest of the window can enumerate and
            // read them without null checks.
            _project = project ?? new ProjectFile();
            _project.Elements = _project.Elements ?? new List<ElementData>();
            _project.SettingsElements = _project.SettingsElements ?? new List<ElementData>();
            _project.UpdateConfig = _project.UpdateConfig ?? new UpdateConfigData();
            _projectBaseDirectory = string.IsNullOrWhiteSpace(baseDirectory) ? AppContext.BaseDirectory : baseDirectory;
            LauncherLogService.Info("Nap project launcher. Elements=" + _project.Elements.Count + ", BaseDirectory='" + _projectBaseDirectory + "'.");

            // The project's design size is kept apart from Width and Height because the DPI bypass
            // later sets the window to a scaled copy of it.
            Rect bounds = GetLauncherRuntimeBounds(_project);
            _designWindowWidth = bounds.Width;
            _designWindowHeight = bounds.Height;
            Width = bounds.Width;
            Height = bounds.Height;
            _canvas.Width = bounds.Width;
            _canvas.Height = bounds.Height;
            Title = "Launcher";

            _canvas.Children.Clear();
            _websiteItems.Clear();
            _groupMembers.Clear();
            // Group defaults are computed from all elements, hidden ones included, before any
            // control exists.
            _groupStates = ElementGroupStates.Defaults(_project.Elements);
            foreach (ElementData item in _project.Elements.Where(e => e != null && !e.IsHidden))
            {
                // The editor writes a group button as "Group".
                if (string.Equals(item.Type, "Group", StringComparison.OrdinalIgnoreCase)) item.Type = "ButtonGroup";
                // Website elements float in their own windows over the launcher, placed like the
                // others relative to the export origin.
                if (string.Equals(item.Type, "Website", StringComparison.OrdinalIgnoreCase))
                {
                    _websiteItems.Add(CloneForRuntimeBounds(item, bounds));
                    continue;
                }
                // A music element without its mute toggle has nothing to draw.
                FrameworkElement element = CreateElement(item);
                if (element == null) continue;
                _canvas.Children.Add(element);
                if (!string.IsNullOrWhiteSpace(item.GroupName)) _groupMembers.Add(new KeyValuePair<FrameworkElement, ElementData>(element, item));
            }
            // A server is chosen before the group states are applied, because ApplyGroupStates
            // also applies the update-aware button states.
            SelectDefaultServerForSingleServerFlow();
            ApplyGroupStates();
        }

        /// <summary>
        /// Shows each group's chosen state and hides its other states; buttons go through the
        /// update rules, which apply the same choice.
        /// </summary>
        private void ApplyGroupStates()
        {
            foreach (KeyValuePair<FrameworkElement, ElementData> member in _groupMembers)
                member.Key.Visibility = ElementGroupStates.IsShown(member.Value, _groupStates) ? Visibility.Visible : Visibility.Collapsed;
            ApplyUpdateAwareButtonStates();
        }

        private void LauncherWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Overlay windows are created only once the launcher is loaded, so
            // UpdateWebsiteWindows can place them against its real position.
            for (var i = 0; i < _websiteItems.Count; i++)
                _websiteWindows.Add(new WebsiteOverlayWindow(_websiteItems[i]));
            UpdateWebsiteWindows();
            RefreshServerOnlineStatesAsync();
            // The first online check runs on every load. Only the 30-second repeat depends on
            // ShowOnlineServers.
            if (_project.UpdateConfig.ShowOnlineServers) _serverOnlineTimer.Start();
            QueueRefreshUpdateState();
            PromptCreateDesktopShortcutIfNeeded();
        }

        private void ServerOnlineTimer_Tick(object sender, EventArgs e)
        {
            RefreshServerOnlineStatesAsync();
        }

        private void LauncherWindow_Closed(object sender, EventArgs e)
        {
            _serverOnlineTimer.Stop();
            _websiteWindowUpdateTimer.Stop();
            // The hook is removed so WndProc is not called after the window is gone.
            if (_hwndSource != null) _hwndSource.RemoveHook(WndProc);
            CleanupAudio();
            CloseWebsiteWindows();
            foreach (ChromaKeyVideoControl video in _videoHosts) video.Stop();
            for (var i = 0; i < _temporaryAssetFiles.Count; i++)
            {
                try
                {
                    // A file that cannot be deleted is skipped, so one locked file does not keep
                    // the rest on disk.
                    File.Delete(_temporaryAssetFiles[i]);
                }
                catch
                {
                }
            }
            _temporaryAssetFiles.Clear();
        }

        /// <summary>
        /// The launcher's rectangle in design space: the export size when set, else the canvas
        /// size, 1280 by 720 when neither is positive.
        /// </summary>
        private static Rect GetLauncherRuntimeBounds(ProjectFile project)
        {
            double width = project.LauncherExportWidth > 0 ? project.LauncherExportWidth : project.CanvasWidth;
            double height = project.LauncherExportHeight > 0 ? project.LauncherExportHeight : project.CanvasHeight;
            // The origin always comes from the export position, even when the size falls back.
            // Export width 0 with canvas 1024 by 0 gives 1024 by 720.
            return new Rect(project.LauncherExportX, project.LauncherExportY, width <= 0 ? 1280 : width, height <= 0 ? 720 : height);
        }

        private static bool IsFrame(ElementData item)
        {
            return string.Equals(item.FrameMode, "Frame", StringComparison.OrdinalIgnoreCase);
        }

        private static string FrameFillStyle(ElementData item)
        {
            // An explicit style wins. Otherwise a secondary colour implies a gradient, and a
            // background other than fully transparent #00000000 implies solid.
            if (string.Equals(item.FrameFillStyle, "Gradient", StringComparison.OrdinalIgnoreCase)) return "Gradient";
            if (string.Equals(item.FrameFillStyle, "Solid", StringComparison.OrdinalIgnoreCase)) return "Solid";
            if (!string.IsNullOrWhiteSpace(item.BackgroundSecondary)) return "Gradient";
            if (!string.IsNullOrWhiteSpace(item.Background) && !string.Equals(item.Background, "#00000000", StringComparison.OrdinalIgnoreCase)) return "Solid";
            return "Transparent";
        }

        private static string FrameBorderStyle(ElementData item)
        {
            if (string.Equals(item.FrameBorderStyle, "Gradient", StringComparison.OrdinalIgnoreCase)) return "Gradient";
            if (string.Equals(item.FrameBorderStyle, "Solid", StringComparison.OrdinalIgnoreCase)) return "Solid";
            if (!string.IsNullOrWhiteSpace(item.FrameBorderSecondary)) return "Gradient";
            // An implicit solid border needs both a positive thickness and a foreground colour
            // that is not fully transparent.
            if (item.FrameBorderThickness > 0 && !string.IsNullOrWhiteSpace(item.Foreground) && !string.Equals(item.Foreground, "#00000000", StringComparison.OrdinalIgnoreCase)) return "Solid";
            return "None";
        }

        private static Brush BrushFromHex(string hex, Brush fallback)
        {
            return ButtonShapeVisualFactory.BrushFromHex(hex, fallback);
        }

        private static Color ColorFromHex(string hex, Color fallback)
        {
            var brush = ButtonShapeVisualFactory.BrushFromHex(hex, null) as SolidColorBrush;
            return brush != null ? brush.Color : fallback;
        }

        private static Brush CreateFrameBrush(ElementData item)
        {
            if (!IsFrame(item)) return Brushes.Transparent;
            string fill = FrameFillStyle(item);
            // An explicit Gradient fill with no BackgroundSecondary matches neither branch and
            // draws transparent. A gradient at 90 degrees runs top to bottom.
            Brush brush = fill == "Gradient" && !string.IsNullOrWhiteSpace(item.BackgroundSecondary)
                ? new LinearGradientBrush(ColorFromHex(item.Background ?? "#1B1B1C", Colors.Black), ColorFromHex(item.BackgroundSecondary, Colors.Black), 90)
                : fill == "Solid" ? ButtonShapeVisualFactory.BrushFromHex(item.Background ?? "#1B1B1C", Brushes.Black) : Brushes.Transparent;
            // Brushes.Transparent and shared brushes are frozen, and setting Opacity on a frozen
            // brush throws, so a frozen one is cloned first.
            if (brush.IsFrozen) brush = brush.Clone();
            // An opacity of 0 or less means fully opaque, and values above 1 are capped. 0 gives
            // 1, 1.5 gives 1, 0.4 stays 0.4.
            brush.Opacity = item.BackgroundOpacity <= 0 ? 1 : Math.Min(1, item.BackgroundOpacity);
            return brush;
        }

        private static Brush CreateFrameBorderBrush(ElementData item)
        {
            if (!IsFrame(item)) return Brushes.Transparent;
            string border = FrameBorderStyle(item);
            // The border gradient uses angle 0, so it runs left to right, unlike the vertical
            // fill.
            if (border == "Gradient" && !string.IsNullOrWhiteSpace(item.FrameBorderSecondary))
                return new LinearGradientBrush(ColorFromHex(item.Foreground ?? "#5EB9FF", Colors.DeepSkyBlue), ColorFromHex(item.FrameBorderSecondary, Colors.MediumPurple), 0);
            return border == "Solid" ? ButtonShapeVisualFactory.BrushFromHex(item.Foreground ?? "#5EB9FF", Brushes.DeepSkyBlue) : Brushes.Transparent;
        }

        private static Thickness CreateFrameBorderThickness(ElementData item)
        {
            return IsFrame(item) && FrameBorderStyle(item) != "None"
                ? new Thickness(item.FrameBorderThickness <= 0 ? 2 : item.FrameBorderThickness)
                : new Thickness(0);
        }

        /// <summary>
        /// Video or Gif as the editor stores them; anything else is an image.
        /// </summary>
        private static string NormalizeFrameMediaKind(ElementData item)
        {
            if (string.Equals(item.FrameMediaKind, "Video", StringComparison.OrdinalIgnoreCase)) return "Video";
            if (string.Equals(item.FrameMediaKind, "Gif", StringComparison.OrdinalIgnoreCase)) return "Gif";
            return "Image";
        }

        /// <summary>
        /// A rooted path stays; a relative one resolves against the project's folder, then the
        /// launcher's own folder. Null when neither has the file.
        /// </summary>
        private string ResolveProjectRelativePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return null;
            string trimmed = path.Trim();
            // A rooted path gets no fallback: it either exists as given or resolves to null.
            if (Path.IsPathRooted(trimmed)) return File.Exists(trimmed) ? trimmed : null;
            // The project's folder is searched before the launcher's own, so a project file's
            // assets win over same-named ones beside the exe.
            foreach (string root in new[] { _projectBaseDirectory, AppContext.BaseDirectory })
            {
                string candidate = Path.Combine(root ?? string.Empty, trimmed);
                if (File.Exists(candidate)) return candidate;
            }
            return null;
        }

        private bool IsWindowsDpiBypassActive()
        {
            return _windowsDpiBypassActive;
        }

        /// <summary>
        /// With IgnoreWindowsDpiConfiguration the launcher keeps its design size in device pixels:
        /// the content is scaled back by the monitor's DPI factor.
        /// </summary>
        private void ApplyWindowsDpiBypassFromSource()
        {
            _windowsDpiBypassActive = _project != null && _project.UpdateConfig != null && _project.UpdateConfig.IgnoreWindowsDpiConfiguration;
            // Returns before any transform when the option is off or the HWND or its composition
            // target does not exist yet.
            if (!_windowsDpiBypassActive || _hwndSource == null || _hwndSource.CompositionTarget == null) return;
            Matrix toDevice = _hwndSource.CompositionTarget.TransformToDevice;
            // Scaling back by the monitor factor keeps one design unit per device pixel. At 150 %
            // DPI, M11 is 1.5, the scale is 0.667, and a 1280-wide design gets a Width of 853.33
            // DIPs, which is 1280 device pixels.
            double scaleX = toDevice.M11 <= 0 ? 1 : 1 / toDevice.M11;
            double scaleY = toDevice.M22 <= 0 ? 1 : 1 / toDevice.M22;
            _canvas.LayoutTransform = new ScaleTransform(scaleX, scaleY);
            Width = _designWindowWidth * scaleX;
            Height = _designWindowHeight * scaleY;
            ScheduleWebsiteWindowUpdate();
        }

        private void TryLaunchLocalProgram(string path, string missingMessage)
        {
            Process started;
            TryLaunchLocalProgram(path, missingMessage, null, out started, true);
        }

        /// <summary>
        /// Starts a program of the launcher folder (a relative path resolves against it); a missing
        /// file shows missingMessage. The start token, when given, is the program's argument.
        /// </summary>
        private bool TryLaunchLocalProgram(string path, string missingMessage, string startToken, out Process started, bool useShellExecute)
        {
            started = null;
            // Unlike asset paths, a relative program path resolves only against the launcher
            // folder. A null or blank path is reported as missing.
            string resolved = Path.IsPathRooted(path ?? string.Empty) ? path : Path.Combine(AppContext.BaseDirectory, path ?? string.Empty);
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(resolved))
            {
                LauncherLogService.Error("Khong tim thay file de chay: '" + resolved + "'.");
                MessageBox.Show(missingMessage, "Launcher", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            try
            {
                var info = new ProcessStartInfo(resolved)
                {
                    WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(resolved)),
                    UseShellExecute = useShellExecute,
                    Arguments = startToken ?? string.Empty
                };
                // Process.Start can return null when no new process is started, which the log
                // shows as Pid "?".
                started = Process.Start(info);
                LauncherLogService.Info("Da chay '" + resolved + "'. Pid=" + (started != null ? started.Id.ToString() : "?") + ".");
                return true;
            }
            catch (Exception ex)
            {
                LauncherLogService.Error("Khong chay duoc '" + resolved + "': " + ex);
                MessageBox.Show(ex.Message, "Launcher", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// The instance limit (UpdateConfigData.CanStartMoreGameProcesses) for the program the
        /// Start button starts.
        /// </summary>
        private bool CanStartMoreGameProcesses(string target)
        {
            return _project == null || _project.UpdateConfig == null || _project.UpdateConfig.CanStartMoreGameProcesses(target);
        }

        private void BeginBringStartedProcessToFront(Process process, string target)
        {
            // The task is not awaited; BringStartedProcessToFrontAsync catches its own exceptions.
            var ignored = BringStartedProcessToFrontAsync(process, target);
        }

        /// <summary>
        /// Waits up to 15 seconds for the game's main window, then restores it and brings it to the
        /// front.
        /// </summary>
        private async Task BringStartedProcessToFrontAsync(Process process, string target)
        {
            try
            {
                // Windows restricts which process may take the foreground, so the game is granted
                // that right before it opens its window.
                NativeMethods.AllowSetForegroundWindow(process.Id);
                // 60 tries, 250 ms apart, give the 15-second limit.
                for (int i = 0; i < 60; i++)
                {
                    // MainWindowHandle is cached by Process, and Refresh makes each try read it
                    // anew.
                    process.Refresh();
                    // A game that has already quit has no window to bring forward.
                    if (process.HasExited) return;
                    IntPtr handle = process.MainWindowHandle;
                    if (handle != IntPtr.Zero)
                    {
                        NativeMethods.ShowWindow(handle, NativeMethods.SW_RESTORE);
                        NativeMethods.SetForegroundWindow(handle);
                        LauncherLogService.Info("Da dua cua so game len truoc. Target='" + target + "'.");
                        return;
                    }
                    await Task.Delay(250);
                }
            }
            catch (Exception ex)
            {
                LauncherLogService.Error("Khong dua duoc cua so game len truoc: " + ex.Message);
            }
        }

        /// <summary>
        /// A .lnk through the Windows shell's own shortcut object.
        /// </summary>
        private static void CreateDesktopShortcut(string shortcutPath, string targetPath)
        {
            Type shellType = Type.GetTypeFromProgID("WScript.Shell");
            dynamic shell = Activator.CreateInstance(shellType);
            dynamic shortcut = shell.CreateShortcut(shortcutPath);
            shortcut.TargetPath = targetPath;
            shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);
            // ",0" takes the first icon in the target exe.
            shortcut.IconLocation = targetPath + ",0";
            shortcut.Save();
        }

        /// <summary>
        /// A button's own window (as the editor's preview shows it): ButtonWindowTitle, else the
        /// button's text, and ButtonWindowContent, else the title.
        /// </summary>
        private void ShowButtonDialog(ElementData item, bool showContent)
        {
            // Without ButtonWindowTitle, the button's text is the title only when no content is
            // shown, and "Launcher" otherwise. Content then falls back to that title.
            string title = !string.IsNullOrWhiteSpace(item.ButtonWindowTitle)
                ? item.ButtonWindowTitle
                : !showContent && !string.IsNullOrWhiteSpace(item.Text) ? item.Text : "Launcher";
            string content = !string.IsNullOrWhiteSpace(item.ButtonWindowContent) ? item.ButtonWindowContent : title;
            var dialog = new Window
            {
                Owner = this,
                Title = title,
                Width = 520,
                Height = 360,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Background = new SolidColorBrush(Color.FromRgb(18, 18, 20)),
                Content = new Border
                {
                    Padding = new Thickness(18),
                    Child = new ScrollViewer
                    {
                        VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                        Content = new TextBlock { Text = content, Foreground = Brushes.White, TextWrapping = TextWrapping.Wrap }
                    }
                }
            };
            dialog.ShowDialog();
        }

        /// <summary>
        /// The settings window as designed (the project's settings elements on their own canvas),
        /// read from and saved to LauncherOption.if.
        /// </summary>
        private void ShowLauncherOptionsDialog()
        {
            var context = new SettingsDialogContext { Options = ReadLauncherOptions() };
            // Each side falls back from export size to canvas size to 420 by 390, separately.
            double width = _project.SettingsExportWidth > 0 ? _project.SettingsExportWidth : (_project.SettingsCanvasWidth > 0 ? _project.SettingsCanvasWidth : 420);
            double height = _project.SettingsExportHeight > 0 ? _project.SettingsExportHeight : (_project.SettingsCanvasHeight > 0 ? _project.SettingsCanvasHeight : 390);
            var origin = new Rect(_project.SettingsExportX, _project.SettingsExportY, width, height);
            var canvas = new Canvas { Width = width, Height = height, Background = Brushes.Transparent };
            var dialog = new Window
            {
                Owner = this,
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Width = width,
                Height = height,
                Content = canvas,
                ShowInTaskbar = false
            };
            // Set before the controls are built, because the Save and Cancel handlers close the
            // dialog through the context.
            context.Dialog = dialog;
            dialog.MouseLeftButtonDown += (s, e) =>
            {
                if (!IsInteractiveElementSource(e.OriginalSource as DependencyObject)) dialog.DragMove();
            };

            foreach (ElementData source in _project.SettingsElements.Where(e => e != null && !e.IsHidden))
            {
                // Cloning against the settings origin makes X and Y relative to this dialog's
                // canvas.
                ElementData item = CloneForRuntimeBounds(source, origin);
                FrameworkElement control = CreateSettingsControl(item, context);
                Canvas.SetLeft(control, item.X);
                Canvas.SetTop(control, item.Y);
                control.Width = item.Width;
                control.Height = item.Height;
                canvas.Children.Add(control);
            }
            dialog.ShowDialog();
        }

        private FrameworkElement CreateSettingsControl(ElementData item, SettingsDialogContext context)
        {
            if (IsSettingsLanguageControl(item))
            {
                WrapPanel checks = CreateSettingsLanguageChecks(item, context);
                context.LanguageChecks = checks;
                return checks;
            }
            if (IsSettingsResolutionControl(item))
            {
                var combo = new ComboBox();
                AddResolutionComboItems(combo);
                SelectTaggedComboItem(combo, context.Options.DevModeIndex);
                ApplyTransparentComboChrome(combo);
                context.ResolutionBox = combo;
                return combo;
            }
            if (string.Equals(item.Type, "Input", StringComparison.OrdinalIgnoreCase))
            {
                var box = new TextBox { Text = context.Options.Id ?? string.Empty, VerticalContentAlignment = VerticalAlignment.Center };
                ApplyTransparentTextBoxChrome(box);
                context.AccountBox = box;
                return box;
            }
            if (string.Equals(item.ButtonKind, "Checkbox", StringComparison.OrdinalIgnoreCase) || string.Equals(item.ButtonKind, "Check", StringComparison.OrdinalIgnoreCase))
            {
                var check = new CheckBox { Content = CreateOptionLabel(item.Text), VerticalContentAlignment = VerticalAlignment.Center };
                ApplyVisibleCheckBoxChrome(check);
                // "1" means checked. A checkbox that is none of the three named options edits
                // WindowMode.
                if (IsSettingsFps60Control(item)) { check.IsChecked = context.Options.Fps60 == "1"; context.Fps60Box = check; }
                else if (IsSettingsHideGameControl(item)) { check.IsChecked = context.Options.HideGameToTray == "1"; context.HideGameBox = check; }
                else if (IsSettingsCamera3DControl(item)) { check.IsChecked = context.Options.Camera3D == "1"; context.Camera3DBox = check; }
                else { check.IsChecked = context.Options.WindowMode == "1"; context.WindowModeBox = check; }
                return check;
            }
            if (string.Equals(item.Type, "Button", StringComparison.OrdinalIgnoreCase))
            {
                Border button = CreateSettingsButton(item);
                AttachSettingsButtonEffectBehavior(button, item);
                button.MouseLeftButtonUp += (s, e) =>
                {
                    // A settings button whose text is neither Save nor Cancel does nothing on
                    // click.
                    if (IsSaveButtonText(item.Text))
                    {
                        SaveDesignedLauncherOptions(context);
                        context.Dialog.Close();
                    }
                    else if (IsCancelButtonText(item.Text))
                    {
                        context.Dialog.Close();
                    }
                };
                return button;
            }
            // Any other settings element is drawn as it is in the main window.
            return CreateElement(item);
        }

        private async Task ExecuteUpdateButtonAction(ElementData item)
        {
            // The flag is set before the first await, so a second click during a running update
            // returns here.
            if (_isGameUpdateRunning)
            {
                LauncherLogService.Info("Bo qua Update vi dang co cap nhat game khac dang chay.");
                return;
            }

            _isGameUpdateRunning = true;
            ApplyUpdateAwareButtonStates();
            // Progress is reset to zero before the worker starts.
            UpdateProgressVisuals(0, 0, false, null);
            try
            {
                string error = null;
                // The worker's error message reaches this thread through the captured out
                // variable.
                bool updated = await Task.Run(() => PerformGameUpdate(out error));
                if (!updated)
                {
                    // A failed update withdraws any completion recorded earlier in the session.
                    _hasCompletedGameUpdateInSession = false;
                    RefreshProgressVisuals();
                    MessageBox.Show("Game update failed.\n" + error, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                _hasCompletedGameUpdateInSession = true;
                _hasCompletedManualUpdateStepInSession = true;
                _gameUpdateRequired = false;
                UpdateProgressVisuals(100, 100, true, null);
            }
            finally
            {
                // Runs after both success and the failure message, so the buttons are re-enabled
                // either way.
                _isGameUpdateRunning = false;
                ApplyUpdateAwareButtonStates();
            }
        }

        /// <summary>
        /// Runs on a worker thread: brings the launcher folder up to date with the selected
        /// server's file list, showing progress.
        /// </summary>
        private bool PerformGameUpdate(out string error)
        {
            error = null;
            try
            {
                var engine = new GameUpdateEngine(AppContext.BaseDirectory, null)
                {
                    Progress = (done, total, file, filePercent) => UpdateProgressVisuals(total == 0 ? 100 : filePercent, total == 0 ? 100 : (done + filePercent / 100.0) * 100.0 / total, false, file)
                };
                int written = engine.Update(GetActiveUpdateConfig());
                LauncherLogService.Info("Cap nhat game xong. Files=" + written + ".");
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                LauncherLogService.Error("Cap nhat game that bai: " + ex);
                return false;
            }
        }

        /// <summary>
        /// Runs on a worker thread: does the selected server's list name a file this folder lacks
        /// or has in another form? An unreachable or refused list counts as needing the update.
        /// </summary>
        private UpdateStateResult EvaluateUpdateStateCore()
        {
            var result = new UpdateStateResult();
            UpdateConfigData config = GetActiveUpdateConfig();
            // With no file list URL, nothing is checked and the result is returned as constructed.
            if (config == null || string.IsNullOrWhiteSpace(config.Md5FileListUrl)) return result;
            try
            {
                var engine = new GameUpdateEngine(AppContext.BaseDirectory, null);
                result.GameUpdateRequired = engine.FindOutdated(engine.LoadList(config)).Count > 0;
            }
            catch (Exception ex)
            {
                LauncherLogService.Error("Khong kiem tra duoc trang thai cap nhat: " + ex.Message);
                // A failed check counts as needing the game update.
                result.GameUpdateRequired = true;
            }
            return result;
        }

        private void ApplyUpdateStateResult(UpdateStateResult result)
        {
            _gameUpdateRequired = result.GameUpdateRequired;
            _launcherUpdateRequired = result.LauncherUpdateRequired;
            if (!_gameUpdateRequired && !_launcherUpdateRequired)
            {
                // When nothing needs updating, the session counts as updated and the progress
                // shows full.
                _hasCompletedGameUpdateInSession = true;
                UpdateProgressVisuals(100, 100, true, null);
            }
            else
            {
                RefreshProgressVisuals();
            }
            ApplyUpdateAwareButtonStates();
        }
    }
}
