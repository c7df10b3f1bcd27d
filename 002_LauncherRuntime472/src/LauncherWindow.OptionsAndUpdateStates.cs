/*
 * Builds WPF control templates in code for a borderless combo box and a custom-drawn checkbox,
 * stores launcher options as key:value lines in a file next to the application, and sets the
 * visibility and enabled state of runtime canvas buttons. Most button decisions come from three
 * update flags (_isGameUpdateRunning, _launcherUpdateRequired, _gameUpdateRequired), the
 * configured update flow mode, and the results of server online probes.
 * ApplyUpdateAwareButtonStates is the main pass. It walks _canvas and combines the update
 * visibility rule, group state, placement of the overlay button over the start button, and the
 * server, update and start-workflow visual states. Server probes run as one async TCP connect per
 * server, and update-state evaluation runs on the thread pool. Both stamp their work with a
 * version counter so that results from an older round are dropped.
 */
using System;
using LauncherEditor;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using DrawingImage = System.Drawing.Image;
using DrawingPoint = System.Drawing.Point;
using Path = System.Windows.Shapes.Path;

namespace LauncherRuntime472
{
    public partial class LauncherWindow : Window
    {
        /// <summary>
        /// The closed face has no background or border: a ToggleButton holds the selected item and
        /// an arrow, and a Popup holds the item list. Both are tied to the combo's IsDropDownOpen.
        /// PART_Popup is the name ComboBox looks up for its dropdown popup.
        /// </summary>
        private static ControlTemplate CreateTransparentComboTemplate()
        {
            ControlTemplate template = new ControlTemplate(typeof(ComboBox));
            FrameworkElementFactory root = new FrameworkElementFactory(typeof(Grid));

            FrameworkElementFactory toggle = new FrameworkElementFactory(typeof(ToggleButton));
            toggle.Name = "PART_ToggleButton";
            toggle.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            toggle.SetValue(Control.BorderBrushProperty, Brushes.Transparent);
            toggle.SetValue(Control.BorderThicknessProperty, new Thickness(0));
            toggle.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
            // The binding is two-way so that a click on the toggle opens the dropdown, and the
            // combo closing itself (for example after a selection) unchecks the toggle again.
            toggle.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsDropDownOpen")
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Mode = BindingMode.TwoWay
            });

            FrameworkElementFactory chrome = new FrameworkElementFactory(typeof(Border));
            chrome.SetValue(Border.BackgroundProperty, Brushes.Transparent);
            chrome.SetValue(Border.BorderBrushProperty, Brushes.Transparent);
            chrome.SetValue(Border.BorderThicknessProperty, new Thickness(0));
            chrome.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            chrome.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);

            FrameworkElementFactory content = new FrameworkElementFactory(typeof(Grid));
            content.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);

            FrameworkElementFactory presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.Name = "ContentSite";
            // SelectionBoxItem and SelectionBoxItemTemplate are the ComboBox properties that carry
            // what the closed box should display for the current selection.
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding("SelectionBoxItem")
            {
                RelativeSource = RelativeSource.TemplatedParent
            });
            presenter.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding("SelectionBoxItemTemplate")
            {
                RelativeSource = RelativeSource.TemplatedParent
            });
            presenter.SetBinding(ContentPresenter.ContentTemplateSelectorProperty, new Binding("ItemTemplateSelector")
            {
                RelativeSource = RelativeSource.TemplatedParent
            });
            // A right margin of 22 keeps the text clear of the arrow, which is 8 wide plus an 8
            // right margin (16), leaving 6 of gap. This matches the 6 of padding on the left.
            presenter.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 0, 22, 0));
            presenter.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            // In WPF a NaN Width means Auto, so the presenter sizes to its content.
            presenter.SetValue(FrameworkElement.WidthProperty, double.NaN);
            presenter.SetBinding(FrameworkElement.HorizontalAlignmentProperty, new Binding("HorizontalContentAlignment")
            {
                RelativeSource = RelativeSource.TemplatedParent
            });
            presenter.SetValue(ContentPresenter.RecognizesAccessKeyProperty, true);
            presenter.SetValue(UIElement.SnapsToDevicePixelsProperty, true);
            content.AppendChild(presenter);

            FrameworkElementFactory arrow = new FrameworkElementFactory(typeof(Path));
            // A closed downward triangle 8 wide and 4 high, matching the fixed Width and Height
            // set below.
            arrow.SetValue(Path.DataProperty, Geometry.Parse("M 0 0 L 4 4 L 8 0 Z"));
            arrow.SetValue(Shape.FillProperty, Brushes.Gray);
            arrow.SetValue(FrameworkElement.WidthProperty, 8.0);
            arrow.SetValue(FrameworkElement.HeightProperty, 4.0);
            arrow.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
            arrow.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            arrow.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 8, 0));
            content.AppendChild(arrow);

            chrome.AppendChild(content);
            toggle.AppendChild(chrome);
            root.AppendChild(toggle);

            FrameworkElementFactory popup = new FrameworkElementFactory(typeof(Popup));
            popup.Name = "PART_Popup";
            popup.SetValue(Popup.AllowsTransparencyProperty, true);
            popup.SetValue(Popup.PlacementProperty, PlacementMode.Bottom);
            popup.SetValue(Popup.PopupAnimationProperty, PopupAnimation.None);
            // This binding is one-way (the default for IsOpen), so the popup only follows
            // IsDropDownOpen; the toggle's two-way binding is what changes it.
            popup.SetBinding(Popup.IsOpenProperty, new Binding("IsDropDownOpen")
            {
                RelativeSource = RelativeSource.TemplatedParent
            });

            FrameworkElementFactory popupChrome = new FrameworkElementFactory(typeof(Border));
            popupChrome.SetValue(Border.BackgroundProperty, Brushes.White);
            popupChrome.SetValue(Border.BorderBrushProperty, new SolidColorBrush(Color.FromRgb(90, 100, 112)));
            popupChrome.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            // Binding both Width and MinWidth to the combo's ActualWidth makes the dropdown
            // exactly as wide as the closed box.
            popupChrome.SetBinding(FrameworkElement.WidthProperty, new Binding("ActualWidth")
            {
                RelativeSource = RelativeSource.TemplatedParent
            });
            popupChrome.SetBinding(FrameworkElement.MinWidthProperty, new Binding("ActualWidth")
            {
                RelativeSource = RelativeSource.TemplatedParent
            });

            FrameworkElementFactory scrollViewer = new FrameworkElementFactory(typeof(ScrollViewer));
            scrollViewer.SetBinding(FrameworkElement.WidthProperty, new Binding("ActualWidth")
            {
                RelativeSource = RelativeSource.TemplatedParent
            });
            // Logical scrolling lets the items panel scroll item by item when that panel supports
            // it.
            scrollViewer.SetValue(ScrollViewer.CanContentScrollProperty, true);

            // ItemsPresenter marks where the ComboBox puts its ItemsPanel and generated items.
            FrameworkElementFactory items = new FrameworkElementFactory(typeof(ItemsPresenter));
            scrollViewer.AppendChild(items);
            popupChrome.AppendChild(scrollViewer);
            popup.AppendChild(popupChrome);
            root.AppendChild(popup);

            template.VisualTree = root;
            return template;
        }

        /// <summary>
        /// Replaces the whole template, discarding any template the checkbox had before. Each call
        /// builds a fresh template object.
        /// </summary>
        private static void ApplyVisibleCheckBoxChrome(CheckBox checkBox)
        {
            checkBox.Template = CreateVisibleCheckBoxTemplate();
        }

        /// <summary>
        /// Draws a 13x13 bordered box with a hidden check path, followed by the content. The
        /// triggers target the elements by the names "CheckMark" and "CheckBoxGlyph", so renaming
        /// either factory silently breaks them. Only IsChecked == true shows the mark, so false and
        /// the indeterminate null state both render an empty box.
        /// </summary>
        private static ControlTemplate CreateVisibleCheckBoxTemplate()
        {
            ControlTemplate template = new ControlTemplate(typeof(CheckBox));
            FrameworkElementFactory root = new FrameworkElementFactory(typeof(StackPanel));
            root.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            root.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);

            FrameworkElementFactory glyph = new FrameworkElementFactory(typeof(Border));
            glyph.Name = "CheckBoxGlyph";
            glyph.SetValue(FrameworkElement.WidthProperty, 13.0);
            glyph.SetValue(FrameworkElement.HeightProperty, 13.0);
            glyph.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 6, 0));
            glyph.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            glyph.SetValue(Border.BackgroundProperty, Brushes.Transparent);
            glyph.SetValue(Border.BorderBrushProperty, new SolidColorBrush(Color.FromRgb(115, 125, 135)));
            glyph.SetValue(Border.BorderThicknessProperty, new Thickness(1));

            FrameworkElementFactory check = new FrameworkElementFactory(typeof(Path));
            check.Name = "CheckMark";
            check.SetValue(Path.DataProperty, Geometry.Parse("M 2 6 L 5 9 L 11 2"));
            check.SetValue(Shape.StrokeProperty, Brushes.White);
            check.SetValue(Shape.StrokeThicknessProperty, 1.7);
            check.SetValue(Shape.StrokeStartLineCapProperty, PenLineCap.Round);
            check.SetValue(Shape.StrokeEndLineCapProperty, PenLineCap.Round);
            check.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
            glyph.AppendChild(check);

            FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetBinding(ContentPresenter.ContentProperty, new Binding("Content")
            {
                RelativeSource = RelativeSource.TemplatedParent
            });
            content.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding("ContentTemplate")
            {
                RelativeSource = RelativeSource.TemplatedParent
            });
            content.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);

            root.AppendChild(glyph);
            root.AppendChild(content);
            template.VisualTree = root;

            // On a checked box, reveals the mark and sets the glyph's fill and border brushes.
            Trigger selected = new Trigger { Property = ToggleButton.IsCheckedProperty, Value = true };
            selected.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Visible, "CheckMark"));
            selected.Setters.Add(new Setter(Border.BackgroundProperty, new SolidColorBrush(Color.FromRgb(14, 139, 216)), "CheckBoxGlyph"));
            selected.Setters.Add(new Setter(Border.BorderBrushProperty, new SolidColorBrush(Color.FromRgb(120, 205, 255)), "CheckBoxGlyph"));
            template.Triggers.Add(selected);

            // Both triggers set the glyph's BorderBrush, and the later trigger in the collection
            // wins. A hovered checked box therefore shows the hover border rather than the checked
            // one.
            Trigger hover = new Trigger { Property = UIElement.IsMouseOverProperty, Value = true };
            hover.Setters.Add(new Setter(Border.BorderBrushProperty, new SolidColorBrush(Color.FromRgb(160, 185, 205)), "CheckBoxGlyph"));
            template.Triggers.Add(hover);

            return template;
        }

        /// <summary>
        /// A missing file returns the defaults from the LauncherOptionState constructor. Lines
        /// without a colon and unknown keys are skipped. A duplicate key keeps its last value, and
        /// both "Hidegame" and "HideGame" fill HideGameToTray.
        /// </summary>
        private static LauncherOptionState ReadLauncherOptions()
        {
            LauncherOptionState state = new LauncherOptionState();
            string path = GetLauncherOptionPath();
            if (!File.Exists(path)) return state;

            string[] lines = File.ReadAllLines(path);
            foreach (string raw in lines)
            {
                // Only the first colon splits the line, so values may contain colons: "ID:a:b"
                // gives key "ID" and value "a:b".
                int index = raw.IndexOf(':');
                if (index < 0) continue;
                string key = raw.Substring(0, index).Trim();
                string value = raw.Substring(index + 1).Trim();

                switch (key)
                {
                    case "DevModeIndex": state.DevModeIndex = value; break;
                    case "WindowMode": state.WindowMode = value; break;
                    case "ID": state.Id = value; break;
                    case "Lang": state.Lang = value; break;
                    case "FPS": state.Fps60 = value; break;
                    case "Hidegame":
                    case "HideGame": state.HideGameToTray = value; break;
                    case "Camera3D": state.Camera3D = value; break;
                    case "DesktopShortcutPromptSuppressed":
                        // Anything other than exactly "1" becomes "0", so "true" or " 1x" reads
                        // back as "0". Surrounding spaces are already trimmed, so " 1 " counts as
                        // "1".
                        state.DesktopShortcutPromptSuppressed = value == "1" ? "1" : "0";
                        break;
                    case "Ver": state.Version = value; break;
                }
            }

            return state;
        }

        /// <summary>
        /// Overwrites the file with all nine keys in a fixed order. The hide option is written with
        /// the "Hidegame" spelling, which ReadLauncherOptions accepts. A null field concatenates to
        /// "Key:" and reads back as an empty string, not null.
        /// </summary>
        private static void SaveLauncherOptions(LauncherOptionState state)
        {
            string path = GetLauncherOptionPath();
            string[] lines =
            {
                "DevModeIndex:" + state.DevModeIndex,
                "WindowMode:" + state.WindowMode,
                "ID:" + state.Id,
                "Lang:" + state.Lang,
                "FPS:" + state.Fps60,
                "Hidegame:" + state.HideGameToTray,
                "Camera3D:" + state.Camera3D,
                "DesktopShortcutPromptSuppressed:" + state.DesktopShortcutPromptSuppressed,
                "Ver:" + state.Version
            };

            // Encoding.UTF8 writes a byte-order mark. File.ReadAllLines detects and strips it, so
            // the first key, "DevModeIndex", still matches when the file is read back.
            File.WriteAllLines(path, lines, Encoding.UTF8);
        }

        /// <summary>
        /// The file lives in AppContext.BaseDirectory, the application's base folder, and is shared
        /// by every user who runs from that folder.
        /// </summary>
        private static string GetLauncherOptionPath()
        {
            return System.IO.Path.Combine(AppContext.BaseDirectory, "LauncherOption.if");
        }

        /// <summary>
        /// Modes are compared case-insensitively. A null item, an empty mode and any unrecognised
        /// mode (such as "Always") count as visible. Example: "HideWhenUpdateRequired" with
        /// _gameUpdateRequired set returns false. "ShowWithStartButton" only gates Update-role
        /// buttons; other roles with that mode always show.
        /// </summary>
        private bool IsVisibleByUpdateRule(ElementData item)
        {
            if (item == null) return true;
            if (string.Equals(item.UpdateVisibilityMode, "AlwaysHidden", StringComparison.OrdinalIgnoreCase)) return false;
            if (string.Equals(item.UpdateVisibilityMode, "ShowWithStartButton", StringComparison.OrdinalIgnoreCase))
            {
                if (string.Equals(item.ButtonRole, "Update", StringComparison.OrdinalIgnoreCase))
                {
                    return IsUpdateButtonVisible(item);
                }

                return true;
            }

            if (string.Equals(item.UpdateVisibilityMode, "OnlyWhenUpdateRequired", StringComparison.OrdinalIgnoreCase))
                return IsUpdateButtonVisible(item);

            if (string.Equals(item.UpdateVisibilityMode, "HideWhenUpdateRequired", StringComparison.OrdinalIgnoreCase))
                return !_isGameUpdateRunning && !_gameUpdateRequired;

            return true;
        }

        /// <summary>
        /// Only a start-game button, matched by action or by role, can be blocked, and only when
        /// ShouldRequireManualUpdateBeforeStart is true. It is then blocked while an update runs or
        /// is required. It is also blocked when a manual-flow "Always" update button exists and the
        /// manual update step has not yet been completed in this session.
        /// </summary>
        private bool ShouldBlockForUpdate(ElementData item)
        {
            if (item == null) return false;
            if (!string.Equals(item.ButtonAction, "StartGame", StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(item.ButtonRole, "Start", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (!ShouldRequireManualUpdateBeforeStart())
            {
                return false;
            }

            return _isGameUpdateRunning ||
                   _launcherUpdateRequired ||
                   _gameUpdateRequired ||
                   (HasAlwaysVisibleManualUpdateButton() && !_hasCompletedManualUpdateStepInSession);
        }

        /// <summary>
        /// A non-Update item counts as visible while any update flag is set. An Update-role item
        /// stays hidden while a server must still be selected. It also stays hidden in the
        /// auto-start flows when it is an overlay ("ShowWithStartButton") button. Otherwise it
        /// follows the three update flags.
        /// </summary>
        private bool IsUpdateButtonVisible(ElementData item)
        {
            if (item == null) return false;

            if (!string.Equals(item.ButtonRole, "Update", StringComparison.OrdinalIgnoreCase))
            {
                return _isGameUpdateRunning || _launcherUpdateRequired || _gameUpdateRequired;
            }

            if (ShouldRequireSelectedServerBeforeUpdate())
            {
                return false;
            }

            if (IsAutoUpdateStartFlow() &&
                string.Equals(item.UpdateVisibilityMode, "ShowWithStartButton", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (_isGameUpdateRunning) return true;
            if (_launcherUpdateRequired) return true;
            return _gameUpdateRequired;
        }

        private bool HasAlwaysVisibleManualUpdateButton()
        {
            // This check only applies in the manual update flow; in any other flow, or without
            // project elements, it returns false.
            if (!IsManualUpdateFlow() || _project == null || _project.Elements == null)
            {
                return false;
            }

            return _project.Elements.Any(delegate(ElementData item)
            {
                // A blank UpdateVisibilityMode is treated as "Always", so an Update button with no
                // mode set counts here.
                return item != null && !item.IsHidden &&
                       string.Equals(item.ButtonRole, "Update", StringComparison.OrdinalIgnoreCase) &&
                       string.Equals(string.IsNullOrWhiteSpace(item.UpdateVisibilityMode) ? "Always" : item.UpdateVisibilityMode, "Always", StringComparison.OrdinalIgnoreCase);
            });
        }

        /// <summary>
        /// "SinglePlayNow" and "MultiSelectServerPlay" are the two flow modes treated as automatic
        /// update-then-start flows.
        /// </summary>
        private bool IsAutoUpdateStartFlow()
        {
            return string.Equals(GetUpdateFlowMode(), "SinglePlayNow", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(GetUpdateFlowMode(), "MultiSelectServerPlay", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// With no server selected, this returns the project's own config object, shared and
        /// possibly null. With a selection, it builds a new config narrowed to that server. The
        /// server's list URL and files path replace the project-level ones, UpdateServers holds
        /// only that server, and every other setting is copied from the project config.
        /// </summary>
        private UpdateConfigData GetActiveUpdateConfig()
        {
            if (_project == null || _project.UpdateConfig == null || !HasSelectedUpdateServer())
            {
                return _project != null ? _project.UpdateConfig : null;
            }

            // The index is used directly, so HasSelectedUpdateServer must ensure it lies within
            // the effective server list.
            UpdateServerConfig selected = _project.UpdateConfig.GetEffectiveUpdateServers()[_selectedUpdateServerIndex];
            return new UpdateConfigData
            {
                Md5FileListUrl = selected.Md5FileListUrl,
                UpdateFilesPath = selected.UpdateFilesPath,
                UpdateServers = new List<UpdateServerConfig> { selected },
                UpdateVersions = _project.UpdateConfig.UpdateVersions,
                UpdateVersionInfos = _project.UpdateConfig.UpdateVersionInfos,
                EnableVersionedUpdate = _project.UpdateConfig.EnableVersionedUpdate,
                LauncherExeUploadPath = _project.UpdateConfig.LauncherExeUploadPath,
                MuExePath = _project.UpdateConfig.MuExePath,
                UpdateManifestEncryptionKey = _project.UpdateConfig.UpdateManifestEncryptionKey,
                UpdateManifestEncryptionIv = _project.UpdateConfig.UpdateManifestEncryptionIv,
                // Only the list the editor signed is held to the signature.
                ManifestSignature = _project.UpdateConfig.SignatureForList(selected.Md5FileListUrl),
                CreateDesktopShortcut = _project.UpdateConfig.CreateDesktopShortcut,
                DesktopShortcutName = _project.UpdateConfig.DesktopShortcutName,
                DesktopShortcutPromptMessage = _project.UpdateConfig.DesktopShortcutPromptMessage,
                DesktopShortcutDontAskAgainText = _project.UpdateConfig.DesktopShortcutDontAskAgainText,
                DesktopShortcutYesButtonText = _project.UpdateConfig.DesktopShortcutYesButtonText,
                DesktopShortcutNoButtonText = _project.UpdateConfig.DesktopShortcutNoButtonText,
                StartWithWindows = _project.UpdateConfig.StartWithWindows,
                RunGameOnlyOnce = _project.UpdateConfig.RunGameOnlyOnce,
                HideToTaskbarWithF12 = _project.UpdateConfig.HideToTaskbarWithF12,
                ShowOnlineServers = _project.UpdateConfig.ShowOnlineServers,
                AllowRegister = _project.UpdateConfig.AllowRegister,
                CloseLauncherAfterStart = _project.UpdateConfig.CloseLauncherAfterStart,
                AllowMultipleLaunchers = _project.UpdateConfig.AllowMultipleLaunchers,
                LimitMainExeInstances = _project.UpdateConfig.LimitMainExeInstances,
                MaxLauncherInstances = _project.UpdateConfig.MaxLauncherInstances,
                MainExeLimitMessage = _project.UpdateConfig.MainExeLimitMessage,
                UpdateFlowMode = _project.UpdateConfig.UpdateFlowMode,
                ShowUpdateButtonWithStartButton = _project.UpdateConfig.ShowUpdateButtonWithStartButton,
                SelectServerRequiredMessage = _project.UpdateConfig.SelectServerRequiredMessage,
                IgnoreWindowsDpiConfiguration = _project.UpdateConfig.IgnoreWindowsDpiConfiguration
            };
        }

        /// <summary>
        /// The start button's bounds and the overlay check are computed once before the loop, so
        /// every child sees the same values whatever its canvas order. Only Button and ButtonGroup
        /// children are touched.
        /// </summary>
        private void ApplyUpdateAwareButtonStates()
        {
            Rect? startButtonBounds = FindStartButtonRuntimeBounds();
            bool hasGameUpdateState = _isGameUpdateRunning || _launcherUpdateRequired || _gameUpdateRequired;
            // True when an Update overlay button would be visible. The loop then uses this to hide
            // the start button so the overlay sits in its place.
            bool hasUpdateOverlayWhileGameUpdating = _canvas.Children.OfType<FrameworkElement>()
                .Select(delegate(FrameworkElement element) { return element.Tag as ElementData; })
                .Any(delegate(ElementData item) { return item != null && IsUpdateOverlayButton(item) && IsUpdateButtonVisible(item); });

            foreach (UIElement child in _canvas.Children)
            {
                FrameworkElement element = child as FrameworkElement;
                if (element == null) continue;

                ElementData item = element.Tag as ElementData;
                if (item == null) continue;
                if (!string.Equals(item.Type, "Button", StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(item.Type, "ButtonGroup", StringComparison.OrdinalIgnoreCase)) continue;

                // An element is shown only if both the update rule and its group state allow it.
                bool visible = IsVisibleByUpdateRule(item) && ElementGroupStates.IsShown(item, _groupStates);
                element.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                // The overlay copies the start button's rectangle. ApplyOverlayBounds also writes
                // the rectangle into the ElementData, so the model matches the screen.
                if (visible && IsUpdateOverlayButton(item) && startButtonBounds.HasValue)
                {
                    ApplyOverlayBounds(element, item, startButtonBounds.Value);
                }

                // Example: update required and an overlay Update button visible means the start
                // button collapses, leaving only the overlay at its position.
                if (hasUpdateOverlayWhileGameUpdating && hasGameUpdateState && IsStartGameButton(item))
                {
                    element.Visibility = Visibility.Collapsed;
                    visible = false;
                }

                // Order matters. ApplyServerOnlineVisualState resets IsEnabled and Opacity on
                // non-server buttons, and the next two calls only ever disable or dim. Running the
                // reset last would undo them.
                ApplyServerOnlineVisualState(element, item);
                ApplyUpdateRunningVisualState(element, item);
                ApplyStartGameWorkflowVisualState(element, item);
                // Visible Update-role buttons get a Z-index of 1000, so an overlay drawn at the
                // start button's position stays on top of it.
                Panel.SetZIndex(element, visible && item != null &&
                    string.Equals(item.ButtonRole, "Update", StringComparison.OrdinalIgnoreCase) ? 1000 : 0);
            }
        }

        /// <summary>
        /// While an update runs, Update-role buttons are disabled and dimmed to 0.65; otherwise
        /// they are fully restored.
        /// </summary>
        private void ApplyUpdateRunningVisualState(FrameworkElement element, ElementData item)
        {
            if (!string.Equals(item.ButtonRole, "Update", StringComparison.OrdinalIgnoreCase)) return;

            element.IsEnabled = !_isGameUpdateRunning;
            element.Opacity = _isGameUpdateRunning ? 0.65 : 1.0;
        }

        private static bool IsUpdateOverlayButton(ElementData item)
        {
            return item != null &&
                   string.Equals(item.ButtonRole, "Update", StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(item.UpdateVisibilityMode, "ShowWithStartButton", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the first start-game child in canvas order. It reads the assigned Width and
        /// Height, not ActualWidth and ActualHeight, so the rectangle reflects explicitly set
        /// sizes.
        /// </summary>
        private Rect? FindStartButtonRuntimeBounds()
        {
            foreach (UIElement child in _canvas.Children)
            {
                FrameworkElement element = child as FrameworkElement;
                if (element == null) continue;

                ElementData item = element.Tag as ElementData;
                if (item == null || !IsStartGameButton(item)) continue;

                return new Rect(Canvas.GetLeft(element), Canvas.GetTop(element), element.Width, element.Height);
            }

            return null;
        }

        /// <summary>
        /// Moves and resizes both the element and its ElementData so they stay in sync.
        /// </summary>
        private static void ApplyOverlayBounds(FrameworkElement element, ElementData item, Rect bounds)
        {
            Canvas.SetLeft(element, bounds.X);
            Canvas.SetTop(element, bounds.Y);
            element.Width = bounds.Width;
            element.Height = bounds.Height;
            item.X = bounds.X;
            item.Y = bounds.Y;
            item.Width = bounds.Width;
            item.Height = bounds.Height;
        }

        /// <summary>
        /// This only disables, never re-enables. Re-enabling relies on ApplyServerOnlineVisualState
        /// having set IsEnabled and Opacity back earlier in the same pass.
        /// </summary>
        private void ApplyStartGameWorkflowVisualState(FrameworkElement element, ElementData item)
        {
            if (!IsStartGameButton(item)) return;
            if (!(_isStartGameWorkflowRunning || IsStartGameCooldownActive())) return;

            element.IsEnabled = false;
            element.Opacity = 0.65;
        }

        /// <summary>
        /// For non-server buttons, or when online display is off, it just resets the element to
        /// enabled at full opacity.
        /// </summary>
        private void ApplyServerOnlineVisualState(FrameworkElement element, ElementData item)
        {
            if (!IsServerSelectionButton(item) || _project == null || _project.UpdateConfig == null || !_project.UpdateConfig.ShowOnlineServers)
            {
                element.Opacity = 1.0;
                element.IsEnabled = true;
                return;
            }

            // A negative ButtonServerIndex is clamped to 0, so it reads the first server's state.
            int index = Math.Max(0, item.ButtonServerIndex);
            bool online;
            // With no probe result yet, the server button stays collapsed and disabled until its
            // result arrives.
            if (!_serverOnlineStates.TryGetValue(index, out online))
            {
                element.Opacity = 1.0;
                element.IsEnabled = false;
                element.Visibility = Visibility.Collapsed;
                return;
            }

            element.Opacity = 1.0;
            element.IsEnabled = online;
            // An offline server's button collapses. An online one keeps whatever visibility the
            // update rule and group state gave it.
            element.Visibility = online ? element.Visibility : Visibility.Collapsed;
        }

        private static bool IsServerSelectionButton(ElementData item)
        {
            return item != null &&
                   (string.Equals(item.ButtonAction, "SelectServer", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(item.ButtonRole, "SelectServer", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// When online display is off, it stops the timer, clears all states and reapplies the
        /// buttons. Otherwise the timer is stopped so it cannot fire mid-round, and the version is
        /// bumped to invalidate older probes. Entries for indexes beyond the current list are
        /// removed; for example, shrinking from 5 servers to 3 removes keys 3 and 4. Old results
        /// for valid indexes stay until new ones arrive.
        /// </summary>
        private void RefreshServerOnlineStatesAsync()
        {
            if (_project == null || _project.UpdateConfig == null || !_project.UpdateConfig.ShowOnlineServers)
            {
                _serverOnlineTimer.Stop();
                _serverOnlineStates.Clear();
                ApplyUpdateAwareButtonStates();
                return;
            }

            _serverOnlineTimer.Stop();
            List<UpdateServerConfig> servers = _project.UpdateConfig.GetEffectiveUpdateServers();
            int version = ++_serverOnlineCheckVersion;
            HashSet<int> validIndexes = new HashSet<int>(Enumerable.Range(0, servers.Count));
            // ToList copies the stale keys first, because removing from a Dictionary while
            // enumerating its Keys throws.
            foreach (int staleIndex in _serverOnlineStates.Keys.Where(delegate(int index) { return !validIndexes.Contains(index); }).ToList())
            {
                _serverOnlineStates.Remove(staleIndex);
            }
            ApplyUpdateAwareButtonStates();

            for (int i = 0; i < servers.Count; i++)
            {
                RefreshSingleServerOnlineStateAsync(version, i, servers[i]);
            }
        }

        /// <summary>
        /// Declared async void and started without waiting, so all probes run at once. The await
        /// resumes on the caller's synchronization context, so when it starts from the UI thread,
        /// the dictionary and button updates run there.
        /// </summary>
        private async void RefreshSingleServerOnlineStateAsync(int version, int index, UpdateServerConfig server)
        {
            bool online = await IsServerOnlineAsync(server);
            // Drops the result if a newer refresh round has started since this probe began.
            if (version != _serverOnlineCheckVersion) return;

            _serverOnlineStates[index] = online;
            // Logs the probe outcome together with the index, address, port and result.
            LauncherLogService.Info("Kiem tra server online index=" + index + ", ip='" + server.ServerIp + "', port=" + server.ServerPort + ", online=" + online + ".");
            ApplyUpdateAwareButtonStates();
            // The timer restarts only once the dictionary holds an entry for every configured
            // server, which schedules the next round.
            if (_project != null && _project.UpdateConfig != null &&
                _serverOnlineStates.Count >= _project.UpdateConfig.GetEffectiveUpdateServers().Count)
            {
                _serverOnlineTimer.Start();
            }
        }

        /// <summary>
        /// Returns false without touching the network for a null server, a blank IP or a
        /// non-positive port. Any exception also yields false, so callers never see a failure.
        /// </summary>
        private static async Task<bool> IsServerOnlineAsync(UpdateServerConfig server)
        {
            if (server == null || string.IsNullOrWhiteSpace(server.ServerIp) || server.ServerPort <= 0)
            {
                return false;
            }

            try
            {
                using (System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient())
                {
                    Task connectTask = client.ConnectAsync(server.ServerIp.Trim(), server.ServerPort);
                    // The connect attempt races a 1500 ms delay. If the delay wins, this returns
                    // false and the using block disposes the client, abandoning the pending
                    // connect.
                    Task timeoutTask = Task.Delay(1500);
                    Task first = await Task.WhenAny(connectTask, timeoutTask);
                    if (first != connectTask) return false;

                    // Awaiting the finished connect task rethrows its failure, such as a refused
                    // connection, which the catch turns into offline.
                    await connectTask;
                    return client.Connected;
                }
            }
            catch
            {
                return false;
            }
        }

        private void QueueRefreshUpdateState()
        {
            // Starts the refresh without awaiting it; the returned Task is discarded.
            RefreshUpdateStateAsync();
        }

        /// <summary>
        /// Interlocked.Increment gives each call a unique version. EvaluateUpdateStateCore runs on
        /// the thread pool, and its result is applied only if no newer refresh started meanwhile.
        /// Example: if call 1 finishes after call 2 began, call 1's result is discarded, even while
        /// call 2 is still running.
        /// </summary>
        private async Task RefreshUpdateStateAsync()
        {
            int version = Interlocked.Increment(ref _updateStateRefreshVersion);
            LauncherLogService.Info("Dang refresh trang thai update tren background. Version=" + version + ".");

            var result = await Task.Run(delegate
            {
                return EvaluateUpdateStateCore();
            });

            // VolatileRead reads the current counter rather than a cached value, because other
            // calls may have incremented it on other threads.
            if (version != Thread.VolatileRead(ref _updateStateRefreshVersion))
            {
                LauncherLogService.Info("Bo qua ket qua refresh update cu. Version=" + version + ".");
                return;
            }

            ApplyUpdateStateResult(result);
            LauncherLogService.Info("Refresh update xong. Version=" + version +
                ", LauncherUpdateRequired=" + _launcherUpdateRequired +
                ", GameUpdateRequired=" + _gameUpdateRequired + ".");
        }
    }
}
