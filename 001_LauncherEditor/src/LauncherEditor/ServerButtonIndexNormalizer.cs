/*
 * Reassigns the server indexes of buttons whose action or role is "SelectServer" so that each
 * button points at its own update server. NormalizeProject takes the server count from the
 * project's update config and passes the project elements to NormalizeSelectServerButtons. That
 * method sorts the buttons into reading order and renumbers them only when an index is out of
 * range or every button shares one index. Both methods return true only when at least one button
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LauncherEditor;

public static class ServerButtonIndexNormalizer
{
    public static bool NormalizeProject(LauncherProjectFile project)
    {
        if (project == null)
        {
            return false;
        }

        // With no UpdateConfig the count falls back to 1, and Math.Max keeps it at least 1, so the
        // next call then returns false without touching anything.
        int serverCount = Math.Max(1, project.UpdateConfig?.GetEffectiveUpdateServers().Count ?? 1);
        return NormalizeSelectServerButtons(project.Elements, serverCount);
    }

    public static bool NormalizeSelectServerButtons(IList<LauncherElementData> elements, int serverCount)
    {
        if (elements == null || elements.Count == 0 || serverCount <= 1)
        {
            return false;
        }

        // Buttons are sorted top to bottom, then left to right, so the top-left button gets index
        // 0.
        List<LauncherElementData> serverButtons = elements
            .Where(IsServerSelectionButton)
            .OrderBy(item => item.Y)
            .ThenBy(item => item.X)
            .ToList();
        if (serverButtons.Count <= 1)
        {
            return false;
        }

        bool hasInvalidIndex = serverButtons.Any(item =>
            item.ButtonServerIndex < 0 || item.ButtonServerIndex >= serverCount);
        // Buttons that all share one index, such as three buttons all at 0, are renumbered even
        // when that index is in range.
        bool looksLikeLegacySharedIndex = serverButtons.Select(item => item.ButtonServerIndex).Distinct().Count() == 1;
        if (!hasInvalidIndex && !looksLikeLegacySharedIndex)
        {
            return false;
        }

        bool changed = false;
        for (int i = 0; i < serverButtons.Count; i++)
        {
            // With 4 buttons and 3 servers this gives 0, 1, 2, 2, because extra buttons are
            // clamped to the last server.
            int normalized = Math.Min(i, serverCount - 1);
            if (serverButtons[i].ButtonServerIndex != normalized)
            {
                serverButtons[i].ButtonServerIndex = normalized;
                changed = true;
            }
        }

        return changed;
    }

    private static bool IsServerSelectionButton(LauncherElementData item)
    {
        return item != null &&
               (string.Equals(item.ButtonAction, "SelectServer", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(item.ButtonRole, "SelectServer", StringComparison.OrdinalIgnoreCase));
    }
}
