/*
 * Gives launcher buttons, each a Border whose Tag holds a LauncherElementData, animated responses
 * to mouse interaction and a way to preview those effects in the editor. AttachHoverHandlers
 * subscribes once per Border to Loaded, MouseEnter, MouseLeave and left-button down and up. Each
 * handler first resets transforms and effects, then starts the idle, hover or click animation and
 * asks ButtonElementFactory for the matching state visual. Every scale or translate animation
 * works on a shared TransformGroup of scale, translate and optional rotate, which the Ensure
 * methods create or keep on the Border and on its content.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace LauncherSupport
{
    // 作用：给启动器里的按钮挂上悬浮和点击动效。
    // 输入：按钮自己的容器Border和元素属性。
    // 输出：鼠标进入/离开/按下/松开时的缩放、透明度和光效变化。
    internal static class BorderEffects
    {
        /// <summary>
        /// Attached bool flag, false by default, set on a Border once its handlers are subscribed
        /// so that later calls do not add a second set of handlers.
        /// </summary>
        private static readonly DependencyProperty HandlersAttachedProperty = DependencyProperty.RegisterAttached(
            Localization.StringTable.CK(),
            typeof(bool),
            typeof(BorderEffects),
            new PropertyMetadata(false));

        // 作用：给Border挂上加载、悬停和点击的处理器，同一个Border只挂一次。
        // 输入：按钮容器Border。
        // 输出：鼠标交互时按它携带的元素属性播放对应动效。
        public static void AttachHoverHandlers(Border border)
        {
            // A Border already marked returns here, so calling this again for the same Border adds
            // no duplicate event subscriptions.
            if ((bool)border.GetValue(HandlersAttachedProperty))
            {
                return;
            }

            // The flag is set before subscribing; a Border reached again during setup still sees
            // it as attached.
            border.SetValue(HandlersAttachedProperty, true);
            // On load the transform group is built first, because the idle, hover and click
            // animations all look up its scale and translate children.
            border.Loaded += delegate
            {
                EnsureBorderTransform(border);
                if (border.Tag is LauncherEditor.LauncherElementData data)
                    ApplyIdleEffect(border, data);
            };
            // Each handler reads the data from Tag when it fires, not when it is attached, so a
            // Tag replaced later is honoured, and a Border whose Tag is not LauncherElementData
            // gets no animation.
            border.MouseEnter += delegate
            {
                if (border.Tag is not LauncherEditor.LauncherElementData data)
                    return;

                // The content is reset first so any idle animation on the same scale and translate
                // properties is replaced before the hover effect starts.
                ResetContent(border);
                ApplyHoverEffect(border, data);
                LauncherEditor.ButtonElementFactory.ApplyStateVisual(border, data, Localization.StringTable.bV());
            };
            border.MouseLeave += delegate
            {
                if (border.Tag is not LauncherEditor.LauncherElementData data)
                    return;
                // Leaving passes true so any hover glow on the Border is removed as well as its
                // scale and offset.
                ResetBorder(border, true);
                LauncherEditor.ButtonElementFactory.ApplyStateVisual(border, data, Localization.StringTable.Ck());
                ApplyIdleEffect(border, data);
            };
            // Preview events fire before child elements handle the press, so the click feedback
            // also plays when the content underneath consumes the mouse button.
            border.PreviewMouseLeftButtonDown += delegate
            {
                if (border.Tag is LauncherEditor.LauncherElementData data)
                {
                    ApplyClickEffect(border, data);
                    LauncherEditor.ButtonElementFactory.ApplyStateVisual(border, data, Localization.StringTable.Cj());
                }
            };
            border.PreviewMouseLeftButtonUp += delegate
            {
                if (border.Tag is not LauncherEditor.LauncherElementData data)
                    return;
                // Passing false keeps the Border's Effect, so a hover glow stays in place while
                // the pointer is still over the button after release.
                ResetBorder(border, false);
                // The pointer may have left while the button was held, so the state after release
                // follows IsMouseOver rather than always returning to hover.
                string state = border.IsMouseOver
                    ? Localization.StringTable.bV()
                    : Localization.StringTable.Ck();
                LauncherEditor.ButtonElementFactory.ApplyStateVisual(border, data, state);
                if (border.IsMouseOver)
                {
                    ApplyHoverEffect(border, data);
                }
                else
                {
                    ApplyIdleEffect(border, data);
                }
            };
        }

        // 作用：先复位按钮，再按配置预览悬停、点击或待机效果。
        // 输入：按钮容器和它的配置数据。
        // 输出：有悬停效果时播放悬停效果，否则有点击效果时播放点击效果，否则播放待机效果。
        public static void ApplyElementEffects(FrameworkElement element, LauncherEditor.LauncherElementData data)
        {
            // Only Border containers carry the transform group and content these effects use; any
            // other element is ignored.
            if (element is not Border border)
                return;

            ResetBorder(border, true);
            EnsureBorderTransform(border);

            // The comparison ignores case, and hover wins: when HoverEffect differs from the BP()
            // name the click effect is not previewed even if one is set.
            if (!string.Equals(
                data.HoverEffect,
                Localization.StringTable.BP(),
                StringComparison.OrdinalIgnoreCase))
            {
                ApplyHoverEffect(border, data);
                LauncherEditor.ButtonElementFactory.ApplyStateVisual(border, data, Localization.StringTable.bV());
                return;
            }

            // Reached only when the hover effect matches BP(); the click effect is then previewed
            // in the same way.
            if (!string.Equals(
                data.ClickEffect,
                Localization.StringTable.BP(),
                StringComparison.OrdinalIgnoreCase))
            {
                ApplyClickEffect(border, data);
                LauncherEditor.ButtonElementFactory.ApplyStateVisual(border, data, Localization.StringTable.Cj());
                return;
            }

            // With neither a hover nor a click effect set, the preview falls back to the idle
            // animation.
            ApplyIdleEffect(border, data);
        }

        // 作用：按悬停效果类型决定缩放、光效或摆动。
        // 输入：按钮容器和它的悬停效果数据。
        // 输出：按配置设置发光尺寸、缩放倍率或弹性位移。
        private static void ApplyHoverEffect(Border border, LauncherEditor.LauncherElementData data)
        {
            EnsureBorderTransform(border);
            // Each case uses a when guard with == on the StringTable values, so matching is
            // case-sensitive here, and a name that matches no case leaves the Border unchanged.
            switch (data.HoverEffect)
            {
                case var _ when data.HoverEffect == Localization.StringTable.bX():
                    border.Effect = CreateGlow(0.65, 16);
                    break;
                case var _ when data.HoverEffect == Localization.StringTable.bY():
                    border.Effect = CreateGlow(0.95, 26);
                    break;
                // The pulsing glow starts at opacity 0.55 and blur 14, then animates blur between
                // 12 and 28 and opacity between 0.45 and 0.95, taking 0.6 s each way and repeating
                // until reset.
                case var _ when data.HoverEffect == Localization.StringTable.bZ():
                    DropShadowEffect effect = CreateGlow(0.55, 14);
                    border.Effect = effect;
                    effect.BeginAnimation(DropShadowEffect.BlurRadiusProperty, CreatePulseAnimation(12, 28, 0.6));
                    effect.BeginAnimation(DropShadowEffect.OpacityProperty, CreatePulseAnimation(0.45, 0.95, 0.6));
                    break;
                case var _ when data.HoverEffect == Localization.StringTable.CA():
                    AnimateScale(border, 1.06);
                    break;
                case var _ when data.HoverEffect == Localization.StringTable.bx():
                    AnimateScale(border, 1.03);
                    AnimateTranslate(border, 0, -5);
                    break;
                case var _ when data.HoverEffect == Localization.StringTable.by():
                    AnimateTranslate(border, 8, 0);
                    break;
            }
        }

        // 作用：按点击效果类型给按钮做按下和松开反馈。
        // 输入：按钮容器和它的点击效果数据。
        // 输出：在按下瞬间改变缩放、透明度或位置。
        private static void ApplyClickEffect(Border border, LauncherEditor.LauncherElementData data)
        {
            EnsureBorderTransform(border);
            switch (data.ClickEffect)
            {
                case var _ when data.ClickEffect == Localization.StringTable.Ca():
                    AnimateScale(border, 0.96);
                    AnimateTranslate(border, 0, 2);
                    break;
                case var _ when data.ClickEffect == Localization.StringTable.CB():
                    // Opacity keyframes: with fallback 1.0, 0.24 s and values 1.0, 0.35, 1.0, the
                    // keys fall at 0, 0.12 and 0.24 s, so the button dims to 0.35 and returns
                    // fully visible.
                    border.BeginAnimation(
                        UIElement.OpacityProperty,
                        CreateKeyFrameAnimation(1.0, 0.24, 1.0, 0.35, 1.0));
                    break;
                case var _ when data.ClickEffect == Localization.StringTable.Cb():
                    // Scales from 1.0 to 1.12 in 0.24 s and reverses once, so the pop lasts 0.48 s
                    // in total.
                    PulseScale(border, 1.0, 1.12, 0.24);
                    break;
                case var _ when data.ClickEffect == Localization.StringTable.CC():
                    // Moves the button up to -8 on Y in 0.28 s and back, with the back ease
                    // overshooting slightly before it settles.
                    BounceTranslate(border, 0, -8, 0.28);
                    break;
            }
        }

        // 作用：把悬停态所有动态效果清掉，并把内件状态归零。
        // 输入：按钮容器，以及是否清掉容器本体的额外效果。
        // 输出：缩放、位移、光效都回到默认值。
        private static void ResetBorder(Border border, bool clearEffect = true)
        {
            // Clearing the opacity animation first is needed; otherwise a held or running
            // animation would override the local value 1.0 set next.
            border.BeginAnimation(UIElement.OpacityProperty, null);
            border.Opacity = 1.0;
            // Scale and offset return to their defaults over the usual 120 ms animation, not
            // instantly.
            AnimateScale(border, 1.0);
            AnimateTranslate(border, 0, 0);
            if (clearEffect)
                border.Effect = null;
            FrameworkElement content = BorderExtensions.GetBorderContent(border);
            // GetBorderContent can return the Border itself, and that case is skipped so the
            // Border is not reset twice.
            if (content != border)
            {
                ResetElement(content, clearEffect);
            }
        }

        // 作用：把按钮内部的状态性动效归零。
        // 输入：按钮容器。
        // 输出：缩放、位移和光效都回到默认值。
        private static void ResetContent(Border border)
        {
            // Always passes true, so any effect set on the content is dropped.
            ResetElement(BorderExtensions.GetBorderContent(border), true);
        }

        // 作用：给按钮内容挂上待机动效。
        // 输入：按钮容器和它的待机效果数据。
        // 输出：内容复位后按配置的速度和强度播放待机动画。
        private static void ApplyIdleEffect(Border border, LauncherEditor.LauncherElementData data)
        {
            FrameworkElement content = BorderExtensions.GetBorderContent(border);
            // The content is cleared, including its effect, before the idle animation starts, so
            // no previous hover or click state carries over.
            ResetElement(content, true);

            // The effect name is mapped through ResolveIdleEffect before it is handed to
            // ElementAnimator together with the configured speed and intensity.
            Launcher.ElementAnimator.AnimateWithScales(
                content,
                ResolveIdleEffect(data.ButtonIdleEffect),
                data.TextMotionSpeed,
                data.TextMotionIntensity);
        }

        /// <summary>
        /// Maps the Ci() name, compared without case, to CJ(); any other value, null included, is
        /// returned unchanged.
        /// </summary>
        private static string ResolveIdleEffect(string effectName)
        {
            return string.Equals(
                effectName,
                Localization.StringTable.Ci(),
                StringComparison.OrdinalIgnoreCase)
                ? Localization.StringTable.CJ()
                : effectName;
        }

        private static void EnsureBorderTransform(Border border)
        {
            // A centred origin makes scaling grow or shrink the button around its middle rather
            // than from the top-left corner.
            border.RenderTransformOrigin = new Point(0.5, 0.5);
            // A group that already holds both a scale and a translate is kept, so animations in
            // progress and an existing rotation are left alone.
            if (border.RenderTransform is TransformGroup group &&
                group.Children.OfType<ScaleTransform>().Any() &&
                group.Children.OfType<TranslateTransform>().Any())
            {
                return;
            }

            // Any other RenderTransform is replaced entirely; the rotation is rebuilt from the
            // Tag's RotationAngle, or 0 when Tag carries no data.
            double angle = border.Tag is LauncherEditor.LauncherElementData data
                ? data.RotationAngle
                : 0;
            border.RenderTransform = CreateTransformGroup(angle);
        }

        /// <summary>
        /// Same rule as EnsureBorderTransform for content elements, except that the angle comes
        /// from the caller; the callers shown pass 0.
        /// </summary>
        private static void EnsureTransform(FrameworkElement element, double angle)
        {
            element.RenderTransformOrigin = new Point(0.5, 0.5);
            if (element.RenderTransform is TransformGroup group &&
                group.Children.OfType<ScaleTransform>().Any() &&
                group.Children.OfType<TranslateTransform>().Any())
            {
                return;
            }

            element.RenderTransform = CreateTransformGroup(angle);
        }

        private static TransformGroup CreateTransformGroup(double angle)
        {
            // Children apply in order, so the translation happens before the rotation: at 90
            // degrees a hover offset of (0, -5) ends up as (5, 0) on screen, following the
            // button's own axes.
            TransformGroup group = new();
            group.Children.Add(new ScaleTransform(1.0, 1.0));
            group.Children.Add(new TranslateTransform(0, 0));
            // Angles below 0.001 in magnitude, such as 0.0005, add no RotateTransform, so an
            // unrotated button keeps just two children.
            if (Math.Abs(angle) >= 0.001)
                group.Children.Add(new RotateTransform(angle));

            return group;
        }

        private static DropShadowEffect CreateGlow(double opacity, double blurRadius)
        {
            // ShadowDepth 0 centres the shadow under the element, so it shows as an even glow on
            // every side.
            return new DropShadowEffect
            {
                Color = Colors.DeepSkyBlue,
                BlurRadius = blurRadius,
                ShadowDepth = 0,
                Opacity = opacity
            };
        }

        // 作用：把按钮缩放动画跑一遍。
        // 输入：按钮容器、目标缩放倍率。
        // 输出：缩放在X和Y轴上同步改变。
        private static void AnimateScale(FrameworkElement element, double scale)
        {
            ScaleTransform transform = GetScaleTransform(element);
            if (transform == null) return;

            // An animation with only a target value starts from the current value, so a reset that
            // comes in the middle of a hover slides back smoothly; once it finishes, the default
            // fill behaviour keeps the target value.
            transform.BeginAnimation(
                ScaleTransform.ScaleXProperty,
                new DoubleAnimation(scale, TimeSpan.FromMilliseconds(120)));
            transform.BeginAnimation(
                ScaleTransform.ScaleYProperty,
                new DoubleAnimation(scale, TimeSpan.FromMilliseconds(120)));
        }

        // 作用：把按钮往返缩放做成一个短动画。
        // 输入：按钮容器、起始倍率、目标倍率、单段秒数。
        // 输出：缩放先到目标值，再平滑回到开始值。
        private static void PulseScale(Border border, double from, double to, double seconds)
        {
            // The Border overload always plays the pulse once.
            PulseScale(border, from, to, seconds, false);
        }

        private static void PulseScale(
            FrameworkElement element,
            double from,
            double to,
            double seconds,
            bool forever)
        {
            ScaleTransform transform = GetScaleTransform(element);
            if (transform == null) return;

            // With AutoReverse, one repetition covers the outward and return legs, so a run lasts
            // twice the given seconds; forever repeats it until the property is given another
            // animation.
            DoubleAnimation animation = new(
                from,
                to,
                TimeSpan.FromSeconds(seconds))
            {
                AutoReverse = true,
                RepeatBehavior = forever
                    ? RepeatBehavior.Forever
                    : new RepeatBehavior(1),
                EasingFunction = new SineEase
                {
                    EasingMode = EasingMode.EaseInOut
                }
            };

            transform.BeginAnimation(
                ScaleTransform.ScaleXProperty,
                animation);
            transform.BeginAnimation(
                ScaleTransform.ScaleYProperty,
                animation.Clone());
        }

        // 作用：把按钮位移动画跑一遍。
        // 输入：按钮容器、目标横移值、目标竖移值。
        // 输出：X和Y位移会在短时间里变到目标值。
        private static void AnimateTranslate(FrameworkElement element, double x, double y)
        {
            TranslateTransform transform = GetTranslateTransform(element);
            if (transform == null) return;

            transform.BeginAnimation(
                TranslateTransform.XProperty,
                new DoubleAnimation(x, TimeSpan.FromMilliseconds(120)));
            transform.BeginAnimation(
                TranslateTransform.YProperty,
                new DoubleAnimation(y, TimeSpan.FromMilliseconds(120)));
        }

        // 作用：把按钮往返位移做成一个短动画。
        // 输入：按钮容器、起始偏移、目标偏移、单段秒数。
        // 输出：按钮偏移先到达目标值，再平滑回到起始状态。
        private static void BounceTranslate(
            Border border,
            double from,
            double to,
            double seconds)
        {
            // The Border overload always plays the bounce once.
            BounceTranslate(border, from, to, seconds, false);
        }

        private static void BounceTranslate(
            FrameworkElement element,
            double from,
            double to,
            double seconds,
            bool forever)
        {
            TranslateTransform transform = GetTranslateTransform(element);
            if (transform == null) return;

            // Only the Y offset is animated; from and to are vertical offsets, and X keeps
            // whatever value it already has.
            DoubleAnimation yAnimation = new(
                from,
                to,
                TimeSpan.FromSeconds(seconds))
            {
                AutoReverse = true,
                RepeatBehavior = forever
                    ? RepeatBehavior.Forever
                    : new RepeatBehavior(1),
                EasingFunction = new BackEase
                {
                    EasingMode = EasingMode.EaseOut,
                    Amplitude = 0.45
                }
            };

            transform.BeginAnimation(
                TranslateTransform.YProperty,
                yAnimation);
        }

        // 作用：从按钮容器里取出缩放变换。
        // 输入：按钮容器。
        // 输出：如果存在缩放变换就返回它，否则返回空。
        private static ScaleTransform? GetScaleTransform(FrameworkElement element)
        {
            // Creates the transform group first if it is missing, so on elements that already have
            // a group the scale lookup usually finds one; the null return guards the remaining
            // case.
            if (element is Border border)
                EnsureBorderTransform(border);
            else
                EnsureTransform(element, 0);

            if (element.RenderTransform is not TransformGroup group) return null;
            return group.Children.OfType<ScaleTransform>().FirstOrDefault();
        }

        // 作用：从按钮容器里取出位移变换。
        // 输入：按钮容器。
        // 输出：如果存在位移变换就返回它，否则返回空。
        private static TranslateTransform? GetTranslateTransform(FrameworkElement element)
        {
            if (element is Border border)
                EnsureBorderTransform(border);
            else
                EnsureTransform(element, 0);

            if (element.RenderTransform is not TransformGroup group) return null;
            return group.Children.OfType<TranslateTransform>().FirstOrDefault();
        }

        // 作用：把按钮的额外动画和效果统一清掉。
        // 输入：按钮容器和是否清理它自己挂的光效。
        // 输出：透明度、缩放、位移和效果都重置。
        private static void ResetElement(FrameworkElement element, bool clearEffect)
        {
            // Removes any running or held opacity animation so that the local value 1.0 written
            // next is the one that shows.
            element.BeginAnimation(UIElement.OpacityProperty, null);
            element.Opacity = 1.0;
            AnimateScale(element, 1.0);
            AnimateTranslate(element, 0, 0);
            // Stops the pulsing blur and opacity animations on a glow, so that when clearEffect is
            // false the kept effect returns to its static values.
            if (element.Effect is DropShadowEffect effect)
            {
                effect.BeginAnimation(DropShadowEffect.BlurRadiusProperty, null);
                effect.BeginAnimation(DropShadowEffect.OpacityProperty, null);
            }
            if (clearEffect)
                element.Effect = null;
        }

        // 作用：让光效面积和亮度来回脉冲。
        // 输入：起始模糊/透明度、目标模糊/透明度、单段秒数。
        // 输出：返回一个往返动画。
        private static DoubleAnimation CreatePulseAnimation(double from, double to, double seconds)
        {
            // Runs forever; for example, blur from 12 to 28 over 0.6 s gives a full pulse cycle of
            // 1.2 s.
            return new DoubleAnimation(from, to, TimeSpan.FromSeconds(seconds))
            {
                AutoReverse = true,
                RepeatBehavior = RepeatBehavior.Forever,
                EasingFunction = new SineEase
                {
                    EasingMode = EasingMode.EaseInOut
                }
            };
        }

        // 作用：按关键帧生成单属性动画。
        // 输入：缺省值、总时长、关键帧数值序列（NaN取缺省值）。
        // 输出：返回一个平滑过渡的单属性动画。
        private static DoubleAnimationUsingKeyFrames CreateKeyFrameAnimation(
            double fallbackValue,
            double seconds,
            params double[] values)
        {
            DoubleAnimationUsingKeyFrames animation = new()
            {
                Duration = TimeSpan.FromSeconds(seconds)
            };
            for (int i = 0; i < values.Length; i++)
            {
                // Key times are spread evenly over the duration: three values over 0.24 s fall at
                // 0, 0.12 and 0.24 s. A single value is placed at the end, and an empty array adds
                // no keyframes.
                double portion = values.Length == 1
                    ? 1
                    : i / (double)(values.Length - 1);

                // A NaN entry takes the fallback value, and each keyframe eases in and out along a
                // sine curve.
                animation.KeyFrames.Add(new EasingDoubleKeyFrame(
                    double.IsNaN(values[i]) ? fallbackValue : values[i],
                    KeyTime.FromTimeSpan(
                        TimeSpan.FromSeconds(seconds * portion)),
                    new SineEase
                    {
                        EasingMode = EasingMode.EaseInOut
                    }));
            }

            return animation;
        }
    }
}
