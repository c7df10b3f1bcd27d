/*
 * Keeps designer canvas elements in step with their LauncherElementData models. CreateButton
 * centres a new model in the window, builds its element through ButtonElementFactory and hands it
 * to MainWindow to place, wire up, register and select. ReplaceElement first writes the element's
 * current position, size and select-style option list back into the model. It then builds a fresh
 * element from that model and either copies the fresh element's visual properties onto the
 * existing one (TryUpdateInPlace) or swaps it into the parent panel at the same child index. In
 * both paths the element's Tag receives CloneElementData of the model.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LauncherEditor;
using Localization;

namespace LauncherSupport
{
    internal static class ElementSynchronizer
    {
        public static void CreateButton(MainWindow mainWindow, LauncherElementData model)
        {
            // The current selection is released before the new element is added; the new element
            // is selected as the last step.
            mainWindow.ReleaseSelection();

            (double X, double Y) position = mainWindow.CenterPosition(model.Width, model.Height);
            model.X = position.X;
            model.Y = position.Y;

            FrameworkElement element = ButtonElementFactory.Create(model);

            mainWindow.PlaceNewElement(element, model.X, model.Y, model.Width, model.Height);
            mainWindow.AttachElementHandlers(element);
            mainWindow.AddDesignElement(element);
            mainWindow.SelectElement(element);
        }

        /// <summary>
        /// The model takes the element's live size first, so the data stored in Tag includes that
        /// size.
        /// </summary>
        public static void CaptureElementData(FrameworkElement element, LauncherElementData model)
        {
            model.Width = element.Width;
            model.Height = element.Height;

            element.Tag = LauncherElementDataExtensions.CloneElementData(model);
        }

        /// <summary>
        /// Rebuilds an element from the model while keeping where it sits on the canvas, its size
        /// and, for select-style elements, its option list.
        /// </summary>
        public static void ReplaceElement(FrameworkElement element, LauncherElementData model)
        {
            // This runs before the rebuild, so the factory sees the item list currently in the
            // ComboBox rather than an older SelectOptions value.
            CaptureSelectOptions(element, model);
            double left = Canvas.GetLeft(element);
            double top = Canvas.GetTop(element);
            double width = element.Width;
            double height = element.Height;

            model.X = left;
            model.Y = top;
            model.Width = width;
            model.Height = height;

            // An element outside a Panel still has its model updated with position, size and
            // options, but nothing is rebuilt or replaced.
            Panel parent = element.Parent as Panel;
            if (parent == null)
            {
                return;
            }

            FrameworkElement recreatedElement = ButtonElementFactory.Create(model);
            // A successful in-place update keeps the same element object, so its canvas position,
            // handlers and selection stay valid and only visibility needs refreshing.
            if (TryUpdateInPlace(element, recreatedElement, model))
            {
                MainWindow mainWindow = Window.GetWindow(parent) as MainWindow;

                if (mainWindow != null)
                {
                    mainWindow.UpdateVisibility(element, model);
                }

                return;
            }

            // The rebuilt element gets the old element's size explicitly.
            recreatedElement.Width = width;
            recreatedElement.Height = height;

            if (element.Tag is LauncherElementData existingModel)
            {
                model.LayerIndex = existingModel.LayerIndex;
            }

            // Inserting at the removed element's index keeps its position among the panel's
            // children, and with it the stacking order.
            int index = parent.Children.IndexOf(element);
            parent.Children.RemoveAt(index);
            parent.Children.Insert(index, recreatedElement);

            MainWindow parentWindow = Window.GetWindow(parent) as MainWindow;

            if (parentWindow != null)
            {
                // The replacement is a new object, so it needs placement, event handlers,
                // visibility, a layer list refresh and selection again.
                parentWindow.PlaceNewElement(recreatedElement, left, top, width, height);
                parentWindow.AttachElementHandlers(recreatedElement);
                parentWindow.UpdateVisibility(recreatedElement, model);
                parentWindow.RefreshLayers();
                parentWindow.SelectedElement = recreatedElement;
            }
        }

        /// <summary>
        /// Copies visual state from a freshly built element onto the existing one and returns true
        /// when the pair matches a supported shape. Tag is updated whatever the outcome. The checks
        /// run in order: a Border holding a ComboBox when ButtonKind matches StringTable.BV()
        /// ignoring case, then any Border pair, then CheckBox, TextBox and bare ComboBox. The
        /// select case must come first, otherwise the generic Border branch would swap in the new
        /// ComboBox and lose the selection.
        /// </summary>
        private static bool TryUpdateInPlace(FrameworkElement element, FrameworkElement recreatedElement, LauncherElementData model)
        {
            element.Tag = LauncherElementDataExtensions.CloneElementData(model);

            if (element is Border elementBorder && recreatedElement is Border recreatedElementBorder &&
                elementBorder.Child is ComboBox elementComboBox && recreatedElementBorder.Child is ComboBox recreatedElementComboBox &&
                string.Equals(model.ButtonKind, StringTable.BV(), StringComparison.OrdinalIgnoreCase))
            {
                // The previous selection is restored by text, then by index, then falls back to
                // the first item. For example, with old items A, B, C and B selected, new items A,
                // C, B select B. New items X, Y, Z select Y (index 1). A single new item X selects
                // X (index 1 is out of range, so index 0).
                string prevSelectedItem = elementComboBox.SelectedItem?.ToString();
                int prevSelectedIndex = elementComboBox.SelectedIndex;

                elementBorder.Background = recreatedElementBorder.Background;
                elementBorder.BorderBrush = recreatedElementBorder.BorderBrush;
                elementBorder.BorderThickness = recreatedElementBorder.BorderThickness;
                elementBorder.CornerRadius = recreatedElementBorder.CornerRadius;
                elementBorder.Cursor = recreatedElementBorder.Cursor;

                // The existing ComboBox keeps its identity and handlers; only its item list is
                // refilled from the rebuilt one.
                elementComboBox.Items.Clear();

                foreach (object item in recreatedElementComboBox.Items)
                {
                    elementComboBox.Items.Add(item);
                }

                elementComboBox.SelectedItem = elementComboBox.Items.OfType<object>().FirstOrDefault(item => String.Equals(item?.ToString(), prevSelectedItem, StringComparison.Ordinal));

                if (elementComboBox.SelectedItem == null && prevSelectedIndex >= 0 && prevSelectedIndex < elementComboBox.Items.Count)
                {
                    elementComboBox.SelectedIndex = prevSelectedIndex;
                }
                else if (elementComboBox.SelectedItem == null && elementComboBox.Items.Count > 0)
                {
                    elementComboBox.SelectedIndex = 0;
                }

                elementComboBox.Foreground = recreatedElementComboBox.Foreground;
                elementComboBox.Background = recreatedElementComboBox.Background;
                elementComboBox.BorderBrush = recreatedElementComboBox.BorderBrush;
                elementComboBox.BorderThickness = recreatedElementComboBox.BorderThickness;
                elementComboBox.Margin = recreatedElementComboBox.Margin;
                elementComboBox.Padding = recreatedElementComboBox.Padding;
                elementComboBox.Cursor = recreatedElementComboBox.Cursor;
                elementComboBox.Template = recreatedElementComboBox.Template;
                elementComboBox.ItemContainerStyle = recreatedElementComboBox.ItemContainerStyle;

                return true;
            }

            if (element is Border elementDecorator && recreatedElement is Border recreatedElementDecorator)
            {
                // A WPF element can have only one logical parent, so the child is detached from
                // the rebuilt Border before the existing Border adopts it.
                UIElement recreatedElementChild = recreatedElementDecorator.Child;
                recreatedElementDecorator.Child = null;

                elementDecorator.Background = recreatedElementDecorator.Background;
                elementDecorator.BorderBrush = recreatedElementDecorator.BorderBrush;
                elementDecorator.BorderThickness = recreatedElementDecorator.BorderThickness;
                elementDecorator.CornerRadius = recreatedElementDecorator.CornerRadius;
                elementDecorator.Cursor = recreatedElementDecorator.Cursor;
                elementDecorator.Child = recreatedElementChild;

                return true;
            }

            if (element is CheckBox elementCheckBox && recreatedElement is CheckBox recreatedElementCheckBox)
            {
                elementCheckBox.Content = recreatedElementCheckBox.Content;
                // The check state follows the rebuilt element, that is, the model, not what was
                // shown before.
                elementCheckBox.IsChecked = recreatedElementCheckBox.IsChecked;
                elementCheckBox.Foreground = recreatedElementCheckBox.Foreground;
                elementCheckBox.Background = recreatedElementCheckBox.Background;
                elementCheckBox.BorderBrush = recreatedElementCheckBox.BorderBrush;
                elementCheckBox.Padding = recreatedElementCheckBox.Padding;
                elementCheckBox.Cursor = recreatedElementCheckBox.Cursor;

                return true;
            }

            if (element is TextBox elementTextBox && recreatedElement is TextBox recreatedElementTextBox)
            {
                elementTextBox.Text = recreatedElementTextBox.Text;
                elementTextBox.FontSize = recreatedElementTextBox.FontSize;
                elementTextBox.FontFamily = recreatedElementTextBox.FontFamily;
                elementTextBox.Foreground = recreatedElementTextBox.Foreground;
                elementTextBox.Background = recreatedElementTextBox.Background;
                elementTextBox.BorderBrush = recreatedElementTextBox.BorderBrush;
                elementTextBox.BorderThickness = recreatedElementTextBox.BorderThickness;
                elementTextBox.Padding = recreatedElementTextBox.Padding;
                elementTextBox.Cursor = recreatedElementTextBox.Cursor;

                return true;
            }

            if (element is ComboBox elementSingleComboBox && recreatedElement is ComboBox recreatedElementSingleComboBox)
            {
                elementSingleComboBox.Items.Clear();

                foreach (object item in recreatedElementSingleComboBox.Items)
                {
                    elementSingleComboBox.Items.Add(item);
                }

                // Unlike the bordered select case, the selection here comes from the rebuilt
                // element rather than being kept.
                elementSingleComboBox.SelectedIndex = recreatedElementSingleComboBox.SelectedIndex;
                elementSingleComboBox.Foreground = recreatedElementSingleComboBox.Foreground;
                elementSingleComboBox.Background = recreatedElementSingleComboBox.Background;
                elementSingleComboBox.BorderBrush = recreatedElementSingleComboBox.BorderBrush;
                elementSingleComboBox.BorderThickness = recreatedElementSingleComboBox.BorderThickness;
                elementSingleComboBox.Padding = recreatedElementSingleComboBox.Padding;
                elementSingleComboBox.Cursor = recreatedElementSingleComboBox.Cursor;
                elementSingleComboBox.Template = recreatedElementSingleComboBox.Template;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the item texts of a select-style element (a Border holding a non-empty ComboBox)
        /// back into model.SelectOptions.
        /// </summary>
        private static void CaptureSelectOptions(FrameworkElement element, LauncherElementData model)
        {
            if (!String.Equals(model.ButtonKind, StringTable.BV(), StringComparison.OrdinalIgnoreCase) ||
                element is not Border border ||
                border.Child is not ComboBox comboBox ||
                comboBox.Items.Count == 0)
            {
                return;
            }

            // Blank and null items are dropped before joining. Items "A", " ", null, "B" become
            // "A" and "B", joined with the StringTable.Fr() separator.
            string options = String.Join(StringTable.Fr(), comboBox.Items.OfType<object>().Select(item => item?.ToString()).Where(item => !String.IsNullOrWhiteSpace(item)));

            if (String.IsNullOrWhiteSpace(options))
            {
                return;
            }

            // If the joined text passes HasSelectOptions it is stored; otherwise
            // model.SelectOptions is left unchanged.
            if (HasSelectOptions(options))
            {
                model.SelectOptions = options;
            }
        }

        private static bool HasSelectOptions(string options)
        {
            // True when the text contains either StringTable.FS() or StringTable.Fs() as a
            // substring, ignoring case.
            return options.IndexOf(StringTable.FS(), StringComparison.OrdinalIgnoreCase) >= 0 || options.IndexOf(StringTable.Fs(), StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
