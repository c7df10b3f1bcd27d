/*
 * Drives the visuals of progress-bar and button elements in the launcher window. For a progress
 * element, ApplyProgressVisualState sizes the fill from the clamped percent and picks a fill
 * brush. It then reapplies any fill effect and decides which of the inside, combined or outside
 * text blocks show. For a button border, AttachButtonBehavior wires mouse handlers that move
 * between idle, hover and pressed looks through shared reset, image-state and transform-animation
 * helpers, then run the element's action on release. Small helpers resolve colours with fallbacks,
 * pick the first usable length, build looping or key-frame animations and walk the element tree to
 * tell whether an input source belongs to an interactive control.
 */
using System;
using LauncherEditor;
using System.IO.Compression;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Media.Media3D;
using Microsoft.Win32;

namespace LauncherRuntime472
{
    public partial class LauncherWindow : Window
    {
        /// <summary>
        /// Recomputes the whole look of one progress element from its current percent, completion
        /// flag and status text. Every call first resets all text blocks and the fill effect, so it
        /// can be called again each time progress changes.
        /// </summary>
        private void ApplyProgressVisualState(ProgressVisual visual)
        {
            var item = visual.Item;
            // Clamping to 0–100 keeps the fill from overflowing or going negative; for example,
            // 37.5 on a 200-px-wide clip border gives a fill 75 px wide.
            var percent = Math.Max(0, Math.Min(100, visual.CurrentPercent));
            // Before layout, ActualWidth and ActualHeight are 0; the floor of 1 keeps the fill
            // size positive.
            var width = Math.Max(1, visual.ClipBorder.ActualWidth);
            var height = Math.Max(1, visual.ClipBorder.ActualHeight);

            visual.FillHost.Width = width * percent / 100.0;
            visual.FillHost.Height = height;
            visual.Fill.Width = visual.FillHost.Width;
            visual.Fill.Height = height;
            // The fill brush is set before ApplyProgressEffect because the Wave effect replaces
            // this background with its own gradient.
            visual.Fill.Background = ResolveProgressFillBrush(item);

            ApplyProgressEffect(visual, item);

            var placement = NormalizeValue(item.ProgressTextPlacement, "Inside");
            var statusText = GetProgressStatusText(item, visual.IsCompleted, visual.CurrentStatusText);
            // Math.Round rounds midpoints to even, so 37.5 shows "38%" and 36.5 shows "36%".
            var percentText = Math.Round(percent) + "%";
            // Status text goes inside only when placement is "Inside" (the default when empty) and
            // there is text. A placement that is neither "Inside" nor "Outside" shows no status
            // text at all.
            var insideStatus = item.ProgressShowStatusText && string.Equals(placement, "Inside", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(statusText);
            var outsideStatus = item.ProgressShowStatusText && string.Equals(placement, "Outside", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(statusText);
            // The percent is never placed outside the bar; it only appears inside when enabled.
            var insidePercent = item.ProgressShowPercent;
            var statusAlign = ButtonShapeVisualFactory.ParseHorizontalAlignment(item.ProgressStatusTextAlignment);
            var percentAlign = ButtonShapeVisualFactory.ParseHorizontalAlignment(item.ProgressPercentAlignment);
            var statusTextAlign = ButtonShapeVisualFactory.ParseTextAlignment(item.ProgressStatusTextAlignment);
            var percentTextAlign = ButtonShapeVisualFactory.ParseTextAlignment(item.ProgressPercentAlignment);

            // All text hosts are hidden first, so only the branches below decide what becomes
            // visible.
            visual.InsideCombinedText.Visibility = Visibility.Collapsed;
            visual.InsideStatusText.Visibility = Visibility.Collapsed;
            visual.InsidePercentText.Visibility = Visibility.Collapsed;
            visual.ExternalTextHost.Visibility = Visibility.Collapsed;

            // When status and percent share one alignment they are merged into one block, such as
            // "Downloading 38%", so two blocks don't overlap at the same position.
            if (insideStatus && insidePercent && statusAlign == percentAlign)
            {
                visual.InsideCombinedText.Text = statusText + " " + percentText;
                visual.InsideCombinedText.HorizontalAlignment = statusAlign;
                visual.InsideCombinedText.TextAlignment = statusTextAlign;
                visual.InsideCombinedText.Visibility = Visibility.Visible;
            }
            else
            {
                if (insideStatus)
                {
                    visual.InsideStatusText.Text = statusText;
                    visual.InsideStatusText.HorizontalAlignment = statusAlign;
                    visual.InsideStatusText.TextAlignment = statusTextAlign;
                    visual.InsideStatusText.Visibility = Visibility.Visible;
                }

                if (insidePercent)
                {
                    visual.InsidePercentText.Text = percentText;
                    visual.InsidePercentText.HorizontalAlignment = percentAlign;
                    visual.InsidePercentText.TextAlignment = percentTextAlign;
                    visual.InsidePercentText.Visibility = Visibility.Visible;
                }
            }

            if (outsideStatus)
            {
                visual.ExternalTextHost.HorizontalAlignment = statusAlign;
                // Outside text sits below the bar. The top margin is the bar height (at least 8)
                // plus 6 plus the Y offset, floored at 4: a 12-px bar with offset 0 gives 18, and
                // a 4-px bar gives 14.
                visual.ExternalTextHost.Margin = new Thickness(item.ProgressTextOffsetX, Math.Max(4, Math.Max(8, item.ProgressBarHeight) + 6 + item.ProgressTextOffsetY), 0, 0);
                visual.ExternalStatusText.Text = statusText;
                visual.ExternalStatusText.TextAlignment = statusTextAlign;
                visual.ExternalTextHost.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// When completed, the completed text wins; while running, the live status wins; otherwise
        /// the update text is used, or empty. A completed bar without completed text falls back to
        /// the update text, not to the live status.
        /// </summary>
        private static string GetProgressStatusText(ElementData item, bool completed, string currentStatusText)
        {
            if (completed && !string.IsNullOrEmpty(item.ProgressCompletedText))
            {
                return item.ProgressCompletedText.Trim();
            }

            if (!completed && !string.IsNullOrEmpty(currentStatusText))
            {
                return currentStatusText.Trim();
            }

            if (!string.IsNullOrEmpty(item.ProgressUpdateText))
            {
                return item.ProgressUpdateText.Trim();
            }

            return string.Empty;
        }

        /// <summary>
        /// Prefers an image brush from the embedded asset key or image path. Otherwise it builds a
        /// brush from the track colour, with a dark grey brush as the fallback.
        /// </summary>
        private Brush ResolveProgressTrackBrush(ElementData item)
        {
            var imageBrush = GetImageBrushFromAssetOrPath(item.ProgressTrackEmbeddedAssetKey, item.ProgressTrackImagePath);
            if (imageBrush != null)
            {
                return imageBrush;
            }

            return BrushFromHex(item.ProgressTrackColor, new SolidColorBrush(Color.FromRgb(31, 35, 42)));
        }

        /// <summary>
        /// Picks the fill brush by style. "Image" tries the fill image, and "Color" with colour
        /// mode "Gradient" builds a two-colour gradient. Everything else uses the solid Background
        /// colour, including the "Effect" style and an "Image" style whose image yields no brush.
        /// </summary>
        private Brush ResolveProgressFillBrush(ElementData item)
        {
            var style = NormalizeValue(item.ProgressStyle, "Color");
            if (string.Equals(style, "Image", StringComparison.OrdinalIgnoreCase))
            {
                var imageBrush = GetImageBrushFromAssetOrPath(item.ProgressFillEmbeddedAssetKey, item.ProgressFillImagePath);
                if (imageBrush != null)
                {
                    return imageBrush;
                }
            }

            if (string.Equals(style, "Color", StringComparison.OrdinalIgnoreCase) &&
                string.Equals(NormalizeValue(item.ProgressColorMode, "Solid"), "Gradient", StringComparison.OrdinalIgnoreCase))
            {
                // Angle 0 runs the gradient horizontally, from the Background colour at the left
                // to the secondary colour at the right.
                return new LinearGradientBrush(
                    GetColor(item.Background, "#0E8BD8"),
                    GetColor(item.ProgressFillColorSecondary, "#7FDBFF"),
                    0);
            }

            return BrushFromHex(item.Background, new SolidColorBrush(Color.FromRgb(14, 139, 216)));
        }

        /// <summary>
        /// Removes whatever a previous call left: drop shadow, opacity animation, and stripe or
        /// spark children. It then adds at most one new effect, and only for the "Effect" progress
        /// style.
        /// </summary>
        private static void ApplyProgressEffect(ProgressVisual visual, ElementData item)
        {
            visual.Fill.Effect = null;
            visual.Fill.BeginAnimation(OpacityProperty, null);
            visual.EffectCanvas.Children.Clear();

            // The canvas Width is NaN unless set, so the first positive finite size among the
            // canvas and fill-host sizes wins, ending with defaults of 30 by 6.
            var fillWidth = GetFiniteLength(
                visual.EffectCanvas.Width,
                visual.EffectCanvas.ActualWidth,
                visual.FillHost.Width,
                visual.FillHost.ActualWidth,
                30);
            var fillHeight = GetFiniteLength(
                visual.EffectCanvas.Height,
                visual.EffectCanvas.ActualHeight,
                visual.FillHost.Height,
                visual.FillHost.ActualHeight,
                6);

            // Nothing is added when the style is not "Effect" or the fill is 0.5 px or less in
            // either direction, as at 0 %.
            if (!string.Equals(NormalizeValue(item.ProgressStyle, "Color"), "Effect", StringComparison.OrdinalIgnoreCase) ||
                visual.FillHost.Width <= 0.5 ||
                visual.FillHost.Height <= 0.5)
            {
                return;
            }

            // A finished bar keeps its plain fill with no effect, because everything was already
            // cleared above.
            if (visual.IsCompleted || visual.CurrentPercent >= 100.0)
            {
                return;
            }

            // An effect name that matches none of the branches below leaves the fill plain.
            var effectValue = NormalizeValue(item.ProgressEffect, "Glow");
            var effectColor = GetColor(item.ProgressEffectColor, "#FFFFFF");

            if (string.Equals(effectValue, "Glow", StringComparison.OrdinalIgnoreCase))
            {
                visual.Fill.Effect = new DropShadowEffect
                {
                    BlurRadius = 14,
                    ShadowDepth = 0,
                    Opacity = 0.95,
                    Color = effectColor
                };
                return;
            }

            if (string.Equals(effectValue, "Pulse", StringComparison.OrdinalIgnoreCase))
            {
                visual.Fill.BeginAnimation(OpacityProperty, new DoubleAnimation
                {
                    From = 0.55,
                    To = 1.0,
                    Duration = TimeSpan.FromMilliseconds(700),
                    AutoReverse = true,
                    RepeatBehavior = RepeatBehavior.Forever
                });
                return;
            }

            if (string.Equals(effectValue, "Stripe", StringComparison.OrdinalIgnoreCase))
            {
                // The stripe is at least 180 px wide, or twice the fill width, and tiles a
                // diagonal band every 24 px. Sliding it from -60 to 0 makes the bands move
                // rightward.
                var stripe = new Rectangle
                {
                    Width = Math.Max(180, fillWidth * 2),
                    Height = Math.Max(6, fillHeight),
                    Fill = new DrawingBrush
                    {
                        TileMode = TileMode.Tile,
                        Viewport = new Rect(0, 0, 24, 24),
                        ViewportUnits = BrushMappingMode.Absolute,
                        Viewbox = new Rect(0, 0, 24, 24),
                        ViewboxUnits = BrushMappingMode.Absolute,
                        Drawing = new GeometryDrawing
                        {
                            Brush = new SolidColorBrush(Color.FromArgb(110, effectColor.R, effectColor.G, effectColor.B)),
                            Geometry = Geometry.Parse("M0,24 L10,24 24,0 14,0 Z")
                        }
                    },
                    RenderTransform = new TranslateTransform(-60, 0)
                };

                visual.EffectCanvas.Children.Add(stripe);
                // The animation targets the transform created with the rectangle, so the whole
                // rectangle, brush included, slides across the canvas.
                stripe.RenderTransform.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation
                {
                    From = -60,
                    To = 0,
                    Duration = TimeSpan.FromMilliseconds(500),
                    RepeatBehavior = RepeatBehavior.Forever
                });
                return;
            }

            if (string.Equals(effectValue, "Wave", StringComparison.OrdinalIgnoreCase))
            {
                var first = GetColor(item.Background, "#0E8BD8");
                var brush = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0.5),
                    EndPoint = new Point(1, 0.5)
                };
                // Five stops alternate base and effect colour at offsets 0, 0.25, 0.5, 0.75 and 1.
                brush.GradientStops.Add(new GradientStop(first, 0));
                brush.GradientStops.Add(new GradientStop(effectColor, 0.25));
                brush.GradientStops.Add(new GradientStop(first, 0.5));
                brush.GradientStops.Add(new GradientStop(effectColor, 0.75));
                brush.GradientStops.Add(new GradientStop(first, 1));

                foreach (var stop in brush.GradientStops)
                {
                    // Each stop swings ±0.25 around its own offset; the 0.5 stop, for example,
                    // moves between 0.25 and 0.75. This makes the bands sway back and forth every
                    // 900 ms.
                    stop.BeginAnimation(GradientStop.OffsetProperty, new DoubleAnimation
                    {
                        From = stop.Offset - 0.25,
                        To = stop.Offset + 0.25,
                        Duration = TimeSpan.FromMilliseconds(900),
                        AutoReverse = true,
                        RepeatBehavior = RepeatBehavior.Forever
                    });
                }

                // Replaces the fill background set by ApplyProgressVisualState for as long as the
                // Wave effect is active.
                visual.Fill.Background = brush;
                return;
            }

            if (string.Equals(effectValue, "Spark", StringComparison.OrdinalIgnoreCase))
            {
                // Four dots of 4 to 7 px sit at tops 2, 5, 8 and 11. They start at -10, -28, -46
                // and -64 and run to the fill width (at least 30) over 700, 880, 1060 and 1240 ms,
                // so they drift apart.
                for (var i = 0; i < 4; i++)
                {
                    var spark = new Ellipse
                    {
                        Width = 4 + i,
                        Height = 4 + i,
                        Fill = new SolidColorBrush(effectColor),
                        Opacity = 0.9
                    };
                    Canvas.SetTop(spark, Math.Max(1, 2 + i * 3));
                    visual.EffectCanvas.Children.Add(spark);
                    spark.BeginAnimation(Canvas.LeftProperty, new DoubleAnimation
                    {
                        From = -10 - i * 18,
                        To = Math.Max(30, fillWidth),
                        Duration = TimeSpan.FromMilliseconds(700 + i * 180),
                        RepeatBehavior = RepeatBehavior.Forever
                    });
                    spark.BeginAnimation(OpacityProperty, new DoubleAnimation
                    {
                        From = 0.2,
                        To = 1.0,
                        Duration = TimeSpan.FromMilliseconds(400),
                        AutoReverse = true,
                        RepeatBehavior = RepeatBehavior.Forever
                    });
                }
            }
        }

        /// <summary>
        /// Returns the first candidate that is a positive finite number, or 1 if none is; for
        /// example, (NaN, 0, 75, …) yields 75.
        /// </summary>
        private static double GetFiniteLength(params double[] candidates)
        {
            for (var i = 0; i < candidates.Length; i++)
            {
                var value = candidates[i];
                if (!double.IsNaN(value) && !double.IsInfinity(value) && value > 0)
                {
                    return value;
                }
            }

            return 1;
        }

        /// <summary>
        /// Empty input uses the fallback, and an unparsable value is caught and replaced by the
        /// fallback. A fallback that itself can't be parsed throws from the catch block.
        /// </summary>
        private static Color GetColor(string value, string fallback)
        {
            try
            {
                return (Color)ColorConverter.ConvertFromString(string.IsNullOrEmpty(value) ? fallback : value);
            }
            catch
            {
                return (Color)ColorConverter.ConvertFromString(fallback);
            }
        }

        /// <summary>
        /// Invoke blocks until the dispatcher reaches Background priority, so pending work queued
        /// at higher priorities, such as layout and rendering, runs first. The empty delegate
        /// exists only to force that wait.
        /// </summary>
        private void PumpUi()
        {
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
        }

        /// <summary>
        /// Only null or empty counts as missing; a whitespace-only value is returned as is.
        /// </summary>
        private static string NormalizeValue(string value, string fallback)
        {
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        /// <summary>
        /// Walks from the event source up through its ancestors and returns true at the first
        /// match. A match is a Border tagged with ElementData, a standard input control, or an
        /// element whose templated parent is one of those controls. Returns false once the walk
        /// runs out of parents.
        /// </summary>
        private static bool IsInteractiveElementSource(DependencyObject source)
        {
            for (var current = source; current != null; current = GetInteractiveParent(current))
            {
                var border = current as Border;
                if (border != null && border.Tag is ElementData)
                {
                    return true;
                }

                if (current is ButtonBase ||
                    current is Selector ||
                    current is TextBoxBase ||
                    current is PasswordBox ||
                    current is ScrollBar ||
                    current is Slider ||
                    current is Thumb)
                {
                    return true;
                }

                var frameworkElement = current as FrameworkElement;
                if (frameworkElement != null &&
                    (frameworkElement.TemplatedParent is ButtonBase ||
                     frameworkElement.TemplatedParent is Selector ||
                     frameworkElement.TemplatedParent is TextBoxBase ||
                     frameworkElement.TemplatedParent is PasswordBox ||
                     frameworkElement.TemplatedParent is ScrollBar ||
                     frameworkElement.TemplatedParent is Slider ||
                     frameworkElement.TemplatedParent is Thumb))
                {
                    return true;
                }
            }

            return false;
        }

        private static DependencyObject GetInteractiveParent(DependencyObject current)
        {
            // Visual and 3D nodes use their visual parent, falling back to the logical parent when
            // the visual one is null. Other nodes, such as content elements, use the logical tree
            // only.
            return (current is Visual || current is Visual3D)
                ? VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current)
                : LogicalTreeHelper.GetParent(current);
        }

        /// <summary>
        /// The brush the border has at this moment is captured as the normal look that every reset
        /// restores, so its background must already be final when this is called.
        /// </summary>
        private void AttachButtonBehavior(Border border, ElementData item)
        {
            border.Cursor = Cursors.Hand;
            border.RenderTransformOrigin = new Point(0.5, 0.5);
            // The transform origin is the centre, so scale animations grow from the middle.
            border.RenderTransform = CreateButtonTransform(item.RotationAngle);

            var normalBrush = border.Background;
            border.Resources["NormalButtonBrush"] = normalBrush;

            border.MouseEnter += delegate
            {
                // A selected server button keeps its pressed look, so hovering does nothing for
                // it.
                if (IsSelectedServerButton(item))
                {
                    return;
                }

                StopButtonIdleEffect(border);
                ApplyButtonHoverEffect(border, item, normalBrush);
            };
            border.MouseLeave += delegate
            {
                // Leaving restores the normal brush first; a selected server button then returns
                // to its pressed image instead of the idle motion.
                ResetButtonInteractiveVisual(border, normalBrush);
                if (IsSelectedServerButton(item))
                {
                    ApplyButtonImageState(border, item, "Pressed");
                    return;
                }
                ApplyButtonIdleEffect(border, item);
            };
            border.PreviewMouseLeftButtonDown += delegate
            {
                // The preview event fires on the way down, so the pressed look starts even when a
                // child element handles the press.
                ApplyButtonClickEffect(border, item);
            };
            border.MouseLeftButtonUp += delegate
            {
                // An offline server button only logs a message and ignores the release.
                if (IsOfflineServerButton(item))
                {
                    LauncherLogService.Info("Bo qua chon may chu vi server dang offline.");
                    return;
                }

                if (border.IsMouseOver)
                {
                    // A server selection button keeps its pressed image after release instead of
                    // going back to hover, and runs its action straight away.
                    if (IsServerSelectionButton(item))
                    {
                        ResetButtonInteractiveVisual(border, normalBrush);
                        ApplyButtonImageState(border, item, "Pressed");
                        ExecuteButtonAction(item);
                        return;
                    }

                    ApplyButtonHoverEffect(border, item, normalBrush);
                }
                else
                {
                    // When the pointer has left before release, the idle look is restored; in
                    // either case the action then runs below.
                    ResetButtonInteractiveVisual(border, normalBrush);
                    ApplyButtonIdleEffect(border, item);
                }

                ExecuteButtonAction(item);
            };
        }

        /// <summary>
        /// Resets position, scale and opacity but keeps the current effect, then shows the hover
        /// image and applies the effect named by HoverEffect. The switch matches exactly and is
        /// case-sensitive; unknown names and "SwapImage" leave only the image change.
        /// </summary>
        private void ApplyButtonHoverEffect(Border border, ElementData item, Brush normalBrush)
        {
            ResetButtonInteractiveVisual(border, normalBrush, false);
            ApplyButtonImageState(border, item, "Hover");
            switch (item.HoverEffect)
            {
                case "Glow":
                    border.Effect = CreateGlowEffect(0.65, 16);
                    break;
                case "GlowStrong":
                    border.Effect = CreateGlowEffect(0.95, 26);
                    break;
                case "GlowPulse":
                    var pulseEffect = CreateGlowEffect(0.55, 14);
                    border.Effect = pulseEffect;
                    // Blur 12↔28 and opacity 0.45↔0.95 loop endlessly, 0.6 s each way with sine
                    // easing.
                    pulseEffect.BeginAnimation(DropShadowEffect.BlurRadiusProperty, Repeat(12, 28, 0.6));
                    pulseEffect.BeginAnimation(DropShadowEffect.OpacityProperty, Repeat(0.45, 0.95, 0.6));
                    break;
                case "Scale":
                    AnimateScale(border, 1.06);
                    break;
                case "Lift":
                    // Lift grows the button by 3% and raises it 5 px.
                    AnimateScale(border, 1.03);
                    AnimateTranslate(border, 0, -5);
                    break;
                case "SlideRight":
                    AnimateTranslate(border, 8, 0);
                    break;
                case "SwapImage":
                    break;
            }
        }

        /// <summary>
        /// Shows the pressed image and plays a one-shot click effect chosen by exact name.
        /// </summary>
        private void ApplyButtonClickEffect(Border border, ElementData item)
        {
            ApplyButtonImageState(border, item, "Pressed");
            switch (item.ClickEffect)
            {
                case "Press":
                    AnimateScale(border, 0.96);
                    AnimateTranslate(border, 0, 2);
                    break;
                case "Flash":
                    // The first argument is the base value and the rest are frames: opacity goes 1
                    // → 0.35 → 1, with keyframes at 0, 0.12 and 0.24 s.
                    border.BeginAnimation(OpacityProperty, KeyFrames(1, 0.24, 1, 0.35, 1));
                    break;
                case "Pulse":
                    // Grows to 112% in 0.24 s and, because Repeat sets AutoReverse, shrinks back,
                    // taking 0.48 s in all and playing once.
                    AnimateScalePulse(border, 1.0, 1.12, 0.24);
                    break;
                case "Bounce":
                    // Moves up 8 px and back: 0 at 0 s, -8 at 0.14 s, 0 at 0.28 s.
                    AnimateTranslateBounce(border, 0, -8, 0.28);
                    break;
                case "SwapImage":
                    break;
            }
        }

        /// <summary>
        /// Only image-background buttons change image. A state with no asset key or path, an image
        /// lookup that returns null, or a state other than "Hover" or "Pressed" leaves the current
        /// background, such as the normal brush just restored.
        /// </summary>
        private void ApplyButtonImageState(Border border, ElementData item, string state)
        {
            if (!item.UseImageBackground)
            {
                return;
            }

            ImageBrush imageBrush = null;
            switch (state)
            {
                case "Hover":
                    if (!string.IsNullOrWhiteSpace(item.HoverEmbeddedAssetKey) || !string.IsNullOrWhiteSpace(item.HoverImagePath))
                    {
                        imageBrush = GetImageBrushFromAssetOrPath(item.HoverEmbeddedAssetKey, item.HoverImagePath);
                    }
                    break;
                case "Pressed":
                    if (!string.IsNullOrWhiteSpace(item.PressedEmbeddedAssetKey) || !string.IsNullOrWhiteSpace(item.PressedImagePath))
                    {
                        imageBrush = GetImageBrushFromAssetOrPath(item.PressedEmbeddedAssetKey, item.PressedImagePath);
                    }
                    break;
            }

            if (imageBrush != null)
            {
                border.Background = imageBrush;
            }
        }

        /// <summary>
        /// A zero-depth drop shadow gives an even halo on all sides.
        /// </summary>
        private static DropShadowEffect CreateGlowEffect(double opacity, double blurRadius)
        {
            return new DropShadowEffect
            {
                Color = Colors.DeepSkyBlue,
                BlurRadius = blurRadius,
                ShadowDepth = 0,
                Opacity = opacity
            };
        }

        /// <summary>
        /// Returns a button to its resting look: normal brush, full opacity, scale 1 and no offset,
        /// with scale easing back over 100 ms and offset over 120 ms.
        /// </summary>
        private static void ResetButtonInteractiveVisual(Border border, Brush normalBrush, bool clearEffect = true)
        {
            border.Background = normalBrush;
            // The opacity animation must be removed first, since an active animation would
            // override the local value set next.
            border.BeginAnimation(OpacityProperty, null);
            border.Opacity = 1;
            AnimateScale(border, 1);
            AnimateTranslate(border, 0, 0);

            if (clearEffect)
            {
                border.Effect = null;
            }

            // If ButtonBodyEffectTarget.Get returns an element other than the border, that element
            // is reset too, with the same clearEffect choice.
            var bodyTarget = ButtonBodyEffectTarget.Get(border);
            if (!ReferenceEquals(bodyTarget, border))
            {
                ResetButtonBodyEffect(bodyTarget, clearEffect);
            }
        }

        private static void StopButtonIdleEffect(Border border)
        {
            ResetButtonBodyEffect(ButtonBodyEffectTarget.Get(border), true);
        }

        /// <summary>
        /// Stops any running body motion, then starts the configured idle motion on the body target
        /// with the item's speed and intensity.
        /// </summary>
        private static void ApplyButtonIdleEffect(Border border, ElementData item)
        {
            var bodyTarget = ButtonBodyEffectTarget.Get(border);
            ResetButtonBodyEffect(bodyTarget, true);
            TextMotionRuntimeHelper.ApplyInline(
                bodyTarget,
                NormalizeButtonIdleMotion(item.ButtonIdleEffect),
                item.TextMotionSpeed,
                item.TextMotionIntensity);
        }

        private static string NormalizeButtonIdleMotion(string style)
        {
            // "BreathGlow" in any letter case maps to "Breath"; any other value, including null,
            // passes through unchanged.
            return string.Equals(style, "BreathGlow", StringComparison.OrdinalIgnoreCase)
                ? "Breath"
                : style;
        }

        /// <summary>
        /// Stops opacity, scale, translate and glow animations on the element. With clearEffect
        /// false, the glow effect object stays in place at its base values.
        /// </summary>
        private static void ResetButtonBodyEffect(FrameworkElement element, bool clearEffect)
        {
            element.BeginAnimation(OpacityProperty, null);
            element.Opacity = 1;
            AnimateScale(element, 1);
            AnimateTranslate(element, 0, 0);

            var glow = element.Effect as DropShadowEffect;
            if (glow != null)
            {
                glow.BeginAnimation(DropShadowEffect.BlurRadiusProperty, null);
                glow.BeginAnimation(DropShadowEffect.OpacityProperty, null);
            }

            if (clearEffect)
            {
                element.Effect = null;
            }
        }

        /// <summary>
        /// Each animation has only a target, so it starts from the current value, reaches the
        /// target in 100 ms and holds it. A missing scale transform makes this a no-op.
        /// </summary>
        private static void AnimateScale(FrameworkElement border, double scale)
        {
            var transform = GetButtonScaleTransform(border);
            if (transform == null)
            {
                return;
            }
            transform.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation(scale, TimeSpan.FromMilliseconds(100)));
            transform.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation(scale, TimeSpan.FromMilliseconds(100)));
        }

        private static void AnimateScalePulse(FrameworkElement border, double from, double to, double seconds, bool repeat = false)
        {
            var transform = GetButtonScaleTransform(border);
            if (transform == null)
            {
                return;
            }

            // Replaces the endless loop from Repeat: one iteration with AutoReverse goes out and
            // back once unless repeat is true.
            var animation = Repeat(from, to, seconds);
            animation.RepeatBehavior = repeat ? RepeatBehavior.Forever : new RepeatBehavior(1);
            transform.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
            // Y gets its own copy of the animation.
            transform.BeginAnimation(ScaleTransform.ScaleYProperty, animation.Clone());
        }

        private static void AnimateTranslate(FrameworkElement border, double x, double y)
        {
            var transform = GetButtonTranslateTransform(border);
            if (transform == null)
            {
                return;
            }

            transform.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(x, TimeSpan.FromMilliseconds(120)));
            transform.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(y, TimeSpan.FromMilliseconds(120)));
        }

        private static void AnimateTranslateBounce(FrameworkElement border, double fromY, double toY, double seconds, bool repeat = false)
        {
            var transform = GetButtonTranslateTransform(border);
            if (transform == null)
            {
                return;
            }

            // The key frames go from → to → from, spread evenly over the given seconds.
            var animation = KeyFrames(fromY, seconds, fromY, toY, fromY);
            animation.RepeatBehavior = repeat ? RepeatBehavior.Forever : new RepeatBehavior(1);
            transform.BeginAnimation(TranslateTransform.YProperty, animation);
        }

        /// <summary>
        /// Builds a sine-eased, auto-reversing, endless animation; callers that need a single run
        /// overwrite RepeatBehavior.
        /// </summary>
        private static DoubleAnimation Repeat(double from, double to, double seconds)
        {
            return new DoubleAnimation
            {
                From = from,
                To = to,
                Duration = TimeSpan.FromSeconds(seconds),
                AutoReverse = true,
                RepeatBehavior = RepeatBehavior.Forever,
                EasingFunction = new SineEase { EasingMode = EasingMode.EaseInOut }
            };
        }

        /// <summary>
        /// Spreads values evenly over the duration, with value i at i/(n-1) of it; three values
        /// over 0.24 s land at 0, 0.12 and 0.24 s. A single value lands at the end, and no values
        /// give an animation with no key frames.
        /// </summary>
        private static DoubleAnimationUsingKeyFrames KeyFrames(double baseValue, double seconds, params double[] values)
        {
            var animation = new DoubleAnimationUsingKeyFrames
            {
                Duration = TimeSpan.FromSeconds(seconds),
                RepeatBehavior = new RepeatBehavior(1)
            };

            for (var i = 0; i < values.Length; i++)
            {
                var time = values.Length == 1 ? 1.0 : (double)i / (values.Length - 1);
                animation.KeyFrames.Add(new EasingDoubleKeyFrame(
                    values[i],
                    KeyTime.FromTimeSpan(TimeSpan.FromSeconds(seconds * time)),
                    new SineEase { EasingMode = EasingMode.EaseInOut }));
            }

            return animation;
        }

        /// <summary>
        /// A plain ScaleTransform set as RenderTransform is used directly. Otherwise
        /// EnsureButtonEffectTransform runs and the first ScaleTransform in the group is returned,
        /// or null if the render transform is still not a group.
        /// </summary>
        private static ScaleTransform GetButtonScaleTransform(FrameworkElement border)
        {
            var transform = border.RenderTransform as ScaleTransform;
            if (transform != null)
            {
                return transform;
            }

            EnsureButtonEffectTransform(border);
            var group = border.RenderTransform as TransformGroup;
            return group == null ? null : group.Children.OfType<ScaleTransform>().FirstOrDefault();
        }

        /// <summary>
        /// Same lookup for the translate part, which is only searched inside a transform group;
        /// null makes the translate animations skip.
        /// </summary>
        private static TranslateTransform GetButtonTranslateTransform(FrameworkElement border)
        {
            EnsureButtonEffectTransform(border);
            var group = border.RenderTransform as TransformGroup;
            return group == null ? null : group.Children.OfType<TranslateTransform>().FirstOrDefault();
        }
    }
}
