/*
 * Builds the asset picker area of the main window: Begin clears AssetPanel, adds a heading row
 * with localized add-file and add-folder buttons, and returns an empty WrapPanel that callers fill
 * with image or file tiles. Each tile calls the supplied action with its own path when clicked.
 * The pick methods show open dialogs and return the selected paths, or an empty sequence when the
 * dialog is cancelled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace LauncherEditor;

public static class ContentPanelHelper
{
    /// <summary>
    /// Button labels come from the window's settings through T with the current language, so they
    /// reflect the language active when Begin runs. Tiles from any earlier call are discarded by
    /// the Clear.
    /// </summary>
    public static WrapPanel Begin(MainWindow window, string title, Action addFile, Action addFolder)
    {
        window.AssetPanel.Children.Clear();
        DockPanel head = new DockPanel { Margin = new Thickness(0, 0, 0, 10) };
        head.Children.Add(UiFactory.CreateHeading(title));
        StackPanel actions = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
        DockPanel.SetDock(actions, Dock.Right);
        actions.Children.Add(SmallButton(window.GetAppSettings().T("AddFile", window.GetCurrentLanguage()), addFile));
        actions.Children.Add(SmallButton(window.GetAppSettings().T("AddFolder", window.GetCurrentLanguage()), addFolder));
        head.Children.Add(actions);
        window.AssetPanel.Children.Add(head);
        WrapPanel panel = new WrapPanel { Margin = new Thickness(0, 0, 0, 0) };
        window.AssetPanel.Children.Add(panel);
        return panel;
    }

    public static void AddImageTile(WrapPanel panel, string path, Action<string> use)
    {
        Border tile = new Border
        {
            Width = 138,
            Height = 82,
            Margin = new Thickness(0, 0, 10, 10),
            Background = new SolidColorBrush(Color.FromRgb(28, 28, 30)),
            BorderBrush = new SolidColorBrush(Color.FromRgb(58, 58, 64)),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(4),
            Cursor = System.Windows.Input.Cursors.Hand
        };
        Grid grid = new Grid();
        // Uri needs an absolute path, as the pick methods below return; a relative path throws
        // here. UniformToFill crops the image so it covers the whole 138 by 82 tile.
        grid.Children.Add(new System.Windows.Controls.Image { Source = new BitmapImage(new Uri(path)), Stretch = Stretch.UniformToFill });
        // A semi-transparent black strip over the bottom of the image holds the file name, trimmed
        // with an ellipsis when it is wider than the tile.
        grid.Children.Add(new Border { Height = 22, VerticalAlignment = VerticalAlignment.Bottom, Background = new SolidColorBrush(Color.FromArgb(185, 0, 0, 0)), Child = new TextBlock { Text = Path.GetFileName(path), Foreground = Brushes.White, FontSize = 11, TextTrimming = TextTrimming.CharacterEllipsis, Margin = new Thickness(6, 3, 6, 0) } });
        tile.Child = grid;
        tile.MouseLeftButtonDown += (_, _) => use(path);
        panel.Children.Add(tile);
    }

    /// <summary>
    /// Text-only counterpart of AddImageTile, shorter at 54 pixels because there is no preview.
    /// </summary>
    public static void AddFileTile(WrapPanel panel, string path, Action<string> use)
    {
        Border tile = new Border
        {
            Width = 138,
            Height = 54,
            Margin = new Thickness(0, 0, 10, 10),
            Background = new SolidColorBrush(Color.FromRgb(28, 28, 30)),
            BorderBrush = new SolidColorBrush(Color.FromRgb(58, 58, 64)),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(4),
            Cursor = System.Windows.Input.Cursors.Hand,
            Child = new TextBlock { Text = Path.GetFileName(path), Foreground = Brushes.White, FontSize = 11, Margin = new Thickness(8), TextTrimming = TextTrimming.CharacterEllipsis, VerticalAlignment = VerticalAlignment.Center }
        };
        tile.MouseLeftButtonDown += (_, _) => use(path);
        panel.Children.Add(tile);
    }

    public static IEnumerable<string> PickImages(MainWindow window)
    {
        OpenFileDialog dialog = new OpenFileDialog { Title = window.GetAppSettings().T("SelectImageFile", window.GetCurrentLanguage()), Filter = window.GetAppSettings().T("ImageFileFilter", window.GetCurrentLanguage()), Multiselect = true };
        if (dialog.ShowDialog() != true)
        {
            return Array.Empty<string>();
        }
        // The Where is lazy, so IsSupportedImage runs when the caller enumerates; files the dialog
        // filter allowed but the check rejects are dropped.
        return dialog.FileNames.Where(ImageFilePicker.IsSupportedImage);
    }

    public static IEnumerable<string> PickImagesFromFolder(MainWindow window)
    {
        OpenFolderDialog dialog = new OpenFolderDialog { Title = window.GetAppSettings().T("OpenFolder", window.GetCurrentLanguage()) };
        if (dialog.ShowDialog() != true)
        {
            return Array.Empty<string>();
        }
        // Only the chosen folder's top level is scanned, not subfolders; results are sorted by
        // file name ignoring case and materialized into a list.
        return Directory.EnumerateFiles(dialog.FolderName)
            .Where(ImageFilePicker.IsSupportedImage)
            .OrderBy(Path.GetFileName, StringComparer.CurrentCultureIgnoreCase)
            .ToList();
    }

    public static IEnumerable<string> PickAudioFiles(MainWindow window)
    {
        OpenFileDialog dialog = new OpenFileDialog { Title = window.GetAppSettings().T("SelectSound", window.GetCurrentLanguage()), Filter = window.GetAppSettings().T("AudioFileFilter", window.GetCurrentLanguage()), Multiselect = true };
        // Unlike the image pickers, no extra check is applied: whatever the dialog filter allows
        // is returned unchanged.
        return dialog.ShowDialog() == true ? dialog.FileNames : Array.Empty<string>();
    }

    private static Button SmallButton(string text, Action click)
    {
        Button button = new Button { Content = text, Width = 112, Height = 30, Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(10, 0, 10, 0), Background = new SolidColorBrush(Color.FromRgb(45, 45, 48)), BorderBrush = new SolidColorBrush(Color.FromRgb(69, 69, 77)), Foreground = Brushes.White, FontWeight = FontWeights.SemiBold };
        button.Click += (_, _) => click();
        return button;
    }
}
