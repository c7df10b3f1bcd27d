/*
 * Lets the launcher editor place static images, logos, GIFs and MP4 videos on the design canvas
 * and edit their media settings. Picked files are remembered per element type and shown as tiles;
 * clicking a tile sends GIFs to the animated path and everything else to the static image path.
 * Each placed element carries a LauncherElementData in its Tag. The property-panel handlers change
 * a shared live data object, then store a fresh clone in the Tag and refresh or rebuild the
 * visual. Structural edits push an undo state first and then go through the MainWindow placement,
 * handler and selection calls.
 */
namespace LauncherEditor;

using Microsoft.Win32;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

public sealed class ImageTool
{
    /// <summary>
    /// String values written into LauncherElementData.FrameMediaKind and FrameChromaKeyMode. Reads
    /// go through NormalizeMediaKind and NormalizeChromaMode, so stored values are matched
    /// case-insensitively.
    /// </summary>
    private const string MediaKindImage = "Image";
    private const string MediaKindGif = "Gif";
    private const string MediaKindVideo = "Video";
    private const string ChromaNone = "None";
    private const string ChromaGreen = "Green";
    private const string ChromaBlack = "Black";

    private readonly MainWindow _window;
    /// <summary>
    /// Per element type, the file paths imported in this tool's lifetime, in pick order and without
    /// case-insensitive duplicates. Lists are created on demand by Imported.
    /// </summary>
    private readonly Dictionary<LauncherElementType, List<string>> _importedImages = new();

    public ImageTool(MainWindow window) => _window = window;

    public void ShowPanel(LauncherElementType type)
    {
        // The panel title is the localized "AddLogo" text for logos and "AddImage" for every other
        // type.
        var title = type == LauncherElementType.Logo ? _window.GetAppSettings().T("AddLogo", _window.GetCurrentLanguage()) : _window.GetAppSettings().T("AddImage", _window.GetCurrentLanguage());
        // row is declared before Begin so the import callbacks can capture it. They read it with
        // the null-forgiving operator, so they rely on running only after Begin has returned and
        // row has been assigned.
        WrapPanel? row = null;
        row = ContentPanelHelper.Begin(
            _window,
            title,
            () => AddImportedImages(row!, type),
            () => AddImportedFolder(row!, type));

        // Earlier imports are re-listed only if the file still exists on disk; missing paths stay
        // in the list but get no tile.
        foreach (var image in Imported(type).Where(File.Exists))
        {
            AddTile(row!, image, type);
        }
    }

    private void AddImportedImages(WrapPanel row, LauncherElementType type)
    {
        // Each picked file is recorded for its type and gets a tile at once, so the row and the
        // stored list stay in step.
        foreach (var file in ContentPanelHelper.PickImages(_window))
        {
            AddImportedPath(type, file);
            AddTile(row, file, type);
        }
    }

    private void AddImportedFolder(WrapPanel row, LauncherElementType type)
    {
        foreach (var file in ContentPanelHelper.PickImagesFromFolder(_window))
        {
            AddImportedPath(type, file);
            AddTile(row, file, type);
        }
    }

    /// <summary>
    /// A tile click places a GIF through AddMedia and any other file through AddImage. The offsets
    /// are 60,40 for logos and 140,120 otherwise.
    /// </summary>
    private void AddTile(WrapPanel row, string path, LauncherElementType type) =>
        ContentPanelHelper.AddImageTile(row, path, file =>
        {
            if (IsSupportedGif(file))
            {
                AddMedia(file, type == LauncherElementType.Logo ? 60 : 140, type == LauncherElementType.Logo ? 40 : 120, type);
            }
            else
            {
                AddImage(file, type == LauncherElementType.Logo ? 60 : 140, type == LauncherElementType.Logo ? 40 : 120, type);
            }
        });

    private List<string> Imported(LauncherElementType type)
    {
        // Lazily creates and stores an empty list, so callers always get the same mutable list for
        // a type and never null.
        if (!_importedImages.TryGetValue(type, out var list))
        {
            list = [];
            _importedImages[type] = list;
        }

        return list;
    }

    private void AddImportedPath(LauncherElementType type, string path)
    {
        var list = Imported(type);
        // The duplicate check ignores case, so "A.png" and "a.png" count as one entry.
        if (!list.Contains(path, StringComparer.OrdinalIgnoreCase))
        {
            list.Add(path);
        }
    }

    /// <summary>
    /// Places a static image centred on the artboard. The image is scaled to fit 300x100 for logos
    /// or 260x160 for other types, keeping its aspect ratio. The undo state is pushed before
    /// anything is added, so one undo removes the whole insertion.
    /// </summary>
    public void AddImage(string path, double left, double top, LauncherElementType type)
    {
        _window.EnsureLauncherArtboard();
        _window.PushUndoState();
        // The bitmap is decoded here only to read its pixel size for fitting; a path that cannot
        // be opened throws out of this method.
        var bitmap = new BitmapImage(new Uri(path));
        int maxWidth = type == LauncherElementType.Logo ? 300 : 260;
        int maxHeight = type == LauncherElementType.Logo ? 100 : 160;
        // Example: a 1200x600 logo fits 300x100 with scale min(0.25, 0.1667), giving 200x100.
        var size = CalculateFitSize(bitmap.PixelWidth, bitmap.PixelHeight, maxWidth, maxHeight);
        var defaultPlacement = _window.CenterPosition(size.Width, size.Height);
        var image = new Image
        {
            Source = bitmap,
            Stretch = Stretch.Fill,
            Tag = new LauncherElementData
            {
                Type = type,
                ImagePath = path,
                FrameMediaKind = MediaKindImage,
                X = defaultPlacement.X,
                Y = defaultPlacement.Y,
                Width = size.Width,
                Height = size.Height
            }
        };
        _window.PlaceNewElement(image, defaultPlacement.X, defaultPlacement.Y, size.Width, size.Height);
        _window.AttachElementHandlers(image);
        _window.AddDesignElement(image);
        _window.SelectElement(image);
        _window.ApplyCommonPropertyPanel(_window.GetAppSettings().T(type == LauncherElementType.Logo ? "AddLogo" : "AddImage", _window.GetCurrentLanguage()), type);
    }

    /// <summary>
    /// Chooses the media kind by file extension: ".mp4" is video, ".gif" is GIF, and anything else
    /// falls back to AddImage. Unlike AddImage, the animated path places the element at the given
    /// left and top.
    /// </summary>
    public void AddMedia(string path, double left, double top, LauncherElementType type)
    {
        if (IsSupportedVideo(path))
        {
            AddAnimatedMedia(path, left, top, type, MediaKindVideo, ReadVideoSize(path));
            return;
        }

        if (IsSupportedGif(path))
        {
            AddAnimatedMedia(path, left, top, type, MediaKindGif, ReadImageSize(path));
            return;
        }

        AddImage(path, left, top, type);
    }

    public void ShowMediaPropertyPanel(FrameworkElement element, LauncherElementData data)
    {
        // Rebuilds the whole panel from scratch on each call. Handlers that change the media kind,
        // auto-detect or chroma mode call this method again so the visible controls match the new
        // state.
        _window.PropertyPanel.Children.Clear();
        var isAnimated = NormalizeMediaKind(data) is MediaKindVideo or MediaKindGif;
        _window.SetPropertyTitle(_window.GetAppSettings().T(isAnimated ? "MediaEffectsTitle" : "AddImage", _window.GetCurrentLanguage()));
        _window.PropertyPanel.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("Media", _window.GetCurrentLanguage())));
        var mediaBox = UiFactory.CreateComboBox(240);
        mediaBox.Items.Add(_window.GetAppSettings().T("MediaTypeGif", _window.GetCurrentLanguage()));
        mediaBox.Items.Add(_window.GetAppSettings().T("MediaTypeVideo", _window.GetCurrentLanguage()));
        // Index 0 is GIF and index 1 is Video. An element whose kind normalizes to Image also
        // shows index 0.
        mediaBox.SelectedIndex = NormalizeMediaKind(data) == MediaKindVideo ? 1 : 0;
        mediaBox.SelectionChanged += (_, _) =>
        {
            // Changing the kind only updates the data and the panel; the visual on the canvas is
            // not rebuilt here.
            data.FrameMediaKind = mediaBox.SelectedIndex == 1 ? MediaKindVideo : MediaKindGif;
            element.Tag = data.CloneElementData();
            ShowMediaPropertyPanel(element, data);
        };
        _window.PropertyPanel.Children.Add(mediaBox);

        _window.PropertyPanel.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("FilePath", _window.GetCurrentLanguage())));
        var pathBox = UiFactory.CreateTextBox(data.ImagePath ?? string.Empty);
        // Each keystroke updates ImagePath and the Tag snapshot, but the canvas visual is not
        // reloaded until a file is picked or the visual is replaced.
        pathBox.TextChanged += (_, _) =>
        {
            data.ImagePath = pathBox.Text;
            element.Tag = data.CloneElementData();
        };
        _window.PropertyPanel.Children.Add(pathBox);

        var change = UiFactory.CreateButton(GetMediaPickButtonText(NormalizeMediaKind(data), _window.GetCurrentLanguage()));
        change.Width = 240;
        change.MaxWidth = 240;
        change.HorizontalAlignment = HorizontalAlignment.Left;
        change.Click += (_, _) =>
        {
            var path = PickMediaFile(NormalizeMediaKind(data), _window.GetCurrentLanguage());
            if (string.IsNullOrWhiteSpace(path))
            {
                return;
            }

            _window.PushUndoState();
            data.ImagePath = path;
            // Videos are measured with a media player and everything else as a bitmap. An Empty
            // size means it could not be read, and then the element keeps its current dimensions.
            var size = NormalizeMediaKind(data) == MediaKindVideo ? ReadVideoSize(path) : ReadImageSize(path);
            if (!size.IsEmpty)
            {
                data.Width = size.Width;
                data.Height = size.Height;
                element.Width = size.Width;
                element.Height = size.Height;
            }

            // The Tag is refreshed before ReplaceMediaVisual, which reads LayerIndex from it.
            element.Tag = data.CloneElementData();
            ReplaceMediaVisual(element, data);
        };
        _window.PropertyPanel.Children.Add(change);

        if (isAnimated)
        {
            AddMediaEffectsOptions(element, data);
        }

        // Runs last so every control added above, including the effect options, is moved into one
        // titled section.
        WrapCurrentPropertyPanel(_window.GetAppSettings().T(isAnimated ? "MediaEffectsTitle" : "Media", _window.GetCurrentLanguage()));
    }

    /// <summary>
    /// Same file-pick flow as the panel's change button. It does not resize the element and does
    /// not rebuild the property panel.
    /// </summary>
    public void PickAndReplaceImage(FrameworkElement element, LauncherElementData data)
    {
        var path = PickMediaFile(NormalizeMediaKind(data), _window.GetCurrentLanguage());
        if (string.IsNullOrWhiteSpace(path))
        {
            return;
        }

        _window.PushUndoState();
        data.ImagePath = path;
        element.Tag = data.CloneElementData();
        ReplaceMediaVisual(element, data, showPanel: false);
    }

    private void WrapCurrentPropertyPanel(string title)
    {
        // The children are copied to an array before Clear. A WPF element can have only one
        // parent, so they must be detached from the panel before they can be added to the section.
        var children = _window.PropertyPanel.Children
            .Cast<UIElement>()
            .ToArray();
        _window.PropertyPanel.Children.Clear();
        _window.PropertyPanel.Children.Add(UiFactory.CreateSection(title, children));
    }

    private void AddAnimatedMedia(string path, double left, double top, LauncherElementType type, string mediaKind, Size size)
    {
        _window.EnsureLauncherArtboard();
        _window.PushUndoState();
        // Empty means the size could not be read; 320x180 is used then. Known sizes are still
        // raised to at least 40x30.
        if (size.IsEmpty)
        {
            size = new Size(320, 180);
        }

        var width = Math.Max(40, size.Width);
        var height = Math.Max(30, size.Height);
        var position = (left, top);

        // New animated elements start with no chroma key, auto-play, loop and mute on, full
        // opacity, no edge fade and normal speed. Chroma strength 0.5 and a green key colour are
        // stored ready for later use.
        var data = new LauncherElementData
        {
            Type = type,
            ImagePath = path,
            FrameMediaKind = mediaKind,
            FrameChromaKeyMode = ChromaNone,
            MediaAutoPlay = true,
            MediaLoop = true,
            MediaMuted = true,
            MediaAutoDetectChroma = false,
            MediaChromaStrength = 0.5,
            MediaChromaColor = "#00FF00",
            MediaOpacity = 1,
            MediaEdgeFade = 0,
            MediaSpeedRatio = 1.0,
            X = position.left,
            Y = position.top,
            Width = width,
            Height = height
        };
        var element = CreateMediaElement(path, data);
        // The Tag gets the live data object itself here; later edits from the panel replace it
        // with clones.
        element.Tag = data;
        _window.PlaceNewElement(element, position.left, position.top, data.Width, data.Height);
        _window.AttachElementHandlers(element);
        _window.AddDesignElement(element);
        _window.SelectElement(element);
        ShowMediaPropertyPanel(element, data);
    }

    private void AddMediaEffectsOptions(FrameworkElement element, LauncherElementData data)
    {
        var isVideo = NormalizeMediaKind(data) == MediaKindVideo;
        // Two-by-two grid. For video: muted and auto-play on the first row, loop and auto-detect
        // on the second. For GIFs, muted is collapsed in the first cell, so auto-play and loop
        // fill the first row and auto-detect takes the second.
        var effects = new Grid
        {
            Width = 240,
            Margin = new Thickness(0, 4, 0, 8)
        };
        effects.ColumnDefinitions.Add(new ColumnDefinition());
        effects.ColumnDefinitions.Add(new ColumnDefinition());
        effects.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        effects.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

        var muted = CreateCheckBox(_window.GetAppSettings().T("MediaMuted", _window.GetCurrentLanguage()), data.MediaMuted);
        muted.Visibility = isVideo ? Visibility.Visible : Visibility.Collapsed;
        // Each toggle updates the live data, stores a clone in the Tag and reapplies settings to
        // the existing player without recreating it.
        muted.Checked += (_, _) => { data.MediaMuted = true; element.Tag = data.CloneElementData(); RefreshMediaElement(element, data); };
        muted.Unchecked += (_, _) => { data.MediaMuted = false; element.Tag = data.CloneElementData(); RefreshMediaElement(element, data); };
        Grid.SetColumn(muted, 0);
        Grid.SetRow(muted, 0);
        effects.Children.Add(muted);

        var autoPlay = CreateCheckBox(_window.GetAppSettings().T("MediaAutoPlay", _window.GetCurrentLanguage()), data.MediaAutoPlay);
        autoPlay.Checked += (_, _) => { data.MediaAutoPlay = true; element.Tag = data.CloneElementData(); RefreshMediaElement(element, data); };
        autoPlay.Unchecked += (_, _) => { data.MediaAutoPlay = false; element.Tag = data.CloneElementData(); RefreshMediaElement(element, data); };
        Grid.SetColumn(autoPlay, isVideo ? 1 : 0);
        Grid.SetRow(autoPlay, 0);
        effects.Children.Add(autoPlay);

        var loop = CreateCheckBox(_window.GetAppSettings().T("MediaLoop", _window.GetCurrentLanguage()), data.MediaLoop);
        loop.Checked += (_, _) => { data.MediaLoop = true; element.Tag = data.CloneElementData(); RefreshMediaElement(element, data); };
        loop.Unchecked += (_, _) => { data.MediaLoop = false; element.Tag = data.CloneElementData(); RefreshMediaElement(element, data); };
        Grid.SetColumn(loop, isVideo ? 0 : 1);
        Grid.SetRow(loop, isVideo ? 1 : 0);
        effects.Children.Add(loop);

        var autoKey = CreateCheckBox(_window.GetAppSettings().T("MediaAutoDetectChroma", _window.GetCurrentLanguage()), data.MediaAutoDetectChroma);
        // Turning auto-detect on resets the manual chroma mode to None and rebuilds the panel,
        // which then shows a hint instead of the manual chroma controls.
        autoKey.Checked += (_, _) =>
        {
            data.MediaAutoDetectChroma = true;
            data.FrameChromaKeyMode = ChromaNone;
            element.Tag = data.CloneElementData();
            RefreshMediaElement(element, data);
            ShowMediaPropertyPanel(element, data);
        };
        autoKey.Unchecked += (_, _) =>
        {
            data.MediaAutoDetectChroma = false;
            element.Tag = data.CloneElementData();
            RefreshMediaElement(element, data);
            ShowMediaPropertyPanel(element, data);
        };
        Grid.SetColumn(autoKey, isVideo ? 1 : 0);
        Grid.SetRow(autoKey, 1);
        effects.Children.Add(autoKey);
        _window.PropertyPanel.Children.Add(effects);

        // Slider positions are percentages and stored values are fractions: 75 on the slider
        // becomes 0.75, clamped to 0..1.
        AddPercentSlider(_window.GetAppSettings().T("MediaOpacity", _window.GetCurrentLanguage()), Math.Clamp(data.MediaOpacity, 0, 1) * 100, value =>
        {
            data.MediaOpacity = Math.Clamp(value / 100.0, 0, 1);
            element.Tag = data.CloneElementData();
            RefreshMediaElement(element, data);
        });
        AddPercentSlider(_window.GetAppSettings().T("MediaEdgeFade", _window.GetCurrentLanguage()), Math.Clamp(data.MediaEdgeFade, 0, 1) * 100, value =>
        {
            data.MediaEdgeFade = Math.Clamp(value / 100.0, 0, 1);
            element.Tag = data.CloneElementData();
            RefreshMediaElement(element, data);
        });
        AddPercentSlider(
            _window.GetAppSettings().T("MediaSpeed", _window.GetCurrentLanguage()),
            (data.MediaSpeedRatio <= 0 ? 1.0 : data.MediaSpeedRatio) * 100,
            value =>
            {
                data.MediaSpeedRatio = Math.Clamp(value / 100.0, 0.2, 2.0);
                element.Tag = data.CloneElementData();
                RefreshMediaElement(element, data);
            },
            min: 20,
            max: 200);

        // With auto-detect on, the manual chroma mode, colour and strength controls are left out
        // entirely.
        if (data.MediaAutoDetectChroma)
        {
            _window.PropertyPanel.Children.Add(UiFactory.CreateDescription(_window.GetAppSettings().T("MediaAutoDetectHint", _window.GetCurrentLanguage())));
            return;
        }

        var chromaModeBox = UiFactory.CreateComboBox(240);
        chromaModeBox.Items.Add(_window.GetAppSettings().T("MediaChromaNone", _window.GetCurrentLanguage()));
        chromaModeBox.Items.Add(_window.GetAppSettings().T("MediaChromaGreen", _window.GetCurrentLanguage()));
        chromaModeBox.Items.Add(_window.GetAppSettings().T("MediaChromaBlack", _window.GetCurrentLanguage()));
        chromaModeBox.Items.Add(_window.GetAppSettings().T("MediaChromaCustom", _window.GetCurrentLanguage()));
        // Combo indices map to None, Green, Black and Custom. Any unrecognised stored mode selects
        // None.
        chromaModeBox.SelectedIndex = NormalizeChromaMode(data) switch
        {
            ChromaGreen => 1,
            ChromaBlack => 2,
            "Custom" => 3,
            _ => 0
        };
        chromaModeBox.SelectionChanged += (_, _) =>
        {
            data.FrameChromaKeyMode = chromaModeBox.SelectedIndex switch
            {
                1 => ChromaGreen,
                2 => ChromaBlack,
                3 => "Custom",
                _ => ChromaNone
            };
            // Switching to Custom with no colour stored seeds green, so the colour row always has
            // a value to show.
            if (data.FrameChromaKeyMode == "Custom" && string.IsNullOrWhiteSpace(data.MediaChromaColor))
            {
                data.MediaChromaColor = "#00FF00";
            }

            element.Tag = data.CloneElementData();
            RefreshMediaElement(element, data);
            // Rebuilding the panel adds or removes the custom colour row to match the new mode.
            ShowMediaPropertyPanel(element, data);
        };
        _window.PropertyPanel.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("MediaChromaMode", _window.GetCurrentLanguage())));
        _window.PropertyPanel.Children.Add(chromaModeBox);

        if (NormalizeChromaMode(data) == "Custom")
        {
            _window.PropertyPanel.Children.Add(UiFactory.CreateColorPickerRow(_window.GetAppSettings().T("MediaChromaColor", _window.GetCurrentLanguage()), data.MediaChromaColor ?? "#00FF00", value =>
            {
                data.MediaChromaColor = value;
                element.Tag = data.CloneElementData();
                RefreshMediaElement(element, data);
            }));
        }

        AddPercentSlider(_window.GetAppSettings().T("MediaChromaStrength", _window.GetCurrentLanguage()), Math.Clamp(data.MediaChromaStrength, 0, 1) * 100, value =>
        {
            data.MediaChromaStrength = Math.Clamp(value / 100.0, 0, 1);
            element.Tag = data.CloneElementData();
            RefreshMediaElement(element, data);
        });
    }

    /// <summary>
    /// Adds a labelled slider with a whole-number readout. The value is clamped to min..max before
    /// it is shown.
    /// </summary>
    private void AddPercentSlider(string label, double value, Action<double> onChanged, double min = 0, double max = 100, string suffix = "%")
    {
        _window.PropertyPanel.Children.Add(UiFactory.CreateCaption(label));
        var panel = new StackPanel
        {
            Width = 240,
            Margin = new Thickness(0, 0, 0, 8)
        };
        var slider = new Slider
        {
            Minimum = min,
            Maximum = max,
            Value = Math.Clamp(value, min, max),
            TickFrequency = 1,
            IsSnapToTickEnabled = false
        };
        var valueText = new TextBlock
        {
            Text = $"{slider.Value:0}{suffix}",
            Foreground = System.Windows.Media.Brushes.White,
            Margin = new Thickness(0, 4, 0, 0)
        };
        // The readout follows the slider live, but onChanged runs only on left mouse release or
        // loss of keyboard focus. A drag is committed once instead of on every tick.
        slider.ValueChanged += (_, _) => valueText.Text = $"{slider.Value:0}{suffix}";
        slider.PreviewMouseLeftButtonUp += (_, _) => onChanged(slider.Value);
        slider.LostKeyboardFocus += (_, _) => onChanged(slider.Value);
        panel.Children.Add(slider);
        panel.Children.Add(valueText);
        _window.PropertyPanel.Children.Add(panel);
    }

    /// <summary>
    /// Swaps the element for a newly built visual at the same position in the canvas's child list,
    /// so its stacking order is kept. An element that is not a direct child of the design canvas is
    /// left alone.
    /// </summary>
    private void ReplaceMediaVisual(FrameworkElement element, LauncherElementData data, bool showPanel = true)
    {
        var canvas = _window.GetDesignCanvas();
        var index = canvas.Children.IndexOf(element);
        if (index < 0)
        {
            return;
        }

        // Animated media with a blank chroma mode gets an explicit None and auto-detect off before
        // the new player is built.
        if (NormalizeMediaKind(data) is MediaKindVideo or MediaKindGif && string.IsNullOrWhiteSpace(data.FrameChromaKeyMode))
        {
            data.MediaAutoDetectChroma = false;
            data.FrameChromaKeyMode = ChromaNone;
        }

        // Keeps the layer index from the element's current Tag on the data that the replacement
        // will carry.
        if (element.Tag is LauncherElementData oldData)
        {
            data.LayerIndex = oldData.LayerIndex;
        }

        FrameworkElement replacement = NormalizeMediaKind(data) is MediaKindVideo or MediaKindGif
            ? CreateMediaElement(data.ImagePath, data)
            : new Image
            {
                Source = string.IsNullOrWhiteSpace(data.ImagePath) || !File.Exists(data.ImagePath)
                    ? null
                    : new BitmapImage(new Uri(data.ImagePath)),
                Stretch = Stretch.Fill
            };

        replacement.Tag = data.CloneElementData();
        // The replacement is placed and given handlers before it enters the canvas, so it is fully
        // set up when inserted.
        _window.PlaceNewElement(replacement, data.X, data.Y, data.Width, data.Height);
        _window.AttachElementHandlers(replacement);
        canvas.Children.RemoveAt(index);
        canvas.Children.Insert(index, replacement);
        _window.RefreshLayers();
        _window.SelectElement(replacement);
        if (showPanel)
        {
            ShowMediaPropertyPanel(replacement, data);
        }
    }

    /// <summary>
    /// Builds a chroma-key player at least 10x10 and applies all data settings along with the file
    /// path.
    /// </summary>
    private static FrameworkElement CreateMediaElement(string? path, LauncherElementData data)
    {
        var player = new ChromaKeyVideoControl
        {
            Width = Math.Max(10, data.Width),
            Height = Math.Max(10, data.Height)
        };
        player.Apply(data, path);
        return player;
    }

    /// <summary>
    /// Reapplies settings to an existing player, passing null as the path. Static images and
    /// non-player elements are ignored.
    /// </summary>
    private static void RefreshMediaElement(FrameworkElement element, LauncherElementData data)
    {
        var mode = NormalizeMediaKind(data);
        if (mode is not MediaKindVideo and not MediaKindGif)
        {
            return;
        }

        if (element is ChromaKeyVideoControl player)
        {
            player.Apply(data, null);
        }
    }

    /// <summary>
    /// Decodes the file to read its pixel size. Any failure, such as a missing file or a relative
    /// path, gives Size.Empty.
    /// </summary>
    private static Size ReadImageSize(string path)
    {
        try
        {
            var bitmap = new BitmapImage(new Uri(path));
            return new Size(bitmap.PixelWidth, bitmap.PixelHeight);
        }
        catch
        {
            return Size.Empty;
        }
    }

    /// <summary>
    /// Opens the video and runs a nested dispatcher frame, so the caller waits while UI messages
    /// keep being processed. The wait ends when the media opens, fails, or two seconds pass. Every
    /// exit stops the timer, ends the frame and closes the player, and only MediaOpened sets a
    /// size, so a timeout or failure returns Empty. The timer and frame need a running dispatcher
    /// on the calling thread.
    /// </summary>
    private static Size ReadVideoSize(string path)
    {
        try
        {
            var player = new System.Windows.Media.MediaPlayer();
            var size = Size.Empty;
            var frame = new System.Windows.Threading.DispatcherFrame();
            var timer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(2)
            };

            timer.Tick += (_, _) =>
            {
                timer.Stop();
                frame.Continue = false;
                player.Close();
            };

            player.MediaOpened += (_, _) =>
            {
                size = new Size(player.NaturalVideoWidth, player.NaturalVideoHeight);
                timer.Stop();
                frame.Continue = false;
                player.Close();
            };
            player.MediaFailed += (_, _) =>
            {
                timer.Stop();
                frame.Continue = false;
                player.Close();
            };
            timer.Start();
            // The URI must be absolute; a relative path throws and the catch returns Empty.
            player.Open(new Uri(path, UriKind.Absolute));
            System.Windows.Threading.Dispatcher.PushFrame(frame);
            return size;
        }
        catch
        {
            return Size.Empty;
        }
    }

    /// <summary>
    /// The dialog title and filter follow the media kind: video, GIF, or image for anything else.
    /// Cancelling returns null, and callers then do nothing.
    /// </summary>
    private static string? PickMediaFile(string mediaKind, EditorLanguage language)
    {
        var dialog = new OpenFileDialog
        {
            Title = GetMediaPickButtonText(mediaKind, language),
            Filter = mediaKind == MediaKindVideo
                ? Lang.Instance.T("VideoFileFilter", language)
                : mediaKind == MediaKindGif
                    ? Lang.Instance.T("GifFileFilter", language)
                    : Lang.Instance.T("ImageFileFilter", language)
        };
        return dialog.ShowDialog() == true ? dialog.FileName : null;
    }

    private static string GetMediaPickButtonText(string mediaKind, EditorLanguage language) =>
        mediaKind == MediaKindVideo
            ? Lang.Instance.T("SelectVideo", language)
            : mediaKind == MediaKindGif
                ? Lang.Instance.T("SelectGif", language)
                : Lang.Instance.T("SelectImageFile", language);

    private static CheckBox CreateCheckBox(string text, bool isChecked) =>
        new()
        {
            Content = text,
            Foreground = System.Windows.Media.Brushes.White,
            IsChecked = isChecked,
            Margin = new Thickness(0, 2, 8, 6),
            Width = 112
        };

    /// <summary>
    /// Only the ".mp4" extension counts as video, in any letter case.
    /// </summary>
    public static bool IsSupportedVideo(string path) =>
        string.Equals(Path.GetExtension(path), ".mp4", StringComparison.OrdinalIgnoreCase);

    public static bool IsSupportedGif(string path) =>
        string.Equals(Path.GetExtension(path), ".gif", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Case-insensitive mapping: "video" becomes Video and "GIF" becomes Gif. Null or any other
    /// text, including "Image", becomes Image.
    /// </summary>
    public static string NormalizeMediaKind(LauncherElementData data) =>
        string.Equals(data.FrameMediaKind, MediaKindVideo, StringComparison.OrdinalIgnoreCase)
            ? MediaKindVideo
            : string.Equals(data.FrameMediaKind, MediaKindGif, StringComparison.OrdinalIgnoreCase)
                ? MediaKindGif
                : MediaKindImage;

    /// <summary>
    /// Maps the stored chroma mode the same way, with anything unrecognised or null becoming None.
    /// </summary>
    private static string NormalizeChromaMode(LauncherElementData data) =>
        string.Equals(data.FrameChromaKeyMode, ChromaGreen, StringComparison.OrdinalIgnoreCase)
            ? ChromaGreen
            : string.Equals(data.FrameChromaKeyMode, ChromaBlack, StringComparison.OrdinalIgnoreCase)
                ? ChromaBlack
                : string.Equals(data.FrameChromaKeyMode, "Custom", StringComparison.OrdinalIgnoreCase)
                    ? "Custom"
                    : ChromaNone;

    /// <summary>
    /// Scales the source to the largest size that fits the box while keeping its aspect ratio, and
    /// may scale small images up. Each side is at least 10. Example: 50x50 into 260x160 uses scale
    /// min(5.2, 3.2) = 3.2, giving 160x160.
    /// </summary>
    private static (double Width, double Height) CalculateFitSize(double sourceWidth, double sourceHeight, double maxWidth, double maxHeight)
    {
        // A missing or zero pixel size cannot give a ratio, so the whole box is returned.
        if (sourceWidth <= 0 || sourceHeight <= 0)
        {
            return (maxWidth, maxHeight);
        }

        var scale = Math.Min(maxWidth / sourceWidth, maxHeight / sourceHeight);
        return (Math.Max(10, sourceWidth * scale), Math.Max(10, sourceHeight * scale));
    }
}
