using System.Windows;
using System.Windows.Controls;
using Launcher;
using LauncherSupport;

namespace LauncherEditor;

/// <summary>
/// The update file builder: a list of tasks, each a local folder and the servers it is published
/// to. Building lists each folder, uploads the files and the encrypted list to the servers'
/// hosting, then signs the list the launcher will download. Config is the settings afterwards.
/// </summary>
public sealed class UpdateFileBuilderDialog : Window
{
    private readonly EditorLanguage language;
    /// <summary>
    /// This is the caller's own object, not a copy, so adding, removing or editing tasks changes
    /// the caller's settings even if the dialog is closed without building.
    /// </summary>
    private readonly UpdateConfigData working;
    private readonly StackPanel taskPanel = new() { Margin = new Thickness(10) };
    private readonly TextBlock statusText = new() { Margin = new Thickness(10, 0, 10, 0), VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap };

    /// <summary>
    /// Config is set only when a build finishes without an exception; it stays null if the dialog
    /// is closed first or the first build fails.
    /// </summary>
    public UpdateConfigData? Config { get; private set; }

    public UpdateFileBuilderDialog(EditorLanguage language, UpdateConfigData config)
    {
        this.language = language;
        working = config ?? new UpdateConfigData();
        // Making sure the task list exists lets the handlers below add, count and index it without
        // null checks.
        working.UpdateBuildTasks ??= new List<UpdateBuildTaskConfig>();
        Title = T("UpdateBuildServerMode");
        Width = 680;
        Height = 540;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;

        var add = new Button { Content = T("UpdateBuildAddTask"), Padding = new Thickness(10, 4, 10, 4), Margin = new Thickness(4) };
        add.Click += (_, _) =>
        {
            working.UpdateBuildTasks.Add(new UpdateBuildTaskConfig { LocalFolderPath = working.DefaultUpdateBuildLocalFolderPath ?? string.Empty });
            RenderTasks();
        };
        var build = new Button { Content = T("UpdateBuildUploadHosting"), Padding = new Thickness(10, 4, 10, 4), Margin = new Thickness(4) };
        // Every exception from the build is caught inside BuildAsync, since this handler is async
        // void and has no caller to receive one.
        build.Click += async (_, _) => await BuildAsync(build);
        var close = new Button { Content = T("Close"), Padding = new Thickness(10, 4, 10, 4), Margin = new Thickness(4) };
        close.Click += (_, _) => Close();

        var buttons = new DockPanel { Margin = new Thickness(6) };
        var right = new StackPanel { Orientation = Orientation.Horizontal };
        right.Children.Add(build);
        right.Children.Add(close);
        DockPanel.SetDock(add, Dock.Left);
        DockPanel.SetDock(right, Dock.Right);
        buttons.Children.Add(add);
        buttons.Children.Add(right);
        buttons.Children.Add(statusText);

        var root = new DockPanel();
        DockPanel.SetDock(buttons, Dock.Bottom);
        root.Children.Add(buttons);
        root.Children.Add(new ScrollViewer { Content = taskPanel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
        Content = root;
        RenderTasks();
    }

    private string T(string key) => Lang.Instance.T(key, language);

    private void RenderTasks()
    {
        // The panel is rebuilt from scratch after each add or remove, so the group titles renumber
        // from 1 and every handler is bound to a task that is still in the list.
        taskPanel.Children.Clear();
        List<UpdateServerConfig> servers = working.GetEffectiveUpdateServers();
        for (int i = 0; i < working.UpdateBuildTasks.Count; i++)
        {
            UpdateBuildTaskConfig task = working.UpdateBuildTasks[i];
            var body = new StackPanel { Margin = new Thickness(6) };

            body.Children.Add(new TextBlock { Text = T("UpdateBuildLocalFolder") });
            var folderRow = new DockPanel { Margin = new Thickness(0, 2, 0, 6) };
            var folderBox = new TextBox { Text = task.LocalFolderPath ?? string.Empty };
            folderBox.TextChanged += (_, _) => task.LocalFolderPath = folderBox.Text;
            var browse = new Button { Content = T("SelectFolder"), Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(8, 2, 8, 2) };
            browse.Click += (_, _) =>
            {
                var dialog = new Microsoft.Win32.OpenFolderDialog();
                if (dialog.ShowDialog(this) == true) folderBox.Text = dialog.FolderName;
            };
            DockPanel.SetDock(browse, Dock.Right);
            folderRow.Children.Add(browse);
            folderRow.Children.Add(folderBox);
            body.Children.Add(folderRow);

            body.Children.Add(new TextBlock { Text = T("UpdateBuildSelectServerInTask") });
            var serverRow = new WrapPanel { Margin = new Thickness(0, 2, 0, 6) };
            for (int s = 0; s < servers.Count; s++)
            {
                // The for variable s is shared by all iterations, so each handler keeps its own
                // copy; capturing s directly would give every box the final value of s.
                int index = s;
                string name = string.IsNullOrWhiteSpace(servers[s].DisplayName) ? (s + 1).ToString() : servers[s].DisplayName;
                // ServerIndexes are positions in GetEffectiveUpdateServers, so reordering servers
                // changes which server a task targets. A server without a resolvable FTP is
                // disabled but keeps its checked state.
                var check = new CheckBox { Content = name, Margin = new Thickness(0, 0, 12, 0), IsChecked = task.ServerIndexes.Contains(index), IsEnabled = UpdateListBuilder.ResolveFtp(working, servers[s]) != null };
                // Checking first keeps an index from being stored twice.
                check.Checked += (_, _) => { if (!task.ServerIndexes.Contains(index)) task.ServerIndexes.Add(index); };
                check.Unchecked += (_, _) => task.ServerIndexes.Remove(index);
                serverRow.Children.Add(check);
            }
            if (servers.Count == 0) serverRow.Children.Add(new TextBlock { Text = T("UpdateBuildNoFtpServers") });
            body.Children.Add(serverRow);

            var clean = new CheckBox { Content = T("UpdateBuildCleanRemoteBeforeUpload"), IsChecked = task.CleanRemoteBeforeUpload };
            clean.Click += (_, _) => task.CleanRemoteBeforeUpload = clean.IsChecked == true;
            body.Children.Add(clean);

            var remove = new Button { Content = T("UpdateBuildRemoveTask"), HorizontalAlignment = HorizontalAlignment.Right, Padding = new Thickness(8, 2, 8, 2) };
            remove.Click += (_, _) =>
            {
                working.UpdateBuildTasks.Remove(task);
                RenderTasks();
            };
            body.Children.Add(remove);
            taskPanel.Children.Add(new GroupBox { Header = string.Format(T("UpdateBuildTaskTitle"), i + 1), Content = body, Margin = new Thickness(0, 0, 0, 8) });
        }
    }

    private async Task BuildAsync(Button build)
    {
        if (working.UpdateBuildTasks.Count == 0)
        {
            MessageBox.Show(this, T("UpdateBuildNoServerTask"), Title);
            return;
        }
        // No upload starts unless every task lists at least one server.
        if (working.UpdateBuildTasks.Any(task => task.Clone().ServerIndexes.Count == 0))
        {
            MessageBox.Show(this, T("UpdateBuildSelectServer"), Title);
            return;
        }

        // The button stays disabled until finally, so a second click cannot start a build
        // alongside the running one.
        build.IsEnabled = false;
        statusText.Text = T("Uploading");
        try
        {
            // The copy taken on the UI thread fixes which tasks run, so the background loop never
            // enumerates the list that Add and Remove change.
            List<UpdateBuildTaskConfig> tasks = working.UpdateBuildTasks.ToList();
            // Tasks run in list order. The first exception stops the rest, and uploads already
            // done stay on the servers. Signing runs only after every task succeeds, and Config is
            // left unchanged on failure.
            Config = await Task.Run(() =>
            {
                foreach (UpdateBuildTaskConfig task in tasks)
                    UpdateListBuilder.BuildAndUpload(working, task);
                // The launcher refuses a list whose bytes do not match this signature.
                return ManifestSigner.WithManifestSignature(working);
            });
            statusText.Text = T("UpdateBuildUploadComplete");
        }
        catch (Exception ex)
        {
            // Clears the uploading text, so only the error box reports the failure.
            statusText.Text = string.Empty;
            MessageBox.Show(this, ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            build.IsEnabled = true;
        }
    }
}
