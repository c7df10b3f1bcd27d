/*
 * Builds, in code, the WPF rows of an update-configuration dialog: one bordered row per hosting
 * FTP profile, one per update server, and a strip of numbered server buttons. Each row creates a
 * small state object holding its Index and the dialog as Owner, and wires its controls' events to
 * that object's handlers. Each built row also appends a field record to profileRows or
 * serverItems, in the same order the rows are added to their panel. RebuildProfiles clears its
 * record list and panel together; BuildServerRow and BuildServerButtons only append and clear
 * nothing themselves.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using LauncherSupport;
using Localization;
namespace LauncherEditor;
public partial class UpdateConfigDialog : Window
{
    /// <summary>
    /// Both the record list and the panel are emptied first, so profileRows[i] keeps matching the
    /// i-th visible row after rebuilding. Rows are built from the results of Clone() on each
    /// configured profile rather than from the objects in Config directly.
    /// </summary>
    private void RebuildProfiles()
    {
        profileRows.Clear();
        ProfileList.Children.Clear();
        // A null or empty HostingFtpProfiles gives an empty list, so the panel ends up with no
        // rows rather than a default one.
        var profiles = Config.HostingFtpProfiles is { Count: > 0 }
            ? Config.HostingFtpProfiles.Select(profile => profile.Clone()).ToList() : new List<HostingFtpProfileConfig>();
        for (var index = 0; index < profiles.Count; index++) ProfileList.Children.Add(BuildProfileRow(index, profiles[index]));
    }
    /// <summary>
    /// Lays out eight columns: five labelled fields, the passive checkbox, a test button and a menu
    /// button. The first six share width by star weights that sum to 10.8, so the host column gets
    /// 2.7/10.8, a quarter of whatever the two Auto button columns leave.
    /// </summary>
    private FrameworkElement BuildProfileRow(int index, HostingFtpProfileConfig profile)
    {
        // The Index stored here lets the shared handlers tell which profile row raised an event.
        var controls = new ProfileEditState { Profile = profile, Index = index, Owner = this };
        var stack = new StackPanel { Margin = new Thickness(0, 0, 0, 6) };
        var grid = new Grid();
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.8, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.7, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        controls.Name = CreateTextBox(controls.Profile.Name, PickByLanguage(StringTable.HostingNameHint1(), StringTable.HostingNameHint2(), StringTable.HostingNameHint3()));
        controls.Host = CreateTextBox(controls.Profile.Ftp.FtpHost, PickByLanguage(StringTable.FtpHostHint1(), StringTable.FtpHostHint2(), StringTable.FtpHostHint3()));
        // A stored port of zero or less is shown as 21; for example, FtpPort 0 displays "21". All
        // three language choices pass the same hint.
        controls.Port = CreateTextBox((controls.Profile.Ftp.FtpPort <= 0 ? 21 : controls.Profile.Ftp.FtpPort).ToString(), PickByLanguage(StringTable.PortHint(), StringTable.PortHint(), StringTable.PortHint()));
        controls.User = CreateTextBox(controls.Profile.Ftp.FtpUser, PickByLanguage(StringTable.UserHint1(), StringTable.UserHint2(), StringTable.UserHint1()));
        controls.Password = CreatePasswordBox(controls.Profile.Ftp.FtpPassword);
        // A root path equal to DefaultWebRootPath is shown as empty text. This box is collapsed
        // and never placed in the grid, but it is still passed into the row record below.
        controls.RootPath = CreateTextBox(controls.Profile.Ftp.WebRootPath == StringTable.DefaultWebRootPath() ? string.Empty : controls.Profile.Ftp.WebRootPath, PickByLanguage(StringTable.RootPathHint1(), StringTable.RootPathHint2(), StringTable.RootPathHint3()));
        controls.RootPath.Visibility = Visibility.Collapsed;
        AddHostingCell(grid, CreateFieldHost(Translator.Shared().Translate(StringTable.HostingFtpHosting(), language), controls.Name), 0);
        AddHostingCell(grid, CreateFieldHost(Translator.Shared().Translate(StringTable.FtpHost(), language), controls.Host), 1);
        AddHostingCell(grid, CreateFieldHost(Translator.Shared().Translate(StringTable.PortLabel(), language), controls.Port), 2);
        AddHostingCell(grid, CreateFieldHost(Translator.Shared().Translate(StringTable.User(), language), controls.User), 3);
        AddHostingCell(grid, CreateFieldHost(Translator.Shared().Translate(StringTable.Password(), language), controls.Password), 4);
        // This checkbox is unchecked, hidden, not placed in the grid and has no handlers; its only
        // use here is as an argument to ProfileRowFields.
        var oldModeCheck = new CheckBox { IsChecked = false, Visibility = Visibility.Collapsed };
        // Height 32 and top margin 17 match the test and menu buttons, so the three sit on one
        // line beside the labelled fields.
        var passiveCheck = new CheckBox
        {
            Content = StringTable.PassiveMode(),
            IsChecked = controls.Profile.Ftp.UsePassive,
            Height = 32,
            Margin = new Thickness(8, 17, 8, 0),
            VerticalAlignment = VerticalAlignment.Top,
            VerticalContentAlignment = VerticalAlignment.Center
        };
        controls.PassiveButton = passiveCheck;
        AddHostingCell(grid, controls.PassiveButton, 5);
        var testButton = new Button
        {
            Content = Translator.Shared().Translate(StringTable.Test(), language),
            MinWidth = 82,
            Height = 32,
            Margin = new Thickness(4, 17, 4, 0),
            VerticalAlignment = VerticalAlignment.Top
        };
        AddHostingCell(grid, testButton, 6);
        var menuButton = new Button
        {
            Content = CreateCheckIcon(),
            Width = 34,
            MinWidth = 34,
            Height = 32,
            Padding = new Thickness(0),
            Margin = new Thickness(4, 17, 0, 0),
            VerticalAlignment = VerticalAlignment.Top,
            ToolTip = Translator.Shared().Translate(StringTable.DownloadMenu(), language)
        };
        AddHostingCell(grid, menuButton, 7);
        stack.Children.Add(grid);
        // The password box raises PasswordChanged rather than TextChanged, so it gets its own
        // handler. The checkbox needs both Checked and Unchecked to catch a change in either
        // direction.
        foreach (var textBox in new[] { controls.Name, controls.Host, controls.Port, controls.User }) textBox.TextChanged += controls.HandleChanged;
        controls.Password.PasswordChanged += controls.HandlePasswordChanged;
        controls.PassiveButton.Checked += controls.HandlePassiveChecked;
        controls.PassiveButton.Unchecked += controls.HandlePassiveUnchecked;
        testButton.Click += controls.HandleTest;
        menuButton.Click += controls.HandleMenu;
        // Appended as the row is built, so this record's position in profileRows equals the row's
        // index.
        profileRows.Add(new ProfileRowFields(controls.Profile, controls.Name, controls.Host, controls.Port, controls.User, controls.Password, controls.RootPath, oldModeCheck, controls.PassiveButton));
        var box = new Border { Child = stack, Background = new SolidColorBrush(Color.FromRgb(32, 36, 43)), BorderBrush = new SolidColorBrush(Color.FromRgb(52, 59, 70)), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(6), Padding = new Thickness(10), Margin = new Thickness(0, 0, 0, 6) };
        return box;
    }
    /// <summary>
    /// Adds one small button per server, labelled with its 1-based position (index 0 shows "1") and
    /// with the resolved display name as tooltip. Existing children of ServerButtons are not
    /// removed here.
    /// </summary>
    private void BuildServerButtons(IReadOnlyList<UpdateServerConfig> updateServers)
    {
        for (var index = 0; index < updateServers.Count; index++)
        {
            var state = new ServerButtonState { Owner = this, Index = index };
            var serverName = ResolveDisplayName(index, updateServers[index].DisplayName);
            var button = new Button
            {
                Content = (index + 1).ToString(),
                Width = 28,
                Height = 24,
                MinWidth = 28,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 6, 0),
                Background = new SolidColorBrush(Color.FromRgb(43, 48, 57)),
                BorderBrush = new SolidColorBrush(Color.FromRgb(82, 96, 112)),
                ToolTip = serverName
            };
            button.Click += state.HandleClick;
            ServerButtons.Children.Add(button);
        }
    }
    /// <summary>
    /// Any name edit in progress is committed before the server rows are rebuilt. Removing the
    /// index from collapsedServers is what makes BuildServerRow show that server's packages panel
    /// again. The row is then scrolled into view.
    /// </summary>
    private void ExpandServer(int index)
    {
        CommitDisplayNameEditing();
        collapsedServers.Remove(index);
        RebuildUpdateServers();
        BringPanelItemIntoView(index);
    }
    private void EnableOptionCheckBoxes()
    {
        // Returns early while either of these two checkboxes is null, leaving every option
        // untouched.
        if (AutoUpdateCheck == null || SilentInstallCheck == null) return;
        AutoUpdateCheck.IsEnabled = true;
        SilentInstallCheck.IsEnabled = true;
        RollbackCheck.IsEnabled = true;
        NotifyCheck.IsEnabled = true;
        // Runs after the four options are enabled, so the desktop shortcut option is reset last.
        ResetDesktopShortcutCheck();
    }
    /// <summary>
    /// The header grid holds the name (star column 0), the package grid (1), edit (2), reorder (3),
    /// collapse (4) and, for rows after the first, delete (5). Below the header sits the packages
    /// panel.
    /// </summary>
    private FrameworkElement BuildServerRow(int index, UpdateServerConfig config)
    {
        var controls = new ServerEditState { Owner = this, Index = index };
        Translator.Shared();
        var stack = new StackPanel();
        var grid = new Grid { Margin = new Thickness(0, 0, 0, 8) };
        grid.ColumnDefinitions.Add(new ColumnDefinition());
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        // The hidden editor keeps the trimmed stored name; a null name becomes an empty string.
        controls.NameEditor = new TextBox
        {
            Text = config.DisplayName?.Trim() ?? string.Empty,
            Visibility = Visibility.Collapsed
        };
        // An empty editor text falls back to the numbered default name from ResolveDisplayName.
        var serverName = ResolveDisplayName(controls.Index, controls.NameEditor.Text);
        controls.NameTextBlock = new TextBlock
        {
            Text = serverName,
            FontSize = 16,
            FontWeight = FontWeights.Bold,
            VerticalAlignment = VerticalAlignment.Center
        };
        grid.Children.Add(controls.NameTextBlock);
        // Whether packages start hidden comes only from collapsedServers, so a rebuild keeps each
        // server's collapsed state.
        controls.PackagesPanel = new StackPanel { Visibility = collapsedServers.Contains(controls.Index) ? Visibility.Collapsed : Visibility.Visible };
        controls.PackageRows = new StackPanel();
        controls.PackagePanel = new List<UpdatePackageRow>();
        var statusNames = GetAvailableUpdateStatusNames();
        // The host and port boxes are not placed in the header; they are handed only to the first
        // package row below.
        var host = new TextBox { Text = config.ServerIp, Tag = StringTable.Host(), Margin = new Thickness(0, 4, 8, 0) };
        // A port of zero or less is shown as empty text, not as "0".
        var port = new TextBox { Text = config.ServerPort > 0 ? config.ServerPort.ToString() : string.Empty, Tag = StringTable.Port(), Margin = new Thickness(0, 4, 8, 0) };
        var packageGrid = CreatePackageGrid(config, controls.PackagePanel, statusNames);
        Grid.SetColumn(packageGrid, 1);
        grid.Children.Add(packageGrid);
        var editNameButton = new Button { Content = CreateEditIcon(), Width = 34, Height = 32, MinWidth = 34, Padding = new Thickness(0), Margin = new Thickness(6, 0, 0, 0), Background = new SolidColorBrush(Color.FromRgb(43, 48, 57)), BorderBrush = new SolidColorBrush(Color.FromRgb(82, 96, 112)), ToolTip = Translator.Shared().Translate(StringTable.EditServerName(), language) };
        editNameButton.Click += controls.HandleEditName;
        Grid.SetColumn(editNameButton, 2);
        grid.Children.Add(editNameButton);
        // Reordering is offered only while versioned updates are enabled; otherwise the button is
        // collapsed.
        var reorderDown = new Button { Content = CreateReorderButtonIcon(), Width = 34, Height = 32, MinWidth = 34, Padding = new Thickness(0), Margin = new Thickness(6, 0, 0, 0), Background = new SolidColorBrush(Color.FromRgb(43, 48, 57)), BorderBrush = new SolidColorBrush(Color.FromRgb(82, 96, 112)), ToolTip = PickByLanguage(StringTable.MoveServerPosition1(), StringTable.MoveServerPosition2(), StringTable.MoveServerPosition3()), Visibility = IsVersionedUpdateEnabled() ? Visibility.Visible : Visibility.Collapsed };
        reorderDown.Click += controls.HandleServerOrderMenu;
        Grid.SetColumn(reorderDown, 3);
        grid.Children.Add(reorderDown);
        // The icon is chosen from the panel's current visibility, so it matches the expanded or
        // collapsed state the row starts in.
        controls.ToggleCollapse = new Button { Content = CreateCollapseButtonIcon(controls.PackagesPanel.Visibility != Visibility.Collapsed), Width = 34, Height = 32, MinWidth = 34, Padding = new Thickness(0), Margin = new Thickness(6, 0, 0, 0), Background = new SolidColorBrush(Color.FromRgb(43, 48, 57)), BorderBrush = new SolidColorBrush(Color.FromRgb(82, 96, 112)), ToolTip = PickByLanguage(StringTable.CollapseServer1(), StringTable.CollapseServer2(), StringTable.CollapseServer3()) };
        controls.ToggleCollapse.Click += controls.HandleToggleCollapse;
        Grid.SetColumn(controls.ToggleCollapse, 4);
        grid.Children.Add(controls.ToggleCollapse);
        // The first server (index 0) gets no delete button, so it cannot be removed from its own
        // row.
        if (controls.Index > 0)
        {
            var removeServerButton = new Button { Content = CreateCheckIcon(), Width = 34, Height = 32, MinWidth = 34, Padding = new Thickness(0), Margin = new Thickness(6, 0, 0, 0), Background = new SolidColorBrush(Color.FromRgb(43, 48, 57)), BorderBrush = new SolidColorBrush(Color.FromRgb(82, 96, 112)), ToolTip = PickByLanguage(StringTable.DeleteServer1(), StringTable.DeleteServer2(), StringTable.DeleteServer3()) };
            removeServerButton.Click += controls.HandleRemoveServer;
            Grid.SetColumn(removeServerButton, 5);
            grid.Children.Add(removeServerButton);
        }
        stack.Children.Add(grid);
        RefreshPackagePanel(controls.PackageRows);
        // With versioned updates off, only the first effective package is shown; for example,
        // three packages produce a single row.
        var packages = IsVersionedUpdateEnabled() ? config.GetEffectiveUpdatePackages() : config.GetEffectiveUpdatePackages().Take(1).ToList();
        for (var packageIndex = 0; packageIndex < packages.Count; packageIndex++)
        {
            // Only the first package row receives the server's host and port boxes; later rows get
            // null for both.
            AddPackageRow(controls.PackageRows, controls.PackagePanel, packages[packageIndex], packageIndex == 0 ? host : null, packageIndex == 0 ? port : null);
        }
        controls.PackagesPanel.Children.Add(controls.PackageRows);
        stack.Children.Add(controls.PackagesPanel);
        // Relies on CreatePackageGrid having stored a ComboBox in the grid's Tag; the cast throws
        // if Tag holds another type.
        var serverComboBox = (ComboBox)packageGrid.Tag;
        // The record ties this row's name editor, package rows, host, port and combo box together
        // by the row's position in serverItems.
        serverItems.Add(new ServerRowFields(controls.NameEditor, controls.PackagePanel, host, port, serverComboBox));
        var box = new Border { Child = stack, Background = new SolidColorBrush(Color.FromRgb(32, 36, 43)), BorderBrush = new SolidColorBrush(Color.FromRgb(52, 59, 70)), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(6), Padding = new Thickness(12), Margin = new Thickness(0, 0, 0, 8) };
        return box;
    }
    /// <summary>
    /// Draws a 14 by 14 white glyph: an outlined rectangle body, a wide bar across its top, a
    /// shorter bar above that, and two thin vertical strokes inside the body. It is used for the
    /// profile menu and server delete buttons.
    /// </summary>
    private static FrameworkElement CreateCheckIcon()
    {
        Canvas canvas = new Canvas { Width = 14, Height = 14 };
        Brush br = Brushes.White;
        var canRect = new Rectangle { Width = 8, Height = 9, Stroke = br, StrokeThickness = 1.4 };
        Canvas.SetLeft(canRect, 3);
        Canvas.SetTop(canRect, 4);
        canvas.Children.Add(canRect);
        canvas.Children.Add(new Line { X1 = 2, Y1 = 3, X2 = 12, Y2 = 3, Stroke = br, StrokeThickness = 1.4 });
        canvas.Children.Add(new Line { X1 = 5, Y1 = 1.5, X2 = 9, Y2 = 1.5, Stroke = br, StrokeThickness = 1.4 });
        canvas.Children.Add(new Line { X1 = 5.5, Y1 = 6, X2 = 5.5, Y2 = 11, Stroke = br, StrokeThickness = 1.0 });
        canvas.Children.Add(new Line { X1 = 8.5, Y1 = 6, X2 = 8.5, Y2 = 11, Stroke = br, StrokeThickness = 1.0 });
        return canvas;
    }
    /// <summary>
    /// Draws a 16 by 16 white glyph: a downward arrow from one path, a short diagonal stroke to its
    /// right, and a horizontal baseline near the bottom, with rounded caps on the two lines.
    /// </summary>
    private static FrameworkElement CreateEditIcon()
    {
        Canvas canvas = new Canvas { Width = 16, Height = 16 };
        Brush br = Brushes.White;
        canvas.Children.Add(new Path
        {
            Data = Geometry.Parse("M 6,1.5 L 6,11 M 3,8.5 L 6,11.5 L 9,8.5"),
            Stroke = br,
            StrokeThickness = 1.4,
            StrokeLineJoin = PenLineJoin.Round,
            Fill = Brushes.Transparent
        });
        canvas.Children.Add(new Line { X1 = 9.1, Y1 = 4, X2 = 12.3, Y2 = 7.2, Stroke = br, StrokeThickness = 1.4, StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round });
        canvas.Children.Add(new Line { X1 = 2.5, Y1 = 14.2, X2 = 13.5, Y2 = 14.2, Stroke = br, StrokeThickness = 1.2, StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round });
        return canvas;
    }
    /// <summary>
    /// A custom name that is not blank is returned trimmed. Otherwise the translated default label,
    /// the separator and the 1-based index are joined; for index 2 with a blank name, the result
    /// ends in "3".
    /// </summary>
    private string ResolveDisplayName(int index, string? customName)
    {
        if (!string.IsNullOrWhiteSpace(customName)) return customName.Trim();
        return $"{Translator.Shared().Translate(StringTable.DefaultServerName(), language)}{StringTable.ServerNameSeparator()}{index + 1}";
    }
}
