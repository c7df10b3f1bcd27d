/*
 * Holds every setting of one placed launcher element as a flat set of mutable auto-properties,
 * with no behaviour of its own. The Type value sits beside fields for images, text, media,
 * buttons, groups, sound, web content, progress bars, layering and placement in the same object.
 * Properties without initializers start at null, false or zero. The ones with initializers give a
 * new instance working defaults such as full opacity, looping autoplayed media and inclusion in
 * export.
 */
using System;
using System.IO.Compression;
using System.Net.Http;
using System.Text.Json;

namespace LauncherEditor
{
    /// <summary>
    /// Sealed and without a declared constructor, so the compiler-supplied parameterless
    /// constructor creates every instance and runs all property initializers below before any
    /// caller assigns values; a caller that sets only some properties leaves the rest at these
    /// defaults.
    /// </summary>
    public sealed class LauncherElementData
    {
        public string ElementId { get; set; }
        public LauncherElementType Type { get; set; }
        /// <summary>
        /// Image sources come in pairs of a path and an embedded asset key for the normal, hover
        /// and pressed states; this class does not check the pairs, so both halves, one half or
        /// neither may be set.
        /// </summary>
        public string ImagePath { get; set; }
        public bool ImageFlipHorizontal { get; set; }
        public bool ImageFlipVertical { get; set; }
        public string EmbeddedAssetKey { get; set; }
        public string HoverImagePath { get; set; }
        public string HoverEmbeddedAssetKey { get; set; }
        public string PressedImagePath { get; set; }
        public string PressedEmbeddedAssetKey { get; set; }
        public string Text { get; set; }
        public string Foreground { get; set; }
        public string TextColorMode { get; set; }
        public string TextGradientColor { get; set; }
        public string Background { get; set; }
        public string BackgroundSecondary { get; set; }
        public string FrameMode { get; set; }
        public string FrameFillStyle { get; set; }
        public string FrameBorderStyle { get; set; }
        public string FrameBorderSecondary { get; set; }
        public string FrameMediaKind { get; set; }
        public string FrameChromaKeyMode { get; set; }
        public bool MediaMuted { get; set; }
        public bool MediaAutoDetectChroma { get; set; }
        /// <summary>
        /// Media starts looping and auto-playing, while MediaMuted and MediaAutoDetectChroma above
        /// start false because bool properties without an initializer take the default value.
        /// </summary>
        public bool MediaLoop { get; set; } = true;
        public bool MediaAutoPlay { get; set; } = true;
        public string MediaChromaColor { get; set; }
        /// <summary>
        /// Chroma strength starts halfway at 0.5, and opacity and speed ratio at 1; these doubles
        /// have no range checks here, so any value assigned is stored as given.
        /// </summary>
        public double MediaChromaStrength { get; set; } = 0.5;
        public double MediaOpacity { get; set; } = 1;
        public double MediaSpeedRatio { get; set; } = 1;
        public double MediaEdgeFade { get; set; }
        public string FontFamily { get; set; }
        public string FontStyleKey { get; set; }
        public double BackgroundOpacity { get; set; } = 1;
        /// <summary>
        /// Frame border thickness starts at 2, whereas ButtonBorderThickness further down has no
        /// initializer and starts at 0.
        /// </summary>
        public double FrameBorderThickness { get; set; } = 2;
        public string TextAlignment { get; set; }
        public string TextDecorationStyle { get; set; }
        public string TextCaseMode { get; set; }
        public double TextLetterSpacing { get; set; }
        /// <summary>
        /// Text opacity and text effect opacity default to 100 rather than the 1 used by
        /// MediaOpacity and BackgroundOpacity, so code that reads these fields must not assume they
        /// share one default.
        /// </summary>
        public double TextOpacity { get; set; } = 100;
        /// <summary>
        /// Line spacing starts at 1.2 and motion speed and intensity at 1, while letter spacing,
        /// effect curve and blur radius start at 0; roundness and spread start at 50.
        /// </summary>
        public double TextLineSpacing { get; set; } = 1.2;
        public string TextEffectStyle { get; set; }
        public string TextEffectColor { get; set; }
        public string TextMotionStyle { get; set; }
        public string TextMotionUnit { get; set; }
        public double TextMotionSpeed { get; set; } = 1;
        public double TextMotionIntensity { get; set; } = 1;
        public double TextEffectCurve { get; set; }
        public double TextEffectRoundness { get; set; } = 50;
        public double TextEffectSpread { get; set; } = 50;
        public double TextEffectOpacity { get; set; } = 100;
        public double TextBlurRadius { get; set; }
        public bool UseImageBackground { get; set; }
        public double CornerRadius { get; set; }
        public string ButtonVisualSource { get; set; }
        public string ButtonShapeKind { get; set; }
        public string ButtonFillMode { get; set; }
        public string ButtonBorderMode { get; set; }
        public string ButtonBorderColor { get; set; }
        public string ButtonBorderSecondary { get; set; }
        public double ButtonBorderThickness { get; set; }
        /// <summary>
        /// Starts true, unlike UpdateLauncherAutomatically and UpdateLauncherWithButton below,
        /// which start false.
        /// </summary>
        public bool UpdateGameWithButton { get; set; } = true;
        public string ButtonAction { get; set; }
        public string ButtonLink { get; set; }
        public string ButtonKind { get; set; }
        public string ButtonRole { get; set; }
        public string ButtonWindowTitle { get; set; }
        public string ButtonWindowContent { get; set; }
        public bool UpdateLauncherAutomatically { get; set; }
        public bool UpdateLauncherWithButton { get; set; }
        public string UpdateLauncherExecutable { get; set; }
        public string ButtonTargetGroup { get; set; }
        public string ButtonTargetState { get; set; }
        /// <summary>
        /// An int that starts at 0; nothing in this class checks it against any list of servers.
        /// </summary>
        public int ButtonServerIndex { get; set; }
        public string UpdateVisibilityMode { get; set; }
        public bool RequireUpdateBeforeAction { get; set; }
        public string ButtonIdleEffect { get; set; }
        public string HoverEffect { get; set; }
        public string ClickEffect { get; set; }
        public string GroupName { get; set; }
        public string GroupState { get; set; }
        /// <summary>
        /// GroupName, GroupState and IsDefaultGroupState are separate values on each element, so
        /// this class cannot stop several elements from marking themselves as the default state of
        /// one group.
        /// </summary>
        public bool IsDefaultGroupState { get; set; }
        /// <summary>
        /// Options are held as a single string rather than a collection, so any splitting into
        /// separate options happens outside this class.
        /// </summary>
        public string SelectOptions { get; set; }
        public string SettingsLanguageMode { get; set; }
        public bool IsChecked { get; set; }
        public string SoundPath { get; set; }
        public string SoundEmbeddedAssetKey { get; set; }
        public string SoundMode { get; set; }
        public bool LoopSound { get; set; }
        /// <summary>
        /// Sound auto-plays at volume 1 by default but does not loop, since LoopSound has no
        /// initializer.
        /// </summary>
        public bool AutoPlaySound { get; set; } = true;
        public double Volume { get; set; } = 1;
        public bool ShowSoundToggle { get; set; }
        public string SoundToggleText { get; set; }
        public string WebsiteUrl { get; set; }
        public string WebsiteMode { get; set; }
        public string ProgressKind { get; set; }
        public string ProgressStyle { get; set; }
        public string ProgressColorMode { get; set; }
        public string ProgressTrackColor { get; set; }
        public string ProgressFillColorSecondary { get; set; }
        public string ProgressTrackImagePath { get; set; }
        public string ProgressTrackEmbeddedAssetKey { get; set; }
        public string ProgressFillImagePath { get; set; }
        public string ProgressFillEmbeddedAssetKey { get; set; }
        public string ProgressEffect { get; set; }
        public string ProgressEffectColor { get; set; }
        public string ProgressBorderColor { get; set; }
        public string ProgressTextColor { get; set; }
        public string ProgressTextPlacement { get; set; }
        /// <summary>
        /// Percent and status text are enabled by default; border thickness starts at 1, bar height
        /// at 24 and both text offsets at 0.
        /// </summary>
        public bool ProgressShowPercent { get; set; } = true;
        public bool ProgressShowStatusText { get; set; } = true;
        public string ProgressStatusTextAlignment { get; set; }
        public string ProgressPercentAlignment { get; set; }
        public double ProgressBorderThickness { get; set; } = 1;
        public string ProgressUpdateText { get; set; }
        public string ProgressCompletedText { get; set; }
        public double ProgressBarHeight { get; set; } = 24;
        public double ProgressTextOffsetX { get; set; }
        public double ProgressTextOffsetY { get; set; }
        /// <summary>
        /// FontSize has no initializer and starts at 0, unlike the text spacing and motion values
        /// above.
        /// </summary>
        public double FontSize { get; set; }
        public double RotationAngle { get; set; }
        public int LayerIndex { get; set; }
        public string LayerName { get; set; }
        public bool IsHidden { get; set; }
        public bool IsLocked { get; set; }
        /// <summary>
        /// New elements are included in launcher export and the settings safe area by default,
        /// while IsHidden and IsLocked start false.
        /// </summary>
        public bool IncludeInLauncherExport { get; set; } = true;
        public bool IncludeInSettingsSafeArea { get; set; } = true;
        /// <summary>
        /// X, Y, Width and Height all start at 0, so a new element has zero size until a caller
        /// sets them.
        /// </summary>
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
