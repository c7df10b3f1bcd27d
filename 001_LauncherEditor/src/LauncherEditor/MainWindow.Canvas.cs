using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Launcher;
using LauncherSupport;
using Localization;

namespace LauncherEditor;

public partial class MainWindow : Window
{
    /// <summary>
    /// True when the main or settings element lists contain any element that passes D.
    /// </summary>
    private bool HasUnsupportedElements()
    {
        if (!launcherElements.Any<LauncherElementData>(element => IsUpdateElement(element)))
            return settingsElements.Any<LauncherElementData>(element => IsUpdateElement(element));
        return true;
    }

    /// <summary>
    /// Validation fails only in automatic-update mode when neither element list passes D. In that
    /// case the user is warned and the event is logged.
    /// </summary>
    private bool TryValidateConfig(UpdateConfigData ba)
    {
        if (!IsAutomaticUpdateMode(ba) || HasUnsupportedElements())
            return true;
        MessageBox.Show(GetAppSettings().A(StringTable.Sa(), GetCurrentLanguage()), GetAppSettings().A(StringTable.Ey(), GetCurrentLanguage()), MessageBoxButton.OK, MessageBoxImage.Warning);
        FileLogger.LogInfo(StringTable.aig());
        return false;
    }

    internal void ReleaseSelection()
    {
        if (editorMode != EditorMode.LauncherSurface)
            return;
        persistenceService.EnsureBackground();
    }

    internal void LoadSettingsElements(double ba, double bb, IEnumerable<LauncherElementData> bc)
    {
        settingsCanvasWidth = ba;
        settingsCanvasHeight = bb;
        settingsElements = bc.Where<LauncherElementData>(element => element.IncludeInSettingsSafeArea)
            .Select<LauncherElementData, LauncherElementData>(element => LauncherElementDataExtensions.CloneElementData(element))
            .ToList<LauncherElementData>();
    }

    internal void SetExportSettings(string ba, double bb, double bc)
    {
        // The unit is normalized to one of two known values. A case-insensitive match on Wz is
        // kept, and anything else, including null, becomes Bo.
        artboardUnit = string.Equals(ba, StringTable.Wz(), StringComparison.OrdinalIgnoreCase)
            ? StringTable.Wz()
            : StringTable.Bo();
        // Export size is kept at 1 or more in each dimension. The offset resets to the origin.
        artboardWidth = Math.Max(1.0, bb);
        artboardHeight = Math.Max(1.0, bc);
        artboardOffsetX = 0.0;
        artboardOffsetY = 0.0;
    }

    internal void ApplyCanvasLayout(double ba, double bb, double bc, double bd)
    {
        SetCurrentSize(StringTable.Wz(), bc, bd, ba, bb);
        UpdateSizeInputs();
        UpdateSelectionRectangle();
    }

    internal void AddDesignElement(FrameworkElement ba)
    {
        EnsureElementId(ba);
        if (ba.Tag is LauncherElementData data)
        {
            data.LayerIndex = GetNextLayerIndex();
            ba.Tag = LauncherElementDataExtensions.CloneElementData(data);
        }

        DesignCanvas.Children.Add(ba);
        RefreshLayers();
    }

    internal void AddNewElement(LauncherElementData ba)
    {
        // Centers the new element in the visible canvas, treating its size as at least 10. An
        // element larger than the canvas is pinned to the top-left edge instead of getting a
        // negative offset.
        System.Windows.Rect rect = GetPlacementBounds();
        double width = rect.Width;
        double height = rect.Height;
        double num1 = rect.X + Math.Max(0.0, (width - Math.Max(10.0, ba.Width)) / 2.0);
        double num2 = rect.Y + Math.Max(0.0, (height - Math.Max(10.0, ba.Height)) / 2.0);
        ba.X = num1;
        ba.Y = num2;
        FrameworkElement ba1 = elementBuilder.CreateCanvasElement(ba);
        AddDesignElement(ba1);
        SelectElement(ba1);
    }

    /// <summary>
    /// Fixed stacking for the editor overlays, all far above element layers. Ghost, pivot, handle
    /// and guide rectangles are stacked from lowest to highest in that order.
    /// </summary>
    private void ApplyZIndexOrder()
    {
        Panel.SetZIndex(guideLineHorizontal, 20000);
        Panel.SetZIndex(bottomGuideLine, 20000);
        Panel.SetZIndex(dragGhostRectangle, 30000);
        Panel.SetZIndex(pivotMarker, 34000);
        Panel.SetZIndex(bottomHandle, 34001);
        Panel.SetZIndex(rightGuide, 35000);
        foreach (Rectangle guideRectangle in guideRectangles)
            Panel.SetZIndex(guideRectangle, 40000);
    }

    /// <summary>
    /// Falls back to the full design canvas when the visible area is 1px or smaller. Canvas sizes
    /// that are unset or zero become 1.
    /// </summary>
    internal System.Windows.Rect GetPlacementBounds()
    {
        System.Windows.Rect bj = GetVisibleBounds();
        if (bj.Width > 1.0 && bj.Height > 1.0)
            return bj;
        return new System.Windows.Rect(0.0, 0.0, DesignCanvas.Width > 0.0 ? DesignCanvas.Width : 1.0, DesignCanvas.Height > 0.0 ? DesignCanvas.Height : 1.0);
    }

    internal (double X, double Y) CenterPosition(double ba, double bb)
    {
        System.Windows.Rect rect = GetPlacementBounds();
        double width = Math.Max(10.0, ba);
        double height = Math.Max(10.0, bb);
        double val1_1 = rect.X + Math.Max(0.0, (rect.Width - width) / 2.0);
        double val1_2 = rect.Y + Math.Max(0.0, (rect.Height - height) / 2.0);
        return (val1_1, val1_2);
    }

    /// <summary>
    /// Placement writes both the visual bounds and the data bounds. The data is then cloned back
    /// into Tag, so later edits to the old data object do not reach the element.
    /// </summary>
    internal void PlaceElement(FrameworkElement ba, double bb, double bc, double bd, double be, double bf = 10.0, double bg = 10.0)
    {
        System.Windows.Rect rect = ComputePlacement(ba, bb, bc, bd, be, bf, bg);
        System.Windows.Controls.Canvas.SetLeft(ba, rect.Left);
        System.Windows.Controls.Canvas.SetTop(ba, rect.Top);
        ba.Width = rect.Width;
        ba.Height = rect.Height;
        if (ba.Tag is LauncherElementData element2)
        {
            // A non-background element with no layer yet gets the next layer index. Index 0 or
            // below counts as unassigned.
            if (!IsBackgroundElement(ba) && element2.LayerIndex <= 0)
                element2.LayerIndex = GetNextLayerIndex();
            element2.X = rect.Left;
            element2.Y = rect.Top;
            element2.Width = rect.Width;
            element2.Height = rect.Height;
            SetRotation(ba, element2.RotationAngle);
            ba.Tag = LauncherElementDataExtensions.CloneElementData(element2);
            // Text borders that are not currently being edited in a TextBox get their blur
            // reapplied and their overlay refreshed to match the new bounds.
            if (element2.Type == LauncherElementType.Text && ba is Border ba11 && ba11.Child is not TextBox)
            {
                BlurEffectApplier.Apply(ba11, element2);
                UpdateSelectionOverlay(ba11);
            }

            UpdateVisibility(ba, element2);
        }

        UpdateElementClip(ba);
        UpdateSelectionVisuals();
        UpdateSizeFields();
    }

    internal static bool IsElementHidden(LauncherElementData ba)
    {
        return ba.IsHidden
               || string.Equals(ba.UpdateVisibilityMode, StringTable.eO(), StringComparison.OrdinalIgnoreCase);
    }

    internal void UpdateVisibility(FrameworkElement ba, LauncherElementData bb)
    {
        ba.Visibility = IsElementHidden(bb) ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>
    /// Width and height are never below the minimum size, and that minimum is itself never below 1.
    /// Background elements stay at the origin in selection mode. Otherwise they are clamped to fit
    /// inside the design canvas. Example: on a 1280-wide canvas, a 900-wide background at X=500
    /// moves to X=380.
    /// </summary>
    private System.Windows.Rect ComputePlacement(FrameworkElement ba, double bb, double bc, double bd, double be, double bf = 10.0, double bg = 10.0)
    {
        double val2_1 = Math.Max(1.0, bf);
        double val2_2 = Math.Max(1.0, bg);
        double num1 = Math.Max(val2_1, bd);
        double num2 = Math.Max(val2_2, be);
        if (IsSelectionMode() && ba != null && IsBackgroundElement(ba))
            return new System.Windows.Rect(0.0, 0.0, num1, num2);
        if (ba != null && IsBackgroundElement(ba))
        {
            double num3 = DesignCanvas.Width > 0.0 ? DesignCanvas.Width : num1;
            double num4 = DesignCanvas.Height > 0.0 ? DesignCanvas.Height : num2;
            double val2_3 = Math.Min(num1, num3);
            double val2_4 = Math.Min(num2, num4);
            // The offset is clamped to 0..(canvas - size), so a background is never partly off the
            // canvas.
            double ba1 = Math.Max(0.0, Math.Min(bb, num3 - val2_3));
            double bb1 = Math.Max(0.0, Math.Min(bc, num4 - val2_4));
            return new System.Windows.Rect(ba1, bb1, val2_3, val2_4);
        }

        return new System.Windows.Rect(bb, bc, num1, num2);
    }

    /// <summary>
    /// A RotateTransform on the element takes precedence. If there is none, the angle stored in its
    /// data is used, and otherwise 0.
    /// </summary>
    internal static double GetRotation(FrameworkElement ba)
    {
        if (!(ba.RenderTransform is RotateTransform renderTransform))
        {
            return !(ba.Tag is LauncherElementData tag) ? 0.0 : NormalizeAngle(tag.RotationAngle);
        }

        return NormalizeAngle(renderTransform.Angle);
    }

    internal static void SetRotation(FrameworkElement ba, double bb)
    {
        double num = NormalizeAngle(bb);
        // Some image elements handle rotation through ImageElementTransformHelper, and the plain
        // center-origin RotateTransform is skipped for them.
        if (ba.Tag is LauncherElementData tag && ImageElementTransformHelper.CanTransform(tag))
        {
            ImageElementTransformHelper.ApplyTransform(ba, tag, num);
            return;
        }

        ba.RenderTransformOrigin = new Point(0.5, 0.5);
        // Angles within 0.001 of zero use the identity transform instead of a near-zero rotation.
        ba.RenderTransform = Math.Abs(num) < 1d / 1000d ? Transform.Identity : new RotateTransform(num);
    }

    /// <summary>
    /// Maps any angle into the range (-180, 180]. NaN or infinity becomes 0. Example: 540 % 360 =
    /// 180, which stays 180, and -190 becomes 170.
    /// </summary>
    private static double NormalizeAngle(double ba)
    {
        if (double.IsNaN(ba) || double.IsInfinity(ba))
            return 0.0;
        ba %= 360.0;
        if (ba > 180.0)
            ba -= 360.0;
        else if (ba <= -180.0)
            ba += 360.0;
        return ba;
    }

    public FrameworkElement SelectedElement
    {
        get => pendingElement;
        set => ApplySelection(value != null ? (IEnumerable<FrameworkElement>) new SingleItemEnumerable<FrameworkElement>(value) : Array.Empty<FrameworkElement>(), value);
    }

    public event EventHandler SelectionChanged
    {
        // Lock-free add. The handler is combined into a fresh delegate and swapped in with
        // CompareExchange. If another thread changed the field in between, the loop retries with
        // the newer value, so no subscription is lost.
        add
        {
            EventHandler current = layoutChangedHandler;
            EventHandler previous;
            do
            {
                previous = current;
                EventHandler combined = (EventHandler)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref layoutChangedHandler, combined, previous);
            } while (current != previous);
        }
        // Lock-free remove, mirroring add. It retries until the swap succeeds against an unchanged
        // field.
        remove
        {
            EventHandler current = layoutChangedHandler;
            EventHandler previous;
            do
            {
                previous = current;
                EventHandler reduced = (EventHandler)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref layoutChangedHandler, reduced, previous);
            } while (current != previous);
        }
    }

    public IReadOnlyList<FrameworkElement> GetSelectedElements() => (IReadOnlyList<FrameworkElement>) selectedElements;

    public void SelectElement(FrameworkElement ba) => SelectElementWithMode(ba, false);

    /// <summary>
    /// With bb set, the element's membership is toggled. Removing the primary element promotes the
    /// last remaining one.
    /// </summary>
    public void SelectElementWithMode(FrameworkElement ba, bool bb)
    {
        FrameworkElement ele = ba;
        if (bb)
        {
            List<FrameworkElement> source;
            FrameworkElement primaryElement;
            if (selectedElements.Contains(ele))
            {
                source = selectedElements.Where<FrameworkElement>(element => element != ele).ToList<FrameworkElement>();
                primaryElement = pendingElement == ele ? source.LastOrDefault<FrameworkElement>() : pendingElement;
                ApplySelection(source, primaryElement);
            }
            else
            {
                List<FrameworkElement> collection = selectedElements.ToList<FrameworkElement>();
                collection.Add(ele);
                ApplySelection(collection, ele);
            }
        }
        else
            ApplySelection(new SingleItemEnumerable<FrameworkElement>(ele), ele);
    }

    /// <summary>
    /// Rebuilds the selection from scratch: nulls and duplicates are dropped, and background
    /// elements are removed unless locked editing is allowed. The primary element falls back to the
    /// last selected one when the requested primary did not survive filtering.
    /// </summary>
    private void ApplySelection(IEnumerable<FrameworkElement> ba, FrameworkElement primaryElement)
    {
        ClearSelectionVisuals();
        selectedElements.Clear();
        foreach (FrameworkElement bc in ba.Where<FrameworkElement>(element => element != null).Distinct<FrameworkElement>())
            selectedElements.Add(bc);
        if (!allowLockedEdit)
            selectedElements.RemoveAll(IsBackgroundElement);
        pendingElement = primaryElement != null && selectedElements.Contains(primaryElement) ? primaryElement : selectedElements.LastOrDefault<FrameworkElement>();
        // A locked primary element is swapped for the last selected element that passes L, but
        // only when at least one element passes k. Otherwise the locked element stays primary.
        if (pendingElement != null && IsElementLocked(pendingElement) && selectedElements.Any<FrameworkElement>(IsElementUnlocked))
            pendingElement = selectedElements.LastOrDefault<FrameworkElement>(IsElementUnlocked);
        if (pendingElement != null)
            lastPrimaryElement = pendingElement;
        UpdateSelectionVisuals();
        UpdateSizeFields();
        RefreshPropertiesPanel();
        // SelectionChanged is raised after the selection, overlays and properties panel are
        // updated, so handlers see the final state.
        layoutChangedHandler?.Invoke(this, EventArgs.Empty);
    }

    private void RefreshPropertiesPanel()
    {
        if (pendingElement == null)
        {
            compactMode = false;
            BuildDetails((FrameworkElement)null);
            GetLayerStackPanel().Children.Clear();
            SetPropertyTitle(GetAppSettings().A(StringTable.hi(), GetCurrentLanguage()));
            GetLayerStackPanel().Children.Add(ControlFactory.CreateSection(GetAppSettings().A(StringTable.hi(), GetCurrentLanguage()), new UIElement[] { ControlFactory.CreateDescription(GetAppSettings().A(StringTable.kY(), GetCurrentLanguage())) }));
        }
        else
        {
            BuildDetails(pendingElement);
            LauncherElementData data = pendingElement.Tag as LauncherElementData;
            if (data != null && data.Type is LauncherElementType.Noise or LauncherElementType.Snow or LauncherElementType.Sakura)
            {
                if (compactMode)
                    mediaController.ShowTextPanel(pendingElement);
                else
                    mediaController.ShowEditPanel(pendingElement);
            }
            else if ((pendingElement.Tag as LauncherElementData)?.Type == LauncherElementType.Text)
                gridSnapper.ShowEditPanel(pendingElement);
            else if ((pendingElement.Tag as LauncherElementData)?.Type == LauncherElementType.Sound)
                alignmentHelper.ShowEditPanel(pendingElement);
            else if ((pendingElement.Tag as LauncherElementData)?.Type == LauncherElementType.Website)
                textEditorHost.ShowEditPanel(pendingElement);
            else if ((pendingElement.Tag as LauncherElementData)?.Type == LauncherElementType.Progress)
                progressController.ShowElementEditor(pendingElement);
            else
                ApplyCommonPropertyPanel(GetAppSettings().A(StringTable.hi(), GetCurrentLanguage()), LauncherElementType.Image);
        }
    }

    /// <summary>
    /// With nothing in the multi-selection, the primary element alone is used. With neither, the
    /// result is Rect.Empty. Width and height are never negative.
    /// </summary>
    private System.Windows.Rect GetSelectionBounds()
    {
        List<FrameworkElement> list = (selectedElements.Count <= 0 ? (pendingElement == null ? new List<FrameworkElement>() : new List<FrameworkElement>()
        {
            pendingElement
        }) : selectedElements).Where<FrameworkElement>(element => element != null).ToList<FrameworkElement>();
        if (list.Count == 0)
            return System.Windows.Rect.Empty;
        double num1 = list.Min<FrameworkElement>(System.Windows.Controls.Canvas.GetLeft);
        double num2 = list.Min<FrameworkElement>(System.Windows.Controls.Canvas.GetTop);
        double num3 = list.Max<FrameworkElement>(element => System.Windows.Controls.Canvas.GetLeft(element) + element.Width);
        double num4 = list.Max<FrameworkElement>(element => System.Windows.Controls.Canvas.GetTop(element) + element.Height);
        return new System.Windows.Rect(num1, num2, Math.Max(0.0, num3 - num1), Math.Max(0.0, num4 - num2));
    }

    private void CaptureBounds(Dictionary<FrameworkElement, System.Windows.Rect> ba)
    {
        ba.Clear();
        foreach (FrameworkElement frameworkElement in selectedElements.Where<FrameworkElement>(IsElementUnlocked))
            ba[frameworkElement] = new System.Windows.Rect(System.Windows.Controls.Canvas.GetLeft(frameworkElement), System.Windows.Controls.Canvas.GetTop(frameworkElement), frameworkElement.Width, frameworkElement.Height);
    }

    private void CaptureBounds(Dictionary<FrameworkElement, double> ba)
    {
        ba.Clear();
        foreach (FrameworkElement frameworkElement in selectedElements.Where<FrameworkElement>(IsElementUnlocked))
            ba[frameworkElement] = GetRotation(frameworkElement);
    }

    /// <summary>
    /// Rescales the distance ba by the ratio bc/bb. When the old extent is under 0.001 the distance
    /// is returned unchanged, which avoids dividing by zero. Example: 50 * 200 / 100 = 100.
    /// </summary>
    private static double ScaleValue(double ba, double bb, double bc)
    {
        return Math.Abs(bb) < 1d / 1000d ? ba : ba * bc / bb;
    }

    private static double HalfDifference(double ba, double bb) => Math.Max(0.0, (ba - bb) / 2.0);

    /// <summary>
    /// Maps each element's starting edges from the old selection rectangle ba into the new one bb,
    /// so all elements scale relative to the group. Locked elements keep their size. Each result is
    /// at least 10×10.
    /// </summary>
    private void RescaleElements(System.Windows.Rect ba, System.Windows.Rect bb)
    {
        foreach (var keyValuePair in initialBounds2)
        {
            (FrameworkElement element, System.Windows.Rect start) = keyValuePair;
            if (element.Tag is LauncherElementData tag && tag.IsLocked)
                continue;
            double num1 = start.Left - ba.Left;
            double num2 = start.Top - ba.Top;
            double num3 = start.Right - ba.Left;
            double num4 = start.Bottom - ba.Top;
            double newX = bb.Left + ScaleValue(num1, ba.Width, bb.Width);
            double newY = bb.Top + ScaleValue(num2, ba.Height, bb.Height);
            double right = bb.Left + ScaleValue(num3, ba.Width, bb.Width);
            double num7 = bb.Top + ScaleValue(num4, ba.Height, bb.Height);
            PlaceElement(element, newX, newY, Math.Max(10.0, right - newX), Math.Max(10.0, num7 - newY));
        }
    }

    private void MoveSelectedElements(double ba, double bb)
    {
        foreach (FrameworkElement ba4 in selectedElements.Where<FrameworkElement>(IsElementUnlocked))
            PlaceElement(ba4, System.Windows.Controls.Canvas.GetLeft(ba4) + ba, System.Windows.Controls.Canvas.GetTop(ba4) + bb, ba4.Width, ba4.Height);
    }

    public void AttachElementHandlers(FrameworkElement ba)
    {
        EnsureElementId(ba);
        if (ba.Tag is LauncherElementData tag)
        {
            SetRotation(ba, tag.RotationAngle);
            if (ba is Border ba8 && (tag.Type == LauncherElementType.Noise || tag.Type == LauncherElementType.Snow))
                BorderEffects.AttachHoverHandlers(ba8);
        }

        ba.PreviewMouseLeftButtonDown += Element_MouseLeftButtonDown;
        ba.PreviewMouseMove += Element_MouseMove;
        ba.PreviewMouseLeftButtonUp += Element_MouseLeftButtonUp;
        ba.Focusable = true;
    }

    public void PlaceNewElement(FrameworkElement ba, double bb, double bc, double bd, double be)
    {
        EnsureElementId(ba);
        PlaceElement(ba, bb, bc, bd, be);
    }

    /// <summary>
    /// An ID is assigned only when it is missing or blank. The data is then cloned back into Tag.
    /// </summary>
    private static void EnsureElementId(FrameworkElement ba)
    {
        if (!(ba.Tag is LauncherElementData tag) || !string.IsNullOrWhiteSpace(tag.ElementId))
            return;
        tag.ElementId = Guid.NewGuid().ToString(StringTable.Fe());
        ba.Tag = LauncherElementDataExtensions.CloneElementData(tag);
    }

    /// <summary>
    /// Reads the canvas back into the list of whichever mode is active, so edits survive a mode
    /// switch. The settings list keeps only safe-area elements.
    /// </summary>
    internal void RebuildElementLists()
    {
        CommitActiveEdit();
        List<LauncherElementData> ba = elementBuilder.ReadCanvasElements();
        if (editorMode == EditorMode.SettingsSurface)
        {
            settingsCanvasWidth = GetDesignCanvas().Width;
            settingsCanvasHeight = GetDesignCanvas().Height;
            settingsElements = ba.Where<LauncherElementData>(element => element.IncludeInSettingsSafeArea).ToList<LauncherElementData>();
            ReapplyCurrentSize();
        }
        else
        {
            canvasWidth = GetDesignCanvas().Width;
            canvasHeight = GetDesignCanvas().Height;
            launcherElements = ba;
            ReapplyCurrentSize();
        }
    }

    /// <summary>
    /// Zero or negative sizes fall back to defaults. An export offset is only read when an export
    /// width or height was saved. Otherwise the export frame is centered. Example: (1280 - 900) / 2
    /// = 190.
    /// </summary>
    internal void LoadProject(LauncherProjectFile ba)
    {
        editorMode = EditorMode.LauncherSurface;
        canvasWidth = ba.CanvasWidth <= 0.0 ? 1280.0 : ba.CanvasWidth;
        canvasHeight = ba.CanvasHeight <= 0.0 ? 720.0 : ba.CanvasHeight;
        settingsCanvasWidth = ba.SettingsCanvasWidth <= 0.0 ? 420.0 : ba.SettingsCanvasWidth;
        settingsCanvasHeight = ba.SettingsCanvasHeight <= 0.0 ? 390.0 : ba.SettingsCanvasHeight;
        canvasUnit = NormalizeUnit(ba.LauncherExportSizeMode, StringTable.Wz());
        canvasWidth2 = ba.LauncherExportWidth <= 0.0 ? 900.0 : ba.LauncherExportWidth;
        canvasHeight2 = ba.LauncherExportHeight <= 0.0 ? 600.0 : ba.LauncherExportHeight;
        double num1 = ba.LauncherExportWidth <= 0.0 ? HalfDifference(canvasWidth, canvasWidth2) : ba.LauncherExportX;
        canvasOffsetX = num1;
        double num2 = ba.LauncherExportHeight <= 0.0 ? HalfDifference(canvasHeight, canvasHeight2) : ba.LauncherExportY;
        canvasOffsetY = num2;
        artboardUnit = NormalizeUnit(ba.SettingsExportSizeMode, StringTable.Bo());
        artboardWidth = ba.SettingsExportWidth <= 0.0 ? settingsCanvasWidth : ba.SettingsExportWidth;
        artboardHeight = ba.SettingsExportHeight <= 0.0 ? settingsCanvasHeight : ba.SettingsExportHeight;
        artboardOffsetX = ba.SettingsExportX;
        artboardOffsetY = ba.SettingsExportY;
        launcherElements = ba.Elements.Where<LauncherElementData>(element => element.IncludeInLauncherExport).Select<LauncherElementData, LauncherElementData>(element => LauncherElementDataExtensions.CloneElementData(element)).ToList<LauncherElementData>();
        // A background frame matching the export area is inserted at index 0, so it is the first
        // element created.
        if (canvasWidth2 > 0.0 && canvasHeight2 > 0.0)
            launcherElements.Insert(0, new LauncherElementData()
            {
                Type = LauncherElementType.Background,
                Text = StringTable.FT(),
                FrameMode = StringTable.Ft(),
                FrameFillStyle = StringTable.bO(),
                FrameBorderStyle = StringTable.bH(),
                Background = StringTable.bR(),
                Foreground = StringTable.FU(),
                BackgroundOpacity = 1.0,
                FrameBorderThickness = 2.0,
                X = canvasOffsetX,
                Y = canvasOffsetY,
                Width = canvasWidth2,
                Height = canvasHeight2
            });
        // A missing settings list is treated as empty.
        settingsElements = (ba.SettingsElements ?? new List<LauncherElementData>())
            .Where<LauncherElementData>(element => element.IncludeInSettingsSafeArea)
            .Select<LauncherElementData, LauncherElementData>(element => LauncherElementDataExtensions.CloneElementData(element))
            .ToList<LauncherElementData>();
    }

    /// <summary>
    /// The current mode is saved before switching, and the history is cleared so undo cannot cross
    /// screens.
    /// </summary>
    public void ShowSettingsSurface()
    {
        RebuildElementLists();
        allowLockedEdit = false;
        editorMode = EditorMode.SettingsSurface;
        RenderElements(settingsCanvasWidth, settingsCanvasHeight, settingsElements);
        statusText2.Text = GetAppSettings().A(StringTable.js(), GetCurrentLanguage());
        UpdateModeButtons();
        RefreshView();
        ShowFilePanel();
        UpdateSizeInputs();
        ClearHistory();
    }

    public void ShowLauncherSurface()
    {
        RebuildElementLists();
        allowLockedEdit = false;
        editorMode = EditorMode.LauncherSurface;
        RenderElements(canvasWidth, canvasHeight, launcherElements);
        statusText2.Text = GetAppSettings().A(StringTable.iw(), GetCurrentLanguage());
        UpdateModeButtons();
        RefreshView();
        UpdateSizeInputs();
        ClearHistory();
    }

    private void RefreshView()
    {
        if (isDetailsVisible)
            RebuildSidebar();
        else
            RefreshPropertiesPanel();
    }

    private void UpdateModeButtons()
    {
        StyleModeButton(browseButton, editorMode == EditorMode.LauncherSurface);
        StyleModeButton(resetButton, editorMode == EditorMode.SettingsSurface);
    }

    private static void StyleModeButton(System.Windows.Controls.Button ba, bool bb)
    {
        ba.Background = (Brush)new SolidColorBrush(bb ? Color.FromRgb(14, 139, 216) : Color.FromRgb(45, 45, 48));
        ba.BorderBrush = (Brush)new SolidColorBrush(bb ? Color.FromRgb(91, 182, 243) : Color.FromRgb(80, 80, 86));
        ba.Foreground = (Brush)Brushes.White;
    }

    /// <summary>
    /// Clears the selection and the canvas before rebuilding. Elements are created from clones, so
    /// the stored lists stay separate from the live canvas.
    /// </summary>
    private void RenderElements(double ba, double bb, IEnumerable<LauncherElementData> bc)
    {
        ClearSelectionVisuals();
        selectedElements.Clear();
        pendingElement = null;
        DesignCanvas.Children.Clear();
        ApplyCanvasSize(ba, bb);
        foreach (LauncherElementData ba2 in bc.Select<LauncherElementData, LauncherElementData>(element => LauncherElementDataExtensions.CloneElementData(element)))
            DesignCanvas.Children.Add(elementBuilder.CreateCanvasElement(ba2));
        RefreshLayers();
        UpdateElementClips();
        UpdateHistoryButtons();
        FitZoomToViewport();
        UpdateToggleButtonStyle();
    }

    /// <summary>
    /// Nothing is recorded while history is locked, or when the state matches the top of the undo
    /// stack. A new state clears redo.
    /// </summary>
    public void PushUndoState()
    {
        if (isHistoryLocked)
            return;
        EditorSnapshot ba = CaptureProjectState();
        if (undoStack.Count > 0 && undoStack.Peek().ProjectJson == ba.ProjectJson)
            return;
        undoStack.Push(ba);
        redoStack.Clear();
        UpdateHistoryButtons();
    }
}
