/*
 * Builds the editor's styled WPF controls in code and holds the color math behind its color
 * picker. Factory methods return new controls with fixed sizes (mostly 240 wide), margins and
 * colors. CreateSection restyles each child it wraps through ApplyDefaultLayout, and the row
 * helpers resize the controls handed to them, so sizes a caller sets before passing a control in
 * can be overwritten. Number and color text is read back with invariant-culture parsing and
 * BrushConverter. CreateColorPickerRow opens ChonMauDialog through PickColor, and the HSV helpers
 * convert between Color values and hue, saturation and brightness for the picker's gradients and
 * sliders.
 */
global using UiFactory = Launcher.ControlFactory;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LauncherEditor;
using Localization;
using System;

namespace Launcher
{
    public static class ControlFactory
    {
        /// <summary>
        /// Shared width constant; the methods below write the literal 240 rather than reading it,
        /// so changing this value alone resizes nothing.
        /// </summary>
        public const double DefaultWidth = 240;
        public static TextBlock CreateHeading(string text) => new() { Text = text, FontSize = 15, FontWeight = System.Windows.FontWeights.Bold, Margin = new Thickness(0, 0, 0, 12) };

        /// <summary>
        /// Stacks the children in a 240-wide panel inside a rounded, bordered box, then overlays
        /// the title on that box's top edge. Each child goes through ApplyDefaultLayout first, so
        /// its width, alignment and margin are overwritten.
        /// </summary>
        public static Border CreateSection(string title, params UIElement[] children)
        {
            var rc = new StackPanel { Width = 240, Margin = new Thickness(10, 18, 10, 12) };
            foreach (var child in children)
            {
                ApplyDefaultLayout(child);
                rc.Children.Add(child);
            }
            var bw = new Border
            {
                BorderBrush = new SolidColorBrush(Color.FromRgb(37, 120, 190)),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(7),
                Background = new SolidColorBrush(Color.FromRgb(27, 31, 36)),
                Margin = new Thickness(0, 10, 0, 14),
                Child = rc
            };
            // Both borders share the grid's single cell; the title border is added second, so it
            // draws on top of the frame.
            var grid = new Grid();
            grid.Children.Add(bw);
            var ch = grid.Children;
            // Top-aligned with a -1 top margin while the frame starts 10 lower, so the title's
            // background covers the frame line behind it and the title sits in a gap of the
            // outline.
            Border bw2 = new()
            {
                Background = new SolidColorBrush(Color.FromRgb(32, 32, 34)),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(12, -1, 12, 0),
                Padding = new Thickness(12, 0, 12, 2),
                Child = new TextBlock
                {
                    Text = title,
                    Foreground = new SolidColorBrush(Color.FromRgb(230, 242, 255)),
                    FontSize = 13,
                    FontWeight = System.Windows.FontWeights.Bold,
                    HorizontalAlignment = HorizontalAlignment.Center
                }
            };
            ch.Add(bw2);
            // The returned outer Border only wraps the grid and adds no styling of its own.
            Border border = new()
            {
                Child = grid
            };
            return border;
        }

        /// <summary>
        /// Forces section layout on known control types: each listed type gets width 240 and left
        /// alignment, and some also a fixed height and margin. Types not listed, such as Border,
        /// pass through unchanged. CheckBox does not derive from Button, so it reaches its own
        /// case.
        /// </summary>
        private static void ApplyDefaultLayout(UIElement element)
        {
            switch (element)
            {
                case TextBox textBox:
                    textBox.Width = 240;
                    textBox.Height = 28;
                    textBox.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    textBox.Margin = new Thickness(0, 0, 0, 10);
                    break;
                case ComboBox comboBox:
                    comboBox.Width = 240;
                    comboBox.Height = 28;
                    comboBox.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    comboBox.Margin = new Thickness(0, 0, 0, 10);
                    break;
                case Button button:
                    button.Width = 240;
                    button.MaxWidth = 240;
                    button.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    button.Margin = new Thickness(0, 6, 0, 10);
                    break;
                case Grid grid:
                    grid.Width = 240;
                    grid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    break;
                case StackPanel stackPanel:
                    stackPanel.Width = 240;
                    stackPanel.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    // Children of a horizontal StackPanel are styled recursively but keep their
                    // own width, since 240 each would overflow the 240-wide row. A child with no
                    // width set keeps NaN and sizes itself.
                    if (stackPanel.Orientation == Orientation.Horizontal)
                    {
                        foreach (object child in stackPanel.Children)
                        {
                            if (child is FrameworkElement childElement)
                            {
                                double childWidth = childElement.Width;
                                ApplyDefaultLayout(childElement);
                                childElement.Width = childWidth;
                            }
                        }
                    }

                    break;
                case TextBlock textBlock:
                    textBlock.Width = 240;
                    textBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    break;
                case Slider slider:
                    slider.Width = 240;
                    slider.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    slider.Margin = new Thickness(0, 0, 0, 10);
                    break;
                case CheckBox checkBox:
                    checkBox.Width = 240;
                    checkBox.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    checkBox.Margin = new Thickness(0, 2, 0, 10);
                    break;
            }
        }

        /// <summary>
        /// Caption above content in a vertical panel; the right margin of 14 spaces out rows placed
        /// side by side.
        /// </summary>
        public static StackPanel CreateLabeledRow(string label, UIElement content, double width = 240)
        {
            var panel = new StackPanel
            {
                Width = width,
                Margin = new Thickness(0, 0, 14, 12)
            };
            panel.Children.Add(CreateCaption(label));
            panel.Children.Add(content);
            return panel;
        }

        public static TextBlock CreateCaption(string text) => new()
        {
            Text = text,
            Foreground = new SolidColorBrush(Color.FromRgb(175, 175, 175)),
            FontSize = 12,
            FontWeight = System.Windows.FontWeights.SemiBold,
            Margin = new Thickness(0, 4, 0, 4)
        };

        public static TextBlock CreateDescription(string text) => new()
        {
            Text = text,
            Foreground = new SolidColorBrush(Color.FromRgb(175, 175, 175)),
            TextWrapping = TextWrapping.Wrap,
            Margin = new Thickness(0, 0, 0, 12)
        };

        /// <summary>
        /// White field with dark text, 28 high and 240 wide; CreateTextWithButtonRow later replaces
        /// its width and margin.
        /// </summary>
        public static TextBox CreateTextBox(string text = "")
        {
            var textBox = new TextBox
            {
                Text = text
            };
            textBox.Height = 28;
            textBox.Width = 240;
            textBox.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            textBox.Margin = new Thickness(0, 0, 0, 10);
            textBox.Padding = new Thickness(5, 0, 5, 0);
            textBox.Background = System.Windows.Media.Brushes.White;
            textBox.Foreground = System.Windows.Media.Brushes.Black;
            textBox.BorderBrush = new SolidColorBrush(Color.FromRgb(90, 100, 112));
            textBox.BorderThickness = new Thickness(1);
            return textBox;
        }

        /// <summary>
        /// Formats with the StringTable.Et() format and invariant culture, matching the invariant
        /// parsing in ParseDoubleOrDefault so the value round-trips whatever the user's locale.
        /// </summary>
        public static TextBox CreateNumberBox(double value) => CreateTextBox(value.ToString(StringTable.Et(), System.Globalization.CultureInfo.InvariantCulture));

        public static Button CreateButton(string text)
        {
            var button = new Button
            {
                Content = text
            };
            button.Height = 30;
            button.Width = 240;
            button.MinWidth = 0;
            button.MaxWidth = 240;
            button.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            button.Margin = new Thickness(0, 6, 0, 10);
            button.Background = new SolidColorBrush(Color.FromRgb(14, 139, 216));
            button.BorderBrush = new SolidColorBrush(Color.FromRgb(14, 139, 216));
            button.Foreground = System.Windows.Media.Brushes.White;
            button.FontWeight = System.Windows.FontWeights.SemiBold;
            button.Padding = new Thickness(10, 0, 10, 0);
            return button;
        }

        public static ComboBox CreateComboBox(double width = 240)
        {
            var comboBox = new ComboBox
            {
                Width = width,
                Height = 28,
                MaxDropDownHeight = 220,
                Foreground = System.Windows.Media.Brushes.Black,
                Background = System.Windows.Media.Brushes.White,
                Margin = new Thickness(0, 0, 0, 10),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left
            };
            // The attached property shows a vertical scroll bar in the drop-down only when the
            // items exceed the 220 height cap.
            comboBox.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            return comboBox;
        }

        /// <summary>
        /// Places the given text box and button side by side and resizes both. The columns are
        /// star, an 8 gap and buttonWidth; with the defaults the text box gets 240 - 8 - 68 = 164.
        /// </summary>
        public static Grid CreateTextWithButtonRow(TextBox textBox, Button button, double width = 240, double buttonWidth = 68)
        {
            var grid = new Grid
            {
                Width = width,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Margin = new Thickness(0, 6, 0, 12)
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(8)
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(buttonWidth)
            });
            // NaN clears any fixed width, such as the 240 from CreateTextBox, so the box stretches
            // to fill the star column.
            textBox.Width = double.NaN;
            textBox.Margin = new Thickness(0);
            textBox.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            Grid.SetColumn(textBox, 0);
            grid.Children.Add(textBox);
            button.Width = buttonWidth;
            button.MinWidth = 0;
            button.MaxWidth = buttonWidth;
            button.Height = 28;
            button.Margin = new Thickness(0);
            button.Padding = new Thickness(8, 0, 8, 0);
            Grid.SetColumn(button, 2);
            grid.Children.Add(button);
            return grid;
        }

        /// <summary>
        /// Shows the color as a swatch with its text on a full-width button; clicking opens the
        /// picker dialog.
        /// </summary>
        public static Grid CreateColorPickerRow(string label, string color, Action<string> colorChanged)
        {
            var grid = new Grid
            {
                Width = 240,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Margin = new Thickness(0, 0, 0, 0)
            };
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = GridLength.Auto
            });
            Button button = new()
            {
                Content = CreateColorSwatchLabel(color),
                Height = 28,
                Width = 240,
                Margin = new Thickness(0, 6, 0, 0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Background = new SolidColorBrush(Color.FromRgb(27, 27, 28)),
                BorderBrush = new SolidColorBrush(Color.FromRgb(63, 63, 70)),
                Foreground = System.Windows.Media.Brushes.White
            };
            // The handler captures the color parameter and overwrites it after each pick, so the
            // next dialog opens on the last chosen color. A cancel or blank result changes nothing
            // and skips colorChanged.
            button.Click += delegate
            {
                string text = PickColor(button, color);
                if (!string.IsNullOrWhiteSpace(text))
                {
                    color = text;
                    button.Content = CreateColorSwatchLabel(color);
                    colorChanged(text);
                }
            };
            grid.Children.Add(button);
            return grid;
        }

        /// <summary>
        /// NumberStyles.Float accepts a sign, decimal point, exponent and surrounding spaces but no
        /// group separators: "1.5e2" gives 150, while "1,5" fails and returns defaultValue.
        /// </summary>
        public static double ParseDoubleOrDefault(TextBox textBox, double defaultValue)
        {
            if (!double.TryParse(textBox.Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double result))
            {
                return defaultValue;
            }

            return result;
        }

        /// <summary>
        /// Any exception from BrushConverter, such as one for unrecognized color text, yields
        /// fallback instead of propagating.
        /// </summary>
        public static Brush TryParseBrush(string text, Brush fallback)
        {
            try
            {
                var brushConverter = new BrushConverter();
                return (Brush)brushConverter.ConvertFromString(text);
            }
            catch
            {
                return fallback;
            }
        }

        /// <summary>
        /// Returns a color only for text that converts to a SolidColorBrush; other brush kinds and
        /// failed conversions give null.
        /// </summary>
        internal static Color? ParseColor(string text)
        {
            try
            {
                var brushConverter = new BrushConverter();
                Brush? brush = (Brush?)brushConverter.ConvertFromString(text);
                if (brush is SolidColorBrush solidColorBrush)
                {
                    return solidColorBrush.Color;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the dialog's selected text, or null when ShowDialog returns false or null. The
        /// owner's window is both the dialog owner and, if it is MainWindow, the source of the
        /// language.
        /// </summary>
        private static string? PickColor(FrameworkElement owner, string currentColor)
        {
            LauncherEditor.MainWindow mainWindow = Window.GetWindow(owner) as LauncherEditor.MainWindow;
            // With no MainWindow above the owner, the language falls back to
            // EditorLanguage.Vietnamese.
            EditorLanguage value = ((mainWindow == null) ? EditorLanguage.Vietnamese : mainWindow.GetCurrentLanguage());
            LauncherEditor.ChonMauDialog chonMauDialog = new(currentColor, value)
            {
                Owner = Window.GetWindow(owner)
            };
            if (chonMauDialog.ShowDialog() != true)
            {
                return null;
            }
            return chonMauDialog.GetSelectedHex();
        }

        /// <summary>
        /// Appends a caption, slider and value row to panel and returns the slider so the caller
        /// can read or set it. The slider snaps to whole steps from 0 to 255.
        /// </summary>
        internal static Slider CreateSliderRow(Panel panel, string label, byte initialValue, Action<double> valueChanged)
        {
            var grid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 8)
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(26)
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(42)
            });
            TextBlock textBlock = CreateCaption(label);
            textBlock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            grid.Children.Add(textBlock);
            Slider slider = new()
            {
                Minimum = 0.0,
                Maximum = 255.0,
                Value = initialValue,
                TickFrequency = 1.0,
                IsSnapToTickEnabled = true,
                Margin = new Thickness(8, 0, 8, 0)
            };
            Grid.SetColumn(slider, 1);
            grid.Children.Add(slider);
            TextBlock valueText = new()
            {
                Text = ((int)initialValue).ToString(System.Globalization.CultureInfo.InvariantCulture),
                Foreground = System.Windows.Media.Brushes.White,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
            Grid.SetColumn(valueText, 2);
            grid.Children.Add(valueText);
            // Attached after Value is initialized, so initialValue does not fire the callback; any
            // later change, including one set in code, updates the number shown and calls
            // valueChanged.
            slider.ValueChanged += delegate
            {
                valueText.Text = ((int)slider.Value).ToString(System.Globalization.CultureInfo.InvariantCulture);
                valueChanged(slider.Value);
            };
            panel.Children.Add(grid);
            return slider;
        }

        /// <summary>
        /// Horizontal rainbow across the width: position x from 0 to 1 shows hue x * 360, with
        /// stops about every sixth and red at both ends so the strip wraps around.
        /// </summary>
        internal static Brush CreateHueBrush()
        {
            GradientStopCollection gradientStopCollection = [];
            gradientStopCollection.Add(new GradientStop(System.Windows.Media.Colors.Red, 0.0));
            gradientStopCollection.Add(new GradientStop(System.Windows.Media.Colors.Yellow, 0.17));
            gradientStopCollection.Add(new GradientStop(System.Windows.Media.Colors.Lime, 0.33));
            gradientStopCollection.Add(new GradientStop(System.Windows.Media.Colors.Cyan, 0.5));
            gradientStopCollection.Add(new GradientStop(System.Windows.Media.Colors.Blue, 0.67));
            gradientStopCollection.Add(new GradientStop(System.Windows.Media.Colors.Magenta, 0.83));
            gradientStopCollection.Add(new GradientStop(System.Windows.Media.Colors.Red, 1.0));
            GradientStopCollection stops = gradientStopCollection;
            return new LinearGradientBrush(stops, new Point(0.0, 0.0), new Point(1.0, 0.0));
        }

        /// <summary>
        /// Two layers over a unit square stretched to fill the target: white to the full hue from
        /// left to right (saturation rising), then transparent to black from top to bottom
        /// (brightness falling).
        /// </summary>
        internal static Brush CreateSaturationValueBrush(double hue)
        {
            Color color = HsvToColor(hue, 1.0, 1.0);
            DrawingGroup drawingGroup = new();
            drawingGroup.Children.Add(new GeometryDrawing(new LinearGradientBrush(System.Windows.Media.Colors.White, color, new Point(0.0, 0.0), new Point(1.0, 0.0)), null, new RectangleGeometry(new Rect(0.0, 0.0, 1.0, 1.0))));
            drawingGroup.Children.Add(new GeometryDrawing(new LinearGradientBrush(Color.FromArgb(0, 0, 0, 0), System.Windows.Media.Colors.Black, new Point(0.0, 0.0), new Point(0.0, 1.0)), null, new RectangleGeometry(new Rect(0.0, 0.0, 1.0, 1.0))));
            return new DrawingBrush(drawingGroup)
            {
                Stretch = Stretch.Fill
            };
        }

        /// <summary>
        /// Hue is wrapped into [0, 360), so -30 becomes 330, and the other inputs are clamped to
        /// [0, 1]. Example: hue 210, s 1, v 1 gives chroma 1, secondary 1 * (1 - |3.5 % 2 - 1|) =
        /// 0.5 and offset 0; 210 falls in the 180 to 240 sector, giving (0, 0.5, 1), which rounds
        /// to RGB (0, 128, 255).
        /// </summary>
        internal static Color HsvToColor(double hue, double saturation, double value)
        {
            hue = (hue % 360.0 + 360.0) % 360.0;
            saturation = Math.Clamp(saturation, 0.0, 1.0);
            value = Math.Clamp(value, 0.0, 1.0);
            double chroma = value * saturation;
            double secondary = chroma * (1.0 - Math.Abs((hue / 60.0) % 2.0 - 1.0));
            double offset = value - chroma;
            // The nested conditionals test the sector bounds 60, 120, 180, 240 and 300 in turn;
            // each sector puts chroma and secondary on different channels.
            var rgb = ((!(hue < 60.0)) ? ((hue >= 120.0) ? ((!(hue < 180.0)) ? ((!(hue < 240.0)) ? ((!(hue < 300.0)) ? new ValueTuple<double, double, double>(chroma, 0.0, secondary) : new ValueTuple<double, double, double>(secondary, 0.0, chroma)) : new ValueTuple<double, double, double>(0.0, secondary, chroma)) : new ValueTuple<double, double, double>(0.0, chroma, secondary)) : new ValueTuple<double, double, double>(secondary, chroma, 0.0)) : new ValueTuple<double, double, double>(chroma, secondary, 0.0));
            double red = rgb.Item1;
            double green = rgb.Item2;
            double blue = rgb.Item3;
            return Color.FromRgb((byte)Math.Round((red + offset) * 255.0), (byte)Math.Round((green + offset) * 255.0), (byte)Math.Round((blue + offset) * 255.0));
        }

        /// <summary>
        /// Returns hue in [0, 360); grays, where all channels are equal, return 0.
        /// </summary>
        internal static double GetHue(Color color)
        {
            double red = (double)(int)color.R / 255.0;
            double green = (double)(int)color.G / 255.0;
            double blue = (double)(int)color.B / 255.0;
            double max = Math.Max(red, Math.Max(green, blue));
            double min = Math.Min(red, Math.Min(green, blue));
            double delta = max - min;
            if (delta == 0.0)
            {
                return 0.0;
            }
            // When red is the max, C# % keeps the sign of its left operand, so blue above green
            // gives a negative hue: (255, 0, 128) yields about -30.1, which becomes 329.9 below.
            double hue = ((!(max == red)) ? ((!(max == green)) ? (60.0 * ((red - green) / delta + 4.0)) : (60.0 * ((blue - red) / delta + 2.0))) : (60.0 * (((green - blue) / delta) % 6.0)));
            if (!(hue < 0.0))
            {
                return hue;
            }
            return hue + 360.0;
        }

        internal static double GetSaturation(Color color)
        {
            double red = (double)(int)color.R / 255;
            double green = (double)(int)color.G / 255;
            double blue = (double)(int)color.B / 255;
            double max = Math.Max(red, Math.Max(green, blue));
            // Black has no max channel to divide by and counts as fully unsaturated.
            if (max == 0.0)
            {
                return 0.0;
            }

            return (max - Math.Min(red, Math.Min(green, blue))) / max;
        }

        /// <summary>
        /// The largest channel as a fraction, e.g. (51, 204, 102) gives 0.8.
        /// </summary>
        internal static double GetBrightness(Color color)
        {
            double red = (double)(int)color.R / 255;
            double green = (double)(int)color.G / 255;
            double blue = (double)(int)color.B / 255;
            return Math.Max(red, Math.Max(green, blue));
        }

        /// <summary>
        /// Concatenates the StringTable.aKm() prefix with R, G and B, each formatted with
        /// StringTable.Y().
        /// </summary>
        internal static string ToHex(Color color) => $"{StringTable.aKm()}{color.R.ToString(StringTable.Y())}{color.G.ToString(StringTable.Y())}{color.B.ToString(StringTable.Y())}";

        /// <summary>
        /// Swatch plus text for the color picker button; text that BrushConverter rejects shows a
        /// white swatch, and long text is cut with an ellipsis.
        /// </summary>
        internal static UIElement CreateColorSwatchLabel(string color)
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(18)
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            grid.Children.Add(new Border
            {
                Width = 12,
                Height = 12,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Margin = new Thickness(4, 0, 6, 0),
                BorderBrush = new SolidColorBrush(Color.FromRgb(78, 78, 84)),
                BorderThickness = new Thickness(1),
                Background = TryParseBrush(color, System.Windows.Media.Brushes.White)
            });
            TextBlock textBlock = new()
            {
                Text = color,
                Foreground = System.Windows.Media.Brushes.White,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            Grid.SetColumn(textBlock, 1);
            grid.Children.Add(textBlock);
            return grid;
        }
    }
}
