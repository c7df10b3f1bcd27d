/*
 * Gives update-server buttons distinct server indices, in order of screen position, when their
 * current indices are out of range or all identical. Buttons are sorted by Y and then by X, and
 * the i-th button gets index i, capped at the last server. For example, with 3 servers and four
 * buttons all at index 0, they become 0, 1, 2 and 2. Returns true only if some index changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Localization;
using LauncherEditor;

namespace LauncherSupport;

public static class ButtonServerBalancer
{
	public static bool BalanceButtonServers(LauncherProjectFile project)
	{
		if (project == null)
		{
			return false;
		}
		// A missing UpdateConfig counts as one server, and with one server BalanceElements makes
		// no changes.
		int serverCount = Math.Max(1, project.UpdateConfig?.GetEffectiveUpdateServers().Count ?? 1);
		return BalanceElements((IList<LauncherElementData>)project.Elements, serverCount);
	}

	public static bool BalanceElements(IList<LauncherElementData> elements, int serverCount)
	{
		if (elements == null || elements.Count == 0 || serverCount <= 1)
		{
			return false;
		}
		List<LauncherElementData> list = elements.Where(IsServerButton).OrderBy((LauncherElementData element) => element.Y).ThenBy((LauncherElementData element) => element.X).ToList();
		if (list.Count <= 1)
		{
			return false;
		}
		bool hasOutOfRange = list.Any((LauncherElementData element) => element.ButtonServerIndex < 0 || element.ButtonServerIndex >= serverCount);
		bool allSame = list.Select((LauncherElementData element) => element.ButtonServerIndex).Distinct().Count() == 1;
		// Indices that are in range and not all equal are left untouched, so assignments that are
		// already varied are kept.
		if (!hasOutOfRange && !allSame)
		{
			return false;
		}
		bool result = false;
		for (int i = 0; i < list.Count; i++)
		{
			int index = Math.Min(i, serverCount - 1);
			if (list[i].ButtonServerIndex != index)
			{
				list[i].ButtonServerIndex = index;
				result = true;
			}
		}
		return result;
	}

	private static bool IsServerButton(LauncherElementData element)
	{
		if (element != null && (string.Equals(element.ButtonAction, StringTable.BT(), StringComparison.OrdinalIgnoreCase) || string.Equals(element.ButtonRole, StringTable.BT(), StringComparison.OrdinalIgnoreCase)))
		{
			return true;
		}
		return false;
	}
}
