/*
 * Lets the user add website boxes to the launcher design canvas and edit them. ShowPanel puts a
 * URL box and an add button in the tool panel. A click calls AddWebsite, which builds a bordered
 * box with a text label, registers it with the window, selects it and opens ShowEditPanel. In the
 * edit panel, each text box's TextChanged handler writes straight to the element's Tag data, its
 * label or its canvas placement. All shared state lives on the MainWindow given to the
 * constructor.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LauncherEditor;

public sealed class WebsiteTool
{
    private readonly MainWindow _window;

    public WebsiteTool(MainWindow window)
    {
        _window = window;
    }

    public void ShowPanel()
    {
        _window.ToolPanel.Children.Clear();
        _window.SetPropertyTitle(_window.GetAppSettings().T("AddWebsite", _window.GetCurrentLanguage()));
        var urlBox = UiFactory.CreateTextBox("https://");
        var addButton = UiFactory.CreateButton(_window.GetAppSettings().T("AddWebsite", _window.GetCurrentLanguage()));
        // The lambda reads urlBox.Text when the button is clicked, so each click adds a new
        // element with the URL typed at that moment; clicking twice adds two elements.
        addButton.Click += (_, _) => AddWebsite(urlBox.Text);
        _window.ToolPanel.Children.Add(UiFactory.CreateSection(_window.GetAppSettings().T("AddWebsite", _window.GetCurrentLanguage()), UiFactory.CreateCaption(_window.GetAppSettings().T("Url", _window.GetCurrentLanguage())), urlBox, addButton));
    }

    public void ShowEditPanel(FrameworkElement element)
    {
        // Returns without touching the property panel unless the element is a Border whose Tag
        // holds website data.
        if (element.Tag is not LauncherElementData data || data.Type != LauncherElementType.Website || element is not Border border)
        {
            return;
        }

        _window.PropertyPanel.Children.Clear();
        _window.SetPropertyTitle(_window.GetAppSettings().T("AddWebsite", _window.GetCurrentLanguage()));
        var urlBox = UiFactory.CreateTextBox(data.WebsiteUrl ?? string.Empty);
        // Runs on every keystroke: it updates the data, then the label, which shows the localized
        // "Website" caption when the text is empty or whitespace.
        urlBox.TextChanged += (_, _) =>
        {
            data.WebsiteUrl = urlBox.Text;
            if (border.Child is TextBlock label)
            {
                label.Text = string.IsNullOrWhiteSpace(urlBox.Text) ? _window.GetAppSettings().T("Website", _window.GetCurrentLanguage()) : urlBox.Text;
            }
            // The Tag gets a fresh clone each time, while later keystrokes keep changing the
            // captured original and cloning it again, so the Tag always carries the latest URL.
            element.Tag = data.CloneElementData();
        };

        var row = new WrapPanel();
        row.Children.Add(UiFactory.CreateLabeledRow(_window.GetAppSettings().T("Url", _window.GetCurrentLanguage()), urlBox, 300));
        var xBox = UiFactory.CreateNumberBox(Canvas.GetLeft(element));
        // The X and Y boxes move the element and keep its current size; text that does not parse,
        // such as "" or "12a", is ignored and the element stays where it is.
        xBox.TextChanged += (_, _) =>
        {
            if (double.TryParse(xBox.Text, out var value))
            {
                _window.PlaceElement(element, value, Canvas.GetTop(element), element.Width, element.Height, 40, 40);
            }
        };
        var yBox = UiFactory.CreateNumberBox(Canvas.GetTop(element));
        yBox.TextChanged += (_, _) =>
        {
            if (double.TryParse(yBox.Text, out var value))
            {
                _window.PlaceElement(element, Canvas.GetLeft(element), value, element.Width, element.Height, 40, 40);
            }
        };
        var wBox = UiFactory.CreateNumberBox(element.Width);
        wBox.TextChanged += (_, _) =>
        {
            if (double.TryParse(wBox.Text, out var value))
            {
                // The width is clamped to at least 40: typing 15 places the element at width 40,
                // while typing 600 gives 600.
                _window.PlaceElement(element, Canvas.GetLeft(element), Canvas.GetTop(element), Math.Max(40, value), element.Height, 40, 40);
            }
        };
        var hBox = UiFactory.CreateNumberBox(element.Height);
        hBox.TextChanged += (_, _) =>
        {
            if (double.TryParse(hBox.Text, out var value))
            {
                _window.PlaceElement(element, Canvas.GetLeft(element), Canvas.GetTop(element), element.Width, Math.Max(40, value), 40, 40);
            }
        };
        row.Children.Add(UiFactory.CreateLabeledRow(_window.GetAppSettings().T("CoordinateX", _window.GetCurrentLanguage()), xBox, 110));
        row.Children.Add(UiFactory.CreateLabeledRow(_window.GetAppSettings().T("CoordinateY", _window.GetCurrentLanguage()), yBox, 110));
        row.Children.Add(UiFactory.CreateLabeledRow(_window.GetAppSettings().T("Width", _window.GetCurrentLanguage()), wBox, 110));
        row.Children.Add(UiFactory.CreateLabeledRow(_window.GetAppSettings().T("Height", _window.GetCurrentLanguage()), hBox, 110));
        _window.PropertyPanel.Children.Add(row);

        // Must run after every row has been added, because it moves the panel's current children
        // into one titled section.
        WrapCurrentPropertyPanel(_window.GetAppSettings().T("AddWebsite", _window.GetCurrentLanguage()));
    }

    private void AddWebsite(string url)
    {
        // The artboard has to exist before CenterPosition works out where the new box goes.
        _window.EnsureLauncherArtboard();
        // The same 500 by 320 size is used for centering, for the Tag data and for
        // PlaceNewElement, so the stored values match where the box is placed.
        var (x, y) = _window.CenterPosition(500, 320);
        var label = new TextBlock
        {
            Text = string.IsNullOrWhiteSpace(url) ? _window.GetAppSettings().T("Website", _window.GetCurrentLanguage()) : url,
            Foreground = Brushes.White,
            FontSize = 14,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            TextWrapping = TextWrapping.Wrap,
            Margin = new Thickness(8)
        };
        var element = new Border
        {
            Background = new SolidColorBrush(Color.FromRgb(18, 18, 20)),
            BorderBrush = new SolidColorBrush(Color.FromRgb(14, 139, 216)),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(6),
            Tag = new LauncherElementData { Type = LauncherElementType.Website, WebsiteUrl = url, WebsiteMode = "Embed", X = x, Y = y, Width = 500, Height = 320 },
            Child = label
        };
        // The steps run in order: place the element, attach its handlers, add it to the design,
        // select it, and only then build the edit panel for it.
        _window.PlaceNewElement(element, x, y, 500, 320);
        _window.AttachElementHandlers(element);
        _window.AddDesignElement(element);
        _window.SelectElement(element);
        ShowEditPanel(element);
    }

    private static bool TryCreateWebsiteUri(string value, out Uri uri)
    {
        uri = null!;
        if (string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        var trimmed = value.Trim();
        if (Uri.TryCreate(trimmed, UriKind.Absolute, out var parsed))
        {
            uri = parsed;
            return true;
        }

        if (!trimmed.Contains("://", StringComparison.Ordinal))
        {
            if (Uri.TryCreate($"http://{trimmed}", UriKind.Absolute, out parsed))
            {
                uri = parsed;
                return true;
            }
            if (Uri.TryCreate($"https://{trimmed}", UriKind.Absolute, out parsed))
            {
                uri = parsed;
                return true;
            }
        }

        return false;
    }

    private void AddLiveNumberBox(string label, double value, Action<double> changed)
    {
        _window.PropertyPanel.Children.Add(UiFactory.CreateCaption(label));
        var box = UiFactory.CreateNumberBox(value);
        box.TextChanged += (_, _) =>
        {
            if (double.TryParse(box.Text, out var parsed))
            {
                changed(parsed);
            }
        };
        _window.PropertyPanel.Children.Add(box);
    }

    private void WrapCurrentPropertyPanel(string title)
    {
        // The children are copied into an array before Clear. WPF throws if an element that still
        // has a parent is added elsewhere, so they must be removed from the panel before they go
        // into the new section.
        var children = _window.PropertyPanel.Children.Cast<UIElement>().ToArray();
        _window.PropertyPanel.Children.Clear();
        _window.PropertyPanel.Children.Add(UiFactory.CreateSection(title, children));
    }
}
