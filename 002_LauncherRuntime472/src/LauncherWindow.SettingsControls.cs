/*
 * Builds and wires the controls of a designed settings dialog and writes their values back to the
 * launcher options. A language row of mutually exclusive check boxes, resolution and language
 * combo boxes, and image or shape buttons are created from `ElementData` items. Text-matching
 * classifiers decide which setting an item drives, and `ResolveOptionTag` and the fixed resolution
 * list turn display text into numeric tags. Creation methods store the controls they build on the
 * shared `SettingsDialogContext`. `SaveDesignedLauncherOptions` later reads back only the controls
 * that were stored there and persists the result.
 */
using System;
using LauncherEditor;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LauncherRuntime472
{
    public partial class LauncherWindow : System.Windows.Window
    {
        private WrapPanel CreateSettingsLanguageChecks(ElementData item, SettingsDialogContext context)
        {
            // Single mode checks only the first allowed language and, through the context flag,
            // makes saving write "-1" instead of the checked box's tag.
            bool singleMode = IsSingleSettingsLanguageMode(item);
            var row = new WrapPanel
            {
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(6, 0, 6, 0)
            };

            // When SelectOptions names no supported code, the set is empty and every language is
            // offered. The options keep the order of `SettingsLanguageOptions`, not the order
            // written in SelectOptions.
            var allowed = new HashSet<string>(ReadSettingsLanguageCodes(item), StringComparer.OrdinalIgnoreCase);
            var options = SettingsLanguageOptions().Where(lang => allowed.Count == 0 || allowed.Contains(lang.Code)).ToList();
            foreach (var option in options)
            {
                // IsChecked is set before the Checked handler is attached, so this initial state
                // does not clear other boxes. In normal mode the saved Lang is compared with the
                // option's Key (for example "1"), not with its Code ("Vn").
                var checkBox = new CheckBox
                {
                    Content = option.Display,
                    Tag = option.Key,
                    IsChecked = singleMode
                        ? options.Count > 0 && string.Equals(option.Code, options[0].Code, StringComparison.OrdinalIgnoreCase)
                        : string.Equals(context.Options.Lang, option.Key, StringComparison.OrdinalIgnoreCase),
                    Foreground = BrushFromHex(item.Foreground, Brushes.White),
                    Background = BrushFromHex(item.Background, Brushes.Transparent),
                    FontSize = item.FontSize <= 0 ? 14 : item.FontSize,
                    Margin = new Thickness(0, 0, 10, 4),
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                ApplyVisibleCheckBoxChrome(checkBox);
                // Makes the boxes behave like radio buttons: checking one clears the rest.
                // Unchecking is still allowed, so the row can end up with nothing checked, and
                // saving then keeps the previous Lang.
                checkBox.Checked += delegate
                {
                    foreach (var other in row.Children.OfType<CheckBox>().Where(box => box != checkBox))
                        other.IsChecked = false;
                };

                row.Children.Add(checkBox);
            }

            context.LanguageChecks = row;
            // The flag only turns on. Once any single-mode language row has been created for this
            // context, saving writes "-1".
            context.UseSingleLanguageMode = context.UseSingleLanguageMode || singleMode;
            return row;
        }

        /// <summary>
        /// Builds a clickable Border that carries its `ElementData` in Tag. With an image
        /// background, a negative CornerRadius is clamped to 0, a missing image falls back to
        /// transparent, and only text content is drawn over the image. Otherwise the shape factory
        /// supplies the whole visual.
        /// </summary>
        private Border CreateSettingsButton(ElementData item)
        {
            var border = new Border
            {
                CornerRadius = item.UseImageBackground
                    ? new CornerRadius(item.CornerRadius < 0 ? 0 : item.CornerRadius)
                    : new CornerRadius(0),
                BorderThickness = new Thickness(0),
                BorderBrush = Brushes.Transparent,
                Background = item.UseImageBackground
                    ? ((Brush)GetImageBrushFromAssetOrPath(item.EmbeddedAssetKey, item.ImagePath) ?? Brushes.Transparent)
                    : Brushes.Transparent,
                Cursor = Cursors.Hand,
                Tag = item
            };

            border.Child = item.UseImageBackground ? ButtonShapeVisualFactory.CreateTextContent(item) : ButtonShapeVisualFactory.CreateContent(item);

            return border;
        }

        /// <summary>
        /// Attaches rotation and the idle, hover, pressed and release visuals to a settings button.
        /// Rotation is applied around the button's centre.
        /// </summary>
        private void AttachSettingsButtonEffectBehavior(Border button, ElementData item)
        {
            button.RenderTransformOrigin = new Point(0.5, 0.5);
            button.RenderTransform = CreateButtonTransform(item.RotationAngle);

            // The background is captured once, when the handlers are attached. The button's
            // Background must therefore already be final, because each reset restores this brush.
            Brush normalBackground = button.Background;
            button.Loaded += delegate
            {
                ApplyButtonIdleEffect(button, item);
            };

            button.MouseEnter += delegate
            {
                ResetButtonInteractiveVisual(button, normalBackground, true);
                ApplyButtonImageState(button, item, "Hover");
                ApplyButtonHoverEffect(button, item, normalBackground);
            };

            button.MouseLeave += delegate
            {
                ResetButtonInteractiveVisual(button, normalBackground, true);
                ApplyButtonIdleEffect(button, item);
            };

            button.PreviewMouseLeftButtonDown += delegate
            {
                ApplyButtonImageState(button, item, "Pressed");
                ApplyButtonClickEffect(button, item);
            };

            // On release, the visuals go back to hover if the pointer is still over the button,
            // and to idle otherwise.
            button.PreviewMouseLeftButtonUp += delegate
            {
                ResetButtonInteractiveVisual(button, normalBackground, true);
                if (button.IsMouseOver)
                {
                    ApplyButtonImageState(button, item, "Hover");
                    ApplyButtonHoverEffect(button, item, normalBackground);
                }
                else
                {
                    ApplyButtonIdleEffect(button, item);
                }
            };
        }

        /// <summary>
        /// Matching trims the text and ignores case, so " ok " counts as a save button. Null text
        /// matches nothing.
        /// </summary>
        private static bool IsSaveButtonText(string text)
        {
            string normalized = (text ?? string.Empty).Trim().ToUpperInvariant();
            return normalized == "LUU" || normalized == "SAVE" || normalized == "OK";
        }

        /// <summary>
        /// Uses the same trimming and case-insensitive matching as the save check. A lone "x" also
        /// counts as a cancel button.
        /// </summary>
        private static bool IsCancelButtonText(string text)
        {
            string normalized = (text ?? string.Empty).Trim().ToUpperInvariant();
            return normalized == "HUY" || normalized == "CANCEL" || normalized == "CLOSE" || normalized == "X";
        }

        /// <summary>
        /// Maps display text to an option tag. Lower-casing and removing spaces turn "1280x720 16x9
        /// (Wide)" into "1280x72016x9(wide)", which starts with "1280x720" and yields "2". The
        /// resolution tags equal the positions in the fixed resolution list, so "1152x864" gives
        /// "16". Text matching nothing gives "0".
        /// </summary>
        private static string ResolveOptionTag(string text)
        {
            string normalized = (text ?? string.Empty).ToLowerInvariant().Replace(" ", string.Empty);
            if (normalized.StartsWith("800x600")) return "0";
            if (normalized.StartsWith("1024x768")) return "1";
            if (normalized.StartsWith("1280x720")) return "2";
            if (normalized.StartsWith("1280x800")) return "3";
            if (normalized.StartsWith("1280x960")) return "4";
            if (normalized.StartsWith("1440x1080")) return "5";
            if (normalized.StartsWith("1600x900")) return "6";
            if (normalized.StartsWith("1600x1200")) return "7";
            if (normalized.StartsWith("1680x1050")) return "8";
            if (normalized.StartsWith("1920x1080")) return "9";
            if (normalized.StartsWith("1920x1200")) return "10";
            if (normalized.StartsWith("1920x1440")) return "11";
            if (normalized.StartsWith("2048x1536")) return "12";
            if (normalized.StartsWith("2560x1440")) return "13";
            if (normalized.StartsWith("2560x1600")) return "14";
            if (normalized.StartsWith("3840x2160")) return "15";
            if (normalized.StartsWith("1152x864")) return "16";
            // The language tags match the Keys in `SettingsLanguageOptions`. The first three
            // languages also match by substring, while the last three need the exact short code.
            if (normalized.Contains("english") || normalized.Contains("anh") || normalized == "en") return "0";
            if (normalized.Contains("vietnam") || normalized.Contains("viet") || normalized == "vn") return "1";
            if (normalized.Contains("chinese") || normalized.Contains("trung") || normalized == "cn") return "2";
            if (normalized == "th") return "3";
            if (normalized == "ru") return "4";
            if (normalized == "br") return "5";
            return "0";
        }

        /// <summary>
        /// Each option is overwritten only when its control was created for this dialog. Otherwise
        /// the value already loaded is kept. A check box whose IsChecked is null saves as "0".
        /// </summary>
        private void SaveDesignedLauncherOptions(SettingsDialogContext context)
        {
            context.Options.DevModeIndex = context.ResolutionBox != null ? GetSelectedTag(context.ResolutionBox, "0") : context.Options.DevModeIndex;
            context.Options.WindowMode = context.WindowModeBox != null ? (context.WindowModeBox.IsChecked == true ? "1" : "0") : context.Options.WindowMode;
            context.Options.Fps60 = context.Fps60Box != null ? (context.Fps60Box.IsChecked == true ? "1" : "0") : context.Options.Fps60;
            context.Options.HideGameToTray = context.HideGameBox != null ? (context.HideGameBox.IsChecked == true ? "1" : "0") : context.Options.HideGameToTray;
            context.Options.Camera3D = context.Camera3DBox != null ? (context.Camera3DBox.IsChecked == true ? "1" : "0") : context.Options.Camera3D;
            context.Options.Id = context.AccountBox != null ? context.AccountBox.Text ?? string.Empty : context.Options.Id;
            // Language precedence: single mode gives "-1", then the check-box row (or the prior
            // Lang if nothing is checked), then the combo box (or "1" if nothing is selected), and
            // finally the unchanged value.
            if (context.UseSingleLanguageMode)
            {
                context.Options.Lang = "-1";
            }
            else
            {
                context.Options.Lang = context.LanguageChecks != null
                    ? GetSelectedLanguageTag(context.LanguageChecks, context.Options.Lang)
                    : context.LanguageBox != null ? GetSelectedTag(context.LanguageBox, "1") : context.Options.Lang;
            }

            // The options are persisted first and only then logged.
            SaveLauncherOptions(context.Options);
            LauncherLogService.Info("Da luu LauncherOption.if tu Settings UI thiet ke.");
        }

        private static bool IsSingleSettingsLanguageMode(ElementData item)
        {
            return string.Equals(item.SettingsLanguageMode, "Single", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The resolution test runs first, so an item whose text or options look like a resolution
        /// control is never treated as a language control, even with a language ButtonAction.
        /// </summary>
        private static bool IsSettingsLanguageControl(ElementData item)
        {
            if (IsSettingsResolutionControl(item)) return false;
            if (string.Equals(item.ButtonAction, "SettingsLanguage", StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(item.ButtonKind, "Language", StringComparison.OrdinalIgnoreCase)) return true;
            return string.Equals(item.Text, "Language", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// An item counts as a resolution control if its ButtonAction says so, its text contains
        /// any of the listed captions, or its SelectOptions mentions 800x600 or 1920x1080.
        /// </summary>
        private static bool IsSettingsResolutionControl(ElementData item)
        {
            if (string.Equals(item.ButtonAction, "SettingsResolution", StringComparison.OrdinalIgnoreCase)) return true;
            if ((item.Text ?? string.Empty).IndexOf("Resolution", StringComparison.OrdinalIgnoreCase) >= 0) return true;
            if ((item.Text ?? string.Empty).IndexOf("Phan giai", StringComparison.OrdinalIgnoreCase) >= 0) return true;
            if ((item.Text ?? string.Empty).IndexOf("Phân giải", StringComparison.OrdinalIgnoreCase) >= 0) return true;
            if ((item.Text ?? string.Empty).IndexOf("分辨率", StringComparison.OrdinalIgnoreCase) >= 0) return true;
            if ((item.Text ?? string.Empty).IndexOf("屏幕", StringComparison.OrdinalIgnoreCase) >= 0) return true;
            if ((item.SelectOptions ?? string.Empty).IndexOf("800x600", StringComparison.OrdinalIgnoreCase) >= 0) return true;
            if ((item.SelectOptions ?? string.Empty).IndexOf("1920x1080", StringComparison.OrdinalIgnoreCase) >= 0) return true;
            return false;
        }

        /// <summary>
        /// Resolution controls ignore their own SelectOptions and always get this fixed 17-entry
        /// list. Its order must stay in step with `ResolveOptionTag` and `AddResolutionComboItems`.
        /// </summary>
        private static string ReadSettingsSelectOptions(ElementData item)
        {
            if (IsSettingsResolutionControl(item))
                return "800x600 4x3|1024x768 4x3|1280x720 16x9 (Wide)|1280x800 16x10 (Wide)|1280x960 4x3|1440x1080 4x3|1600x900 16x9 (Wide)|1600x1200 4x3|1680x1050 16x10 (Wide)|1920x1080 16x9 (Wide)|1920x1200 16x10 (Wide)|1920x1440 4x3|2048x1536 4x3|2560x1440 16x9 (Wide)|2560x1600 16x10 (Wide)|3840x2160 16x9 (Wide)|1152x864 4x3";
            return item.SelectOptions ?? string.Empty;
        }
        
        /// <summary>
        /// Returns true only for a non-empty list in which every entry's code is one of the six
        /// supported codes. "En=English|Vn" passes, while "En|1024x768" or an empty string fails.
        /// </summary>
        private static bool IsLanguageOnlyOptions(string options)
        {
            var parts = (options ?? string.Empty)
                .Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(value => value.Trim())
                .ToArray();
            if (parts.Length == 0) return false;
            foreach (string part in parts)
            {
                int eq = part.IndexOf('=');
                // An '=' at index 0 is not treated as a separator, so the whole entry becomes the
                // code and fails the check.
                string code = eq > 0 ? part.Substring(0, eq).Trim() : part.Trim();
                if (!string.Equals(code, "En", StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(code, "Vn", StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(code, "Cn", StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(code, "Th", StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(code, "Ru", StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(code, "Br", StringComparison.OrdinalIgnoreCase))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Any item whose text contains "FPS" in any case is treated as the 60 FPS toggle.
        /// </summary>
        private static bool IsSettingsFps60Control(ElementData item)
        {
            if (string.Equals(item.ButtonAction, "SettingsFps60", StringComparison.OrdinalIgnoreCase)) return true;
            return (item.Text ?? string.Empty).IndexOf("FPS", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Text matching ignores case and accepts both the spaced and the joined spelling.
        /// </summary>
        private static bool IsSettingsHideGameControl(ElementData item)
        {
            string text = item.Text ?? string.Empty;
            return string.Equals(item.ButtonAction, "SettingsHideGame", StringComparison.OrdinalIgnoreCase) ||
                   text.IndexOf("Hide Game", StringComparison.OrdinalIgnoreCase) >= 0 ||
                   text.IndexOf("Hidegame", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// The text may contain "Camera3D" or "Camera 3D", in any case.
        /// </summary>
        private static bool IsSettingsCamera3DControl(ElementData item)
        {
            if (string.Equals(item.ButtonAction, "SettingsCamera3D", StringComparison.OrdinalIgnoreCase)) return true;
            if ((item.Text ?? string.Empty).IndexOf("Camera3D", StringComparison.OrdinalIgnoreCase) >= 0) return true;
            return (item.Text ?? string.Empty).IndexOf("Camera 3D", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static IEnumerable<string> ReadSettingsLanguageCodes(ElementData item)
        {
            return ReadSettingsLanguageParts(item.SelectOptions).Select(part => part.Code);
        }

        /// <summary>
        /// Builds display entries for the supported codes. The label falls back from the text after
        /// '=' to the built-in display name and then to the code. Id is the language's numeric Key.
        /// </summary>
        private static IEnumerable<LanguageEntry> ReadSettingsLanguageEntries(ElementData item)
        {
            foreach (var part in ReadSettingsLanguageParts(item.SelectOptions))
            {
                if (!IsSupportedSettingsLanguageCode(part.Code))
                    continue;

                string text = string.IsNullOrWhiteSpace(part.Text) ? GetLanguageDisplay(part.Code) : part.Text;
                yield return new LanguageEntry
                {
                    Code = part.Code,
                    Text = string.IsNullOrWhiteSpace(text) ? part.Code : text,
                    Id = GetLanguageId(part.Code)
                };
            }
        }

        /// <summary>
        /// Lazily splits "Code=Text|Code" entries. "Cn=Chinese|Xx|En" yields (Cn, "Chinese") and
        /// (En, ""). Unsupported codes are dropped, and duplicates are kept.
        /// </summary>
        private static IEnumerable<LanguagePart> ReadSettingsLanguageParts(string options)
        {
            var parts = (options ?? string.Empty)
                .Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(value => value.Trim());
            foreach (string part in parts)
            {
                int eq = part.IndexOf('=');
                string code = eq > 0 ? part.Substring(0, eq).Trim() : part.Trim();
                string text = eq > 0 ? part.Substring(eq + 1).Trim() : string.Empty;
                if (!string.IsNullOrWhiteSpace(code) && IsSupportedSettingsLanguageCode(code))
                {
                    yield return new LanguagePart { Code = code, Text = text };
                }
            }
        }

        private static bool IsSupportedSettingsLanguageCode(string code)
        {
            return SettingsLanguageOptions().Any(lang => string.Equals(lang.Code, code, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// For an unknown code, FirstOrDefault returns a default tuple whose fields are null, so
        /// the ?? operator yields "0".
        /// </summary>
        private static string GetLanguageId(string code)
        {
            return SettingsLanguageOptions().FirstOrDefault(lang => string.Equals(lang.Code, code, StringComparison.OrdinalIgnoreCase)).Key ?? "0";
        }

        /// <summary>
        /// For an unknown code the default tuple's Display is null, so the code itself is returned.
        /// </summary>
        private static string GetLanguageDisplay(string code)
        {
            return SettingsLanguageOptions().FirstOrDefault(lang => string.Equals(lang.Code, code, StringComparison.OrdinalIgnoreCase)).Display ?? code;
        }

        /// <summary>
        /// Holds the table of supported languages. Code is matched against SelectOptions, Display
        /// labels the check box, and Key is the value stored in Options.Lang. The order sets the
        /// row order and which language single mode checks.
        /// </summary>
        private static IEnumerable<(string Code, string Display, string Key)> SettingsLanguageOptions()
        {
            yield return ("En", "English", "0");
            yield return ("Vn", "Tiếng Việt", "1");
            yield return ("Cn", "中文", "2");
            yield return ("Th", "ไทย", "3");
            yield return ("Ru", "Русский", "4");
            yield return ("Br", "Português", "5");
        }

        /// <summary>
        /// Returns the Tag of the first checked box, or the fallback when no box is checked or the
        /// checked box has no Tag.
        /// </summary>
        private static string GetSelectedLanguageTag(WrapPanel row, string fallback)
        {
            var checkedBox = row.Children.OfType<CheckBox>().FirstOrDefault(item => item.IsChecked == true);
            return checkedBox == null || checkedBox.Tag == null ? fallback : checkedBox.Tag.ToString();
        }

        private static TextBlock CreateOptionLabel(string text)
        {
            return new TextBlock
            {
                Text = text,
                Foreground = Brushes.White,
                FontSize = 12,
                FontWeight = FontWeights.SemiBold
            };
        }

        /// <summary>
        /// Builds a plain option button. Only the background colour varies; the border colour is
        /// fixed.
        /// </summary>
        private static Button CreateOptionButton(string text, double width, double height, Color color)
        {
            return new Button
            {
                Content = text,
                Width = width,
                Height = height,
                Background = new SolidColorBrush(color),
                BorderBrush = new SolidColorBrush(Color.FromRgb(142, 28, 28)),
                Foreground = Brushes.White,
                FontSize = 15,
                FontWeight = FontWeights.Bold,
                Cursor = System.Windows.Input.Cursors.Hand
            };
        }

        private static void AddTaggedComboItem(ComboBox comboBox, string tag, string content)
        {
            comboBox.Items.Add(new ComboBoxItem { Tag = tag, Content = content });
        }

        /// <summary>
        /// Each item's tag is its index in the list, so "1152x864 4x3" gets tag "16". This matches
        /// the numbering in `ResolveOptionTag`.
        /// </summary>
        private static void AddResolutionComboItems(ComboBox comboBox)
        {
            string[] parts = "800x600 4x3|1024x768 4x3|1280x720 16x9 (Wide)|1280x800 16x10 (Wide)|1280x960 4x3|1440x1080 4x3|1600x900 16x9 (Wide)|1600x1200 4x3|1680x1050 16x10 (Wide)|1920x1080 16x9 (Wide)|1920x1200 16x10 (Wide)|1920x1440 4x3|2048x1536 4x3|2560x1440 16x9 (Wide)|2560x1600 16x10 (Wide)|3840x2160 16x9 (Wide)|1152x864 4x3".Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            for (int tag = 0; tag < parts.Length; tag++)
            {
                AddTaggedComboItem(comboBox, tag.ToString(), parts[tag]);
            }
        }

        /// <summary>
        /// Selects the first item whose Tag string equals the given tag, ignoring case. Without a
        /// match the first item is selected. An empty combo box is left with no selection, and
        /// `GetSelectedTag` then returns its fallback.
        /// </summary>
        private static void SelectTaggedComboItem(ComboBox comboBox, string tag)
        {
            foreach (ComboBoxItem item in comboBox.Items)
            {
                if (string.Equals(item.Tag == null ? null : item.Tag.ToString(), tag, StringComparison.OrdinalIgnoreCase))
                {
                    comboBox.SelectedItem = item;
                    return;
                }
            }
            if (comboBox.Items.Count > 0) comboBox.SelectedIndex = 0;
        }

        private static string GetSelectedTag(ComboBox comboBox, string fallback)
        {
            var item = comboBox.SelectedItem as ComboBoxItem;
            return item != null && item.Tag != null ? item.Tag.ToString() : fallback;
        }

        /// <summary>
        /// Overriding the system brush keys in the combo box's own Resources makes theme parts that
        /// look these keys up render transparent. The style and template are then replaced as well.
        /// </summary>
        private static void ApplyTransparentComboChrome(ComboBox comboBox)
        {
            comboBox.Background = Brushes.Transparent;
            comboBox.BorderBrush = Brushes.Transparent;
            comboBox.BorderThickness = new Thickness(0);
            comboBox.Resources[SystemColors.WindowBrushKey] = Brushes.Transparent;
            comboBox.Resources[SystemColors.ControlBrushKey] = Brushes.Transparent;
            comboBox.Resources[SystemColors.ControlLightBrushKey] = Brushes.Transparent;
            comboBox.Resources[SystemColors.ControlLightLightBrushKey] = Brushes.Transparent;
            comboBox.Resources[SystemColors.ControlDarkBrushKey] = Brushes.Transparent;
            comboBox.Resources[SystemColors.ControlDarkDarkBrushKey] = Brushes.Transparent;
            // Takes the Foreground brush as it is at call time, so the Foreground must be set
            // before this method runs.
            comboBox.Resources[SystemColors.ControlTextBrushKey] = comboBox.Foreground;
            comboBox.ItemContainerStyle = CreateTransparentComboItemStyle();
            comboBox.Template = CreateTransparentComboTemplate();
        }

        /// <summary>
        /// Replaces the TextBox template with a borderless transparent Border. A TextBox shows and
        /// edits its text through the element named PART_ContentHost, so without this ScrollViewer
        /// the text would not appear.
        /// </summary>
        private static void ApplyTransparentTextBoxChrome(TextBox textBox)
        {
            var template = new ControlTemplate(typeof(TextBox));
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, Brushes.Transparent);
            border.SetValue(Border.BorderBrushProperty, Brushes.Transparent);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(0));

            var scroll = new FrameworkElementFactory(typeof(ScrollViewer));
            scroll.Name = "PART_ContentHost";
            scroll.SetValue(FrameworkElement.MarginProperty, new Thickness(0));
            border.AppendChild(scroll);

            template.VisualTree = border;
            textBox.Template = template;
        }

        /// <summary>
        /// Dropdown items draw black on white with padding and stretch across the list. They stay
        /// readable even though the closed combo box is transparent.
        /// </summary>
        private static Style CreateTransparentComboItemStyle()
        {
            var style = new Style(typeof(ComboBoxItem));
            style.Setters.Add(new Setter(Control.ForegroundProperty, Brushes.Black));
            style.Setters.Add(new Setter(Control.BackgroundProperty, Brushes.White));
            style.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(6, 3, 6, 3)));
            style.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Stretch));
            return style;
        }
    }
}
