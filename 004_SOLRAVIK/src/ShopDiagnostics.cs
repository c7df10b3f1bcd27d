/*
 * Formats shop events and exceptions into single-line log records and passes them to SolravikLog
 * under the SHOP tag. Info and Error return early unless RuntimeState.PhanQuyen equals 50.
 * Otherwise they hand off to Write, which builds "[LEVEL] action | key=value ..." with each value
 * and the exception text run through Sanitize. Mask is a separate helper for shortening a value
 * before it is logged.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SOLRAVIK
{
    internal static class ShopDiagnostics
    {
        /// <summary>
        /// Cap on a sanitized value's length. Longer values are cut to this many characters plus
        /// "...".
        /// </summary>
        private const int MaxFieldLength = 512;

        public static void Info(string action, IDictionary<string, string> fields = null)
        {
            if (!IsEnabled())
            {
                return;
            }

            Write("INFO", action, fields, null);
        }

        public static void Error(string action, Exception ex, IDictionary<string, string> fields = null)
        {
            if (!IsEnabled())
            {
                return;
            }

            Write("ERROR", action, fields, ex);
        }

        /// <summary>
        /// Example: " abcdefghij " trims to ten characters and becomes "abcd...ghij". Eight or
        /// fewer characters give "***", and null or whitespace gives an empty string.
        /// </summary>
        public static string Mask(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return "";
            }

            value = value.Trim();
            if (value.Length <= 8)
            {
                return "***";
            }

            return value.Substring(0, 4) + "..." + value.Substring(value.Length - 4);
        }

        private static bool IsEnabled()
        {
            return RuntimeState.PhanQuyen == 50;
        }

        /// <summary>
        /// Fields appear in the dictionary's enumeration order. Only values are sanitized; keys are
        /// appended as they are.
        /// </summary>
        private static void Write(string level, string action, IDictionary<string, string> fields, Exception ex)
        {
            try
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("[");
                builder.Append(level);
                builder.Append("] ");
                builder.Append(action ?? "");
                if (fields != null)
                {
                    foreach (KeyValuePair<string, string> field in fields)
                    {
                        builder.Append(" | ");
                        builder.Append(field.Key);
                        builder.Append("=");
                        builder.Append(Sanitize(field.Value));
                    }
                }

                if (ex != null)
                {
                    builder.Append(" | exception=");
                    // Only the exception's type name and message are recorded, not its stack trace
                    // or inner exceptions.
                    builder.Append(Sanitize(ex.GetType().FullName + ": " + ex.Message));
                }

                SolravikLog.Write("SHOP", builder.ToString());
            }
            catch
            {
                // Diagnostics must never change shop behavior.
            }
        }

        private static string SanitizedNewlineReplacement()
        {
            return @"\n";
        }

        private static string Sanitize(string value)
        {
            if (value == null)
            {
                return "";
            }

            // "\r\n" is replaced first so a Windows line break becomes one literal \n rather than
            // two. Newlines in a value therefore cannot split the record across lines.
            string sanitized = value
                .Replace("\r\n", SanitizedNewlineReplacement())
                .Replace("\r", SanitizedNewlineReplacement())
                .Replace("\n", SanitizedNewlineReplacement());
            if (sanitized.Length <= MaxFieldLength)
            {
                return sanitized;
            }

            // Example: a 600-character value keeps its first 512 characters and gains "...",
            // giving 515 characters.
            return sanitized.Substring(0, MaxFieldLength) + "...";
        }
    }
}
