/*
 * A WPF pixel-shader effect for chroma keying: one compiled shader, loaded once from this
 * assembly's resources, is shared by every instance. Each dependency property feeds a shader
 * register: Input goes to sampler 0, and KeyColor, Thresholds, Mode and Strength go to float
 * constants 0 to 3. Setting a property pushes its new value to the GPU. Configure is the clamped
 * entry point for setting all of them together.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
namespace LauncherEditor
{
public sealed class VideoChromaKeyEffect : ShaderEffect
{
    /// <summary>
    /// Static, so the shader file is loaded and parsed once per process rather than once per
    /// effect.
    /// </summary>
    private static readonly PixelShader Shader = CreateShader();
    public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty(nameof(Input), typeof(VideoChromaKeyEffect), 0);
    public static readonly DependencyProperty KeyColorProperty = DependencyProperty.Register(nameof(KeyColor), typeof(Color), typeof(VideoChromaKeyEffect), new UIPropertyMetadata(Colors.Lime, ShaderEffect.PixelShaderConstantCallback(0)));
    /// <summary>
    /// One float2 register carries two values: X is the tolerance and Y is the softness, as packed
    /// by Configure.
    /// </summary>
    public static readonly DependencyProperty ThresholdsProperty = DependencyProperty.Register(nameof(Thresholds), typeof(Point), typeof(VideoChromaKeyEffect), new UIPropertyMetadata(new Point(0.12, 0.12), ShaderEffect.PixelShaderConstantCallback(1)));
    public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(nameof(Mode), typeof(double), typeof(VideoChromaKeyEffect), new UIPropertyMetadata(0.0, ShaderEffect.PixelShaderConstantCallback(2)));
    public static readonly DependencyProperty StrengthProperty = DependencyProperty.Register(nameof(Strength), typeof(double), typeof(VideoChromaKeyEffect), new UIPropertyMetadata(0.5, ShaderEffect.PixelShaderConstantCallback(3)));

    public VideoChromaKeyEffect()
    {
        // Property-changed callbacks only fire on changes, so the defaults are pushed here
        // explicitly; otherwise the shader registers would stay unset.
        PixelShader = Shader;
        UpdateShaderValue(InputProperty);
        UpdateShaderValue(KeyColorProperty);
        UpdateShaderValue(ThresholdsProperty);
        UpdateShaderValue(ModeProperty);
        UpdateShaderValue(StrengthProperty);
    }

    public Brush? Input
    {
        get => (Brush?)GetValue(InputProperty);
        set => SetValue(InputProperty, value);
    }

    public Color KeyColor
    {
        get => (Color)GetValue(KeyColorProperty);
        set => SetValue(KeyColorProperty, value);
    }

    public Point Thresholds
    {
        get => (Point)GetValue(ThresholdsProperty);
        set => SetValue(ThresholdsProperty, value);
    }

    public double Mode
    {
        get => (double)GetValue(ModeProperty);
        set => SetValue(ModeProperty, value);
    }

    public double Strength
    {
        get => (double)GetValue(StrengthProperty);
        set => SetValue(StrengthProperty, value);
    }

    public void Configure(Color keyColor, double tolerance, double softness, double mode, double strength)
    {
        KeyColor = keyColor;
        // Softness is kept at or above 0.0001 so it is never zero; for example, a softness of 0
        // becomes 0.0001.
        Thresholds = new Point(Math.Max(0.0, tolerance), Math.Max(0.0001, softness));
        Mode = mode;
        // Strength is clamped to the range 0 to 1, so 1.4 becomes 1.0. Mode is passed through
        // unclamped.
        Strength = Math.Max(0.0, Math.Min(1.0, strength));
    }

    private static PixelShader CreateShader()
    {
        string? assemblyName = typeof(VideoChromaKeyEffect).Assembly.GetName().Name;
        // Builds a pack URI from the assembly name, so the .ps file must be a resource in this
        // same assembly under Shaders.
        return new PixelShader { UriSource = new Uri("/" + assemblyName + ";component/Shaders/VideoChromaKey.ps", UriKind.Relative) };
    }
}
}
