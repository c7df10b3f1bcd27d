/*
 * Turns a button's stored settings into WPF visuals: a clipping Grid that puts a shape under the
 * button's text, plus helpers that normalise the shape kind and visual source and build brushes.
 * CreateContent and ApplyState both go through CreateShape. CreateShape clamps the border
 * thickness, normalises the kind and builds the fill and border brushes, then passes them to
 * CreateShapeCore. CreateShapeCore draws the three rectangular kinds as a Border and every other
 * kind as a stretched Path. The text layer comes from CreateTextContent, which picks motion
 * output, a rendered image or a plain TextBlock. CreatePreview reuses CreateShapeCore with a fixed
 * stroke and radius.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LauncherEditor;

public static class ButtonShapeVisualFactory
{
    /// <summary>
    /// Values of the visual-source setting; NormalizeVisualSource returns only these two.
    /// </summary>
    public const string SourceShape = "Shape";
    public const string SourceImage = "Image";
    /// <summary>
    /// Mode strings for fill and border; CreateBrush compares them ignoring case, and any mode
    /// other than Gradient yields a solid brush.
    /// </summary>
    public const string ModeSolid = "Solid";
    public const string ModeGradient = "Gradient";

    /// <summary>
    /// Catalogue of shape kinds in offer order. Kind is the canonical spelling that CreateShapeCore
    /// and CreateGeometry match case-sensitively, so a new entry needs a matching case there or it
    /// falls to the square default.
    /// </summary>
    public static IReadOnlyList<ButtonShapePreset> Presets { get; } =
    [
        new ButtonShapePreset("Rectangle", "ButtonShapeRectangle", "ButtonShapeBasic"),
        new ButtonShapePreset("RoundedRectangle", "ButtonShapeRoundedRectangle", "ButtonShapeBasic"),
        new ButtonShapePreset("Ellipse", "ButtonShapeEllipse", "ButtonShapeBasic"),
        new ButtonShapePreset("Triangle", "ButtonShapeTriangle", "ButtonShapeBasic"),
        new ButtonShapePreset("Diamond", "ButtonShapeDiamond", "ButtonShapeBasic"),
        new ButtonShapePreset("Parallelogram", "ButtonShapeParallelogram", "ButtonShapeBasic"),
        new ButtonShapePreset("Trapezoid", "ButtonShapeTrapezoid", "ButtonShapeBasic"),
        new ButtonShapePreset("Pill", "ButtonShapePill", "ButtonShapeBasic"),
        new ButtonShapePreset("CapsuleCut", "ButtonShapeCapsuleCut", "ButtonShapeBasic"),
        new ButtonShapePreset("Pentagon", "ButtonShapePentagon", "ButtonShapePolygon"),
        new ButtonShapePreset("Hexagon", "ButtonShapeHexagon", "ButtonShapePolygon"),
        new ButtonShapePreset("Octagon", "ButtonShapeOctagon", "ButtonShapePolygon"),
        new ButtonShapePreset("Decagon", "ButtonShapeDecagon", "ButtonShapePolygon"),
        new ButtonShapePreset("Star5", "ButtonShapeStar5", "ButtonShapeStar"),
        new ButtonShapePreset("Star8", "ButtonShapeStar8", "ButtonShapeStar"),
        new ButtonShapePreset("Burst", "ButtonShapeBurst", "ButtonShapeStar"),
        new ButtonShapePreset("ArrowRight", "ButtonShapeArrowRight", "ButtonShapeArrow"),
        new ButtonShapePreset("ArrowLeft", "ButtonShapeArrowLeft", "ButtonShapeArrow"),
        new ButtonShapePreset("ArrowUp", "ButtonShapeArrowUp", "ButtonShapeArrow"),
        new ButtonShapePreset("ArrowDown", "ButtonShapeArrowDown", "ButtonShapeArrow"),
        new ButtonShapePreset("DoubleArrow", "ButtonShapeDoubleArrow", "ButtonShapeArrow"),
        new ButtonShapePreset("ChevronRight", "ButtonShapeChevronRight", "ButtonShapeArrow"),
        new ButtonShapePreset("SpeechBubble", "ButtonShapeSpeechBubble", "ButtonShapeBubble"),
        new ButtonShapePreset("RoundSpeechBubble", "ButtonShapeRoundSpeechBubble", "ButtonShapeBubble"),
        new ButtonShapePreset("Cloud", "ButtonShapeCloud", "ButtonShapeBubble"),
        new ButtonShapePreset("Heart", "ButtonShapeHeart", "ButtonShapeSymbol"),
        new ButtonShapePreset("Lightning", "ButtonShapeLightning", "ButtonShapeSymbol"),
        new ButtonShapePreset("Play", "ButtonShapePlay", "ButtonShapeSymbol"),
        new ButtonShapePreset("Shield", "ButtonShapeShield", "ButtonShapeSymbol"),
        new ButtonShapePreset("Bookmark", "ButtonShapeBookmark", "ButtonShapeSymbol"),
        new ButtonShapePreset("Document", "ButtonShapeDocument", "ButtonShapeSymbol"),
        new ButtonShapePreset("Cylinder", "ButtonShapeCylinder", "ButtonShapeSymbol"),
        new ButtonShapePreset("Banner", "ButtonShapeBanner", "ButtonShapeBannerGroup"),
        new ButtonShapePreset("Ribbon", "ButtonShapeRibbon", "ButtonShapeBannerGroup"),
        new ButtonShapePreset("WaveBanner", "ButtonShapeWaveBanner", "ButtonShapeBannerGroup")
    ];

    /// <summary>
    /// The shape is added first so it paints beneath the text, and ClipToBounds keeps strokes and
    /// oversized text from drawing past the button.
    /// </summary>
    public static Grid CreateContent(LauncherElementData data)
    {
        var host = new Grid { ClipToBounds = true };
        host.Children.Add(CreateShape(data));
        host.Children.Add(CreateTextContent(data));
        return host;
    }

    /// <summary>
    /// Passes the kind unchanged, so an unknown kind draws the default square path and not the
    /// RoundedRectangle that NormalizeShapeKind would pick; stroke 1.4 and radius 6 are fixed for
    /// every preview.
    /// </summary>
    public static UIElement CreatePreview(string shapeKind, Brush fill, Brush stroke)
    {
        return CreateShapeCore(shapeKind, fill, stroke, 1.4, 6);
    }

    /// <summary>
    /// Clears the Border's own background, edge and corners so that only the child shape draws the
    /// button, then rebuilds the content. A Grid child with at least two children is emptied and
    /// refilled in place, so the same Grid instance stays attached. Any other child, or no child,
    /// is replaced by a new CreateContent grid.
    /// </summary>
    public static void ApplyState(Border border, LauncherElementData data)
    {
        border.Background = Brushes.Transparent;
        border.BorderBrush = Brushes.Transparent;
        border.BorderThickness = new Thickness(0);
        border.CornerRadius = new CornerRadius(0);

        if (border.Child is Grid host && host.Children.Count >= 2)
        {
            host.Children.Clear();
            host.Children.Add(CreateShape(data));
            host.Children.Add(CreateTextContent(data));
            return;
        }

        border.Child = CreateContent(data);
    }

    /// <summary>
    /// The result is Image when the source string says Image in any case or when useImageBackground
    /// is true; null, empty or any other string gives Shape.
    /// </summary>
    public static string NormalizeVisualSource(string source, bool useImageBackground)
    {
        if (string.Equals(source, SourceImage, System.StringComparison.OrdinalIgnoreCase) ||
            useImageBackground)
        {
            return SourceImage;
        }

        return SourceShape;
    }

    /// <summary>
    /// Returns the preset's own spelling, so "ellipse" becomes "Ellipse". This matters because
    /// CreateShapeCore and CreateGeometry match kinds case-sensitively. Null or unknown kinds give
    /// RoundedRectangle.
    /// </summary>
    public static string NormalizeShapeKind(string shapeKind)
    {
        foreach (var preset in Presets)
        {
            if (string.Equals(preset.Kind, shapeKind, System.StringComparison.OrdinalIgnoreCase))
            {
                return preset.Kind;
            }
        }

        return "RoundedRectangle";
    }

    /// <summary>
    /// The fill is transparent either when the fill mode says so or when the background is stored
    /// as #00000000. Otherwise missing colours fall back to the same values TaoDuLieuMacDinh
    /// writes, and in solid mode a primary colour that fails to parse falls back to DodgerBlue.
    /// </summary>
    public static Brush CreateFillBrush(LauncherElementData data)
    {
        if (string.Equals(data.ButtonFillMode, "Transparent", System.StringComparison.OrdinalIgnoreCase) ||
            string.Equals(data.Background, "#00000000", System.StringComparison.OrdinalIgnoreCase))
        {
            return Brushes.Transparent;
        }

        return CreateBrush(
            data.ButtonFillMode,
            data.Background ?? "#0E8BD8",
            data.BackgroundSecondary ?? "#35B8FF",
            UiFactory.TryParseBrush(data.Background ?? "#0E8BD8", Brushes.DodgerBlue));
    }

    /// <summary>
    /// Unlike the fill, a solid border whose colour fails to parse falls back to Transparent, so a
    /// bad colour leaves the edge unpainted.
    /// </summary>
    public static Brush CreateBorderBrush(LauncherElementData data)
    {
        return CreateBrush(
            data.ButtonBorderMode,
            data.ButtonBorderColor ?? "#0B5F9A",
            data.ButtonBorderSecondary ?? "#6EC7FF",
            UiFactory.TryParseBrush(data.ButtonBorderColor ?? "#0B5F9A", Brushes.Transparent));
    }

    /// <summary>
    /// Thickness is clamped to 0–20, so 25 draws as 20. A value of -3 or 0 gives a transparent
    /// stroke, and the border brush is then never built. Negative corner radii become 0.
    /// </summary>
    private static FrameworkElement CreateShape(LauncherElementData data)
    {
        var thickness = System.Math.Clamp(data.ButtonBorderThickness, 0, 20);
        var stroke = thickness <= 0 ? Brushes.Transparent : CreateBorderBrush(data);
        return CreateShapeCore(
            NormalizeShapeKind(data.ButtonShapeKind),
            CreateFillBrush(data),
            stroke,
            thickness,
            System.Math.Max(0, data.CornerRadius));
    }

    /// <summary>
    /// Rectangle, RoundedRectangle and Pill use a Border so that a corner radius can apply.
    /// Rectangle ignores cornerRadius and Pill always uses 999.
    /// </summary>
    private static FrameworkElement CreateShapeCore(
        string shapeKind,
        Brush fill,
        Brush stroke,
        double strokeThickness,
        double cornerRadius)
    {
        if (shapeKind is "Rectangle" or "RoundedRectangle" or "Pill")
        {
            var border = new Border
            {
                Background = fill,
                BorderBrush = stroke,
                BorderThickness = new Thickness(strokeThickness),
                CornerRadius = shapeKind switch
                {
                    "Rectangle" => new CornerRadius(0),
                    "Pill" => new CornerRadius(999),
                    _ => new CornerRadius(System.Math.Max(0, cornerRadius))
                }
            };
            return border;
        }

        // Path data is drawn in a 0–100 box, and Stretch.Fill scales it to the element's full
        // width and height, so shapes follow the button's aspect ratio. The margin insets the path
        // by half the stroke thickness, so a stroke of 4 gives 2 on each side.
        var path = new Path
        {
            Data = CreateGeometry(shapeKind),
            Fill = fill,
            Stroke = stroke,
            StrokeThickness = strokeThickness,
            Stretch = Stretch.Fill,
            StrokeLineJoin = PenLineJoin.Round,
            StrokeStartLineCap = PenLineCap.Round,
            StrokeEndLineCap = PenLineCap.Round,
            Margin = new Thickness(System.Math.Max(0, strokeThickness / 2))
        };
        return path;
    }

    private static TextBlock CreateTextBlock(LauncherElementData data)
    {
        var text = new TextBlock();
        ApplyText(text, data);
        return text;
    }

    /// <summary>
    /// Output is chosen in priority order: the motion factory's element when it applies, then an
    /// image rendered by SkiaTextEffectRenderer, then a plain TextBlock. Only the last two get
    /// inline motion here.
    /// </summary>
    public static FrameworkElement CreateTextContent(LauncherElementData data)
    {
        if (TextMotionVisualFactory.ShouldUse(data))
        {
            return TextMotionVisualFactory.Create(data);
        }

        if (SkiaTextEffectRenderer.IsEnabled(data))
        {
            // The image scales uniformly within 6-pixel side margins and takes no hit tests, so
            // pointer input goes to the elements beneath it.
            var image = new Image
            {
                Source = SkiaTextEffectRenderer.CreateImageSource(data),
                Stretch = Stretch.Uniform,
                SnapsToDevicePixels = true,
                Margin = new Thickness(6, 0, 6, 0),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                IsHitTestVisible = false
            };
            ApplyInlineMotion(image, data);
            return image;
        }

        var textBlock = CreateTextBlock(data);
        ApplyInlineMotion(textBlock, data);
        return textBlock;
    }

    /// <summary>
    /// Per-glyph motion styles are skipped; for any other style the whole element gets inline
    /// motion.
    /// </summary>
    private static void ApplyInlineMotion(FrameworkElement element, LauncherElementData data)
    {
        if (!TextMotionVisualFactory.IsPerGlyphStyle(data.TextMotionStyle))
        {
            TextMotionRuntimeHelper.ApplyInline(
                element,
                data.TextMotionStyle,
                data.TextMotionSpeed);
        }
    }

    /// <summary>
    /// A blank font family gives Segoe UI, and a size of zero or less gives 16. BoldItalic sets
    /// both weight and italics, and any other key, null included, leaves the missing one normal.
    /// The same TextAlignment value sets both where the block sits and how its lines align.
    /// </summary>
    private static void ApplyText(TextBlock textBlock, LauncherElementData data)
    {
        textBlock.Text = TextFormattingHelper.ApplyCase(data.Text, data.TextCaseMode);
        textBlock.FontFamily = new FontFamily(string.IsNullOrWhiteSpace(data.FontFamily) ? "Segoe UI" : data.FontFamily);
        textBlock.FontSize = data.FontSize <= 0 ? 16 : data.FontSize;
        textBlock.Foreground = TextFormattingHelper.CreateTextBrush(data);
        textBlock.FontWeight = data.FontStyleKey is "Bold" or "BoldItalic" ? FontWeights.Bold : FontWeights.Normal;
        textBlock.FontStyle = data.FontStyleKey is "Italic" or "BoldItalic" ? FontStyles.Italic : FontStyles.Normal;
        textBlock.HorizontalAlignment = ParseHorizontalAlignment(data.TextAlignment);
        textBlock.VerticalAlignment = VerticalAlignment.Center;
        textBlock.TextAlignment = ParseTextAlignment(data.TextAlignment);
        textBlock.TextWrapping = TextWrapping.Wrap;
        textBlock.Margin = new Thickness(10, 0, 10, 0);
        TextFormattingHelper.ApplyDecorations(textBlock, data.TextDecorationStyle);
    }

    /// <summary>
    /// The gradient runs diagonally from the top-left to the bottom-right of the painted area, with
    /// its own fallback colour for each end. Both casts require TryParseBrush to return a
    /// SolidColorBrush. Any other mode, null included, parses the primary colour with the caller's
    /// fallback.
    /// </summary>
    private static Brush CreateBrush(string mode, string color, string secondaryColor, Brush fallback)
    {
        if (string.Equals(mode, ModeGradient, System.StringComparison.OrdinalIgnoreCase))
        {
            var start = ((SolidColorBrush)UiFactory.TryParseBrush(color, Brushes.DodgerBlue)).Color;
            var end = ((SolidColorBrush)UiFactory.TryParseBrush(secondaryColor, Brushes.DeepSkyBlue)).Color;
            return new LinearGradientBrush(start, end, new Point(0, 0), new Point(1, 1));
        }

        return UiFactory.TryParseBrush(color, fallback);
    }

    /// <summary>
    /// Each path is drawn in a 0–100 square. Document and Cylinder add a second figure; the
    /// Cylinder's second figure has no closing Z. An unknown kind gives the full square.
    /// </summary>
    private static Geometry CreateGeometry(string shapeKind) => shapeKind switch
    {
        "Ellipse" => Geometry.Parse("M50,0 C77.6,0 100,22.4 100,50 C100,77.6 77.6,100 50,100 C22.4,100 0,77.6 0,50 C0,22.4 22.4,0 50,0 Z"),
        "Triangle" => Geometry.Parse("M50,3 L98,96 L2,96 Z"),
        "Diamond" => Geometry.Parse("M50,2 L98,50 L50,98 L2,50 Z"),
        "Parallelogram" => Geometry.Parse("M24,4 L98,4 L76,96 L2,96 Z"),
        "Trapezoid" => Geometry.Parse("M22,6 L78,6 L98,94 L2,94 Z"),
        "CapsuleCut" => Geometry.Parse("M18,4 L82,4 L98,50 L82,96 L18,96 L2,50 Z"),
        "Pentagon" => Geometry.Parse("M50,3 L96,38 L78,96 L22,96 L4,38 Z"),
        "Hexagon" => Geometry.Parse("M25,4 L75,4 L98,50 L75,96 L25,96 L2,50 Z"),
        "Octagon" => Geometry.Parse("M30,3 L70,3 L97,30 L97,70 L70,97 L30,97 L3,70 L3,30 Z"),
        "Decagon" => Geometry.Parse("M35,3 L65,3 L90,18 L99,45 L90,82 L65,97 L35,97 L10,82 L1,45 L10,18 Z"),
        "Star5" => Geometry.Parse("M50,3 L61,36 L96,36 L68,57 L79,94 L50,72 L21,94 L32,57 L4,36 L39,36 Z"),
        "Star8" => Geometry.Parse("M50,2 L61,30 L91,9 L70,39 L98,50 L70,61 L91,91 L61,70 L50,98 L39,70 L9,91 L30,61 L2,50 L30,39 L9,9 L39,30 Z"),
        "Burst" => Geometry.Parse("M50,1 L60,28 L88,12 L73,40 L99,50 L73,60 L88,88 L60,72 L50,99 L40,72 L12,88 L27,60 L1,50 L27,40 L12,12 L40,28 Z"),
        "ArrowRight" => Geometry.Parse("M3,28 L58,28 L58,8 L98,50 L58,92 L58,72 L3,72 Z"),
        "ArrowLeft" => Geometry.Parse("M97,28 L42,28 L42,8 L2,50 L42,92 L42,72 L97,72 Z"),
        "ArrowUp" => Geometry.Parse("M28,97 L28,42 L8,42 L50,2 L92,42 L72,42 L72,97 Z"),
        "ArrowDown" => Geometry.Parse("M28,3 L72,3 L72,58 L92,58 L50,98 L8,58 L28,58 Z"),
        "DoubleArrow" => Geometry.Parse("M2,50 L28,12 L28,32 L72,32 L72,12 L98,50 L72,88 L72,68 L28,68 L28,88 Z"),
        "ChevronRight" => Geometry.Parse("M22,4 L82,50 L22,96 L8,78 L44,50 L8,22 Z"),
        "SpeechBubble" => Geometry.Parse("M12,8 L88,8 C94,8 98,12 98,18 L98,68 C98,74 94,78 88,78 L60,78 L42,96 L44,78 L12,78 C6,78 2,74 2,68 L2,18 C2,12 6,8 12,8 Z"),
        "RoundSpeechBubble" => Geometry.Parse("M20,10 L80,10 C90,10 96,18 96,28 L96,62 C96,72 90,80 80,80 L58,80 L42,96 L44,80 L20,80 C10,80 4,72 4,62 L4,28 C4,18 10,10 20,10 Z"),
        "Cloud" => Geometry.Parse("M25,78 C12,78 3,69 3,57 C3,46 12,37 24,37 C29,20 44,10 61,17 C72,21 80,30 82,42 C92,43 99,51 99,61 C99,71 91,78 80,78 Z"),
        "Heart" => Geometry.Parse("M50,92 C21,66 5,51 5,31 C5,16 16,7 30,7 C39,7 46,12 50,20 C54,12 61,7 70,7 C84,7 95,16 95,31 C95,51 79,66 50,92 Z"),
        "Lightning" => Geometry.Parse("M58,2 L17,55 L45,55 L35,98 L83,39 L55,39 Z"),
        "Play" => Geometry.Parse("M26,10 L86,50 L26,90 Z"),
        "Shield" => Geometry.Parse("M50,4 L90,18 L84,62 C78,79 66,90 50,98 C34,90 22,79 16,62 L10,18 Z"),
        "Bookmark" => Geometry.Parse("M18,6 L82,6 L82,96 L50,74 L18,96 Z"),
        "Document" => Geometry.Parse("M18,4 L66,4 L88,26 L88,96 L18,96 Z M66,4 L66,26 L88,26 Z"),
        "Cylinder" => Geometry.Parse("M18,18 C18,10 82,10 82,18 L82,82 C82,90 18,90 18,82 Z M18,18 C18,26 82,26 82,18"),
        "Banner" => Geometry.Parse("M2,18 L98,18 L84,50 L98,82 L2,82 L16,50 Z"),
        "Ribbon" => Geometry.Parse("M8,12 L92,12 L82,50 L92,88 L8,88 L18,50 Z"),
        "WaveBanner" => Geometry.Parse("M4,22 C26,6 42,36 62,20 C76,8 88,12 96,20 L96,78 C76,92 58,62 38,80 C24,92 12,88 4,80 Z"),
        _ => Geometry.Parse("M0,0 L100,0 L100,100 L0,100 Z")
    };

    /// <summary>
    /// Matching is case-sensitive: only an exact Left or Right moves the text, while null, "left"
    /// or any other value centres it.
    /// </summary>
    private static HorizontalAlignment ParseHorizontalAlignment(string alignment) => alignment switch
    {
        "Left" => HorizontalAlignment.Left,
        "Right" => HorizontalAlignment.Right,
        _ => HorizontalAlignment.Center
    };

    /// <summary>
    /// Uses the same keys as ParseHorizontalAlignment, so line alignment agrees with placement.
    /// </summary>
    private static TextAlignment ParseTextAlignment(string alignment) => alignment switch
    {
        "Left" => TextAlignment.Left,
        "Right" => TextAlignment.Right,
        _ => TextAlignment.Center
    };
}

/// <summary>A shape the button editor offers: the shape kind and the text keys of its name and group.</summary>
public sealed record ButtonShapePreset(string Kind, string NameKey, string GroupKey);
