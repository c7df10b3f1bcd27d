using System;
using System.IO;

namespace LauncherSupport
{
    /// <summary>
    /// Writes a per-user browser emulation value named after this executable so the embedded web
    /// view renders in the chosen mode.
    /// </summary>
    public static class BrowserEmulationSetter
    {
        private const int EmulationMode = 11001;

        public static void ApplyBrowserEmulation()
        {
            // Any failure, including registry access denial, is swallowed so start-up continues
            // with the default rendering mode.
            try
            {
                string? p = GetExecutableName();
                if (string.IsNullOrWhiteSpace(p))
                {
                    return;
                }

                // Both registry views are written so the value is found whichever bitness the host
                // reads under.
                WriteEmulationValue(Microsoft.Win32.RegistryView.Registry32, p);
                WriteEmulationValue(Microsoft.Win32.RegistryView.Registry64, p);
            }
            catch
            {
            }
        }

        private static string? GetExecutableName()
        {
            string? exe = Environment.ProcessPath;
            if (string.IsNullOrWhiteSpace(exe))
            {
                exe = System.Diagnostics.Process.GetCurrentProcess().MainModule?.FileName;
            }

            // Only the file name is kept because the value is keyed by executable name, not full
            // path.
            string? main = string.IsNullOrWhiteSpace(exe)
                ? null
                : Path.GetFileName(exe);
            return main;
        }

        private static void WriteEmulationValue(Microsoft.Win32.RegistryView view, string exeName)
        {
            using Microsoft.Win32.RegistryKey baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, view);
            using Microsoft.Win32.RegistryKey? featureKey = baseKey.CreateSubKey(Localization.StringTable.Bt(), writable: true);
            if (featureKey is null)
            {
                return;
            }

            object? current = featureKey.GetValue(exeName);
            // Skipping an identical value avoids a needless registry write on every launch.
            if (current is int value && value == EmulationMode)
            {
                return;
            }

            featureKey.SetValue(exeName, EmulationMode, Microsoft.Win32.RegistryValueKind.DWord);
        }
    }
}
