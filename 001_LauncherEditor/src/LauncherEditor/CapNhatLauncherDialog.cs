using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace LauncherEditor;

/// <summary>
/// Edits the launcher-update window (UpdateConfigData.CauHinhCapNhatLauncher) and the launcher's
/// public update URL on a copy of the config; Preview shows CapNhatLauncherDemoWindow, Export
/// writes the updater beside a chosen folder, Save returns the copy as Config.
/// </summary>
public sealed class CapNhatLauncherDialog : Window
{
    private readonly EditorLanguage language;
    private readonly UpdateConfigData working;
    private readonly CauHinhCapNhatLauncherData data;
    private readonly StackPanel fields = new() { Margin = new Thickness(10) };

    public UpdateConfigData Config => working;

    public CapNhatLauncherDialog(UpdateConfigData config, EditorLanguage language)
    {
        this.language = language;
        working = (config ?? new UpdateConfigData()).Clone();
        working.CauHinhCapNhatLauncher ??= new CauHinhCapNhatLauncherData();
        data = working.CauHinhCapNhatLauncher;
        Title = T("LauncherUpdaterBuilder");
        Width = 560;
        Height = 720;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;

        AddText("LauncherUpdaterRemoteUrl", working.LauncherExeUploadPath, value => working.LauncherExeUploadPath = value);
        AddText("LauncherUpdaterFileName", data.TenFileXuat, value => data.TenFileXuat = value);
        AddText("LauncherUpdaterWindowTitle", data.TieuDeCuaSo, value => data.TieuDeCuaSo = value);
        AddCheck("LauncherUpdaterShowTitleBar", data.HienTitleBar, value => data.HienTitleBar = value);
        AddNumber("LauncherUpdaterWindowWidth", data.ChieuRongCuaSo, value => data.ChieuRongCuaSo = value);
        AddNumber("LauncherUpdaterWindowHeight", data.ChieuCaoCuaSo, value => data.ChieuCaoCuaSo = value);
        AddFile("LauncherUpdaterIcon", data.IconPath, value => data.IconPath = value);
        AddFile("LauncherUpdaterExeIcon", data.ExeIconPath, value => data.ExeIconPath = value);
        AddFile("LauncherUpdaterBackgroundImage", data.AnhNenPath, value => data.AnhNenPath = value);
        AddText("LauncherUpdaterStatusText", data.NoiDungCapNhat, value => data.NoiDungCapNhat = value);
        AddText("LauncherUpdaterStatusFont", data.NoiDungFont, value => data.NoiDungFont = value);
        AddNumber("LauncherUpdaterStatusFontSize", data.NoiDungFontSize, value => data.NoiDungFontSize = value);
        AddText("LauncherUpdaterStatusTextColor", data.NoiDungMauText, value => data.NoiDungMauText = value);
        AddCheck("LauncherUpdaterShowProgressBar", data.HienThanhTai, value => data.HienThanhTai = value);
        AddCheck("LauncherUpdaterShowPercent", data.HienPhanTramTai, value => data.HienPhanTramTai = value);
        AddChoice("LauncherUpdaterProgressStyle", data.KieuThanhTai, value => data.KieuThanhTai = value,
            (LauncherDefaults.ProgressStyleColor, "LauncherUpdaterProgressStyleColor"), (LauncherDefaults.ProgressStyleImage, "LauncherUpdaterProgressStyleImage"));
        AddChoice("LauncherUpdaterEffect", data.HieuUngThanhTai, value => data.HieuUngThanhTai = value,
            ("None", "LauncherUpdaterEffectNone"), (LauncherDefaults.EffectGlow, "LauncherUpdaterEffectGlow"), (LauncherDefaults.EffectPulse, "LauncherUpdaterEffectPulse"),
            (LauncherDefaults.EffectStripes, "LauncherUpdaterEffectStripe"), (LauncherDefaults.EffectGradientMove, "LauncherUpdaterEffectWave"), (LauncherDefaults.EffectParticles, "LauncherUpdaterEffectSpark"));
        AddNumber("LauncherUpdaterProgressWidth", data.ChieuRongThanhTai, value => data.ChieuRongThanhTai = value);
        AddNumber("LauncherUpdaterProgressHeight", data.ChieuCaoThanhTai, value => data.ChieuCaoThanhTai = value);
        AddNumber("LauncherUpdaterCornerRadius", data.BoGocThanhTai, value => data.BoGocThanhTai = value);
        AddText("LauncherUpdaterFillColorButton", data.MauTienTrinh, value => data.MauTienTrinh = value);
        AddText("LauncherUpdaterProgressTrackColor", data.MauNenThanhTai, value => data.MauNenThanhTai = value);
        AddCheck("LauncherUpdaterShowBorder", data.HienBorderThanhTai, value => data.HienBorderThanhTai = value);
        AddText("LauncherUpdaterBorderColor", data.MauBorderThanhTai, value => data.MauBorderThanhTai = value);
        AddFile("LauncherUpdaterTrackImage", data.AnhNenTrackPath, value => data.AnhNenTrackPath = value);
        AddFile("LauncherUpdaterFillImage", data.AnhTienTrinhPath, value => data.AnhTienTrinhPath = value);

        var preview = new Button { Content = T("LauncherUpdaterPreviewButton"), Padding = new Thickness(10, 4, 10, 4), Margin = new Thickness(4) };
        preview.Click += (_, _) =>
        {
            var demo = new CapNhatLauncherDemoWindow(language) { Owner = this };
            demo.ApplyLauncherData(data, data.TenFileXuat);
            demo.ShowDialog();
        };
        var export = new Button { Content = T("LauncherUpdaterExportButton"), Padding = new Thickness(10, 4, 10, 4), Margin = new Thickness(4) };
        export.Click += (_, _) => ExportUpdater();
        var save = new Button { Content = T("LauncherUpdaterCloseButton"), Padding = new Thickness(10, 4, 10, 4), Margin = new Thickness(4), IsDefault = true };
        save.Click += (_, _) => DialogResult = true;

        var buttons = new WrapPanel { Margin = new Thickness(6), HorizontalAlignment = HorizontalAlignment.Right };
        buttons.Children.Add(preview);
        buttons.Children.Add(export);
        buttons.Children.Add(save);
        var root = new DockPanel();
        DockPanel.SetDock(buttons, Dock.Bottom);
        root.Children.Add(buttons);
        root.Children.Add(new ScrollViewer { Content = fields, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
        Content = root;
    }

    private void ExportUpdater()
    {
        var folder = new OpenFolderDialog { Title = T("LauncherUpdaterExportButton") };
        if (folder.ShowDialog(this) != true)
        {
            return;
        }
        try
        {
            var result = new LauncherUpdaterExporter().Export(folder.FolderName, working, language);
            working.MuExeLocalPath = result.GetOutputPath();
            MessageBox.Show(this, result.GetOutputPath(), Title, MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidDataException)
        {
            LauncherLogService.Error("Xuat updater that bai.", ex);
            MessageBox.Show(this, ex.Message, T("LauncherUpdaterErrorTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void AddText(string key, string value, Action<string> changed)
    {
        var box = new TextBox { Text = value ?? string.Empty };
        box.TextChanged += (_, _) => changed(box.Text.Trim());
        AddRow(key, box);
    }

    private void AddNumber(string key, double value, Action<double> changed)
    {
        var box = new TextBox { Text = value.ToString(CultureInfo.InvariantCulture) };
        box.TextChanged += (_, _) =>
        {
            if (double.TryParse(box.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
            {
                changed(number);
            }
        };
        AddRow(key, box);
    }

    private void AddCheck(string key, bool value, Action<bool> changed)
    {
        var check = new CheckBox { Content = T(key), IsChecked = value, Margin = new Thickness(0, 4, 0, 4) };
        check.Click += (_, _) => changed(check.IsChecked == true);
        fields.Children.Add(check);
    }

    private void AddFile(string key, string value, Action<string> changed)
    {
        var box = new TextBox { Text = value ?? string.Empty };
        box.TextChanged += (_, _) => changed(box.Text.Trim());
        var browse = new Button { Content = "...", Width = 32, Margin = new Thickness(4, 0, 0, 0) };
        browse.Click += (_, _) =>
        {
            var dialog = new OpenFileDialog { Title = T(key) };
            if (dialog.ShowDialog(this) == true)
            {
                box.Text = dialog.FileName;
            }
        };
        var row = new DockPanel();
        DockPanel.SetDock(browse, Dock.Right);
        row.Children.Add(browse);
        row.Children.Add(box);
        AddRow(key, row);
    }

    private void AddChoice(string key, string value, Action<string> changed, params (string Value, string Key)[] options)
    {
        var box = new ComboBox();
        foreach (var option in options)
        {
            box.Items.Add(new ComboBoxItem { Content = T(option.Key), Tag = option.Value, IsSelected = string.Equals(option.Value, value, StringComparison.OrdinalIgnoreCase) });
        }
        if (box.SelectedIndex < 0)
        {
            box.SelectedIndex = 0;
        }
        box.SelectionChanged += (_, _) => changed((string)((ComboBoxItem)box.SelectedItem).Tag);
        AddRow(key, box);
    }

    private void AddRow(string key, UIElement input)
    {
        fields.Children.Add(new TextBlock { Text = T(key), Margin = new Thickness(0, 6, 0, 2) });
        fields.Children.Add(input);
    }

    private string T(string key) => Lang.Instance.T(key, language);
}
