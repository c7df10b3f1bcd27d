/*
 * Builds the version-list window, derives version numbers from stored names, and writes the form's
 * values back into the configuration. Version names are compared with System.Version, and any name
 * that does not parse counts as 0.0. On save, pending edits are committed first and a fresh
 * UpdateConfigData is built from the controls. That object replaces Config, is normalized and
 * logged, and then DialogResult closes the dialog. The remaining helpers defer scrolling to the
 * dispatcher, turn file pickers into path text, and map error keys to translated text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;

using LauncherSupport;
using Localization;
namespace LauncherEditor
{
    public partial class UpdateConfigDialog : Window
    {
        /// <summary>
        /// Shared state lives on a VersionDialogContext: the caller's versions list, this dialog,
        /// the new window and the rows panel. The button handlers also live there, so all of them
        /// act on that one state. RebuildRows is called only after every context field is set, and
        /// the window is returned without being shown.
        /// </summary>
        private Window CreateVersionWindow(List<UpdateVersionConfig> versions)
        {
            var context = new VersionDialogContext();
            context.Versions = versions;
            context.Dialog = this;
            // Owned by this dialog and centered on it, so it closes with its owner and stays above
            // it.
            var dialog = new Window
            {
                Owner = this,
                Title = Translator.Shared().Translate(StringTable.qg(), language),
                Width = 760,
                Height = 460,
                MinWidth = 680,
                MinHeight = 380,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Background = new SolidColorBrush(Color.FromRgb(23, 25, 29))
            };
            context.OwnerWindow = dialog;

            // There are four rows: title texts, column headers, the scrolling row list (a star row
            // that takes the leftover height), and the buttons.
            var layout = new Grid { Margin = new Thickness(20) };
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.RowDefinitions.Add(new RowDefinition());
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var headerPanel = new StackPanel { Margin = new Thickness(0, 0, 0, 12) };
            headerPanel.Children.Add(new TextBlock
            {
                Text = Translator.Shared().Translate(StringTable.qg(), language),
                FontSize = 16,
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.White,
                Margin = new Thickness(0, 0, 0, 6)
            });
            headerPanel.Children.Add(new TextBlock
            {
                Text = Translator.Shared().Translate(StringTable.qi(), language),
                Foreground = new SolidColorBrush(Color.FromRgb(170, 179, 194)),
                TextWrapping = TextWrapping.Wrap,
                FontSize = 12
            });
            layout.Children.Add(headerPanel);

            var columnHeaders = new Grid { Margin = new Thickness(0, 0, 0, 8) };
            // The star widths split the free width 2 : 1.35 : 3. With 635 px free, the columns get
            // 200, 135 and 300 px. The Auto fourth column has no header and stays zero-width here.
            columnHeaders.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            columnHeaders.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.35, GridUnitType.Star) });
            columnHeaders.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            columnHeaders.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // No Grid.SetColumn call is made, so this header stays in column 0.
            columnHeaders.Children.Add(CreateColumnHeader(PickByLanguage(StringTable.akQ(), StringTable.akq(), StringTable.akR())));
            var urlHeader = CreateColumnHeader(PickByLanguage(StringTable.akr(), StringTable.akS(), StringTable.aks()));
            Grid.SetColumn(urlHeader, 1);
            columnHeaders.Children.Add(urlHeader);
            var pathHeader = CreateColumnHeader(PickByLanguage(StringTable.akT(), StringTable.akt(), StringTable.akU()));
            Grid.SetColumn(pathHeader, 2);
            columnHeaders.Children.Add(pathHeader);
            // Only rows 1 to 3 are set explicitly; the header panel defaults to row 0.
            Grid.SetRow(columnHeaders, 1);
            layout.Children.Add(columnHeaders);

            // The rows panel is stored on the context, so RebuildRows can fill it. The
            // ScrollViewer shows a vertical bar only when the rows overflow.
            context.RowsPanel = new StackPanel();
            var scroller = new ScrollViewer
            {
                Margin = new Thickness(0),
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = context.RowsPanel
            };
            Grid.SetRow(scroller, 2);
            layout.Children.Add(scroller);

            var buttonPanel = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                Margin = new Thickness(0, 18, 0, 0)
            };
            var addButton = new Button
            {
                Content = PickByLanguage(StringTable.aku(), StringTable.akV(), StringTable.akv()),
                Width = 132,
                MinWidth = 132,
                Height = 38,
                Margin = new Thickness(8, 0, 0, 0)
            };
            // The add button gets the secondary grey style and the confirm button the primary blue
            // style.
            StyleActionButton(addButton, false);
            var confirmButton = new Button
            {
                Content = PickByLanguage(StringTable.Ij(), StringTable.IK(), StringTable.Ik()),
                Width = 132,
                MinWidth = 132,
                Height = 38,
                Margin = new Thickness(8, 0, 0, 0)
            };
            StyleActionButton(confirmButton, true);
            confirmButton.Click += context.OnConfirmClick;
            addButton.Click += context.OnAddClick;
            buttonPanel.Children.Add(addButton);
            buttonPanel.Children.Add(confirmButton);
            Grid.SetRow(buttonPanel, 3);
            layout.Children.Add(buttonPanel);

            context.RebuildRows();
            dialog.Content = layout;
            return dialog;
        }

        private string GetLatestVersion()
        {
            return updateVersionNames.Count == 0 ? StringTable.eK() : updateVersionNames.OrderBy(x => Version.TryParse(x, out var v) ? v : new Version()).Last();
        }

        /// <summary>
        /// Starts from a Clone() of each stored config, then adds a bare entry for each name from
        /// GetVersionNames(null) that has no config yet, matched case-insensitively. Sorting by
        /// Version and then by name puts unparseable names first, in alphabetical order.
        /// </summary>
        private List<UpdateVersionConfig> GetMergedVersionInfos()
        {
            var list = updateVersionConfigs.Select(x => x.Clone()).ToList();
            foreach (var item in GetVersionNames(null))
            {
                if (!list.Any(x => string.Equals(x.Name, item, StringComparison.OrdinalIgnoreCase)))
                {
                    list.Add(new UpdateVersionConfig { Name = item });
                }
            }
            return list.OrderBy(x => Version.TryParse(x.Name, out var v) ? v : new Version()).ThenBy(x => x.Name, StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>
        /// Gives every grid input the same dark look and a fixed height of 34.
        /// </summary>
        private static TextBox CreateInputBox(string text, Thickness margin)
        {
            return new TextBox
            {
                Text = text,
                Height = 34,
                Margin = margin,
                Padding = new Thickness(10, 0, 10, 0),
                Background = new SolidColorBrush(Color.FromRgb(16, 19, 24)),
                Foreground = Brushes.White,
                BorderBrush = new SolidColorBrush(Color.FromRgb(58, 67, 80)),
                BorderThickness = new Thickness(1),
                VerticalContentAlignment = VerticalAlignment.Center,
                CaretBrush = Brushes.White
            };
        }

        /// <summary>
        /// Toggles read-only on all three boxes and swaps colors to match. The editable border is
        /// brighter than the one CreateInputBox sets.
        /// </summary>
        private static void SetInputBoxesEditable(TextBox first, TextBox second, TextBox third, bool editable)
        {
            foreach (var textBox in new[] { first, second, third })
            {
                textBox.IsReadOnly = !editable;
                textBox.Background = new SolidColorBrush(editable ? Color.FromRgb(16, 19, 24) : Color.FromRgb(28, 32, 38));
                textBox.BorderBrush = new SolidColorBrush(editable ? Color.FromRgb(88, 109, 132) : Color.FromRgb(52, 59, 70));
            }
        }

        private static void StyleActionButton(Button button, bool primary)
        {
            button.Foreground = Brushes.White;
            button.Background = new SolidColorBrush(primary ? Color.FromRgb(22, 136, 217) : Color.FromRgb(42, 48, 57));
            button.BorderBrush = new SolidColorBrush(primary ? Color.FromRgb(22, 136, 217) : Color.FromRgb(66, 75, 89));
            button.BorderThickness = new Thickness(1);
            button.Padding = new Thickness(12, 0, 12, 0);
        }

        /// <summary>
        /// A blank input uses the StringTable.eK() fallback. Parts that are not numbers become 0,
        /// the list is padded to four parts, and the fourth part is incremented. For example, "1.2"
        /// becomes [1,2,0,1], and in "1.2.3.4.5" the fifth part is dropped, so the fourth becomes
        /// 5. The parts are joined with StringTable.aA().
        /// </summary>
        private static string GetNextVersion(string version)
        {
            var list = (string.IsNullOrWhiteSpace(version) ? StringTable.eK() : version.Trim())
                .Split('.', StringSplitOptions.None)
                .Select(x => int.TryParse(x, out var n) ? n : 0)
                .ToList();
            while (list.Count < 4)
            {
                list.Add(0);
            }

            list[3]++;
            return string.Join(StringTable.aA(), list.Take(4));
        }

        /// <summary>
        /// Out-of-range indexes and children that are not FrameworkElements are ignored. The scroll
        /// is queued at Background priority, so it runs after pending layout and render work and
        /// sees the element's final position.
        /// </summary>
        private void BringPanelItemIntoView(int index)
        {
            var context = new PanelItemContext { Dialog = this };
            if (index < 0 || index >= updateServerList.Children.Count)
            {
                return;
            }

            context.Element = updateServerList.Children[index] as FrameworkElement;
            if (context.Element == null)
            {
                return;
            }

            Dispatcher.BeginInvoke(new Action(context.ScrollToElement), DispatcherPriority.Background);
        }

        /// <summary>
        /// A move of less than one pixel jumps straight to the target. For example, 100 to 100.5
        /// jumps, while 100 to 400 animates a delta of 300. A 16 ms Render-priority timer gives
        /// about 60 ticks a second, and the context's tick handler works from StartOffset,
        /// OffsetDelta and StartTime.
        /// </summary>
        private void SmoothScrollTo(double offset)
        {
            var context = new ScrollAnimationContext { Dialog = this };
            context.TargetOffset = offset;
            context.StartOffset = optionsScroller.VerticalOffset;
            context.OffsetDelta = context.TargetOffset - context.StartOffset;
            if (Math.Abs(context.OffsetDelta) < 1)
            {
                optionsScroller.ScrollToVerticalOffset(context.TargetOffset);
                return;
            }

            context.StartTime = DateTime.UtcNow;
            context.AnimationTimer = new DispatcherTimer(DispatcherPriority.Render)
            {
                Interval = TimeSpan.FromMilliseconds(16)
            };
            context.AnimationTimer.Tick += context.OnAnimationTick;
            context.AnimationTimer.Start();
        }

        /// <summary>
        /// The count is placed between two table strings chosen by language; any language other
        /// than English or Chinese uses the third pair. Returns true only when the user presses
        /// Yes.
        /// </summary>
        private bool ConfirmWithCount(int count)
        {
            var text = language switch
            {
                EditorLanguage.English => StringTable.akW() + count + StringTable.akw(),
                EditorLanguage.Chinese => StringTable.akX() + count + StringTable.akx(),
                _ => StringTable.akY() + count + StringTable.aky()
            };
            var title = language switch
            {
                EditorLanguage.English => StringTable.akZ(),
                EditorLanguage.Chinese => StringTable.akd(),
                _ => StringTable.akz()
            };
            return MessageBox.Show(this, text, title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Pending edits are committed before any collection is read. Data starts as a new object,
        /// so any property not assigned here keeps the UpdateConfigData default. Only
        /// HostingFtpProfiles, ManifestSignature and CauHinhCapNhatLauncher are carried over from
        /// the old Config.
        /// </summary>
        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            CommitPendingEdits();
            var servers = CollectUpdateServers(false);
            var flowMode = GetUpdateFlowMode();
            var data = new UpdateConfigData
            {
                UpdateServers = servers
            };
            data.HostingFtpProfiles = Config.HostingFtpProfiles.Select(x => x.Clone()).ToList();
            data.UpdateVersions = GetVersionNames(null);
            data.UpdateVersionInfos = updateVersionConfigs.Select(x => x.Clone()).ToList();
            data.LauncherExeUploadPath = launcherExeUploadPathBox.Text.Trim();
            data.MuExePath = muExePathBox.Text.Trim();
            data.UseLauncherHostingFtp = HasHostingFtpSelected();
            data.LauncherHostingFtpName = GetSelectedHostingFtpName();
            data.LauncherExeLocalPath = launcherExeLocalPathBox.Text.Trim();
            data.MuExeLocalPath = muExeLocalPathBox.Text.Trim();
            // Auto-upload and pre-upload cleaning are saved as true only while a hosting FTP
            // profile is selected, whatever their checkboxes show.
            data.AutoUploadLauncherAfterExport = HasHostingFtpSelected() && autoUploadCheck.IsChecked == true;
            data.CleanLauncherHostingBeforeUpload = HasHostingFtpSelected() && cleanHostingCheck.IsChecked == true;
            data.LauncherExeIconPath = launcherIconPathBox.Text.Trim();
            data.ManifestSignature = Config.ManifestSignature;
            data.EnableVersionedUpdate = versionedUpdateCheck.IsChecked == true;
            data.CreateDesktopShortcut = desktopShortcutCheck.IsChecked == true;
            data.DesktopShortcutName = shortcutNameBox.Text.Trim();
            data.DesktopShortcutPromptMessage = shortcutPromptBox.Text.Trim();
            data.DesktopShortcutDontAskAgainText = dontAskAgainBox.Text.Trim();
            data.DesktopShortcutYesButtonText = yesButtonTextBox.Text.Trim();
            data.DesktopShortcutNoButtonText = noButtonTextBox.Text.Trim();
            // StartWithWindows is always saved as false, regardless of the form.
            data.StartWithWindows = false;
            data.RunGameOnlyOnce = runOnceCheck.IsChecked == true;
            data.HideToTaskbarWithF12 = hideToTaskbarCheck.IsChecked == true;
            // BATLOG is stored as an integer flag, 1 or 0.
            data.BATLOG = batLogCheck.IsChecked == true ? 1 : 0;
            data.IgnoreWindowsDpiConfiguration = ignoreDpiCheck.IsChecked == true;
            data.ShowOnlineServers = showOnlineServersCheck.IsChecked == true;
            data.AllowRegister = true;
            // The run-once checkbox drives three fields: RunGameOnlyOnce and
            // CloseLauncherAfterStart follow it, and AllowMultipleLaunchers is its inverse.
            data.CloseLauncherAfterStart = runOnceCheck.IsChecked == true;
            data.AllowMultipleLaunchers = runOnceCheck.IsChecked != true;
            data.LimitMainExeInstances = limitInstancesCheck.IsChecked == true;
            data.MaxLauncherInstances = ParseMaxInstances();
            data.MainExeLimitMessage = limitMessageBox.Text.Trim();
            data.UpdateFlowMode = flowMode;
            data.ShowUpdateButtonWithStartButton = false;
            data.SelectServerRequiredMessage = selectServerMessageBox.Text.Trim();
            // A null launcher sub-config is replaced with a new default instance.
            data.CauHinhCapNhatLauncher = Config.CauHinhCapNhatLauncher?.Clone() ?? new CauHinhCapNhatLauncherData();
            Config = data;
            // Config is swapped before normalizing, so NormalizeUpdateServers acts on the new
            // object. The log then reads Md5FileListUrl and UpdateFilesPath, which are never
            // assigned here.
            Config.NormalizeUpdateServers();
            FileLogger.LogInfo(StringTable.aLA() + Config.Md5FileListUrl + StringTable.aHg() + Config.UpdateFilesPath + StringTable.aHH() + Config.LauncherExeUploadPath + StringTable.aHh() + Config.MuExePath + StringTable.ac());
            // Setting DialogResult closes a window shown with ShowDialog and reports true to the
            // caller.
            DialogResult = true;
        }

        private int ParseMaxInstances()
        {
            // Non-numeric text gives 1, and values below 1 are raised to 1: "0" gives 1 and "5"
            // gives 5.
            return !int.TryParse(maxInstancesBox.Text.Trim(), out var value) ? 1 : Math.Max(1, value);
        }

        private static int ParsePort(string text)
        {
            // Invalid text gives 0, and values are clamped to 0..65535: "70000" gives 65535 and
            // "-3" gives 0.
            return !int.TryParse(text.Trim(), out var value) ? 0 : Math.Max(0, Math.Min(65535, value));
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            // Closes the modal dialog with a false result; no form values are written.
            DialogResult = false;
        }

        private void OnHostingFtpSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateHostingFtpProfileSaveState();
        }

        private void OnBrowseLauncherClick(object sender, RoutedEventArgs e)
        {
            var path = PickFilePath(Translator.Shared().Translate(StringTable.OL(), language));
            // A cancelled picker returns null, so the path box is left unchanged.
            if (string.IsNullOrWhiteSpace(path))
            {
                return;
            }
            launcherExeLocalPathBox.Text = path;
        }

        private void OnBrowseMuClick(object sender, RoutedEventArgs e)
        {
            var path = PickFilePath(Translator.Shared().Translate(StringTable.ON(), language));
            if (string.IsNullOrWhiteSpace(path))
            {
                return;
            }
            muExeLocalPathBox.Text = path;
        }

        private string PickFilePath(string title)
        {
            // CheckFileExists rejects names that do not exist, and the filter text comes from the
            // translator.
            var openFileDialog = new OpenFileDialog
            {
                Title = title,
                Filter = Translator.Shared().Translate(StringTable.ki(), language),
                CheckFileExists = true
            };
            // Returns null when the dialog is cancelled or closed.
            return openFileDialog.ShowDialog(this) == true ? openFileDialog.FileName : null;
        }

        /// <summary>
        /// Unlike OnSaveClick, this updates the current Config in place and touches only the
        /// launcher path and hosting fields. UseLauncherHostingFtp is derived from whether a
        /// profile name is selected, and the two upload options are gated on it.
        /// </summary>
        private void ApplyFormToConfig()
        {
            CommitPendingEdits();
            Config.LauncherExeUploadPath = launcherExeUploadPathBox.Text.Trim();
            Config.MuExePath = muExePathBox.Text.Trim();
            Config.LauncherHostingFtpName = GetSelectedHostingFtpName();
            Config.UseLauncherHostingFtp = !string.IsNullOrWhiteSpace(Config.LauncherHostingFtpName);
            Config.LauncherExeLocalPath = launcherExeLocalPathBox.Text.Trim();
            Config.MuExeLocalPath = muExeLocalPathBox.Text.Trim();
            Config.AutoUploadLauncherAfterExport = Config.UseLauncherHostingFtp && autoUploadCheck.IsChecked == true;
            Config.CleanLauncherHostingBeforeUpload = Config.UseLauncherHostingFtp && cleanHostingCheck.IsChecked == true;
        }

        private string GetSelectedHostingFtpName()
        {
            // No selection gives an empty string, and the "no hosting" entry also maps to empty,
            // so callers see both as no profile.
            var name = ftpProfileCombo.SelectedItem?.ToString() ?? string.Empty;
            return !IsNoHostingOption(name) ? name : string.Empty;
        }

        private bool HasHostingFtpSelected()
        {
            // Whitespace-only names also count as no selection.
            return !string.IsNullOrWhiteSpace(GetSelectedHostingFtpName());
        }

        private static string FormatProgressPercent(double percent)
        {
            // The 100-or-more check runs first and returns a fixed string.
            if (percent >= 100)
            {
                return StringTable.aLa();
            }

            // Zero, negatives, values of 1 or more, and NaN all use the aIV format. Only values
            // strictly between 0 and 1 reach the aLB format: for example, 0.5 uses aLB and 42.7
            // uses aIV.
            if (!(percent > 0) || !(percent < 1))
            {
                return percent.ToString(StringTable.aIV()) + StringTable.dL();
            }

            return percent.ToString(StringTable.aLB()) + StringTable.dL();
        }

        private LauncherHostingUploadResult UploadConfig(UpdateConfigData data, IProgress<LauncherHostingUploadProgress> progress)
        {
            // A new service is created on each call, and only the data and progress reporter are
            // passed. The call returns its result directly.
            return new LauncherHostingUploadService().Upload(data, null, null, progress, null);
        }

        private string GetErrorMessage(Exception exception)
        {
            string message = exception.Message ?? string.Empty;
            // Splits at the first '|' only, so the key is the text before it. A null Message
            // becomes empty, which gives a single empty part.
            string[] splitParts = message.Split('|', 2, StringSplitOptions.None);
            // Known keys return only their translation and drop any text after '|'. The fj key
            // returns the OZ translation. A key starting with StringTable.aLb() defers to
            // DescribeException, and anything else returns the whole original message.
            string detail = splitParts[0] switch
            {
                var key when key == StringTable.Ez() => Translator.Shared().Translate(StringTable.Ez(), language),
                var key when key == StringTable.OW() => Translator.Shared().Translate(StringTable.OW(), language),
                var key when key == StringTable.eA() => Translator.Shared().Translate(StringTable.eA(), language),
                var key when key == StringTable.OZ() => Translator.Shared().Translate(StringTable.OZ(), language),
                var key when key == StringTable.ea() => Translator.Shared().Translate(StringTable.ea(), language),
                var key when key == StringTable.eb() => Translator.Shared().Translate(StringTable.eb(), language),
                var key when key == StringTable.fj() => Translator.Shared().Translate(StringTable.OZ(), language),
                _ => splitParts[0].StartsWith(StringTable.aLb(), StringComparison.OrdinalIgnoreCase) ? DescribeException(exception) : message
            };
            return detail;
        }

        private void OnBrowseIconClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                Title = Translator.Shared().Translate(StringTable.TJ(), language),
                Filter = Translator.Shared().Translate(StringTable.EX(), language),
                CheckFileExists = true
            };
            // Cancel and close both return something other than true, so nothing changes.
            if (dialog.ShowDialog(this) != true)
            {
                return;
            }

            launcherIconPathBox.Text = dialog.FileName;
            // The chosen icon path is logged once the box has been updated.
            FileLogger.LogInfo(StringTable.aLC() + dialog.FileName + StringTable.ac());
        }

    }
}
