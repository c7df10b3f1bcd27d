/*
 * Manages the single export frame on the editor canvas: it creates or recreates the frame element,
 * builds its property editors, and turns its stored LauncherElementData into WPF brushes and
 * border thickness. AddFrame replaces every existing frame with one new element, keeping the old
 * size and position when there was one, and then syncs the window's export size and clipping. All
 * editor callbacks go through UpdateFrame, which may record undo state, changes the data object
 * held in the element's Tag, and repaints it with RefreshPreview. The Normalize methods map stored
 * strings onto the constants case-insensitively and infer a style from the colors when no explicit
 * style matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LauncherEditor;

public sealed class ExportFrameTool
{
    /// <summary>
    /// ModeNone and BorderNone share the value "None", so a stored "None" reads the same for mode
    /// and border style.
    /// </summary>
    public const string ModeNone = "None";
    public const string ModeFrame = "Frame";
    public const string FillTransparent = "Transparent";
    public const string FillSolid = "Solid";
    public const string FillGradient = "Gradient";
    public const string BorderNone = "None";
    public const string BorderSolid = "Solid";
    public const string BorderGradient = "Gradient";

    private readonly MainWindow _window;
    private readonly LauncherProjectService _projectService;

    public ExportFrameTool(MainWindow window, LauncherProjectService projectService)
    {
        _window = window;
        _projectService = projectService;
    }

    public void AddFrame()
    {
        // Undo state is recorded before any canvas change, so the removal and reinsertion below
        // both happen after the snapshot.
        _window.RememberStateForUndo();

        // Only the first frame's data is kept, and the loop below removes every frame element, so
        // duplicate frames collapse into one.
        var existing = _window.EditorCanvas.Children.OfType<FrameworkElement>()
            .FirstOrDefault(MainWindow.IsArtboardFrameElement);
        var existingData = existing?.Tag as LauncherElementData;

        // ToList copies the matches first, because removing from Children while enumerating it
        // directly would invalidate the enumeration.
        foreach (var child in _window.EditorCanvas.Children.OfType<FrameworkElement>().Where(MainWindow.IsArtboardFrameElement).ToList())
        {
            _window.EditorCanvas.Children.Remove(child);
        }

        // Size falls back to the window's current export size when there is no previous frame or
        // its stored size is zero or negative.
        var width = existingData != null && existingData.Width > 0
            ? existingData.Width
            : _window.CurrentExportWidth;
        var height = existingData != null && existingData.Height > 0
            ? existingData.Height
            : _window.CurrentExportHeight;
        // A previous frame's position is reused as-is; otherwise the frame is centered and clamped
        // at 0, e.g. canvas width 1200 and width 900 give left 150, while a frame wider than the
        // canvas starts at 0.
        var left = existingData != null
            ? existingData.X
            : Math.Max(0, (_window.EditorCanvas.Width - width) / 2);
        var top = existingData != null
            ? existingData.Y
            : Math.Max(0, (_window.EditorCanvas.Height - height) / 2);

        // A new frame has a transparent fill and a 2-pixel solid border in "#5EB9FF".
        var data = new LauncherElementData
        {
            Type = LauncherElementType.Background,
            Text = "ExportFrame",
            FrameMode = ModeFrame,
            FrameFillStyle = FillTransparent,
            FrameBorderStyle = BorderSolid,
            Background = "#00000000",
            BackgroundSecondary = null,
            Foreground = "#5EB9FF",
            BackgroundOpacity = 1,
            FrameBorderThickness = 2,
            X = left,
            Y = top,
            Width = width,
            Height = height
        };

        var element = _projectService.CreateEditorElement(data);
        // Inserting at index 0 puts the frame first among the canvas children, so with equal
        // z-index it renders beneath the other elements.
        _window.EditorCanvas.Children.Insert(0, element);
        _window.SelectElement(element);
        _window.SetCurrentExportSizeFromFrame(data.X, data.Y, data.Width, data.Height);
        _window.RefreshArtboardClipping();
        _window.ApplyCommonPropertyPanel(_window.Texts.T("ExportFrame", _window.EditorLanguage), LauncherElementType.Background);
    }

    public void EnsureFrame()
    {
        // EnsureFrame does nothing if any frame exists; otherwise AddFrame records undo, creates
        // the frame and selects it.
        if (_window.EditorCanvas.Children.OfType<FrameworkElement>().Any(MainWindow.IsArtboardFrameElement))
        {
            return;
        }

        AddFrame();
    }

    public void AddFrameProperties(StackPanel panel, FrameworkElement element, LauncherElementData data)
    {
        var content = new StackPanel();
        // The boxes show 900 by 600 when the stored size is not positive.
        var widthBox = UiFactory.NumberBox(data.Width > 0 ? data.Width : 900);
        var heightBox = UiFactory.NumberBox(data.Height > 0 ? data.Height : 600);
        var apply = UiFactory.PrimaryButton(_window.Texts.T("CreateOrUpdateFrame", _window.EditorLanguage));
        apply.Width = 240;
        apply.HorizontalAlignment = HorizontalAlignment.Stretch;
        apply.Click += (_, _) =>
        {
            UpdateFrame(element, frame =>
            {
                // Unreadable input falls back to the current size (or 900/600), then the result is
                // clamped to at least 10, so entering 5 gives 10.
                frame.Width = Math.Max(10, UiFactory.ReadDouble(widthBox, frame.Width > 0 ? frame.Width : 900));
                frame.Height = Math.Max(10, UiFactory.ReadDouble(heightBox, frame.Height > 0 ? frame.Height : 600));
            });
            // UpdateFrame only changes the data, so the geometry must be pushed onto the element
            // before the export size is read back from it.
            ApplyFrameGeometry(element);
            _window.SetCurrentExportSizeFromFrame(Canvas.GetLeft(element), Canvas.GetTop(element), element.Width, element.Height);
            _window.RefreshArtboardClipping();
            _window.PositionResizeHandles();
            // The panel is rebuilt so the boxes show the clamped values.
            RefreshFrameEditor(element);
        };

        content.Children.Add(UiFactory.Label(_window.Texts.T("LauncherWidth", _window.EditorLanguage)));
        content.Children.Add(widthBox);
        content.Children.Add(UiFactory.Label(_window.Texts.T("LauncherHeight", _window.EditorLanguage)));
        content.Children.Add(heightBox);
        content.Children.Add(apply);
        AddFrameModeEditors(content, element, data);
        AddNoneModeEditors(content);
        panel.Children.Add(UiFactory.SectionBox(_window.Texts.T("LauncherFrame", _window.EditorLanguage), new UIElement[] { content }));
    }

    private void AddFrameModeEditors(StackPanel panel, FrameworkElement element, LauncherElementData data)
    {
        var borderStyleBox = UiFactory.CompactComboBox(240);
        borderStyleBox.Items.Add(_window.Texts.T("BorderStyleNone", _window.EditorLanguage));
        borderStyleBox.Items.Add(_window.Texts.T("BorderStyleSolid", _window.EditorLanguage));
        borderStyleBox.Items.Add(_window.Texts.T("BorderStyleGradient", _window.EditorLanguage));
        // The index mapping must match the item order above: 0 None, 1 Solid, 2 Gradient.
        borderStyleBox.SelectedIndex = NormalizeBorderStyle(data) switch
        {
            BorderSolid => 1,
            BorderGradient => 2,
            _ => 0
        };
        borderStyleBox.SelectionChanged += (_, _) =>
        {
            UpdateFrame(element, frame =>
            {
                frame.FrameMode = ModeFrame;
                frame.FrameBorderStyle = borderStyleBox.SelectedIndex switch
                {
                    1 => BorderSolid,
                    2 => BorderGradient,
                    _ => BorderNone
                };
                // Switching to a visible border fills a missing thickness and colors with the same
                // defaults AddFrame uses.
                if (frame.FrameBorderStyle != BorderNone)
                {
                    frame.FrameBorderThickness = frame.FrameBorderThickness <= 0 ? 2 : frame.FrameBorderThickness;
                    frame.Foreground = string.IsNullOrWhiteSpace(frame.Foreground) ? "#5EB9FF" : frame.Foreground;
                    if (frame.FrameBorderStyle == BorderGradient && string.IsNullOrWhiteSpace(frame.FrameBorderSecondary))
                    {
                        frame.FrameBorderSecondary = "#A855F7";
                    }
                }
                // Only gradient borders keep a secondary color.
                if (frame.FrameBorderStyle != BorderGradient)
                {
                    frame.FrameBorderSecondary = null;
                }
            });
            // The panel is rebuilt because the thickness and color editors below exist only for
            // some styles, and they are chosen from the data as it was when the panel was built.
            RefreshFrameEditor(element);
        };

        panel.Children.Add(UiFactory.Label(_window.Texts.T("ArtboardBorder", _window.EditorLanguage)));
        panel.Children.Add(borderStyleBox);
        if (NormalizeBorderStyle(data) != BorderNone)
        {
            var borderBox = UiFactory.NumberBox(data.FrameBorderThickness <= 0 ? 2 : data.FrameBorderThickness);
            // TextChanged fires on every keystroke, so remember is false to avoid one undo entry
            // per character.
            borderBox.TextChanged += (_, _) => UpdateFrame(element, frame =>
            {
                frame.FrameMode = ModeFrame;
                // Negative values clamp to 0; unreadable text falls back to the current thickness,
                // or 2 if that is not positive.
                frame.FrameBorderThickness = Math.Max(0, UiFactory.ReadDouble(borderBox, frame.FrameBorderThickness <= 0 ? 2 : frame.FrameBorderThickness));
                RefreshPreview(element, frame);
            }, remember: false);

            panel.Children.Add(UiFactory.Label(_window.Texts.T("BorderThickness", _window.EditorLanguage)));
            panel.Children.Add(borderBox);
            panel.Children.Add(UiFactory.ColorPicker(_window.Texts.T("BorderPrimaryColor", _window.EditorLanguage), data.Foreground ?? "#5EB9FF", value =>
                UpdateFrame(element, frame =>
                {
                    frame.FrameMode = ModeFrame;
                    frame.Foreground = value;
                })));

            if (NormalizeBorderStyle(data) == BorderGradient)
            {
                panel.Children.Add(UiFactory.ColorPicker(_window.Texts.T("BorderSecondaryColor", _window.EditorLanguage), data.FrameBorderSecondary ?? "#A855F7", value =>
                    UpdateFrame(element, frame =>
                    {
                        frame.FrameMode = ModeFrame;
                        frame.FrameBorderSecondary = value;
                    })));
            }
        }
    }

    private void AddNoneModeEditors(StackPanel panel)
    {
        panel.Children.Add(new TextBlock
        {
            Text = _window.Texts.T("LauncherFrameHint", _window.EditorLanguage),
            Foreground = Brushes.Gainsboro,
            TextWrapping = TextWrapping.Wrap,
            Width = 240
        });
    }

    /// <summary>
    /// Returns a transparent brush unless the mode is Frame. A Gradient fill with no secondary
    /// color falls to the default arm and is transparent, not solid. The casts assume BrushFromHex
    /// yields solid color brushes, and angle 90 runs the gradient top to bottom.
    /// </summary>
    public static Brush CreateFrameBrush(LauncherElementData data)
    {
        if (NormalizeMode(data.FrameMode) != ModeFrame)
        {
            return Brushes.Transparent;
        }

        Brush brush = NormalizeFillStyle(data) switch
        {
            FillGradient when !string.IsNullOrWhiteSpace(data.BackgroundSecondary) => new LinearGradientBrush(
                ((SolidColorBrush)UiFactory.BrushFromHex(data.Background ?? "#1B1B1C", Brushes.Black)).Color,
                ((SolidColorBrush)UiFactory.BrushFromHex(data.BackgroundSecondary, Brushes.Black)).Color,
                90),
            FillSolid => UiFactory.BrushFromHex(data.Background ?? "#1B1B1C", Brushes.Black),
            _ => Brushes.Transparent
        };
        // Frozen brushes, such as the shared Brushes.Transparent, cannot be changed, so a copy is
        // made before Opacity is set.
        if (brush.IsFrozen)
        {
            brush = brush.Clone();
        }
        // An opacity of zero or less becomes 1 and values above 1 clamp to 1: 0.5 stays 0.5, 0
        // gives 1, 3 gives 1.
        brush.Opacity = data.BackgroundOpacity <= 0 ? 1 : Math.Clamp(data.BackgroundOpacity, 0, 1);
        return brush;
    }

    public static Brush CreateFrameBorderBrush(LauncherElementData data)
    {
        if (NormalizeMode(data.FrameMode) != ModeFrame)
        {
            return Brushes.Transparent;
        }

        // The border gradient uses angle 0, running left to right. The shared brushes are returned
        // unmodified, so no clone is needed here.
        return NormalizeBorderStyle(data) switch
        {
            BorderGradient when !string.IsNullOrWhiteSpace(data.FrameBorderSecondary) => new LinearGradientBrush(
                ((SolidColorBrush)UiFactory.BrushFromHex(data.Foreground ?? "#5EB9FF", Brushes.DeepSkyBlue)).Color,
                ((SolidColorBrush)UiFactory.BrushFromHex(data.FrameBorderSecondary, Brushes.MediumPurple)).Color,
                0),
            BorderSolid => UiFactory.BrushFromHex(data.Foreground ?? "#5EB9FF", Brushes.DeepSkyBlue),
            _ => Brushes.Transparent
        };
    }

    public static Thickness CreateFrameBorderThickness(LauncherElementData data)
    {
        // Thickness is 0 unless the mode is Frame and the border style is not None; a stored
        // thickness of zero or less becomes 2.
        return NormalizeMode(data.FrameMode) == ModeFrame && NormalizeBorderStyle(data) != BorderNone
            ? new Thickness(data.FrameBorderThickness <= 0 ? 2 : data.FrameBorderThickness)
            : new Thickness(0);
    }

    public static void RefreshPreview(FrameworkElement element, LauncherElementData data)
    {
        // Only Border elements are repainted; any other element is left untouched.
        if (element is not Border border)
        {
            return;
        }

        // A transparent fill leaves Background null rather than assigning a transparent brush.
        border.Background = NormalizeFillStyle(data) == FillTransparent ? null : CreateFrameBrush(data);
        border.BorderBrush = CreateFrameBorderBrush(data);
        border.BorderThickness = CreateFrameBorderThickness(data);
        border.Opacity = 1;
        // Hit testing is off, so clicks pass through the frame to the elements beneath it.
        border.IsHitTestVisible = false;
    }

    /// <summary>
    /// The data object is changed in place, and nothing happens if the Tag holds no
    /// LauncherElementData.
    /// </summary>
    private void UpdateFrame(FrameworkElement element, Action<LauncherElementData> update, bool remember = true)
    {
        if (element.Tag is not LauncherElementData data)
        {
            return;
        }

        if (remember)
        {
            _window.RememberStateForUndo();
        }

        update(data);
        element.Tag = data;
        RefreshPreview(element, data);
    }

    private void RefreshFrameEditor(FrameworkElement element)
    {
        RefreshPreview(element, (LauncherElementData)element.Tag);
        _window.ApplyCommonPropertyPanel(_window.Texts.T("ExportFrame", _window.EditorLanguage), LauncherElementType.Background);
    }

    private static void ApplyFrameGeometry(FrameworkElement element)
    {
        if (element.Tag is not LauncherElementData data)
        {
            return;
        }

        element.Width = data.Width;
        element.Height = data.Height;
        Canvas.SetLeft(element, data.X);
        Canvas.SetTop(element, data.Y);
    }

    /// <summary>
    /// Only "Frame", in any case, counts as Frame; null and every other value map to None.
    /// </summary>
    public static string NormalizeMode(string? mode)
        => string.Equals(mode, ModeFrame, StringComparison.OrdinalIgnoreCase) ? ModeFrame : ModeNone;

    /// <summary>
    /// An explicit Gradient or Solid wins; anything else, including an explicit "Transparent", is
    /// inferred from the colors, e.g. style "Transparent" with Background "#FF0000" yields Solid.
    /// </summary>
    public static string NormalizeFillStyle(LauncherElementData data)
    {
        if (string.Equals(data.FrameFillStyle, FillGradient, StringComparison.OrdinalIgnoreCase)) return FillGradient;
        if (string.Equals(data.FrameFillStyle, FillSolid, StringComparison.OrdinalIgnoreCase)) return FillSolid;
        if (!string.IsNullOrWhiteSpace(data.BackgroundSecondary)) return FillGradient;
        if (!string.IsNullOrWhiteSpace(data.Background) && !string.Equals(data.Background, "#00000000", StringComparison.OrdinalIgnoreCase)) return FillSolid;
        return FillTransparent;
    }

    /// <summary>
    /// Unlike the fill, an explicit None is honored here. Without an explicit style, a secondary
    /// color means Gradient, and a positive thickness with a visible foreground means Solid.
    /// </summary>
    public static string NormalizeBorderStyle(LauncherElementData data)
    {
        if (string.Equals(data.FrameBorderStyle, BorderGradient, StringComparison.OrdinalIgnoreCase)) return BorderGradient;
        if (string.Equals(data.FrameBorderStyle, BorderSolid, StringComparison.OrdinalIgnoreCase)) return BorderSolid;
        if (string.Equals(data.FrameBorderStyle, BorderNone, StringComparison.OrdinalIgnoreCase)) return BorderNone;
        if (!string.IsNullOrWhiteSpace(data.FrameBorderSecondary)) return BorderGradient;
        if (data.FrameBorderThickness > 0 && !string.IsNullOrWhiteSpace(data.Foreground) && !string.Equals(data.Foreground, "#00000000", StringComparison.OrdinalIgnoreCase)) return BorderSolid;
        return BorderNone;
    }
}
