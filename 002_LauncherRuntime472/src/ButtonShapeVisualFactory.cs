/*
 * Builds the visual content of a shaped button from an ElementData record: a clipped Grid with a
 * shape layer under a text layer. The shape layer is a Border for the rectangle, rounded-rectangle
 * and pill kinds, and a stretched Path drawn from a fixed 100x100 outline for every other listed
 * kind; unrecognised kinds become a rounded rectangle. The text layer is a plain TextBlock built
 * here, or a richer visual from TextEffectRuntimeHelper when motion, effect or blur settings call
 * for it; either one then gets inline motion. Colour strings are parsed defensively, so empty or
 * unparsable values fall back to fixed default colours instead of throwing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LauncherRuntime472
{
    /// <summary>
    /// Stateless helpers; each call builds fresh elements and brushes from the ElementData it is
    /// given.
    /// </summary>
    internal static class ButtonShapeVisualFactory
    {
        /// <summary>
        /// The shape is added first so the text renders above it. ClipToBounds keeps overflowing
        /// text or stroke inside the button's area.
        /// </summary>
        public static Grid CreateContent(ElementData data)
        {
            return new Grid
            {
                ClipToBounds = true,
                Children =
                {
                    CreateShape(data),
                    CreateTextContent(data)
                }
            };
        }

        /// <summary>
        /// The rich path is taken when any one of four conditions holds. For example,
        /// TextMotionStyle "None", an empty TextEffectStyle and a TextBlurRadius of 0.05 (at or
        /// below the 0.1 threshold) give the plain TextBlock, provided
        /// TextMotionVisualFactory.ShouldUse also returns false.
        /// </summary>
        internal static UIElement CreateTextContent(ElementData data)
        {
            if (TextMotionVisualFactory.ShouldUse(data)
                || HasStyle(data.TextMotionStyle)
                || HasStyle(data.TextEffectStyle)
                || data.TextBlurRadius > 0.1)
            {
                UIElement richVisual = TextEffectRuntimeHelper.CreateTextVisual(data);
                CenterButtonTextVisual(richVisual);
                // The rich visual may not be a FrameworkElement, in which case the cast yields
                // null and ApplyInlineMotion does nothing.
                ApplyInlineMotion(richVisual as FrameworkElement, data);
                return richVisual;
            }

            TextBlock textBlock = CreateTextBlock(data);
            ApplyInlineMotion(textBlock, data);
            return textBlock;
        }

        /// <summary>
        /// Null, empty, whitespace-only and "None" in any letter case all count as no style. Any
        /// other text counts as a style, even one that nothing recognises.
        /// </summary>
        private static bool HasStyle(string style)
        {
            return !string.IsNullOrWhiteSpace(style)
                   && !string.Equals(style, "None", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Walks the visual tree recursively. Every FrameworkElement is centred vertically and
        /// stretched horizontally, and TextBlocks also wrap. Recursion descends into Panel children
        /// and a Border's single child but not into other container types. A null visual fails
        /// every cast and returns without doing anything.
        /// </summary>
        private static void CenterButtonTextVisual(UIElement visual)
        {
            FrameworkElement element = visual as FrameworkElement;
            if (element != null)
            {
                element.VerticalAlignment = VerticalAlignment.Center;
                element.HorizontalAlignment = HorizontalAlignment.Stretch;
            }

            TextBlock textBlock = visual as TextBlock;
            if (textBlock != null)
            {
                textBlock.VerticalAlignment = VerticalAlignment.Center;
                textBlock.TextWrapping = TextWrapping.Wrap;
            }

            Panel panel = visual as Panel;
            if (panel != null)
            {
                foreach (object child in panel.Children)
                {
                    // Children that are not UIElements become null here and are ignored by the
                    // checks above.
                    CenterButtonTextVisual(child as UIElement);
                }
            }

            Border border = visual as Border;
            if (border != null && border.Child != null)
            {
                CenterButtonTextVisual(border.Child);
            }
        }

        /// <summary>
        /// Does nothing for a null element or a per-glyph motion style, so per-glyph styles never
        /// get whole-element motion from this method.
        /// </summary>
        private static void ApplyInlineMotion(FrameworkElement element, ElementData data)
        {
            if (element == null || TextMotionVisualFactory.IsPerGlyphStyle(data.TextMotionStyle))
            {
                return;
            }

            TextMotionRuntimeHelper.ApplyInline(element, data.TextMotionStyle, data.TextMotionSpeed);
        }

        /// <summary>
        /// Border thickness is clamped to the range 0 to 20: -3 becomes 0, 35 becomes 20 and 4
        /// stays 4. At 0 the stroke is Transparent and CreateBorderBrush is not called. A negative
        /// corner radius is raised to 0.
        /// </summary>
        private static FrameworkElement CreateShape(ElementData data)
        {
            double thickness = Math.Max(0d, Math.Min(20d, data.ButtonBorderThickness));
            return CreateShapeCore(
                NormalizeShapeKind(data.ButtonShapeKind),
                CreateFillBrush(data),
                thickness <= 0d ? Brushes.Transparent : CreateBorderBrush(data),
                thickness,
                Math.Max(0d, data.CornerRadius));
        }

        /// <summary>
        /// For the three Border kinds, Rectangle ignores cornerRadius and uses 0, while Pill uses a
        /// fixed radius of 999 so that its corners round fully at ordinary button sizes. Only
        /// RoundedRectangle uses the caller's radius.
        /// </summary>
        private static FrameworkElement CreateShapeCore(string shapeKind, Brush fill, Brush stroke, double strokeThickness, double cornerRadius)
        {
            if (shapeKind == "Rectangle" || shapeKind == "RoundedRectangle" || shapeKind == "Pill")
            {
                return new Border
                {
                    Background = fill,
                    BorderBrush = stroke,
                    BorderThickness = new Thickness(strokeThickness),
                    CornerRadius = shapeKind == "Rectangle"
                        ? new CornerRadius(0)
                        : shapeKind == "Pill" ? new CornerRadius(999) : new CornerRadius(cornerRadius)
                };
            }

            // Stretch.Fill scales the 0..100 outline to whatever size the Grid gives, without
            // keeping its aspect ratio. The margin is half the stroke thickness, so a thickness of
            // 6 insets the path by 3 on every side. Round joins and caps soften the stroke at
            // sharp points such as star tips.
            Path path = new Path
            {
                Data = CreateGeometry(shapeKind),
                Fill = fill,
                Stroke = stroke,
                StrokeThickness = strokeThickness,
                Stretch = Stretch.Fill,
                StrokeLineJoin = PenLineJoin.Round,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
                Margin = new Thickness(Math.Max(0d, strokeThickness / 2d))
            };

            return path;
        }

        /// <summary>
        /// Used only when no motion, effect or blur is requested. Both the placement of the block
        /// and the alignment of lines inside it come from the same TextAlignment string.
        /// </summary>
        private static TextBlock CreateTextBlock(ElementData data)
        {
            TextBlock textBlock = new TextBlock
            {
                Text = ApplyCase(data.Text, data.TextCaseMode),
            };

            // An empty font family falls back to "Segoe UI", and a size of zero or below falls
            // back to 16.
            textBlock.FontFamily = new FontFamily(string.IsNullOrEmpty(data.FontFamily) ? "Segoe UI" : data.FontFamily);
            textBlock.FontSize = data.FontSize <= 0 ? 16 : data.FontSize;
            // FontStyleKey is matched exactly and case-sensitively. "BoldItalic" sets both weight
            // and style, while "bold" in lower case leaves both at normal.
            textBlock.FontWeight = data.FontStyleKey == "Bold" || data.FontStyleKey == "BoldItalic" ? FontWeights.Bold : FontWeights.Normal;
            textBlock.FontStyle = data.FontStyleKey == "Italic" || data.FontStyleKey == "BoldItalic" ? FontStyles.Italic : FontStyles.Normal;
            textBlock.Foreground = BrushFromHex(data.Foreground, Brushes.White);
            textBlock.HorizontalAlignment = ParseHorizontalAlignment(data.TextAlignment);
            textBlock.VerticalAlignment = VerticalAlignment.Center;
            textBlock.TextAlignment = ParseTextAlignment(data.TextAlignment);
            textBlock.TextWrapping = TextWrapping.Wrap;
            // A 10-unit inset on the left and right keeps wrapped text off the shape's edges.
            textBlock.Margin = new Thickness(10, 0, 10, 0);
            ApplyDecorations(textBlock, data.TextDecorationStyle);
            return textBlock;
        }

        /// <summary>
        /// The fill is transparent when the mode is "Transparent" in any case, or when Background
        /// is the exact string "#00000000" in any case. Other transparent spellings go through the
        /// normal brush path. Otherwise an unparsable background falls back to DodgerBlue.
        /// </summary>
        internal static Brush CreateFillBrush(ElementData data)
        {
            if (string.Equals(data.ButtonFillMode, "Transparent", StringComparison.OrdinalIgnoreCase)
                || string.Equals(data.Background, "#00000000", StringComparison.OrdinalIgnoreCase))
            {
                return Brushes.Transparent;
            }

            return CreateBrush(data.ButtonFillMode, data.Background, data.BackgroundSecondary, BrushFromHex(data.Background, Brushes.DodgerBlue));
        }

        /// <summary>
        /// The fallback is Transparent, so an empty or invalid border colour draws no visible
        /// border while the thickness still takes up space.
        /// </summary>
        internal static Brush CreateBorderBrush(ElementData data)
        {
            return CreateBrush(data.ButtonBorderMode, data.ButtonBorderColor, data.ButtonBorderSecondary, BrushFromHex(data.ButtonBorderColor, Brushes.Transparent));
        }

        /// <summary>
        /// "Gradient" in any case gives a diagonal gradient from the top-left to the bottom-right
        /// corner in relative coordinates. Its stops fall back to DodgerBlue and DeepSkyBlue, and
        /// the fallback brush is not used. Any other mode, including null, gives a solid brush.
        /// </summary>
        private static Brush CreateBrush(string mode, string color, string secondaryColor, Brush fallback)
        {
            if (string.Equals(mode, "Gradient", StringComparison.OrdinalIgnoreCase))
            {
                Color start = ToColor(color, Colors.DodgerBlue);
                Color end = ToColor(secondaryColor, Colors.DeepSkyBlue);
                return new LinearGradientBrush(start, end, new Point(0, 0), new Point(1, 1));
            }

            return BrushFromHex(color, fallback);
        }

        /// <summary>
        /// Every outline is drawn in a 0..100 box that the Path stretches to fit. Document adds a
        /// second closed figure for the folded corner, and Cylinder adds an open arc for the top
        /// rim. A name with no case here gets a plain square.
        /// </summary>
        private static Geometry CreateGeometry(string shapeKind)
        {
            switch (shapeKind)
            {
                case "Ellipse":
                    return Geometry.Parse("M50,0 C77.6,0 100,22.4 100,50 C100,77.6 77.6,100 50,100 C22.4,100 0,77.6 0,50 C0,22.4 22.4,0 50,0 Z");
                case "Triangle":
                    return Geometry.Parse("M50,3 L98,96 L2,96 Z");
                case "Diamond":
                    return Geometry.Parse("M50,2 L98,50 L50,98 L2,50 Z");
                case "Parallelogram":
                    return Geometry.Parse("M24,4 L98,4 L76,96 L2,96 Z");
                case "Trapezoid":
                    return Geometry.Parse("M22,6 L78,6 L98,94 L2,94 Z");
                case "CapsuleCut":
                    return Geometry.Parse("M18,4 L82,4 L98,50 L82,96 L18,96 L2,50 Z");
                case "Pentagon":
                    return Geometry.Parse("M50,3 L96,38 L78,96 L22,96 L4,38 Z");
                case "Hexagon":
                    return Geometry.Parse("M25,4 L75,4 L98,50 L75,96 L25,96 L2,50 Z");
                case "Octagon":
                    return Geometry.Parse("M30,3 L70,3 L97,30 L97,70 L70,97 L30,97 L3,70 L3,30 Z");
                case "Decagon":
                    return Geometry.Parse("M35,3 L65,3 L90,18 L99,45 L90,82 L65,97 L35,97 L10,82 L1,45 L10,18 Z");
                case "Star5":
                    return Geometry.Parse("M50,3 L61,36 L96,36 L68,57 L79,94 L50,72 L21,94 L32,57 L4,36 L39,36 Z");
                case "Star8":
                    return Geometry.Parse("M50,2 L61,30 L91,9 L70,39 L98,50 L70,61 L91,91 L61,70 L50,98 L39,70 L9,91 L30,61 L2,50 L30,39 L9,9 L39,30 Z");
                case "Burst":
                    return Geometry.Parse("M50,1 L60,28 L88,12 L73,40 L99,50 L73,60 L88,88 L60,72 L50,99 L40,72 L12,88 L27,60 L1,50 L27,40 L12,12 L40,28 Z");
                case "ArrowRight":
                    return Geometry.Parse("M3,28 L58,28 L58,8 L98,50 L58,92 L58,72 L3,72 Z");
                case "ArrowLeft":
                    return Geometry.Parse("M97,28 L42,28 L42,8 L2,50 L42,92 L42,72 L97,72 Z");
                case "ArrowUp":
                    return Geometry.Parse("M28,97 L28,42 L8,42 L50,2 L92,42 L72,42 L72,97 Z");
                case "ArrowDown":
                    return Geometry.Parse("M28,3 L72,3 L72,58 L92,58 L50,98 L8,58 L28,58 Z");
                case "DoubleArrow":
                    return Geometry.Parse("M2,50 L28,12 L28,32 L72,32 L72,12 L98,50 L72,88 L72,68 L28,68 L28,88 Z");
                case "ChevronRight":
                    return Geometry.Parse("M22,4 L82,50 L22,96 L8,78 L44,50 L8,22 Z");
                case "SpeechBubble":
                    return Geometry.Parse("M12,8 L88,8 C94,8 98,12 98,18 L98,68 C98,74 94,78 88,78 L60,78 L42,96 L44,78 L12,78 C6,78 2,74 2,68 L2,18 C2,12 6,8 12,8 Z");
                case "RoundSpeechBubble":
                    return Geometry.Parse("M20,10 L80,10 C90,10 96,18 96,28 L96,62 C96,72 90,80 80,80 L58,80 L42,96 L44,80 L20,80 C10,80 4,72 4,62 L4,28 C4,18 10,10 20,10 Z");
                case "Cloud":
                    return Geometry.Parse("M25,78 C12,78 3,69 3,57 C3,46 12,37 24,37 C29,20 44,10 61,17 C72,21 80,30 82,42 C92,43 99,51 99,61 C99,71 91,78 80,78 Z");
                case "Heart":
                    return Geometry.Parse("M50,92 C21,66 5,51 5,31 C5,16 16,7 30,7 C39,7 46,12 50,20 C54,12 61,7 70,7 C84,7 95,16 95,31 C95,51 79,66 50,92 Z");
                case "Lightning":
                    return Geometry.Parse("M58,2 L17,55 L45,55 L35,98 L83,39 L55,39 Z");
                case "Play":
                    return Geometry.Parse("M26,10 L86,50 L26,90 Z");
                case "Shield":
                    return Geometry.Parse("M50,4 L90,18 L84,62 C78,79 66,90 50,98 C34,90 22,79 16,62 L10,18 Z");
                case "Bookmark":
                    return Geometry.Parse("M18,6 L82,6 L82,96 L50,74 L18,96 Z");
                case "Document":
                    return Geometry.Parse("M18,4 L66,4 L88,26 L88,96 L18,96 Z M66,4 L66,26 L88,26 Z");
                case "Cylinder":
                    return Geometry.Parse("M18,18 C18,10 82,10 82,18 L82,82 C82,90 18,90 18,82 Z M18,18 C18,26 82,26 82,18");
                case "Banner":
                    return Geometry.Parse("M2,18 L98,18 L84,50 L98,82 L2,82 L16,50 Z");
                case "Ribbon":
                    return Geometry.Parse("M8,12 L92,12 L82,50 L92,88 L8,88 L18,50 Z");
                case "WaveBanner":
                    return Geometry.Parse("M4,22 C26,6 42,36 62,20 C76,8 88,12 96,20 L96,78 C76,92 58,62 38,80 C24,92 12,88 4,80 Z");
            }

            return Geometry.Parse("M0,0 L100,0 L100,100 L0,100 Z");
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "ellipse", null or an unlisted name all become
        /// "RoundedRectangle". The returned name selects the Border branch or a Path outline in
        /// CreateShapeCore.
        /// </summary>
        private static string NormalizeShapeKind(string shapeKind)
        {
            switch (shapeKind)
            {
                case "Rectangle":
                case "Trapezoid":
                case "ArrowLeft":
                case "ArrowDown":
                case "Lightning":
                case "RoundedRectangle":
                case "Ellipse":
                case "Diamond":
                case "Hexagon":
                case "Octagon":
                case "Decagon":
                case "ArrowUp":
                case "Triangle":
                case "Pentagon":
                case "Bookmark":
                case "Document":
                case "Cylinder":
                case "Parallelogram":
                case "Pill":
                case "Play":
                case "CapsuleCut":
                case "ArrowRight":
                case "WaveBanner":
                case "Star5":
                case "Star8":
                case "Burst":
                case "Cloud":
                case "Heart":
                case "DoubleArrow":
                case "ChevronRight":
                case "SpeechBubble":
                case "RoundSpeechBubble":
                case "Shield":
                case "Banner":
                case "Ribbon":
                    return shapeKind;
                default:
                    return "RoundedRectangle";
            }
        }

        /// <summary>
        /// BrushConverter accepts named colours and hex forms such as #RGB, #ARGB, #RRGGBB and
        /// #AARRGGBB. Input it cannot parse, such as "#12", throws; the exception is caught and the
        /// fallback is returned, as it is for null or blank input.
        /// </summary>
        internal static Brush BrushFromHex(string hex, Brush fallback)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(hex))
                {
                    return fallback;
                }

                return (Brush)new BrushConverter().ConvertFromString(hex);
            }
            catch
            {
                return fallback;
            }
        }

        /// <summary>
        /// Does the same as BrushFromHex but returns a Color, because gradient stops need colours
        /// rather than brushes.
        /// </summary>
        private static Color ToColor(string hex, Color fallback)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(hex))
                {
                    return fallback;
                }

                return (Color)ColorConverter.ConvertFromString(hex);
            }
            catch
            {
                return fallback;
            }
        }

        /// <summary>
        /// Only the exact strings "Left" and "Right" are recognised; anything else, including null
        /// or "left", centres.
        /// </summary>
        internal static HorizontalAlignment ParseHorizontalAlignment(string alignment)
        {
            switch (alignment)
            {
                case "Left":
                    return HorizontalAlignment.Left;
                case "Right":
                    return HorizontalAlignment.Right;
                default:
                    return HorizontalAlignment.Center;
            }
        }

        /// <summary>
        /// Mirrors ParseHorizontalAlignment: the two parsers position the element in its parent and
        /// align the lines within it, so the same input keeps both in agreement.
        /// </summary>
        internal static TextAlignment ParseTextAlignment(string alignment)
        {
            switch (alignment)
            {
                case "Left":
                    return TextAlignment.Left;
                case "Right":
                    return TextAlignment.Right;
                default:
                    return TextAlignment.Center;
            }
        }

        /// <summary>
        /// Null text becomes an empty string. Upper and lower case use the current culture.
        /// </summary>
        private static string ApplyCase(string text, string caseMode)
        {
            string value = text ?? string.Empty;

            switch (caseMode)
            {
                case "Upper":
                    return value.ToUpper();
                case "Lower":
                    return value.ToLower();
                case "Title":
                    // Lower-casing first is needed because ToTitleCase leaves all-capital words
                    // unchanged: "HELLO world" becomes "Hello World" rather than "HELLO World".
                    return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(value.ToLower());
                default:
                    return value;
            }
        }

        /// <summary>
        /// Unrecognised or null styles leave the TextBlock's decorations at their default.
        /// </summary>
        private static void ApplyDecorations(TextBlock textBlock, string decorationStyle)
        {
            if (decorationStyle == "Underline")
            {
                textBlock.TextDecorations = TextDecorations.Underline;
                return;
            }

            if (decorationStyle == "Strikethrough")
            {
                textBlock.TextDecorations = TextDecorations.Strikethrough;
                return;
            }

            if (decorationStyle == "UnderlineStrikethrough")
            {
                // Both sets are copied into a new collection so that the shared static
                // TextDecorations collections are never modified.
                TextDecorationCollection decorations = new TextDecorationCollection();
                foreach (TextDecoration decoration in TextDecorations.Underline)
                {
                    decorations.Add(decoration);
                }

                foreach (TextDecoration decoration in TextDecorations.Strikethrough)
                {
                    decorations.Add(decoration);
                }

                textBlock.TextDecorations = decorations;
            }
        }
    }
}
