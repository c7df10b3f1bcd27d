/*
 * Lists the text motion presets and starts the WPF animations that play them.
 * TextMotionPresetCatalog pairs each stored preset key with a display key and answers
 * case-insensitive membership checks. TextMotionRuntimeHelper.Apply moves an element by animating
 * Canvas.Left and Canvas.Top around its current position. ApplyInline instead animates a
 * TranslateTransform inside the element's RenderTransform and scales distances by an intensity
 * factor. Both skip per-glyph styles on elements of a particular shape, map other per-glyph styles
 * to a whole-element motion, and build every animation through Repeat or KeyFrames, which loop
 * forever.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Brushes = System.Windows.Media.Brushes;
using SkiaSharp;

namespace LauncherEditor
{
    internal static class TextMotionPresetCatalog
    {
        /// <summary>
        /// Each tuple pairs the key stored as a preset value with a separate display key. The
        /// whole-element keys are the exact strings the runtime switches compare against.
        /// </summary>
        public static IReadOnlyList<(string Key, string DisplayKey)> All { get; } =
        [
            ("None", "TextMotionNone"),
            ("Fade", "TextMotionFade"),
            ("Pulse", "TextMotionPulse"),
            ("Slide", "TextMotionSlide"),
            ("Pop", "TextMotionPop"),
            ("Bounce", "TextMotionBounce"),
            ("Shake", "TextMotionShake"),
            ("Float", "TextMotionFloat"),
            ("Drift", "TextMotionDrift"),
            ("Flash", "TextMotionFlash"),
            ("Blink", "TextMotionBlink"),
            ("Wave", "TextMotionWave"),
            ("Jitter", "TextMotionJitter"),
            ("Drop", "TextMotionDrop"),
            ("Rise", "TextMotionRise"),
            ("Breath", "TextMotionBreath"),
            ("WaveLetters", "TextMotionWaveLetters"),
            ("BounceLetters", "TextMotionBounceLetters"),
            ("Typewriter", "TextMotionTypewriter"),
            ("FlipLetters", "TextMotionFlipLetters"),
            ("BlurReveal", "TextMotionBlurReveal"),
            ("OrbitLetters", "TextMotionOrbitLetters"),
            ("ScatterGather", "TextMotionScatterGather"),
            ("ShimmerLetters", "TextMotionShimmerLetters"),
            ("RiseCascade", "TextMotionRiseCascade"),
            ("DropCascade", "TextMotionDropCascade"),
            ("PopLetters", "TextMotionPopLetters"),
            ("JitterLetters", "TextMotionJitterLetters"),
            ("SwingLetters", "TextMotionSwingLetters"),
            ("ElasticLetters", "TextMotionElasticLetters"),
            ("FadeCascade", "TextMotionFadeCascade")
        ];

        public static bool Contains(string? key)
        {
            // Matching ignores case, and a null key matches nothing because no entry is null. The
            // runtime switches compare exact case, so a key that passes here in another casing
            // starts no animation there.
            foreach (var (presetKey, _) in All)
            {
                if (string.Equals(presetKey, key, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }

    internal static class TextMotionRuntimeHelper
    {
        public static void Apply(FrameworkElement element, string? style, double speed)
        {
            // Null, blank and "None" in any casing leave the element without animation.
            if (string.IsNullOrWhiteSpace(style) || string.Equals(style, "None", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // A per-glyph style on a Border whose child is a Canvas is left untouched here. On any
            // other element, the style is mapped to a whole-element equivalent below.
            if (TextMotionVisualFactory.IsPerGlyphStyle(style) && element is Border { Child: Canvas })
            {
                return;
            }

            style = NormalizeWholeElementStyle(style);
            // Positions are read once, with unset or infinite values treated as 0, so every offset
            // below is relative to where the element sat when this call ran.
            var x = CanvasValue(element, Canvas.LeftProperty);
            var y = CanvasValue(element, Canvas.TopProperty);
            // Speed scales time only. Non-positive means 1 and other values clamp to 0.25 to 3, so
            // speed 2 halves every duration (Fade's 0.85 s becomes 0.425 s) and speed 10 acts as
            // 3.
            var speedFactor = Math.Clamp(speed <= 0 ? 1.0 : speed, 0.25, 3.0);

            double Duration(double seconds) => seconds / speedFactor;

            // Cases match exact casing, and a style that matches none starts no animation. Each
            // BeginAnimation replaces any animation already running on that property.
            switch (style)
            {
                case "Fade":
                    element.BeginAnimation(UIElement.OpacityProperty, Repeat(1, 0.2, Duration(0.85)));
                    break;
                case "Pulse":
                    element.BeginAnimation(UIElement.OpacityProperty, Repeat(1, 0.45, Duration(0.35)));
                    break;
                case "Slide":
                    // Repeat durations cover one direction, so with auto-reverse Slide swings from
                    // x - 18 to x + 18 and back in 1.1 s at speed 1.
                    element.BeginAnimation(Canvas.LeftProperty, Repeat(x - 18, x + 18, Duration(0.55)));
                    break;
                case "Pop":
                    element.BeginAnimation(Canvas.TopProperty, Repeat(y, y - 14, Duration(0.28)));
                    break;
                case "Bounce":
                    // Keyframes are evenly spaced, so Bounce's four values fall at 0, 0.24, 0.48
                    // and 0.72 s at speed 1 and end back at y, which lets the loop repeat without
                    // a jump.
                    element.BeginAnimation(Canvas.TopProperty, KeyFrames(y, Duration(0.72), y, y - 22, y - 8, y));
                    break;
                case "Shake":
                    element.BeginAnimation(
                        Canvas.LeftProperty,
                        KeyFrames(
                            x,
                            Duration(0.38),
                            x,
                            x - 8,
                            x + 8,
                            x - 5,
                            x + 5,
                            x));
                    break;
                case "Float":
                    element.BeginAnimation(Canvas.TopProperty, Repeat(y - 10, y + 10, Duration(1.4)));
                    break;
                case "Drift":
                    element.BeginAnimation(Canvas.LeftProperty, Repeat(x - 12, x + 12, Duration(1.6)));
                    // Both axes share one duration, so the element moves back and forth along a
                    // diagonal, rising as it moves right.
                    element.BeginAnimation(Canvas.TopProperty, Repeat(y + 5, y - 5, Duration(1.6)));
                    break;
                case "Flash":
                    // The five values give two dips to 0.12 opacity in each 0.52 s cycle at speed
                    // 1.
                    element.BeginAnimation(UIElement.OpacityProperty, KeyFrames(1, Duration(0.52), 1, 0.12, 1, 0.12, 1));
                    break;
                case "Blink":
                    element.BeginAnimation(UIElement.OpacityProperty, Repeat(1, 0.05, Duration(0.18)));
                    break;
                case "Wave":
                    element.BeginAnimation(
                        Canvas.TopProperty,
                        KeyFrames(
                            y,
                            Duration(1.05),
                            y,
                            y - 8,
                            y + 8,
                            y - 5,
                            y + 5,
                            y));
                    break;
                case "Jitter":
                    element.BeginAnimation(
                        Canvas.LeftProperty,
                        KeyFrames(
                            x,
                            Duration(0.3),
                            x,
                            x + 4,
                            x - 4,
                            x + 2,
                            x));
                    // Left and Top use loops of the same length, so the horizontal and vertical
                    // patterns stay in step each cycle.
                    element.BeginAnimation(
                        Canvas.TopProperty,
                        KeyFrames(
                            y,
                            Duration(0.3),
                            y,
                            y - 3,
                            y + 3,
                            y));
                    break;
                case "Drop":
                    // Drop starts 28 above y and ends at y, and keyframe loops do not reverse, so
                    // each cycle restarts with a jump back up while opacity starts again at 0.25.
                    element.BeginAnimation(Canvas.TopProperty, KeyFrames(y, Duration(0.9), y - 28, y + 4, y));
                    element.BeginAnimation(UIElement.OpacityProperty, KeyFrames(1, Duration(0.9), 0.25, 1, 1));
                    break;
                case "Rise":
                    // Rise starts 24 below y and likewise jumps back each cycle, with opacity
                    // restarting at 0.2.
                    element.BeginAnimation(Canvas.TopProperty, KeyFrames(y, Duration(0.9), y + 24, y - 3, y));
                    element.BeginAnimation(UIElement.OpacityProperty, KeyFrames(1, Duration(0.9), 0.2, 1, 1));
                    break;
                case "Breath":
                    // Breath rises from 0.62 to full opacity and back, one full cycle every 2.4 s
                    // at speed 1.
                    element.BeginAnimation(UIElement.OpacityProperty, Repeat(0.62, 1, Duration(1.2)));
                    break;
            }
        }

        public static void ApplyInline(FrameworkElement element, string? style, double speed)
        {
            // Passes intensity 1, so distances stay at their base values.
            ApplyInline(element, style, speed, 1.0);
        }

        public static void ApplyInline(FrameworkElement element, string? style, double speed, double intensity)
        {
            if (string.IsNullOrWhiteSpace(style) || string.Equals(style, "None", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // A per-glyph style on a Canvas is left untouched here.
            if (TextMotionVisualFactory.IsPerGlyphStyle(style) && element is Canvas)
            {
                return;
            }

            // The transform group is installed before the style switch, so even opacity-only
            // styles replace a RenderTransform that lacks the scale and translate pair.
            EnsureInlineTransform(element);
            style = NormalizeWholeElementStyle(style);
            var speedFactor = Math.Clamp(speed <= 0 ? 1.0 : speed, 0.25, 3.0);
            // Intensity scales distances only, never opacity or time. Non-positive means 1 and
            // other values clamp to 0.2 to 3, so Float at intensity 2 swings ±14 instead of ±7.
            var intensityFactor = Math.Clamp(intensity <= 0 ? 1.0 : intensity, 0.2, 3.0);

            double Duration(double seconds) => seconds / speedFactor;
            double Amount(double value) => value * intensityFactor;

            switch (style)
            {
                case "Fade":
                    element.BeginAnimation(UIElement.OpacityProperty, Repeat(1, 0.2, Duration(0.85)));
                    break;
                case "Pulse":
                    element.BeginAnimation(UIElement.OpacityProperty, Repeat(1, 0.45, Duration(0.35)));
                    break;
                case "Slide":
                    // These offsets are relative to the element's laid-out position, because they
                    // animate the translate transform rather than Canvas coordinates. They are
                    // also smaller than Apply's, for example Slide moves ±10 here against ±18
                    // there.
                    InlineTranslate(element, Repeat(Amount(-10), Amount(10), Duration(0.55)), null);
                    break;
                case "Pop":
                    InlineTranslate(element, null, Repeat(0, Amount(-9), Duration(0.28)));
                    break;
                case "Bounce":
                    InlineTranslate(element, null, KeyFrames(0, Duration(0.72), 0, Amount(-14), Amount(-5), 0));
                    break;
                case "Shake":
                    InlineTranslate(element, KeyFrames(0, Duration(0.38), 0, Amount(-6), Amount(6), Amount(-4), Amount(4), 0), null);
                    break;
                case "Float":
                    InlineTranslate(element, null, Repeat(Amount(-7), Amount(7), Duration(1.4)));
                    break;
                case "Drift":
                    // The horizontal and vertical loops share 1.6 s, giving the same rising
                    // diagonal as Apply at a smaller size.
                    InlineTranslate(element, Repeat(Amount(-8), Amount(8), Duration(1.6)), Repeat(Amount(4), Amount(-4), Duration(1.6)));
                    break;
                case "Flash":
                    element.BeginAnimation(UIElement.OpacityProperty, KeyFrames(1, Duration(0.52), 1, 0.12, 1, 0.12, 1));
                    break;
                case "Blink":
                    element.BeginAnimation(UIElement.OpacityProperty, Repeat(1, 0.05, Duration(0.18)));
                    break;
                case "Wave":
                    InlineTranslate(element, null, KeyFrames(0, Duration(1.05), 0, Amount(-6), Amount(6), Amount(-4), Amount(4), 0));
                    break;
                case "Jitter":
                    // Jitter drives both axes with loops of the same 0.3 s length so their
                    // patterns stay aligned.
                    InlineTranslate(element, KeyFrames(0, Duration(0.3), 0, Amount(4), Amount(-4), Amount(2), 0), KeyFrames(0, Duration(0.3), 0, Amount(-3), Amount(3), 0));
                    break;
                case "Drop":
                    // As in Apply, Drop and Rise start offset and end at 0, so each non-reversing
                    // cycle restarts with a jump.
                    InlineTranslate(element, null, KeyFrames(0, Duration(0.9), Amount(-18), Amount(3), 0));
                    element.BeginAnimation(UIElement.OpacityProperty, KeyFrames(1, Duration(0.9), 0.25, 1, 1));
                    break;
                case "Rise":
                    InlineTranslate(element, null, KeyFrames(0, Duration(0.9), Amount(16), Amount(-2), 0));
                    element.BeginAnimation(UIElement.OpacityProperty, KeyFrames(1, Duration(0.9), 0.2, 1, 1));
                    break;
                case "Breath":
                    element.BeginAnimation(UIElement.OpacityProperty, Repeat(0.62, 1, Duration(1.2)));
                    break;
            }
        }

        private static string NormalizeWholeElementStyle(string style)
        {
            // Per-glyph styles fold onto a whole-element motion, for example RiseCascade becomes
            // Rise. A per-glyph name not listed here falls to Wave, and styles that are not
            // per-glyph pass through unchanged.
            return TextMotionVisualFactory.IsPerGlyphStyle(style)
                ? style switch
                {
                    "Typewriter" or "BlurReveal" or "FadeCascade" => "Fade",
                    "PopLetters" or "BounceLetters" or "ElasticLetters" => "Bounce",
                    "JitterLetters" => "Jitter",
                    "RiseCascade" => "Rise",
                    "DropCascade" => "Drop",
                    "ScatterGather" or "OrbitLetters" => "Drift",
                    "FlipLetters" or "SwingLetters" => "Shake",
                    "ShimmerLetters" => "Pulse",
                    _ => "Wave"
                }
                : style;
        }

        private static double CanvasValue(FrameworkElement element, DependencyProperty property)
        {
            // Canvas.Left and Canvas.Top are NaN when unset. Both NaN and infinity read as 0, so
            // the animated positions stay finite.
            var value = (double)element.GetValue(property);
            return double.IsNaN(value) || double.IsInfinity(value) ? 0 : value;
        }

        private static void EnsureInlineTransform(FrameworkElement element)
        {
            // Centering the origin makes the ScaleTransform scale around the middle of the
            // element.
            element.RenderTransformOrigin = new Point(0.5, 0.5);

            // An existing group that already holds both a ScaleTransform and a TranslateTransform
            // is reused with any other children it has. Any other RenderTransform is replaced and
            // lost.
            if (element.RenderTransform is TransformGroup group &&
                group.Children.OfType<ScaleTransform>().Any() &&
                group.Children.OfType<TranslateTransform>().Any())
            {
                return;
            }

            // Scale comes first and translate second, so translation is applied after scaling and
            // the offsets are not scaled.
            element.RenderTransform = new TransformGroup
            {
                Children =
                {
                    new ScaleTransform(1, 1),
                    new TranslateTransform(0, 0)
                }
            };
        }

        private static void InlineTranslate(FrameworkElement element, AnimationTimeline? xAnimation, AnimationTimeline? yAnimation)
        {
            EnsureInlineTransform(element);

            if (element.RenderTransform is not TransformGroup group)
            {
                return;
            }

            // Only the first TranslateTransform in the group is animated.
            var translate = group.Children.OfType<TranslateTransform>().FirstOrDefault();
            if (translate == null)
            {
                return;
            }

            // A null animation leaves that axis's current value and any running animation alone.
            if (xAnimation != null)
            {
                translate.BeginAnimation(TranslateTransform.XProperty, xAnimation);
            }

            if (yAnimation != null)
            {
                translate.BeginAnimation(TranslateTransform.YProperty, yAnimation);
            }
        }

        private static DoubleAnimation Repeat(double from, double to, double seconds)
        {
            // From and To are fixed, and auto-reverse plays the same duration back, so one full
            // cycle takes twice the given seconds. The loop never ends, and sine easing slows the
            // motion at both ends.
            var animation = new DoubleAnimation
            {
                From = from,
                To = to,
                Duration = TimeSpan.FromSeconds(seconds),
                AutoReverse = true,
                RepeatBehavior = RepeatBehavior.Forever,
                EasingFunction = new SineEase { EasingMode = EasingMode.EaseInOut }
            };

            return animation;
        }

        private static DoubleAnimationUsingKeyFrames KeyFrames(double baseValue, double seconds, params double[] values)
        {
            // There is no auto-reverse, so the loop jumps from the last value back to the first. A
            // sequence meant to loop smoothly must end where it starts.
            var animation = new DoubleAnimationUsingKeyFrames
            {
                Duration = TimeSpan.FromSeconds(seconds),
                RepeatBehavior = RepeatBehavior.Forever
            };

            for (var index = 0; index < values.Length; index++)
            {
                // Value i lands at seconds * i / (n - 1); for example, five values over 0.52 s
                // fall at 0, 0.13, 0.26, 0.39 and 0.52 s. A single value sits at the end, NaN
                // entries take baseValue, and each frame eases with a sine curve.
                var ratio = values.Length == 1 ? 1 : index / (double)(values.Length - 1);
                animation.KeyFrames.Add(new EasingDoubleKeyFrame(
                    double.IsNaN(values[index]) ? baseValue : values[index],
                    KeyTime.FromTimeSpan(TimeSpan.FromSeconds(seconds * ratio)),
                    new SineEase { EasingMode = EasingMode.EaseInOut }));
            }

            return animation;
        }
    }
}
