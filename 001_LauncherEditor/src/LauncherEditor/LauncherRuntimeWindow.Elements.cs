/*
 * Builds the WPF visuals for a launcher project's elements at runtime and handles window-level
 * input around them. CreateElement picks a factory by element type, then offsets each view by the
 * project bounds so project coordinates map onto the stage canvas. Embedded assets are base64
 * strings in project.Assets and always win over file paths; embedded videos go to temp files that
 * are tracked in pendingMessages until DeleteTempFiles runs. Window dragging toggles shared state
 * (isDragging, videoControls, overlayWindows, pollTimer) through EnterDragMode and ExitDragMode,
 * which guard against double calls so the several exit paths can all fire safely. Button hover,
 * click and idle effects animate a TransformGroup that the transform helpers create on demand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Runtime.CompilerServices;
using Launcher;
using LauncherSupport;
using Localization;

namespace LauncherEditor
{
    public partial class LauncherRuntimeWindow : Window
    {
        /// <summary>
        /// Computes the launcher's rectangle in three steps. When the normalized mode equals the
        /// StringTable.Bo() value (also passed as the fallback), the stored size is used per axis,
        /// falling back to the source size. Otherwise a complete stored size wins. Failing that,
        /// the size comes from element extents at origin 0,0. For example, elements ending at
        /// X+Width 110.4 and Y+Height 80 give 111 by 80. Empty input falls back to the source size,
        /// or to 420 by 390 when that is not positive.
        /// </summary>
        private static Rect ComputeBounds(
            IEnumerable<LauncherElementData> elements,
            double sourceWidth,
            double sourceHeight,
            string boundsMode,
            double storedWidth,
            double storedHeight,
            double originX,
            double originY)
        {
            // The same value is used as the fallback and as the comparison, so an unrecognized
            // mode counts as this mode only if NormalizeExportSizeMode maps it to the fallback.
            if (NormalizeExportSizeMode(boundsMode, StringTable.Bo()) == StringTable.Bo())
            {
                return new Rect(
                    originX,
                    originY,
                    storedWidth > 0 ? storedWidth : sourceWidth,
                    storedHeight > 0 ? storedHeight : sourceHeight);
            }

            // If only one stored dimension is positive, this branch is skipped and the size is
            // taken from the element extents instead.
            if (storedWidth > 0 && storedHeight > 0)
            {
                return new Rect(originX, originY, storedWidth, storedHeight);
            }

            // Elements held by the editor system lock never count toward the extents. Null entries
            // pass the filter, because e?.LockedBy is null and does not match.
            var elementList = elements?.Where(e => !string.Equals(e?.LockedBy, LauncherElementLockState.EditorSystemLock, StringComparison.Ordinal)).ToList();
            if (elementList == null || elementList.Count == 0)
            {
                return new Rect(0, 0, sourceWidth <= 0 ? 420 : sourceWidth, sourceHeight <= 0 ? 390 : sourceHeight);
            }

            // Ceiling rounds fractional right and bottom edges up, so the rectangle always fully
            // contains the furthest element.
            double width = Math.Ceiling(elementList.Max(item => item.X + item.Width));
            double height = Math.Ceiling(elementList.Max(item => item.Y + item.Height));
            return new Rect(
                0,
                0,
                width <= 0 ? 420 : width,
                height <= 0 ? 390 : height);
        }

        /// <summary>
        /// True only for a Background element whose text exactly matches the StringTable.FT()
        /// value, using an ordinal, case-sensitive comparison.
        /// </summary>
        private static bool IsPlaceholderText(LauncherElementData element)
        {
            return element.Type == LauncherElementType.Background &&
                string.Equals(element.Text, StringTable.FT(), StringComparison.Ordinal);
        }

        /// <summary>
        /// Builds one element's view, places it on the stage canvas, sizes it from the element
        /// data, then applies visual state and motion. Any unrecognized type falls through to the
        /// plain text renderer.
        /// </summary>
        private FrameworkElement CreateElement(LauncherElementData element, string baseDirectory, LauncherProjectFile project = null)
        {
            FrameworkElement view;
            switch (element.Type)
            {
                case LauncherElementType.Background:
                case LauncherElementType.Logo:
                case LauncherElementType.Image:
                    view = CreateImageElement(element, baseDirectory, project);
                    break;
                case LauncherElementType.Text:
                    view = CreateTextElement(element);
                    break;
                case LauncherElementType.Button:
                case LauncherElementType.ButtonGroup:
                    view = CreateButtonElement(element, baseDirectory, project);
                    break;
                case LauncherElementType.Progress:
                    view = CreateProgressElement(element, project);
                    break;
                default:
                    view = CreateTextElement(element);
                    break;
            }

            // Element coordinates are in project space. Subtracting the bounds origin makes them
            // canvas-relative: X 150 with a bounds X of 100 gives Canvas.Left 50. Without a
            // project file the origin is 0,0, so coordinates pass through unchanged.
            var projectBounds = projectFile != null
                ? ComputeLauncherRect(projectFile)
                : new Rect(0, 0, StageCanvas.Width, StageCanvas.Height);
            Canvas.SetLeft(view, element.X - projectBounds.X);
            Canvas.SetTop(view, element.Y - projectBounds.Y);
            view.Width = element.Width;
            view.Height = element.Height;
            ApplyVisualState(view, element);
            // Progress elements are left out of ElementAnimator, so the text motion style never
            // moves a progress bar or its segments.
            if (element.Type != LauncherElementType.Progress &&
                element.Type != LauncherElementType.ProgressSegment)
            {
                ElementAnimator.Animate(
                    view,
                    element.TextMotionStyle,
                    element.TextMotionSpeed);
            }
            return view;
        }

        /// <summary>
        /// Returns a plain bordered fill for a background that has no image, a video control when
        /// the media kind is video, and an Image otherwise. The Image is left without a source when
        /// neither an embedded asset nor an existing file is found.
        /// </summary>
        private FrameworkElement CreateImageElement(LauncherElementData element, string baseDirectory, LauncherProjectFile project)
        {
            // The Border is not hit-test visible, so clicks pass through it to the window and can
            // start a drag.
            if (element.Type == LauncherElementType.Background &&
                string.IsNullOrWhiteSpace(element.ImagePath) &&
                string.IsNullOrWhiteSpace(element.EmbeddedAssetKey))
            {
                return new Border
                {
                    Background = ElementPropertyPanel.CreateBackgroundBrush(element),
                    BorderBrush = ElementPropertyPanel.CreateBorderBrush(element),
                    BorderThickness = ElementPropertyPanel.GetBorderThickness(element),
                    IsHitTestVisible = false
                };
            }

            string mediaKind = ElementCategoryLookup.GetMediaKind(element);
            // Either of the two media-kind values sends the element to the video path instead of
            // to a still image.
            if (mediaKind == StringTable.GL() || mediaKind == StringTable.Gl())
            {
                return CreateVideoElement(element, baseDirectory, project);
            }

            Image image = new Image
            {
                Stretch = Stretch.Fill
            };

            // The embedded asset is checked first, so a matching key in project.Assets overrides
            // ImagePath.
            if (!string.IsNullOrWhiteSpace(element.EmbeddedAssetKey) &&
                project?.Assets != null &&
                project.Assets.TryGetValue(element.EmbeddedAssetKey, out var base64))
            {
                byte[] imageBytes = Convert.FromBase64String(base64);
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.StreamSource = new MemoryStream(imageBytes);
                // OnLoad decodes the whole image during EndInit, and Freeze then makes the bitmap
                // immutable so WPF can share it across threads.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                bitmap.Freeze();
                image.Source = bitmap;
            }
            else if (!string.IsNullOrWhiteSpace(element.ImagePath))
            {
                // Relative image paths are resolved against baseDirectory; rooted paths are used
                // as they are.
                string fullPath = Path.IsPathRooted(element.ImagePath)
                    ? element.ImagePath
                    : Path.Combine(baseDirectory, element.ImagePath);
                if (File.Exists(fullPath))
                {
                    image.Source = new BitmapImage(new Uri(fullPath));
                }
            }

            return image;
        }

        /// <summary>
        /// Creates a chroma-key video view. It starts paused if a window drag is already in
        /// progress, and it is registered in videoControls so that later drag transitions can pause
        /// and resume it.
        /// </summary>
        private FrameworkElement CreateVideoElement(LauncherElementData element, string baseDirectory, LauncherProjectFile project)
        {
            string videoPath = ResolveImageSource(element, baseDirectory, project);
            ChromaKeyVideoControl videoControl = new ChromaKeyVideoControl
            {
                IsHitTestVisible = false
            };

            videoControl.ApplySource(element, videoPath);
            videoControl.SetPaused(isDragging);
            videoControls.Add(videoControl);
            return videoControl;
        }
        /// <summary>
        /// Returns a file path for the element's media. An embedded asset is written out to a
        /// uniquely named temp file, keeping the key's extension, so it can be played from disk. If
        /// that write fails, the error is logged and the method falls back to ImagePath. It returns
        /// null when ImagePath is blank.
        /// </summary>
        private string ResolveImageSource(LauncherElementData element, string baseDirectory, LauncherProjectFile project)
        {
            if (!string.IsNullOrWhiteSpace(element.EmbeddedAssetKey) &&
                project?.Assets != null &&
                project.Assets.TryGetValue(element.EmbeddedAssetKey, out var base64))
            {
                try
                {
                    string extension = Path.GetExtension(element.EmbeddedAssetKey);
                    string tempDir = Path.Combine(Path.GetTempPath(), "launcher-support-media");
                    Directory.CreateDirectory(tempDir);
                    string tempPath = Path.Combine(tempDir, $"{Guid.NewGuid():N}{extension}");
                    File.WriteAllBytes(tempPath, Convert.FromBase64String(base64));
                    // Each temp file is recorded so that DeleteTempFiles can remove it later.
                    pendingMessages.Add(tempPath);
                    return tempPath;
                }
                catch (Exception ex)
                {
                    FileLogger.LogMessage("Failed to materialize embedded video: " + ex.Message);
                }
            }

            if (string.IsNullOrWhiteSpace(element.ImagePath))
            {
                return null;
            }

            return Path.IsPathRooted(element.ImagePath)
                ? element.ImagePath
                : Path.Combine(baseDirectory, element.ImagePath);
        }
        /// <summary>
        /// Deletes every recorded temp file, ignoring per-file failures such as a file still being
        /// locked by a player. The list is cleared afterwards either way, so a failed file is not
        /// retried.
        /// </summary>
        private void DeleteTempFiles()
        {
            // ToArray iterates over a snapshot of the list, so any change to it during the loop
            // cannot break the enumeration.
            foreach (string tempPath in pendingMessages.ToArray())
            {
                try
                {
                    if (File.Exists(tempPath))
                    {
                        File.Delete(tempPath);
                    }
                }
                catch
                {
                }
            }

            pendingMessages.Clear();
        }

        /// <summary>
        /// Starts a window drag on a left press, unless the press began inside a control or a
        /// tagged element border. Those clicks must reach their own handlers instead of moving the
        /// window.
        /// </summary>
        private void OnWindowMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsInteractiveElement(e.OriginalSource as DependencyObject))
            {
                FileLogger.LogInfo("Drag skipped because click originated from an interactive element.");
                return;
            }

            if (e.ButtonState == MouseButtonState.Pressed && e.ChangedButton == MouseButton.Left)
            {
                EnterDragMode();
                // DragMove does not return until the mouse button is released. The finally block
                // therefore ends drag mode even when DragMove throws, for example when the button
                // is no longer pressed.
                try
                {
                    DragMove();
                }
                finally
                {
                    ExitDragMode();
                }
            }
        }

        /// <summary>
        /// Acts only when the update config enables F12 hiding. Marking the event handled stops the
        /// key from routing any further.
        /// </summary>
        private void OnWindowKeyDown(object sender, KeyEventArgs e)
        {
            if (!updateConfig.HideToTaskbarWithF12 || e.Key != Key.F12)
            {
                return;
            }

            AppendToConfigFile();
            e.Handled = true;
        }

        /// <summary>
        /// Reads the file next to the executable as lines, or starts from an empty list if the file
        /// does not exist. SetEnvValue updates the list in place with the StringTable key and
        /// value, and the whole file is rewritten as UTF-8.
        /// </summary>
        private void AppendToConfigFile()
        {
            string runtimeNotePath = Path.Combine(AppContext.BaseDirectory, StringTable.aHD());

            List<string> existingLines = File.Exists(runtimeNotePath)
                ? File.ReadAllLines(runtimeNotePath).ToList()
                : new List<string>();
            SetEnvValue(existingLines, StringTable.aHM(), StringTable.aGQ());
            File.WriteAllLines(runtimeNotePath, existingLines, Encoding.UTF8);

            FileLogger.LogInfo("Launcher hidden to taskbar by F12.");
        }

        /// <summary>
        /// Brings the window back: shows it, puts it back in the taskbar, restores a minimized
        /// state and gives it focus.
        /// </summary>
        private void ShowAndActivate()
        {
            Show();
            ShowInTaskbar = true;
            WindowState = WindowState.Normal;
            Activate();
        }

        /// <summary>
        /// This is one of several drag exit paths; the others are the finally block after DragMove
        /// and a lost mouse capture. ExitDragMode's guard makes repeated calls harmless.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            ExitDragMode();
        }

        protected override void OnLostMouseCapture(System.Windows.Input.MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            ExitDragMode();
        }

        /// <summary>
        /// Called once per drag. The isDragging guard keeps repeated calls from re-pausing media or
        /// resetting the timer. While dragging, videos and web overlays are paused and the poll
        /// timer is stopped, after its interval is set to 33 ms.
        /// </summary>
        private void EnterDragMode()
        {
            if (isDragging)
            {
                return;
            }

            isDragging = true;
            SetVideoPlayback(true);
            SetOverlayPlayback(true);
            pollTimer.Interval = TimeSpan.FromMilliseconds(33);
            pollTimer.Stop();
        }

        /// <summary>
        /// Resumes videos and overlays, sets the poll interval back to 60 ms and shows the overlay
        /// windows again. It does not start the timer; RestartPollTimer does that, and only while
        /// no drag is in progress.
        /// </summary>
        private void ExitDragMode()
        {
            if (!isDragging)
            {
                return;
            }

            isDragging = false;
            SetVideoPlayback(false);
            SetOverlayPlayback(false);
            pollTimer.Interval = TimeSpan.FromMilliseconds(60);
            ShowOverlayWindows();
        }

        /// <summary>
        /// Stopping and then starting the timer resets its countdown, so the next tick comes a full
        /// interval from now.
        /// </summary>
        private void RestartPollTimer()
        {
            if (isDragging)
            {
                return;
            }

            pollTimer.Stop();
            pollTimer.Start();
        }

        /// <summary>
        /// The argument means "dragging", so passing true pauses every registered video and passing
        /// false resumes them.
        /// </summary>
        private void SetVideoPlayback(bool dragging)
        {
            foreach (ChromaKeyVideoControl videoControl in videoControls.ToArray())
            {
                videoControl.SetPaused(dragging);
            }
        }

        private void SetOverlayPlayback(bool dragging)
        {
            foreach (WebsiteOverlayWindow overlay in overlayWindows.ToArray())
            {
                overlay.UpdateWebOverlayWindowState(dragging);
            }
        }

        /// <summary>
        /// Scans backwards, so it returns the start index of the last occurrence. For a source of
        /// 1,2,1,2 and a pattern of 1,2, the first index tried is 2, which matches, so the result
        /// is 2. It returns -1 when there is no match or when the pattern is longer than the
        /// source.
        /// </summary>
        private static int IndexOfBytes(byte[] source, byte[] pattern)
        {
            for (int i = source.Length - pattern.Length; i >= 0; i--)
            {
                bool found = true;
                for (int j = 0; j < pattern.Length; j++)
                {
                    if (source[i + j] != pattern[j]) { found = false; break; }
                }
                if (found) return i;
            }
            return -1;
        }

        /// <summary>
        /// Text that needs effects is rendered to a bitmap and stretched to fit. Otherwise a
        /// TextBlock is built directly; both kinds are wrapped in a transparent Border so the host
        /// still receives mouse hits.
        /// </summary>
        private static Border CreateTextElement(LauncherElementData element)
        {
            if (TextEffectRenderer.NeedsTextEffects(element))
            {
                Border renderedHost = new Border
                {
                    Background = Brushes.Transparent
                };
                renderedHost.Child = new Image
                {
                    Source = TextEffectRenderer.RenderTextBitmap(element),
                    Stretch = Stretch.Fill
                };
                return renderedHost;
            }

            // A non-positive font size falls back to 24. A non-positive width becomes NaN, which
            // lets the TextBlock size itself.
            double fontSize = element.FontSize <= 0 ? 24 : element.FontSize;
            string fontStyleKey = element.FontStyleKey ?? StringTable.Lh();
            // Opacity is a clamped percent divided by 100, so 80 gives 0.8. The line height is the
            // font size times the spacing factor, so a factor of 1.2 at size 24 gives 28.8, and
            // BlockLineHeight makes that height exact.
            TextBlock textBlock = new TextBlock
            {
                Text = TextStyles.ChangeCase(element.Text, element.TextCaseMode),
                Width = element.Width > 0 ? element.Width : double.NaN,
                FontSize = fontSize,
                FontFamily = new FontFamily(string.IsNullOrWhiteSpace(element.FontFamily) ? StringTable.aGP() : element.FontFamily),
                FontWeight = BlurEffectApplier.ParseFontStyle(fontStyleKey).Item1,
                FontStyle = BlurEffectApplier.ParseFontStyle(fontStyleKey).Item2,
                Foreground = TextStyles.GetTextBrush(element),
                TextAlignment = TextStyles.ToTextAlignment(element.TextAlignment),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Top,
                TextWrapping = TextWrapping.NoWrap,
                Opacity = TextStyles.ClampPercent(element.TextOpacity) / 100.0,
                LineHeight = fontSize * TextStyles.ToMinimumLineHeight(element.TextLineSpacing),
                LineStackingStrategy = LineStackingStrategy.BlockLineHeight
            };
            TextStyles.ApplyTextDecoration(textBlock, element.TextDecorationStyle);
            BlurEffectApplier.ApplyBlur(textBlock, element.TextBlurRadius);

            Border textHost = new Border
            {
                Background = Brushes.Transparent
            };
            textHost.Child = textBlock;
            return textHost;
        }

        /// <summary>
        /// Builds the button from a clone with absolute image paths. The wiring then depends on
        /// what the factory returned: a Border gets state visuals, mouse handlers and an idle
        /// animation, while a CheckBox or ComboBox gets its own handler.
        /// </summary>
        private FrameworkElement CreateButtonElement(LauncherElementData element, string baseDirectory, LauncherProjectFile project)
        {
            LauncherElementData runtimeElement = CloneWithResolvedPaths(element, baseDirectory, project);
            FrameworkElement view = ButtonElementFactory.CreateElement(runtimeElement);
            if (view is Border border)
            {
                // The brush loader captures project and runtimeElement, so each state can pick its
                // embedded asset key while it is being applied.
                ButtonElementFactory.ApplyStateVisual(
                    border,
                    runtimeElement,
                    StringTable.Ck(),
                    (state, path) => LoadButtonBrush(project, runtimeElement, state, path));
                WireButtonHandlers(border, runtimeElement, project);
                ApplyIdleEffect(border, runtimeElement);
            }
            else if (view is CheckBox checkBox)
            {
                WireCheckBoxHandlers(checkBox, runtimeElement, project);
            }
            else if (view is ComboBox comboBox)
            {
                WireComboBoxHandlers(comboBox, runtimeElement, project);
            }

            return view;
        }

        /// <summary>
        /// Works on a copy so that resolving the three image paths never changes the project's own
        /// element. Embedded asset keys are copied through unchanged.
        /// </summary>
        private static LauncherElementData CloneWithResolvedPaths(LauncherElementData element, string baseDirectory, LauncherProjectFile project)
        {
            LauncherElementData clone = LauncherElementDataExtensions.CloneElementData(element);
            clone.ImagePath = ResolvePath(element.ImagePath, baseDirectory);
            clone.HoverImagePath = ResolvePath(element.HoverImagePath, baseDirectory);
            clone.PressedImagePath = ResolvePath(element.PressedImagePath, baseDirectory);
            return clone;
        }

        /// <summary>
        /// Blank paths become null and rooted paths are returned as they are. A relative path such
        /// as img/a.png is combined with baseDirectory.
        /// </summary>
        private static string ResolvePath(string path, string baseDirectory)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            return Path.IsPathRooted(path)
                ? path
                : Path.Combine(baseDirectory, path);
        }

        /// <summary>
        /// Builds the progress view at value 0. Its Tag holds a clone of the element, which makes
        /// IsInteractiveElement treat the view as clickable. A separate clone is registered in
        /// elementSlots together with the view and the project.
        /// </summary>
        private Border CreateProgressElement(LauncherElementData element, LauncherProjectFile project)
        {
            Border progressView = ProgressElementFactory.CreateProgressElement(
                element,
                0,
                false,
                (assetKey, path) => LoadImageBrush(project, assetKey, path));
            progressView.Tag = LauncherElementDataExtensions.CloneElementData(element);
            elementSlots.Add(new ElementSlot(progressView, LauncherElementDataExtensions.CloneElementData(element), project));
            return progressView;
        }

        /// <summary>
        /// Applies the same project-bounds offset as CreateElement, but to a clone, so the overlay
        /// window gets canvas-relative coordinates. It is tracked in overlayWindows so that drag
        /// mode can update its state.
        /// </summary>
        private void AddWebsiteOverlay(LauncherElementData element)
        {
            var projectBounds = projectFile != null
                ? ComputeLauncherRect(projectFile)
                : new Rect(0, 0, StageCanvas.Width, StageCanvas.Height);
            LauncherElementData overlayElement = LauncherElementDataExtensions.CloneElementData(element);
            overlayElement.X = overlayElement.X - projectBounds.X;
            overlayElement.Y = overlayElement.Y - projectBounds.Y;
            WebsiteOverlayWindow overlay = new WebsiteOverlayWindow(overlayElement);
            overlayWindows.Add(overlay);
        }

        /// <summary>
        /// Each button gets its own handler object that holds the element, the window, the border
        /// and the project. The rotation is centered by the origin of 0.5,0.5.
        /// </summary>
        private void WireButtonHandlers(Border border, LauncherElementData element, LauncherProjectFile project)
        {
            ButtonInteractionHandler handler = new ButtonInteractionHandler
            {
                Element = element,
                Owner = this,
                Border = border,
                Project = project
            };
            border.Cursor = Cursors.Hand;
            border.RenderTransformOrigin = new Point(0.5, 0.5);
            border.RenderTransform = CreateRotationTransform(element.RotationAngle);
            border.MouseEnter += handler.OnMouseEnter;
            border.MouseLeave += handler.OnMouseLeave;
            // The preview (tunneling) press event runs before any bubbling press handlers on the
            // border's ancestors.
            border.PreviewMouseLeftButtonDown += handler.OnPreviewMouseLeftButtonDown;
            border.MouseLeftButtonUp += handler.OnMouseLeftButtonUp;
        }

        private void WireCheckBoxHandlers(CheckBox checkBox, LauncherElementData element, LauncherProjectFile project)
        {
            CheckBoxInteractionHandler handler = new CheckBoxInteractionHandler
            {
                CheckBox = checkBox,
                Element = element,
                Project = project,
                Owner = this
            };
            checkBox.MouseEnter += handler.OnMouseEnter;
            checkBox.MouseLeave += handler.OnMouseLeave;
            checkBox.Click += handler.OnClick;
        }

        private void WireComboBoxHandlers(ComboBox comboBox, LauncherElementData element, LauncherProjectFile project)
        {
            ComboBoxInteractionHandler handler = new ComboBoxInteractionHandler
            {
                ComboBox = comboBox,
                Element = element,
                Project = project,
                Owner = this
            };
            comboBox.MouseEnter += handler.OnMouseEnter;
            comboBox.MouseLeave += handler.OnMouseLeave;
            comboBox.SelectionChanged += handler.OnSelectionChanged;
        }

        /// <summary>
        /// In the pressed or hover state, the state-specific key is used only when the matching
        /// effect equals the StringTable.bz() value, compared case-insensitively. The key falls
        /// back to the base key when it is null. All other states use the base key.
        /// </summary>
        private static ImageBrush LoadButtonBrush(LauncherProjectFile project, LauncherElementData data, string state, string path)
        {
            string assetKey;
            if (state == StringTable.Cj() &&
                string.Equals(data.ClickEffect, StringTable.bz(), StringComparison.OrdinalIgnoreCase))
            {
                assetKey = data.PressedEmbeddedAssetKey ?? data.EmbeddedAssetKey;
            }
            else if (state == StringTable.bV() &&
                string.Equals(data.HoverEffect, StringTable.bz(), StringComparison.OrdinalIgnoreCase))
            {
                assetKey = data.HoverEmbeddedAssetKey ?? data.EmbeddedAssetKey;
            }
            else
            {
                assetKey = data.EmbeddedAssetKey;
            }

            return LoadImageBrush(project, assetKey, path);
        }

        /// <summary>
        /// Tries the embedded asset first; a decode failure there returns null and does not fall
        /// back to the path. Otherwise the image is loaded from an existing file. The result is a
        /// frozen, fully decoded bitmap in a Fill brush, or null.
        /// </summary>
        private static ImageBrush LoadImageBrush(LauncherProjectFile project, string assetKey, string path)
        {
            if (!string.IsNullOrWhiteSpace(assetKey) &&
                project?.Assets != null &&
                project.Assets.TryGetValue(assetKey, out var base64))
            {
                try
                {
                    byte[] imageBytes = Convert.FromBase64String(base64);
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.StreamSource = new MemoryStream(imageBytes);
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.EndInit();
                    bitmap.Freeze();
                    return new ImageBrush(bitmap)
                    {
                        Stretch = Stretch.Fill
                    };
                }
                catch
                {
                    return null;
                }
            }

            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                return null;
            }

            try
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                bitmap.Freeze();
                return new ImageBrush(bitmap)
                {
                    Stretch = Stretch.Fill
                };
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Any of three hover values gives a blue glow: the bY value gets blur 28 and opacity 0.95,
        /// and the other two get 18 and 0.8. Other values scale up by 6 percent, lift by 5 pixels
        /// with a 3 percent scale, or shift 8 pixels right. An unknown value does nothing.
        /// </summary>
        private static void ApplyHoverEffect(Border border, LauncherElementData element)
        {
            string hoverEffect = element.HoverEffect;
            if (hoverEffect == StringTable.bX() || hoverEffect == StringTable.bY() || hoverEffect == StringTable.bZ())
            {
                border.Effect = new DropShadowEffect
                {
                    Color = Colors.DeepSkyBlue,
                    BlurRadius = element.HoverEffect == StringTable.bY() ? 28 : 18,
                    ShadowDepth = 0,
                    Opacity = element.HoverEffect == StringTable.bY() ? 0.95 : 0.8
                };
                return;
            }

            if (element.HoverEffect == StringTable.CA())
            {
                AnimateScale(border, 1.06);
                return;
            }

            if (element.HoverEffect == StringTable.bx())
            {
                AnimateScale(border, 1.03);
                AnimateTranslate(border, 0, -5);
                return;
            }

            if (element.HoverEffect == StringTable.by())
            {
                AnimateTranslate(border, 8, 0);
            }
        }

        /// <summary>
        /// Each click value maps to one response: press down (0.96 scale, 2 pixels lower), dim to
        /// 0.75 opacity, grow to 1.12, or lift 8 pixels. Anything else leaves the border unchanged.
        /// </summary>
        private static void ApplyClickEffect(Border border, LauncherElementData element)
        {
            if (element.ClickEffect == StringTable.Ca())
            {
                AnimateScale(border, 0.96);
                AnimateTranslate(border, 0, 2);
                return;
            }

            if (element.ClickEffect == StringTable.CB())
            {
                border.Opacity = 0.75;
                return;
            }

            if (element.ClickEffect == StringTable.Cb())
            {
                AnimateScale(border, 1.12);
                return;
            }

            if (element.ClickEffect == StringTable.CC())
            {
                AnimateTranslate(border, 0, -8);
            }
        }

        /// <summary>
        /// Undoes hover and click effects on the border. Its content is reset only when it is a
        /// separate element, so the border is not processed twice.
        /// </summary>
        private static void ResetEffects(Border border)
        {
            AnimateScale(border, 1.0);
            AnimateTranslate(border, 0, 0);
            border.Opacity = 1;
            border.Effect = null;
            FrameworkElement content = BorderExtensions.GetBorderContent(border);
            if (!ReferenceEquals(content, border))
            {
                ResetTransforms(content);
            }
        }

        /// <summary>
        /// The content's transforms and opacity are reset before the idle animation starts, so no
        /// earlier effect state carries into it.
        /// </summary>
        private static void ApplyIdleEffect(Border border, LauncherElementData element)
        {
            FrameworkElement content = BorderExtensions.GetBorderContent(border);
            ResetTransforms(content);
            ElementAnimator.AnimateWithScales(content, MapIdleEffect(element.ButtonIdleEffect), element.TextMotionSpeed, element.TextMotionIntensity);
        }

        /// <summary>
        /// A "Glow" idle effect, matched case-insensitively, runs as "Float". All other names,
        /// including null, pass through unchanged.
        /// </summary>
        private static string MapIdleEffect(string effectName)
        {
            return string.Equals(effectName, "Glow", StringComparison.OrdinalIgnoreCase)
                ? "Float"
                : effectName;
        }

        /// <summary>
        /// Animates both axes from their current values to the target over 120 ms. It does nothing
        /// when no scale transform can be found.
        /// </summary>
        private static void AnimateScale(FrameworkElement element, double scale)
        {
            ScaleTransform transform = GetScaleTransform(element);
            if (transform == null)
            {
                return;
            }

            transform.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation(scale, TimeSpan.FromMilliseconds(120)));
            transform.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation(scale, TimeSpan.FromMilliseconds(120)));
        }

        private static void AnimateTranslate(FrameworkElement element, double x, double y)
        {
            TranslateTransform transform = GetTranslateTransform(element);
            if (transform == null)
            {
                return;
            }

            transform.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(x, TimeSpan.FromMilliseconds(120)));
            transform.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(y, TimeSpan.FromMilliseconds(120)));
        }

        /// <summary>
        /// Passing null to BeginAnimation removes the running opacity animation, so that the local
        /// value of 1 takes effect.
        /// </summary>
        private static void ResetTransforms(FrameworkElement element)
        {
            element.BeginAnimation(UIElement.OpacityProperty, null);
            element.Opacity = 1;
            AnimateScale(element, 1.0);
            AnimateTranslate(element, 0, 0);
            element.Effect = null;
        }

        /// <summary>
        /// A bare ScaleTransform is used directly. Anything else goes through EnsureTransformGroup,
        /// and null comes back when the resulting group has no scale child.
        /// </summary>
        private static ScaleTransform GetScaleTransform(FrameworkElement element)
        {
            if (element.RenderTransform is ScaleTransform scaleTransform)
            {
                return scaleTransform;
            }

            EnsureTransformGroup(element);
            if (element.RenderTransform is not TransformGroup group)
            {
                return null;
            }

            return group.Children.OfType<ScaleTransform>().FirstOrDefault();
        }

        private static TranslateTransform GetTranslateTransform(FrameworkElement element)
        {
            EnsureTransformGroup(element);
            if (element.RenderTransform is not TransformGroup group)
            {
                return null;
            }

            return group.Children.OfType<TranslateTransform>().FirstOrDefault();
        }

        /// <summary>
        /// Keeps a group that already has both a scale and a translate child. Any other transform,
        /// including a rotation set earlier, is replaced by a fresh one at angle 0, centered on the
        /// element.
        /// </summary>
        private static void EnsureTransformGroup(FrameworkElement element)
        {
            if (element.RenderTransform is TransformGroup group &&
                group.Children.OfType<ScaleTransform>().Any() &&
                group.Children.OfType<TranslateTransform>().Any())
            {
                return;
            }

            element.RenderTransformOrigin = new Point(0.5, 0.5);
            element.RenderTransform = CreateRotationTransform(0);
        }

        /// <summary>
        /// Walks up from the click source through visual or logical parents. It returns true on the
        /// first control type found, either on the element itself or as its template owner, or on a
        /// Border tagged with element data, such as a progress view.
        /// </summary>
        private static bool IsInteractiveElement(DependencyObject source)
        {
            for (DependencyObject current = source; current != null; current = GetVisualOrLogicalParent(current))
            {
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

                if (current is FrameworkElement frameworkElement)
                {
                    DependencyObject templateParent = frameworkElement.TemplatedParent;
                    if (templateParent is ButtonBase ||
                        templateParent is Selector ||
                        templateParent is TextBoxBase ||
                        templateParent is PasswordBox ||
                        templateParent is ScrollBar ||
                        templateParent is Slider ||
                        templateParent is Thumb)
                    {
                        return true;
                    }
                }

                if (current is Border border && border.Tag is LauncherElementData)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
