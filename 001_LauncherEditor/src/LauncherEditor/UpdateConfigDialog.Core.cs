using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using LauncherSupport;
using Localization;

namespace LauncherEditor
{
    /// <summary>
    /// The members the other UpdateConfigDialog parts call: the field builders of the FTP profile
    /// and update server rows, reading the rows back into the config, the add buttons, the
    /// version window, the hosting upload and the row state types.
    /// </summary>
    public partial class UpdateConfigDialog
    {
        /// <summary>
        /// Index 0 of every FTP profile combo box is the "no hosting" entry that
        /// GetAvailableUpdateStatusNames puts first.
        /// </summary>
        private const int NoServerFtpIndex = 0;

        #region Field builders

        /// <summary>The hint shows as the tooltip while the box is empty.</summary>
        private static TextBox CreateTextBox(string text, string hint)
        {
            TextBox box = CreateInputBox(text ?? string.Empty, new Thickness(0, 4, 8, 0));
            box.ToolTip = hint;
            return box;
        }

        private static PasswordBox CreatePasswordBox(string password)
        {
            return new PasswordBox
            {
                Password = password ?? string.Empty,
                Height = 34,
                Margin = new Thickness(0, 4, 8, 0),
                Padding = new Thickness(10, 0, 10, 0),
                Background = new SolidColorBrush(Color.FromRgb(16, 19, 24)),
                Foreground = Brushes.White,
                BorderBrush = new SolidColorBrush(Color.FromRgb(58, 67, 80)),
                VerticalContentAlignment = VerticalAlignment.Center,
                CaretBrush = Brushes.White
            };
        }

        private static FrameworkElement CreateFieldHost(string label, FrameworkElement field)
        {
            var host = new StackPanel();
            host.Children.Add(new TextBlock { Text = label, FontSize = 11, Foreground = new SolidColorBrush(Color.FromRgb(170, 179, 194)) });
            host.Children.Add(field);
            return host;
        }

        private static void AddHostingCell(Grid grid, FrameworkElement element, int column)
        {
            Grid.SetColumn(element, column);
            grid.Children.Add(element);
        }

        private static TextBlock CreateColumnHeader(string text)
        {
            return new TextBlock { Text = text, FontWeight = FontWeights.SemiBold, Foreground = new SolidColorBrush(Color.FromRgb(170, 179, 194)), Margin = new Thickness(0, 0, 8, 0) };
        }

        private static FrameworkElement CreateReorderButtonIcon()
        {
            return new Path { Data = Geometry.Parse("M 4,1 L 4,13 M 1,10 L 4,13 L 7,10 M 10,13 L 10,1 M 7,4 L 10,1 L 13,4"), Stroke = Brushes.White, StrokeThickness = 1.4, Width = 14, Height = 14 };
        }

        private static FrameworkElement CreateCollapseButtonIcon(bool expanded)
        {
            return new Path { Data = Geometry.Parse(expanded ? "M 2,9 L 7,4 L 12,9" : "M 2,5 L 7,10 L 12,5"), Stroke = Brushes.White, StrokeThickness = 1.6, Width = 14, Height = 14 };
        }

        #endregion

        #region Update servers

        /// <summary>"No hosting" first, then the FTP profile names a server can upload its files through.</summary>
        private List<string> GetAvailableUpdateStatusNames()
        {
            var names = new List<string> { GetDefaultHostingFtpProfileName() };
            // Names that differ only in case appear once. The match in CreatePackageGrid is also
            // case-insensitive.
            names.AddRange(Config.HostingFtpProfiles.Where(IsVisibleHostingFtpProfile).Select(GetHostingFtpDisplayName).Distinct(StringComparer.OrdinalIgnoreCase));
            return names;
        }

        /// <summary>The server's FTP profile choice; the grid carries the combo box in its Tag.</summary>
        private Grid CreatePackageGrid(UpdateServerConfig server, List<UpdatePackageRow> packageRows, List<string> statusNames)
        {
            var combo = new ComboBox { ItemsSource = statusNames, MinWidth = 160, Height = 32, Margin = new Thickness(8, 0, 0, 0) };
            combo.SelectedItem = server.UseHostingFtp
                ? statusNames.FirstOrDefault(name => string.Equals(name, server.HostingFtpName, StringComparison.OrdinalIgnoreCase))
                : null;
            // The box falls back to "no hosting" when the server does not use hosting or its
            // profile name is no longer listed.
            if (combo.SelectedIndex < 0)
            {
                combo.SelectedIndex = NoServerFtpIndex;
            }
            var grid = new Grid { Tag = combo };
            grid.Children.Add(combo);
            return grid;
        }

        private void RefreshPackagePanel(StackPanel panel)
        {
            panel.Children.Clear();
            var header = new Grid();
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            // The header uses the same 3:3:1 star widths as the package rows in AddPackageRow, so
            // the headers line up with the boxes.
            header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            header.Children.Add(CreateColumnHeader(Translator.Shared().Translate("Md5FileListUrl", language)));
            var path = CreateColumnHeader(Translator.Shared().Translate("UpdateFilesPath", language));
            Grid.SetColumn(path, 1);
            header.Children.Add(path);
            panel.Children.Add(header);
        }

        /// <summary>One package: its list URL and files folder, its version when versioned, and for the first package the game server address.</summary>
        private void AddPackageRow(StackPanel panel, List<UpdatePackageRow> rows, UpdatePackageConfig package, TextBox? host, TextBox? port)
        {
            var row = new UpdatePackageRow
            {
                ListUrl = CreateInputBox(package.Md5FileListUrl, new Thickness(0, 4, 8, 0)),
                FilesPath = CreateInputBox(package.UpdateFilesPath, new Thickness(0, 4, 8, 0)),
                Version = CreateInputBox(package.Version, new Thickness(0, 4, 8, 0))
            };
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.Children.Add(row.ListUrl);
            Grid.SetColumn(row.FilesPath, 1);
            grid.Children.Add(row.FilesPath);
            Grid.SetColumn(row.Version, 2);
            // The version box is created even when hidden. CollectUpdateServers still reads it.
            row.Version.Visibility = IsVersionedUpdateEnabled() ? Visibility.Visible : Visibility.Collapsed;
            grid.Children.Add(row.Version);
            panel.Children.Add(grid);
            // Only the first package gets the host and port boxes, and they must be passed
            // together.
            if (host != null && port != null)
            {
                var address = new Grid();
                address.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                address.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                address.Children.Add(CreateFieldHost(Translator.Shared().Translate("Server", language), host));
                var portHost = CreateFieldHost(StringTable.PortLabel(), port);
                Grid.SetColumn(portHost, 1);
                address.Children.Add(portHost);
                panel.Children.Add(address);
            }
            rows.Add(row);
        }

        /// <summary>
        /// Reads the server rows back into server configs. Servers without any value are dropped
        /// unless keepEmpty is set; at least the first server always remains.
        /// </summary>
        private List<UpdateServerConfig> CollectUpdateServers(bool keepEmpty)
        {
            var servers = new List<UpdateServerConfig>();
            foreach (ServerRowFields row in serverItems)
            {
                // Index 0 ("no hosting") and -1 (nothing selected) both give an empty name, which
                // turns UseHostingFtp off.
                string ftpName = row.FtpProfileBox.SelectedIndex > NoServerFtpIndex ? row.FtpProfileBox.SelectedItem?.ToString() ?? string.Empty : string.Empty;
                var server = new UpdateServerConfig
                {
                    DisplayName = row.NameEditor.Text.Trim(),
                    UpdatePackages = row.Packages.Select(package => new UpdatePackageConfig
                    {
                        Md5FileListUrl = package.ListUrl.Text.Trim(),
                        UpdateFilesPath = package.FilesPath.Text.Trim(),
                        Version = string.IsNullOrWhiteSpace(package.Version.Text) ? StringTable.eK() : package.Version.Text.Trim()
                    }).ToList(),
                    ServerIp = row.Host.Text.Trim(),
                    ServerPort = ParsePort(row.Port.Text),
                    UseHostingFtp = !string.IsNullOrWhiteSpace(ftpName),
                    HostingFtpName = ftpName
                };
                // Packages are normalized before HasAnyValue, so the emptiness check sees the
                // normalized list.
                server.NormalizeUpdatePackages();
                // CommitPendingEdits passes keepEmpty, so Config.UpdateServers keeps one entry per
                // row. RemoveServer and MoveServer rely on that when they index it by row.
                if (keepEmpty || servers.Count == 0 || server.HasAnyValue())
                {
                    servers.Add(server);
                }
            }
            return servers;
        }

        private void CommitDisplayNameEditing()
        {
            foreach (ServerRowFields row in serverItems)
            {
                row.NameEditor.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>Writes the open rows (FTP profiles, servers, names) into Config.</summary>
        private void CommitPendingEdits()
        {
            // This only hides the editors. CollectUpdateServers reads the typed names whether or
            // not they are visible.
            CommitDisplayNameEditing();
            Config.HostingFtpProfiles = profileRows.Select(row => row.ToProfile()).ToList();
            Config.UpdateServers = CollectUpdateServers(true);
        }

        private void OnAddServerClick(object sender, RoutedEventArgs e)
        {
            // Pending edits go into Config before it changes, because the rebuild recreates every
            // row from Config and would lose typed values.
            CommitPendingEdits();
            Config.UpdateServers.Add(new UpdateServerConfig());
            RebuildUpdateServers();
            // The new server is last, at Count - 1, and opens expanded.
            ExpandServer(Config.UpdateServers.Count - 1);
        }

        private void RemoveServer(int index)
        {
            CommitPendingEdits();
            // Index 0 is never removed, so the first server always remains. Pending edits are
            // committed even when nothing is removed.
            if (index <= 0 || index >= Config.UpdateServers.Count)
            {
                return;
            }
            Config.UpdateServers.RemoveAt(index);
            var shifter = new RowIndexShifter { RemovedIndex = index };
            // The removed row's collapsed flag is dropped. The remaining indices are remapped
            // through the shifter built from the removed index.
            var collapsed = collapsedServers.Where(item => item != index).Select(shifter.AdjustIndex).ToList();
            collapsedServers.Clear();
            // The set is cleared and refilled rather than replaced, so the same collapsedServers
            // instance stays in use.
            collapsedServers.UnionWith(collapsed);
            RebuildUpdateServers();
        }

        private void MoveServer(int index, int offset)
        {
            CommitPendingEdits();
            int target = index + offset;
            // A move past either end is ignored. Pending edits are still committed.
            if (target < 0 || target >= Config.UpdateServers.Count)
            {
                return;
            }
            (Config.UpdateServers[index], Config.UpdateServers[target]) = (Config.UpdateServers[target], Config.UpdateServers[index]);
            RebuildUpdateServers();
        }

        #endregion

        #region FTP profiles and hosting upload

        private void OnAddProfileClick(object sender, RoutedEventArgs e)
        {
            CommitPendingEdits();
            // The default name is numbered by count. With two profiles the new one gets the
            // default name followed by " 3".
            Config.HostingFtpProfiles.Add(new HostingFtpProfileConfig { Name = $"{StringTable.DefaultFtpName()} {Config.HostingFtpProfiles.Count + 1}" });
            RebuildProfiles();
            // The combo boxes' profile names are reloaded after the rows are rebuilt.
            LoadHostingFtpProfiles();
        }

        private void RemoveProfile(int index)
        {
            CommitPendingEdits();
            // Unlike servers, any profile can be removed, including the first and the last.
            if (index < 0 || index >= Config.HostingFtpProfiles.Count)
            {
                return;
            }
            Config.HostingFtpProfiles.RemoveAt(index);
            RebuildProfiles();
            LoadHostingFtpProfiles();
        }

        /// <summary>A launcher hosting profile that no longer exists is no longer in use.</summary>
        private void ApplyLoadedHostingFtpProfile()
        {
            // When no profile's display name matches the configured launcher profile (trimmed,
            // case-insensitive), launcher hosting is turned off and its name cleared.
            if (Config.UseLauncherHostingFtp && !Config.HostingFtpProfiles.Any(profile => IsConfiguredHostingProfile(GetHostingFtpDisplayName(profile))))
            {
                Config.UseLauncherHostingFtp = false;
                Config.LauncherHostingFtpName = string.Empty;
            }
        }

        private string GetDefaultHostingFtpProfileName() => Translator.Shared().Translate("DefaultHostingFtpProfileEmptyMessage", language);

        /// <summary>
        /// The comparison is ordinal against the translated "no hosting" label. Blank names also
        /// count as no hosting.
        /// </summary>
        private bool IsNoHostingOption(string name) => string.IsNullOrWhiteSpace(name) || string.Equals(name, GetDefaultHostingFtpProfileName(), StringComparison.Ordinal);

        /// <summary>
        /// A blank configured name matches nothing.
        /// </summary>
        private bool IsConfiguredHostingProfile(string name) =>
            !string.IsNullOrWhiteSpace(Config.LauncherHostingFtpName) && string.Equals(name, Config.LauncherHostingFtpName.Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>Starts the hosting upload (UpdateAsyncStateMachine) on the button's click.</summary>
        private void OnUploadClick(object sender, RoutedEventArgs e)
        {
            // State -1 is the state before the first step. Start runs the machine on the UI thread
            // up to its first pending await. As with any async void method, exceptions that escape
            // it go to the synchronization context, not to this handler.
            var machine = new UpdateAsyncStateMachine { Dialog = this, State = -1, Builder = AsyncVoidMethodBuilder.Create() };
            machine.Builder.Start(ref machine);
        }

        private void ReportUploadProgress(LauncherHostingUploadProgress progress)
        {
            uploadProgressBar.Value = progress.PrecisePercent;
            progressLabel.Text = FormatProgressPercent(progress.PrecisePercent);
            // For example "3/10 /files/data.pak": completed and total files, then the remote path
            // being sent.
            statusLabel.Text = $"{progress.CompletedFiles}/{progress.TotalFiles} {progress.CurrentRemotePath}";
        }

        private static string DescribeException(Exception exception)
        {
            var messages = new List<string>();
            // The whole InnerException chain is walked. Blank messages and repeated ones are
            // skipped, so a wrapper that repeats its inner message shows it once.
            for (Exception? current = exception; current != null; current = current.InnerException)
            {
                if (!string.IsNullOrWhiteSpace(current.Message) && !messages.Contains(current.Message))
                {
                    messages.Add(current.Message);
                }
            }
            return string.Join(Environment.NewLine, messages);
        }

        #endregion

        #region Versions

        /// <summary>The names of the given versions (or the dialog's) and the known version names, each once, in version order.</summary>
        private List<string> GetVersionNames(List<UpdateVersionConfig>? versions)
        {
            // Names that Version.TryParse rejects are dropped. Sorting by Version puts "1.10"
            // after "1.9". "1.0" and "1.0.0" are different names, so both stay. An empty result
            // becomes the single StringTable.eK() name.
            return (versions ?? updateVersionConfigs).Select(version => version.Name)
                .Concat(updateVersionNames)
                .Where(name => Version.TryParse(name, out _))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(name => new Version(name))
                .DefaultIfEmpty(StringTable.eK())
                .ToList();
        }

        private void OnVersionHelpClick(object sender, RoutedEventArgs e)
        {
            List<UpdateVersionConfig> versions = GetMergedVersionInfos();
            // The edited versions are used only when the window returns true. Cancelling keeps the
            // previous lists.
            if (CreateVersionWindow(versions).ShowDialog() == true)
            {
                updateVersionConfigs = versions;
                updateVersionNames = GetVersionNames(versions);
                // Row edits are committed before the rebuild so they survive it, and the rebuilt
                // rows pick up the new version names.
                CommitPendingEdits();
                RebuildUpdateServers();
            }
        }

        #endregion

        private sealed partial class RowIndexShifter
        {
            public int RemovedIndex;
        }

        /// <summary>One FTP profile row; the handlers keep the row's profile copy up to date.</summary>
        private sealed class ProfileEditState
        {
            public HostingFtpProfileConfig Profile;
            public int Index;
            public UpdateConfigDialog Owner;
            public TextBox Name;
            public TextBox Host;
            public TextBox Port;
            public TextBox User;
            public PasswordBox Password;
            public TextBox RootPath;
            public CheckBox PassiveButton;

            internal void HandleChanged(object sender, TextChangedEventArgs e)
            {
                Profile.Name = Name.Text.Trim();
                Profile.Ftp.FtpHost = Host.Text.Trim();
                Profile.Ftp.FtpPort = ParsePort(Port.Text);
                Profile.Ftp.FtpUser = User.Text.Trim();
            }

            internal void HandlePasswordChanged(object sender, RoutedEventArgs e) => Profile.Ftp.FtpPassword = Password.Password;

            internal void HandlePassiveChecked(object sender, RoutedEventArgs e) => Profile.Ftp.UsePassive = true;

            internal void HandlePassiveUnchecked(object sender, RoutedEventArgs e) => Profile.Ftp.UsePassive = false;

            /// <summary>Connects with the row's values (PWD and a listing) and shows the result or the reason it failed.</summary>
            internal void HandleTest(object sender, RoutedEventArgs e)
            {
                // The event args are unused, so null is passed. This makes the test use the values
                // currently in the boxes.
                HandleChanged(sender, null!);
                string title = Translator.Shared().Translate("testconnection", Owner.language);
                try
                {
                    HostingFtpConnectionResult result = new HostingUploadService(Profile.Ftp).TestConnection();
                    // At most 20 listing entries are shown.
                    MessageBox.Show(Owner, $"{result.Host}: {result.Status}{Environment.NewLine}{string.Join(Environment.NewLine, result.PreviewItems.Take(20))}", title, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    // The failure is logged before the message box, so it is recorded even if the
                    // dialog is dismissed.
                    FileLogger.LogException(title, ex);
                    MessageBox.Show(Owner, Owner.GetErrorMessage(ex), title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            internal void HandleMenu(object sender, RoutedEventArgs e) => Owner.RemoveProfile(Index);
        }

        /// <summary>
        /// Per-server row state. Index is the server's position in Config.UpdateServers at the time
        /// the rows were built.
        /// </summary>
        private sealed class ServerEditState
        {
            public UpdateConfigDialog Owner;
            public int Index;
            public TextBox NameEditor;
            public TextBlock NameTextBlock;
            public StackPanel PackagesPanel;
            public StackPanel PackageRows;
            public List<UpdatePackageRow> PackagePanel;
            public Button ToggleCollapse;

            /// <summary>The first click opens the name editor in the header, the second keeps the typed name.</summary>
            internal void HandleEditName(object sender, RoutedEventArgs e)
            {
                if (NameEditor.Visibility != Visibility.Visible)
                {
                    // The editor is added to the header panel on first use. The text block's
                    // parent must be a Panel.
                    if (NameEditor.Parent == null)
                    {
                        ((Panel)NameTextBlock.Parent).Children.Add(NameEditor);
                    }
                    NameEditor.Visibility = Visibility.Visible;
                    NameTextBlock.Visibility = Visibility.Collapsed;
                    NameEditor.Focus();
                    return;
                }
                NameEditor.Visibility = Visibility.Collapsed;
                NameTextBlock.Visibility = Visibility.Visible;
                // ResolveDisplayName gets the row index along with the typed text.
                NameTextBlock.Text = Owner.ResolveDisplayName(Index, NameEditor.Text);
            }

            /// <summary>
            /// The order menu moves the server one place down. On the last server it does nothing.
            /// </summary>
            internal void HandleServerOrderMenu(object sender, RoutedEventArgs e) => Owner.MoveServer(Index, 1);

            internal void HandleToggleCollapse(object sender, RoutedEventArgs e)
            {
                bool expand = PackagesPanel.Visibility == Visibility.Collapsed;
                PackagesPanel.Visibility = expand ? Visibility.Visible : Visibility.Collapsed;
                // The collapsed state is kept in the owner's set, so RebuildUpdateServers can
                // restore it.
                if (expand) Owner.collapsedServers.Remove(Index); else Owner.collapsedServers.Add(Index);
                ToggleCollapse.Content = CreateCollapseButtonIcon(expand);
            }

            internal void HandleRemoveServer(object sender, RoutedEventArgs e) => Owner.RemoveServer(Index);
        }

        private sealed class ServerButtonState
        {
            public UpdateConfigDialog Owner;
            public int Index;

            internal void HandleClick(object sender, RoutedEventArgs e) => Owner.ExpandServer(Index);
        }

        private sealed class UpdatePackageRow
        {
            public TextBox ListUrl;
            public TextBox FilesPath;
            public TextBox Version;
        }

        /// <summary>
        /// One server row's input controls, read back by CollectUpdateServers.
        /// </summary>
        private sealed record ServerRowFields(TextBox NameEditor, List<UpdatePackageRow> Packages, TextBox Host, TextBox Port, ComboBox FtpProfileBox);

        private sealed record ProfileRowFields(HostingFtpProfileConfig Profile, TextBox Name, TextBox Host, TextBox Port, TextBox User, PasswordBox Password, TextBox RootPath, CheckBox OldModeCheck, CheckBox PassiveButton)
        {
            /// <summary>The profile as the row shows it; an empty root path is the site root.</summary>
            public HostingFtpProfileConfig ToProfile()
            {
                HostingFtpProfileConfig profile = Profile.Clone();
                profile.Name = Name.Text.Trim();
                profile.Ftp.FtpHost = Host.Text.Trim();
                // A port of zero or less becomes 21, the standard FTP port.
                profile.Ftp.FtpPort = ParsePort(Port.Text) <= 0 ? 21 : ParsePort(Port.Text);
                profile.Ftp.FtpUser = User.Text.Trim();
                profile.Ftp.FtpPassword = Password.Password;
                // A blank root path becomes StringTable.DefaultWebRootPath().
                profile.Ftp.WebRootPath = string.IsNullOrWhiteSpace(RootPath.Text) ? StringTable.DefaultWebRootPath() : RootPath.Text.Trim();
                profile.Ftp.UsePassive = PassiveButton.IsChecked == true;
                return profile;
            }
        }
    }
}
