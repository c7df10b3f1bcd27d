/*
 * Holds the settings of one launcher project: a main canvas and a settings canvas, each with its
 * own element list, canvas size and export region and size mode, plus the server, language, update
 * settings and a string-to-string asset map. Every property is a plain settable value with a
 * default, so a fresh instance is already a usable empty project.
 */
using System;
using System.Collections.Generic;

namespace LauncherEditor
{
    public sealed class LauncherProjectFile
    {
        public int Version { get; set; } = 1;

        public string ToolVersion { get; set; } = Localization.StringTable.B();

        public EditorServer Server { get; set; }

        public EditorLanguage Language { get; set; }

        public UpdateConfigData UpdateConfig { get; set; } = new UpdateConfigData();

        /// <summary>
        /// The default export region of 900 by 600 at (190, 60) sits centred in this 1280 by 720
        /// canvas: 190 + 900 + 190 = 1280 and 60 + 600 + 60 = 720.
        /// </summary>
        public double CanvasWidth { get; set; } = 1280;

        public double CanvasHeight { get; set; } = 720;

        public string LauncherExportSizeMode { get; set; } = Localization.StringTable.Wz();

        public double LauncherExportWidth { get; set; } = 900;

        public double LauncherExportHeight { get; set; } = 600;

        public double LauncherExportX { get; set; } = 190;

        public double LauncherExportY { get; set; } = 60;

        public List<LauncherElementData> Elements { get; set; } = new List<LauncherElementData>();

        public double SettingsCanvasWidth { get; set; } = 420;

        public double SettingsCanvasHeight { get; set; } = 390;

        public string SettingsExportSizeMode { get; set; } = Localization.StringTable.Bo();

        /// <summary>
        /// The default settings export region matches the 420 by 390 settings canvas and starts at
        /// (0, 0), so it covers the whole canvas.
        /// </summary>
        public double SettingsExportWidth { get; set; } = 420;

        public double SettingsExportHeight { get; set; } = 390;

        public double SettingsExportX { get; set; }

        public double SettingsExportY { get; set; }

        public List<LauncherElementData> SettingsElements { get; set; } = new List<LauncherElementData>();

        public Dictionary<string, string> Assets { get; set; } = new Dictionary<string, string>();
    }
}
