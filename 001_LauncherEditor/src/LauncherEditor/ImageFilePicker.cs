/*
 * Opens a Windows file dialog filtered to common image types and checks paths by extension; the
 * global alias also makes the class usable as ImageFileFilter.
 */
global using ImageFileFilter = LauncherEditor.ImageFilePicker;
using System;
using Microsoft.Win32;

namespace LauncherEditor;

public static class ImageFilePicker
{
    private static readonly string[] Extensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".webp" };

    public static string? PickImage()
    {
        var dialog = new OpenFileDialog
        {
            Title = "Select image",
            Filter = "Image files|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.webp|All files|*.*"
        };

        return dialog.ShowDialog() == true ? dialog.FileName : null;
    }

    /// <summary>
    /// The extension is compared case-insensitively, so "photo.PNG" passes, while a path with no
    /// extension does not.
    /// </summary>
    public static bool IsSupportedImage(string path) => Array.Exists(Extensions, ext => string.Equals(ext, System.IO.Path.GetExtension(path), StringComparison.OrdinalIgnoreCase));
}
