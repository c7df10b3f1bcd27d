/*
 * Holds the settings of one element as a flat set of public read-write properties, with no
 * methods, checks or links between properties, so every value is kept exactly as assigned. Choices
 * such as kinds, modes, styles, colors, paths and keys are stored as strings, so nothing here
 * limits them to known values or parses them. Only TextOpacity and TextLineSpacing start with a
 * non-default value. Every other string starts null, every number zero and every flag false.
 */
namespace LauncherRuntime472
{
    public class ElementData
    {
        /// <summary>
        /// Type is a plain string, and nothing in this class ties the other properties to it. One
        /// instance can therefore carry button, progress, media and sound settings at the same
        /// time.
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// An embedded asset key and an image path can both be set on the same instance. This class
        /// keeps both and does not choose between them.
        /// </summary>
        public string EmbeddedAssetKey { get; set; }
        public string HoverEmbeddedAssetKey { get; set; }
        public string PressedEmbeddedAssetKey { get; set; }
        public string ImagePath { get; set; }
        public bool ImageFlipHorizontal { get; set; }
        public bool ImageFlipVertical { get; set; }
        public string HoverImagePath { get; set; }
        public string PressedImagePath { get; set; }
        public string Text { get; set; }
        public string Foreground { get; set; }
        public string TextColorMode { get; set; }
        public string TextGradientColor { get; set; }
        public string Background { get; set; }
        public string BackgroundSecondary { get; set; }
        public string ButtonVisualSource { get; set; }
        public string ButtonShapeKind { get; set; }
        public string ButtonFillMode { get; set; }
        public string ButtonBorderMode { get; set; }
        public string ButtonBorderColor { get; set; }
        public string ButtonBorderSecondary { get; set; }
        /// <summary>
        /// Starts at 0 and has no bounds here, so a negative thickness is stored as given.
        /// </summary>
        public double ButtonBorderThickness { get; set; }
        public string FrameMode { get; set; }
        public string FrameFillStyle { get; set; }
        public string FrameBorderStyle { get; set; }
        public string FrameBorderSecondary { get; set; }
        public string FrameMediaKind { get; set; }
        public string FrameChromaKeyMode { get; set; }
        public bool MediaMuted { get; set; }
        public bool MediaLoop { get; set; }
        public bool MediaAutoPlay { get; set; }
        public bool MediaAutoDetectChroma { get; set; }
        /// <summary>
        /// These media numbers all start at 0. Unlike TextOpacity, a fresh instance carries zero
        /// opacity and zero speed ratio unless they are assigned.
        /// </summary>
        public double MediaChromaStrength { get; set; }
        public string MediaChromaColor { get; set; }
        public double MediaOpacity { get; set; }
        public double MediaEdgeFade { get; set; }
        public double MediaSpeedRatio { get; set; }
        /// <summary>
        /// Starts at 0, not at the 100.0 used for TextOpacity.
        /// </summary>
        public double BackgroundOpacity { get; set; }
        public double FrameBorderThickness { get; set; }
        public string FontFamily { get; set; }
        public string FontStyleKey { get; set; }
        public string TextAlignment { get; set; }
        public string TextDecorationStyle { get; set; }
        public string TextCaseMode { get; set; }
        public double TextLetterSpacing { get; set; }
        public string TextEffectStyle { get; set; }
        public string TextEffectColor { get; set; }
        public string TextMotionStyle { get; set; }
        public double TextMotionSpeed { get; set; }
        public string TextMotionUnit { get; set; }
        public double TextMotionIntensity { get; set; }
        /// <summary>
        /// The only opacity property here with a non-zero starting value. BackgroundOpacity and
        /// MediaOpacity start at 0.
        /// </summary>
        public double TextOpacity { get; set; } = 100.0;
        public double TextEffectCurve { get; set; }
        public double TextBlurRadius { get; set; }
        /// <summary>
        /// Starts at 1.2 rather than 0, so an instance that never assigns it still has a non-zero
        /// line spacing.
        /// </summary>
        public double TextLineSpacing { get; set; } = 1.2;
        /// <summary>
        /// The initializer sets the value a bool already has by default, so removing it changes
        /// nothing.
        /// </summary>
        public bool UseImageBackground { get; set; } = false;
        public double CornerRadius { get; set; }
        public string ButtonAction { get; set; }
        public string ButtonLink { get; set; }
        public string ButtonKind { get; set; }
        public string ButtonRole { get; set; }
        public string ButtonWindowTitle { get; set; }
        public string ButtonWindowContent { get; set; }
        public bool UpdateLauncherAutomatically { get; set; }
        public bool UpdateLauncherWithButton { get; set; }
        public bool UpdateGameWithButton { get; set; }
        public string UpdateLauncherExecutable { get; set; }
        /// <summary>
        /// An unassigned instance also holds 0 here, so this class cannot tell an unset index from
        /// index 0.
        /// </summary>
        public int ButtonServerIndex { get; set; }
        public string UpdateVisibilityMode { get; set; }
        public bool RequireUpdateBeforeAction { get; set; }
        public string ButtonIdleEffect { get; set; }
        public string HoverEffect { get; set; }
        public string ClickEffect { get; set; }
        public string GroupName { get; set; }
        public string GroupState { get; set; }
        public bool IsDefaultGroupState { get; set; }
        // A SwitchGroupState button shows this state of this group.
        public string ButtonTargetGroup { get; set; }
        public string ButtonTargetState { get; set; }
        /// <summary>
        /// Kept as one string. This class does not split it into separate options.
        /// </summary>
        public string SelectOptions { get; set; }
        public string SettingsLanguageMode { get; set; }
        public bool IsChecked { get; set; }
        public string WebsiteUrl { get; set; }
        public string SoundPath { get; set; }
        public string SoundEmbeddedAssetKey { get; set; }
        public string SoundMode { get; set; }
        public bool AutoPlaySound { get; set; }
        public bool LoopSound { get; set; }
        public bool ShowSoundToggle { get; set; }
        public string SoundToggleText { get; set; }
        /// <summary>
        /// Starts at 0 with no range check, so any double, including a negative one, is stored.
        /// </summary>
        public double Volume { get; set; }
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
        public string ProgressStatusTextAlignment { get; set; }
        public string ProgressPercentAlignment { get; set; }
        public string ProgressUpdateText { get; set; }
        public string ProgressCompletedText { get; set; }
        public double ProgressTextOffsetX { get; set; }
        public double ProgressTextOffsetY { get; set; }
        public bool ProgressShowPercent { get; set; }
        public bool ProgressShowStatusText { get; set; }
        public double ProgressBorderThickness { get; set; }
        public double ProgressBarHeight { get; set; }
        public double FontSize { get; set; }
        public double RotationAngle { get; set; }
        /// <summary>
        /// Nothing here keeps layer indexes unique, so two instances can hold the same LayerIndex.
        /// </summary>
        public int LayerIndex { get; set; }
        public string LayerName { get; set; }
        /// <summary>
        /// IsHidden and IsLocked are independent flags. Setting one does not change the other.
        /// </summary>
        public bool IsHidden { get; set; }
        public bool IsLocked { get; set; }
        /// <summary>
        /// Position and size take any double with no checks. A zero or negative Width or Height is
        /// stored as given.
        /// </summary>
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
