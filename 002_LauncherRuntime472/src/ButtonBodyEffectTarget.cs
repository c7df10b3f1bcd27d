/*
 * Picks the element that button body effects apply to: the first child of the Border's Grid when
 * that child is a FrameworkElement, otherwise the Border itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace LauncherRuntime472
{
    internal static class ButtonBodyEffectTarget
    {
        public static FrameworkElement Get(Border border)
        {
            Grid grid = border.Child as Grid;
            if (grid != null && grid.Children.Count > 0)
            {
                FrameworkElement body = grid.Children[0] as FrameworkElement;
                if (body != null)
                {
                    return body;
                }
            }
            return border;
        }
    }
}
