using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LauncherEditor;

/// <summary>
/// Places a picture as the launcher's background: the background element keeps its place and
/// size and shows the picture; without one, the picture fills the visible canvas.
/// </summary>
public sealed class BackgroundTool
{
    private readonly MainWindow _window;

    public BackgroundTool(MainWindow window) => _window = window;

    public void AddBackground(string path)
    {
        _window.EnsureLauncherArtboard();
        // One undo step restores the old background.
        _window.PushUndoState();
        Canvas canvas = _window.GetDesignCanvas();
        FrameworkElement? old = canvas.Children.OfType<FrameworkElement>().FirstOrDefault(MainWindow.IsBackgroundElement);
        Rect area = old != null ? new Rect(Canvas.GetLeft(old), Canvas.GetTop(old), old.Width, old.Height) : _window.GetPlacementBounds();
        LauncherElementData data = old?.Tag is LauncherElementData current
            ? current.CloneElementData()
            : new LauncherElementData { Type = LauncherElementType.Background, Text = "Background" };
        data.ImagePath = path;
        data.Width = area.Width;
        data.Height = area.Height;
        if (old != null)
        {
            canvas.Children.Remove(old);
        }
        _window.AddNewElement(data);
        _window.RefreshLayers();
    }
}
