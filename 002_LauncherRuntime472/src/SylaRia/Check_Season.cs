/*
 * Holds the season constants, the public key used to verify plugin.dat signatures, and a fixed
 * table that pairs each allowed package version with a tool version. Lookups trim and null-guard
 * both sides and compare ignoring case, so " 21.1.1 " matches the first row. A package lookup
 * returns the paired tool version. A tool lookup only reports whether any row contains it.
 */
namespace SylaRia
{
    public static class Check_Season
    {
        public const string ExpectedSeasonId = "21";
        public const string ExpectedSeasonTitle = "21";
        public const string ExpectedSeasonVer = "";
        public const string ExpectedSignatureKeyId = "IGCN-21";
        /// <summary>
        /// PEM text read by PluginDatSeasonGuard.CreateRsaFromPublicKeyPem, which strips the
        /// markers and newlines before base64 decoding.
        /// </summary>
        public const string SignaturePublicKeyPem = "-----BEGIN PUBLIC KEY-----\n" +
            "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAo6/U/EHAjwmGgV0WUS85\n" +
            "FFqsitChPoUFzzEjLFyBSYnbmg/5WtPBZ8NFRrp2JvbRQAkgfz6nlgePmdLzCw9U\n" +
            "5NZGt/2kxKo3ub/Hlv4RlOb+sVUueKkezmtP7e4mAr47SxPjM6bLLFxqkJ3mhrsV\n" +
            "HzXR8mWslljNJK0IxIABw/G03koHT9EXj45iG6dNYWvfaX9n0T87Iq8gb5XVGtyM\n" +
            "uW4XGJ2AlLpHeG1ajHprJ9izvq60hIVtIF3aAmiWppgg0oygY3Dv8fJVICjTmsMW\n" +
            "GI48G92FslycBKKd9JbLTNT1WdRcJv3FqTiaWkjW0+QKw/T9UKD98n0eTBzIYfjT\n" +
            "aQIDAQAB\n" +
            "-----END PUBLIC KEY-----\n";

        /// <summary>
        /// Each row is { package version, tool version }. Package lookups search column 0 and tool
        /// lookups search column 1.
        /// </summary>
        private static readonly string[,] AllowedPackageToolVersions = new string[,]
        {
            { "21.1.1", "1.1" },
            { "21.1.2", "1.2" },
            { "21.1.3", "1.3" },
            { "21.2.1", "2.1" },
            { "21.2.2", "2.2" },
            { "21.2.3", "2.3" }
        };

        /// <summary>
        /// Scans the rows in order and returns the first match. For example, "21.2.2" yields "2.2",
        /// while an unknown or null input returns false with an empty toolVersion.
        /// </summary>
        public static bool TryGetToolVersionForPackage(string packageVersion, out string toolVersion)
        {
            string package = NormalizeValue(packageVersion);
            for (int i = 0; i < AllowedPackageToolVersions.GetLength(0); i++)
            {
                if (TextEquals(AllowedPackageToolVersions[i, 0], package))
                {
                    toolVersion = AllowedPackageToolVersions[i, 1];
                    return true;
                }
            }

            toolVersion = string.Empty;
            return false;
        }

        public static bool IsAllowedPackageVersion(string packageVersion)
        {
            string toolVersion;
            return TryGetToolVersionForPackage(packageVersion, out toolVersion);
        }

        public static bool IsAllowedToolVersion(string toolVersion)
        {
            string tool = NormalizeValue(toolVersion);
            for (int i = 0; i < AllowedPackageToolVersions.GetLength(0); i++)
            {
                if (TextEquals(AllowedPackageToolVersions[i, 1], tool))
                {
                    return true;
                }
            }

            return false;
        }

        private static string NormalizeValue(string value)
        {
            return (value ?? string.Empty).Trim();
        }

        private static bool TextEquals(string left, string right)
        {
            return string.Equals(NormalizeValue(left), NormalizeValue(right), System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
