using System;
using System.Windows;
using System.Windows.Media;

namespace LauncherEditor
{
    /// <summary>
    /// Flips and rotation of image elements, as the runtime (002) applies them, so the editor
    /// shows the same result.
    /// </summary>
    internal static class ImageElementTransformHelper
    {
        /// <summary>Only Image, Logo and Background elements take flips and rotation here.</summary>
        public static bool CanTransform(LauncherElementData data)
        {
            return data.Type is LauncherElementType.Image or LauncherElementType.Logo or LauncherElementType.Background;
        }

        public static void ApplyTransform(FrameworkElement element, LauncherElementData data, double rotationAngle)
        {
            // Flips and rotation pivot on the element's centre, so a mirrored image stays in place.
            element.RenderTransformOrigin = new Point(0.5, 0.5);

            TransformGroup group = new TransformGroup();
            // A flip is a scale of -1 on that axis; the scale comes first, so rotation follows the mirror.
            group.Children.Add(new ScaleTransform(
                data.ImageFlipHorizontal ? -1.0 : 1.0,
                data.ImageFlipVertical ? -1.0 : 1.0));

            if (Math.Abs(rotationAngle) >= 0.001)
            {
                group.Children.Add(new RotateTransform(rotationAngle));
            }

            element.RenderTransform = group.Children.Count == 1 && !data.ImageFlipHorizontal && !data.ImageFlipVertical
                ? Transform.Identity
                : group;
        }
    }
}
