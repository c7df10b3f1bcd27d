/*
 * Handles part of the launcher editor window: formatting commands for text and images, small popup
 * cards for opacity, spacing and flips, the canvas size inputs, in-place text editing, and
 * snapshots for undo history. Each element on the design canvas keeps its LauncherElementData in
 * Tag. Most commands run ExitResizeMode, then PushUndoState, then change that data, then re-render
 * the element, refresh layers, mark the project dirty and rebuild the details panel. Shared window
 * state includes ContextPopup, the Editing* fields that track the one active inline text editor,
 * the isCommitting guard, and the undo and redo stacks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Launcher;
using LauncherSupport;
using Localization;

namespace LauncherEditor
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Builds a compact numeric input showing the value with at most one decimal, so 12.0 shows
        /// as "12" and 12.5 as "12.5". The ValueBoxContext instance carries the owner and element
        /// into the LostFocus and KeyDown handlers, which is how an edit in the box finds its
        /// target.
        /// </summary>
        private TextBox CreateValueBox(FrameworkElement element, double value) { ValueBoxContext context = new ValueBoxContext { Owner = this, Element = element }; TextBox box = new TextBox { Text = value.ToString("0.#") }; box.Width = 38.0; box.Height = 24.0; box.Margin = new Thickness(1.0, 0.0, 1.0, 0.0); box.Padding = new Thickness(3.0, 0.0, 3.0, 0.0); box.Foreground = Brushes.Black; box.TextAlignment = TextAlignment.Center; box.VerticalAlignment = VerticalAlignment.Center; box.VerticalContentAlignment = VerticalAlignment.Center; box.Background = Brushes.White; box.BorderBrush = new SolidColorBrush(Color.FromRgb(220, 224, 232)); box.FontWeight = FontWeights.SemiBold; box.FontSize = 11.0; context.ValueBox = box; context.ValueBox.LostFocus += context.OnLostFocus; context.ValueBox.KeyDown += context.OnKeyDown; return context.ValueBox; }
        /// <summary>
        /// A font size of zero or less counts as the default 24 before the step is added. Only a
        /// lower bound of 6 applies here, so size 0 with step -2 gives 22 and size 7 with step -4
        /// gives 6. The undo state is pushed before the data changes, so undo restores the previous
        /// size.
        /// </summary>
        private void AdjustFontSize(FrameworkElement element, double step) { if (element.Tag is not LauncherElementData data) return; ExitResizeMode(); PushUndoState(); data.FontSize = Math.Max(6.0, ((data.FontSize <= 0.0) ? 24.0 : data.FontSize) + step); RenderElement(element, data); RefreshLayers(); MarkProjectDirty(); BuildDetails(element); }
        /// <summary>
        /// If the text does not parse (current culture) or the element has no data, the details
        /// panel is rebuilt so the box shows the stored value again. Otherwise the size is clamped
        /// to 6..300, so "500" becomes 300 and "2" becomes 6.
        /// </summary>
        private void ApplyFontSizeText(FrameworkElement element, string text) { if (element.Tag is not LauncherElementData data || !double.TryParse(text, out var size)) { BuildDetails(element); return; } ExitResizeMode(); PushUndoState(); data.FontSize = Math.Clamp(size, 6.0, 300.0); RenderElement(element, data); RefreshLayers(); MarkProjectDirty(); BuildDetails(element); }
        /// <summary>
        /// Bold and italic are toggled separately and then folded back into one key. For example,
        /// current "bold" with styleKey "italic" gives "bold-italic". Any other styleKey leaves
        /// both flags as they are, but an undo state is still pushed and an unknown or null key is
        /// rewritten as "normal".
        /// </summary>
        private void ApplyFontStyle(FrameworkElement element, string styleKey) { if (element.Tag is not LauncherElementData data) return; ExitResizeMode(); PushUndoState(); bool bold = IsBoldStyle(data.FontStyleKey); bool italic = IsItalicStyle(data.FontStyleKey); if (styleKey == "bold") bold = !bold; else if (styleKey == "italic") italic = !italic; data.FontStyleKey = (bold && italic) ? "bold-italic" : (bold ? "bold" : (italic ? "italic" : "normal")); RenderElement(element, data); RefreshLayers(); MarkProjectDirty(); BuildDetails(element); }
        /// <summary>
        /// The underline flag picks which decoration toggle in TextStyles is applied. The other
        /// decoration is passed through whatever that helper returns.
        /// </summary>
        private void ApplyTextDecoration(FrameworkElement element, bool underline) { if (element.Tag is not LauncherElementData data) return; ExitResizeMode(); PushUndoState(); data.TextDecorationStyle = underline ? TextStyles.ToggleUnderline(data.TextDecorationStyle) : TextStyles.ToggleStrikethrough(data.TextDecorationStyle); RenderElement(element, data); RefreshLayers(); MarkProjectDirty(); BuildDetails(element); }
        private void ToggleTextCase(FrameworkElement element) { if (element.Tag is not LauncherElementData data) return; ExitResizeMode(); PushUndoState(); data.TextCaseMode = TextStyles.NextCaseMode(data.TextCaseMode); RenderElement(element, data); RefreshLayers(); MarkProjectDirty(); BuildDetails(element); }
        private void ApplyTextAlignment(FrameworkElement element) { if (element.Tag is not LauncherElementData data) return; ExitResizeMode(); PushUndoState(); data.TextAlignment = TextStyles.NextAlignment(data.TextAlignment); RenderElement(element, data); RefreshLayers(); MarkProjectDirty(); BuildDetails(element); }
        /// <summary>
        /// Used after a change made elsewhere: it refreshes the layer list, marks the project dirty
        /// and rebuilds the details panel, but does not re-render the element or push undo.
        /// </summary>
        internal void RefreshElement(FrameworkElement element) { RefreshLayers(); MarkProjectDirty(); BuildDetails(element); }
        /// <summary>
        /// Button types are rebuilt as a whole by ElementSynchronizer and return early. A TextBox
        /// gets its text, font and decoration reapplied, with a fallback size of 14 and family
        /// "DengXian", and its Tag is replaced by the result of CloneElementData. A Border is
        /// handed to BlurEffectApplier. Any other element type is left unchanged.
        /// </summary>
        private static void RenderElement(FrameworkElement element, LauncherElementData data) { if (data.Type is LauncherElementType.Button or LauncherElementType.ToggleButton or LauncherElementType.CircleButton) { ElementSynchronizer.ReplaceElement(element, data); return; } if (element is TextBox textBox) { textBox.Text = TextStyles.ChangeCase(data.Text, data.TextCaseMode); textBox.FontFamily = new FontFamily(string.IsNullOrWhiteSpace(data.FontFamily) ? "DengXian" : data.FontFamily); textBox.FontSize = ((data.FontSize <= 0.0) ? 14.0 : data.FontSize); textBox.FontWeight = IsBoldStyle(data.FontStyleKey) ? FontWeights.Bold : FontWeights.Normal; textBox.FontStyle = IsItalicStyle(data.FontStyleKey) ? FontStyles.Italic : FontStyles.Normal; textBox.Foreground = TextStyles.GetTextBrush(data); TextStyles.ApplyTextDecoration(textBox, data.TextDecorationStyle); textBox.Tag = LauncherElementDataExtensions.CloneElementData(data); return; } if (element is Border border) BlurEffectApplier.Apply(border, data); }
        /// <summary>
        /// Only the exact keys "bold" and "bold-italic" count as bold, and null counts as not bold.
        /// </summary>
        private static bool IsBoldStyle(string styleKey) { return styleKey == "bold" || styleKey == "bold-italic"; }
        private static bool IsItalicStyle(string styleKey) { return styleKey == "italic" || styleKey == "bold-italic"; }
        /// <summary>
        /// Returns without opening anything if the element has no LauncherElementData. The slider
        /// starts at the clamped text opacity on a 0..100 scale, and its changes go through the
        /// context's ApplyOpacity bound to this element and data.
        /// </summary>
        private void ShowOpacityPopup(FrameworkElement element, UIElement anchor) { OpacityPopupContext context = new OpacityPopupContext { Owner = this }; context.Element = element; object? tag = context.Element.Tag; context.Data = tag as LauncherElementData; if (context.Data == null) { return; } ShowPopup(anchor, WrapInCard(new UIElement[] { CreateSliderRow(GetAppSettings().Translate("透明度", GetCurrentLanguage()), TextStyles.ClampPercent(context.Data.TextOpacity), 0.0, 100.0, "0.#", new Action<double>(context.ApplyOpacity)) })); }
        /// <summary>
        /// Letter spacing ranges from -20 to 80 and is shown with one decimal. Line spacing ranges
        /// from 0.8 to 3.0 and is shown with two decimals. A stored line spacing of zero or less
        /// starts the slider at 1.2.
        /// </summary>
        private void ShowSpacingPopup(FrameworkElement element, UIElement anchor) { SpacingPopupContext context = new SpacingPopupContext { Owner = this }; context.Element = element; object? tag = context.Element.Tag; context.Data = tag as LauncherElementData; if (context.Data == null) { return; } ShowPopup(anchor, WrapInCard(new UIElement[] { CreateSliderRow(GetAppSettings().Translate("字间距", GetCurrentLanguage()), context.Data.TextLetterSpacing, -20.0, 80.0, "0.#", new Action<double>(context.ApplyLetterSpacing)), CreateSliderRow(GetAppSettings().Translate("行间距", GetCurrentLanguage()), (context.Data.TextLineSpacing <= 0.0) ? 1.2 : context.Data.TextLineSpacing, 0.8, 3.0, "0.00", new Action<double>(context.ApplyLineSpacing)) })); }
        /// <summary>
        /// Opens the flip menu only for elements that carry LauncherElementData. The two buttons
        /// call the context's horizontal and vertical flip handlers.
        /// </summary>
        private void ShowArrangePopup(FrameworkElement element, UIElement anchor) { ArrangePopupContext context = new ArrangePopupContext(); context.Owner = this; context.Element = element; if (context.Element.Tag is not LauncherElementData) return; ShowPopup(anchor, WrapInCard(new UIElement[] { CreateMenuButton(GetAppSettings().Translate("水平翻转", GetCurrentLanguage()), new Action(context.FlipHorizontal)), CreateMenuButton(GetAppSettings().Translate("垂直翻转", GetCurrentLanguage()), new Action(context.FlipVertical)) })); }
        /// <summary>
        /// The click is routed through MenuButtonContext, so the button does not capture the action
        /// directly.
        /// </summary>
        private Button CreateMenuButton(string text, Action action) { MenuButtonContext context = new MenuButtonContext { ClickAction = action }; context.Owner = this; Button button = new Button { Content = text }; button.Height = 28.0; button.Margin = new Thickness(0.0, 0.0, 0.0, 7.0); button.Padding = new Thickness(10.0, 0.0, 10.0, 0.0); button.HorizontalContentAlignment = HorizontalAlignment.Left; button.Background = Brushes.White; button.Foreground = new SolidColorBrush(Color.FromRgb(26, 28, 34)); button.BorderBrush = new SolidColorBrush(Color.FromRgb(218, 222, 230)); button.FontSize = 12.0; button.FontWeight = FontWeights.SemiBold; button.Click += context.OnClick; return button; }
        /// <summary>
        /// Does nothing unless ImageElementTransformHelper accepts the data. One flip flag is
        /// toggled after the undo push, the Tag is replaced by the cloned data, and the transform
        /// is reapplied with the normalized rotation. Unlike the text commands, it does not exit
        /// resize mode or rebuild details.
        /// </summary>
        private void FlipImage(FrameworkElement element, bool horizontal) { if (element.Tag is not LauncherElementData data || !ImageElementTransformHelper.CanTransform(data)) return; PushUndoState(); if (horizontal) { data.ImageFlipHorizontal = !data.ImageFlipHorizontal; } else { data.ImageFlipVertical = !data.ImageFlipVertical; } element.Tag = LauncherElementDataExtensions.CloneElementData(data); ImageElementTransformHelper.ApplyTransform(element, data, NormalizeAngle(data.RotationAngle)); RefreshLayers(); MarkProjectDirty(); }
        /// <summary>
        /// Closes any popup already open, so at most one context popup is shown at a time.
        /// StaysOpen = false lets it close when the user clicks outside it.
        /// </summary>
        private void ShowPopup(UIElement target, FrameworkElement content) { if (ContextPopup != null) { ContextPopup.IsOpen = false; } ContextPopup = new Popup { PlacementTarget = target, Placement = PlacementMode.Bottom, StaysOpen = false, AllowsTransparency = true, PopupAnimation = PopupAnimation.Fade, Child = content }; ContextPopup.IsOpen = true; }
        /// <summary>
        /// Stacks the given rows in a 190-wide panel inside a rounded white card with a drop
        /// shadow. The top margin of 6 leaves a gap below the anchor the popup is placed under.
        /// </summary>
        private static Border WrapInCard(params UIElement[] children) { StackPanel panel = new StackPanel { Width = 190.0 }; foreach (UIElement child in children) panel.Children.Add(child); Border card = new Border { Margin = new Thickness(0.0, 6.0, 0.0, 0.0), Padding = new Thickness(12.0, 10.0, 12.0, 10.0), CornerRadius = new CornerRadius(9.0), Background = Brushes.White, BorderBrush = new SolidColorBrush(Color.FromRgb(224, 226, 232)), BorderThickness = new Thickness(1.0) }; card.Child = panel; card.Effect = new DropShadowEffect { BlurRadius = 18.0, ShadowDepth = 4.0, Opacity = 0.18, Color = Colors.Black }; return card; }
        /// <summary>
        /// The starting value is clamped into range before it is shown, so 150 with a 0..100 range
        /// starts at 100 and the box shows "100" in the given format. SliderRowContext links the
        /// slider and the box: slider changes, box focus loss and key presses in the box go through
        /// it, and it calls the callback.
        /// </summary>
        private FrameworkElement CreateSliderRow(string label, double value, double minimum, double maximum, string format, Action<double> callback) { SliderRowContext context = new SliderRowContext { Minimum = minimum, Maximum = maximum, Format = format, Callback = callback }; Slider slider = new Slider { Minimum = context.Minimum, Maximum = context.Maximum, Value = Math.Clamp(value, context.Minimum, context.Maximum), Width = 124.0, VerticalAlignment = VerticalAlignment.Center }; context.Slider = slider; TextBox box = new TextBox { Text = context.Slider.Value.ToString(context.Format) }; box.Width = 42.0; box.Height = 30.0; box.Margin = new Thickness(8.0, 0.0, 0.0, 0.0); box.Padding = new Thickness(4.0, 0.0, 4.0, 0.0); box.TextAlignment = TextAlignment.Center; box.VerticalContentAlignment = VerticalAlignment.Center; box.Background = Brushes.White; box.Foreground = Brushes.Black; box.BorderBrush = new SolidColorBrush(Color.FromRgb(218, 222, 230)); context.ValueBox = box; context.Slider.ValueChanged += context.OnValueChanged; context.ValueBox.LostFocus += context.OnTextLostFocus; context.ValueBox.KeyDown += context.OnTextKeyDown; StackPanel row = new StackPanel { Margin = new Thickness(0.0, 0.0, 0.0, 10.0) }; row.Children.Add(new TextBlock { Text = label, Foreground = new SolidColorBrush(Color.FromRgb(32, 35, 42)), FontSize = 12.0, Margin = new Thickness(0.0, 0.0, 0.0, 6.0) }); row.Children.Add(new StackPanel { Orientation = Orientation.Horizontal, Children = { context.Slider, context.ValueBox } }); return row; }
        /// <summary>
        /// Re-renders, refreshes layers and marks the project dirty without pushing undo or
        /// rebuilding details. Callers that need history must push it themselves.
        /// </summary>
        private void RenderAndRefresh(FrameworkElement element, LauncherElementData data) { RenderElement(element, data); RefreshLayers(); MarkProjectDirty(); }
        /// <summary>
        /// Only Return commits. Focus is then cleared, and the key is marked handled so it goes no
        /// further.
        /// </summary>
        private void OnEditorKeyDown(object sender, KeyEventArgs e) { if (e.Key != Key.Return) return; CommitTextEdit(); Keyboard.ClearFocus(); e.Handled = true; }
        private void OnEditorLostFocus(object sender, RoutedEventArgs e) { CommitTextEdit(); }
        /// <summary>
        /// Applies the canvas width and height boxes. It is skipped while the grid is visible or
        /// before the boxes exist. An unparsable or non-positive entry resets the inputs, and sizes
        /// below 10 are raised to 10, so "4" becomes 10. In selection mode the size is set with
        /// zero offsets. Otherwise, if a background element exists, its data is resized and the
        /// canvas layout follows its placed bounds. If not, the current offsets are kept.
        /// </summary>
        private void CommitTextEdit() { if (isGridVisible || CanvasWidthBox == null || CanvasHeightBox == null) return; double width; double height; if (!TryParsePositive(CanvasWidthBox, out width) || !TryParsePositive(CanvasHeightBox, out height)) { UpdateSizeInputs(); return; } width = Math.Max(10.0, width); height = Math.Max(10.0, height); if (IsSelectionMode()) { SetCurrentSize(StringTable.Bo(), width, height, 0.0, 0.0); SetCanvasSize(width, height); UpdateSizeInputs(); return; } FrameworkElement? background = DesignCanvas.Children.OfType<FrameworkElement>().FirstOrDefault(IsBackgroundElement); if (background != null && background.Tag is LauncherElementData data) { data.Width = width; data.Height = height; background.Tag = LauncherElementDataExtensions.CloneElementData(data); PlaceElement(background, data.X, data.Y, data.Width, data.Height, 10.0, 10.0); ApplyCanvasLayout(Canvas.GetLeft(background), Canvas.GetTop(background), background.Width, background.Height); UpdateElementClips(); return; } SetCurrentSize(StringTable.Wz(), width, height, GetCurrentOffsetX(), GetCurrentOffsetY()); UpdateSizeInputs(); }
        /// <summary>
        /// Uses the invariant culture so "1.5" parses the same on every locale. NumberStyles.Float
        /// allows no group separators, so "1,5" fails. Zero and negative values are rejected.
        /// </summary>
        private static bool TryParsePositive(TextBox box, out double value) { return double.TryParse(box.Text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value) && value > 0.0; }
        /// <summary>
        /// Walks up the visual tree from the event source, including the source itself, and reports
        /// whether any ancestor is the inline editor that BeginTextEdit marks with this tag string.
        /// </summary>
        private static bool IsInsideTextEditor(DependencyObject source) { for (DependencyObject? current = source; current != null; current = VisualTreeHelper.GetParent(current)) { if (current is TextBox textBox && textBox.Tag is string tag && tag == "_LAUNCH_EDITOR_INTERNAL_TEXT_INPUT_") { return true; } } return false; }
        /// <summary>
        /// Only a Border holding Text data can be edited. If the same border is already being
        /// edited it is just refocused; another active edit is committed first. The padding scales
        /// with font size: at 24 it is 3.84 on top and 5.28 below, and at 10 the minimums 2 and 4
        /// apply. Opacity 50 becomes 0.5. The Editing* fields are set before the editor replaces
        /// the border's child. The editor is sized, focused, and the caret placed at the end.
        /// </summary>
        private void BeginTextEdit(FrameworkElement element) { TextEditContext context = new TextEditContext { Owner = this }; context.TargetBorder = element as Border; if (context.TargetBorder == null) return; context.Data = element.Tag as LauncherElementData; if (context.Data == null || context.Data.Type != LauncherElementType.Text) return; if (EditingTextBox != null) { if (EditingBorder == context.TargetBorder) { EditingTextBox.Focus(); return; } CommitActiveEdit(); } ExitResizeMode(); context.OriginalText = context.Data.Text ?? string.Empty; double fontSize = ((context.Data.FontSize <= 0.0) ? 24.0 : context.Data.FontSize); var typography = BlurEffectApplier.ResolveFontStyle(context.Data.FontStyleKey ?? "normal"); Brush textBrush = TextStyles.GetTextBrush(context.Data); Brush caretBrush = ControlFactory.TryParseBrush((context.Data.Foreground ?? "#FF101010"), Brushes.White); TextBox editor = new TextBox { Tag = "_LAUNCH_EDITOR_INTERNAL_TEXT_INPUT_" }; editor.Text = context.OriginalText; editor.Width = element.Width; editor.Height = element.Height; editor.MinHeight = 0.0; editor.Margin = new Thickness(0.0); editor.Padding = new Thickness(0.0, Math.Max(2.0, fontSize * 0.16), 0.0, Math.Max(4.0, fontSize * 0.22)); editor.FontFamily = new FontFamily(string.IsNullOrWhiteSpace(context.Data.FontFamily) ? "Microsoft YaHei UI" : context.Data.FontFamily); editor.FontSize = fontSize; editor.FontWeight = typography.Item1; editor.FontStyle = typography.Item2; editor.Foreground = textBrush; editor.Background = Brushes.Transparent; editor.BorderBrush = Brushes.Transparent; editor.BorderThickness = new Thickness(0.0); editor.CaretBrush = caretBrush; editor.AcceptsReturn = true; editor.AcceptsTab = false; editor.TextWrapping = TextWrapping.Wrap; editor.VerticalContentAlignment = VerticalAlignment.Top; editor.HorizontalContentAlignment = HorizontalAlignment.Stretch; editor.TextAlignment = TextStyles.ToTextAlignment(context.Data.TextAlignment); editor.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden; editor.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden; editor.Cursor = Cursors.IBeam; editor.Focusable = true; editor.IsHitTestVisible = true; editor.Opacity = TextStyles.ClampPercent(context.Data.TextOpacity) / 100.0; context.Editor = editor; TextStyles.ApplyTextDecoration(context.Editor, context.Data.TextDecorationStyle); context.Committed = false; context.Editor.TextChanged += context.OnTextChanged; context.Editor.LostKeyboardFocus += context.OnLostKeyboardFocus; context.Editor.KeyDown += context.OnKeyDown; EditingBorder = context.TargetBorder; EditingTextBox = context.Editor; EditingElement = context.Data; EditingOriginalText = context.OriginalText; context.TargetBorder.Child = context.Editor; context.FitToText(); context.Editor.Focus(); Keyboard.Focus(context.Editor); context.Editor.CaretIndex = context.Editor.Text.Length; }
        /// <summary>
        /// isCommitting blocks a nested call while a commit is running, and the call returns false
        /// when no edit is active. The border, box and data are copied to locals before
        /// ClearActiveEdit nulls the shared fields. The border is then re-rendered from the data
        /// and the details rebuilt. No undo state is pushed here.
        /// </summary>
        private bool CommitActiveEdit() { if (isCommitting || EditingBorder == null || EditingTextBox == null || EditingElement == null) return false; Border border = EditingBorder; TextBox textBox = EditingTextBox; LauncherElementData data = EditingElement; isCommitting = true; try { data.Text = textBox.Text; ClearActiveEdit(); BlurEffectApplier.Apply(border, data); BuildDetails(border); return true; } finally { isCommitting = false; } }
        private void ClearActiveEdit() { EditingBorder = null; EditingTextBox = null; EditingElement = null; EditingOriginalText = null; }
        /// <summary>
        /// Serializes the whole project as built by projectStore, along with the current selection,
        /// into a snapshot.
        /// </summary>
        private EditorSnapshot CaptureProjectState() { LauncherProjectFile project = projectStore.BuildProject(launchProfile, updateConfig, true); return SerializeSnapshot(project); }
        /// <summary>
        /// The snapshot holds the project JSON, the selected ids and the primary id. Its bounds and
        /// element-state parts are null.
        /// </summary>
        private EditorSnapshot SerializeSnapshot(LauncherProjectFile project) { return new EditorSnapshot(JsonSerializer.Serialize(project, jsonOptions), CollectElementIds(), GetSelectedElementId(), null, null); }
        /// <summary>
        /// Elements without LauncherElementData are skipped. Left and Top come from the passed
        /// rectangle, while Width and Height come from the element's data, not from the rectangle.
        /// </summary>
        private EditorSnapshot CaptureLayout(IReadOnlyDictionary<FrameworkElement, Rect> bounds) { ElementBounds[] entries = bounds.Where((KeyValuePair<FrameworkElement, Rect> entry) => entry.Key.Tag is LauncherElementData).Select((KeyValuePair<FrameworkElement, Rect> entry) => new ElementBounds { ElementId = ((LauncherElementData)entry.Key.Tag).ElementId, Left = entry.Value.Left, Top = entry.Value.Top, Width = ((LauncherElementData)entry.Key.Tag).Width, Height = ((LauncherElementData)entry.Key.Tag).Height }).ToArray(); return new EditorSnapshot(null, CollectElementIds(), GetSelectedElementId(), entries, null); }
        /// <summary>
        /// Replaces Bounds with newly built ElementBounds objects that have the same values. A null
        /// Bounds stays null.
        /// </summary>
        private static EditorSnapshot CloneBounds(EditorSnapshot snapshot) { ElementBounds[]? bounds = snapshot.Bounds?.Select((ElementBounds item) => new ElementBounds { ElementId = item.ElementId, Left = item.Left, Top = item.Top, Width = item.Width, Height = item.Height }).ToArray(); EditorSnapshot copy = snapshot; copy.Bounds = bounds; return copy; }
        /// <summary>
        /// Records one element's hidden and locked flags before and after a change. With no data or
        /// a blank id it returns a snapshot with no states, which PushSnapshot ignores.
        /// </summary>
        private EditorSnapshot CaptureElementStyle(FrameworkElement element, bool isHidden, bool isLocked, bool nextHidden, bool nextLocked) { if (element.Tag is not LauncherElementData data || string.IsNullOrWhiteSpace(data.ElementId)) return new EditorSnapshot(null, CollectElementIds(), GetSelectedElementId(), null, null); ElementStateEntry[] states = { new ElementStateEntry(data.ElementId, isHidden, isLocked, nextHidden, nextLocked) }; return new EditorSnapshot(null, CollectElementIds(), GetSelectedElementId(), null, states); }
        /// <summary>
        /// Rebuilds each ElementStateEntry from its fields so the returned snapshot holds new
        /// entries. A null array stays null.
        /// </summary>
        private static EditorSnapshot CloneElementStates(EditorSnapshot snapshot) { ElementStateEntry[]? states = snapshot.ElementStates?.Select((ElementStateEntry item) => new ElementStateEntry(item.ElementId, item.IsHidden, item.IsLocked, item.NextHidden, item.NextLocked)).ToArray(); EditorSnapshot copy = snapshot; copy.ElementStates = states; return copy; }
        /// <summary>
        /// A snapshot with neither bounds nor element states is ignored. Otherwise it goes on the
        /// undo stack, the redo stack is cleared, and the history buttons are updated.
        /// </summary>
        private void PushSnapshot(EditorSnapshot snapshot) { if ((snapshot.Bounds == null || snapshot.Bounds.Length == 0) && (snapshot.ElementStates == null || snapshot.ElementStates.Length == 0)) return; undoStack.Push(snapshot); redoStack.Clear(); UpdateHistoryButtons(); }
        /// <summary>
        /// Takes the ids of all selected elements, skipping blank ones and removing duplicates by
        /// ordinal comparison.
        /// </summary>
        private string[] CollectElementIds() { return selectedElements.Select((FrameworkElement element) => element.Tag as LauncherElementData).Where((LauncherElementData? data) => data != null && !string.IsNullOrWhiteSpace(data.ElementId)).Select((LauncherElementData? data) => data!.ElementId).Distinct(StringComparer.Ordinal).ToArray(); }
        /// <summary>
        /// Returns the primary selected element's id, or null when nothing is selected or it has no
        /// data.
        /// </summary>
        private string? GetSelectedElementId() { LauncherElementData? data = SelectedElement?.Tag as LauncherElementData; return data?.ElementId; }
    }
}
