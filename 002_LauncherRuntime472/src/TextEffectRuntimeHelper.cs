/*
 * Builds WPF visuals for a text element from an ElementData item, either a single TextBlock or a
 * Grid of stacked TextBlock copies for the outline, 3D and glitch looks. CreateTextVisual picks
 * the look. CreateTextBlock makes every individual copy from the item's font, colour, case,
 * spacing, opacity, decoration and blur settings, and the With/Create helpers offset, recolour or
 * add effects to those copies. The Resolve and Parse helpers turn unset or out-of-range settings
 * into fixed defaults, and BrushFromHex turns colour strings into brushes with a fallback.
 * CenterButtonTextVisual later re-aligns a finished visual and every nested copy.
 */
using System;
using System.Globalization;
using System.IO;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace LauncherRuntime472
{
    internal static class TextEffectRuntimeHelper
    {
        /// <summary>
        /// TextMotionVisualFactory takes the item first when its ShouldUse says so. Otherwise an
        /// empty or "None" effect (case ignored) gives a plain TextBlock, but the switch matches
        /// effect names with exact case, so "shadow" falls to the default plain TextBlock. Shadow,
        /// Neon, Outline and ThreeD read TextEffectColor, falling back to black or DeepSkyBlue.
        /// Bubble uses a fixed DodgerBlue outline of spread 3, and Glitch uses fixed cyan and
        /// magenta.
        /// </summary>
        public static UIElement CreateTextVisual(ElementData item)
        {
            if (TextMotionVisualFactory.ShouldUse(item))
            {
                return TextMotionVisualFactory.Create(item);
            }

            string effect = item == null ? null : item.TextEffectStyle;
            if (string.IsNullOrWhiteSpace(effect) || string.Equals(effect, "None", StringComparison.OrdinalIgnoreCase))
            {
                return CreateTextBlock(item, CreateTextBrush(item));
            }

            switch (effect)
            {
                case "Shadow":
                    return WithShadow(CreateTextBlock(item, CreateTextBrush(item)), BrushFromHex(item.TextEffectColor, Brushes.Black));
                case "Neon":
                    return WithNeon(CreateTextBlock(item, CreateTextBrush(item)), BrushFromHex(item.TextEffectColor, Brushes.DeepSkyBlue));
                case "Outline":
                    return CreateOutline(item, CreateTextBrush(item), BrushFromHex(item.TextEffectColor, Brushes.DeepSkyBlue), 1.5);
                case "ThreeD":
                    return CreateThreeD(item, CreateTextBrush(item), BrushFromHex(item.TextEffectColor, Brushes.DeepSkyBlue));
                case "Glitch":
                    return CreateGlitch(item);
                case "Bubble":
                    return CreateOutline(item, CreateTextBrush(item), Brushes.DodgerBlue, 3);
                default:
                    return CreateTextBlock(item, CreateTextBrush(item));
            }
        }

        /// <summary>
        /// Grid children and a Border's child are visited recursively, so every layered copy is
        /// centred vertically and stretched horizontally. TextBlocks also get wrapping turned on,
        /// replacing the NoWrap that CreateTextBlock sets. A null visual, or a child that is not a
        /// UIElement, fails every cast and is ignored.
        /// </summary>
        public static void CenterButtonTextVisual(UIElement visual)
        {
            FrameworkElement element = visual as FrameworkElement;
            if (element != null)
            {
                element.VerticalAlignment = VerticalAlignment.Center;
                element.HorizontalAlignment = HorizontalAlignment.Stretch;
            }

            TextBlock text = visual as TextBlock;
            if (text != null)
            {
                text.VerticalAlignment = VerticalAlignment.Center;
                text.TextWrapping = TextWrapping.Wrap;
            }

            Panel panel = visual as Panel;
            if (panel != null)
            {
                foreach (object child in panel.Children)
                {
                    CenterButtonTextVisual(child as UIElement);
                }
            }

            Border border = visual as Border;
            if (border != null && border.Child != null)
            {
                CenterButtonTextVisual(border.Child);
            }
        }

        private static TextBlock CreateTextBlock(ElementData item, Brush foreground)
        {
            // A null item or unset value falls back to empty text, auto width (NaN), Segoe UI and
            // size 24. LineHeight is the font size times the spacing clamped to 0.8–3 and then
            // raised to at least 1.25: size 20 with spacing 1.0 gives 20 × 1.25 = 25, and spacing
            // 2 gives 40. TextOpacity is a percentage clamped to 0–100, so 150 gives Opacity 1 and
            // 40 gives 0.4.
            TextBlock text = new TextBlock
            {
                Text = ApplyCase(item == null ? string.Empty : item.Text, item == null ? null : item.TextCaseMode),
                Width = item != null && item.Width > 0 ? item.Width : double.NaN,
                FontFamily = new FontFamily(string.IsNullOrEmpty(item == null ? null : item.FontFamily) ? "Segoe UI" : item.FontFamily),
                FontSize = item == null || item.FontSize <= 0 ? 24 : item.FontSize,
                FontWeight = ResolveFontStyle(item == null ? null : item.FontStyleKey).Item1,
                FontStyle = ResolveFontStyle(item == null ? null : item.FontStyleKey).Item2,
                Foreground = foreground,
                TextAlignment = ParseTextAlignment(item == null ? null : item.TextAlignment),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Top,
                TextWrapping = TextWrapping.NoWrap,
                Opacity = ResolveOpacity(item == null ? 100 : item.TextOpacity) / 100.0,
                LineHeight = (item == null || item.FontSize <= 0 ? 24 : item.FontSize) * ResolveSafeLineSpacing(item == null ? 1.2 : item.TextLineSpacing),
                LineStackingStrategy = LineStackingStrategy.BlockLineHeight,
                TextDecorations = ResolveTextDecorations(item == null ? null : item.TextDecorationStyle),
            };
            // Blur is set here, but WithShadow and WithNeon later replace Effect, so shadowed or
            // neon text has no blur, while every copy in the layered looks is blurred.
            ApplyBlur(text, item == null ? 0 : item.TextBlurRadius);
            return text;
        }

        private static void ApplyBlur(UIElement element, double blurRadius)
        {
            // Radii up to 0.1 count as no blur and leave Effect untouched; larger ones are capped
            // at 40, so 60 renders as 40.
            if (blurRadius <= 0.1)
            {
                return;
            }

            element.Effect = new BlurEffect
            {
                Radius = Math.Min(40, Math.Max(0, blurRadius)),
                KernelType = KernelType.Gaussian,
            };
        }

        private static UIElement WithShadow(TextBlock text, Brush color)
        {
            // Shadow size scales with the font: at size 24, BlurRadius is max(4, 4.32) = 4.32 and
            // ShadowDepth is max(2, 2.88) = 2.88. The minimums take over below about 22 and 17
            // points.
            text.Effect = new System.Windows.Media.Effects.DropShadowEffect
            {
                Color = BrushToColor(color, Colors.Black),
                BlurRadius = Math.Max(4, text.FontSize * 0.18),
                ShadowDepth = Math.Max(2, text.FontSize * 0.12),
                Opacity = 0.85,
            };
            return text;
        }

        private static UIElement WithNeon(TextBlock text, Brush color)
        {
            // ShadowDepth 0 keeps the shadow centred under the glyphs so it reads as a glow; at
            // size 24 its blur is max(8, 8.4) = 8.4.
            text.Effect = new System.Windows.Media.Effects.DropShadowEffect
            {
                Color = BrushToColor(color, Colors.DeepSkyBlue),
                BlurRadius = Math.Max(8, text.FontSize * 0.35),
                ShadowDepth = 0,
                Opacity = 0.95,
            };
            return text;
        }

        private static Grid CreateOutline(ElementData item, Brush fill, Brush outline, double spread)
        {
            // Eight outline-coloured copies are shifted by spread in the four straight and four
            // diagonal directions. Each margin is negative on one side and positive on the other,
            // so the copy moves without changing size. The fill copy is added last because a Grid
            // draws later children on top, leaving only the shifted edges visible around it.
            Grid grid = new Grid();
            Thickness[] margins = new[]
            {
                new Thickness(-spread, 0, spread, 0),
                new Thickness(spread, 0, -spread, 0),
                new Thickness(0, -spread, 0, spread),
                new Thickness(0, spread, 0, -spread),
                new Thickness(-spread, -spread, spread, spread),
                new Thickness(spread, spread, -spread, -spread),
                new Thickness(spread, -spread, -spread, spread),
                new Thickness(-spread, spread, spread, -spread),
            };
            foreach (Thickness margin in margins)
            {
                TextBlock text = CreateTextBlock(item, outline);
                text.Margin = margin;
                grid.Children.Add(text);
            }
            grid.Children.Add(CreateTextBlock(item, fill));
            return grid;
        }

        private static Grid CreateThreeD(ElementData item, Brush fill, Brush depth)
        {
            Grid grid = new Grid();
            // Depth copies run from offset 5 down to 1, so nearer copies are added later and draw
            // over farther ones, building a stack toward the bottom right. The front face is a
            // white outline of spread 1 with the fill on top.
            for (int i = 5; i >= 1; i--)
            {
                TextBlock text = CreateTextBlock(item, depth);
                text.Margin = new Thickness(i, i, -i, -i);
                grid.Children.Add(text);
            }
            grid.Children.Add(CreateOutline(item, fill, Brushes.White, 1));
            return grid;
        }

        private static Grid CreateGlitch(ElementData item)
        {
            Grid grid = new Grid();
            // Cyan is shifted 3 left and 2 down and magenta 3 right and 2 up, then the normal text
            // brush goes on top, so only the offset colour fringes show at the edges.
            TextBlock cyan = CreateTextBlock(item, Brushes.Cyan);
            cyan.Margin = new Thickness(-3, 2, 3, -2);
            grid.Children.Add(cyan);
            TextBlock magenta = CreateTextBlock(item, Brushes.Magenta);
            magenta.Margin = new Thickness(3, -2, -3, 2);
            grid.Children.Add(magenta);
            grid.Children.Add(CreateTextBlock(item, CreateTextBrush(item)));
            return grid;
        }

        private static TextAlignment ParseTextAlignment(string alignment)
        {
            // Matching is exact and case-sensitive; null, "Justify" or any other value gives Left.
            switch (alignment)
            {
                case "Left":
                    return TextAlignment.Left;
                case "Right":
                    return TextAlignment.Right;
                case "Center":
                    return TextAlignment.Center;
                default:
                    return TextAlignment.Left;
            }
        }

        private static double ResolveOpacity(double opacity)
        {
            // NaN would pass through Math.Min and Math.Max unchanged, so it is mapped to full
            // opacity first.
            if (double.IsNaN(opacity))
            {
                return 100;
            }

            return Math.Min(100, Math.Max(0, opacity));
        }

        private static double ResolveLineSpacing(double lineSpacing)
        {
            // Zero, negative and NaN become 1.2; other values are clamped to 0.8–3, so 5 gives 3.
            if (lineSpacing <= 0 || double.IsNaN(lineSpacing))
            {
                return 1.2;
            }

            return Math.Min(3, Math.Max(0.8, lineSpacing));
        }

        private static double ResolveSafeLineSpacing(double lineSpacing)
        {
            // With the 1.25 floor, every spacing below it, including the 1.2 default, ends at
            // 1.25; only values from 1.25 to 3 change the line height.
            return Math.Max(1.25, ResolveLineSpacing(lineSpacing));
        }

        private static string ApplyCase(string text, string caseMode)
        {
            switch (caseMode)
            {
                case "Upper":
                    return (text ?? string.Empty).ToUpper();
                case "Lower":
                    return (text ?? string.Empty).ToLower();
                case "Title":
                    // ToTitleCase leaves all-capital words unchanged, so the text is lowercased
                    // first: "HELLO WORLD" becomes "Hello World". Upper, Lower and this case all
                    // use the current culture.
                    string lower = (text ?? string.Empty).ToLower();
                    return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(lower);
                default:
                    return text ?? string.Empty;
            }
        }

        private static TextDecorationCollection ResolveTextDecorations(string decorationStyle)
        {
            switch (decorationStyle)
            {
                case "Underline":
                    return TextDecorations.Underline;
                case "Strikethrough":
                    return TextDecorations.Strikethrough;
                case "UnderlineStrikethrough":
                    // The combined style copies the underline and strikethrough entries into a new
                    // collection instead of adding to the shared static collections.
                    TextDecorationCollection collection = new TextDecorationCollection();
                    foreach (TextDecoration decoration in TextDecorations.Underline)
                    {
                        collection.Add(decoration);
                    }

                    foreach (TextDecoration decoration in TextDecorations.Strikethrough)
                    {
                        collection.Add(decoration);
                    }

                    return collection;
                default:
                    return null;
            }
        }

        private static System.ValueTuple<FontWeight, FontStyle> ResolveFontStyle(string key)
        {
            switch (key)
            {
                case "Bold":
                    return new System.ValueTuple<FontWeight, FontStyle>(FontWeights.Bold, FontStyles.Normal);
                case "Italic":
                    return new System.ValueTuple<FontWeight, FontStyle>(FontWeights.Normal, FontStyles.Italic);
                case "BoldItalic":
                    return new System.ValueTuple<FontWeight, FontStyle>(FontWeights.Bold, FontStyles.Italic);
                default:
                    return new System.ValueTuple<FontWeight, FontStyle>(FontWeights.Normal, FontStyles.Normal);
            }
        }

        /// <summary>
        /// BrushConverter accepts forms such as "#RRGGBB", "#AARRGGBB" or a named colour. Any
        /// string it rejects throws, and the catch returns the fallback, as a blank value does.
        /// </summary>
        private static Brush BrushFromHex(string value, Brush fallback)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return fallback;
            }

            try
            {
                return (Brush)new BrushConverter().ConvertFromString(value);
            }
            catch
            {
                return fallback;
            }
        }

        private static Brush CreateTextBrush(ElementData item)
        {
            Brush main = BrushFromHex(item == null ? null : item.Foreground, Brushes.White);
            // A gradient is made only when the colour mode is "Gradient" (case ignored), a second
            // colour is given and both brushes are solid. It runs diagonally from the text's
            // top-left to its bottom-right corner. An unparseable TextGradientColor becomes
            // DeepSkyBlue, and an unparseable Foreground becomes white.
            if (item != null && string.Equals(item.TextColorMode, "Gradient", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(item.TextGradientColor))
            {
                SolidColorBrush solidMain = main as SolidColorBrush;
                SolidColorBrush solidSecondary = BrushFromHex(item.TextGradientColor, Brushes.DeepSkyBlue) as SolidColorBrush;
                if (solidMain != null && solidSecondary != null)
                {
                    return new LinearGradientBrush(
                        solidMain.Color,
                        solidSecondary.Color,
                        new System.Windows.Point(0, 0),
                        new System.Windows.Point(1, 1));
                }
            }

            return main;
        }

        private static Color BrushToColor(Brush brush, Color fallback)
        {
            // Only a SolidColorBrush has a single colour; any other brush yields the fallback.
            SolidColorBrush solid = brush as SolidColorBrush;
            if (solid == null)
            {
                return fallback;
            }

            return solid.Color;
        }
    }
}
