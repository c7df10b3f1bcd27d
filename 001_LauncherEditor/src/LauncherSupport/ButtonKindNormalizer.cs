/*
 * Finds elements that look like action selects and forces their ButtonKind, ButtonAction and
 * SelectOptions to fixed values. It returns true if any field was changed, so a caller can tell
 * whether the data was modified. NormalizeSettings looks only at the project's SettingsElements
 * and returns false for a null project.
 */
using System;
using System.Collections.Generic;
using Localization;
using LauncherEditor;

namespace LauncherSupport;

internal static class ButtonKindNormalizer
{
	public static bool NormalizeSettings(LauncherProjectFile project)
	{
		return NormalizeElements((IList<LauncherElementData>)project?.SettingsElements);
	}

	public static bool NormalizeElements(IList<LauncherElementData> elements)
	{
		if (elements == null)
		{
			return false;
		}
		bool result = false;
		// ButtonKind and ButtonAction are compared case-insensitively, but SelectOptions is
		// compared with an exact ordinal match, so options that differ only in case are still
		// rewritten.
		foreach (LauncherElementData element in elements)
		{
			if (!IsActionSelect(element))
			{
				continue;
			}
			if (!string.Equals(element.ButtonKind, StringTable.BV(), StringComparison.OrdinalIgnoreCase))
			{
				element.ButtonKind = StringTable.BV();
				result = true;
			}
			if (!string.Equals(element.ButtonAction, StringTable.agt(), StringComparison.OrdinalIgnoreCase))
			{
				element.ButtonAction = StringTable.agt();
				result = true;
			}
			if (!string.Equals(element.SelectOptions, StringTable.agW(), StringComparison.Ordinal))
			{
				element.SelectOptions = StringTable.agW();
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// A non-null element matches if its action already equals the action-select value, if its text
	/// contains any of five marker strings, or if its options contain both of two markers.
	/// </summary>
	private static bool IsActionSelect(LauncherElementData element)
	{
		if (element == null)
		{
			return false;
		}
		string text = element.Text ?? string.Empty;
		string value = element.SelectOptions ?? string.Empty;
		if (string.Equals(element.ButtonAction, StringTable.agt(), StringComparison.OrdinalIgnoreCase) || text.Contains(StringTable.Bz(), StringComparison.OrdinalIgnoreCase) || text.Contains(StringTable.agU(), StringComparison.OrdinalIgnoreCase) || text.Contains(StringTable.agu(), StringComparison.OrdinalIgnoreCase) || text.Contains(StringTable.agV(), StringComparison.OrdinalIgnoreCase) || text.Contains(StringTable.agv(), StringComparison.OrdinalIgnoreCase) || (value.Contains(StringTable.FS(), StringComparison.OrdinalIgnoreCase) && value.Contains(StringTable.Fs(), StringComparison.OrdinalIgnoreCase)))
		{
			return true;
		}
		return false;
	}
}
