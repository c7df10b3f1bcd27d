/*
 * Builds the property panel for progress-bar elements on the main window's design canvas. It can
 * add new bars, list the existing ones and edit the selected one. Editing works on a clone of the
 * element's LauncherElementData, which the control handlers share. Each change goes through
 * UpdateElement, which redraws the Border and stores a fresh clone back in its Tag. Choices that
 * change which rows apply (kind, style, text placement, colour mode, position) call
 * ShowElementEditor again, which rebuilds the whole panel from that stored Tag. All labels are
 * translated through the window's settings in the language that is current when the panel is
 * built.
 */
using LauncherEditor;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Launcher;
using Localization;

namespace LauncherSupport
{
    /// <summary>
    /// Keeps no editing state of its own between builds. Every panel reads the element, its Tag and
    /// the language from the window at the moment it is built, so building twice in a row gives the
    /// same controls.
    /// </summary>
    public sealed class ProgressEditorPanel
    {
        /// <summary>
        /// The only shared dependency: it supplies the layer stacks, the design canvas,
        /// translation, the current language and the placement and selection calls used below.
        /// </summary>
        private readonly LauncherEditor.MainWindow mainWindow;

        public ProgressEditorPanel(LauncherEditor.MainWindow window)
        {
            mainWindow = window;
        }

        /// <summary>
        /// Shows the panel used when no progress element is being edited. It has a kind picker, an
        /// add button that creates a bar of the chosen kind, and the list of bars already on the
        /// canvas.
        /// </summary>
        public void BuildPanel()
        {
            mainWindow.GetLayerStack().Children.Clear();
            mainWindow.SetPropertyTitle(mainWindow.GetAppSettings().Translate(StringTable.ProgressTitleKey(), mainWindow.GetCurrentLanguage()));

            var kindCombo = ControlFactory.CreateComboBox(240);
            AddComboItem(kindCombo, StringTable.KindPrimary(), mainWindow.GetAppSettings().Translate(StringTable.KindPrimaryLabelKey(), mainWindow.GetCurrentLanguage()));
            AddComboItem(kindCombo, StringTable.KindSecondary(), mainWindow.GetAppSettings().Translate(StringTable.KindSecondaryLabelKey(), mainWindow.GetCurrentLanguage()));
            // Preselecting the first kind means pressing Add without touching the combo creates a
            // bar of that first kind.
            kindCombo.SelectedIndex = 0;

            var button = ControlFactory.CreateButton(mainWindow.GetAppSettings().Translate(StringTable.AddProgressKey(), mainWindow.GetCurrentLanguage()));
            button.Width = 240;
            // The kind is read when the button is clicked, not when the panel is built. If nothing
            // usable is selected, GetSelectedTag returns the primary kind.
            button.Click += delegate { AddProgressElement(GetSelectedTag(kindCombo, StringTable.KindPrimary())); };
            mainWindow.GetLayerStack().Children.Add(ControlFactory.CreateSection(mainWindow.GetAppSettings().Translate(StringTable.ProgressTitleKey(), mainWindow.GetCurrentLanguage()), ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.KindCaptionKey(), mainWindow.GetCurrentLanguage())), kindCombo, button));
            // The list comes after the add section. It is built without a selected element, so
            // none of its buttons is highlighted.
            mainWindow.GetLayerStack().Children.Add(BuildProgressList());
        }

        /// <summary>
        /// Rebuilds the editor for one progress element. It does nothing unless the element's Tag
        /// holds LauncherElementData of type Progress and the element itself is a Border. The list,
        /// options and position sections are added in that order, and all three work on the same
        /// copy of the data.
        /// </summary>
        public void ShowElementEditor(FrameworkElement element)
        {
            // All three conditions must hold: the options and position sections need the Border to
            // redraw and measure, and the data to edit.
            if (!(element.Tag is LauncherEditor.LauncherElementData data) ||
                data.Type != LauncherEditor.LauncherElementType.Progress ||
                !(element is System.Windows.Controls.Border border))
            {
                return;
            }

            // The handlers change this clone freely. The Tag only takes the new state when
            // UpdateElement stores its own clone, so the Tag never shares an instance with the
            // controls.
            LauncherEditor.LauncherElementData copy = data.CloneElementData();
            // Earlier controls are discarded here, together with their handlers, which still point
            // at the previous copy of the data.
            mainWindow.GetLayerStackPanel().Children.Clear();
            mainWindow.SetPropertyTitle(mainWindow.GetAppSettings().Translate(StringTable.ProgressTitleKey(), mainWindow.GetCurrentLanguage()));
            // Passing the element highlights its button in the list.
            mainWindow.GetLayerStackPanel().Children.Add(BuildProgressList(element));
            mainWindow.GetLayerStackPanel().Children.Add(BuildOptionsSection(border, copy));
            mainWindow.GetLayerStackPanel().Children.Add(BuildPositionSection(border, copy));
        }

        /// <summary>
        /// Creates one row per progress property, each bound to the shared data copy. Every control
        /// gets its starting value before its change handler is attached, so filling in the panel
        /// does not write to the data or redraw the element. The rows that depend on the style are
        /// added at the end by AddStyleOptions.
        /// </summary>
        private Border BuildOptionsSection(System.Windows.Controls.Border border, LauncherEditor.LauncherElementData data)
        {
            var kindCombo = ControlFactory.CreateComboBox(240);
            AddComboItem(kindCombo, StringTable.KindPrimary(), mainWindow.GetAppSettings().Translate(StringTable.KindPrimaryLabelKey(), mainWindow.GetCurrentLanguage()));
            AddComboItem(kindCombo, StringTable.KindSecondary(), mainWindow.GetAppSettings().Translate(StringTable.KindSecondaryLabelKey(), mainWindow.GetCurrentLanguage()));
            // A blank kind shows as the primary kind. Because the handler is attached after this
            // call, only a real user change writes ProgressKind.
            SelectByTag(kindCombo, ValueOrDefault(data.ProgressKind, StringTable.KindPrimary()));
            kindCombo.SelectionChanged += delegate
            {
                string text = GetSelectedTag(kindCombo, StringTable.KindPrimary());
                data.ProgressKind = text;
                // Only blank texts are refilled after a kind change. Texts the user typed survive
                // the switch, while empty or whitespace texts get the translated defaults.
                if (string.IsNullOrWhiteSpace(data.ProgressUpdateText))
                {
                    data.ProgressUpdateText = GetDefaultUpdateText(data.ProgressKind);
                }

                if (string.IsNullOrWhiteSpace(data.ProgressCompletedText))
                {
                    data.ProgressCompletedText = GetDefaultCompletedText(data.ProgressKind);
                }

                UpdateElement(border, data);
                // Rebuilding refreshes the list, whose button labels depend on the kind. It also
                // gives the text boxes below any default texts filled in just above.
                ShowElementEditor(border);
            };

            var styleCombo = ControlFactory.CreateComboBox(240);
            AddComboItem(styleCombo, StringTable.StyleStandard(), mainWindow.GetAppSettings().Translate(StringTable.StyleStandardLabelKey(), mainWindow.GetCurrentLanguage()));
            AddComboItem(styleCombo, StringTable.StyleImage(), mainWindow.GetAppSettings().Translate(StringTable.StyleImageLabelKey(), mainWindow.GetCurrentLanguage()));
            AddComboItem(styleCombo, StringTable.StyleEffect(), mainWindow.GetAppSettings().Translate(StringTable.StyleEffectLabelKey(), mainWindow.GetCurrentLanguage()));
            // A blank style shows as standard. This selection also decides which rows
            // AddStyleOptions adds at the bottom.
            SelectByTag(styleCombo, ValueOrDefault(data.ProgressStyle, StringTable.StyleStandard()));
            styleCombo.SelectionChanged += delegate
            {
                string text = GetSelectedTag(styleCombo, StringTable.StyleStandard());
                data.ProgressStyle = text;
                UpdateElement(border, data);
                // Rebuilding is needed because the style-specific rows are fixed when the section
                // is built. Without it, the rows of the old style would stay on screen.
                ShowElementEditor(border);
            };

            var textPlacementCombo = ControlFactory.CreateComboBox(240);
            AddComboItem(textPlacementCombo, StringTable.TextPlacementPrimary(), mainWindow.GetAppSettings().Translate(StringTable.TextPlacementPrimaryLabelKey(), mainWindow.GetCurrentLanguage()));
            AddComboItem(textPlacementCombo, StringTable.TextPlacementSecondary(), mainWindow.GetAppSettings().Translate(StringTable.TextPlacementSecondaryLabelKey(), mainWindow.GetCurrentLanguage()));
            // A blank placement shows as the primary text placement.
            SelectByTag(textPlacementCombo, ValueOrDefault(data.ProgressTextPlacement, StringTable.TextPlacementPrimary()));
            textPlacementCombo.SelectionChanged += delegate
            {
                string text = GetSelectedTag(textPlacementCombo, StringTable.TextPlacementPrimary());
                data.ProgressTextPlacement = text;
                UpdateElement(border, data);
                ShowElementEditor(border);
            };

            var statusAlignCombo = ControlFactory.CreateComboBox(240);
            AddComboItem(statusAlignCombo, StringTable.AlignStart(), mainWindow.GetAppSettings().Translate(StringTable.AlignStartLabelKey(), mainWindow.GetCurrentLanguage()));
            AddComboItem(statusAlignCombo, StringTable.AlignCenter(), mainWindow.GetAppSettings().Translate(StringTable.AlignCenterLabelKey(), mainWindow.GetCurrentLanguage()));
            AddComboItem(statusAlignCombo, StringTable.AlignEnd(), mainWindow.GetAppSettings().Translate(StringTable.AlignEndLabelKey(), mainWindow.GetCurrentLanguage()));
            // Status text defaults to centred, matching CreateDefaultData.
            SelectByTag(statusAlignCombo, ValueOrDefault(data.ProgressStatusTextAlignment, StringTable.AlignCenter()));
            statusAlignCombo.SelectionChanged += delegate
            {
                string text = GetSelectedTag(statusAlignCombo, StringTable.AlignCenter());
                data.ProgressStatusTextAlignment = text;
                // Alignment changes only redraw the element. The panel is not rebuilt, so the
                // combo keeps focus.
                UpdateElement(border, data);
            };

            var percentAlignCombo = ControlFactory.CreateComboBox(240);
            AddComboItem(percentAlignCombo, StringTable.AlignStart(), mainWindow.GetAppSettings().Translate(StringTable.AlignStartLabelKey(), mainWindow.GetCurrentLanguage()));
            AddComboItem(percentAlignCombo, StringTable.AlignCenter(), mainWindow.GetAppSettings().Translate(StringTable.AlignCenterLabelKey(), mainWindow.GetCurrentLanguage()));
            AddComboItem(percentAlignCombo, StringTable.AlignEnd(), mainWindow.GetAppSettings().Translate(StringTable.AlignEndLabelKey(), mainWindow.GetCurrentLanguage()));
            // Percent text defaults to the end alignment, again matching CreateDefaultData.
            SelectByTag(percentAlignCombo, ValueOrDefault(data.ProgressPercentAlignment, StringTable.AlignEnd()));
            percentAlignCombo.SelectionChanged += delegate
            {
                string text = GetSelectedTag(percentAlignCombo, StringTable.AlignEnd());
                data.ProgressPercentAlignment = text;
                UpdateElement(border, data);
            };

            var fontCombo = ControlFactory.CreateComboBox(240);
            // Every installed font family is offered, sorted by its Source name, which serves as
            // both tag and label. A stored name that matches no installed family ignoring case
            // makes SelectByTag show the first family in the list.
            foreach (FontFamily item in Fonts.SystemFontFamilies.OrderBy((FontFamily font) => font.Source))
            {
                fontCombo.Items.Add(new ComboBoxItem
                {
                    Tag = item.Source,
                    Content = item.Source
                });
            }

            // A blank font family shows the string table's default family.
            SelectByTag(fontCombo, string.IsNullOrWhiteSpace(data.FontFamily) ? StringTable.DefaultFontFamily() : data.FontFamily);
            fontCombo.SelectionChanged += delegate
            {
                string text = GetSelectedTag(fontCombo, StringTable.DefaultFontFamily());
                data.FontFamily = text;
                UpdateElement(border, data);
            };

            // A stored size of zero or less is shown as 13.
            var fontSizeBox = ControlFactory.CreateNumberBox((data.FontSize <= 0.0) ? 13 : data.FontSize);
            fontSizeBox.TextChanged += delegate
            {
                // The value is clamped to at least 8. For example, typing 5 stores 8, and text
                // that ParseDoubleOrDefault cannot read gives its fallback of 13. The clamp
                // applies on every keystroke, so a half-typed value is stored as 8 until the
                // digits are complete.
                data.FontSize = Math.Max(8.0, ControlFactory.ParseDoubleOrDefault(fontSizeBox, 13.0));
                UpdateElement(border, data);
            };

            // Only a null text falls back to the default. An empty string stays empty in the box,
            // although a later kind change would refill it.
            var updateTextBox = ControlFactory.CreateTextBox(data.ProgressUpdateText ?? GetDefaultUpdateText(data.ProgressKind));
            updateTextBox.TextChanged += delegate
            {
                data.ProgressUpdateText = updateTextBox.Text;
                UpdateElement(border, data);
            };

            var completedTextBox = ControlFactory.CreateTextBox(data.ProgressCompletedText ?? GetDefaultCompletedText(data.ProgressKind));
            completedTextBox.TextChanged += delegate
            {
                // Like the other fields this stores the text and refreshes the element, so its Tag
                // keeps the new completed text.
                data.ProgressCompletedText = completedTextBox.Text;
                UpdateElement(border, data);
            };

            // A bar height of zero or less is shown as 24.
            var barHeightBox = ControlFactory.CreateNumberBox((data.ProgressBarHeight <= 0) ? 24 : data.ProgressBarHeight);
            barHeightBox.TextChanged += delegate
            {
                // The height is clamped to at least 8, and 24 is the fallback for text that cannot
                // be parsed. For example, "3" stores 8 and "abc" stores 24.
                data.ProgressBarHeight = Math.Max(8.0, ControlFactory.ParseDoubleOrDefault(barHeightBox, 24.0));
                UpdateElement(border, data);
            };

            // A negative stored thickness is shown as 0.
            var borderThicknessBox = ControlFactory.CreateNumberBox(Math.Max(0.0, data.ProgressBorderThickness));
            borderThicknessBox.TextChanged += delegate
            {
                // Thickness can be 0 but never negative. Text that cannot be parsed stores 1, the
                // same as the default in CreateDefaultData.
                data.ProgressBorderThickness = Math.Max(0.0, ControlFactory.ParseDoubleOrDefault(borderThicknessBox, 1.0));
                UpdateElement(border, data);
            };

            // A negative stored radius is shown as 0.
            var cornerRadiusBox = ControlFactory.CreateNumberBox(Math.Max(0.0, data.CornerRadius));
            cornerRadiusBox.TextChanged += delegate
            {
                // Text that cannot be parsed stores 12, which is also the default radius given by
                // CreateDefaultData.
                data.CornerRadius = Math.Max(0.0, ControlFactory.ParseDoubleOrDefault(cornerRadiusBox, 12.0));
                UpdateElement(border, data);
            };

            // IsChecked is set in the initializer, before the Checked and Unchecked handlers
            // exist. Showing the current state therefore does not redraw the element.
            var showPercentCheck = new System.Windows.Controls.CheckBox
            {
                Content = mainWindow.GetAppSettings().Translate(StringTable.ShowPercentKey(), mainWindow.GetCurrentLanguage()),
                Foreground = Brushes.White,
                IsChecked = data.ProgressShowPercent,
                Margin = new Thickness(0.0, 4.0, 0.0, 8.0)
            };
            // Checked and Unchecked each write a fixed value, so the stored flag always matches
            // the box.
            showPercentCheck.Checked += delegate
            {
                data.ProgressShowPercent = true;
                UpdateElement(border, data);
            };
            showPercentCheck.Unchecked += delegate
            {
                data.ProgressShowPercent = false;
                UpdateElement(border, data);
            };

            var showStatusCheck = new System.Windows.Controls.CheckBox
            {
                Content = mainWindow.GetAppSettings().Translate(StringTable.ShowStatusTextKey(), mainWindow.GetCurrentLanguage()),
                Foreground = Brushes.White,
                IsChecked = data.ProgressShowStatusText,
                Margin = new Thickness(0.0, 0.0, 0.0, 8.0)
            };
            // Same pattern as the percent box: each event writes its own fixed value and redraws.
            showStatusCheck.Checked += delegate
            {
                data.ProgressShowStatusText = true;
                UpdateElement(border, data);
            };
            showStatusCheck.Unchecked += delegate
            {
                data.ProgressShowStatusText = false;
                UpdateElement(border, data);
            };

            // The order of this list is the order on screen. The status box comes before the
            // percent box here, although the two are created the other way round.
            var items = new List<UIElement>
            {
                ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.KindCaptionKey(), mainWindow.GetCurrentLanguage())),
                kindCombo,
                ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.StyleCaptionKey(), mainWindow.GetCurrentLanguage())),
                styleCombo,
                ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.TextPlacementCaptionKey(), mainWindow.GetCurrentLanguage())),
                textPlacementCombo,
                ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.StatusAlignmentCaptionKey(), mainWindow.GetCurrentLanguage())),
                statusAlignCombo,
                ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.PercentAlignmentCaptionKey(), mainWindow.GetCurrentLanguage())),
                percentAlignCombo,
                ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.FontCaptionKey(), mainWindow.GetCurrentLanguage())),
                fontCombo,
                ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.FontSizeCaptionKey(), mainWindow.GetCurrentLanguage())),
                fontSizeBox,
                ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.UpdateTextCaptionKey(), mainWindow.GetCurrentLanguage())),
                updateTextBox,
                ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.CompletedTextCaptionKey(), mainWindow.GetCurrentLanguage())),
                completedTextBox,
                ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.BarHeightCaptionKey(), mainWindow.GetCurrentLanguage())),
                barHeightBox,
                ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.BorderThicknessCaptionKey(), mainWindow.GetCurrentLanguage())),
                borderThicknessBox,
                ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.CornerRadiusCaptionKey(), mainWindow.GetCurrentLanguage())),
                cornerRadiusBox,
                showStatusCheck,
                showPercentCheck,
                ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.TextColorCaptionKey(), mainWindow.GetCurrentLanguage())),
                ControlFactory.CreateColorPickerRow(mainWindow.GetAppSettings().Translate(StringTable.TextColorCaptionKey(), mainWindow.GetCurrentLanguage()), data.ProgressTextColor ?? StringTable.DefaultTextColor(), delegate(string color)
                {
                    data.ProgressTextColor = color;
                    UpdateElement(border, data);
                })
            };

            // The style-specific rows go after the text colour row.
            AddStyleOptions(items, border, data);
            // Everything goes into one section titled with the progress title, so the style rows
            // look like part of the same group.
            return ControlFactory.CreateSection(mainWindow.GetAppSettings().Translate(StringTable.ProgressTitleKey(), mainWindow.GetCurrentLanguage()), items.ToArray());
        }

        /// <summary>
        /// Adds the rows that depend on the element's style. Standard gets colour mode, track,
        /// fill, an optional second fill and border colour. Image gets track and fill image paths
        /// plus border colour. Any other style value gets the effect rows. The choice uses the data
        /// as it was when the panel was built, which is why a style change rebuilds the panel.
        /// </summary>
        private void AddStyleOptions(List<UIElement> items, Border border, LauncherEditor.LauncherElementData data)
        {
            string text = ValueOrDefault(data.ProgressStyle, StringTable.StyleStandard());
            // The comparison is an exact string match against the standard tag, with a blank style
            // treated as standard.
            if (text == StringTable.StyleStandard())
            {
                var colorModeCombo = ControlFactory.CreateComboBox(240.0);
                AddComboItem(colorModeCombo, StringTable.ColorModeSolid(), mainWindow.GetAppSettings().Translate(StringTable.ColorModeSolidLabelKey(), mainWindow.GetCurrentLanguage()));
                AddComboItem(colorModeCombo, StringTable.ColorModeGradient(), mainWindow.GetAppSettings().Translate(StringTable.ColorModeGradientLabelKey(), mainWindow.GetCurrentLanguage()));
                // A blank colour mode shows as solid.
                SelectByTag(colorModeCombo, ValueOrDefault(data.ProgressColorMode, StringTable.ColorModeSolid()));
                colorModeCombo.SelectionChanged += delegate
                {
                    string colorMode = GetSelectedTag(colorModeCombo, StringTable.ColorModeSolid());
                    data.ProgressColorMode = colorMode;
                    UpdateElement(border, data);
                    // Rebuilding adds or removes the second fill colour row, which only appears in
                    // gradient mode.
                    ShowElementEditor(border);
                };

                items.Add(ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.ColorModeCaptionKey(), mainWindow.GetCurrentLanguage())));
                items.Add(colorModeCombo);
                items.Add(ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.TrackColorCaptionKey(), mainWindow.GetCurrentLanguage())));
                items.Add(ControlFactory.CreateColorPickerRow(mainWindow.GetAppSettings().Translate(StringTable.TrackColorCaptionKey(), mainWindow.GetCurrentLanguage()), data.ProgressTrackColor ?? StringTable.DefaultTrackColor(), delegate(string color)
                {
                    data.ProgressTrackColor = color;
                    UpdateElement(border, data);
                }));

                items.Add(ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.FillColorCaptionKey(), mainWindow.GetCurrentLanguage())));
                // The fill colour is stored in the shared Background property, which the effect
                // branch uses as well.
                items.Add(ControlFactory.CreateColorPickerRow(mainWindow.GetAppSettings().Translate(StringTable.FillColorCaptionKey(), mainWindow.GetCurrentLanguage()), data.Background ?? StringTable.DefaultFillColor(), delegate(string color)
                {
                    data.Background = color;
                    UpdateElement(border, data);
                }));

                // The second fill colour row appears only when the current mode equals the
                // gradient tag. Solid and blank modes skip it.
                if (ValueOrDefault(data.ProgressColorMode, StringTable.ColorModeSolid()) == StringTable.ColorModeGradient())
                {
                    items.Add(ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.SecondaryFillColorCaptionKey(), mainWindow.GetCurrentLanguage())));
                    items.Add(ControlFactory.CreateColorPickerRow(mainWindow.GetAppSettings().Translate(StringTable.SecondaryFillColorCaptionKey(), mainWindow.GetCurrentLanguage()), data.ProgressFillColorSecondary ?? StringTable.DefaultSecondaryFillColor(), delegate(string color)
                    {
                        data.ProgressFillColorSecondary = color;
                        UpdateElement(border, data);
                    }));
                }

                items.Add(ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.BorderColorCaptionKey(), mainWindow.GetCurrentLanguage())));
                items.Add(ControlFactory.CreateColorPickerRow(mainWindow.GetAppSettings().Translate(StringTable.BorderColorCaptionKey(), mainWindow.GetCurrentLanguage()), data.ProgressBorderColor ?? StringTable.DefaultBorderColor(), delegate(string color)
                {
                    data.ProgressBorderColor = color;
                    UpdateElement(border, data);
                }));

                return;
            }

            // Image style has no fill or track colour rows, only image paths and the border
            // colour.
            if (text == StringTable.StyleImage())
            {
                items.Add(ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.TrackImageCaptionKey(), mainWindow.GetCurrentLanguage())));
                // A null path shows as an empty box. See CreateImagePathRow for how typing and
                // browsing both reach this callback.
                items.Add(CreateImagePathRow(data.ProgressTrackImagePath, delegate(string path)
                {
                    data.ProgressTrackImagePath = path;
                    UpdateElement(border, data);
                }));

                items.Add(ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.FillImageCaptionKey(), mainWindow.GetCurrentLanguage())));
                items.Add(CreateImagePathRow(data.ProgressFillImagePath, delegate(string path)
                {
                    data.ProgressFillImagePath = path;
                    UpdateElement(border, data);
                }));

                items.Add(ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.BorderColorCaptionKey(), mainWindow.GetCurrentLanguage())));
                items.Add(ControlFactory.CreateColorPickerRow(mainWindow.GetAppSettings().Translate(StringTable.BorderColorCaptionKey(), mainWindow.GetCurrentLanguage()), data.ProgressBorderColor ?? StringTable.DefaultBorderColor(), delegate(string color)
                {
                    data.ProgressBorderColor = color;
                    UpdateElement(border, data);
                }));

                return;
            }

            // Reached for any style that is neither standard nor image, including the effect
            // style.
            var effectCombo = ControlFactory.CreateComboBox(240.0);
            AddComboItem(effectCombo, StringTable.EffectDefault(), mainWindow.GetAppSettings().Translate(StringTable.EffectDefaultLabelKey(), mainWindow.GetCurrentLanguage()));
            AddComboItem(effectCombo, StringTable.EffectOption1(), mainWindow.GetAppSettings().Translate(StringTable.EffectOption1LabelKey(), mainWindow.GetCurrentLanguage()));
            AddComboItem(effectCombo, StringTable.EffectOption2(), mainWindow.GetAppSettings().Translate(StringTable.EffectOption2LabelKey(), mainWindow.GetCurrentLanguage()));
            AddComboItem(effectCombo, StringTable.EffectOption3(), mainWindow.GetAppSettings().Translate(StringTable.EffectOption3LabelKey(), mainWindow.GetCurrentLanguage()));
            AddComboItem(effectCombo, StringTable.EffectOption4(), mainWindow.GetAppSettings().Translate(StringTable.EffectOption4LabelKey(), mainWindow.GetCurrentLanguage()));
            // A blank effect shows as the default effect.
            SelectByTag(effectCombo, ValueOrDefault(data.ProgressEffect, StringTable.EffectDefault()));
            effectCombo.SelectionChanged += delegate
            {
                string progressEffect = GetSelectedTag(effectCombo, StringTable.EffectDefault());
                data.ProgressEffect = progressEffect;
                UpdateElement(border, data);
            };

            items.Add(ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.EffectCaptionKey(), mainWindow.GetCurrentLanguage())));
            items.Add(effectCombo);
            items.Add(ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.FillColorCaptionKey(), mainWindow.GetCurrentLanguage())));
            items.Add(ControlFactory.CreateColorPickerRow(mainWindow.GetAppSettings().Translate(StringTable.FillColorCaptionKey(), mainWindow.GetCurrentLanguage()), data.Background ?? StringTable.DefaultFillColor(), delegate(string color)
            {
                data.Background = color;
                UpdateElement(border, data);
            }));

            items.Add(ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.EffectColorCaptionKey(), mainWindow.GetCurrentLanguage())));
            // An effect colour that was never set starts from the default text colour, the same
            // value CreateDefaultData uses.
            items.Add(ControlFactory.CreateColorPickerRow(mainWindow.GetAppSettings().Translate(StringTable.EffectColorCaptionKey(), mainWindow.GetCurrentLanguage()), data.ProgressEffectColor ?? StringTable.DefaultTextColor(), delegate(string color)
            {
                data.ProgressEffectColor = color;
                UpdateElement(border, data);
            }));

            items.Add(ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.TrackColorCaptionKey(), mainWindow.GetCurrentLanguage())));
            items.Add(ControlFactory.CreateColorPickerRow(mainWindow.GetAppSettings().Translate(StringTable.TrackColorCaptionKey(), mainWindow.GetCurrentLanguage()), data.ProgressTrackColor ?? StringTable.DefaultTrackColor(), delegate(string color)
            {
                data.ProgressTrackColor = color;
                UpdateElement(border, data);
            }));

            items.Add(ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.BorderColorCaptionKey(), mainWindow.GetCurrentLanguage())));
            items.Add(ControlFactory.CreateColorPickerRow(mainWindow.GetAppSettings().Translate(StringTable.BorderColorCaptionKey(), mainWindow.GetCurrentLanguage()), data.ProgressBorderColor ?? StringTable.DefaultBorderColor(), delegate(string color)
            {
                data.ProgressBorderColor = color;
                UpdateElement(border, data);
            }));
        }

        /// <summary>
        /// Edits the element's canvas position and size. Nothing changes until Apply is pressed, so
        /// half-typed numbers have no effect on the element.
        /// </summary>
        private Border BuildPositionSection(System.Windows.Controls.Border border, LauncherEditor.LauncherElementData data)
        {
            // The boxes are filled from the Border's current canvas position and size, not from
            // the data copy.
            var leftBox = ControlFactory.CreateNumberBox(Canvas.GetLeft(border));
            var topBox = ControlFactory.CreateNumberBox(Canvas.GetTop(border));
            var widthBox = ControlFactory.CreateNumberBox(border.Width);
            var heightBox = ControlFactory.CreateNumberBox(border.Height);
            var applyButton = ControlFactory.CreateButton(mainWindow.GetAppSettings().Translate(StringTable.ApplyKey(), mainWindow.GetCurrentLanguage()));
            // Clearing the fixed width and max width lets the stretched button fill the section
            // width.
            applyButton.Width = double.NaN;
            applyButton.MaxWidth = double.PositiveInfinity;
            applyButton.HorizontalAlignment = HorizontalAlignment.Stretch;
            
            applyButton.Click += delegate
            {
                // A box that cannot be parsed keeps that coordinate's current value. Width and
                // height are clamped to at least 10, so typing 4 gives 10.
                mainWindow.PlaceNewElement(border, ControlFactory.ParseDoubleOrDefault(leftBox, Canvas.GetLeft(border)), ControlFactory.ParseDoubleOrDefault(topBox, Canvas.GetTop(border)), Math.Max(10.0, ControlFactory.ParseDoubleOrDefault(widthBox, border.Width)), Math.Max(10.0, ControlFactory.ParseDoubleOrDefault(heightBox, border.Height)));
                // UpdateElement comes after placement, so the data takes the new Border size
                // before redrawing. The overlay and size fields are then refreshed to the new
                // bounds, and the panel is rebuilt so every box shows the applied values.
                UpdateElement(border, data);
                mainWindow.UpdateSelectionOverlay();
                mainWindow.UpdateSizeFields();
                ShowElementEditor(border);
            };
            
            return ControlFactory.CreateSection(mainWindow.GetAppSettings().Translate(StringTable.PositionSizeTitleKey(), mainWindow.GetCurrentLanguage()), ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.LeftCaptionKey(), mainWindow.GetCurrentLanguage())), leftBox, ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.TopCaptionKey(), mainWindow.GetCurrentLanguage())), topBox, ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.WidthCaptionKey(), mainWindow.GetCurrentLanguage())), widthBox, ControlFactory.CreateCaption(mainWindow.GetAppSettings().Translate(StringTable.HeightCaptionKey(), mainWindow.GetCurrentLanguage())), heightBox, applyButton);
        }

        /// <summary>
        /// Makes a path text box with a Browse button at a 240 by 68 layout. The TextChanged
        /// handler is the single route to onPathChanged for both typing and browsing.
        /// </summary>
        private Grid CreateImagePathRow(string currentPath, Action<string> onPathChanged)
        {
            // A null path shows as an empty box. Because the handler is attached afterwards, this
            // does not call onPathChanged.
            var textBox = ControlFactory.CreateTextBox(currentPath ?? string.Empty);
            var button = ControlFactory.CreateButton(mainWindow.GetAppSettings().Translate(StringTable.BrowseKey(), mainWindow.GetCurrentLanguage()));
            button.Content = mainWindow.GetAppSettings().Translate(StringTable.BrowseKey(), mainWindow.GetCurrentLanguage());
            button.Click += delegate
            {
                string text = PickImageFile();
                // A cancelled dialog returns null, which leaves the box and the stored path as
                // they were.
                if (!string.IsNullOrWhiteSpace(text))
                {
                    // Setting Text raises TextChanged, which passes the chosen path on through the
                    // callback.
                    textBox.Text = text;
                }
            };
            
            textBox.TextChanged += delegate
            {
                // Each keystroke stores the partial path and redraws, with no check that the file
                // exists.
                onPathChanged(textBox.Text);
            };
            
            return ControlFactory.CreateTextWithButtonRow(textBox, button, 240.0, 68.0);
        }

        /// <summary>
        /// Lists every progress element on the canvas as a button that selects it. The button for
        /// selectedElement is highlighted, and the match is by reference. With no progress
        /// elements, it shows a short description instead.
        /// </summary>
        private Border BuildProgressList(FrameworkElement selectedElement = null)
        {
            // Only FrameworkElement children whose Tag is progress data are kept, in canvas child
            // order.
            var list = (from child in mainWindow.GetDesignCanvas().Children.OfType<FrameworkElement>()
                        where child.Tag is LauncherEditor.LauncherElementData launcherElementData && launcherElementData.Type == LauncherEditor.LauncherElementType.Progress
                        select child).ToList();
            if (list.Count == 0)
            {
                return ControlFactory.CreateSection(mainWindow.GetAppSettings().Translate(StringTable.ProgressListTitleKey(), mainWindow.GetCurrentLanguage()), ControlFactory.CreateDescription(mainWindow.GetAppSettings().Translate(StringTable.NoProgressElementsKey(), mainWindow.GetCurrentLanguage())));
            }

            var stackPanel = new StackPanel();
            foreach (var item in list)
            {
                // This rebinds the Tag as data for the label. The filter above already guarantees
                // a match.
                if (item.Tag is not LauncherEditor.LauncherElementData data)
                    continue;

                // The label joins the translated progress title, a separator and the kind label.
                // Any kind other than the secondary one is labelled as primary.
                var text = mainWindow.GetAppSettings().Translate(StringTable.ProgressTitleKey(), mainWindow.GetCurrentLanguage()) + StringTable.TitleSeparator() + GetKindLabel(data);
                // Blue marks the selected element's button, dark grey the others.
                var button = new Button
                {
                    Content = text,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Width = 240,
                    Margin = new Thickness(0.0, 4.0, 0.0, 4.0),
                    Background = ((item == selectedElement)
                        ? new SolidColorBrush(Color.FromRgb(14, 139, 216))
                        : new SolidColorBrush(Color.FromRgb(45, 45, 48))),
                    BorderBrush = new SolidColorBrush(Color.FromRgb(63, 63, 70))
                };

                button.Click += delegate
                {
                    // Selection goes through the window. The captured element is the one on the
                    // canvas, not a copy.
                    mainWindow.SelectElement(item);
                };

                stackPanel.Children.Add(button);
            }

            return ControlFactory.CreateSection(mainWindow.GetAppSettings().Translate(StringTable.ProgressListTitleKey(), mainWindow.GetCurrentLanguage()), stackPanel);
        }

        /// <summary>
        /// Creates a progress bar of the given kind centred on the canvas, adds it, selects it and
        /// opens its editor. The selection is released first so the new element starts with a clean
        /// selection.
        /// </summary>
        private void AddProgressElement(string kind)
        {
            mainWindow.ReleaseSelection();
            LauncherEditor.LauncherElementData launcherElementData = CreateDefaultData(kind);
            // CenterPosition uses the default 650 by 44 size. Its result replaces the X and Y from
            // CreateDefaultData.
            ValueTuple<double, double> valueTuple = mainWindow.CenterPosition(launcherElementData.Width, launcherElementData.Height);
            launcherElementData.X = valueTuple.Item1;
            launcherElementData.Y = valueTuple.Item2;
            var progressElement = LauncherEditor.ProgressElementFactory.CreateProgressElement(launcherElementData);
            // The Tag gets a clone, so the local data object is not shared with later edits.
            progressElement.Tag = launcherElementData.CloneElementData();
            mainWindow.PlaceNewElement(progressElement, launcherElementData.X, launcherElementData.Y, launcherElementData.Width, launcherElementData.Height);
            mainWindow.AttachElementHandlers(progressElement);
            mainWindow.AddDesignElement(progressElement);
            mainWindow.SelectElement(progressElement);
            // The editor only opens if the factory's element is a Border; otherwise
            // ShowElementEditor returns without building anything.
            ShowElementEditor(progressElement);
        }

        /// <summary>
        /// Follows the same steps as AddProgressElement, but the bar uses image style with the
        /// given path as the fill image. Kind defaults to "File".
        /// </summary>
        public void AddFileProgressElement(string path, string kind = "File")
        {
            mainWindow.ReleaseSelection();
            // A kind that is not the secondary kind gets the primary fill colour and bar height
            // here. The kind combo then shows its first item unless one of its tags equals the
            // kind ignoring case.
            LauncherEditor.LauncherElementData launcherElementData = CreateDefaultData(kind);
            // Setting the style after CreateDefaultData replaces its standard style. The other
            // default colours stay in the data.
            launcherElementData.ProgressStyle = StringTable.StyleImage();
            launcherElementData.ProgressFillImagePath = path;
            ValueTuple<double, double> valueTuple = mainWindow.CenterPosition(launcherElementData.Width, launcherElementData.Height);
            launcherElementData.X = valueTuple.Item1;
            launcherElementData.Y = valueTuple.Item2;
            var progressElement = LauncherEditor.ProgressElementFactory.CreateProgressElement(launcherElementData);
            progressElement.Tag = launcherElementData.CloneElementData();
            mainWindow.PlaceNewElement(progressElement, launcherElementData.X, launcherElementData.Y, launcherElementData.Width, launcherElementData.Height);
            mainWindow.AttachElementHandlers(progressElement);
            mainWindow.AddDesignElement(progressElement);
            mainWindow.SelectElement(progressElement);
            ShowElementEditor(progressElement);
        }

        /// <summary>
        /// Returns a new progress data object with every styling property filled in. A blank kind
        /// becomes the primary kind. The secondary kind changes three values: its own fill colour,
        /// a bar height of 26 instead of 22, and Y 620 instead of 585.
        /// </summary>
        private LauncherEditor.LauncherElementData CreateDefaultData(string requestedKind)
        {
            // Comparisons below use this resolved kind. For example, a null request gives the
            // primary kind, a 22 bar height and Y 585.
            string kind = ValueOrDefault(requestedKind, StringTable.KindPrimary());
            return new LauncherEditor.LauncherElementData
            {
                Type = LauncherEditor.LauncherElementType.Progress,
                ProgressKind = kind,
                ProgressStyle = StringTable.StyleStandard(),
                ProgressColorMode = StringTable.ColorModeSolid(),
                ProgressTrackColor = StringTable.DefaultTrackColor(),
                Background = ((kind == StringTable.KindSecondary()) ? StringTable.DefaultSecondaryKindFillColor() : StringTable.DefaultFillColor()),
                ProgressFillColorSecondary = StringTable.DefaultSecondaryFillColor(),
                ProgressEffect = StringTable.EffectDefault(),
                ProgressEffectColor = StringTable.DefaultTextColor(),
                ProgressBorderColor = StringTable.DefaultBorderColor(),
                ProgressTextColor = StringTable.DefaultTextColor(),
                ProgressTextPlacement = StringTable.TextPlacementPrimary(),
                ProgressStatusTextAlignment = StringTable.AlignCenter(),
                ProgressPercentAlignment = StringTable.AlignEnd(),
                ProgressUpdateText = GetDefaultUpdateText(kind),
                ProgressCompletedText = GetDefaultCompletedText(kind),
                ProgressShowPercent = true,
                ProgressShowStatusText = true,
                ProgressBorderThickness = 1.0,
                ProgressBarHeight = ((kind == StringTable.KindSecondary()) ? 26 : 22),
                CornerRadius = 12.0,
                X = 315.0,
                Y = ((kind == StringTable.KindSecondary()) ? 620 : 585),
                Width = 650.0,
                Height = 44.0
            };
        }

        /// <summary>
        /// Redraws the Border from the data and stores a snapshot of it. The next ShowElementEditor
        /// starts from this snapshot, so every handler must call this to make its change last.
        /// </summary>
        private void UpdateElement(Border border, LauncherEditor.LauncherElementData data)
        {
            // The Border's size is the source of truth for width and height, so resizing on the
            // canvas is not undone by an edit made from an older copy.
            data.Width = border.Width;
            data.Height = border.Height;
            LauncherEditor.ProgressElementFactory.ApplyProgressElement(border, data);
            // Storing a clone rather than the edited instance keeps later handler writes from
            // reaching the Tag without a redraw.
            border.Tag = data.CloneElementData();
        }

        /// <summary>
        /// Only a kind equal to the secondary tag gets the secondary label. Blank, primary or any
        /// other kind such as "File" is labelled primary.
        /// </summary>
        private string GetKindLabel(LauncherEditor.LauncherElementData data)
        {
            if (!(ValueOrDefault(data.ProgressKind, StringTable.KindPrimary()) == StringTable.KindSecondary()))
            {
                return mainWindow.GetAppSettings().Translate(StringTable.KindPrimaryLabelKey(), mainWindow.GetCurrentLanguage());
            }

            return mainWindow.GetAppSettings().Translate(StringTable.KindSecondaryLabelKey(), mainWindow.GetCurrentLanguage());
        }

        /// <summary>
        /// Returns the translated default update text for the current language.
        /// </summary>
        private string GetDefaultUpdateText(string kind)
        {
            return mainWindow.GetAppSettings().Translate(StringTable.DefaultUpdateTextKey(), mainWindow.GetCurrentLanguage());
        }

        /// <summary>
        /// Returns the translated default completed text for the current language.
        /// </summary>
        private string GetDefaultCompletedText(string kind)
        {
            return mainWindow.GetAppSettings().Translate(StringTable.DefaultCompletedTextKey(), mainWindow.GetCurrentLanguage());
        }

        /// <summary>
        /// The tag holds the stored value and the content holds the translated label, so changing
        /// the language never changes what is saved.
        /// </summary>
        private static void AddComboItem(ComboBox comboBox, string tag, string label)
        {
            comboBox.Items.Add(new ComboBoxItem
            {
                Tag = tag,
                Content = label
            });
        }

        /// <summary>
        /// Returns the stored value of the selected item. The fallback is used when nothing is
        /// selected, when the selection is not a ComboBoxItem, or when its Tag is null.
        /// </summary>
        private static string GetSelectedTag(ComboBox comboBox, string fallback)
        {
            if (!(comboBox.SelectedItem is ComboBoxItem comboBoxItem))
            {
                return fallback;
            }

            return comboBoxItem.Tag?.ToString() ?? fallback;
        }

        /// <summary>
        /// Selects the first item whose tag matches ignoring case. For example, "arial" selects an
        /// "Arial" item. With no match it selects the first item, or clears the selection in an
        /// empty combo.
        /// </summary>
        private static void SelectByTag(ComboBox comboBox, string tag)
        {
            foreach (object item in comboBox.Items)
            {
                if (item is ComboBoxItem comboBoxItem &&
                    string.Equals(comboBoxItem.Tag?.ToString(), tag, StringComparison.OrdinalIgnoreCase))
                {
                    comboBox.SelectedItem = comboBoxItem;
                    return;
                }
            }

            // This fallback only changes what is shown. The data is not written, because callers
            // attach their change handlers after this call.
            comboBox.SelectedIndex = ((comboBox.Items.Count > 0) ? 0 : (-1));
        }

        /// <summary>
        /// Null, empty and whitespace-only values all give the fallback. For example, "  " gives
        /// the fallback, while " x " is returned unchanged.
        /// </summary>
        private static string ValueOrDefault(string value, string fallback)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                return value;
            }

            return fallback;
        }

        /// <summary>
        /// Asks the user for an existing image file. It returns the full path, or null when the
        /// dialog is cancelled or closed.
        /// </summary>
        private static string PickImageFile()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Title = StringTable.SelectImageTitle(),
                Filter = StringTable.ImageFileFilter(),
                CheckFileExists = true
            };
            // ShowDialog returns a nullable bool, and both false and null count as cancelled here.
            if (!openFileDialog.ShowDialog().GetValueOrDefault())
            {
                return null;
            }

            return openFileDialog.FileName;
        }
    }
}
