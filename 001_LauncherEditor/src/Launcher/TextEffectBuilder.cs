/*
 * Builds a WPF Canvas that draws an element's text as separately positioned pieces, each in its
 * own TextBlock, so that every piece can carry its own looping animation. BuildTextEffectElement
 * sizes the canvas and asks LayoutText for placements, either straight rows or an arc depending on
 * the curve value. For each placement it creates a styled TextBlock, attaches the keyframe
 * animation chosen by the motion style name, wraps arc pieces in a rotated Border and positions
 * the result. Pieces are text elements or words with separators, and their widths come from
 * measuring a detached TextBlock with the same font settings; ApplyMotion depends on the
 * three-transform group that CreateTextBlock builds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using LauncherEditor;
using Localization;

namespace Launcher
{
    public static class TextEffectBuilder
    {
        /// <summary>
        /// Case-insensitive set of the motion style names; it holds the same fifteen table strings
        /// that ApplyMotion tests branch by branch, so a new style has to be added in both places.
        /// </summary>
        private static readonly HashSet<string> MotionStyles = new(StringComparer.OrdinalIgnoreCase)
        {
            StringTable.GetString3756(), StringTable.GetString3749(), StringTable.GetString3010(), StringTable.GetString3748(), StringTable.GetString3743(),
            StringTable.GetString3754(), StringTable.GetString3751(), StringTable.GetString3753(), StringTable.GetString3746(), StringTable.GetString3747(),
            StringTable.GetString3744(), StringTable.GetString3750(), StringTable.GetString3755(), StringTable.GetString3752(), StringTable.GetString3745()
        };

        /// <summary>
        /// Null, empty or whitespace-only names are rejected before the set lookup, so callers may
        /// pass an unset style.
        /// </summary>
        public static bool IsMotionStyleName(string style)
        {
            return !string.IsNullOrWhiteSpace(style) && MotionStyles.Contains(style);
        }

        /// <summary>
        /// Only Text, Button and Label elements can have motion, and only when their motion style
        /// is one of the listed names; other element types return false whatever their style.
        /// </summary>
        public static bool IsMotionEnabled(LauncherElementData element)
        {
            return element.Type is LauncherElementType.Text or LauncherElementType.Button or LauncherElementType.Label
                && IsMotionStyleName(element.TextMotionStyle);
        }

        /// <summary>
        /// Returns a canvas holding one TextBlock, or one rotated Border, per laid-out piece; the
        /// canvas does not clip, so pieces moved by animation or placed along the arc may draw
        /// outside its bounds.
        /// </summary>
        public static FrameworkElement BuildTextEffectElement(LauncherElementData element)
        {
            // A non-positive Width or Height falls back to 320 by 80, and either side is then
            // raised to at least 16, so Width 0 gives 320 and Width 10 gives 16.
            var width = Math.Max(16, element.Width <= 0 ? 320 : element.Width);
            var height = Math.Max(16, element.Height <= 0 ? 80 : element.Height);
            // Hit testing is off on the canvas and on the rotated wrappers, so the pieces never
            // take mouse input themselves.
            var canvas = new Canvas
            {
                Width = width,
                Height = height,
                ClipToBounds = false,
                IsHitTestVisible = false
            };
            var placements = LayoutText(element, width, height);
            // A null motion style falls back to the table default before matching; a name that
            // matches no branch in ApplyMotion leaves the pieces static.
            var motionStyle = element.TextMotionStyle ?? StringTable.GetString134();
            // Zero or negative values count as 1 and are then clamped, speed to 0.25–3 and
            // intensity to 0.2–3; a speed of 5 becomes 3, which divides every duration and stagger
            // delay by 3.
            var speed = Math.Clamp(element.TextMotionSpeed <= 0 ? 1 : element.TextMotionSpeed, 0.25, 3);
            var intensity = Math.Clamp(element.TextMotionIntensity <= 0 ? 1 : element.TextMotionIntensity, 0.2, 3);

            for (var index = 0; index < placements.Count; index++)
            {
                var placement = placements[index];
                // Layout emits only non-whitespace text, so this guard normally passes; the loop
                // index and the placement count drive the per-piece stagger and the spread used by
                // some motion styles.
                if (string.IsNullOrEmpty(placement.Text)) continue;
                var textBlock = CreateTextBlock(element, placement.Text);
                // Motion is applied before wrapping, so the animation targets the TextBlock's own
                // transforms while the arc rotation sits on the outer Border, and neither
                // overwrites the other.
                ApplyMotion(textBlock, motionStyle, index, placements.Count, speed, intensity);
                var visual = WrapRotated(textBlock, placement);
                Canvas.SetLeft(visual, placement.X);
                Canvas.SetTop(visual, placement.Y);
                canvas.Children.Add(visual);
            }
            return canvas;
        }

        /// <summary>
        /// Straight placements are returned unwrapped. Arc placements get their rotation on a
        /// Border around the TextBlock, pivoting at the horizontal centre and 82% down the piece,
        /// close to the arc point that LayoutCurved aligned the piece to.
        /// </summary>
        private static FrameworkElement WrapRotated(TextBlock textBlock, PlacedText placement)
        {
            if (!placement.IsRotated) return textBlock;
            var border = new Border { Child = textBlock, RenderTransformOrigin = new Point(0.5, 0.82) };
            border.RenderTransform = new RotateTransform(placement.Rotation);
            border.IsHitTestVisible = false;
            return border;
        }

        /// <summary>
        /// Font size defaults to 24 when it is non-positive, font family and style fall back to
        /// table defaults, case is changed by TextStyles, and opacity is the clamped percentage
        /// over 100, so 80 gives 0.8.
        /// </summary>
        private static TextBlock CreateTextBlock(LauncherElementData element, string text)
        {
            var fontSize = element.FontSize <= 0 ? 24 : element.FontSize;
            var fontStyle = BlurEffectApplier.ResolveFontStyle(element.FontStyleKey ?? StringTable.GetString1159());
            // The render transform must stay Scale, Rotate, Translate in this order, because
            // ApplyMotion looks them up at index 0, 1 and 2 and does nothing if the shape differs;
            // origin 0.5,0.5 makes scale and rotate act about the piece's centre.
            var textBlock = new TextBlock
            {
                Text = TextStyles.ChangeCase(text, element.TextCaseMode),
                FontSize = fontSize,
                FontFamily = new FontFamily(string.IsNullOrWhiteSpace(element.FontFamily) ? StringTable.GetString3358() : element.FontFamily),
                FontWeight = fontStyle.Item1,
                FontStyle = fontStyle.Item2,
                Foreground = GetTextForeground(element),
                Opacity = TextStyles.ClampPercent(element.TextOpacity) / 100.0,
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = new TransformGroup
                {
                    Children =
                    {
                        new ScaleTransform(1, 1),
                        new RotateTransform(0),
                        new TranslateTransform(0, 0)
                    }
                }
            };
            TextStyles.ApplyTextDecoration(textBlock, element.TextDecorationStyle);
            // The text effect is set after decoration; a motion style that installs its own
            // BlurEffect later replaces whatever Effect this step set.
            ApplyTextEffect(textBlock, element);
            return textBlock;
        }

        /// <summary>
        /// Two named styles get a DropShadowEffect whose size grows with the font: the first is an
        /// offset shadow defaulting to black, the second a zero-depth glow defaulting to
        /// DeepSkyBlue. Any other style, including the default, falls through to the blur from
        /// TextBlurRadius.
        /// </summary>
        private static void ApplyTextEffect(TextBlock textBlock, LauncherElementData element)
        {
            var effectStyle = element.TextEffectStyle ?? StringTable.GetString134();
            if (string.Equals(effectStyle, StringTable.GetString746(), StringComparison.OrdinalIgnoreCase))
            {
                // At FontSize 40 the offset shadow gets blur 7.2 and depth 4.8; below about 22 the
                // blur floor of 4 applies, and below about 17 the depth floor of 2.
                textBlock.Effect = new DropShadowEffect
                {
                    Color = ParseColor(element.TextEffectColor, Colors.Black),
                    BlurRadius = Math.Max(4, textBlock.FontSize * 0.18),
                    ShadowDepth = Math.Max(2, textBlock.FontSize * 0.12),
                    Opacity = 0.85
                };
                return;
            }
            if (string.Equals(effectStyle, StringTable.GetString743(), StringComparison.OrdinalIgnoreCase))
            {
                // The glow radius is 35% of the font size with a floor of 8, so FontSize 24 gives
                // 8.4, and zero depth keeps the glow centred on the glyphs.
                textBlock.Effect = new DropShadowEffect
                {
                    Color = ParseColor(element.TextEffectColor, Colors.DeepSkyBlue),
                    BlurRadius = Math.Max(8, textBlock.FontSize * 0.35),
                    ShadowDepth = 0,
                    Opacity = 0.95
                };
                return;
            }
            BlurEffectApplier.ApplyBlur(textBlock, element.TextBlurRadius);
        }

        /// <summary>
        /// Gradient text configured on the element wins; otherwise the effect style picks a preset
        /// three-stop gradient or a solid colour, and anything unmatched uses the element's normal
        /// text brush.
        /// </summary>
        private static Brush GetTextForeground(LauncherElementData element)
        {
            if (TextStyles.HasGradientText(element)) return TextStyles.GetTextBrush(element);
            // Matching here is exact against the upper-cased style, unlike the case-insensitive
            // checks in ApplyTextEffect, so a table entry can match only when it is written in
            // upper case.
            var effectStyle = (element.TextEffectStyle ?? StringTable.GetString134()).ToUpperInvariant();
            if (effectStyle == StringTable.GetString3681())
            {
                return CreateGradient(
                    Colors.White,
                    Color.FromRgb(255, 190, 36),
                    Color.FromRgb(126, 68, 5));
            }
            // Several branches accept either of two table names and map both to the same preset.
            if (effectStyle == StringTable.GetString3697() || effectStyle == StringTable.GetString3686())
            {
                return CreateGradient(
                    Colors.White,
                    Color.FromRgb(112, 118, 132),
                    Colors.White);
            }
            if (effectStyle == StringTable.GetString3675() || effectStyle == StringTable.GetString3679())
            {
                return CreateGradient(
                    Colors.White,
                    Color.FromRgb(80, 225, 255),
                    Colors.White);
            }
            if (effectStyle == StringTable.GetString3682() || effectStyle == StringTable.GetString3683())
            {
                return CreateGradient(
                    Color.FromRgb(255, 255, 150),
                    Color.FromRgb(255, 95, 0),
                    Color.FromRgb(125, 0, 0));
            }
            if (effectStyle == StringTable.GetString3703())
            {
                return CreateGradient(
                    Colors.White,
                    Color.FromRgb(150, 236, 255),
                    Color.FromRgb(50, 145, 230));
            }
            if (effectStyle == StringTable.GetString3677())
            {
                return CreateGradient(
                    Color.FromRgb(205, 255, 220),
                    Color.FromRgb(0, 170, 102),
                    Color.FromRgb(0, 80, 58));
            }
            if (effectStyle == StringTable.GetString3684())
            {
                return CreateGradient(
                    Color.FromRgb(255, 190, 205),
                    Color.FromRgb(210, 0, 58),
                    Color.FromRgb(95, 0, 35));
            }
            if (effectStyle == StringTable.GetString3694())
            {
                return CreateGradient(
                    Color.FromRgb(255, 106, 232),
                    Color.FromRgb(82, 255, 226),
                    Color.FromRgb(113, 161, 255));
            }
            if (effectStyle == StringTable.GetString3700() || effectStyle == StringTable.GetString3690())
            {
                return CreateGradient(
                    Color.FromRgb(255, 128, 232),
                    Colors.White,
                    Color.FromRgb(255, 210, 58));
            }
            if (effectStyle == StringTable.GetString3691() || effectStyle == StringTable.GetString3704())
            {
                return CreateGradient(
                    Colors.White,
                    Color.FromRgb(57, 66, 83),
                    Color.FromRgb(184, 220, 255));
            }
            if (effectStyle == StringTable.GetString3698() || effectStyle == StringTable.GetString3676())
            {
                return CreateGradient(
                    Color.FromRgb(190, 170, 130),
                    Color.FromRgb(118, 110, 100),
                    Color.FromRgb(62, 55, 48));
            }
            // The last three presets are flat colours rather than gradients.
            if (effectStyle == StringTable.GetString3695())
            {
                return new SolidColorBrush(Color.FromRgb(255, 236, 255));
            }
            if (effectStyle == StringTable.GetString3693())
            {
                return new SolidColorBrush(Color.FromRgb(120, 255, 150));
            }
            if (effectStyle == StringTable.GetString3696())
            {
                return new SolidColorBrush(Color.FromRgb(255, 178, 24));
            }
            // Reached when no preset name matches, including when the default effect style is in
            // use.
            return TextStyles.GetTextBrush(element);
        }

        /// <summary>
        /// The colours are laid along the top-left to bottom-right diagonal at evenly spaced
        /// offsets, so three colours sit at 0, 0.5 and 1. A single colour is placed at offset 1,
        /// which avoids dividing by zero.
        /// </summary>
        private static LinearGradientBrush CreateGradient(params Color[] colors)
        {
            var brush = new LinearGradientBrush { StartPoint = new Point(0, 0), EndPoint = new Point(1, 1) };
            for (var index = 0; index < colors.Length; index++)
            {
                var offset = colors.Length == 1 ? 1.0 : index / (double)(colors.Length - 1);
                brush.GradientStops.Add(new GradientStop(colors[index], offset));
            }
            return brush;
        }

        /// <summary>
        /// A curve whose magnitude is 0.1 or less counts as no curve and uses straight rows;
        /// written as a negated greater-than test, it also sends a NaN curve to straight layout.
        /// </summary>
        private static List<PlacedText> LayoutText(LauncherElementData element, double width, double height)
        {
            if (!(Math.Abs(element.TextEffectCurve) > 0.1))
                return LayoutStraight(element, width, height);
            // The arc height is recomputed from the element with the same defaults and floor as
            // BuildTextEffectElement, so it equals the canvas height passed in.
            var curvedHeight = Math.Max(16, element.Height <= 0 ? 80 : element.Height);
            return LayoutCurved(element, width, curvedHeight);
        }

        /// <summary>
        /// Each line's pieces are measured, summed and placed left to right from a start chosen by
        /// alignment; whitespace pieces are not emitted but still advance x, so gaps keep their
        /// width.
        /// </summary>
        private static List<PlacedText> LayoutStraight(LauncherElementData element, double width, double height)
        {
            var placements = new List<PlacedText>();
            var lineHeight = (element.FontSize <= 0 ? 24 : element.FontSize) * TextStyles.ToMinimumLineHeight(element.TextLineSpacing);
            // Line breaks are normalised by replacing one table string with another before
            // splitting on '\n'; a null or empty text yields one empty line and so no placements.
            var lines = (element.Text ?? string.Empty).Replace(StringTable.GetString3538(), StringTable.GetString24()).Split('\n');
            // Only Buttons and Labels are centred vertically: with a line height of 30 and two
            // lines the block is 60 tall, so on an 80-high canvas top is 10. A block taller than
            // the canvas starts at 0 rather than above it.
            var top = IsVerticallyCentered(element) ? Math.Max(0, (height - Math.Max(lineHeight, lineHeight * Math.Max(1, lines.Length))) / 2) : 0;
            for (var lineIndex = 0; lineIndex < lines.Length; lineIndex++)
            {
                var segments = SplitUnits(lines[lineIndex], element.TextMotionUnit)
                    .Select(unit => new TextSegment(unit, MeasureUnit(element, unit)))
                    .ToList();
                var totalWidth = segments.Sum(segment => segment.Width);
                double startX;
                // Right and centre alignment subtract the line width from the canvas width and
                // floor at 0, so an overlong line starts at the left edge and overflows to the
                // right; at width 320 and line width 200, centre gives 60 and right gives 120.
                switch (TextStyles.ToTextAlignment(element.TextAlignment))
                {
                    case TextAlignment.Right:
                        startX = Math.Max(0, width - totalWidth);
                        break;
                    case TextAlignment.Center:
                        startX = Math.Max(0, (width - totalWidth) / 2);
                        break;
                    default:
                        startX = 0;
                        break;
                }
                var x = startX;
                // Each line's top is the block top plus its index times the line height, so empty
                // lines still take vertical space.
                var y = top + lineIndex * lineHeight;
                foreach (var segment in segments)
                {
                    if (!string.IsNullOrWhiteSpace(segment.Text)) placements.Add(new PlacedText(segment.Text, x, y, 0, false));
                    x += segment.Width;
                }
            }
            return placements;
        }

        private static bool IsVerticallyCentered(LauncherElementData element)
        {
            return element.Type is LauncherElementType.Button or LauncherElementType.Label;
        }

        /// <summary>
        /// Each line is bent around a circle whose radius comes from TextLayout.ComputeCurveRadius,
        /// using the line width (at least one font size), the clamped curve and the font size;
        /// pieces are spaced along the arc by their widths and centred on the canvas's horizontal
        /// middle.
        /// </summary>
        private static List<PlacedText> LayoutCurved(LauncherElementData element, double width, double height)
        {
            var placements = new List<PlacedText>();
            var fontSize = element.FontSize <= 0 ? 24 : element.FontSize;
            var lineHeight = fontSize * TextStyles.ToMinimumLineHeight(element.TextLineSpacing);
            var lines = (element.Text ?? string.Empty).Replace(StringTable.GetString3538(), StringTable.GetString24()).Split('\n');
            var blockHeight = Math.Max(lineHeight, lineHeight * Math.Max(1, lines.Length));
            // The first baseline sits 0.9 font sizes below the top of the vertically centred
            // block, and each later line moves down one line height.
            var baseline = (height - blockHeight) / 2 + fontSize * 0.9;
            var curve = Math.Clamp(element.TextEffectCurve, -100, 100);
            // A positive curve puts the circle's centre below the baseline, so a line's middle
            // stays highest and its ends drop; a negative curve puts the centre above, so the ends
            // rise.
            var direction = curve >= 0 ? 1 : -1;
            for (var lineIndex = 0; lineIndex < lines.Length; lineIndex++)
            {
                var segments = SplitUnits(lines[lineIndex], element.TextMotionUnit)
                    .Select(unit => new TextSegment(unit, MeasureUnit(element, unit)))
                    .ToList();
                var totalWidth = segments.Sum(segment => segment.Width);
                // A line with no measured width, such as an empty line, is skipped but still
                // counts toward the next line's baseline.
                if (totalWidth <= 0) continue;
                var lineBaseline = baseline + lineIndex * lineHeight;
                var radius = TextLayout.ComputeCurveRadius(Math.Max(totalWidth, fontSize), curve, fontSize);
                var centerX = width / 2;
                var centerY = direction > 0 ? lineBaseline + radius : lineBaseline - radius;
                var offset = -totalWidth / 2;
                foreach (var segment in segments)
                {
                    // Each piece advances by its width but at least 0.12 font sizes, and theta is
                    // the angle of its centre, arc length over radius. With line width 100, a
                    // first piece 20 wide and radius 200, theta is -40/200 = -0.2 rad, x is about
                    // centre − 39.7 and rotation about −11.5° for a positive curve.
                    var advance = Math.Max(fontSize * 0.12, segment.Width);
                    var theta = (offset + advance / 2) / radius;
                    offset += advance;
                    // Whitespace pieces still advance the offset before being skipped, so word
                    // gaps keep their arc length.
                    if (string.IsNullOrWhiteSpace(segment.Text)) continue;
                    var x = centerX + radius * Math.Sin(theta);
                    var y = direction > 0 ? centerY - radius * Math.Cos(theta) : centerY + radius * Math.Cos(theta);
                    var rotation = theta * 180 / Math.PI * direction;
                    // The stored point is the piece's top-left, shifted half its width left and
                    // 0.86 font sizes up from the arc point; IsRotated is true even at angle zero,
                    // so every arc piece gets the Border wrapper.
                    placements.Add(new PlacedText(segment.Text, x - segment.Width / 2, y - fontSize * 0.86, rotation, true));
                }
            }
            return placements;
        }

        /// <summary>
        /// When the unit setting matches one table name, the line is split on spaces and a
        /// separator string is yielded between words, so two words give word, separator, word.
        /// Otherwise it yields text elements from StringInfo, so a surrogate pair or combining
        /// sequence stays as one piece.
        /// </summary>
        private static IEnumerable<string> SplitUnits(string text, string unit)
        {
            if (string.Equals(unit, StringTable.GetString3072(), StringComparison.OrdinalIgnoreCase))
            {
                var words = text.Split(' ');
                for (var index = 0; index < words.Length; index++)
                {
                    if (index > 0) yield return StringTable.GetString635();
                    yield return words[index];
                }
                yield break;
            }

            var elements = StringInfo.GetTextElementEnumerator(text);
            while (elements.MoveNext())
            {
                yield return elements.GetTextElement();
            }
        }

        /// <summary>
        /// Lays out a detached TextBlock with the same font size, family and style as
        /// CreateTextBlock at unbounded size, and adds letter spacing to non-whitespace pieces. The
        /// width has a floor of 0.34 font sizes for the word separator and 0.12 otherwise, so at
        /// size 24 the separator is at least 8.16 wide; empty text measures 0.
        /// </summary>
        private static double MeasureUnit(LauncherElementData element, string text)
        {
            if (string.IsNullOrEmpty(text)) return 0;
            var fontSize = element.FontSize <= 0 ? 24 : element.FontSize;
            var fontStyle = BlurEffectApplier.ResolveFontStyle(element.FontStyleKey ?? StringTable.GetString1159());
            var textBlock = new TextBlock
            {
                Text = text,
                FontSize = fontSize,
                FontFamily = new FontFamily(string.IsNullOrWhiteSpace(element.FontFamily) ? StringTable.GetString3358() : element.FontFamily),
                FontWeight = fontStyle.Item1,
                FontStyle = fontStyle.Item2
            };
            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return Math.Max(text == StringTable.GetString635() ? fontSize * 0.34 : fontSize * 0.12, textBlock.DesiredSize.Width + (string.IsNullOrWhiteSpace(text) ? 0 : element.TextLetterSpacing));
        }

        /// <summary>
        /// Each piece starts 0.055 s after the previous one, divided by speed, so at speed 2 the
        /// piece at index 4 starts after 0.11 s. Amplitude is 0.38 font sizes times intensity, 9.12
        /// at size 24 and intensity 1. Branches compare names exactly and install looping keyframe
        /// animations on translate, scale, rotate, opacity or blur.
        /// </summary>
        private static void ApplyMotion(TextBlock textBlock, string style, int index, int count, double speed, double intensity)
        {
            if (textBlock.RenderTransform is not TransformGroup group
                || group.Children[0] is not ScaleTransform scale
                || group.Children[1] is not RotateTransform rotate
                || group.Children[2] is not TranslateTransform translate)
                return;

            var delay = TimeSpan.FromSeconds(index * 0.055 / speed);
            var amplitude = textBlock.FontSize * 0.38 * intensity;

            if (style == StringTable.GetString3756())
            {
                Animate(translate, TranslateTransform.YProperty, delay, 1.15 / speed, 0, -amplitude, 0, amplitude, 0);
            }
            else if (style == StringTable.GetString3749())
            {
                Animate(translate, TranslateTransform.YProperty, delay, 0.8 / speed, 0, -amplitude * 1.15, 0, -amplitude * 0.35, 0);
            }
            else if (style == StringTable.GetString3010())
            {
                // Styles that start from a changed value set it on the property first, so the
                // piece already shows that value during its start delay rather than its normal
                // state.
                textBlock.Opacity = 0;
                // The cycle lasts at least 1.2 s and grows with the piece count, 30 pieces giving
                // 1.65 s before division by speed.
                Animate(textBlock, UIElement.OpacityProperty, delay, Math.Max(1.2, count * 0.055) / speed, 0, 0, 1, 1, 0);
            }
            else if (style == StringTable.GetString3748())
            {
                scale.ScaleY = 0.15;
                Animate(scale, ScaleTransform.ScaleYProperty, delay, 0.95 / speed, 0.15, 1.35, 1, 0.85, 1);
            }
            else if (style == StringTable.GetString3743())
            {
                // This style replaces any shadow or blur from ApplyTextEffect with its own
                // BlurEffect, whose radius is animated from 12 times intensity down to 0 and back
                // partway.
                var blur = new BlurEffect { Radius = 12 * intensity };
                textBlock.Effect = blur;
                textBlock.Opacity = 0.25;
                Animate(blur, BlurEffect.RadiusProperty, delay, 1.1 / speed, 12 * intensity, 0, 0, 6 * intensity, 0);
                Animate(textBlock, UIElement.OpacityProperty, delay, 1.1 / speed, 0.25, 1, 1, 0.7, 1);
            }
            else if (style == StringTable.GetString3754())
            {
                Animate(translate, TranslateTransform.XProperty, delay, 1.25 / speed, -amplitude * 0.5, 0, amplitude * 0.5, 0, -amplitude * 0.5);
                Animate(translate, TranslateTransform.YProperty, delay, 1.25 / speed, 0, -amplitude * 0.65, 0, amplitude * 0.65, 0);
            }
            else if (style == StringTable.GetString3751())
            {
                // The horizontal offset depends on the piece's distance from the middle index:
                // with 5 pieces, index 0 gets 0.36 amplitude and index 4 gets −0.36, so the outer
                // pieces swing in opposite directions.
                var shift = (index - (count - 1) / 2.0) * -amplitude * 0.18;
                Animate(translate, TranslateTransform.XProperty, delay, 1.05 / speed, shift, -shift * 1.8, 0, shift * 1.2, shift);
                Animate(translate, TranslateTransform.YProperty, delay, 1.05 / speed, amplitude * 0.7, -amplitude * 0.25, 0, amplitude * 0.35, amplitude * 0.7);
            }
            else if (style == StringTable.GetString3753())
            {
                Animate(textBlock, UIElement.OpacityProperty, delay, 0.9 / speed, 0.42, 1, 0.62, 1, 0.42);
                Animate(scale, ScaleTransform.ScaleXProperty, delay, 0.9 / speed, 0.96, 1.12, 1, 1.08, 0.96);
            }
            else if (style == StringTable.GetString3746())
            {
                Animate(translate, TranslateTransform.YProperty, delay, 1.1 / speed, amplitude, 0, -amplitude * 0.15, 0, amplitude);
                Animate(textBlock, UIElement.OpacityProperty, delay, 1.1 / speed, 0.2, 1, 1, 1, 0.2);
            }
            else if (style == StringTable.GetString3747())
            {
                Animate(translate, TranslateTransform.YProperty, delay, 1.1 / speed, -amplitude, 0, amplitude * 0.15, 0, -amplitude);
                Animate(textBlock, UIElement.OpacityProperty, delay, 1.1 / speed, 0.2, 1, 1, 1, 0.2);
            }
            else if (style == StringTable.GetString3744())
            {
                scale.ScaleX = 0.4;
                scale.ScaleY = 0.4;
                Animate(scale, ScaleTransform.ScaleXProperty, delay, 0.75 / speed, 0.4, 1.2, 1, 0.9, 0.4);
                Animate(scale, ScaleTransform.ScaleYProperty, delay, 0.75 / speed, 0.4, 1.2, 1, 0.9, 0.4);
            }
            else if (style == StringTable.GetString3750())
            {
                Animate(translate, TranslateTransform.XProperty, delay, 0.28 / speed, 0, amplitude * 0.22, -amplitude * 0.18, amplitude * 0.1, 0);
                // Keyframes are spread evenly over the duration, so this four-value track has keys
                // at thirds while the paired X track uses quarters.
                Animate(translate, TranslateTransform.YProperty, delay, 0.28 / speed, 0, -amplitude * 0.18, amplitude * 0.16, 0);
            }
            else if (style == StringTable.GetString3755())
            {
                // The angle is in degrees about the piece's centre, swinging between −12 and 10
                // times intensity.
                Animate(rotate, RotateTransform.AngleProperty, delay, 1 / speed, -12 * intensity, 10 * intensity, -7 * intensity, 6 * intensity, -12 * intensity);
            }
            else if (style == StringTable.GetString3752())
            {
                Animate(scale, ScaleTransform.ScaleXProperty, delay, 0.95 / speed, 0.75, 1.28, 0.92, 1.08, 0.75);
                Animate(scale, ScaleTransform.ScaleYProperty, delay, 0.95 / speed, 1.25, 0.78, 1.08, 0.95, 1.25);
            }
            else if (style == StringTable.GetString3745())
            {
                Animate(textBlock, UIElement.OpacityProperty, delay, 1.0 / speed, 0.18, 1, 1, 0.55, 0.18);
            }
        }

        /// <summary>
        /// Two overloads are needed because transforms and effects are Animatable while TextBlock
        /// opacity is animated through UIElement; both start the same keyframe animation, replacing
        /// any animation already running on that property.
        /// </summary>
        private static void Animate(Animatable target, DependencyProperty property, TimeSpan delay, double duration, params double[] values)
        {
            target.BeginAnimation(property, CreateKeyFrames(delay, duration, values));
        }

        private static void Animate(UIElement target, DependencyProperty property, TimeSpan delay, double duration, params double[] values)
        {
            target.BeginAnimation(property, CreateKeyFrames(delay, duration, values));
        }

        /// <summary>
        /// One eased key is added per value, spaced evenly, so five values over 1.15 s land at 0,
        /// 0.2875, 0.575, 0.8625 and 1.15 s. BeginTime delays only the first run, so the stagger
        /// between pieces persists as a phase offset on every repeat.
        /// </summary>
        private static DoubleAnimationUsingKeyFrames CreateKeyFrames(TimeSpan delay, double duration, params double[] values)
        {
            var animation = new DoubleAnimationUsingKeyFrames
            {
                BeginTime = delay,
                Duration = TimeSpan.FromSeconds(duration),
                RepeatBehavior = RepeatBehavior.Forever
            };
            for (var index = 0; index < values.Length; index++)
            {
                var progress = values.Length == 1 ? 1.0 : index / (double)(values.Length - 1);
                animation.KeyFrames.Add(new EasingDoubleKeyFrame(
                    values[index],
                    KeyTime.FromTimeSpan(TimeSpan.FromSeconds(duration * progress)),
                    new SineEase { EasingMode = EasingMode.EaseInOut }));
            }
            return animation;
        }

        /// <summary>
        /// The position is the top-left on the canvas; Rotation is in degrees and is used only when
        /// IsRotated is set, which arc layout does for every piece.
        /// </summary>
        private readonly record struct PlacedText(string Text, double X, double Y, double Rotation, bool IsRotated);

        /// <summary>
        /// Pairs a piece of text with its width from MeasureUnit.
        /// </summary>
        private readonly record struct TextSegment(string Text, double Width);

        /// <summary>
        /// A null string is passed as empty, the fallback serves as the default brush, and any
        /// result that is not a solid brush yields the fallback colour.
        /// </summary>
        private static Color ParseColor(string color, Color fallback)
        {
            return ControlFactory.TryParseBrush(color ?? string.Empty, new SolidColorBrush(fallback)) is SolidColorBrush brush
                ? brush.Color
                : fallback;
        }
    }
}
