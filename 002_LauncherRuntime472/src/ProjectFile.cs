/*
 * Holds a launcher project's saved layout: the design canvas and export sizes and offsets for the
 * main view and the settings view, the element list of each, named assets, a language value and
 * update settings.
 */
using System.Collections.Generic;

namespace LauncherRuntime472
{
    /// <summary>
    /// A plain property bag with no logic. The lists and the dictionary stay null until something
    /// assigns them.
    /// </summary>
    public class ProjectFile
    {
        public string ToolVersion { get; set; }
        public double CanvasWidth { get; set; }
        public double CanvasHeight { get; set; }
        public string LauncherExportSizeMode { get; set; }
        public double LauncherExportWidth { get; set; }
        public double LauncherExportHeight { get; set; }
        public double LauncherExportX { get; set; }
        public double LauncherExportY { get; set; }
        public List<ElementData> Elements { get; set; }
        public double SettingsCanvasWidth { get; set; }
        public double SettingsCanvasHeight { get; set; }
        public string SettingsExportSizeMode { get; set; }
        public double SettingsExportWidth { get; set; }
        public double SettingsExportHeight { get; set; }
        public double SettingsExportX { get; set; }
        public double SettingsExportY { get; set; }
        public List<ElementData> SettingsElements { get; set; }
        public Dictionary<string, string> Assets { get; set; }
        public string Language { get; set; }
        public UpdateConfigData UpdateConfig { get; set; }
    }
}
