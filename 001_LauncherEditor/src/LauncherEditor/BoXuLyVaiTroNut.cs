using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LauncherEditor;

/// <summary>
/// Routes every role step of the button editor through the role's handler (MainWindow.Roles.cs):
/// the role list, the role a stored role and action resolve to, its defaults, its action and
/// visibility choices and its edit controls.
/// </summary>
internal sealed class BoXuLyVaiTroNut
{
    private readonly MainWindow _window;
    private readonly IVaiTroNutHandler[] _handlers =
    {
        new NutTuyChinh(), new NutKhoiDong(), new NutCapNhat(), new NutChonMayChu(),
        new NutChuyenTrangThai(), new NutMoLienKet(), new NutMoCuaSo(), new NutMoCaiDat()
    };

    public BoXuLyVaiTroNut(MainWindow window) => _window = window;

    public string[] LayDanhSachVaiTro() => _handlers.Select(handler => handler.MaVaiTro).ToArray();

    /// <summary>
    /// A known role wins (ignoring case); otherwise the first role whose action matches, in the
    /// list's order; otherwise Custom.
    /// </summary>
    public string ChuanHoaVaiTro(string? role, string? action)
    {
        IVaiTroNutHandler? known = _handlers.FirstOrDefault(handler => string.Equals(handler.MaVaiTro, role, StringComparison.OrdinalIgnoreCase));
        if (known != null)
        {
            return known.MaVaiTro;
        }

        return (_handlers.FirstOrDefault(handler => handler.MaVaiTro != "Custom" && handler.PhuHopVoiHanhDong(action!)) ?? _handlers[0]).MaVaiTro;
    }

    /// <summary>Stores the resolved role on the data and writes that role's defaults.</summary>
    public void ApDungMacDinh(LauncherElementData data, string? role)
    {
        IVaiTroNutHandler handler = LayHandler(ChuanHoaVaiTro(role, data.ButtonAction));
        data.ButtonRole = handler.MaVaiTro;
        handler.ApDungMacDinh(data, _window);
    }

    public ComboBox TaoHopLuaChonHanhDong(LauncherElementData data, Func<(string Value, string Text)[], string, ComboBox> taoHop)
    {
        IVaiTroNutHandler handler = LayHandler(ChuanHoaVaiTro(data.ButtonRole, data.ButtonAction));
        return taoHop(handler.TaoLuaChonHanhDong(_window), data.ButtonAction ?? "None");
    }

    public ComboBox TaoHopAnHien(string? role, string? selected, Func<(string Value, string Text)[], string, ComboBox> taoHop, Func<string, string> chuanHoaAnHien)
    {
        IVaiTroNutHandler handler = LayHandler(ChuanHoaVaiTro(role, null));
        return taoHop(handler.TaoLuaChonAnHien(_window), chuanHoaAnHien(selected!));
    }

    public UIElement[] XayDungDieuKhienVaiTro(
        string role,
        string action,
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
        var controls = new List<UIElement>();
        var nguCanh = new NguCanhVaiTroNut(_window, action, hopHanhDong, oLienKet, oTieuDeCuaSo, oNoiDungCuaSo, oNhomDich, oTrangThaiDich,
            hopMayChu, batBuocCapNhat, capNhatLauncherTuDong, capNhatLauncherBangNut, capNhatGameBangNut);
        LayHandler(ChuanHoaVaiTro(role, action)).ThemDieuKhien(controls, nguCanh);
        return controls.ToArray();
    }

    private IVaiTroNutHandler LayHandler(string role) => _handlers.First(handler => handler.MaVaiTro == role);
}
