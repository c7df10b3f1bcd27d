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
        /// "0.#" shows at most one decimal: 12.0 shows as "12" and 12.5 as "12.5".
        /// </summary>
        private TextBox CreateValueBox(FrameworkElement ba, double bb) { ValueBoxContext bc = new ValueBoxContext { Owner = this, Element = ba }; TextBox bd = new TextBox { Text = bb.ToString("0.#") }; bd.Width = 38.0; bd.Height = 24.0; bd.Margin = new Thickness(1.0, 0.0, 1.0, 0.0); bd.Padding = new Thickness(3.0, 0.0, 3.0, 0.0); bd.Foreground = Brushes.Black; bd.TextAlignment = TextAlignment.Center; bd.VerticalAlignment = VerticalAlignment.Center; bd.VerticalContentAlignment = VerticalAlignment.Center; bd.Background = Brushes.White; bd.BorderBrush = new SolidColorBrush(Color.FromRgb(220, 224, 232)); bd.FontWeight = FontWeights.SemiBold; bd.FontSize = 11.0; bc.ValueBox = bd; bc.ValueBox.LostFocus += bc.OnLostFocus; bc.ValueBox.KeyDown += bc.OnKeyDown; return bc.ValueBox; }
        /// <summary>
        /// An unset size (0 or less) counts as 24 before the step is added. So 0 with -2 gives 22.
        /// The result never goes below 6.
        /// </summary>
        private void AdjustFontSize(FrameworkElement ba, double bb) { if (ba.Tag is not LauncherElementData bc) return; ExitResizeMode(); PushUndoState(); bc.FontSize = Math.Max(6.0, ((bc.FontSize <= 0.0) ? 24.0 : bc.FontSize) + bb); RenderElement(ba, bc); RefreshLayers(); MarkProjectDirty(); BuildDetails(ba); }
        /// <summary>
        /// Text that does not parse rebuilds the details, which puts the stored size back into the
        /// box. Parsed values are held to 6 to 300.
        /// </summary>
        private void ApplyFontSizeText(FrameworkElement ba, string bb) { if (ba.Tag is not LauncherElementData bc || !double.TryParse(bb, out var bd)) { BuildDetails(ba); return; } ExitResizeMode(); PushUndoState(); bc.FontSize = Math.Clamp(bd, 6.0, 300.0); RenderElement(ba, bc); RefreshLayers(); MarkProjectDirty(); BuildDetails(ba); }
        /// <summary>
        /// Only the requested flag flips, and the other is kept: "bold" plus italic gives
        /// "bold-italic". Unrecognised keys count as neither bold nor italic.
        /// </summary>
        private void ApplyFontStyle(FrameworkElement ba, string bb) { if (ba.Tag is not LauncherElementData bc) return; ExitResizeMode(); PushUndoState(); bool bd = IsBoldStyle(bc.FontStyleKey); bool be = IsItalicStyle(bc.FontStyleKey); if (bb == "bold") bd = !bd; else if (bb == "italic") be = !be; bc.FontStyleKey = (bd && be) ? "bold-italic" : (bd ? "bold" : (be ? "italic" : "normal")); RenderElement(ba, bc); RefreshLayers(); MarkProjectDirty(); BuildDetails(ba); }
        private void ApplyTextDecoration(FrameworkElement ba, bool bb) { if (ba.Tag is not LauncherElementData bc) return; ExitResizeMode(); PushUndoState(); bc.TextDecorationStyle = bb ? TextStyles.NextDecoration(bc.TextDecorationStyle) : TextStyles.PreviousDecoration(bc.TextDecorationStyle); RenderElement(ba, bc); RefreshLayers(); MarkProjectDirty(); BuildDetails(ba); }
        private void ToggleTextCase(FrameworkElement ba) { if (ba.Tag is not LauncherElementData bb) return; ExitResizeMode(); PushUndoState(); bb.TextCaseMode = TextStyles.NextCaseMode(bb.TextCaseMode); RenderElement(ba, bb); RefreshLayers(); MarkProjectDirty(); BuildDetails(ba); }
        private void ApplyTextAlignment(FrameworkElement ba) { if (ba.Tag is not LauncherElementData bb) return; ExitResizeMode(); PushUndoState(); bb.TextAlignment = TextStyles.NextAlignment(bb.TextAlignment); RenderElement(ba, bb); RefreshLayers(); MarkProjectDirty(); BuildDetails(ba); }
        internal void RefreshElement(FrameworkElement ba) { RefreshLayers(); MarkProjectDirty(); BuildDetails(ba); }
        /// <summary>
        /// Button types are rebuilt as a whole rather than restyled. A TextBox falls back to
        /// DengXian and size 14 when unset, and its Tag is replaced with a copy of the data. A
        /// Border goes through the blur applier.
        /// </summary>
        private static void RenderElement(FrameworkElement ba, LauncherElementData bb) { if (bb.Type is LauncherElementType.Button or LauncherElementType.ToggleButton or LauncherElementType.CircleButton) { ElementSynchronizer.ReplaceElement(ba, bb); return; } if (ba is TextBox bc) { bc.Text = TextStyles.ChangeCase(bb.Text, bb.TextCaseMode); bc.FontFamily = new FontFamily(string.IsNullOrWhiteSpace(bb.FontFamily) ? "DengXian" : bb.FontFamily); bc.FontSize = ((bb.FontSize <= 0.0) ? 14.0 : bb.FontSize); bc.FontWeight = IsBoldStyle(bb.FontStyleKey) ? FontWeights.Bold : FontWeights.Normal; bc.FontStyle = IsItalicStyle(bb.FontStyleKey) ? FontStyles.Italic : FontStyles.Normal; bc.Foreground = TextStyles.GetTextBrush(bb); TextStyles.ApplyTextDecoration(bc, bb.TextDecorationStyle); bc.Tag = LauncherElementDataExtensions.CloneElementData(bb); return; } if (ba is Border bd) BlurEffectApplier.Apply(bd, bb); }
        private static bool IsBoldStyle(string ba) { return ba == "bold" || ba == "bold-italic"; }
        private static bool IsItalicStyle(string ba) { return ba == "italic" || ba == "bold-italic"; }
        private void ShowOpacityPopup(FrameworkElement ba, UIElement bb) { OpacityPopupContext bc = new OpacityPopupContext { Owner = this }; bc.Element = ba; object? bd = bc.Element.Tag; bc.Data = bd as LauncherElementData; if (bc.Data == null) { return; } ShowPopup(bb, WrapInCard(new UIElement[] { CreateSliderRow(GetAppSettings().Translate("透明度", GetCurrentLanguage()), TextStyles.ClampPercent(bc.Data.TextOpacity), 0.0, 100.0, "0.#", new Action<double>(bc.ApplyOpacity)) })); }
        /// <summary>
        /// A line spacing of 0 or less is shown as 1.2.
        /// </summary>
        private void ShowSpacingPopup(FrameworkElement ba, UIElement bb) { SpacingPopupContext bc = new SpacingPopupContext { Owner = this }; bc.Element = ba; object? bd = bc.Element.Tag; bc.Data = bd as LauncherElementData; if (bc.Data == null) { return; } ShowPopup(bb, WrapInCard(new UIElement[] { CreateSliderRow(GetAppSettings().Translate("字间距", GetCurrentLanguage()), bc.Data.TextLetterSpacing, -20.0, 80.0, "0.#", new Action<double>(bc.ApplyLetterSpacing)), CreateSliderRow(GetAppSettings().Translate("行间距", GetCurrentLanguage()), (bc.Data.TextLineSpacing <= 0.0) ? 1.2 : bc.Data.TextLineSpacing, 0.8, 3.0, "0.00", new Action<double>(bc.ApplyLineSpacing)) })); }
        private void ShowArrangePopup(FrameworkElement ba, UIElement bb) { ArrangePopupContext bc = new ArrangePopupContext(); bc.Owner = this; bc.Element = ba; if (bc.Element.Tag is not LauncherElementData) return; ShowPopup(bb, WrapInCard(new UIElement[] { CreateMenuButton(GetAppSettings().Translate("水平翻转", GetCurrentLanguage()), new Action(bc.FlipHorizontal)), CreateMenuButton(GetAppSettings().Translate("垂直翻转", GetCurrentLanguage()), new Action(bc.FlipVertical)) })); }
        private Button CreateMenuButton(string ba, Action bb) { MenuButtonContext bc = new MenuButtonContext { ClickAction = bb }; bc.Owner = this; Button bd = new Button { Content = ba }; bd.Height = 28.0; bd.Margin = new Thickness(0.0, 0.0, 0.0, 7.0); bd.Padding = new Thickness(10.0, 0.0, 10.0, 0.0); bd.HorizontalContentAlignment = HorizontalAlignment.Left; bd.Background = Brushes.White; bd.Foreground = new SolidColorBrush(Color.FromRgb(26, 28, 34)); bd.BorderBrush = new SolidColorBrush(Color.FromRgb(218, 222, 230)); bd.FontSize = 12.0; bd.FontWeight = FontWeights.SemiBold; bd.Click += bc.OnClick; return bd; }
        /// <summary>
        /// Only elements that pass CanTransform are flipped. The Tag receives a copy, while the
        /// transform is applied from the edited instance.
        /// </summary>
        private void FlipImage(FrameworkElement ba, bool bb) { if (ba.Tag is not LauncherElementData bc || !ImageElementTransformHelper.CanTransform(bc)) return; PushUndoState(); if (bb) { bc.ImageFlipHorizontal = !bc.ImageFlipHorizontal; } else { bc.ImageFlipVertical = !bc.ImageFlipVertical; } ba.Tag = LauncherElementDataExtensions.CloneElementData(bc); ImageElementTransformHelper.ApplyTransform(ba, bc, NormalizeAngle(bc.RotationAngle)); RefreshLayers(); MarkProjectDirty(); }
        /// <summary>
        /// The previous popup is closed first, so at most one context popup is open.
        /// </summary>
        private void ShowPopup(UIElement ba, FrameworkElement bb) { if (ContextPopup != null) { ContextPopup.IsOpen = false; } ContextPopup = new Popup { PlacementTarget = ba, Placement = PlacementMode.Bottom, StaysOpen = false, AllowsTransparency = true, PopupAnimation = PopupAnimation.Fade, Child = bb }; ContextPopup.IsOpen = true; }
        private static Border WrapInCard(params UIElement[] children) { StackPanel ba = new StackPanel { Width = 190.0 }; foreach (UIElement bd in children) ba.Children.Add(bd); Border bc = new Border { Margin = new Thickness(0.0, 6.0, 0.0, 0.0), Padding = new Thickness(12.0, 10.0, 12.0, 10.0), CornerRadius = new CornerRadius(9.0), Background = Brushes.White, BorderBrush = new SolidColorBrush(Color.FromRgb(224, 226, 232)), BorderThickness = new Thickness(1.0) }; bc.Child = ba; bc.Effect = new DropShadowEffect { BlurRadius = 18.0, ShadowDepth = 4.0, Opacity = 0.18, Color = Colors.Black }; return bc; }
        /// <summary>
        /// The starting value is clamped into the slider range, so the box never shows an
        /// out-of-range number.
        /// </summary>
        private FrameworkElement CreateSliderRow(string ba, double bb, double bc, double bd, string be, Action<double> bf) { SliderRowContext bg = new SliderRowContext { Minimum = bc, Maximum = bd, Format = be, Callback = bf }; Slider bh = new Slider { Minimum = bg.Minimum, Maximum = bg.Maximum, Value = Math.Clamp(bb, bg.Minimum, bg.Maximum), Width = 124.0, VerticalAlignment = VerticalAlignment.Center }; bg.Slider = bh; TextBox bj = new TextBox { Text = bg.Slider.Value.ToString(bg.Format) }; bj.Width = 42.0; bj.Height = 30.0; bj.Margin = new Thickness(8.0, 0.0, 0.0, 0.0); bj.Padding = new Thickness(4.0, 0.0, 4.0, 0.0); bj.TextAlignment = TextAlignment.Center; bj.VerticalContentAlignment = VerticalAlignment.Center; bj.Background = Brushes.White; bj.Foreground = Brushes.Black; bj.BorderBrush = new SolidColorBrush(Color.FromRgb(218, 222, 230)); bg.ValueBox = bj; bg.Slider.ValueChanged += bg.OnValueChanged; bg.ValueBox.LostFocus += bg.OnTextLostFocus; bg.ValueBox.KeyDown += bg.OnTextKeyDown; StackPanel bm = new StackPanel { Margin = new Thickness(0.0, 0.0, 0.0, 10.0) }; bm.Children.Add(new TextBlock { Text = ba, Foreground = new SolidColorBrush(Color.FromRgb(32, 35, 42)), FontSize = 12.0, Margin = new Thickness(0.0, 0.0, 0.0, 6.0) }); bm.Children.Add(new StackPanel { Orientation = Orientation.Horizontal, Children = { bg.Slider, bg.ValueBox } }); return bm; }
        private void RenderAndRefresh(FrameworkElement ba, LauncherElementData bb) { RenderElement(ba, bb); RefreshLayers(); MarkProjectDirty(); }
        /// <summary>
        /// Only Return commits. Clearing focus ends the edit, and Handled stops the key reaching
        /// other handlers.
        /// </summary>
        private void OnEditorKeyDown(object ba, KeyEventArgs bb) { if (bb.Key != Key.Return) return; CommitTextEdit(); Keyboard.ClearFocus(); bb.Handled = true; }
        private void OnEditorLostFocus(object ba, RoutedEventArgs bb) { CommitTextEdit(); }
        /// <summary>
        /// Despite its name, this applies the canvas size boxes. Input is parsed with the invariant
        /// culture, so "1,5" is rejected. Zero, negative or unparseable values restore the boxes
        /// from the current size. Accepted values are raised to at least 10, so "5" becomes 10.
        /// </summary>
        private void CommitTextEdit() { if (isGridVisible || CanvasWidthBox == null || CanvasHeightBox == null) return; double ba; double bb; if (!TryParsePositive(CanvasWidthBox, out ba) || !TryParsePositive(CanvasHeightBox, out bb)) { UpdateSizeInputs(); return; } ba = Math.Max(10.0, ba); bb = Math.Max(10.0, bb); if (IsSelectionMode()) { SetCurrentSize(StringTable.Bo(), ba, bb, 0.0, 0.0); SetCanvasSize(ba, bb); UpdateSizeInputs(); return; } FrameworkElement? bc = DesignCanvas.Children.OfType<FrameworkElement>().FirstOrDefault(IsBackgroundElement); if (bc != null && bc.Tag is LauncherElementData bd) { bd.Width = ba; bd.Height = bb; bc.Tag = LauncherElementDataExtensions.CloneElementData(bd); PlaceElement(bc, bd.X, bd.Y, bd.Width, bd.Height, 10.0, 10.0); ApplyCanvasLayout(Canvas.GetLeft(bc), Canvas.GetTop(bc), bc.Width, bc.Height); UpdateElementClips(); return; } SetCurrentSize(StringTable.Wz(), ba, bb, GetCurrentOffsetX(), GetCurrentOffsetY()); UpdateSizeInputs(); }
        private static bool TryParsePositive(TextBox ba, out double bb) { return double.TryParse(ba.Text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out bb) && bb > 0.0; }
        /// <summary>
        /// Walks up the visual tree, so clicks on inner parts of the inline editor also count.
        /// </summary>
        private static bool IsInsideTextEditor(DependencyObject ba) { for (DependencyObject? bb = ba; bb != null; bb = VisualTreeHelper.GetParent(bb)) { if (bb is TextBox bc && bc.Tag is string bd && bd == "_LAUNCH_EDITOR_INTERNAL_TEXT_INPUT_") { return true; } } return false; }
        /// <summary>
        /// Only a Border holding a Text element can be edited. Clicking the border already being
        /// edited just refocuses it. Any other active edit is committed first, so only one editor
        /// exists at a time.
        /// </summary>
        private void BeginTextEdit(FrameworkElement ba) { TextEditContext bd = new TextEditContext { Owner = this }; bd.TargetBorder = ba as Border; if (bd.TargetBorder == null) return; bd.Data = ba.Tag as LauncherElementData; if (bd.Data == null || bd.Data.Type != LauncherElementType.Text) return; if (EditingTextBox != null) { if (EditingBorder == bd.TargetBorder) { EditingTextBox.Focus(); return; } CommitActiveEdit(); } ExitResizeMode(); bd.OriginalText = bd.Data.Text ?? string.Empty; double clz = ((bd.Data.FontSize <= 0.0) ? 24.0 : bd.Data.FontSize); var cma = BlurEffectApplier.ResolveFontStyle(bd.Data.FontStyleKey ?? "normal"); Brush cmb = TextStyles.GetTextBrush(bd.Data); Brush cmc = ControlFactory.TryParseBrush((bd.Data.Foreground ?? "#FF101010"), Brushes.White); TextBox bh = new TextBox { Tag = "_LAUNCH_EDITOR_INTERNAL_TEXT_INPUT_" }; bh.Text = bd.OriginalText; bh.Width = ba.Width; bh.Height = ba.Height; bh.MinHeight = 0.0; bh.Margin = new Thickness(0.0); bh.Padding = new Thickness(0.0, Math.Max(2.0, clz * 0.16), 0.0, Math.Max(4.0, clz * 0.22)); bh.FontFamily = new FontFamily(string.IsNullOrWhiteSpace(bd.Data.FontFamily) ? "Microsoft YaHei UI" : bd.Data.FontFamily); bh.FontSize = clz; bh.FontWeight = cma.Item1; bh.FontStyle = cma.Item2; bh.Foreground = cmb; bh.Background = Brushes.Transparent; bh.BorderBrush = Brushes.Transparent; bh.BorderThickness = new Thickness(0.0); bh.CaretBrush = cmc; bh.AcceptsReturn = true; bh.AcceptsTab = false; bh.TextWrapping = TextWrapping.Wrap; bh.VerticalContentAlignment = VerticalAlignment.Top; bh.HorizontalContentAlignment = HorizontalAlignment.Stretch; bh.TextAlignment = TextStyles.ToTextAlignment(bd.Data.TextAlignment); bh.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden; bh.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden; bh.Cursor = Cursors.IBeam; bh.Focusable = true; bh.IsHitTestVisible = true; bh.Opacity = TextStyles.ClampPercent(bd.Data.TextOpacity) / 100.0; bd.Editor = bh; TextStyles.ApplyTextDecoration(bd.Editor, bd.Data.TextDecorationStyle); bd.Committed = false; bd.Editor.TextChanged += bd.OnTextChanged; bd.Editor.LostKeyboardFocus += bd.OnLostKeyboardFocus; bd.Editor.KeyDown += bd.OnKeyDown; EditingBorder = bd.TargetBorder; EditingTextBox = bd.Editor; EditingElement = bd.Data; EditingOriginalText = bd.OriginalText; bd.TargetBorder.Child = bd.Editor; bd.FitToText(); bd.Editor.Focus(); Keyboard.Focus(bd.Editor); bd.Editor.CaretIndex = bd.Editor.Text.Length; }
        /// <summary>
        /// isCommitting stops a nested call. Clearing the edit or re-rendering can move focus, and
        /// the focus handlers call back in here. The fields are copied to locals first because
        /// ClearActiveEdit nulls them. Returns false when no edit is active.
        /// </summary>
        private bool CommitActiveEdit() { if (isCommitting || EditingBorder == null || EditingTextBox == null || EditingElement == null) return false; Border ba = EditingBorder; TextBox bb = EditingTextBox; LauncherElementData bc = EditingElement; isCommitting = true; try { bc.Text = bb.Text; ClearActiveEdit(); BlurEffectApplier.Apply(ba, bc); BuildDetails(ba); return true; } finally { isCommitting = false; } }
        private void ClearActiveEdit() { EditingBorder = null; EditingTextBox = null; EditingElement = null; EditingOriginalText = null; }
        private EditorSnapshot CaptureProjectState() { LauncherProjectFile ba = elementBuilder.BuildProject(layoutEngine, updateConfig, true); return SerializeSnapshot(ba); }
        private EditorSnapshot SerializeSnapshot(LauncherProjectFile ba) { return new EditorSnapshot(JsonSerializer.Serialize(ba, jsonOptions), CollectElementIds(), GetSelectedElementId(), null, null); }
        /// <summary>
        /// Left and Top come from the supplied rectangle, but Width and Height come from the
        /// element data. Entries whose Tag is not element data are skipped.
        /// </summary>
        private EditorSnapshot CaptureLayout(IReadOnlyDictionary<FrameworkElement, Rect> ba) { ElementBounds[] bb = ba.Where((KeyValuePair<FrameworkElement, Rect> entry) => entry.Key.Tag is LauncherElementData).Select((KeyValuePair<FrameworkElement, Rect> entry) => new ElementBounds { ElementId = ((LauncherElementData)entry.Key.Tag).ElementId, Left = entry.Value.Left, Top = entry.Value.Top, Width = ((LauncherElementData)entry.Key.Tag).Width, Height = ((LauncherElementData)entry.Key.Tag).Height }).ToArray(); return new EditorSnapshot(null, CollectElementIds(), GetSelectedElementId(), bb, null); }
        /// <summary>
        /// New ElementBounds objects are built, so changes to the returned entries do not reach the
        /// source array's entries.
        /// </summary>
        private static EditorSnapshot CloneBounds(EditorSnapshot ba) { ElementBounds[]? bb = ba.Bounds?.Select((ElementBounds item) => new ElementBounds { ElementId = item.ElementId, Left = item.Left, Top = item.Top, Width = item.Width, Height = item.Height }).ToArray(); EditorSnapshot bc = ba; bc.Bounds = bb; return bc; }
        /// <summary>
        /// Without a usable ElementId, no state entry is recorded, and PushSnapshot ignores the
        /// result.
        /// </summary>
        private EditorSnapshot CaptureElementStyle(FrameworkElement ba, bool bb, bool bc, bool bd, bool be) { if (ba.Tag is not LauncherElementData bf || string.IsNullOrWhiteSpace(bf.ElementId)) return new EditorSnapshot(null, CollectElementIds(), GetSelectedElementId(), null, null); ElementStateEntry[] bg = { new ElementStateEntry(bf.ElementId, bb, bc, bd, be) }; return new EditorSnapshot(null, CollectElementIds(), GetSelectedElementId(), null, bg); }
        /// <summary>
        /// New ElementStateEntry objects are built, so the returned array shares no entries with
        /// the source.
        /// </summary>
        private static EditorSnapshot CloneElementStates(EditorSnapshot ba) { ElementStateEntry[]? bb = ba.ElementStates?.Select((ElementStateEntry item) => new ElementStateEntry(item.ElementId, item.IsHidden, item.IsLocked, item.NextHidden, item.NextLocked)).ToArray(); EditorSnapshot bc = ba; bc.ElementStates = bb; return bc; }
        /// <summary>
        /// Snapshots with neither bounds nor element states are dropped. That includes those from
        /// SerializeSnapshot and CaptureElementStyle's no-id case. Any push clears the redo stack.
        /// </summary>
        private void PushSnapshot(EditorSnapshot ba) { if ((ba.Bounds == null || ba.Bounds.Length == 0) && (ba.ElementStates == null || ba.ElementStates.Length == 0)) return; undoStack.Push(ba); redoStack.Clear(); UpdateHistoryButtons(); }
        /// <summary>
        /// Blank ids are skipped and duplicates are removed with ordinal comparison, so ids
        /// differing only in case stay separate.
        /// </summary>
        private string[] CollectElementIds() { return selectedElements.Select((FrameworkElement element) => element.Tag as LauncherElementData).Where((LauncherElementData? data) => data != null && !string.IsNullOrWhiteSpace(data.ElementId)).Select((LauncherElementData? data) => data!.ElementId).Distinct(StringComparer.Ordinal).ToArray(); }
        private string? GetSelectedElementId() { LauncherElementData? ba = SelectedElement?.Tag as LauncherElementData; return ba?.ElementId; }
    }
}
