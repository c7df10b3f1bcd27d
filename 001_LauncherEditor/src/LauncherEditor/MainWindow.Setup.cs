/*
 * Supplies the editor window's setup and its layer-panel helpers. The constructor seeds default
 * sizes, overlay shapes, undo/redo stacks and resolution presets, then builds the tool objects
 * that receive this window. Layer rows are labelled and given icons from the LauncherElementData
 * held in each canvas element's Tag, and edits to name, hidden or locked state change that data in
 * place before replacing the Tag with CloneElementData's result. Reordering sorts the unlocked
 * arrangeable elements by descending GetRenderOrderIndex, moves one element within that list, and
 * passes the reversed list to ApplyArrangeOrder. The circular overlay for curved text shows only
 * while resize mode is on and the selected text element has a circle that TextLayout can compute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Launcher;
using LauncherSupport;
using Localization;

namespace LauncherEditor;

public partial class MainWindow : Window
{
    /// <summary>
    /// The drop target's opacity is restored and its mouse capture released before its reference is
    /// nulled, because after the clear there is no handle left to release capture through.
    /// </summary>
    void ResetDragState()
    {
        if (dropTargetBorder is not null)
        {
            dropTargetBorder.Opacity = 1d;
            dropTargetBorder.ReleaseMouseCapture();
        }

        HideDropIndicator();
        dragTarget = null;
        draggedTag = null;
        dropPanel = null;
        dropTargetBorder = null;
        isDragMoved = false;
    }

    static void AnimateHeight(Border border, double height)
    {
        // Changes under 0.1 are skipped so repeated calls with the same target don't restart the
        // animation; for example, a current height of 40.05 with a target of 40 returns at once.
        if (Math.Abs(border.Height - height) < 0.1)
        {
            return;
        }

        DoubleAnimation animation = new DoubleAnimation
        {
            To = height,
            Duration = TimeSpan.FromMilliseconds(110),
            EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
        };
        // With only To set, the animation starts from the current animated value and, under WPF's
        // default HoldEnd, keeps overriding later direct Height assignments.
        border.BeginAnimation(FrameworkElement.HeightProperty, animation);
    }

    /// <summary>
    /// The label falls back in order: the user's layer name, then the asset file name, then a type
    /// name with the layer index. For example, a text element with neither name nor path at
    /// LayerIndex 2 gives StringTable.Text followed by " #2".
    /// </summary>
    string BuildElementLabel(FrameworkElement element)
    {
        LauncherElementData? data = element.Tag as LauncherElementData;
        if (data is null)
        {
            return StringTable.Unknown;
        }

        if (!string.IsNullOrWhiteSpace(data.LayerName))
        {
            return data.LayerName!;
        }

        string? resourceName = ResolveAssetFileName(data);
        if (!string.IsNullOrWhiteSpace(resourceName))
        {
            return resourceName!;
        }

        // Images are split by NormalizeMediaKind. The splash kind returns the literal
        // "SplashImage" rather than a table string, and any type not listed falls back to its enum
        // name.
        string typeName = data.Type switch
        {
            LauncherElementType.Image => ImageTool.NormalizeMediaKind(data) switch
            {
                "SplashImage" => "SplashImage",
                "AppBackgroundImage" => StringTable.RegionBackground,
                _ => StringTable.Image
            },
            LauncherElementType.Text => StringTable.Text,
            LauncherElementType.Button or LauncherElementType.ButtonGroup => StringTable.Button,
            LauncherElementType.Progress => StringTable.Progress,
            LauncherElementType.Sound => StringTable.Sound,
            LauncherElementType.Website => StringTable.WebSite,
            LauncherElementType.Logo => StringTable.Logo,
            _ => data.Type.ToString()
        };
        return $"{typeName} #{data.LayerIndex}";
    }

    /// <summary>
    /// Sound elements read SoundPath and all others read ImagePath. When that is blank, the
    /// progress fill path is tried, then the track path. For example, a progress element with no
    /// ImagePath and fill "assets/bar.png" yields "bar.png". Because ?? falls through only on null,
    /// an empty fill path stops the track path from being tried.
    /// </summary>
    static string? ResolveAssetFileName(LauncherElementData data)
    {
        string? resourcePath = data.Type == LauncherElementType.Sound ? data.SoundPath : data.ImagePath;
        if (string.IsNullOrWhiteSpace(resourcePath))
        {
            resourcePath = data.ProgressFillImagePath ?? data.ProgressTrackImagePath;
        }

        if (string.IsNullOrWhiteSpace(resourcePath))
        {
            return null;
        }

        // If GetFileName throws, the whole stored path is returned so the row still shows some
        // text.
        try
        {
            return System.IO.Path.GetFileName(resourcePath);
        }
        catch
        {
            return resourcePath;
        }
    }

    /// <summary>
    /// Draws an 18x18 glyph from the anchor geometry. When filled is true it adds a 4x4 dot at
    /// (7,7), which is centred at (9,9); otherwise it adds a diagonal stroke from (4,14) to (14,4).
    /// </summary>
    static Canvas CreateExpandIcon(bool filled)
    {
        Canvas glyph = new Canvas { Width = 18, Height = 18 };
        glyph.Children.Add(new System.Windows.Shapes.Path
        {
            Stroke = Brushes.White,
            StrokeThickness = 1.5,
            Fill = Brushes.Transparent,
            Data = Geometry.Parse(StringTable.PannerAnchorGeometry)
        });
        if (filled)
        {
            glyph.Children.Add(new Ellipse { Width = 4, Height = 4, Fill = Brushes.White });
            // Index ^1 refers to the child that was just added.
            Canvas.SetLeft(glyph.Children[^1], 7);
            Canvas.SetTop(glyph.Children[^1], 7);
        }
        else
        {
            glyph.Children.Add(new Line { X1 = 4, Y1 = 14, X2 = 14, Y2 = 4, Stroke = Brushes.White, StrokeThickness = 1.5 });
        }

        return glyph;
    }

    /// <summary>
    /// Draws a rounded 10x7 body placed at (4,8), then a stroke whose geometry is picked by the
    /// visual flag from one of two table strings.
    /// </summary>
    static Canvas CreateLockIcon(bool visual)
    {
        Canvas glyph = new Canvas { Width = 18, Height = 18 };
        glyph.Children.Add(new Rectangle
        {
            Width = 10,
            Height = 7,
            RadiusX = 1.5,
            RadiusY = 1.5,
            Stroke = Brushes.White,
            StrokeThickness = 1.4,
            Fill = Brushes.Transparent
        });
        Canvas.SetLeft(glyph.Children[^1], 4);
        Canvas.SetTop(glyph.Children[^1], 8);
        glyph.Children.Add(new System.Windows.Shapes.Path
        {
            Stroke = Brushes.White,
            StrokeThickness = 1.4,
            StrokeStartLineCap = PenLineCap.Round,
            StrokeEndLineCap = PenLineCap.Round,
            Fill = Brushes.Transparent,
            Data = visual
                ? Geometry.Parse(StringTable.VisibleControlGeometry)
                : Geometry.Parse(StringTable.EditableControlGeometry)
        });
        return glyph;
    }

    /// <summary>
    /// A blank or whitespace name is stored as null so BuildElementLabel falls back to the asset or
    /// type label; any other name is trimmed. The data is changed in place first, so the object
    /// passed to CloneElementData already carries the new name.
    /// </summary>
    void SetLayerName(FrameworkElement element, string? layerName)
    {
        if (element.Tag is not LauncherElementData data)
        {
            return;
        }

        data.LayerName = string.IsNullOrWhiteSpace(layerName) ? null : layerName.Trim();
        element.Tag = LauncherElementDataExtensions.CloneElementData(data);
    }

    void SetElementHidden(FrameworkElement element, bool hidden)
    {
        if (element.Tag is not LauncherElementData data)
        {
            return;
        }

        data.IsHidden = hidden;
        element.Tag = LauncherElementDataExtensions.CloneElementData(data);
        // The flag is written and the Tag replaced before UpdateVisibility runs, so visibility is
        // computed from the updated data.
        UpdateVisibility(element, data);
        // Only the primary SelectedElement is cleared here, and only when IsElementHidden reports
        // the element hidden; other entries in a multi-selection stay as they are.
        if (IsElementHidden(data) && ReferenceEquals(SelectedElement, element))
        {
            SelectedElement = null;
        }
    }

    void SetElementLocked(FrameworkElement element, bool locked)
    {
        if (element.Tag is not LauncherElementData data)
        {
            return;
        }

        data.IsLocked = locked;
        element.Tag = LauncherElementDataExtensions.CloneElementData(data);
        // Locking any element in the selection clears the whole selection, its resize handles and
        // the property panel. Unlocking leaves the selection alone.
        if (locked && selectedElements.Contains(element))
        {
            ClearSelection();
            ClearResizeHandles();
            RefreshPropertiesPanel();
        }
    }

    /// <summary>
    /// With above set to false, the element takes the anchor's position in the
    /// descending-render-order list, so the anchor moves one step after it.
    /// </summary>
    void PlaceElementBefore(FrameworkElement element, FrameworkElement anchorElement)
    {
        PlaceElementRelativeTo(element, anchorElement, false);
    }

    /// <summary>
    /// overallIndex is a position in the list sorted by descending GetRenderOrderIndex and is
    /// clamped to the list's range. For example, with [A,B,C,D], moving A to 2 removes it to get
    /// [B,C,D], inserts it to get [B,C,A,D], and passes [D,A,C,B] to ApplyArrangeOrder.
    /// </summary>
    void MoveElementToIndex(FrameworkElement element, int overallIndex)
    {
        List<FrameworkElement> backToFrontElements = GetUnlockedArrangeableElements()
            .OrderByDescending(GetRenderOrderIndex)
            .ToList();
        backToFrontElements.Remove(element);
        backToFrontElements.Insert(Math.Clamp(overallIndex, 0, backToFrontElements.Count), element);

        List<FrameworkElement> frontToBackElements = backToFrontElements.AsEnumerable().Reverse().ToList();
        ApplyArrangeOrder(frontToBackElements);
    }

    /// <summary>
    /// Runs the same remove-and-insert as MoveElementToIndex on a copy without applying it, so
    /// callers can tell whether a move would change anything. It returns true when the counts
    /// differ or any slot holds a different reference. For example, moving the element already at
    /// index 1 to index 1 returns false.
    /// </summary>
    bool WouldReorderElement(FrameworkElement element, int overallIndex)
    {
        List<FrameworkElement> oldBackToFrontElements = GetUnlockedArrangeableElements()
            .OrderByDescending(GetRenderOrderIndex)
            .ToList();
        List<FrameworkElement> newBackToFrontElements = oldBackToFrontElements.ToList();
        newBackToFrontElements.Remove(element);
        newBackToFrontElements.Insert(Math.Clamp(overallIndex, 0, newBackToFrontElements.Count), element);
        return oldBackToFrontElements.Count != newBackToFrontElements.Count ||
            oldBackToFrontElements.Where((item, index) => !ReferenceEquals(item, newBackToFrontElements[index])).Any();
    }

    void PlaceElementRelativeTo(FrameworkElement element, FrameworkElement anchorElement, bool above)
    {
        List<FrameworkElement> backToFrontElements = GetUnlockedArrangeableElements()
            .OrderByDescending(GetRenderOrderIndex)
            .ToList();
        backToFrontElements.Remove(element);

        // The anchor's index is looked up after the element is removed, so the element's old slot
        // does not shift it.
        int overallAnchorIndex = backToFrontElements.IndexOf(anchorElement);
        if (overallAnchorIndex < 0)
        {
            // If the anchor is not in the list, for instance because it is locked, the element
            // goes to the end of the list.
            overallAnchorIndex = backToFrontElements.Count;
        }

        // Adding 1 when above is true puts the element just after the anchor. For example, with
        // [A,B,C], placing C above A gives [A,B] after removal, anchor index 0, insertion at 1,
        // and the result [A,C,B].
        backToFrontElements.Insert(
            Math.Clamp(overallAnchorIndex + (above ? 1 : 0), 0, backToFrontElements.Count),
            element);

        List<FrameworkElement> frontToBackElements = backToFrontElements.AsEnumerable().Reverse().ToList();
        ApplyArrangeOrder(frontToBackElements);
    }

    /// <summary>
    /// Matching uses the ElementId stored in the Tag, not the WPF Name. Blank ids return null, and
    /// if ids repeat the first child in canvas order wins.
    /// </summary>
    FrameworkElement? FindElementByName(string editorId)
    {
        if (string.IsNullOrWhiteSpace(editorId))
        {
            return null;
        }

        return DesignCanvas.Children
            .OfType<FrameworkElement>()
            .FirstOrDefault(item => item.Tag is LauncherElementData data && data.ElementId == editorId);
    }

    internal void EnterResizeMode(FrameworkElement? element = null)
    {
        // isRefreshPending is the resize-mode flag that UpdateSelectionOverlay checks first; it
        // must be set before that call or the overlay is hidden straight away.
        isRefreshPending = true;
        UpdateSelectionOverlay(element);
    }

    internal void ExitResizeMode()
    {
        isRefreshPending = false;
        HideSelectionOverlay();
    }

    internal void UpdateSelectionOverlay(FrameworkElement? element = null)
    {
        // Even when an element is passed in, it must also be the current SelectedElement, be a
        // text element and yield a circle from TryGetCircle; if any check fails, both overlay
        // shapes are hidden.
        FrameworkElement? target = element ?? SelectedElement;
        if (!isRefreshPending ||
            target?.Tag is not LauncherElementData targetData ||
            targetData.Type != LauncherElementType.Text ||
            !ReferenceEquals(target, SelectedElement) ||
            !TextLayout.TryGetCircle(targetData, Canvas.GetLeft(target), Canvas.GetTop(target), out TextCurveCircle bounds))
        {
            HideSelectionOverlay();
            return;
        }

        EnsureOverlayAttached();
        // The ring is sized to the circle's diameter and the handle is centred on the circle's
        // centre. For example, radius 50 at (200,150) gives a 100x100 ring at (150,100) and a
        // 12x12 handle at (194,144).
        double overlaySize = bounds.Radius * 2d;
        pivotMarker.Width = overlaySize;
        pivotMarker.Height = overlaySize;
        Canvas.SetLeft(pivotMarker, bounds.CenterX - bounds.Radius);
        Canvas.SetTop(pivotMarker, bounds.CenterY - bounds.Radius);
        pivotMarker.Visibility = Visibility.Visible;
        Canvas.SetLeft(bottomHandle, bounds.CenterX - bottomHandle.Width / 2d);
        Canvas.SetTop(bottomHandle, bounds.CenterY - bottomHandle.Height / 2d);
        bottomHandle.Visibility = Visibility.Visible;
        // The z-order is reapplied after positioning so the overlay shapes keep their stacking
        // relative to the canvas elements.
        ApplyZIndexOrder();
    }

    internal void HideSelectionOverlay()
    {
        pivotMarker.Visibility = Visibility.Collapsed;
        bottomHandle.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// The overlay shapes are added to the canvas on first use. The Contains checks stop a second
    /// Add, which WPF rejects for an element that already has a parent.
    /// </summary>
    void EnsureOverlayAttached()
    {
        if (!DesignCanvas.Children.Contains(pivotMarker))
        {
            DesignCanvas.Children.Add(pivotMarker);
        }

        if (!DesignCanvas.Children.Contains(bottomHandle))
        {
            DesignCanvas.Children.Add(bottomHandle);
        }
    }

    internal (string, string)[] GetUpdateServerOptions()
    {
        List<UpdateServerConfig> servers = updateConfig.GetEffectiveUpdateServers();
        // At least one option is returned even with no servers, so index 0 is always offered.
        int serverCount = Math.Max(1, servers.Count);
        return Enumerable.Range(0, serverCount).Select(GetUpdateServerOption).ToArray();
    }

    /// <summary>
    /// Returns the lowest index below the server count that no visible element uses as its
    /// LayerIndex, so hidden elements free their index. If every slot is taken, it returns the
    /// smaller of the distinct-index count and the last slot. For example, with 2 servers: visible
    /// {0} gives 1, and {0,1} gives min(2,1)=1.
    /// </summary>
    internal int GetNextFreeIndex()
    {
        List<UpdateServerConfig> servers = updateConfig.GetEffectiveUpdateServers();
        int serverCount = Math.Max(1, servers.Count);
        HashSet<int> existingIndices = GetDesignCanvas().Children
            .OfType<FrameworkElement>()
            .Select(item => item.Tag as LauncherElementData)
            .Where(data => data is not null && !IsElementHidden(data))
            .Select(data => data!.LayerIndex)
            .ToHashSet();

        for (int index = 0; index < serverCount; index++)
        {
            if (!existingIndices.Contains(index))
            {
                return index;
            }
        }

        return Math.Min(existingIndices.Count, serverCount - 1);
    }

    /// <summary>
    /// The parameterless constructor delegates with LaunchProfile.Default().
    /// </summary>
    public MainWindow() : this(LaunchProfile.Default())
    {
    }

    /// <summary>
    /// Overlay shapes, collections and default sizes are created before InitializeComponent.
    /// isCanvasDirty stays true while components and tools are built and is reset to false only if
    /// all of it succeeds.
    /// </summary>
    public MainWindow(LaunchProfile profile)
    {
        savedPresetName = StringTable.DefaultPresetName;
        selectedElements = new List<FrameworkElement>();
        guideRectangles = new List<Rectangle>();
        dragGhostRectangle = new Rectangle
        {
            Stroke = new SolidColorBrush(Color.FromRgb(94, 185, 255)),
            StrokeThickness = 1.5,
            StrokeDashArray = new DoubleCollection { 6, 4 },
            Fill = Brushes.Transparent,
            IsHitTestVisible = false,
            Visibility = Visibility.Collapsed
        };
        rightGuide = new Rectangle
        {
            Stroke = new SolidColorBrush(Color.FromRgb(94, 185, 255)),
            StrokeThickness = 1.5,
            StrokeDashArray = new DoubleCollection { 4, 3 },
            Fill = Brushes.Transparent,
            Visibility = Visibility.Collapsed
        };
        pivotMarker = new Ellipse
        {
            Stroke = Brushes.Black,
            StrokeThickness = 3,
            Fill = Brushes.Transparent,
            IsHitTestVisible = false,
            Visibility = Visibility.Collapsed
        };
        bottomHandle = new Ellipse
        {
            Width = 12,
            Height = 12,
            Stroke = Brushes.DeepSkyBlue,
            StrokeThickness = 2,
            Fill = Brushes.White,
            IsHitTestVisible = false,
            Visibility = Visibility.Collapsed
        };
        // Compact JSON with enums written as their names rather than numbers.
        jsonOptions = new JsonSerializerOptions
        {
            WriteIndented = false,
            Converters = { new JsonStringEnumConverter() }
        };
        undoStack = new Stack<EditorSnapshot>();
        redoStack = new Stack<EditorSnapshot>();
        updateConfig = new UpdateConfigData();
        filePaths = new List<string>();
        pendingOperations = new List<PendingOperation>();
        // -1 is the starting value of dragDepth.
        dragDepth = -1;
        initialBoundsByElement = new Dictionary<FrameworkElement, Rect>();
        resizeStartBounds = new Dictionary<FrameworkElement, Rect>();
        rotationByElement = new Dictionary<FrameworkElement, double>();
        isDragStarted = true;
        guideLineHorizontal = new Line
        {
            Stroke = Brushes.DeepSkyBlue,
            StrokeThickness = 1,
            StrokeDashArray = new DoubleCollection { 4, 4 },
            Visibility = Visibility.Collapsed,
            IsHitTestVisible = false
        };
        bottomGuideLine = new Line
        {
            Stroke = Brushes.DeepSkyBlue,
            StrokeThickness = 1,
            StrokeDashArray = new DoubleCollection { 4, 4 },
            Visibility = Visibility.Collapsed,
            IsHitTestVisible = false
        };
        rotationDelta = 1d;
        canvasWidth = DesignWidth;
        canvasHeight = DesignHeight;
        settingsCanvasWidth = 420d;
        settingsCanvasHeight = 390d;
        canvasUnit = StringTable.DefaultPresetName;
        launcherExportWidth = 900d;
        launcherExportHeight = 600d;
        canvasOffsetX = 190d;
        canvasOffsetY = 60d;
        artboardUnit = StringTable.ArtboardPresetName;
        artboardWidth = 420d;
        artboardHeight = 390d;
        launcherElements = new List<LauncherElementData>();
        settingsElements = new List<LauncherElementData>();

        FileLogger.LogInfo($"{StringTable.LogCreatingWindow}{profile.Server()}{StringTable.LogLanguageLabel}{profile.Language()}{StringTable.LogLineEnd}");
        try
        {
            launchProfile = profile;
            isCanvasDirty = true;
            InitializeComponent();
            // Six resolution presets, each given as a name, a width and a height.
            pendingOperations.AddRange(new PendingOperation[]
            {
                new PendingOperation(StringTable.Preset1280x720, 1280d, 720d),
                new PendingOperation(StringTable.Preset1366x768, 1366d, 768d),
                new PendingOperation(StringTable.Preset1920x1080, 1920d, 1080d),
                new PendingOperation(StringTable.Preset2560x1440, 2560d, 1440d),
                new PendingOperation(StringTable.Preset2560x1080, 2560d, 1080d),
                new PendingOperation(StringTable.Preset3840x2160, 3840d, 2160d)
            });
            backgroundTool = new BackgroundTool(this);
            imageTool = new ImageTool(this);
            textTool = new TextTool(this);
            buttonManager = new QuanLyNut(this);
            progressController = new ProgressEditorPanel(this);
            soundTool = new SoundTool(this);
            // VideoTool takes the image, background, progress and sound tools, so those must be
            // constructed on the lines above; the property panel likewise needs projectStore
            // first.
            videoTool = new VideoTool(this, imageTool, backgroundTool, progressController, soundTool);
            websiteTool = new WebsiteTool(this);
            settingsSurfacePanel = new SettingsSurfacePanel(this);
            projectStore = new LauncherProjectStore(this);
            elementPropertyPanel = new ElementPropertyPanel(this, projectStore);
            // Unlike the other overlay shapes, rightGuide is left hit-testable and receives the
            // multi-selection mouse handlers.
            rightGuide.MouseLeftButtonDown += MultiSelectionRect_MouseLeftButtonDown;
            rightGuide.MouseMove += MultiSelectionRect_MouseMove;
            rightGuide.MouseLeftButtonUp += MultiSelectionRect_MouseLeftButtonUp;
            Loaded += OnWindowLoaded;
            PreviewKeyDown += OnKeyDown;
            isCanvasDirty = false;
            FileLogger.LogInfo(StringTable.LogWindowCreated);
        }
        catch (Exception ex)
        {
            FileLogger.LogException(StringTable.LogWindowCreateFailed, ex);
            // The failure is logged and then rethrown with throw; so the caller sees the original
            // exception and stack trace.
            throw;
        }
    }

    /// <summary>
    /// Both layer-stack accessors return the same toolbarPanel.
    /// </summary>
    public StackPanel GetLayerStack()
    {
        return toolbarPanel;
    }

    public StackPanel GetLayerStackPanel()
    {
        return toolbarPanel;
    }

    public Panel GetContentPanel()
    {
        return FileListPanel;
    }

    public Canvas GetDesignCanvas()
    {
        return DesignCanvas;
    }

    public EditorLanguage GetCurrentLanguage()
    {
        return launchProfile.Language();
    }

    public Translator GetAppSettings()
    {
        return Translator.Shared();
    }

    public static EditorLanguage GetDefaultLanguage()
    {
        return defaultLanguage;
    }

    static void SetDefaultLanguage(EditorLanguage language)
    {
        defaultLanguage = language;
    }

    void ApplyProjectLanguage(LauncherProjectFile project, EditorLanguage language)
    {
        project.Language = language;
        // The profile is rebuilt with the project's server and the new language, while product
        // code, channel and directory are copied from the old profile; localized text is refreshed
        // afterwards.
        launchProfile = new LaunchProfile(project.Server, language, launchProfile.ProductCode(), launchProfile.ChannelName(), launchProfile.DirectoryName());
        RefreshLocalizedText();
    }

    /// <summary>
    /// Each accessor below returns the field shown, whatever its name says; for example
    /// GetSidebarWidth returns canvasOffsetX, which is 190 by default.
    /// </summary>
    internal double GetDesignWidth()
    {
        return canvasWidth;
    }

    internal double GetDesignHeight()
    {
        return canvasHeight;
    }

    internal string GetDefaultPresetName()
    {
        return canvasUnit;
    }

    internal double GetMinWindowWidth()
    {
        return launcherExportWidth;
    }

    internal double GetMinWindowHeight()
    {
        return launcherExportHeight;
    }

    internal double GetSidebarWidth()
    {
        return canvasOffsetX;
    }

    internal double GetToolbarHeight()
    {
        return canvasOffsetY;
    }

    internal double GetPanelWidth()
    {
        return settingsCanvasWidth;
    }

    internal double GetPanelHeight()
    {
        return settingsCanvasHeight;
    }

    internal string GetProjectFolderPath()
    {
        return artboardUnit;
    }

    internal double GetPreviewWidth()
    {
        return artboardWidth;
    }

    internal double GetPreviewHeight()
    {
        return artboardHeight;
    }

    internal double GetSnapSize()
    {
        return artboardOffsetX;
    }

    internal double GetSnapOffset()
    {
        return artboardOffsetY;
    }

    /// <summary>
    /// Viewport size comes from the current width and height rather than from the stored design
    /// size.
    /// </summary>
    internal double GetViewportWidth()
    {
        return GetCurrentWidth();
    }

    internal double GetViewportHeight()
    {
        return GetCurrentHeight();
    }

    /// <summary>
    /// Exposes the live list as IReadOnlyList, so later changes made through the field are visible
    /// to holders of the result.
    /// </summary>
    internal IReadOnlyList<LauncherElementData> GetSourceElements()
    {
        return launcherElements;
    }

    internal IReadOnlyList<LauncherElementData> GetPendingElements()
    {
        return settingsElements;
    }

    public bool IsSelectionMode()
    {
        return editorMode == EditorMode.Selection;
    }

    internal bool HasAutomaticUpdateFlow()
    {
        return IsAutomaticUpdateMode(updateConfig);
    }

    static bool IsAutomaticUpdateMode(UpdateConfigData? config)
    {
        // A null config or blank mode uses the default mode name, which is then compared without
        // regard to case against both automatic mode names.
        string mode = string.IsNullOrWhiteSpace(config?.UpdateFlowMode) ? StringTable.UpdateFlowModeDefault : config!.UpdateFlowMode!;
        return string.Equals(mode, StringTable.UpdateFlowModeAutomatic, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(mode, StringTable.UpdateFlowModeAutomaticAlternate, StringComparison.OrdinalIgnoreCase);
    }
}
