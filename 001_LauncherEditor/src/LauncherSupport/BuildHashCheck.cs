/*
 * Compares a string, ignoring case under ordinal rules, against a string-table value; ExpectedHash
 * is exposed separately as a constant.
 */
using System;

namespace LauncherSupport;

public static class BuildHashCheck
{
    public const string ExpectedHash = "254d11d5c49ca547fc889619e1a3f665ae02c486";

    public static bool Matches(string value) => string.Equals(value, Localization.StringTable.aFy(), StringComparison.OrdinalIgnoreCase);
}
