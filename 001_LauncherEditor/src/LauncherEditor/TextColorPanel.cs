/*
 * Builds the text color section of the editor's property panel for the element currently selected.
 * All state lives in the LauncherElementData stored in the element's Tag. MainWindow supplies the
 * layer stack, translation, the current language and undo. Each edit pushes an undo state, changes
 * the data and re-renders the element. Switching between solid and gradient mode also rebuilds the
 * whole section, so the gradient picker and preview swatch appear or disappear to match.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Launcher;
using LauncherSupport;
using Localization;

namespace LauncherEditor
{
    /// <summary>
    /// Holds no state beyond the window reference, so each call to BuildColorPicker rebuilds the
    /// controls from the element's data.
    /// </summary>
    public sealed class TextColorPanel
    {
        private readonly MainWindow _window;

        public TextColorPanel(MainWindow window)
        {
            _window = window;
        }

public void BuildColorPicker(FrameworkElement selectedElement)
{
    object? elementTag = selectedElement.Tag;
    // The method needs both element data in the Tag and a Border; otherwise it returns before the
    // panel is cleared, leaving the current contents in place.
    if (!(elementTag is LauncherElementData selectedData &&
          selectedElement is Border elementBorder))
    {
        return;
    }

    _window.GetLayerStack().Children.Clear();
    _window.SetPropertyTitle(_window.GetAppSettings().Translate(StringTable.LO(), _window.GetCurrentLanguage()));

    // Read once per build. It decides which mode button is highlighted and whether the gradient
    // picker and preview are added.
    bool hasGradient = TextStyles.HasGradientText(selectedData);
    WrapPanel solidColors = new WrapPanel { Width = 240 };
    // Ten palette entries, and each one becomes a swatch button.
    string[] palette =
    [
        StringTable.CL(),
        StringTable.aGt(),
        StringTable.ajo(),
        StringTable.ajP(),
        StringTable.ajp(),
        StringTable.ajQ(),
        StringTable.ajq(),
        StringTable.ajR(),
        StringTable.ajr(),
        StringTable.ajS()
    ];

    // Each click lambda captures its own color, because a foreach loop variable is fresh on every
    // iteration.
    foreach (string color in palette)
    {
        // TryParseBrush falls back to white, so a palette entry that cannot be parsed shows as a
        // white swatch.
        Button colorButton = new Button
        {
            Width = 42,
            Height = 32,
            Margin = new Thickness(0, 0, 8, 8),
            Background = ControlFactory.TryParseBrush(color, Brushes.White),
            BorderBrush = new SolidColorBrush(Color.FromRgb(70, 76, 86)),
            Content = string.Empty
        };
        colorButton.Click += (_, _) =>
        {
            // The undo state is pushed before the change, so undo restores the previous foreground
            // color.
            _window.PushUndoState();
            selectedData.Foreground = color;
            RenderElement(elementBorder, selectedData);
        };
        solidColors.Children.Add(colorButton);
    }

    StackPanel modePanel = new StackPanel { Orientation = Orientation.Horizontal, Width = 240 };
    modePanel.Children.Add(CreateColorModeButton(
        _window.GetAppSettings().Translate(StringTable.LS(), _window.GetCurrentLanguage()),
        selected: !hasGradient,
        () =>
        {
            _window.PushUndoState();
            selectedData.TextColorMode = StringTable.bH();
            RenderElement(elementBorder, selectedData);
            // Rebuilds the section for the same element, so the new mode is read back and the
            // gradient controls are removed. This call clears the current children, including the
            // button that triggered it.
            BuildColorPicker(elementBorder);
        }));
    modePanel.Children.Add(CreateColorModeButton(
        _window.GetAppSettings().Translate(StringTable.Lt(), _window.GetCurrentLanguage()),
        selected: hasGradient,
        () =>
        {
            _window.PushUndoState();
            selectedData.TextColorMode = StringTable.bI();
            // A default second color is filled in only when none exists, so switching back to
            // gradient keeps the color chosen earlier.
            selectedData.TextGradientColor = string.IsNullOrWhiteSpace(selectedData.TextGradientColor)
                ? StringTable.ajQ()
                : selectedData.TextGradientColor;
            RenderElement(elementBorder, selectedData);
            BuildColorPicker(elementBorder);
        }));

    List<UIElement> previewChildren =
    [
        ControlFactory.CreateCaption(_window.GetAppSettings().Translate(StringTable.LQ(), _window.GetCurrentLanguage())),
        modePanel,
        ControlFactory.CreateCaption(_window.GetAppSettings().Translate(StringTable.LO(), _window.GetCurrentLanguage())),
        solidColors,
        ControlFactory.CreateColorPickerRow(_window.GetAppSettings().Translate(StringTable.LO(), _window.GetCurrentLanguage()), selectedData.Foreground ?? StringTable.CL(), color =>
        {
            _window.PushUndoState();
            selectedData.Foreground = color;
            RenderElement(elementBorder, selectedData);
        })
    ];

    if (hasGradient)
    {
        previewChildren.Add(ControlFactory.CreateColorPickerRow(
            _window.GetAppSettings().Translate(StringTable.LV(), _window.GetCurrentLanguage()),
            selectedData.TextGradientColor ?? StringTable.ajQ(),
            color =>
            {
                _window.PushUndoState();
                // Also sets the mode to gradient, so picking a gradient color always leaves the
                // element in gradient mode.
                selectedData.TextColorMode = StringTable.bI();
                selectedData.TextGradientColor = color;
                RenderElement(elementBorder, selectedData);
            }));
        // The preview swatch brush is taken from the data at build time. Color changes made
        // afterward show here only after the section is rebuilt.
        previewChildren.Add(new Border
        {
            Width = 240,
            Height = 34,
            Margin = new Thickness(0, 8, 0, 0),
            CornerRadius = new CornerRadius(6),
            BorderThickness = new Thickness(1),
            BorderBrush = new SolidColorBrush(Color.FromRgb(70, 76, 86)),
            Background = TextStyles.GetTextBrush(selectedData)
        });
    }

    _window.GetLayerStack().Children.Add(ControlFactory.CreateSection(
        _window.GetAppSettings().Translate(StringTable.LO(), _window.GetCurrentLanguage()),
        previewChildren.ToArray()));
}

        /// <summary>
        /// The selected mode is drawn with a purple background and semibold text. The other button
        /// is dark with normal weight.
        /// </summary>
        private static Button CreateColorModeButton(string text, bool selected, Action onClick)
        {
            Button button = new Button
            {
                Content = text,
                Width = 116,
                Height = 30,
                Margin = new Thickness(0, 0, 8, 10),
                Background = selected
                    ? new SolidColorBrush(Color.FromRgb(92, 68, 180))
                    : new SolidColorBrush(Color.FromRgb(32, 35, 40)),
                BorderBrush = new SolidColorBrush(Color.FromRgb(83, 91, 108)),
                Foreground = Brushes.White,
                FontWeight = selected ? FontWeights.SemiBold : FontWeights.Normal
            };
            button.Click += (_, _) => onClick();
            return button;
        }

        private static void RenderElement(Border border, LauncherElementData data)
        {
            // Button and link button elements are rebuilt through
            // ElementSynchronizer.ReplaceElement. Every other element type goes through
            // BlurEffectApplier.Apply instead.
            if (data.Type is LauncherElementType.Button or LauncherElementType.LinkButton)
            {
                ElementSynchronizer.ReplaceElement(border, data);
                return;
            }

            BlurEffectApplier.Apply(border, data);
        }
    }
}
