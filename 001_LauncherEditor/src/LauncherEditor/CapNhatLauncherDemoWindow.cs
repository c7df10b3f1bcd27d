/*
 * Shows a live preview of the update launcher window, drawn from a CauHinhCapNhatLauncherData
 * configuration. The constructor builds a fixed tree: a framed window surface with a title bar, a
 * text block, a progress bar and a percent label. A DispatcherTimer then loops a fake progress
 * value so the bar always moves. ApplyLauncherData copies sizes, colors, fonts, images and the
 * chosen fill style or effect onto that tree and redraws the current progress. Its helpers parse
 * colors and load images, falling back to LauncherDefaults values when a setting is blank or
 * cannot be read.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using LauncherSupport;

namespace LauncherEditor;

/// <summary>
/// Preview window that only reflects the configuration it is given; ApplyLauncherData can be called
/// again with new data, and each call replaces the previous styling.
/// </summary>
internal sealed class CapNhatLauncherDemoWindow : Window
{
    private readonly EditorLanguage _language;
    private readonly DispatcherTimer _timer;
    private readonly Border _outerSurface;
    private readonly Border _titleBar;
    private readonly Image _titleIcon;
    private readonly TextBlock _titleText;
    private readonly TextBlock _contentText;
    /// <summary>
    /// Inner fill of the bar; ApplyProgress stretches its width with the percent, and
    /// LoadProgressSurface sets its brush, effect and animation.
    /// </summary>
    private readonly Border _actualTrack;
    /// <summary>
    /// Outer frame of the bar; it carries the border and the track background, and its size equals
    /// the track size plus the border on both sides.
    /// </summary>
    private readonly Border _actualProgress;
    /// <summary>
    /// Holds the fill and the effect layer so both grow to the same width.
    /// </summary>
    private readonly Grid _progressViewport;
    /// <summary>
    /// Fixed-size clipping surface inside the frame, so the fill and any overflowing effect never
    /// spill past the track's rounded corners.
    /// </summary>
    private readonly Border _progressSurface;
    /// <summary>
    /// Overlay for stripe and particle effects; it ignores the mouse and clips to its own width, so
    /// effects appear only over the filled part.
    /// </summary>
    private readonly Canvas _effectLayer;
    private readonly TextBlock _percentText;
    /// <summary>
    /// Fake progress in percent, advanced by the timer; it stays between 0 and just over 100.
    /// </summary>
    private double _progressValue;

    public CapNhatLauncherDemoWindow(EditorLanguage language)
    {
        _language = language;
        Title = Translator.Shared().Translate(EditorTextKeys.CompletionPreviewTitle, language);
        Width = 980;
        Height = 720;
        MinWidth = 860;
        MinHeight = 620;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        Background = new SolidColorBrush(Color.FromRgb(12, 16, 22));

        var root = new Grid { Margin = new Thickness(18) };

        var background = new Border
        {
            Background = new LinearGradientBrush(
                Color.FromRgb(25, 31, 40),
                Color.FromRgb(13, 17, 24),
                90),
            BorderBrush = new SolidColorBrush(Color.FromRgb(54, 63, 78)),
            BorderThickness = new Thickness(2),
            CornerRadius = new CornerRadius(18),
            Padding = new Thickness(24)
        };

        var backgroundLayout = new Grid();
        backgroundLayout.Children.Add(new TextBlock
        {
            Text = Translator.Shared().Translate(EditorTextKeys.CompletionPreviewHint, language),
            Foreground = new SolidColorBrush(Color.FromRgb(208, 217, 228)),
            FontSize = 18,
            FontWeight = FontWeights.SemiBold,
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top
        });

        _outerSurface = new Border
        {
            Width = 420,
            Height = 220,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            CornerRadius = new CornerRadius(14),
            BorderBrush = new SolidColorBrush(Color.FromRgb(46, 54, 67)),
            BorderThickness = new Thickness(1),
            Background = new SolidColorBrush(Color.FromRgb(23, 25, 29)),
            SnapsToDevicePixels = true
        };

        var outerLayout = new Grid();
        outerLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        outerLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

        _titleBar = new Border
        {
            Background = new SolidColorBrush(Color.FromArgb(220, 17, 21, 27)),
            Padding = new Thickness(12, 8, 12, 8),
            CornerRadius = new CornerRadius(14, 14, 0, 0)
        };

        var titlePanel = new StackPanel { Orientation = Orientation.Horizontal };
        _titleIcon = new Image
        {
            Width = 16,
            Height = 16,
            Margin = new Thickness(0, 0, 8, 0)
        };
        _titleText = new TextBlock
        {
            Foreground = Brushes.White,
            FontSize = 13,
            VerticalAlignment = VerticalAlignment.Center
        };
        titlePanel.Children.Add(_titleIcon);
        titlePanel.Children.Add(_titleText);
        _titleBar.Child = titlePanel;

        var content = new Border
        {
            Padding = new Thickness(18),
            Background = new SolidColorBrush(Color.FromArgb(165, 0, 0, 0))
        };
        Grid.SetRow(content, 1);

        var layout = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };

        _contentText = new TextBlock
        {
            Foreground = Brushes.White,
            FontSize = 17,
            FontWeight = FontWeights.SemiBold,
            TextAlignment = TextAlignment.Center,
            TextWrapping = TextWrapping.Wrap,
            Margin = new Thickness(0, 0, 0, 16),
            MaxWidth = 420
        };

        _actualTrack = new Border
        {
            HorizontalAlignment = HorizontalAlignment.Left
        };

        _effectLayer = new Canvas
        {
            IsHitTestVisible = false,
            ClipToBounds = true
        };

        _progressViewport = new Grid
        {
            HorizontalAlignment = HorizontalAlignment.Left
        };
        _progressViewport.Children.Add(_actualTrack);
        _progressViewport.Children.Add(_effectLayer);

        _progressSurface = new Border
        {
            ClipToBounds = true
        };
        _progressSurface.Child = _progressViewport;

        _actualProgress = new Border
        {
            Width = 320,
            Height = 24,
            Margin = new Thickness(0, 0, 0, 12)
        };
        _actualProgress.Child = _progressSurface;

        _percentText = new TextBlock
        {
            Foreground = Brushes.White,
            FontSize = 13,
            HorizontalAlignment = HorizontalAlignment.Center
        };

        layout.Children.Add(_contentText);
        layout.Children.Add(_actualProgress);
        layout.Children.Add(_percentText);
        content.Child = layout;

        outerLayout.Children.Add(_titleBar);
        outerLayout.Children.Add(content);
        _outerSurface.Child = outerLayout;
        backgroundLayout.Children.Add(_outerSurface);
        background.Child = backgroundLayout;
        root.Children.Add(background);
        Content = root;

        // Fires about 18 times a second and drives the looping demo progress.
        _timer = new DispatcherTimer
        {
            Interval = TimeSpan.FromMilliseconds(55)
        };
        _timer.Tick += (_, _) =>
        {
            // At 2.2 per tick the value reaches about 99 after 45 ticks; the next tick passes 100
            // and resets it to 0, so one loop takes about 46 ticks, roughly 2.5 seconds.
            _progressValue += 2.2;
            if (_progressValue > 100)
            {
                _progressValue = 0;
            }

            ApplyProgress(_progressValue);
        };

        // The timer runs only while the window is shown, so it stops calling ApplyProgress once
        // the window has closed.
        Loaded += (_, _) => _timer.Start();
        Closed += (_, _) => _timer.Stop();

    }

    /// <summary>
    /// Applies every launcher setting to the preview, then redraws the bar at the current demo
    /// percent so new sizes take effect without waiting for a tick. selectedFileName only feeds the
    /// window tooltip.
    /// </summary>
    public void ApplyLauncherData(CauHinhCapNhatLauncherData launcher, string selectedFileName)
    {
        Title = $"{Translator.Shared().Translate(EditorTextKeys.CompletionPreviewTitle, _language)} - {launcher.TenFileXuat}";
        _titleText.Text = string.IsNullOrWhiteSpace(launcher.TieuDeCuaSo)
            ? Translator.Shared().Translate(EditorTextKeys.WindowTitleFallback, _language)
            : launcher.TieuDeCuaSo;

        _contentText.Text = string.IsNullOrWhiteSpace(launcher.NoiDungCapNhat)
            ? Translator.Shared().Translate(EditorTextKeys.WindowContentFallback, _language)
            : launcher.NoiDungCapNhat;
        // A blank font name falls back to the default content font; a set name is trimmed first.
        _contentText.FontFamily = new FontFamily(
            string.IsNullOrWhiteSpace(launcher.NoiDungFont)
                ? LauncherDefaults.ContentFontFamily
                : launcher.NoiDungFont.Trim());
        // The font size is stored in points and converted to WPF device-independent units at
        // 96/72, so 12 pt becomes 16; the result never drops below 8.
        _contentText.FontSize = Math.Max(8, launcher.NoiDungFontSize * 96d / 72d);
        _contentText.Foreground = ParseBrush(
            launcher.NoiDungMauText,
            LauncherDefaults.ContentTextColor);

        // The window surface is kept at least 260 by 140 even when the configured size is smaller
        // or zero.
        _outerSurface.Width = Math.Max(260, launcher.ChieuRongCuaSo);
        _outerSurface.Height = Math.Max(140, launcher.ChieuCaoCuaSo);
        // Leaves 40 units of room beside the text: a 420-wide surface gives a 380 maximum, never
        // less than 120.
        _contentText.MaxWidth = Math.Max(120, _outerSurface.Width - 40);

        // The track has a minimum of 120 by 8; these sizes are the inner area, before any border
        // is added.
        var trackWidth = Math.Max(120, launcher.ChieuRongThanhTai);
        var trackHeight = Math.Max(8, launcher.ChieuCaoThanhTai);

        _actualProgress.Visibility = launcher.HienThanhTai ? Visibility.Visible : Visibility.Collapsed;
        // The percent label is shown only when the bar itself is shown.
        _percentText.Visibility = launcher.HienPhanTramTai && launcher.HienThanhTai
            ? Visibility.Visible
            : Visibility.Collapsed;
        _titleBar.Visibility = launcher.HienTitleBar ? Visibility.Collapsed : Visibility.Visible;
        _titleBar.CornerRadius = launcher.HienTitleBar
                ? new CornerRadius(0)
                : new CornerRadius(14, 14, 0, 0);

        // A hidden border counts as zero thickness, and a negative thickness is clamped to zero,
        // so the size sums below stay valid.
        var borderThickness = launcher.HienBorderThanhTai
            ? Math.Max(0d, launcher.DoDayBorderThanhTai)
            : 0d;
        var outerRadius = Math.Max(0d, launcher.BoGocThanhTai);
        // The inner radius is reduced by the border so the fill's corners follow the inside edge
        // of the frame. For example, a radius of 10 with a border of 2 gives 8, and it never goes
        // below 0.
        var innerRadius = Math.Max(0d, outerRadius - borderThickness);

        // The frame grows by the border on each side. A 300 by 20 track with a border of 2 gives a
        // frame of 304 by 24.
        _actualProgress.Width = trackWidth + borderThickness * 2d;
        _actualProgress.Height = trackHeight + borderThickness * 2d;
        _actualProgress.BorderThickness = new Thickness(borderThickness);
        _actualProgress.BorderBrush = launcher.HienBorderThanhTai
            ? ParseBrush(launcher.MauBorderThanhTai, LauncherDefaults.ProgressBorderColor)
            : Brushes.Transparent;
        _actualProgress.CornerRadius = new CornerRadius(outerRadius);
        _progressSurface.CornerRadius = new CornerRadius(innerRadius);
        // The surface is set to the exact track size; ApplyProgress reads these values to work out
        // the fill width.
        _progressSurface.Width = trackWidth;
        _progressSurface.Height = trackHeight;
        _progressSurface.HorizontalAlignment = HorizontalAlignment.Center;
        _progressSurface.VerticalAlignment = VerticalAlignment.Center;
        _progressSurface.Margin = new Thickness(0);
        _actualTrack.CornerRadius = new CornerRadius(innerRadius);

        // The track background is set first and the fill second. LoadProgressSurface clears the
        // earlier effects before applying new ones.
        LoadTrackSurfaces(launcher);
        LoadProgressSurface(launcher);
        ApplyBackground(launcher);
        LoadIcon(launcher);
        ToolTip = string.IsNullOrWhiteSpace(selectedFileName) ? null : selectedFileName;
        ApplyProgress(_progressValue);
    }

    /// <summary>
    /// Uses the background image only when the path is set and the file exists. A load failure
    /// falls back to the same dark color as the default surface.
    /// </summary>
    private void ApplyBackground(CauHinhCapNhatLauncherData launcher)
    {
        var fallback = new SolidColorBrush(Color.FromRgb(23, 25, 29));
        if (!string.IsNullOrWhiteSpace(launcher.AnhNenPath) && File.Exists(launcher.AnhNenPath))
        {
            try
            {
                // UniformToFill covers the whole surface and crops any overflow instead of
                // distorting the image.
                _outerSurface.Background = new ImageBrush(LoadImageSource(launcher.AnhNenPath))
                {
                    Stretch = Stretch.UniformToFill,
                    Opacity = 0.95
                };
            }
            catch
            {
                _outerSurface.Background = fallback;
            }
        }
        else
        {
            _outerSurface.Background = fallback;
        }
    }

    /// <summary>
    /// Shows the icon both in the in-preview title bar and as the window icon. If the icon is
    /// missing or cannot be read, both are cleared, and ClearValue returns the window icon to its
    /// default.
    /// </summary>
    private void LoadIcon(CauHinhCapNhatLauncherData launcher)
    {
        if (File.Exists(launcher.IconPath))
        {
            try
            {
                var icon = LoadImageSource(launcher.IconPath);
                _titleIcon.Source = icon;
                _titleIcon.Visibility = Visibility.Visible;
                Icon = icon;
            }
            catch
            {
                _titleIcon.Source = null;
                _titleIcon.Visibility = Visibility.Collapsed;
                ClearValue(IconProperty);
            }
        }
        else
        {
            _titleIcon.Source = null;
            _titleIcon.Visibility = Visibility.Collapsed;
            ClearValue(IconProperty);
        }
    }

    /// <summary>
    /// In image style with an existing file, the track uses that image stretched to the frame.
    /// Every other case, including a failed load, uses the track color or its default.
    /// </summary>
    private void LoadTrackSurfaces(CauHinhCapNhatLauncherData launcher)
    {
        if (launcher.KieuThanhTai == LauncherDefaults.ProgressStyleImage &&
            File.Exists(launcher.AnhNenTrackPath))
        {
            try
            {
                _actualProgress.Background = new ImageBrush(LoadImageSource(launcher.AnhNenTrackPath))
                {
                    Stretch = Stretch.Fill
                };
                return;
            }
            catch
            {
                // Fall through to the color background.
            }
        }

        _actualProgress.Background = ParseBrush(launcher.MauNenThanhTai, LauncherDefaults.ProgressTrackColor);
    }

    /// <summary>
    /// Chooses how the fill is painted. Image style uses the fill image, or the fill color if it is
    /// missing. Color style uses either a single color or a two-color gradient at the configured
    /// angle. Any other style uses the fill color plus the named effect.
    /// </summary>
    private void LoadProgressSurface(CauHinhCapNhatLauncherData launcher)
    {
        // Removes the earlier shadow, opacity animation and effect shapes so reapplying data never
        // stacks effects. BeginAnimation with null stops an animation on that property.
        _actualTrack.Effect = null;
        _actualTrack.BeginAnimation(OpacityProperty, null);
        _effectLayer.Children.Clear();
        _effectLayer.Background = Brushes.Transparent;
        _effectLayer.BeginAnimation(OpacityProperty, null);

        if (launcher.KieuThanhTai == LauncherDefaults.ProgressStyleImage)
        {
            if (File.Exists(launcher.AnhTienTrinhPath))
            {
                try
                {
                    _actualTrack.Background = new ImageBrush(LoadImageSource(launcher.AnhTienTrinhPath))
                    {
                        Stretch = Stretch.Fill
                    };
                }
                catch
                {
                    _actualTrack.Background = ParseBrush(launcher.MauTienTrinh, LauncherDefaults.ProgressColor);
                }
            }
            else
            {
                _actualTrack.Background = ParseBrush(launcher.MauTienTrinh, LauncherDefaults.ProgressColor);
            }

            return;
        }

        if (launcher.KieuThanhTai == LauncherDefaults.ProgressStyleColor)
        {
            _actualTrack.Background = launcher.KieuMauThanhTai == LauncherDefaults.ColorModeSingle
                ? ParseBrush(
                    launcher.MauTienTrinh,
                    LauncherDefaults.ProgressColor)
                : ParseBrush(
                    launcher.MauTienTrinh,
                    launcher.MauTienTrinhPhu,
                    launcher.GocGradientThanhTai);
            return;
        }

        _actualTrack.Background = ParseBrush(
            launcher.MauTienTrinh,
            LauncherDefaults.ProgressColor);
        ApplyEffect(launcher.HieuUngThanhTai, launcher);
    }

    /// <summary>
    /// Turns a percent into the fill width. It is clamped to 0–100 and scaled by the surface width:
    /// a 300-wide surface at 55 percent gives a 165-wide fill. The viewport, fill and effect layer
    /// all get that width and the full height.
    /// </summary>
    private void ApplyProgress(double percent)
    {
        var width = Math.Max(1, _progressSurface.Width);
        var height = Math.Max(1, _progressSurface.Height);
        var fillWidth = width * Math.Max(0, Math.Min(100, percent)) / 100d;

        _progressViewport.Width = fillWidth;
        _progressViewport.Height = height;
        _actualTrack.Width = fillWidth;
        _actualTrack.Height = height;
        _effectLayer.Width = fillWidth;
        _effectLayer.Height = height;
        // The label rounds the unclamped percent, so a value just over 100 shows as 100 or 101.
        _percentText.Text = $"{Math.Round(percent)}{EditorTextKeys.PercentSuffix}";
    }

    /// <summary>
    /// Applies the named visual effect to the fill. The match ignores case, a null name means glow,
    /// and a name that matches none of the known effects adds nothing. The effect color comes from
    /// the secondary color setting, with the content text color as its default.
    /// </summary>
    private void ApplyEffect(
        string effect,
        CauHinhCapNhatLauncherData launcher)
    {
        var effectColor = ParseColor(
            launcher.MauHieuUngPhu,
            LauncherDefaults.ContentTextColor);
        var primaryColor = ParseColor(
            launcher.MauTienTrinh,
            LauncherDefaults.ProgressColor);
        var selected = effect ?? LauncherDefaults.EffectGlow;

        if (selected.Equals(LauncherDefaults.EffectGlow, StringComparison.OrdinalIgnoreCase))
        {
            // A zero-depth shadow spreads evenly around the fill, which shows as a halo in the
            // effect color.
            _actualTrack.Effect = new DropShadowEffect
            {
                BlurRadius = 18,
                ShadowDepth = 0,
                Opacity = 0.95,
                Color = effectColor
            };
            return;
        }

        if (selected.Equals(LauncherDefaults.EffectPulse, StringComparison.OrdinalIgnoreCase))
        {
            // Fades the fill between 55 and 100 percent opacity, 700 ms each way, without end.
            _actualTrack.BeginAnimation(OpacityProperty, new DoubleAnimation
            {
                From = 0.55,
                To = 1.0,
                Duration = TimeSpan.FromMilliseconds(700),
                AutoReverse = true,
                RepeatBehavior = RepeatBehavior.Forever
            });
            return;
        }

        if (selected.Equals(LauncherDefaults.EffectStripes, StringComparison.OrdinalIgnoreCase))
        {
            // The stripe is a tiled 24 by 24 pattern in the effect color at partial alpha. It is
            // at least 200 wide, about twice the frame, so it still covers the fill while it
            // slides; the effect layer's clip hides the rest.
            var stripe = new Rectangle
            {
                Width = Math.Max(200, _actualProgress.Width * 2),
                Height = Math.Max(6, _progressSurface.Height),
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
                        Geometry = Geometry.Parse(LauncherDefaults.ProgressStripeGeometry)
                    }
                },
                Opacity = 0.85,
                RenderTransform = new TranslateTransform(-60, 0)
            };
            _effectLayer.Children.Add(stripe);
            // Slides the stripe pattern 60 units to the right every 500 ms, then jumps back,
            // repeating without end.
            stripe.RenderTransform.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation
            {
                From = -60,
                To = 0,
                Duration = TimeSpan.FromMilliseconds(500),
                RepeatBehavior = RepeatBehavior.Forever
            });
            return;
        }

        if (selected.Equals(LauncherDefaults.EffectGradientMove, StringComparison.OrdinalIgnoreCase))
        {
            // Replaces the fill's brush with the animated multi-stop gradient built from the fill
            // color and the effect color.
            _actualTrack.Background = ParseBrush(
                primaryColor,
                effectColor);
            return;
        }

        if (selected.Equals(LauncherDefaults.EffectParticles, StringComparison.OrdinalIgnoreCase))
        {
            // Four dots of sizes 5 to 8, placed at heights 2, 5, 8 and 11. They start further left
            // each time (-10, -28, -46, -64) and move more slowly (700, 880, 1060, 1240 ms), so
            // they stay staggered.
            for (var i = 0; i < 4; i++)
            {
                var particle = new Ellipse
                {
                    Width = 5 + i,
                    Height = 5 + i,
                    Fill = new SolidColorBrush(effectColor),
                    Opacity = 0.9
                };
                Canvas.SetTop(particle, Math.Max(1, 2 + (i * 3)));
                _effectLayer.Children.Add(particle);
                // The end point is read from the frame width when the effect is applied, at least
                // 40. The clip shows a dot only while it is over the filled part.
                particle.BeginAnimation(Canvas.LeftProperty, new DoubleAnimation
                {
                    From = -10 - (i * 18),
                    To = Math.Max(40, _actualProgress.Width),
                    Duration = TimeSpan.FromMilliseconds(700 + (i * 180)),
                    RepeatBehavior = RepeatBehavior.Forever
                });
                particle.BeginAnimation(OpacityProperty, new DoubleAnimation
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
    /// Two-color gradient at the given angle in degrees. Each color falls back to its own default
    /// when it is blank or cannot be parsed.
    /// </summary>
    private static Brush ParseBrush(string? primary, string? secondary, double angle)
    {
        return new LinearGradientBrush(
            ParseColor(primary, LauncherDefaults.ProgressColor),
            ParseColor(secondary, LauncherDefaults.ProgressSecondaryColor),
            angle);
    }

    /// <summary>
    /// Builds a horizontal gradient that alternates the two colors at 0, 0.25, 0.5, 0.75 and 1.
    /// Each stop then swings 0.25 either side of its place, so the stop at 0.5 moves between 0.25
    /// and 0.75 every 900 ms, making the colors appear to flow.
    /// </summary>
    private static Brush ParseBrush(Color primary, Color secondary)
    {
        var brush = new LinearGradientBrush
        {
            StartPoint = new Point(0, 0.5),
            EndPoint = new Point(1, 0.5)
        };
        brush.GradientStops.Add(new GradientStop(primary, 0.0));
        brush.GradientStops.Add(new GradientStop(secondary, 0.25));
        brush.GradientStops.Add(new GradientStop(primary, 0.5));
        brush.GradientStops.Add(new GradientStop(secondary, 0.75));
        brush.GradientStops.Add(new GradientStop(primary, 1.0));
        foreach (var stop in brush.GradientStops)
        {
            stop.BeginAnimation(GradientStop.OffsetProperty, new DoubleAnimation
            {
                From = stop.Offset - 0.25,
                To = stop.Offset + 0.25,
                Duration = TimeSpan.FromMilliseconds(900),
                RepeatBehavior = RepeatBehavior.Forever,
                AutoReverse = true
            });
        }
        return brush;
    }

    /// <summary>
    /// Parses a brush from a color string, using the fallback when the value is blank or cannot be
    /// parsed. A result that is not a brush becomes transparent. If the fallback itself fails
    /// inside the catch, the exception passes to the caller.
    /// </summary>
    private static Brush ParseBrush(string? value, string fallback)
    {
        try
        {
            return new BrushConverter().ConvertFromString(
                       string.IsNullOrWhiteSpace(value) ? fallback : value) as Brush
                   ?? Brushes.Transparent;
        }
        catch
        {
            return new BrushConverter().ConvertFromString(fallback) as Brush ?? Brushes.Transparent;
        }
    }

    /// <summary>
    /// Same fallback rule as the brush parser, but returns a Color. A fallback that cannot be
    /// parsed throws from the catch.
    /// </summary>
    private static Color ParseColor(string? value, string fallback)
    {
        try
        {
            return (Color)ColorConverter.ConvertFromString(
                string.IsNullOrWhiteSpace(value) ? fallback : value);
        }
        catch
        {
            return (Color)ColorConverter.ConvertFromString(fallback);
        }
    }

    /// <summary>
    /// OnLoad reads the whole file during EndInit, so the file is not held open afterwards. Freeze
    /// makes the image immutable so it can be shared, for example by the title image and the window
    /// icon. A path that is not absolute throws when the Uri is built, and the callers catch this.
    /// </summary>
    private static ImageSource LoadImageSource(string path)
    {
        var image = new BitmapImage();
        image.BeginInit();
        image.CacheOption = BitmapCacheOption.OnLoad;
        image.UriSource = new Uri(path, UriKind.Absolute);
        image.EndInit();
        image.Freeze();
        return image;
    }
}
