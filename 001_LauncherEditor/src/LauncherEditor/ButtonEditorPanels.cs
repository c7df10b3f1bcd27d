using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LauncherEditor;

/// <summary>The button editor's sections; each lays out controls already wired to the button's data.</summary>
internal sealed class ButtonTextPanel
{
    private readonly MainWindow _window;

    public ButtonTextPanel(MainWindow window) => _window = window;

    public Border Tao(TextBox contentBox, ComboBox fontComboBox, TextBox fontSizeBox, StackPanel textColorField, ComboBox alignBox) =>
        UiFactory.CreateSection(T("ButtonTextSection"),
            UiFactory.CreateLabeledRow(T("ButtonContent"), contentBox),
            UiFactory.CreateLabeledRow(T("ButtonFont"), fontComboBox),
            UiFactory.CreateLabeledRow(T("FontSize"), fontSizeBox),
            textColorField,
            UiFactory.CreateLabeledRow(T("ButtonAlignment"), alignBox));

    private string T(string key) => _window.GetAppSettings().T(key, _window.GetCurrentLanguage());
}

/// <summary>The shape presets, grouped; picking one redraws the button with that shape.</summary>
internal sealed class ButtonEditPanel
{
    private readonly MainWindow _window;
    private readonly CongCuDieuKhienNut _congCu;
    private readonly Func<bool> _dangXayDungPanel;

    public ButtonEditPanel(MainWindow window, CongCuDieuKhienNut congCu, Func<bool> dangXayDungPanel)
    {
        _window = window;
        _congCu = congCu;
        _dangXayDungPanel = dangXayDungPanel;
    }

    public Border Tao(FrameworkElement element, LauncherElementData data)
    {
        var groups = new StackPanel();
        string current = ButtonShapeVisualFactory.NormalizeShapeKind(data.ButtonShapeKind);
        foreach (var group in ButtonShapeVisualFactory.Presets.GroupBy(preset => preset.GroupKey))
        {
            groups.Children.Add(UiFactory.CreateCaption(T(group.Key)));
            var row = new WrapPanel();
            foreach (ButtonShapePreset preset in group)
            {
                var button = new Button
                {
                    Width = 44,
                    Height = 32,
                    Margin = new Thickness(0, 0, 6, 6),
                    ToolTip = T(preset.NameKey),
                    Content = ButtonShapeVisualFactory.CreatePreview(preset.Kind, Brushes.SteelBlue, Brushes.White),
                    BorderBrush = preset.Kind == current ? Brushes.DeepSkyBlue : Brushes.Transparent
                };
                button.Click += (_, _) =>
                {
                    if (_dangXayDungPanel())
                    {
                        return;
                    }
                    _window.PushUndoState();
                    data.ButtonShapeKind = preset.Kind;
                    data.ButtonVisualSource = ButtonShapeVisualFactory.SourceShape;
                    data.UseImageBackground = false;
                    DongBoNut.ApDungDuLieu(element, data);
                };
                row.Children.Add(button);
            }
            groups.Children.Add(row);
        }
        return UiFactory.CreateSection(T("ButtonShapePresets"), groups);
    }

    private string T(string key) => _window.GetAppSettings().T(key, _window.GetCurrentLanguage());
}

internal sealed class ButtonSettingsPanel
{
    private readonly MainWindow _window;

    public ButtonSettingsPanel(MainWindow window) => _window = window;

    public Border Tao(ComboBox roleBox, UIElement[] roleControls, ComboBox visibilityBox) =>
        UiFactory.CreateSection(T("ButtonSettingsSection"),
            new UIElement[] { UiFactory.CreateCaption(T("ButtonRole")), roleBox }
                .Concat(roleControls)
                .Concat(new UIElement[] { UiFactory.CreateCaption(T("ButtonVisibilityMode")), visibilityBox })
                .ToArray());

    private string T(string key) => _window.GetAppSettings().T(key, _window.GetCurrentLanguage());
}

internal sealed class ButtonEffectPanel
{
    private readonly MainWindow _window;

    public ButtonEffectPanel(MainWindow window) => _window = window;

    public Border Tao(ComboBox idleEffectBox, ComboBox hoverCategoryBox, ComboBox hoverBox, ComboBox clickBox) =>
        UiFactory.CreateSection(T("ButtonEffectSection"),
            UiFactory.CreateLabeledRow(T("ButtonIdleEffect"), idleEffectBox),
            UiFactory.CreateLabeledRow(T("ButtonHoverEffectType"), hoverCategoryBox),
            UiFactory.CreateLabeledRow(T("ButtonHoverEffect"), hoverBox),
            UiFactory.CreateLabeledRow(T("ButtonClickEffect"), clickBox));

    private string T(string key) => _window.GetAppSettings().T(key, _window.GetCurrentLanguage());
}

internal sealed class ButtonLayoutPanel
{
    private readonly MainWindow _window;

    public ButtonLayoutPanel(MainWindow window) => _window = window;

    public Border Tao(TextBox xBox, TextBox yBox, TextBox widthBox, TextBox heightBox) =>
        UiFactory.CreateSection(T("ButtonLayoutSection"),
            UiFactory.CreateLabeledRow(T("CoordinateX"), xBox),
            UiFactory.CreateLabeledRow(T("CoordinateY"), yBox),
            UiFactory.CreateLabeledRow(T("Width"), widthBox),
            UiFactory.CreateLabeledRow(T("Height"), heightBox));

    private string T(string key) => _window.GetAppSettings().T(key, _window.GetCurrentLanguage());
}
