/*
 * Builds the settings dialog shown before launch. When any designed elements exist, it opens a
 * borderless, transparent window that rebuilds each element at its designed position. Otherwise it
 * opens a fixed 420×390 form with a text box, resolution and language combos, and two check boxes.
 * Both paths register their input controls on a SettingsFormState that holds the loaded config and
 * the dialog. Only when the dialog ends with a true result does ApplySettingsToForm save them.
 * CreateElement picks a builder for each element by type and button kind, and buttons that set
 * DialogResult act as the dialog's accept and cancel.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Launcher;
using LauncherSupport;
using Localization;

namespace LauncherEditor;

public partial class LauncherRuntimeWindow : Window
{
    /// <summary>
    /// Pipe-separated entries, each holding a "WIDTHxHEIGHT" size, then an aspect ratio, with
    /// "(Wide)" appended to some entries.
    /// </summary>
    private const string resolutionPresets = "800x600 4x3|1024x768 4x3|1280x720 16x9 (Wide)|1280x800 16x10 (Wide)|1280x960 4x3|1440x1080 4x3|1600x900 16x9 (Wide)|1600x1200 4x3|1680x1050 16x10 (Wide)|1920x1080 16x9 (Wide)|1920x1200 16x10 (Wide)|1920x1440 4x3|2048x1536 4x3|2560x1440 16x9 (Wide)|2560x1600 16x10 (Wide)|3840x2160 16x9 (Wide)|1152x864 4x3";

    private System.Windows.Interop.HwndSource? hwndSource;
    private bool isDragging;
    private bool isPreviewMode;
    /// <summary>
    /// Supplies the Assets dictionary of base64 strings read by LoadImageSource, and is passed
    /// along when CreateVideoElement resolves a video path.
    /// </summary>
    private LauncherProjectFile? projectFile;
    /// <summary>
    /// Passed with scaleY into ComputeBounds when the runtime canvas is sized.
    /// </summary>
    private double scaleX;
    private double scaleY;
    private bool isDownloading;
    private bool hasPendingEdits;
    private bool isDebugOverlay;
    private int originX;
    private int originY;
    internal Canvas StageCanvas;
    private bool isClosing;

    /// <summary>
    /// Loads the config once and hands it to whichever dialog is built, so both dialogs start from
    /// the same stored values.
    /// </summary>
    private void ShowLaunchDialog()
    {
        var config = LoadLauncherConfig();
        var title = Localize(StringTable.abQ(), StringTable.aGp());
        // A designed layout takes priority, and the fixed form below is built only when the
        // element list is empty.
        if (elements2.Count > 0)
        {
            ShowRuntimeCanvas(config);
            return;
        }

        var settingsWindow = new Window
        {
            Owner = this,
            Title = title,
            Width = 420,
            Height = 390,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            ResizeMode = ResizeMode.NoResize,
            WindowStyle = WindowStyle.None,
            Background = new SolidColorBrush(Color.FromRgb(14, 8, 8))
        };

        var contentGrid = new Grid();

        contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });  // Title row
        contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }); // Main content row

        var root = new Border
        {
            BorderBrush = new SolidColorBrush(Color.FromRgb(146, 30, 20)),
            BorderThickness = new Thickness(1),
            Background = new LinearGradientBrush(
                Color.FromRgb(18, 8, 8),
                Color.FromRgb(34, 24, 24),
                90),
            Padding = new Thickness(18),
            Child = contentGrid
        };

        var titleGrid = new Grid { Margin = new Thickness(0, 0, 0, 16) };
        // The title takes the star column and the close button the auto column, so the button
        // stays at the right edge whatever the title length.
        titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        titleGrid.Children.Add(new TextBlock
        {
            Text = title,
            Foreground = new SolidColorBrush(Color.FromRgb(244, 113, 54)),
            FontSize = 24,
            FontWeight = FontWeights.Bold,
            HorizontalAlignment = HorizontalAlignment.Center,
            Effect = new System.Windows.Media.Effects.DropShadowEffect
            {
                Color = Colors.Black,
                BlurRadius = 3,
                ShadowDepth = 1
            }
        });

        // Ends the dialog with a false result, so nothing is saved.
        var closeButton = CreateButton(StringTable.Je(), 34, 28, Color.FromRgb(90, 16, 16));
        closeButton.Click += (_, _) =>
        {
            settingsWindow.DialogResult = false;
            settingsWindow.Close();
        };
        Grid.SetColumn(closeButton, 1);
        titleGrid.Children.Add(closeButton);
        contentGrid.Children.Add(titleGrid);

        var content = new StackPanel();
        Grid.SetRow(content, 1);
        contentGrid.Children.Add(content);

        var inputTextBox = new TextBox
        {
            Text = config.B(),
            Height = 34,
            FontSize = 15,
            FontWeight = FontWeights.SemiBold,
            Margin = new Thickness(0, 4, 0, 12),
            Padding = new Thickness(8, 0, 8, 0),
            VerticalContentAlignment = VerticalAlignment.Center
        };

        var comboResolution = new ComboBox
        {
            Height = 34,
            Margin = new Thickness(0, 4, 0, 12)
        };
        // Items must exist before SelectComboItemByTag runs, because selection matches the tag of
        // an existing item against config.A().
        PopulateComboFromOptions(comboResolution);
        SelectComboItemByTag(comboResolution, config.A());

        var comboLanguage = new ComboBox
        {
            Height = 34,
            Margin = new Thickness(0, 4, 0, 12)
        };
        // Each item gets display text and a tag, and config.b() is then matched against these
        // tags.
        AddComboItem(comboLanguage, StringTable.EW(), StringTable.JG());
        AddComboItem(comboLanguage, StringTable.aGQ(), StringTable.JI());
        AddComboItem(comboLanguage, StringTable.FO(), StringTable.Fn());
        SelectComboItemByTag(comboLanguage, config.b());

        var autoCheckBox = new CheckBox
        {
            Content = StringTable.aGq(),
            IsChecked = config.a() == StringTable.aGQ(),
            Foreground = Brushes.White,
            FontSize = 15,
            FontWeight = FontWeights.SemiBold,
            Margin = new Thickness(0, 2, 0, 24)
        };
        ButtonElementFactory.A(autoCheckBox);

        var optionCheckBox = new CheckBox
        {
            Content = StringTable.Wf(),
            IsChecked = config.C() == StringTable.aGQ(),
            Foreground = Brushes.White,
            FontSize = 15,
            FontWeight = FontWeights.SemiBold,
            Margin = new Thickness(0, 2, 0, 24)
        };
        ButtonElementFactory.A(optionCheckBox);

        content.Children.Add(CreateLabel(StringTable.aGR()));
        content.Children.Add(inputTextBox);

        content.Children.Add(CreateLabel(StringTable.aGr()));
        content.Children.Add(comboResolution);

        content.Children.Add(CreateLabel(StringTable.aGS()));
        content.Children.Add(comboLanguage);

        content.Children.Add(autoCheckBox);
        content.Children.Add(optionCheckBox);

        var actions = new System.Windows.Controls.Primitives.UniformGrid
        {
            Columns = 2
        };

        // Of the two action buttons, only okButton sets DialogResult to true. launchButton closes
        // with false, the same as the close button, so it skips saving.
        var okButton = CreateButton(StringTable.aGs(), 150, 38, Color.FromRgb(132, 0, 0));
        var launchButton = CreateButton(StringTable.aGT(), 150, 38, Color.FromRgb(104, 0, 0));
        okButton.Margin = new Thickness(24, 0, 8, 0);
        launchButton.Margin = new Thickness(8, 0, 24, 0);
        launchButton.Click += (_, _) =>
        {
            settingsWindow.DialogResult = false;
            settingsWindow.Close();
        };
        okButton.Click += (_, _) =>
        {
            settingsWindow.DialogResult = true;
            settingsWindow.Close();
        };
        actions.Children.Add(okButton);
        actions.Children.Add(launchButton);
        content.Children.Add(actions);

        settingsWindow.Content = root;
        // The controls register in the same slots as their designed twins, so OK saves them alike.
        var context = new SettingsFormState { Config = config, Dialog = settingsWindow };
        // CreateElement registers the same kinds of control with the same overloads: the text
        // input and resolution combo through A, the language combo through a, and the two check
        // boxes split between A and a.
        context.A(inputTextBox);
        context.A(comboResolution);
        context.a(comboLanguage);
        context.A(autoCheckBox);
        context.a(optionCheckBox);
        // ShowDialog returns a nullable bool. Closing the window any other way gives false, so the
        // form is applied only on an explicit true.
        if (settingsWindow.ShowDialog() == true)
            ApplySettingsToForm(context);
    }

    /// <summary>
    /// Sizes a transparent, chromeless window to the rectangle that encloses all elements, then
    /// places each element's control inside it.
    /// </summary>
    private void ShowRuntimeCanvas(LauncherConfig config)
    {
        // bounds.X and bounds.Y are subtracted from each element's position later, so the top-left
        // of the layout lands at the canvas origin.
        var bounds = ComputeBounds(elements2, designWidth, designHeight, backgroundColor, marginLeft, btn, scaleX, scaleY);

        var settingsWindow = new Window
        {
            Owner = this,
            Title = Localize(StringTable.abQ(), StringTable.aGp()),
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            ResizeMode = ResizeMode.NoResize,
            WindowStyle = WindowStyle.None,
            AllowsTransparency = true,
            SizeToContent = SizeToContent.WidthAndHeight,
            Background = Brushes.Transparent
        };

        // Rounds up so fractional bounds do not clip the last pixel. For example, a width of 639.4
        // gives a 640-wide canvas.
        var visualCanvas = new Canvas
        {
            Width = Math.Ceiling(bounds.Width),
            Height = Math.Ceiling(bounds.Height),
            ClipToBounds = false,
            Background = Brushes.Transparent
        };

        RenderOptions.SetBitmapScalingMode(visualCanvas, BitmapScalingMode.HighQuality);
        // The window has no title bar, so a press on empty canvas drags it. DragMove is valid here
        // because the left button is down while this handler runs.
        visualCanvas.MouseLeftButtonDown += (_, _) => settingsWindow.DragMove();

        var context = new SettingsFormState { Config = config, Dialog = settingsWindow };

        // Ascending ZIndex means later, higher elements paint on top. OrderBy is stable, so
        // elements with equal ZIndex keep their list order.
        foreach (var item in elements2.OrderBy(static x => x.ZIndex))
        {
            // Hidden elements, placeholder text and elements that fail the visibility check get no
            // control and no registration.
            if (item.IsHidden || IsPlaceholderText(item) || !IsElementVisible(item))
                continue;

            var visual = CreateElement(item, context);
            // A null result means the element type has no runtime control.
            if (visual is null)
                continue;

            // An element at X=120 with bounds.X=100 is placed 20 units from the left edge of the
            // canvas.
            Canvas.SetLeft(visual, item.X - bounds.X);
            Canvas.SetTop(visual, item.Y - bounds.Y);
            // Width and Height always come from the element, overriding any size the builder
            // chose.
            visual.Width = item.Width;
            visual.Height = item.Height;
            visualCanvas.Children.Add(visual);
        }

        settingsWindow.Content = visualCanvas;
        // An element that sets the result to true is the OK; only then is the form saved.
        if (settingsWindow.ShowDialog() == true)
            ApplySettingsToForm(context);
    }

    /// <summary>
    /// smooth=true selects low-quality scaling with aliased edges, and false selects high-quality
    /// scaling with unspecified edge mode.
    /// </summary>
    private static void ApplyImageRenderOptions(Visual visual, bool smooth)
    {
        RenderOptions.SetBitmapScalingMode(visual, smooth ? BitmapScalingMode.LowQuality : BitmapScalingMode.HighQuality);
        RenderOptions.SetEdgeMode(visual, smooth ? EdgeMode.Aliased : EdgeMode.Unspecified);
    }

    /// <summary>
    /// Returns null for element types it does not handle. Input, dropdown and check box controls
    /// are registered on context as they are built, so ApplySettingsToForm can read them later.
    /// </summary>
    private FrameworkElement? CreateElement(LauncherElementData item, SettingsFormState context)
    {
        if (item.Type is LauncherElementType.Image or LauncherElementType.Gif or LauncherElementType.Video)
        {
            var assetKey = ElementCategoryLookup.A(item);
            // These two asset categories always become a video control, even when the element's
            // type is Image or Gif.
            if (assetKey == StringTable.GL() || assetKey == StringTable.Gl())
            {
                return CreateVideoElement(item);
            }

            // An image with no source and no background, or a background equal to this table
            // value, becomes a transparent border with hit testing off. Clicks then reach the
            // canvas, which keeps dragging working.
            if (item.Type == LauncherElementType.Image &&
                string.IsNullOrWhiteSpace(item.ImagePath) &&
                string.IsNullOrWhiteSpace(item.EmbeddedAssetKey) &&
                (string.IsNullOrWhiteSpace(item.Background) ||
                 string.Equals(item.Background, StringTable.bR(), StringComparison.OrdinalIgnoreCase)))
            {
                return new Border
                {
                    Background = Brushes.Transparent,
                    IsHitTestVisible = false
                };
            }

            // An image with no source but some other background shows only that colour.
            // Transparent is the fallback brush passed for the parse.
            if (item.Type == LauncherElementType.Image &&
                string.IsNullOrWhiteSpace(item.ImagePath) &&
                string.IsNullOrWhiteSpace(item.EmbeddedAssetKey))
            {
                return new Border
                {
                    Background = ControlFactory.TryParseBrush(item.Background ?? StringTable.bR(), Brushes.Transparent)
                };
            }

            // Gif elements also reach this point. If no source resolves, Source is null and the
            // control shows nothing.
            return new System.Windows.Controls.Image
            {
                Stretch = Stretch.Fill,
                Source = LoadImageSource(item)
            };
        }

        if (item.Type == LauncherElementType.Text)
        {
            // A font size of zero or less falls back to 16. Text wraps within the width set later
            // by the caller.
            return new Border
            {
                Background = Brushes.Transparent,
                Child = new TextBlock
                {
                    Text = item.Text ?? string.Empty,
                    FontFamily = new FontFamily(string.IsNullOrWhiteSpace(item.FontFamily) ? StringTable.Cl() : item.FontFamily),
                    FontSize = item.FontSize <= 0 ? 16 : item.FontSize,
                    Foreground = ControlFactory.TryParseBrush(item.Foreground ?? StringTable.CL(), Brushes.White),
                    TextWrapping = TextWrapping.Wrap,
                    VerticalAlignment = VerticalAlignment.Center
                }
            };
        }

        if (item.Type == LauncherElementType.Input)
        {
            // Starts from config.B(), the same value the fixed form's text box shows. A size of
            // zero or less falls back to 14.
            var inputTextBox = new TextBox
            {
                Text = context.Config.B(),
                FontFamily = new FontFamily(string.IsNullOrWhiteSpace(item.FontFamily) ? StringTable.Cl() : item.FontFamily),
                FontSize = item.FontSize <= 0 ? 14 : item.FontSize,
                Foreground = ControlFactory.TryParseBrush(item.Foreground ?? StringTable.aGt(), Brushes.Black),
                Background = Brushes.Transparent,
                BorderBrush = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                Padding = new Thickness(8, 0, 8, 0),
                VerticalContentAlignment = VerticalAlignment.Center
            };
            ButtonElementFactory.A(inputTextBox);
            // Registered through the same overload as the fixed form's text box.
            context.A(inputTextBox);

            // Border thickness is clamped to 0–20, so 35 becomes 20. A thickness of zero or less
            // also clears the border brush, and a negative corner radius becomes 0.
            var inputBorder = new Border
            {
                Background = ButtonStyles.a(item),
                BorderBrush = item.ButtonBorderThickness <= 0 ? Brushes.Transparent : ButtonStyles.B(item),
                BorderThickness = new Thickness(Math.Clamp(item.ButtonBorderThickness, 0, 20)),
                CornerRadius = new CornerRadius(Math.Max(0, item.CornerRadius)),
                ClipToBounds = true,
                Child = inputTextBox
            };
            return inputBorder;
        }

        if (item.Type is LauncherElementType.Button or LauncherElementType.ImageButton)
        {
            // A settings button becomes a check-box group unless its kind is the dropdown kind.
            // Any button of the dropdown kind becomes a combo box.
            if (IsSettingsButton(item) && !string.Equals(item.ButtonKind, StringTable.BV(), StringComparison.OrdinalIgnoreCase))
                return CreateCheckBoxGroup(item, context);

            if (string.Equals(item.ButtonKind, StringTable.BV(), StringComparison.OrdinalIgnoreCase))
                return CreateDropdown(item, context);

            if (string.Equals(item.ButtonKind, StringTable.BX(), StringComparison.OrdinalIgnoreCase))
            {
                // Chooses which stored flag this box shows and saves. A close button maps to
                // config.C() and overload a, like optionCheckBox. Any other button maps to
                // config.a() and overload A, like autoCheckBox.
                var rc = IsCloseButton(item);
                var checkBox = new CheckBox
                {
                    Content = item.Text,
                    IsChecked = rc ? context.Config.C() == StringTable.aGQ() : context.Config.a() == StringTable.aGQ(),
                    Foreground = ControlFactory.TryParseBrush(item.Foreground ?? StringTable.CL(), Brushes.White),
                    Background = ControlFactory.TryParseBrush(item.Background ?? StringTable.bR(), Brushes.Transparent),
                    FontSize = item.FontSize <= 0 ? 14 : item.FontSize,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                ButtonElementFactory.A(checkBox);
                if (rc)
                    context.a(checkBox);
                else
                    context.A(checkBox);

                return checkBox;
            }
            var border = BuildElementBorder(item);
            var url = item.Text ?? string.Empty;
            // Either the button text or its action can mark it as accept. Setting DialogResult on
            // a modal window ends ShowDialog with that value. The tunnelling Preview event runs
            // before the bubbling MouseLeftButtonUp handlers.
            if (IsOnValue(url) || string.Equals(item.ButtonAction, StringTable.eq(), StringComparison.OrdinalIgnoreCase))
            {
                border.PreviewMouseLeftButtonUp += (_, _) => context.Dialog.DialogResult = true;
            }
            else if (IsOffValue(url) || string.Equals(item.ButtonAction, StringTable.er(), StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(item.ButtonAction, StringTable.eR(), StringComparison.OrdinalIgnoreCase))
            {
                border.PreviewMouseLeftButtonUp += (_, _) => context.Dialog.DialogResult = false;
            }
            else if (string.Equals(item.ButtonAction, StringTable.eS(), StringComparison.OrdinalIgnoreCase))
            {
                // Only minimizes the window. The dialog stays open and nothing is saved.
                border.MouseLeftButtonUp += (_, _) => context.Dialog.WindowState = WindowState.Minimized;
            }
            else if (IsSecondaryAction(item))
            {
                // Close without a DialogResult makes ShowDialog return false, so no settings are
                // applied.
                border.MouseLeftButtonUp += (_, _) => context.Dialog.Close();
            }
            // Runs for every plain button after any action handler has been attached.
            BindElementEvents(border, item);
            return border;
        }

        return null;
    }

    private FrameworkElement CreateVideoElement(LauncherElementData item)
    {
        // Resolves the path against the application base directory and the loaded project.
        var path = ResolveImageSource(item, AppContext.BaseDirectory, projectFile);
        var host = new ChromaKeyVideoControl
        {
            IsHitTestVisible = false
        };
        host.A(assumeKeyControlHost: true);
        host.A(item, path);
        host.a(isSelectionMode: false);
        // Each video host is also added to videoControls.
        videoControls.Add(host);
        return host;
    }

    /// <summary>
    /// Tries the embedded asset first and the file path second, and returns null when neither
    /// resolves. If the embedded key is not found in Assets, the file path is tried next.
    /// </summary>
    private ImageSource? LoadImageSource(LauncherElementData item)
    {
        if (!string.IsNullOrWhiteSpace(item.EmbeddedAssetKey))
        {
            if (projectFile?.Assets != null && projectFile.Assets.TryGetValue(item.EmbeddedAssetKey, out var base64))
            {
                // Invalid base64 throws FormatException here, and this method does not catch it.
                var bytes = Convert.FromBase64String(base64);
                var embeddedImage = new BitmapImage();
                embeddedImage.BeginInit();
                embeddedImage.StreamSource = new MemoryStream(bytes);
                // OnLoad decodes the whole stream during EndInit, so the image does not depend on
                // the stream afterwards. Freeze then makes the bitmap immutable.
                embeddedImage.CacheOption = BitmapCacheOption.OnLoad;
                embeddedImage.EndInit();
                embeddedImage.Freeze();
                return embeddedImage;
            }
        }

        if (!string.IsNullOrWhiteSpace(item.ImagePath) && File.Exists(item.ImagePath))
        {
            // GetFullPath turns a relative path into the absolute form this Uri constructor needs.
            return new BitmapImage(new Uri(Path.GetFullPath(item.ImagePath)));
        }

        return null;
    }

    private Border CreateDropdown(LauncherElementData item, SettingsFormState context)
    {
        // Uses the same clamping as the input border: thickness 0–20, and a non-negative corner
        // radius.
        var border = new Border
        {
            Background = ButtonStyles.a(item),
            BorderBrush = item.ButtonBorderThickness <= 0 ? Brushes.Transparent : ButtonStyles.B(item),
            BorderThickness = new Thickness(Math.Clamp(item.ButtonBorderThickness, 0, 20)),
            CornerRadius = new CornerRadius(Math.Max(0, item.CornerRadius))
        };

        var comboBox = new ComboBox
        {
            FontFamily = new FontFamily(string.IsNullOrWhiteSpace(item.FontFamily) ? StringTable.Cl() : item.FontFamily),
            FontSize = item.FontSize <= 0 ? 14 : item.FontSize,
            Foreground = ControlFactory.TryParseBrush(item.Foreground ?? StringTable.aGt(), Brushes.Black),
            Background = Brushes.Transparent,
            BorderBrush = Brushes.Transparent,
            BorderThickness = new Thickness(0),
            Margin = new Thickness(Math.Clamp(item.ButtonBorderThickness, 0, 20)),
            HorizontalContentAlignment = ToHorizontalAlignment(item.TextAlignment),
            VerticalContentAlignment = VerticalAlignment.Center
        };
        ButtonElementFactory.A(comboBox);

        // Settings buttons list languages from SelectOptions, showing Item2 and tagging Item3.
        // Other buttons split their options on '|' with trimming and drop empty parts, so "A| B
        // ||C" gives A, B and C, each used as both text and tag.
        var options = IsSettingsButton(item)
            ? LanguageTable.ParseLanguages(item.SelectOptions).Select(static option => (option.Item2, option.Item3))
            : GetSelectOptions(item)
                .Split('|', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(static option => (option, option));

        foreach (var option in options)
        {
            comboBox.Items.Add(CreateComboItem(option.Item1, option.Item2, item));
        }

        // With no options, a single item shows the element's text, tagged with the same value as
        // the first language in the fixed form.
        if (comboBox.Items.Count == 0)
        {
            comboBox.Items.Add(CreateComboItem(item.Text ?? string.Empty, StringTable.EW(), item));
        }

        // A plain element fills the resolution slot and selects config.A(). Any other element
        // fills the language slot and selects config.b().
        if (IsPlainElement(item))
        {
            context.A(comboBox);
            SelectComboItemByTag(comboBox, context.Config.A());
        }
        else
        {
            context.a(comboBox);
            // The flag is OR'd in, so once any element sets it, later elements cannot clear it.
            context.A(context.D() | IsSettingsLanguageMode(item));
            SelectComboItemByTag(comboBox, context.Config.b());
        }

        border.Child = comboBox;
        return border;
    }

    /// <summary>
    /// Each item copies the element's font and alignment, because the drop-down list does not take
    /// them from the combo's own styling.
    /// </summary>
    private static ComboBoxItem CreateComboItem(string text, string tag, LauncherElementData item)
    {
        return new ComboBoxItem
        {
            Content = text,
            Tag = tag,
            FontFamily = new FontFamily(string.IsNullOrWhiteSpace(item.FontFamily) ? StringTable.Cl() : item.FontFamily),
            FontSize = item.FontSize <= 0 ? 14 : item.FontSize,
            HorizontalContentAlignment = ToHorizontalAlignment(item.TextAlignment)
        };
    }

    private WrapPanel CreateCheckBoxGroup(
        LauncherElementData item,
        SettingsFormState context)
    {
        // In single-select mode, the first listed language starts checked instead of the stored
        // language.
        var singleSelect = IsSettingsLanguageMode(item);
        var host = new WrapPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(6, 0, 6, 0)
        };
        // Codes are compared case-insensitively and duplicates collapse. Boxes follow
        // LanguageEntries order, not the order in SelectOptions.
        var selectedValues = LanguageTable.GetDistinctCodes(item.SelectOptions).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var combos = LanguageTable.LanguageEntries
            .Where(combo => selectedValues.Contains(combo.Item3))
            .ToList();

        foreach (var combo in combos)
        {
            var checkBox = new CheckBox
            {
                Content = combo.Item2,
                Tag = combo.Item3,
                IsChecked = singleSelect
                    ? combos.Count > 0 && string.Equals(combo.Item1, combos[0].Item1, StringComparison.OrdinalIgnoreCase)
                    : string.Equals(context.Config.b(), combo.Item3, StringComparison.OrdinalIgnoreCase),
                Foreground = ControlFactory.TryParseBrush(item.Foreground ?? StringTable.CL(), Brushes.White),
                Background = ControlFactory.TryParseBrush(item.Background ?? StringTable.bR(), Brushes.Transparent),
                FontSize = item.FontSize <= 0 ? 14 : item.FontSize,
                Margin = new Thickness(0, 0, 10, 4),
                VerticalContentAlignment = VerticalAlignment.Center
            };
            ButtonElementFactory.A(checkBox);
            // Checking one box unchecks its siblings, so at most one stays checked in either mode.
            // Unchecking the checked box leaves none checked.
            checkBox.Checked += (_, _) =>
            {
                foreach (var other in host.Children.OfType<CheckBox>())
                {
                    if (!ReferenceEquals(other, checkBox))
                        other.IsChecked = false;
                }
            };
            host.Children.Add(checkBox);
        }

        // The whole panel is registered rather than each box, and the single-select flag is OR'd
        // into the shared flag.
        context.A(host);
        context.A(context.D() | singleSelect);
        return host;
    }
}
