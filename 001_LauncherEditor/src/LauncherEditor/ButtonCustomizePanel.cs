using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LauncherEditor;

using Launcher;
using Localization;

internal sealed class ButtonCustomizePanel
{
    private readonly MainWindow host;

    public ButtonCustomizePanel(MainWindow window)
    {
        host = window;
    }

    /// <summary>
    /// Section content depends on kind; only kinds matching one of the checks below add controls,
    /// so an unmatched kind yields an empty section.
    /// </summary>
    public Border Build(FrameworkElement element, LauncherElementData data, ComboBox actionCombo, UIElement roleElement, TextBox argumentBox, TextBox extraArgumentBox, CheckBox optionCheckBox, TextBox firstValueBox, TextBox secondValueBox, CheckBox extraCheckBox, string kind)
    {
        List<UIElement> items = new List<UIElement>();
        if (SupportsActionSelection(data))
        {
            items.Add(ControlFactory.CreateCaption(host.GetAppSettings().Translate(StringTable.BU(), host.GetCurrentLanguage())));
            items.Add(actionCombo);
        }

        bool hasArgument = kind == StringTable.Bu() || kind == StringTable.BV() || kind == StringTable.Bv() || kind == StringTable.BW();
        if (hasArgument)
        {
            items.Add(roleElement);
            items.Add(ControlFactory.CreateCaption(host.GetAppSettings().Translate(StringTable.Bw(), host.GetCurrentLanguage())));
            items.Add(argumentBox);
        }

        // This kind adds no control; it only sets the data flag, so building the panel changes the
        // data it reads.
        if (kind == StringTable.BO())
        {
            data.UseImageBackground = true;
        }

        if (kind == StringTable.BX())
        {
            items.Add(optionCheckBox);
        }

        // The extra argument shows only for this kind and when the role test below allows it.
        if (kind == StringTable.BV() && SupportsSecondaryInput(data))
        {
            items.Add(ControlFactory.CreateCaption(host.GetAppSettings().Translate(StringTable.Bx(), host.GetCurrentLanguage())));
            items.Add(extraArgumentBox);
        }

        if (kind == StringTable.BW())
        {
            items.Add(ControlFactory.CreateCaption(host.GetAppSettings().Translate(StringTable.BY(), host.GetCurrentLanguage())));
            items.Add(firstValueBox);
            items.Add(ControlFactory.CreateCaption(host.GetAppSettings().Translate(StringTable.By(), host.GetCurrentLanguage())));
            items.Add(secondValueBox);
            items.Add(extraCheckBox);
        }

        return ControlFactory.CreateSection(host.GetAppSettings().Translate(StringTable.BZ(), host.GetCurrentLanguage()), items.ToArray());
    }

    /// <summary>
    /// Every role except one allows the secondary input; for that role the text must contain
    /// neither marker string, compared ignoring case.
    /// </summary>
    private static bool SupportsSecondaryInput(LauncherElementData data)
    {
        if (!string.Equals(data.ButtonRole, StringTable.BS(), StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        // Null text counts as empty, which contains neither marker, so the input is shown.
        string text = data.Text ?? string.Empty;
        return !text.Contains(StringTable.Bz(), StringComparison.OrdinalIgnoreCase) && !text.Contains(StringTable.bA(), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// For that same role the action picker appears only when the action equals the role name; all
    /// other roles always show it.
    /// </summary>
    private static bool SupportsActionSelection(LauncherElementData data)
    {
        if (!string.Equals(data.ButtonRole, StringTable.BS(), StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        return string.Equals(data.ButtonAction, StringTable.BS(), StringComparison.OrdinalIgnoreCase);
    }
}
