/*
 * Holds a fixed table of six languages and parses option strings of the form
 * "key=label|key=label". SplitParts turns a string into key/value pairs, and the public methods
 * keep only keys that match a table code, compared case-insensitively. Results use the table's own
 * casing for codes. JoinSupportedCodes orders its output by the table, not by its input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Localization;
using LauncherEditor;

namespace LauncherSupport;

internal static class LanguageTable
{
	/// <summary>
	/// Each entry is a code, a display name and a native name, and the order of the array sets the
	/// order of JoinSupportedCodes output.
	/// </summary>
	private static readonly (string Code, string DisplayName, string NativeName)[] Languages = new (string Code, string DisplayName, string NativeName)[]
	{
		(
			StringTable.FN(),
			StringTable.JG(),
			StringTable.EW()),
		(
			StringTable.FM(),
			StringTable.JI(),
			StringTable.aGQ()),
		(
			StringTable.Fm(),
			StringTable.Fn(),
			StringTable.FO()),
		(
			StringTable.aJl(),
			StringTable.aJM(),
			StringTable.aGZ()),
		(
			StringTable.aJm(),
			StringTable.aJN(),
			StringTable.agA()),
		(
			StringTable.aJn(),
			StringTable.aJO(),
			StringTable.agB())
	};

	public static IReadOnlyList<(string Code, string DisplayName, string NativeName)> LanguageEntries => Languages;

	/// <summary>
	/// Keeps known keys in input order and drops later repeats regardless of case, returning the
	/// casing that appeared first in the input.
	/// </summary>
	public static List<string> GetDistinctCodes(string options)
	{
		return (from part in SplitParts(options)
			select part.Key into k
			where IsKnownCode(k)
			select k).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
	}

	/// <summary>
	/// Repeats are not removed here. A part such as "code= My Label " gives the display "My Label",
	/// while "code" or "code=" falls back to the table's DisplayName.
	/// </summary>
	public static List<(string Code, string Display, string Description)> ParseLanguages(string options)
	{
		return SplitParts(options).Where(((string Key, string Value) part) => IsKnownCode(part.Key)).Select(((string Key, string Value) part) =>
		{
			(string Code, string DisplayName, string NativeName) lang = Languages.First(((string Code, string DisplayName, string NativeName) item) => string.Equals(item.Code, part.Key, StringComparison.OrdinalIgnoreCase));
			string display = string.IsNullOrWhiteSpace(part.Value) ? lang.DisplayName : part.Value.Trim();
			return (lang.Code, display, lang.NativeName);
		}).ToList();
	}

	/// <summary>
	/// A null or empty string gives false, and so does any single unknown key, even when the other
	/// keys are known.
	/// </summary>
	public static bool HasAllLanguages(string options)
	{
		List<(string Key, string Value)> list = SplitParts(options).ToList();
		if (list.Count > 0)
		{
			return list.All((part) => IsKnownCode(part.Key));
		}
		return false;
	}

	public static string JoinSupportedCodes(IEnumerable<string> codes)
	{
		// Unknown codes and case-insensitive duplicates drop out, and the output lists matching
		// table codes in table order, joined with StringTable.Fr().
		HashSet<string> hashSet = new HashSet<string>(codes.Where(IsKnownCode), StringComparer.OrdinalIgnoreCase);
		return string.Join(StringTable.Fr(), from item in Languages
			select item.Code into code
			where hashSet.Contains(code)
			select code);
	}

	/// <summary>
	/// Entries are split on '|' and trimmed, and empty ones are skipped. The key is the text before
	/// the first '='. An entry with no '=' becomes a key with an empty value, and one that starts
	/// with '=' is kept whole as the key, so it never matches a code.
	/// </summary>
	private static IEnumerable<(string Key, string Value)> SplitParts(string options)
	{
		string[] array = (options ?? string.Empty).Split('|', System.StringSplitOptions.RemoveEmptyEntries | System.StringSplitOptions.TrimEntries);
		foreach (string text in array)
		{
			int num = text.IndexOf('=');
			string key = ((num > 0) ? text.Substring(0, num).Trim() : text.Trim());
			string text2 = ((num <= 0) ? string.Empty : text.Substring(num + 1).Trim());
			if (!string.IsNullOrWhiteSpace(key))
			{
				yield return (key, text2);
			}
		}
	}

	private static bool IsKnownCode(string code)
	{
		return Languages.Any(((string Code, string DisplayName, string NativeName) item) => string.Equals(item.Code, code, StringComparison.OrdinalIgnoreCase));
	}
}
