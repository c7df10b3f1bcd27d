/*
 * Renders a text element's data into the child of its canvas `Border`, trying an animated visual
 * first, then a Skia bitmap, and otherwise a WPF `TextBlock`, which is drawn through a gradient
 * mask when the brush is a gradient. Before any rendering, `EnsureMinimumTextBounds` enlarges the
 * stored and on-screen size so that every line fits, and the grown data is cloned into the
 * border's `Tag`. Font weight and style come from one string key, and blur is clamped and shared
 * by the plain and gradient paths. The global alias lets any file in the project refer to this
 * class as `BlurEffectApplier`.
 */
global using BlurEffectApplier = LauncherEditor.TextVisualHelper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace LauncherEditor;

public static class TextVisualHelper
{
    /// <summary>
    /// The bounds are grown before the data is cloned into `Tag`, so the stored copy carries the
    /// enlarged size; the motion visual is checked first and takes precedence over the Skia path.
    /// </summary>
    public static void Apply(Border border, LauncherElementData data)
    {
        EnsureMinimumTextBounds(border, data);
        border.Tag = data.CloneElementData();
        border.Background = Brushes.Transparent;
        if (TextMotionVisualFactory.ShouldUse(data))
        {
            border.Child = TextMotionVisualFactory.Create(data);
            return;
        }

        // For strong effects Skia draws both the glyphs and the effect in one bitmap.
        if (SkiaTextEffectRenderer.IsEnabled(data))
        {
            border.Child = new Image
            {
                Source = SkiaTextEffectRenderer.CreateImageSource(data),
                Stretch = Stretch.Fill,
                SnapsToDevicePixels = true
            };
            return;
        }

        var font = ResolveFontStyle(data.FontStyleKey ?? "Regular");
        // A `Border` whose width is unset or zero falls back to the data width. Zero or negative
        // font sizes become 24, and opacity is divided by 100, so a stored 100 gives 1.0.
        var text = new TextBlock
        {
            Text = TextFormattingHelper.ApplyCase(data.Text, data.TextCaseMode),
            Width = double.IsNaN(border.Width) || border.Width <= 0 ? data.Width : border.Width,
            FontSize = data.FontSize <= 0 ? 24 : data.FontSize,
            FontFamily = new FontFamily(string.IsNullOrWhiteSpace(data.FontFamily) ? "Arial" : data.FontFamily),
            FontWeight = font.weight,
            FontStyle = font.style,
            Foreground = TextFormattingHelper.CreateTextBrush(data),
            TextAlignment = TextFormattingHelper.ParseTextAlignment(data.TextAlignment),
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Top,
            TextWrapping = TextWrapping.Wrap,
            Opacity = TextFormattingHelper.ResolveOpacity(data.TextOpacity) / 100.0,
            LineHeight = (data.FontSize <= 0 ? 24 : data.FontSize) * TextFormattingHelper.ResolveSafeLineSpacing(data.TextLineSpacing),
            LineStackingStrategy = LineStackingStrategy.BlockLineHeight
        };
        TextFormattingHelper.ApplyDecorations(text, data.TextDecorationStyle);

        ApplyBlur(text, data.TextBlurRadius);
        border.Child = TextFormattingHelper.UsesGradientText(data)
            ? CreateGradientTextVisual(text, data, border.Width, border.Height)
            : text;
    }


    /// <summary>
    /// Radii of 0.1 or less remove any existing effect by setting it to null; larger values are
    /// capped at 40, so 55 gives 40.
    /// </summary>
    public static void ApplyBlur(UIElement element, double blurRadius)
    {
        element.Effect = blurRadius > 0.1 ? new BlurEffect { Radius = Math.Clamp(blurRadius, 0, 40), KernelType = KernelType.Gaussian } : null;
    }

    // Grows the logical text bounds from the actual WPF measurement whenever the typed text needs more space.
    public static void EnsureMinimumTextBounds(Border border, LauncherElementData data)
    {
        // Sizes are only ever raised here, never lowered, so deleting text leaves the element at
        // its larger size.
        if (data.Type != LauncherElementType.Text) return;
        var fontSize = data.FontSize <= 0 ? 24 : data.FontSize;
        var safeLineSpacing = TextFormattingHelper.ResolveSafeLineSpacing(data.TextLineSpacing);
        var lines = (data.Text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
        var lineCount = Math.Max(1, lines.Length);

        // Extra bottom bleed, based on the current font size.
        var descenderBleed = Math.Max(18, fontSize * 0.50);
        // Each line gets at least 1.28 times the font size. For example, 24 pt, 2 lines and a
        // resolved spacing of 1.2 give max(28.8, 30.72) × 2 + max(18, 12) = 79.44, which rounds up
        // to 80.
        var measuredHeight = Math.Ceiling(Math.Max(fontSize * safeLineSpacing, fontSize * 1.28) * lineCount + descenderBleed);
        var measuredWidth = MeasureMaxLineWidth(data, lines);

        // Horizontal safety margin proportional to the font size.
        var measuredWidthWithSideBleed = Math.Ceiling(measuredWidth + Math.Max(16, fontSize * 0.35));

        // For curved text, the extra height is the sagitta r(1 − cos(half the sweep)) of the arc,
        // where the sweep is the text width divided by the radius, plus 0.35 of the font size.
        if (Math.Abs(data.TextEffectCurve) > 0.1)
        {
            var radius = TextCurveGeometryHelper.ResolveRadius(Math.Max(measuredWidth, fontSize), data.TextEffectCurve, fontSize);
            var halfSweep = Math.Max(measuredWidth, fontSize) / radius / 2;
            var arcDepth = radius * (1 - Math.Cos(halfSweep));
            measuredHeight = Math.Ceiling(measuredHeight + arcDepth + fontSize * 0.35);
        }

        if (data.Width < measuredWidthWithSideBleed) data.Width = measuredWidthWithSideBleed;
        if (data.Height < measuredHeight) data.Height = measuredHeight;
        // A NaN width or height on the `Border` means it has not been sized yet, so it is always
        // replaced with the measured value.
        if (double.IsNaN(border.Width) || border.Width < measuredWidthWithSideBleed) border.Width = measuredWidthWithSideBleed;
        if (double.IsNaN(border.Height) || border.Height < measuredHeight) border.Height = measuredHeight;
    }

    private static double MeasureMaxLineWidth(LauncherElementData data, string[] lines)
    {
        var fontSize = data.FontSize <= 0 ? 24 : data.FontSize;
        var font = ResolveFontStyle(data.FontStyleKey ?? "Regular");
        var maxWidth = 0.0;
        foreach (var line in lines)
        {
            // An empty line is measured as a single space so that it still has a width. The line
            // is measured with the same case transform that the display uses.
            var measure = new TextBlock
            {
                Text = string.IsNullOrEmpty(line) ? " " : TextFormattingHelper.ApplyCase(line, data.TextCaseMode),
                FontSize = fontSize,
                FontFamily = new FontFamily(string.IsNullOrWhiteSpace(data.FontFamily) ? "Arial" : data.FontFamily),
                FontWeight = font.weight,
                FontStyle = font.style,
                TextWrapping = TextWrapping.Wrap
            };
            // Measuring against infinite space keeps each line on one row despite
            // `TextWrapping.Wrap`, so the result is the line's natural width.
            measure.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            maxWidth = Math.Max(maxWidth, measure.DesiredSize.Width);
        }
        return maxWidth;
    }
    /// <summary>
    /// Draws the gradient as the background of a `Border` and cuts it to the shape of the glyphs
    /// with an opacity mask. Only the mask's alpha matters, so its black foreground just marks
    /// where the gradient shows through.
    /// </summary>
    private static FrameworkElement CreateGradientTextVisual(TextBlock maskText, LauncherElementData data, double width, double height)
    {
        var resolvedWidth = double.IsNaN(width) || width <= 0 ? data.Width : width;
        var resolvedHeight = double.IsNaN(height) || height <= 0 ? data.Height : height;
        var mask = new TextBlock
        {
            Text = maskText.Text,
            Width = maskText.Width,
            FontSize = maskText.FontSize,
            FontFamily = maskText.FontFamily,
            FontWeight = maskText.FontWeight,
            FontStyle = maskText.FontStyle,
            TextAlignment = maskText.TextAlignment,
            HorizontalAlignment = maskText.HorizontalAlignment,
            VerticalAlignment = maskText.VerticalAlignment,
            TextWrapping = maskText.TextWrapping,
            LineHeight = maskText.LineHeight,
            LineStackingStrategy = maskText.LineStackingStrategy,
            Foreground = Brushes.Black
        };
        TextFormattingHelper.ApplyDecorations(mask, data.TextDecorationStyle);

        var gradientLayer = new Border
        {
            Width = resolvedWidth,
            Height = resolvedHeight,
            Background = TextFormattingHelper.CreateTextBrush(data),
            Opacity = TextFormattingHelper.ResolveOpacity(data.TextOpacity) / 100.0
        };
        // `Stretch.None` with top-left alignment keeps the mask at its laid-out size and position,
        // so the glyphs line up with the text layout instead of being scaled to the layer.
        gradientLayer.OpacityMask = new VisualBrush
        {
            Visual = mask,
            Stretch = Stretch.None,
            AlignmentX = AlignmentX.Left,
            AlignmentY = AlignmentY.Top
        };
        ApplyBlur(gradientLayer, data.TextBlurRadius);
        return gradientLayer;
    }


    /// <summary>
    /// Matching is exact and case-sensitive; any other key, including "Regular", gives normal
    /// weight and normal style.
    /// </summary>
    public static (FontWeight weight, FontStyle style) ResolveFontStyle(string key)
    {
        return key switch
        {
            "Bold" => (FontWeights.Bold, FontStyles.Normal),
            "Italic" => (FontWeights.Normal, FontStyles.Italic),
            "BoldItalic" => (FontWeights.Bold, FontStyles.Italic),
            _ => (FontWeights.Normal, FontStyles.Normal)
        };
    }

}
