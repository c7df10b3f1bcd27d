using System.Windows;
using System.Windows.Controls;

namespace LauncherSupport
{
    internal static class BorderExtensions
    {
        /// <summary>
        /// Returns the first child of a Grid placed directly in the border, or the border itself
        /// when that shape is absent, so callers always get an element.
        /// </summary>
        public static FrameworkElement GetBorderContent(Border border)
        {
            if (border.Child is Grid grid && grid.Children.Count > 0 && grid.Children[0] is FrameworkElement content)
            {
                return content;
            }

            return border;
        }
    }
}
