/*
 * Builds the portal's base address and full request URLs from the selected server code.
 * GetSubDomain reduces CurrentServer to one of three subdomains, Domain joins it to the fixed
 * root, and BaseUrl adds a scheme unless the PORTAL_BASE_URL environment variable replaces the
 * whole address. BuildUrl then appends a normalized path.
 */
using System;

namespace START_MU
{
    internal static class DomainHelper
    {
        private const string RootDomain = "game-portal.example";

        /// <summary>
        /// A null code falls back to "en", and input is trimmed and lowercased first, so " VI "
        /// becomes "vn"; any unrecognized code, such as "fr", also gives "en".
        /// </summary>
        public static string GetSubDomain()
        {
            // "vi" được chuẩn hóa thành "vn", "zh" thành "cn"
            var server = (CurrentServer ?? "en")
                .Trim()
                .ToLowerInvariant();

            switch (server)
            {
                case "vn":
                case "vi":
                    return "vn";

                case "zh":
                case "cn":
                    return "cn";

                case "en":
                default:
                    return "en";
            }
        }

        public static string Domain()
        {
            return GetSubDomain() + "." + RootDomain;
        }

        /// <summary>
        /// The environment variable PORTAL_BASE_URL, when set, replaces the portal's address
        /// (e.g. http://127.0.0.1:8080 for the stand-in in stubs/).
        /// </summary>
        public static string ConfiguredBaseUrl()
        {
            var configured = Environment.GetEnvironmentVariable("PORTAL_BASE_URL");
            return string.IsNullOrWhiteSpace(configured) ? null : configured.Trim().TrimEnd('/');
        }

        public static string BaseUrl()
        {
            if (ConfiguredBaseUrl() != null)
            {
                return ConfiguredBaseUrl();
            }

            // CN: http, còn lại: https
            if (GetSubDomain() == "cn")
            {
                return "http://" + Domain();
            }

            return "https://" + Domain();
        }

        /// <summary>
        /// A null or blank path returns the base address alone; otherwise a missing leading slash
        /// is added, so "api/login" becomes BaseUrl() + "/api/login".
        /// </summary>
        public static string BuildUrl(string path = "")
        {
            var p = (path ?? "").Trim();

            if (string.IsNullOrEmpty(p))
            {
                return BaseUrl();
            }

            if (!p.StartsWith("/"))
            {
                p = "/" + p;
            }

            return BaseUrl() + p;
        }

        public static string CurrentServer { get; set; } = "en";
    }
}
