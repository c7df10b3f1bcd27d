/*
 * Restores the editor from undo/redo snapshots and builds the layers sidebar, including
 * drag-and-drop reordering of its rows. A snapshot holds one of three things: element bounds,
 * lock/visibility states, or a full project as JSON. LoadProject sends it to the matching restore
 * path. Undo and Redo move snapshots between two stacks, and before loading they capture the
 * current state in the same form, so each step can be reversed. Every restore path sets
 * isHistoryLocked while it works and clears it in a finally block before refreshing the surface
 * and the history buttons. During a sidebar drag, UpdateDropPosition places dropIndicator and
 * stores the target slot in dragDepth, and EndDrag reads that slot on release.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LauncherSupport;
using Localization;

namespace LauncherEditor
{
    public partial class MainWindow
    {
        /// <summary>
        /// Picks a restore path by what the snapshot carries: bounds first, then visual states,
        /// else the full project JSON. A snapshot with non-empty bounds never reaches the JSON
        /// path, even if it also carries JSON. Blank JSON or a JSON null returns without touching
        /// the editor.
        /// </summary>
        private void LoadProject(EditorSnapshot snapshot)
        {
            if (snapshot.Bounds is not null
                && snapshot.Bounds.Length > 0)
            {
                ApplyLayoutPositions(snapshot);
                return;
            }

            if (snapshot.VisualStates is not null
                && snapshot.VisualStates.Length > 0)
            {
                ApplyLockAndVisibility(snapshot);
                return;
            }

            if (string.IsNullOrWhiteSpace(snapshot.ProjectJson))
            {
                return;
            }

            LauncherProjectFile? project = JsonSerializer.Deserialize<LauncherProjectFile>(snapshot.ProjectJson, jsonOptions);
            if (project == null)
            {
                return;
            }

            // Set before any change is applied and cleared in the finally block, so the edits made
            // while restoring are not recorded as new history even if a step throws.
            isHistoryLocked = true;
            try
            {
                // A project without an update config gets a fresh default object, so later path
                // resolution never receives null.
                updateConfig = project.UpdateConfig ?? new UpdateConfigData();
                projectStore.ApplyProject(project);
                projectStore.ResolveUpdateConfigPaths(updateConfig);

                RefreshLocalizedText();
                ApplyStoredBackgroundImageSource();

                // Only canvas children tagged with LauncherElementData can be restored as a
                // selection. Elements without a stable key are left out of the lookup.
                // ToDictionary throws if two candidates share a key.
                List<FrameworkElement> candidates = DesignCanvas.Children
                    .OfType<FrameworkElement>()
                    .Where(static candidate => candidate.Tag is LauncherElementData)
                    .ToList();
                Dictionary<string, FrameworkElement> candidatesByKey = candidates
                    .Where(static candidate => candidate.GetStableIdentityKey() is not null)
                    .ToDictionary(static candidate => candidate.GetStableIdentityKey()!, static candidate => candidate);
                // Keeps the saved multi-selection order and silently drops keys that no longer
                // match an element.
                List<FrameworkElement> restoredApplicationElements = snapshot.SelectedElementKeys.Where(candidatesByKey.ContainsKey).Select(key => candidatesByKey[key]).ToList();

                // The explicitly saved primary selection wins if it still exists. Otherwise the
                // last restored selected element becomes primary. Example: keys [a, b] with no
                // primary key gives b.
                FrameworkElement? restoredSelection = !string.IsNullOrWhiteSpace(snapshot.SelectedElementKey)
                    && candidatesByKey.TryGetValue(snapshot.SelectedElementKey!, out FrameworkElement? selectedElement)
                    ? selectedElement
                    : restoredApplicationElements.LastOrDefault();
                // A background element can only be reselected by first allowing locked edits.
                if (restoredSelection is not null && IsBackgroundElement(restoredSelection))
                {
                    allowLockedEdit = true;
                }
                ApplySelection(restoredApplicationElements, restoredSelection);
            }
            finally
            {
                isHistoryLocked = false;
                RefreshEditorSurfaceState();
                UpdateHistoryButtons();
                UpdateToggleButtonStyle();
            }
        }

        /// <summary>
        /// Moves existing elements back to their saved rectangles without rebuilding the project.
        /// Keys missing from the canvas are skipped.
        /// </summary>
        private void ApplyLayoutPositions(EditorSnapshot snapshot)
        {
            isHistoryLocked = true;
            try
            {
                Dictionary<string, FrameworkElement> candidatesByKey = DesignCanvas.Children
                    .OfType<FrameworkElement>()
                    .Where(static candidate => candidate.GetStableIdentityKey() is not null)
                    .ToDictionary(static candidate => candidate.GetStableIdentityKey()!, static candidate => candidate);

                foreach (ElementBounds bounds in snapshot.Bounds ?? Array.Empty<ElementBounds>())
                {
                    if (!candidatesByKey.TryGetValue(bounds.Key, out FrameworkElement? element))
                    {
                        continue;
                    }

                    // The two trailing 10d arguments are passed to PlaceElement unchanged for
                    // every restored element.
                    PlaceElement(element, bounds.Rect.Left, bounds.Rect.Top, bounds.Rect.Width, bounds.Rect.Height, 10d, 10d);
                    if (!IsBackgroundElement(element))
                    {
                        continue;
                    }

                    // For the background element, the canvas layout is synced to the position and
                    // size PlaceElement actually applied, read back from the element rather than
                    // taken from the snapshot rectangle.
                    ApplyCanvasLayout(Canvas.GetLeft(element), Canvas.GetTop(element), element.Width, element.Height);
                }

                // Selection is restored the same way as in the full project path, before clips,
                // canvas state and size fields are refreshed for the moved elements.
                List<FrameworkElement> restoredApplicationElements = snapshot.SelectedElementKeys.Where(candidatesByKey.ContainsKey).Select(key => candidatesByKey[key]).ToList();

                FrameworkElement? restoredSelection = !string.IsNullOrWhiteSpace(snapshot.SelectedElementKey)
                    && candidatesByKey.TryGetValue(snapshot.SelectedElementKey!, out FrameworkElement? selectedElement)
                    ? selectedElement
                    : restoredApplicationElements.LastOrDefault();

                ApplySelection(restoredApplicationElements, restoredSelection);
                UpdateElementClips();
                RefreshCanvasState();
                UpdateSizeFields();
            }
            finally
            {
                isHistoryLocked = false;
                RefreshEditorSurfaceState();
                UpdateHistoryButtons();
                UpdateToggleButtonStyle();
            }
        }

        /// <summary>
        /// Restores only the hidden and locked flags of elements, then rebuilds the sidebar so its
        /// icons match.
        /// </summary>
        private void ApplyLockAndVisibility(EditorSnapshot snapshot)
        {
            isHistoryLocked = true;
            try
            {
                Dictionary<string, FrameworkElement> candidatesByKey = DesignCanvas.Children
                    .OfType<FrameworkElement>()
                    .Where(static candidate => candidate.GetStableIdentityKey() is not null)
                    .ToDictionary(static candidate => candidate.GetStableIdentityKey()!, static candidate => candidate);

                foreach (ElementStateEntry visualState in snapshot.VisualStates ?? Array.Empty<ElementStateEntry>())
                {
                    if (!candidatesByKey.TryGetValue(visualState.Key, out FrameworkElement? element))
                    {
                        continue;
                    }

                    if (element.Tag is LauncherElementData data)
                    {
                        // The flags are written to the current data object, and the Tag is then
                        // replaced with a clone of it. UpdateVisibility receives the original
                        // object, which holds the same values.
                        data.IsHidden = visualState.IsHidden;
                        data.IsLocked = visualState.IsLocked;
                        element.Tag = LauncherElementDataExtensions.CloneElementData(data);

                        UpdateVisibility(element, data);
                    }
                }

                // Hidden or locked elements are filtered out, so a restored selection never
                // contains an element the user could not select by hand.
                List<FrameworkElement> restoredApplicationElements = snapshot.SelectedElementKeys
                    .Where(candidatesByKey.ContainsKey)
                    .Select(key => candidatesByKey[key])
                    .Where(candidate => candidate.Tag is LauncherElementData data && !IsElementHidden(data) && !data.IsLocked)
                    .ToList();

                // The primary selection falls back to the last remaining selected element when the
                // saved one is now hidden, locked or gone.
                FrameworkElement? restoredSelection = !string.IsNullOrWhiteSpace(snapshot.SelectedElementKey)
                    && candidatesByKey.TryGetValue(snapshot.SelectedElementKey!, out FrameworkElement? selectedElement)
                    && selectedElement.Tag is LauncherElementData selectedData
                    && !IsElementHidden(selectedData)
                    && !selectedData.IsLocked
                    ? selectedElement
                    : restoredApplicationElements.LastOrDefault();

                ApplySelection(restoredApplicationElements, restoredSelection);
                RebuildSidebar();
            }
            finally
            {
                isHistoryLocked = false;
                RefreshEditorSurfaceState();
                UpdateHistoryButtons();
                UpdateToggleButtonStyle();
            }
        }

        /// <summary>
        /// Empties both stacks and drops the pending and committed undo entries, then disables both
        /// history buttons.
        /// </summary>
        private void ClearHistory()
        {
            undoStack.Clear();
            redoStack.Clear();
            pendingUndoEntry = null;
            committedUndoEntry = null;
            UpdateHistoryButtons();
        }

        /// <summary>
        /// The redo entry is captured before loading so it reflects the state being left. Partial
        /// snapshots are paired with a partial capture built from the popped snapshot, and full
        /// snapshots with a full capture.
        /// </summary>
        private void Undo()
        {
            if (undoStack.Count == 0)
            {
                return;
            }

            EditorSnapshot previousSnapshot = undoStack.Pop();
            if (previousSnapshot.Bounds is not null
                && previousSnapshot.Bounds.Length > 0)
            {
                redoStack.Push(CaptureOverlapHistorySnapshot(previousSnapshot));
                LoadProject(previousSnapshot);
                return;
            }
            if (previousSnapshot.VisualStates is not null
                && previousSnapshot.VisualStates.Length > 0)
            {
                redoStack.Push(CaptureVisualStateHistorySnapshot(previousSnapshot));
                LoadProject(previousSnapshot);
                return;
            }

            // A full snapshot needs the whole current project on the redo stack, because loading
            // it replaces everything.
            EditorSnapshot currentSnapshot = CaptureProjectState();
            redoStack.Push(currentSnapshot);
            LoadProject(previousSnapshot);
        }

        /// <summary>
        /// Mirror of Undo: the state being left is pushed onto the undo stack in the same form as
        /// the snapshot being applied.
        /// </summary>
        private void Redo()
        {
            if (redoStack.Count == 0)
            {
                return;
            }

            EditorSnapshot nextSnapshot = redoStack.Pop();
            if (nextSnapshot.Bounds is not null
                && nextSnapshot.Bounds.Length > 0)
            {
                undoStack.Push(CaptureOverlapHistorySnapshot(nextSnapshot));
                LoadProject(nextSnapshot);
                return;
            }
            if (nextSnapshot.VisualStates is not null
                && nextSnapshot.VisualStates.Length > 0)
            {
                undoStack.Push(CaptureVisualStateHistorySnapshot(nextSnapshot));
                LoadProject(nextSnapshot);
                return;
            }

            EditorSnapshot currentSnapshot = CaptureProjectState();
            undoStack.Push(currentSnapshot);
            LoadProject(nextSnapshot);
        }

        /// <summary>
        /// Each button is only touched when it is not null. It is enabled exactly when its stack
        /// has entries.
        /// </summary>
        private void UpdateHistoryButtons()
        {
            if (UndoButton is not null)
            {
                UndoButton.IsEnabled = undoStack.Count > 0;
            }

            if (RedoButton is not null)
            {
                RedoButton.IsEnabled = redoStack.Count > 0;
            }
        }

        /// <summary>
        /// Next free layer number, one above the highest LayerIndex among editable elements. With
        /// no editable elements, DefaultIfEmpty makes this 1. Example: layers 1 and 3 give 4.
        /// </summary>
        private int GetNextLayerIndex()
        {
            return DesignCanvas.Children
                .OfType<FrameworkElement>()
                .Where(IsEditableElement)
                .Select(static candidate => ((LauncherElementData)candidate.Tag).LayerIndex)
                .DefaultIfEmpty(0)
                .Max() + 1;
        }

        /// <summary>
        /// Editable means tagged with element data and not the background. The background is kept
        /// out of layer numbering and the sidebar list.
        /// </summary>
        private static bool IsEditableElement(FrameworkElement element)
        {
            return element.Tag is LauncherElementData && !IsBackgroundElement(element);
        }

        /// <summary>
        /// Renumbers editable elements into a dense sequence 1..n and makes each z-index equal its
        /// layer number, then pins every background element to z-index 0 beneath them.
        /// </summary>
        internal void RefreshLayers()
        {
            List<FrameworkElement> orderedElements = DesignCanvas.Children
                .OfType<FrameworkElement>()
                .Where(IsEditableElement)
                .OrderBy(static candidate =>
                {
                    LauncherElementData? data = candidate.Tag as LauncherElementData;
                    int zIndex = System.Windows.Controls.Panel.GetZIndex(candidate);
                    // A positive LayerIndex wins, otherwise the current z-index is used as the
                    // sort key. Example: LayerIndex 5, LayerIndex 0 with z-index 2, and LayerIndex
                    // 3 sort as 2, 3, 5 and become layers 1, 2, 3. OrderBy is stable, so equal
                    // keys keep canvas child order.
                    return data?.LayerIndex > 0 ? data.LayerIndex : zIndex;
                })
                .ToList();

            for (int index = 0; index < orderedElements.Count; index++)
            {
                FrameworkElement element = orderedElements[index];
                if (element.Tag is LauncherElementData data)
                {
                    data.LayerIndex = index + 1;
                    // The Tag is replaced with a clone of the updated data after the new
                    // LayerIndex is written.
                    element.Tag = LauncherElementDataExtensions.CloneElementData(data);
                }

                System.Windows.Controls.Panel.SetZIndex(element, index + 1);
            }

            foreach (FrameworkElement backgroundImage in DesignCanvas.Children
                .OfType<FrameworkElement>()
                .Where(IsBackgroundElement))
            {
                System.Windows.Controls.Panel.SetZIndex(backgroundImage, 0);
            }

            ApplyZIndexOrder();
        }

        /// <summary>
        /// Rebuilds the whole layers panel from scratch. Rows are listed by descending z-index, so
        /// the topmost element appears first.
        /// </summary>
        private void RebuildSidebar()
        {
            GetLayerStackPanel().Children.Clear();
            SetPropertyTitle(GetAppSettings().Translate(StringTable.LayersTitle(), GetCurrentLanguage()));

            StackPanel outlinePanel = new();
            outlinePanel.Margin = new Thickness(0, 0, 0, 8);

            List<FrameworkElement> stackableElements = GetEditableLauncherElements()
                .OrderByDescending(static candidate => System.Windows.Controls.Panel.GetZIndex(candidate))
                .ToList();

            if (stackableElements.Count == 0)
            {
                // With no editable elements, a localized placeholder line replaces the rows. The
                // drop indicator is still added.
                outlinePanel.Children.Add(global::Launcher.ControlFactory.CreateDescription(GetAppSettings().Translate(StringTable.NoLayersText(), GetCurrentLanguage())));
            }

            foreach (FrameworkElement element in stackableElements)
            {
                outlinePanel.Children.Add(CreateElementRow(element, outlinePanel));
            }

            // A new indicator is created on every rebuild and stored in the field, so drag code
            // always works with the one in the current panel.
            dropIndicator = CreateDropIndicator();
            outlinePanel.Children.Add(dropIndicator);
            GetLayerStackPanel().Children.Add(global::Launcher.ControlFactory.CreateSection(GetAppSettings().Translate(StringTable.LayersTitle(), GetCurrentLanguage()), new UIElement[] { outlinePanel }));
        }

        /// <summary>
        /// Starts collapsed at height 0 with no border. UpdateDropPosition shows it and animates it
        /// to 32. It is not hit-test visible, so it never takes mouse events away from the rows
        /// while a drag is in progress.
        /// </summary>
        private static Border CreateDropIndicator()
        {
            return new Border
            {
                Height = 0,
                Margin = new Thickness(0),
                Background = new SolidColorBrush(Color.FromRgb(68, 78, 92)),
                BorderBrush = new SolidColorBrush(Color.FromRgb(91, 182, 243)),
                BorderThickness = new Thickness(0),
                Visibility = Visibility.Collapsed,
                IsHitTestVisible = false,
                Child = new Border
                {
                    Height = 30,
                    Margin = new Thickness(0, 1, 0, 1),
                    Background = new SolidColorBrush(Color.FromRgb(74, 84, 98)),
                    BorderBrush = new SolidColorBrush(Color.FromRgb(35, 166, 235)),
                    BorderThickness = new Thickness(0, 2, 0, 0)
                }
            };
        }

        /// <summary>
        /// Builds one sidebar row. A SidebarRowBuilder instance keeps the row's element, data,
        /// panel and controls, and supplies every event handler, so each row has its own state.
        /// </summary>
        private Border CreateElementRow(FrameworkElement element, StackPanel outlinePanel)
        {
            SidebarRowBuilder dragState = new();
            dragState.Element = element;
            dragState.Owner = this;
            dragState.LayerPanel = outlinePanel;
            dragState.Data = (LauncherElementData)dragState.Element.Tag;
            // The row's Tag holds the canvas element. IsWithinButton and the drop logic use a
            // Border with a FrameworkElement Tag to recognize a layer row.
            dragState.Row = new Border
            {
                Tag = dragState.Element,
                Height = 32,
                Background = dragState.Element == SelectedElement
                    ? new SolidColorBrush(Color.FromRgb(62, 71, 84))
                    : new SolidColorBrush(Color.FromRgb(66, 66, 66)),
                BorderBrush = new SolidColorBrush(Color.FromRgb(82, 82, 82)),
                BorderThickness = new Thickness(0, 0, 0, 1),
                Padding = new Thickness(6, 3, 6, 3),
                Cursor = System.Windows.Input.Cursors.SizeAll
            };

            Grid itemGrid = new();
            // Three columns: fixed 28-wide visibility button, stretching name area, fixed 28-wide
            // lock button.
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(28) });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(28) });

            Button visibilityButton = new Button { Content = CreateExpandIcon(!dragState.Data.IsHidden), ToolTip = dragState.Data.IsHidden ? StringTable.ShowLayerTooltip() : StringTable.HideLayerTooltip(), Width = 24, Height = 24, Padding = new Thickness(0), Margin = new Thickness(0), Background = Brushes.Transparent, BorderBrush = Brushes.Transparent, Foreground = Brushes.White };
            visibilityButton.Click += dragState.OnVisibilityClick;
            Grid.SetColumn(visibilityButton, 0);
            itemGrid.Children.Add(visibilityButton);

            Grid labelGrid = new Grid();
            labelGrid.Height = 24;
            labelGrid.Margin = new Thickness(0);
            // The text block ignores hits, so clicks on the name reach labelGrid's double-click
            // handler. The name box sits collapsed in the same cell, ready for renaming.
            TextBlock nameTextBlock = new TextBlock { Text = BuildElementLabel(dragState.Element), Foreground = Brushes.White, VerticalAlignment = VerticalAlignment.Center, Padding = new Thickness(5, 0, 5, 0), TextTrimming = TextTrimming.CharacterEllipsis, IsHitTestVisible = false };
            dragState.NameBox = global::Launcher.ControlFactory.CreateTextBox(BuildElementLabel(dragState.Element));
            dragState.NameBox.Height = 24;
            dragState.NameBox.Margin = new Thickness(0);
            dragState.NameBox.Padding = new Thickness(5, 0, 5, 0);
            dragState.NameBox.Background = new SolidColorBrush(Color.FromRgb(52, 58, 68));
            dragState.NameBox.Foreground = Brushes.White;
            dragState.NameBox.BorderBrush = new SolidColorBrush(Color.FromRgb(91, 182, 243));
            dragState.NameBox.Visibility = Visibility.Collapsed;
            dragState.NameBox.LostFocus += dragState.OnNameBoxLostFocus;
            dragState.NameBox.KeyDown += dragState.OnNameBoxKeyDown;
            labelGrid.Children.Add(nameTextBlock);
            labelGrid.Children.Add(dragState.NameBox);
            labelGrid.MouseLeftButtonDown += dragState.OnNameDoubleClick;
            Grid.SetColumn(labelGrid, 1);
            itemGrid.Children.Add(labelGrid);

            dragState.LockButton = new Button { Content = CreateLockIcon(dragState.Data.IsLocked), ToolTip = dragState.Data.IsLocked ? StringTable.UnlockLayerTooltip() : StringTable.LockLayerTooltip(), Width = 24, Height = 24, Padding = new Thickness(0), Margin = new Thickness(0), Background = Brushes.Transparent, BorderBrush = Brushes.Transparent, Foreground = Brushes.White };
            dragState.LockButton.Click += dragState.OnLockClick;
            Grid.SetColumn(dragState.LockButton, 2);
            itemGrid.Children.Add(dragState.LockButton);

            dragState.Row.Child = itemGrid;
            // Preview events let the row see mouse presses, moves and releases before its child
            // buttons and text box handle them. Losing mouse capture is handled like the mouse
            // leaving the row.
            dragState.Row.PreviewMouseLeftButtonDown += dragState.OnRowMouseDown;
            dragState.Row.PreviewMouseMove += dragState.OnRowMouseMove;
            dragState.Row.PreviewMouseLeftButtonUp += dragState.OnRowMouseUp;
            dragState.Row.LostMouseCapture += dragState.OnRowMouseLeave;
            return dragState.Row;
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element. It returns true if a Button is found
        /// before reaching the enclosing layer row, so a click on a row's visibility or lock button
        /// can be told apart from a click on the row itself. Reaching a row or the tree root
        /// without a button gives false.
        /// </summary>
        private static bool IsWithinButton(DependencyObject source)
        {
            for (DependencyObject? current = source; current is not null; current = VisualTreeHelper.GetParent(current))
            {
                if (current is Button)
                {
                    return true;
                }

                if (current is Border border && border.Tag is FrameworkElement)
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Shared drag fields are copied into locals first, because ResetDragState runs before they
        /// are used. The row's opacity is restored in every case.
        /// </summary>
        private void EndDrag(Border item, Point position)
        {
            FrameworkElement? dragged = dragTarget;
            StackPanel? panel = dropPanel;
            bool dragging = isDragMoved;
            item.Opacity = 1d;

            if (dragged is null)
            {
                ResetDragState();
                return;
            }

            if (dragging && panel is not null)
            {
                // Recomputes the drop slot at the release point, so the move uses where the mouse
                // was released rather than the last move event. dragDepth is read before the
                // reset.
                UpdateDropPosition(panel, position);
                int targetIndex = dragDepth;
                ResetDragState();
                // A slot of -1 (hidden indicator) or a drop that would not change the order moves
                // nothing and adds no undo entry. The undo state is pushed before the move so
                // undoing restores the old order.
                if (targetIndex >= 0
                    && WouldReorderElement(dragged, targetIndex))
                {
                    PushUndoState();
                    MoveElementToIndex(dragged, targetIndex);
                }
                SelectElement(dragged);
                RebuildSidebar();
                return;
            }

            // A press and release without movement only selects the element.
            ResetDragState();
            SelectElement(dragged);
            RebuildSidebar();
        }

        /// <summary>
        /// Works out the slot the dragged row would be dropped into. It stores it in dragDepth as
        /// an index among the other rows, top first, and moves the indicator to the matching place
        /// in the panel.
        /// </summary>
        private void UpdateDropPosition(StackPanel outline, Point position)
        {
            DragContext context = new();
            context.Owner = this;
            if (dropIndicator is null)
            {
                return;
            }

            // While the pointer is over the visible indicator, the current slot is kept. This
            // stops the indicator from jumping when the rows it pushed down move under the
            // pointer.
            if (dropIndicator.Visibility == Visibility.Visible
                && IsPointOverDropIndicator(outline, position))
            {
                return;
            }

            List<Border> rowBorders = outline.Children
                .OfType<Border>()
                .Where(context.IsLayerRow)
                .ToList();
            List<Border> otherRowBorders = rowBorders
                .Where(context.IsOtherThanDragTarget)
                .ToList();
            // The default is the end slot: after all other rows, at the end of the panel's
            // children.
            int targetIndex = otherRowBorders.Count;
            int insertIndex = outline.Children.Count;
            context.ExcludedBorder = FindBorderAtPoint(outline, position, rowBorders);

            if (context.ExcludedBorder is not null
                && context.ExcludedBorder.Tag is FrameworkElement hoveredElement)
            {
                int hoveredIndex = rowBorders.IndexOf(context.ExcludedBorder);
                int draggedIndex = rowBorders.FindIndex(context.IsDragTarget);
                // Hovering the dragged row itself, or the row just below it, would drop the
                // element where it already is, so the indicator is hidden instead.
                if (draggedIndex >= 0
                    && (hoveredElement == dragTarget || hoveredIndex == draggedIndex + 1))
                {
                    HideDropIndicator();
                    return;
                }

                // The slot is the number of other rows listed before the hovered row, and the
                // indicator goes just before that row. Example: other rows [A, C] while hovering C
                // gives slot 1.
                targetIndex = otherRowBorders.TakeWhile(context.IsNotExcluded).Count();
                insertIndex = outline.Children.IndexOf(context.ExcludedBorder);
            }
            else if (rowBorders.Count > 0
                && position.Y < rowBorders[0].TranslatePoint(new Point(0, 0), outline).Y)
            {
                targetIndex = 0;
                insertIndex = outline.Children.IndexOf(rowBorders[0]);
            }
            else if (otherRowBorders.Count > 0)
            {
                // Anywhere else, the indicator goes after the last non-dragged row, and the slot
                // stays at the count of other rows.
                int lastIndex = outline.Children.IndexOf(otherRowBorders[otherRowBorders.Count - 1]);
                insertIndex = lastIndex < 0 ? outline.Children.Count : lastIndex + 1;
            }

            if (dragTarget is not null && !WouldReorderElement(dragTarget, targetIndex))
            {
                HideDropIndicator();
                return;
            }

            // An unchanged slot with the indicator already showing returns early, so the height
            // animation is not restarted on every mouse move.
            if (dragDepth == targetIndex && dropIndicator.Visibility == Visibility.Visible)
            {
                return;
            }

            dragDepth = targetIndex;
            int currentPosition = outline.Children.IndexOf(dropIndicator);
            if (currentPosition >= 0)
            {
                // Removing the indicator shifts later children up by one, so an insert position
                // after it must drop by one. Example: indicator at 2 and hovered row at 3 gives
                // position 2 after removal, which is still just before that row.
                outline.Children.RemoveAt(currentPosition);
                if (currentPosition < insertIndex)
                {
                    insertIndex--;
                }
            }

            outline.Children.Insert(Math.Clamp(insertIndex, 0, outline.Children.Count), dropIndicator);
            dropIndicator.Margin = new Thickness(0);
            dropIndicator.BorderThickness = new Thickness(1);
            dropIndicator.Visibility = Visibility.Visible;
            AnimateHeight(dropIndicator, 32);
        }

        /// <summary>
        /// Returns true when the point's Y lies within the visible indicator's vertical span in
        /// outline coordinates, both ends included. It returns false when there is no indicator or
        /// it is collapsed.
        /// </summary>
        private bool IsPointOverDropIndicator(StackPanel outline, Point position)
        {
            if (dropIndicator is null || dropIndicator.Visibility != Visibility.Visible)
            {
                return false;
            }

            double indicatorTop = dropIndicator.TranslatePoint(new Point(0, 0), outline).Y;
            double indicatorBottom = indicatorTop + dropIndicator.ActualHeight;

            return position.Y >= indicatorTop && position.Y <= indicatorBottom;
        }

        /// <summary>
        /// Returns the first border whose vertical span contains the point's Y, or null. Only Y is
        /// compared. Both ends are inclusive, so a point on a shared edge matches the earlier
        /// border.
        /// </summary>
        private static Border? FindBorderAtPoint(StackPanel outline, Point position, IReadOnlyList<Border> borders)
        {
            foreach (Border border in borders)
            {
                double borderTop = border.TranslatePoint(new Point(0, 0), outline).Y;
                double borderBottom = borderTop + border.ActualHeight;
                if (position.Y >= borderTop && position.Y <= borderBottom)
                {
                    return border;
                }
            }

            return null;
        }

        private void HideDropIndicator()
        {
            if (dropIndicator is null)
            {
                return;
            }

            dropIndicator.Visibility = Visibility.Collapsed;
            // The running height animation must be removed first, because an animated value
            // overrides a locally set Height and the indicator would stay open.
            dropIndicator.BeginAnimation(FrameworkElement.HeightProperty, null);
            dropIndicator.Height = 0;
            dropIndicator.Margin = new Thickness(0);
            dropIndicator.BorderThickness = new Thickness(0);
            // -1 marks "no drop slot". EndDrag treats it as no reorder.
            dragDepth = -1;
        }
    }
}
