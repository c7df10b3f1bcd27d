/*
 * Checks a tool key against a fixed constant, and defines data types for update checks: a snapshot
 * of game and launcher update flags with pending files, manifest entries, and a success-or-failure
 * result.
 */
using System;
using System.Collections.Generic;

namespace LauncherEditor
{
    public static class LauncherSecurity
    {
        public const string DefaultToolKey = "YOUR_TOOL_KEY";

        public static bool IsValidKey(string key)
        {
            // Ordinal and case-insensitive, so any casing of the constant passes; a null key
            // returns false.
            return string.Equals(key, DefaultToolKey, StringComparison.OrdinalIgnoreCase);
        }
    }

    internal sealed class LauncherUpdateSnapshot
    {
        public bool CanCheckGameUpdate { get; set; }
        public bool GameUpdateRequired { get; set; }
        public bool CanCheckLauncherUpdate { get; set; }
        public bool LauncherUpdateRequired { get; set; }
        /// <summary>
        /// Get-only and starts empty, so callers add entries rather than replace the list.
        /// </summary>
        public List<UpdateManifestEntry> PendingGameFiles { get; } = new();
    }

    internal sealed class UpdateManifestEntry
    {
        public string RelativePath { get; init; } = string.Empty;
        public string Md5 { get; init; } = string.Empty;
        public long Size { get; init; }
    }

    internal sealed class UpdateExecutionResult
    {
        public bool Success { get; init; }
        public string? ErrorMessage { get; init; }
        public static UpdateExecutionResult Ok() => new() { Success = true };
        /// <summary>
        /// Ok leaves ErrorMessage null; only Fail carries a message.
        /// </summary>
        public static UpdateExecutionResult Fail(string message) => new() { Success = false, ErrorMessage = message };
    }

    internal sealed class LauncherOptionVersionState
    {
        public string Version { get; set; } = "1.0.0.0";
    }
}
