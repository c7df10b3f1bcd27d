using System.Drawing;
using System.Windows.Forms;

namespace SOLRAVIK
{
    /// <summary>
    /// The UI font of a language: Microsoft YaHei for Chinese (cn/zh), Segoe UI otherwise.
    /// </summary>
    internal static class AppFontHelper
    {
        private static bool IsChinese(string lang)
        {
            string v = (lang ?? "").Trim().ToLowerInvariant();
            return v == "cn" || v == "zh";
        }

        public static Font CreateUiFont(string lang, float size, FontStyle style)
        {
            return new Font(IsChinese(lang) ? "Microsoft YaHei" : "Segoe UI", size, style);
        }

        /// <summary>
        /// In Chinese, gives the control and all its children the Chinese face at their own size
        /// and style; in other languages it changes nothing.
        /// </summary>
        public static void ApplyChineseFont(Control control)
        {
            if (control == null || !IsChinese(RuntimeState.CurrentLanguage)) return;
            control.Font = CreateUiFont("cn", control.Font.Size, control.Font.Style);
            foreach (Control child in control.Controls) ApplyChineseFont(child);
        }
    }
}
