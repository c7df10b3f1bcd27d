/*
 * Arranges controls built by the caller into the button display section, choosing which ones
 * appear from the buttonKind string. Every kind gets display mode, content, font, font size, text
 * colour and alignment. Further fields are added in fixed blocks for particular kinds. Image and
 * Group kinds also embed the image-state section built by TrinhTaoPanelAnhNut.
 */
using System.Windows;
using System.Windows.Controls;

namespace LauncherEditor
{
    internal sealed class TrinhTaoPanelHienThiNut
    {
        private readonly MainWindow _window;
        private readonly TrinhTaoPanelAnhNut _trinhTaoPanelAnh;

        public TrinhTaoPanelHienThiNut(MainWindow window, TrinhTaoPanelAnhNut trinhTaoPanelAnh)
        {
            _window = window;
            _trinhTaoPanelAnh = trinhTaoPanelAnh;
        }

        /// <summary>
        /// Controls are only placed here, not created or wired, so their handlers and values come
        /// from the caller; parameters that the kind does not use are left out.
        /// </summary>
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
            // The base list holds 11 entries: captioned pairs, plus textColorField added as is
            // without a caption of its own here.
            var fields = new List<UIElement>
            {
                UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonDisplayMode", _window.GetCurrentLanguage())), displayModeBox,
                UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonContent", _window.GetCurrentLanguage())), contentBox,
                UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonFont", _window.GetCurrentLanguage())), fontComboBox,
                UiFactory.CreateCaption(_window.GetAppSettings().T("FontSize", _window.GetCurrentLanguage())), fontSizeBox,
                textColorField,
                UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonAlignment", _window.GetCurrentLanguage())), alignBox
            };

            // Background, corner radius and the hover and click effects go only to Standard, Image
            // and Group; an unknown kind string gets just the base fields.
            if (buttonKind is "Standard" or "Image" or "Group")
            {
                fields.Add(backgroundField);
                fields.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonCornerRadius", _window.GetCurrentLanguage())));
                fields.Add(cornerBox);
                fields.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonHoverEffect", _window.GetCurrentLanguage())));
                fields.Add(hoverBox);
                fields.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonClickEffect", _window.GetCurrentLanguage())));
                fields.Add(clickBox);
            }

            if (buttonKind is "Image" or "Group")
            {
                // true shows the use-image checkbox; the image section comes after the effect
                // fields.
                fields.Add(_trinhTaoPanelAnh.Tao(element, data, true));
            }

            // Checkbox adds only the checked-state box, for 12 entries; Select adds a caption and
            // the options box, for 13.
            if (buttonKind == "Checkbox")
            {
                fields.Add(checkedStateCheck);
            }

            if (buttonKind == "Select")
            {
                fields.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonSelectOptions", _window.GetCurrentLanguage())));
                fields.Add(selectOptionsBox);
            }

            // The kinds overlap. Group collects the effect block, the image section and these
            // group fields, giving 24 entries in all, against 18 for Standard.
            if (buttonKind == "Group")
            {
                fields.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonGroupName", _window.GetCurrentLanguage())));
                fields.Add(groupNameBox);
                fields.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonStateName", _window.GetCurrentLanguage())));
                fields.Add(stateNameBox);
                fields.Add(defaultStateCheck);
            }

            return UiFactory.CreateSection(_window.GetAppSettings().T("ButtonDisplaySection", _window.GetCurrentLanguage()), fields.ToArray());
        }
    }
}
