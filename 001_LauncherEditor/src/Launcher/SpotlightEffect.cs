/*
 * Wraps a compiled pixel shader from the assembly's resources as a WPF effect with one sampler
 * input and four shader constants. Each dependency property's change callback pushes its value
 * into constant registers 0 to 3. The constructor pushes every default once, so the shader starts
 * with them. Configure clamps values before setting them.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Launcher;

public sealed class SpotlightEffect : ShaderEffect
{
    /// <summary>
    /// Loaded once for the type and shared by every instance.
    /// </summary>
    private static readonly PixelShader Shader = CreateShader();

    public static readonly DependencyProperty InputProperty =
        RegisterPixelShaderSamplerProperty("Input", typeof(SpotlightEffect), 0);

    public static readonly DependencyProperty SpotColor = DependencyProperty.Register(
        "GlowColor",
        typeof(Color),
        typeof(SpotlightEffect),
        new UIPropertyMetadata(Colors.Lime, PixelShaderConstantCallback(0)));

    public static readonly DependencyProperty Center = DependencyProperty.Register(
        "GlowCenter",
        typeof(Point),
        typeof(SpotlightEffect),
        new UIPropertyMetadata(new Point(0.12, 0.12), PixelShaderConstantCallback(1)));

    public static readonly DependencyProperty Radius = DependencyProperty.Register(
        "GlowOpacity",
        typeof(double),
        typeof(SpotlightEffect),
        new UIPropertyMetadata(0.0, PixelShaderConstantCallback(2)));

    public static readonly DependencyProperty Intensity = DependencyProperty.Register(
        "GlowScale",
        typeof(double),
        typeof(SpotlightEffect),
        new UIPropertyMetadata(0.5, PixelShaderConstantCallback(3)));

    public SpotlightEffect()
    {
        PixelShader = Shader;
        // Registers receive values only on change, so the defaults must be sent explicitly here.
        UpdateShaderValue(InputProperty);
        UpdateShaderValue(SpotColor);
        UpdateShaderValue(Center);
        UpdateShaderValue(Radius);
        UpdateShaderValue(Intensity);
    }

    public Brush? GetInput() => (Brush?)GetValue(InputProperty);

    public void SetInput(Brush? value) => SetValue(InputProperty, value);

    public Color GetSpotColor() => (Color)GetValue(SpotColor);

    public void SetSpotColor(Color value) => SetValue(SpotColor, value);

    public Point GetCenter() => (Point)GetValue(Center);

    public void SetCenter(Point value) => SetValue(Center, value);

    public double GetRadius() => (double)GetValue(Radius);

    public void SetRadius(double value) => SetValue(Radius, value);

    public double GetIntensity() => (double)GetValue(Intensity);

    public void SetIntensity(double value) => SetValue(Intensity, value);

    public void Configure(Color color, double centerX, double centerY, double radius, double intensity)
    {
        SetSpotColor(color);
        // Negative X becomes 0 and Y is kept at least 0.0001, so (-0.3, 0) becomes (0, 0.0001).
        SetCenter(new Point(Math.Max(0, centerX), Math.Max(0.0001, centerY)));
        SetRadius(radius);
        // Intensity is clamped to 0..1, so 1.7 becomes 1 and -0.2 becomes 0, while radius passes
        // through unchanged.
        SetIntensity(Math.Max(0, Math.Min(1, intensity)));
    }

    private static PixelShader CreateShader()
    {
        var assemblyName = typeof(SpotlightEffect).Assembly.GetName().Name;
        // The relative pack URI resolves the .ps file as a resource compiled into this assembly.
        return new PixelShader
        {
            UriSource = new Uri($"/{assemblyName};component/Assets/Shaders/SignatureEffect.ps", UriKind.Relative)
        };
    }
}
