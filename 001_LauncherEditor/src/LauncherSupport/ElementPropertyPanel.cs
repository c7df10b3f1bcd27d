/*
 * Builds and applies the frame styling of the background element on the editor's design canvas.
 * ResetBackground and EnsureBackground keep a background element at the bottom of the canvas, and
 * AddSizeSection builds its size and border controls. Small handler objects hold each control's
 * state for its event. Every edit goes through UpdateElement, which can push an undo state,
 * changes the LauncherElementData in the element's Tag, and restyles the element. The static
 * helpers work out fill and border styles from explicit fields, or else from which colors are set,
 * and turn them into brushes and a thickness.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Localization;

namespace LauncherSupport;

public sealed class ElementPropertyPanel
{
    public const string BackgroundNone = "None";
    public const string FrameKind = "Frame";
    public const string TransparentKind = "Transparent";
    public const string SolidFill = "Solid";
    public const string GradientFill = "Gradient";
    public const string BorderNone = "None";

    public const string BorderSolid = "Solid";
    public const string BorderGradient = "Gradient";

    private readonly LauncherEditor.MainWindow mainWindow;
    private readonly LauncherProjectStore projectStore;

    public ElementPropertyPanel(LauncherEditor.MainWindow window, LauncherProjectStore store)
    {
        mainWindow = window;
        projectStore = store;
    }

    public void ResetBackground()
    {
        mainWindow.PushUndoState();
        // The first background element found supplies the size and position for its replacement,
        // so a reset keeps it in place. All background elements are then removed; ToList copies
        // the matches so Children is not changed while it is being enumerated.
        var previous = mainWindow.GetDesignCanvas().Children.OfType<FrameworkElement>().FirstOrDefault((System.Func<FrameworkElement, bool>)LauncherEditor.MainWindow.IsBackgroundElement)?.Tag as LauncherEditor.LauncherElementData;
        foreach (var existing in mainWindow.GetDesignCanvas().Children.OfType<FrameworkElement>().Where((System.Func<FrameworkElement, bool>)LauncherEditor.MainWindow.IsBackgroundElement).ToList())
        {
            mainWindow.GetDesignCanvas().Children.Remove(existing);
        }

        // With no previous element, or a stored size that is not positive, the viewport size is
        // used. Position comes from the previous element if there is one; otherwise the element is
        // centered and clamped at 0. For example, a canvas width of 1200 and a width of 900 give
        // left 150, while a canvas width of 800 gives max(0, -50) = 0.
        var width = previous != null && previous.Width > 0 ? previous.Width : mainWindow.GetViewportWidth();
        var height = previous != null && previous.Height > 0 ? previous.Height : mainWindow.GetViewportHeight();
        var left = previous?.X ?? Math.Max(0, (mainWindow.GetDesignCanvas().Width - width) / 2d);
        var top = previous?.Y ?? Math.Max(0, (mainWindow.GetDesignCanvas().Height - height) / 2d);

        var data = new LauncherEditor.LauncherElementData
        {
            Type = LauncherEditor.LauncherElementType.Background,
            Text = StringTable.FT(),
            FrameMode = StringTable.Ft(),
            FrameFillStyle = StringTable.bO(),
            FrameBorderStyle = StringTable.bH(),
            Background = StringTable.bR(),
            BackgroundSecondary = null,
            Foreground = StringTable.FU(),
            BackgroundOpacity = 1,
            FrameBorderThickness = 2,
            X = left,
            Y = top,
            Width = width,
            Height = height
        };
        var element = projectStore.CreateCanvasElement(data);
        // Inserting at index 0 makes the background the first child, so it is drawn beneath later
        // children that have the same z-index.
        mainWindow.GetDesignCanvas().Children.Insert(0, element);
        mainWindow.SelectElement(element);
        mainWindow.ApplyCanvasLayout(data.X, data.Y, data.Width, data.Height);
        mainWindow.UpdateElementClips();
        mainWindow.ApplyCommonPropertyPanel(mainWindow.GetAppSettings().Translate(StringTable.FT(), mainWindow.GetCurrentLanguage()), LauncherEditor.LauncherElementType.Background);
    }

    public void EnsureBackground()
    {
        // Returns without pushing an undo state when a background already exists. Otherwise
        // ResetBackground creates one and records undo.
        if (mainWindow.GetDesignCanvas().Children.OfType<FrameworkElement>().Any((System.Func<FrameworkElement, bool>)LauncherEditor.MainWindow.IsBackgroundElement))
        {
            return;
        }

        this.ResetBackground();
    }

    public void AddSizeSection(StackPanel panel, FrameworkElement element, LauncherEditor.LauncherElementData data)
    {
        // The handler keeps the element and both boxes for the Apply click. The boxes show the
        // stored size, or 900 by 600 when the stored size is not positive.
        var handler = new SizeFieldsHandler
        {
            Owner = this,
            Element = element,
            WidthBox = global::Launcher.ControlFactory.CreateNumberBox(data.Width > 0 ? data.Width : 900),
            HeightBox = global::Launcher.ControlFactory.CreateNumberBox(data.Height > 0 ? data.Height : 600)
        };
        var parent = panel;
        var section = new StackPanel();
        // From here on, panel refers to the new section, so the border controls and the hint below
        // go inside it after the Apply button. The whole section is added to the caller's panel
        // last.
        panel = section;
        var applyButton = global::Launcher.ControlFactory.CreateButton(mainWindow.GetAppSettings().Translate(StringTable.Fu(), mainWindow.GetCurrentLanguage()));
        applyButton.Width = 240;
        applyButton.HorizontalAlignment = HorizontalAlignment.Stretch;
        applyButton.Click += handler.OnApplyClick;
        section.Children.Add(global::Launcher.ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.FV(), mainWindow.GetCurrentLanguage())));
        section.Children.Add(handler.WidthBox);
        section.Children.Add(global::Launcher.ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.Fv(), mainWindow.GetCurrentLanguage())));
        section.Children.Add(handler.HeightBox);
        section.Children.Add(applyButton);
        AddBorderSection(panel, handler.Element, data);
        this.AddHint(panel);
        parent.Children.Add(global::Launcher.ControlFactory.CreateSection(mainWindow.GetAppSettings().Translate(StringTable.FW(), mainWindow.GetCurrentLanguage()), new UIElement[] { section }));
    }

    private void AddBorderSection(StackPanel panel, FrameworkElement element, LauncherEditor.LauncherElementData data)
    {
        var styleHandler = new BorderStyleHandler
        {
            Owner = this,
            Element = element,
            StyleCombo = global::Launcher.ControlFactory.CreateComboBox(240)
        };

        styleHandler.StyleCombo.Items.Add(mainWindow.GetAppSettings().Translate(StringTable.Fw(), mainWindow.GetCurrentLanguage()));
        styleHandler.StyleCombo.Items.Add(mainWindow.GetAppSettings().Translate(StringTable.FX(), mainWindow.GetCurrentLanguage()));
        styleHandler.StyleCombo.Items.Add(mainWindow.GetAppSettings().Translate(StringTable.Fx(), mainWindow.GetCurrentLanguage()));
        // Index 1 stands for StringTable.bH() and 2 for bI(); anything else is 0.
        // BorderStyleHandler.ApplyStyle maps the index back the same way, so the order of the
        // combo items must stay matched to it.
        styleHandler.StyleCombo.SelectedIndex = GetBorderStyle(data) switch
        {
            var _ when GetBorderStyle(data) == StringTable.bH() => 1,
            var _ when GetBorderStyle(data) == StringTable.bI() => 2,
            _ => 0
        };
        styleHandler.StyleCombo.SelectionChanged += styleHandler.OnSelectionChanged;
        panel.Children.Add(global::Launcher.ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.FY(), mainWindow.GetCurrentLanguage())));
        panel.Children.Add(styleHandler.StyleCombo);

        // Thickness and color controls are built only for the style worked out when the panel is
        // built. The secondary color row is built only for bI().
        if (GetBorderStyle(data) != StringTable.BP())
        {
            var thicknessHandler = new BorderThicknessHandler
            {
                StyleHandler = styleHandler,
                ThicknessBox = global::Launcher.ControlFactory.CreateNumberBox(data.FrameBorderThickness > 0 ? data.FrameBorderThickness : 2)
            };
            // Each text change updates the element without recording undo.
            thicknessHandler.ThicknessBox.TextChanged += thicknessHandler.OnTextChanged;
            panel.Children.Add(global::Launcher.ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.Fy(), mainWindow.GetCurrentLanguage())));
            panel.Children.Add(thicknessHandler.ThicknessBox);
            panel.Children.Add(global::Launcher.ControlFactory.CreateColorPickerRow(mainWindow.GetAppSettings().Translate(StringTable.FZ(), mainWindow.GetCurrentLanguage()), data.Foreground ?? StringTable.FU(), thicknessHandler.StyleHandler.SetForegroundColor));
            if (GetBorderStyle(data) == StringTable.bI())
            {
                panel.Children.Add(global::Launcher.ControlFactory.CreateColorPickerRow(mainWindow.GetAppSettings().Translate(StringTable.Fz(), mainWindow.GetCurrentLanguage()), data.FrameBorderSecondary ?? StringTable.fA(), thicknessHandler.StyleHandler.SetSecondaryColor));
            }
        }
    }

    private void AddHint(StackPanel panel)
    {
        panel.Children.Add(new TextBlock
        {
            Text = mainWindow.GetAppSettings().Translate(StringTable.fa(), mainWindow.GetCurrentLanguage()),
            Foreground = Brushes.Gainsboro,
            TextWrapping = TextWrapping.Wrap,
            Width = 240
        });
    }

    /// <summary>
    /// Returns Transparent unless the frame mode normalizes to StringTable.Ft(). The bI() case
    /// needs a non-blank BackgroundSecondary and builds a 90-degree two-color gradient. The bH()
    /// case uses one parsed brush, and any other style is transparent.
    /// </summary>
    public static Brush CreateBackgroundBrush(LauncherEditor.LauncherElementData data)
    {
        if (NormalizeFrameMode(data.FrameMode) != StringTable.Ft())
        {
            return Brushes.Transparent;
        }

        var brush = GetFillStyle(data) switch
        {
            var _ when GetFillStyle(data) == StringTable.bI() && !string.IsNullOrWhiteSpace(data.BackgroundSecondary) => new LinearGradientBrush(((SolidColorBrush)global::Launcher.ControlFactory.TryParseBrush(data.Background ?? StringTable.CO(), Brushes.Black)).Color, ((SolidColorBrush)global::Launcher.ControlFactory.TryParseBrush(data.BackgroundSecondary, Brushes.Black)).Color, 90),
            var _ when GetFillStyle(data) == StringTable.bH() => global::Launcher.ControlFactory.TryParseBrush(data.Background ?? StringTable.CO(), Brushes.Black),
            _ => Brushes.Transparent
        };
        // Static brushes such as Brushes.Black are frozen and reject an Opacity change, so a
        // frozen result is cloned before its opacity is set.
        if (brush.IsFrozen)
        {
            brush = brush.Clone();
        }

        return new Func<Brush>(delegate
        {
            // A stored opacity of 0 or less is shown as 1; any other value is clamped to 0..1. For
            // example, 0.4 stays 0.4 and 1.5 becomes 1.
            brush.Opacity = data.BackgroundOpacity <= 0 ? 1 : Math.Clamp(data.BackgroundOpacity, 0d, 1d);
            return brush;
        })();
    }

    /// <summary>
    /// Follows the background brush rules, but the gradient runs at 0 degrees from Foreground to
    /// FrameBorderSecondary, with DeepSkyBlue and MediumPurple as fallback colors. A gradient style
    /// with a blank secondary color is left to the later cases.
    /// </summary>
    public static Brush CreateBorderBrush(LauncherEditor.LauncherElementData data)
    {
        if (NormalizeFrameMode(data.FrameMode) != StringTable.Ft())
        {
            return Brushes.Transparent;
        }

        return GetBorderStyle(data) switch
        {
            var _ when GetBorderStyle(data) == StringTable.bI() && !string.IsNullOrWhiteSpace(data.FrameBorderSecondary) => new LinearGradientBrush(((SolidColorBrush)global::Launcher.ControlFactory.TryParseBrush(data.Foreground ?? StringTable.FU(), Brushes.DeepSkyBlue)).Color, ((SolidColorBrush)global::Launcher.ControlFactory.TryParseBrush(data.FrameBorderSecondary, Brushes.MediumPurple)).Color, 0),
            var _ when GetBorderStyle(data) == StringTable.bH() => global::Launcher.ControlFactory.TryParseBrush(data.Foreground ?? StringTable.FU(), Brushes.DeepSkyBlue),
            _ => Brushes.Transparent
        };
    }

    public static Thickness GetBorderThickness(LauncherEditor.LauncherElementData data)
    {
        // There is no border unless the frame mode normalizes to Ft() and the resolved border
        // style is not BP(). A stored thickness of 0 or less is drawn as 2.
        if (!(NormalizeFrameMode(data.FrameMode) == StringTable.Ft()) || !(GetBorderStyle(data) != StringTable.BP()))
        {
            return new Thickness(0);
        }

        return new Thickness(data.FrameBorderThickness > 0 ? data.FrameBorderThickness : 2);
    }

    public static void ApplyVisualStyle(FrameworkElement element, LauncherEditor.LauncherElementData data)
    {
        // Only Border elements are styled; other elements are left unchanged.
        if (element is not Border border)
        {
            return;
        }

        var fillStyle = GetFillStyle(data);
        // A fill style of bO() leaves Background null instead of giving it a brush. Hit testing is
        // turned off so pointer input passes through the frame. Element opacity is reset to 1 so
        // that only the brush opacity set by CreateBackgroundBrush fades the fill.
        border.Background = fillStyle == StringTable.bO() ? null : CreateBackgroundBrush(data);
        border.BorderBrush = CreateBorderBrush(data);
        border.BorderThickness = GetBorderThickness(data);
        border.Opacity = 1;
        border.IsHitTestVisible = false;
    }

    private void UpdateElement(FrameworkElement element, System.Action<LauncherEditor.LauncherElementData> update, bool recordUndo = true)
    {
        // Does nothing, and pushes no undo, for elements whose Tag is not LauncherElementData.
        // When recordUndo is set, the undo state is pushed before the change, so undo returns to
        // the values from before this edit.
        if (element.Tag is not LauncherEditor.LauncherElementData data)
        {
            return;
        }

        if (recordUndo)
        {
            mainWindow.PushUndoState();
        }

        update(data);
        element.Tag = data;
        ApplyVisualStyle(element, data);
    }

    private void RefreshBackground(FrameworkElement element)
    {
        // The element's Tag must hold LauncherElementData, because this cast throws otherwise.
        ApplyVisualStyle(element, (LauncherEditor.LauncherElementData)element.Tag);
        mainWindow.ApplyCommonPropertyPanel(mainWindow.GetAppSettings().Translate(StringTable.FT(), mainWindow.GetCurrentLanguage()), LauncherEditor.LauncherElementType.Background);
    }

    /// <summary>
    /// Copies the size and position stored in the element's data onto the element and its Canvas
    /// attached properties. Elements without data are skipped.
    /// </summary>
    private static void ApplyLayout(FrameworkElement element)
    {
        if (element.Tag is not LauncherEditor.LauncherElementData data)
        {
            return;
        }

        element.Width = data.Width;
        element.Height = data.Height;
        Canvas.SetLeft(element, data.X);
        Canvas.SetTop(element, data.Y);
    }

    /// <summary>
    /// A case-insensitive match of Ft() becomes the canonical Ft(); any other value, null included,
    /// becomes BP().
    /// </summary>
    public static string NormalizeFrameMode(string mode) => string.Equals(mode, StringTable.Ft(), System.StringComparison.OrdinalIgnoreCase) ? StringTable.Ft() : StringTable.BP();

    /// <summary>
    /// An explicit FrameFillStyle matching bI() or bH(), ignoring case, wins in that order.
    /// Otherwise the style is inferred: a non-blank BackgroundSecondary means bI(), a non-blank
    /// Background other than bR() means bH(), and anything else means bO().
    /// </summary>
    public static string GetFillStyle(LauncherEditor.LauncherElementData data)
    {
        if (string.Equals(data.FrameFillStyle, StringTable.bI(), System.StringComparison.OrdinalIgnoreCase))
        {
            return StringTable.bI();
        }

        if (string.Equals(data.FrameFillStyle, StringTable.bH(), System.StringComparison.OrdinalIgnoreCase))
        {
            return StringTable.bH();
        }

        if (!string.IsNullOrWhiteSpace(data.BackgroundSecondary))
        {
            return StringTable.bI();
        }
        if (!string.IsNullOrWhiteSpace(data.Background) && !string.Equals(data.Background, StringTable.bR(), System.StringComparison.OrdinalIgnoreCase))
        {
            return StringTable.bH();
        }
        return StringTable.bO();
    }

    /// <summary>
    /// Resolves the border fields the same way as GetFillStyle. An explicit bI() or bH() comes
    /// first. Then a non-blank FrameBorderSecondary gives bI(), and a positive thickness with a
    /// non-blank Foreground other than bR() gives bH(); anything else gives BP().
    /// </summary>
    public static string GetBorderStyle(LauncherEditor.LauncherElementData data)
    {
        if (string.Equals(data.FrameBorderStyle, StringTable.bI(), System.StringComparison.OrdinalIgnoreCase))
        {
            return StringTable.bI();
        }

        if (string.Equals(data.FrameBorderStyle, StringTable.bH(), System.StringComparison.OrdinalIgnoreCase))
        {
            return StringTable.bH();
        }
        if (!string.IsNullOrWhiteSpace(data.FrameBorderSecondary))
        {
            return StringTable.bI();
        }
        if (data.FrameBorderThickness > 0 && !string.IsNullOrWhiteSpace(data.Foreground) && !string.Equals(data.Foreground, StringTable.bR(), System.StringComparison.OrdinalIgnoreCase))
        {
            return StringTable.bH();
        }
        return StringTable.BP();
    }

    private sealed class SizeFieldsHandler
    {
        public ElementPropertyPanel Owner;
        public FrameworkElement Element;
        public TextBox WidthBox;
        public TextBox HeightBox;

        /// <summary>
        /// The order matters. UpdateElement writes the new size into the data, ApplyLayout copies
        /// it onto the element, and only then are the canvas layout, clips and selection overlay
        /// recomputed from the element's position and size.
        /// </summary>
        internal void OnApplyClick(object sender, RoutedEventArgs e)
        {
            Owner.UpdateElement(Element, ApplySize, true);
            ApplyLayout(Element);
            Owner.mainWindow.ApplyCanvasLayout(Canvas.GetLeft(Element), Canvas.GetTop(Element), Element.Width, Element.Height);
            Owner.mainWindow.UpdateElementClips();
            Owner.mainWindow.UpdateSelectionOverlay();
            Owner.RefreshBackground(Element);
        }

        internal void ApplySize(LauncherEditor.LauncherElementData data)
        {
            // Each dimension is at least 10. The fallback passed to ParseDoubleOrDefault is the
            // current size, or 900 and 600 when the current size is not positive. For example, a
            // parsed width of 5 is stored as 10.
            data.Width = Math.Max(10, global::Launcher.ControlFactory.ParseDoubleOrDefault(WidthBox, data.Width > 0 ? data.Width : 900));
            data.Height = Math.Max(10, global::Launcher.ControlFactory.ParseDoubleOrDefault(HeightBox, data.Height > 0 ? data.Height : 600));
        }
    }

    private sealed class BorderStyleHandler
    {
        public ElementPropertyPanel Owner;
        public FrameworkElement Element;
        public ComboBox StyleCombo;

        internal void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Owner.UpdateElement(Element, ApplyStyle, true);
            Owner.RefreshBackground(Element);
        }

        /// <summary>
        /// Any style choice forces the frame mode to Ft(). Choosing a style other than BP() fills
        /// in missing values: thickness 2, foreground FU(), and for bI() a secondary color of fA().
        /// </summary>
        internal void ApplyStyle(LauncherEditor.LauncherElementData data)
        {
            data.FrameMode = StringTable.Ft();
            data.FrameBorderStyle = StyleCombo.SelectedIndex switch
            {
                1 => StringTable.bH(),
                2 => StringTable.bI(),
                _ => StringTable.BP()
            };
            if (data.FrameBorderStyle != StringTable.BP())
            {
                data.FrameBorderThickness = data.FrameBorderThickness <= 0 ? 2 : data.FrameBorderThickness;
                data.Foreground = string.IsNullOrWhiteSpace(data.Foreground) ? StringTable.FU() : data.Foreground;
                if (data.FrameBorderStyle == StringTable.bI() && string.IsNullOrWhiteSpace(data.FrameBorderSecondary))
                {
                    data.FrameBorderSecondary = StringTable.fA();
                }
            }
            // GetBorderStyle treats a non-blank FrameBorderSecondary as bI() whenever
            // FrameBorderStyle matches neither bI() nor bH(). Clearing a leftover value here keeps
            // it from bringing back the gradient.
            if (data.FrameBorderStyle != StringTable.bI())
            {
                data.FrameBorderSecondary = null;
            }
        }

        /// <summary>
        /// Each color pick is captured in a handler object so that UpdateElement can apply it as
        /// one undoable edit.
        /// </summary>
        internal void SetForegroundColor(string color)
        {
            var handler = new ForegroundColorHandler { Color = color };
            Owner.UpdateElement(Element, handler.ApplyForegroundColor, true);
        }

        internal void SetSecondaryColor(string color)
        {
            var handler = new SecondaryColorHandler { Color = color };
            Owner.UpdateElement(Element, handler.ApplySecondaryColor, true);
        }
    }

    private sealed class BorderThicknessHandler
    {
        public TextBox ThicknessBox;
        public BorderStyleHandler StyleHandler;

        internal void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            StyleHandler.Owner.UpdateElement(StyleHandler.Element, ApplyThickness, false);
        }

        internal void ApplyThickness(LauncherEditor.LauncherElementData data)
        {
            data.FrameMode = StringTable.Ft();
            // Negative values become 0, and the fallback is the current thickness, or 2 when that
            // is not positive. A stored 0 still renders as 2 through GetBorderThickness.
            // ApplyVisualStyle runs here and again in UpdateElement after this returns.
            data.FrameBorderThickness = Math.Max(0, global::Launcher.ControlFactory.ParseDoubleOrDefault(ThicknessBox, data.FrameBorderThickness <= 0 ? 2 : data.FrameBorderThickness));
            ApplyVisualStyle(StyleHandler.Element, data);
        }
    }

    private sealed class ForegroundColorHandler
    {
        public string Color;

        internal void ApplyForegroundColor(LauncherEditor.LauncherElementData data)
        {
            // Setting a color also forces the frame mode to Ft(), so CreateBorderBrush and
            // GetBorderThickness no longer return their transparent and zero results because of
            // the mode.
            data.FrameMode = StringTable.Ft();
            data.Foreground = Color;
        }
    }

    private sealed class SecondaryColorHandler
    {
        public string Color;

        internal void ApplySecondaryColor(LauncherEditor.LauncherElementData data)
        {
            data.FrameMode = StringTable.Ft();
            data.FrameBorderSecondary = Color;
        }
    }
}
