/*
 * Starts endless WPF animations on an element for a named style, in two ways. Animate moves the
 * element by animating its Canvas.Left and Canvas.Top attached properties around their current
 * values. AnimateWithScales instead moves a TranslateTransform inside the element's
 * RenderTransform, which leaves the Canvas position alone and scales the offsets by an amplitude.
 * Both drop blank styles and the StringTable.BP() style, fold motion styles into base styles
 * through NormalizeStyle, turn speed into a duration divisor, and pick one branch by ordinal
 * comparison. The branches build their timelines from CreatePingPong, an auto-reversing tween, and
 * CreateKeyFrames, which spaces key frames evenly; both use sine ease-in-out and repeat forever.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Localization;

namespace Launcher;

internal static class ElementAnimator
{
    /// <summary>
    /// Positions are read once up front, so every offset is relative to where the element sat at
    /// call time. BeginAnimation replaces any animation already running on the same property, but a
    /// property that an earlier style animated and this one does not keeps running.
    /// </summary>
    public static void Animate(FrameworkElement element, string style, double speed)
    {
        // A blank style, or one equal to StringTable.BP() ignoring case, starts nothing. The
        // branch tests further down are case-sensitive, so any other case variant matches no
        // branch and also starts nothing.
        if (string.IsNullOrWhiteSpace(style) || string.Equals(style, StringTable.BP(), StringComparison.OrdinalIgnoreCase))
        {
            return;
        }
        // Motion styles are skipped for a Border whose child is a Canvas, and this check runs on
        // the raw name before NormalizeStyle rewrites it.
        if (TextEffectBuilder.IsMotionStyleName(style))
        {
            if (element is Border { Child: Canvas })
            {
                return;
            }
        }
        style = NormalizeStyle(style);
        // Canvas.Left and Canvas.Top are NaN when never set, and ReadFinite turns that into 0, so
        // an unpositioned element oscillates around 0.
        double left = ReadFinite(element, Canvas.LeftProperty);
        double top = ReadFinite(element, Canvas.TopProperty);
        // Zero or negative speed means 1.0, and the rest is clamped to 0.25..3.0, which also keeps
        // Scaled from dividing by zero. Example: speed 6 clamps to 3, so the 0.85 s opacity tween
        // below runs about 0.283 s each way.
        double factor = Math.Clamp((speed <= 0.0) ? 1.0 : speed, 0.25, 3.0);

        double Scaled(double seconds) => seconds / factor;

        if (style == StringTable.aCU())
        {
            element.BeginAnimation(UIElement.OpacityProperty, CreatePingPong(1.0, 0.2, Scaled(0.85)));
        }
        else if (style == StringTable.Cb())
        {
            element.BeginAnimation(UIElement.OpacityProperty, CreatePingPong(1.0, 0.45, Scaled(0.35)));
        }
        else if (style == StringTable.aCX())
        {
            // Swings between 18 px left and 18 px right of the start. With AutoReverse, one full
            // cycle lasts twice the scaled duration.
            element.BeginAnimation(Canvas.LeftProperty, CreatePingPong(left - 18.0, left + 18.0, Scaled(0.55)));
        }
        else if (style == StringTable.aCZ())
        {
            element.BeginAnimation(Canvas.TopProperty, CreatePingPong(top, top - 14.0, Scaled(0.28)));
        }
        else if (style == StringTable.CC())
        {
            // At speed 1 the four frames fall at 0, 0.24, 0.48 and 0.72 s, rising 22 px, easing
            // back to 8 px, then returning to the start. The last frame equals the first, so each
            // repeat begins without a jump.
            element.BeginAnimation(Canvas.TopProperty, CreateKeyFrames(top, Scaled(0.72), top, top - 22.0, top - 8.0, top));
        }
        else if (style == StringTable.acc())
        {
            element.BeginAnimation(Canvas.LeftProperty, CreateKeyFrames(left, Scaled(0.38), left, left - 8.0, left + 8.0, left - 5.0, left + 5.0, left));
        }
        else if (style == StringTable.aBc())
        {
            element.BeginAnimation(Canvas.TopProperty, CreatePingPong(top - 10.0, top + 10.0, Scaled(1.4)));
        }
        else if (style == StringTable.acf())
        {
            // Both timelines share the 1.6 s duration, so the element moves right and up together,
            // then back, along a diagonal.
            element.BeginAnimation(Canvas.LeftProperty, CreatePingPong(left - 12.0, left + 12.0, Scaled(1.6)));
            element.BeginAnimation(Canvas.TopProperty, CreatePingPong(top + 5.0, top - 5.0, Scaled(1.6)));
        }
        else if (style == StringTable.CB())
        {
            // Opacity dips to 0.12 twice in each 0.52 s cycle.
            element.BeginAnimation(UIElement.OpacityProperty, CreateKeyFrames(1.0, Scaled(0.52), 1.0, 0.12, 1.0, 0.12, 1.0));
        }
        else if (style == StringTable.aaY())
        {
            element.BeginAnimation(UIElement.OpacityProperty, CreatePingPong(1.0, 0.05, Scaled(0.18)));
        }
        else if (style == StringTable.dm())
        {
            element.BeginAnimation(Canvas.TopProperty, CreateKeyFrames(top, Scaled(1.05), top, top - 8.0, top + 8.0, top - 5.0, top + 5.0, top));
        }
        else if (style == StringTable.acl())
        {
            element.BeginAnimation(Canvas.LeftProperty, CreateKeyFrames(left, Scaled(0.3), left, left + 4.0, left - 4.0, left + 2.0, left));
            element.BeginAnimation(Canvas.TopProperty, CreateKeyFrames(top, Scaled(0.3), top, top - 3.0, top + 3.0, top));
        }
        else if (style == StringTable.acn())
        {
            // There is no leading frame at the current value, so each cycle opens 28 px above with
            // opacity 0.25, overshoots 4 px below, and settles at top and full opacity. Both
            // tracks last 0.9 s and stay in step.
            element.BeginAnimation(Canvas.TopProperty, CreateKeyFrames(top, Scaled(0.9), top - 28.0, top + 4.0, top));
            element.BeginAnimation(UIElement.OpacityProperty, CreateKeyFrames(1.0, Scaled(0.9), 0.25, 1.0, 1.0));
        }
        else if (style == StringTable.acp())
        {
            element.BeginAnimation(Canvas.TopProperty, CreateKeyFrames(top, Scaled(0.9), top + 24.0, top - 3.0, top));
            element.BeginAnimation(UIElement.OpacityProperty, CreateKeyFrames(1.0, Scaled(0.9), 0.2, 1.0, 1.0));
        }
        else if (style == StringTable.CJ())
        {
            element.BeginAnimation(UIElement.OpacityProperty, CreatePingPong(0.62, 1.0, Scaled(1.2)));
        }
    }
    /// <summary>
    /// Passes speed through unchanged and fixes amplitude at 1.0, so the offsets are
    /// AnimateWithScales' base pixel values.
    /// </summary>
    public static void AnimateAtUnitSpeed(FrameworkElement element, string style, double speed)
    {
        AnimateWithScales(element, style, speed, 1.0);
    }
    /// <summary>
    /// Uses the same style table as Animate, but offsets are translate values around 0 rather than
    /// Canvas coordinates, and their base sizes are smaller than Animate's.
    /// </summary>
    public static void AnimateWithScales(FrameworkElement element, string style, double speed, double amplitude)
    {
        if (string.IsNullOrWhiteSpace(style) || string.Equals(style, StringTable.BP(), StringComparison.OrdinalIgnoreCase))
        {
            return;
        }
        // Here motion styles are skipped when the element itself is a Canvas.
        if (TextEffectBuilder.IsMotionStyleName(style) && element is Canvas)
        {
            return;
        }
        // This runs before any branch, so even opacity-only styles leave the element with the
        // centered scale-plus-translate group.
        EnsureTransforms(element);
        style = NormalizeStyle(style);
        double factor = Math.Clamp((speed <= 0.0) ? 1.0 : speed, 0.25, 3.0);
        // Amplitude follows the speed rule: zero or negative means 1.0, then the value is clamped
        // to 0.2..3.0. Example: amplitude 2 turns the -10..10 sideways sweep into -20..20 px, and
        // amplitude 10 is capped at 3, giving -30..30.
        double scale = Math.Clamp((amplitude <= 0.0) ? 1.0 : amplitude, 0.2, 3.0);

        double Scaled(double seconds) => seconds / factor;
        double Amplified(double offset) => offset * scale;

        if (style == StringTable.aCU())
        {
            // Opacity branches ignore amplitude; only translate offsets pass through Amplified.
            element.BeginAnimation(UIElement.OpacityProperty, CreatePingPong(1.0, 0.2, Scaled(0.85)));
        }
        else if (style == StringTable.Cb())
        {
            element.BeginAnimation(UIElement.OpacityProperty, CreatePingPong(1.0, 0.45, Scaled(0.35)));
        }
        else if (style == StringTable.aCX())
        {
            AnimateTranslate(element, CreatePingPong(Amplified(-10.0), Amplified(10.0), Scaled(0.55)), null);
        }
        else if (style == StringTable.aCZ())
        {
            AnimateTranslate(element, null, CreatePingPong(0.0, Amplified(-9.0), Scaled(0.28)));
        }
        else if (style == StringTable.CC())
        {
            AnimateTranslate(element, null, CreateKeyFrames(0.0, Scaled(0.72), 0.0, Amplified(-14.0), Amplified(-5.0), 0.0));
        }
        else if (style == StringTable.acc())
        {
            AnimateTranslate(element, CreateKeyFrames(0.0, Scaled(0.38), 0.0, Amplified(-6.0), Amplified(6.0), Amplified(-4.0), Amplified(4.0), 0.0), null);
        }
        else if (style == StringTable.aBc())
        {
            AnimateTranslate(element, null, CreatePingPong(Amplified(-7.0), Amplified(7.0), Scaled(1.4)));
        }
        else if (style == StringTable.acf())
        {
            AnimateTranslate(element, CreatePingPong(Amplified(-8.0), Amplified(8.0), Scaled(1.6)), CreatePingPong(Amplified(4.0), Amplified(-4.0), Scaled(1.6)));
        }
        else if (style == StringTable.CB())
        {
            element.BeginAnimation(UIElement.OpacityProperty, CreateKeyFrames(1.0, Scaled(0.52), 1.0, 0.12, 1.0, 0.12, 1.0));
        }
        else if (style == StringTable.aaY())
        {
            element.BeginAnimation(UIElement.OpacityProperty, CreatePingPong(1.0, 0.05, Scaled(0.18)));
        }
        else if (style == StringTable.dm())
        {
            AnimateTranslate(element, null, CreateKeyFrames(0.0, Scaled(1.05), 0.0, Amplified(-6.0), Amplified(6.0), Amplified(-4.0), Amplified(4.0), 0.0));
        }
        else if (style == StringTable.acl())
        {
            AnimateTranslate(element, CreateKeyFrames(0.0, Scaled(0.3), 0.0, Amplified(4.0), Amplified(-4.0), Amplified(2.0), 0.0), CreateKeyFrames(0.0, Scaled(0.3), 0.0, Amplified(-3.0), Amplified(3.0), 0.0));
        }
        else if (style == StringTable.acn())
        {
            // The translate and opacity tracks run side by side with equal 0.9 s durations, so the
            // drop-in and the fade-in finish together.
            AnimateTranslate(element, null, CreateKeyFrames(0.0, Scaled(0.9), Amplified(-18.0), Amplified(3.0), 0.0));
            element.BeginAnimation(UIElement.OpacityProperty, CreateKeyFrames(1.0, Scaled(0.9), 0.25, 1.0, 1.0));
        }
        else if (style == StringTable.acp())
        {
            AnimateTranslate(element, null, CreateKeyFrames(0.0, Scaled(0.9), Amplified(16.0), Amplified(-2.0), 0.0));
            element.BeginAnimation(UIElement.OpacityProperty, CreateKeyFrames(1.0, Scaled(0.9), 0.2, 1.0, 1.0));
        }
        else if (style == StringTable.CJ())
        {
            element.BeginAnimation(UIElement.OpacityProperty, CreatePingPong(0.62, 1.0, Scaled(1.2)));
        }
    }
    /// <summary>
    /// Folds each listed motion style onto one of the base styles that the branch chains handle.
    /// Non-motion styles pass through unchanged, and a motion style not listed here falls through
    /// to StringTable.dm(). All comparisons are ordinal and case-sensitive.
    /// </summary>
    private static string NormalizeStyle(string style)
    {
        if (!TextEffectBuilder.IsMotionStyleName(style))
        {
            return style;
        }
        if (style == StringTable.acX() || style == StringTable.ajz() || style == StringTable.aKa())
        {
            return StringTable.aCU();
        }
        if (style == StringTable.aKA() || style == StringTable.aKc() || style == StringTable.aKE())
        {
            return StringTable.CC();
        }
        if (style == StringTable.aKD())
        {
            return StringTable.acl();
        }
        if (style == StringTable.aKB())
        {
            return StringTable.acp();
        }
        if (style == StringTable.aKb())
        {
            return StringTable.acn();
        }
        if (style == StringTable.aKd() || style == StringTable.aKF())
        {
            return StringTable.acf();
        }
        if (style == StringTable.aKC() || style == StringTable.aKf())
        {
            return StringTable.acc();
        }
        if (style == StringTable.aKe())
        {
            return StringTable.Cb();
        }
        return StringTable.dm();
    }
    /// <summary>
    /// Maps NaN or infinite values to 0 so the offsets built from the result stay finite.
    /// </summary>
    private static double ReadFinite(FrameworkElement element, DependencyProperty property)
    {
        double value = (double)element.GetValue(property);
        if (double.IsNaN(value) || double.IsInfinity(value))
        {
            return 0.0;
        }
        return value;
    }
    private static void EnsureTransforms(FrameworkElement element)
    {
        // The origin is reset to the center on every call, even when the existing transforms are
        // kept.
        element.RenderTransformOrigin = new Point(0.5, 0.5);
        // An existing group is kept only when it already holds both a ScaleTransform and a
        // TranslateTransform. Any other RenderTransform, including a lone transform or a group
        // missing one of the two, is replaced and lost.
        if (element.RenderTransform is TransformGroup transformGroup && transformGroup.Children.OfType<ScaleTransform>().Any() && transformGroup.Children.OfType<TranslateTransform>().Any())
        {
            return;
        }
        element.RenderTransform = new TransformGroup
        {
            Children =
            {
                new ScaleTransform(1.0, 1.0),
                new TranslateTransform(0.0, 0.0)
            }
        };
    }
    /// <summary>
    /// A null timeline leaves that axis untouched, and only the first TranslateTransform in the
    /// group is animated.
    /// </summary>
    private static void AnimateTranslate(FrameworkElement element, AnimationTimeline x, AnimationTimeline y)
    {
        EnsureTransforms(element);
        if (!(element.RenderTransform is TransformGroup transformGroup))
        {
            return;
        }
        TranslateTransform translateTransform = transformGroup.Children.OfType<TranslateTransform>().FirstOrDefault();
        if (translateTransform != null)
        {
            if (x != null)
            {
                translateTransform.BeginAnimation(TranslateTransform.XProperty, x);
            }
            if (y != null)
            {
                translateTransform.BeginAnimation(TranslateTransform.YProperty, y);
            }
        }
    }
    /// <summary>
    /// Tweens from the first value to the second over the given seconds, then AutoReverse plays it
    /// back, so one cycle lasts twice that long. Because From is set, the property jumps to the
    /// first value when the animation starts.
    /// </summary>
    private static DoubleAnimation CreatePingPong(double from, double to, double seconds)
    {
        return new DoubleAnimation
        {
            From = from,
            To = to,
            Duration = TimeSpan.FromSeconds(seconds),
            AutoReverse = true,
            RepeatBehavior = RepeatBehavior.Forever,
            EasingFunction = new SineEase
            {
                EasingMode = EasingMode.EaseInOut
            }
        };
    }
    /// <summary>
    /// Frame i lands at seconds × i/(n−1), so five values over 0.52 s fall at 0, 0.13, 0.26, 0.39
    /// and 0.52 s. Each segment eases with sine in-out toward its frame, and any NaN entry is
    /// replaced by baseValue.
    /// </summary>
    private static DoubleAnimationUsingKeyFrames CreateKeyFrames(double baseValue, double seconds, params double[] values)
    {
        DoubleAnimationUsingKeyFrames doubleAnimationUsingKeyFrames = new DoubleAnimationUsingKeyFrames
        {
            Duration = TimeSpan.FromSeconds(seconds),
            RepeatBehavior = RepeatBehavior.Forever
        };
        for (int i = 0; i < values.Length; i++)
        {
            // A single value is placed at the end of the duration, and an empty values array adds
            // no frames.
            double progress = ((values.Length == 1) ? 1.0 : ((double)i / (double)(values.Length - 1)));
            doubleAnimationUsingKeyFrames.KeyFrames.Add(new EasingDoubleKeyFrame(double.IsNaN(values[i]) ? baseValue : values[i], KeyTime.FromTimeSpan(TimeSpan.FromSeconds(seconds * progress)), new SineEase
            {
                EasingMode = EasingMode.EaseInOut
            }));
        }
        return doubleAnimationUsingKeyFrames;
    }
}
