/*
 * Manages the editor window's export mode and its pointer handling for canvas elements. Entering
 * export mode records the canvas size, size preset and content origin, shifts every non-background
 * element so the visible content starts at 0,0, and crops the canvas to that content; leaving it
 * reverses the shift and restores the recorded values. Element mouse handlers decide per press
 * between selection, inline text editing, moving the background image, dragging a progress
 * element's text offset, or a normal drag that starts in BeginElementDrag. Selection feedback uses
 * drop shadows, eight resize handles plus a rotation handle kept in guideRectangles, and the
 * rightGuide rectangle covering a multi-selection. These handlers share selectedElements,
 * SelectedElement, lastPointerPosition and the isDragging, isDragging2 and isProgressDragArmed
 * flags.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows.Threading;
using SkiaSharp;
using Launcher;
using LauncherSupport;
using Localization;
using Swatch = System.Windows.Media.Color;
using Trace = System.Diagnostics.Trace;
using Path = System.IO.Path;

namespace LauncherEditor
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// True while export mode is active; BackgroundImageChange reads it to choose between
        /// entering and leaving, and both mode methods use it as a guard.
        /// </summary>
        private bool isCanvasFixed;
        /// <summary>
        /// The saved* fields are filled by EnterExportMode before the canvas changes and read back
        /// by ExitExportMode, so they only hold meaningful values while isCanvasFixed is true.
        /// </summary>
        private double savedCanvasWidth;
        private double savedCanvasHeight;
        private double savedOffsetX;
        private double savedOffsetY;
        private string savedPresetName;
        private double savedViewWidth;
        private double savedViewHeight;
        private double savedScaleX;
        private double savedScaleY;
        /// <summary>
        /// Recomputed on every left press: true only when the press hits the editing area of a
        /// TextPanel, LocalizedText or RichText element.
        /// </summary>
        private bool compactMode;
        private Popup ContextPopup;
        private const string InlineEditorName = "InlineTextEditor";
        private Border EditingBorder;
        private TextBox EditingTextBox;
        private LauncherElementData EditingElement;
        private string EditingOriginalText;
        private bool isCommitting;
        private bool isRefreshPending;

        internal const string ExportFrameName = "ExportFrame";
        internal const string BackgroundImageLayerName = "BackgroundImageLayer";
        private const double DesignWidth = 1280;
        private const double DesignHeight = 720;
        internal const double MinCanvasWidth = 900;
        internal const double MinCanvasHeight = 600;
        private const double SidebarWidth = 190;
        private const double ToolbarHeight = 60;
        private LaunchProfile launchProfile;
        private readonly BackgroundTool backgroundTool;
        private readonly ImageTool imageTool;
        private readonly TextTool textTool;
        private readonly QuanLyNut buttonManager;
        private readonly ProgressEditorPanel progressController;
        private readonly SoundTool soundTool;
        private readonly VideoTool videoTool;
        private readonly WebsiteTool websiteTool;
        private readonly SettingsSurfacePanel settingsSurfacePanel;
        private readonly ElementPropertyPanel elementPropertyPanel;
        private readonly LauncherProjectStore projectStore;
        private FrameworkElement primarySelection;
        private FrameworkElement lastPrimaryElement;
        private readonly List<FrameworkElement> selectedElements;
        /// <summary>
        /// Holds the resize and rotation handles; each one is also a DesignCanvas child, so removal
        /// must happen in both places, as ClearResizeHandles does.
        /// </summary>
        private readonly List<Rectangle> guideRectangles;
        private readonly Rectangle dragGhostRectangle;
        /// <summary>
        /// Serves as the rectangle drawn over a multi-selection; it is collapsed and not
        /// hit-testable when fewer than two elements are selected.
        /// </summary>
        private readonly Rectangle rightGuide;
        private readonly Ellipse pivotMarker;
        private readonly Ellipse bottomHandle;
        private readonly JsonSerializerOptions jsonOptions;
        private readonly Stack<EditorSnapshot> undoStack;
        private readonly Stack<EditorSnapshot> redoStack;
        private TextBox leftTextBox;
        private TextBox topTextBox;
        private TextBox widthInput;
        private TextBox heightInput;
        private string currentFilePath;
        private string savedSnapshot;
        private UpdateConfigData updateConfig;
        private readonly List<string> filePaths;
        private readonly List<PendingOperation> pendingOperations;
        private LauncherElementData clipboardElement;
        private FrameworkElement dragTarget;
        private string draggedTag;
        private Point dragStartPoint;
        private bool isDragMoved;
        private StackPanel dropPanel;
        private Border dropTargetBorder;
        private Border dropIndicator;
        private int dragDepth;
        private bool isDetailsVisible;
        private ActiveDragState activeDragState;
        /// <summary>
        /// Anchor for the drag threshold and for progress-text offset steps; it is reset when a
        /// press starts and moved forward only after a step is applied.
        /// </summary>
        private Point lastPointerPosition;
        private double initialLeft;
        private double initialTop;
        private Rect initialBounds;
        /// <summary>
        /// Filled by CaptureBounds at the start of each element drag with the bounds of the
        /// selected elements at that moment.
        /// </summary>
        private readonly Dictionary<FrameworkElement, Rect> initialBoundsByElement;
        private Point marqueeStart;
        private Point marqueeEnd;
        private HandlePosition activeHandle;
        private double snapOffsetX;
        private double snapOffsetY;
        private double scaleStartWidth;
        private double scaleStartHeight;
        private double scaleStartLeft;
        private double scaleStartTop;
        private Rect selectionBeforeDrag;
        private readonly Dictionary<FrameworkElement, Rect> resizeStartBounds;
        private readonly Dictionary<FrameworkElement, double> rotationByElement;
        private bool isDragging;
        private bool isPanningCanvas;
        /// <summary>
        /// While true, element mouse move and release go to the background image layer instead of
        /// element dragging.
        /// </summary>
        private bool isDragging2;
        private bool isCanvasDirty;
        /// <summary>
        /// Set by a press on a progress element's text part; BeginElementDrag clears it so a normal
        /// drag is never read as a text-offset drag.
        /// </summary>
        private bool isProgressDragArmed;
        private bool isScaling;
        private bool isDragStarted;
        private bool allowLockedEdit;
        private bool isHistoryLocked;
        /// <summary>
        /// Cleared to null at the start of every element drag and every progress-text press.
        /// </summary>
        private EditorSnapshot? pendingUndoEntry;
        private EditorSnapshot? committedUndoEntry;
        private readonly Line guideLineHorizontal;
        private readonly Line bottomGuideLine;
        private double rotationDelta;
        private EditorMode editorMode;
        private double canvasWidth;
        private double canvasHeight;
        private double settingsCanvasWidth;
        private double settingsCanvasHeight;
        private string canvasUnit;
        private double launcherExportWidth;
        private double launcherExportHeight;
        private double canvasOffsetX;
        private double canvasOffsetY;
        private string artboardUnit;
        private double artboardWidth;
        private double artboardHeight;
        private double artboardOffsetX;
        private double artboardOffsetY;
        private bool isGridVisible;
        private List<LauncherElementData> launcherElements;
        private List<LauncherElementData> settingsElements;
        private const string RotateTagName = "Rotate";
        private EventHandler selectionChangedHandler;

        /// <summary>
        /// Toggles export mode: the same button both enters it and leaves it, depending on
        /// isCanvasFixed.
        /// </summary>
        private void BackgroundImageChange(object sender, RoutedEventArgs e)
        {
            if (isCanvasFixed)
            {
                ExitExportMode();
            }
            else
            {
                EnterExportMode();
            }
        }

        // Enter "Export Mode": crop the canvas to its content, hide background layers and selection visuals
        private void EnterExportMode()
        {
            // Without this guard, a second call would overwrite the saved sizes and offsets with
            // already-cropped values, and exiting could no longer restore the original layout.
            if (isCanvasFixed) return;
            // Commits any open inline text edit first so that the measured bounds include its
            // final text.
            CommitActiveEdit();

            Rect contentRect = GetVisibleBounds();
            // When the visible bounds are 1 pixel wide or less (for example an empty canvas), the
            // current preset width is used instead; Math.Max keeps the result at least 1.
            double contentWidth = Math.Max(1, contentRect.Width > 1 ? contentRect.Width : GetCurrentWidth());
            double contentHeight = Math.Max(1, contentRect.Height > 1 ? contentRect.Height : GetCurrentHeight());

            // Saved before anything changes. savedScaleX and savedScaleY receive the current
            // offsets, which ExitExportMode passes back as the last two arguments of
            // SetCurrentSize.
            savedCanvasWidth = DesignCanvas.Width;
            savedCanvasHeight = DesignCanvas.Height;
            savedOffsetX = contentRect.X;
            savedOffsetY = contentRect.Y;
            savedPresetName = GetCurrentUnit();
            savedViewWidth = GetCurrentWidth();
            savedViewHeight = GetCurrentHeight();
            savedScaleX = GetCurrentOffsetX();
            savedScaleY = GetCurrentOffsetY();
            isCanvasFixed = true;
            ClearSelectionVisuals();

            // Shifts elements by the negative content origin so the content's top-left corner
            // lands at 0,0. Example: content bounds starting at (120, 80) move an element at (150,
            // 100) to (30, 20).
            ApplyContentOffset(-savedOffsetX, -savedOffsetY);

            // Collapses every background element so that only the content is visible on the
            // cropped canvas.
            SetPropertyHostForExportMode(false);
            DesignCanvas.Width = contentWidth;
            DesignCanvas.Height = contentHeight;
            // The cropped size uses zero offsets, matching the shift just applied to the elements.
            SetCurrentSize(StringTable.Wz(), contentWidth, contentHeight, 0, 0);
            ApplyStoredBackgroundImageSource();
            UpdateElementClips();
            // Elements have just moved, so the shadows, handles and size fields of any selection
            // are redrawn at the new positions.
            RefreshPreviewAfterThemeOffset();
            UpdateSizeInputs();

            RefreshExportModeButtonTheme();
            FitZoomToViewport();
        }

        // Exit "Export Mode": Full status restoration
        private void ExitExportMode()
        {
            // Guard against leaving a mode that was never entered; otherwise the shift would be
            // applied to an unshifted layout.
            if (!isCanvasFixed) return;
            ClearSelectionVisuals();

            // Adds back the same origin that entry subtracted. Moves made while in export mode
            // carry over, shifted back by that amount.
            ApplyContentOffset(savedOffsetX, savedOffsetY);

            isCanvasFixed = false;
            // On restore, each background element's visibility comes from its own data through
            // UpdateVisibility rather than being forced visible.
            SetPropertyHostForExportMode(true);
            DesignCanvas.Width = savedCanvasWidth;
            DesignCanvas.Height = savedCanvasHeight;
            SetCurrentSize(savedPresetName, savedViewWidth, savedViewHeight, savedScaleX, savedScaleY);
            ApplyStoredBackgroundImageSource();

            UpdateElementClips();
            RefreshPreviewAfterThemeOffset();
            UpdateSizeInputs();
            RefreshExportModeButtonTheme();
            FitZoomToViewport();
        }

        /// <summary>
        /// Moves only elements whose Tag is LauncherElementData and that are not background
        /// elements. Handles and the selection rectangle are skipped because their tags hold other
        /// types.
        /// </summary>
        private void ApplyContentOffset(double offsetX, double offsetY)
        {
            foreach (var element in DesignCanvas.Children.OfType<FrameworkElement>())
            {
                if (element.Tag is not LauncherElementData elementData) continue;
                if (IsBackgroundElement(element)) continue;

                // Unset Canvas.Left/Top values come back as NaN and are treated as 0 before the
                // offset is added.
                double newLeft = GetCanvasCoordinate(Canvas.GetLeft(element)) + offsetX;
                double newTop = GetCanvasCoordinate(Canvas.GetTop(element)) + offsetY;
                Canvas.SetLeft(element, newLeft);
                Canvas.SetTop(element, newTop);
                // Keeps the data's X/Y in step with Canvas.Left/Top before the Tag is replaced
                // with the result of CloneElementData.
                elementData.X = newLeft;
                elementData.Y = newTop;
                element.Tag = elementData.CloneElementData();
            }
        }

        /// <summary>
        /// With false, every background element is collapsed. With true, only elements that carry
        /// LauncherElementData have their visibility recalculated; others are left unchanged.
        /// </summary>
        private void SetPropertyHostForExportMode(bool isVisible)
        {
            foreach (var element in DesignCanvas.Children.OfType<FrameworkElement>().Where(IsBackgroundElement))
            {
                if (!isVisible)
                {
                    element.Visibility = Visibility.Collapsed;
                    continue;
                }

                if (element.Tag is LauncherElementData elementData)
                {
                    UpdateVisibility(element, elementData);
                }
            }
        }

        /// <summary>
        /// Does nothing without a selection; otherwise it redraws selection visuals, the bounding
        /// box and the size fields after elements have been moved.
        /// </summary>
        private void RefreshPreviewAfterThemeOffset()
        {
            if (SelectedElement == null || selectedElements.Count == 0)
            {
                return;
            }

            UpdateSelectionVisuals();
            RenderSelectionBoundingBox();
            UpdateSizeFields();
        }

        /// <summary>
        /// Turns NaN or infinite canvas coordinates into 0 so offset arithmetic never spreads NaN
        /// into element positions.
        /// </summary>
        private static double GetCanvasCoordinate(double value)
        {
            return double.IsNaN(value) || double.IsInfinity(value) ? 0 : value;
        }

        /// <summary>
        /// Colors the toggle button blue while export mode is on and dark gray while it is off;
        /// does nothing if the button does not exist.
        /// </summary>
        private void RefreshExportModeButtonTheme()
        {
            if (themeToggleButton == null)
            {
                return;
            }

            themeToggleButton.Background = new SolidColorBrush(isCanvasFixed
                ? System.Windows.Media.Color.FromRgb(14, 139, 216)
                : System.Windows.Media.Color.FromRgb(34, 35, 38));
            themeToggleButton.BorderBrush = new SolidColorBrush(isCanvasFixed
                ? System.Windows.Media.Color.FromRgb(91, 182, 243)
                : System.Windows.Media.Color.FromRgb(68, 71, 80));
            themeToggleButton.Foreground = new SolidColorBrush(isCanvasFixed
                ? System.Windows.Media.Colors.White
                : System.Windows.Media.Color.FromRgb(221, 232, 247));
        }

        #region 鼠标事件处理

        private void Element_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Presses inside the inline text editor are left to the TextBox so that text selection
            // and caret placement keep working.
            if (IsInsideTextEditor(e.OriginalSource as DependencyObject))
            {
                return;
            }

            if (sender is not FrameworkElement element)
            {
                return;
            }

            // In selection mode, a plain click on an image element that is not already selected
            // clears the selection instead of selecting it; holding Ctrl skips this rule.
            if (IsSelectionMode() && IsImageElement(element) && SelectedElement != element && (Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
            {
                CommitActiveEdit();
                SelectedElement = null;
                RefreshPropertiesPanel();
                e.Handled = true;
                return;
            }

            LauncherElementData? elementData = element.Tag as LauncherElementData;
            bool isTextPanelType = elementData != null &&
                (elementData.Type == LauncherElementType.TextPanel ||
                 elementData.Type == LauncherElementType.LocalizedText ||
                 elementData.Type == LauncherElementType.RichText);
            compactMode = isTextPanelType && IsTextPanelEditingEvent(e.OriginalSource as DependencyObject, element);

            // Clicking another element commits the open inline edit; clicking the element being
            // edited keeps the edit open.
            if (!ReferenceEquals(EditingBorder, element))
            {
                CommitActiveEdit();
            }

            // Background elements cannot be grabbed unless allowLockedEdit is set. Marking the
            // event handled stops it from reaching the canvas.
            if (IsBackgroundElement(element) && !allowLockedEdit)
            {
                e.Handled = true;
                return;
            }

            Point position = e.GetPosition(DesignCanvas);
            // A second press on the already selected element, away from its resize handles, starts
            // moving the background image if CanMoveBackgroundImage allows it.
            if (ReferenceEquals(SelectedElement, element) &&
                !IsOnResizeHandle(element, position) &&
                CanMoveBackgroundImage())
            {
                StartBackgroundImageMove(position, element);
                e.Handled = true;
                return;
            }

            // Ctrl toggles membership. Without Ctrl, the element is reselected unless it is
            // already part of a multi-selection, so pressing one member of a group drags the whole
            // group.
            bool isMultiSelectionToggleEvent = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            if (isMultiSelectionToggleEvent ||
                selectedElements.Count <= 1 ||
                !selectedElements.Contains(element))
            {
                SelectElementWithMode(element, isMultiSelectionToggleEvent);
            }

            // Locked elements can still be selected and focused, but the handler returns before
            // any drag starts.
            if (IsElementLocked(element))
            {
                element.Focus();
                e.Handled = true;
                return;
            }

            // A double click on a Text element opens inline editing instead of starting a drag.
            if (e.ClickCount >= 2 && element.Tag is LauncherElementData textData && textData.Type == LauncherElementType.Text)
            {
                BeginTextEdit(element);
                e.Handled = true;
                return;
            }

            // A press on a progress element's text part arms an offset drag instead of an element
            // drag; capturing the mouse keeps move and release events arriving at the border.
            if (element is Border textBorder &&
                element.Tag is LauncherElementData progressData &&
                progressData.Type == LauncherElementType.Progress &&
                IsProgressTextEvent(e.OriginalSource as DependencyObject))
            {
                pendingUndoEntry = null;
                lastPointerPosition = e.GetPosition(DesignCanvas);
                isDragging = false;
                isProgressDragArmed = true;
                isDragging = false;
                textBorder.CaptureMouse();
                e.Handled = true;
                return;
            }

            element.Focus();
            BeginElementDrag(element, e.GetPosition(DesignCanvas));
            e.Handled = true;
        }

        private void Element_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsInsideTextEditor(e.OriginalSource as DependencyObject))
            {
                return;
            }

            // Only reacts while the left button is held, so hovering never moves anything.
            if (sender is not FrameworkElement element || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            // Background image moves follow every pointer event, with no drag threshold.
            if (isDragging2)
            {
                MoveBackgroundImageLayer(e.GetPosition(DesignCanvas));
                e.Handled = true;
                return;
            }

            // The delta is measured from lastPointerPosition, which advances only after a step is
            // applied, so small movements add up. With a threshold of 4, moves of 2 and then 3
            // pixels do nothing, and a move 5 pixels from the anchor applies the step.
            Point currentPoint = e.GetPosition(DesignCanvas);
            Vector pointerDelta = currentPoint - lastPointerPosition;
            double dragThreshold = SystemParameters.MinimumHorizontalDragDistance;
            double dragVerticalThreshold = SystemParameters.MinimumVerticalDragDistance;
            bool movedEnough = Math.Abs(pointerDelta.X) >= dragThreshold || Math.Abs(pointerDelta.Y) >= dragVerticalThreshold;
            if (isProgressDragArmed)
            {
                if (sender is Border progressTextHost &&
                    progressTextHost.Tag is LauncherElementData progressData &&
                    progressData.Type == LauncherElementType.Progress)
                {
                    if (!movedEnough)
                    {
                        return;
                    }

                    // The undo state is recorded before the offset changes, so the drag can be
                    // undone back to its starting offset.
                    RememberDragUndo();
                    // The pointer delta is added to the stored text offset. Example: offset (10,
                    // 0) plus a delta of (6, -2) gives (16, -2).
                    progressData.ProgressTextOffsetX += pointerDelta.X;
                    progressData.ProgressTextOffsetY += pointerDelta.Y;
                    // The element is rebuilt from the updated data, and its Tag is then replaced
                    // with CloneElementData's result.
                    ProgressElementFactory.ApplyProgressElement(progressTextHost, progressData);
                    progressTextHost.Tag = progressData.CloneElementData();
                    lastPointerPosition = currentPoint;
                    UpdateSizeFields();
                    e.Handled = true;
                    return;
                }
            }

            // Without a drag started by BeginElementDrag, movement over an element is ignored.
            if (!isDragging)
            {
                return;
            }

            if (!movedEnough)
            {
                return;
            }

            MoveDraggedElement(element, currentPoint);
        }

        private void Element_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsInsideTextEditor(e.OriginalSource as DependencyObject))
            {
                return;
            }

            if (sender is FrameworkElement element)
            {
                // Releases the capture taken in the press handler, whichever drag path took it.
                element.ReleaseMouseCapture();
                if (isDragging2)
                {
                    FinishBackgroundImageMove();
                    e.Handled = true;
                    return;
                }

                // Releasing after a progress-text press opens the progress editor for that
                // element, whether or not the text was moved.
                if (isProgressDragArmed && element.Tag is LauncherElementData progressData && progressData.Type == LauncherElementType.Progress)
                {
                    progressController.ShowElementEditor(element);
                }
            }

            // Runs for every release that is not a background image move, including progress-text
            // releases and releases whose sender is not a FrameworkElement.
            FinishDraggingElement();
        }

        /// <summary>
        /// Walks up the visual tree from the hit element and returns true when the element itself
        /// or any ancestor carries one of the two string tags.
        /// </summary>
        private static bool IsProgressTextEvent(DependencyObject source)
        {
            for (DependencyObject current = source; current != null; current = VisualTreeHelper.GetParent(current))
            {
                if (current is FrameworkElement element && element.Tag is string tag)
                {
                    if (tag == StringTable.aIP() || tag == StringTable.aIp())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #region 旋转方法

        /// <summary>
        /// The primary selection gets a DeepSkyBlue glow and the other selected elements get
        /// MediumPurple; background elements get no glow unless allowLockedEdit is set.
        /// </summary>
        private void UpdateSelectionVisuals()
        {
            if (SelectedElement == null || selectedElements.Count == 0)
            {
                return;
            }

            foreach (var element in selectedElements)
            {
                if (!IsBackgroundElement(element) || allowLockedEdit)
                {
                    element.Effect = new DropShadowEffect
                    {
                        Color = (ReferenceEquals(element, SelectedElement)
                            ? System.Windows.Media.Colors.DeepSkyBlue
                            : System.Windows.Media.Colors.MediumPurple),
                        BlurRadius = 12,
                        ShadowDepth = 0,
                        Opacity = 0.9
                    };
                }
            }

            UpdateMultiSelectionRect();
            RenderResizeHandles();
        }

        /// <summary>
        /// Removes the glow, the multi-selection rectangle and all handles, but leaves
        /// selectedElements unchanged, so the selection itself survives.
        /// </summary>
        private void ClearSelectionVisuals()
        {
            foreach (var element in selectedElements)
            {
                element.Effect = null;
            }

            rightGuide.Visibility = Visibility.Collapsed;
            rightGuide.ReleaseMouseCapture();
            ClearResizeHandles();
        }

        /// <summary>
        /// Locked elements, and background elements without allowLockedEdit, get no handles.
        /// Otherwise eight resize handles are created, plus a rotation handle when exactly one
        /// element is selected, and all of them are then positioned.
        /// </summary>
        private void RenderResizeHandles()
        {
            if (SelectedElement == null)
            {
                return;
            }

            LauncherElementData data = SelectedElement.Tag as LauncherElementData;
            if (data != null && data.IsLocked)
            {
                return;
            }

            if (IsBackgroundElement(SelectedElement) && !allowLockedEdit)
            {
                return;
            }

            CreateHandle(HandlePosition.TopLeft, System.Windows.Input.Cursors.SizeNWSE);
            CreateHandle(HandlePosition.Top, System.Windows.Input.Cursors.SizeNS);
            CreateHandle(HandlePosition.TopRight, System.Windows.Input.Cursors.SizeNESW);
            CreateHandle(HandlePosition.Right, System.Windows.Input.Cursors.SizeWE);
            CreateHandle(HandlePosition.BottomRight, System.Windows.Input.Cursors.SizeNWSE);
            CreateHandle(HandlePosition.Bottom, System.Windows.Input.Cursors.SizeNS);
            CreateHandle(HandlePosition.BottomLeft, System.Windows.Input.Cursors.SizeNESW);
            CreateHandle(HandlePosition.Left, System.Windows.Input.Cursors.SizeWE);

            if (selectedElements.Count == 1)
            {
                CreateRotationHandle();
            }

            RenderSelectionBoundingBox();
        }

        /// <summary>
        /// The HandlePosition stored in Tag is how the shared resize handlers and
        /// RenderSelectionBoundingBox tell which edge or corner a handle controls.
        /// </summary>
        private void CreateHandle(HandlePosition handle, System.Windows.Input.Cursor cursor)
        {
            var dot = new Rectangle
            {
                Width = 8,
                Height = 8,
                Fill = System.Windows.Media.Brushes.DeepSkyBlue,
                Stroke = System.Windows.Media.Brushes.White,
                StrokeThickness = 1,
                Cursor = cursor,
                IsHitTestVisible = true,
                Tag = handle
            };
            dot.MouseLeftButtonDown += ResizeHandle_MouseLeftButtonDown;
            dot.MouseMove += ResizeHandle_MouseMove;
            dot.MouseLeftButtonUp += ResizeHandle_MouseLeftButtonUp;

            guideRectangles.Add(dot);
            DesignCanvas.Children.Add(dot);
        }

        /// <summary>
        /// Its string tag is what sets the rotation handle apart from the resize handles during
        /// layout and offset calculation.
        /// </summary>
        private void CreateRotationHandle()
        {
            var dot = new Rectangle
            {
                Width = 14,
                Height = 14,
                RadiusX = 7,
                RadiusY = 7,
                Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 190, 75)),
                Stroke = System.Windows.Media.Brushes.White,
                StrokeThickness = 1,
                Cursor = System.Windows.Input.Cursors.Hand,
                IsHitTestVisible = true,
                Tag = StringTable.aIQ()
            };

            dot.MouseLeftButtonDown += RotationHandle_MouseLeftButtonDown;
            dot.MouseMove += RotationHandle_MouseMove;
            dot.MouseLeftButtonUp += RotationHandle_MouseLeftButtonUp;

            guideRectangles.Add(dot);
            DesignCanvas.Children.Add(dot);
        }

        /// <summary>
        /// Removes each handle from the canvas, then empties the list so no removed handle is
        /// placed again.
        /// </summary>
        private void ClearResizeHandles()
        {
            foreach (var dot in guideRectangles)
            {
                DesignCanvas.Children.Remove(dot);
            }
            guideRectangles.Clear();
        }

        public void RenderSelectionBoundingBox()
        {
            UpdateMultiSelectionRect();

            if (guideRectangles.Count == 0 || SelectedElement == null)
            {
                return;
            }

            Rect bounds = GetSelectionBounds();
            double left = bounds.Left;
            double top = bounds.Top;
            double right = bounds.Right;
            double bottom = bounds.Bottom;
            double centerLeft = bounds.Left + bounds.Width / 2;
            double centerTop = bounds.Top + bounds.Height / 2;
            // Handles are pushed outward by the widest resize handle, at least 4, or 6 when there
            // are none. The 8-pixel handles give an offset of 8.
            double offset = Math.Max(4, guideRectangles.Where(dot => (dot.Tag as string) != StringTable.aIQ()).Select(dot => dot.Width).DefaultIfEmpty(6).Max());

            foreach (var dot in guideRectangles)
            {
                if (dot.Tag as string == StringTable.aIQ())
                {
                    // The rotation handle is centered horizontally, 34 pixels above the top edge.
                    // Example: bounds (100, 50, 200, 100) put its 14-pixel square at left 193, top
                    // 9.
                    Canvas.SetLeft(dot, centerLeft - dot.Width / 2);
                    Canvas.SetTop(dot, top - 34 - dot.Height / 2);
                    Panel.SetZIndex(dot, int.MaxValue);
                    continue;
                }

                // A tag that is not a HandlePosition falls back to the enum's default value.
                HandlePosition handleKind = dot.Tag is HandlePosition position ? position : default;

                // Corner and side handles use the matching edge; Top and Bottom are centered
                // horizontally, and Left and Right are centered vertically.
                double handleCenterX = handleKind switch
                {
                    HandlePosition.TopLeft => left,
                    HandlePosition.Left => left,
                    HandlePosition.BottomLeft => left,
                    HandlePosition.TopRight => right,
                    HandlePosition.Right => right,
                    HandlePosition.BottomRight => right,
                    _ => centerLeft
                };
                double handleCenterY = handleKind switch
                {
                    HandlePosition.TopLeft => top,
                    HandlePosition.Top => top,
                    HandlePosition.TopRight => top,
                    HandlePosition.BottomLeft => bottom,
                    HandlePosition.Bottom => bottom,
                    HandlePosition.BottomRight => bottom,
                    _ => centerTop
                };
                // Pushes each handle outward from its edge. Example: TopLeft on bounds starting at
                // (100, 50) is centered at (92, 42), so its 8-pixel square sits at (88, 38).
                double offsetX = handleKind switch
                {
                    HandlePosition.TopLeft => -offset,
                    HandlePosition.Left => -offset,
                    HandlePosition.BottomLeft => -offset,
                    HandlePosition.TopRight => offset,
                    HandlePosition.Right => offset,
                    HandlePosition.BottomRight => offset,
                    _ => 0
                };
                double offsetY = handleKind switch
                {
                    HandlePosition.TopLeft => -offset,
                    HandlePosition.Top => -offset,
                    HandlePosition.TopRight => -offset,
                    HandlePosition.BottomLeft => offset,
                    HandlePosition.Bottom => offset,
                    HandlePosition.BottomRight => offset,
                    _ => 0
                };

                Canvas.SetLeft(dot, handleCenterX + offsetX - dot.Width / 2);
                Canvas.SetTop(dot, handleCenterY + offsetY - dot.Height / 2);
                // The maximum z-index keeps handles above every element so they always receive the
                // pointer.
                Panel.SetZIndex(dot, int.MaxValue);
            }
        }

        private void UpdateMultiSelectionRect()
        {
            if (selectedElements.Count <= 1 || SelectedElement == null)
            {
                rightGuide.Visibility = Visibility.Collapsed;
                rightGuide.IsHitTestVisible = false;
                return;
            }

            Rect selectionRect = GetSelectionBounds();
            // Empty or zero-sized bounds hide the rectangle instead of drawing a degenerate one.
            if (selectionRect.IsEmpty || selectionRect.Width <= 0 || selectionRect.Height <= 0)
            {
                rightGuide.Visibility = Visibility.Collapsed;
                rightGuide.IsHitTestVisible = false;
                return;
            }

            // The rectangle is added to the canvas lazily, on first use or after something has
            // removed it.
            if (!DesignCanvas.Children.Contains(rightGuide))
            {
                DesignCanvas.Children.Add(rightGuide);
            }

            rightGuide.Visibility = Visibility.Visible;
            // Hit testing is turned on so that presses on the rectangle reach
            // MultiSelectionRect_MouseLeftButtonDown and drag the whole group.
            rightGuide.IsHitTestVisible = true;
            rightGuide.Width = selectionRect.Width;
            rightGuide.Height = selectionRect.Height;
            Canvas.SetLeft(rightGuide, selectionRect.Left);
            Canvas.SetTop(rightGuide, selectionRect.Top);
            ApplyZIndexOrder();
        }
        #endregion


        #region 拖动与缩放方法

        /// <summary>
        /// The multi-selection rectangle starts a group drag only when at least two elements are
        /// selected.
        /// </summary>
        private void MultiSelectionRect_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (SelectedElement == null || selectedElements.Count <= 1)
            {
                return;
            }

            if (sender is not UIElement element)
            {
                return;
            }

            BeginElementDrag(element, e.GetPosition(DesignCanvas));
            e.Handled = true;
        }

        private void MultiSelectionRect_MouseMove(object sender, MouseEventArgs e)
        {
            if (!isDragging || selectedElements.Count <= 1 || SelectedElement == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            Point currentPoint = e.GetPosition(DesignCanvas);
            Vector pointerDelta = currentPoint - lastPointerPosition;
            double dragThreshold = SystemParameters.MinimumHorizontalDragDistance;
            double dragVerticalThreshold = SystemParameters.MinimumVerticalDragDistance;

            // Uses the same threshold test as element dragging, measured from the last applied
            // pointer position.
            if (Math.Abs(pointerDelta.X) < dragThreshold && Math.Abs(pointerDelta.Y) < dragVerticalThreshold)
            {
                return;
            }

            // The primary selection is passed to MoveDraggedElement as the dragged element for the
            // group.
            MoveDraggedElement(SelectedElement, currentPoint);
            e.Handled = true;
        }

        /// <summary>
        /// Always releases capture and finishes the drag, even if no drag was in progress.
        /// </summary>
        private void MultiSelectionRect_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is UIElement element)
            {
                element.ReleaseMouseCapture();
            }

            FinishDraggingElement();
            e.Handled = true;
        }

        /// <summary>
        /// Records the starting pointer, the selection bounds and each element's bounds before
        /// dragging starts. Capturing the mouse keeps move and release events arriving even after
        /// the pointer leaves the element.
        /// </summary>
        private void BeginElementDrag(UIElement element, Point startPoint)
        {
            pendingUndoEntry = null;
            lastPointerPosition = startPoint;
            initialBounds = GetSelectionBounds();
            initialLeft = initialBounds.Left;
            initialTop = initialBounds.Top;
            CaptureBounds(initialBoundsByElement);

            BeginDraggingElement();

            isDragging = true;
            // Clears any leftover progress-text arm so that the element handlers treat the
            // following moves as a normal drag.
            isProgressDragArmed = false;
            element.CaptureMouse();
        }
    }
}
#endregion
#endregion
