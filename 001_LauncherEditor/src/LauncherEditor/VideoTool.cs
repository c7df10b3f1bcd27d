/*
 * Builds a template browser in which the category buttons go into the window's asset panel, and
 * the preview tiles for the files of the chosen category go into its tool panel. Files are found
 * under media subfolders next to the executable. Each file becomes a tile: image tiles add their
 * file to the canvas on click, video tiles play a muted preview, and sound tiles play audio
 * through a button. Video and sound tiles can also be dragged out as file drops. One shared set of
 * fields tracks the single video or audio preview that is playing, and StopActivePreview clears it
 * before any rebuild, category switch or drag, so at most one preview plays at a time. Adding an
 * item hands the path to the matching tool and then rebuilds the tile panel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using Microsoft.Win32;

namespace LauncherEditor
{
    public sealed class VideoTool
    {
        /// <summary>
        /// ShowPanel iterates Enum.GetValues, which returns these values in declaration order here,
        /// so this order sets the order of the category buttons.
        /// </summary>
        private enum TemplateCategory
        {
            Button,
            Background,
            Gif,
            Video,
            Progress,
            Icon,
            Sound
        }

        private readonly MainWindow _window;
        private readonly ImageTool _imageTool;
        private readonly BackgroundTool _backgroundTool;
        private readonly LauncherSupport.ProgressEditorPanel _progressTool;
        private readonly SoundTool _soundTool;
        /// <summary>
        /// Set to the heading of the current category each time the tile panel is rebuilt, and
        /// cleared in ShowPanel.
        /// </summary>
        private TextBlock? _templatePreviewTitle;
        /// <summary>
        /// The one muted MediaElement preview that is playing, if any; ToggleVideo compares against
        /// it by reference to decide between pausing and starting.
        /// </summary>
        private MediaElement? _activeVideo;
        private Button? _activeVideoButton;
        /// <summary>
        /// A new MediaPlayer is created for each audio preview started; StopActivePreview stops and
        /// closes it, while a pause in ToggleAudio keeps it here until then.
        /// </summary>
        private MediaPlayer? _audioPlayer;
        private Button? _activeAudioButton;
        /// <summary>
        /// The path the current audio preview was opened with; ToggleAudio compares it
        /// case-insensitively to decide whether a click on the button means pause.
        /// </summary>
        private string? _activeAudioPath;
        /// <summary>
        /// Mouse-down point shared by all video tiles; the drag handler clears it once a drag
        /// starts.
        /// </summary>
        private Point? _videoTileDragStart;
        private Point? _soundTileDragStart;
        private TemplateCategory _selectedCategory = TemplateCategory.Button;
        /// <summary>
        /// Kept so SelectCategory can recolour the buttons, finding each one's category through its
        /// Tag.
        /// </summary>
        private readonly List<Button> _categoryButtons = new();
        /// <summary>
        /// Replaced by every RenderTemplatePreviewPanel call; RenderTemplates always fills whatever
        /// panel is stored here at that moment.
        /// </summary>
        private WrapPanel _assetRow = new();

        public VideoTool(MainWindow window, ImageTool imageTool, BackgroundTool backgroundTool, LauncherSupport.ProgressEditorPanel progressTool, SoundTool soundTool)
        {
            _window = window;
            _imageTool = imageTool;
            _backgroundTool = backgroundTool;
            _progressTool = progressTool;
            _soundTool = soundTool;
        }

        public void ShowPanel()
        {
            // Stops any running preview first, because the tool panel that holds its tile is
            // cleared next.
            StopActivePreview();
            _window.ToolPanel.Children.Clear();
            _window.SetPropertyTitle(_window.GetAppSettings().T("ViewTemplates", _window.GetCurrentLanguage()));
            _categoryButtons.Clear();
            _templatePreviewTitle = null;
            // A detached placeholder until SelectCategory below builds the real panel inside the
            // tool panel.
            _assetRow = new WrapPanel();
            _window.HideFilePanel();

            foreach (TemplateCategory category in Enum.GetValues<TemplateCategory>())
            {
                Button button = CreateCategoryButton(category);
                _categoryButtons.Add(button);
                _window.AssetPanel.Children.Add(button);
            }

            // Opens on the Button category, which also highlights its button and lists its files.
            SelectCategory(TemplateCategory.Button);
        }

        /// <summary>
        /// Forwards to the image tool with the Image element type; the default position is 120,120
        /// unless the caller passes one.
        /// </summary>
        public void AddVideo(string path, double left = 120, double top = 120)
        {
            _imageTool.AddMedia(path, left, top, LauncherElementType.Image);
        }

        /// <summary>
        /// Each button stores its category in Tag so SelectCategory can tell which one to
        /// highlight.
        /// </summary>
        private Button CreateCategoryButton(TemplateCategory category)
        {
            Button button = new()
            {
                Content = GetCategoryTitle(category),
                Width = 132,
                Height = 34,
                Margin = new Thickness(0, 0, 8, 8),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Padding = new Thickness(12, 0, 12, 0),
                Background = new SolidColorBrush(Color.FromRgb(45, 45, 48)),
                BorderBrush = new SolidColorBrush(Color.FromRgb(69, 69, 77)),
                Foreground = Brushes.White,
                FontWeight = FontWeights.SemiBold,
                Tag = category
            };

            button.Click += (_, _) => SelectCategory(category);
            return button;
        }

        private void SelectCategory(TemplateCategory category)
        {
            // Rebuilding the panel discards the current tiles, so a playing preview and its pause
            // button are reset first.
            StopActivePreview();
            _selectedCategory = category;
            RenderTemplatePreviewPanel(category);

            // The button whose Tag matches gets the blue fill and border, and every other button
            // is set back to the dark grey pair.
            foreach (Button button in _categoryButtons)
            {
                bool selected = button.Tag is TemplateCategory buttonCategory && buttonCategory == category;
                button.Background = new SolidColorBrush(selected
                    ? Color.FromRgb(14, 139, 216)
                    : Color.FromRgb(45, 45, 48));
                button.BorderBrush = new SolidColorBrush(selected
                    ? Color.FromRgb(49, 179, 255)
                    : Color.FromRgb(69, 69, 77));
            }

            RenderTemplates();
        }

        /// <summary>
        /// Clears the tool panel and rebuilds its heading and an empty tile row; RenderTemplates
        /// must run afterwards to fill that row.
        /// </summary>
        private void RenderTemplatePreviewPanel(TemplateCategory category)
        {
            _window.ToolPanel.Children.Clear();
            _window.SetPropertyTitle(_window.GetAppSettings().T("ViewTemplates", _window.GetCurrentLanguage()));
            _templatePreviewTitle = UiFactory.CreateHeading(GetCategoryTitle(category));
            _window.ToolPanel.Children.Add(_templatePreviewTitle);
            _assetRow = new WrapPanel { Margin = new Thickness(0, 0, 0, 10) };
            _window.ToolPanel.Children.Add(_assetRow);
        }

        private void RenderTemplates()
        {
            _assetRow.Children.Clear();
            // Materialises the lazy search once, so the empty check and the loop below do not walk
            // the folders twice.
            List<string> files = FindTemplateFiles(_selectedCategory).ToList();

            // When no matching files exist in any folder of the category, a localized empty
            // message is shown in place of tiles.
            if (files.Count == 0)
            {
                _assetRow.Children.Add(new TextBlock
                {
                    Text = _window.GetAppSettings().T("TemplateEmpty", _window.GetCurrentLanguage()),
                    Foreground = new SolidColorBrush(Color.FromRgb(188, 197, 211)),
                    FontWeight = FontWeights.SemiBold,
                    Margin = new Thickness(4, 8, 0, 0)
                });
                return;
            }

            foreach (string file in files)
            {
                try
                {
                    _assetRow.Children.Add(CreateTemplateTile(file, _selectedCategory));
                }
                catch
                {
                    // A file that cannot be read or decoded gets no tile, and the rest still show.
                }
            }
        }

        /// <summary>
        /// Tile size and stretch depend on the category: icons 58x58 Uniform, progress bars 262x42
        /// Fill, and buttons, backgrounds and gifs 118x70 UniformToFill.
        /// </summary>
        private FrameworkElement CreateTemplateTile(string path, TemplateCategory category)
        {
            return category switch
            {
                TemplateCategory.Video => CreateVideoTile(path),
                TemplateCategory.Sound => CreateSoundTile(path),
                TemplateCategory.Icon => CreateImageTile(path, category, 58, 58, Stretch.Uniform),
                TemplateCategory.Progress => CreateImageTile(path, category, 262, 42, Stretch.Fill),
                _ => CreateImageTile(path, category, 118, 70, Stretch.UniformToFill)
            };
        }

        private FrameworkElement CreateImageTile(string path, TemplateCategory category, double width, double height, Stretch stretch)
        {
            // LoadBitmap throws on an unreadable image, which RenderTemplates catches so only this
            // tile is skipped.
            Border card = CreateBaseTile(path, width, height);
            Image image = new()
            {
                Source = LoadBitmap(path),
                Stretch = stretch,
                ClipToBounds = true
            };
            card.Child = CreatePreviewSurface(path, image);
            // Any left press on the card adds its file at once, using the category of the panel
            // the tile was built for.
            card.MouseLeftButtonDown += (_, e) =>
            {
                if (e.ClickCount >= 1)
                {
                    AddTemplateToCanvas(path, category);
                }
            };
            return card;
        }

        private FrameworkElement CreateVideoTile(string path)
        {
            Border container = CreateBaseTile(path, 118, 70);
            // Manual loaded behaviour keeps the video still until ToggleVideo calls Play; it is
            // muted so previews make no sound.
            MediaElement media = new()
            {
                Source = new Uri(path),
                LoadedBehavior = MediaState.Manual,
                UnloadedBehavior = MediaState.Stop,
                Stretch = Stretch.UniformToFill,
                IsMuted = true
            };

            Button playButton = CreatePreviewButton(_window.GetAppSettings().T("TemplatePlay", _window.GetCurrentLanguage()));
            // The play button is layered over the preview surface, centred in the tile.
            playButton.Opacity = 0.72;

            Grid content = CreatePreviewSurface(path, media);
            content.Children.Add(playButton);
            container.Child = content;

            container.PreviewMouseLeftButtonDown += (_, e) => _videoTileDragStart = e.GetPosition(container);
            // A drag starts only once the pointer has moved past the system minimum drag distance
            // on at least one axis while the left button stays pressed; smaller moves stay clicks.
            container.PreviewMouseMove += (_, e) =>
            {
                if (e.LeftButton != MouseButtonState.Pressed || _videoTileDragStart is not Point start)
                {
                    return;
                }

                Point current = e.GetPosition(container);
                if (Math.Abs(current.X - start.X) < SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(current.Y - start.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    return;
                }

                // The preview is stopped and the start point cleared before DoDragDrop, which
                // blocks until the drop ends, so a later move does not start a second drag.
                StopActivePreview();
                _videoTileDragStart = null;
                // The path travels as a one-item FileDrop with a Copy effect, so any drop target
                // that accepts file drops can receive it.
                DragDrop.DoDragDrop(container, new DataObject(DataFormats.FileDrop, new[] { path }), DragDropEffects.Copy);
            };
            // A double click raises this twice: the first press has ClickCount 1 and toggles the
            // preview, and the second has ClickCount 2 and adds the video to the canvas.
            container.MouseLeftButtonDown += (_, e) =>
            {
                if (e.ClickCount >= 2)
                {
                    AddVideo(path);
                    return;
                }

                ToggleVideo(media, playButton);
            };
            playButton.Click += (_, e) =>
            {
                // Marking the click handled keeps it from bubbling further up from the button.
                e.Handled = true;
                ToggleVideo(media, playButton);
            };

            return container;
        }

        /// <summary>
        /// Sound tiles have no image: they show the file name over the tile gradient, with the play
        /// button on the right edge.
        /// </summary>
        private FrameworkElement CreateSoundTile(string path)
        {
            Border container = CreateBaseTile(path, 262, 42);
            Button playButton = CreatePreviewButton(_window.GetAppSettings().T("TemplatePlay", _window.GetCurrentLanguage()));
            playButton.HorizontalAlignment = HorizontalAlignment.Right;
            playButton.Margin = new Thickness(0, 0, 8, 0);

            Grid content = new();
            content.Children.Add(new Border
            {
                Background = CreateTileBackgroundBrush(),
                CornerRadius = new CornerRadius(8)
            });
            content.Children.Add(new TextBlock
            {
                Text = Path.GetFileName(path),
                Foreground = Brushes.White,
                FontSize = 12,
                TextTrimming = TextTrimming.CharacterEllipsis,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(10, 0, 46, 0)
            });
            content.Children.Add(playButton);
            container.Child = content;

            container.PreviewMouseLeftButtonDown += (_, e) => _soundTileDragStart = e.GetPosition(container);
            container.PreviewMouseMove += (_, e) =>
            {
                if (e.LeftButton != MouseButtonState.Pressed || _soundTileDragStart is not Point start)
                {
                    return;
                }

                Point current = e.GetPosition(container);
                if (Math.Abs(current.X - start.X) < SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(current.Y - start.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    return;
                }

                StopActivePreview();
                _soundTileDragStart = null;
                DragDrop.DoDragDrop(container, new DataObject(DataFormats.FileDrop, new[] { path }), DragDropEffects.Copy);
            };
            // Sound tiles add only on a double click; unlike video tiles, a single click on the
            // card does not toggle playback.
            container.MouseLeftButtonDown += (_, e) =>
            {
                if (e.ClickCount >= 2)
                {
                    // Uses the same arguments as the Sound case in AddTemplateToCanvas, so both
                    // routes add the sound the same way.
                    _soundTool.AddSound(path, "Background", true, true, false, null, 1, 40, 40);
                }
            };
            playButton.Click += (_, e) =>
            {
                e.Handled = true;
                ToggleAudio(path, playButton);
            };

            return container;
        }

        /// <summary>
        /// Every tile kind shares this card: its size, hover highlight, tooltip with the file name,
        /// path in Tag and the context menu.
        /// </summary>
        private Border CreateBaseTile(string path, double width, double height)
        {
            Border card = new()
            {
                Width = width,
                Height = height,
                Margin = new Thickness(4, 4, 5, 6),
                Background = CreateTileBackgroundBrush(),
                BorderBrush = new SolidColorBrush(Color.FromRgb(52, 70, 86)),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(9),
                ClipToBounds = true,
                Cursor = Cursors.Hand,
                Tag = path,
                ToolTip = Path.GetFileName(path),
                Effect = new System.Windows.Media.Effects.DropShadowEffect { BlurRadius = 10, ShadowDepth = 0, Opacity = 0.22, Color = Color.FromRgb(0, 0, 0) }
            };
            // Entering swaps in the blue border and a stronger blue glow; MouseLeave restores
            // exactly the starting border and shadow.
            card.MouseEnter += (_, _) =>
            {
                card.BorderBrush = new SolidColorBrush(Color.FromRgb(49, 179, 255));
                card.Effect = new System.Windows.Media.Effects.DropShadowEffect { BlurRadius = 14, ShadowDepth = 0, Opacity = 0.38, Color = Color.FromRgb(16, 145, 220) };
            };
            card.MouseLeave += (_, _) =>
            {
                card.BorderBrush = new SolidColorBrush(Color.FromRgb(52, 70, 86));
                card.Effect = new System.Windows.Media.Effects.DropShadowEffect { BlurRadius = 10, ShadowDepth = 0, Opacity = 0.22, Color = Color.FromRgb(0, 0, 0) };
            };
            card.ContextMenu = CreateTemplateContextMenu(path);
            return card;
        }

        private static LinearGradientBrush CreateTileBackgroundBrush()
        {
            return new LinearGradientBrush
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(1, 1),
                GradientStops =
                {
                    new GradientStop(Color.FromRgb(30, 35, 43), 0),
                    new GradientStop(Color.FromRgb(12, 15, 20), 1)
                }
            };
        }

        /// <summary>
        /// Stacks the preview, a 30-high shade that fades from transparent to mostly black at the
        /// bottom, and the file name caption, so the caption stays readable over bright media.
        /// </summary>
        private Grid CreatePreviewSurface(string path, UIElement preview)
        {
            Grid root = new()
            {
                ClipToBounds = true
            };
            Grid content = new()
            {
                ClipToBounds = true
            };
            content.Children.Add(preview);
            content.Children.Add(new Border
            {
                VerticalAlignment = VerticalAlignment.Bottom,
                Height = 30,
                Background = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1),
                    GradientStops =
                    {
                        new GradientStop(Color.FromArgb(0, 0, 0, 0), 0),
                        new GradientStop(Color.FromArgb(210, 0, 0, 0), 1)
                    }
                }
            });
            content.Children.Add(CreateTileCaption(path));
            // The inner black rounded border is inset 5 on each side, so the media sits inside the
            // card's gradient frame.
            root.Children.Add(new Border
            {
                Margin = new Thickness(5),
                Background = Brushes.Black,
                CornerRadius = new CornerRadius(6),
                ClipToBounds = true,
                Child = content
            });
            return root;
        }

        /// <summary>
        /// The menu item adds using _selectedCategory at click time, and the tiles are rebuilt
        /// whenever the category changes.
        /// </summary>
        private ContextMenu CreateTemplateContextMenu(string path)
        {
            ContextMenu menu = new();
            MenuItem addToCanvas = new()
            {
                Header = _window.GetAppSettings().T("AddFile", _window.GetCurrentLanguage())
            };
            addToCanvas.Click += (_, _) => AddTemplateToCanvas(path, _selectedCategory);
            menu.Items.Add(addToCanvas);
            return menu;
        }

        private Border CreateTileCaption(string path)
        {
            return new Border
            {
                Height = 24,
                VerticalAlignment = VerticalAlignment.Bottom,
                Background = Brushes.Transparent,
                Child = new TextBlock
                {
                    Text = Path.GetFileName(path),
                    Foreground = Brushes.White,
                    FontSize = 10,
                    FontWeight = FontWeights.SemiBold,
                    TextTrimming = TextTrimming.CharacterEllipsis,
                    Margin = new Thickness(7, 5, 7, 0)
                }
            };
        }

        /// <summary>
        /// The content is the play glyph; ToggleVideo, ToggleAudio and the reset methods swap it
        /// between play and pause.
        /// </summary>
        private Button CreatePreviewButton(string text)
        {
            Button button = new()
            {
                Content = "▶",
                Width = 28,
                Height = 28,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Padding = new Thickness(0),
                Background = new SolidColorBrush(Color.FromArgb(135, 0, 0, 0)),
                BorderBrush = new SolidColorBrush(Color.FromArgb(190, 255, 255, 255)),
                Foreground = Brushes.White,
                FontWeight = FontWeights.Bold,
                FontSize = 13,
                Opacity = 0.72,
                Template = CreateRoundButtonTemplate()
            };
            return button;
        }

        /// <summary>
        /// A corner radius of 14 on a 28x28 button gives a circle; Background and BorderBrush are
        /// bound to the templated button, so the brushes set on the button show through.
        /// </summary>
        private static ControlTemplate CreateRoundButtonTemplate()
        {
            FrameworkElementFactory borderFactory = new(typeof(Border));
            borderFactory.SetValue(Border.CornerRadiusProperty, new CornerRadius(14));
            borderFactory.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            borderFactory.SetBinding(Border.BackgroundProperty, new System.Windows.Data.Binding("Background") { RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent });
            borderFactory.SetBinding(Border.BorderBrushProperty, new System.Windows.Data.Binding("BorderBrush") { RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent });
            FrameworkElementFactory presenterFactory = new(typeof(ContentPresenter));
            presenterFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            presenterFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            borderFactory.AppendChild(presenterFactory);

            return new ControlTemplate(typeof(Button))
            {
                VisualTree = borderFactory
            };
        }

        /// <summary>
        /// Clicking the preview that is playing pauses it and frees the slot; any other tile stops
        /// whatever plays, then restarts this video from the beginning.
        /// </summary>
        private void ToggleVideo(MediaElement media, Button button)
        {
            if (ReferenceEquals(_activeVideo, media))
            {
                media.Pause();
                ResetActiveVideoButton();
                // With the slot cleared, the next click on this tile counts as a new start and
                // plays from zero again.
                _activeVideo = null;
                return;
            }

            StopActivePreview();
            _activeVideo = media;
            _activeVideoButton = button;
            button.Content = "⏸";
            media.Position = TimeSpan.Zero;
            media.Play();
        }

        private void ToggleAudio(string path, Button button)
        {
            // A second click on the sound that is playing pauses it; a click on any other sound
            // falls through to stop it and start the new one.
            if (_audioPlayer is not null && string.Equals(_activeAudioPath, path, StringComparison.OrdinalIgnoreCase))
            {
                _audioPlayer.Pause();
                ResetActiveAudioButton();
                _activeAudioPath = null;
                return;
            }

            StopActivePreview();
            // A fresh player is opened for each start; the previous one was stopped and closed by
            // StopActivePreview just above.
            _audioPlayer = new MediaPlayer();
            _audioPlayer.Open(new Uri(path));
            _audioPlayer.Play();
            _activeAudioPath = path;
            _activeAudioButton = button;
            button.Content = "⏸";
        }

        /// <summary>
        /// Ends both kinds of preview and puts both active buttons back to the play glyph; with
        /// nothing playing, it only clears the fields.
        /// </summary>
        private void StopActivePreview()
        {
            if (_activeVideo is not null)
            {
                _activeVideo.Stop();
                _activeVideo = null;
            }
            ResetActiveVideoButton();

            if (_audioPlayer is not null)
            {
                _audioPlayer.Stop();
                _audioPlayer.Close();
                _audioPlayer = null;
            }
            // Cleared outside the null check, so a paused audio path can never match a later click
            // after a stop.
            _activeAudioPath = null;
            ResetActiveAudioButton();
        }

        private void ResetActiveVideoButton()
        {
            if (_activeVideoButton is not null)
            {
                _activeVideoButton.Content = "▶";
                _activeVideoButton = null;
            }
        }

        private void ResetActiveAudioButton()
        {
            if (_activeAudioButton is not null)
            {
                _activeAudioButton.Content = "▶";
                _activeAudioButton = null;
            }
        }

        /// <summary>
        /// Sends the path to the tool that owns the category, then rebuilds the tile panel for that
        /// category.
        /// </summary>
        private void AddTemplateToCanvas(string path, TemplateCategory category)
        {
            switch (category)
            {
                case TemplateCategory.Button:
                    AddButtonTemplate(path);
                    break;
                case TemplateCategory.Background:
                    _backgroundTool.AddBackground(path);
                    break;
                case TemplateCategory.Gif:
                    // Gifs go to the media adder at a fixed 100,100, unlike videos, which use
                    // AddVideo's 120,120 default.
                    _imageTool.AddMedia(path, 100, 100, LauncherElementType.Image);
                    break;
                case TemplateCategory.Video:
                    AddVideo(path);
                    break;
                case TemplateCategory.Progress:
                    _progressTool.AddFileProgressElement(path, "File");
                    break;
                case TemplateCategory.Icon:
                    // Icons are added as Logo elements at 60,40.
                    _imageTool.AddImage(path, 60, 40, LauncherElementType.Logo);
                    break;
                case TemplateCategory.Sound:
                    _soundTool.AddSound(path, "Background", true, true, false, null, 1, 40, 40);
                    break;
            }

            // The rebuild keeps the same category and does not touch the category buttons.
            RenderTemplatePreviewPanel(category);
            RenderTemplates();
        }

        /// <summary>
        /// Ensures an artboard exists, sizes and centres the image, fills the button data, then
        /// records an undo state before DongBoNut.ThemNut adds the button, so undo returns to the
        /// state without it.
        /// </summary>
        private void AddButtonTemplate(string path)
        {
            _window.EnsureLauncherArtboard();
            // The size comes from the image's own proportions, fitted into 220x120; an unreadable
            // image falls back to 180x46.
            Size size = ReadImageFitSize(path, 220, 120, 180, 46);
            (double left, double top) = _window.CenterPosition(size.Width, size.Height);
            // The data starts from CauHinhNutChung.TaoDuLieuMacDinh and is then switched to an
            // image-backed button at the centred position.
            LauncherElementData button = CauHinhNutChung.TaoDuLieuMacDinh(string.Empty);
            button.ButtonKind = "Image";
            button.UseImageBackground = true;
            button.ImagePath = path;
            button.Width = size.Width;
            button.Height = size.Height;
            button.X = left;
            button.Y = top;
            _window.PushUndoState();
            DongBoNut.ThemNut(_window, button);
        }

        /// <summary>
        /// Lazy: folders that do not exist are skipped, and the same folder named twice with a
        /// different case is visited once. Each folder is searched recursively.
        /// </summary>
        private IEnumerable<string> FindTemplateFiles(TemplateCategory category)
        {
            IEnumerable<string> directories = GetTemplateDirectories(category);
            foreach (string directory in directories.Where(Directory.Exists).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                foreach (string file in Directory
                             .EnumerateFiles(directory, "*.*", SearchOption.AllDirectories)
                             .Where(path => IsSupportedTemplateFile(category, path))
                             .OrderBy(Path.GetFileName, StringComparer.CurrentCultureIgnoreCase))
                {
                    yield return file;
                }
            }
        }

        /// <summary>
        /// For example, Sound yields media/sound, media/sounds and media/audio under the
        /// application's base directory; FindTemplateFiles checks whether each one exists.
        /// </summary>
        private IEnumerable<string> GetTemplateDirectories(TemplateCategory category)
        {
            string baseDirectory = AppContext.BaseDirectory;
            string templateRoot = Path.Combine(baseDirectory, "media");
            foreach (string folder in GetTemplateFolderNames(category))
            {
                yield return Path.Combine(templateRoot, folder);
            }
        }

        private static string[] GetTemplateFolderNames(TemplateCategory category)
        {
            return category switch
            {
                TemplateCategory.Button => new[] { "button", "buttons", "nut" },
                TemplateCategory.Background => new[] { "background", "backgrounds", "nen" },
                TemplateCategory.Gif => new[] { "gif", "gifs" },
                TemplateCategory.Video => new[] { "video", "videos" },
                TemplateCategory.Progress => new[] { "progress", "progressbar", "progress-bar" },
                TemplateCategory.Icon => new[] { "icon", "icons" },
                TemplateCategory.Sound => new[] { "sound", "sounds", "audio" },
                _ => Array.Empty<string>()
            };
        }

        /// <summary>
        /// Buttons, backgrounds, progress bars and icons accept any supported image except gifs, so
        /// a gif file is listed only under the Gif category.
        /// </summary>
        private static bool IsSupportedTemplateFile(TemplateCategory category, string path)
        {
            return category switch
            {
                TemplateCategory.Gif => ImageTool.IsSupportedGif(path),
                TemplateCategory.Video => ImageTool.IsSupportedVideo(path),
                TemplateCategory.Sound => IsSupportedAudioFile(path),
                _ => ImageFilePicker.IsSupportedImage(path) && !ImageTool.IsSupportedGif(path)
            };
        }

        /// <summary>
        /// Each category title is looked up by its own key in the current language; the default arm
        /// does not match any value the enum declares.
        /// </summary>
        private string GetCategoryTitle(TemplateCategory category)
        {
            return category switch
            {
                TemplateCategory.Button => _window.GetAppSettings().T("TemplateButton", _window.GetCurrentLanguage()),
                TemplateCategory.Background => _window.GetAppSettings().T("TemplateBackground", _window.GetCurrentLanguage()),
                TemplateCategory.Gif => _window.GetAppSettings().T("TemplateGif", _window.GetCurrentLanguage()),
                TemplateCategory.Video => _window.GetAppSettings().T("TemplateVideo", _window.GetCurrentLanguage()),
                TemplateCategory.Progress => _window.GetAppSettings().T("TemplateProgress", _window.GetCurrentLanguage()),
                TemplateCategory.Icon => _window.GetAppSettings().T("TemplateIcon", _window.GetCurrentLanguage()),
                TemplateCategory.Sound => _window.GetAppSettings().T("TemplateSound", _window.GetCurrentLanguage()),
                _ => _window.GetAppSettings().T("Template", _window.GetCurrentLanguage())
            };
        }

        /// <summary>
        /// OnLoad caching reads the whole file at EndInit, so no open stream is left on the file;
        /// Freeze makes the bitmap read-only. A bad path or undecodable data throws to the caller.
        /// </summary>
        private static BitmapImage LoadBitmap(string path)
        {
            BitmapImage bitmap = new();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.UriSource = new Uri(path);
            bitmap.EndInit();
            bitmap.Freeze();
            return bitmap;
        }

        /// <summary>
        /// Scales the image by the smaller of the two ratios, so it fills the box on one axis while
        /// keeping its proportions. Small images are enlarged as well: a 440x60 image gives
        /// min(0.5, 2) = 0.5 and becomes 220x30, and a 100x20 image gives min(2.2, 6) = 2.2 and
        /// becomes 220x44.
        /// </summary>
        private static Size ReadImageFitSize(string path, double maxWidth, double maxHeight, double fallbackWidth, double fallbackHeight)
        {
            try
            {
                BitmapImage bitmap = LoadBitmap(path);
                if (bitmap.PixelWidth <= 0 || bitmap.PixelHeight <= 0)
                {
                    return new Size(fallbackWidth, fallbackHeight);
                }

                // Each side is floored at 10, so a 1000x10 strip gives min(0.22, 12) = 0.22 and
                // becomes 220x10 rather than 220x2.2.
                double scale = Math.Min(maxWidth / bitmap.PixelWidth, maxHeight / bitmap.PixelHeight);
                return new Size(
                    Math.Max(10, bitmap.PixelWidth * scale),
                    Math.Max(10, bitmap.PixelHeight * scale));
            }
            catch
            {
                return new Size(fallbackWidth, fallbackHeight);
            }
        }

        private static bool IsSupportedAudioFile(string path)
        {
            // Lower-casing makes the match case-insensitive, so .MP3 matches as well; a path
            // without an extension yields an empty string and is rejected.
            string extension = Path.GetExtension(path).ToLowerInvariant();
            return extension is ".mp3" or ".wav" or ".wma" or ".aac" or ".m4a" or ".ogg";
        }
    }
}
