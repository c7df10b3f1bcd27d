/*
 * Holds one constant string listing screen resolutions as pipe-separated entries.
 */
namespace LauncherEditor;

internal static class SettingsResolutionCatalog
{
    /// <summary>
    /// Each entry is width x height, a space, then an aspect label, with (Wide) after 16x9 and
    /// 16x10; entries are unsorted, so 1152x864 comes last.
    /// </summary>
    public const string Options =
        "800x600 4x3|1024x768 4x3|1280x720 16x9 (Wide)|1280x800 16x10 (Wide)|" +
        "1280x960 4x3|1440x1080 4x3|1600x900 16x9 (Wide)|1600x1200 4x3|" +
        "1680x1050 16x10 (Wide)|1920x1080 16x9 (Wide)|1920x1200 16x10 (Wide)|" +
        "1920x1440 4x3|2048x1536 4x3|2560x1440 16x9 (Wide)|2560x1600 16x10 (Wide)|" +
        "3840x2160 16x9 (Wide)|1152x864 4x3";
}
