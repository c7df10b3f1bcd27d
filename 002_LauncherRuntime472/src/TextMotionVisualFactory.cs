/*
 * Builds a WPF canvas overlay where each character or word of an element's text is a separate
 * TextBlock with its own looping keyframe animation. Create lays out tokens using either a flat
 * layout (by line and alignment) or a curved layout (along a circular arc), styles each token, and
 * attaches a motion chosen by style name. Token delays grow with their index, which produces a
 * cascade across the text. Measurement and rendering share the same font, case and size rules, so
 * each token's measured width matches the width it renders at.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Web;
using System.Web.Script.Serialization;
using Color = System.Windows.Media.Color;
using Binding = System.Windows.Data.Binding;
using Image = System.Windows.Controls.Image;
using StackPanel = System.Windows.Controls.StackPanel;
using TextBox = System.Windows.Controls.TextBox;
using MessageBox = System.Windows.MessageBox;

namespace LauncherRuntime472
{
    internal static class TextMotionVisualFactory
    {
        /// <summary>
        /// One positioned piece of text. X and Y give its top-left corner on the overlay canvas,
        /// and Angle is a rotation in degrees that is applied only when IsCurved is true.
        /// </summary>
        private struct TextToken
        {
            public string Text;
            public double X;
            public double Y;
            public double Angle;
            public bool IsCurved;

            public TextToken(string text, double x, double y, double angle, bool isCurved)
            {
                Text = text;
                X = x;
                Y = y;
                Angle = angle;
                IsCurved = isCurved;
            }
        }

        /// <summary>
        /// A token paired with its measured advance width, which includes letter spacing for
        /// non-whitespace tokens. Layout sums these widths to align a line and advances through
        /// them to place each token.
        /// </summary>
        private struct MeasuredToken
        {
            public string Text;
            public double Width;

            public MeasuredToken(string text, double width)
            {
                Text = text;
                Width = width;
            }
        }

        /// <summary>
        /// The style names that get per-token animation. The set ignores case, so "waveletters"
        /// also counts as a per-glyph style here.
        /// </summary>
        private static readonly HashSet<string> PerGlyphStyles = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "WaveLetters", "BounceLetters", "Typewriter", "FlipLetters", "BlurReveal", "OrbitLetters", "ScatterGather",
            "ShimmerLetters", "RiseCascade", "DropCascade", "PopLetters", "JitterLetters", "SwingLetters", "ElasticLetters", "FadeCascade"
        };

        /// <summary>
        /// Null, empty or whitespace styles are rejected before the set lookup.
        /// </summary>
        public static bool IsPerGlyphStyle(string style)
        {
            return !string.IsNullOrWhiteSpace(style) && PerGlyphStyles.Contains(style);
        }

        /// <summary>
        /// A null item returns false, so callers can test any element before calling Create.
        /// </summary>
        public static bool ShouldUse(ElementData item)
        {
            return item != null && IsPerGlyphStyle(item.TextMotionStyle);
        }

        /// <summary>
        /// Builds the overlay and adds one animated child per non-empty token. The token's index in
        /// the layout list drives its animation delay.
        /// </summary>
        public static FrameworkElement Create(ElementData item)
        {
            // Missing sizes default to 320 by 80 and small sizes are raised to 16. For example,
            // Width 0 becomes 320 and Width 10 becomes 16.
            double width = Math.Max(16, item.Width <= 0 ? 320 : item.Width);
            double height = Math.Max(16, item.Height <= 0 ? 80 : item.Height);
            // Clipping is off so animated offsets, bounces and rotations can extend past the box.
            // Hit testing is off so the overlay does not take mouse input.
            Canvas overlay = new Canvas
            {
                Width = width,
                Height = height,
                ClipToBounds = false,
                IsHitTestVisible = false
            };

            List<TextToken> tokens = LayoutTokens(item, width, height);
            // Zero or negative speed and intensity mean 1. Other values are clamped, so a speed of
            // 5 becomes 3 and an intensity of 0.1 becomes 0.2.
            double speed = Clamp(item.TextMotionSpeed <= 0 ? 1 : item.TextMotionSpeed, 0.25, 3);
            double intensity = Clamp(item.TextMotionIntensity <= 0 ? 1 : item.TextMotionIntensity, 0.2, 3);

            // The index counts every layout token, including any skipped below, so the cascade
            // timing follows layout order.
            for (int index = 0; index < tokens.Count; index++)
            {
                TextToken token = tokens[index];
                if (string.IsNullOrEmpty(token.Text))
                {
                    continue;
                }

                TextBlock glyph = CreateTokenText(item, token.Text);
                ApplyMotion(glyph, item.TextMotionStyle, index, tokens.Count, speed, intensity);
                FrameworkElement visual = CreateTokenVisual(glyph, token);
                Canvas.SetLeft(visual, token.X);
                Canvas.SetTop(visual, token.Y);
                overlay.Children.Add(visual);
            }

            return overlay;
        }

        /// <summary>
        /// Curved tokens are wrapped in a Border that carries the arc rotation. The TextBlock's own
        /// RenderTransform is the animated group, and assigning the arc rotation to it would
        /// replace that group.
        /// </summary>
        private static FrameworkElement CreateTokenVisual(TextBlock text, TextToken token)
        {
            if (!token.IsCurved)
            {
                return text;
            }

            // The rotation pivots at 82% of the height, near the baseline, which keeps the glyph
            // sitting on the arc as it tilts.
            return new Border
            {
                Child = text,
                RenderTransformOrigin = new Point(0.5, 0.82),
                RenderTransform = new RotateTransform(token.Angle),
                IsHitTestVisible = false
            };
        }

        /// <summary>
        /// Creates the visible glyph using the same font size, family, weight, style and case as
        /// MeasureToken. Keeping these in step makes rendered widths match the measured layout.
        /// </summary>
        private static TextBlock CreateTokenText(ElementData item, string text)
        {
            double fontSize = item.FontSize <= 0 ? 24 : item.FontSize;
            TextBlock textBlock = new TextBlock
            {
                Text = ApplyCase(text, item.TextCaseMode),
                FontSize = fontSize
            };
            textBlock.FontFamily = new FontFamily(string.IsNullOrWhiteSpace(item.FontFamily) ? "Arial" : item.FontFamily);
            textBlock.FontWeight = ResolveFontStyle(item.FontStyleKey).Item1;
            textBlock.FontStyle = ResolveFontStyle(item.FontStyleKey).Item2;
            textBlock.Foreground = CreateMotionBrush(item);
            // TextOpacity is on a 0 to 100 scale. For example, 150 clamps to 100 and becomes an
            // opacity of 1.0, and NaN also gives 1.0.
            textBlock.Opacity = ResolveOpacity(item.TextOpacity) / 100.0;
            textBlock.RenderTransformOrigin = new Point(0.5, 0.5);
            // ApplyMotion expects these children in exactly this order: scale, rotate, translate.
            // It finds each transform by position and does nothing if the order or types differ.
            textBlock.RenderTransform = new TransformGroup
            {
                Children = { new ScaleTransform(1, 1), new RotateTransform(0), new TranslateTransform(0, 0) }
            };
            textBlock.TextDecorations = ResolveTextDecorations(item.TextDecorationStyle);
            ApplyBasicEffect(textBlock, item);
            return textBlock;
        }

        /// <summary>
        /// Only the Shadow and Neon effects add a bitmap effect here. Other effect names only
        /// change the brush in CreateMotionBrush, and BlurReveal can later replace this effect.
        /// </summary>
        private static void ApplyBasicEffect(TextBlock textBlock, ElementData item)
        {
            if (string.Equals(item.TextEffectStyle, "Shadow", StringComparison.OrdinalIgnoreCase))
            {
                // At the default font size of 24, the blur is max(4, 4.32) = 4.32 and the depth is
                // max(2, 2.88) = 2.88. Small fonts get the minimum values.
                textBlock.Effect = new DropShadowEffect
                {
                    Color = BrushToColor(BrushFromHex(item.TextEffectColor, Brushes.Black), Colors.Black),
                    BlurRadius = Math.Max(4, textBlock.FontSize * 0.18),
                    ShadowDepth = Math.Max(2, textBlock.FontSize * 0.12),
                    Opacity = 0.85
                };
            }
            else if (string.Equals(item.TextEffectStyle, "Neon", StringComparison.OrdinalIgnoreCase))
            {
                // A Neon glow has zero depth, so the shadow spreads evenly around the glyph. At
                // size 24 the blur radius is max(8, 8.4) = 8.4.
                textBlock.Effect = new DropShadowEffect
                {
                    Color = BrushToColor(BrushFromHex(item.TextEffectColor, Brushes.DeepSkyBlue), Colors.DeepSkyBlue),
                    BlurRadius = Math.Max(8, textBlock.FontSize * 0.35),
                    ShadowDepth = 0,
                    Opacity = 0.95
                };
            }
        }

        /// <summary>
        /// A curve value of more than 0.1 in either direction selects the arc layout. Values this
        /// close to zero use the flat layout.
        /// </summary>
        private static List<TextToken> LayoutTokens(ElementData item, double width, double height)
        {
            if (Math.Abs(item.TextEffectCurve) > 0.1)
            {
                // The curved layout recomputes the height from item.Height using the same defaults
                // and minimum as Create.
                return LayoutCurvedTokens(item, width, Math.Max(16, item.Height <= 0 ? 80 : item.Height));
            }
            return LayoutFlatTokens(item, width, height);
        }

        /// <summary>
        /// Splits the text into lines, splits each line into tokens, and positions tokens left to
        /// right from an aligned start X. Each new line moves down by one line height.
        /// </summary>
        private static List<TextToken> LayoutFlatTokens(ElementData item, double width, double height)
        {
            List<TextToken> tokens = new List<TextToken>();
            double fontSize = item.FontSize <= 0 ? 24 : item.FontSize;
            // For example, font size 24 with the default spacing of 1.2, raised to the safe
            // minimum of 1.25, gives a line height of 30.
            double lineHeight = fontSize * ResolveSafeLineSpacing(item.TextLineSpacing);
            string[] lines = (item.Text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
            // Only Button and ButtonGroup elements are centred vertically. A 80-high button with
            // one 30-high line gets top = (80 - 30) / 2 = 25, and all other types start at 0.
            double top = IsButtonText(item) ? Math.Max(0, (height - Math.Max(lineHeight, lineHeight * Math.Max(1, lines.Length))) / 2.0) : 0;

            for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
            {
                List<MeasuredToken> measured = SplitLine(lines[lineIndex], item.TextMotionUnit)
                    .Select(token => new MeasuredToken(token, MeasureToken(item, token)))
                    .ToList();
                double lineWidth = measured.Sum(token => token.Width);
                double x;
                switch (ParseTextAlignment(item.TextAlignment))
                {
                    case System.Windows.TextAlignment.Center:
                        // A 100-wide line in a 320-wide box starts at 110. Lines wider than the
                        // box are clamped to start at 0 rather than a negative X.
                        x = Math.Max(0, (width - lineWidth) / 2.0);
                        break;
                    case System.Windows.TextAlignment.Right:
                        x = Math.Max(0, width - lineWidth);
                        break;
                    default:
                        x = 0;
                        break;
                }
                double y = top + lineIndex * lineHeight;
                foreach (MeasuredToken token in measured)
                {
                    // Whitespace tokens are not drawn, but their width still advances X, so gaps
                    // between words are kept.
                    if (!string.IsNullOrWhiteSpace(token.Text))
                    {
                        tokens.Add(new TextToken(token.Text, x, y, 0, false));
                    }
                    x += token.Width;
                }
            }
            return tokens;
        }

        private static bool IsButtonText(ElementData item)
        {
            return string.Equals(item.Type, "Button", StringComparison.OrdinalIgnoreCase)
                || string.Equals(item.Type, "ButtonGroup", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Places each line's tokens along a circle whose radius depends on the line width and the
        /// curve amount. A positive curve puts the centre below the line so the text arches upward,
        /// and a negative curve puts it above so the text sags.
        /// </summary>
        private static List<TextToken> LayoutCurvedTokens(ElementData item, double width, double height)
        {
            List<TextToken> tokens = new List<TextToken>();
            double fontSize = item.FontSize <= 0 ? 24 : item.FontSize;
            double lineHeight = fontSize * ResolveSafeLineSpacing(item.TextLineSpacing);
            string[] lines = (item.Text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
            double blockHeight = Math.Max(lineHeight, lineHeight * Math.Max(1, lines.Length));
            // This sets the baseline of the first line when the text block is centred vertically.
            // With height 80, block height 30 and font size 24, it gives 25 + 21.6 = 46.6.
            double baseTop = (height - blockHeight) / 2.0 + fontSize * 0.9;
            double curve = Clamp(item.TextEffectCurve, -100, 100);
            double direction = curve >= 0 ? 1 : -1;

            for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
            {
                List<MeasuredToken> measured = SplitLine(lines[lineIndex], item.TextMotionUnit)
                    .Select(token => new MeasuredToken(token, MeasureToken(item, token)))
                    .ToList();
                double lineWidth = measured.Sum(token => token.Width);
                // Empty lines produce no tokens, but later lines still advance by the skipped
                // line's index.
                if (lineWidth <= 0)
                {
                    continue;
                }

                double lineCenterY = baseTop + lineIndex * lineHeight;
                // Text narrower than one font size is treated as one font size wide when computing
                // the radius.
                double radius = ResolveCurveRadius(Math.Max(lineWidth, fontSize), curve, fontSize);
                double lineCenterX = width / 2.0;
                double centerY = direction > 0 ? lineCenterY + radius : lineCenterY - radius;
                // startAngle starts at minus half the line width, so the line is centred on angle
                // 0, directly above or below the circle's centre.
                double startAngle = -lineWidth / 2.0;
                foreach (MeasuredToken token in measured)
                {
                    // Each token takes up at least 0.12 of the font size of arc length. Dividing
                    // the arc position of the token's centre by the radius gives its angle in
                    // radians.
                    double tokenWidth = Math.Max(fontSize * 0.12, token.Width);
                    double angle = (startAngle + tokenWidth / 2.0) / radius;
                    startAngle += tokenWidth;
                    if (string.IsNullOrWhiteSpace(token.Text))
                    {
                        continue;
                    }
                    // At angle 0, x is the horizontal middle of the box and y equals lineCenterY.
                    // Larger angles move the token around the circle.
                    double x = lineCenterX + radius * Math.Sin(angle);
                    double y = direction > 0 ? centerY - radius * Math.Cos(angle) : centerY + radius * Math.Cos(angle);
                    // The radian angle is converted to degrees. For a sagging curve the rotation
                    // is negated so glyphs tilt to follow the inverted arc.
                    double rotation = angle * 180.0 / Math.PI * direction;
                    // Moving left by half the width and up by 0.86 of the font size turns the arc
                    // point into a top-left corner, so the glyph's baseline centre lands on the
                    // arc.
                    tokens.Add(new TextToken(token.Text, x - token.Width / 2.0, y - fontSize * 0.86, rotation, true));
                }
            }
            return tokens;
        }

        /// <summary>
        /// The curve percentage maps to the total angle the text spans, from 12 degrees up to a
        /// full 360. The constant converts degrees to radians.
        /// </summary>
        private static double ResolveCurveRadius(double textWidth, double curve, double fontSize)
        {
            // For example, curve 50 gives amount 0.5 and 12 + 174 = 186 degrees, about 3.246
            // radians. A 200-wide line then gets a radius of about 61.6.
            double amount = Clamp(Math.Abs(curve) / 100.0, 0.001, 1);
            double radians = 0.017453292519943295 * (12.0 + amount * 348.0);
            // The radius never drops below 1.35 times the font size, which keeps very short or
            // gently curved text from folding into a tiny circle.
            return Math.Max(textWidth / radians, fontSize * 1.35);
        }

        /// <summary>
        /// In Word mode a line splits on single spaces, with a " " token yielded between parts. For
        /// example, "a  b" yields a, space, empty, space, b.
        /// </summary>
        private static IEnumerable<string> SplitLine(string line, string unit)
        {
            if (string.Equals(unit, "Word", StringComparison.OrdinalIgnoreCase))
            {
                string[] parts = (line ?? string.Empty).Split(' ');
                for (int index = 0; index < parts.Length; index++)
                {
                    if (index > 0)
                    {
                        yield return " ";
                    }
                    yield return parts[index];
                }
                yield break;
            }
            // Other units split into text elements rather than chars, so surrogate pairs and
            // combining marks stay in one token.
            TextElementEnumerator enumerator = StringInfo.GetTextElementEnumerator(line ?? string.Empty);
            while (enumerator.MoveNext())
            {
                yield return enumerator.GetTextElement();
            }
        }

        /// <summary>
        /// Measures one token with an unconstrained probe TextBlock styled like the rendered glyph.
        /// The result becomes that token's advance width in both layouts.
        /// </summary>
        private static double MeasureToken(ElementData item, string token)
        {
            // Empty tokens, such as those between doubled spaces in Word mode, take no width.
            if (string.IsNullOrEmpty(token))
            {
                return 0;
            }
            double fontSize = item.FontSize <= 0 ? 24 : item.FontSize;
            Tuple<FontWeight, FontStyle> style = ResolveFontStyle(item.FontStyleKey);
            TextBlock probe = new TextBlock
            {
                Text = ApplyCase(token, item.TextCaseMode),
                FontSize = fontSize,
                FontFamily = new FontFamily(string.IsNullOrWhiteSpace(item.FontFamily) ? "Arial" : item.FontFamily),
                FontWeight = style.Item1,
                FontStyle = style.Item2
            };
            probe.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // A space is at least 0.34 of the font size wide and any other token at least 0.12, so
            // 8.16 and 2.88 at size 24. Letter spacing is added only to non-whitespace tokens.
            return Math.Max(token == " " ? fontSize * 0.34 : fontSize * 0.12,
                probe.DesiredSize.Width + (string.IsNullOrWhiteSpace(token) ? 0 : item.TextLetterSpacing));
        }

        /// <summary>
        /// Attaches one or two looping animations to the glyph based on the style name. Values are
        /// scaled by offset or intensity, and the start is delayed by the token's index.
        /// </summary>
        private static void ApplyMotion(TextBlock text, string style, int index, int count, double speed, double intensity)
        {
            TransformGroup group = text.RenderTransform as TransformGroup;
            if (group == null)
            {
                return;
            }
            ScaleTransform scale = group.Children[0] as ScaleTransform;
            RotateTransform rotate = group.Children[1] as RotateTransform;
            TranslateTransform translate = group.Children[2] as TranslateTransform;
            if (scale == null || rotate == null || translate == null)
            {
                return;
            }

            // Each token starts 0.055 seconds after the one before it, divided by speed. At speed
            // 2, token 4 starts after 0.11 seconds.
            TimeSpan delay = TimeSpan.FromSeconds(index * 0.055 / speed);
            // This is the base motion distance. Font size 24 with intensity 1 gives about 9.12
            // units.
            double offset = text.FontSize * 0.38 * intensity;
            switch (style)
            {
                case "WaveLetters":
                    Animate(translate, TranslateTransform.YProperty, delay, 1.15 / speed, 0, -offset, 0, offset, 0);
                    break;
                case "BounceLetters":
                    Animate(translate, TranslateTransform.YProperty, delay, 0.8 / speed, 0, -offset * 1.15, 0, -offset * 0.35, 0);
                    break;
                case "Typewriter":
                    // The glyph is set hidden before the delayed animation begins, because the
                    // property shows its base value during the BeginTime delay.
                    text.Opacity = 0;
                    // The cycle lasts at least 1.2 seconds, and longer texts stretch it to 0.055
                    // seconds per token.
                    Animate(text, UIElement.OpacityProperty, delay, Math.Max(1.2, count * 0.055) / speed, 0, 0, 1, 1, 0);
                    break;
                case "FlipLetters":
                    // The starting scale is set to match the first keyframe so there is no jump
                    // while waiting for the delay.
                    scale.ScaleY = 0.15;
                    Animate(scale, ScaleTransform.ScaleYProperty, delay, 0.95 / speed, 0.15, 1.35, 1, 0.85, 1);
                    break;
                case "BlurReveal":
                    // The blur effect replaces any Shadow or Neon effect set earlier, and its
                    // radius is animated alongside the opacity.
                    BlurEffect blur = new BlurEffect { Radius = 12 * intensity };
                    text.Effect = blur;
                    text.Opacity = 0.25;
                    Animate(blur, BlurEffect.RadiusProperty, delay, 1.1 / speed, 12 * intensity, 0, 0, 6 * intensity, 0);
                    Animate(text, UIElement.OpacityProperty, delay, 1.1 / speed, 0.25, 1, 1, 0.7, 1);
                    break;
                case "OrbitLetters":
                    Animate(translate, TranslateTransform.XProperty, delay, 1.25 / speed, -offset * 0.5, 0, offset * 0.5, 0, -offset * 0.5);
                    Animate(translate, TranslateTransform.YProperty, delay, 1.25 / speed, 0, -offset * 0.65, 0, offset * 0.65, 0);
                    break;
                case "ScatterGather":
                    // Tokens left of the centre get a positive start offset and tokens right of it
                    // a negative one. With 5 tokens and index 0 the result is 0.36 times offset,
                    // and the middle token gets 0.
                    double scatter = (index - (count - 1) / 2.0) * -offset * 0.18;
                    Animate(translate, TranslateTransform.XProperty, delay, 1.05 / speed, scatter, -scatter * 1.8, 0, scatter * 1.2, scatter);
                    Animate(translate, TranslateTransform.YProperty, delay, 1.05 / speed, offset * 0.7, -offset * 0.25, 0, offset * 0.35, offset * 0.7);
                    break;
                case "ShimmerLetters":
                    Animate(text, UIElement.OpacityProperty, delay, 0.9 / speed, 0.42, 1, 0.62, 1, 0.42);
                    Animate(scale, ScaleTransform.ScaleXProperty, delay, 0.9 / speed, 0.96, 1.12, 1, 1.08, 0.96);
                    break;
                case "RiseCascade":
                    Animate(translate, TranslateTransform.YProperty, delay, 1.1 / speed, offset, 0, -offset * 0.15, 0, offset);
                    Animate(text, UIElement.OpacityProperty, delay, 1.1 / speed, 0.2, 1, 1, 1, 0.2);
                    break;
                case "DropCascade":
                    Animate(translate, TranslateTransform.YProperty, delay, 1.1 / speed, -offset, 0, offset * 0.15, 0, -offset);
                    Animate(text, UIElement.OpacityProperty, delay, 1.1 / speed, 0.2, 1, 1, 1, 0.2);
                    break;
                case "PopLetters":
                    // Both axes start at the first keyframe's 0.4 so the glyph does not show at
                    // full size before its delay runs out.
                    scale.ScaleX = 0.4;
                    scale.ScaleY = 0.4;
                    Animate(scale, ScaleTransform.ScaleXProperty, delay, 0.75 / speed, 0.4, 1.2, 1, 0.9, 0.4);
                    Animate(scale, ScaleTransform.ScaleYProperty, delay, 0.75 / speed, 0.4, 1.2, 1, 0.9, 0.4);
                    break;
                case "JitterLetters":
                    Animate(translate, TranslateTransform.XProperty, delay, 0.28 / speed, 0, offset * 0.22, -offset * 0.18, offset * 0.1, 0);
                    Animate(translate, TranslateTransform.YProperty, delay, 0.28 / speed, 0, -offset * 0.18, offset * 0.16, 0);
                    break;
                case "SwingLetters":
                    // The angle swings in degrees scaled by intensity, using the middle rotate
                    // transform of the group.
                    Animate(rotate, RotateTransform.AngleProperty, delay, 1 / speed, -12 * intensity, 10 * intensity, -7 * intensity, 6 * intensity, -12 * intensity);
                    break;
                case "ElasticLetters":
                    Animate(scale, ScaleTransform.ScaleXProperty, delay, 0.95 / speed, 0.75, 1.28, 0.92, 1.08, 0.75);
                    Animate(scale, ScaleTransform.ScaleYProperty, delay, 0.95 / speed, 1.25, 0.78, 1.08, 0.95, 1.25);
                    break;
                case "FadeCascade":
                    Animate(text, UIElement.OpacityProperty, delay, 1.0 / speed, 0.18, 1, 1, 0.55, 0.18);
                    break;
            }
        }

        /// <summary>
        /// Two overloads cover both kinds of target: freezable objects such as transforms and
        /// effects, and UI elements for Opacity.
        /// </summary>
        private static void Animate(Animatable target, System.Windows.DependencyProperty property, TimeSpan delay, double seconds, params double[] values)
        {
            target.BeginAnimation(property, CreateAnimation(delay, seconds, values));
        }

        private static void Animate(UIElement target, System.Windows.DependencyProperty property, TimeSpan delay, double seconds, params double[] values)
        {
            target.BeginAnimation(property, CreateAnimation(delay, seconds, values));
        }

        /// <summary>
        /// Spreads the values as evenly spaced keyframes over one cycle with sine easing, and
        /// repeats forever after the delay. Five values over 1 second land at 0, 0.25, 0.5, 0.75
        /// and 1 second.
        /// </summary>
        private static DoubleAnimationUsingKeyFrames CreateAnimation(TimeSpan delay, double seconds, params double[] values)
        {
            DoubleAnimationUsingKeyFrames animation = new DoubleAnimationUsingKeyFrames
            {
                BeginTime = delay,
                Duration = TimeSpan.FromSeconds(seconds),
                RepeatBehavior = RepeatBehavior.Forever
            };
            for (int i = 0; i < values.Length; i++)
            {
                // A single value is placed at the end of the cycle instead of dividing by zero.
                double normalized = values.Length == 1 ? 1 : i / (double)(values.Length - 1);
                animation.KeyFrames.Add(new EasingDoubleKeyFrame(values[i],
                    KeyTime.FromTimeSpan(TimeSpan.FromSeconds(seconds * normalized)),
                    new SineEase { EasingMode = EasingMode.EaseInOut }));
            }
            return animation;
        }

        /// <summary>
        /// Returns the foreground colour, defaulting to white. In Gradient mode it builds a
        /// diagonal gradient from the foreground to the gradient colour, but only when both parse
        /// as solid colours.
        /// </summary>
        private static Brush CreateTextBrush(ElementData item)
        {
            Brush fallback = BrushFromHex(item.Foreground, Brushes.White);
            Brush gradientTarget = BrushFromHex(item.TextGradientColor, Brushes.DeepSkyBlue);
            SolidColorBrush start = fallback as SolidColorBrush;
            SolidColorBrush end = gradientTarget as SolidColorBrush;
            if (!string.Equals(item.TextColorMode, "Gradient", StringComparison.OrdinalIgnoreCase) || start == null || end == null)
            {
                return fallback;
            }
            return new LinearGradientBrush(start.Color, end.Color, new Point(0, 0), new Point(1, 1));
        }

        /// <summary>
        /// Gradient colour mode takes priority. Otherwise some named effect styles select a fixed
        /// gradient or solid fill, and any other name, including Shadow, Neon and None, falls back
        /// to the text brush.
        /// </summary>
        private static Brush CreateMotionBrush(ElementData item)
        {
            if (string.Equals(item.TextColorMode, "Gradient", StringComparison.OrdinalIgnoreCase))
            {
                return CreateTextBrush(item);
            }

            // Upper-casing makes the effect name match case-insensitively, and a null name is
            // treated as None.
            switch ((item.TextEffectStyle ?? "None").ToUpperInvariant())
            {
                case "GOLD": return Gradient(Colors.White, Color.FromRgb(255, 190, 36), Color.FromRgb(126, 68, 5));
                case "METAL":
                case "SILVER": return Gradient(Colors.White, Color.FromRgb(112, 118, 132), Colors.White);
                case "DIAMOND":
                case "CRYSTAL": return Gradient(Colors.White, Color.FromRgb(80, 225, 255), Colors.White);
                case "FIRE":
                case "LAVA": return Gradient(Color.FromRgb(255, 255, 150), Color.FromRgb(255, 95, 0), Color.FromRgb(125, 0, 0));
                case "ICE": return Gradient(Colors.White, Color.FromRgb(150, 236, 255), Color.FromRgb(50, 145, 230));
                case "EMERALD": return Gradient(Color.FromRgb(205, 255, 220), Color.FromRgb(0, 170, 102), Color.FromRgb(0, 80, 58));
                case "RUBY": return Gradient(Color.FromRgb(255, 190, 205), Color.FromRgb(210, 0, 58), Color.FromRgb(95, 0, 35));
                case "HOLOGRAM": return Gradient(Color.FromRgb(255, 106, 232), Color.FromRgb(82, 255, 226), Color.FromRgb(113, 161, 255));
                case "CANDY":
                case "PASTEL": return Gradient(Color.FromRgb(255, 128, 232), Colors.White, Color.FromRgb(255, 210, 58));
                case "CHROME":
                case "BLUESTEEL": return Gradient(Colors.White, Color.FromRgb(57, 66, 83), Color.FromRgb(184, 220, 255));
                case "STONE":
                case "ANCIENT": return Gradient(Color.FromRgb(190, 170, 130), Color.FromRgb(118, 110, 100), Color.FromRgb(62, 55, 48));
                case "NEONPINK": return new SolidColorBrush(Color.FromRgb(255, 236, 255));
                case "GREENLIT": return new SolidColorBrush(Color.FromRgb(120, 255, 150));
                case "RETRO": return new SolidColorBrush(Color.FromRgb(255, 178, 24));
                default: return CreateTextBrush(item);
            }
        }

        /// <summary>
        /// Spreads the stops evenly along the top-left to bottom-right diagonal. Three colours sit
        /// at 0, 0.5 and 1.
        /// </summary>
        private static LinearGradientBrush Gradient(params Color[] colors)
        {
            LinearGradientBrush brush = new LinearGradientBrush { StartPoint = new Point(0, 0), EndPoint = new Point(1, 1) };
            for (int i = 0; i < colors.Length; i++)
            {
                brush.GradientStops.Add(new GradientStop(colors[i], colors.Length == 1 ? 1 : i / (double)(colors.Length - 1)));
            }
            return brush;
        }

        /// <summary>
        /// Parses with BrushConverter, which accepts hex strings and named colours. Blank or
        /// unparsable input gives the fallback instead of throwing.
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

        /// <summary>
        /// Only solid brushes have one colour, so anything else returns the fallback.
        /// </summary>
        private static Color BrushToColor(Brush brush, Color fallback)
        {
            SolidColorBrush solid = brush as SolidColorBrush;
            return solid == null ? fallback : solid.Color;
        }

        /// <summary>
        /// Matching ignores case, and any unknown or null value means left alignment.
        /// </summary>
        private static System.Windows.TextAlignment ParseTextAlignment(string alignment)
        {
            if (string.Equals(alignment, "Right", StringComparison.OrdinalIgnoreCase))
            {
                return System.Windows.TextAlignment.Right;
            }
            if (string.Equals(alignment, "Center", StringComparison.OrdinalIgnoreCase))
            {
                return System.Windows.TextAlignment.Center;
            }
            return System.Windows.TextAlignment.Left;
        }

        private static double ResolveOpacity(double opacity)
        {
            return double.IsNaN(opacity) ? 100 : Math.Min(100, Math.Max(0, opacity));
        }

        /// <summary>
        /// Zero, negative and NaN values mean 1.2. Other values clamp into 0.8 to 3, so 0.5 becomes
        /// 0.8 and 5 becomes 3.
        /// </summary>
        private static double ResolveLineSpacing(double lineSpacing)
        {
            return lineSpacing <= 0 || double.IsNaN(lineSpacing) ? 1.2 : Math.Min(3, Math.Max(0.8, lineSpacing));
        }

        /// <summary>
        /// Raises the spacing to at least 1.25 so animated tokens on adjacent lines have room and
        /// are less likely to overlap.
        /// </summary>
        private static double ResolveSafeLineSpacing(double lineSpacing)
        {
            return Math.Max(1.25, ResolveLineSpacing(lineSpacing));
        }

        /// <summary>
        /// Case modes match exactly. Title mode lowercases first because ToTitleCase leaves
        /// all-uppercase words unchanged.
        /// </summary>
        private static string ApplyCase(string text, string caseMode)
        {
            switch (caseMode)
            {
                case "Upper":
                    return (text ?? string.Empty).ToUpper();
                case "Lower":
                    return (text ?? string.Empty).ToLower();
                case "Title":
                    return CultureInfo.CurrentCulture.TextInfo.ToTitleCase((text ?? string.Empty).ToLower());
                default:
                    return text ?? string.Empty;
            }
        }

        /// <summary>
        /// Any other value, including null, returns null, which means no decoration.
        /// </summary>
        private static TextDecorationCollection ResolveTextDecorations(string decorationStyle)
        {
            switch (decorationStyle)
            {
                case "Underline":
                    return System.Windows.TextDecorations.Underline;
                case "Strikethrough":
                    return System.Windows.TextDecorations.Strikethrough;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Unknown or null keys give normal weight and normal style.
        /// </summary>
        private static Tuple<FontWeight, FontStyle> ResolveFontStyle(string key)
        {
            switch (key)
            {
                case "Bold":
                    return Tuple.Create(FontWeights.Bold, FontStyles.Normal);
                case "Italic":
                    return Tuple.Create(FontWeights.Normal, FontStyles.Italic);
                case "BoldItalic":
                    return Tuple.Create(FontWeights.Bold, FontStyles.Italic);
                default:
                    return Tuple.Create(FontWeights.Normal, FontStyles.Normal);
            }
        }

        private static double Clamp(double value, double minimum, double maximum)
        {
            return Math.Min(maximum, Math.Max(minimum, value));
        }
    }
}
