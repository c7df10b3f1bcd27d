/*
 * Defines one handler per button role in the editor. Each handler carries a role code, the
 * defaults it writes into a LauncherElementData, the editor controls it shows, and the visibility
 * and action choices it offers. NguCanhVaiTroNut bundles the window, the selected action string
 * and prebuilt input controls. A handler only picks which of those controls to append, in display
 * order. Labels are looked up per call through GetAppSettings() with GetCurrentLanguage(), so they
 * follow whatever language is current at call time. Only NutTuyChinh returns an action list and
 * varies its fields by the chosen action; every other handler returns an empty action array and
 * fixed fields.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;

namespace LauncherEditor
{
    /// <summary>
    /// Read-only bundle handed to ThemDieuKhien. It holds references to controls built elsewhere,
    /// so a handler adds those same instances rather than creating new ones, and their contents
    /// stay with the caller.
    /// </summary>
    internal sealed class NguCanhVaiTroNut
    {
        /// <summary>
        /// Arguments are stored as given, with no null checks.
        /// </summary>
        public NguCanhVaiTroNut(
            MainWindow window,
            string hanhDongDangChon,
            ComboBox hopHanhDong,
            TextBox oLienKet,
            TextBox oTieuDeCuaSo,
            TextBox oNoiDungCuaSo,
            TextBox oNhomDich,
            TextBox oTrangThaiDich,
            ComboBox hopMayChu,
            CheckBox batBuocCapNhat,
            CheckBox capNhatLauncherTuDong,
            CheckBox capNhatLauncherBangNut,
            CheckBox capNhatGameBangNut)
        {
            Window = window;
            HanhDongDangChon = hanhDongDangChon;
            HopHanhDong = hopHanhDong;
            OLienKet = oLienKet;
            OTieuDeCuaSo = oTieuDeCuaSo;
            ONoiDungCuaSo = oNoiDungCuaSo;
            ONhomDich = oNhomDich;
            OTrangThaiDich = oTrangThaiDich;
            HopMayChu = hopMayChu;
            BatBuocCapNhat = batBuocCapNhat;
            CapNhatLauncherTuDong = capNhatLauncherTuDong;
            CapNhatLauncherBangNut = capNhatLauncherBangNut;
            CapNhatGameBangNut = capNhatGameBangNut;
        }

        public MainWindow Window { get; }
        /// <summary>
        /// The action string that decides which fields NutTuyChinh adds; the dedicated handlers
        /// ignore it.
        /// </summary>
        public string HanhDongDangChon { get; }
        public ComboBox HopHanhDong { get; }
        public TextBox OLienKet { get; }
        public TextBox OTieuDeCuaSo { get; }
        public TextBox ONoiDungCuaSo { get; }
        public TextBox ONhomDich { get; }
        public TextBox OTrangThaiDich { get; }
        public ComboBox HopMayChu { get; }
        public CheckBox BatBuocCapNhat { get; }
        public CheckBox CapNhatLauncherTuDong { get; }
        public CheckBox CapNhatLauncherBangNut { get; }
        public CheckBox CapNhatGameBangNut { get; }
    }

    // Một handler cho mỗi loại chức năng nút bấm.
    internal interface IVaiTroNutHandler
    {
        /// <summary>
        /// Role code string that identifies the handler, e.g. "Custom", "Start" or "Update".
        /// </summary>
        string MaVaiTro { get; }
        /// <summary>
        /// Mutates data in place to fit the role; some handlers overwrite fields unconditionally,
        /// others only fill blanks.
        /// </summary>
        void ApDungMacDinh(LauncherElementData data, MainWindow window);
        /// <summary>
        /// Appends caption and input pairs to controls; the order of Add calls is the display
        /// order.
        /// </summary>
        void ThemDieuKhien(List<UIElement> controls, NguCanhVaiTroNut nguCanh);
        (string Value, string Label)[] TaoLuaChonAnHien(MainWindow window);
        (string Value, string Label)[] TaoLuaChonHanhDong(MainWindow window);
        /// <summary>
        /// Tells whether a stored ButtonAction value belongs to this role.
        /// </summary>
        bool PhuHopVoiHanhDong(string action);
    }

    internal sealed class NutTuyChinh : IVaiTroNutHandler
    {
        public string MaVaiTro => "Custom";
        /// <summary>
        /// ??= sets "None" only when ButtonAction is null, so an existing action, even an empty
        /// string, is kept.
        /// </summary>
        public void ApDungMacDinh(LauncherElementData data, MainWindow window)
            => data.ButtonAction ??= "None";
        public void ThemDieuKhien(List<UIElement> controls, NguCanhVaiTroNut nguCanh)
        {
            // The action caption and combo come first, then the fields for the selected action,
            // then the update checkbox last.
            controls.Add(UiFactory.CreateCaption(nguCanh.Window.GetAppSettings().T("ButtonActionLabel", nguCanh.Window.GetCurrentLanguage())));
            controls.Add(nguCanh.HopHanhDong);
            ThemTheoHanhDong(controls, nguCanh);
            // BatBuocCapNhat is shown only for StartGame and lands after the link box that
            // ThemTheoHanhDong adds for that action.
            if (nguCanh.HanhDongDangChon == "StartGame")
            {
                controls.Add(nguCanh.BatBuocCapNhat);
            }
        }
        /// <summary>
        /// The generic role offers only Always and AlwaysHidden, as do most dedicated roles;
        /// NutCapNhat is the one with extra options.
        /// </summary>
        public (string, string)[] TaoLuaChonAnHien(MainWindow window) => new[]
        {
            ("Always", window.GetAppSettings().T("ButtonVisibilityAlways", window.GetCurrentLanguage())),
            ("AlwaysHidden", window.GetAppSettings().T("ButtonVisibilityAlwaysHidden", window.GetCurrentLanguage()))
        };
        /// <summary>
        /// Value and label pairs; the values are the strings stored in ButtonAction and compared in
        /// ThemTheoHanhDong and PhuHopVoiHanhDong.
        /// </summary>
        public (string, string)[] TaoLuaChonHanhDong(MainWindow window) => new[]
        {
            ("None", window.GetAppSettings().T("ButtonActionNone", window.GetCurrentLanguage())),
            ("OpenUrl", window.GetAppSettings().T("ButtonActionOpenUrl", window.GetCurrentLanguage())),
            ("RunProgram", window.GetAppSettings().T("ButtonActionRunProgram", window.GetCurrentLanguage())),
            ("OpenWindow", window.GetAppSettings().T("ButtonActionOpenWindow", window.GetCurrentLanguage())),
            ("OpenSettings", window.GetAppSettings().T("ButtonActionOpenSettings", window.GetCurrentLanguage())),
            ("CloseLauncher", window.GetAppSettings().T("ButtonActionClose", window.GetCurrentLanguage())),
            ("MinimizeLauncher", window.GetAppSettings().T("ButtonActionMinimizeLauncher", window.GetCurrentLanguage())),
            ("StartGame", window.GetAppSettings().T("ButtonActionStartGame", window.GetCurrentLanguage())),
            ("SwitchGroupState", window.GetAppSettings().T("ButtonActionSwitchState", window.GetCurrentLanguage()))
        };
        /// <summary>
        /// True for null and the four listed actions only. The other values offered in the combo
        /// (OpenUrl, OpenWindow, OpenSettings, StartGame, SwitchGroupState) each match exactly one
        /// dedicated handler below instead.
        /// </summary>
        public bool PhuHopVoiHanhDong(string action) => action is null or "None" or "RunProgram"
                                                                  or "CloseLauncher" or "MinimizeLauncher";

        /// <summary>
        /// The three checks test mutually exclusive values, so at most one block runs. For example,
        /// "RunProgram" adds the link caption and OLienKet, while "None", "CloseLauncher" and
        /// "MinimizeLauncher" add nothing.
        /// </summary>
        private static void ThemTheoHanhDong(List<UIElement> controls, NguCanhVaiTroNut nguCanh)
        {
            if (nguCanh.HanhDongDangChon is "OpenUrl" or "RunProgram" or "StartGame")
            {
                controls.Add(UiFactory.CreateCaption(nguCanh.Window.GetAppSettings().T("ButtonLinkPath", nguCanh.Window.GetCurrentLanguage())));
                controls.Add(nguCanh.OLienKet);
            }

            if (nguCanh.HanhDongDangChon == "OpenWindow")
            {
                controls.Add(UiFactory.CreateCaption(nguCanh.Window.GetAppSettings().T("ButtonWindowTitle", nguCanh.Window.GetCurrentLanguage())));
                controls.Add(nguCanh.OTieuDeCuaSo);
                controls.Add(UiFactory.CreateCaption(nguCanh.Window.GetAppSettings().T("ButtonWindowContent", nguCanh.Window.GetCurrentLanguage())));
                controls.Add(nguCanh.ONoiDungCuaSo);
            }

            if (nguCanh.HanhDongDangChon == "SwitchGroupState")
            {
                controls.Add(UiFactory.CreateCaption(nguCanh.Window.GetAppSettings().T("ButtonTargetGroup", nguCanh.Window.GetCurrentLanguage())));
                controls.Add(nguCanh.ONhomDich);
                controls.Add(UiFactory.CreateCaption(nguCanh.Window.GetAppSettings().T("ButtonTargetState", nguCanh.Window.GetCurrentLanguage())));
                controls.Add(nguCanh.OTrangThaiDich);
            }
        }
    }

    // --- Khởi động ---
    internal sealed class NutKhoiDong : IVaiTroNutHandler
    {
        public string MaVaiTro => "Start";
        /// <summary>
        /// ButtonAction is overwritten every time, but Text and ButtonLink are filled only when
        /// blank, so user edits survive reapplying the role. An empty link becomes the relative
        /// name "main.exe".
        /// </summary>
        public void ApDungMacDinh(LauncherElementData data, MainWindow window)
        {
            data.ButtonAction = "StartGame";
            if (string.IsNullOrWhiteSpace(data.Text))
                data.Text = window.GetAppSettings().T("ButtonStartDefaultText", window.GetCurrentLanguage());
            if (string.IsNullOrWhiteSpace(data.ButtonLink))
                data.ButtonLink = "main.exe";
        }
        /// <summary>
        /// Only the link field is shown here; unlike the StartGame action in NutTuyChinh, no
        /// BatBuocCapNhat checkbox is added.
        /// </summary>
        public void ThemDieuKhien(List<UIElement> controls, NguCanhVaiTroNut nguCanh)
        {
            controls.Add(UiFactory.CreateCaption(nguCanh.Window.GetAppSettings().T("ButtonLinkPath", nguCanh.Window.GetCurrentLanguage())));
            controls.Add(nguCanh.OLienKet);
        }
        public (string, string)[] TaoLuaChonAnHien(MainWindow window) => new[]
        {
            ("Always", window.GetAppSettings().T("ButtonVisibilityAlways", window.GetCurrentLanguage())),
            ("AlwaysHidden", window.GetAppSettings().T("ButtonVisibilityAlwaysHidden", window.GetCurrentLanguage()))
        };
        /// <summary>
        /// The action is fixed by the role, so there is nothing to choose.
        /// </summary>
        public (string, string)[] TaoLuaChonHanhDong(MainWindow window) => Array.Empty<(string, string)>();
        public bool PhuHopVoiHanhDong(string action) => action == "StartGame";
    }

    // --- Cập nhật ---
    internal sealed class NutCapNhat : IVaiTroNutHandler
    {
        public string MaVaiTro => "Update";
        /// <summary>
        /// Besides setting the action, this sets UpdateGameWithButton to true and clears ButtonLink
        /// and UpdateLauncherExecutable on every call, so switching a button to this role drops any
        /// link it had. Text is filled only when blank.
        /// </summary>
        public void ApDungMacDinh(LauncherElementData data, MainWindow window)
        {
            data.ButtonAction = "UpdateWorkflow";
            if (string.IsNullOrWhiteSpace(data.Text))
                data.Text = window.GetAppSettings().T("ButtonUpdateDefaultText", window.GetCurrentLanguage());
            data.UpdateGameWithButton = true;
            data.ButtonLink = string.Empty;
            data.UpdateLauncherExecutable = string.Empty;
        }
        /// <summary>
        /// No editable field is added, only a descriptive hint.
        /// </summary>
        public void ThemDieuKhien(List<UIElement> controls, NguCanhVaiTroNut nguCanh)
            => controls.Add(UiFactory.CreateDescription(nguCanh.Window.GetAppSettings().T("ButtonUpdateSectionHint", nguCanh.Window.GetCurrentLanguage())));
        /// <summary>
        /// Four visibility choices, the only role offering more than Always and AlwaysHidden:
        /// Always, ShowWithStartButton, OnlyWhenUpdateRequired and HideWhenUpdateRequired.
        /// </summary>
        public (string, string)[] TaoLuaChonAnHien(MainWindow window) => new[]
        {
            ("Always", window.GetAppSettings().T("ButtonVisibilityAlways", window.GetCurrentLanguage())),
            ("ShowWithStartButton", window.GetAppSettings().T("ButtonVisibilityShowWithStart", window.GetCurrentLanguage())),
            ("OnlyWhenUpdateRequired", window.GetAppSettings().T("ButtonVisibilityOnlyWhenUpdateRequired", window.GetCurrentLanguage())),
            ("HideWhenUpdateRequired", window.GetAppSettings().T("ButtonVisibilityHideWhenUpdateRequired", window.GetCurrentLanguage()))
        };
        public (string, string)[] TaoLuaChonHanhDong(MainWindow window) => Array.Empty<(string, string)>();
        public bool PhuHopVoiHanhDong(string action) => action == "UpdateWorkflow";
    }

    // --- Chọn máy chủ ---
    internal sealed class NutChonMayChu : IVaiTroNutHandler
    {
        public string MaVaiTro => "SelectServer";
        /// <summary>
        /// A new index is taken from GetNextFreeIndex only when the index is zero or negative and
        /// Text is blank. A button that already has text keeps index 0 even if that index is in
        /// use. The default label shows index plus one: an assigned index of 2 gives the Server
        /// label followed by 3.
        /// </summary>
        public void ApDungMacDinh(LauncherElementData data, MainWindow window)
        {
            data.ButtonAction = "SelectServer";
            if (data.ButtonServerIndex <= 0 && string.IsNullOrWhiteSpace(data.Text))
                data.ButtonServerIndex = window.GetNextFreeIndex();
            if (string.IsNullOrWhiteSpace(data.Text))
                data.Text = $"{window.GetAppSettings().T("Server", window.GetCurrentLanguage())} {data.ButtonServerIndex + 1}";
        }
        /// <summary>
        /// The server combo is the only input; the text box is not offered here.
        /// </summary>
        public void ThemDieuKhien(List<UIElement> controls, NguCanhVaiTroNut nguCanh)
        {
            controls.Add(UiFactory.CreateCaption(nguCanh.Window.GetAppSettings().T("Server", nguCanh.Window.GetCurrentLanguage())));
            controls.Add(nguCanh.HopMayChu);
        }
        public (string, string)[] TaoLuaChonAnHien(MainWindow window) => new[]
        {
            ("Always", window.GetAppSettings().T("ButtonVisibilityAlways", window.GetCurrentLanguage())),
            ("AlwaysHidden", window.GetAppSettings().T("ButtonVisibilityAlwaysHidden", window.GetCurrentLanguage()))
        };
        public (string, string)[] TaoLuaChonHanhDong(MainWindow window) => Array.Empty<(string, string)>();
        public bool PhuHopVoiHanhDong(string action) => action == "SelectServer";
    }

    // --- Chuyển trạng thái ---
    internal sealed class NutChuyenTrangThai : IVaiTroNutHandler
    {
        public string MaVaiTro => "SwitchState";
        /// <summary>
        /// Only the action is set. Text, target group and target state are left as they are.
        /// </summary>
        public void ApDungMacDinh(LauncherElementData data, MainWindow window)
            => data.ButtonAction = "SwitchGroupState";
        /// <summary>
        /// Same group and state inputs that NutTuyChinh shows for SwitchGroupState, without the
        /// action combo in front.
        /// </summary>
        public void ThemDieuKhien(List<UIElement> controls, NguCanhVaiTroNut nguCanh)
        {
            controls.Add(UiFactory.CreateCaption(nguCanh.Window.GetAppSettings().T("ButtonTargetGroup", nguCanh.Window.GetCurrentLanguage())));
            controls.Add(nguCanh.ONhomDich);
            controls.Add(UiFactory.CreateCaption(nguCanh.Window.GetAppSettings().T("ButtonTargetState", nguCanh.Window.GetCurrentLanguage())));
            controls.Add(nguCanh.OTrangThaiDich);
        }
        public (string, string)[] TaoLuaChonAnHien(MainWindow window) => new[]
        {
            ("Always", window.GetAppSettings().T("ButtonVisibilityAlways", window.GetCurrentLanguage())),
            ("AlwaysHidden", window.GetAppSettings().T("ButtonVisibilityAlwaysHidden", window.GetCurrentLanguage()))
        };
        public (string, string)[] TaoLuaChonHanhDong(MainWindow window) => Array.Empty<(string, string)>();
        public bool PhuHopVoiHanhDong(string action) => action == "SwitchGroupState";
    }

    // --- Liên kết ---
    internal sealed class NutMoLienKet : IVaiTroNutHandler
    {
        public string MaVaiTro => "OpenUrl";
        /// <summary>
        /// Only the action is set; Text and ButtonLink are untouched, unlike NutKhoiDong, which
        /// fills a default link.
        /// </summary>
        public void ApDungMacDinh(LauncherElementData data, MainWindow window)
            => data.ButtonAction = "OpenUrl";
        /// <summary>
        /// The same OLienKet box as the Start role, under the same caption key.
        /// </summary>
        public void ThemDieuKhien(List<UIElement> controls, NguCanhVaiTroNut nguCanh)
        {
            controls.Add(UiFactory.CreateCaption(nguCanh.Window.GetAppSettings().T("ButtonLinkPath", nguCanh.Window.GetCurrentLanguage())));
            controls.Add(nguCanh.OLienKet);
        }
        public (string, string)[] TaoLuaChonAnHien(MainWindow window) => new[]
        {
            ("Always", window.GetAppSettings().T("ButtonVisibilityAlways", window.GetCurrentLanguage())),
            ("AlwaysHidden", window.GetAppSettings().T("ButtonVisibilityAlwaysHidden", window.GetCurrentLanguage()))
        };
        public (string, string)[] TaoLuaChonHanhDong(MainWindow window) => Array.Empty<(string, string)>();
        public bool PhuHopVoiHanhDong(string action) => action == "OpenUrl";
    }

    // --- Cửa sổ ---
    internal sealed class NutMoCuaSo : IVaiTroNutHandler
    {
        public string MaVaiTro => "OpenWindow";
        /// <summary>
        /// Text is filled only when blank; the window title and content fields are left as they
        /// are.
        /// </summary>
        public void ApDungMacDinh(LauncherElementData data, MainWindow window)
        {
            data.ButtonAction = "OpenWindow";
            if (string.IsNullOrWhiteSpace(data.Text))
                data.Text = window.GetAppSettings().T("ButtonOpenWindowDefaultText", window.GetCurrentLanguage());
        }
        /// <summary>
        /// Title and content boxes, the same pair NutTuyChinh shows for OpenWindow.
        /// </summary>
        public void ThemDieuKhien(List<UIElement> controls, NguCanhVaiTroNut nguCanh)
        {
            controls.Add(UiFactory.CreateCaption(nguCanh.Window.GetAppSettings().T("ButtonWindowTitle", nguCanh.Window.GetCurrentLanguage())));
            controls.Add(nguCanh.OTieuDeCuaSo);
            controls.Add(UiFactory.CreateCaption(nguCanh.Window.GetAppSettings().T("ButtonWindowContent", nguCanh.Window.GetCurrentLanguage())));
            controls.Add(nguCanh.ONoiDungCuaSo);
        }
        public (string, string)[] TaoLuaChonAnHien(MainWindow window) => new[]
        {
            ("Always", window.GetAppSettings().T("ButtonVisibilityAlways", window.GetCurrentLanguage())),
            ("AlwaysHidden", window.GetAppSettings().T("ButtonVisibilityAlwaysHidden", window.GetCurrentLanguage()))
        };
        public (string, string)[] TaoLuaChonHanhDong(MainWindow window) => Array.Empty<(string, string)>();
        public bool PhuHopVoiHanhDong(string action) => action == "OpenWindow";
    }

    // --- Cài đặt ---
    internal sealed class NutMoCaiDat : IVaiTroNutHandler
    {
        public string MaVaiTro => "OpenSettings";
        /// <summary>
        /// Clears ButtonWindowTitle and ButtonWindowContent, so a title or content left over from
        /// an OpenWindow setup is discarded when the role changes to settings.
        /// </summary>
        public void ApDungMacDinh(LauncherElementData data, MainWindow window)
        {
            data.ButtonAction = "OpenSettings";
            if (string.IsNullOrWhiteSpace(data.Text))
                data.Text = window.GetAppSettings().T("ButtonOpenSettingsDefaultText", window.GetCurrentLanguage());
            data.ButtonWindowTitle = string.Empty;
            data.ButtonWindowContent = string.Empty;
        }
        public void ThemDieuKhien(List<UIElement> controls, NguCanhVaiTroNut nguCanh)
        {
            // không cần tham số thêm
        }
        public (string, string)[] TaoLuaChonAnHien(MainWindow window) => new[]
        {
            ("Always", window.GetAppSettings().T("ButtonVisibilityAlways", window.GetCurrentLanguage())),
            ("AlwaysHidden", window.GetAppSettings().T("ButtonVisibilityAlwaysHidden", window.GetCurrentLanguage()))
        };
        public (string, string)[] TaoLuaChonHanhDong(MainWindow window) => Array.Empty<(string, string)>();
        public bool PhuHopVoiHanhDong(string action) => action == "OpenSettings";
    }
}
