/*
 * Handles canvas editing in the launcher editor window: placing, sizing, rotating and selecting
 * design elements on DesignCanvas, and switching between the launcher and settings surfaces, each
 * with its own element list and canvas size. Each canvas element carries a LauncherElementData in
 * its Tag. Methods such as PlaceElement update that data and then replace the Tag with the result
 * of CloneElementData. Every selection change goes through ApplySelection, which rebuilds
 * selectedElements, picks primarySelection, refreshes the visuals and the property panel, and then
 * raises SelectionChanged. A surface switch first calls RebuildElementLists, which stores the
 * current canvas into its list before the other list is rendered.
 */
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
    /// True when the main or settings element lists contain any element that passes IsUpdateElement.
    /// </summary>
    private bool HasUpdateElements()
    {
        // Only the main list is checked first; the settings list is searched only when the main
        // list has no update element.
        if (!launcherElements.Any<LauncherElementData>(element => IsUpdateElement(element)))
            return settingsElements.Any<LauncherElementData>(element => IsUpdateElement(element));
        return true;
    }

    /// <summary>
    /// Validation fails only in automatic-update mode when neither element list has one. In that
    /// case the user is warned and the event is logged.
    /// </summary>
    private bool TryValidateConfig(UpdateConfigData config)
    {
        // Validation passes when the mode is not automatic or an update element exists; only the
        // remaining case reaches the warning and returns false.
        if (!IsAutomaticUpdateMode(config) || HasUpdateElements())
            return true;
        MessageBox.Show(GetAppSettings().A(StringTable.Sa(), GetCurrentLanguage()), GetAppSettings().A(StringTable.Ey(), GetCurrentLanguage()), MessageBoxButton.OK, MessageBoxImage.Warning);
        FileLogger.LogInfo(StringTable.aig());
        return false;
    }

    /// <summary>
    /// This has an effect only on the launcher surface; on the settings surface the call does
    /// nothing.
    /// </summary>
    internal void ReleaseSelection()
    {
        if (editorMode != EditorMode.LauncherSurface)
            return;
        elementPropertyPanel.EnsureBackground();
    }

    /// <summary>
    /// Stores the settings canvas size and keeps only elements flagged for the settings safe area.
    /// The stored list holds the CloneElementData results, not the caller's objects.
    /// </summary>
    internal void LoadSettingsElements(double width, double height, IEnumerable<LauncherElementData> elements)
    {
        settingsCanvasWidth = width;
        settingsCanvasHeight = height;
        settingsElements = elements.Where<LauncherElementData>(element => element.IncludeInSettingsSafeArea)
            .Select<LauncherElementData, LauncherElementData>(element => LauncherElementDataExtensions.CloneElementData(element))
            .ToList<LauncherElementData>();
    }

    internal void SetExportSettings(string unit, double width, double height)
    {
        // The unit is folded to one of two values: a case-insensitive match with Wz gives Wz, and
        // anything else, including null, gives Bo.
        artboardUnit = string.Equals(unit, StringTable.Wz(), StringComparison.OrdinalIgnoreCase)
            ? StringTable.Wz()
            : StringTable.Bo();
        // Width and height are floored at 1, and the artboard offset is reset to the origin.
        artboardWidth = Math.Max(1.0, width);
        artboardHeight = Math.Max(1.0, height);
        artboardOffsetX = 0.0;
        artboardOffsetY = 0.0;
    }

    internal void ApplyCanvasLayout(double offsetX, double offsetY, double width, double height)
    {
        // The unit is always Wz here, whatever the current unit is. The size inputs and the
        // selection rectangle are refreshed after the size changes.
        SetCurrentSize(StringTable.Wz(), width, height, offsetX, offsetY);
        UpdateSizeInputs();
        UpdateSelectionRectangle();
    }

    internal void AddDesignElement(FrameworkElement element)
    {
        // The ID is assigned before the layer index, so the clone stored in Tag carries both.
        EnsureElementId(element);
        if (element.Tag is LauncherElementData data)
        {
            // A newly added element always gets the next layer index, even if its data already had
            // one.
            data.LayerIndex = GetNextLayerIndex();
            element.Tag = LauncherElementDataExtensions.CloneElementData(data);
        }

        DesignCanvas.Children.Add(element);
        // RefreshLayers runs after the element joins the canvas, so the layer list includes it.
        RefreshLayers();
    }

    internal void AddNewElement(LauncherElementData data)
    {
        System.Windows.Rect rect = GetPlacementBounds();
        double width = rect.Width;
        double height = rect.Height;
        // Centres the element in the placement bounds. Example: bounds X=0, width 800, element
        // width 200 gives x = (800-200)/2 = 300. When the element is wider than the bounds, the
        // offset clamps to 0, so its left edge sits at rect.X. The 10-unit floor is used only for
        // centring; data.Width is not changed.
        double x = rect.X + Math.Max(0.0, (width - Math.Max(10.0, data.Width)) / 2.0);
        double y = rect.Y + Math.Max(0.0, (height - Math.Max(10.0, data.Height)) / 2.0);
        data.X = x;
        data.Y = y;
        // After creation the element is added, given a layer, and becomes the sole selection.
        FrameworkElement element = projectStore.CreateCanvasElement(data);
        AddDesignElement(element);
        SelectElement(element);
    }

    private void ApplyZIndexOrder()
    {
        // These fixed ZIndex values stack the overlays from guide lines at the bottom to guide
        // rectangles at the top. Design elements with a lower ZIndex render beneath all of them.
        Panel.SetZIndex(guideLineHorizontal, 20000);
        Panel.SetZIndex(bottomGuideLine, 20000);
        Panel.SetZIndex(dragGhostRectangle, 30000);
        Panel.SetZIndex(pivotMarker, 34000);
        Panel.SetZIndex(bottomHandle, 34001);
        Panel.SetZIndex(rightGuide, 35000);
        foreach (Rectangle guideRectangle in guideRectangles)
            Panel.SetZIndex(guideRectangle, 40000);
    }

    internal System.Windows.Rect GetPlacementBounds()
    {
        // The visible region is used only when it exceeds 1 in both directions. Otherwise the
        // whole canvas is used, and a non-positive or unset (NaN) canvas dimension becomes 1, so
        // the result never has zero size.
        System.Windows.Rect visible = GetVisibleBounds();
        if (visible.Width > 1.0 && visible.Height > 1.0)
            return visible;
        return new System.Windows.Rect(0.0, 0.0, DesignCanvas.Width > 0.0 ? DesignCanvas.Width : 1.0, DesignCanvas.Height > 0.0 ? DesignCanvas.Height : 1.0);
    }

    /// <summary>
    /// Uses the same centring rule as AddNewElement but only returns the position; nothing is
    /// changed.
    /// </summary>
    internal (double X, double Y) CenterPosition(double requestedWidth, double requestedHeight)
    {
        System.Windows.Rect rect = GetPlacementBounds();
        double width = Math.Max(10.0, requestedWidth);
        double height = Math.Max(10.0, requestedHeight);
        double x = rect.X + Math.Max(0.0, (rect.Width - width) / 2.0);
        double y = rect.Y + Math.Max(0.0, (rect.Height - height) / 2.0);
        return (x, y);
    }

    internal void PlaceElement(FrameworkElement element, double x, double y, double width, double height, double minWidth = 10.0, double minHeight = 10.0)
    {
        // The rectangle from ComputePlacement is written to the Canvas position and size, then
        // copied into the data, so the visual and the Tag agree.
        System.Windows.Rect rect = ComputePlacement(element, x, y, width, height, minWidth, minHeight);
        System.Windows.Controls.Canvas.SetLeft(element, rect.Left);
        System.Windows.Controls.Canvas.SetTop(element, rect.Top);
        element.Width = rect.Width;
        element.Height = rect.Height;
        if (element.Tag is LauncherElementData data)
        {
            // A non-background element with no layer index (0 or less) is given the next one;
            // background elements keep theirs.
            if (!IsBackgroundElement(element) && data.LayerIndex <= 0)
                data.LayerIndex = GetNextLayerIndex();
            data.X = rect.Left;
            data.Y = rect.Top;
            data.Width = rect.Width;
            data.Height = rect.Height;
            // Rotation is reapplied from the data after the resize, so image elements handled by
            // the transform helper are rebuilt for the new size.
            SetRotation(element, data.RotationAngle);
            element.Tag = LauncherElementDataExtensions.CloneElementData(data);
            // Text borders get blur and overlay updates only while their child is not a TextBox.
            if (data.Type == LauncherElementType.Text && element is Border border && border.Child is not TextBox)
            {
                BlurEffectApplier.Apply(border, data);
                UpdateSelectionOverlay(border);
            }

            // Visibility is applied from the data, so a hidden element stays collapsed after every
            // placement.
            UpdateVisibility(element, data);
        }

        UpdateElementClip(element);
        UpdateSelectionVisuals();
        UpdateSizeFields();
    }

    internal static bool IsElementHidden(LauncherElementData data)
    {
        // An element counts as hidden when its IsHidden flag is set or its visibility mode equals
        // eO, compared case-insensitively.
        return data.IsHidden
               || string.Equals(data.UpdateVisibilityMode, StringTable.eO(), StringComparison.OrdinalIgnoreCase);
    }

    internal void UpdateVisibility(FrameworkElement element, LauncherElementData data)
    {
        // Collapsed, rather than Hidden, means a hidden element takes no layout space.
        element.Visibility = IsElementHidden(data) ? Visibility.Collapsed : Visibility.Visible;
    }

    private System.Windows.Rect ComputePlacement(FrameworkElement element, double x, double y, double width, double height, double minWidth = 10.0, double minHeight = 10.0)
    {
        // Minimums are floored at 1 and the size at the minimum. In selection mode a background
        // element is placed at the origin and the requested x and y are ignored.
        double floorWidth = Math.Max(1.0, minWidth);
        double floorHeight = Math.Max(1.0, minHeight);
        double placedWidth = Math.Max(floorWidth, width);
        double placedHeight = Math.Max(floorHeight, height);
        if (IsSelectionMode() && element != null && IsBackgroundElement(element))
            return new System.Windows.Rect(0.0, 0.0, placedWidth, placedHeight);
        if (element != null && IsBackgroundElement(element))
        {
            // A background that fits an unset canvas (NaN or 0) uses its own size, so no fitting
            // happens. Example: canvas 800x600, background 1000x400 at (-50, 300) gives width 800,
            // height 400, left max(0, min(-50, 0)) = 0 and top max(0, min(300, 200)) = 200.
            // Non-background elements are not clamped and may extend past the canvas.
            double areaWidth = DesignCanvas.Width > 0.0 ? DesignCanvas.Width : placedWidth;
            double areaHeight = DesignCanvas.Height > 0.0 ? DesignCanvas.Height : placedHeight;
            double fittedWidth = Math.Min(placedWidth, areaWidth);
            double fittedHeight = Math.Min(placedHeight, areaHeight);
            double left = Math.Max(0.0, Math.Min(x, areaWidth - fittedWidth));
            double top = Math.Max(0.0, Math.Min(y, areaHeight - fittedHeight));
            return new System.Windows.Rect(left, top, fittedWidth, fittedHeight);
        }

        return new System.Windows.Rect(x, y, placedWidth, placedHeight);
    }

    internal static double GetRotation(FrameworkElement element)
    {
        // A RotateTransform on the element takes precedence. Otherwise the angle comes from the
        // Tag data, and without data it is 0.
        if (!(element.RenderTransform is RotateTransform renderTransform))
        {
            return !(element.Tag is LauncherElementData tag) ? 0.0 : NormalizeAngle(tag.RotationAngle);
        }

        return NormalizeAngle(renderTransform.Angle);
    }

    internal static void SetRotation(FrameworkElement element, double angle)
    {
        double normalized = NormalizeAngle(angle);
        // Images the helper can transform get its transform instead of a RotateTransform. Other
        // elements rotate about their centre, and angles within 0.001 of zero reset to Identity.
        if (element.Tag is LauncherElementData tag && ImageElementTransformHelper.CanTransform(tag))
        {
            ImageElementTransformHelper.ApplyTransform(element, tag, normalized);
            return;
        }

        element.RenderTransformOrigin = new Point(0.5, 0.5);
        element.RenderTransform = Math.Abs(normalized) < 1d / 1000d ? Transform.Identity : new RotateTransform(normalized);
    }

    /// <summary>
    /// Maps any finite angle into (-180, 180]; NaN and infinity become 0. Examples: 270 becomes
    /// -90. -190 stays -190 after %, since C# keeps the sign, and then becomes 170. 540 becomes 180
    /// and stays 180.
    /// </summary>
    private static double NormalizeAngle(double angle)
    {
        if (double.IsNaN(angle) || double.IsInfinity(angle))
            return 0.0;
        angle %= 360.0;
        if (angle > 180.0)
            angle -= 360.0;
        else if (angle <= -180.0)
            angle += 360.0;
        return angle;
    }

    public FrameworkElement SelectedElement
    {
        get => primarySelection;
        // Setting null clears the selection; a non-null value becomes the sole selection and the
        // primary element.
        set => ApplySelection(value != null ? (IEnumerable<FrameworkElement>) new SingleItemEnumerable<FrameworkElement>(value) : Array.Empty<FrameworkElement>(), value);
    }

    /// <summary>
    /// Add and remove are lock-free. Each reads the current delegate, builds the combined or
    /// reduced one, and swaps it in with CompareExchange. If another thread changed the field in
    /// between, the loop retries with the new value.
    /// </summary>
    public event EventHandler SelectionChanged
    {
        add
        {
            EventHandler current = selectionChangedHandler;
            EventHandler previous;
            do
            {
                previous = current;
                EventHandler combined = (EventHandler)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref selectionChangedHandler, combined, previous);
            } while (current != previous);
        }
        remove
        {
            EventHandler current = selectionChangedHandler;
            EventHandler previous;
            do
            {
                previous = current;
                EventHandler reduced = (EventHandler)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref selectionChangedHandler, reduced, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    /// Returns the live list rather than a copy, so its contents change with later selections.
    /// </summary>
    public IReadOnlyList<FrameworkElement> GetSelectedElements() => selectedElements;

    public void SelectElement(FrameworkElement element) => SelectElementWithMode(element, false);

    /// <summary>
    /// With toggle set, the element's membership is toggled. Removing the primary element promotes
    /// the last remaining one.
    /// </summary>
    public void SelectElementWithMode(FrameworkElement target, bool toggle)
    {
        // Toggle example: with [A, B, C] and primary B, toggling B leaves [A, C] with primary C.
        // Toggling A instead keeps B as primary. Toggling a new D gives [A, B, C, D] with D as
        // primary.
        if (toggle)
        {
            List<FrameworkElement> source;
            FrameworkElement primaryElement;
            if (selectedElements.Contains(target))
            {
                source = selectedElements.Where<FrameworkElement>(element => element != target).ToList<FrameworkElement>();
                primaryElement = primarySelection == target ? source.LastOrDefault<FrameworkElement>() : primarySelection;
                ApplySelection(source, primaryElement);
            }
            else
            {
                List<FrameworkElement> collection = selectedElements.ToList<FrameworkElement>();
                collection.Add(target);
                ApplySelection(collection, target);
            }
        }
        else
            ApplySelection(new SingleItemEnumerable<FrameworkElement>(target), target);
    }

    private void ApplySelection(IEnumerable<FrameworkElement> elements, FrameworkElement primaryElement)
    {
        // The old visuals are cleared first. The new list drops nulls and duplicates but keeps the
        // incoming order, which decides the fallback primary.
        ClearSelectionVisuals();
        selectedElements.Clear();
        foreach (FrameworkElement selected in elements.Where<FrameworkElement>(element => element != null).Distinct<FrameworkElement>())
            selectedElements.Add(selected);
        // Unless locked editing is allowed, background elements are removed, so selecting only the
        // background leaves an empty selection.
        if (!allowLockedEdit)
            selectedElements.RemoveAll(IsBackgroundElement);
        // The requested primary is kept only if it survived the filtering; otherwise the last
        // element in the list becomes primary, or null when the list is empty.
        primarySelection = primaryElement != null && selectedElements.Contains(primaryElement) ? primaryElement : selectedElements.LastOrDefault<FrameworkElement>();
        // A locked primary element is swapped for the last selected element that is unlocked, but
        // only when at least one is unlocked. Otherwise the locked element stays primary.
        if (primarySelection != null && IsElementLocked(primarySelection) && selectedElements.Any<FrameworkElement>(IsElementUnlocked))
            primarySelection = selectedElements.LastOrDefault<FrameworkElement>(IsElementUnlocked);
        // lastPrimaryElement keeps the most recent non-null primary and is not cleared when the
        // selection becomes empty.
        if (primarySelection != null)
            lastPrimaryElement = primarySelection;
        UpdateSelectionVisuals();
        UpdateSizeFields();
        RefreshPropertiesPanel();
        // The event is raised after the visuals and the panel are updated, so handlers see the
        // final state. It is raised even when the selection did not change.
        selectionChangedHandler?.Invoke(this, EventArgs.Empty);
    }

    private void RefreshPropertiesPanel()
    {
        // With no primary element, compact mode is reset, the details are cleared, and the layer
        // panel is replaced by a single descriptive section.
        if (primarySelection == null)
        {
            compactMode = false;
            BuildDetails(null);
            GetLayerStackPanel().Children.Clear();
            SetPropertyTitle(GetAppSettings().A(StringTable.hi(), GetCurrentLanguage()));
            GetLayerStackPanel().Children.Add(ControlFactory.CreateSection(GetAppSettings().A(StringTable.hi(), GetCurrentLanguage()), new UIElement[] { ControlFactory.CreateDescription(GetAppSettings().A(StringTable.kY(), GetCurrentLanguage())) }));
        }
        else
        {
            BuildDetails(primarySelection);
            LauncherElementData data = primarySelection.Tag as LauncherElementData;
            // Noise, Snow and Sakura all go to buttonManager, where compactMode chooses the text
            // panel over the edit panel. Text, Sound, Website and Progress each have their own
            // editor. Any other type, or missing data, gets the common panel set up for Image.
            if (data != null && data.Type is LauncherElementType.Noise or LauncherElementType.Snow or LauncherElementType.Sakura)
            {
                if (compactMode)
                    buttonManager.ShowTextPanel(primarySelection);
                else
                    buttonManager.ShowEditPanel(primarySelection);
            }
            else if ((primarySelection.Tag as LauncherElementData)?.Type == LauncherElementType.Text)
                textTool.ShowEditPanel(primarySelection);
            else if ((primarySelection.Tag as LauncherElementData)?.Type == LauncherElementType.Sound)
                soundTool.ShowEditPanel(primarySelection);
            else if ((primarySelection.Tag as LauncherElementData)?.Type == LauncherElementType.Website)
                websiteTool.ShowEditPanel(primarySelection);
            else if ((primarySelection.Tag as LauncherElementData)?.Type == LauncherElementType.Progress)
                progressController.ShowElementEditor(primarySelection);
            else
                ApplyCommonPropertyPanel(GetAppSettings().A(StringTable.hi(), GetCurrentLanguage()), LauncherElementType.Image);
        }
    }

    private System.Windows.Rect GetSelectionBounds()
    {
        // Uses selectedElements, or the primary element alone when that list is empty. The result
        // is the union box of the unrotated canvas rectangles. Example: A at (10,20) sized 100x50
        // and B at (200,0) sized 40x40 give (10, 0, 230, 70).
        List<FrameworkElement> list = (selectedElements.Count <= 0 ? (primarySelection == null ? new List<FrameworkElement>() : new List<FrameworkElement>()
        {
            primarySelection
        }) : selectedElements).Where<FrameworkElement>(element => element != null).ToList<FrameworkElement>();
        if (list.Count == 0)
            return System.Windows.Rect.Empty;
        double left = list.Min<FrameworkElement>(System.Windows.Controls.Canvas.GetLeft);
        double top = list.Min<FrameworkElement>(System.Windows.Controls.Canvas.GetTop);
        double right = list.Max<FrameworkElement>(element => System.Windows.Controls.Canvas.GetLeft(element) + element.Width);
        double bottom = list.Max<FrameworkElement>(element => System.Windows.Controls.Canvas.GetTop(element) + element.Height);
        return new System.Windows.Rect(left, top, Math.Max(0.0, right - left), Math.Max(0.0, bottom - top));
    }

    private void CaptureBounds(Dictionary<FrameworkElement, System.Windows.Rect> bounds)
    {
        // The dictionary is cleared first, so no rectangles remain from a previous gesture; only
        // unlocked selected elements are recorded.
        bounds.Clear();
        foreach (FrameworkElement frameworkElement in selectedElements.Where<FrameworkElement>(IsElementUnlocked))
            bounds[frameworkElement] = new System.Windows.Rect(System.Windows.Controls.Canvas.GetLeft(frameworkElement), System.Windows.Controls.Canvas.GetTop(frameworkElement), frameworkElement.Width, frameworkElement.Height);
    }

    /// <summary>
    /// This overload with the same name records rotation angles instead of rectangles, under the
    /// same unlocked filter.
    /// </summary>
    private void CaptureBounds(Dictionary<FrameworkElement, double> angles)
    {
        angles.Clear();
        foreach (FrameworkElement frameworkElement in selectedElements.Where<FrameworkElement>(IsElementUnlocked))
            angles[frameworkElement] = GetRotation(frameworkElement);
    }

    /// <summary>
    /// Rescales the distance by the ratio newExtent/oldExtent. When the old extent is under 0.001
    /// the distance is returned unchanged, which avoids dividing by zero. Example: 50 * 200 / 100
    /// = 100.
    /// </summary>
    private static double ScaleValue(double distance, double oldExtent, double newExtent)
    {
        return Math.Abs(oldExtent) < 1d / 1000d ? distance : distance * newExtent / oldExtent;
    }

    /// <summary>
    /// Half the surplus of outer over inner, or 0 when inner is larger. Example: 1280 and 900 give
    /// 190.
    /// </summary>
    private static double HalfDifference(double outer, double inner) => Math.Max(0.0, (outer - inner) / 2.0);

    /// <summary>
    /// Maps each element's starting edges from the old selection rectangle oldBounds into the new
    /// one newBounds, so all elements scale relative to the group. Locked elements keep their size.
    /// Each result is at least 10×10.
    /// </summary>
    private void RescaleElements(System.Windows.Rect oldBounds, System.Windows.Rect newBounds)
    {
        // Works from the start rectangles captured when the gesture began, so repeated calls scale
        // from the original layout and not step by step.
        foreach (var keyValuePair in resizeStartBounds)
        {
            (FrameworkElement element, System.Windows.Rect start) = keyValuePair;
            if (element.Tag is LauncherElementData tag && tag.IsLocked)
                continue;
            // Example: old bounds (100,100,200,100) and new bounds (100,100,400,100). An element
            // with start left 150 and right 250 is 50 to 150 relative to the group. Scaled by 2,
            // that is 100 to 300, giving x 200 and width 200.
            double startLeft = start.Left - oldBounds.Left;
            double startTop = start.Top - oldBounds.Top;
            double startRight = start.Right - oldBounds.Left;
            double startBottom = start.Bottom - oldBounds.Top;
            double newX = newBounds.Left + ScaleValue(startLeft, oldBounds.Width, newBounds.Width);
            double newY = newBounds.Top + ScaleValue(startTop, oldBounds.Height, newBounds.Height);
            double right = newBounds.Left + ScaleValue(startRight, oldBounds.Width, newBounds.Width);
            double bottom = newBounds.Top + ScaleValue(startBottom, oldBounds.Height, newBounds.Height);
            PlaceElement(element, newX, newY, Math.Max(10.0, right - newX), Math.Max(10.0, bottom - newY));
        }
    }

    /// <summary>
    /// Each unlocked element moves by the delta from its current position. Because each move goes
    /// through PlaceElement, background elements stay clamped to the canvas.
    /// </summary>
    private void MoveSelectedElements(double dx, double dy)
    {
        foreach (FrameworkElement element in selectedElements.Where<FrameworkElement>(IsElementUnlocked))
            PlaceElement(element, System.Windows.Controls.Canvas.GetLeft(element) + dx, System.Windows.Controls.Canvas.GetTop(element) + dy, element.Width, element.Height);
    }

    /// <summary>
    /// The rotation is restored from the data before the handlers are attached. Noise and Snow
    /// borders also get hover handlers.
    /// </summary>
    public void AttachElementHandlers(FrameworkElement element)
    {
        EnsureElementId(element);
        if (element.Tag is LauncherElementData tag)
        {
            SetRotation(element, tag.RotationAngle);
            if (element is Border border && (tag.Type == LauncherElementType.Noise || tag.Type == LauncherElementType.Snow))
                BorderEffects.AttachHoverHandlers(border);
        }

        // Preview (tunnelling) events reach this element's handlers before its children can handle
        // the mouse input. Focusable lets the element take keyboard focus.
        element.PreviewMouseLeftButtonDown += Element_MouseLeftButtonDown;
        element.PreviewMouseMove += Element_MouseMove;
        element.PreviewMouseLeftButtonUp += Element_MouseLeftButtonUp;
        element.Focusable = true;
    }

    public void PlaceNewElement(FrameworkElement element, double x, double y, double width, double height)
    {
        EnsureElementId(element);
        PlaceElement(element, x, y, width, height);
    }

    private static void EnsureElementId(FrameworkElement element)
    {
        // Acts only when the Tag holds data whose ElementId is null or whitespace; an existing ID
        // is never replaced.
        if (!(element.Tag is LauncherElementData tag) || !string.IsNullOrWhiteSpace(tag.ElementId))
            return;
        tag.ElementId = Guid.NewGuid().ToString(StringTable.Fe());
        element.Tag = LauncherElementDataExtensions.CloneElementData(tag);
    }

    internal void RebuildElementLists()
    {
        // Pending edits are committed first, so the elements read from the canvas include them.
        CommitActiveEdit();
        List<LauncherElementData> elements = projectStore.ReadCanvasElements();
        // The settings surface keeps only elements flagged for its safe area, while the launcher
        // list takes every element read. The canvas size is saved into the current surface's
        // fields in both cases.
        if (editorMode == EditorMode.SettingsSurface)
        {
            settingsCanvasWidth = GetDesignCanvas().Width;
            settingsCanvasHeight = GetDesignCanvas().Height;
            settingsElements = elements.Where<LauncherElementData>(element => element.IncludeInSettingsSafeArea).ToList<LauncherElementData>();
            ReapplyCurrentSize();
        }
        else
        {
            canvasWidth = GetDesignCanvas().Width;
            canvasHeight = GetDesignCanvas().Height;
            launcherElements = elements;
            ReapplyCurrentSize();
        }
    }

    internal void LoadProject(LauncherProjectFile project)
    {
        editorMode = EditorMode.LauncherSurface;
        // Non-positive sizes fall back to defaults: DesignWidth and DesignHeight for the canvas,
        // 420x390 for settings, and 900x600 for export.
        canvasWidth = project.CanvasWidth <= 0.0 ? DesignWidth : project.CanvasWidth;
        canvasHeight = project.CanvasHeight <= 0.0 ? DesignHeight : project.CanvasHeight;
        settingsCanvasWidth = project.SettingsCanvasWidth <= 0.0 ? 420.0 : project.SettingsCanvasWidth;
        settingsCanvasHeight = project.SettingsCanvasHeight <= 0.0 ? 390.0 : project.SettingsCanvasHeight;
        canvasUnit = NormalizeUnit(project.LauncherExportSizeMode, StringTable.Wz());
        launcherExportWidth = project.LauncherExportWidth <= 0.0 ? 900.0 : project.LauncherExportWidth;
        launcherExportHeight = project.LauncherExportHeight <= 0.0 ? 600.0 : project.LauncherExportHeight;
        // When the project has no export width, the export frame is centred (canvas 1280 and
        // export 900 give X 190). Otherwise the saved X is used; Y follows the same rule with
        // heights.
        double exportX = project.LauncherExportWidth <= 0.0 ? HalfDifference(canvasWidth, launcherExportWidth) : project.LauncherExportX;
        canvasOffsetX = exportX;
        double exportY = project.LauncherExportHeight <= 0.0 ? HalfDifference(canvasHeight, launcherExportHeight) : project.LauncherExportY;
        canvasOffsetY = exportY;
        artboardUnit = NormalizeUnit(project.SettingsExportSizeMode, StringTable.Bo());
        artboardWidth = project.SettingsExportWidth <= 0.0 ? settingsCanvasWidth : project.SettingsExportWidth;
        artboardHeight = project.SettingsExportHeight <= 0.0 ? settingsCanvasHeight : project.SettingsExportHeight;
        artboardOffsetX = project.SettingsExportX;
        artboardOffsetY = project.SettingsExportY;
        launcherElements = project.Elements.Where<LauncherElementData>(element => element.IncludeInLauncherExport).Select<LauncherElementData, LauncherElementData>(element => LauncherElementDataExtensions.CloneElementData(element)).ToList<LauncherElementData>();
        // The frame background is inserted at index 0 so it comes first in the list, at the export
        // offset and at the export size.
        if (launcherExportWidth > 0.0 && launcherExportHeight > 0.0)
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
                Width = launcherExportWidth,
                Height = launcherExportHeight
            });
        // A null settings list is treated as empty; only elements flagged for the safe area are
        // kept, as their CloneElementData results.
        settingsElements = (project.SettingsElements ?? new List<LauncherElementData>())
            .Where<LauncherElementData>(element => element.IncludeInSettingsSafeArea)
            .Select<LauncherElementData, LauncherElementData>(element => LauncherElementDataExtensions.CloneElementData(element))
            .ToList<LauncherElementData>();
    }

    public void ShowSettingsSurface()
    {
        // RebuildElementLists runs while editorMode still names the old surface, so the current
        // canvas is saved into that surface's list before the switch. History is cleared
        // afterwards, so undo never crosses surfaces.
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
        // Uses the same order as ShowSettingsSurface: save the old surface, reset locked editing,
        // switch mode, render, and then clear history.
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
        // When the details view is visible the whole sidebar is rebuilt; otherwise only the
        // properties panel is refreshed.
        if (isDetailsVisible)
            RebuildSidebar();
        else
            RefreshPropertiesPanel();
    }

    private void UpdateModeButtons()
    {
        // browseButton is highlighted on the launcher surface and resetButton on the settings
        // surface; exactly one is active for each of these two modes.
        StyleModeButton(browseButton, editorMode == EditorMode.LauncherSurface);
        StyleModeButton(resetButton, editorMode == EditorMode.SettingsSurface);
    }

    private static void StyleModeButton(System.Windows.Controls.Button button, bool active)
    {
        // Active buttons get a blue fill and a lighter blue border; inactive buttons get dark
        // grey.
        button.Background = new SolidColorBrush(active ? Color.FromRgb(14, 139, 216) : Color.FromRgb(45, 45, 48));
        button.BorderBrush = new SolidColorBrush(active ? Color.FromRgb(91, 182, 243) : Color.FromRgb(80, 80, 86));
        button.Foreground = Brushes.White;
    }

    private void RenderElements(double width, double height, IEnumerable<LauncherElementData> elements)
    {
        // The selection is reset directly instead of through ApplySelection, so SelectionChanged
        // is not raised here.
        ClearSelectionVisuals();
        selectedElements.Clear();
        primarySelection = null;
        DesignCanvas.Children.Clear();
        ApplyCanvasSize(width, height);
        // Canvas elements are built from CloneElementData results, not from the list entries
        // themselves.
        foreach (LauncherElementData data in elements.Select<LauncherElementData, LauncherElementData>(element => LauncherElementDataExtensions.CloneElementData(element)))
            DesignCanvas.Children.Add(projectStore.CreateCanvasElement(data));
        RefreshLayers();
        UpdateElementClips();
        UpdateHistoryButtons();
        // The zoom is fitted after all elements are added and clipped, so it reflects the new
        // canvas size.
        FitZoomToViewport();
        UpdateToggleButtonStyle();
    }

    public void PushUndoState()
    {
        // No snapshot is taken while history is locked, and a snapshot whose JSON equals the top
        // of the undo stack is skipped.
        if (isHistoryLocked)
            return;
        EditorSnapshot snapshot = CaptureProjectState();
        if (undoStack.Count > 0 && undoStack.Peek().ProjectJson == snapshot.ProjectJson)
            return;
        // Pushing a new state clears the redo stack, since redo only applies directly after an
        // undo.
        undoStack.Push(snapshot);
        redoStack.Clear();
        UpdateHistoryButtons();
    }
}
