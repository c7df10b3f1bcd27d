namespace LauncherEditor;

/// <summary>
/// Values of the launcher-update window (CauHinhCapNhatLauncherData) that its preview falls back
/// to, and the style names stored in KieuThanhTai, KieuMauThanhTai and HieuUngThanhTai.
/// </summary>
internal static class LauncherDefaults
{
    public const string ContentFontFamily = "Segoe UI";
    public const string ContentTextColor = "#FFFFFFFF";
    public const string ProgressColor = "#FF2FA4FF";
    public const string ProgressSecondaryColor = "#FF6EC7FF";
    public const string ProgressTrackColor = "#FF20242B";
    public const string ProgressBorderColor = "#FF3A3F4B";
    public const string ProgressStyleColor = "Color";
    public const string ProgressStyleImage = "Image";
    public const string ColorModeSingle = "Solid";
    public const string EffectGlow = "Glow";
    public const string EffectPulse = "Pulse";
    public const string EffectStripes = "Stripe";
    public const string EffectGradientMove = "Wave";
    public const string EffectParticles = "Spark";
    /// <summary>One diagonal stripe of the stripe effect's tile, in a 16 by 16 box.</summary>
    public const string ProgressStripeGeometry = "M 0,0 L 8,0 L 16,16 L 8,16 Z";
}

/// <summary>The Lang keys of the launcher-update window's preview.</summary>
internal static class EditorTextKeys
{
    public const string CompletionPreviewTitle = "LauncherUpdaterPreviewButton";
    public const string CompletionPreviewHint = "LauncherUpdaterHelp";
    public const string WindowTitleFallback = "LauncherUpdaterDefaultWindowTitle";
    public const string WindowContentFallback = "LauncherUpdaterDefaultStatusText";
    public const string PercentSuffix = "%";
}
