namespace LauncherEditor;

/// <summary>
/// The text effect and motion style names TextMotionPanel switches on; the value is the name
/// stored in LauncherElementData.TextMotionStyle.
/// </summary>
internal static class FullTextEffects
{
    public const string BlurUnblur = "BlurUnblur";
    public const string Bounce = "Bounce";
    public const string Breath = "Breath";
    public const string Crisp = "Crisp";
    public const string ElasticShake = "ElasticShake";
    public const string Firework = "Firework";
    public const string FireworkPop = "FireworkPop";
    public const string Flash = "Flash";
    public const string Flicker = "Flicker";
    public const string Float = "Float";
    public const string FocusFade = "FocusFade";
    public const string Glow = "Glow";
    public const string GlowBreath = "GlowBreath";
    public const string Jelly = "Jelly";
    public const string JellyWobble = "JellyWobble";
    public const string Lift = "Lift";
    public const string Lightning = "Lightning";
    public const string LightningFlicker = "LightningFlicker";
    public const string LiquidPulse = "LiquidPulse";
    public const string Pan = "Pan";
    public const string RgbPulse = "RgbPulse";
    public const string RiseUp = "RiseUp";
    public const string Shake = "Shake";
    public const string SlideLeft = "SlideLeft";
    public const string SlideRight = "SlideRight";
    public const string SnowFloat = "SnowFloat";
    public const string SoftShake = "SoftShake";
    public const string Sparkle = "Sparkle";
    public const string Sway = "Sway";
    public const string TitleLift = "TitleLift";
}
