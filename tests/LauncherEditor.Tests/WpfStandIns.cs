// Test helper: the export reaches three classes of 001 that need WPF, which no test host here
// loads: the text-effect rasterizer, the motion factory (text elements only; the exported test
// projects hold none) and Lang (the locked-file notice only; its file declares WPF aliases).
namespace LauncherEditor;

internal static class SkiaTextEffectRenderer
{
    public static bool IsEnabled(LauncherElementData element) => false;

    public static MemoryStream RenderPng(LauncherElementData element) => throw new NotSupportedException();
}

internal static class TextMotionVisualFactory
{
    public static bool IsPerGlyphStyle(string? style) => false;
}

internal sealed class Lang
{
    public static Lang Instance { get; } = new();

    public string T(string key, EditorLanguage language) => key;
}
