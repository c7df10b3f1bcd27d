/*
 * Builds the side-panel editors for text elements on the launcher design canvas: a panel for
 * adding new text, a panel for editing content and position, and a panel for picking a text effect
 * and its colour. Every edit handler first calls `_window.PushUndoState()`, then writes the new
 * value into the element's `LauncherElementData` and re-renders the `Border` through
 * `TextVisualHelper.Apply`. `AddText` creates the data with defaults, renders it, registers the
 * `Border` with the window and then opens the edit panel for it. The edit and effect panels add
 * their controls one by one and finish with `WrapCurrentToolPanel`, which moves everything added
 * so far into one titled section.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LauncherEditor;

public sealed class TextTool
{
    private readonly MainWindow _window;

    public TextTool(MainWindow window)
    {
        _window = window;
    }

    /// <summary>
    /// Replaces the tool panel with a text box prefilled with the localized "Home" text and an add
    /// button; any exception from `AddText` is shown in an error dialog instead of propagating out
    /// of the click handler.
    /// </summary>
    public void ShowPanel()
    {
        _window.HideSelectionOverlay();
        _window.ToolPanel.Children.Clear();
        _window.SetPropertyTitle(_window.GetAppSettings().T("AddText", _window.GetCurrentLanguage()));
        var contentBox = CreateTextArea(_window.GetAppSettings().T("Home", _window.GetCurrentLanguage()));
        var add = UiFactory.CreateButton(_window.GetAppSettings().T("AddText", _window.GetCurrentLanguage()));
        add.Click += (_, _) =>
        {
            try { AddText(contentBox.Text); }
            catch (Exception ex) { MessageBox.Show(ex.Message, _window.GetAppSettings().T("AddText", _window.GetCurrentLanguage()), MessageBoxButton.OK, MessageBoxImage.Error); }
        };
        _window.ToolPanel.Children.Add(UiFactory.CreateSection(_window.GetAppSettings().T("AddText", _window.GetCurrentLanguage()), UiFactory.CreateCaption(_window.GetAppSettings().T("TextContent", _window.GetCurrentLanguage())), contentBox, add));
    }

    /// <summary>
    /// Does nothing unless the element is a `Border` whose `Tag` holds text-type data, so the same
    /// call can be made for any selected element.
    /// </summary>
    public void ShowEditPanel(FrameworkElement element)
    {
        if (element.Tag is not LauncherElementData data || data.Type != LauncherElementType.Text || element is not Border border)
            return;
        _window.HideSelectionOverlay();
        _window.ToolPanel.Children.Clear();
        _window.SetPropertyTitle(_window.GetAppSettings().T("AddText", _window.GetCurrentLanguage()));
        var contentBox = CreateTextArea(data.Text ?? string.Empty);
        // Fires on every keystroke, so each character typed pushes its own undo state before the
        // data is changed; the element is then re-rendered, which may grow its bounds, and the
        // details view is rebuilt from it.
        contentBox.TextChanged += (_, _) =>
        {
            _window.PushUndoState();
            data.Text = contentBox.Text;
            TextVisualHelper.Apply(border, data);
            _window.BuildDetails(border);
        };
        _window.ToolPanel.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("TextContent", _window.GetCurrentLanguage())));
        _window.ToolPanel.Children.Add(contentBox);
        _window.ToolPanel.Children.Add(UiFactory.CreateDescription("Sửa trực tiếp trên canvas: Enter để xuống dòng, bôi đen từng phần để xoá. Ấn ra ngoài vùng thiết kế để kết thúc."));
        AddLiveNumberBox("X", Canvas.GetLeft(element), value => _window.PlaceElement(element, value, Canvas.GetTop(element), element.Width, element.Height));
        AddLiveNumberBox("Y", Canvas.GetTop(element), value => _window.PlaceElement(element, Canvas.GetLeft(element), value, element.Width, element.Height));
        // Width and height are floored at 10, so typing 0 or a negative number gives a 10-unit
        // side rather than a collapsed element.
        AddLiveNumberBox(_window.GetAppSettings().T("Width", _window.GetCurrentLanguage()), element.Width, value => _window.PlaceElement(element, Canvas.GetLeft(element), Canvas.GetTop(element), Math.Max(10, value), element.Height));
        AddLiveNumberBox(_window.GetAppSettings().T("Height", _window.GetCurrentLanguage()), element.Height, value => _window.PlaceElement(element, Canvas.GetLeft(element), Canvas.GetTop(element), element.Width, Math.Max(10, value)));
        // Must stay the last step, because it gathers every child added above into the section.
        WrapCurrentToolPanel(_window.GetAppSettings().T("AddText", _window.GetCurrentLanguage()));
    }


    public void ShowEffectPanel(FrameworkElement element)
    {
        if (element.Tag is not LauncherElementData data || data.Type != LauncherElementType.Text || element is not Border border)
            return;
        _window.ToolPanel.Children.Clear();
        _window.SetPropertyTitle(_window.GetAppSettings().T("TextEffect", _window.GetCurrentLanguage()));
        // A blank stored style is shown as "None", which is the first option in the list.
        var effectBox = CreateTextEffectBox(string.IsNullOrWhiteSpace(data.TextEffectStyle) ? "None" : data.TextEffectStyle);
        effectBox.SelectionChanged += (_, _) =>
        {
            _window.PushUndoState();
            data.TextEffectStyle = ReadComboTag(effectBox, "None");
            TextVisualHelper.Apply(border, data);
        };
        _window.ToolPanel.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("TextEffect", _window.GetCurrentLanguage())));
        _window.ToolPanel.Children.Add(effectBox);
        // A missing effect colour is shown as #00D9FF, the same default that `AddText` assigns.
        _window.ToolPanel.Children.Add(UiFactory.CreateColorPickerRow(_window.GetAppSettings().T("TextEffectColor", _window.GetCurrentLanguage()), data.TextEffectColor ?? "#00D9FF", value =>
        {
            _window.PushUndoState();
            data.TextEffectColor = value;
            TextVisualHelper.Apply(border, data);
        }));
        WrapCurrentToolPanel(_window.GetAppSettings().T("TextEffect", _window.GetCurrentLanguage()));
    }
    private void AddText(string content)
    {
        // The undo state is pushed before the element exists, so undoing returns to the canvas
        // without the new text.
        _window.EnsureLauncherArtboard();
        _window.PushUndoState();
        // Starts as a 360 by 56 box centred on the canvas; `Apply` below can only enlarge it,
        // never shrink it.
        var point = _window.CenterPosition(360, 56);
        var data = new LauncherElementData
        {
            Type = LauncherElementType.Text,
            Text = string.IsNullOrWhiteSpace(content) ? _window.GetAppSettings().T("Home", _window.GetCurrentLanguage()) : content,
            Foreground = "#FFFFFF",
            FontFamily = "Arial",
            FontStyleKey = "Regular",
            FontSize = 24,
            TextAlignment = "Left",
            TextEffectStyle = "None",
            TextEffectColor = "#00D9FF",
            TextLineSpacing = 1.2,
            TextOpacity = 100,
            X = point.X,
            Y = point.Y,
            Width = 360,
            Height = 56
        };
        var border = new Border { Background = Brushes.Transparent, Tag = data.CloneElementData() };
        TextVisualHelper.Apply(border, data);
        // Reads `data.Width` and `data.Height` after `Apply`, which may have grown them. For
        // example, 24 pt text on one line keeps the height of 56, but the width becomes the
        // measured line width plus at least 16 if that is more than 360.
        _window.PlaceNewElement(border, point.X, point.Y, data.Width, data.Height);
        _window.AttachElementHandlers(border);
        _window.AddDesignElement(border);
        _window.SelectElement(border);
        ShowEditPanel(border);
    }

    /// <summary>
    /// Multi-line editor. Enter inserts a line break, while `AcceptsTab` false leaves Tab for
    /// moving focus instead of inserting a tab character.
    /// </summary>
    private static TextBox CreateTextArea(string text)
    {
        var box = new TextBox
        {
            Text = text,
            Width = 240,
            MinHeight = 86,
            AcceptsReturn = true,
            AcceptsTab = false,
            TextWrapping = TextWrapping.Wrap,
            TextAlignment = TextAlignment.Left,
            VerticalContentAlignment = VerticalAlignment.Top,
            HorizontalContentAlignment = HorizontalAlignment.Left,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            Padding = new Thickness(8, 6, 8, 6),
            Background = new SolidColorBrush(Color.FromRgb(29, 31, 36)),
            Foreground = Brushes.White,
            BorderBrush = new SolidColorBrush(Color.FromRgb(73, 80, 96)),
            SelectionBrush = new SolidColorBrush(Color.FromRgb(120, 82, 255)),
            FontSize = 13
        };
        return box;
    }

    /// <summary>
    /// Adds a caption and a number box whose `TextChanged` applies each parsable value at once;
    /// text such as "" or "-" fails `double.TryParse` and is ignored without pushing an undo state.
    /// </summary>
    private void AddLiveNumberBox(string label, double value, Action<double> changed)
    {
        _window.ToolPanel.Children.Add(UiFactory.CreateCaption(label));
        var box = UiFactory.CreateNumberBox(value);
        box.TextChanged += (_, _) =>
        {
            if (double.TryParse(box.Text, out var number))
            {
                _window.PushUndoState();
                changed(number);
                // After the callback, the selected element is placed again with its own current
                // canvas position and size, then the size fields and the selection box are
                // refreshed to match.
                if (_window.SelectedElement is not null)
                    _window.PlaceElement(_window.SelectedElement, Canvas.GetLeft(_window.SelectedElement), Canvas.GetTop(_window.SelectedElement), _window.SelectedElement.Width, _window.SelectedElement.Height);
                _window.UpdateSizeFields();
                _window.RenderSelectionBoundingBox();
            }
        };
        _window.ToolPanel.Children.Add(box);
    }


    /// <summary>
    /// Each option stores a fixed key in `Tag` and shows localized text, so the stored style stays
    /// the same whatever the UI language.
    /// </summary>
    private ComboBox CreateTextEffectBox(string selected)
    {
        var box = UiFactory.CreateComboBox(240);
        AddTextEffectOption(box, "None", _window.GetAppSettings().T("TextEffectNone", _window.GetCurrentLanguage()));
        AddTextEffectOption(box, "Outline", _window.GetAppSettings().T("TextEffectOutline", _window.GetCurrentLanguage()));
        AddTextEffectOption(box, "Neon", _window.GetAppSettings().T("TextEffectNeon", _window.GetCurrentLanguage()));
        AddTextEffectOption(box, "Shadow", _window.GetAppSettings().T("TextEffectShadow", _window.GetCurrentLanguage()));
        AddTextEffectOption(box, "ThreeD", _window.GetAppSettings().T("TextEffectThreeD", _window.GetCurrentLanguage()));
        AddTextEffectOption(box, "Glitch", _window.GetAppSettings().T("TextEffectGlitch", _window.GetCurrentLanguage()));
        AddTextEffectOption(box, "Bubble", _window.GetAppSettings().T("TextEffectBubble", _window.GetCurrentLanguage()));
        SelectComboTag(box, selected);
        return box;
    }

    private void WrapCurrentToolPanel(string title)
    {
        // The children are copied with `ToArray` before `Clear` because the collection cannot be
        // changed while it is being enumerated, and a WPF element must be detached from the panel
        // before another parent can take it.
        var children = _window.ToolPanel.Children.Cast<UIElement>().ToArray();
        _window.ToolPanel.Children.Clear();
        _window.ToolPanel.Children.Add(UiFactory.CreateSection(title, children));
    }

    private static void AddTextEffectOption(ComboBox box, string key, string text)
    {
        box.Items.Add(new ComboBoxItem { Content = text, Tag = key });
    }

    private static string ReadComboTag(ComboBox box, string fallback)
    {
        // Returns the fallback when nothing is selected or the selected item has no string `Tag`.
        return box.SelectedItem is ComboBoxItem item && item.Tag is string value ? value : fallback;
    }

    /// <summary>
    /// Matching ignores case, so a stored "neon" selects the "Neon" option; an unknown key selects
    /// the first item, or clears the selection if the box is empty.
    /// </summary>
    private static void SelectComboTag(ComboBox box, string tag)
    {
        foreach (var item in box.Items.OfType<ComboBoxItem>())
        {
            if (string.Equals(item.Tag as string, tag, StringComparison.OrdinalIgnoreCase))
            {
                box.SelectedItem = item;
                return;
            }
        }
        box.SelectedIndex = box.Items.Count > 0 ? 0 : -1;
    }

}
