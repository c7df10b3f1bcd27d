/*
 * Keeps launcher elements on the design canvas in step with their LauncherElementData. ThemNut
 * builds a new element from data, centres it and registers it with the window. ApDungDuLieu
 * applies edited data to an existing element: it keeps the current resolution options of a Select,
 * copies the element's position and size into the data, then tries to restyle the element in
 * place. If no in-place case fits, it swaps in a freshly built element at the same child index.
 * Element Tags hold clones of their data, set here after each change.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LauncherEditor
{
    /// <summary>
    /// Dong bo du lieu giua nut tren man hinh va du lieu thuoc tinh.
    /// </summary>
    internal static class DongBoNut
    {
        public static void ThemNut(MainWindow window, LauncherElementData data)
        {
            // Called before any placement so the window has its artboard ready to receive the
            // element.
            window.EnsureLauncherArtboard();

            // The position the window returns for this width and height overwrites any X and Y
            // already in the data, so new buttons ignore their incoming coordinates.
            var vitri = window.CenterPosition(data.Width, data.Height);
            data.X = vitri.Item1;
            data.Y = vitri.Item2;

            FrameworkElement element = ButtonElementFactory.Create(data);
            window.PlaceNewElement(element, data.X, data.Y, data.Width, data.Height);
            window.AttachElementHandlers(element);
            window.AddDesignElement(element);
            window.SelectElement(element);
        }

        /// <summary>
        /// Copies the element's current size into the data, then stores a fresh clone in Tag so
        /// later edits to data do not reach the element's stored copy.
        /// </summary>
        public static void CapNhatKichThuocTag(FrameworkElement element, LauncherElementData data)
        {
            data.Width = element.Width;
            data.Height = element.Height;
            element.Tag = data.CloneElementData();
        }

        /// <summary>
        /// The element's canvas position and size win over the edited data, so a property edit
        /// never moves or resizes the element.
        /// </summary>
        public static void ApDungDuLieu(FrameworkElement element, LauncherElementData data)
        {
            // Must run before ButtonElementFactory.Create below so the rebuilt element keeps the
            // resolution list currently shown.
            PreserveCurrentSelectOptions(element, data);

            double viTriX = Canvas.GetLeft(element);
            double viTriY = Canvas.GetTop(element);
            double chieuRong = element.Width;
            double chieuCao = element.Height;

            data.X = viTriX;
            data.Y = viTriY;
            data.Width = chieuRong;
            data.Height = chieuCao;

            // An element not in a Panel keeps its updated data but gets no visual change.
            if (element.Parent is not Panel cha)
            {
                return;
            }

            FrameworkElement thayThe = ButtonElementFactory.Create(data);
            // An in-place update keeps the same element instance, so handlers, selection and layer
            // position stay as they are and only visibility needs refreshing.
            if (ThuCapNhatTaiCho(element, thayThe, data))
            {
                if (System.Windows.Window.GetWindow(cha) is MainWindow window)
                {
                    window.UpdateVisibility(element, data);
                }

                return;
            }

            // A replacement needs explicit size, because only the data's width and height went
            // into the factory.
            thayThe.Width = chieuRong;
            thayThe.Height = chieuCao;

            if (element.Tag is LauncherElementData cu)
            {
                data.LayerIndex = cu.LayerIndex;
            }

            // Inserting at the removed index keeps the element's stacking order among its
            // siblings.
            int viTri = cha.Children.IndexOf(element);
            cha.Children.RemoveAt(viTri);
            cha.Children.Insert(viTri, thayThe);

            // The new element has no handlers or canvas position yet, so it must be placed and
            // wired before the layer list is refreshed and it becomes the selection.
            if (System.Windows.Window.GetWindow(cha) is MainWindow cuaSo)
            {
                cuaSo.PlaceNewElement(thayThe, viTriX, viTriY, chieuRong, chieuCao);
                cuaSo.AttachElementHandlers(thayThe);
                cuaSo.UpdateVisibility(thayThe, data);
                cuaSo.RefreshLayers();
                cuaSo.SelectedElement = thayThe;
            }
        }

        /// <summary>
        /// Returns true when currentElement could take newElement's look without being replaced;
        /// false tells the caller to swap elements. The Tag is refreshed in both cases.
        /// </summary>
        private static bool ThuCapNhatTaiCho(FrameworkElement currentElement, FrameworkElement newElement, LauncherElementData data)
        {
            currentElement.Tag = data.CloneElementData();

            // A Select is a Border wrapping a ComboBox; the existing ComboBox is kept so the
            // user's current choice can be carried over to the new item list.
            if (currentElement is Border currentBorder && newElement is Border newBorder &&
                currentBorder.Child is ComboBox currentSelect && newBorder.Child is ComboBox newSelect &&
                string.Equals(data.ButtonKind, "Select", System.StringComparison.OrdinalIgnoreCase))
            {
                // Both the text and the index are read before the items are cleared, since
                // clearing drops the selection.
                string? selectedValue = currentSelect.SelectedItem?.ToString();
                int selectedIndex = currentSelect.SelectedIndex;

                currentBorder.Background = newBorder.Background;
                currentBorder.BorderBrush = newBorder.BorderBrush;
                currentBorder.BorderThickness = newBorder.BorderThickness;
                currentBorder.CornerRadius = newBorder.CornerRadius;
                currentBorder.Cursor = newBorder.Cursor;

                currentSelect.Items.Clear();
                foreach (object? item in newSelect.Items)
                {
                    currentSelect.Items.Add(item);
                }

                // Selection is restored by matching text first, then by old index, then the first
                // item. For example, if "1024x768" was at index 2 and the new list has it at index
                // 0, index 0 is chosen; if it is gone, index 2 is used when the list still has
                // three items, otherwise index 0.
                currentSelect.SelectedItem = currentSelect.Items.OfType<object>()
                    .FirstOrDefault(item => string.Equals(item?.ToString(), selectedValue, System.StringComparison.Ordinal));

                if (currentSelect.SelectedItem == null && selectedIndex >= 0 && selectedIndex < currentSelect.Items.Count)
                {
                    currentSelect.SelectedIndex = selectedIndex;
                }
                else if (currentSelect.SelectedItem == null && currentSelect.Items.Count > 0)
                {
                    currentSelect.SelectedIndex = 0;
                }

                currentSelect.Foreground = newSelect.Foreground;
                currentSelect.Background = newSelect.Background;
                currentSelect.BorderBrush = newSelect.BorderBrush;
                currentSelect.BorderThickness = newSelect.BorderThickness;
                currentSelect.Margin = newSelect.Margin;
                currentSelect.Padding = newSelect.Padding;
                currentSelect.Cursor = newSelect.Cursor;
                currentSelect.Template = newSelect.Template;
                currentSelect.ItemContainerStyle = newSelect.ItemContainerStyle;
                return true;
            }

            if (currentElement is Border currentButtonBorder && newElement is Border newButtonBorder)
            {
                // The child must be detached from the new border first, because a WPF element can
                // have only one logical parent and reassigning it while still attached would
                // throw.
                UIElement? boiSchild = newButtonBorder.Child;
                newButtonBorder.Child = null;

                currentButtonBorder.Background = newButtonBorder.Background;
                currentButtonBorder.BorderBrush = newButtonBorder.BorderBrush;
                currentButtonBorder.BorderThickness = newButtonBorder.BorderThickness;
                currentButtonBorder.CornerRadius = newButtonBorder.CornerRadius;
                currentButtonBorder.Cursor = newButtonBorder.Cursor;
                currentButtonBorder.Child = boiSchild;
                return true;
            }

            if (currentElement is CheckBox currentCheckBox && newElement is CheckBox newCheckBox)
            {
                currentCheckBox.Content = newCheckBox.Content;
                currentCheckBox.IsChecked = newCheckBox.IsChecked;
                currentCheckBox.Foreground = newCheckBox.Foreground;
                currentCheckBox.Background = newCheckBox.Background;
                currentCheckBox.BorderBrush = newCheckBox.BorderBrush;
                currentCheckBox.Padding = newCheckBox.Padding;
                currentCheckBox.Cursor = newCheckBox.Cursor;
                return true;
            }

            if (currentElement is TextBox currentTextBox && newElement is TextBox newTextBox)
            {
                currentTextBox.Text = newTextBox.Text;
                currentTextBox.FontSize = newTextBox.FontSize;
                currentTextBox.FontFamily = newTextBox.FontFamily;
                currentTextBox.Foreground = newTextBox.Foreground;
                currentTextBox.Background = newTextBox.Background;
                currentTextBox.BorderBrush = newTextBox.BorderBrush;
                currentTextBox.BorderThickness = newTextBox.BorderThickness;
                currentTextBox.Padding = newTextBox.Padding;
                currentTextBox.Cursor = newTextBox.Cursor;
                return true;
            }

            // Unlike the Select case, the selection here is taken from the newly built ComboBox
            // rather than kept from the current one.
            if (currentElement is ComboBox currentComboBox && newElement is ComboBox newComboBox)
            {
                currentComboBox.Items.Clear();
                foreach (object? item in newComboBox.Items)
                {
                    currentComboBox.Items.Add(item);
                }

                currentComboBox.SelectedIndex = newComboBox.SelectedIndex;
                currentComboBox.Foreground = newComboBox.Foreground;
                currentComboBox.Background = newComboBox.Background;
                currentComboBox.BorderBrush = newComboBox.BorderBrush;
                currentComboBox.BorderThickness = newComboBox.BorderThickness;
                currentComboBox.Padding = newComboBox.Padding;
                currentComboBox.Cursor = newComboBox.Cursor;
                currentComboBox.Template = newComboBox.Template;
                return true;
            }

            // No matching pair of types, including mismatched ones such as a CheckBox turning into
            // a TextBox.
            return false;
        }

        /// <summary>
        /// Writes the Select's current items back into data.SelectOptions, but only when they look
        /// like a resolution list; any other list leaves the data's options untouched.
        /// </summary>
        private static void PreserveCurrentSelectOptions(FrameworkElement element, LauncherElementData data)
        {
            if (!string.Equals(data.ButtonKind, "Select", System.StringComparison.OrdinalIgnoreCase) ||
                element is not Border border ||
                border.Child is not ComboBox select ||
                select.Items.Count == 0)
            {
                return;
            }

            // Items become one pipe-separated string with blank entries dropped, e.g. "800x600",
            // "", "1024x768" gives "800x600|1024x768".
            string options = string.Join("|", select.Items.OfType<object>()
                .Select(item => item?.ToString())
                .Where(text => !string.IsNullOrWhiteSpace(text)));

            if (string.IsNullOrWhiteSpace(options))
            {
                return;
            }

            if (IsResolutionOptions(options))
            {
                data.SelectOptions = options;
            }
        }

        /// <summary>
        /// A list counts as resolutions if it contains either "800x600" or "1920x1080" anywhere, in
        /// any letter case.
        /// </summary>
        private static bool IsResolutionOptions(string options)
        {
            return options.IndexOf("800x600", System.StringComparison.OrdinalIgnoreCase) >= 0 ||
                   options.IndexOf("1920x1080", System.StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static bool IsLanguageOnlyOptions(string options)
        {
            // True only if every non-empty entry's key is one of En, Vn, Cn, Th, Ru or Br; an
            // empty or null string gives false.
            string[] parts = (options ?? string.Empty).Split('|', System.StringSplitOptions.RemoveEmptyEntries | System.StringSplitOptions.TrimEntries);
            return parts.Length > 0 && parts.All(part =>
            {
                int separator = part.IndexOf('=');
                // The key is the text before the first '='; a part starting with '=' keeps its
                // whole text. For example "En=English" yields "En", but "=En" stays "=En" and
                // fails the check.
                string value = separator > 0 ? part.Substring(0, separator).Trim() : part.Trim();
                return string.Equals(value, "En", System.StringComparison.OrdinalIgnoreCase) ||
                       string.Equals(value, "Vn", System.StringComparison.OrdinalIgnoreCase) ||
                       string.Equals(value, "Cn", System.StringComparison.OrdinalIgnoreCase) ||
                       string.Equals(value, "Th", System.StringComparison.OrdinalIgnoreCase) ||
                       string.Equals(value, "Ru", System.StringComparison.OrdinalIgnoreCase) ||
                       string.Equals(value, "Br", System.StringComparison.OrdinalIgnoreCase);
            });
        }
    }
}
