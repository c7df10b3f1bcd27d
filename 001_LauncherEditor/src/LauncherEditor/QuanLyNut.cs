/*
 * Builds the WPF property panels that create and edit button-like launcher elements: an "add"
 * panel that edits a draft and adds a copy of it, and several edit panels for the element selected
 * on the canvas. Each panel is filled by a local build function, and that function runs again
 * whenever a choice changes which controls apply. The shared _isBuildingPanel flag stays true
 * while controls are created and filled, and every change handler returns early while it is set,
 * so values assigned during construction are never written back. Edit panels first go through
 * TryBuildEditPanel, which normalizes the element's data and builds the shared editor control set;
 * an Add...Panel method then places some of those controls. _activePanelKind records the last edit
 * panel shown, so RefreshActivePanel can rebuild it when the shared editor asks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LauncherEditor;

/// <summary>
/// One instance serves one window. The constructor creates every sub-builder once, and the Show
/// methods reuse them for each call.
/// </summary>
public sealed class QuanLyNut
{
    /// <summary>
    /// Supplies the tool panel to fill, localized strings through GetAppSettings().T with the
    /// current language, the current selection, and the calls that add or place elements.
    /// </summary>
    private readonly MainWindow _window;
    /// <summary>
    /// Role logic shared with the list builder and the edit-panel builder: role normalization, role
    /// defaults, and the role-specific control list.
    /// </summary>
    private readonly BoXuLyVaiTroNut _boXuLyVaiTro;
    /// <summary>
    /// Factory for combo boxes, live text boxes and numeric boxes, and the reader for a combo box's
    /// selected value. Every panel uses it, so all of them read selections the same way.
    /// </summary>
    private readonly CongCuDieuKhienNut _congCu;
    private readonly TrinhTaoPanelDanhSachNut _trinhTaoDanhSachNut;
    private readonly TrinhTaoPanelAnhNut _trinhTaoPanelAnhNut;
    private readonly ButtonTextPanel _buttonTextPanel;
    private readonly ButtonSettingsPanel _buttonSettingsPanel;
    private readonly ButtonEffectPanel _buttonEffectPanel;
    private readonly ButtonEditPanel _buttonEditPanel;
    private readonly ButtonCustomizePanel _buttonCustomizePanel;
    private readonly ButtonLayoutPanel _buttonLayoutPanel;
    /// <summary>
    /// Set at the start of each public Show...Panel method, before the element is checked, and read
    /// only by RefreshActivePanel to pick which panel to rebuild. None means no edit panel has been
    /// shown, and refresh then does nothing.
    /// </summary>
    private ButtonPanelKind _activePanelKind = ButtonPanelKind.None;
    /// <summary>
    /// True while controls are being created or repopulated. Builders get it as the lambda () =&gt;
    /// _isBuildingPanel rather than as a value, so they always read the current state. Code that
    /// sets it true must clear it when the panel is complete.
    /// </summary>
    private bool _isBuildingPanel;

    public QuanLyNut(MainWindow window)
    {
        _window = window;
        _boXuLyVaiTro = new BoXuLyVaiTroNut(window);
        _congCu = new CongCuDieuKhienNut();
        _trinhTaoDanhSachNut = new TrinhTaoPanelDanhSachNut(window, _boXuLyVaiTro);
        // The image-state builder and the edit builder get the same flag lambda, so their handlers
        // are also silent while this class is building.
        _trinhTaoPanelAnhNut = new TrinhTaoPanelAnhNut(window, _congCu, () => _isBuildingPanel);
        _buttonTextPanel = new ButtonTextPanel(window);
        _buttonSettingsPanel = new ButtonSettingsPanel(window);
        _buttonEffectPanel = new ButtonEffectPanel(window);
        _buttonEditPanel = new ButtonEditPanel(window, _congCu, () => _isBuildingPanel);
        _buttonCustomizePanel = new ButtonCustomizePanel(window);
        _buttonLayoutPanel = new ButtonLayoutPanel(window);
    }

    /// <summary>
    /// Shows the panel for creating a new button. It clears the tool panel, builds the basic
    /// section around a draft element held in local variables, and then appends the element list
    /// panel. The draft never appears on the canvas; only the "add" click passes a clone of it to
    /// the window.
    /// </summary>
    public void ShowPanel()
    {
        _window.ToolPanel.Children.Clear();
        _window.SetPropertyTitle(_window.GetAppSettings().T("AddButton", _window.GetCurrentLanguage()));

        // The draft starts from the shared defaults with empty text, and then receives the
        // defaults for its initial role, so the first build already shows a consistent role.
        var draft = CauHinhNutChung.TaoDuLieuMacDinh(string.Empty);
        _boXuLyVaiTro.ApDungMacDinh(draft, draft.ButtonRole);
        // Captured by every handler and by BuildBasicPanel, so the chosen settings feature
        // survives each rebuild. A role change resets it to the plain settings button.
        var selectedSettingsFeature = "OpenSettingsButton";
        // The same StackPanel instance is kept across rebuilds and only its children are replaced.
        // The section added after the first build therefore keeps showing the latest controls.
        var basicHost = new StackPanel { Width = 240 };

        // Rebuilds every basic control from the current draft. Handlers whose change alters which
        // controls apply call it again recursively. Text and number boxes edit the draft in place
        // and do not rebuild, so typing keeps focus.
        void BuildBasicPanel()
        {
            // Raised before any control exists, so values assigned while the combo boxes and text
            // boxes are created do not reach the handlers below.
            _isBuildingPanel = true;
            basicHost.Children.Clear();
            // Normalizes in a set order: the role (from role and action), then the kind, then the
            // kind limit for the action, then the visibility mode. ApDungLoaiNutThem then derives
            // Type and visual source from the final kind.
            draft.ButtonRole = _boXuLyVaiTro.ChuanHoaVaiTro(draft.ButtonRole, draft.ButtonAction);
            draft.ButtonKind = ChuanHoaLoaiNutThem(draft.ButtonKind);
            CauHinhNutChung.GioiHanLoaiNutTheoHanhDong(draft);
            draft.UpdateVisibilityMode = CauHinhNutChung.ChuanHoaAnHien(draft.UpdateVisibilityMode);
            ApDungLoaiNutThem(draft);

            var roleBox = _congCu.TaoHopLuaChon(
                _boXuLyVaiTro.LayDanhSachVaiTro().Select(role => (role, LayTenVaiTro(role))).ToArray(),
                draft.ButtonRole ?? "Custom");
            // A role change also resets the visibility mode to "Always" and the feature choice to
            // the plain settings button, so choices tied to the previous role do not carry over.
            // The new role's defaults are then applied and the panel is rebuilt.
            roleBox.SelectionChanged += (_, _) =>
            {
                if (_isBuildingPanel)
                {
                    return;
                }

                draft.ButtonRole = _congCu.LuaChonDuocChon(roleBox);
                draft.UpdateVisibilityMode = "Always";
                selectedSettingsFeature = "OpenSettingsButton";
                _boXuLyVaiTro.ApDungMacDinh(draft, draft.ButtonRole);
                BuildBasicPanel();
            };

            // Shown only for OpenSettings on the settings surface (see showSettingsFeature).
            // Picking a feature copies that feature's preset into the draft and rebuilds.
            var settingsFeatureBox = _congCu.TaoHopLuaChon(TaoLuaChonChucNangCaiDat(), selectedSettingsFeature);
            settingsFeatureBox.SelectionChanged += (_, _) =>
            {
                if (_isBuildingPanel)
                {
                    return;
                }

                selectedSettingsFeature = _congCu.LuaChonDuocChon(settingsFeatureBox);
                ApDungChucNangCaiDat(draft, selectedSettingsFeature);
                BuildBasicPanel();
            };

            // The kind options depend on role and action. When CauHinhNutChung.ChiChoNutBam
            // accepts them, only Standard and Image are offered.
            var displayModeBox = _congCu.TaoHopLuaChon(
                TaoLuaChonLoaiNutThem(draft.ButtonRole, draft.ButtonAction),
                draft.ButtonKind ?? "Standard");
            // The box is disabled for an OpenSettings draft whose feature is a preset other than
            // the plain button, because the preset fixes the kind.
            if (!ChoPhepSuaKieuHienThiThem(draft, selectedSettingsFeature))
            {
                displayModeBox.IsEnabled = false;
            }
            displayModeBox.SelectionChanged += (_, _) =>
            {
                if (_isBuildingPanel)
                {
                    return;
                }

                draft.ButtonKind = ChuanHoaLoaiNutThem(_congCu.LuaChonDuocChon(displayModeBox));
                ApDungLoaiNutThem(draft);
                BuildBasicPanel();
            };

            // The role handler builds the action box with this class's combo factory. A new action
            // reapplies the current role's defaults before the rebuild, so fields that depend on
            // the action are refreshed.
            var roleActionBox = _boXuLyVaiTro.TaoHopLuaChonHanhDong(draft, _congCu.TaoHopLuaChon);
            roleActionBox.SelectionChanged += (_, _) =>
            {
                if (_isBuildingPanel)
                {
                    return;
                }

                draft.ButtonAction = _congCu.LuaChonDuocChon(roleActionBox);
                _boXuLyVaiTro.ApDungMacDinh(draft, draft.ButtonRole);
                BuildBasicPanel();
            };

            // For the Update role, the box shows UpdateLauncherExecutable and falls back to
            // ButtonLink. Each edit writes ButtonLink, and for Update it also writes
            // UpdateLauncherExecutable, which keeps the two equal.
            var linkBox = _congCu.TaoOTextSong(string.Equals(draft.ButtonRole, "Update", StringComparison.OrdinalIgnoreCase)
                    ? draft.UpdateLauncherExecutable ?? draft.ButtonLink ?? string.Empty
                    : draft.ButtonLink ?? string.Empty,
                value =>
                {
                    draft.ButtonLink = value;
                    if (string.Equals(draft.ButtonRole, "Update", StringComparison.OrdinalIgnoreCase))
                    {
                        draft.UpdateLauncherExecutable = value;
                    }
                }, () => _isBuildingPanel);
            var windowTitleBox = _congCu.TaoOTextSong(draft.ButtonWindowTitle ?? string.Empty, value => draft.ButtonWindowTitle = value, () => _isBuildingPanel);
            var windowContentBox = _congCu.TaoOTextNhieuDong(draft.ButtonWindowContent ?? string.Empty, value => draft.ButtonWindowContent = value, () => _isBuildingPanel);
            var targetGroupBox = _congCu.TaoOTextSong(draft.ButtonTargetGroup ?? string.Empty, value => draft.ButtonTargetGroup = value, () => _isBuildingPanel);
            var targetStateBox = _congCu.TaoOTextSong(draft.ButtonTargetState ?? string.Empty, value => draft.ButtonTargetState = value, () => _isBuildingPanel);
            // A negative stored index is shown as 0. The combo box's values are index strings,
            // which the handler parses back.
            var selectedServerIndex = Math.Max(0, draft.ButtonServerIndex);
            var serverBox = _congCu.TaoHopLuaChon(
                _window.GetUpdateServerOptions(),
                selectedServerIndex.ToString());
            serverBox.SelectionChanged += (_, _) =>
            {
                if (_isBuildingPanel)
                {
                    return;
                }

                // A value that does not parse as an integer changes nothing. For a SelectServer
                // draft the text follows the 1-based number: index 2 gives the localized "Server"
                // followed by " 3".
                if (int.TryParse(_congCu.LuaChonDuocChon(serverBox), out var selectedIndex))
                {
                    draft.ButtonServerIndex = Math.Max(0, selectedIndex);
                    if (string.Equals(draft.ButtonRole, "SelectServer", StringComparison.OrdinalIgnoreCase))
                    {
                        draft.Text = $"{_window.GetAppSettings().T("Server", _window.GetCurrentLanguage())} {draft.ButtonServerIndex + 1}";
                    }
                }
            };
            // The role handler builds the visibility options for the current role. Picking one
            // only stores it, because no other control depends on it.
            var visibilityBox = _boXuLyVaiTro.TaoHopAnHien(draft.ButtonRole ?? "Custom", draft.UpdateVisibilityMode ?? "Always", _congCu.TaoHopLuaChon, CauHinhNutChung.ChuanHoaAnHien);
            visibilityBox.SelectionChanged += (_, _) =>
            {
                if (_isBuildingPanel)
                {
                    return;
                }

                draft.UpdateVisibilityMode = _congCu.LuaChonDuocChon(visibilityBox);
            };
            // These check boxes write straight to the draft through TaoCheckBoxThem, which ignores
            // events raised while the panel is being built.
            var requireUpdateBeforeActionCheck = TaoCheckBoxThem(_window.GetAppSettings().T("ButtonRequireUpdateBeforeAction", _window.GetCurrentLanguage()), draft.RequireUpdateBeforeAction, value => draft.RequireUpdateBeforeAction = value);
            var updateLauncherAutoCheck = TaoCheckBoxThem(_window.GetAppSettings().T("ButtonUpdateLauncherAuto", _window.GetCurrentLanguage()), draft.UpdateLauncherAutomatically, value => draft.UpdateLauncherAutomatically = value);
            var updateLauncherWithButtonCheck = TaoCheckBoxThem(_window.GetAppSettings().T("ButtonUpdateLauncherWithButton", _window.GetCurrentLanguage()), draft.UpdateLauncherWithButton, value => draft.UpdateLauncherWithButton = value);
            // Always checked and disabled, with no handler attached. It only displays a fixed
            // behaviour in the role's control list.
            var updateGameWithButtonCheck = new CheckBox
            {
                Content = _window.GetAppSettings().T("ButtonUpdateGameWithButton", _window.GetCurrentLanguage()),
                Foreground = Brushes.White,
                IsChecked = true,
                IsEnabled = false,
                Margin = new Thickness(0, 4, 0, 8)
            };

            // When SelectOptions is null the box shows the localized placeholder. The draft field
            // stays null until the user edits the box.
            var selectOptionsBox = _congCu.TaoOTextSong(draft.SelectOptions ?? _window.GetAppSettings().T("ButtonSelectPlaceholder", _window.GetCurrentLanguage()), value => draft.SelectOptions = value, () => _isBuildingPanel);
            var checkedStateCheck = TaoCheckBoxThem(_window.GetAppSettings().T("ButtonChecked", _window.GetCurrentLanguage()), draft.IsChecked, value => draft.IsChecked = value);
            var groupNameBox = _congCu.TaoOTextSong(draft.GroupName ?? string.Empty, value => draft.GroupName = value, () => _isBuildingPanel);
            var stateNameBox = _congCu.TaoOTextSong(draft.GroupState ?? string.Empty, value => draft.GroupState = value, () => _isBuildingPanel);
            var defaultStateCheck = TaoCheckBoxThem(_window.GetAppSettings().T("ButtonDefaultState", _window.GetCurrentLanguage()), draft.IsDefaultGroupState, value => draft.IsDefaultGroupState = value);
            // Only the normal-state image box passes applySize as true; the hover and pressed
            // boxes do not.
            var imagePathBox = TaoOAnhNutThem(draft.ImagePath ?? string.Empty, value => draft.ImagePath = value, true);
            var hoverImagePathBox = TaoOAnhNutThem(draft.HoverImagePath ?? string.Empty, value => draft.HoverImagePath = value);
            var pressedImagePathBox = TaoOAnhNutThem(draft.PressedImagePath ?? string.Empty, value => draft.PressedImagePath = value);
            // The initial choice comes from ChuanHoaCheDoNenNutThem, so a background of #00000000
            // shows as Transparent whatever the stored mode is.
            var fillModeBox = _congCu.TaoHopLuaChon(TaoLuaChonNenNutThem(), ChuanHoaCheDoNenNutThem(draft.ButtonFillMode, draft.Background));
            fillModeBox.SelectionChanged += (_, _) =>
            {
                if (_isBuildingPanel)
                {
                    return;
                }

                draft.ButtonFillMode = _congCu.LuaChonDuocChon(fillModeBox);
                // Transparent is stored as the background #00000000. Leaving Transparent while the
                // background still holds that value restores #0E8BD8, so choosing Solid or
                // Gradient does not leave an invisible fill. A real custom color is kept.
                if (draft.ButtonFillMode == "Transparent")
                {
                    draft.Background = "#00000000";
                }
                else if (string.Equals(draft.Background, "#00000000", StringComparison.OrdinalIgnoreCase))
                {
                    draft.Background = "#0E8BD8";
                }

                BuildBasicPanel();
            };
            var backgroundField = UiFactory.CreateLabeledRow(
                _window.GetAppSettings().T("ButtonBackgroundColor1", _window.GetCurrentLanguage()),
                UiFactory.CreateColorPickerRow(_window.GetAppSettings().T("ButtonBackgroundColor", _window.GetCurrentLanguage()), draft.Background ?? "#0E8BD8", value => draft.Background = value), 240);
            // The gradient pair's first picker also writes Background, so a solid color and the
            // first gradient color are the same stored value.
            var backgroundGradientFields = UiFactory.CreateLabeledRow(
                _window.GetAppSettings().T("ButtonBackgroundColor1", _window.GetCurrentLanguage()),
                UiFactory.CreateColorPickerRow(_window.GetAppSettings().T("ButtonBackgroundColor", _window.GetCurrentLanguage()), draft.Background ?? "#0E8BD8", value => draft.Background = value), 240);
            var backgroundSecondaryField = UiFactory.CreateLabeledRow(
                _window.GetAppSettings().T("ButtonBackgroundColor2", _window.GetCurrentLanguage()),
                UiFactory.CreateColorPickerRow(_window.GetAppSettings().T("ButtonFillGradientColor", _window.GetCurrentLanguage()), draft.BackgroundSecondary ?? "#35B8FF", value => draft.BackgroundSecondary = value), 240);
            // Places the two gradient pickers side by side in one 240-pixel row.
            var backgroundGradientFields2 = TaoHangHaiMauNenNutThem(backgroundGradientFields, backgroundSecondaryField);
            // A negative corner radius is stored as 0.
            var cornerBox = _congCu.TaoOSoSong(draft.CornerRadius, value => draft.CornerRadius = Math.Max(0, value), () => _isBuildingPanel);
            // The border mode is not a field of its own. It is derived from the thickness: any
            // value above 0 means Enabled.
            var borderModeBox = _congCu.TaoHopLuaChon(TaoLuaChonVienNutThem(), draft.ButtonBorderThickness > 0 ? "Enabled" : "None");
            borderModeBox.SelectionChanged += (_, _) =>
            {
                if (_isBuildingPanel)
                {
                    return;
                }

                // Enabling keeps a positive thickness or sets it to 1. Disabling stores 0, which
                // is how "no border" is represented. The rebuild then shows or hides the thickness
                // and color rows.
                draft.ButtonBorderThickness = _congCu.LuaChonDuocChon(borderModeBox) == "Enabled"
                    ? Math.Max(1, draft.ButtonBorderThickness)
                    : 0;
                BuildBasicPanel();
            };
            // The box shows at least 1, even while the border is off. Edits are clamped to the
            // range 1 to 20, so 35 is stored as 20 and 0 as 1.
            var borderThicknessBox = _congCu.TaoOSoSong(Math.Max(1, draft.ButtonBorderThickness <= 0 ? 1 : draft.ButtonBorderThickness), value => draft.ButtonBorderThickness = Math.Clamp(value, 1, 20), () => _isBuildingPanel);
            // The border color mode has no Transparent option; anything other than Gradient
            // normalizes to Solid.
            var borderColorModeBox = _congCu.TaoHopLuaChon(TaoLuaChonCheDoMauVienNutThem(), ChuanHoaCheDoMauVienNutThem(draft.ButtonBorderMode));
            borderColorModeBox.SelectionChanged += (_, _) =>
            {
                if (_isBuildingPanel)
                {
                    return;
                }

                draft.ButtonBorderMode = _congCu.LuaChonDuocChon(borderColorModeBox);
                BuildBasicPanel();
            };
            var borderColorField = UiFactory.CreateLabeledRow(
                _window.GetAppSettings().T("ButtonBorderColor", _window.GetCurrentLanguage()),
                UiFactory.CreateColorPickerRow(_window.GetAppSettings().T("ButtonBorderColor", _window.GetCurrentLanguage()), draft.ButtonBorderColor ?? "#0B5F9A", value => draft.ButtonBorderColor = value), 240);
            var borderGradientFieldsHost = UiFactory.CreateLabeledRow(
                _window.GetAppSettings().T("ButtonBorderColor", _window.GetCurrentLanguage()),
                UiFactory.CreateColorPickerRow(_window.GetAppSettings().T("ButtonBorderColor", _window.GetCurrentLanguage()), draft.ButtonBorderColor ?? "#0B5F9A", value => draft.ButtonBorderColor = value), 240);
            var borderGradientSecondaryField = UiFactory.CreateLabeledRow(
                _window.GetAppSettings().T("ButtonBorderGradientColor", _window.GetCurrentLanguage()),
                UiFactory.CreateColorPickerRow(_window.GetAppSettings().T("ButtonBorderGradientColor", _window.GetCurrentLanguage()), draft.ButtonBorderSecondary ?? "#6EC7FF", value => draft.ButtonBorderSecondary = value), 240);
            var borderGradientFields = TaoHangHaiMauNenNutThem(borderGradientFieldsHost, borderGradientSecondaryField);

            basicHost.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonRole", _window.GetCurrentLanguage())));
            basicHost.Children.Add(roleBox);
            // The feature selector appears only while the settings surface is being edited and the
            // role is OpenSettings.
            var showSettingsFeature = _window.IsEditingSettingsSurface
                && string.Equals(draft.ButtonRole, "OpenSettings", StringComparison.OrdinalIgnoreCase);
            if (showSettingsFeature)
            {
                basicHost.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("SettingsFeaturePanel", _window.GetCurrentLanguage())));
                basicHost.Children.Add(settingsFeatureBox);
            }
            // The role controls (action, link, window text, target and update options) are hidden
            // when a preset feature replaces the plain settings button.
            if (!showSettingsFeature || selectedSettingsFeature == "OpenSettingsButton")
            {
                foreach (var roleControl in _boXuLyVaiTro.XayDungDieuKhienVaiTro(
                             draft.ButtonRole ?? "Custom",
                             draft.ButtonAction ?? "None",
                             roleActionBox,
                             linkBox,
                             windowTitleBox,
                             windowContentBox,
                             targetGroupBox,
                             targetStateBox,
                             serverBox,
                             requireUpdateBeforeActionCheck,
                             updateLauncherAutoCheck,
                             updateLauncherWithButtonCheck,
                             updateGameWithButtonCheck))
                {
                    basicHost.Children.Add(roleControl);
                }
            }
            basicHost.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonVisibilityMode", _window.GetCurrentLanguage())));
            basicHost.Children.Add(visibilityBox);
            // selectedSettingsFeature can hold LanguageSelect only after the feature box was
            // shown, so this language editor appears only on the settings surface.
            if (selectedSettingsFeature == "LanguageSelect")
            {
                basicHost.Children.Add(TaoBangChonNgonNgu(draft));
            }
            // Adds the kind-specific style controls. The two flags decide whether the kind box and
            // the select-options box appear.
            ThemDieuKhienLoaiNutThem(basicHost, draft, displayModeBox, fillModeBox, backgroundField, backgroundGradientFields2, cornerBox, borderModeBox, borderThicknessBox, borderColorModeBox, borderColorField, borderGradientFields, selectOptionsBox, ChoPhepSuaKieuHienThiThem(draft, selectedSettingsFeature), ChoPhepSuaDanhSachLuaChonThem(draft, selectedSettingsFeature), imagePathBox, hoverImagePathBox, pressedImagePathBox, checkedStateCheck, groupNameBox, stateNameBox, defaultStateCheck);

            var addButton = UiFactory.CreateButton(_window.GetAppSettings().T("AddButton", _window.GetCurrentLanguage()));
            addButton.Width = 240;
            // Adding works on the result of CloneElementData, so the draft stays available for
            // further additions.
            addButton.Click += (_, _) =>
            {
                var added = draft.CloneElementData();
                added.ButtonRole = _boXuLyVaiTro.ChuanHoaVaiTro(added.ButtonRole, added.ButtonAction);
                // A new SelectServer button takes the window's next free index, and its text is
                // cleared instead of keeping the draft's.
                if (string.Equals(added.ButtonRole, "SelectServer", StringComparison.OrdinalIgnoreCase))
                {
                    added.ButtonServerIndex = _window.GetNextFreeIndex();
                    added.Text = string.Empty;
                }
                // Role defaults are reapplied in every case except OpenSettings on the settings
                // surface with a preset feature, where they would overwrite the preset.
                if (!_window.IsEditingSettingsSurface
                    || !string.Equals(added.ButtonRole, "OpenSettings", StringComparison.OrdinalIgnoreCase)
                    || selectedSettingsFeature == "OpenSettingsButton")
                {
                    _boXuLyVaiTro.ApDungMacDinh(added, added.ButtonRole);
                }
                added.ButtonKind = ChuanHoaLoaiNutThem(added.ButtonKind);
                added.UpdateVisibilityMode = CauHinhNutChung.ChuanHoaAnHien(added.UpdateVisibilityMode);
                ApDungLoaiNutThem(added);
                // The launcher artboard is ensured before the element is added.
                _window.EnsureLauncherArtboard();
                _window.AddNewElement(added);
            };
            basicHost.Children.Add(addButton);
            // Cleared only after the last control is in place. Events raised from here on come
            // from the user.
            _isBuildingPanel = false;
        }

        BuildBasicPanel();

        _window.ToolPanel.Children.Add(UiFactory.CreateSection(_window.GetAppSettings().T("ButtonBasicSection", _window.GetCurrentLanguage()), basicHost));
        // The list section comes from another builder and is created once per ShowPanel call, not
        // on each rebuild.
        _window.ToolPanel.Children.Add(_trinhTaoDanhSachNut.Tao(null));
    }

    /// <summary>
    /// The values are the feature keys that ApDungChucNangCaiDat applies and SuyRaChucNangCaiDat
    /// returns, so the three must use the same strings.
    /// </summary>
    private (string Value, string Label)[] TaoLuaChonChucNangCaiDat()
    {
        return
        [
            ("OpenSettingsButton", _window.GetAppSettings().T("ButtonRoleOpenSettings", _window.GetCurrentLanguage())),
            ("ResolutionSelect", _window.GetAppSettings().T("SettingsResolutionSelect", _window.GetCurrentLanguage())),
            ("LanguageSelect", _window.GetAppSettings().T("SettingsLanguageSelect", _window.GetCurrentLanguage())),
            ("AccountInput", _window.GetAppSettings().T("SettingsAccountInput", _window.GetCurrentLanguage())),
            ("WindowModeCheck", _window.GetAppSettings().T("SettingsWindowModeCheck", _window.GetCurrentLanguage())),
            ("Fps60Check", _window.GetAppSettings().T("SettingsFps60Check", _window.GetCurrentLanguage())),
            ("HideGameCheck", _window.GetAppSettings().T("SettingsHideGameCheck", _window.GetCurrentLanguage())),
            ("Camera3DCheck", _window.GetAppSettings().T("SettingsCamera3DCheck", _window.GetCurrentLanguage())),
            ("SaveButton", _window.GetAppSettings().T("SettingsSaveButton", _window.GetCurrentLanguage())),
            ("CancelButton", _window.GetAppSettings().T("SettingsCancelButton", _window.GetCurrentLanguage()))
        ];
    }

    /// <summary>
    /// Turns an element into the chosen settings preset. Named features copy a preset through
    /// ApDungMauNut. Any other key, including "OpenSettingsButton", resets the element to a 180x46
    /// standard button with the OpenSettings action and role defaults. Every path ends with the
    /// role set to OpenSettings.
    /// </summary>
    private void ApDungChucNangCaiDat(LauncherElementData data, string feature)
    {
        switch (feature)
        {
            case "ResolutionSelect":
                ApDungMauNut(data, TaoSelectPhanGiai());
                break;
            case "LanguageSelect":
                ApDungMauNut(data, TaoSelectNgonNgu());
                break;
            case "AccountInput":
                ApDungMauNut(data, TaoInputTaiKhoan());
                // TaoInputTaiKhoan sets only Type Input and leaves ButtonKind unset, so the kind
                // is set here to match.
                data.ButtonKind = "Input";
                break;
            case "WindowModeCheck":
                ApDungMauNut(data, TaoCheckboxCuaSo());
                break;
            case "Fps60Check":
                ApDungMauNut(data, TaoCheckbox60Fps());
                break;
            case "HideGameCheck":
                ApDungMauNut(data, TaoCheckboxAnTroChoi());
                break;
            case "Camera3DCheck":
                ApDungMauNut(data, TaoCheckboxCamera3D());
                break;
            case "SaveButton":
                ApDungMauNut(data, TaoNutHanhDong(_window.GetAppSettings().T("Save", _window.GetCurrentLanguage()), "SaveSettings", "#0E8BD8"));
                break;
            case "CancelButton":
                ApDungMauNut(data, TaoNutHanhDong(_window.GetAppSettings().T("Cancel", _window.GetCurrentLanguage()), "CloseSettings", "#333333"));
                break;
            default:
                data.Type = LauncherElementType.Button;
                data.ButtonKind = "Standard";
                data.ButtonRole = "OpenSettings";
                data.ButtonAction = "OpenSettings";
                data.Width = 180;
                data.Height = 46;
                _boXuLyVaiTro.ApDungMacDinh(data, data.ButtonRole);
                break;
        }

        // ApDungMauNut already keeps the role. This line also covers the default branch and keeps
        // an OpenSettings element recognized by LaNutCaiDat.
        data.ButtonRole = "OpenSettings";
        data.UpdateVisibilityMode = CauHinhNutChung.ChuanHoaAnHien(data.UpdateVisibilityMode);
    }

    /// <summary>
    /// Copies a preset's type, text, kind, action, link, options, language mode, checked state,
    /// colors and size onto an element. The role and visibility mode are read first and written
    /// back last, so the preset cannot change them. Fields not listed, such as border, corner and
    /// images, keep their values.
    /// </summary>
    private static void ApDungMauNut(LauncherElementData target, LauncherElementData source)
    {
        var role = target.ButtonRole;
        var visibility = target.UpdateVisibilityMode;

        target.Type = source.Type;
        target.Text = source.Text;
        target.ButtonKind = source.ButtonKind;
        target.ButtonAction = source.ButtonAction;
        target.ButtonLink = source.ButtonLink;
        target.SelectOptions = source.SelectOptions;
        target.SettingsLanguageMode = source.SettingsLanguageMode;
        target.IsChecked = source.IsChecked;
        target.Background = source.Background;
        target.Foreground = source.Foreground;
        target.Width = source.Width;
        target.Height = source.Height;
        // A preset without a font keeps the target's font. A font size of 0 or less also keeps the
        // target's size, so a preset with no size does not zero it.
        target.FontFamily = source.FontFamily ?? target.FontFamily;
        target.FontSize = source.FontSize <= 0 ? target.FontSize : source.FontSize;
        target.ButtonRole = role;
        target.UpdateVisibilityMode = visibility;
    }

    private (string Value, string Label)[] TaoLuaChonLoaiNutThem()
    {
        return TaoLuaChonLoaiNutThem(null, null);
    }

    /// <summary>
    /// Offers all five kinds, unless CauHinhNutChung.ChiChoNutBam limits the role and action to
    /// plain buttons. Input is never listed; it comes only from the account preset or an Input-type
    /// element.
    /// </summary>
    private (string Value, string Label)[] TaoLuaChonLoaiNutThem(string? role, string? action = null)
    {
        if (CauHinhNutChung.ChiChoNutBam(role, action))
        {
            return
            [
                ("Standard", _window.GetAppSettings().T("ButtonTypeStandard", _window.GetCurrentLanguage())),
                ("Image", _window.GetAppSettings().T("ButtonTypeImage", _window.GetCurrentLanguage()))
            ];
        }

        return
        [
            ("Standard", _window.GetAppSettings().T("ButtonTypeStandard", _window.GetCurrentLanguage())),
            ("Image", _window.GetAppSettings().T("ButtonTypeImage", _window.GetCurrentLanguage())),
            ("Checkbox", _window.GetAppSettings().T("ButtonTypeCheckbox", _window.GetCurrentLanguage())),
            ("Select", _window.GetAppSettings().T("ButtonTypeSelect", _window.GetCurrentLanguage())),
            ("Group", _window.GetAppSettings().T("ButtonTypeGroup", _window.GetCurrentLanguage()))
        ];
    }

    private (string Value, string Label)[] TaoLuaChonNenNutThem()
    {
            return
            [
                ("Transparent", _window.GetAppSettings().T("ButtonColorModeTransparent", _window.GetCurrentLanguage())),
                ("Solid", _window.GetAppSettings().T("ButtonColorModeSolid", _window.GetCurrentLanguage())),
                ("Gradient", _window.GetAppSettings().T("ButtonColorModeGradient", _window.GetCurrentLanguage()))
            ];
    }

    private (string Value, string Label)[] TaoLuaChonVienNutThem()
    {
        return
        [
            ("None", _window.GetAppSettings().T("ButtonBorderNone", _window.GetCurrentLanguage())),
            ("Enabled", _window.GetAppSettings().T("ButtonBorderEnabled", _window.GetCurrentLanguage()))
        ];
    }

    private (string Value, string Label)[] TaoLuaChonCheDoMauVienNutThem()
    {
            return
            [
                ("Solid", _window.GetAppSettings().T("ButtonColorModeSolid", _window.GetCurrentLanguage())),
                ("Gradient", _window.GetAppSettings().T("ButtonColorModeGradient", _window.GetCurrentLanguage()))
            ];
    }

    /// <summary>
    /// Transparent wins when either the mode says so or the background is #00000000. Otherwise
    /// Gradient is kept and anything else becomes Solid. The comparison ignores case: ("gradient",
    /// "#0E8BD8") gives Gradient, (null, "#00000000") gives Transparent, and (null, null) gives
    /// Solid.
    /// </summary>
    private static string ChuanHoaCheDoNenNutThem(string? mode, string? background)
    {
        return string.Equals(mode, "Transparent", StringComparison.OrdinalIgnoreCase)
            || string.Equals(background, "#00000000", StringComparison.OrdinalIgnoreCase)
            ? "Transparent"
            : string.Equals(mode, "Gradient", StringComparison.OrdinalIgnoreCase) ? "Gradient" : "Solid";
    }

    private static string ChuanHoaCheDoMauVienNutThem(string? mode)
    {
        return string.Equals(mode, "Gradient", StringComparison.OrdinalIgnoreCase) ? "Gradient" : "Solid";
    }

    /// <summary>
    /// Select options are not editable for the Resolution and Language presets of an OpenSettings
    /// element. The resolution list is written by code, and the language list has its own editor.
    /// </summary>
    private static bool ChoPhepSuaDanhSachLuaChonThem(LauncherElementData data, string selectedSettingsFeature)
    {
        return !string.Equals(data.ButtonRole, "OpenSettings", StringComparison.OrdinalIgnoreCase)
            || selectedSettingsFeature is not ("ResolutionSelect" or "LanguageSelect");
    }

    /// <summary>
    /// The kind can be changed unless the element is OpenSettings with a preset feature.
    /// </summary>
    private static bool ChoPhepSuaKieuHienThiThem(LauncherElementData data, string selectedSettingsFeature)
    {
        return !string.Equals(data.ButtonRole, "OpenSettings", StringComparison.OrdinalIgnoreCase)
            || selectedSettingsFeature == "OpenSettingsButton";
    }

    /// <summary>
    /// The match is case-sensitive and unknown values fall back, so "image", null or "Button" all
    /// become "Standard".
    /// </summary>
    private static string ChuanHoaLoaiNutThem(string? kind)
    {
        return kind switch
        {
            "Image" => "Image",
            "Checkbox" => "Checkbox",
            "Select" => "Select",
            "Input" => "Input",
            "Group" => "Group",
            _ => "Standard"
        };
    }

    /// <summary>
    /// Derives Type, visual source and image use from the kind. It runs after every kind change and
    /// before an element is added, so these fields always follow ButtonKind. The kind is normalized
    /// and limited by action first.
    /// </summary>
    private static void ApDungLoaiNutThem(LauncherElementData data)
    {
        data.ButtonKind = ChuanHoaLoaiNutThem(data.ButtonKind);
        CauHinhNutChung.GioiHanLoaiNutTheoHanhDong(data);
        if (data.ButtonKind == "Input")
        {
            data.Type = LauncherElementType.Input;
            data.ButtonVisualSource = "Shape";
            data.UseImageBackground = false;
            if (string.IsNullOrWhiteSpace(data.Text))
            {
                data.Text = "Input";
            }
            // An Input created with the default button size gets input proportions, and any other
            // size is kept. For example, 180x46 becomes 250x34, while 300x40 stays the same. A
            // size of 0 or less also becomes 250x34.
            data.Width = data.Width <= 0 || Math.Abs(data.Width - 180) < 0.01 ? 250 : data.Width;
            data.Height = data.Height <= 0 || Math.Abs(data.Height - 46) < 0.01 ? 34 : data.Height;
            return;
        }
        // Image and Group use an image background; Standard, Checkbox and Select use the shape
        // visual.
        data.Type = data.ButtonKind == "Group"
            ? LauncherElementType.Group
            : LauncherElementType.Button;
        data.UseImageBackground = data.ButtonKind is "Image" or "Group";
        data.ButtonVisualSource = data.UseImageBackground ? "Image" : "Shape";
    }

    /// <summary>
    /// Adds the style controls for the element's kind in a fixed order, and is shared by the add
    /// panel and the settings-feature panel. Every kind except Image gets the fill and border
    /// block. Checkbox alone gets no corner radius box. Checkbox, Select, Image, Input and Group
    /// then get their own extra rows.
    /// </summary>
    private void ThemDieuKhienLoaiNutThem(
        Panel root,
        LauncherElementData data,
        ComboBox displayModeBox,
        ComboBox fillModeBox,
        UIElement backgroundField,
        UIElement backgroundGradientFields,
        TextBox cornerBox,
        ComboBox borderModeBox,
        TextBox borderThicknessBox,
        ComboBox borderColorModeBox,
        UIElement borderColorField,
        UIElement borderGradientFields,
        TextBox selectOptionsBox,
        bool showDisplayMode,
        bool showSelectOptions,
        UIElement imagePathBox,
        UIElement hoverImagePathBox,
        UIElement pressedImagePathBox,
        CheckBox checkedStateCheck,
        TextBox groupNameBox,
        TextBox stateNameBox,
        CheckBox defaultStateCheck)
    {
        var kind = ChuanHoaLoaiNutThem(data.ButtonKind);
        if (showDisplayMode)
        {
            root.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonDisplayMode", _window.GetCurrentLanguage())));
            root.Children.Add(displayModeBox);
        }
        if (kind is "Standard" or "Checkbox" or "Select" or "Input" or "Group")
        {
            root.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonColorMode", _window.GetCurrentLanguage())));
            root.Children.Add(fillModeBox);
            // Transparent fills show no color picker. A gradient fill shows the two-color row in
            // place of the single color field.
            if (ChuanHoaCheDoNenNutThem(data.ButtonFillMode, data.Background) != "Transparent")
            {
                root.Children.Add(backgroundField);
                if (ChuanHoaCheDoNenNutThem(data.ButtonFillMode, data.Background) == "Gradient")
                {
                    root.Children.Remove(backgroundField);
                    root.Children.Add(backgroundGradientFields);
                }
            }
            if (kind is "Standard" or "Select" or "Input" or "Group")
            {
                root.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonCornerRadius", _window.GetCurrentLanguage())));
                root.Children.Add(cornerBox);
            }
            root.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonBorderToggle", _window.GetCurrentLanguage())));
            root.Children.Add(borderModeBox);
            // The thickness and border color rows appear only while a border is enabled, that is,
            // while the thickness is above 0.
            if (data.ButtonBorderThickness > 0)
            {
                root.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonBorderThickness", _window.GetCurrentLanguage())));
                root.Children.Add(borderThicknessBox);
                root.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonColorMode", _window.GetCurrentLanguage())));
                root.Children.Add(borderColorModeBox);
                if (ChuanHoaCheDoMauVienNutThem(data.ButtonBorderMode) == "Gradient")
                {
                    root.Children.Add(borderGradientFields);
                }
                else
                {
                    root.Children.Add(borderColorField);
                }
            }
        }
        if (kind == "Checkbox")
        {
            root.Children.Add(checkedStateCheck);
        }
        // Both conditions must hold: the kind is Select, and the element is not a resolution or
        // language preset.
        if (kind == "Select" && showSelectOptions)
        {
            root.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonSelectOptions", _window.GetCurrentLanguage())));
            root.Children.Add(selectOptionsBox);
        }
        if (kind == "Image")
        {
            root.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonImageNormal", _window.GetCurrentLanguage())));
            root.Children.Add(imagePathBox);
            root.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonImageHover", _window.GetCurrentLanguage())));
            root.Children.Add(hoverImagePathBox);
            root.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonImageClick", _window.GetCurrentLanguage())));
            root.Children.Add(pressedImagePathBox);
        }
        // An Input only gets a description here; its text and size come from other panels.
        if (kind == "Input")
        {
            root.Children.Add(UiFactory.CreateDescription(_window.GetAppSettings().T("SettingsAccountInput", _window.GetCurrentLanguage())));
        }
        if (kind == "Group")
        {
            root.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonGroupName", _window.GetCurrentLanguage())));
            root.Children.Add(groupNameBox);
            root.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonStateName", _window.GetCurrentLanguage())));
            root.Children.Add(stateNameBox);
            root.Children.Add(defaultStateCheck);
        }
    }

    /// <summary>
    /// Creates a check box whose handlers skip events while a panel is being built. IsChecked is
    /// assigned in the initializer, before the handlers are attached, so the initial value never
    /// reaches changed.
    /// </summary>
    private CheckBox TaoCheckBoxThem(string content, bool isChecked, Action<bool> changed)
    {
        var checkBox = new CheckBox
        {
            Content = content,
            Foreground = Brushes.White,
            IsChecked = isChecked,
            Margin = new Thickness(0, 4, 0, 8)
        };
        checkBox.Checked += (_, _) => { if (!_isBuildingPanel) changed(true); };
        checkBox.Unchecked += (_, _) => { if (!_isBuildingPanel) changed(false); };
        return checkBox;
    }

    /// <summary>
    /// Builds the language editor for a language select. The mode and the stored list are
    /// normalized first. The local set "selected" then holds the current choice, shared by all
    /// handlers, and each change writes it back to SelectOptions through
    /// SettingsLanguageCatalog.NormalizeCodes. The optional changed callback lets the edit panel
    /// push the data to the live element.
    /// </summary>
    private Border TaoBangChonNgonNgu(LauncherElementData data, Action? changed = null)
    {
        var panel = new StackPanel { Width = 240, Margin = new Thickness(0, 0, 0, 12) };
        // The mode must be normalized before the selection, because the allowed count (1 or 2) is
        // read from the mode.
        data.SettingsLanguageMode = NormalizeSettingsLanguageMode(data);
        data.SelectOptions = NormalizeSettingsLanguageSelection(data);
        panel.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("SettingsLanguageModeLabel", _window.GetCurrentLanguage())));
        var modeBox = _congCu.TaoHopLuaChon(
            new[]
            {
                ("Single", _window.GetAppSettings().T("SettingsLanguageModeSingle", _window.GetCurrentLanguage())),
                ("Multi", _window.GetAppSettings().T("SettingsLanguageModeMulti", _window.GetCurrentLanguage()))
            },
            data.SettingsLanguageMode ?? "Single");
        panel.Children.Add(modeBox);
        panel.Children.Add(UiFactory.CreateDescription(_window.GetAppSettings().T("SettingsLanguageModeHelp", _window.GetCurrentLanguage())));
        panel.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("SettingsLanguageCheck", _window.GetCurrentLanguage())));
        var list = new WrapPanel { Margin = new Thickness(0, 2, 0, 2) };
        panel.Children.Add(list);
        var selected = DocMaNgonNguDaChon(data);
        // The dictionary ignores case, so RestoreCheckBoxes finds each box whatever case the code
        // has in the set.
        var checkBoxes = new Dictionary<string, CheckBox>(StringComparer.OrdinalIgnoreCase);
        void ApplySelection()
        {
            data.SelectOptions = SettingsLanguageCatalog.NormalizeCodes(selected);
        }
        void RestoreCheckBoxes()
        {
            foreach (var entry in checkBoxes)
            {
                entry.Value.IsChecked = selected.Contains(entry.Key);
            }
        }
        // Keeps the selected codes in catalog order, up to maxCount, and falls back to Vn when
        // none remain. For example, switching to Single with {Cn, En} keeps only En, because En
        // comes before Cn in the catalog.
        void ApplyLimit(int maxCount)
        {
            var names = NgonNguCaiDatCoDinh().Select(item => item.Code).Where(selected.Contains).Take(maxCount).ToList();
            selected.Clear();
            foreach (var name in names)
            {
                selected.Add(name);
            }
            if (selected.Count == 0)
            {
                selected.Add("Vn");
            }
            ApplySelection();
        }
        // A mode change recomputes the limit from the new mode, trims the set, and re-syncs every
        // check box to it.
        modeBox.SelectionChanged += (_, _) =>
        {
            if (_isBuildingPanel) return;
            data.SettingsLanguageMode = NormalizeSettingsLanguageModeValue(_congCu.LuaChonDuocChon(modeBox));
            ApplyLimit(LayGioiHanNgonNgu(data));
            RestoreCheckBoxes();
            changed?.Invoke();
        };
        foreach (var language in NgonNguCaiDatCoDinh())
        {
            // The variable is declared before the lambda is built, so the handler can uncheck its
            // own box when the limit refuses a choice.
            CheckBox? checkBox = null;
            checkBox = TaoCheckBoxThem(language.Code, selected.Contains(language.Code), value =>
            {
                var limit = LayGioiHanNgonNgu(data);
                if (value)
                {
                    // In Single mode, checking a language replaces the selection and
                    // RestoreCheckBoxes unchecks the others, so the boxes behave like radio
                    // buttons.
                    if (limit == 1)
                    {
                        selected.Clear();
                        selected.Add(language.Code);
                        ApplySelection();
                        RestoreCheckBoxes();
                        changed?.Invoke();
                        return;
                    }
                    // In Multi mode, a choice beyond two languages is refused by unchecking the
                    // box again; the set keeps its two codes.
                    if (selected.Count >= limit)
                    {
                        checkBox!.IsChecked = false;
                        changed?.Invoke();
                        return;
                    }
                    selected.Add(language.Code);
                }
                else
                {
                    selected.Remove(language.Code);
                }
                // Unchecking the last language puts that code back, so the set is never empty.
                if (selected.Count == 0)
                {
                    selected.Add(language.Code);
                }
                ApplySelection();
                changed?.Invoke();
            });
            checkBox.MinWidth = 64;
            checkBox.Margin = new Thickness(0, 4, 14, 4);
            checkBoxes[language.Code] = checkBox;
            list.Children.Add(checkBox);
        }
        panel.Children.Add(UiFactory.CreateDescription(_window.GetAppSettings().T("SettingsLanguageIdHint", _window.GetCurrentLanguage())));
        return UiFactory.CreateSection(_window.GetAppSettings().T("SettingsLanguageSelect", _window.GetCurrentLanguage()), panel);
    }

    /// <summary>
    /// Reads the codes from "|"-separated SelectOptions. The part before "=" is the code, so
    /// "En=English|Vn" gives {En, Vn}. Codes outside the fixed catalog are dropped, an empty result
    /// becomes Vn, the set is trimmed to the mode's limit, and the normalized list is written back
    /// to the element.
    /// </summary>
    private static HashSet<string> DocMaNgonNguDaChon(LauncherElementData data)
    {
        var result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var part in (data.SelectOptions ?? string.Empty).Split('|', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var separator = part.IndexOf('=');
            // separator > 0 requires text before "=". An entry that starts with "=" is therefore
            // read whole and fails the catalog test.
            var code = separator > 0 ? part[..separator].Trim() : part.Trim();
            if (NgonNguCaiDatCoDinh().Any(item => string.Equals(item.Code, code, StringComparison.OrdinalIgnoreCase)))
            {
                result.Add(code);
            }
        }
        if (result.Count == 0) { result.Add("Vn"); data.SelectOptions = "Vn"; }
        while (result.Count > LayGioiHanNgonNgu(data)) result.Remove(result.Last());
        data.SelectOptions = SettingsLanguageCatalog.NormalizeCodes(result);
        return result;
    }

    /// <summary>
    /// A stored Single or Multi (in any case) is kept. Otherwise the mode is inferred from the
    /// stored list: more than one code means Multi, so "En|Vn" gives Multi and "Vn" gives Single.
    /// </summary>
    private static string NormalizeSettingsLanguageMode(LauncherElementData data)
    {
        if (string.Equals(data.SettingsLanguageMode, "Single", StringComparison.OrdinalIgnoreCase)
            || string.Equals(data.SettingsLanguageMode, "Multi", StringComparison.OrdinalIgnoreCase))
        {
            return NormalizeSettingsLanguageModeValue(data.SettingsLanguageMode);
        }
        return SettingsLanguageCatalog.ReadCodes(data.SelectOptions).Count > 1 ? "Multi" : "Single";
    }

    private static string NormalizeSettingsLanguageModeValue(string? value)
    {
        return string.Equals(value, "Multi", StringComparison.OrdinalIgnoreCase) ? "Multi" : "Single";
    }

    /// <summary>
    /// Multi allows two languages and Single allows one. Because the mode is normalized here, the
    /// limit is 1 or 2 even when the stored mode is empty.
    /// </summary>
    private static int LayGioiHanNgonNgu(LauncherElementData data)
    {
        return string.Equals(NormalizeSettingsLanguageMode(data), "Multi", StringComparison.OrdinalIgnoreCase) ? 2 : 1;
    }

    /// <summary>
    /// Takes the stored codes up to the limit, with Vn as the fallback, so "En|Cn" in Single mode
    /// becomes just En.
    /// </summary>
    private static string NormalizeSettingsLanguageSelection(LauncherElementData data)
    {
        var items = SettingsLanguageCatalog.ReadCodes(data.SelectOptions);
        if (items.Count == 0) items.Add("Vn");
        return SettingsLanguageCatalog.NormalizeCodes(items.Take(LayGioiHanNgonNgu(data)));
    }

    private static (string Code, string Name)[] NgonNguCaiDatMacDinh()
    {
        return
        [
            ("En", "English"),
            ("Vn", "Tiếng Việt"),
            ("Cn", "中文")
        ];
    }

    /// <summary>
    /// The six codes accepted everywhere in this class. Their order sets the order of the check
    /// boxes and decides which codes ApplyLimit keeps.
    /// </summary>
    private static (string Code, string Name)[] NgonNguCaiDatCoDinh()
    {
        return
        [
            ("En", "English"),
            ("Vn", "Vietnamese"),
            ("Cn", "Chinese"),
            ("Th", "Thai"),
            ("Ru", "Russian"),
            ("Br", "Portuguese")
        ];
    }

    /// <summary>
    /// Lays out two fields in one 240-pixel row: two equal star columns with an 8-pixel gap. Each
    /// field, and every nested element, is fixed to 116 pixels, so 116 + 8 + 116 = 240.
    /// </summary>
    private static Grid TaoHangHaiMauNenNutThem(FrameworkElement first, FrameworkElement second)
    {
        var grid = new Grid { Width = 240, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 0, 0, 12) };
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        const double compactWidth = 116;
        first.Width = compactWidth;
        first.Margin = new Thickness(0);
        second.Width = compactWidth;
        second.Margin = new Thickness(0);
        DatRongConMauNenNutThem(first, compactWidth);
        DatRongConMauNenNutThem(second, compactWidth);
        Grid.SetColumn(first, 0);
        Grid.SetColumn(second, 2);
        grid.Children.Add(first);
        grid.Children.Add(second);
        return grid;
    }

    /// <summary>
    /// Sets Width and MaxWidth on the element and recurses into Panel children or a
    /// ContentControl's element content. Other containers are not entered.
    /// </summary>
    private static void DatRongConMauNenNutThem(DependencyObject parent, double width)
    {
        if (parent is FrameworkElement element)
        {
            element.Width = width;
            element.MaxWidth = width;
        }

        if (parent is Panel panel)
        {
            foreach (var child in panel.Children)
            {
                DatRongConMauNenNutThem((UIElement)child, width);
            }
        }
        else if (parent is ContentControl { Content: DependencyObject childObject })
        {
            DatRongConMauNenNutThem(childObject, width);
        }
    }

    /// <summary>
    /// Creates a path text box with a Browse button for the add panel. A picked file is written to
    /// the box and passed to changed directly. When the picker returns null, nothing changes.
    /// </summary>
    private UIElement TaoOAnhNutThem(string value, Action<string> changed, bool applySize = false)
    {
        var box = _congCu.TaoOTextSong(value, changed, () => _isBuildingPanel);
        var browse = UiFactory.CreateButton(_window.GetAppSettings().T("Browse", _window.GetCurrentLanguage()));
        browse.Click += (_, _) =>
        {
            var path = ImageFilePicker.PickImage();
            if (path is null)
            {
                return;
            }

            box.Text = path;
            changed(path);
            if (applySize)
            {
                try
                {
                    var image = new BitmapImage(new Uri(path));
                    if (image.PixelWidth > 0)
                    {
                        _ = image.PixelHeight;
                    }
                }
                catch
                {
                }
            }
        };

        return UiFactory.CreateTextWithButtonRow(box, browse, 240, 68);
    }

    /// <summary>
    /// Edit-panel version of the image path row. Any edit or picked file also switches the element
    /// to Image kind with an image background, and reapplies the data to the live element through
    /// DongBoNut.ApDungDuLieu, so the canvas updates at once.
    /// </summary>
    private UIElement TaoOAnhNutSua(FrameworkElement element, LauncherElementData data, Func<string?> getter, Action<string?> setter, bool applySize = false)
    {
        var box = _congCu.TaoOTextSong(getter() ?? string.Empty, value =>
        {
            setter(value);
            data.ButtonKind = "Image";
            data.ButtonVisualSource = "Image";
            data.UseImageBackground = true;
            DongBoNut.ApDungDuLieu(element, data);
        }, () => _isBuildingPanel);
        var browse = UiFactory.CreateButton(_window.GetAppSettings().T("Browse", _window.GetCurrentLanguage()));
        browse.Click += (_, _) =>
        {
            var path = ImageFilePicker.PickImage();
            if (path is null)
            {
                return;
            }

            box.Text = path;
            setter(path);
            data.ButtonKind = "Image";
            data.ButtonVisualSource = "Image";
            data.UseImageBackground = true;
            DongBoNut.ApDungDuLieu(element, data);
            if (applySize)
            {
                try
                {
                    var image = new BitmapImage(new Uri(path));
                    if (image.PixelWidth > 0)
                    {
                        _ = image.PixelHeight;
                    }
                }
                catch
                {
                }
            }
        };

        return UiFactory.CreateTextWithButtonRow(box, browse, 240, 68);
    }

    /// <summary>
    /// Builds one button per settings preset. Each click adds a new element made by the matching
    /// factory, so every click creates fresh data.
    /// </summary>
    private Border TaoPanelPresetCaiDat()
    {
        var panel = new StackPanel();
        panel.Children.Add(TaoNutPresetCaiDat(_window.GetAppSettings().T("ButtonRoleOpenSettings", _window.GetCurrentLanguage()), TaoNutMoCaiDat));
        panel.Children.Add(TaoNutPresetCaiDat(_window.GetAppSettings().T("SettingsResolutionSelect", _window.GetCurrentLanguage()), TaoSelectPhanGiai));
        panel.Children.Add(TaoNutPresetCaiDat(_window.GetAppSettings().T("SettingsLanguageSelect", _window.GetCurrentLanguage()), TaoSelectNgonNgu));
        panel.Children.Add(TaoNutPresetCaiDat(_window.GetAppSettings().T("SettingsAccountInput", _window.GetCurrentLanguage()), TaoInputTaiKhoan));
        panel.Children.Add(TaoNutPresetCaiDat(_window.GetAppSettings().T("SettingsWindowModeCheck", _window.GetCurrentLanguage()), TaoCheckboxCuaSo));
        panel.Children.Add(TaoNutPresetCaiDat(_window.GetAppSettings().T("SettingsFps60Check", _window.GetCurrentLanguage()), TaoCheckbox60Fps));
        panel.Children.Add(TaoNutPresetCaiDat(_window.GetAppSettings().T("SettingsHideGameCheck", _window.GetCurrentLanguage()), TaoCheckboxAnTroChoi));
        panel.Children.Add(TaoNutPresetCaiDat(_window.GetAppSettings().T("SettingsCamera3DCheck", _window.GetCurrentLanguage()), TaoCheckboxCamera3D));
        panel.Children.Add(TaoNutPresetCaiDat(_window.GetAppSettings().T("SettingsSaveButton", _window.GetCurrentLanguage()), () => TaoNutHanhDong(_window.GetAppSettings().T("Save", _window.GetCurrentLanguage()), "SaveSettings", "#0E8BD8")));
        panel.Children.Add(TaoNutPresetCaiDat(_window.GetAppSettings().T("SettingsCancelButton", _window.GetCurrentLanguage()), () => TaoNutHanhDong(_window.GetAppSettings().T("Cancel", _window.GetCurrentLanguage()), "CloseSettings", "#333333")));
        return UiFactory.CreateSection(_window.GetAppSettings().T("SettingsFeaturePanel", _window.GetCurrentLanguage()), panel);
    }

    private Button TaoNutPresetCaiDat(string text, Func<LauncherElementData> create)
    {
        var button = UiFactory.CreateButton(text);
        button.Width = 240;
        button.Margin = new Thickness(0, 0, 0, 8);
        button.Click += (_, _) => _window.AddNewElement(create());
        return button;
    }

    private LauncherElementData TaoNutMoCaiDat()
    {
        var data = CauHinhNutChung.TaoDuLieuMacDinh(string.Empty);
        data.ButtonRole = "OpenSettings";
        _boXuLyVaiTro.ApDungMacDinh(data, data.ButtonRole);
        return data;
    }

    /// <summary>
    /// Options are "|"-separated entries of the form "width x height" plus aspect ratio.
    /// SuyRaChucNangCaiDat recognizes this select by its action, by its text, or by entries such as
    /// 800x600.
    /// </summary>
    private static LauncherElementData TaoSelectPhanGiai()
    {
        var data = CauHinhNutChung.TaoDuLieuMacDinh("Resolution");
        data.ButtonKind = "Select";
        data.ButtonAction = "SettingsResolution";
        data.Text = "Resolution";
        data.SelectOptions = "800x600 4x3|1024x768 4x3|1280x720 16x9 (Wide)|1280x800 16x10 (Wide)|1280x960 4x3|1440x1080 4x3|1600x900 16x9 (Wide)|1600x1200 4x3|1680x1050 16x10 (Wide)|1920x1080 16x9 (Wide)|1920x1200 16x10 (Wide)|1920x1440 4x3|2048x1536 4x3|2560x1440 16x9 (Wide)|2560x1600 16x10 (Wide)|3840x2160 16x9 (Wide)|1152x864 4x3";
        data.Background = "#1B1B1C";
        data.Width = 220;
        data.Height = 34;
        return data;
    }

    /// <summary>
    /// Starts in Single mode with Vn as the only language, which matches the fallback used by the
    /// language editor.
    /// </summary>
    private static LauncherElementData TaoSelectNgonNgu()
    {
        var data = CauHinhNutChung.TaoDuLieuMacDinh("Language");
        data.ButtonKind = "Select";
        data.ButtonAction = "SettingsLanguage";
        data.Text = "Language";
        data.SelectOptions = "Vn";
        data.SettingsLanguageMode = "Single";
        data.Background = "#1B1B1C";
        data.Width = 220;
        data.Height = 34;
        return data;
    }

    /// <summary>
    /// Built directly rather than from the shared defaults, so only the properties listed here are
    /// set.
    /// </summary>
    private static LauncherElementData TaoInputTaiKhoan()
    {
        return new LauncherElementData
        {
            Type = LauncherElementType.Input,
            Text = "Account",
            FontFamily = "Segoe UI",
            FontSize = 14,
            Foreground = "#FFFFFF",
            Background = "#1B1B1C",
            Width = 250,
            Height = 34
        };
    }

    /// <summary>
    /// The only checkbox preset without an action, so SuyRaChucNangCaiDat finds it by the word
    /// "Window" in its text.
    /// </summary>
    private static LauncherElementData TaoCheckboxCuaSo()
    {
        var data = CauHinhNutChung.TaoDuLieuMacDinh("Window Mode");
        data.ButtonKind = "Checkbox";
        data.Text = "Window Mode";
        data.Background = "#1B1B1C";
        data.Width = 180;
        data.Height = 34;
        data.IsChecked = true;
        return data;
    }

    private static LauncherElementData TaoCheckbox60Fps()
    {
        var data = CauHinhNutChung.TaoDuLieuMacDinh("60 FPS");
        data.ButtonKind = "Checkbox";
        data.ButtonAction = "SettingsFps60";
        data.Text = "60 FPS";
        data.Background = "#1B1B1C";
        data.Width = 180;
        data.Height = 34;
        data.IsChecked = false;
        return data;
    }

    private static LauncherElementData TaoCheckboxAnTroChoi()
    {
        var data = CauHinhNutChung.TaoDuLieuMacDinh("Hide Game");
        data.ButtonKind = "Checkbox";
        data.ButtonAction = "SettingsHideGame";
        data.Text = "Hide Game";
        data.Background = "#1B1B1C";
        data.Width = 180;
        data.Height = 34;
        data.IsChecked = false;
        return data;
    }

    private static LauncherElementData TaoCheckboxCamera3D()
    {
        var data = CauHinhNutChung.TaoDuLieuMacDinh("Camera3D");
        data.ButtonKind = "Checkbox";
        data.ButtonAction = "SettingsCamera3D";
        data.Text = "Camera3D";
        data.Background = "#1B1B1C";
        data.Width = 180;
        data.Height = 34;
        data.IsChecked = false;
        return data;
    }

    /// <summary>
    /// Role Custom with an explicit action. The Save and Cancel presets are told apart by their
    /// action alone.
    /// </summary>
    private static LauncherElementData TaoNutHanhDong(string text, string action, string background)
    {
        var data = CauHinhNutChung.TaoDuLieuMacDinh(text);
        data.ButtonRole = "Custom";
        data.ButtonAction = action;
        data.Width = 100;
        data.Height = 36;
        data.Background = background;
        data.Foreground = "#FFFFFF";
        return data;
    }

    /// <summary>
    /// Shows the combined edit panel: role settings, visual editing and layout. On the settings
    /// surface, a settings-type element gets the settings-feature editor instead.
    /// </summary>
    public void ShowEditPanel(FrameworkElement element)
    {
        _activePanelKind = ButtonPanelKind.Selected;
        if (!TryBuildEditPanel(element, out var data, out var bang))
        {
            return;
        }

        if (_window.IsEditingSettingsSurface && LaNutCaiDat(data))
        {
            ShowSettingsFeatureEditPanel(element, data);
            return;
        }

        AddSettingsPanel(element, data, bang);
        AddEditVisualPanel(element, data, bang);
        AddLayoutPanel(bang);
        // TryBuildEditPanel leaves the flag set, so it is cleared here once every section is
        // added.
        _isBuildingPanel = false;
    }

    /// <summary>
    /// An element counts as a settings element when its role is OpenSettings, or when its kind,
    /// action or text match any settings feature.
    /// </summary>
    private bool LaNutCaiDat(LauncherElementData data)
    {
        return string.Equals(data.ButtonRole, "OpenSettings", StringComparison.OrdinalIgnoreCase)
            || !string.Equals(SuyRaChucNangCaiDat(data), "None", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Edits a settings-surface element in place. The feature is inferred from the data, resolution
    /// selects are repaired, and the role is fixed to OpenSettings. BuildRoot then rebuilds the
    /// section on every structural change, and each handler pushes the data to the live element
    /// through DongBoNut.ApDungDuLieu. A layout section from a separate editor build follows.
    /// </summary>
    private void ShowSettingsFeatureEditPanel(FrameworkElement element, LauncherElementData data)
    {
        var selectedSettingsFeature = SuyRaChucNangCaiDat(data);
        // An OpenSettings element whose data match no feature is edited as the plain settings
        // button.
        if (selectedSettingsFeature == "None")
        {
            selectedSettingsFeature = "OpenSettingsButton";
        }
        SuaDuLieuSelectCaiDatNeuBiLech(data, selectedSettingsFeature);
        data.ButtonRole = "OpenSettings";
        data.UpdateVisibilityMode = CauHinhNutChung.ChuanHoaAnHien(data.UpdateVisibilityMode);
        ApDungLoaiNutThem(data);

        var root = new StackPanel { Width = 240 };

        // Works like BuildBasicPanel, but every change writes to the element's own data and
        // refreshes the canvas before rebuilding.
        void BuildRoot()
        {
            _isBuildingPanel = true;
            root.Children.Clear();
            data.ButtonRole = "OpenSettings";
            data.ButtonKind = ChuanHoaLoaiNutThem(data.ButtonKind);
            data.UpdateVisibilityMode = CauHinhNutChung.ChuanHoaAnHien(data.UpdateVisibilityMode);
            ApDungLoaiNutThem(data);

            var roleBox = _congCu.TaoHopLuaChon(
                _boXuLyVaiTro.LayDanhSachVaiTro().Select(role => (role, LayTenVaiTro(role))).ToArray(),
                "OpenSettings");
            // The role is shown but locked, because this panel handles only OpenSettings elements.
            roleBox.IsEnabled = false;

            var settingsFeatureBox = _congCu.TaoHopLuaChon(TaoLuaChonChucNangCaiDat(), selectedSettingsFeature);
            settingsFeatureBox.SelectionChanged += (_, _) =>
            {
                if (_isBuildingPanel) return;
                selectedSettingsFeature = _congCu.LuaChonDuocChon(settingsFeatureBox);
                ApDungChucNangCaiDat(data, selectedSettingsFeature);
                DongBoNut.ApDungDuLieu(element, data);
                BuildRoot();
            };

            var visibilityBox = _boXuLyVaiTro.TaoHopAnHien("OpenSettings", data.UpdateVisibilityMode ?? "Always", _congCu.TaoHopLuaChon, CauHinhNutChung.ChuanHoaAnHien);
            visibilityBox.SelectionChanged += (_, _) =>
            {
                if (_isBuildingPanel) return;
                data.UpdateVisibilityMode = _congCu.LuaChonDuocChon(visibilityBox);
                DongBoNut.ApDungDuLieu(element, data);
            };

            var displayModeBox = _congCu.TaoHopLuaChon(TaoLuaChonLoaiNutThem(data.ButtonRole, data.ButtonAction), data.ButtonKind ?? "Standard");
            if (!ChoPhepSuaKieuHienThiThem(data, selectedSettingsFeature)) displayModeBox.IsEnabled = false;
            displayModeBox.SelectionChanged += (_, _) =>
            {
                if (_isBuildingPanel) return;
                data.ButtonKind = ChuanHoaLoaiNutThem(_congCu.LuaChonDuocChon(displayModeBox));
                ApDungLoaiNutThem(data);
                DongBoNut.ApDungDuLieu(element, data);
                BuildRoot();
            };

            var fillModeBox = _congCu.TaoHopLuaChon(TaoLuaChonNenNutThem(), ChuanHoaCheDoNenNutThem(data.ButtonFillMode, data.Background));
            fillModeBox.SelectionChanged += (_, _) =>
            {
                if (_isBuildingPanel) return;
                data.ButtonFillMode = _congCu.LuaChonDuocChon(fillModeBox);
                if (data.ButtonFillMode == "Transparent") data.Background = "#00000000";
                else if (string.Equals(data.Background, "#00000000", StringComparison.OrdinalIgnoreCase)) data.Background = "#0E8BD8";
                DongBoNut.ApDungDuLieu(element, data);
                BuildRoot();
            };
            // Picking a color from the single field forces the fill mode to Solid, and either
            // gradient picker forces Gradient. The stored mode therefore always matches the picker
            // that was used last.
            var backgroundField = UiFactory.CreateLabeledRow(_window.GetAppSettings().T("ButtonBackgroundColor1", _window.GetCurrentLanguage()), UiFactory.CreateColorPickerRow(_window.GetAppSettings().T("ButtonBackgroundColor", _window.GetCurrentLanguage()), data.Background ?? "#0E8BD8", value => { data.Background = value; data.ButtonFillMode = "Solid"; DongBoNut.ApDungDuLieu(element, data); }), 240);
            var backgroundGradientField1 = UiFactory.CreateLabeledRow(_window.GetAppSettings().T("ButtonBackgroundColor1", _window.GetCurrentLanguage()), UiFactory.CreateColorPickerRow(_window.GetAppSettings().T("ButtonBackgroundColor", _window.GetCurrentLanguage()), data.Background ?? "#0E8BD8", value => { data.Background = value; data.ButtonFillMode = "Gradient"; DongBoNut.ApDungDuLieu(element, data); }), 240);
            var backgroundGradientField2 = UiFactory.CreateLabeledRow(_window.GetAppSettings().T("ButtonBackgroundColor2", _window.GetCurrentLanguage()), UiFactory.CreateColorPickerRow(_window.GetAppSettings().T("ButtonFillGradientColor", _window.GetCurrentLanguage()), data.BackgroundSecondary ?? "#35B8FF", value => { data.BackgroundSecondary = value; data.ButtonFillMode = "Gradient"; DongBoNut.ApDungDuLieu(element, data); }), 240);
            var backgroundGradientRow = TaoHangHaiMauNenNutThem(backgroundGradientField1, backgroundGradientField2);
            var cornerBox = _congCu.TaoOSoSong(data.CornerRadius, value => { data.CornerRadius = Math.Max(0, value); DongBoNut.ApDungDuLieu(element, data); }, () => _isBuildingPanel);
            var borderModeBox = _congCu.TaoHopLuaChon(TaoLuaChonVienNutThem(), data.ButtonBorderThickness > 0 ? "Enabled" : "None");
            borderModeBox.SelectionChanged += (_, _) =>
            {
                if (_isBuildingPanel) return;
                data.ButtonBorderThickness = _congCu.LuaChonDuocChon(borderModeBox) == "Enabled" ? Math.Max(1, data.ButtonBorderThickness) : 0;
                DongBoNut.ApDungDuLieu(element, data);
                BuildRoot();
            };
            var borderThicknessBox = _congCu.TaoOSoSong(Math.Max(1, data.ButtonBorderThickness <= 0 ? 1 : data.ButtonBorderThickness), value => { data.ButtonBorderThickness = Math.Clamp(value, 1, 20); DongBoNut.ApDungDuLieu(element, data); }, () => _isBuildingPanel);
            var borderColorModeBox = _congCu.TaoHopLuaChon(TaoLuaChonCheDoMauVienNutThem(), ChuanHoaCheDoMauVienNutThem(data.ButtonBorderMode));
            borderColorModeBox.SelectionChanged += (_, _) =>
            {
                if (_isBuildingPanel) return;
                data.ButtonBorderMode = _congCu.LuaChonDuocChon(borderColorModeBox);
                DongBoNut.ApDungDuLieu(element, data);
                BuildRoot();
            };
            // The border pickers follow the same rule: the single field sets Solid and the
            // gradient pair sets Gradient.
            var borderColorField = UiFactory.CreateLabeledRow(_window.GetAppSettings().T("ButtonBorderColor", _window.GetCurrentLanguage()), UiFactory.CreateColorPickerRow(_window.GetAppSettings().T("ButtonBorderColor", _window.GetCurrentLanguage()), data.ButtonBorderColor ?? "#0B5F9A", value => { data.ButtonBorderColor = value; data.ButtonBorderMode = "Solid"; DongBoNut.ApDungDuLieu(element, data); }), 240);
            var borderGradientField1 = UiFactory.CreateLabeledRow(_window.GetAppSettings().T("ButtonBorderColor", _window.GetCurrentLanguage()), UiFactory.CreateColorPickerRow(_window.GetAppSettings().T("ButtonBorderColor", _window.GetCurrentLanguage()), data.ButtonBorderColor ?? "#0B5F9A", value => { data.ButtonBorderColor = value; data.ButtonBorderMode = "Gradient"; DongBoNut.ApDungDuLieu(element, data); }), 240);
            var borderGradientField2 = UiFactory.CreateLabeledRow(_window.GetAppSettings().T("ButtonBorderGradientColor", _window.GetCurrentLanguage()), UiFactory.CreateColorPickerRow(_window.GetAppSettings().T("ButtonBorderGradientColor", _window.GetCurrentLanguage()), data.ButtonBorderSecondary ?? "#6EC7FF", value => { data.ButtonBorderSecondary = value; data.ButtonBorderMode = "Gradient"; DongBoNut.ApDungDuLieu(element, data); }), 240);
            var borderGradientRow = TaoHangHaiMauNenNutThem(borderGradientField1, borderGradientField2);
            var selectOptionsBox = _congCu.TaoOTextSong(data.SelectOptions ?? _window.GetAppSettings().T("ButtonSelectPlaceholder", _window.GetCurrentLanguage()), value => { data.SelectOptions = value; DongBoNut.ApDungDuLieu(element, data); }, () => _isBuildingPanel);
            // The language editor is created only for LanguageSelect. It gets a callback so that
            // each language change also updates the element on the canvas.
            var languageWidget = selectedSettingsFeature == "LanguageSelect"
                ? TaoBangChonNgonNgu(data, () => DongBoNut.ApDungDuLieu(element, data))
                : null;
            var checkedStateCheck = TaoCheckBoxThem(_window.GetAppSettings().T("ButtonChecked", _window.GetCurrentLanguage()), data.IsChecked, value => { data.IsChecked = value; DongBoNut.ApDungDuLieu(element, data); });
            var groupNameBox = _congCu.TaoOTextSong(data.GroupName ?? string.Empty, value => { data.GroupName = value; DongBoNut.ApDungDuLieu(element, data); }, () => _isBuildingPanel);
            var stateNameBox = _congCu.TaoOTextSong(data.GroupState ?? string.Empty, value => { data.GroupState = value; DongBoNut.ApDungDuLieu(element, data); }, () => _isBuildingPanel);
            var defaultStateCheck = TaoCheckBoxThem(_window.GetAppSettings().T("ButtonDefaultState", _window.GetCurrentLanguage()), data.IsDefaultGroupState, value => { data.IsDefaultGroupState = value; DongBoNut.ApDungDuLieu(element, data); });
            var imagePathBox = TaoOAnhNutSua(element, data, () => data.ImagePath, value => data.ImagePath = value, true);
            var hoverImagePathBox = TaoOAnhNutSua(element, data, () => data.HoverImagePath, value => data.HoverImagePath = value);
            var pressedImagePathBox = TaoOAnhNutSua(element, data, () => data.PressedImagePath, value => data.PressedImagePath = value);

            root.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonRole", _window.GetCurrentLanguage()))); root.Children.Add(roleBox);
            root.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("SettingsFeaturePanel", _window.GetCurrentLanguage()))); root.Children.Add(settingsFeatureBox);
            root.Children.Add(UiFactory.CreateCaption(_window.GetAppSettings().T("ButtonVisibilityMode", _window.GetCurrentLanguage()))); root.Children.Add(visibilityBox);
            // languageWidget is non-null exactly when this condition holds, because both depend on
            // the same feature value.
            if (selectedSettingsFeature == "LanguageSelect") root.Children.Add(languageWidget!);
            ThemDieuKhienLoaiNutThem(root, data, displayModeBox, fillModeBox, backgroundField, backgroundGradientRow, cornerBox, borderModeBox, borderThicknessBox, borderColorModeBox, borderColorField, borderGradientRow, selectOptionsBox, ChoPhepSuaKieuHienThiThem(data, selectedSettingsFeature), ChoPhepSuaDanhSachLuaChonThem(data, selectedSettingsFeature), imagePathBox, hoverImagePathBox, pressedImagePathBox, checkedStateCheck, groupNameBox, stateNameBox, defaultStateCheck);
            _isBuildingPanel = false;
        }

        BuildRoot();

        _window.ToolPanel.Children.Add(UiFactory.CreateSection(_window.GetAppSettings().T("ButtonBasicSection", _window.GetCurrentLanguage()), root));
        // The flag is raised again while the shared editor control set is built for the layout
        // boxes, so values set during construction do not write to the element.
        _isBuildingPanel = true;
        var bang = new TrinhTaoBangChinhSuaNut(_window, _boXuLyVaiTro, _congCu, () => _isBuildingPanel, RefreshActivePanel).Tao(element, data);
        _isBuildingPanel = false;
        AddLayoutPanel(bang);
    }

    /// <summary>
    /// Infers the settings feature from the element's data. Explicit actions are checked first,
    /// then Input, then checkbox actions before text matches, then select heuristics, then the
    /// OpenSettings role; "None" means the element is not a settings element. The order matters: a
    /// checkbox with action SettingsFps60 and the text "Window" is Fps60Check, while a checkbox
    /// with no action and the text "Hide Game FPS" is HideGameCheck, because the hide-game text
    /// test comes before the FPS test.
    /// </summary>
    private string SuyRaChucNangCaiDat(LauncherElementData data)
    {
        if (string.Equals(data.ButtonAction, "OpenSettings", StringComparison.OrdinalIgnoreCase))
        {
            return "OpenSettingsButton";
        }
        if (string.Equals(data.ButtonAction, "SaveSettings", StringComparison.OrdinalIgnoreCase))
        {
            return "SaveButton";
        }
        if (string.Equals(data.ButtonAction, "CloseSettings", StringComparison.OrdinalIgnoreCase))
        {
            return "CancelButton";
        }
        // An Input counts as the account field only if its role is OpenSettings or its text
        // contains "Account". Other inputs fall through to the later tests.
        if (data.Type == LauncherElementType.Input || string.Equals(data.ButtonKind, "Input", StringComparison.OrdinalIgnoreCase))
        {
            if (string.Equals(data.ButtonRole, "OpenSettings", StringComparison.OrdinalIgnoreCase)
                || (data.Text ?? string.Empty).Contains("Account", StringComparison.OrdinalIgnoreCase))
            {
                return "AccountInput";
            }
        }
        if (string.Equals(data.ButtonKind, "Checkbox", StringComparison.OrdinalIgnoreCase)
            && string.Equals(data.ButtonAction, "SettingsFps60", StringComparison.OrdinalIgnoreCase))
        {
            return "Fps60Check";
        }
        if (string.Equals(data.ButtonKind, "Checkbox", StringComparison.OrdinalIgnoreCase)
            && string.Equals(data.ButtonAction, "SettingsHideGame", StringComparison.OrdinalIgnoreCase))
        {
            return "HideGameCheck";
        }
        if (string.Equals(data.ButtonKind, "Checkbox", StringComparison.OrdinalIgnoreCase)
            && ((data.Text ?? string.Empty).Contains("Hide Game", StringComparison.OrdinalIgnoreCase)
                || (data.Text ?? string.Empty).Contains("Hidegame", StringComparison.OrdinalIgnoreCase)
                || (data.Text ?? string.Empty).Contains("Ẩn trò chơi", StringComparison.OrdinalIgnoreCase)))
        {
            return "HideGameCheck";
        }
        if (string.Equals(data.ButtonKind, "Checkbox", StringComparison.OrdinalIgnoreCase)
            && string.Equals(data.ButtonAction, "SettingsCamera3D", StringComparison.OrdinalIgnoreCase))
        {
            return "Camera3DCheck";
        }
        if (string.Equals(data.ButtonKind, "Checkbox", StringComparison.OrdinalIgnoreCase)
            && ((data.Text ?? string.Empty).Contains("Camera3D", StringComparison.OrdinalIgnoreCase)
                || (data.Text ?? string.Empty).Contains("Camera 3D", StringComparison.OrdinalIgnoreCase)))
        {
            return "Camera3DCheck";
        }
        // The FPS text test comes after the camera and hide-game tests, and the "Window" text test
        // after it, so a text containing several keywords takes the earliest match.
        if (string.Equals(data.ButtonKind, "Checkbox", StringComparison.OrdinalIgnoreCase)
            && (data.Text ?? string.Empty).Contains("FPS", StringComparison.OrdinalIgnoreCase))
        {
            return "Fps60Check";
        }
        if (string.Equals(data.ButtonKind, "Checkbox", StringComparison.OrdinalIgnoreCase)
            && (data.Text ?? string.Empty).Contains("Window", StringComparison.OrdinalIgnoreCase))
        {
            return "WindowModeCheck";
        }
        if (string.Equals(data.ButtonKind, "Select", StringComparison.OrdinalIgnoreCase))
        {
            var text = data.Text ?? string.Empty;
            var options = data.SelectOptions ?? string.Empty;
            // A select counts as the resolution picker if its action, its text, or its options
            // (containing 800x600 or 1920x1080) match. This test runs before the language test.
            if (string.Equals(data.ButtonAction, "SettingsResolution", StringComparison.OrdinalIgnoreCase)
                || text.Contains("Resolution", StringComparison.OrdinalIgnoreCase)
                || options.Contains("800x600", StringComparison.OrdinalIgnoreCase)
                || options.Contains("1920x1080", StringComparison.OrdinalIgnoreCase))
            {
                return "ResolutionSelect";
            }
            if (string.Equals(data.ButtonAction, "SettingsLanguage", StringComparison.OrdinalIgnoreCase)
                || text.Contains("Language", StringComparison.OrdinalIgnoreCase)
                || options.Contains("Vietnamese", StringComparison.OrdinalIgnoreCase)
                || options.Contains("English", StringComparison.OrdinalIgnoreCase)
                || LaDanhSachMaNgonNgu(options))
            {
                return "LanguageSelect";
            }
        }
        // A non-OpenSettings element that matched nothing is not a settings element.
        return string.Equals(data.ButtonRole, "OpenSettings", StringComparison.OrdinalIgnoreCase)
            ? "OpenSettingsButton"
            : "None";
    }

    /// <summary>
    /// Returns true only when every "|" entry's code, meaning the part before "=", is in the fixed
    /// catalog. "En|Vn=Tiếng Việt" gives true, "En|Xx" gives false, and an empty string gives false
    /// because there are no parts.
    /// </summary>
    private static bool LaDanhSachMaNgonNgu(string options)
    {
        var parts = options.Split('|', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        return parts.Length > 0 && parts.All(part =>
        {
            var separator = part.IndexOf('=');
            var code = separator > 0 ? part[..separator].Trim() : part.Trim();
            return NgonNguCaiDatCoDinh().Any(item => string.Equals(item.Code, code, StringComparison.OrdinalIgnoreCase));
        });
    }

    /// <summary>
    /// Only resolution selects are touched. Their kind, action and option list are reset to the
    /// preset's values, replacing any stored option list.
    /// </summary>
    private static void SuaDuLieuSelectCaiDatNeuBiLech(LauncherElementData data, string selectedSettingsFeature)
    {
        if (!string.Equals(selectedSettingsFeature, "ResolutionSelect", StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        data.ButtonKind = "Select";
        data.ButtonAction = "SettingsResolution";
        data.SelectOptions = "800x600 4x3|1024x768 4x3|1280x720 16x9 (Wide)|1280x800 16x10 (Wide)|1280x960 4x3|1440x1080 4x3|1600x900 16x9 (Wide)|1600x1200 4x3|1680x1050 16x10 (Wide)|1920x1080 16x9 (Wide)|1920x1200 16x10 (Wide)|1920x1440 4x3|2048x1536 4x3|2560x1440 16x9 (Wide)|2560x1600 16x10 (Wide)|3840x2160 16x9 (Wide)|1152x864 4x3";
    }

    /// <summary>
    /// Each public Show method follows the same pattern: record the panel kind, validate and
    /// prepare through TryBuildEditPanel, add its sections, then clear the flag. A rejected element
    /// leaves the tool panel as it was.
    /// </summary>
    public void ShowTextPanel(FrameworkElement element)
    {
        _activePanelKind = ButtonPanelKind.Text;
        if (!TryBuildEditPanel(element, out _, out var bang))
        {
            return;
        }

        AddTextPanel(bang);
        _isBuildingPanel = false;
    }

    public void ShowEditVisualPanel(FrameworkElement element)
    {
        _activePanelKind = ButtonPanelKind.EditVisual;
        if (!TryBuildEditPanel(element, out var data, out var bang))
        {
            return;
        }

        if (_window.IsEditingSettingsSurface && LaNutCaiDat(data))
        {
            ShowSettingsFeatureEditPanel(element, data);
            return;
        }

        AddEditVisualPanel(element, data, bang);
        _isBuildingPanel = false;
    }

    public void ShowSettingsPanel(FrameworkElement element)
    {
        _activePanelKind = ButtonPanelKind.Settings;
        if (!TryBuildEditPanel(element, out var data, out var bang))
        {
            return;
        }

        AddSettingsPanel(element, data, bang);
        _isBuildingPanel = false;
    }

    public void ShowEffectPanel(FrameworkElement element)
    {
        _activePanelKind = ButtonPanelKind.Effect;
        if (!TryBuildEditPanel(element, out var data, out var bang))
        {
            return;
        }

        AddEffectPanel(element, data, bang);
        _isBuildingPanel = false;
    }

    /// <summary>
    /// The editor control set is built but not used here. AddImageStatePanel sets
    /// UseImageBackground to true before it builds the image-state section.
    /// </summary>
    public void ShowImageStatePanel(FrameworkElement element)
    {
        _activePanelKind = ButtonPanelKind.ImageState;
        if (!TryBuildEditPanel(element, out var data, out _))
        {
            return;
        }

        AddImageStatePanel(element, data);
        _isBuildingPanel = false;
    }

    public void ShowCustomizePanel(FrameworkElement element)
    {
        _activePanelKind = ButtonPanelKind.Customize;
        if (!TryBuildEditPanel(element, out var data, out var bang))
        {
            return;
        }

        AddCustomizePanel(element, data, bang);
        _isBuildingPanel = false;
    }

    public void ShowLayoutPanel(FrameworkElement element)
    {
        _activePanelKind = ButtonPanelKind.Layout;
        if (!TryBuildEditPanel(element, out _, out var bang))
        {
            return;
        }

        AddLayoutPanel(bang);
        _isBuildingPanel = false;
    }

    /// <summary>
    /// Accepts only elements whose Tag holds data of type Button, Group or Input; anything else
    /// returns false with no side effects. On success the tool panel is cleared, the element's own
    /// data is normalized (an Input gets kind Input), the shared editor control set is built, and
    /// the flag is left true for the caller to clear.
    /// </summary>
    private bool TryBuildEditPanel(FrameworkElement element, out LauncherElementData? data, out BangChinhSuaNut? bang)
    {
        data = null;
        bang = null;
        var edited = element.Tag as LauncherElementData;
        if (edited is not { Type: LauncherElementType.Button or LauncherElementType.Group or LauncherElementType.Input })
        {
            return false;
        }

        // Raised before the controls are built, so values assigned during construction do not
        // write back to the element.
        _isBuildingPanel = true;
        _window.ToolPanel.Children.Clear();
        _window.SetPropertyTitle(_window.GetAppSettings().T("AddButton", _window.GetCurrentLanguage()));
        if (edited.Type == LauncherElementType.Input)
        {
            edited.ButtonKind = "Input";
        }
        edited.ButtonRole = _boXuLyVaiTro.ChuanHoaVaiTro(edited.ButtonRole, edited.ButtonAction);
        edited.ButtonKind = CauHinhNutChung.ChuanHoaLoaiNut(edited.ButtonKind);
        edited.UpdateVisibilityMode = CauHinhNutChung.ChuanHoaAnHien(edited.UpdateVisibilityMode);
        var taoBangChinhSua = new TrinhTaoBangChinhSuaNut(_window, _boXuLyVaiTro, _congCu, () => _isBuildingPanel, RefreshActivePanel);
        bang = taoBangChinhSua.Tao(element, edited);
        data = edited;
        return true;
    }

    private void AddTextPanel(BangChinhSuaNut bang)
    {
        _window.ToolPanel.Children.Add(_buttonTextPanel.Tao(bang.ContentBox, bang.FontComboBox, bang.FontSizeBox, bang.TextColorField, bang.AlignBox));
    }

    private void AddEditVisualPanel(FrameworkElement element, LauncherElementData data, BangChinhSuaNut bang)
    {
        _window.ToolPanel.Children.Add(_buttonEditPanel.Tao(element, data));
    }

    /// <summary>
    /// The settings section uses the role and action selected in the shared editor, and the role
    /// control list built from them.
    /// </summary>
    private void AddSettingsPanel(FrameworkElement element, LauncherElementData data, BangChinhSuaNut bang)
    {
        _window.ToolPanel.Children.Add(_buttonSettingsPanel.Tao(
            bang.RoleBox,
            _boXuLyVaiTro.XayDungDieuKhienVaiTro(
                bang.SelectedRole,
                bang.SelectedAction,
                bang.RoleActionBox,
                bang.LinkBox,
                bang.WindowTitleBox,
                bang.WindowContentBox,
                bang.TargetGroupBox,
                bang.TargetStateBox,
                bang.ServerBox,
                bang.RequireUpdateCheck,
                bang.UpdateLauncherAutoCheck,
                bang.UpdateLauncherWithButtonCheck,
                bang.UpdateGameWithButtonCheck),
            bang.VisibilityBox));
    }

    private void AddEffectPanel(FrameworkElement element, LauncherElementData data, BangChinhSuaNut bang)
    {
        _window.ToolPanel.Children.Add(_buttonEffectPanel.Tao(bang.IdleEffectBox, bang.HoverCategoryBox, bang.HoverBox, bang.ClickBox));
    }

    private void AddImageStatePanel(FrameworkElement element, LauncherElementData data)
    {
        data.UseImageBackground = true;
        _window.ToolPanel.Children.Add(_trinhTaoPanelAnhNut.Tao(element, data, false));
    }

    private void AddCustomizePanel(FrameworkElement element, LauncherElementData data, BangChinhSuaNut bang)
    {
        _window.ToolPanel.Children.Add(_buttonCustomizePanel.Build(
            element,
            data,
            bang.DisplayModeBox,
            bang.BackgroundField,
            bang.CornerBox,
            bang.SelectOptionsBox,
            bang.CheckedStateCheck,
            bang.GroupNameBox,
            bang.StateNameBox,
            bang.DefaultStateCheck,
            bang.ButtonKind));
    }

    private void AddLayoutPanel(BangChinhSuaNut bang)
    {
        _window.ToolPanel.Children.Add(_buttonLayoutPanel.Tao(bang.XBox, bang.YBox, bang.WidthBox, bang.HeightBox));
    }

    /// <summary>
    /// Rebuilds the combined edit panel for the current selection, if there is one.
    /// </summary>
    private void RefreshSelectionPanel()
    {
        if (_window.SelectedElement is not null)
        {
            ShowEditPanel(_window.SelectedElement);
        }
    }

    /// <summary>
    /// Passed to the shared edit builder as its refresh callback. It rebuilds the panel kind
    /// recorded by the last Show call for the current selection, and does nothing when nothing is
    /// selected or no panel has been shown.
    /// </summary>
    private void RefreshActivePanel()
    {
        if (_window.SelectedElement is null)
        {
            return;
        }

        switch (_activePanelKind)
        {
            case ButtonPanelKind.Text:
                ShowTextPanel(_window.SelectedElement);
                break;
            case ButtonPanelKind.EditVisual:
                ShowEditVisualPanel(_window.SelectedElement);
                break;
            case ButtonPanelKind.Settings:
                ShowSettingsPanel(_window.SelectedElement);
                break;
            case ButtonPanelKind.Effect:
                ShowEffectPanel(_window.SelectedElement);
                break;
            case ButtonPanelKind.ImageState:
                ShowEditVisualPanel(_window.SelectedElement);
                break;
            case ButtonPanelKind.Customize:
                ShowSettingsPanel(_window.SelectedElement);
                break;
            case ButtonPanelKind.Layout:
                ShowLayoutPanel(_window.SelectedElement);
                break;
            case ButtonPanelKind.Selected:
                ShowEditPanel(_window.SelectedElement);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Labels come from the key "ButtonRole" followed by the role, so "Update" looks up
    /// "ButtonRoleUpdate". SelectServer uses the "Server" key instead, with a null result replaced
    /// by an empty string.
    /// </summary>
    private string LayTenVaiTro(string role)
    {
        return role == "SelectServer"
            ? _window.GetAppSettings().T("Server", _window.GetCurrentLanguage()) ?? string.Empty
            : _window.GetAppSettings().T($"ButtonRole{role}", _window.GetCurrentLanguage());
    }

    /// <summary>
    /// The panel last shown for the selected element. It is set by the public Show methods and read
    /// only by RefreshActivePanel.
    /// </summary>
    private enum ButtonPanelKind
    {
        None,
        Selected,
        Text,
        EditVisual,
        Settings,
        Effect,
        ImageState,
        Customize,
        Layout
    }
}
