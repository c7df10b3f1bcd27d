/*
 * Toolbar, menu and command handlers for the launcher editor window. The handlers build small
 * white vector icons, switch the side tool panels, toggle editing of the background element, and
 * run the project lifecycle: new, open, save, export and close. They share the fields
 * updateConfig, currentFilePath, savedSnapshot and allowLockedEdit, and projectStore turns that
 * state into a LauncherProjectFile for saving, exporting and change detection. Unsaved changes are
 * found by comparing a JSON snapshot taken after each successful open or save with a fresh
 * serialization, so CaptureSavedSnapshot has to run after every successful load or write. Export
 * writes the launcher, can then export an updater binary and upload both, and gathers its messages
 * into one success dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Linq;
using Microsoft.Win32;
using Launcher;
using LauncherSupport;
using Localization;

namespace LauncherEditor
{
    /// <summary>
    /// Cửa sổ chính của trình chỉnh sửa Launcher.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Draws a document glyph. It has an outlined rounded page at (2, 1), two short text
        /// strokes inside it, and three strokes that meet at (13, 10.5) to form a right-pointing
        /// arrowhead.
        /// </summary>
        private static FrameworkElement CreateDocumentIcon()
        {
            var canvas = CreateIconCanvas();
            var brush = Brushes.White;
            canvas.Children.Add(new Rectangle
            {
                Width = 10,
                Height = 12,
                Stroke = brush,
                StrokeThickness = 1.35,
                RadiusX = 1,
                RadiusY = 1
            });
            // The shape just added is at index Count - 1. A Rectangle has no coordinates of its
            // own, so its place on the canvas is set through these attached properties, while each
            // Line carries its coordinates in X1..Y2.
            Canvas.SetLeft(canvas.Children[canvas.Children.Count - 1], 2);
            Canvas.SetTop(canvas.Children[canvas.Children.Count - 1], 1);
            canvas.Children.Add(new Line
            {
                X1 = 4,
                Y1 = 5,
                X2 = 9,
                Y2 = 5,
                Stroke = brush,
                StrokeThickness = 1
            });
            canvas.Children.Add(new Line
            {
                X1 = 4,
                Y1 = 7,
                X2 = 8,
                Y2 = 7,
                Stroke = brush,
                StrokeThickness = 1
            });
            canvas.Children.Add(new Line
            {
                X1 = 9,
                Y1 = 10.5,
                X2 = 13,
                Y2 = 10.5,
                Stroke = brush,
                StrokeThickness = 1.5
            });
            canvas.Children.Add(new Line
            {
                X1 = 11,
                Y1 = 8.5,
                X2 = 13,
                Y2 = 10.5,
                Stroke = brush,
                StrokeThickness = 1.5
            });
            canvas.Children.Add(new Line
            {
                X1 = 11,
                Y1 = 12.5,
                X2 = 13,
                Y2 = 10.5,
                Stroke = brush,
                StrokeThickness = 1.5
            });
            return canvas;
        }

        /// <summary>
        /// Draws a download glyph. It has a narrower page at (1.5, 1), a vertical shaft at x = 12
        /// from y = 2 to y = 9, two diagonals that meet near (12, 9.3) as a downward arrowhead, and
        /// a base stroke at y = 12.2.
        /// </summary>
        private static FrameworkElement CreateDownloadIcon()
        {
            var canvas = CreateIconCanvas();
            var brush = Brushes.White;
            canvas.Children.Add(new Rectangle
            {
                Width = 9,
                Height = 12,
                Stroke = brush,
                StrokeThickness = 1.35,
                RadiusX = 1,
                RadiusY = 1
            });
            Canvas.SetLeft(canvas.Children[canvas.Children.Count - 1], 1.5);
            Canvas.SetTop(canvas.Children[canvas.Children.Count - 1], 1);
            canvas.Children.Add(new Line
            {
                X1 = 12,
                Y1 = 2,
                X2 = 12,
                Y2 = 9,
                Stroke = brush,
                StrokeThickness = 1.6
            });
            canvas.Children.Add(new Line
            {
                X1 = 9.5,
                Y1 = 6.8,
                X2 = 12,
                Y2 = 9.3,
                Stroke = brush,
                StrokeThickness = 1.6
            });
            canvas.Children.Add(new Line
            {
                X1 = 14.5,
                Y1 = 6.8,
                X2 = 12,
                Y2 = 9.3,
                Stroke = brush,
                StrokeThickness = 1.6
            });
            canvas.Children.Add(new Line
            {
                X1 = 8.8,
                Y1 = 12.2,
                X2 = 15.2,
                Y2 = 12.2,
                Stroke = brush,
                StrokeThickness = 1.6
            });
            return canvas;
        }

        /// <summary>
        /// Draws an export glyph. It has a 12x12 outline at (2, 2), a filled 6x3 bar near its top
        /// edge, and two strokes joined at (7, 12.5) that form a check mark.
        /// </summary>
        private static FrameworkElement CreateExportIcon()
        {
            var canvas = CreateIconCanvas();
            var brush = Brushes.White;
            canvas.Children.Add(new Rectangle
            {
                Width = 12,
                Height = 12,
                Stroke = brush,
                StrokeThickness = 1.4,
                RadiusX = 1,
                RadiusY = 1
            });
            Canvas.SetLeft(canvas.Children[canvas.Children.Count - 1], 2);
            Canvas.SetTop(canvas.Children[canvas.Children.Count - 1], 2);
            canvas.Children.Add(new Rectangle
            {
                Width = 6,
                Height = 3,
                Fill = brush
            });
            Canvas.SetLeft(canvas.Children[canvas.Children.Count - 1], 4);
            Canvas.SetTop(canvas.Children[canvas.Children.Count - 1], 3);
            canvas.Children.Add(new Line
            {
                X1 = 5,
                Y1 = 10.5,
                X2 = 7,
                Y2 = 12.5,
                Stroke = brush,
                StrokeThickness = 1.5
            });
            canvas.Children.Add(new Line
            {
                X1 = 7,
                Y1 = 12.5,
                X2 = 12,
                Y2 = 7.5,
                Stroke = brush,
                StrokeThickness = 1.5
            });
            return canvas;
        }

        /// <summary>
        /// All three icons share this 16x16 canvas, and every coordinate above stays within it: the
        /// widest point, for example, is the download base stroke ending at x = 15.2.
        /// </summary>
        private static Canvas CreateIconCanvas()
        {
            Canvas canvas = new Canvas();
            canvas.Width = 16;
            canvas.Height = 16;
            return canvas;
        }

        /// <summary>
        /// Shows the file panel first and then runs the add-files handler.
        /// </summary>
        private void OnResetLayoutClick(object sender, RoutedEventArgs e)
        {
            ShowFilePanel();
            OnAddFilesClicked();
        }

        private void OnToggleBackgroundClick(object sender, RoutedEventArgs e)
        {
            ToggleBackgroundElement();
        }

        /// <summary>
        /// Acts as a three-way toggle outside Background mode. If no background exists,
        /// ResetBackground is asked to create one and it is selected. If one exists while locked
        /// edit is on, locked edit is turned off and the background deselected. Otherwise locked
        /// edit is turned on and the background selected with its property panel. In Background
        /// mode the method only makes sure a background exists and returns early, skipping the clip
        /// refresh at the end.
        /// </summary>
        private void ToggleBackgroundElement()
        {
            if (editorMode == EditorMode.Background)
            {
                EnsureBackgroundElement();
                return;
            }
            FrameworkElement frameworkElement = FindBackgroundElement();
            if (frameworkElement == null)
            {
                // Locked edit is switched on before the reset. If ResetBackground adds no
                // background, nothing gets selected, but the flag stays on.
                allowLockedEdit = true;
                elementPropertyPanel.ResetBackground();
                frameworkElement = FindBackgroundElement();
                if (frameworkElement != null)
                {
                    SelectElement(frameworkElement);
                }
            }
            else if (allowLockedEdit)
            {
                allowLockedEdit = false;
                // If the background is the primary selection, clearing SelectedElement is enough.
                // Otherwise the whole selection is cleared and the properties panel is rebuilt to
                // match.
                if (SelectedElement == frameworkElement)
                {
                    SelectedElement = null;
                }
                else
                {
                    ClearSelection();
                    RefreshPropertiesPanel();
                }
            }
            else
            {
                allowLockedEdit = true;
                SelectElement(frameworkElement);
                // The panel title is the background label, translated into the current editor
                // language.
                ApplyCommonPropertyPanel(GetAppSettings().Translate(StringTable.BackgroundText(), GetCurrentLanguage()), LauncherElementType.Background);
            }
            // These two calls run after every branch outside Background mode, so clipping and the
            // toggle button both follow the new allowLockedEdit value.
            UpdateElementClips();
            UpdateToggleButtonStyle();
        }

        private FrameworkElement FindBackgroundElement()
        {
            // Scans the canvas children in order and returns the first one that
            // IsBackgroundElement accepts. It returns null when no child matches.
            return DesignCanvas.Children.OfType<FrameworkElement>().FirstOrDefault(IsBackgroundElement);
        }

        /// <summary>
        /// A background is created only when none is found. The new one is inserted at index 0, the
        /// bottom of the child order. Whether it is new or already existed, it is then selected
        /// with locked edit switched on.
        /// </summary>
        private void EnsureBackgroundElement()
        {
            FrameworkElement background = FindBackgroundElement();
            if (background == null)
            {
                background = CreateBackgroundElement();
                DesignCanvas.Children.Insert(0, background);
            }
            allowLockedEdit = true;
            SelectElement(background);
            UpdateToggleButtonStyle();
        }

        /// <summary>
        /// The background data covers the whole design canvas: it starts at (0, 0), matches
        /// DesignCanvas.Width by Height, is fully opaque and has a border thickness of 2.
        /// projectStore turns this data into the element placed on the canvas.
        /// </summary>
        private FrameworkElement CreateBackgroundElement()
        {
            LauncherElementData launcherElementData = new LauncherElementData
            {
                Type = LauncherElementType.Background,
                Text = StringTable.BackgroundText(),
                FrameMode = StringTable.BackgroundFrameMode(),
                FrameFillStyle = StringTable.DefaultFillStyle(),
                FrameBorderStyle = StringTable.DefaultBorderStyle(),
                Background = StringTable.DefaultBackgroundColor(),
                Foreground = StringTable.DefaultForegroundColor(),
                BackgroundOpacity = 1,
                FrameBorderThickness = 2,
                X = 0,
                Y = 0,
                Width = DesignCanvas.Width,
                Height = DesignCanvas.Height
            };
            FrameworkElement frameworkElement = projectStore.CreateCanvasElement(launcherElementData);
            // Hit testing is switched on so the background can be clicked on the canvas.
            frameworkElement.IsHitTestVisible = true;
            return frameworkElement;
        }

        /// <summary>
        /// Styles detailApplyButton as the background toggle so that it reflects allowLockedEdit.
        /// The early return lets this be called before the button exists.
        /// </summary>
        private void UpdateToggleButtonStyle()
        {
            if (detailApplyButton == null)
            {
                return;
            }
            // While locked edit is on, the tooltip offers the deselect action. Otherwise it shows
            // the plain background label.
            detailApplyButton.ToolTip = (allowLockedEdit ? GetAppSettings().Translate(StringTable.DeselectBackgroundText(), GetCurrentLanguage()) : GetAppSettings().Translate(StringTable.BackgroundText(), GetCurrentLanguage()));
            // New brushes are built on each call: accent fill, border and foreground while locked
            // edit is on, neutral dark ones when it is off.
            detailApplyButton.Background = new SolidColorBrush((allowLockedEdit ? Color.FromRgb(14, 139, 216) : Color.FromRgb(34, 35, 38)));
            detailApplyButton.BorderBrush = new SolidColorBrush((allowLockedEdit ? Color.FromRgb(91, 182, 243) : Color.FromRgb(68, 71, 80)));
            detailApplyButton.Foreground = new SolidColorBrush((allowLockedEdit ? Colors.White : Color.FromRgb(221, 232, 247)));
        }

        /// <summary>
        /// Each of these panel handlers shows the file panel and then opens one tool's panel.
        /// OnCloseDialogClick is the only one that opens its panel without calling ShowFilePanel
        /// first.
        /// </summary>
        private void OnZipExportClick(object sender, RoutedEventArgs e)
        {
            ShowFilePanel();
            textTool.ShowPanel();
        }

        private void OnDesignToolClick(object sender, RoutedEventArgs e)
        {
            ShowFilePanel();
            buttonManager.ShowPanel();
        }

        private void OnBuildClick(object sender, RoutedEventArgs e)
        {
            ShowFilePanel();
            progressController.BuildPanel();
        }

        private void OnPublishClick(object sender, RoutedEventArgs e)
        {
            ShowFilePanel();
            soundTool.ShowPanel();
        }

        private void OnCloseDialogClick(object sender, RoutedEventArgs e)
        {
            videoTool.ShowPanel();
        }

        private void OnCheckClick(object sender, RoutedEventArgs e)
        {
            ShowFilePanel();
            websiteTool.ShowPanel();
        }

        private void OnReloadClick(object sender, RoutedEventArgs e)
        {
            ShowFilePanel();
            ShowSettingsSurface();
        }

        private void OnPreviewClick(object sender, RoutedEventArgs e)
        {
            ShowFilePanel();
            ShowLauncherSurface();
        }

        /// <summary>
        /// Each of the three style handlers stores one ActiveDragState value and then calls
        /// RefreshFileList.
        /// </summary>
        private void OnStyleAClick(object sender, RoutedEventArgs e)
        {
            activeDragState = ActiveDragState.StyleA;
            RefreshFileList();
        }

        private void OnStyleBClick(object sender, RoutedEventArgs e)
        {
            activeDragState = ActiveDragState.StyleB;
            RefreshFileList();
        }

        private void OnStyleCClick(object sender, RoutedEventArgs e)
        {
            activeDragState = ActiveDragState.StyleC;
            RefreshFileList();
        }

        /// <summary>
        /// updateConfig is replaced only when the dialog returns true and its config passes
        /// TryValidateConfig. A cancel, or a config that fails the check, keeps the previous one.
        /// </summary>
        private void OnConfigureClick(object sender, RoutedEventArgs e)
        {
            ShowFilePanel();
            UpdateConfigDialog dialog = new UpdateConfigDialog(updateConfig, GetCurrentLanguage())
            {
                Owner = this
            };
            if (dialog.ShowDialog() == true && TryValidateConfig(dialog.Config))
            {
                updateConfig = dialog.Config;
            }
        }

        /// <summary>
        /// The ShowDialog result is not checked here. Any non-null dialog.Config replaces
        /// updateConfig, however the dialog was closed.
        /// </summary>
        private void OnFileBuilderClick(object sender, RoutedEventArgs e)
        {
            ShowFilePanel();
            UpdateFileBuilderDialog dialog = new UpdateFileBuilderDialog(GetCurrentLanguage(), updateConfig)
            {
                Owner = this
            };
            dialog.ShowDialog();
            if (dialog.Config != null)
            {
                updateConfig = dialog.Config;
            }
        }

        /// <summary>
        /// Accepting the dialog replaces updateConfig with its config, without the
        /// TryValidateConfig check used by OnConfigureClick.
        /// </summary>
        private void OnLauncherDialogClick(object sender, RoutedEventArgs e)
        {
            ShowFilePanel();
            CapNhatLauncherDialog dialog = new CapNhatLauncherDialog(updateConfig, GetCurrentLanguage())
            {
                Owner = this
            };
            if (dialog.ShowDialog() == true)
            {
                updateConfig = dialog.Config;
            }
        }

        /// <summary>
        /// Runs the export pipeline: choose a folder, build the project, validate, export the
        /// launcher, optionally export the updater and upload, then show the collected messages.
        /// Upload errors have their own catch, so a failed upload still ends in the success dialog.
        /// Any other exception from the export shows an error box instead.
        /// </summary>
        private void OnExportFolderClick(object sender, RoutedEventArgs e)
        {
            FileLogger.LogInfo(StringTable.ExportStartedLog());
            OpenFolderDialog folderDialog = new OpenFolderDialog
            {
                Title = GetAppSettings().Translate(StringTable.ExportFolderTitle(), GetCurrentLanguage())
            };
            // Canceling the folder picker only logs the cancel and returns, so nothing is built or
            // written.
            if (folderDialog.ShowDialog() != true)
            {
                FileLogger.LogInfo(StringTable.ExportCanceledLog());
                return;
            }
            FileLogger.LogInfo(StringTable.ExportFolderSelectedLog() + folderDialog.FolderName + StringTable.SentenceEnd());
            // The project is built before validation. If updateConfig fails the check, the method
            // returns without writing anything.
            LauncherProjectFile project = projectStore.BuildProject(launchProfile, updateConfig, true);
            if (!TryValidateConfig(updateConfig))
            {
                return;
            }
            try
            {
                LauncherExportService.ExportResult result = new LauncherExportService().Export(folderDialog.FolderName, project, currentFilePath);
                FileLogger.LogInfo(StringTable.ExportResultLog() + result.GetOutputPath() + StringTable.VerifyLabel() + result.IsVerified() + StringTable.LogFileLabel() + (result.LogFilePath ?? StringTable.NoneText()) + StringTable.SentenceEnd());
                // text collects the messages for the success dialog. It starts as the export log
                // path, which may be null.
                string text = result.LogFilePath;
                if (updateConfig.AutoUploadLauncherAfterExport)
                {
                    try
                    {
                        FileLogger.LogInfo(StringTable.AutoUploadStartedLog());
                        // The exported launcher path is stored on both updateConfig and
                        // project.UpdateConfig.
                        updateConfig.LauncherExeLocalPath = result.GetOutputPath();
                        project.UpdateConfig.LauncherExeLocalPath = result.GetOutputPath();
                        // The updater is exported into the same chosen folder. Its output path is
                        // stored on both configs the same way and passed to the upload.
                        LauncherUpdaterExporter.UpdaterExportResult muBinaryResult = new LauncherUpdaterExporter().Export(folderDialog.FolderName, updateConfig, GetCurrentLanguage());
                        updateConfig.MuExeLocalPath = muBinaryResult.GetOutputPath();
                        project.UpdateConfig.MuExeLocalPath = muBinaryResult.GetOutputPath();
                        FileLogger.LogInfo(StringTable.MuExportResultLog() + muBinaryResult.GetOutputPath() + StringTable.VerifyLabel() + muBinaryResult.IsVerified() + StringTable.LogFileLabel() + (muBinaryResult.LogFilePath ?? StringTable.NoneText()) + StringTable.SentenceEnd());
                        // The progress callback ignores all reports. Upload progress is not shown
                        // while this call blocks the UI thread. No folder is passed: the Launcher
                        // folder beside the exported launcher goes up, as from the update dialog.
                        LauncherHostingUploadResult summary = new LauncherHostingUploadService().Upload(updateConfig, result.GetOutputPath(), null, new Progress<LauncherHostingUploadProgress>(_ => { }), muBinaryResult.GetOutputPath());
                        // After the upload, the manifest signature is taken from
                        // project.UpdateConfig and written back to updateConfig.
                        updateConfig.ManifestSignature = project.UpdateConfig.ManifestSignature;
                        FileLogger.LogInfo(StringTable.UploadedCountLog() + summary.UploadedRemotePaths.Count + StringTable.FilesSuffix());
                        // Adds the localized uploaded-count message. If text is empty or
                        // whitespace, the message stands alone; otherwise it follows text after a
                        // line separator. For example, a log path plus 3 uploaded files gives the
                        // path, the separator, and the message formatted with 3.
                        text = (string.IsNullOrWhiteSpace(text) ? string.Format(GetAppSettings().Translate(StringTable.UploadedCountMessage(), GetCurrentLanguage()), summary.UploadedRemotePaths.Count) : (text + StringTable.LineSeparator() + string.Format(GetAppSettings().Translate(StringTable.UploadedCountMessage(), GetCurrentLanguage()), summary.UploadedRemotePaths.Count)));
                    }
                    catch (Exception ex3)
                    {
                        // An upload failure does not stop the export. The error is logged, and a
                        // message built from ex3.Message is added to text the same way as the
                        // count message.
                        FileLogger.LogException(StringTable.AutoUploadFailedLog(), ex3);
                        text = (string.IsNullOrWhiteSpace(text) ? string.Format(GetAppSettings().Translate(StringTable.AutoUploadFailedMessage(), GetCurrentLanguage()), ex3.Message) : (text + StringTable.LineSeparator() + string.Format(GetAppSettings().Translate(StringTable.AutoUploadFailedMessage(), GetCurrentLanguage()), ex3.Message)));
                    }
                }
                // The modal success dialog shows the launcher output path together with the
                // collected text.
                new ExportSuccessDialog(result.GetOutputPath(), text, GetCurrentLanguage())
                {
                    Owner = this
                }.ShowDialog();
            }
            catch (Exception ex4)
            {
                // Export failures are logged with their exception, then shown as an error message
                // box titled with the export folder title.
                FileLogger.LogException(StringTable.ExportFailedLog(), ex4);
                System.Windows.MessageBox.Show(ex4.Message, GetAppSettings().Translate(StringTable.ExportFolderTitle(), GetCurrentLanguage()), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Looks for a data folder for one version number. There are five candidate paths under the
        /// application's base directory: three inside the data folder and two inside the alternate
        /// folder, each ending in a prefix followed by the number. It returns the first that
        /// exists, in the order listed, or null if none does.
        /// </summary>
        private static string FindExistingDataFolder(int version)
        {
            string baseDirectory = AppContext.BaseDirectory;
            string[] array = new string[5]
            {
                System.IO.Path.Combine(baseDirectory, StringTable.DataFolderName(), StringTable.DataFolderName() + version),
                System.IO.Path.Combine(baseDirectory, StringTable.DataFolderName(), StringTable.DataFolderPrefix2() + version),
                System.IO.Path.Combine(baseDirectory, StringTable.DataFolderName(), StringTable.DataFolderPrefix3() + version),
                System.IO.Path.Combine(baseDirectory, StringTable.AltDataFolderName(), StringTable.AltDataFolderPrefix1() + version),
                System.IO.Path.Combine(baseDirectory, StringTable.AltDataFolderName(), StringTable.AltDataFolderPrefix2() + version)
            };
            return array.FirstOrDefault(Directory.Exists);
        }

        /// <summary>
        /// Resets the editor to an empty layout project with default canvas, artboard and export
        /// sizes. Any active edit is committed first. currentFilePath and savedSnapshot are
        /// cleared, so HasUnsavedChanges reports false until the next save. ClearHistory runs last
        /// so undo cannot step back into the old project.
        /// </summary>
        private void OnNewProjectClick(object sender, RoutedEventArgs e)
        {
            CommitActiveEdit();
            editorMode = EditorMode.Layout;
            canvasWidth = DesignWidth;
            canvasHeight = DesignHeight;
            settingsCanvasWidth = 420;
            settingsCanvasHeight = 390;
            canvasUnit = StringTable.DefaultCanvasUnit();
            launcherExportWidth = 900;
            launcherExportHeight = 600;
            canvasOffsetX = 190;
            canvasOffsetY = 60;
            artboardUnit = StringTable.DefaultArtboardUnit();
            artboardWidth = 420;
            artboardHeight = 390;
            artboardOffsetX = 0;
            artboardOffsetY = 0;
            allowLockedEdit = false;
            launcherElements = new List<LauncherElementData>();
            settingsElements = new List<LauncherElementData>();
            // Every canvas child is removed, the background included, and no new background is
            // created here.
            DesignCanvas.Children.Clear();
            RefreshLayers();
            // Zoom is fitted twice: once right after clearing, and again after ApplyCanvasSize
            // sets the new canvas size.
            FitZoomToViewport();
            SelectedElement = null;
            updateConfig = new UpdateConfigData();
            currentFilePath = null;
            savedSnapshot = null;
            statusText2.Text = GetAppSettings().Translate(StringTable.NewProjectStatus(), GetCurrentLanguage());
            ApplyCanvasSize(DesignWidth, DesignHeight);
            FitZoomToViewport();
            UpdateSizeInputs();
            UpdateToggleButtonStyle();
            RefreshFileList();
            ClearHistory();
        }

        /// <summary>
        /// Loads a project file picked by the user, and canceling leaves every field unchanged. The
        /// language is read before LoadProject, and that value is what ApplyProjectLanguage
        /// receives.
        /// </summary>
        private void OnOpenProjectClick(object sender, RoutedEventArgs e)
        {
            CommitActiveEdit();
            OpenFileDialog fileDialog = new OpenFileDialog
            {
                Title = GetAppSettings().Translate(StringTable.OpenProjectTitle(), GetCurrentLanguage()),
                Filter = GetAppSettings().Translate(StringTable.ProjectFileFilter(), GetCurrentLanguage())
            };
            if (fileDialog.ShowDialog() != true)
            {
                return;
            }
            EditorLanguage language = GetCurrentLanguage();
            projectStore.LoadProject(fileDialog.FileName);
            // If no project is loaded, or the project has no UpdateConfig, a fresh
            // UpdateConfigData is used.
            updateConfig = projectStore.CurrentProject?.UpdateConfig ?? new UpdateConfigData();
            if (projectStore.CurrentProject != null)
            {
                ApplyProjectLanguage(projectStore.CurrentProject, language);
            }
            // Paths are resolved before the snapshot is taken, so later comparisons start from the
            // resolved updateConfig. The history is cleared at the end so undo cannot reach the
            // previous project.
            projectStore.ResolveUpdateConfigPaths(updateConfig);
            currentFilePath = fileDialog.FileName;
            CaptureSavedSnapshot();
            allowLockedEdit = false;
            FitZoomToViewport();
            RefreshFileList();
            RefreshLayers();
            UpdateElementClips();
            UpdateToggleButtonStyle();
            ClearHistory();
        }

        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            SaveProjectFile(false);
        }

        private void OnSaveAsClick(object sender, RoutedEventArgs e)
        {
            SaveProjectFile(true);
        }

        /// <summary>
        /// Returns true only when the project has been written. Save As, or a project with no path
        /// yet, asks for a file name, and canceling returns false. A blank path or a config that
        /// fails TryValidateConfig also returns false without writing. OnClosing uses this result
        /// to decide whether closing may go on.
        /// </summary>
        private bool SaveProjectFile(bool saveAs)
        {
            // The dialog object is built on every call, even when the existing path is reused and
            // the dialog is never shown.
            SaveFileDialog fileDialog = new SaveFileDialog
            {
                Title = GetAppSettings().Translate(StringTable.SaveProjectTitle(), GetCurrentLanguage()),
                Filter = GetAppSettings().Translate(StringTable.ProjectFileFilter(), GetCurrentLanguage()),
                DefaultExt = StringTable.ProjectFileExtension(),
                AddExtension = true,
                FileName = StringTable.DefaultProjectFileName()
            };
            string path = currentFilePath;
            if (saveAs || string.IsNullOrWhiteSpace(path))
            {
                if (fileDialog.ShowDialog() != true)
                {
                    return false;
                }
                path = fileDialog.FileName;
            }
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }
            if (!TryValidateConfig(updateConfig))
            {
                return false;
            }
            projectStore.CreateProject(path, launchProfile, updateConfig);
            currentFilePath = path;
            // Taking the snapshot again makes later HasUnsavedChanges checks compare against the
            // state just written.
            CaptureSavedSnapshot();
            return true;
        }

        private void OnSaveMenuClick(object sender, RoutedEventArgs e)
        {
            OnSaveClick(sender, e);
        }

        private void OnExitClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnNewCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            OnNewProjectClick(sender, e);
        }

        private void OnOpenCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            OnOpenProjectClick(sender, e);
        }

        private void OnSaveCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            OnSaveClick(sender, e);
        }

        private void OnSaveAsCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            OnSaveAsClick(sender, e);
        }

        private void OnCloseCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Asks only when HasUnsavedChanges is true. Cancel keeps the window open, and so does Yes
        /// when the save is canceled or fails. No closes without saving.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (HasUnsavedChanges())
            {
                MessageBoxResult messageBoxResult = System.Windows.MessageBox.Show(GetAppSettings().Translate(StringTable.UnsavedChangesPrompt(), GetCurrentLanguage()), GetAppSettings().Translate(StringTable.UnsavedChangesTitle(), GetCurrentLanguage()), MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation);
                if (messageBoxResult == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
                if (messageBoxResult == MessageBoxResult.Yes && !SaveProjectFile(false))
                {
                    e.Cancel = true;
                    return;
                }
            }
            base.OnClosing(e);
        }

        private void CaptureSavedSnapshot()
        {
            savedSnapshot = SerializeProject();
        }

        /// <summary>
        /// A project without a path or snapshot (new and never saved) never counts as changed.
        /// Otherwise the saved JSON and a fresh serialization are compared ordinally, so any
        /// difference in characters counts as a change.
        /// </summary>
        private bool HasUnsavedChanges()
        {
            if (string.IsNullOrWhiteSpace(currentFilePath) || string.IsNullOrWhiteSpace(savedSnapshot))
            {
                return false;
            }
            return !string.Equals(savedSnapshot, SerializeProject(), StringComparison.Ordinal);
        }

        /// <summary>
        /// Uses BuildProject with false as its third argument, whereas export passes true. The same
        /// jsonOptions are used for the snapshot and the comparison, so an unchanged state gives an
        /// equal string.
        /// </summary>
        private string SerializeProject()
        {
            return JsonSerializer.Serialize(projectStore.BuildProject(launchProfile, updateConfig, false), jsonOptions);
        }

        private void OnRemoveSelectedClick(object sender, RoutedEventArgs e)
        {
            RemoveSelectedElements();
        }

        private void OnDetailsClick(object sender, RoutedEventArgs e)
        {
            Undo();
        }

        private void OnUndoClick(object sender, RoutedEventArgs e)
        {
            Redo();
        }

        /// <summary>
        /// Flips isScaling and redraws the selection bounding box at once.
        /// </summary>
        private void OnSnapToggleClick(object sender, RoutedEventArgs e)
        {
            isScaling = !isScaling;
            RenderSelectionBoundingBox();
            UpdateToggleButtonStyle();
        }

        /// <summary>
        /// Flips isDragStarted and redraws the canvas overlay.
        /// </summary>
        private void OnGuidesToggleClick(object sender, RoutedEventArgs e)
        {
            isDragStarted = !isDragStarted;
            RefreshCanvasOverlay();
            UpdateToggleButtonStyle();
        }

        /// <summary>
        /// When isDetailsVisible turns on, the sidebar is rebuilt. When it turns off, the
        /// properties panel is refreshed instead.
        /// </summary>
        private void OnPanelToggleClick(object sender, RoutedEventArgs e)
        {
            isDetailsVisible = !isDetailsVisible;
            if (isDetailsVisible)
            {
                RebuildSidebar();
            }
            else
            {
                RefreshPropertiesPanel();
            }
            UpdateToggleButtonStyle();
        }

        /// <summary>
        /// Removes the multi-selection, or the single SelectedElement when nothing is
        /// multi-selected. Locked elements, background elements and elements whose Tag is not
        /// LauncherElementData are skipped. If nothing is left, the method returns before
        /// PushUndoState, so no empty undo step is recorded. The undo state is pushed before any
        /// removal so Undo can restore the removed elements.
        /// </summary>
        private void RemoveSelectedElements()
        {
            List<FrameworkElement> source;
            if (selectedElements.Count > 0)
            {
                // The selection is copied into a new list, so later selection changes in this
                // method do not affect the elements being removed.
                source = new List<FrameworkElement>(selectedElements);
            }
            else if (SelectedElement != null)
            {
                source = new List<FrameworkElement>
                {
                    SelectedElement
                };
            }
            else
            {
                source = new List<FrameworkElement>();
            }
            List<FrameworkElement> list = (from child in source.Where(IsElementUnlocked).Where((FrameworkElement child) => child.Tag is LauncherElementData x && x.Type != LauncherElementType.Background)
                select child).ToList();
            if (list.Count == 0)
            {
                return;
            }
            PushUndoState();
            foreach (FrameworkElement item in list)
            {
                DesignCanvas.Children.Remove(item);
                // lastPrimaryElement is cleared when it is removed, so it does not keep pointing
                // at an element that is off the canvas.
                if (lastPrimaryElement == item)
                {
                    lastPrimaryElement = null;
                }
            }
            SelectedElement = null;
            RefreshCanvasOverlay();
        }

        /// <summary>
        /// Only file drops get the Copy effect, and any other data gets None. Marking the event
        /// handled keeps this effect for the drag.
        /// </summary>
        private void OnFileDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }
    }
}
