/*
 * Reads and writes '|'-separated language option strings, checking them against a fixed table of
 * six supported languages. ParseParts splits each entry into "Code" or "Code=Url". ReadCodes,
 * ReadEntries and IsLanguageOnlyOptions filter those parts against the table without regard to
 * case. NormalizeCodes writes the selected codes back in table order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LauncherEditor;

internal static class SettingsLanguageCatalog
{
    /// <summary>
    /// Token is the numeric string paired with each code, and ReadEntries hands it out.
    /// </summary>
    private static readonly (string Code, string Name, string Token)[] Languages =
    {
        ("En", "English", "0"),
        ("Vn", "Vietnamese", "1"),
        ("Cn", "Chinese", "2"),
        ("Th", "Thai", "3"),
        ("Ru", "Russian", "4"),
        ("Br", "Portuguese", "5"),
    };

    public static IReadOnlyList<(string Code, string Name, string Token)> Options => Languages;

    /// <summary>
    /// Unknown codes are dropped and duplicates removed, keeping the first occurrence in input
    /// order.
    /// </summary>
    public static List<string> ReadCodes(string options)
    {
        return ParseParts(options)
            .Select(part => part.Code)
            .Where(IsSupportedCode)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// Duplicates are kept here, and codes take the table's casing. An empty URL falls back to the
    /// language name, so "vn=" becomes ("Vn", "Vietnamese", "1").
    /// </summary>
    public static List<(string Code, string Url, string Token)> ReadEntries(string options)
    {
        return ParseParts(options)
            .Where(part => IsSupportedCode(part.Code))
            .Select(part =>
            {
                var language = Languages.First(lang => string.Equals(lang.Code, part.Code, StringComparison.OrdinalIgnoreCase));
                string url = string.IsNullOrWhiteSpace(part.Url) ? language.Name : part.Url.Trim();
                return (language.Code, url, language.Token);
            })
            .ToList();
    }

    /// <summary>
    /// Null or empty input returns false, and so does any single unsupported entry.
    /// </summary>
    public static bool IsLanguageOnlyOptions(string options)
    {
        List<(string Code, string Url)> parts = ParseParts(options).ToList();
        return parts.Count > 0 && parts.All(part => IsSupportedCode(part.Code));
    }

    /// <summary>
    /// For {"ru", "en", "xx"} this yields "En|Ru": unsupported codes are dropped and the output
    /// follows table order and casing.
    /// </summary>
    public static string NormalizeCodes(IEnumerable<string> selectedCodes)
    {
        HashSet<string> selected = new(selectedCodes.Where(IsSupportedCode), StringComparer.OrdinalIgnoreCase);
        return string.Join("|", Languages.Select(item => item.Code).Where(selected.Contains));
    }

    private static IEnumerable<(string Code, string Url)> ParseParts(string options)
    {
        foreach (string raw in (options ?? string.Empty).Split('|', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries))
        {
            // Only the first '=' splits the entry, so a URL may itself contain '='. An entry that
            // starts with '=' keeps the whole text as its code.
            int separator = raw.IndexOf('=');
            string code = separator > 0 ? raw[..separator].Trim() : raw.Trim();
            string url = separator > 0 ? raw[(separator + 1)..].Trim() : string.Empty;
            if (!string.IsNullOrWhiteSpace(code))
            {
                yield return (code, url);
            }
        }
    }

    private static bool IsSupportedCode(string code)
    {
        return Languages.Any(item => string.Equals(item.Code, code, StringComparison.OrdinalIgnoreCase));
    }
}
