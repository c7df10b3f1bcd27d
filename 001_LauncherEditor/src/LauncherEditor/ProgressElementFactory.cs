/*
 * Builds the WPF visuals for a launcher progress element from a LauncherElementData description.
 * The public Create and Apply methods clamp progress to 0–100 and pass it to CreateVisualContent,
 * which stacks a bar, an optional text overlay and optional text below the bar in one Grid. The
 * fill width is not data-bound: SizeChanged handlers push it from the clipping border to the inner
 * grid, then to the fill and the effect canvas, and each resize of the inner grid rebuilds the
 * loading effect. Brush, color and alignment settings are strings compared against StringTable
 * values, with fallbacks whenever a value is blank or fails to parse.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Localization;

namespace LauncherEditor;

internal static class ProgressElementFactory
{
    private const double ProgressBarHeight = 64;

    public static Border CreateProgressElement(LauncherElementData element)
    {
        // Returns a new Border whose content is built by the matching ApplyProgressElement
        // overload, so both paths produce identical visuals.
        var frame = new Border();
        ApplyProgressElement(frame, element);
        return frame;
    }

    public static Border CreateProgressElement(
        LauncherElementData element,
        double progress,
        bool completed,
        Func<string, string, ImageBrush?>? imageBrushResolver = null)
    {
        var frame = new Border();
        ApplyProgressElement(frame, element, progress, completed, imageBrushResolver);
        return frame;
    }

    /// <summary>
    /// Overload with no live progress: it passes 64 as the progress value, so the bar fills 64
    /// percent of its width, and completed is false, so any status text comes from
    /// ProgressUpdateText.
    /// </summary>
    public static void ApplyProgressElement(Border frame, LauncherElementData element)
    {
        frame.Background = Brushes.Transparent;
        frame.BorderThickness = new Thickness(0);
        frame.CornerRadius = new CornerRadius(0);
        frame.SnapsToDevicePixels = true;
        // Assigning Child replaces any earlier content, so calling Apply again on the same Border
        // rebuilds the element instead of adding to it.
        frame.Child = CreateVisualContent(element, 64, false, null);
    }

    public static void ApplyProgressElement(
        Border frame,
        LauncherElementData element,
        double progress,
        bool completed,
        Func<string, string, ImageBrush?>? imageBrushResolver = null)
    {
        frame.Background = Brushes.Transparent;
        frame.BorderThickness = new Thickness(0);
        frame.CornerRadius = new CornerRadius(0);
        frame.SnapsToDevicePixels = true;
        // Clamps progress before building, for example 130 becomes 100 and -5 becomes 0.
        // CreateProgressBar also divides by 100 and clamps to 0–1.
        frame.Child = CreateVisualContent(element, Math.Max(0, Math.Min(100, progress)), completed, imageBrushResolver);
    }

    private static FrameworkElement CreateVisualContent(
        LauncherElementData element,
        double progress,
        bool completed,
        Func<string, string, ImageBrush?>? imageBrushResolver)
    {
        // A blank placement counts as StringTable.Ms(). CreateTextOverlay resolves it the same
        // way, so both methods agree on which placement is active.
        var placement = GetValueOrDefault(element.ProgressTextPlacement, StringTable.Ms());
        // ClipToBounds is false so that text placed below the bar by its top margin can draw
        // outside the Grid's measured area.
        var content = new Grid
        {
            ClipToBounds = false
        };

        // Every child sits in the Grid's single cell; the bar is added first, so the overlay added
        // next draws on top of it.
        content.Children.Add(CreateProgressBar(element, progress, imageBrushResolver));

        var overlay = CreateTextOverlay(element, progress, completed);
        if (overlay != null)
        {
            content.Children.Add(overlay);
        }

        // Status text goes below the bar only for the StringTable.Mu() placement. For any other
        // placement, CreateTextOverlay decides whether status appears inside the bar.
        if (placement == StringTable.Mu())
        {
            var below = CreateBelowBarText(element, completed);
            if (below != null)
            {
                // A Z-index of 5 keeps the below-bar text above the bar and the overlay even
                // though they share the cell.
                Panel.SetZIndex(below, 5);
                content.Children.Add(below);
            }
        }

        return content;
    }

    private static Border CreateProgressBar(
        LauncherElementData element,
        double progress,
        Func<string, string, ImageBrush?>? imageBrushResolver)
    {
        // Negative radius and border settings are clamped to 0 because CornerRadius and Thickness
        // values must not be negative.
        var cornerRadius = Math.Max(0, element.CornerRadius);
        var borderThickness = Math.Max(0, element.ProgressBorderThickness);
        // A height of zero or less falls back to 24, and anything under 8 is raised to 8. For
        // example, 0 gives 24, 5 gives 8 and 30 stays 30.
        var height = Math.Max(8, element.ProgressBarHeight <= 0 ? 24 : element.ProgressBarHeight);

        var progressFrame = new Border
        {
            Height = height,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Center,
            CornerRadius = new CornerRadius(cornerRadius),
            BorderThickness = new Thickness(borderThickness),
            BorderBrush = ParseBrush(element.ProgressBorderColor ?? StringTable.dj(), new SolidColorBrush(Color.FromRgb(90, 100, 114))),
            Background = ResolveProgressTrackBrush(element, imageBrushResolver)
        };

        // The inner clip radius is reduced by the border width so the fill follows the inside edge
        // of the frame. For example, radius 10 with border 2 gives 8, and radius 2 with border 4
        // gives 0.
        var innerRadius = Math.Max(0, cornerRadius - borderThickness);
        // progressValue is a fraction of the width. For example, progress 45 gives 0.45.
        var progressValue = Math.Max(0, Math.Min(1, progress / 100d));
        var clipBorder = new Border
        {
            CornerRadius = new CornerRadius(innerRadius),
            ClipToBounds = true
        };
        var inner = new Grid
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Stretch
        };

        // First step of the size chain: when the clipping border gets its layout size, the inner
        // grid is sized explicitly to the filled part. For example, width 200 at 0.45 gives a fill
        // 90 wide. Math.Max(1, …) keeps the size from reaching zero before layout.
        clipBorder.SizeChanged += (_, _) =>
        {
            var width = Math.Max(1, clipBorder.ActualWidth);
            var height = Math.Max(1, clipBorder.ActualHeight);
            var fillWidth = width * progressValue;
            inner.Width = fillWidth;
            inner.Height = height;
        };

        // Fill fixed to progress (from left).
        var fill = new Border
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Stretch,
            CornerRadius = new CornerRadius(innerRadius),
            Background = ResolveProgressFillBrush(element, imageBrushResolver)
        };
        // Copies whatever explicit size the inner grid holds when the fill loads, in case the
        // inner grid's SizeChanged fired before the fill was ready.
        fill.Loaded += (_, _) =>
        {
            fill.Width = inner.Width;
            fill.Height = inner.Height;
        };

        // Second step of the chain: the fill tracks the inner grid's rendered size, so it grows
        // with the progress fraction.
        inner.SizeChanged += (_, _) =>
        {
            fill.Width = inner.ActualWidth;
            fill.Height = inner.ActualHeight;
        };

        // A separate hit-test-invisible canvas holds the animated stripes or sparks. Clipping
        // keeps them inside the filled area, and hit-test invisibility lets mouse input reach the
        // elements behind it.
        var effectHost = new Canvas
        {
            IsHitTestVisible = false,
            ClipToBounds = true
        };

        // The effect canvas needs explicit dimensions because the stripe and spark effects read
        // effectHost.Width and Height. The effect is rebuilt after every resize so those sizes
        // stay current.
        inner.SizeChanged += (_, _) =>
        {
            effectHost.Width = inner.ActualWidth;
            effectHost.Height = inner.ActualHeight;
            UpdateLoadingEffect(element, fill, effectHost);
        };

        inner.Children.Add(fill);
        inner.Children.Add(effectHost);
        clipBorder.Child = inner;
        progressFrame.Child = clipBorder;

        // Runs the effect once on load as well; UpdateLoadingEffect clears its previous output
        // first, so repeated calls do not stack effects.
        progressFrame.Loaded += (_, _) => UpdateLoadingEffect(element, fill, effectHost);
        return progressFrame;
    }
    /// <summary>
    /// Returns null when neither status nor percent is shown, and the caller then adds nothing.
    /// Status appears inside the bar only when placement resolves to StringTable.Ms() and the
    /// status text is not blank.
    /// </summary>
    private static UIElement? CreateTextOverlay(LauncherElementData element, double progress, bool completed)
    {
        var placement = GetValueOrDefault(element.ProgressTextPlacement, StringTable.Ms());
        var statusText =GetStatusText(element, completed);
        var hasStatus = element.ProgressShowStatusText && placement == StringTable.Ms() && !string.IsNullOrWhiteSpace(statusText);
        var hasPercent = element.ProgressShowPercent;

        if (!hasStatus && !hasPercent)
        {
            return null;
        }

        var textColor = ParseBrush(element.ProgressTextColor ?? StringTable.CL(), Brushes.White);
        // Math.Round uses banker's rounding, so 44.5 shows as 44 and 45.5 as 46.
        var percentText = $"{Math.Round(progress)}{StringTable.dL()}";
        var statusHorizontalAlignment = ResolveHorizontalAlignment(
            element.ProgressStatusTextAlignment,
            HorizontalAlignment.Center);
        var percentHorizontalAlignment = ResolveHorizontalAlignment(
            element.ProgressPercentAlignment,
            HorizontalAlignment.Right);
        var statusTextAlignment = ResolveTextAlignment(element.ProgressStatusTextAlignment, TextAlignment.Center);
        var percentTextAlignment = ResolveTextAlignment(element.ProgressPercentAlignment, TextAlignment.Right);

        // When status and percent would land at the same horizontal position, they are merged into
        // one TextBlock joined by StringTable.Gf() so they do not overlap.
        if (hasStatus && hasPercent && statusHorizontalAlignment == percentHorizontalAlignment)
        {
            var combinedGrid = new Grid
            {
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false,
                Children =
                {
                    new TextBlock
                    {
                        Text = statusText + StringTable.Gf() + percentText,
                        Foreground = textColor,
                        FontSize = element.FontSize > 0 ? element.FontSize : 13,
                        FontWeight = FontWeights.SemiBold,
                        FontFamily = new FontFamily(string.IsNullOrWhiteSpace(element.FontFamily) ? StringTable.Cl() : element.FontFamily),
                        TextAlignment = statusTextAlignment,
                        TextWrapping = TextWrapping.NoWrap,
                        HorizontalAlignment = statusHorizontalAlignment,
                        VerticalAlignment = VerticalAlignment.Center
                    }
                }
            };

            return combinedGrid;
        }

        // Otherwise both TextBlocks share one Grid cell and are kept apart only by their different
        // horizontal alignments. By default, status is centered and percent is at the right.
        var overlay = new Grid
        {
            Margin = new Thickness(10, 0, 10, 0),
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Center,
            IsHitTestVisible = false
        };

        if (hasStatus)
        {
            overlay.Children.Add(new TextBlock
            {
                Text = statusText,
                Foreground = textColor,
                FontSize = element.FontSize > 0 ? element.FontSize : 13,
                FontWeight = FontWeights.SemiBold,
                FontFamily = new FontFamily(string.IsNullOrWhiteSpace(element.FontFamily) ? StringTable.Cl() : element.FontFamily),
                TextAlignment = statusTextAlignment,
                TextWrapping = TextWrapping.NoWrap,
                HorizontalAlignment = statusHorizontalAlignment,
                VerticalAlignment = VerticalAlignment.Center
            });
        }

        if (hasPercent)
        {
            overlay.Children.Add(new TextBlock
            {
                Text = percentText,
                Foreground = textColor,
                FontSize = element.FontSize > 0 ? element.FontSize : 13,
                FontWeight = FontWeights.SemiBold,
                FontFamily = new FontFamily(string.IsNullOrWhiteSpace(element.FontFamily) ? StringTable.Cl() : element.FontFamily),
                TextAlignment = percentTextAlignment,
                HorizontalAlignment = percentHorizontalAlignment,
                VerticalAlignment = VerticalAlignment.Center
            });
        }

        return overlay;
    }

    /// <summary>
    /// Builds the status text shown beneath the bar. It returns null when status display is off or
    /// no text resolves, so nothing is added for an empty status.
    /// </summary>
    private static UIElement? CreateBelowBarText(LauncherElementData element, bool completed)
    {
        var statusText = GetStatusText(element, completed);
        if (!element.ProgressShowStatusText || string.IsNullOrWhiteSpace(statusText))
        {
            return null;
        }

        var textColor = ParseBrush(element.ProgressTextColor ?? StringTable.CL(), Brushes.White);
        // Below the bar the status defaults to left alignment, unlike the centered default inside
        // the bar.
        var statusAlignment = ResolveHorizontalAlignment(element.ProgressStatusTextAlignment, HorizontalAlignment.Left);

        return new Border
        {
            Background = Brushes.Transparent,
            HorizontalAlignment = statusAlignment,
            VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(
                element.ProgressTextOffsetX,
                Math.Max(4, Math.Max(8, element.ProgressBarHeight) + 6 + element.ProgressTextOffsetY),
                0,
                0),
            Tag = StringTable.aIp(),
            Child = new TextBlock
            {
                Text = statusText,
                Foreground = textColor,
                FontSize = element.FontSize > 0 ? element.FontSize : 13,
                FontWeight = FontWeights.SemiBold,
                FontFamily = new FontFamily(string.IsNullOrWhiteSpace(element.FontFamily) ? StringTable.Cl() : element.FontFamily),
                TextAlignment = ResolveTextAlignment(
                    element.ProgressStatusTextAlignment,
                    TextAlignment.Left),
                TextWrapping = TextWrapping.NoWrap,
                Cursor = System.Windows.Input.Cursors.SizeAll,
                Tag = StringTable.aIP()
            }
        };
    }

    /// <summary>
    /// The track brush is chosen in this order: the resolver's brush, then an image file (only for
    /// the StringTable.BO() style), then a parsed color, then a fixed dark gray. A resolver brush
    /// is used whatever the style.
    /// </summary>
    private static Brush ResolveProgressTrackBrush(
        LauncherElementData element,
        Func<string, string, ImageBrush?>? imageBrushResolver)
    {
        var embeddedImageBrush = imageBrushResolver?.Invoke(
            element.ProgressTrackEmbeddedAssetKey,
            element.ProgressTrackImagePath);
        if (embeddedImageBrush != null)
        {
            return embeddedImageBrush;
        }

        // File.Exists is checked first, but loading can still throw, for example when LoadBitmap
        // is given a relative path. The catch lets that fall back to the color.
        if (GetValueOrDefault(element.ProgressStyle, StringTable.dk()) == StringTable.BO() &&
            !string.IsNullOrWhiteSpace(element.ProgressTrackImagePath) &&
            File.Exists(element.ProgressTrackImagePath))
        {
            try
            {
                var imageBrush = new ImageBrush(LoadBitmap(element.ProgressTrackImagePath))
                {
                    Stretch = Stretch.Fill
                };
                return imageBrush;
            }
            catch
            {
                // Fall through to color defaults.
            }
        }

        return ParseBrush(element.ProgressTrackColor ?? StringTable.dK(),
            new SolidColorBrush(Color.FromRgb(31, 35, 42)));
    }

    /// <summary>
    /// Unlike the track, the fill uses the resolver's brush only when the style is
    /// StringTable.BO(); with any other style, the resolved brush is ignored.
    /// </summary>
    private static Brush ResolveProgressFillBrush(
        LauncherElementData element,
        Func<string, string, ImageBrush?>? imageBrushResolver)
    {
        var progressStyle = GetValueOrDefault(
            element.ProgressStyle,
            StringTable.dk());
        var embeddedImageBrush = imageBrushResolver?.Invoke(
            element.ProgressFillEmbeddedAssetKey,
            element.ProgressFillImagePath);

        if (progressStyle == StringTable.BO() && embeddedImageBrush != null)
        {
            return embeddedImageBrush;
        }

        if (progressStyle == StringTable.BO() &&
            !string.IsNullOrWhiteSpace(element.ProgressFillImagePath) &&
            File.Exists(element.ProgressFillImagePath))
        {
            try
            {
                var imageBrush = new ImageBrush(LoadBitmap(element.ProgressFillImagePath))
                {
                    Stretch = Stretch.Fill
                };
                return imageBrush;
            }
            catch
            {
                // Fall through to color defaults.
            }
        }

        // For the StringTable.dk() style with color mode StringTable.bI(), the fill is a
        // horizontal gradient. Angle 0 runs from the primary color on the left to the secondary
        // color on the right.
        if (progressStyle == StringTable.dk() &&
            GetValueOrDefault(element.ProgressColorMode, StringTable.bH()) == StringTable.bI())
        {
            return new LinearGradientBrush(
                ParseColor(element.Background, StringTable.bp()),
                ParseColor(element.ProgressFillColorSecondary, StringTable.dn()),
                0);
        }

        return ParseBrush(element.Background ?? StringTable.bp(),
            new SolidColorBrush(Color.FromRgb(14, 139, 216)));
    }

    /// <summary>
    /// Completed text is used only when the element is completed and that text is not blank;
    /// otherwise the update text is used. An empty result hides the status in both callers.
    /// </summary>
    private static string GetStatusText(LauncherElementData element, bool completed)
    {
        if (completed && !string.IsNullOrWhiteSpace(element.ProgressCompletedText))
        {
            return element.ProgressCompletedText.Trim();
        }

        if (!string.IsNullOrWhiteSpace(element.ProgressUpdateText))
        {
            return element.ProgressUpdateText.Trim();
        }

        return string.Empty;
    }

    /// <summary>
    /// The first three statements undo the previous call's output: the shadow, the opacity
    /// animation and any canvas children. Passing null to BeginAnimation removes the running
    /// animation.
    /// </summary>
    private static void UpdateLoadingEffect(LauncherElementData element, Border fill, Canvas effectHost)
    {
        fill.Effect = null;
        fill.BeginAnimation(UIElement.OpacityProperty, null);
        effectHost.Children.Clear();

        // Loading effects run only when the resolved style equals StringTable.En(); for any other
        // style the fill is left plain after clearing.
        if (GetValueOrDefault(element.ProgressStyle, StringTable.dk()) != StringTable.En())
        {
            return;
        }

        var effect = GetValueOrDefault(element.ProgressEffect, StringTable.bX());
        var effectColor = ParseColor(element.ProgressEffectColor, StringTable.CL());
        // A zero-depth drop shadow draws a glow of the effect color around the fill rather than an
        // offset shadow.
        if (effect == StringTable.bX())
        {
            fill.Effect = new DropShadowEffect
            {
                BlurRadius = 14,
                ShadowDepth = 0,
                Opacity = 0.95,
                Color = effectColor
            };
        }
        else if (effect == StringTable.Cb())
        {
            // Pulses the fill's opacity between 0.55 and 1, taking 700 ms each way, indefinitely.
            fill.BeginAnimation(
                UIElement.OpacityProperty,
                new DoubleAnimation
                {
                    From = 0.55,
                    To = 1,
                    Duration = TimeSpan.FromMilliseconds(700),
                    AutoReverse = true,
                    RepeatBehavior = RepeatBehavior.Forever
                });
        }
        else if (effect == StringTable.dl())
        {
            // The stripe rectangle is at least twice the fill width, with a minimum of 180, so
            // sliding it 60 units never leaves an unstriped gap. The 24-by-24 absolute tile
            // repeats the StringTable.dM() geometry at alpha 110.
            var stripeWindow = new Rectangle
            {
                Width = Math.Max(180, effectHost.Width * 2),
                Height = Math.Max(6, effectHost.Height),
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
                        Geometry = Geometry.Parse(StringTable.dM())
                    }
                },
                RenderTransform = new TranslateTransform(-60, 0)
            };

            effectHost.Children.Add(stripeWindow);
            // Moving from -60 to 0 and then restarting makes the stripes appear to scroll
            // continuously, provided the pattern repeats every 60 units.
            stripeWindow.RenderTransform.BeginAnimation(
                TranslateTransform.XProperty,
                new DoubleAnimation
                {
                    From = -60,
                    To = 0,
                    Duration = TimeSpan.FromMilliseconds(500),
                    RepeatBehavior = RepeatBehavior.Forever
                });
        }
        else if (effect == StringTable.dm())
        {
            // The shimmer alternates the track color with the effect color at quarter steps. Each
            // stop then slides ±0.25 around its offset, for example the stop at 0.25 moves between
            // 0 and 0.5, taking 900 ms each way, indefinitely.
            var trackColor = ParseColor(element.Background, StringTable.bp());
            var shimmerBrush = new LinearGradientBrush
            {
                StartPoint = new System.Windows.Point(0, 0.5),
                EndPoint = new System.Windows.Point(1, 0.5)
            };
            shimmerBrush.GradientStops.Add(new GradientStop(trackColor, 0));
            shimmerBrush.GradientStops.Add(new GradientStop(effectColor, 0.25));
            shimmerBrush.GradientStops.Add(new GradientStop(trackColor, 0.5));
            shimmerBrush.GradientStops.Add(new GradientStop(effectColor, 0.75));
            shimmerBrush.GradientStops.Add(new GradientStop(trackColor, 1));

            foreach (var stop in shimmerBrush.GradientStops)
            {
                stop.BeginAnimation(
                    GradientStop.OffsetProperty,
                    new DoubleAnimation
                    {
                        From = stop.Offset - 0.25,
                        To = stop.Offset + 0.25,
                        Duration = TimeSpan.FromMilliseconds(900),
                        AutoReverse = true,
                        RepeatBehavior = RepeatBehavior.Forever
                    });
            }

            // This replaces the fill brush chosen earlier by ResolveProgressFillBrush for as long
            // as the fill exists.
            fill.Background = shimmerBrush;
        }
        else if (effect == StringTable.dN())
        {
            // Four sparks grow from 4 to 7 units in size and sit at tops 2, 5, 8 and 11. They
            // start further left each time (-10, -28, -46, -64) and move at staggered speeds (700,
            // 880, 1060 and 1240 ms), so they do not move in step.
            for (var i = 0; i < 4; i++)
            {
                var spark = new Ellipse
                {
                    Width = 4 + i,
                    Height = 4 + i,
                    Fill = new SolidColorBrush(effectColor),
                    Opacity = 0.9
                };
                Canvas.SetTop(spark, Math.Max(1, (2 + i * 3)));
                effectHost.Children.Add(spark);

                spark.BeginAnimation(
                    Canvas.LeftProperty,
                    new DoubleAnimation
                    {
                        From = -10 - i * 18,
                        To = Math.Max(30, effectHost.Width),
                        Duration = TimeSpan.FromMilliseconds(700 + i * 180),
                        RepeatBehavior = RepeatBehavior.Forever
                    });
                spark.BeginAnimation(
                    UIElement.OpacityProperty,
                    new DoubleAnimation
                    {
                        From = 0.2,
                        To = 1,
                        Duration = TimeSpan.FromMilliseconds(400),
                        AutoReverse = true,
                        RepeatBehavior = RepeatBehavior.Forever
                    });
            }
        }
    }

    /// <summary>
    /// BrushConverter accepts any string WPF can turn into a brush. Blank input, input it cannot
    /// parse, and results that are not a Brush all return the fallback.
    /// </summary>
    private static Brush ParseBrush(string? hex, Brush fallback)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(hex))
            {
                return fallback;
            }

            return new BrushConverter().ConvertFromString(hex) as Brush ?? fallback;
        }
        catch
        {
            return fallback;
        }
    }

    /// <summary>
    /// If value does not parse, the fallback is converted without any guard, so the fallback must
    /// itself be a valid color string.
    /// </summary>
    private static Color ParseColor(string? value, string fallback)
    {
        try
        {
            return (Color)ColorConverter.ConvertFromString(string.IsNullOrWhiteSpace(value) ? fallback : value);
        }
        catch
        {
            return (Color)ColorConverter.ConvertFromString(fallback);
        }
    }

    /// <summary>
    /// OnLoad reads the whole file during EndInit, so the file is not kept open afterwards. Freeze
    /// makes the bitmap read-only and usable from any thread. A path that is not absolute makes the
    /// Uri constructor throw.
    /// </summary>
    private static BitmapImage LoadBitmap(string path)
    {
        var image = new BitmapImage();
        image.BeginInit();
        image.CacheOption = BitmapCacheOption.OnLoad;
        image.UriSource = new Uri(path, UriKind.Absolute);
        image.EndInit();
        image.Freeze();
        return image;
    }

    /// <summary>
    /// Strings that are only whitespace count as missing, just like null and empty strings.
    /// </summary>
    private static string GetValueOrDefault(string? value, string fallback)
    {
        return !string.IsNullOrWhiteSpace(value) ? value : fallback;
    }

    /// <summary>
    /// Compares exactly, and so case-sensitively, against three StringTable keys; any other value
    /// returns the caller's fallback. ResolveTextAlignment uses the same keys, so a block's
    /// position and its text alignment stay consistent.
    /// </summary>
    private static HorizontalAlignment ResolveHorizontalAlignment(string? value, HorizontalAlignment fallback)
    {
        var key = GetValueOrDefault(value, string.Empty);
        if (key == StringTable.CX())
        {
            return HorizontalAlignment.Left;
        }

        if (key == StringTable.Cx())
        {
            return HorizontalAlignment.Right;
        }

        if (key == StringTable.el())
        {
            return HorizontalAlignment.Center;
        }

        return fallback;
    }

    private static TextAlignment ResolveTextAlignment(string? value, TextAlignment fallback)
    {
        var key = GetValueOrDefault(value, string.Empty);
        if (key == StringTable.CX())
        {
            return TextAlignment.Left;
        }

        if (key == StringTable.Cx())
        {
            return TextAlignment.Right;
        }

        if (key == StringTable.el())
        {
            return TextAlignment.Center;
        }

        return fallback;
    }
}
