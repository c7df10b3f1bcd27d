/*
 * Starts endlessly repeating WPF animations on an element from a named motion style, with
 * durations shortened or lengthened by a speed factor. Apply moves the element itself by animating
 * Canvas.Left, Canvas.Top and Opacity around its current canvas position, while ApplyInline leaves
 * layout alone and animates a TranslateTransform inside the element's RenderTransform, also
 * scaling offsets by an intensity factor. Both entry points ignore null, blank or "None" styles,
 * skip per-glyph styles on what looks like a per-glyph container, and reduce any other per-glyph
 * style to a whole-element one through NormalizeWholeElementStyle. Style names matching no switch
 * case start nothing.
 */
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net.WebSockets;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Application = System.Windows.Application;
using Color = System.Windows.Media.Color;
using FlowDirection = System.Windows.FlowDirection;
using Key = System.Windows.Input.Key;
using TextUnderline = System.Windows.TextDecoration;
using TextStrikethrough = System.Windows.TextDecoration;
using IOPath = System.IO.Path;

namespace LauncherRuntime472 {
    internal static class TextMotionRuntimeHelper {
        public static void Apply(FrameworkElement element, string style, double speed) {
            if (element == null || string.IsNullOrWhiteSpace(style) || string.Equals(style, "None", StringComparison.OrdinalIgnoreCase)) {
                return;
            }

            // A Border whose child is a Canvas counts as a per-glyph container, so per-glyph
            // styles start nothing on it here; on any other element they fall through to the
            // whole-element mapping below.
            if (TextMotionVisualFactory.IsPerGlyphStyle(style) && element is Border borderContainer && borderContainer.Child is Canvas) {
                return;
            }

            style = NormalizeWholeElementStyle(style);
            // Unset canvas coordinates read as NaN and become 0 in CanvasValue, so an element
            // without Canvas.Left animates around x = 0.
            double x = CanvasValue(element, Canvas.LeftProperty);
            double y = CanvasValue(element, Canvas.TopProperty);
            // Zero or negative speed means normal speed; others are held to 0.25..3, so speed 2
            // turns Fade's 0.85 s into 0.425 s and speed 10 acts like 3 (about 0.283 s).
            double speedFactor = Clamp(speed <= 0 ? 1 : speed, 0.25, 3);
            Func<double, double> Duration = seconds => seconds / speedFactor;
            // Matching is case-sensitive, unlike the "None" check above, so "fade" starts no
            // animation.
            switch (style) {
                case "Fade":
                    element.BeginAnimation(UIElement.OpacityProperty, Repeat(1, 0.2, Duration(0.85)));
                    break;
                case "Pulse":
                    element.BeginAnimation(UIElement.OpacityProperty, Repeat(1, 0.45, Duration(0.35)));
                    break;
                case "Slide":
                    // Swings 18 units either side of the current left position rather than
                    // starting from it.
                    element.BeginAnimation(Canvas.LeftProperty, Repeat(x - 18, x + 18, Duration(0.55)));
                    break;
                case "Pop":
                    element.BeginAnimation(Canvas.TopProperty, Repeat(y, y - 14, Duration(0.28)));
                    break;
                case "Bounce":
                    // Four key values spread evenly over 0.72 s at speed 1 give key times 0, 0.24,
                    // 0.48 and 0.72 s; the first base argument only replaces NaN values.
                    element.BeginAnimation(Canvas.TopProperty, KeyFrames(y, Duration(0.72), y, y - 22, y - 8, y));
                    break;
                case "Shake":
                    element.BeginAnimation(Canvas.LeftProperty, KeyFrames(x, Duration(0.38), x, x - 8, x + 8, x - 5, x + 5, x));
                    break;
                case "Float":
                    element.BeginAnimation(Canvas.TopProperty, Repeat(y - 10, y + 10, Duration(1.4)));
                    break;
                case "Drift":
                    element.BeginAnimation(Canvas.LeftProperty, Repeat(x - 12, x + 12, Duration(1.6)));
                    // Both axes share one duration so the horizontal and vertical swings stay in
                    // step, tracing a diagonal back and forth.
                    element.BeginAnimation(Canvas.TopProperty, Repeat(y + 5, y - 5, Duration(1.6)));
                    break;
                case "Flash":
                    element.BeginAnimation(UIElement.OpacityProperty, KeyFrames(1, Duration(0.52), 1, 0.12, 1, 0.12, 1));
                    break;
                case "Blink":
                    element.BeginAnimation(UIElement.OpacityProperty, Repeat(1, 0.05, Duration(0.18)));
                    break;
                case "Wave":
                    element.BeginAnimation(Canvas.TopProperty, KeyFrames(y, Duration(1.05), y, y - 8, y + 8, y - 5, y + 5, y));
                    break;
                case "Jitter":
                    element.BeginAnimation(Canvas.LeftProperty, KeyFrames(x, Duration(0.30), x, x + 4, x - 4, x + 2, x));
                    element.BeginAnimation(Canvas.TopProperty, KeyFrames(y, Duration(0.30), y, y - 3, y + 3, y));
                    break;
                case "Drop":
                    // Starts 28 units above, overshoots 4 below, then settles; because the key
                    // frames repeat forever, the element jumps back up and drops again every
                    // cycle.
                    element.BeginAnimation(Canvas.TopProperty, KeyFrames(y, Duration(0.9), y - 28, y + 4, y));
                    element.BeginAnimation(UIElement.OpacityProperty, KeyFrames(1, Duration(0.9), 0.25, 1, 1));
                    break;
                case "Rise":
                    element.BeginAnimation(Canvas.TopProperty, KeyFrames(y, Duration(0.9), y + 24, y - 3, y));
                    element.BeginAnimation(UIElement.OpacityProperty, KeyFrames(1, Duration(0.9), 0.2, 1, 1));
                    break;
                case "Breath":
                    element.BeginAnimation(UIElement.OpacityProperty, Repeat(0.62, 1, Duration(1.2)));
                    break;
            }
        }

        /// <summary>
        /// Keeps normal intensity, so offsets match the unscaled values in the switch below.
        /// </summary>
        public static void ApplyInline(FrameworkElement element, string style, double speed) {
            ApplyInline(element, style, speed, 1);
        }

        public static void ApplyInline(FrameworkElement element, string style, double speed, double intensity) {
            if (element == null || string.IsNullOrWhiteSpace(style) || string.Equals(style, "None", StringComparison.OrdinalIgnoreCase)) {
                return;
            }

            // Here a bare Canvas is the per-glyph container, unlike Apply, which looks for a
            // Canvas inside a Border.
            if (TextMotionVisualFactory.IsPerGlyphStyle(style) && element is Canvas) {
                return;
            }

            // Runs for every style, opacity-only ones included, so the element always ends up with
            // a centred origin and a scale-plus-translate group.
            EnsureInlineTransform(element);
            style = NormalizeWholeElementStyle(style);
            double speedFactor = Clamp(speed <= 0 ? 1 : speed, 0.25, 3);
            // Same clamping rule as speed but with range 0.2..3; intensity 2 widens Slide to
            // -20..20 and Pop to a 18-unit lift.
            double intensityFactor = Clamp(intensity <= 0 ? 1 : intensity, 0.2, 3);
            Func<double, double> Duration = seconds => seconds / speedFactor;
            Func<double, double> Amount = value => value * intensityFactor;
            switch (style) {
                case "Fade":
                    element.BeginAnimation(UIElement.OpacityProperty, Repeat(1, 0.2, Duration(0.85)));
                    break;
                case "Pulse":
                    element.BeginAnimation(UIElement.OpacityProperty, Repeat(1, 0.45, Duration(0.35)));
                    break;
                case "Slide":
                    // Passing null for Y leaves any running Y animation on the shared translate
                    // untouched.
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
                    InlineTranslate(element, KeyFrames(0, Duration(0.30), 0, Amount(4), Amount(-4), Amount(2), 0), KeyFrames(0, Duration(0.30), 0, Amount(-3), Amount(3), 0));
                    break;
                case "Drop":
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

        /// <summary>
        /// Names that are not per-glyph come back unchanged; per-glyph names with no explicit case
        /// fall to "Wave".
        /// </summary>
        private static string NormalizeWholeElementStyle(string style) {
            if (!TextMotionVisualFactory.IsPerGlyphStyle(style)) return style;
            switch (style) {
                case "Typewriter":
                case "BlurReveal":
                case "FadeCascade": return "Fade";
                case "PopLetters":
                case "BounceLetters":
                case "ElasticLetters": return "Bounce";
                case "JitterLetters": return "Jitter";
                case "RiseCascade": return "Rise";
                case "DropCascade": return "Drop";
                case "ScatterGather":
                case "OrbitLetters": return "Drift";
                case "FlipLetters":
                case "SwingLetters": return "Shake";
                case "ShimmerLetters": return "Pulse";
                default: return "Wave";
            }
        }

        /// <summary>
        /// Both canvas attached properties are doubles, so the cast holds for the callers here; NaN
        /// or infinite values become 0.
        /// </summary>
        private static double CanvasValue(FrameworkElement element, DependencyProperty property) {
            double value = (double)element.GetValue(property);
            return double.IsNaN(value) || double.IsInfinity(value) ? 0 : value;
        }

        /// <summary>
        /// A TransformGroup that already holds both a ScaleTransform and a TranslateTransform is
        /// kept, so repeated calls reuse the same translate; any other RenderTransform is discarded
        /// and replaced by a fresh group of scale 1 then translate 0.
        /// </summary>
        private static void EnsureInlineTransform(FrameworkElement element) {
            element.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            TransformGroup group = element.RenderTransform as TransformGroup;
            if (group != null && group.Children.OfType<ScaleTransform>().Any() && group.Children.OfType<TranslateTransform>().Any()) return;
            group = new TransformGroup();
            group.Children.Add(new ScaleTransform(1, 1));
            group.Children.Add(new TranslateTransform(0, 0));
            element.RenderTransform = group;
        }

        /// <summary>
        /// Calls EnsureInlineTransform again so the group is present even when the caller skipped
        /// it, then animates the first TranslateTransform found; a null animation leaves that axis
        /// as it is.
        /// </summary>
        private static void InlineTranslate(FrameworkElement element, AnimationTimeline xAnimation, AnimationTimeline yAnimation) {
            EnsureInlineTransform(element);
            TransformGroup group = element.RenderTransform as TransformGroup;
            if (group == null) return;
            TranslateTransform translate = group.Children.OfType<TranslateTransform>().FirstOrDefault();
            if (translate == null) return;
            if (xAnimation != null) translate.BeginAnimation(TranslateTransform.XProperty, xAnimation);
            if (yAnimation != null) translate.BeginAnimation(TranslateTransform.YProperty, yAnimation);
        }

        /// <summary>
        /// With AutoReverse the given seconds cover one direction only, so Fade at speed 1 takes
        /// 1.7 s for a full dim-and-return cycle.
        /// </summary>
        private static DoubleAnimation Repeat(double from, double to, double seconds) {
            return new DoubleAnimation {
                From = from,
                To = to,
                Duration = TimeSpan.FromSeconds(seconds),
                AutoReverse = true,
                RepeatBehavior = RepeatBehavior.Forever,
                EasingFunction = new SineEase { EasingMode = EasingMode.EaseInOut }
            };
        }

        /// <summary>
        /// Key frames are spread evenly over the duration: three values over 0.9 s land at 0, 0.45
        /// and 0.9 s. Each frame eases from the previous value, and with no AutoReverse each cycle
        /// jumps back to the first value, which is why most callers begin and end on the same
        /// value.
        /// </summary>
        private static DoubleAnimationUsingKeyFrames KeyFrames(double baseValue, double seconds, params double[] values) {
            DoubleAnimationUsingKeyFrames animation = new DoubleAnimationUsingKeyFrames {
                Duration = TimeSpan.FromSeconds(seconds),
                RepeatBehavior = RepeatBehavior.Forever
            };
            for (int i = 0; i < values.Length; i++) {
                // A lone value is placed at the end of the duration to avoid dividing by zero.
                double keyTime = values.Length == 1 ? 1 : i / (double)(values.Length - 1);
                animation.KeyFrames.Add(new EasingDoubleKeyFrame(double.IsNaN(values[i]) ? baseValue : values[i], KeyTime.FromTimeSpan(TimeSpan.FromSeconds(seconds * keyTime)), new SineEase { EasingMode = EasingMode.EaseInOut }));
            }
            return animation;
        }

        /// <summary>
        /// A NaN value passes through unchanged because both comparisons are false.
        /// </summary>
        private static double Clamp(double value, double minimum, double maximum) {
            return value < minimum ? minimum : value > maximum ? maximum : value;
        }
    }
}
