/*
 * Holds an immutable set of editor launch settings (server, language, launch key, season, tool
 * version), cleaning up the season and version text as it is built. It also maps the server to a
 * display-name key.
 */
using System;

namespace LauncherEditor
{
    public sealed class LauncherEditorContext
    {
        public LauncherEditorContext(EditorServer server, EditorLanguage language, string launchKey, string season = "", string toolVersion = "")
        {
            Server = server;
            Language = language;
            LaunchKey = launchKey;
            // A null season becomes empty; any other value is trimmed.
            Season = season?.Trim() ?? string.Empty;
            ToolVersion = NormalizeToolVersion(toolVersion);
        }

        public EditorServer Server { get; }

        public EditorLanguage Language { get; }

        public string LaunchKey { get; }

        public string Season { get; }

        public string ToolVersion { get; }

        /// <summary>
        /// Enum values outside the three named servers fall back to "VietnamServer".
        /// </summary>
        public string ServerDisplayNameKey => Server switch
        {
            EditorServer.Vietnam => "VietnamServer",
            EditorServer.China => "ChinaServer",
            EditorServer.International => "InternationalServer",
            _ => "VietnamServer"
        };

        private static string NormalizeToolVersion(string toolVersion)
        {
            toolVersion = (toolVersion ?? string.Empty).Trim();
            // Null, empty or whitespace-only input such as "  " becomes "1.1".
            return toolVersion.Length == 0 ? "1.1" : toolVersion;
        }

        /// <summary>
        /// Its empty version argument normalizes, so Default.ToolVersion is "1.1".
        /// </summary>
        public static LauncherEditorContext Default { get; } =
            new LauncherEditorContext(EditorServer.Vietnam, EditorLanguage.Vietnamese, "YOUR_LAUNCH_KEY", "", "");
    }
}
