/*
 * Finds resolution pickers among a project's settings elements and makes each one a Select control
 * with the SettingsResolution action and a fixed list of resolution options. NormalizeProject
 * passes the settings list to NormalizeSettingsElements; when the project is null that list is
 * null and the result is false. NormalizeSettingsElements picks elements with IsResolutionSelect
 * and overwrites any of the three fields that differ. It returns true if any field was rewritten.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LauncherEditor;

internal static class SettingsControlNormalizer
{
    public static bool NormalizeProject(LauncherProjectFile project)
    {
        return NormalizeSettingsElements(project?.SettingsElements);
    }

    public static bool NormalizeSettingsElements(IList<LauncherElementData> elements)
    {
        if (elements == null)
        {
            return false;
        }

        bool changed = false;
        foreach (LauncherElementData element in elements)
        {
            if (!IsResolutionSelect(element))
            {
                continue;
            }

            // The kind is compared without regard to case, so "select" is accepted and left
            // unchanged.
            if (!string.Equals(element.ButtonKind, "Select", StringComparison.OrdinalIgnoreCase))
            {
                element.ButtonKind = "Select";
                changed = true;
            }

            if (!string.Equals(element.ButtonAction, "SettingsResolution", StringComparison.OrdinalIgnoreCase))
            {
                element.ButtonAction = "SettingsResolution";
                changed = true;
            }

            // Entries are separated by '|' and read "WxH ratio", with an optional "(Wide)" note.
            // The comparison is ordinal, so any difference in case, order or spacing replaces the
            // whole string, and custom entries are lost.
            const string defaultOptions =
                "800x600 4x3|1024x768 4x3|1280x720 16x9 (Wide)|1280x800 16x10 (Wide)|1280x960 4x3|1440x1080 4x3|1600x900 16x9 (Wide)|1600x1200 4x3|1680x1050 16x10 (Wide)|1920x1080 16x9 (Wide)|1920x1200 16x10 (Wide)|1920x1440 4x3|2048x1536 4x3|2560x1440 16x9 (Wide)|2560x1600 16x10 (Wide)|3840x2160 16x9 (Wide)|1152x864 4x3";
            if (!string.Equals(element.SelectOptions, defaultOptions, StringComparison.Ordinal))
            {
                element.SelectOptions = defaultOptions;
                changed = true;
            }
        }

        return changed;
    }

    /// <summary>
    /// An element counts as a resolution picker in three cases: its action is SettingsResolution,
    /// its text contains one of the listed label fragments (ignoring case), or its options mention
    /// both 800x600 and 1920x1080.
    /// </summary>
    private static bool IsResolutionSelect(LauncherElementData element)
    {
        if (element == null)
        {
            return false;
        }

        string text = element.Text ?? string.Empty;
        string options = element.SelectOptions ?? string.Empty;
        // The && binds tighter than ||, so the two option checks together form one alternative.
        return string.Equals(element.ButtonAction, "SettingsResolution", StringComparison.OrdinalIgnoreCase) ||
               text.Contains("Resolution", StringComparison.OrdinalIgnoreCase) ||
               text.Contains("Phan giai", StringComparison.OrdinalIgnoreCase) ||
               text.Contains("Phân giải", StringComparison.OrdinalIgnoreCase) ||
               text.Contains("分辨率", StringComparison.OrdinalIgnoreCase) ||
               text.Contains("屏幕", StringComparison.OrdinalIgnoreCase) ||
               options.Contains("800x600", StringComparison.OrdinalIgnoreCase) &&
               options.Contains("1920x1080", StringComparison.OrdinalIgnoreCase);
    }
}
