/*
 * Builds the editor section for a button's image states (normal, hover and pressed), each a path
 * text box with a Browse button, optionally preceded by a use-image checkbox. Every edit, whether
 * typed, browsed or toggled, writes into the shared LauncherElementData. It then calls
 * DongBoNut.ApDungDuLieu with the same element and data. Picking a normal-state image also resizes
 * the element to that image's pixel size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LauncherEditor
{
    internal sealed class TrinhTaoPanelAnhNut
    {
        private readonly MainWindow _window;
        private readonly CongCuDieuKhienNut _congCu;
        /// <summary>
        /// Passed unchanged to _congCu.TaoOTextSong for every path text box.
        /// </summary>
        private readonly Func<bool> _dangXayDungPanel;

        public TrinhTaoPanelAnhNut(MainWindow window, CongCuDieuKhienNut congCu, Func<bool> dangXayDungPanel)
        {
            _window = window;
            _congCu = congCu;
            _dangXayDungPanel = dangXayDungPanel;
        }

        public Border Tao(
            FrameworkElement element,
            LauncherElementData data,
            bool showUseImageToggle = true)
        {
            // The checkbox is always built and wired, but it is added to the section only when
            // showUseImageToggle is true.
            var useImageCheck = new CheckBox
            {
                Content = _window.GetAppSettings().T("ButtonUseImage", _window.GetCurrentLanguage()),
                Foreground = Brushes.White,
                IsChecked = data.UseImageBackground,
                Margin = new Thickness(0, 4, 0, 8)
            };
            useImageCheck.Checked += (_, _) =>
            {
                data.UseImageBackground = true;
                DongBoNut.ApDungDuLieu(element, data);
            };
            useImageCheck.Unchecked += (_, _) =>
            {
                data.UseImageBackground = false;
                DongBoNut.ApDungDuLieu(element, data);
            };

            var fields = new List<UIElement>();
            if (showUseImageToggle)
            {
                fields.Add(useImageCheck);
            }

            // Each path editor gets a getter and a setter for one property, so one builder serves
            // ImagePath, HoverImagePath and PressedImagePath.
            fields.Add(TaoEditorDuongDan(element, data, _window.GetAppSettings().T("ButtonImageNormal", _window.GetCurrentLanguage()), () => data.ImagePath, value => data.ImagePath = value));
            fields.Add(TaoEditorDuongDan(element, data, _window.GetAppSettings().T("ButtonImageHover", _window.GetCurrentLanguage()), () => data.HoverImagePath, value => data.HoverImagePath = value));
            fields.Add(TaoEditorDuongDan(element, data, _window.GetAppSettings().T("ButtonImageClick", _window.GetCurrentLanguage()), () => data.PressedImagePath, value => data.PressedImagePath = value));

            return UiFactory.CreateSection(_window.GetAppSettings().T("ButtonStateSection", _window.GetCurrentLanguage()), fields.ToArray());
        }

        private UIElement TaoEditorDuongDan(
            FrameworkElement element,
            LauncherElementData data,
            string label,
            Func<string?> getter,
            Action<string> setter)
        {
            // The initial text is the current path, or empty when that is null; each change goes
            // through the setter and then calls ApDungDuLieu.
            var textBox = _congCu.TaoOTextSong(getter() ?? string.Empty, value =>
            {
                setter(value);
                DongBoNut.ApDungDuLieu(element, data);
            }, _dangXayDungPanel);
            var browse = UiFactory.CreateButton(_window.GetAppSettings().T("Browse", _window.GetCurrentLanguage()));
            browse.Click += (_, _) =>
            {
                var path = ImageFilePicker.PickImage();
                // Null means the picker returned no file, so nothing is changed.
                if (path == null)
                {
                    return;
                }

                textBox.Text = path;
                setter(path);
                // Choosing an image for any state also switches the button to an image background.
                data.UseImageBackground = true;

                // The normal-state editor is recognised by comparing its label with the current
                // translation of ButtonImageNormal, so only that editor resizes; for example, a
                // 180×48 image sets both data and element to 180 by 48.
                if (label == _window.GetAppSettings().T("ButtonImageNormal", _window.GetCurrentLanguage()))
                {
                    // new Uri needs an absolute path; if it or the bitmap load throws, the size
                    // stays as it was.
                    try
                    {
                        var bitmap = new BitmapImage(new Uri(path));
                        data.Width = bitmap.PixelWidth;
                        data.Height = bitmap.PixelHeight;
                        element.Width = data.Width;
                        element.Height = data.Height;
                    }
                    catch
                    {
                        // Bỏ qua.
                    }
                }

                // Runs after the resize so the element receives the new path, the image flag and
                // the size together.
                DongBoNut.ApDungDuLieu(element, data);
            };
            var panel = new StackPanel();
            panel.Children.Add(UiFactory.CreateCaption(label));
            panel.Children.Add(UiFactory.CreateTextWithButtonRow(textBox, browse, 240, 68));
            return panel;
        }
    }
}
