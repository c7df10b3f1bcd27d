using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Localization;

namespace LauncherEditor;

/// <summary>
/// Builds the canvas element of a launcher button: a shape with its caption, or the button's
/// picture when it uses an image background, and swaps the visual for the hover and pressed states.
/// </summary>
public static class ButtonElementFactory
{
    public static FrameworkElement Create(LauncherElementData data)
    {
        var border = new Border
        {
            Width = data.Width,
            Height = data.Height,
            Cursor = System.Windows.Input.Cursors.Hand,
            Tag = data.CloneElementData()
        };
        ApplyStateVisual(border, data, StringTable.Ck());
        LauncherSupport.BorderEffects.AttachHoverHandlers(border);
        return border;
    }

    /// <summary>
    /// Image buttons show the picture of the state (hover, pressed), falling back to the normal
    /// picture when that state has none; shape buttons redraw their shape and caption.
    /// </summary>
    public static void ApplyStateVisual(Border border, LauncherElementData data, string state)
    {
        if (!data.UseImageBackground)
        {
            ButtonShapeVisualFactory.ApplyState(border, data);
            return;
        }

        string? path = state == StringTable.bV() && !string.IsNullOrWhiteSpace(data.HoverImagePath) ? data.HoverImagePath
            : state == StringTable.Cj() && !string.IsNullOrWhiteSpace(data.PressedImagePath) ? data.PressedImagePath
            : data.ImagePath;
        border.Child = ButtonShapeVisualFactory.CreateTextContent(data);
        border.Background = !string.IsNullOrWhiteSpace(path) && File.Exists(path)
            ? new ImageBrush(new BitmapImage(new Uri(Path.GetFullPath(path)))) { Stretch = Stretch.Fill }
            : Brushes.Transparent;
    }
}
