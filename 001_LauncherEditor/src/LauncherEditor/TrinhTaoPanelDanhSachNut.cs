/*
 * Builds a clickable list of the buttons and button groups on the design canvas, found by their
 * LauncherElementData tag. Each row shows a live, scaled thumbnail of the element, its text and
 * its translated role. The row for selectedElement gets a blue border. Clicking a row calls
 * MainWindow.SelectElement with that row's element. The returned section holds either the rows or
 * a description saying the list is empty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LauncherEditor
{
    internal sealed class TrinhTaoPanelDanhSachNut
    {
        private readonly MainWindow _window;
        private readonly BoXuLyVaiTroNut _boXuLyVaiTro;

        public TrinhTaoPanelDanhSachNut(MainWindow window, BoXuLyVaiTroNut boXuLyVaiTro)
        {
            _window = window;
            _boXuLyVaiTro = boXuLyVaiTro;
        }

        public Border Tao(FrameworkElement? selectedElement = null)
        {
            // Only direct children of the canvas are scanned, in child order, which also becomes
            // the row order.
            var buttons = _window.GetDesignCanvas().Children.OfType<FrameworkElement>()
                .Where(child => child.Tag is LauncherElementData data &&
                    (data.Type == LauncherElementType.Button || data.Type == LauncherElementType.ButtonGroup))
                .ToList();

            // With no buttons, the section holds just a description text instead of an empty
            // panel.
            if (buttons.Count == 0)
            {
                return UiFactory.CreateSection(_window.GetAppSettings().T("ButtonListSection", _window.GetCurrentLanguage()),
                    UiFactory.CreateDescription(_window.GetAppSettings().T("ButtonListEmpty", _window.GetCurrentLanguage())));
            }

            WrapPanel panel = new WrapPanel
            {
                Width = 240,
                Orientation = System.Windows.Controls.Orientation.Vertical
            };

            foreach (FrameworkElement button in buttons)
            {
                // Repeats the tag check from the filter to bind data in this scope; every listed
                // element passes it.
                if (button.Tag is not LauncherElementData data)
                {
                    continue;
                }

                // The highlight uses reference identity: only the exact selectedElement object
                // gets the blue border, and a null selection leaves every row grey.
                var row = new Border
                {
                    Width = 240,
                    Height = 58,
                    Margin = new Thickness(0, 0, 0, 8),
                    Padding = new Thickness(6),
                    BorderBrush = ReferenceEquals(selectedElement, button)
                        ? new SolidColorBrush(Color.FromRgb(42, 142, 215))
                        : new SolidColorBrush(Color.FromRgb(63, 63, 70)),
                    BorderThickness = new Thickness(1),
                    Background = new SolidColorBrush(Color.FromRgb(27, 27, 28)),
                    Cursor = Cursors.Hand
                };

                var grid = new Grid();
                // The inner width is 240 minus 12 of padding and 2 of border, which gives 226. The
                // fixed 72 column holds the 64-wide thumbnail, leaving 154 for the text column.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(72) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                // A VisualBrush paints the canvas element itself, so the thumbnail mirrors its
                // current look; Uniform keeps its aspect ratio inside 64×40.
                var thumb = new Border
                {
                    Width = 64,
                    Height = 40,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    BorderBrush = new SolidColorBrush(Color.FromRgb(78, 78, 84)),
                    BorderThickness = new Thickness(1),
                    Background = new System.Windows.Media.VisualBrush(button)
                    {
                        Stretch = System.Windows.Media.Stretch.Uniform
                    }
                };
                grid.Children.Add(thumb);

                var meta = new StackPanel
                {
                    VerticalAlignment = VerticalAlignment.Center
                };
                // Blank or whitespace-only text falls back to the translation of the bare
                // ButtonRole key.
                meta.Children.Add(new TextBlock
                {
                    Text = string.IsNullOrWhiteSpace(data.Text) ? _window.GetAppSettings().T("ButtonRole", _window.GetCurrentLanguage()) : data.Text,
                    Foreground = Brushes.White,
                    FontWeight = FontWeights.SemiBold,
                    TextTrimming = TextTrimming.CharacterEllipsis
                });
                // The key is ButtonRole followed by whatever ChuanHoaVaiTro returns for the role
                // and action, so each normalised role needs its own translation key.
                meta.Children.Add(new TextBlock
                {
                    Text = _window.GetAppSettings().T("ButtonRole" + _boXuLyVaiTro.ChuanHoaVaiTro(data.ButtonRole, data.ButtonAction), _window.GetCurrentLanguage()),
                    Foreground = new SolidColorBrush(Color.FromRgb(175, 175, 175)),
                    FontSize = 11,
                    TextTrimming = TextTrimming.CharacterEllipsis
                });

                Grid.SetColumn(meta, 1);
                grid.Children.Add(meta);

                row.Child = grid;
                // Each foreach iteration has its own button variable, so each handler selects its
                // own row's element.
                row.MouseLeftButtonUp += (_, _) => _window.SelectElement(button);

                panel.Children.Add(row);
            }

            return UiFactory.CreateSection(_window.GetAppSettings().T("ButtonListSection", _window.GetCurrentLanguage()), panel);
        }
    }
}
