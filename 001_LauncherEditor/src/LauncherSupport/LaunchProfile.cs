/*
 * Bundles a server, language, product code, channel name and directory name into an immutable
 * profile and maps its server to an endpoint string. The constructor cleans up the two optional
 * names before storing them in readonly fields that the accessor methods return unchanged. A
 * shared default instance is built once from fixed server and language values plus string-table
 * entries, and Default returns that same object on every call. GetServerEndpoint picks a
 * string-table entry per server value.
 */
using System;

namespace LauncherSupport
{
    public sealed class LaunchProfile
    {
        private readonly LauncherEditor.EditorServer server;

        private readonly LauncherEditor.EditorLanguage language;

        private readonly string productCode;

        private readonly string channelName;

        private readonly string directoryName;

        /// <summary>
        /// Built during static initialization, so the string-table calls it makes run once before
        /// Default can return; channel and directory both take their value from the same
        /// string-table method.
        /// </summary>
        private static readonly LaunchProfile defaultProfile = new LaunchProfile(LauncherEditor.EditorServer.Vietnam, LauncherEditor.EditorLanguage.Vietnamese, Localization.StringTable.aFy(), Localization.StringTable.aK(), Localization.StringTable.aK());

        public LaunchProfile(LauncherEditor.EditorServer server, LauncherEditor.EditorLanguage language, string productCode, string channelName = "", string directoryName = "")
        {
            this.server = server;
            this.language = language;
            this.productCode = productCode;
            // A null channel becomes empty and surrounding whitespace is removed, so "  beta " is
            // stored as "beta".
            this.channelName = channelName?.Trim() ?? string.Empty;
            this.directoryName = NormalizeDirectoryName(directoryName);
        }

        public static LaunchProfile Default()
        {
            return defaultProfile;
        }

        public LauncherEditor.EditorServer Server()
        {
            return server;
        }

        public LauncherEditor.EditorLanguage Language()
        {
            return language;
        }

        public string ProductCode()
        {
            return productCode;
        }

        public string ChannelName()
        {
            return channelName;
        }

        public string DirectoryName()
        {
            return directoryName;
        }

        public string GetServerEndpoint()
        {
            LauncherEditor.EditorServer editorServer = Server();
            string result;
            switch (editorServer)
            {
                case LauncherEditor.EditorServer.Vietnam:
                    result = Localization.StringTable.Hz();
                    break;
                case LauncherEditor.EditorServer.China:
                    result = Localization.StringTable.hb();
                    break;
                case LauncherEditor.EditorServer.International:
                    result = Localization.StringTable.hd();
                    break;
                // Any server value outside the three named cases, such as an undefined number cast
                // to the enum, gets the same endpoint as Vietnam.
                default:
                    result = Localization.StringTable.Hz();
                    break;
            }
            return result;
        }

        private static string NormalizeDirectoryName(string value)
        {
            // Null and whitespace-only input both trim to an empty string and take the
            // string-table fallback; any other value is kept in trimmed form, so " data " becomes
            // "data".
            value = (value ?? string.Empty).Trim();
            if (value.Length != 0)
            {
                return value;
            }
            return Localization.StringTable.B();
        }
    }
}
