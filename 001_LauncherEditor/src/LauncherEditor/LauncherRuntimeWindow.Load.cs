/*
 * Builds the runtime launcher window from a project that is either read from a JSON file path or
 * passed in already deserialized, such as one pulled from the running executable by
 * ReadEmbeddedProject. Both constructors attach their own event handlers and timers, then a load
 * routine copies project settings into fields, clears the stage canvas, overlays, video controls
 * and element slots, sizes the window from the launcher export rectangle, and adds one visual per
 * visible element in ZIndex order, sending website elements to overlay windows. Helpers build
 * element borders, swap hover and pressed images, normalize loosely typed strings such as on/off
 * values, element types and size modes, and read and write a key:value settings file in the
 * application folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Net.Http;
using System.Collections.Concurrent;
using Microsoft.Win32;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Launcher;
using LauncherSupport;
using Localization;
using WpfWindowChrome = System.Windows.Shell.WindowChrome;
using WpfWindowResizeBorderThickness = System.Windows.Shell.WindowResizeBorderThickness;

namespace LauncherEditor;

public partial class LauncherRuntimeWindow : Window
{
    /// <summary>
    /// Website elements live here instead of on StageCanvas; each load calls CloseOverlayWindows
    /// before adding any new ones.
    /// </summary>
    private readonly List<WebsiteOverlayWindow> overlayWindows = new();
    private readonly List<ChromaKeyVideoControl> videoControls = new();
    /// <summary>
    /// Fires every 60 ms once started; WireSettingsTimer attaches RuntimeSyncTimer_Tick in both
    /// constructors, and nothing in this file starts it.
    /// </summary>
    private readonly DispatcherTimer pollTimer = new() { Interval = TimeSpan.FromMilliseconds(60) };
    private EditorLanguage language = EditorLanguage.Vietnamese;
    private UpdateConfigData updateConfig = new();
    private FlagSet exportSettings = new();
    private readonly List<string> pendingMessages = new();
    /// <summary>
    /// Copies of the project's Elements made through CloneElement; the load loops themselves read
    /// project.Elements, not this list.
    /// </summary>
    private List<LauncherElementData> elements = new();
    /// <summary>
    /// Copies of the project's SettingsElements, built the same way as elements.
    /// </summary>
    private List<LauncherElementData> elements2 = new();
    /// <summary>
    /// The 420 by 390 defaults match the fallbacks the load routines apply when the project's
    /// settings canvas size is zero or negative.
    /// </summary>
    private double designWidth = 420;
    private double designHeight = 390;
    /// <summary>
    /// Holds the normalized settings export size mode string, not a color; NormalizeExportSizeMode
    /// only ever yields the custom mode, the match-preview mode or its fallback.
    /// </summary>
    private string backgroundColor = StringTable.MatchPreviewMode();
    /// <summary>
    /// Holds the settings export width, falling back to designWidth when the project gives zero or
    /// less.
    /// </summary>
    private double marginLeft = 420;
    private double settingsExportHeight = 390;
    private readonly List<ElementSlot> elementSlots = new();
    /// <summary>
    /// -1 means no item is selected.
    /// </summary>
    private int selectedIndex = -1;
    /// <summary>
    /// Fires every 10 seconds; each constructor attaches its own server poll handler, so the file
    /// and embedded modes poll through different methods.
    /// </summary>
    private readonly DispatcherTimer carouselTimer = new() { Interval = TimeSpan.FromSeconds(10) };
    /// <summary>
    /// Keyed by an int index.
    /// </summary>
    private readonly Dictionary<int, bool> serverReachability = new();

    /// <summary>
    /// File mode: the project comes from a JSON path and the window runs with isPreviewMode set to
    /// true.
    /// </summary>
    public LauncherRuntimeWindow(string path)
    {
        // ProcessRenderMode is process-wide, so this switches every WPF window in the process to
        // software rendering, not only this one.
        RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
        InitializeComponent();
        // Hooks the 60 ms timer before loading, so the handler is already attached whenever other
        // code starts the timer.
        WireSettingsTimer();
        // The logger must be initialized before the first LogInfo call just below.
        FileLogger.Initialize(AppContext.BaseDirectory);
        FileLogger.LogInfo(StringTable.RuntimeOpenedFromPathLog() + path + StringTable.LogLineEnd());

        MouseLeftButtonDown += OnWindowMouseLeftButtonDown;
        SourceInitialized += RuntimeWindow_SourceInitialized;
        Loaded += RuntimeWindow_Loaded;
        PreviewKeyDown += OnWindowKeyDown;
        carouselTimer.Tick += ServerPollTimer_Tick;
        LocationChanged += RuntimeWindow_LocationChanged;
        Closing += RuntimeWindow_Closing;
        Closed += RuntimeWindow_Closed;
        isPreviewMode = true;
        // Loading runs inside the constructor after all handlers are attached, so Loaded and
        // SourceInitialized see a fully built stage; read or JSON errors thrown by
        // LoadProjectFromFile escape the constructor.
        LoadProjectFromFile(path);
    }

    /// <summary>
    /// Embedded mode: the project is already in memory, isPreviewMode is false, and a parallel set
    /// of Embedded* handlers replaces the file-mode ones.
    /// </summary>
    public LauncherRuntimeWindow(LauncherProjectFile runtimeProject)
    {
        RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
        InitializeComponent();
        WireSettingsTimer();
        FileLogger.Initialize(AppContext.BaseDirectory);
        FileLogger.LogInfo(StringTable.RuntimeOpenedEmbeddedLog());

        MouseLeftButtonDown += OnWindowMouseLeftButtonDown;
        SourceInitialized += EmbeddedRuntimeWindow_SourceInitialized;
        Loaded += EmbeddedRuntimeWindow_Loaded;
        PreviewKeyDown += OnWindowKeyDown;
        carouselTimer.Tick += EmbeddedServerPollTimer_Tick;
        LocationChanged += EmbeddedRuntimeWindow_LocationChanged;
        Closing += EmbeddedRuntimeWindow_Closing;
        Closed += EmbeddedRuntimeWindow_Closed;
        isPreviewMode = false;
        LoadProject(runtimeProject);
    }

    /// <summary>
    /// Reads a project appended to the running executable, laid out as JSON bytes, then an 8-byte
    /// length, then the marker. Example: marker found at offset 1000 with a stored length of 200
    /// puts the length field at 992–999 and the payload at 792–991. Returns null when the process
    /// path is unknown, the marker index is below 8, or the length is out of range.
    /// </summary>
    public static LauncherProjectFile? ReadEmbeddedProject()
    {
        var exePath = Environment.ProcessPath;
        if (string.IsNullOrWhiteSpace(exePath) || !File.Exists(exePath))
        {
            return null;
        }

        // Loads the whole executable into memory, so the payload is limited by available memory
        // and by the int casts further down.
        var bytes = File.ReadAllBytes(exePath);
        var marker = Encoding.UTF8.GetBytes(StringTable.EmbeddedPayloadMarker());
        var markerIndex = IndexOfBytes(bytes, marker);
        // The 8-byte length field must fit before the marker, so any index under 8 is rejected.
        if (markerIndex < 8)
        {
            return null;
        }

        // BitConverter uses the machine's byte order, so the writer of the payload has to use the
        // same order.
        var length = BitConverter.ToInt64(bytes, markerIndex - 8);
        var payloadStart = markerIndex - 8 - length;
        // Blocks non-positive lengths, payloads that would start before byte 0, and values too
        // large for the int offset and count that GetString needs.
        if (length <= 0 || payloadStart < 0 || payloadStart > int.MaxValue || length > int.MaxValue)
        {
            return null;
        }

        var json = Encoding.UTF8.GetString(bytes, (int)payloadStart, (int)length);
        // Malformed JSON makes Deserialize throw rather than return null, and a literal JSON null
        // yields null.
        return JsonSerializer.Deserialize<LauncherProjectFile>(json, jsonOptions);
    }

    private void WireSettingsTimer()
    {
        pollTimer.Tick += RuntimeSyncTimer_Tick;
    }

    /// <summary>
    /// Adds the window message hook at most once; PresentationSource is null before the native
    /// window exists, which leaves hwndSource null so a later call can try again.
    /// </summary>
    private void AttachHwndHook()
    {
        if (hwndSource is not null)
        {
            return;
        }

        hwndSource = PresentationSource.FromVisual(this) as HwndSource;
        hwndSource?.AddHook(WindowInteropHookProc);
    }

    /// <summary>
    /// Safe to call when no hook is attached; clearing hwndSource lets AttachHwndHook attach again
    /// later.
    /// </summary>
    private void DetachHwndHook()
    {
        if (hwndSource is null)
        {
            return;
        }

        hwndSource.RemoveHook(WindowInteropHookProc);
        hwndSource = null;
    }

    /// <summary>
    /// Any change here must also be made in LoadProject, because the two routines repeat the same
    /// steps and differ only in logging, the null check and the asset base directory.
    /// </summary>
    private void LoadProjectFromFile(string path)
    {
        FileLogger.LogInfo(StringTable.LoadingProjectFromLog() + path + StringTable.LogLineEnd());
        // IO and JSON exceptions are not caught here and reach the constructor.
        var json = File.ReadAllText(path);
        var project = JsonSerializer.Deserialize<LauncherProjectFile>(json, jsonOptions);

        // On a null project the method only logs and returns, so the window keeps its field
        // defaults and an empty stage.
        if (project is null)
        {
            FileLogger.LogMessage(StringTable.ProjectLoadFailedLog());
            return;
        }

        language = project.Language;
        projectFile = project;
        // A missing update section becomes a default UpdateConfigData, so later code can read its
        // properties without null checks.
        updateConfig = project.UpdateConfig ?? new UpdateConfigData();
        FileLogger.LogInfo($"{StringTable.FileUpdateConfigLog()}{updateConfig.Md5FileListUrl}{StringTable.UpdateFilesPathLabel()}{updateConfig.UpdateFilesPath}{StringTable.LauncherUploadPathLabel()}{updateConfig.LauncherExeUploadPath}{StringTable.GameExePathLabel()}{updateConfig.MuExePath}{StringTable.LogLineEnd()}");
        // Runs after projectFile is assigned, so it sees the newly loaded project.
        ResetServerIndexIfNeeded();
        elements = project.Elements.Select(CloneElement).ToList();
        elements2 = project.SettingsElements.Select(CloneElement).ToList();
        // A project with SettingsCanvasWidth 0 gives designWidth 420; a width of 600 is kept as
        // 600.
        designWidth = project.SettingsCanvasWidth <= 0 ? 420 : project.SettingsCanvasWidth;
        designHeight = project.SettingsCanvasHeight <= 0 ? 390 : project.SettingsCanvasHeight;
        backgroundColor = NormalizeExportSizeMode(project.SettingsExportSizeMode, StringTable.MatchPreviewMode());
        // Export size falls back to the design size, e.g. a width of 0 with designWidth 420 gives
        // 420; this relies on designWidth and designHeight being set just above.
        marginLeft = project.SettingsExportWidth > 0 ? project.SettingsExportWidth : designWidth;
        settingsExportHeight = project.SettingsExportHeight > 0 ? project.SettingsExportHeight : designHeight;
        scaleX = project.SettingsExportX;
        scaleY = project.SettingsExportY;
        // Clears download and edit flags so nothing left from an earlier load carries over.
        isDownloading = false;
        hasPendingEdits = false;
        FileLogger.LogInfo($"{StringTable.FileProjectReadyLog()}{project.Elements.Count}{StringTable.LogPathLabel()}{FileLogger.GetLogPath()}{StringTable.LogLineEnd()}");
        // Clears the stage, overlays, video controls and slots before rebuilding, so loading again
        // does not duplicate visuals.
        StageCanvas.Children.Clear();
        CloseOverlayWindows();
        videoControls.Clear();
        elementSlots.Clear();

        // Sizes the window and canvas before elements are created.
        ResizeToProject(project);

        // Asset base directory for CreateElement is the project file's folder; GetDirectoryName
        // returns null for a root path.
        var runtimeDirectory = Path.GetDirectoryName(path);
        // OrderBy is stable, so elements with equal ZIndex are added in file order, and higher
        // ZIndex values are added later.
        foreach (var element in project.Elements.OrderBy(item => item.ZIndex))
        {
            if (element.IsHidden)
            {
                continue;
            }

            // Website elements become separate overlay windows and never join StageCanvas.
            if (element.Type == LauncherElementType.Website)
            {
                AddWebsiteOverlay(element);
                continue;
            }

            StageCanvas.Children.Add(CreateElement(element, runtimeDirectory, project));
        }

        // These refresh calls run only after every visual has been created, so they can reach all
        // elements of the new project.
        UpdateGroupVisibility();
        RefreshButtonStates();
        UpdateProgressItems();
        ReloadServerStatuses();
        StartAutoUpdate(project);
    }

    /// <summary>
    /// Embedded counterpart of LoadProjectFromFile; the caller supplies a non-null project, so
    /// there is no null check, and assets resolve against AppContext.BaseDirectory.
    /// </summary>
    private void LoadProject(LauncherProjectFile project)
    {
        FileLogger.LogInfo(StringTable.ApplyingEmbeddedProjectLog());
        language = project.Language;
        projectFile = project;
        updateConfig = project.UpdateConfig ?? new UpdateConfigData();
        FileLogger.LogInfo($"{StringTable.EmbeddedUpdateConfigLog()}{updateConfig.Md5FileListUrl}{StringTable.UpdateFilesPathLabel()}{updateConfig.UpdateFilesPath}{StringTable.LauncherUploadPathLabel()}{updateConfig.LauncherExeUploadPath}{StringTable.GameExePathLabel()}{updateConfig.MuExePath}{StringTable.LogLineEnd()}");
        ResetServerIndexIfNeeded();
        elements = project.Elements.Select(CloneElement).ToList();
        elements2 = project.SettingsElements.Select(CloneElement).ToList();
        designWidth = project.SettingsCanvasWidth <= 0 ? 420 : project.SettingsCanvasWidth;
        designHeight = project.SettingsCanvasHeight <= 0 ? 390 : project.SettingsCanvasHeight;
        backgroundColor = NormalizeExportSizeMode(project.SettingsExportSizeMode, StringTable.MatchPreviewMode());
        marginLeft = project.SettingsExportWidth > 0 ? project.SettingsExportWidth : designWidth;
        settingsExportHeight = project.SettingsExportHeight > 0 ? project.SettingsExportHeight : designHeight;
        scaleX = project.SettingsExportX;
        scaleY = project.SettingsExportY;
        isDownloading = false;
        hasPendingEdits = false;
        FileLogger.LogInfo($"{StringTable.EmbeddedProjectReadyLog()}{project.Elements.Count}{StringTable.LogPathLabel()}{FileLogger.GetLogPath()}{StringTable.LogLineEnd()}");
        StageCanvas.Children.Clear();
        CloseOverlayWindows();
        videoControls.Clear();
        elementSlots.Clear();

        ResizeToProject(project);

        var runtimeDirectory = AppContext.BaseDirectory;
        foreach (var element in project.Elements.OrderBy(item => item.ZIndex))
        {
            if (element.IsHidden)
            {
                continue;
            }

            if (element.Type == LauncherElementType.Website)
            {
                AddWebsiteOverlay(element);
                continue;
            }

            StageCanvas.Children.Add(CreateElement(element, runtimeDirectory, project));
        }

        UpdateGroupVisibility();
        RefreshButtonStates();
        UpdateProgressItems();
        ReloadServerStatuses();
        StartAutoUpdate(project);
    }

    /// <summary>
    /// Only the width and height of the computed rectangle are applied; its X and Y are ignored
    /// here.
    /// </summary>
    private void ResizeToProject(LauncherProjectFile project)
    {
        var runtimeBounds = ComputeLauncherRect(project);
        var runtimeWidth = runtimeBounds.Width;
        var runtimeHeight = runtimeBounds.Height;

        Width = runtimeWidth;
        Height = runtimeHeight;
        StageCanvas.Width = runtimeWidth;
        StageCanvas.Height = runtimeHeight;
    }

    /// <summary>
    /// Uses the export size when positive, otherwise the canvas size, then falls back to 1280 by
    /// 720; e.g. export width 0 and CanvasWidth 0 gives width 1280, while export width 0 and
    /// CanvasWidth 900 gives 900.
    /// </summary>
    private static Rect ComputeLauncherRect(LauncherProjectFile project)
    {
        var logicalWidth = project.LauncherExportWidth > 0 ? project.LauncherExportWidth : project.CanvasWidth;
        var logicalHeight = project.LauncherExportHeight > 0 ? project.LauncherExportHeight : project.CanvasHeight;
        var left = project.LauncherExportX;
        var top = project.LauncherExportY;
        return new Rect(left, top, logicalWidth <= 0 ? 1280 : logicalWidth, logicalHeight <= 0 ? 720 : logicalHeight);
    }

    /// <summary>
    /// Compares case-insensitively and returns the canonical spelling of the matched mode; null or
    /// unrecognized input returns the fallback.
    /// </summary>
    private static string NormalizeExportSizeMode(string? mode, string fallback)
    {
        if (string.Equals(mode, StringTable.CustomSizeMode(), StringComparison.OrdinalIgnoreCase))
        {
            return StringTable.CustomSizeMode();
        }

        if (string.Equals(mode, StringTable.MatchPreviewMode(), StringComparison.OrdinalIgnoreCase))
        {
            return StringTable.MatchPreviewMode();
        }

        return fallback;
    }

    /// <summary>
    /// With an image background, a failed load leaves the border transparent instead of using the
    /// parsed color; an unparsable color falls back to gray.
    /// </summary>
    private Border BuildElementBorder(LauncherElementData element)
    {
        Brush background = ControlFactory.TryParseBrush(element.Background ?? StringTable.DefaultElementBackground(), Brushes.Gray);
        if (element.UseImageBackground)
        {
            var image = LoadImageSource(element);
            if (image is not null)
            {
                background = new ImageBrush(image)
                {
                    Stretch = Stretch.Fill
                };
            }
            else
            {
                background = Brushes.Transparent;
            }
        }

        // The 1-pixel border is drawn in a transparent brush, so it reserves layout space without
        // being visible; image elements get 0.
        return new Border
        {
            CornerRadius = new CornerRadius(Math.Max(0, element.CornerRadius)),
            BorderThickness = new Thickness(element.UseImageBackground ? 0 : 1),
            BorderBrush = Brushes.Transparent,
            Background = background,
            Cursor = Cursors.Hand,
            Tag = element,
            Child = new TextBlock
            {
                Text = element.Text ?? string.Empty,
                FontFamily = new FontFamily(string.IsNullOrWhiteSpace(element.FontFamily) ? StringTable.DefaultFontFamily() : element.FontFamily),
                FontSize = element.FontSize <= 0 ? 16 : element.FontSize,
                Foreground = ControlFactory.TryParseBrush(element.Foreground ?? StringTable.DefaultElementForeground(), Brushes.White),
                HorizontalAlignment = GetHorizontalAlignment(element.TextAlignment),
                VerticalAlignment = VerticalAlignment.Center,
                TextAlignment = GetTextAlignment(element.TextAlignment),
                Margin = new Thickness(10, 0, 10, 0)
            }
        };
    }

    /// <summary>
    /// Rotation pivots on the element's center because the origin is set to 0.5, 0.5 before the
    /// transform is created.
    /// </summary>
    private void BindElementEvents(Border visual, LauncherElementData element)
    {
        visual.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
        visual.RenderTransform = CreateRotationTransform(element.RotationAngle);
        var baseBackground = visual.Background;

        // Loaded reapplies the Normal state, so the look is set once the visual is in the tree.
        visual.Loaded += (_, _) => ApplyVisualInteractionState(visual, element, LauncherRuntimeStateTag.Normal);
        visual.MouseEnter += (_, _) => ApplyVisualInteractionState(visual, element, LauncherRuntimeStateTag.Hover);
        visual.MouseLeave += (_, _) => ApplyVisualInteractionState(visual, element, LauncherRuntimeStateTag.Normal);
        visual.PreviewMouseLeftButtonDown += (_, _) => ApplyVisualInteractionState(visual, element, LauncherRuntimeStateTag.Pressed);
        // Releasing the button returns to Hover, since the pointer is still over the visual.
        visual.PreviewMouseLeftButtonUp += (_, _) => ApplyVisualInteractionState(visual, element, LauncherRuntimeStateTag.Hover);
    }

    /// <summary>
    /// Temporarily points the element's ImagePath and EmbeddedAssetKey at the hover or pressed
    /// variant so LoadImageSource loads it, then restores both values. An empty variant falls back
    /// to the base image, any other state loads the base image, and a failed load leaves the
    /// current background unchanged.
    /// </summary>
    private void ApplyStateImage(Border visual, LauncherElementData element, string state)
    {
        if (!element.UseImageBackground)
        {
            return;
        }

        var originalImagePath = element.ImagePath;
        var originalEmbeddedKey = element.EmbeddedAssetKey;

        if (state == StringTable.HoverState())
        {
            element.ImagePath = string.IsNullOrWhiteSpace(element.HoverImagePath) ? element.ImagePath : element.HoverImagePath;
            element.EmbeddedAssetKey = string.IsNullOrWhiteSpace(element.HoverEmbeddedAssetKey) ? element.EmbeddedAssetKey : element.HoverEmbeddedAssetKey;
        }
        else if (state == StringTable.PressedState())
        {
            element.ImagePath = string.IsNullOrWhiteSpace(element.PressedImagePath) ? element.ImagePath : element.PressedImagePath;
            element.EmbeddedAssetKey = string.IsNullOrWhiteSpace(element.PressedEmbeddedAssetKey) ? element.EmbeddedAssetKey : element.PressedEmbeddedAssetKey;
        }

        var image = LoadImageSource(element);
        if (image is not null)
        {
            visual.Background = new ImageBrush(image)
            {
                Stretch = System.Windows.Media.Stretch.Fill
            };
        }

        element.ImagePath = originalImagePath;
        element.EmbeddedAssetKey = originalEmbeddedKey;
    }

    /// <summary>
    /// Null becomes empty, and input is trimmed and upper-cased, so matching ignores case and
    /// surrounding spaces; a value can be neither on nor off.
    /// </summary>
    private static bool IsOnValue(string? value)
    {
        var normalized = (value ?? string.Empty).Trim().ToUpperInvariant();
        return normalized == StringTable.OnValue1() ||
               normalized == StringTable.OnValue2() ||
               normalized == StringTable.OnValue3() ||
               normalized == StringTable.OnValue4();
    }

    /// <summary>
    /// Uses the same normalization as IsOnValue, checked against six off values.
    /// </summary>
    private static bool IsOffValue(string? value)
    {
        var normalized = (value ?? string.Empty).Trim().ToUpperInvariant();
        return normalized == StringTable.OffValue1() ||
               normalized == StringTable.OffValue2() ||
               normalized == StringTable.OffValue3() ||
               normalized == StringTable.OffValue4() ||
               normalized == StringTable.OffValue5() ||
               normalized == StringTable.OffValue6();
    }

    /// <summary>
    /// Lower-cases the input and replaces the separator, then checks the prefix rules 0 through 16
    /// in order, so the first matching prefix wins. Only after that does it check substring aliases
    /// for codes 0–2 and exact matches for codes 3–5, and anything unmatched, including null,
    /// becomes TypeCode0.
    /// </summary>
    private static string NormalizeElementType(string? value)
    {
        var normalized = (value ?? string.Empty).ToLowerInvariant().Replace(StringTable.TypeSeparator(), StringTable.TypeSeparatorReplacement());
        if (normalized.StartsWith(StringTable.TypePrefix0()))
        {
            return StringTable.TypeCode0();
        }

        if (normalized.StartsWith(StringTable.TypePrefix1()))
        {
            return StringTable.TypeCode1();
        }

        if (normalized.StartsWith(StringTable.TypePrefix2()))
        {
            return StringTable.TypeCode2();
        }

        if (normalized.StartsWith(StringTable.TypePrefix3()))
        {
            return StringTable.TypeCode3();
        }

        if (normalized.StartsWith(StringTable.TypePrefix4()))
        {
            return StringTable.TypeCode4();
        }

        if (normalized.StartsWith(StringTable.TypePrefix5()))
        {
            return StringTable.TypeCode5();
        }

        if (normalized.StartsWith(StringTable.TypePrefix6()))
        {
            return StringTable.TypeCode6();
        }

        if (normalized.StartsWith(StringTable.TypePrefix7()))
        {
            return StringTable.TypeCode7();
        }

        if (normalized.StartsWith(StringTable.TypePrefix8()))
        {
            return StringTable.TypeCode8();
        }

        if (normalized.StartsWith(StringTable.TypePrefix9()))
        {
            return StringTable.TypeCode9();
        }

        if (normalized.StartsWith(StringTable.TypePrefix10()))
        {
            return StringTable.TypeCode10();
        }

        if (normalized.StartsWith(StringTable.TypePrefix11()))
        {
            return StringTable.TypeCode11();
        }

        if (normalized.StartsWith(StringTable.TypePrefix12()))
        {
            return StringTable.TypeCode12();
        }

        if (normalized.StartsWith(StringTable.TypePrefix13()))
        {
            return StringTable.TypeCode13();
        }

        if (normalized.StartsWith(StringTable.TypePrefix14()))
        {
            return StringTable.TypeCode14();
        }

        if (normalized.StartsWith(StringTable.TypePrefix15()))
        {
            return StringTable.TypeCode15();
        }

        if (normalized.StartsWith(StringTable.TypePrefix16()))
        {
            return StringTable.TypeCode16();
        }

        if (normalized.Contains(StringTable.TypeAlias0A()) || normalized.Contains(StringTable.TypeAlias0B()) || normalized == StringTable.TypeExact0())
        {
            return StringTable.TypeCode0();
        }

        if (normalized.Contains(StringTable.TypeAlias1A()) || normalized.Contains(StringTable.TypeAlias1B()) || normalized.Contains(StringTable.TypeAlias1C()) || normalized == StringTable.TypeExact1())
        {
            return StringTable.TypeCode1();
        }

        if (normalized.Contains(StringTable.TypeAlias2A()) || normalized.Contains(StringTable.TypeAlias2B()) || normalized == StringTable.TypeExact2())
        {
            return StringTable.TypeCode2();
        }

        if (normalized == StringTable.TypeExact3())
        {
            return StringTable.TypeCode3();
        }

        if (normalized == StringTable.TypeExact4())
        {
            return StringTable.TypeCode4();
        }

        if (normalized == StringTable.TypeExact5())
        {
            return StringTable.TypeCode5();
        }

        return StringTable.TypeCode0();
    }

    /// <summary>
    /// Copies control values into state.Config and then writes the settings file on every call; a
    /// null control keeps the existing config value.
    /// </summary>
    private static void ApplySettingsToForm(SettingsFormState state)
    {
        state.Config.WindowMode = state.WindowModeCombo is not null
            ? GetComboTag(state.WindowModeCombo, StringTable.TypeCode0())
            : state.Config.WindowMode;
        // Check boxes are stored as the TypeCode1 string when checked and TypeCode0 otherwise, so
        // an indeterminate or unchecked box saves TypeCode0.
        state.Config.Music = state.MusicCheckBox is not null
            ? (state.MusicCheckBox.IsChecked == true ? StringTable.TypeCode1() : StringTable.TypeCode0())
            : state.Config.Music;
        state.Config.RestoreOption = state.RestoreCheckBox is not null
            ? (state.RestoreCheckBox.IsChecked == true ? StringTable.TypeCode1() : StringTable.TypeCode0())
            : state.Config.RestoreOption;
        state.Config.InputText = state.InputTextBox?.Text ?? state.Config.InputText;
        // A locked resolution always saves the fixed value; otherwise the check-box panel takes
        // priority over the combo box.
        if (state.IsResolutionLocked)
        {
            state.Config.Resolution = StringTable.LockedResolution();
        }
        else
        {
            state.Config.Resolution = state.ResolutionPanel is not null
                ? GetCheckedTag(state.ResolutionPanel, state.Config.Resolution)
                : state.ResolutionCombo is not null
                    ? GetComboTag(state.ResolutionCombo, StringTable.TypeCode1())
                    : state.Config.Resolution;
        }

        SaveLauncherConfig(state.Config);
        FileLogger.LogInfo(StringTable.SettingsSavedLog());
    }

    private static bool IsSettingsLanguageMode(LauncherElementData element)
    {
        return string.Equals(element.SettingsLanguageMode, StringTable.LanguageMode(), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Plain elements are excluded first, so a server or resolution element never counts as a
    /// settings button even if its action matches.
    /// </summary>
    private static bool IsSettingsButton(LauncherElementData element)
    {
        if (IsPlainElement(element))
        {
            return false;
        }

        return string.Equals(element.ButtonAction, StringTable.SettingsOpenAction(), StringComparison.OrdinalIgnoreCase) ||
               string.Equals(element.ButtonKind, StringTable.SettingsOpenKind(), StringComparison.OrdinalIgnoreCase) ||
               string.Equals(element.Text, StringTable.SettingsOpenKind(), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Null Text and SelectOptions are treated as empty; any single match of action, label text or
    /// option content is enough.
    /// </summary>
    private static bool IsPlainElement(LauncherElementData element)
    {
        return string.Equals(element.ButtonAction, StringTable.ServerSelectAction(), StringComparison.OrdinalIgnoreCase) ||
               (element.Text ?? string.Empty).Contains(StringTable.ResolutionComboText(), StringComparison.OrdinalIgnoreCase) ||
               (element.Text ?? string.Empty).Contains(StringTable.ServerLabelText1(), StringComparison.OrdinalIgnoreCase) ||
               (element.Text ?? string.Empty).Contains(StringTable.ServerLabelText2(), StringComparison.OrdinalIgnoreCase) ||
               (element.Text ?? string.Empty).Contains(StringTable.ServerLabelText3(), StringComparison.OrdinalIgnoreCase) ||
               (element.Text ?? string.Empty).Contains(StringTable.ServerLabelText4(), StringComparison.OrdinalIgnoreCase) ||
               (element.SelectOptions ?? string.Empty).Contains(StringTable.TypePrefix0(), StringComparison.OrdinalIgnoreCase) ||
               (element.SelectOptions ?? string.Empty).Contains(StringTable.TypePrefix9(), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Plain elements always get the placeholder option list and ignore their own SelectOptions.
    /// </summary>
    private static string GetSelectOptions(LauncherElementData element)
    {
        return IsPlainElement(element) ? StringTable.ResolutionComboPlaceholder() : element.SelectOptions ?? string.Empty;
    }

    private static bool IsValidPath(string value)
    {
        return LanguageTable.HasAllLanguages(value);
    }

    /// <summary>
    /// Matches on the reset action, or on text containing the same keyword that LoadLauncherConfig
    /// uses as the restore key.
    /// </summary>
    private static bool IsCloseButton(LauncherElementData element)
    {
        return string.Equals(element.ButtonAction, StringTable.ResetAction(), StringComparison.OrdinalIgnoreCase) ||
               (element.Text ?? string.Empty).Contains(StringTable.RestoreKeyword(), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Uses the first checked box in child order; no checked box, or a null tag, gives the
    /// fallback.
    /// </summary>
    private static string GetCheckedTag(WrapPanel panel, string fallback)
    {
        return panel.Children.OfType<CheckBox>().FirstOrDefault(item => item.IsChecked == true)?.Tag?.ToString() ?? fallback;
    }

    private static TextBlock CreateLabel(string text)
    {
        return new TextBlock
        {
            Text = text,
            Foreground = Brushes.White,
            FontSize = 12,
            FontWeight = FontWeights.SemiBold
        };
    }

    /// <summary>
    /// Each button gets a fixed dark red border (142, 28, 28), white bold text and a hand cursor;
    /// only the label, size and fill vary.
    /// </summary>
    private static Button CreateButton(string content, double width, double height, Color background)
    {
        return new Button
        {
            Content = content,
            Width = width,
            Height = height,
            Background = new SolidColorBrush(background),
            BorderBrush = new SolidColorBrush(Color.FromRgb(142, 28, 28)),
            Foreground = Brushes.White,
            FontSize = 15,
            FontWeight = FontWeights.Bold,
            Cursor = Cursors.Hand
        };
    }

    private static void AddComboItem(System.Windows.Controls.ComboBox comboBox, string value, string display)
    {
        comboBox.Items.Add(new System.Windows.Controls.ComboBoxItem { Tag = value, Content = display });
    }

    /// <summary>
    /// Splits the placeholder on '|' and drops empty segments, so tags are positions among the
    /// remaining segments: "A||B" gives items tagged "0" and "1".
    /// </summary>
    private static void PopulateComboFromOptions(System.Windows.Controls.ComboBox comboBox)
    {
        var segments = StringTable.ResolutionComboPlaceholder().Split('|', StringSplitOptions.RemoveEmptyEntries);
        for (var index = 0; index < segments.Length; index++)
        {
            AddComboItem(comboBox, index.ToString(), segments[index]);
        }
    }

    /// <summary>
    /// Matches tags case-insensitively; when nothing matches, selects the first item, and an empty
    /// combo is left unchanged.
    /// </summary>
    private static void SelectComboItemByTag(System.Windows.Controls.ComboBox comboBox, string value)
    {
        foreach (System.Windows.Controls.ComboBoxItem item in comboBox.Items)
        {
            if (string.Equals(item.Tag?.ToString(), value, StringComparison.OrdinalIgnoreCase))
            {
                comboBox.SelectedItem = item;
                return;
            }
        }

        if (comboBox.Items.Count > 0)
        {
            comboBox.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// Returns the fallback when nothing is selected, the selection is not a ComboBoxItem, or its
    /// tag is null.
    /// </summary>
    private static string GetComboTag(System.Windows.Controls.ComboBox comboBox, string fallback)
    {
        return comboBox.SelectedItem is System.Windows.Controls.ComboBoxItem item && item.Tag is not null
            ? item.Tag.ToString() ?? fallback
            : fallback;
    }

    /// <summary>
    /// A missing file returns default settings. Each line is split at its first colon, so values
    /// may contain colons: "Key : a:b" gives key "Key" and value "a:b". Lines without a colon and
    /// unknown keys are skipped, keys must match exactly after trimming, and for a repeated key the
    /// last line wins.
    /// </summary>
    private static LauncherConfig LoadLauncherConfig()
    {
        var data = new LauncherConfig();
        var path = GetConfigFilePath();
        if (!File.Exists(path))
        {
            return data;
        }

        foreach (var line in File.ReadAllLines(path))
        {
            var split = line.IndexOf(':');
            if (split < 0)
            {
                continue;
            }

            var key = line[..split].Trim();
            var value = line[(split + 1)..].Trim();
            if (key == StringTable.WindowModeKey())
            {
                data.WindowMode = value;
            }
            else if (key == StringTable.MusicKey())
            {
                data.Music = value;
            }
            else if (key == StringTable.InputTextKey())
            {
                data.InputText = value;
            }
            else if (key == StringTable.ResolutionKey())
            {
                data.Resolution = value;
            }
            else if (key == StringTable.RestoreKeyword())
            {
                data.RestoreOption = value;
            }
            else if (key == StringTable.LanguageKey())
            {
                data.Language = value;
            }
        }

        return data;
    }

    /// <summary>
    /// Overwrites the whole file with six lines in a fixed order; LoadLauncherConfig reads them
    /// back only if each prefix is its key followed by a colon.
    /// </summary>
    private static void SaveLauncherConfig(LauncherConfig data)
    {
        var lines = new[]
        {
            StringTable.WindowModeLinePrefix() + data.WindowMode,
            StringTable.MusicLinePrefix() + data.Music,
            StringTable.InputTextLinePrefix() + data.InputText,
            StringTable.ResolutionLinePrefix() + data.Resolution,
            StringTable.RestoreLinePrefix() + data.RestoreOption,
            StringTable.LanguageLinePrefix() + data.Language
        };

        // Encoding.UTF8 writes a byte-order mark at the start of the file.
        File.WriteAllLines(GetConfigFilePath(), lines, Encoding.UTF8);
    }

    /// <summary>
    /// The file sits in the application's base directory, so both modes share one settings file.
    /// </summary>
    private static string GetConfigFilePath()
    {
        return Path.Combine(AppContext.BaseDirectory, StringTable.ConfigFileName());
    }
}
