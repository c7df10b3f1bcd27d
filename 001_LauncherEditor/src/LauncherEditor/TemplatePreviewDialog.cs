/*
 * Lets the user page through template folders that sit beside a chosen template and shows a
 * preview image for each one. The constructor gathers sibling directories of the selected path
 * that hold a file matching a pattern, a supported image, or a supported image in one named
 * subfolder, sorted case-insensitively. Previous and Next wrap around the list, and each page
 * change rewrites CurrentPath. When OK is clicked, CurrentPath already names the template on
 * screen, and the caller reads it from there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using LauncherSupport;
using Localization;

namespace LauncherEditor
{
    public partial class TemplatePreviewDialog : Window
    {
        /// <summary>
        /// Never empty, because GetSiblingTemplateDirectories falls back to a one-item list. The
        /// modulo arithmetic and indexing below rely on that.
        /// </summary>
        private readonly List<string> _templatePaths;
        private readonly EditorLanguage _language;
        private int _currentIndex;
        private string? _selectedTemplatePath;

        public TemplatePreviewDialog(string selectedTemplatePath, EditorLanguage language)
        {
            InitializeComponent();
            _language = language;
            _templatePaths = GetSiblingTemplateDirectories(selectedTemplatePath);
            // IndexOf uses exact string equality. If the selected path is not in the list, for
            // example because it does not qualify or is written differently, -1 is clamped to the
            // first entry.
            _currentIndex = Math.Max(0, _templatePaths.IndexOf(selectedTemplatePath));
            CurrentPath = selectedTemplatePath;
            UpdateText();
            UpdatePage();
        }

        public string CurrentPath
        {
            // The null-forgiving operator holds because the constructor assigns a value before
            // anything reads it.
            get => _selectedTemplatePath!;
            private set => _selectedTemplatePath = value;
        }

        private void UpdateText()
        {
            Title = Translator.Shared().Translate(StringTable.mt(), _language);
            TitleText.Text = Translator.Shared().Translate(StringTable.mt(), _language);
            PreviousButton.Content = Translator.Shared().Translate(StringTable.mv(), _language);
            NextButton.Content = Translator.Shared().Translate(StringTable.mX(), _language);
            OkButton.Content = Translator.Shared().Translate(StringTable.my(), _language);
            NoPreviewText.Text = Translator.Shared().Translate(StringTable.Na(), _language);
        }

        private void UpdatePage()
        {
            // Keeps CurrentPath in step with the page shown, which overrides the value assigned in
            // the constructor.
            CurrentPath = _templatePaths[_currentIndex];
            string? previewPath = FindPreviewImage(CurrentPath);

            // Shows a one-based position: index 2 of 7 folders displays 3, then the separator,
            // then 7.
            PageCounterText.Text = $"{_currentIndex + 1}{StringTable.eB()}{_templatePaths.Count}";
            PathText.Text = CurrentPath;
            PreviewImage.Source = previewPath is null ? null : new BitmapImage(new Uri(previewPath));
            NoPreviewText.Visibility = previewPath is null ? Visibility.Visible : Visibility.Collapsed;

            // Navigation is disabled when there is only one folder, since wrapping would land on
            // the same page.
            PreviousButton.IsEnabled = _templatePaths.Count > 1;
            NextButton.IsEnabled = _templatePaths.Count > 1;
        }

        private void PreviousButton_Click(object sender, RoutedEventArgs e)
        {
            // Adding Count keeps the left operand non-negative before the modulo: at index 0 with
            // 5 folders, (0 - 1 + 5) % 5 = 4, the last page.
            _currentIndex = (_currentIndex - 1 + _templatePaths.Count) % _templatePaths.Count;
            UpdatePage();
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // From the last index, (Count - 1 + 1) % Count wraps to 0.
            _currentIndex = (_currentIndex + 1) % _templatePaths.Count;
            UpdatePage();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private static List<string> GetSiblingTemplateDirectories(string selectedTemplatePath)
        {
            // GetParent returns null for a root path, so only the selected path is offered.
            string? parent = Directory.GetParent(selectedTemplatePath)?.FullName;
            if (parent is null)
            {
                return [selectedTemplatePath];
            }

            // A directory qualifies on the first test that passes: a file matching the pattern, a
            // supported image directly inside it, or a supported image in the named subfolder.
            List<string> directories = Directory.GetDirectories(parent)
                .Where(dir =>
                    Directory.GetFiles(dir, StringTable.aiI()).Length > 0
                    || Directory.GetFiles(dir).Any(ImageFileFilter.IsSupportedImage)
                    || Directory.Exists(Path.Combine(dir, StringTable.Wz())) && Directory.GetFiles(Path.Combine(dir, StringTable.Wz())).Any(ImageFileFilter.IsSupportedImage))
                .OrderBy(dir => dir, StringComparer.CurrentCultureIgnoreCase)
                .ToList();

            return directories.Count == 0 ? [selectedTemplatePath] : directories;
        }

        /// <summary>
        /// Returns the first match in priority order: a supported image whose name contains a fixed
        /// substring, then any supported image in the named subfolder, then any supported image in
        /// the folder itself. It returns null when none exists.
        /// </summary>
        private static string? FindPreviewImage(string templatePath)
        {
            string? namedScreenshot = Directory.GetFiles(templatePath)
                .FirstOrDefault(path => ImageFileFilter.IsSupportedImage(path) && Path.GetFileNameWithoutExtension(path).Contains(StringTable.GetString4074(), StringComparison.OrdinalIgnoreCase));
            if (namedScreenshot is not null)
            {
                return namedScreenshot;
            }

            string toolsPath = Path.Combine(templatePath, StringTable.Wz());
            if (Directory.Exists(toolsPath))
            {
                string? toolScreenshot = Directory.GetFiles(toolsPath).FirstOrDefault(ImageFileFilter.IsSupportedImage);
                if (toolScreenshot is not null)
                {
                    return toolScreenshot;
                }
            }

            // Which image counts as first depends on the order Directory.GetFiles returns, and
            // that order is not guaranteed to be sorted.
            return Directory.GetFiles(templatePath).FirstOrDefault(ImageFileFilter.IsSupportedImage);
        }
    }
}
