/*
 * Creates input controls for a settings panel and wires their change events to caller callbacks.
 * The text and number boxes consult a caller-supplied flag on each change and report nothing while
 * it returns true. Combo boxes preselect a case-insensitive match or fall back to the first item,
 * and the font list is read from the system once and then cached for the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LauncherEditor;

internal sealed class CongCuDieuKhienNut
{
    private static List<string>? _cachedFontNames;

    public TextBox TaoOTextSong(string value, Action<string> changed, Func<bool> dangXayDungPanel)
    {
        TextBox box = UiFactory.CreateTextBox(value);
        box.TextChanged += (_, _) =>
        {
            // The flag is read on every change, not at creation, so the same box starts reporting
            // edits as soon as the caller's flag turns false.
            if (dangXayDungPanel())
            {
                return;
            }
            changed(box.Text);
        };
        return box;
    }

    public TextBox TaoOTextNhieuDong(string value, Action<string> changed, Func<bool> dangXayDungPanel)
    {
        TextBox box = UiFactory.CreateTextBox(value);
        box.Height = 110;
        box.MinHeight = 90;
        box.AcceptsReturn = true;
        box.AcceptsTab = true;
        box.TextWrapping = TextWrapping.Wrap;
        box.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        box.VerticalContentAlignment = VerticalAlignment.Top;
        box.Padding = new Thickness(5);
        box.TextChanged += (_, _) =>
        {
            if (dangXayDungPanel())
            {
                return;
            }
            changed(box.Text);
        };
        return box;
    }

    public TextBox TaoOSoSong(double value, Action<double> changed, Func<bool> dangXayDungPanel)
    {
        TextBox box = UiFactory.CreateNumberBox(value);
        box.TextChanged += (_, _) =>
        {
            if (dangXayDungPanel())
            {
                return;
            }
            // Text that does not parse in the current culture, such as an empty box, is ignored,
            // so changed only receives valid numbers and the last reported value stands otherwise.
            if (double.TryParse(box.Text, out double parsed))
            {
                changed(parsed);
            }
        };
        return box;
    }

    public ComboBox TaoHopFont(string selectedFont)
    {
        ComboBox comboBox = UiFactory.CreateComboBox(240);
        foreach (string fontName in LayDanhSachFont())
        {
            comboBox.Items.Add(fontName);
            if (string.Equals(fontName, selectedFont, StringComparison.OrdinalIgnoreCase))
            {
                comboBox.SelectedItem = fontName;
            }
        }
        // With no case-insensitive match SelectedIndex is still -1, so the first font of the
        // sorted list is selected instead.
        comboBox.SelectedIndex = comboBox.SelectedIndex < 0 ? 0 : comboBox.SelectedIndex;
        return comboBox;
    }

    public ComboBox TaoHopLuaChon((string Value, string Text)[] options, string selectedValue)
    {
        ComboBox comboBox = UiFactory.CreateComboBox(240);
        foreach ((string value, string text) in options)
        {
            ComboBoxItem item = new ComboBoxItem { Content = text, Tag = value, Foreground = Brushes.Black, Background = Brushes.White };
            comboBox.Items.Add(item);
            if (string.Equals(value, selectedValue, StringComparison.OrdinalIgnoreCase))
            {
                comboBox.SelectedItem = item;
            }
        }
        comboBox.SelectedIndex = comboBox.SelectedIndex < 0 ? 0 : comboBox.SelectedIndex;
        return comboBox;
    }

    /// <summary>
    /// Only meaningful for combos built by TaoHopLuaChon; the font combo holds plain strings, so it
    /// yields None, as does an empty selection.
    /// </summary>
    public string LuaChonDuocChon(ComboBox comboBox)
    {
        return (comboBox.SelectedItem as ComboBoxItem)?.Tag?.ToString() ?? "None";
    }

    private static List<string> LayDanhSachFont()
    {
        if (_cachedFontNames != null)
        {
            return _cachedFontNames;
        }

        // The static cache is shared by all instances; names are deduplicated ignoring case and
        // sorted by the current culture.
        _cachedFontNames = Fonts.SystemFontFamilies
            .Select(font => font.Source)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .OrderBy(name => name, StringComparer.CurrentCultureIgnoreCase)
            .ToList();
        return _cachedFontNames;
    }
}
