/*
 * Builds the text-motion section of the editor's property panel for a selected element and runs a
 * live preview of the chosen motion on the canvas. Populate clears the window's layer stack and
 * adds style buttons, speed and intensity sliders paired with number boxes, and a two-way language
 * style toggle. Each control pushes an undo state, writes into the element's LauncherElementData,
 * reapplies its presentation and restarts the preview. Start hands TitleLines and NewsPanel
 * elements to ElementAnimator through their inner child. Other elements get looping WPF animations
 * on their own opacity and Canvas position, with each duration divided by the speed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Launcher;
using LauncherSupport;

namespace LauncherEditor
{
    public sealed class TextMotionPanel
    {
        /// <summary>
        /// Owning window, used for the layer stack, the panel title, undo history and translation
        /// lookups.
        /// </summary>
        private readonly MainWindow _window;

        public TextMotionPanel(MainWindow window)
        {
            _window = window;
        }

        /// <summary>
        /// Does nothing unless the selection is a Border whose Tag holds LauncherElementData.
        /// Calling it again rebuilds every control from the current data, which is how the style
        /// and language buttons refresh their highlighting.
        /// </summary>
        public void Populate(FrameworkElement selected)
        {
            if (selected.Tag is not LauncherElementData data || selected is not Border titleBorder)
            {
                return;
            }

            _window.GetLayerStack().Children.Clear();
            _window.SetPropertyTitle(T("TEXT"));

            var styleBar = new WrapPanel { Width = 240 };
            foreach (var item in StyleCatalog.Styles)
            {
                // The active style is found by a case-insensitive match against the stored style,
                // and a null style counts as Crisp, so a fresh element highlights the Crisp
                // button.
                var button = new Button
                {
                    Content = T(item.Item2),
                    Width = 108,
                    Height = 46,
                    Margin = new Thickness(0, 0, 8, 8),
                    Background = string.Equals(data.TextMotionStyle ?? FullTextEffects.Crisp, item.Item1, StringComparison.OrdinalIgnoreCase)
                        ? new SolidColorBrush(Color.FromRgb(65, 49, 115))
                        : new SolidColorBrush(Color.FromRgb(32, 35, 40)),
                    BorderBrush = new SolidColorBrush(Color.FromRgb(83, 91, 108)),
                    Foreground = Brushes.White
                };
                button.Click += (_, _) =>
                {
                    // The undo state is pushed before data is mutated, so undo returns to the
                    // previous style rather than the new one.
                    _window.PushUndoState();
                    data.TextMotionStyle = item.Item1;
                    ApplyPreservingPresentation(titleBorder, data);
                    // Same rule as GetTextSpeed: a stored speed of 0 or less previews at 1, and 5
                    // is clamped to 3.
                    var speed = data.TextMotionSpeed <= 0 ? 1 : Math.Clamp(data.TextMotionSpeed, 0.25, 3);
                    Start(titleBorder, item.Item1, speed);
                    // Rebuilding the panel moves the highlight to the clicked button; Populate
                    // also restarts the preview at its end.
                    Populate(titleBorder);
                };
                styleBar.Children.Add(button);
            }

            _window.GetLayerStack().Children.Add(ControlFactory.CreateSection(T("STYLE"), new UIElement[]
            {
                ControlFactory.CreateDescription(T("SPEED")),
                SpeedControl(titleBorder, data),
                IntensityControl(titleBorder, data),
                LanguageStyleFields(titleBorder, data),
                styleBar
            }));
            // Starts the preview as soon as the panel opens, using the stored style or Crisp when
            // none is set.
            Start(titleBorder, data.TextMotionStyle ?? FullTextEffects.Crisp, GetTextSpeed(data));
        }

        private FrameworkElement SpeedControl(Border titleBorder, LauncherElementData data)
        {
            var value = GetTextSpeed(data);
            var slider = new Slider
            {
                Minimum = 0.25,
                Maximum = 3,
                Value = value,
                TickFrequency = 0.25,
                IsSnapToTickEnabled = false,
                Width = 146,
                VerticalAlignment = VerticalAlignment.Center
            };
            var box = ControlFactory.CreateNumberBox(value);
            box.Width = 62;
            box.Margin = new Thickness(8, 0, 0, 0);

            // Shared by the slider and the box so both paths clamp and store alike. For example,
            // typing 4.2 stores 3 and shows "3", and 0.3333 is stored as typed but shown as
            // "0.33".
            void ApplyValue(double raw)
            {
                var speed = Math.Clamp(raw, 0.25, 3);
                data.TextMotionSpeed = speed;
                // Setting Slider.Value raises ValueChanged, which would push another undo state
                // and re-enter ApplyValue. The value is written only when it differs by more than
                // 0.001, which stops that echo once the slider already holds the clamped value.
                if (Math.Abs(slider.Value - speed) > 0.001)
                {
                    slider.Value = speed;
                }
                box.Text = speed.ToString("0.##");
                ApplyPreservingPresentation(titleBorder, data);
                Start(titleBorder, data.TextMotionStyle ?? FullTextEffects.Crisp, speed);
            }

            // Every ValueChanged event, including each step of a drag, pushes its own undo state.
            slider.ValueChanged += (_, _) =>
            {
                _window.PushUndoState();
                ApplyValue(slider.Value);
            };
            box.LostFocus += (_, _) =>
            {
                // double.TryParse uses the current culture. Text that fails to parse is left as
                // typed and changes nothing, including the undo history.
                if (double.TryParse(box.Text, out var raw))
                {
                    _window.PushUndoState();
                    ApplyValue(raw);
                }
            };

            var grid = new StackPanel { Margin = new Thickness(0, 0, 0, 12) };
            grid.Children.Add(ControlFactory.CreateCaption(T("SPEED_PERCENT")));
            grid.Children.Add(new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Children = { slider, box }
            });
            return grid;
        }

        private FrameworkElement IntensityControl(Border titleBorder, LauncherElementData data)
        {
            // Zero or negative intensity defaults to 1, and other values are clamped to 0.2–3, so
            // 0.1 shows as 0.2 until the user applies a value.
            var value = Math.Clamp(data.TextMotionIntensity <= 0 ? 1 : data.TextMotionIntensity, 0.2, 3);
            var slider = new Slider
            {
                Minimum = 0.2,
                Maximum = 3,
                Value = value,
                Width = 146,
                VerticalAlignment = VerticalAlignment.Center
            };
            var box = ControlFactory.CreateNumberBox(value);
            box.Width = 62;
            box.Margin = new Thickness(8, 0, 0, 0);

            // Intensity is not an argument to Start. It is stored on data before the presentation
            // is reapplied, and the preview restarts at the stored speed.
            void ApplyValue(double raw)
            {
                var intensity = Math.Clamp(raw, 0.2, 3);
                data.TextMotionIntensity = intensity;
                if (Math.Abs(slider.Value - intensity) > 0.001)
                {
                    slider.Value = intensity;
                }
                box.Text = intensity.ToString("0.##");
                ApplyPreservingPresentation(titleBorder, data);
                Start(titleBorder, data.TextMotionStyle ?? FullTextEffects.Crisp, GetTextSpeed(data));
            }

            slider.ValueChanged += (_, _) =>
            {
                _window.PushUndoState();
                ApplyValue(slider.Value);
            };
            box.LostFocus += (_, _) =>
            {
                if (double.TryParse(box.Text, out var raw))
                {
                    _window.PushUndoState();
                    ApplyValue(raw);
                }
            };

            var grid = new StackPanel { Margin = new Thickness(0, 0, 0, 12) };
            grid.Children.Add(ControlFactory.CreateCaption(T("INTENSITY_PERCENT")));
            grid.Children.Add(new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Children = { slider, box }
            });
            return grid;
        }

        /// <summary>
        /// The second button is active only when TextMotionUnit is "latin", ignoring case. Any
        /// other value, including null, highlights the first button, and clicking the first button
        /// writes "word".
        /// </summary>
        private FrameworkElement LanguageStyleFields(Border titleBorder, LauncherElementData data)
        {
            var bar = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 12) };
            bar.Children.Add(LanguageButton(T("LANGUAGE_STYLE_EN"), !string.Equals(data.TextMotionUnit, "latin", StringComparison.OrdinalIgnoreCase), () =>
            {
                _window.PushUndoState();
                data.TextMotionUnit = "word";
                ApplyPreservingPresentation(titleBorder, data);
                Populate(titleBorder);
            }));
            bar.Children.Add(LanguageButton(T("LANGUAGE_STYLE_TH"), string.Equals(data.TextMotionUnit, "latin", StringComparison.OrdinalIgnoreCase), () =>
            {
                _window.PushUndoState();
                data.TextMotionUnit = "latin";
                ApplyPreservingPresentation(titleBorder, data);
                Populate(titleBorder);
            }));

            var stack = new StackPanel();
            stack.Children.Add(ControlFactory.CreateCaption(T("LANGUAGE_STYLE_TITLE")));
            stack.Children.Add(bar);
            return stack;
        }

        /// <summary>
        /// Active buttons get the brighter purple fill and semibold text. The click action is
        /// wrapped, so callers decide what state changes.
        /// </summary>
        private static Button LanguageButton(string text, bool active, Action click)
        {
            var button = new Button
            {
                Content = text,
                Width = 116,
                Height = 30,
                Margin = new Thickness(0, 0, 8, 0),
                Background = active ? new SolidColorBrush(Color.FromRgb(92, 68, 180)) : new SolidColorBrush(Color.FromRgb(32, 35, 40)),
                BorderBrush = new SolidColorBrush(Color.FromRgb(83, 91, 108)),
                Foreground = Brushes.White,
                FontWeight = active ? FontWeights.SemiBold : FontWeights.Normal
            };
            button.Click += (_, _) => click();
            return button;
        }

        /// <summary>
        /// Looks up the key in the app settings for the window's current language at call time, so
        /// rebuilding the panel picks up a language switch.
        /// </summary>
        private string T(string key)
        {
            return _window.GetAppSettings().Translate(key, _window.GetCurrentLanguage());
        }

        /// <summary>
        /// Non-positive speeds mean unset and become 1; others are clamped, so 0 gives 1 and 0.1
        /// gives 0.25.
        /// </summary>
        private static double GetTextSpeed(LauncherElementData data)
        {
            return data.TextMotionSpeed <= 0 ? 1 : Math.Clamp(data.TextMotionSpeed, 0.25, 3);
        }

        /// <summary>
        /// TitleLines and NewsPanel elements are rebuilt through
        /// ElementSynchronizer.ReplaceElement. Every other type only has BlurEffectApplier.Apply
        /// run on the existing Border.
        /// </summary>
        private static void ApplyPreservingPresentation(Border titleBorder, LauncherElementData data)
        {
            if (data.Type is LauncherElementType.TitleLines or LauncherElementType.NewsPanel)
            {
                ElementSynchronizer.ReplaceElement(titleBorder, data);
                return;
            }

            BlurEffectApplier.Apply(titleBorder, data);
        }

        private static void Start(FrameworkElement target, string styleId, double speed)
        {
            // Elements with an inner motion target have their opacity animation and translate
            // offsets cleared first. Without that, a new style would start from the last style's
            // offsets.
            if (FindMotionTarget(target) is { } motionTarget)
            {
                ResetTextMotion(motionTarget);
                motionTarget.Opacity = 1.0;
                ElementAnimator.AnimateAtUnitSpeed(motionTarget, styleId, speed);
                return;
            }

            // Removing the running animations first stops new ones from stacking on the old ones.
            // It also makes the Canvas.Left and Canvas.Top reads below return base values rather
            // than a mid-animation position, so the element does not drift each restart.
            ResetCentralTextMotion(target);
            target.Opacity = 1.0;
            // Crisp means no motion: the element is left still at full opacity after the reset.
            if (styleId == FullTextEffects.Crisp) return;
            // Motion style names on a Border whose child is a Canvas get no animation from this
            // method.
            if (TextEffectBuilder.IsMotionStyleName(styleId) && target is Border singleTextBorder && singleTextBorder.Child is Canvas) return;

            // Motion style names are folded into one of the cases below. Names that match no case
            // after this step get no animation.
            styleId = NormalizeVisualEffect(styleId);
            var left = ReadDouble(target, Canvas.LeftProperty);
            var top = ReadDouble(target, Canvas.TopProperty);
            // Despite its name this holds the clamped speed, and each case's base seconds are
            // divided by it. For example, Glow's 0.85 s at speed 2 becomes 0.425 s per direction;
            // at speed 0.25 it becomes 3.4 s.
            var duration = Math.Clamp(speed <= 0 ? 1 : speed, 0.25, 3);
            switch (styleId)
            {
                case FullTextEffects.Glow:
                    target.BeginAnimation(UIElement.OpacityProperty, CreateAnimation(1.0, 0.2, PerSpeed(0.85, ref duration)));
                    break;
                case FullTextEffects.Breath:
                    target.BeginAnimation(UIElement.OpacityProperty, CreateAnimation(1.0, 0.45, PerSpeed(0.35, ref duration)));
                    break;
                case FullTextEffects.Pan:
                    target.BeginAnimation(Canvas.LeftProperty, CreateAnimation(left - 18, left + 18, PerSpeed(0.55, ref duration)));
                    break;
                case FullTextEffects.Lift:
                    target.BeginAnimation(Canvas.TopProperty, CreateAnimation(top, top - 14, PerSpeed(0.28, ref duration)));
                    break;
                case FullTextEffects.Float:
                    target.BeginAnimation(Canvas.TopProperty, CreateKeyframeAnimation(top, PerSpeed(0.72, ref duration), top, top - 22, top - 8, top));
                    break;
                case FullTextEffects.Shake:
                    target.BeginAnimation(Canvas.LeftProperty, CreateKeyframeAnimation(left, PerSpeed(0.38, ref duration), left, left - 8, left + 8, left - 5, left + 5, left));
                    break;
                case FullTextEffects.Bounce:
                    target.BeginAnimation(Canvas.TopProperty, CreateAnimation(top - 10, top + 10, PerSpeed(1.4, ref duration)));
                    break;
                case FullTextEffects.Sway:
                    // Left runs −12→+12 while Top runs +5→−5 over the same period, so the element
                    // swings diagonally back and forth.
                    target.BeginAnimation(Canvas.LeftProperty, CreateAnimation(left - 12, left + 12, PerSpeed(1.6, ref duration)));
                    target.BeginAnimation(Canvas.TopProperty, CreateAnimation(top + 5, top - 5, PerSpeed(1.6, ref duration)));
                    break;
                case FullTextEffects.Flash:
                    target.BeginAnimation(UIElement.OpacityProperty, CreateKeyframeAnimation(1.0, PerSpeed(0.52, ref duration), 1, 0.12, 1, 0.12, 1));
                    break;
                case FullTextEffects.Flicker:
                    target.BeginAnimation(UIElement.OpacityProperty, CreateAnimation(1.0, 0.05, PerSpeed(0.18, ref duration)));
                    break;
                case FullTextEffects.RgbPulse:
                    target.BeginAnimation(Canvas.TopProperty, CreateKeyframeAnimation(top, PerSpeed(1.05, ref duration), top, top - 8, top + 8, top - 5, top + 5, top));
                    break;
                case FullTextEffects.Jelly:
                    target.BeginAnimation(Canvas.LeftProperty, CreateKeyframeAnimation(left, PerSpeed(0.3, ref duration), left, left + 4, left - 4, left + 2, left));
                    target.BeginAnimation(Canvas.TopProperty, CreateKeyframeAnimation(top, PerSpeed(0.3, ref duration), top, top - 3, top + 3, top));
                    break;
                case FullTextEffects.Lightning:
                    // The first keyframe sits 28 above the base position, so each loop snaps up
                    // and settles down; the paired opacity keyframes rise from 0.25 over the same
                    // 0.9 s base period.
                    target.BeginAnimation(Canvas.TopProperty, CreateKeyframeAnimation(top, PerSpeed(0.9, ref duration), top - 28, top + 4, top));
                    target.BeginAnimation(UIElement.OpacityProperty, CreateKeyframeAnimation(1.0, PerSpeed(0.9, ref duration), 0.25, 1, 1));
                    break;
                case FullTextEffects.Firework:
                    target.BeginAnimation(Canvas.TopProperty, CreateKeyframeAnimation(top, PerSpeed(0.9, ref duration), top + 24, top - 3, top));
                    target.BeginAnimation(UIElement.OpacityProperty, CreateKeyframeAnimation(1.0, PerSpeed(0.9, ref duration), 0.2, 1, 1));
                    break;
                case FullTextEffects.Sparkle:
                    target.BeginAnimation(UIElement.OpacityProperty, CreateAnimation(0.62, 1.0, PerSpeed(1.2, ref duration)));
                    break;
            }
        }

        /// <summary>
        /// For TitleLines or NewsPanel Borders, this returns the Grid's second child when the child
        /// is a Grid with more than one child. Otherwise it returns the Border's child, which is
        /// the Grid itself when that Grid has a single child. For every other element it returns
        /// null, so Start animates the Border directly.
        /// </summary>
        private static FrameworkElement? FindMotionTarget(FrameworkElement target)
        {
            if (target.Tag is LauncherElementData { Type: LauncherElementType.TitleLines or LauncherElementType.NewsPanel } && target is Border titleBorder)
            {
                return titleBorder.Child is Grid titleGrid && titleGrid.Children.Count > 1
                    ? titleGrid.Children[1] as FrameworkElement
                    : titleBorder.Child as FrameworkElement;
            }

            return null;
        }

        /// <summary>
        /// Non-motion names pass through unchanged. Motion names not listed fall back to RgbPulse.
        /// </summary>
        private static string NormalizeVisualEffect(string styleId)
        {
            if (!TextEffectBuilder.IsMotionStyleName(styleId)) return styleId;
            return styleId switch
            {
                FullTextEffects.FocusFade or FullTextEffects.BlurUnblur or FullTextEffects.GlowBreath => FullTextEffects.Glow,
                FullTextEffects.RiseUp or FullTextEffects.TitleLift or FullTextEffects.SnowFloat => FullTextEffects.Float,
                FullTextEffects.FireworkPop => FullTextEffects.Firework,
                FullTextEffects.LightningFlicker => FullTextEffects.Lightning,
                FullTextEffects.SoftShake or FullTextEffects.ElasticShake => FullTextEffects.Shake,
                FullTextEffects.JellyWobble => FullTextEffects.Jelly,
                FullTextEffects.SlideLeft or FullTextEffects.SlideRight => FullTextEffects.Sway,
                FullTextEffects.LiquidPulse => FullTextEffects.Breath,
                _ => FullTextEffects.RgbPulse
            };
        }

        /// <summary>
        /// Passing null to BeginAnimation removes the animation, so the property goes back to its
        /// base value.
        /// </summary>
        private static void ResetCentralTextMotion(FrameworkElement target)
        {
            target.BeginAnimation(UIElement.OpacityProperty, null);
            target.BeginAnimation(Canvas.LeftProperty, null);
            target.BeginAnimation(Canvas.TopProperty, null);
        }

        /// <summary>
        /// Only TranslateTransforms inside a TransformGroup are reset. A lone transform set
        /// directly as RenderTransform is not touched.
        /// </summary>
        private static void ResetTextMotion(FrameworkElement target)
        {
            target.BeginAnimation(UIElement.OpacityProperty, null);
            if (target.RenderTransform is TransformGroup group)
            {
                foreach (var transform in group.Children.OfType<TranslateTransform>())
                {
                    transform.BeginAnimation(TranslateTransform.XProperty, null);
                    transform.BeginAnimation(TranslateTransform.YProperty, null);
                    transform.X = 0;
                    transform.Y = 0;
                }
            }
        }

        /// <summary>
        /// Canvas.Left and Canvas.Top are NaN when never set, so they are read as 0. For example,
        /// an unset Left makes Pan swing between −18 and 18.
        /// </summary>
        private static double ReadDouble(FrameworkElement target, DependencyProperty property)
        {
            var value = (double)target.GetValue(property);
            return double.IsNaN(value) || double.IsInfinity(value) ? 0 : value;
        }

        /// <summary>
        /// The seconds cover one direction only. AutoReverse doubles the visible cycle, and it
        /// repeats forever with sine easing at both ends.
        /// </summary>
        private static DoubleAnimation CreateAnimation(double from, double to, double seconds)
        {
            return new DoubleAnimation(from, to, TimeSpan.FromSeconds(seconds))
            {
                AutoReverse = true,
                RepeatBehavior = RepeatBehavior.Forever,
                EasingFunction = new SineEase { EasingMode = EasingMode.EaseInOut }
            };
        }

        /// <summary>
        /// Values are spread evenly across the duration. Shake at speed 1 has six values over 0.38
        /// s, giving keyframes every 0.076 s. NaN values are replaced by the fallback, and a single
        /// value is placed at the end. There is no AutoReverse, so each loop jumps from the last
        /// value back to the first.
        /// </summary>
        private static DoubleAnimationUsingKeyFrames CreateKeyframeAnimation(double fallback, double seconds, params double[] values)
        {
            var animation = new DoubleAnimationUsingKeyFrames
            {
                Duration = TimeSpan.FromSeconds(seconds),
                RepeatBehavior = RepeatBehavior.Forever
            };
            for (var i = 0; i < values.Length; i++)
            {
                var progress = values.Length == 1 ? 1 : i / (double)(values.Length - 1);
                animation.KeyFrames.Add(new EasingDoubleKeyFrame(
                    double.IsNaN(values[i]) ? fallback : values[i],
                    KeyTime.FromTimeSpan(TimeSpan.FromSeconds(seconds * progress)),
                    new SineEase { EasingMode = EasingMode.EaseInOut }));
            }
            return animation;
        }

        /// <summary>
        /// The speed is passed by ref but only read. Start clamps it to at least 0.25 before any
        /// call, so the divisor is never zero.
        /// </summary>
        private static double PerSpeed(double seconds, ref double speed)
        {
            return seconds / speed;
        }
    }
}
