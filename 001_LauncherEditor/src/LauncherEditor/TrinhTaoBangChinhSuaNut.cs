/*
 * Builds the editing controls for one launcher button element and wires each one so that an edit
 * writes into the element's LauncherElementData and then re-applies that data to the element
 * through DongBoNut.ApDungDuLieu. Tao creates the controls through the shared CongCuDieuKhienNut
 * helper. Each combo-box handler first asks the "panel is being built" callback and returns if it
 * is true, so selections made while the panel is being filled change nothing. Selections that
 * change which options make sense (role, action, display mode, hover category) also call the
 * refresh callback so the panel is rebuilt. Position and size edits go through the window's
 * PlaceElement instead of the data object.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LauncherEditor;

/// <summary>
/// Stateless apart from the injected collaborators; one instance can call Tao for different
/// elements, and each call captures its own element and data in the handlers it attaches.
/// </summary>
internal sealed class TrinhTaoBangChinhSuaNut
{
    /// <summary>
    /// Source of translated labels (via GetAppSettings().T with the current language),
    /// update-server options and element placement.
    /// </summary>
    private readonly MainWindow _window;
    private readonly BoXuLyVaiTroNut _boXuLyVaiTro;
    private readonly CongCuDieuKhienNut _congCu;
    /// <summary>
    /// Returns true while the editor panel is being populated; each SelectionChanged handler here
    /// checks it first and returns, and it is also passed to the text and number box factories.
    /// </summary>
    private readonly Func<bool> _dangXayDungPanel;
    /// <summary>
    /// Asks the owner to rebuild the panel; invoked after changes that alter which controls or
    /// option lists should be shown.
    /// </summary>
    private readonly Action _lamMoiPanel;

    public TrinhTaoBangChinhSuaNut(
        MainWindow window,
        BoXuLyVaiTroNut boXuLyVaiTro,
        CongCuDieuKhienNut congCu,
        Func<bool> dangXayDungPanel,
        Action lamMoiPanel)
    {
        _window = window;
        _boXuLyVaiTro = boXuLyVaiTro;
        _congCu = congCu;
        _dangXayDungPanel = dangXayDungPanel;
        _lamMoiPanel = lamMoiPanel;
    }

    /// <summary>
    /// Creates every control, attaches its handler, and returns them together in a BangChinhSuaNut
    /// along with the normalized kind, role and action. Handlers mutate the passed data object
    /// directly, so the caller must pass the live data that belongs to the element.
    /// </summary>
    public BangChinhSuaNut Tao(FrameworkElement element, LauncherElementData data)
    {
        var roleBox = TaoRoleBox(element, data);
        var displayModeBox = TaoDisplayModeBox(element, data);
        var roleActionBox = TaoRoleActionBox(element, data);
        // A null Text is shown as an empty string; each edit stores the value and re-syncs the
        // element.
        var contentBox = _congCu.TaoOTextSong(data.Text ?? string.Empty, value =>
        {
            data.Text = value;
            DongBoNut.ApDungDuLieu(element, data);
        }, _dangXayDungPanel);
        var fontComboBox = _congCu.TaoHopFont(data.FontFamily);
        
        // Only a string selection is applied, so an empty or non-string selection leaves
        // FontFamily unchanged.
        fontComboBox.SelectionChanged += (_, _) =>
        {
            if (_dangXayDungPanel())
            {
                return;
            }

            if (fontComboBox.SelectedItem is string selectedFont)
            {
                data.FontFamily = selectedFont;
                DongBoNut.ApDungDuLieu(element, data);
            }
        };
        // A stored size of zero or less is shown as 16; edits are clamped to at least 8, so typing
        // 5 stores 8.
        var fontSizeBox = _congCu.TaoOSoSong(data.FontSize <= 0 ? 16 : data.FontSize, value =>
        {
            data.FontSize = Math.Max(8, value);
            DongBoNut.ApDungDuLieu(element, data);
        }, _dangXayDungPanel);
        // The same translated "TextColor" text is used for the row label and the picker; a null
        // Foreground starts the picker at "#FFFFFF".
        var textColorField = UiFactory.CreateLabeledRow(_window.GetAppSettings().T("TextColor", _window.GetCurrentLanguage()), UiFactory.CreateColorPickerRow(_window.GetAppSettings().T("TextColor", _window.GetCurrentLanguage()), data.Foreground ?? "#FFFFFF", value =>
        {
            data.Foreground = value;
            DongBoNut.ApDungDuLieu(element, data);
        }), 240);
        // A null Background starts the picker at "#0E8BD8"; picking a colour stores the picker's
        // value string unchanged.
        var backgroundField = UiFactory.CreateLabeledRow(_window.GetAppSettings().T("ButtonBackgroundColor", _window.GetCurrentLanguage()), UiFactory.CreateColorPickerRow(_window.GetAppSettings().T("ButtonBackgroundColor", _window.GetCurrentLanguage()), data.Background ?? "#0E8BD8", value =>
        {
            data.Background = value;
            DongBoNut.ApDungDuLieu(element, data);
        }), 240);
        // Negative radii are clamped to 0, so -3 is stored as 0.
        var cornerBox = _congCu.TaoOSoSong(data.CornerRadius, value =>
        {
            data.CornerRadius = Math.Max(0, value);
            DongBoNut.ApDungDuLieu(element, data);
        }, _dangXayDungPanel);
        // Each option is a (value, label) pair: the first item is the stored alignment key, the
        // second the translated text; a null TextAlignment starts on "Center".
        var alignBox = _congCu.TaoHopLuaChon(new[] { ("Left", _window.GetAppSettings().T("ButtonAlignLeft", _window.GetCurrentLanguage())), ("Center", _window.GetAppSettings().T("ButtonAlignCenter", _window.GetCurrentLanguage())), ("Right", _window.GetAppSettings().T("ButtonAlignRight", _window.GetCurrentLanguage())) }, data.TextAlignment ?? "Center");
        
        alignBox.SelectionChanged += (_, _) =>
        {
            if (_dangXayDungPanel())
            {
                return;
            }

            data.TextAlignment = _congCu.LuaChonDuocChon(alignBox);
            DongBoNut.ApDungDuLieu(element, data);
        };
        
        // Unknown effect names are rewritten to "None" before the boxes are created so the initial
        // selection matches an option; this writes back into data even if the user changes
        // nothing.
        data.ButtonIdleEffect = NormalizeIdleEffect(data.ButtonIdleEffect);
        data.HoverEffect = NormalizeHoverEffect(data.HoverEffect);
        data.ClickEffect = NormalizeClickEffect(data.ClickEffect);
        
        var idleEffectBox = _congCu.TaoHopLuaChon(CreateIdleEffectOptions(), data.ButtonIdleEffect);
        
        idleEffectBox.SelectionChanged += (_, _) =>
        {
            if (_dangXayDungPanel())
            {
                return;
            }

            data.ButtonIdleEffect = _congCu.LuaChonDuocChon(idleEffectBox);
            DongBoNut.ApDungDuLieu(element, data);
        };
        
        // The category shown is derived from the current effect rather than stored, e.g.
        // HoverEffect "Lift" selects "Move".
        var hoverCategoryBox = _congCu.TaoHopLuaChon(CreateHoverCategoryOptions(), ResolveHoverCategory(data.HoverEffect));
        
        hoverCategoryBox.SelectionChanged += (_, _) =>
        {
            if (_dangXayDungPanel())
            {
                return;
            }

            // Switching category replaces the effect with that category's default (Move gives
            // "Scale") and rebuilds the panel, because hoverBox's option list was fixed for the
            // old category when it was created.
            data.HoverEffect = DefaultHoverEffectForCategory(_congCu.LuaChonDuocChon(hoverCategoryBox));
            DongBoNut.ApDungDuLieu(element, data);
            _lamMoiPanel();
        };
        
        // Offers only the effects of the current category; for category "None" the single option
        // is "None".
        var hoverBox = _congCu.TaoHopLuaChon(CreateHoverEffectOptions(ResolveHoverCategory(data.HoverEffect)), data.HoverEffect);
        
        hoverBox.SelectionChanged += (_, _) =>
        {
            if (_dangXayDungPanel())
            {
                return;
            }

            data.HoverEffect = _congCu.LuaChonDuocChon(hoverBox);
            DongBoNut.ApDungDuLieu(element, data);
        };
        
        var clickBox = _congCu.TaoHopLuaChon(CreateClickEffectOptions(), data.ClickEffect);
        
        clickBox.SelectionChanged += (_, _) =>
        {
            if (_dangXayDungPanel())
            {
                return;
            }

            data.ClickEffect = _congCu.LuaChonDuocChon(clickBox);
            DongBoNut.ApDungDuLieu(element, data);
        };
        
        // For the Update role (case-insensitive) the box starts from UpdateLauncherExecutable,
        // falling back to ButtonLink, then empty; an edit always sets ButtonLink and, for Update,
        // also UpdateLauncherExecutable.
        var linkBox = _congCu.TaoOTextSong(string.Equals(data.ButtonRole, "Update", StringComparison.OrdinalIgnoreCase) ? (data.UpdateLauncherExecutable ?? data.ButtonLink ?? string.Empty) : (data.ButtonLink ?? string.Empty), value =>
        {
            data.ButtonLink = value;
            if (string.Equals(data.ButtonRole, "Update", StringComparison.OrdinalIgnoreCase))
            {
                data.UpdateLauncherExecutable = value;
            }
            DongBoNut.ApDungDuLieu(element, data);
        }, _dangXayDungPanel);
        var windowTitleBox = _congCu.TaoOTextSong(data.ButtonWindowTitle ?? string.Empty, value =>
        {
            data.ButtonWindowTitle = value;
            DongBoNut.ApDungDuLieu(element, data);
        }, _dangXayDungPanel);
        var windowContentBox = _congCu.TaoOTextNhieuDong(data.ButtonWindowContent ?? string.Empty, value =>
        {
            data.ButtonWindowContent = value;
            DongBoNut.ApDungDuLieu(element, data);
        }, _dangXayDungPanel);
        var targetGroupBox = _congCu.TaoOTextSong(data.ButtonTargetGroup ?? string.Empty, value =>
        {
            data.ButtonTargetGroup = value;
            DongBoNut.ApDungDuLieu(element, data);
        }, _dangXayDungPanel);
        var targetStateBox = _congCu.TaoOTextSong(data.ButtonTargetState ?? string.Empty, value =>
        {
            data.ButtonTargetState = value;
            DongBoNut.ApDungDuLieu(element, data);
        }, _dangXayDungPanel);
        // Option values are index strings; a negative stored index is shown as "0".
        var serverBox = _congCu.TaoHopLuaChon(_window.GetUpdateServerOptions(), Math.Max(0, data.ButtonServerIndex).ToString());
        
        serverBox.SelectionChanged += (_, _) =>
        {
            if (_dangXayDungPanel())
            {
                return;
            }

            // A value that does not parse as an integer is ignored; a parsed negative index is
            // stored as 0.
            if (int.TryParse(_congCu.LuaChonDuocChon(serverBox), out var nextIndex))
            {
                data.ButtonServerIndex = Math.Max(0, nextIndex);
                DongBoNut.ApDungDuLieu(element, data);
            }
        };
        
        // The role handler builds the visibility box for the normalized role, using this helper's
        // combo factory and CauHinhNutChung.ChuanHoaAnHien; a null mode starts as "Always".
        var visibilityBox = _boXuLyVaiTro.TaoHopAnHien(
            _boXuLyVaiTro.ChuanHoaVaiTro(data.ButtonRole, data.ButtonAction),
            data.UpdateVisibilityMode ?? "Always",
            _congCu.TaoHopLuaChon,
            CauHinhNutChung.ChuanHoaAnHien);
        
        visibilityBox.SelectionChanged += (_, _) =>
        {
            if (_dangXayDungPanel())
            {
                return;
            }

            data.UpdateVisibilityMode = _congCu.LuaChonDuocChon(visibilityBox);
            DongBoNut.ApDungDuLieu(element, data);
        };
        // Checkbox edits apply immediately; TaoCheckBox sets IsChecked before attaching its
        // handlers, so the starting value does not fire them.
        var requireUpdateCheck = TaoCheckBox(_window.GetAppSettings().T("ButtonRequireUpdateBeforeAction", _window.GetCurrentLanguage()), data.RequireUpdateBeforeAction, value =>
        {
            data.RequireUpdateBeforeAction = value;
            DongBoNut.ApDungDuLieu(element, data);
        });
        var updateLauncherAutoCheck = TaoCheckBox(_window.GetAppSettings().T("ButtonUpdateLauncherAuto", _window.GetCurrentLanguage()), data.UpdateLauncherAutomatically, value =>
        {
            data.UpdateLauncherAutomatically = value;
            DongBoNut.ApDungDuLieu(element, data);
        });
        var updateLauncherWithButtonCheck = TaoCheckBox(_window.GetAppSettings().T("ButtonUpdateLauncherWithButton", _window.GetCurrentLanguage()), data.UpdateLauncherWithButton, value =>
        {
            data.UpdateLauncherWithButton = value;
            DongBoNut.ApDungDuLieu(element, data);
        });
        // Shown checked and disabled with no handler, so it never changes data.
        var updateGameWithButtonCheck = new CheckBox
        {
            Content = _window.GetAppSettings().T("ButtonUpdateGameWithButton", _window.GetCurrentLanguage()),
            Foreground = Brushes.White,
            IsChecked = true,
            IsEnabled = false,
            Margin = new Thickness(0, 4, 0, 8)
        };
        // When SelectOptions is null the box shows the translated placeholder text; that text only
        // becomes data once the box reports an edit.
        var selectOptionsBox = _congCu.TaoOTextSong(data.SelectOptions ?? _window.GetAppSettings().T("ButtonSelectPlaceholder", _window.GetCurrentLanguage()), value =>
        {
            data.SelectOptions = value;
            DongBoNut.ApDungDuLieu(element, data);
        }, _dangXayDungPanel);
        var checkedStateCheck = TaoCheckBox(_window.GetAppSettings().T("ButtonChecked", _window.GetCurrentLanguage()), data.IsChecked, value =>
        {
            data.IsChecked = value;
            DongBoNut.ApDungDuLieu(element, data);
        });
        var groupNameBox = _congCu.TaoOTextSong(data.GroupName ?? string.Empty, value =>
        {
            data.GroupName = value;
            DongBoNut.ApDungDuLieu(element, data);
        }, _dangXayDungPanel);
        var stateNameBox = _congCu.TaoOTextSong(data.GroupState ?? string.Empty, value =>
        {
            data.GroupState = value;
            DongBoNut.ApDungDuLieu(element, data);
        }, _dangXayDungPanel);
        var defaultStateCheck = TaoCheckBox(_window.GetAppSettings().T("ButtonDefaultState", _window.GetCurrentLanguage()), data.IsDefaultGroupState, value =>
        {
            data.IsDefaultGroupState = value;
            DongBoNut.ApDungDuLieu(element, data);
        });
        // Moving on one axis keeps the other coordinate and the current size, read fresh from the
        // element at edit time.
        var xBox = _congCu.TaoOSoSong(Canvas.GetLeft(element), value =>
        {
            _window.PlaceElement(element, value, Canvas.GetTop(element), element.Width, element.Height);
        }, _dangXayDungPanel);
        var yBox = _congCu.TaoOSoSong(Canvas.GetTop(element), value =>
        {
            _window.PlaceElement(element, Canvas.GetLeft(element), value, element.Width, element.Height);
        }, _dangXayDungPanel);
        // Widths below 10 are clamped (4 becomes 10); the element is resized first, then
        // CapNhatKichThuocTag copies the new size back.
        var widthBox = _congCu.TaoOSoSong(element.Width, value =>
        {
            _window.PlaceElement(element, Canvas.GetLeft(element), Canvas.GetTop(element), Math.Max(10, value), element.Height);
            DongBoNut.CapNhatKichThuocTag(element, data);
        }, _dangXayDungPanel);
        // Same as width: height is clamped to at least 10 before placement, then the size is
        // synced back.
        var heightBox = _congCu.TaoOSoSong(element.Height, value =>
        {
            _window.PlaceElement(element, Canvas.GetLeft(element), Canvas.GetTop(element), element.Width, Math.Max(10, value));
            DongBoNut.CapNhatKichThuocTag(element, data);
        }, _dangXayDungPanel);

        // A null ButtonAction is reported as "None"; role and kind pass through the same
        // normalizers used elsewhere here.
        return new BangChinhSuaNut
        {
            RoleBox = roleBox, DisplayModeBox = displayModeBox, RoleActionBox = roleActionBox,
            ContentBox = contentBox, FontComboBox = fontComboBox, FontSizeBox = fontSizeBox,
            TextColorField = textColorField, BackgroundField = backgroundField, CornerBox = cornerBox,
            AlignBox = alignBox,
            IdleEffectBox = idleEffectBox, HoverCategoryBox = hoverCategoryBox, HoverBox = hoverBox, ClickBox = clickBox,
            LinkBox = linkBox, WindowTitleBox = windowTitleBox, WindowContentBox = windowContentBox,
            TargetGroupBox = targetGroupBox, TargetStateBox = targetStateBox, ServerBox = serverBox, VisibilityBox = visibilityBox,
            RequireUpdateCheck = requireUpdateCheck, UpdateLauncherAutoCheck = updateLauncherAutoCheck,
            UpdateLauncherWithButtonCheck = updateLauncherWithButtonCheck, UpdateGameWithButtonCheck = updateGameWithButtonCheck,
            SelectOptionsBox = selectOptionsBox, CheckedStateCheck = checkedStateCheck,
            GroupNameBox = groupNameBox, StateNameBox = stateNameBox, DefaultStateCheck = defaultStateCheck,
            XBox = xBox, YBox = yBox, WidthBox = widthBox, HeightBox = heightBox,
            ButtonKind = CauHinhNutChung.ChuanHoaLoaiNut(data.ButtonKind),
            SelectedRole = _boXuLyVaiTro.ChuanHoaVaiTro(data.ButtonRole, data.ButtonAction),
            SelectedAction = data.ButtonAction ?? "None"
        };
    }

    /// <summary>
    /// Options come from the role handler's list with translated labels; the initial selection is
    /// the role normalized with the current action.
    /// </summary>
    private ComboBox TaoRoleBox(FrameworkElement element, LauncherElementData data)
    {
        var currentRole = _boXuLyVaiTro.ChuanHoaVaiTro(data.ButtonRole, data.ButtonAction);
        var roleOptions = _boXuLyVaiTro.LayDanhSachVaiTro().Select(role => (role, LayTenVaiTro(role))).ToArray();
        var roleBox = _congCu.TaoHopLuaChon(roleOptions, currentRole);
        
        roleBox.SelectionChanged += (_, _) =>
        {
            if (_dangXayDungPanel())
            {
                return;
            }

            // After storing the new role, ApDungMacDinh fills in that role's defaults before the
            // element is synced, and the panel is rebuilt to show the fields the role needs.
            data.ButtonRole = _congCu.LuaChonDuocChon(roleBox);
            _boXuLyVaiTro.ApDungMacDinh(data, data.ButtonRole);
            DongBoNut.ApDungDuLieu(element, data);
            _lamMoiPanel();
        };
        
        return roleBox;
    }

    /// <summary>
    /// For a button-only role whose kind is not "Image" the box starts on "Standard", so a stored
    /// kind such as "Checkbox" is shown as Standard; otherwise the normalized kind is selected.
    /// </summary>
    private ComboBox TaoDisplayModeBox(FrameworkElement element, LauncherElementData data)
    {
        var displayModeBox = _congCu.TaoHopLuaChon(
            TaoLuaChonLoaiHienThi(data),
            CauHinhNutChung.ChiChoNutBam(_boXuLyVaiTro.ChuanHoaVaiTro(data.ButtonRole, data.ButtonAction), data.ButtonAction)
                && CauHinhNutChung.ChuanHoaLoaiNut(data.ButtonKind) != "Image"
                    ? "Standard"
                    : CauHinhNutChung.ChuanHoaLoaiNut(data.ButtonKind));
        
        displayModeBox.SelectionChanged += (_, _) =>
        {
            if (_dangXayDungPanel())
            {
                return;
            }

            // Order matters: the chosen kind is normalized, then limited by the current action,
            // then its display settings are applied, all before the element is synced and the
            // panel rebuilt.
            data.ButtonKind = CauHinhNutChung.ChuanHoaLoaiNut(_congCu.LuaChonDuocChon(displayModeBox));
            CauHinhNutChung.GioiHanLoaiNutTheoHanhDong(data);
            CauHinhNutChung.ApDungLoaiHienThi(data);
            DongBoNut.ApDungDuLieu(element, data);
            _lamMoiPanel();
        };
        
        return displayModeBox;
    }

    /// <summary>
    /// Input elements (by type or by kind, case-insensitive) get only the Input option, button-only
    /// roles get Standard and Image, and all others get all six kinds.
    /// </summary>
    private (string value, string label)[] TaoLuaChonLoaiHienThi(LauncherElementData data)
    {
        if (data.Type == LauncherElementType.Input || string.Equals(data.ButtonKind, "Input", StringComparison.OrdinalIgnoreCase))
        {
            return [("Input", _window.GetAppSettings().T("ButtonTypeInput", _window.GetCurrentLanguage()))];
        }

        if (CauHinhNutChung.ChiChoNutBam(_boXuLyVaiTro.ChuanHoaVaiTro(data.ButtonRole, data.ButtonAction), data.ButtonAction))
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
            ("Input", _window.GetAppSettings().T("ButtonTypeInput", _window.GetCurrentLanguage())),
            ("Group", _window.GetAppSettings().T("ButtonTypeGroup", _window.GetCurrentLanguage()))
        ];
    }

    /// <summary>
    /// The option list and initial selection come from the role handler, built with this helper's
    /// combo factory.
    /// </summary>
    private ComboBox TaoRoleActionBox(FrameworkElement element, LauncherElementData data)
    {
        var roleActionBox = _boXuLyVaiTro.TaoHopLuaChonHanhDong(data, _congCu.TaoHopLuaChon);
        
        roleActionBox.SelectionChanged += (_, _) =>
        {
            if (_dangXayDungPanel())
            {
                return;
            }

            data.ButtonAction = _congCu.LuaChonDuocChon(roleActionBox);
            // Role defaults are re-applied for the unchanged role after the action changes, then
            // the element is synced and the panel rebuilt.
            _boXuLyVaiTro.ApDungMacDinh(data, data.ButtonRole);
            DongBoNut.ApDungDuLieu(element, data);
            _lamMoiPanel();
        };
        
        return roleActionBox;
    }

    /// <summary>
    /// The label key is "ButtonRole" plus the role name, e.g. "Update" uses "ButtonRoleUpdate";
    /// only "SelectServer" uses the "Server" key.
    /// </summary>
    private string LayTenVaiTro(string role)
    {
        return role switch
        {
            "SelectServer" => _window.GetAppSettings().T("Server", _window.GetCurrentLanguage()),
            _ => _window.GetAppSettings().T($"ButtonRole{role}", _window.GetCurrentLanguage())
        };
    }

    /// <summary>
    /// White-text checkbox whose Checked and Unchecked events pass true or false to the callback.
    /// </summary>
    private CheckBox TaoCheckBox(string content, bool isChecked, Action<bool> changed)
    {
        var checkBox = new CheckBox
        {
            Content = content,
            Foreground = Brushes.White,
            IsChecked = isChecked,
            Margin = new Thickness(0, 4, 0, 8)
        };
        
        checkBox.Checked += (_, _) => changed(true);
        checkBox.Unchecked += (_, _) => changed(false);
        
        return checkBox;
    }

    /// <summary>
    /// The value strings here must stay in step with NormalizeIdleEffect, or a valid choice would
    /// be reset to "None" when the panel is next built.
    /// </summary>
    private (string value, string label)[] CreateIdleEffectOptions()
    {
        return
        [
            ("None", _window.GetAppSettings().T("ButtonEffectNone", _window.GetCurrentLanguage())),
            ("Blink", _window.GetAppSettings().T("ButtonIdleBlink", _window.GetCurrentLanguage())),
            ("Pulse", _window.GetAppSettings().T("ButtonIdlePulse", _window.GetCurrentLanguage())),
            ("BreathGlow", _window.GetAppSettings().T("ButtonIdleBreathGlow", _window.GetCurrentLanguage())),
            ("Float", _window.GetAppSettings().T("ButtonIdleFloat", _window.GetCurrentLanguage()))
        ];
    }

    /// <summary>
    /// Category values must match ResolveHoverCategory and DefaultHoverEffectForCategory.
    /// </summary>
    private (string value, string label)[] CreateHoverCategoryOptions()
    {
        return
        [
            ("None", _window.GetAppSettings().T("ButtonEffectNone", _window.GetCurrentLanguage())),
            ("Glow", _window.GetAppSettings().T("ButtonHoverCategoryGlow", _window.GetCurrentLanguage())),
            ("Move", _window.GetAppSettings().T("ButtonHoverCategoryMove", _window.GetCurrentLanguage())),
            ("Image", _window.GetAppSettings().T("ButtonHoverCategoryImage", _window.GetCurrentLanguage()))
        ];
    }

    /// <summary>
    /// Each category lists the effects ResolveHoverCategory maps back to it; any other category
    /// yields only "None".
    /// </summary>
    private (string value, string label)[] CreateHoverEffectOptions(string category)
    {
        return category switch
        {
            "Glow" =>
            [
                ("Glow", _window.GetAppSettings().T("ButtonEffectGlow", _window.GetCurrentLanguage())),
                ("GlowStrong", _window.GetAppSettings().T("ButtonEffectGlowStrong", _window.GetCurrentLanguage())),
                ("GlowPulse", _window.GetAppSettings().T("ButtonEffectGlowPulse", _window.GetCurrentLanguage()))
            ],
            "Move" =>
            [
                ("Scale", _window.GetAppSettings().T("ButtonEffectScale", _window.GetCurrentLanguage())),
                ("Lift", _window.GetAppSettings().T("ButtonEffectLift", _window.GetCurrentLanguage())),
                ("SlideRight", _window.GetAppSettings().T("ButtonEffectSlideRight", _window.GetCurrentLanguage()))
            ],
            "Image" =>
            [
                ("SwapImage", _window.GetAppSettings().T("ButtonEffectSwapHover", _window.GetCurrentLanguage()))
            ],
            _ =>
            [
                ("None", _window.GetAppSettings().T("ButtonEffectNone", _window.GetCurrentLanguage()))
            ]
        };
    }

    /// <summary>
    /// The value strings must match NormalizeClickEffect's accepted set.
    /// </summary>
    private (string value, string label)[] CreateClickEffectOptions()
    {
        return
        [
            ("None", _window.GetAppSettings().T("ButtonEffectNone", _window.GetCurrentLanguage())),
            ("Press", _window.GetAppSettings().T("ButtonEffectPress", _window.GetCurrentLanguage())),
            ("Flash", _window.GetAppSettings().T("ButtonEffectFlash", _window.GetCurrentLanguage())),
            ("Pulse", _window.GetAppSettings().T("ButtonClickPulse", _window.GetCurrentLanguage())),
            ("Bounce", _window.GetAppSettings().T("ButtonClickBounce", _window.GetCurrentLanguage())),
            ("SwapImage", _window.GetAppSettings().T("ButtonEffectSwapClick", _window.GetCurrentLanguage()))
        ];
    }

    /// <summary>
    /// Returns the effect only when it is one of the five listed names, matched case-sensitively;
    /// null or any other text gives "None".
    /// </summary>
    private static string NormalizeIdleEffect(string effect)
    {
        return effect is "None" or "Blink" or "Pulse" or "BreathGlow" or "Float" ? effect : "None";
    }

    /// <summary>
    /// Accepts the eight hover effect names spread across the Glow, Move and Image categories;
    /// anything else, including null, becomes "None".
    /// </summary>
    private static string NormalizeHoverEffect(string effect)
    {
        return effect switch
        {
            "None" or "Glow" or "Lift" or "GlowStrong" or "SlideRight" or "GlowPulse" or "SwapImage" or "Scale" => effect,
            _ => "None"
        };
    }

    /// <summary>
    /// Case-sensitive check against the six click effects; e.g. "press" in lower case becomes
    /// "None".
    /// </summary>
    private static string NormalizeClickEffect(string effect)
    {
        return effect is "None" or "Press" or "Flash" or "Pulse" or "Bounce" or "SwapImage" ? effect : "None";
    }

    /// <summary>
    /// Maps an effect to its category, e.g. "GlowPulse" to "Glow", "SwapImage" to "Image"; unknown
    /// effects fall into "None".
    /// </summary>
    private static string ResolveHoverCategory(string effect)
    {
        return effect switch
        {
            "Glow" or "GlowStrong" or "GlowPulse" => "Glow",
            "Lift" or "SlideRight" or "Scale" => "Move",
            "SwapImage" => "Image",
            _ => "None"
        };
    }

    /// <summary>
    /// Gives the first effect listed for each category in CreateHoverEffectOptions, so the new
    /// selection always exists in the rebuilt hover box.
    /// </summary>
    private static string DefaultHoverEffectForCategory(string category)
    {
        return category switch
        {
            "Glow" => "Glow",
            "Move" => "Scale",
            "Image" => "SwapImage",
            _ => "None"
        };
    }
}
