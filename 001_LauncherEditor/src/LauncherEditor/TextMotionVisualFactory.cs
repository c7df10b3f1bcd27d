/*
 * Renders a launcher element's text as separately placed, separately animated pieces on a canvas
 * that ignores hit testing. Create sizes the canvas, asks LayoutTokens for token positions, then
 * builds a styled TextBlock per token, attaches looping keyframe animations staggered by index,
 * and places it. Tokens sit on straight aligned lines, or on a circular arc when the curve value's
 * magnitude exceeds 0.1. Widths come from throwaway TextBlocks built with the same font defaults
 * as the rendered ones, so layout and drawing agree. ApplyMotion depends on CreateTokenText's
 * Scale, Rotate, Translate transform order.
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

namespace LauncherEditor;

public static class TextMotionVisualFactory
{
    /// <summary>
    /// Style names accepted by IsPerGlyphStyle; lookups ignore case.
    /// </summary>
    private static readonly HashSet<string> PerGlyphStyles = new(StringComparer.OrdinalIgnoreCase)
    {
        "WaveLetters", "BounceLetters", "Typewriter", "FlipLetters", "BlurReveal", "OrbitLetters",
        "ScatterGather", "ShimmerLetters", "RiseCascade", "DropCascade", "PopLetters",
        "JitterLetters", "SwingLetters", "ElasticLetters", "FadeCascade",
    };

    public static bool IsPerGlyphStyle(string style)
    {
        // Null or blank styles are rejected before the set lookup.
        return !string.IsNullOrWhiteSpace(style) && PerGlyphStyles.Contains(style);
    }

    public static bool ShouldUse(LauncherElementData data)
    {
        // Requires both an element type that carries text (plain text or either button kind) and a
        // listed per-glyph style.
        return data.Type is LauncherElementType.Text or LauncherElementType.PlayButton or LauncherElementType.Button
            && IsPerGlyphStyle(data.TextMotionStyle);
    }

    public static FrameworkElement Create(LauncherElementData data)
    {
        // Zero or negative sizes fall back to 320 by 80, then a floor of 16 applies: Width 0 gives
        // 320, Width 10 gives 16.
        var width = Math.Max(16, data.Width <= 0 ? 320 : data.Width);
        var height = Math.Max(16, data.Height <= 0 ? 80 : data.Height);
        var canvas = new Canvas
        {
            Width = width,
            Height = height,
            ClipToBounds = false,
            IsHitTestVisible = false,
        };
        // Layout uses these sanitized dimensions, so token positions match the canvas size.
        var tokens = LayoutTokens(data, width, height);
        var style = data.TextMotionStyle ?? "None";
        // Non-positive values become 1, then the result is clamped. Speed 5 becomes 3; since
        // ApplyMotion divides delays and durations by speed, higher values play faster.
        var speed = Math.Clamp(data.TextMotionSpeed <= 0 ? 1 : data.TextMotionSpeed, 0.25, 3);
        var intensity = Math.Clamp(data.TextMotionIntensity <= 0 ? 1 : data.TextMotionIntensity, 0.2, 3);
        // The loop index drives each token's stagger delay, and tokens.Count is the total used by
        // count-based timings.
        for (var index = 0; index < tokens.Count; index++)
        {
            var token = tokens[index];
            if (string.IsNullOrEmpty(token.Text))
            {
                continue;
            }

            var text = CreateTokenText(data, token.Text);
            ApplyMotion(text, style, index, tokens.Count, speed, intensity);
            FrameworkElement visual = CreateTokenVisual(text, token);
            // Token coordinates are the top-left corner of the token's box within the canvas.
            Canvas.SetLeft(visual, token.X);
            Canvas.SetTop(visual, token.Y);
            canvas.Children.Add(visual);
        }

        return canvas;
    }

    /// <summary>
    /// Angle is in degrees and is only applied when IsCurved is true.
    /// </summary>
    private readonly record struct TextToken(string Text, double X, double Y, double Angle, bool IsCurved);
    /// <summary>
    /// Width is the advance used for layout, already including letter spacing and a minimum width.
    /// </summary>
    private readonly record struct MeasuredToken(string Text, double Width);

    /// <summary>
    /// Curved tokens are wrapped in a Border that carries the rotation, because the TextBlock's own
    /// RenderTransform is the group that the animations drive. The 0.82 vertical origin pivots the
    /// rotation near the bottom-middle of the box.
    /// </summary>
    private static FrameworkElement CreateTokenVisual(TextBlock text, TextToken token)
    {
        if (!token.IsCurved)
        {
            return text;
        }

        return new Border
        {
            Child = text,
            RenderTransformOrigin = new Point(0.5, 0.82),
            RenderTransform = new RotateTransform(token.Angle),
            IsHitTestVisible = false,
        };
    }

    /// <summary>
    /// Font defaults (24, Arial, Regular) match MeasureToken so rendered widths match measured
    /// ones. Opacity is stored on a 0–100 scale and divided down here. The transform group must
    /// stay Scale, Rotate, Translate, because ApplyMotion finds them by index 0, 1 and 2.
    /// </summary>
    private static TextBlock CreateTokenText(LauncherElementData data, string text)
    {
        var size = data.FontSize <= 0 ? 24.0 : data.FontSize;
        var typography = TextVisualHelper.ResolveFontStyle(data.FontStyleKey ?? "Regular");
        var textBlock = new TextBlock
        {
            Text = TextFormattingHelper.ApplyCase(text, data.TextCaseMode),
            FontSize = size,
            FontFamily = new FontFamily(string.IsNullOrWhiteSpace(data.FontFamily) ? "Arial" : data.FontFamily),
            FontWeight = typography.weight,
            FontStyle = typography.style,
            Foreground = CreateMotionBrush(data),
            Opacity = TextFormattingHelper.ResolveOpacity(data.TextOpacity) / 100.0,
            RenderTransformOrigin = new Point(0.5, 0.5),
            RenderTransform = new TransformGroup
            {
                Children =
                {
                    new ScaleTransform(1, 1),
                    new RotateTransform(0),
                    new TranslateTransform(0, 0),
                },
            },
        };
        // Runs before ApplyMotion, so a BlurReveal motion later replaces any Effect set here.
        TextFormattingHelper.ApplyDecorations(textBlock, data.TextDecorationStyle);
        ApplyBasicEffect(textBlock, data);
        return textBlock;
    }

    /// <summary>
    /// Shadow and Neon scale with font size: at FontSize 40, Shadow gets blur 7.2 and depth 4.8,
    /// while Neon gets blur 14 with no offset. Any other style falls through to the blur helper,
    /// which reads the separate blur radius setting.
    /// </summary>
    private static void ApplyBasicEffect(TextBlock textBlock, LauncherElementData data)
    {
        var effect = data.TextEffectStyle ?? "None";
        if (string.Equals(effect, "Shadow", StringComparison.OrdinalIgnoreCase))
        {
            textBlock.Effect = new DropShadowEffect
            {
                Color = ToColor(data.TextEffectColor, Colors.Black),
                BlurRadius = Math.Max(4, textBlock.FontSize * 0.18),
                ShadowDepth = Math.Max(2, textBlock.FontSize * 0.12),
                Opacity = 0.85,
            };
            return;
        }
        if (string.Equals(effect, "Neon", StringComparison.OrdinalIgnoreCase))
        {
            textBlock.Effect = new DropShadowEffect
            {
                Color = ToColor(data.TextEffectColor, Colors.DeepSkyBlue),
                BlurRadius = Math.Max(8, textBlock.FontSize * 0.35),
                ShadowDepth = 0,
                Opacity = 0.95,
            };
            return;
        }
        TextVisualHelper.ApplyBlur(textBlock, data.TextBlurRadius);
    }

    /// <summary>
    /// Gradient text settings win. Otherwise the effect style, uppercased so matching ignores case,
    /// picks a preset brush. Unknown styles use the helper's normal text brush.
    /// </summary>
    private static Brush CreateMotionBrush(LauncherElementData data)
    {
        if (TextFormattingHelper.UsesGradientText(data))
        {
            return TextFormattingHelper.CreateTextBrush(data);
        }

        var effect = (data.TextEffectStyle ?? "None").ToUpperInvariant();
        return effect switch
        {
            "GOLD" => Gradient(Colors.White, Color.FromRgb(255, 190, 36), Color.FromRgb(126, 68, 5)),
            "METAL" or "SILVER" => Gradient(Colors.White, Color.FromRgb(112, 118, 132), Colors.White),
            "DIAMOND" or "CRYSTAL" => Gradient(Colors.White, Color.FromRgb(80, 225, 255), Colors.White),
            "FIRE" or "LAVA" => Gradient(Color.FromRgb(255, 255, 150), Color.FromRgb(255, 95, 0), Color.FromRgb(125, 0, 0)),
            "ICE" => Gradient(Colors.White, Color.FromRgb(150, 236, 255), Color.FromRgb(50, 145, 230)),
            "EMERALD" => Gradient(Color.FromRgb(205, 255, 220), Color.FromRgb(0, 170, 102), Color.FromRgb(0, 80, 58)),
            "RUBY" => Gradient(Color.FromRgb(255, 190, 205), Color.FromRgb(210, 0, 58), Color.FromRgb(95, 0, 35)),
            "HOLOGRAM" => Gradient(Color.FromRgb(255, 106, 232), Color.FromRgb(82, 255, 226), Color.FromRgb(113, 161, 255)),
            "CANDY" or "PASTEL" => Gradient(Color.FromRgb(255, 128, 232), Colors.White, Color.FromRgb(255, 210, 58)),
            "CHROME" or "BLUESTEEL" => Gradient(Colors.White, Color.FromRgb(57, 66, 83), Color.FromRgb(184, 220, 255)),
            "STONE" or "ANCIENT" => Gradient(Color.FromRgb(190, 170, 130), Color.FromRgb(118, 110, 100), Color.FromRgb(62, 55, 48)),
            "NEONPINK" => new SolidColorBrush(Color.FromRgb(255, 236, 255)),
            "GREENLIT" => new SolidColorBrush(Color.FromRgb(120, 255, 150)),
            "RETRO" => new SolidColorBrush(Color.FromRgb(255, 178, 24)),
            _ => TextFormattingHelper.CreateTextBrush(data),
        };
    }

    /// <summary>
    /// Stops are spread evenly along the top-left to bottom-right diagonal: three colors land at
    /// offsets 0, 0.5 and 1. A single color sits at offset 1.
    /// </summary>
    private static LinearGradientBrush Gradient(params Color[] colors)
    {
        var brush = new LinearGradientBrush { StartPoint = new Point(0, 0), EndPoint = new Point(1, 1) };
        for (var index = 0; index < colors.Length; index++)
        {
            brush.GradientStops.Add(new GradientStop(colors[index], colors.Length == 1 ? 1 : index / (double)(colors.Length - 1)));
        }
        return brush;
    }

    private static List<TextToken> LayoutTokens(LauncherElementData data, double width, double height)
    {
        // Curve values within ±0.1 count as flat. The curved height is recomputed with the same
        // defaults Create used, so it equals the height passed in.
        if (Math.Abs(data.TextEffectCurve) > 0.1)
        {
            var curveHeight = Math.Max(16, data.Height <= 0 ? 80 : data.Height);
            return LayoutCurvedTokens(data, width, curveHeight);
        }
        return LayoutFlatTokens(data, width, height);
    }

    /// <summary>
    /// Places tokens left to right on each line, stacking lines by the scaled line height.
    /// </summary>
    private static List<TextToken> LayoutFlatTokens(LauncherElementData data, double width, double height)
    {
        var tokens = new List<TextToken>();
        var fontSize = data.FontSize <= 0 ? 24 : data.FontSize;
        var lineHeight = fontSize * TextFormattingHelper.ResolveSafeLineSpacing(data.TextLineSpacing);
        // CRLF is normalized first, so Windows line breaks split into the same lines as plain LF.
        var lines = (data.Text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
        // At least one line height is reserved, even for empty text.
        var totalHeight = Math.Max(lineHeight, lineHeight * Math.Max(1, lines.Length));
        // Button text is centered vertically, while other elements start at the top. With height
        // 80 and two 30-pixel lines, startY is 10; overflowing text clamps to 0.
        var startY = IsButtonText(data) ? Math.Max(0, (height - totalHeight) / 2) : 0;
        for (var line = 0; line < lines.Length; line++)
        {
            var measured = SplitLine(lines[line], data.TextMotionUnit)
                .Select(token => new MeasuredToken(token, MeasureToken(data, token)))
                .ToList();
            var lineWidth = measured.Sum(item => item.Width);
            var startX = TextFormattingHelper.ParseTextAlignment(data.TextAlignment) switch
            {
                TextAlignment.Right => Math.Max(0, width - lineWidth),
                TextAlignment.Center => Math.Max(0, (width - lineWidth) / 2),
                _ => 0,
            };
            var x = startX;
            var y = startY + line * lineHeight;
            foreach (var token in measured)
            {
                // Whitespace tokens emit nothing but still advance x, so spaces keep their gap
                // between visible tokens.
                if (!string.IsNullOrWhiteSpace(token.Text))
                {
                    tokens.Add(new TextToken(token.Text, x, y, 0, false));
                }
                x += token.Width;
            }
        }
        return tokens;
    }

    private static bool IsButtonText(LauncherElementData data)
    {
        return data.Type is LauncherElementType.PlayButton or LauncherElementType.Button;
    }

    /// <summary>
    /// Each token's distance along its line becomes an angle on a circle centred horizontally on
    /// the canvas. Angle equals arc length divided by radius, so the line's midpoint sits at angle
    /// 0, at the top or bottom of the circle.
    /// </summary>
    private static List<TextToken> LayoutCurvedTokens(LauncherElementData data, double width, double height)
    {
        var tokens = new List<TextToken>();
        var fontSize = data.FontSize <= 0 ? 24 : data.FontSize;
        var lineHeight = fontSize * TextFormattingHelper.ResolveSafeLineSpacing(data.TextLineSpacing);
        var lines = (data.Text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
        var contentHeight = Math.Max(lineHeight, lineHeight * Math.Max(1, lines.Length));
        // Centres the block of lines vertically, then drops by 0.9 of the font size to reach the
        // first line's reference height.
        var baseTop = (height - contentHeight) / 2 + fontSize * 0.9;
        var curve = Math.Clamp(data.TextEffectCurve, -100, 100);
        // A positive curve puts the circle's centre below the line, so text arches upward; a
        // negative curve puts the centre above.
        var direction = curve >= 0 ? 1.0 : -1.0;
        for (var line = 0; line < lines.Length; line++)
        {
            var measured = SplitLine(lines[line], data.TextMotionUnit)
                .Select(token => new MeasuredToken(token, MeasureToken(data, token)))
                .ToList();
            var arcWidth = measured.Sum(item => item.Width);
            // Blank lines emit nothing but still use their line index, so later lines keep their
            // vertical spacing.
            if (arcWidth <= 0)
            {
                continue;
            }

            var top = baseTop + line * lineHeight;
            var radius = TextCurveGeometryHelper.ResolveRadius(Math.Max(arcWidth, fontSize), curve, fontSize);
            var centerX = width / 2;
            var centerY = direction > 0 ? top + radius : top - radius;
            // Starting at minus half the line width centers the line on angle 0.
            var traveled = -arcWidth / 2;
            foreach (var token in measured)
            {
                var tokenWidth = Math.Max(fontSize * 0.12, token.Width);
                // Angle is taken at the token's midpoint. With radius 200 and a token centered 50
                // past the middle, theta is 0.25 rad, about 14.3°.
                var theta = (traveled + tokenWidth / 2) / radius;
                traveled += tokenWidth;
                if (string.IsNullOrWhiteSpace(token.Text))
                {
                    continue;
                }

                var px = centerX + radius * Math.Sin(theta);
                // At theta 0 this yields py equal to top for either direction, so the line's
                // middle stays at its flat height.
                var py = direction > 0 ? centerY - radius * Math.Cos(theta) : centerY + radius * Math.Cos(theta);
                // Rotation follows the tangent; the sign flips for downward curves so glyphs lean
                // the matching way.
                var angle = theta * 180 / Math.PI * direction;
                // Shifts left by half the token width so it centres on the arc point, and up by
                // 0.86 of the font size so the box sits above that point.
                tokens.Add(new TextToken(token.Text, px - token.Width / 2, py - fontSize * 0.86, angle, true));
            }
        }
        return tokens;
    }

    /// <summary>
    /// Word mode splits on single spaces and yields a " " token between words, so spaces are
    /// measured and advanced separately; repeated spaces yield empty words that measure 0.
    /// Otherwise the line is split into text elements, so surrogate pairs and combining marks stay
    /// together.
    /// </summary>
    private static IEnumerable<string> SplitLine(string line, string unit)
    {
        if (string.Equals(unit, "Word", StringComparison.OrdinalIgnoreCase))
        {
            var words = line.Split(' ');
            for (var index = 0; index < words.Length; index++)
            {
                if (index > 0)
                {
                    yield return " ";
                }
                yield return words[index];
            }
            yield break;
        }

        var enumerator = StringInfo.GetTextElementEnumerator(line);
        while (enumerator.MoveNext())
        {
            yield return enumerator.GetTextElement();
        }
    }

    /// <summary>
    /// Measures with an unconstrained TextBlock using the same font defaults and case transform as
    /// CreateTokenText.
    /// </summary>
    private static double MeasureToken(LauncherElementData data, string token)
    {
        if (string.IsNullOrEmpty(token))
        {
            return 0;
        }
        var fontSize = data.FontSize <= 0 ? 24 : data.FontSize;
        var typography = TextVisualHelper.ResolveFontStyle(data.FontStyleKey ?? "Regular");
        var textBlock = new TextBlock
        {
            Text = TextFormattingHelper.ApplyCase(token, data.TextCaseMode),
            FontSize = fontSize,
            FontFamily = new FontFamily(string.IsNullOrWhiteSpace(data.FontFamily) ? "Arial" : data.FontFamily),
            FontWeight = typography.weight,
            FontStyle = typography.style,
        };
        textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        // Letter spacing is added only to visible tokens, so spaces do not grow with it.
        var visibleSpacing = string.IsNullOrWhiteSpace(token) ? 0 : data.TextLetterSpacing;
        // Minimum widths keep tokens from collapsing. A space is at least 0.34 of the font size
        // (8.16 at size 24); any other token is at least 0.12.
        return Math.Max(token == " " ? fontSize * 0.34 : fontSize * 0.12, textBlock.DesiredSize.Width + visibleSpacing);
    }

    private static void ApplyMotion(TextBlock text, string style, int index, int count, double speed, double intensity)
    {
        // Without the Scale, Rotate, Translate group built by CreateTokenText, the token stays
        // static.
        if (text.RenderTransform is not TransformGroup group
            || group.Children[0] is not ScaleTransform scale
            || group.Children[1] is not RotateTransform rotate
            || group.Children[2] is not TranslateTransform translate)
        {
            return;
        }

        // Delay grows by 0.055 s per token, divided by speed: index 4 at speed 2 starts after 0.11
        // s. Amount is 0.38 of the font size times intensity, 9.12 px at size 24 and intensity 1.
        var delay = TimeSpan.FromSeconds(index * 0.055 / speed);
        var amount = text.FontSize * 0.38 * intensity;
        // Style names not listed here leave the token without animation.
        switch (style)
        {
            case "WaveLetters":
                Animate(translate, TranslateTransform.YProperty, delay, 1.15 / speed, 0, -amount, 0, amount, 0);
                break;
            case "BounceLetters":
                Animate(translate, TranslateTransform.YProperty, delay, 0.8 / speed, 0, -amount * 1.15, 0, -amount * 0.35, 0);
                break;
            case "Typewriter":
                // The base value is set to the first keyframe so the token already looks that way
                // while it waits out its delay. FlipLetters, BlurReveal and PopLetters do the
                // same.
                text.Opacity = 0;
                // Duration grows with token count so the cascade fits: 30 tokens give max(1.2,
                // 1.65) = 1.65 s at speed 1.
                Animate(text, UIElement.OpacityProperty, delay, Math.Max(1.2, count * 0.055) / speed, 0, 0, 1, 1, 0);
                break;
            case "FlipLetters":
                scale.ScaleY = 0.15;
                Animate(scale, ScaleTransform.ScaleYProperty, delay, 0.95 / speed, 0.15, 1.35, 1, 0.85, 1);
                break;
            case "BlurReveal":
                // Replaces any shadow or blur Effect set by ApplyBasicEffect.
                var blur = new BlurEffect { Radius = 12 * intensity };
                text.Effect = blur;
                text.Opacity = 0.25;
                Animate(blur, BlurEffect.RadiusProperty, delay, 1.1 / speed, 12 * intensity, 0, 0, 6 * intensity, 0);
                Animate(text, UIElement.OpacityProperty, delay, 1.1 / speed, 0.25, 1, 1, 0.7, 1);
                break;
            case "OrbitLetters":
                Animate(translate, TranslateTransform.XProperty, delay, 1.25 / speed, -amount * 0.5, 0, amount * 0.5, 0, -amount * 0.5);
                Animate(translate, TranslateTransform.YProperty, delay, 1.25 / speed, 0, -amount * 0.65, 0, amount * 0.65, 0);
                break;
            case "ScatterGather":
                // The starting x offset pulls tokens toward the middle. With count 5, index 0 gets
                // +0.36 × amount and index 4 gets −0.36 × amount.
                var center = (index - (count - 1) / 2.0) * -amount * 0.18;
                Animate(translate, TranslateTransform.XProperty, delay, 1.05 / speed, center, -center * 1.8, 0, center * 1.2, center);
                Animate(translate, TranslateTransform.YProperty, delay, 1.05 / speed, amount * 0.7, -amount * 0.25, 0, amount * 0.35, amount * 0.7);
                break;
            case "ShimmerLetters":
                Animate(text, UIElement.OpacityProperty, delay, 0.9 / speed, 0.42, 1, 0.62, 1, 0.42);
                Animate(scale, ScaleTransform.ScaleXProperty, delay, 0.9 / speed, 0.96, 1.12, 1, 1.08, 0.96);
                break;
            case "RiseCascade":
                Animate(translate, TranslateTransform.YProperty, delay, 1.1 / speed, amount, 0, -amount * 0.15, 0, amount);
                Animate(text, UIElement.OpacityProperty, delay, 1.1 / speed, 0.2, 1, 1, 1, 0.2);
                break;
            case "DropCascade":
                Animate(translate, TranslateTransform.YProperty, delay, 1.1 / speed, -amount, 0, amount * 0.15, 0, -amount);
                Animate(text, UIElement.OpacityProperty, delay, 1.1 / speed, 0.2, 1, 1, 1, 0.2);
                break;
            case "PopLetters":
                scale.ScaleX = 0.4;
                scale.ScaleY = 0.4;
                Animate(scale, ScaleTransform.ScaleXProperty, delay, 0.75 / speed, 0.4, 1.2, 1, 0.9, 0.4);
                Animate(scale, ScaleTransform.ScaleYProperty, delay, 0.75 / speed, 0.4, 1.2, 1, 0.9, 0.4);
                break;
            case "JitterLetters":
                Animate(translate, TranslateTransform.XProperty, delay, 0.28 / speed, 0, amount * 0.22, -amount * 0.18, amount * 0.1, 0);
                // The y track has four values, so its keyframes fall at thirds, while the x
                // track's five values fall at quarters.
                Animate(translate, TranslateTransform.YProperty, delay, 0.28 / speed, 0, -amount * 0.18, amount * 0.16, 0);
                break;
            case "SwingLetters":
                Animate(rotate, RotateTransform.AngleProperty, delay, 1.0 / speed, -12 * intensity, 10 * intensity, -7 * intensity, 6 * intensity, -12 * intensity);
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
    /// Transforms and effects animate through Animatable.BeginAnimation.
    /// </summary>
    private static void Animate(Animatable target, DependencyProperty property, TimeSpan delay, double seconds, params double[] values)
    {
        target.BeginAnimation(property, CreateAnimation(delay, seconds, values));
    }

    /// <summary>
    /// TextBlock opacity animates through UIElement.BeginAnimation, a separate method, hence this
    /// second overload.
    /// </summary>
    private static void Animate(UIElement target, DependencyProperty property, TimeSpan delay, double seconds, params double[] values)
    {
        target.BeginAnimation(property, CreateAnimation(delay, seconds, values));
    }

    /// <summary>
    /// Values are spaced evenly in time with sine ease-in-out and loop forever. BeginTime applies
    /// only once, so the stagger between tokens persists across loops. Five values over 1 s land at
    /// 0, 0.25, 0.5, 0.75 and 1 s.
    /// </summary>
    private static DoubleAnimationUsingKeyFrames CreateAnimation(TimeSpan delay, double seconds, params double[] values)
    {
        var animation = new DoubleAnimationUsingKeyFrames { BeginTime = delay, Duration = TimeSpan.FromSeconds(seconds), RepeatBehavior = RepeatBehavior.Forever };
        for (var index = 0; index < values.Length; index++)
        {
            var position = values.Length == 1 ? 1 : index / (double)(values.Length - 1);
            animation.KeyFrames.Add(new EasingDoubleKeyFrame(values[index], KeyTime.FromTimeSpan(TimeSpan.FromSeconds(seconds * position)), new SineEase { EasingMode = EasingMode.EaseInOut }));
        }
        return animation;
    }

    /// <summary>
    /// Null is parsed as an empty string. The fallback is used whenever the parse result is not a
    /// solid brush.
    /// </summary>
    private static Color ToColor(string? hex, Color fallback)
    {
        return UiFactory.TryParseBrush(hex ?? string.Empty, new SolidColorBrush(fallback)) is SolidColorBrush solid
            ? solid.Color
            : fallback;
    }
}
