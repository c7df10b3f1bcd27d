/*
 * Protects settings strings with Windows DPAPI under the current user's scope plus fixed extra
 * entropy, and stores the result as Base64 so it fits in a text file; protected values can only be
 * decrypted under the same user account.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace START_MU
{
    internal static class SecureConfig
    {
        private static readonly byte[] entropy = Encoding.UTF8.GetBytes("START_MU_SERVER_2026_CFG");

        /// <summary>
        /// Null or empty input, and any failure during protection, both give "" rather than an
        /// exception.
        /// </summary>
        public static string Encrypt(string text)
        {
            try
            {
                if (string.IsNullOrEmpty(text))
                {
                    return "";
                }

                byte[] plain = Encoding.UTF8.GetBytes(text);

                byte[] cipher = ProtectedData.Protect(
                    plain,
                    entropy,
                    DataProtectionScope.CurrentUser
                );

                return Convert.ToBase64String(cipher);
            }
            catch
            {
                return "";
            }
        }

        public static string Decrypt(string text)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(text))
                {
                    return "";
                }

                // Input that is not valid Base64 or fails to unprotect, such as a plain "abc", is
                // caught below and returned unchanged, so plaintext values pass through as they
                // are.
                byte[] cipher = Convert.FromBase64String(text);

                byte[] plain = ProtectedData.Unprotect(
                    cipher,
                    entropy,
                    DataProtectionScope.CurrentUser
                );

                return Encoding.UTF8.GetString(plain);
            }
            catch
            {
                // Nếu giải mã lỗi, trả lại chuỗi gốc tránh crash tool
                return text ?? "";
            }
        }
    }
}
