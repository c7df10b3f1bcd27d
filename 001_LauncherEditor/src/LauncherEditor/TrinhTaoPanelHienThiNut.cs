using System.Windows;
using System.Windows.Controls;

namespace LauncherEditor
{
    /// <summary>
    /// Builds the display section of a button's panel. The editors are created by the caller and
    /// only arranged here, chosen by button kind.
    /// </summary>
    internal sealed class TrinhTaoPanelHienThiNut
    {
        private readonly MainWindow _window;
        private readonly TrinhTaoPanelAnhNut _trinhTaoPanelAnh;

        public TrinhTaoPanelHienThiNut(MainWindow window, TrinhTaoPanelAnhNut trinhTaoPanelAnh)
        {
            _window = window;
            _trinhTaoPanelAnh = trinhTaoPanelAnh;
        }

        public Border Tao(
            FrameworkElement element,
            LauncherElementData data,
            ComboBox displayModeBox,
            TextBox contentBox,
            ComboBox fontComboBox,
            TextBox fontSizeBox,
            UIElement textColorField,
            UIElement backgroundField,
            TextBox cornerBox,
            ComboBox alignBox,
            ComboBox hoverBox,
            ComboBox clickBox,
            TextBox selectOptionsBox,
            CheckBox checkedStateCheck,
            TextBox groupNameBox,
            TextBox stateNameBox,
            CheckBox defaultStateCheck,
            string buttonKind)
        {
            // These fields appear for every kind. Each label sits just before its editor, and the
            // list order is the order on screen.
            var fields = new List<UIElement>
            {
                UiFactory.Label(_window.Texts.T("ButtonDisplayMode", _window.EditorLanguage)), displayModeBox,
                UiFactory.Label(_window.Texts.T("ButtonContent", _window.EditorLanguage)), contentBox,
                UiFactory.Label(_window.Texts.T("ButtonFont", _window.EditorLanguage)), fontComboBox,
                UiFactory.Label(_window.Texts.T("FontSize", _window.EditorLanguage)), fontSizeBox,
                textColorField,
                UiFactory.Label(_window.Texts.T("ButtonAlignment", _window.EditorLanguage)), alignBox
            };

            // Only these kinds get background, corner radius and hover and click effects.
            // Checkbox, Select and any unknown kind do not.
            if (buttonKind is "Standard" or "Image" or "Group")
            {
                fields.Add(backgroundField);
                fields.Add(UiFactory.Label(_window.Texts.T("ButtonCornerRadius", _window.EditorLanguage)));
                fields.Add(cornerBox);
                fields.Add(UiFactory.Label(_window.Texts.T("ButtonHoverEffect", _window.EditorLanguage)));
                fields.Add(hoverBox);
                fields.Add(UiFactory.Label(_window.Texts.T("ButtonClickEffect", _window.EditorLanguage)));
                fields.Add(clickBox);
            }

            if (buttonKind is "Image" or "Group")
            {
                // Image and Group kinds embed the image state panel with its use-image toggle
                // shown.
                fields.Add(_trinhTaoPanelAnh.Tao(element, data, true));
            }

            if (buttonKind == "Checkbox")
            {
                fields.Add(checkedStateCheck);
            }

            if (buttonKind == "Select")
            {
                fields.Add(UiFactory.Label(_window.Texts.T("ButtonSelectOptions", _window.EditorLanguage)));
                fields.Add(selectOptionsBox);
            }

            // A Group gets everything an Image gets, plus the group name, the state name and the
            // default-state flag, added last.
            if (buttonKind == "Group")
            {
                fields.Add(UiFactory.Label(_window.Texts.T("ButtonGroupName", _window.EditorLanguage)));
                fields.Add(groupNameBox);
                fields.Add(UiFactory.Label(_window.Texts.T("ButtonStateName", _window.EditorLanguage)));
                fields.Add(stateNameBox);
                fields.Add(defaultStateCheck);
            }

            return UiFactory.SectionBox(_window.Texts.T("ButtonDisplaySection", _window.EditorLanguage), fields.ToArray());
        }
    }
}
