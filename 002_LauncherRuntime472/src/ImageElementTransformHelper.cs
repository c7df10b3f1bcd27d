/*
 * Builds the render transform for image-like elements: a flip done by negative scaling plus an
 * optional rotation, both around the element's centre. CanApply decides which element types
 * qualify. Apply replaces whatever RenderTransform the element had.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LauncherRuntime472
{
    internal static class ImageElementTransformHelper
    {
        public static bool CanApply(ElementData data)
        {
            // Type is compared case-insensitively, and a null Type matches none of the three.
            return string.Equals(data.Type, "Image", StringComparison.OrdinalIgnoreCase)
                || string.Equals(data.Type, "Logo", StringComparison.OrdinalIgnoreCase)
                || string.Equals(data.Type, "Background", StringComparison.OrdinalIgnoreCase);
        }

        public static void Apply(FrameworkElement element, ElementData data, double rotationAngle)
        {
            element.RenderTransformOrigin = new Point(0.5, 0.5);

            TransformGroup group = new TransformGroup();
            group.Children.Add(new ScaleTransform(
                data.ImageFlipHorizontal ? -1.0 : 1.0,
                data.ImageFlipVertical ? -1.0 : 1.0));

            // Angles within 0.001 degrees of zero count as no rotation, which avoids adding a
            // useless RotateTransform.
            if (Math.Abs(rotationAngle) >= 0.001)
            {
                group.Children.Add(new RotateTransform(rotationAngle));
            }

            // With no flip and no rotation, the group would hold only a 1×1 scale, so
            // Transform.Identity is used in its place.
            element.RenderTransform = group.Children.Count == 1 && !data.ImageFlipHorizontal && !data.ImageFlipVertical
                ? Transform.Identity
                : group;
        }
    }
}
