/*
 * Handles the editor window's input and canvas geometry: dropped and listed files, mouse and
 * keyboard actions on the design canvas, zoom, and the canvas size and element clipping. Handlers
 * that edit content push an undo state first. They then call shared helpers that move elements and
 * refresh the selection visuals, size fields and properties panel. Canvas size lives in two
 * parallel sets of fields, one for Artboard mode and one for every other mode, and the GetCurrent*
 * getters and SetCurrentSize choose between them by editorMode. The visible bounds from
 * GetCanvasBounds drive element clipping, the bounds outline rectangle and the size inputs. Zoom
 * is one factor kept in rotationDelta, clamped in SetZoom and pushed to the scale transform, both
 * labels and the slider.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using LauncherSupport;
using Localization;
using Microsoft.Win32;

namespace LauncherEditor
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Drop handler for the canvas: drags that carry no file paths are ignored, and the path
        /// list is forwarded with the drop point in canvas coordinates.
        /// </summary>
        private void OnFileDrop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return;
            }
            InsertFiles((string[])e.Data.GetData(DataFormats.FileDrop), e.GetPosition(DesignCanvas));
        }

        /// <summary>
        /// Inserts dropped files, or a file list tile that was double-clicked, by their kind.
        /// </summary>
        private void InsertFiles(string[] files, Point position)
        {
            // Kinds are tried in a fixed order and only the first matching file of the first
            // matching kind is inserted; the rest of the drop is ignored. For example, a drop of
            // one image and one sound file inserts just the image.
            string rasterFile = files.FirstOrDefault(ImageTool.IsSupportedGif);
            if (rasterFile != null)
            {
                // The undo state is pushed only after a file has matched, so a drop with no usable
                // file leaves the undo history unchanged.
                PushUndoState();
                imageTool.AddMedia(rasterFile, position.X, position.Y, LauncherElementType.Image);
                return;
            }
            string vectorFile = files.FirstOrDefault(ImageTool.IsSupportedVideo);
            if (vectorFile != null)
            {
                PushUndoState();
                imageTool.AddMedia(vectorFile, position.X, position.Y, LauncherElementType.Image);
                return;
            }
            string filteredFile = files.FirstOrDefault(ImageFileFilter.IsSupportedImage);
            if (filteredFile != null)
            {
                PushUndoState();
                imageTool.AddImage(filteredFile, position.X, position.Y, LauncherElementType.Image);
                return;
            }
            string mediaFile = files.FirstOrDefault(IsMediaFile);
            if (mediaFile != null)
            {
                PushUndoState();
                // Sound files are placed at the drop point in the auto size mode; when no file
                // passes any of the four checks, nothing is added.
                soundTool.AddSound(
                    mediaFile,
                    StringTable.AutoSizeMode(),
                    true,
                    true,
                    false,
                    null,
                    1,
                    position.X,
                    position.Y
                );
            }
        }

        private void OnCanvasMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click on the bare canvas itself, not on a child element, without Ctrl ends any
            // active edit and clears the selection; Ctrl-clicks and clicks on children pass
            // through unhandled.
            if (e.OriginalSource == DesignCanvas && (Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
            {
                CommitActiveEdit();
                SelectedElement = null;
                UpdateSelectionVisuals();
                e.Handled = true;
            }
        }

        private void OnCanvasMouseMove(object sender, MouseEventArgs e)
        {
            // While a background image move is in progress (isDragging2) and the left button stays
            // down, each move repositions that layer under the pointer.
            if (isDragging2 && e.LeftButton == MouseButtonState.Pressed)
            {
                MoveBackgroundImageLayer(e.GetPosition(DesignCanvas));
                e.Handled = true;
            }
        }

        private void OnCanvasMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Ends the background move: mouse capture on the canvas is released before the move is
            // finished, and the event is marked handled.
            if (isDragging2)
            {
                DesignCanvas.ReleaseMouseCapture();
                FinishBackgroundImageMove();
                e.Handled = true;
            }
        }

        private void OnSizeMenuOpening(object sender, RoutedEventArgs e)
        {
            // A new menu is built each time it opens, placed under the size button, with one
            // checkable item per entry in pendingOperations.
            ContextMenu menu = new ContextMenu
            {
                PlacementTarget = SizeButton,
                Placement = PlacementMode.Bottom,
            };
            foreach (PendingOperation preset in pendingOperations)
            {
                // Each item gets its own handler object holding the window and its preset, so a
                // click knows which preset to apply.
                PresetMenuHandler handler = new PresetMenuHandler();
                handler.Owner = this;
                handler.Operation = preset;
                MenuItem item = new MenuItem
                {
                    Header = handler.Operation.Name,
                    IsCheckable = true,
                    IsChecked =
                        Math.Abs(DesignCanvas.Width - handler.Operation.Width) < 0.1
                        && Math.Abs(DesignCanvas.Height - handler.Operation.Height) < 0.1,
                };
                item.Click += handler.OnClick;
                menu.Items.Add(item);
            }
            menu.IsOpen = true;
        }

        private void OnRefreshClicked(object sender, RoutedEventArgs e)
        {
            RefreshCanvasState();
        }

        private void OnEnableAutoFitClicked(object sender, RoutedEventArgs e)
        {
            // Auto fit and the zoom step buttons record an undo step, while the slider, the reset
            // button and Ctrl+wheel call SetZoom without one.
            PushUndoState();
            SetAutoFit(true);
        }

        private void OnZoomInClicked(object sender, RoutedEventArgs e)
        {
            PushUndoState();
            StepZoom(1);
        }

        private void OnZoomOutClicked(object sender, RoutedEventArgs e)
        {
            PushUndoState();
            StepZoom(-1);
        }

        private void OnDisableAutoFitClicked(object sender, RoutedEventArgs e)
        {
            PushUndoState();
            SetAutoFit(false);
        }

        private void OnZoomSliderChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // SetZoom raises isCanvasDirty while it writes the slider, so this return keeps that
            // write from re-entering SetZoom; the null checks skip events raised while these
            // elements are still null.
            if (isCanvasDirty || ZoomPercentText == null || CanvasScaleTransform == null)
                return;
            // The slider works in percent, so a value of 150 becomes a zoom factor of 1.5.
            SetZoom(e.NewValue / 100);
        }

        private void OnZoomResetClicked(object sender, RoutedEventArgs e)
        {
            SetZoom(1);
        }

        private void OnCanvasMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel zoom applies only while Ctrl is held; otherwise the event is left unhandled so
            // the scroll viewer can scroll.
            if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
                return;
            Point mousePosition = e.GetPosition(CanvasScroller);
            // rotationDelta holds the current zoom factor. Each wheel event steps it by 0.1
            // whatever the size of Delta, for example from 1.0 to 1.1, and SetZoom then clamps the
            // result to 0.25..2.
            double previousZoom = rotationDelta;
            double step = e.Delta > 0 ? 0.1 : -0.1;
            ZoomAroundPoint(rotationDelta + step, mousePosition, previousZoom);
            e.Handled = true;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Keys meant for a focused text input are left alone, so typing and caret movement are
            // never turned into canvas commands.
            if (IsTextEditingKey(e.Key))
                return;
            // Ctrl shortcuts: Z undo, Y redo, C copy, V paste, A select all. Each one marks the
            // event handled and skips the checks below it.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && e.Key == Key.Z)
            {
                Undo();
                e.Handled = true;
                return;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && e.Key == Key.Y)
            {
                Redo();
                e.Handled = true;
                return;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && e.Key == Key.C)
            {
                CopySelectedElement();
                e.Handled = true;
                return;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && e.Key == Key.V)
            {
                PasteElement();
                e.Handled = true;
                return;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && e.Key == Key.A)
            {
                SelectAllImages();
                e.Handled = true;
                return;
            }
            // Arrow keys nudge the selection by one unit, and only while at least one element is
            // selected.
            bool isArrowKey = selectedElements.Count > 0 && (
                e.Key == Key.Left
                || e.Key == Key.Right
                || e.Key == Key.Up
                || e.Key == Key.Down
            );
            if (isArrowKey)
            {
                // The undo state is pushed on the first press but not on auto-repeat, so holding
                // an arrow key down makes a single undo step for the whole nudge.
                if (!e.IsRepeat)
                {
                    PushUndoState();
                }
                switch (e.Key)
                {
                    case Key.Left:
                        MoveSelectedElements(-1, 0);
                        break;
                    case Key.Right:
                        MoveSelectedElements(1, 0);
                        break;
                    case Key.Up:
                        MoveSelectedElements(0, -1);
                        break;
                    case Key.Down:
                        MoveSelectedElements(0, 1);
                        break;
                }
                // After the move, the outlines, bounding box, size fields and properties panel are
                // refreshed so they follow the new positions.
                UpdateSelectionVisuals();
                RenderSelectionBoundingBox();
                UpdateSizeFields();
                RefreshPropertiesPanel();
                e.Handled = true;
                return;
            }
            // Delete is reached only when no earlier branch returned, and it removes the selected
            // elements.
            if (e.Key == Key.Delete)
            {
                RemoveSelectedElements();
                e.Handled = true;
            }
        }

        private void CopySelectedElement()
        {
            LauncherElementData data;
            // The background element and elements without LauncherElementData in Tag cannot be
            // copied; the copy goes to the clipboardElement field, not the system clipboard.
            if (
                SelectedElement == null
                || IsBackgroundElement(SelectedElement)
                || (data = SelectedElement.Tag as LauncherElementData) == null
            )
            {
                return;
            }
            // The stored data is cloned, then position, size and rotation are taken from the
            // element as it is shown on the canvas rather than from the stored data.
            clipboardElement = data.CloneElementData();
            clipboardElement.X = Canvas.GetLeft(SelectedElement);
            clipboardElement.Y = Canvas.GetTop(SelectedElement);
            clipboardElement.Width = SelectedElement.Width;
            clipboardElement.Height = SelectedElement.Height;
            clipboardElement.RotationAngle = GetRotation(SelectedElement);
        }

        private void PasteElement()
        {
            if (clipboardElement == null)
            {
                return;
            }
            PushUndoState();
            // Each paste works on a fresh clone: the id is cleared, the layer index reset to 0,
            // the element shown and unlocked, and both coordinates shifted by 24. For example, a
            // copy at (100, 50) pastes at (124, 74).
            LauncherElementData copy = clipboardElement.CloneElementData();
            copy.ElementId = null;
            copy.LayerIndex = 0;
            copy.IsHidden = false;
            copy.IsLocked = false;
            copy.X += 24;
            copy.Y += 24;
            FrameworkElement element = projectStore.CreateCanvasElement(copy);
            AddDesignElement(element);
            SelectElement(element);
            RefreshPropertiesPanel();
            // The clipboard is replaced by the pasted copy, so repeated pastes cascade; the next
            // paste in that example lands at (148, 98).
            clipboardElement = copy.CloneElementData();
        }

        private void SelectAllImages()
        {
            // Collects the editable elements that are neither locked nor hidden; the last one in
            // the list becomes the primary selection.
            List<FrameworkElement> elements = GetEditableLauncherElements()
                .Where(
                    (FrameworkElement element) =>
                        element.Tag is LauncherElementData data && !data.IsLocked
                )
                .Where((FrameworkElement element) => element.Tag is LauncherElementData data && !data.IsHidden)
                .ToList();
            // When nothing is selectable, the primary selection is cleared and ApplySelection is
            // not called.
            if (elements.Count == 0)
            {
                SelectedElement = null;
                return;
            }
            ApplySelection(elements, elements[elements.Count - 1]);
        }

        private bool IsTextEditingKey(Key key)
        {
            // Arrow keys belong to the canvas when focus sits within a selected element outside
            // any text editor, even if that focused control would otherwise count as a text input.
            if (
                (
                    key == Key.Left
                    || key == Key.Up
                    || key == Key.Right
                    || key == Key.Down
                )
                && selectedElements.Count > 0
                && IsFocusInsideSelection()
            )
            {
                return false;
            }
            IInputElement focused = Keyboard.FocusedElement;
            // Otherwise, any key pressed while a text box, password box, combo box or rich text
            // box has keyboard focus is treated as text editing and skipped by OnKeyDown.
            if (
                focused is TextBox
                || focused is PasswordBox
                || focused is ComboBox
                || focused is System.Windows.Controls.RichTextBox
            )
            {
                return true;
            }
            return false;
        }

        private bool IsFocusInsideSelection()
        {
            DependencyObject focused = Keyboard.FocusedElement as DependencyObject;
            // Focus inside a text editor never counts as inside the selection, so arrow keys there
            // keep moving the caret.
            if (focused == null || IsInsideTextEditor(focused))
            {
                return false;
            }
            // Walks up from the focused element, taking the logical parent when there is one and
            // the visual parent otherwise, until it meets a selected element carrying
            // LauncherElementData or runs out of parents.
            for (
                DependencyObject current = focused;
                current != null;
                current =
                (current is FrameworkElement parentElement && parentElement.Parent != null)
                    ? parentElement.Parent
                    : VisualTreeHelper.GetParent(current)
            )
            {
                if (current is FrameworkElement element && element.Tag is LauncherElementData && selectedElements.Contains(element))
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsElementLocked(FrameworkElement element)
        {
            // && binds tighter than ||, so an element is locked when its data says so, or when it
            // is the background and allowLockedEdit is false.
            return element.Tag is LauncherElementData data && data.IsLocked || IsBackgroundElement(element) && !allowLockedEdit;
        }

        internal static bool IsBackgroundElement(FrameworkElement element)
        {
            // The background is recognized as a Text element whose text equals the background
            // marker; IsBackgroundData makes the same test on bare data with an explicit ordinal
            // comparison.
            return element.Tag is LauncherElementData data
                && data.Type == LauncherElementType.Text
                && data.Text == StringTable.BackgroundMarker();
        }

        internal static bool IsBackgroundData(LauncherElementData data)
        {
            return data.Type == LauncherElementType.Text
                && string.Equals(data.Text, StringTable.BackgroundMarker(), StringComparison.Ordinal);
        }

        internal static bool IsImageElement(FrameworkElement element)
        {
            return element.Tag is LauncherElementData data && IsImageData(data);
        }

        internal static bool IsImageData(LauncherElementData data)
        {
            // Image data is Image-typed data whose text equals the image marker; null data returns
            // false.
            return data != null
                && data.Type == LauncherElementType.Image
                && data.Text == StringTable.ImageMarker();
        }

        public void UpdateSizeFields()
        {
            // Writes the primary selection's position and size into the property boxes using the
            // shared number format, skipping any box that is still null.
            if (SelectedElement == null)
            {
                return;
            }
            if (leftTextBox != null)
            {
                leftTextBox.Text = Canvas.GetLeft(SelectedElement).ToString(StringTable.NumberFormat());
            }
            if (topTextBox != null)
            {
                topTextBox.Text = Canvas.GetTop(SelectedElement).ToString(StringTable.NumberFormat());
            }
            if (widthInput != null)
            {
                widthInput.Text = SelectedElement.Width.ToString(StringTable.NumberFormat());
            }
            if (heightInput != null)
            {
                heightInput.Text = SelectedElement.Height.ToString(StringTable.NumberFormat());
            }
        }

        public void SetCanvasSize(double width, double height)
        {
            // An undo step is pushed only when a dimension changes by more than 0.1, so reapplying
            // the current size adds none; the size is applied and the zoom refitted either way.
            if (Math.Abs(DesignCanvas.Width - width) > 0.1 || Math.Abs(DesignCanvas.Height - height) > 0.1)
            {
                PushUndoState();
            }
            ApplyCanvasSize(width, height);
            FitZoomToViewport();
        }

        public void RefreshLayout()
        {
            RefreshCanvasState();
        }

        private void ApplyCanvasSize(double width, double height)
        {
            // The canvas is resized first, then clips and the bounding box are redrawn, and
            // RefreshCanvasState recomputes the stored size and inputs from the new canvas.
            DesignCanvas.Width = width;
            DesignCanvas.Height = height;
            UpdateElementClips();
            RenderSelectionBoundingBox();
            RefreshCanvasState();
        }

        private void ResetElementBounds()
        {
            // Stretches each background element to cover the canvas from the origin and writes the
            // same geometry into its data so the two agree, then reclips every element.
            foreach (
                FrameworkElement element in DesignCanvas
                    .Children.OfType<FrameworkElement>()
                    .Where(
                        (FrameworkElement candidate) => IsBackgroundElement(candidate)
                    )
            )
            {
                if (element.Tag is LauncherElementData data)
                {
                    Canvas.SetLeft(element, 0);
                    Canvas.SetTop(element, 0);
                    element.Width = DesignCanvas.Width;
                    element.Height = DesignCanvas.Height;
                    data.X = 0;
                    data.Y = 0;
                    data.Width = DesignCanvas.Width;
                    data.Height = DesignCanvas.Height;
                    element.Tag = data;
                }
            }
            UpdateElementClips();
        }

        /// <summary>
        /// Maps a size mode string, ignoring case, to one of the two known mode spellings; anything
        /// else, null included, returns the fallback.
        /// </summary>
        private static string NormalizeUnit(string mode, string fallback)
        {
            if (string.Equals(mode, StringTable.AutoSizeMode(), StringComparison.OrdinalIgnoreCase))
            {
                return StringTable.AutoSizeMode();
            }
            if (string.Equals(mode, StringTable.FixedSizeMode(), StringComparison.OrdinalIgnoreCase))
            {
                return StringTable.FixedSizeMode();
            }
            return fallback;
        }

        private string GetCurrentUnit()
        {
            // These getters, like the setters below, use the artboard fields in Artboard mode and
            // the canvas fields in every other mode.
            if (editorMode != EditorMode.Artboard)
            {
                return canvasUnit;
            }
            return artboardUnit;
        }

        private double GetCurrentWidth()
        {
            if (editorMode != EditorMode.Artboard)
            {
                return launcherExportWidth;
            }
            return artboardWidth;
        }

        private double GetCurrentHeight()
        {
            if (editorMode != EditorMode.Artboard)
            {
                return launcherExportHeight;
            }
            return artboardHeight;
        }

        private double GetCurrentOffsetX()
        {
            if (editorMode != EditorMode.Artboard)
            {
                return canvasOffsetX;
            }
            return artboardOffsetX;
        }

        private double GetCurrentOffsetY()
        {
            if (editorMode != EditorMode.Artboard)
            {
                return canvasOffsetY;
            }
            return artboardOffsetY;
        }

        private void SetDefaultUnit(string unit)
        {
            // An unrecognized unit string is stored as the fixed size mode.
            string normalized = NormalizeUnit(unit, StringTable.FixedSizeMode());
            if (editorMode == EditorMode.Artboard)
            {
                artboardUnit = normalized;
                return;
            }
            canvasUnit = normalized;
        }

        private void SetCurrentSize(string unit, double width, double height, double offsetX = 0, double offsetY = 0)
        {
            string normalized = NormalizeUnit(unit, StringTable.FixedSizeMode());
            // Width and height are floored at 1, so 0 or -5 is stored as 1; offsets are stored as
            // given.
            width = Math.Max(1, width);
            height = Math.Max(1, height);
            if (editorMode == EditorMode.Artboard)
            {
                artboardUnit = normalized;
                artboardWidth = width;
                artboardHeight = height;
                artboardOffsetX = offsetX;
                artboardOffsetY = offsetY;
                return;
            }
            canvasUnit = normalized;
            launcherExportWidth = width;
            launcherExportHeight = height;
            canvasOffsetX = offsetX;
            canvasOffsetY = offsetY;
        }

        private void ReapplyCurrentSize()
        {
            // Reads the active size set and writes it back through SetCurrentSize, which
            // normalizes the unit and enforces the minimum size of 1.
            double width = GetCurrentWidth();
            double height = GetCurrentHeight();
            SetCurrentSize(GetCurrentUnit(), width, height, GetCurrentOffsetX(), GetCurrentOffsetY());
        }

        private void CaptureSelectionBounds()
        {
            FrameworkElement background;
            // In Artboard mode the background is fitted to the canvas; in Canvas mode the canvas
            // layout follows the background's position and size; other modes, or a missing
            // background, change nothing.
            if (editorMode == EditorMode.Artboard)
            {
                FrameworkElement artboard = FindBackgroundElement();
                if (artboard != null)
                {
                    FitElementToCanvas(artboard);
                }
                return;
            }
            if (editorMode != EditorMode.Canvas)
            {
                return;
            }
            background = FindBackgroundElement();
            if (background == null)
            {
                return;
            }
            ApplyCanvasLayout(Canvas.GetLeft(background), Canvas.GetTop(background), background.Width, background.Height);
        }

        private void FitElementToCanvas(FrameworkElement element)
        {
            double left = Canvas.GetLeft(element);
            double top = Canvas.GetTop(element);
            // Sizes are at least 10, and a negative position is folded into the size so the far
            // edge stays put when the element moves to the origin. For example, left -20 with
            // width 300 gives width 320 at left 0.
            double width = Math.Max(10, element.Width);
            double height = Math.Max(10, element.Height);
            double newWidth = Math.Max(10, left < 0 ? width - left : width);
            double newHeight = Math.Max(10, top < 0 ? height - top : height);
            Canvas.SetLeft(element, 0);
            Canvas.SetTop(element, 0);
            element.Width = newWidth;
            element.Height = newHeight;
            if (element.Tag is LauncherElementData data)
            {
                data.X = 0;
                data.Y = 0;
                data.Width = newWidth;
                data.Height = newHeight;
                // Tag receives a clone of the updated data, not the same instance.
                element.Tag = data.CloneElementData();
            }
            // The fitted size becomes the active fixed-mode size with zero offset, and the canvas
            // is resized to match.
            SetCurrentSize(StringTable.FixedSizeMode(), newWidth, newHeight, 0, 0);
            ApplyCanvasSize(newWidth, newHeight);
        }

        private void RefreshCanvasState()
        {
            // In auto size mode, the stored size and offset follow the current canvas bounds; in
            // fixed mode they are kept. The size inputs are refreshed in both cases.
            if (GetCurrentUnit() == StringTable.AutoSizeMode())
            {
                Rect bounds = GetCanvasBounds();
                SetCurrentSize(StringTable.AutoSizeMode(), bounds.Width, bounds.Height, bounds.X, bounds.Y);
            }
            UpdateSizeInputs();
        }

        private Rect GetCanvasBounds()
        {
            // Bounds come from three sources in order: a fixed canvas uses its own size at the
            // origin, falling back to the stored size (at least 1); next, the first background
            // element; last, the stored offset and size, with 900 by 600 used for non-positive
            // values.
            if (isCanvasFixed)
            {
                return new Rect(
                    0,
                    0,
                    DesignCanvas.Width > 0 ? DesignCanvas.Width : Math.Max(1, GetCurrentWidth()),
                    DesignCanvas.Height > 0 ? DesignCanvas.Height : Math.Max(1, GetCurrentHeight())
                );
            }
            FrameworkElement background = DesignCanvas
                .Children.OfType<FrameworkElement>()
                .FirstOrDefault(IsBackgroundElement);
            if (background != null)
            {
                // An unset (NaN) or zero background size fails the > 0 test and falls back to the
                // canvas size.
                return new Rect(
                    Canvas.GetLeft(background),
                    Canvas.GetTop(background),
                    background.Width > 0 ? background.Width : DesignCanvas.Width,
                    background.Height > 0 ? background.Height : DesignCanvas.Height
                );
            }
            return new Rect(
                GetCurrentOffsetX(),
                GetCurrentOffsetY(),
                GetCurrentWidth() > 0 ? GetCurrentWidth() : 900,
                GetCurrentHeight() > 0 ? GetCurrentHeight() : 600
            );
        }

        internal Rect GetVisibleBounds()
        {
            return GetCanvasBounds();
        }

        internal void UpdateElementClips()
        {
            foreach (FrameworkElement element in DesignCanvas.Children.OfType<FrameworkElement>())
            {
                UpdateElementClip(element);
            }
            UpdateSelectionRectangle();
        }

        internal void UpdateElementClip(FrameworkElement element)
        {
            if (!(element.Tag is LauncherElementData))
            {
                return;
            }
            if (IsBackgroundElement(element))
            {
                element.Clip = null;
                return;
            }
            // Non-background elements are clipped to the part that lies within the visible bounds;
            // the background itself is never clipped.
            Rect visibleBounds = GetVisibleBounds();
            Rect elementBounds = new Rect(
                Canvas.GetLeft(element),
                Canvas.GetTop(element),
                Math.Max(0, element.Width),
                Math.Max(0, element.Height)
            );
            if (Math.Abs(GetRotation(element)) < 0.001)
            {
                // The clip is in the element's own coordinates, so the intersection is shifted by
                // the element's position. For example, visible (0,0,800,600) and an element at
                // (700,500) sized 200x200 give the intersection (700,500,100,100) and the clip
                // (0,0,100,100).
                Rect intersection = Rect.Intersect(visibleBounds, elementBounds);
                if (intersection.IsEmpty || intersection.Width <= 0 || intersection.Height <= 0)
                {
                    // An element lying wholly outside the bounds gets an empty clip and draws
                    // nothing.
                    element.Clip = new RectangleGeometry(new Rect(0, 0, 0, 0));
                    return;
                }
                element.Clip = new RectangleGeometry(
                    new Rect(
                        Math.Max(0, intersection.Left - elementBounds.Left),
                        Math.Max(0, intersection.Top - elementBounds.Top),
                        Math.Max(0, intersection.Width),
                        Math.Max(0, intersection.Height)
                    )
                );
            }
            else
            {
                // For a rotated element, the whole visible rectangle is moved into element
                // coordinates by the element's position, with no intersection taken.
                RectangleGeometry geometry = new RectangleGeometry(visibleBounds);
                geometry.Transform = new TranslateTransform(-elementBounds.Left, -elementBounds.Top);
                RectangleGeometry clip = geometry;
                element.Clip = clip;
            }
        }

        private void UpdateSelectionRectangle()
        {
            // The outline rectangle is hidden for a fixed canvas and for bounds of 1 or less in
            // either dimension; otherwise it is added on first use, sized to the bounds and kept
            // on top with the highest z-index.
            if (isCanvasFixed)
            {
                dragGhostRectangle.Visibility = Visibility.Collapsed;
                return;
            }
            if (!DesignCanvas.Children.Contains(dragGhostRectangle))
            {
                DesignCanvas.Children.Add(dragGhostRectangle);
            }
            Rect bounds = GetVisibleBounds();
            if (bounds.Width <= 1 || bounds.Height <= 1)
            {
                dragGhostRectangle.Visibility = Visibility.Collapsed;
                return;
            }
            dragGhostRectangle.Visibility = Visibility.Visible;
            dragGhostRectangle.Width = bounds.Width;
            dragGhostRectangle.Height = bounds.Height;
            Canvas.SetLeft(dragGhostRectangle, bounds.X);
            Canvas.SetTop(dragGhostRectangle, bounds.Y);
            Panel.SetZIndex(dragGhostRectangle, int.MaxValue);
        }

        private void UpdateSizeInputs()
        {
            if (CanvasWidthBox == null || CanvasHeightBox == null || SizeButton == null)
            {
                return;
            }
            // isGridVisible is held true only while the boxes and the button are being written,
            // and it is reset afterwards.
            isGridVisible = true;
            Rect bounds = GetVisibleBounds();
            // Non-positive bounds fall back to the stored size; the button shows width and height
            // joined by the size separator, such as 1280 and 720.
            double width = bounds.Width > 0 ? bounds.Width : GetCurrentWidth();
            double height = bounds.Height > 0 ? bounds.Height : GetCurrentHeight();
            CanvasWidthBox.Text = width.ToString(StringTable.NumberFormat());
            CanvasHeightBox.Text = height.ToString(StringTable.NumberFormat());
            SizeButton.Content = $"{width.ToString(StringTable.NumberFormat())}{StringTable.SizeSeparator()}{height.ToString(StringTable.NumberFormat())}";
            CanvasWidthBox.IsReadOnly = false;
            CanvasHeightBox.IsReadOnly = false;
            isGridVisible = false;
        }

        private void SetZoom(double zoom)
        {
            // The zoom factor is clamped to 0.25..2, so a request of 3 becomes 2.
            rotationDelta = Math.Clamp(zoom, 0.25, 2);
            CanvasScaleTransform.ScaleX = rotationDelta;
            CanvasScaleTransform.ScaleY = rotationDelta;
            ZoomPercentText.Text = $"{Math.Round(rotationDelta * 100).ToString(StringTable.PercentFormat())}{StringTable.PercentSign()}";
            UpdateZoomLabel();
            double sliderValue = rotationDelta * 100;
            // The slider is written only when it is off by more than 0.1 percent, and
            // isCanvasDirty is raised around the write so OnZoomSliderChanged ignores the event it
            // causes.
            if (Math.Abs(ZoomSlider.Value - sliderValue) > 0.1)
            {
                isCanvasDirty = true;
                ZoomSlider.Value = sliderValue;
                isCanvasDirty = false;
            }
        }

        private void ZoomAroundPoint(double zoom, Point anchor, double previousZoom)
        {
            if (CanvasScroller == null || DesignCanvas == null || previousZoom <= 0)
            {
                SetZoom(zoom);
                return;
            }
            // Anchored zoom is used only when the view scrolls, or would scroll, at the previous
            // zoom; otherwise a plain SetZoom is enough.
            bool isScrollable =
                CanvasScroller.ScrollableWidth > 0.5
                || CanvasScroller.ScrollableHeight > 0.5
                || DesignCanvas.ActualWidth * previousZoom > CanvasScroller.ViewportWidth + 0.5
                || DesignCanvas.ActualHeight * previousZoom > CanvasScroller.ViewportHeight + 0.5;
            if (!isScrollable)
            {
                SetZoom(zoom);
                return;
            }
            // The anchor is converted to unscaled content coordinates; after the new zoom and a
            // layout pass, the offset is chosen to bring that point back under the anchor. For
            // example, offset 100, anchor 200 and zoom 1.0 give content 300, and at 1.1 the new
            // offset is 330 - 200 = 130.
            double contentX = (CanvasScroller.HorizontalOffset + anchor.X) / previousZoom;
            double contentY = (CanvasScroller.VerticalOffset + anchor.Y) / previousZoom;
            SetZoom(zoom);
            // The layout pass updates ScrollableWidth and ScrollableHeight for the new scale
            // before the offsets are clamped to them.
            CanvasScroller.UpdateLayout();
            double newOffsetX = contentX * rotationDelta - anchor.X;
            double newOffsetY = contentY * rotationDelta - anchor.Y;
            CanvasScroller.ScrollToHorizontalOffset(Math.Max(0, Math.Min(newOffsetX, CanvasScroller.ScrollableWidth)));
            CanvasScroller.ScrollToVerticalOffset(Math.Max(0, Math.Min(newOffsetY, CanvasScroller.ScrollableHeight)));
        }

        private void UpdateZoomLabel()
        {
            if (ZoomLabel == null)
            {
                return;
            }
            // Builds the label from the translated zoom text, the separator, the rounded
            // percentage and the suffix.
            ZoomLabel.Text = $"{GetAppSettings().Translate(StringTable.ZoomLabelKey(), GetCurrentLanguage())}{StringTable.ZoomLabelSeparator()}{Math.Round(rotationDelta * 100).ToString(StringTable.PercentFormat())}{StringTable.ZoomLabelSuffix()}";
        }

        private void FitZoomToViewport()
        {
            // Skipped while the viewport has no size yet.
            if (CanvasScroller.ViewportWidth <= 0 || CanvasScroller.ViewportHeight <= 0)
            {
                return;
            }
            // The smaller axis ratio fits the whole canvas, capped at 1 so fitting never enlarges.
            // For example, a viewport of 800x600 and a canvas of 1600x900 give 0.5 and 0.667, so
            // the zoom becomes 0.5.
            double scaleX = CanvasScroller.ViewportWidth / DesignCanvas.Width;
            double scaleY = CanvasScroller.ViewportHeight / DesignCanvas.Height;
            double scale = Math.Min(scaleX, scaleY);
            SetZoom(Math.Clamp(scale, 0.25, 1));
        }

        private void OnAddFilesClicked()
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                Title = GetAppSettings().Translate(StringTable.AddFilesTitleKey(), GetCurrentLanguage()),
                Multiselect = true,
                Filter = GetAppSettings().Translate(StringTable.AddFilesFilterKey(), GetCurrentLanguage()),
            };
            // Cancelling the dialog changes nothing.
            if (!dialog.ShowDialog().GetValueOrDefault())
            {
                return;
            }
            // Existing files are added once each, with paths compared ignoring case.
            foreach (string fileName in dialog.FileNames.Where(File.Exists))
            {
                if (!filePaths.Contains(fileName, StringComparer.OrdinalIgnoreCase))
                {
                    filePaths.Add(fileName);
                }
            }
            RefreshFileList();
        }

        private void RefreshFileList()
        {
            // The panel is rebuilt from scratch; paths whose files no longer exist are skipped but
            // stay in filePaths.
            FileListPanel.Children.Clear();
            foreach (
                string filePath in filePaths
                    .Where(File.Exists)
            )
            {
                FileListPanel.Children.Add(CreateFileTile(filePath));
            }
        }

        internal void ShowFilePanel()
        {
            // Showing the panel sets the translated title, shows the file buttons and rebuilds the
            // tiles; hiding it removes the tiles but keeps filePaths.
            TitleText.Text = GetAppSettings().Translate(
                StringTable.FileListTitleKey(),
                GetCurrentLanguage()
            );
            SetFileButtonsVisible(true);
            RefreshFileList();
        }

        internal void HideFilePanel()
        {
            TitleText.Text = GetAppSettings().Translate(
                StringTable.FileListHiddenTitleKey(),
                GetCurrentLanguage()
            );
            SetFileButtonsVisible(false);
            FileListPanel.Children.Clear();
        }

        private void SetFileButtonsVisible(bool visible)
        {
            // The add, remove and clear buttons always share the same visibility.
            Visibility visibility = (visible ? Visibility.Visible : Visibility.Collapsed);
            AddFilesButton.Visibility = visibility;
            RemoveFilesButton.Visibility = visibility;
            ClearFilesButton.Visibility = visibility;
        }
    }
}
