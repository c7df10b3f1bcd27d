/*
 * Builds the WPF panels for adding and editing sound elements on the launcher design surface.
 * ShowPanel reads its settings from new controls and passes them to AddSound. AddSound creates a
 * Border whose Tag is a LauncherElementData of type Sound, places and selects it, then opens
 * ShowEditPanel on it. In ShowEditPanel, each control writes into the captured data object and
 * reassigns element.Tag from CloneElementData, and toggle-related changes also rebuild the
 * border's preview. Each panel method clears ToolPanel or AssetPanel before building, and every
 * label is looked up in the app settings for the current language.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LauncherEditor
{
    public sealed class SoundTool
    {
        private readonly MainWindow _window;
        /// <summary>
        /// Paths picked through the asset panel's import button. Duplicates are rejected
        /// case-insensitively, so "A.wav" and "a.WAV" are kept once.
        /// </summary>
        private readonly List<string> _importedSounds = new();
        /// <summary>
        /// The wrap panel currently shown in AssetPanel. ShowAssetPanel replaces it, and the import
        /// handler renders into whichever instance is stored here.
        /// </summary>
        private WrapPanel row = new WrapPanel();

        public SoundTool(MainWindow window)
        {
            _window = window;
        }

        public void ShowPanel()
        {
            _window.ToolPanel.Children.Clear();
            _window.SetPropertyTitle(_window.GetAppSettings().T("AddSound", _window.GetCurrentLanguage()));

            TextBox pathBox = UiFactory.CreateTextBox("");
            Grid pathInput = CreateSoundPathInput(pathBox);

            ComboBox modeBox = UiFactory.CreateComboBox(240);
            modeBox.Items.Add(new ComboBoxItem { Content = _window.GetAppSettings().T("SoundBackground", _window.GetCurrentLanguage()), Tag = "Background" });
            modeBox.Items.Add(new ComboBoxItem { Content = _window.GetAppSettings().T("SoundClick", _window.GetCurrentLanguage()), Tag = "Click" });
            modeBox.SelectedIndex = 0;

            CheckBox autoPlayCheckBox = CreateEditorCheckBox(_window.GetAppSettings().T("SoundAutoPlay", _window.GetCurrentLanguage()), true);
            CheckBox loopCheckBox = CreateEditorCheckBox(_window.GetAppSettings().T("SoundLoop", _window.GetCurrentLanguage()), true);
            CheckBox showToggleCheckBox = CreateEditorCheckBox(_window.GetAppSettings().T("SoundShowToggle", _window.GetCurrentLanguage()), false);
            TextBox toggleTextBox = UiFactory.CreateTextBox(_window.GetAppSettings().T("SoundDefaultToggleText", _window.GetCurrentLanguage()));

            // The volume box starts at 1, the loudest value that ReadVolume lets through.
            TextBox volumeBox = UiFactory.CreateNumberBox(1);

            Button addButton = UiFactory.CreateButton(_window.GetAppSettings().T("AddSound", _window.GetCurrentLanguage()));
            // The control values are read when the button is clicked, not when the panel is built,
            // so later edits to the fields are included. Mode falls back to "Background" if no
            // item has a usable Tag.
            addButton.Click += (_, _) => AddSound(
                path: pathBox.Text,
                mode: ReadComboTag(modeBox, "Background"),
                autoPlay: autoPlayCheckBox.IsChecked == true,
                loop: loopCheckBox.IsChecked == true,
                showToggle: showToggleCheckBox.IsChecked == true,
                toggleText: toggleTextBox.Text,
                volume: ReadVolume(volumeBox.Text),
                left: 40,
                top: 40);

            _window.ToolPanel.Children.Add(UiFactory.CreateSection(
                _window.GetAppSettings().T("AddSound", _window.GetCurrentLanguage()),
                UiFactory.CreateCaption(_window.GetAppSettings().T("SoundFile", _window.GetCurrentLanguage())),
                pathInput,
                UiFactory.CreateCaption(_window.GetAppSettings().T("SoundMode", _window.GetCurrentLanguage())),
                modeBox,
                UiFactory.CreateCaption(_window.GetAppSettings().T("SoundToggleText", _window.GetCurrentLanguage())),
                toggleTextBox,
                UiFactory.CreateCaption(_window.GetAppSettings().T("SoundVolume", _window.GetCurrentLanguage())),
                volumeBox,
                CreateFieldBox(240, autoPlayCheckBox, loopCheckBox, showToggleCheckBox),
                addButton));
        }

        private void ShowAssetPanel()
        {
            // The header and tile row are rebuilt from scratch each time, so calling this again
            // does not stack duplicate headers.
            _window.AssetPanel.Children.Clear();

            var header = new DockPanel
            {
                Margin = new Thickness(0, 0, 0, 10)
            };
            header.Children.Add(UiFactory.CreateHeading(_window.GetAppSettings().T("AddSound", _window.GetCurrentLanguage())));

            var importButton = new Button
            {
                Content = _window.GetAppSettings().T("AddFile", _window.GetCurrentLanguage()),
                Width = 112,
                Height = 30,
                Margin = new Thickness(6, 0, 0, 0)
            };
            // Each picked file is added only if no entry matches it ignoring case. The tile row is
            // re-rendered from the whole list inside the loop.
            importButton.Click += (_, _) =>
            {
                IEnumerable<string> files = ContentPanelHelper.PickAudioFiles(_window);
                foreach (string file in files)
                {
                    if (!_importedSounds.Contains(file, StringComparer.OrdinalIgnoreCase))
                    {
                        _importedSounds.Add(file);
                    }

                    RenderSoundAssets(row);
                }
            };
            DockPanel.SetDock(importButton, Dock.Right);
            header.Children.Add(importButton);
            _window.AssetPanel.Children.Add(header);

            // A new panel is assigned to the field before rendering, so later imports draw into
            // the panel that is actually on screen.
            row = new WrapPanel();
            _window.AssetPanel.Children.Add(row);
            RenderSoundAssets(row);
        }

        private void RenderSoundAssets(WrapPanel panel)
        {
            panel.Children.Clear();
            // Paths are checked against disk at render time. Entries whose file has since been
            // deleted stay in the list but get no tile.
            IEnumerable<string> existingFiles = _importedSounds.Where(File.Exists);
            foreach (string file in existingFiles)
            {
                // Clicking a tile adds the sound with fixed defaults: background mode, autoplay
                // and loop on, no toggle, full volume.
                ContentPanelHelper.AddFileTile(panel, file, (selectedFile) => AddSound(selectedFile, "Background", autoPlay: true, loop: true, showToggle: false, toggleText: null, volume: 1, left: 40, top: 40));
            }
        }

        public void ShowEditPanel(FrameworkElement element)
        {
            // Returns silently for elements that are not sound elements, leaving the current tool
            // panel untouched.
            if (element.Tag is not LauncherElementData data || data.Type != LauncherElementType.Sound)
            {
                return;
            }

            _window.ToolPanel.Children.Clear();
            _window.SetPropertyTitle(_window.GetAppSettings().T("AddSound", _window.GetCurrentLanguage()));

            _window.ToolPanel.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("SoundFile", _window.GetCurrentLanguage())));
            TextBox pathBox = UiFactory.CreateTextBox(data.SoundPath ?? "");
            // Typing or picking a file writes the path into data on every change. Tag is then
            // replaced with the result of CloneElementData, so Tag is refreshed after each edit.
            pathBox.TextChanged += (_, _) =>
            {
                data.SoundPath = pathBox.Text;
                element.Tag = data.CloneElementData();
            };
            _window.ToolPanel.Children.Add(CreateSoundPathInput(pathBox));

            _window.ToolPanel.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("SoundMode", _window.GetCurrentLanguage())));
            ComboBox modeBox = UiFactory.CreateComboBox(240);
            modeBox.Items.Add(new ComboBoxItem { Content = _window.GetAppSettings().T("SoundBackground", _window.GetCurrentLanguage()), Tag = "Background" });
            modeBox.Items.Add(new ComboBoxItem { Content = _window.GetAppSettings().T("SoundClick", _window.GetCurrentLanguage()), Tag = "Click" });
            // A blank stored mode is shown as "Background". Unknown tags fall back to the first
            // item through SelectComboTag.
            SelectComboTag(modeBox, string.IsNullOrWhiteSpace(data.SoundMode) ? "Background" : data.SoundMode);

            modeBox.SelectionChanged += (_, _) =>
            {
                data.SoundMode = ReadComboTag(modeBox, "Background");
                element.Tag = data.CloneElementData();
            };

            _window.ToolPanel.Children.Add(modeBox);

            CheckBox autoPlayCheckBox = CreateEditorCheckBox(_window.GetAppSettings().T("SoundAutoPlay", _window.GetCurrentLanguage()), data.AutoPlaySound);
            autoPlayCheckBox.Checked += (_, _) => { data.AutoPlaySound = true; element.Tag = data.CloneElementData(); };
            autoPlayCheckBox.Unchecked += (_, _) => { data.AutoPlaySound = false; element.Tag = data.CloneElementData(); };
            _window.ToolPanel.Children.Add(autoPlayCheckBox);

            // Built inline rather than through CreateEditorCheckBox, so it has the same colour and
            // margin but no fixed width or left alignment.
            var loopCheckBox = new CheckBox
            {
                Content = _window.GetAppSettings().T("SoundLoop", _window.GetCurrentLanguage()),
                Foreground = Brushes.White,
                IsChecked = data.LoopSound,
                Margin = new Thickness(0, 4, 0, 8)
            };
            loopCheckBox.Checked += (_, _) => { data.LoopSound = true; element.Tag = data.CloneElementData(); };
            loopCheckBox.Unchecked += (_, _) => { data.LoopSound = false; element.Tag = data.CloneElementData(); };
            _window.ToolPanel.Children.Add(loopCheckBox);

            CheckBox showToggleCheckBox = CreateEditorCheckBox(_window.GetAppSettings().T("SoundShowToggle", _window.GetCurrentLanguage()), data.ShowSoundToggle);

            // The toggle flag changes both the preview content and the minimum width, so the
            // border is redrawn as well as the Tag updated.
            showToggleCheckBox.Checked += (_, _) =>
            {
                data.ShowSoundToggle = true;
                element.Tag = data.CloneElementData();
                RefreshSoundElementVisual(element, data);
            };

            showToggleCheckBox.Unchecked += (_, _) =>
            {
                data.ShowSoundToggle = false;
                element.Tag = data.CloneElementData();
                RefreshSoundElementVisual(element, data);
            };

            _window.ToolPanel.Children.Add(showToggleCheckBox);

            _window.ToolPanel.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("SoundToggleText", _window.GetCurrentLanguage())));
            // A blank stored text is displayed as the localized default, but data keeps its blank
            // value until the box is edited.
            TextBox toggleTextBox = UiFactory.CreateTextBox(string.IsNullOrWhiteSpace(data.SoundToggleText) ? _window.GetAppSettings().T("SoundDefaultToggleText", _window.GetCurrentLanguage()) : data.SoundToggleText);
            toggleTextBox.TextChanged += (_, _) =>
            {
                data.SoundToggleText = toggleTextBox.Text;
                element.Tag = data.CloneElementData();
                RefreshSoundElementVisual(element, data);
            };
            _window.ToolPanel.Children.Add(toggleTextBox);

            _window.ToolPanel.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("SoundVolume", _window.GetCurrentLanguage())));
            // A stored volume of 0 or below is displayed as 1.
            TextBox volumeBox = UiFactory.CreateNumberBox(data.Volume <= 0 ? 1 : data.Volume);
            volumeBox.TextChanged += (_, _) =>
            {
                // Unparseable input, such as a half-typed "0." in some cultures or "abc", leaves
                // the stored volume unchanged. Parsed values are clamped to 0..1, so 1.5 becomes 1
                // and -0.2 becomes 0.
                if (double.TryParse(volumeBox.Text, out double value))
                {
                    data.Volume = Math.Max(0, Math.Min(1, value));
                    element.Tag = data.CloneElementData();
                }
            };
            _window.ToolPanel.Children.Add(volumeBox);

            // Moves every control added above into a single titled section.
            WrapCurrentToolPanel(_window.GetAppSettings().T("AddSound", _window.GetCurrentLanguage()));
        }

        public void AddSound(
            string? path,
            string mode,
            bool autoPlay = true,
            bool loop = true,
            bool showToggle = false,
            string? toggleText = null,
            double volume = 1,
            double left = 40,
            double top = 40)
        {
            // The width depends on the toggle: 220 with the toggle, 180 without. The height is
            // fixed at 42. The position comes from CenterPosition for that size, not from the left
            // and top arguments.
            _window.EnsureLauncherArtboard();
            double width = showToggle ? 220 : 180;
            const double height = 42;
            (double x, double y) = _window.CenterPosition(width, height);

            var data = new LauncherElementData
            {
                Type = LauncherElementType.Sound,
                SoundPath = path,
                SoundMode = string.IsNullOrWhiteSpace(mode) ? "Background" : mode,
                AutoPlaySound = autoPlay,
                LoopSound = loop,
                ShowSoundToggle = showToggle,
                SoundToggleText = string.IsNullOrWhiteSpace(toggleText) ? _window.GetAppSettings().T("SoundDefaultToggleText", _window.GetCurrentLanguage()) : toggleText!.Trim(),
                Volume = Math.Max(0, Math.Min(1, volume)),
                X = x,
                Y = y,
                Width = width,
                Height = height
            };

            // A Transparent background, unlike a null one, makes the whole border area respond to
            // mouse hit testing in WPF.
            Border border = new Border
            {
                Background = Brushes.Transparent,
                BorderBrush = new SolidColorBrush(Color.FromRgb(94, 129, 244)),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(6),
                Tag = data
            };

            // The preview is built before the element is placed, so it has its content and size
            // when it first appears.
            RefreshSoundElementVisual(border, data);
            _window.PlaceNewElement(border, x, y, data.Width, data.Height);
            _window.AttachElementHandlers(border);
            _window.AddDesignElement(border);
            _window.SelectElement(border);

            // Runs last, so the tool panel ends up showing the editor for the newly added element.
            ShowEditPanel(border);
        }

        private string? PickSound()
        {
            var dialog = new OpenFileDialog
            {
                Title = _window.GetAppSettings().T("SelectSound", _window.GetCurrentLanguage()),
                Filter = _window.GetAppSettings().T("AudioFileFilter", _window.GetCurrentLanguage())
            };

            // Returns null when the dialog is cancelled or closed.
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        private Grid CreateSoundPathInput(TextBox pathBox)
        {
            Button pickButton = new Button
            {
                Content = "📁",
                ToolTip = _window.GetAppSettings().T("SelectSound", _window.GetCurrentLanguage()),
                Background = new SolidColorBrush(Color.FromRgb(14, 139, 216)),
                Foreground = Brushes.White,
                BorderBrush = new SolidColorBrush(Color.FromRgb(14, 139, 216)),
                FontSize = 14,
                FontWeight = FontWeights.SemiBold
            };
            pickButton.Click += (_, _) =>
            {
                string? selected = PickSound();
                if (!string.IsNullOrWhiteSpace(selected))
                {
                    // Only a non-blank selection overwrites the box. In the edit panel, setting
                    // Text raises TextChanged, which stores the path in data.
                    pathBox.Text = selected!;
                }
            };

            return UiFactory.CreateTextWithButtonRow(pathBox, pickButton, 240, 38);
        }

        /// <summary>
        /// Shared look for the editor's check boxes: white text, a 240 width and left alignment, so
        /// they line up in the 240-wide field column.
        /// </summary>
        private static CheckBox CreateEditorCheckBox(string text, bool isChecked)
        {
            return new CheckBox
            {
                Content = text,
                Foreground = Brushes.White,
                IsChecked = isChecked,
                Margin = new Thickness(0, 4, 0, 8),
                Width = 240,
                HorizontalAlignment = HorizontalAlignment.Left,
            };
        }

        private static StackPanel CreateFieldBox(double width, params UIElement[] children)
        {
            StackPanel box = new StackPanel
            {
                Width = width,
                Margin = new Thickness(0, 18, 14, 12),
            };

            foreach (UIElement child in children)
            {
                box.Children.Add(child);
            }

            return box;
        }

        /// <summary>
        /// The children are copied to an array before Clear, because a WPF element can have only
        /// one parent. Once detached, they can be passed into the new section.
        /// </summary>
        private void WrapCurrentToolPanel(string title)
        {
            UIElement[] children = _window.ToolPanel.Children.Cast<UIElement>().ToArray();
            _window.ToolPanel.Children.Clear();
            _window.ToolPanel.Children.Add(UiFactory.CreateSection(title, children));
        }

        /// <summary>
        /// Returns 1 for text that cannot be parsed and otherwise clamps to 0..1. For example,
        /// "0.4" gives 0.4 and "3" gives 1.
        /// </summary>
        private static double ReadVolume(string value)
        {
            if (!double.TryParse(value, out double volume))
            {
                return 1;
            }

            return Math.Max(0, Math.Min(1, volume));
        }

        private static string ReadComboTag(ComboBox comboBox, string fallback)
        {
            // Returns the fallback when nothing is selected, when the selection is not a
            // ComboBoxItem, or when its Tag is null.
            return comboBox.SelectedItem is ComboBoxItem item ? item.Tag?.ToString() ?? fallback : fallback;
        }

        private static void SelectComboTag(ComboBox comboBox, string selected)
        {
            foreach (object? item in comboBox.Items)
            {
                // Tags are compared ignoring case, so a stored "click" still selects the "Click"
                // item.
                if (item is ComboBoxItem comboItem && string.Equals(comboItem.Tag?.ToString(), selected, StringComparison.OrdinalIgnoreCase))
                {
                    comboBox.SelectedItem = comboItem;
                    return;
                }
            }

            // With no match, the first item is selected, or none when the box is empty.
            comboBox.SelectedIndex = comboBox.Items.Count > 0 ? 0 : -1;
        }

        private void RefreshSoundElementVisual(FrameworkElement element, LauncherElementData data)
        {
            // Only Border elements get a preview. Other element types are left as they are.
            if (element is not Border border)
            {
                return;
            }

            // The stored width is used, raised to a minimum of 180 with the toggle or 150 without
            // it. A 180-wide element whose toggle is later switched on stays 180, not the 220 that
            // AddSound gives new toggle elements.
            border.Width = data.ShowSoundToggle ? Math.Max(180, data.Width) : Math.Max(150, data.Width);
            border.Height = 42;

            FrameworkElement visual;

            if (data.ShowSoundToggle)
            {
                // The preview check box is not hit-testable, so clicks pass through to the border
                // instead of ticking the preview.
                visual = new CheckBox
                {
                    Content = string.IsNullOrWhiteSpace(data.SoundToggleText) ? _window.GetAppSettings().T("SoundDefaultToggleText", _window.GetCurrentLanguage()) : data.SoundToggleText,
                    Foreground = Brushes.White,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(12, 0, 12, 0),
                    IsHitTestVisible = false
                };
            }
            else
            {
                TextBlock hiddenBlock = new TextBlock
                {
                    Text = _window.GetAppSettings().T("SoundPlaceholderHidden", _window.GetCurrentLanguage()),
                    Foreground = Brushes.White,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };

                visual = hiddenBlock;
            }

            // Replacing Child discards the previous preview, so repeated refreshes do not pile up
            // content.
            border.Child = visual;
        }
    }
}
