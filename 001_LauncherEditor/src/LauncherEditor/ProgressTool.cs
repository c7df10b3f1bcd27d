/*
 * Builds the editor UI for progress-bar elements: a tool panel that creates new bars, and a
 * property panel that edits the selected bar. Each bar is a Border on the window's canvas whose
 * Tag holds a LauncherElementData snapshot. Editing works on a clone of that snapshot. Every
 * control handler writes into the clone and calls UpdateProgressElement, which re-renders the
 * Border through ProgressElementFactory and stores a fresh clone back in the Tag. Handlers whose
 * choice changes which controls should appear then call ShowEditPanel. That rebuilds the whole
 * property panel from the updated Tag.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;

namespace LauncherEditor;

public sealed class ProgressTool
{
    private readonly MainWindow _window;

    public ProgressTool(MainWindow window)
    {
        _window = window;
    }

    /// <summary>
    /// Fills the tool panel with a kind picker, a create button and the list of bars already on the
    /// canvas. No element is passed to the list, so no entry is highlighted here.
    /// </summary>
    public void ShowPanel()
    {
        _window.ToolPanel.Children.Clear();
        _window.SetPropertyTitle(_window.Texts.T("AddProgress", _window.EditorLanguage));

        var kindBox = UiFactory.CompactComboBox(240);
        AddComboOption(kindBox, "File", _window.Texts.T("ProgressKindFile", _window.EditorLanguage));
        AddComboOption(kindBox, "Total", _window.Texts.T("ProgressKindTotal", _window.EditorLanguage));
        kindBox.SelectedIndex = 0;

        var button = UiFactory.PrimaryButton(_window.Texts.T("ProgressCreateNew", _window.EditorLanguage));
        button.Width = 240;
        // The kind is read when the button is clicked, not when the panel is built. If nothing is
        // selected or the Tag is null, it falls back to File.
        button.Click += (_, _) => AddProgress(SelectedComboValue(kindBox, "File"));

        _window.ToolPanel.Children.Add(UiFactory.SectionBox(_window.Texts.T("AddProgress", _window.EditorLanguage), [
            UiFactory.Label(_window.Texts.T("ProgressKind", _window.EditorLanguage)),
            kindBox,
            button
        ]));

        _window.ToolPanel.Children.Add(BuildExistingProgressSection());
    }

    /// <summary>
    /// Only Border elements whose Tag is progress data get a panel; anything else returns without
    /// clearing the current panel. The sections are rebuilt from scratch on every call, so the
    /// rebuilt panel always reflects the latest Tag.
    /// </summary>
    public void ShowEditPanel(FrameworkElement element)
    {
        if (element.Tag is not LauncherElementData sourceData ||
            sourceData.Type != LauncherElementType.Progress ||
            element is not Border border)
        {
            return;
        }

        // Handlers mutate this clone and never the Tag object itself. The Tag is replaced only by
        // UpdateProgressElement.
        var data = sourceData.Clone();

        _window.PropertyPanel.Children.Clear();
        _window.SetPropertyTitle(_window.Texts.T("AddProgress", _window.EditorLanguage));
        _window.PropertyPanel.Children.Add(BuildExistingProgressSection(element));
        _window.PropertyPanel.Children.Add(BuildProgressSettingsSection(border, data));
        _window.PropertyPanel.Children.Add(BuildCommonProgressSection(border, data));
    }

    /// <summary>
    /// Builds the main settings section. For every combo, the initial value is selected before the
    /// SelectionChanged handler is attached. Otherwise building the panel would fire handlers that
    /// call ShowEditPanel, which builds the panel again, recursing without end.
    /// </summary>
    private Border BuildProgressSettingsSection(Border element, LauncherElementData data)
    {
        var kindBox = UiFactory.CompactComboBox(240);
        AddComboOption(kindBox, "File", _window.Texts.T("ProgressKindFile", _window.EditorLanguage));
        AddComboOption(kindBox, "Total", _window.Texts.T("ProgressKindTotal", _window.EditorLanguage));
        SelectComboValue(kindBox, Normalize(data.ProgressKind, "File"));
        kindBox.SelectionChanged += (_, _) =>
        {
            data.ProgressKind = SelectedComboValue(kindBox, "File");
            // Only empty or whitespace texts are replaced, so user-entered text survives a kind
            // change.
            if (string.IsNullOrWhiteSpace(data.ProgressUpdateText))
            {
                data.ProgressUpdateText = DefaultUpdateText(data.ProgressKind);
            }
            if (string.IsNullOrWhiteSpace(data.ProgressCompletedText))
            {
                data.ProgressCompletedText = DefaultCompletedText(data.ProgressKind);
            }

            // The update must come before the rebuild. ShowEditPanel reads the Tag, and only
            // UpdateProgressElement writes the new kind into it; in the other order the rebuilt
            // combo would show the old value.
            UpdateProgressElement(element, data);
            ShowEditPanel(element);
        };

        var styleBox = UiFactory.CompactComboBox(240);
        AddComboOption(styleBox, "Color", _window.Texts.T("ProgressStyleColor", _window.EditorLanguage));
        AddComboOption(styleBox, "Image", _window.Texts.T("ProgressStyleImage", _window.EditorLanguage));
        AddComboOption(styleBox, "Effect", _window.Texts.T("ProgressStyleEffect", _window.EditorLanguage));
        SelectComboValue(styleBox, Normalize(data.ProgressStyle, "Color"));
        // Style decides which controls AppendStyleSpecificControls adds, so a change needs a full
        // rebuild.
        styleBox.SelectionChanged += (_, _) =>
        {
            data.ProgressStyle = SelectedComboValue(styleBox, "Color");
            UpdateProgressElement(element, data);
            ShowEditPanel(element);
        };

        var placementBox = UiFactory.CompactComboBox(240);
        AddComboOption(placementBox, "Inside", _window.Texts.T("ProgressTextPlacementInside", _window.EditorLanguage));
        AddComboOption(placementBox, "Outside", _window.Texts.T("ProgressTextPlacementOutside", _window.EditorLanguage));
        SelectComboValue(placementBox, Normalize(data.ProgressTextPlacement, "Inside"));
        placementBox.SelectionChanged += (_, _) =>
        {
            data.ProgressTextPlacement = SelectedComboValue(placementBox, "Inside");
            UpdateProgressElement(element, data);
            ShowEditPanel(element);
        };

        var statusAlignBox = UiFactory.CompactComboBox(240);
        AddComboOption(statusAlignBox, "Left", _window.Texts.T("ButtonAlignLeft", _window.EditorLanguage));
        AddComboOption(statusAlignBox, "Center", _window.Texts.T("ButtonAlignCenter", _window.EditorLanguage));
        AddComboOption(statusAlignBox, "Right", _window.Texts.T("ButtonAlignRight", _window.EditorLanguage));
        SelectComboValue(statusAlignBox, Normalize(data.ProgressStatusTextAlignment, "Center"));
        // Alignment changes only re-render the bar; the panel layout does not depend on them, so
        // there is no rebuild.
        statusAlignBox.SelectionChanged += (_, _) =>
        {
            data.ProgressStatusTextAlignment = SelectedComboValue(statusAlignBox, "Center");
            UpdateProgressElement(element, data);
        };

        var percentAlignBox = UiFactory.CompactComboBox(240);
        AddComboOption(percentAlignBox, "Left", _window.Texts.T("ButtonAlignLeft", _window.EditorLanguage));
        AddComboOption(percentAlignBox, "Center", _window.Texts.T("ButtonAlignCenter", _window.EditorLanguage));
        AddComboOption(percentAlignBox, "Right", _window.Texts.T("ButtonAlignRight", _window.EditorLanguage));
        SelectComboValue(percentAlignBox, Normalize(data.ProgressPercentAlignment, "Right"));
        percentAlignBox.SelectionChanged += (_, _) =>
        {
            data.ProgressPercentAlignment = SelectedComboValue(percentAlignBox, "Right");
            UpdateProgressElement(element, data);
        };

        var fontBox = UiFactory.CompactComboBox(240);
        // Lists installed font families sorted by their Source name. Both the Tag and the
        // displayed text are that name.
        foreach (var font in Fonts.SystemFontFamilies.OrderBy(item => item.Source))
        {
            fontBox.Items.Add(new ComboBoxItem
            {
                Tag = font.Source,
                Content = font.Source
            });
        }

        // If the stored family is missing from the list, SelectComboValue falls back to the first
        // font in sorted order.
        SelectComboValue(fontBox, string.IsNullOrWhiteSpace(data.FontFamily) ? "Segoe UI" : data.FontFamily);
        fontBox.SelectionChanged += (_, _) =>
        {
            data.FontFamily = SelectedComboValue(fontBox, "Segoe UI");
            UpdateProgressElement(element, data);
        };

        var fontSizeBox = UiFactory.NumberBox(data.FontSize <= 0 ? 13 : data.FontSize);
        fontSizeBox.TextChanged += (_, _) =>
        {
            // The size is clamped to at least 8, and unreadable input becomes 13. For example,
            // typing 4 stores 8, while the box still shows 4.
            data.FontSize = Math.Max(8, UiFactory.ReadDouble(fontSizeBox, 13));
            UpdateProgressElement(element, data);
        };

        // The ?? only replaces null. An empty stored text stays empty here, unlike in the kind
        // handler, which also replaces whitespace.
        var updateTextBox = UiFactory.TextBox(data.ProgressUpdateText ?? DefaultUpdateText(data.ProgressKind));
        updateTextBox.TextChanged += (_, _) =>
        {
            data.ProgressUpdateText = updateTextBox.Text;
            UpdateProgressElement(element, data);
        };

        var completedTextBox = UiFactory.TextBox(data.ProgressCompletedText ?? DefaultCompletedText(data.ProgressKind));
        completedTextBox.TextChanged += (_, _) =>
        {
            // Completed text does not appear in the canvas preview, which shows the update text;
            // it is still written back so the Tag keeps it.
            data.ProgressCompletedText = completedTextBox.Text;
            UpdateProgressElement(element, data);
        };

        var barHeightBox = UiFactory.NumberBox(data.ProgressBarHeight <= 0 ? 24 : data.ProgressBarHeight);
        barHeightBox.TextChanged += (_, _) =>
        {
            // Bar height has the same floor of 8 as font size, and an unreadable value falls back
            // to 24.
            data.ProgressBarHeight = Math.Max(8, UiFactory.ReadDouble(barHeightBox, 24));
            UpdateProgressElement(element, data);
        };

        var borderThicknessBox = UiFactory.NumberBox(Math.Max(0, data.ProgressBorderThickness));
        borderThicknessBox.TextChanged += (_, _) =>
        {
            // Negative thickness is clamped to 0. Unreadable text falls back to 1, even though the
            // box was seeded from the stored value.
            data.ProgressBorderThickness = Math.Max(0, UiFactory.ReadDouble(borderThicknessBox, 1));
            UpdateProgressElement(element, data);
        };

        var cornerBox = UiFactory.NumberBox(Math.Max(0, data.CornerRadius));
        cornerBox.TextChanged += (_, _) =>
        {
            // Unreadable corner text resets the radius to 12, the same value
            // CreateDefaultProgressData uses.
            data.CornerRadius = Math.Max(0, UiFactory.ReadDouble(cornerBox, 12));
            UpdateProgressElement(element, data);
        };

        // IsChecked is set in the initializer before Checked or Unchecked are subscribed, so
        // construction does not trigger an update.
        var showPercent = new CheckBox
        {
            Content = _window.Texts.T("ProgressShowPercent", _window.EditorLanguage),
            Foreground = Brushes.White,
            IsChecked = data.ProgressShowPercent,
            Margin = new Thickness(0, 4, 0, 8)
        };
        showPercent.Checked += (_, _) =>
        {
            data.ProgressShowPercent = true;
            UpdateProgressElement(element, data);
        };
        showPercent.Unchecked += (_, _) =>
        {
            data.ProgressShowPercent = false;
            UpdateProgressElement(element, data);
        };

        var showStatusText = new CheckBox
        {
            Content = _window.Texts.T("ProgressShowStatusText", _window.EditorLanguage),
            Foreground = Brushes.White,
            IsChecked = data.ProgressShowStatusText,
            Margin = new Thickness(0, 0, 0, 8)
        };
        showStatusText.Checked += (_, _) =>
        {
            data.ProgressShowStatusText = true;
            UpdateProgressElement(element, data);
        };
        showStatusText.Unchecked += (_, _) =>
        {
            data.ProgressShowStatusText = false;
            UpdateProgressElement(element, data);
        };

        var content = new List<UIElement>
        {
            UiFactory.Label(_window.Texts.T("ProgressKind", _window.EditorLanguage)),
            kindBox,
            UiFactory.Label(_window.Texts.T("ProgressStyle", _window.EditorLanguage)),
            styleBox,
            UiFactory.Label(_window.Texts.T("ProgressTextPlacement", _window.EditorLanguage)),
            placementBox,
            UiFactory.Label(_window.Texts.T("ProgressStatusTextAlignment", _window.EditorLanguage)),
            statusAlignBox,
            UiFactory.Label(_window.Texts.T("ProgressPercentAlignment", _window.EditorLanguage)),
            percentAlignBox,
            UiFactory.Label(_window.Texts.T("Font", _window.EditorLanguage)),
            fontBox,
            UiFactory.Label(_window.Texts.T("FontSize", _window.EditorLanguage)),
            fontSizeBox,
            UiFactory.Label(_window.Texts.T("ProgressUpdateText", _window.EditorLanguage)),
            updateTextBox,
            UiFactory.Label(_window.Texts.T("ProgressCompletedText", _window.EditorLanguage)),
            completedTextBox,
            UiFactory.Label(_window.Texts.T("ProgressBarHeight", _window.EditorLanguage)),
            barHeightBox,
            UiFactory.Label(_window.Texts.T("ProgressBorderThickness", _window.EditorLanguage)),
            borderThicknessBox,
            UiFactory.Label(_window.Texts.T("ProgressCornerRadius", _window.EditorLanguage)),
            cornerBox,
            showStatusText,
            showPercent,
            UiFactory.Label(_window.Texts.T("ProgressTextColor", _window.EditorLanguage)),
            UiFactory.ColorPicker(_window.Texts.T("ProgressTextColor", _window.EditorLanguage), data.ProgressTextColor ?? "#FFFFFF", value =>
            {
                data.ProgressTextColor = value;
                UpdateProgressElement(element, data);
            })
        };

        // The style-dependent controls are appended last, below the shared ones, and go into the
        // same section.
        AppendStyleSpecificControls(content, element, data);
        return UiFactory.SectionBox(_window.Texts.T("AddProgress", _window.EditorLanguage), content.ToArray());
    }

    /// <summary>
    /// Adds controls for the current style. The comparison is exact and case-sensitive: Color and
    /// Image have their own branches, and any other value, including unknown ones, gets the effect
    /// controls.
    /// </summary>
    private void AppendStyleSpecificControls(List<UIElement> content, Border element, LauncherElementData data)
    {
        var style = Normalize(data.ProgressStyle, "Color");
        if (style == "Color")
        {
            var modeBox = UiFactory.CompactComboBox(240);
            AddComboOption(modeBox, "Solid", _window.Texts.T("ProgressColorModeSolid", _window.EditorLanguage));
            AddComboOption(modeBox, "Gradient", _window.Texts.T("ProgressColorModeGradient", _window.EditorLanguage));
            SelectComboValue(modeBox, Normalize(data.ProgressColorMode, "Solid"));
            // A mode change rebuilds the panel because the secondary fill picker only exists in
            // Gradient mode.
            modeBox.SelectionChanged += (_, _) =>
            {
                data.ProgressColorMode = SelectedComboValue(modeBox, "Solid");
                UpdateProgressElement(element, data);
                ShowEditPanel(element);
            };

            content.Add(UiFactory.Label(_window.Texts.T("ProgressColorMode", _window.EditorLanguage)));
            content.Add(modeBox);
            content.Add(UiFactory.Label(_window.Texts.T("ProgressTrackColor", _window.EditorLanguage)));
            content.Add(UiFactory.ColorPicker(_window.Texts.T("ProgressTrackColor", _window.EditorLanguage), data.ProgressTrackColor ?? "#1F232A", value =>
            {
                data.ProgressTrackColor = value;
                UpdateProgressElement(element, data);
            }));
            content.Add(UiFactory.Label(_window.Texts.T("ProgressFillColor", _window.EditorLanguage)));
            // The fill color is kept in the shared Background field. The effect branch below edits
            // that same field.
            content.Add(UiFactory.ColorPicker(_window.Texts.T("ProgressFillColor", _window.EditorLanguage), data.Background ?? "#0E8BD8", value =>
            {
                data.Background = value;
                UpdateProgressElement(element, data);
            }));
            // This reads the stored mode at build time. That is why the mode handler must rebuild
            // for this picker to appear or disappear.
            if (Normalize(data.ProgressColorMode, "Solid") == "Gradient")
            {
                content.Add(UiFactory.Label(_window.Texts.T("ProgressFillColorSecondary", _window.EditorLanguage)));
                content.Add(UiFactory.ColorPicker(_window.Texts.T("ProgressFillColorSecondary", _window.EditorLanguage), data.ProgressFillColorSecondary ?? "#7FDBFF", value =>
                {
                    data.ProgressFillColorSecondary = value;
                    UpdateProgressElement(element, data);
                }));
            }
            content.Add(UiFactory.Label(_window.Texts.T("ProgressBorderColor", _window.EditorLanguage)));
            content.Add(UiFactory.ColorPicker(_window.Texts.T("ProgressBorderColor", _window.EditorLanguage), data.ProgressBorderColor ?? "#5A6472", value =>
            {
                data.ProgressBorderColor = value;
                UpdateProgressElement(element, data);
            }));
            return;
        }

        // The image style shows no track color picker. Track and fill come from the two file
        // paths, and border color is the only color offered.
        if (style == "Image")
        {
            content.Add(UiFactory.Label(_window.Texts.T("ProgressTrackImage", _window.EditorLanguage)));
            content.Add(CreateFilePicker(data.ProgressTrackImagePath, path =>
            {
                data.ProgressTrackImagePath = path;
                UpdateProgressElement(element, data);
            }));
            content.Add(UiFactory.Label(_window.Texts.T("ProgressFillImage", _window.EditorLanguage)));
            content.Add(CreateFilePicker(data.ProgressFillImagePath, path =>
            {
                data.ProgressFillImagePath = path;
                UpdateProgressElement(element, data);
            }));
            content.Add(UiFactory.Label(_window.Texts.T("ProgressBorderColor", _window.EditorLanguage)));
            content.Add(UiFactory.ColorPicker(_window.Texts.T("ProgressBorderColor", _window.EditorLanguage), data.ProgressBorderColor ?? "#5A6472", value =>
            {
                data.ProgressBorderColor = value;
                UpdateProgressElement(element, data);
            }));
            return;
        }

        // Effect branch: the effect name plus fill, effect, track and border colors.
        var effectBox = UiFactory.CompactComboBox(240);
        AddComboOption(effectBox, "Glow", _window.Texts.T("LauncherUpdaterEffectGlow", _window.EditorLanguage));
        AddComboOption(effectBox, "Pulse", _window.Texts.T("LauncherUpdaterEffectPulse", _window.EditorLanguage));
        AddComboOption(effectBox, "Stripe", _window.Texts.T("LauncherUpdaterEffectStripe", _window.EditorLanguage));
        AddComboOption(effectBox, "Wave", _window.Texts.T("LauncherUpdaterEffectWave", _window.EditorLanguage));
        AddComboOption(effectBox, "Spark", _window.Texts.T("LauncherUpdaterEffectSpark", _window.EditorLanguage));
        SelectComboValue(effectBox, Normalize(data.ProgressEffect, "Glow"));
        effectBox.SelectionChanged += (_, _) =>
        {
            data.ProgressEffect = SelectedComboValue(effectBox, "Glow");
            UpdateProgressElement(element, data);
        };

        content.Add(UiFactory.Label(_window.Texts.T("ProgressEffect", _window.EditorLanguage)));
        content.Add(effectBox);
        content.Add(UiFactory.Label(_window.Texts.T("ProgressFillColor", _window.EditorLanguage)));
        content.Add(UiFactory.ColorPicker(_window.Texts.T("ProgressFillColor", _window.EditorLanguage), data.Background ?? "#0E8BD8", value =>
        {
            data.Background = value;
            UpdateProgressElement(element, data);
        }));
        content.Add(UiFactory.Label(_window.Texts.T("ProgressEffectColor", _window.EditorLanguage)));
        content.Add(UiFactory.ColorPicker(_window.Texts.T("ProgressEffectColor", _window.EditorLanguage), data.ProgressEffectColor ?? "#FFFFFF", value =>
        {
            data.ProgressEffectColor = value;
            UpdateProgressElement(element, data);
        }));
        content.Add(UiFactory.Label(_window.Texts.T("ProgressTrackColor", _window.EditorLanguage)));
        content.Add(UiFactory.ColorPicker(_window.Texts.T("ProgressTrackColor", _window.EditorLanguage), data.ProgressTrackColor ?? "#1F232A", value =>
        {
            data.ProgressTrackColor = value;
            UpdateProgressElement(element, data);
        }));
        content.Add(UiFactory.Label(_window.Texts.T("ProgressBorderColor", _window.EditorLanguage)));
        content.Add(UiFactory.ColorPicker(_window.Texts.T("ProgressBorderColor", _window.EditorLanguage), data.ProgressBorderColor ?? "#5A6472", value =>
        {
            data.ProgressBorderColor = value;
            UpdateProgressElement(element, data);
        }));
    }

    /// <summary>
    /// Position and size are not applied live. They are read only when Apply is clicked, so partial
    /// typing does not move or shrink the element.
    /// </summary>
    private Border BuildCommonProgressSection(Border element, LauncherElementData data)
    {
        var leftBox = UiFactory.NumberBox(Canvas.GetLeft(element));
        var topBox = UiFactory.NumberBox(Canvas.GetTop(element));
        var widthBox = UiFactory.NumberBox(element.Width);
        var heightBox = UiFactory.NumberBox(element.Height);
        var apply = UiFactory.PrimaryButton(_window.Texts.T("ApplyChanges", _window.EditorLanguage));
        // A NaN width lets the button size to its container, and Stretch then fills the section
        // width.
        apply.Width = double.NaN;
        apply.MaxWidth = double.PositiveInfinity;
        apply.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
        apply.Click += (_, _) =>
        {
            // Each box falls back to the element's current value when unreadable. Width and height
            // have a floor of 10; for example, entering 3 for width gives 10.
            _window.SetCommonProperties(
                element,
                UiFactory.ReadDouble(leftBox, Canvas.GetLeft(element)),
                UiFactory.ReadDouble(topBox, Canvas.GetTop(element)),
                Math.Max(10, UiFactory.ReadDouble(widthBox, element.Width)),
                Math.Max(10, UiFactory.ReadDouble(heightBox, element.Height)));
            // This must follow SetCommonProperties. UpdateProgressElement copies the element's
            // Width and Height into data, so it picks up the new size only after the window has
            // applied it.
            UpdateProgressElement(element, data);
            // The resize handles and the window's own property boxes are refreshed next, so both
            // show the new geometry before the panel is rebuilt.
            _window.PositionResizeHandles();
            _window.UpdatePropertyBoxes();
            ShowEditPanel(element);
        };

        return UiFactory.SectionBox(_window.Texts.T("Properties", _window.EditorLanguage), [
            UiFactory.Label(_window.Texts.T("CoordinateX", _window.EditorLanguage)),
            leftBox,
            UiFactory.Label(_window.Texts.T("CoordinateY", _window.EditorLanguage)),
            topBox,
            UiFactory.Label(_window.Texts.T("Width", _window.EditorLanguage)),
            widthBox,
            UiFactory.Label(_window.Texts.T("Height", _window.EditorLanguage)),
            heightBox,
            apply
        ]);
    }

    /// <summary>
    /// Returns a text box with a Browse button. Typing and browsing both reach the callback through
    /// TextChanged, because setting Text in code also raises that event.
    /// </summary>
    private Grid CreateFilePicker(string? currentPath, Action<string?> changed)
    {
        var textBox = UiFactory.TextBox(currentPath ?? string.Empty);
        var button = UiFactory.PrimaryButton(_window.Texts.T("Browse", _window.EditorLanguage));
        button.Content = _window.Texts.T("Browse", _window.EditorLanguage);
        button.Click += (_, _) =>
        {
            var value = PickImage();
            // A cancelled dialog returns null and leaves the current path and the element
            // unchanged.
            if (!string.IsNullOrWhiteSpace(value))
            {
                textBox.Text = value;
            }
        };
        textBox.TextChanged += (_, _) => changed(textBox.Text);
        return UiFactory.InputWithButton(textBox, button, 240, 68);
    }

    /// <summary>
    /// Lists the bars found among the canvas's direct children, in canvas order. The entry whose
    /// element is the same instance as selectedElement gets the blue background.
    /// </summary>
    private Border BuildExistingProgressSection(FrameworkElement? selectedElement = null)
    {
        var progressElements = _window.EditorCanvas.Children.OfType<FrameworkElement>()
            .Where(child => child.Tag is LauncherElementData data && data.Type == LauncherElementType.Progress)
            .ToList();

        if (progressElements.Count == 0)
        {
            return UiFactory.SectionBox(_window.Texts.T("ProgressListSection", _window.EditorLanguage), [
                UiFactory.Muted(_window.Texts.T("ProgressListEmpty", _window.EditorLanguage))
            ]);
        }

        var panel = new StackPanel();
        foreach (var item in progressElements)
        {
            // The Where filter already guarantees this type; the pattern is repeated only to get a
            // typed variable.
            if (item.Tag is not LauncherElementData data)
            {
                continue;
            }

            var label = _window.Texts.T("AddProgress", _window.EditorLanguage) + " - " + ProgressLabel(data);
            var button = new Button
            {
                Content = label,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Width = 240,
                Margin = new Thickness(0, 4, 0, 4),
                Background = ReferenceEquals(item, selectedElement)
                    ? new SolidColorBrush(Color.FromRgb(14, 139, 216))
                    : new SolidColorBrush(Color.FromRgb(45, 45, 48)),
                BorderBrush = new SolidColorBrush(Color.FromRgb(63, 63, 70))
            };
            // Clicking goes through the window's selection, not ShowEditPanel directly, so
            // selection state and handles stay consistent.
            button.Click += (_, _) => _window.SelectElement(item);
            panel.Children.Add(button);
        }

        return UiFactory.SectionBox(_window.Texts.T("ProgressListSection", _window.EditorLanguage), [
            panel
        ]);
    }

    /// <summary>
    /// Creates a bar of the given kind at the window's default placement, then selects it and opens
    /// its edit panel.
    /// </summary>
    private void AddProgress(string kind)
    {
        // The artboard is ensured first, presumably so that placement and layer insertion have a
        // target.
        _window.EnsureLauncherArtboard();
        var data = CreateDefaultProgressData(kind);
        // The placement returned here overwrites the X and Y defaults from
        // CreateDefaultProgressData.
        var position = _window.GetDefaultPlacement(data.Width, data.Height);
        data.X = position.Item1;
        data.Y = position.Item2;

        var element = ProgressElementFactory.Create(data);
        // The Tag gets its own clone, so later changes to data do not alter the stored snapshot.
        element.Tag = data.Clone();
        _window.SetCommonProperties(element, data.X, data.Y, data.Width, data.Height);
        _window.AttachElementBehavior(element);
        _window.AddEditorLayer(element);
        _window.SelectElement(element);
        // The edit panel opens after SelectElement, so this panel is the one left showing.
        ShowEditPanel(element);
    }

    /// <summary>
    /// Same flow as AddProgress, but the bar starts in Image style with the given file as its fill
    /// image. The track image stays unset.
    /// </summary>
    public void AddProgressFromImage(string imagePath, string kind = "File")
    {
        _window.EnsureLauncherArtboard();
        var data = CreateDefaultProgressData(kind);
        data.ProgressStyle = "Image";
        data.ProgressFillImagePath = imagePath;
        var position = _window.GetDefaultPlacement(data.Width, data.Height);
        data.X = position.Item1;
        data.Y = position.Item2;

        var element = ProgressElementFactory.Create(data);
        element.Tag = data.Clone();
        _window.SetCommonProperties(element, data.X, data.Y, data.Width, data.Height);
        _window.AttachElementBehavior(element);
        _window.AddEditorLayer(element);
        _window.SelectElement(element);
        ShowEditPanel(element);
    }

    /// <summary>
    /// Returns defaults for a new bar. Total differs from File only in fill color (green instead of
    /// blue), bar height (26 instead of 22) and default Y (620 instead of 585). Any kind other than
    /// Total is stored as given but labelled as File.
    /// </summary>
    private LauncherElementData CreateDefaultProgressData(string kind)
    {
        var normalizedKind = Normalize(kind, "File");
        return new LauncherElementData
        {
            Type = LauncherElementType.Progress,
            ProgressKind = normalizedKind,
            ProgressStyle = "Color",
            ProgressColorMode = "Solid",
            ProgressTrackColor = "#1F232A",
            Background = normalizedKind == "Total" ? "#16A34A" : "#0E8BD8",
            ProgressFillColorSecondary = "#7FDBFF",
            ProgressEffect = "Glow",
            ProgressEffectColor = "#FFFFFF",
            ProgressBorderColor = "#5A6472",
            ProgressTextColor = "#FFFFFF",
            ProgressTextPlacement = "Inside",
            ProgressStatusTextAlignment = "Center",
            ProgressPercentAlignment = "Right",
            ProgressUpdateText = DefaultUpdateText(normalizedKind),
            ProgressCompletedText = DefaultCompletedText(normalizedKind),
            ProgressShowPercent = true,
            ProgressShowStatusText = true,
            ProgressBorderThickness = 1,
            ProgressBarHeight = normalizedKind == "Total" ? 26 : 22,
            CornerRadius = 12,
            X = 315,
            Y = normalizedKind == "Total" ? 620 : 585,
            Width = 650,
            Height = 44
        };
    }

    /// <summary>
    /// Width and Height always come from the Border, so the element's size wins over whatever data
    /// holds. After rendering, a fresh clone becomes the Tag, which keeps the live data object
    /// separate from the snapshot that ShowEditPanel reads.
    /// </summary>
    private void UpdateProgressElement(Border element, LauncherElementData data)
    {
        data.Width = element.Width;
        data.Height = element.Height;
        ProgressElementFactory.Apply(element, data);
        element.Tag = data.Clone();
    }

    /// <summary>
    /// Anything other than Total, including an empty kind, is labelled as a file bar.
    /// </summary>
    private string ProgressLabel(LauncherElementData data)
    {
        return Normalize(data.ProgressKind, "File") == "Total"
            ? _window.Texts.T("ProgressKindTotal", _window.EditorLanguage)
            : _window.Texts.T("ProgressKindFile", _window.EditorLanguage);
    }

    /// <summary>
    /// The kind argument is not used. The result depends only on the editor language, so both kinds
    /// get the same default text.
    /// </summary>
    private string DefaultUpdateText(string kind)
    {
        return _window.Texts.T("ProgressDefaultUpdateText", _window.EditorLanguage);
    }

    private string DefaultCompletedText(string kind)
    {
        return _window.Texts.T("ProgressDefaultCompletedText", _window.EditorLanguage);
    }

    private static void AddComboOption(ComboBox comboBox, string value, string label)
    {
        comboBox.Items.Add(new ComboBoxItem { Tag = value, Content = label });
    }

    /// <summary>
    /// Returns the Tag of the selected item, or the fallback when nothing is selected or the Tag is
    /// null.
    /// </summary>
    private static string SelectedComboValue(ComboBox comboBox, string fallback)
    {
        return comboBox.SelectedItem is ComboBoxItem item
            ? item.Tag?.ToString() ?? fallback
            : fallback;
    }

    /// <summary>
    /// Matches Tags case-insensitively. For example, a stored gradient selects the Gradient item.
    /// With no match it selects the first item, and with an empty list it clears the selection
    /// (-1).
    /// </summary>
    private static void SelectComboValue(ComboBox comboBox, string value)
    {
        foreach (var item in comboBox.Items.OfType<ComboBoxItem>())
        {
            if (string.Equals(item.Tag?.ToString(), value, StringComparison.OrdinalIgnoreCase))
            {
                comboBox.SelectedItem = item;
                return;
            }
        }

        comboBox.SelectedIndex = comboBox.Items.Count > 0 ? 0 : -1;
    }

    /// <summary>
    /// Only null, empty or whitespace values are replaced. Other values are returned untrimmed and
    /// in their original case.
    /// </summary>
    private static string Normalize(string? value, string fallback)
    {
        return string.IsNullOrWhiteSpace(value) ? fallback : value;
    }

    private static string? PickImage()
    {
        var dialog = new OpenFileDialog
        {
            Title = "Select image",
            Filter = "Image files|*.png;*.jpg;*.jpeg;*.bmp;*.webp|All files|*.*",
            CheckFileExists = true
        };

        // ShowDialog returns a nullable bool, so only an explicit true yields a path; cancel or
        // close gives null.
        return dialog.ShowDialog() == true ? dialog.FileName : null;
    }
}
