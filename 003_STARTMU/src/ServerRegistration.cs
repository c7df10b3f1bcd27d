using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace START_MU
{
    /// <summary>
    /// This machine's hardware code and the portal's check that the code is a server registered to
    /// the logged-in account (posted to /admin/dataload-ajax/register/checksvregister).
    /// </summary>
    internal static class ServerRegistration
    {
        private static string hardwareCode;

        /// <summary>
        /// A SHA-256 of the machine name and the sorted MAC addresses, shown as five groups of four
        /// hex digits; the same on every run of the same machine.
        /// </summary>
        public static string GetLocalHardwareCode()
        {
            if (hardwareCode != null) return hardwareCode;
            var parts = new List<string> { Environment.MachineName };
            try
            {
                parts.AddRange(NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Select(n => n.GetPhysicalAddress().ToString())
                    .Where(m => m.Length > 0 && m.Trim('0').Length > 0)
                    .OrderBy(m => m, StringComparer.Ordinal));
            }
            catch
            {
            }

            using (var sha = SHA256.Create())
            {
                string hex = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(string.Join("|", parts)))).Replace("-", "");
                hardwareCode = string.Join("-", Enumerable.Range(0, 5).Select(i => hex.Substring(i * 4, 4)));
            }
            return hardwareCode;
        }

        public static async Task<ServerRegistrationResult> CheckAsync(string hwid)
        {
            var result = new ServerRegistrationResult
            {
                Hwid = hwid ?? "",
                Email = ServerAuthState.Email,
                ApiUrl = DomainHelper.BuildUrl("/admin/dataload-ajax/register/checksvregister")
            };
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.Timeout = TimeSpan.FromSeconds(20);
                    var values = new Dictionary<string, string>
                    {
                        { "email", ServerAuthState.Email ?? "" },
                        { "toolstoken", ServerAuthState.ToolToken ?? "" },
                        { "hwid", result.Hwid },
                        { "keytools", ServerApiSecurity.ToolKey }
                    };
                    var response = await httpClient.PostAsync(result.ApiUrl, new FormUrlEncodedContent(values));
                    result.RawResponse = (await response.Content.ReadAsStringAsync() ?? "").Trim();
                    result.IsValid = response.IsSuccessStatusCode && Regex.IsMatch(result.RawResponse, "\"ok\"\\s*:\\s*true", RegexOptions.IgnoreCase);
                    result.Message = ServerLoginForm.ExtractJsonString(result.RawResponse, "message");
                    result.Code = ServerLoginForm.ExtractJsonString(result.RawResponse, "code");
                    result.RegisteredIp = ServerLoginForm.ExtractJsonString(result.RawResponse, "registered_ip");
                    result.WanIp = ServerLoginForm.ExtractJsonString(result.RawResponse, "ip");
                    string email = ServerLoginForm.ExtractJsonString(result.RawResponse, "email");
                    if (!string.IsNullOrWhiteSpace(email)) result.Email = email;
                }
            }
            catch (Exception ex)
            {
                result.IsValid = false;
                result.Message = ex.Message;
            }
            return result;
        }

        public static void ShowFailureDialog(IWin32Window owner, ServerRegistrationResult result)
        {
            string message = result == null || string.IsNullOrWhiteSpace(result.Message) ? "SERVER_NOT_REGISTERED" : result.Message;
            MessageBox.Show(owner,
                Lang.T("Error") + ": " + ServerApiSecurity.SanitizeForDisplay(message) + Environment.NewLine + Lang.T("HardwareCode") + ": " + (result == null ? "" : result.Hwid),
                Lang.T("ErrorNotice"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
