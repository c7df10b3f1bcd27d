/*
 * Builds the WPF elements that the launcher window places on its canvas from project element
 * records, and runs the background music, embedded-asset extraction and progress bars those
 * elements depend on. CreateElement dispatches on the element's type string, positions each result
 * relative to the stage bounds and hands rotation to ApplyRuntimeRotation. Image, video and sound
 * media are looked up by embedded asset key first and by project-relative path second. Embedded
 * assets are either base64 strings in the project's asset map or offset:length references into the
 * running executable, and every one written to disk is recorded in _temporaryAssetFiles so
 * CleanupAudio can delete it. Progress bars are registered in _progressVisuals and redrawn through
 * UpdateProgressVisuals, which moves calls from worker threads onto the dispatcher and merges them
 * into one pending state.
 */
using System;
using LauncherEditor;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace LauncherRuntime472
{
    public partial class LauncherWindow : Window
    {
        /// <summary>
        /// Maps one element record to a positioned framework element. A null item yields an empty
        /// Border, and an unrecognized type yields a sized, rotated placeholder Border. For Sound
        /// the result is null when no toggle is shown, so callers must accept a null return.
        /// </summary>
        private FrameworkElement CreateElement(ElementData item)
        {
            if (item == null)
            {
                return new Border();
            }

            // Element coordinates are stored in stage space, and subtracting the stage origin
            // converts them to canvas coordinates. Example: item X 150 with stage X 100 places the
            // element at canvas left 50. Without a project the origin is zero, so coordinates pass
            // through unchanged.
            var stageBounds = _project == null ? new Rect() : GetLauncherRuntimeBounds(_project);

            if (string.Equals(item.Type, "Background", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(item.Type, "Logo", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(item.Type, "Image", StringComparison.OrdinalIgnoreCase))
            {
                // A Background with neither an image path nor an embedded asset is drawn as a
                // plain framed rectangle from the frame brush and border settings. Turning hit
                // testing off lets clicks reach the elements beneath it.
                if (string.Equals(item.Type, "Background", StringComparison.OrdinalIgnoreCase) &&
                    string.IsNullOrWhiteSpace(item.ImagePath) &&
                    string.IsNullOrWhiteSpace(item.EmbeddedAssetKey))
                {
                    var frame = new Border
                    {
                        Background = CreateFrameBrush(item),
                        BorderBrush = CreateFrameBorderBrush(item),
                        BorderThickness = CreateFrameBorderThickness(item),
                        IsHitTestVisible = false
                    };
                    Canvas.SetLeft(frame, item.X - stageBounds.X);
                    Canvas.SetTop(frame, item.Y - stageBounds.Y);
                    frame.Width = item.Width;
                    frame.Height = item.Height;
                    ApplyRuntimeRotation(frame, item);
                    TextMotionRuntimeHelper.Apply(frame, item.TextMotionStyle, item.TextMotionSpeed);
                    return frame;
                }

                // Video and GIF media are played by ChromaKeyVideoControl instead of being decoded
                // into a still Image; other media kinds continue to the Image branch below.
                if (string.Equals(NormalizeFrameMediaKind(item), "Video", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(NormalizeFrameMediaKind(item), "Gif", StringComparison.OrdinalIgnoreCase))
                {
                    var resolvedPath = ResolveBackgroundMediaPath(item);

                    var player = new ChromaKeyVideoControl
                    {
                        IsHitTestVisible = false
                    };
                    player.Apply(item, resolvedPath);
                    // The player starts in the performance mode that matches the current
                    // window-drag state, and is added to _videoHosts so later code can reach every
                    // player created here.
                    player.SetInteractivePerformanceMode(_isDraggingWindow);
                    _videoHosts.Add(player);
                    Canvas.SetLeft(player, item.X - stageBounds.X);
                    Canvas.SetTop(player, item.Y - stageBounds.Y);
                    player.Width = item.Width;
                    player.Height = item.Height;
                    ApplyRuntimeRotation(player, item);
                    TextMotionRuntimeHelper.Apply(player, item.TextMotionStyle, item.TextMotionSpeed);
                    return player;
                }

                // Any remaining image-like element becomes a still Image stretched to fill its
                // box. Its Source is null when neither the embedded asset nor the path can be
                // loaded, which leaves an empty box of the right size.
                var image = new Image
                {
                    Stretch = System.Windows.Media.Stretch.Fill,
                    Source = (System.Windows.Media.ImageSource)GetImageFromAssetOrPath(item.EmbeddedAssetKey, item.ImagePath)
                };
                Canvas.SetLeft(image, item.X - stageBounds.X);
                Canvas.SetTop(image, item.Y - stageBounds.Y);
                image.Width = item.Width;
                image.Height = item.Height;
                ApplyRuntimeRotation(image, item);
                TextMotionRuntimeHelper.Apply(image, item.TextMotionStyle, item.TextMotionSpeed);
                return image;
            }

            if (string.Equals(item.Type, "Text", StringComparison.OrdinalIgnoreCase))
            {
                // Text sits inside a transparent Border sized to the item, so the whole box can be
                // hit-tested rather than only the glyphs. Tag keeps the source record on the
                // element.
                var border = new Border
                {
                    Background = System.Windows.Media.Brushes.Transparent,
                    Width = item.Width,
                    Height = item.Height,
                    Tag = item
                };
                var textVisual = TextEffectRuntimeHelper.CreateTextVisual(item);
                var textElement = textVisual as FrameworkElement;
                if (textElement != null)
                {
                    // Top alignment anchors the text at the top of its box when the visual is
                    // shorter than the border.
                    textElement.VerticalAlignment = VerticalAlignment.Top;
                }

                border.Child = textVisual;
                Canvas.SetLeft(border, item.X - stageBounds.X);
                Canvas.SetTop(border, item.Y - stageBounds.Y);
                ApplyRuntimeRotation(border, item);
                TextMotionRuntimeHelper.Apply(border, item.TextMotionStyle, item.TextMotionSpeed);
                return border;
            }

            if (string.Equals(item.Type, "Button", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(item.Type, "ButtonGroup", StringComparison.OrdinalIgnoreCase))
            {
                // Corner rounding applies only to image-backed buttons, with a negative radius
                // clamped to 0. Example: radius -4 gives 0 and radius 6 gives 6; buttons drawn as
                // shapes always get square outer corners here.
                var radius = item.UseImageBackground
                    ? new CornerRadius(item.CornerRadius < 0d ? 0d : item.CornerRadius)
                    : new CornerRadius(0d);
                var button = new Border
                {
                    CornerRadius = radius,
                    BorderThickness = new Thickness(0d),
                    BorderBrush = System.Windows.Media.Brushes.Transparent,
                    Background = System.Windows.Media.Brushes.Transparent,
                    Width = item.Width,
                    Height = item.Height,
                    Tag = item
                };

                if (item.UseImageBackground)
                {
                    // If the image cannot be loaded the brush is null and the button falls back to
                    // a transparent background. Over an image only the text content is drawn;
                    // without one the factory builds the full shape content.
                    var buttonBrush = GetImageBrushFromAssetOrPath(item.EmbeddedAssetKey, item.ImagePath);
                    button.Background = buttonBrush ?? (System.Windows.Media.Brush)System.Windows.Media.Brushes.Transparent;
                    button.Child = ButtonShapeVisualFactory.CreateTextContent(item);
                }
                else
                {
                    button.Child = ButtonShapeVisualFactory.CreateContent(item);
                }

                // ApplyButtonIdleEffect runs after ApplyRuntimeRotation, which for buttons
                // installs a transform group with scale, translate and optional rotate children.
                AttachButtonBehavior(button, item);
                Canvas.SetLeft(button, item.X - stageBounds.X);
                Canvas.SetTop(button, item.Y - stageBounds.Y);
                ApplyRuntimeRotation(button, item);
                ApplyButtonIdleEffect(button, item);
                return button;
            }

            // Progress bars receive no text-motion effect; their size and inner layout come
            // entirely from CreateProgress.
            if (string.Equals(item.Type, "Progress", StringComparison.OrdinalIgnoreCase))
            {
                var progressControl = CreateProgress(item);
                Canvas.SetLeft(progressControl, item.X - stageBounds.X);
                Canvas.SetTop(progressControl, item.Y - stageBounds.Y);
                ApplyRuntimeRotation(progressControl, item);
                return progressControl;
            }

            if (string.Equals(item.Type, "Sound", StringComparison.OrdinalIgnoreCase))
            {
                // CreateSound configures background audio even when it returns null, so a hidden
                // sound element still plays music.
                var soundControl = CreateSound(item);
                // A null control means no toggle is shown, so positioning is skipped and null is
                // returned.
                if (soundControl != null)
                {
                    Canvas.SetLeft(soundControl, item.X - stageBounds.X);
                    Canvas.SetTop(soundControl, item.Y - stageBounds.Y);
                    ApplyRuntimeRotation(soundControl, item);
                    TextMotionRuntimeHelper.Apply(soundControl, item.TextMotionStyle, item.TextMotionSpeed);
                }

                return soundControl;
            }

            // Unknown types fall back to an empty Border sized to the item and rotated about its
            // centre. An angle within 0.001 of zero uses the identity transform.
            var placeholder = new Border
            {
                Width = item.Width,
                Height = item.Height,
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = Math.Abs(NormalizeAngle(item.RotationAngle)) < 0.001
                    ? System.Windows.Media.Transform.Identity
                    : new System.Windows.Media.RotateTransform(NormalizeAngle(item.RotationAngle))
            };
            return placeholder;
        }

        /// <summary>
        /// Starts background audio as a side effect, then builds an optional mute checkbox. The
        /// checkbox starts from _backgroundAudioMuted and routes every change through
        /// ApplySoundMuted. When several sound elements show toggles, the last one built is the one
        /// kept in _soundToggleCheckBox.
        /// </summary>
        private FrameworkElement CreateSound(ElementData item)
        {
            ConfigureBackgroundSound(item);

            if (!item.ShowSoundToggle)
            {
                return null;
            }

            var check = new CheckBox
            {
                Content = string.IsNullOrWhiteSpace(item.SoundToggleText) ? "Mute sound" : item.SoundToggleText,
                Foreground = System.Windows.Media.Brushes.White,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(12, 0, 12, 0),
                IsChecked = _backgroundAudioMuted
            };
            check.Checked += delegate { ApplySoundMuted(true); };
            check.Unchecked += delegate { ApplySoundMuted(false); };
            _soundToggleCheckBox = check;

            // Non-positive sizes fall back to 220 by 42 so the toggle still has a visible box.
            return new Border
            {
                Background = System.Windows.Media.Brushes.Transparent,
                Width = item.Width <= 0 ? 220 : item.Width,
                Height = item.Height <= 0 ? 42 : item.Height,
                Child = check,
                Tag = item
            };
        }

        /// <summary>
        /// Picks one of three transform strategies in priority order: the image transform helper
        /// when it accepts the item, a transform group for Button and ButtonGroup borders, or a
        /// plain rotation. A null item is treated as zero rotation and gets the plain path.
        /// </summary>
        private static void ApplyRuntimeRotation(FrameworkElement element, ElementData item)
        {
            var angle = NormalizeAngle(item != null ? item.RotationAngle : 0);
            if (item != null && ImageElementTransformHelper.CanApply(item))
            {
                ImageElementTransformHelper.Apply(element, item, angle);
                return;
            }

            // Rotation pivots on the element's centre, given as 0.5, 0.5 in relative units.
            element.RenderTransformOrigin = new Point(0.5, 0.5);
            var button = element as Border;
            if (button != null && item != null &&
                (string.Equals(item.Type, "Button", StringComparison.OrdinalIgnoreCase) ||
                 string.Equals(item.Type, "ButtonGroup", StringComparison.OrdinalIgnoreCase)))
            {
                button.RenderTransform = CreateButtonTransform(angle);
                return;
            }

            element.RenderTransform = Math.Abs(angle) < 0.001
                ? System.Windows.Media.Transform.Identity
                : new System.Windows.Media.RotateTransform(angle);
        }

        /// <summary>
        /// Builds scale, translate and optional rotate children in that fixed order, with scale and
        /// translate starting at identity values. Example: angle 0 yields two children and angle 30
        /// yields three.
        /// </summary>
        private static System.Windows.Media.TransformGroup CreateButtonTransform(double angle)
        {
            var transform = new System.Windows.Media.TransformGroup();
            transform.Children.Add(new System.Windows.Media.ScaleTransform(1d, 1d));
            transform.Children.Add(new System.Windows.Media.TranslateTransform(0d, 0d));
            if (Math.Abs(angle) >= 0.001)
            {
                transform.Children.Add(new System.Windows.Media.RotateTransform(angle));
            }

            return transform;
        }

        /// <summary>
        /// Wraps any finite angle into the range above -180 and up to 180, and turns NaN or
        /// infinity into 0. Examples: 370 becomes 10, 270 becomes -90, -190 becomes 170, and -180
        /// becomes 180 because the remainder keeps the sign and then has 360 added.
        /// </summary>
        private static double NormalizeAngle(double angle)
        {
            if (double.IsNaN(angle) || double.IsInfinity(angle))
            {
                return 0;
            }

            angle %= 360.0;
            if (angle > 180.0)
            {
                angle -= 360.0;
            }
            else if (angle <= -180.0)
            {
                angle += 360.0;
            }

            return angle;
        }

        /// <summary>
        /// Configures the shared background player at most once until CleanupAudio resets the flag.
        /// An empty SoundMode counts as Background, and any other mode is ignored here, so those
        /// elements get no audio from this method.
        /// </summary>
        private void ConfigureBackgroundSound(ElementData item)
        {
            var mode = string.IsNullOrEmpty(item.SoundMode) ? "Background" : item.SoundMode;
            if (!string.Equals(mode, "Background", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (_backgroundAudioConfigured)
            {
                return;
            }

            var resolvedPath = ResolveSoundPath(item);
            // A missing file returns before the configured flag is set, so a later sound element
            // can still try to configure the player.
            if (string.IsNullOrEmpty(resolvedPath) || !File.Exists(resolvedPath))
            {
                LauncherLogService.Info("Khong tim thay file nhac nen de phat.");
                return;
            }

            // The player is created lazily and its handlers are attached only at creation. Later
            // configuration reuses the same instance, so handlers are not added twice.
            if (_backgroundAudioPlayer == null)
            {
                _backgroundAudioPlayer = new System.Windows.Media.MediaPlayer();
                _backgroundAudioPlayer.MediaEnded += delegate
                {
                    // The loop flag is read when playback ends, so the value from the most recent
                    // configuration decides whether it rewinds to zero and replays.
                    if (_backgroundAudioLoop)
                    {
                        _backgroundAudioPlayer.Position = TimeSpan.Zero;
                        _backgroundAudioPlayer.Play();
                    }
                };
                _backgroundAudioPlayer.MediaFailed += delegate(object sender, System.Windows.Media.ExceptionEventArgs args)
                {
                    LauncherLogService.Error("Phat nhac nen that bai: " + args.ErrorException.Message);
                };
            }

            _backgroundAudioLoop = item.LoopSound;
            _backgroundAudioPlayer.Open(new Uri(resolvedPath, UriKind.Absolute));
            // Volume is clamped to 0..1. Example: 1.5 becomes 1 and -0.2 becomes 0.
            _backgroundAudioPlayer.Volume = Math.Max(0d, Math.Min(1d, item.Volume));
            // Mute is taken from the field, so a choice made before the player existed carries
            // over to it.
            _backgroundAudioPlayer.IsMuted = _backgroundAudioMuted;
            _backgroundAudioConfigured = true;

            if (item.AutoPlaySound)
            {
                _backgroundAudioPlayer.Play();
            }
        }

        /// <summary>
        /// Prefers the embedded sound asset extracted to a temp file. It falls back to the
        /// project-relative SoundPath when there is no such asset or extraction throws, and returns
        /// null when neither applies.
        /// </summary>
        private string ResolveSoundPath(ElementData item)
        {
            if (!string.IsNullOrEmpty(item.SoundEmbeddedAssetKey) && _project.Assets != null &&
                _project.Assets.ContainsKey(item.SoundEmbeddedAssetKey))
            {
                try
                {
                    return ExtractEmbeddedAssetToTempFile(item.SoundEmbeddedAssetKey, "SOLRAVIKLauncherAudio");
                }
                catch (Exception ex)
                {
                    LauncherLogService.Error("Giai nen nhac nen that bai: " + ex.Message);
                }
            }

            if (!string.IsNullOrEmpty(item.SoundPath))
            {
                return ResolveProjectRelativePath(item.SoundPath);
            }

            return null;
        }

        /// <summary>
        /// Same order as ResolveSoundPath, but for frame media: extract the embedded asset first,
        /// else resolve ImagePath, else null.
        /// </summary>
        private string ResolveBackgroundMediaPath(ElementData item)
        {
            if (!string.IsNullOrEmpty(item.EmbeddedAssetKey) &&
                _project.Assets != null &&
                _project.Assets.ContainsKey(item.EmbeddedAssetKey))
            {
                try
                {
                    return ExtractEmbeddedAssetToTempFile(item.EmbeddedAssetKey, "SOLRAVIKLauncherFrameMedia");
                }
                catch (Exception ex)
                {
                    LauncherLogService.Error("Giai nen video nen that bai: " + ex.Message);
                }
            }

            return string.IsNullOrEmpty(item.ImagePath) ? null : ResolveProjectRelativePath(item.ImagePath);
        }

        /// <summary>
        /// Keeps the field, the player and the checkbox in agreement. The checkbox is written only
        /// when it differs, so a change raised from the checkbox calls back in with the same value
        /// and stops here instead of looping.
        /// </summary>
        private void ApplySoundMuted(bool muted)
        {
            _backgroundAudioMuted = muted;
            if (_backgroundAudioPlayer != null)
            {
                _backgroundAudioPlayer.IsMuted = muted;
            }

            if (_soundToggleCheckBox != null && _soundToggleCheckBox.IsChecked != muted)
            {
                _soundToggleCheckBox.IsChecked = muted;
            }
        }

        /// <summary>
        /// Stops and releases the player and clears the configured flag so ConfigureBackgroundSound
        /// can run again. It then deletes every extracted temp file; missing or undeletable files
        /// are skipped, and the list is cleared either way.
        /// </summary>
        private void CleanupAudio()
        {
            if (_backgroundAudioPlayer != null)
            {
                _backgroundAudioPlayer.Stop();
                _backgroundAudioPlayer.Close();
                _backgroundAudioPlayer = null;
            }

            _backgroundAudioConfigured = false;
            for (var i = 0; i < _temporaryAssetFiles.Count; i++)
            {
                try
                {
                    if (File.Exists(_temporaryAssetFiles[i]))
                    {
                        File.Delete(_temporaryAssetFiles[i]);
                    }
                }
                catch
                {
                }
            }

            _temporaryAssetFiles.Clear();
        }

        /// <summary>
        /// Tries the embedded asset first, then the resolved file path. Any load failure in either
        /// branch falls through silently, and null is returned if both fail.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapSource GetImageFromAssetOrPath(string embeddedKey, string path)
        {
            if (!string.IsNullOrEmpty(embeddedKey) && _project.Assets != null && _project.Assets.ContainsKey(embeddedKey))
            {
                try
                {
                    var bytes = ReadEmbeddedAssetBytes(embeddedKey);
                    var source = new System.Windows.Media.Imaging.BitmapImage();
                    source.BeginInit();
                    source.StreamSource = new MemoryStream(bytes);
                    // OnLoad reads all pixels during EndInit, so the memory stream or file is not
                    // needed afterwards. Freeze makes the bitmap immutable, so it can be shared
                    // across threads.
                    source.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    source.EndInit();
                    source.Freeze();
                    return source;
                }
                catch
                {
                }
            }

            if (!string.IsNullOrEmpty(path))
            {
                try
                {
                    var resolvedPath = ResolveProjectRelativePath(path);
                    if (File.Exists(resolvedPath))
                    {
                        var source = new System.Windows.Media.Imaging.BitmapImage();
                        source.BeginInit();
                        source.UriSource = new Uri(resolvedPath, UriKind.Absolute);
                        source.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                        source.EndInit();
                        source.Freeze();
                        return source;
                    }
                }
                catch
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Writes an asset to a uniquely named file in a fixed temp subfolder, keeping the
        /// extension taken from the key. A GUID in N format gives 32 hex digits with no hyphens.
        /// Ranged assets are streamed from the executable; others are decoded from base64. The path
        /// is recorded for deletion by CleanupAudio.
        /// </summary>
        private string ExtractEmbeddedAssetToTempFile(string assetKey, string tempFolderName)
        {
            var extension = Path.GetExtension(assetKey);
            var tempDir = Path.Combine(Path.GetTempPath(), tempFolderName);
            Directory.CreateDirectory(tempDir);
            var outputPath = Path.Combine(tempDir, Guid.NewGuid().ToString("N") + extension);
            long offset;
            long length;
            if (TryGetEmbeddedAssetRange(assetKey, out offset, out length))
            {
                CopyExecutableRangeToFile(offset, length, outputPath);
            }
            else
            {
                File.WriteAllBytes(outputPath, Convert.FromBase64String(_project.Assets[assetKey]));
            }

            _temporaryAssetFiles.Add(outputPath);
            return outputPath;
        }

        /// <summary>
        /// Returns the whole asset in memory, decoding base64 when the reference is not a range.
        /// </summary>
        private byte[] ReadEmbeddedAssetBytes(string assetKey)
        {
            long offset;
            long length;
            if (!TryGetEmbeddedAssetRange(assetKey, out offset, out length))
            {
                return Convert.FromBase64String(_project.Assets[assetKey]);
            }

            // A ranged asset longer than int.MaxValue bytes cannot fit in one byte array, so it is
            // rejected here.
            if (length > int.MaxValue)
            {
                throw new IOException("Asset qua lon de doc vao bo nho: " + assetKey);
            }

            var bytes = new byte[(int)length];
            using (var stream = OpenCurrentExecutableForRead())
            {
                stream.Seek(offset, SeekOrigin.Begin);
                int totalRead = 0;
                // Stream.Read may return fewer bytes than requested, so reading continues until
                // the buffer is full, and an early end of file throws.
                while (totalRead < bytes.Length)
                {
                    var read = stream.Read(bytes, totalRead, bytes.Length - totalRead);
                    if (read <= 0)
                    {
                        throw new EndOfStreamException("Khong doc du asset: " + assetKey);
                    }
                    totalRead += read;
                }
            }

            return bytes;
        }

        /// <summary>
        /// Parses references made of EmbeddedFileAssetPrefix followed by offset:length. Example:
        /// the prefix plus 1024:2048 gives offset 1024 and length 2048. A missing key, a wrong part
        /// count, unparsable numbers or negative values return false; the out values can then hold
        /// a partial parse, so use them only when this returns true.
        /// </summary>
        private bool TryGetEmbeddedAssetRange(string assetKey, out long offset, out long length)
        {
            offset = 0;
            length = 0;
            string reference;
            if (string.IsNullOrEmpty(assetKey) ||
                _project == null ||
                _project.Assets == null ||
                !_project.Assets.TryGetValue(assetKey, out reference) ||
                string.IsNullOrEmpty(reference) ||
                !reference.StartsWith(EmbeddedFileAssetPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            var parts = reference.Substring(EmbeddedFileAssetPrefix.Length).Split(':');
            return parts.Length == 2 &&
                   long.TryParse(parts[0], out offset) &&
                   long.TryParse(parts[1], out length) &&
                   offset >= 0 &&
                   length >= 0;
        }

        /// <summary>
        /// Copies length bytes from offset in buffer-sized chunks, so large assets never have to
        /// fit in memory at once. FileMode.Create overwrites an existing output file, and a short
        /// read before length is reached throws.
        /// </summary>
        private void CopyExecutableRangeToFile(long offset, long length, string outputPath)
        {
            using (var source = OpenCurrentExecutableForRead())
            using (var target = new FileStream(outputPath, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                source.Seek(offset, SeekOrigin.Begin);
                var buffer = new byte[AssetCopyBufferSize];
                var remaining = length;
                while (remaining > 0)
                {
                    // The minimum never exceeds the buffer length, so it fits in an int; the last
                    // chunk is just the remainder.
                    var chunk = (int)Math.Min(buffer.Length, remaining);
                    var read = source.Read(buffer, 0, chunk);
                    if (read <= 0)
                    {
                        throw new EndOfStreamException("Khong doc du asset nhung.");
                    }

                    target.Write(buffer, 0, read);
                    remaining -= read;
                }
            }
        }

        /// <summary>
        /// Opens the running process's own executable file read-only. FileShare.ReadWrite lets
        /// other handles read or write the file while this stream is open.
        /// </summary>
        private static FileStream OpenCurrentExecutableForRead()
        {
            return new FileStream(
                Process.GetCurrentProcess().MainModule.FileName,
                FileMode.Open,
                FileAccess.Read,
                FileShare.ReadWrite);
        }

        /// <summary>
        /// Wraps the loaded bitmap in a brush stretched to fill, or returns null so the caller can
        /// choose its own fallback.
        /// </summary>
        private System.Windows.Media.ImageBrush GetImageBrushFromAssetOrPath(string embeddedKey, string path)
        {
            var source = GetImageFromAssetOrPath(embeddedKey, path);
            if (source == null)
            {
                return null;
            }

            return new System.Windows.Media.ImageBrush(source) { Stretch = System.Windows.Media.Stretch.Fill };
        }

        /// <summary>
        /// Builds the bar's visual tree: a root Border holding a Grid with the track, a layer of
        /// three inside labels and a collapsed external label. Every part is recorded in a
        /// ProgressVisual registered in _progressVisuals, starting at 0 percent and not completed.
        /// ApplyProgressVisualState runs now and again whenever the clip area or fill host resizes
        /// or the track loads.
        /// </summary>
        private Border CreateProgress(ElementData item)
        {
            var root = new Border
            {
                Background = System.Windows.Media.Brushes.Transparent,
                BorderThickness = new Thickness(0),
                CornerRadius = new CornerRadius(0),
                SnapsToDevicePixels = true,
                Width = item.Width,
                Height = item.Height,
                Tag = item
            };
            var grid = new Grid { ClipToBounds = false };
            root.Child = grid;

            var visual = new ProgressVisual { Item = item, Host = root };
            var outerCornerRadius = Math.Max(0d, item.CornerRadius);
            var borderThickness = Math.Max(0d, item.ProgressBorderThickness);
            // Bar height defaults to 24 when non-positive and never drops below 8. Example: 5
            // becomes 8 and 0 becomes 24.
            var barHeight = Math.Max(8d, item.ProgressBarHeight <= 0 ? 24 : item.ProgressBarHeight);
            // The inner radius shrinks by the border width so the fill's corners sit inside the
            // track's. Example: radius 12 with border 2 gives 10, and a border wider than the
            // radius gives 0.
            var clipCornerRadius = Math.Max(0d, outerCornerRadius - borderThickness);
            var track = new Border
            {
                Height = barHeight,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Center,
                CornerRadius = new CornerRadius(outerCornerRadius),
                BorderThickness = new Thickness(borderThickness),
                BorderBrush = BrushFromHex(
                    item.ProgressBorderColor,
                    new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(90, 100, 114))),
                Background = ResolveProgressTrackBrush(item)
            };
            var clipBorder = new Border
            {
                CornerRadius = new CornerRadius(clipCornerRadius),
                ClipToBounds = true
            };
            // The fill host is left-aligned, so it is anchored at the track's start instead of
            // being centred.
            var fillHost = new Grid
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            var fill = new Border
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Stretch,
                CornerRadius = new CornerRadius(clipCornerRadius),
                Background = ResolveProgressFillBrush(item)
            };
            // The effect overlay shares the fill host's cell, so it is layered over the fill. It
            // ignores input and clips its own content.
            var effectCanvas = new Canvas
            {
                IsHitTestVisible = false,
                ClipToBounds = true
            };
            fillHost.Children.Add(fill);
            fillHost.Children.Add(effectCanvas);
            clipBorder.Child = fillHost;
            track.Child = clipBorder;
            grid.Children.Add(track);

            var textGrid = new Grid
            {
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false
            };
            // The three inside labels share one grid cell and overlap; each one starts collapsed.
            var insideCombinedText = CreateProgressTextBlock(item);
            var insideStatusText = CreateProgressTextBlock(item);
            var insidePercentText = CreateProgressTextBlock(item);
            textGrid.Children.Add(insideCombinedText);
            textGrid.Children.Add(insideStatusText);
            textGrid.Children.Add(insidePercentText);
            grid.Children.Add(textGrid);

            var externalHost = new Border
            {
                Background = System.Windows.Media.Brushes.Transparent,
                VerticalAlignment = VerticalAlignment.Top,
                Visibility = Visibility.Collapsed
            };
            var externalText = CreateProgressTextBlock(item);
            externalText.Cursor = System.Windows.Input.Cursors.Arrow;
            externalHost.Child = externalText;
            // Z-index 5 keeps the external label above the track and inside text in this grid.
            Panel.SetZIndex(externalHost, 5);
            grid.Children.Add(externalHost);

            visual.Track = track;
            visual.ClipBorder = clipBorder;
            visual.FillHost = fillHost;
            visual.Fill = fill;
            visual.EffectCanvas = effectCanvas;
            visual.InsideCombinedText = insideCombinedText;
            visual.InsideStatusText = insideStatusText;
            visual.InsidePercentText = insidePercentText;
            visual.ExternalTextHost = externalHost;
            visual.ExternalStatusText = externalText;
            visual.CurrentPercent = 0;
            visual.IsCompleted = false;

            clipBorder.SizeChanged += delegate { ApplyProgressVisualState(visual); };
            fillHost.SizeChanged += delegate { ApplyProgressVisualState(visual); };
            track.Loaded += delegate { ApplyProgressVisualState(visual); };
            _progressVisuals.Add(visual);
            ApplyProgressVisualState(visual);
            return root;
        }

        /// <summary>
        /// Each label defaults to white, size 13 and Segoe UI when the item leaves colour, size or
        /// font unset. It never wraps and starts collapsed.
        /// </summary>
        private static TextBlock CreateProgressTextBlock(ElementData item)
        {
            return new TextBlock
            {
                Foreground = BrushFromHex(item.ProgressTextColor, System.Windows.Media.Brushes.White),
                FontSize = item.FontSize > 0 ? item.FontSize : 13,
                FontWeight = FontWeights.SemiBold,
                FontFamily = new System.Windows.Media.FontFamily(string.IsNullOrEmpty(item.FontFamily) ? "Segoe UI" : item.FontFamily),
                TextWrapping = TextWrapping.NoWrap,
                VerticalAlignment = VerticalAlignment.Center,
                Visibility = Visibility.Collapsed
            };
        }

        /// <summary>
        /// Resets every bar to the session result. It shows 100 and completed only when an update
        /// finished this session and none is still required; otherwise it shows 0 and not
        /// completed, with no status text.
        /// </summary>
        private void RefreshProgressVisuals()
        {
            var completed = _hasCompletedGameUpdateInSession && !_gameUpdateRequired;
            var value = completed ? 100d : 0d;
            UpdateProgressVisuals(value, value, completed, null);
        }

        /// <summary>
        /// Callable from any thread. Off the UI thread it stores the latest values under the lock
        /// and queues at most one render-priority flush. Later calls before that flush runs only
        /// overwrite the pending values, so intermediate states are dropped and the last one wins.
        /// </summary>
        private void UpdateProgressVisuals(double filePercent, double totalPercent, bool completed, string statusText = null)
        {
            if (!Dispatcher.CheckAccess())
            {
                lock (_progressUpdateLock)
                {
                    _pendingFilePercent = filePercent;
                    _pendingTotalPercent = totalPercent;
                    _pendingProgressCompleted = completed;
                    _pendingProgressStatusText = statusText;
                    // A flush is already queued and will read these new values, so a second
                    // BeginInvoke is not needed.
                    if (_progressUpdateQueued)
                    {
                        return;
                    }

                    _progressUpdateQueued = true;
                }

                Dispatcher.BeginInvoke(new Action(FlushPendingProgressVisuals), System.Windows.Threading.DispatcherPriority.Render);
                return;
            }

            // A flush queued earlier by a worker still runs after this call, so the pending values
            // are replaced with this state to keep that flush from repainting older progress.
            lock (_progressUpdateLock)
            {
                _pendingFilePercent = filePercent;
                _pendingTotalPercent = totalPercent;
                _pendingProgressCompleted = completed;
                _pendingProgressStatusText = statusText;
            }

            ApplyProgressVisuals(filePercent, totalPercent, completed, statusText);
        }

        /// <summary>
        /// Copies the pending values and clears the queued flag inside one lock. A worker call that
        /// arrives after this point queues a fresh flush instead of being lost, and drawing then
        /// runs outside the lock.
        /// </summary>
        private void FlushPendingProgressVisuals()
        {
            double filePercent;
            double totalPercent;
            bool completed;
            string statusText;
            lock (_progressUpdateLock)
            {
                filePercent = _pendingFilePercent;
                totalPercent = _pendingTotalPercent;
                completed = _pendingProgressCompleted;
                statusText = _pendingProgressStatusText;
                _progressUpdateQueued = false;
            }

            ApplyProgressVisuals(filePercent, totalPercent, completed, statusText);
        }

        /// <summary>
        /// Each bar takes the total or the file percentage according to its ProgressKind, which
        /// defaults to File. A completed bar drops the status text.
        /// </summary>
        private void ApplyProgressVisuals(double filePercent, double totalPercent, bool completed, string statusText)
        {
            for (var i = 0; i < _progressVisuals.Count; i++)
            {
                var visual = _progressVisuals[i];
                var kind = NormalizeValue(visual.Item.ProgressKind, "File");
                visual.CurrentPercent = string.Equals(kind, "Total", StringComparison.OrdinalIgnoreCase)
                    ? totalPercent
                    : filePercent;
                visual.IsCompleted = completed;
                visual.CurrentStatusText = completed ? null : statusText;
                ApplyProgressVisualState(visual);
            }
        }
    }
}
