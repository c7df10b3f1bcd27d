/*
 * Registers the running executable's file name under the current user's FEATURE_BROWSER_EMULATION
 * key, so that WebBrowser controls hosted in this process render in IE11 mode. The same DWORD is
 * written to both the 32-bit and 64-bit registry views. Every failure is swallowed so that startup
 * carries on.
 */
using System.IO;
using Microsoft.Win32;

namespace LauncherRuntime472
{
    public static class BrowserEmulation
    {
        private const int Ie11EdgeMode = 11001;

        public static void EnsureIe11ForCurrentProcess()
        {
            try
            {
                // Only the file name is used, because the feature key holds one value per
                // executable name. An empty name leaves the registry untouched.
                string exeName = Path.GetFileName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                if (string.IsNullOrEmpty(exeName))
                {
                    return;
                }

                SetForView(RegistryView.Registry32, exeName);
                SetForView(RegistryView.Registry64, exeName);
            }
            catch
            {
            }
        }

        private static void SetForView(RegistryView view, string exeName)
        {
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, view))
                using (RegistryKey key = baseKey.CreateSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION"))
                {
                    if (key == null)
                    {
                        return;
                    }

                    // The value name is the exe name and the data is 11001, so re-running simply
                    // overwrites the same value.
                    key.SetValue(exeName, Ie11EdgeMode, RegistryValueKind.DWord);
                }
            }
            catch
            {
            }
        }
    }
}
