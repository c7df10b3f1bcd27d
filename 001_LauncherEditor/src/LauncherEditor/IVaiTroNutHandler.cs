/*
 * Contract for a handler keyed by the MaVaiTro string: it applies defaults to a
 * LauncherElementData, adds UI controls, and supplies value/display choice pairs built from the
 * MainWindow.
 */
using System.Collections.Generic;
using System.Windows;

namespace LauncherEditor;

internal interface IVaiTroNutHandler
{
    string MaVaiTro { get; }
    void ApDungMacDinh(LauncherElementData data, MainWindow window);
    void ThemDieuKhien(List<UIElement> controls, NguCanhVaiTroNut nguCanh);
    (string Value, string Display)[] TaoLuaChonAnHien(MainWindow window);
    (string Value, string Display)[] TaoLuaChonHanhDong(MainWindow window);
    bool PhuHopVoiHanhDong(string action);
}
