/*
 * Shows a searchable, paged list of installed font families in the window's property area and
 * writes the chosen family into the selected element's data. Show builds the section for one
 * element. Typing in the search box runs Render, which clears the list and calls RenderPage from
 * the start, while the load-more button calls RenderPage to append the next twenty matches.
 * _renderedCount records how far into the filtered list the panel has gone, so it must be reset
 * whenever the filter changes. Clicking a font button records undo state, updates the data,
 * applies it to the live control through ApplyTag and moves the highlight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LauncherSupport;
using LauncherEditor;
using Launcher;
using Localization;

namespace LauncherEditor
{
    public sealed class TextFontPanel
    {
        /// <summary>
        /// Number of font buttons added per RenderPage call.
        /// </summary>
        private const int PageSize = 20;

        private readonly MainWindow _window;
        private readonly List<string> _fonts;

        /// <summary>
        /// Kept across Show calls, so reopening the panel prefills the search box with the previous
        /// text and filters by it.
        /// </summary>
        private string _searchText = string.Empty;
        /// <summary>
        /// Count of filtered fonts already shown; RenderPage skips this many before taking the next
        /// page.
        /// </summary>
        private int _renderedCount;

        private WrapPanel? _fontListPanel;
        private Button? _loadMoreButton;
        private TextBlock? _emptyHintText;

        public TextFontPanel(MainWindow window)
        {
            _window = window;
            // Family names are read and sorted only once, culture-aware and ignoring case, when
            // the panel is constructed.
            _fonts = Fonts.SystemFontFamilies
                .Select(family => family.Source)
                .OrderBy(family => family, StringComparer.CurrentCultureIgnoreCase)
                .ToList();
        }

        public void Show(FrameworkElement frameworkElement)
        {
            // Elements whose Tag is not LauncherElementData are ignored, and the current panel
            // contents stay in place.
            if (frameworkElement.Tag is not LauncherElementData data)
            {
                return;
            }

            // The whole layer stack is replaced and the count is reset, so a previous element's
            // buttons never carry over into this list.
            _window.GetLayerStack().Children.Clear();
            _window.SetPropertyTitle(_window.GetAppSettings().A(StringTable.Ld(), _window.GetCurrentLanguage()));
            _renderedCount = 0;

            var searchInputBox = ControlFactory.CreateTextBox(_searchText);
            searchInputBox.ToolTip = _window.GetAppSettings().A(StringTable.adY(), _window.GetCurrentLanguage());
            // Each edit trims the text and restarts the list from its first page.
            searchInputBox.TextChanged += (_, _) =>
            {
                _searchText = searchInputBox.Text?.Trim() ?? string.Empty;
                Render(frameworkElement, data);
            };

            _fontListPanel = new WrapPanel
            {
                Width = 240
            };

            _emptyHintText = ControlFactory.CreateDescription(_window.GetAppSettings().A(StringTable.aEA(), _window.GetCurrentLanguage()));
            _emptyHintText.Visibility = Visibility.Collapsed;

            _loadMoreButton = ControlFactory.CreateButton(_window.GetAppSettings().A(StringTable.aEC(), _window.GetCurrentLanguage()));
            // The button and the search handler both capture this element and its data, so they
            // keep targeting that element.
            _loadMoreButton.Click += (_, _) => RenderPage(frameworkElement, data);

            _window.GetLayerStack().Children.Add(ControlFactory.CreateSection(
                _window.GetAppSettings().A(StringTable.Ld(), _window.GetCurrentLanguage()),
                new UIElement[]
                {
                    ControlFactory.CreateDescription(_window.GetAppSettings().A(StringTable.adU(), _window.GetCurrentLanguage())),
                    ControlFactory.CreateCaption(_window.GetAppSettings().A(StringTable.adW(), _window.GetCurrentLanguage())),
                    searchInputBox,
                    _fontListPanel,
                    _emptyHintText,
                    _loadMoreButton
                }));

            RenderPage(frameworkElement, data);
            searchInputBox.Focus();
        }

        /// <summary>
        /// Resetting the count before clearing makes RenderPage start at the first match instead of
        /// continuing from the old offset.
        /// </summary>
        private void Render(FrameworkElement frameworkElement, LauncherElementData data)
        {
            _renderedCount = 0;
            _fontListPanel?.Children.Clear();
            RenderPage(frameworkElement, data);
        }

        private void RenderPage(FrameworkElement frameworkElement, LauncherElementData data)
        {
            if (_fontListPanel is null)
            {
                return;
            }

            // The filter is re-evaluated on every page, so paging always follows the current
            // search result.
            var filteredFonts = GetFilteredFonts();
            // With 45 matches, the first call adds matches 0 to 19 and the second adds 20 to 39.
            // The third adds the last 5, after which the count equals 45 and the button is hidden.
            var pageFonts = filteredFonts.Skip(_renderedCount).Take(PageSize).ToList();
            foreach (var font in pageFonts)
            {
                _fontListPanel.Children.Add(BuildFontButton(frameworkElement, data, font));
            }

            _renderedCount += pageFonts.Count;

            if (_loadMoreButton is not null)
            {
                _loadMoreButton.Visibility = _renderedCount >= filteredFonts.Count ? Visibility.Collapsed : Visibility.Visible;
            }

            if (_emptyHintText is not null)
            {
                // The hint shows only when the search matches nothing, independently of the
                // load-more state.
                _emptyHintText.Visibility = filteredFonts.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private List<string> GetFilteredFonts()
        {
            // A blank or whitespace-only search returns the full sorted list itself; the shown
            // callers only read from it.
            if (string.IsNullOrWhiteSpace(_searchText))
            {
                return _fonts;
            }

            // Matching is a substring test that ignores case under the current culture, so part of
            // a name finds it at any position.
            return _fonts.Where(f => f.Contains(_searchText, StringComparison.CurrentCultureIgnoreCase)).ToList();
        }

        private Button BuildFontButton(FrameworkElement frameworkElement, LauncherElementData data, string fontName)
        {
            var button = new Button
            {
                Width = 240,
                Height = 58,
                Margin = new Thickness(0, 0, 0, 6),
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                Padding = new Thickness(10, 4, 10, 4),
                Background = string.Equals(data.FontFamily, fontName, StringComparison.OrdinalIgnoreCase)
                    ? new SolidColorBrush(Color.FromRgb(70, 55, 105))
                    : new SolidColorBrush(Color.FromRgb(32, 35, 40)),
                BorderBrush = new SolidColorBrush(Color.FromRgb(70, 76, 86))
            };

            var panel = new StackPanel
            {
                ClipToBounds = true
            };

            panel.Children.Add(new TextBlock
            {
                Text = fontName,
                FontFamily = new FontFamily(StringTable.Cl()),
                Foreground = Brushes.White,
                FontSize = 13,
                FontWeight = FontWeights.SemiBold,
                TextTrimming = TextTrimming.CharacterEllipsis,
                MaxHeight = 18,
                ClipToBounds = true
            });

            // The sample TextBlock sits inside a Border, so the name TextBlock is the only direct
            // TextBlock child that MarkSelectedFont reads.
            panel.Children.Add(new Border
            {
                Height = 24,
                ClipToBounds = true,
                Child = new TextBlock
                {
                    Text = _window.GetAppSettings().A(StringTable.aEE(), _window.GetCurrentLanguage()),
                    FontFamily = new FontFamily(fontName),
                    Foreground = new SolidColorBrush(Color.FromRgb(190, 194, 205)),
                    FontSize = 13,
                    LineHeight = 16,
                    TextTrimming = TextTrimming.CharacterEllipsis,
                    VerticalAlignment = VerticalAlignment.Center,
                    ClipToBounds = true
                }
            });

            button.Content = panel;

            button.Click += (_, _) =>
            {
                // Undo state is pushed before FontFamily changes. The control is then updated and
                // refreshed, and the highlight moves to this button.
                _window.PushUndoState();
                data.FontFamily = fontName;
                ApplyTag(frameworkElement, data);
                _window.RefreshElement(frameworkElement);
                MarkSelectedFont(fontName);
            };

            return button;
        }

        private void MarkSelectedFont(string selectedFontName)
        {
            if (_fontListPanel is null)
            {
                return;
            }

            foreach (var button in _fontListPanel.Children.OfType<Button>())
            {
                // The font name comes from the first TextBlock in the button's StackPanel. A
                // button without one gets an empty name and matches only an empty selection.
                var selectedName = (button.Content as StackPanel)?
                    .Children
                    .OfType<TextBlock>()
                    .FirstOrDefault()?
                    .Text ?? string.Empty;

                button.Background = string.Equals(selectedName, selectedFontName, StringComparison.OrdinalIgnoreCase)
                    ? new SolidColorBrush(Color.FromRgb(70, 55, 105))
                    : new SolidColorBrush(Color.FromRgb(32, 35, 40));
            }
        }

        /// <summary>
        /// Chooses how to apply the new font by element kind, checking in this order: a ComboBox
        /// inside a Border when ButtonKind equals BV(), a TextBox, a Label, Checkbox or
        /// ProgressBar, and finally any other Border. The first match wins, and anything else is
        /// left unchanged.
        /// </summary>
        private static void ApplyTag(FrameworkElement frameworkElement, LauncherElementData data)
        {
            if (string.Equals(data.ButtonKind, StringTable.BV(), StringComparison.OrdinalIgnoreCase)
                && frameworkElement is Border buttonBorder
                && buttonBorder.Child is ComboBox buttonCombo)
            {
                // A blank family falls back to Cl() and a size of zero or less falls back to 14.
                // The Tag then receives the result of CloneElementData.
                buttonCombo.FontFamily = new FontFamily(string.IsNullOrWhiteSpace(data.FontFamily) ? StringTable.Cl() : data.FontFamily);
                buttonCombo.FontSize = data.FontSize <= 0 ? 14 : data.FontSize;
                buttonBorder.Tag = LauncherElementDataExtensions.CloneElementData(data);
                return;
            }

            if (frameworkElement is TextBox inputBox)
            {
                inputBox.FontFamily = new FontFamily(string.IsNullOrWhiteSpace(data.FontFamily) ? StringTable.Cl() : data.FontFamily);
                inputBox.FontSize = data.FontSize <= 0 ? 14 : data.FontSize;
                inputBox.Tag = LauncherElementDataExtensions.CloneElementData(data);
                return;
            }

            if (data.Type is LauncherElementType.Label or LauncherElementType.Checkbox or LauncherElementType.ProgressBar)
            {
                // These element types are passed with their data to
                // ElementSynchronizer.ReplaceElement instead of having properties set here.
                ElementSynchronizer.ReplaceElement(frameworkElement, data);
                return;
            }

            if (frameworkElement is Border border)
            {
                // Other Border elements are passed to BlurEffectApplier.Apply with the updated
                // data.
                BlurEffectApplier.Apply(border, data);
            }
        }
    }
}
