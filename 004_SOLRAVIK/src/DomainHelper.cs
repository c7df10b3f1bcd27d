namespace SOLRAVIK
{
    /// <summary>
    /// Centralized server/domain helpers.
    /// Config Server: vn | cn | en  (default: vn)
    ///   vn -> vn.appserver.example
    ///   cn -> cn.appserver.example
    ///   en -> en.appserver.example
    /// </summary>
    internal static class DomainHelper
    {
        private const string RootDomain = "appserver.example";

        /// <summary>
        /// Returns only the subdomain token: "vn" | "cn" | "en"
        /// </summary>
        public static string GetSubDomain()
        {
            // Case and surrounding spaces are ignored. "vi" and "zh" are aliases for "vn" and
            // "cn", and null or any unknown value falls back to "vn".
            string server = (CurrentServer ?? "vn").Trim().ToLowerInvariant();
            switch (server)
            {
                case "vn":
                case "vi":
                    return "vn";
                case "cn":
                case "zh":
                    return "cn";
                case "en":
                    return "en";
                default:
                    return "vn";
            }
        }

        /// <summary>
        /// Returns full root domain: "vn.appserver.example" | "cn.appserver.example" | "en.appserver.example"
        /// </summary>
        public static string Domain()
        {
            return GetSubDomain() + ".appserver.example";
        }

        /// <summary>
        /// The environment variable PORTAL_BASE_URL, when set, replaces the portal's address
        /// (e.g. http://127.0.0.1:8080 for the stand-in in stubs/), as in 003.
        /// </summary>
        public static string ConfiguredBaseUrl()
        {
            string configured = System.Environment.GetEnvironmentVariable("PORTAL_BASE_URL");
            // A trailing '/' is trimmed so BuildUrl can always add its own leading slash.
            return string.IsNullOrWhiteSpace(configured) ? null : configured.Trim().TrimEnd('/');
        }

        public static string BaseUrl()
        {
            if (ConfiguredBaseUrl() != null) return ConfiguredBaseUrl();
            // Only the "cn" server uses plain http. When PORTAL_BASE_URL is set, it overrides the
            // scheme as well as the host.
            if (GetSubDomain() == "cn") return "http://" + Domain();
            return "https://" + Domain();
        }

        public static string BuildUrl(string path = "")
        {
            var p = (path ?? "").Trim();
            if (string.IsNullOrEmpty(p)) return BaseUrl();
            if (!p.StartsWith("/")) p = "/" + p;
            return BaseUrl() + p;
        }

        public static string CurrentServer { get; set; } = "vn"; // mặc định: VN
    }
}
