namespace LauncherEditor;

/// <summary>
/// Settings of the launcher-update window (the small window that downloads a new launcher): its
/// size, title, texts, background and progress bar, and the name of the file it exports.
/// </summary>
public sealed class CauHinhCapNhatLauncherData
{
    public string TenFileXuat { get; set; } = string.Empty;
    public string TieuDeCuaSo { get; set; } = string.Empty;
    public bool HienTitleBar { get; set; }
    public double ChieuRongCuaSo { get; set; } = 420;
    public double ChieuCaoCuaSo { get; set; } = 180;
    public string IconPath { get; set; } = string.Empty;
    public string ExeIconPath { get; set; } = string.Empty;
    public string AnhNenPath { get; set; } = string.Empty;
    public string NoiDungCapNhat { get; set; } = string.Empty;
    public string NoiDungFont { get; set; } = string.Empty;
    public double NoiDungFontSize { get; set; } = 10;
    public string NoiDungMauText { get; set; } = string.Empty;
    public bool HienThanhTai { get; set; } = true;
    public bool HienPhanTramTai { get; set; } = true;
    public string KieuThanhTai { get; set; } = string.Empty;
    public string KieuMauThanhTai { get; set; } = string.Empty;
    public double ChieuRongThanhTai { get; set; } = 360;
    public double ChieuCaoThanhTai { get; set; } = 14;
    public double BoGocThanhTai { get; set; } = 7;
    public bool HienBorderThanhTai { get; set; }
    public double DoDayBorderThanhTai { get; set; } = 1;
    public string MauBorderThanhTai { get; set; } = string.Empty;
    public string MauNenThanhTai { get; set; } = string.Empty;
    public string MauTienTrinh { get; set; } = string.Empty;
    public string MauTienTrinhPhu { get; set; } = string.Empty;
    public double GocGradientThanhTai { get; set; }
    public string HieuUngThanhTai { get; set; } = string.Empty;
    public string MauHieuUngPhu { get; set; } = string.Empty;
    public string AnhNenTrackPath { get; set; } = string.Empty;
    public string AnhTienTrinhPath { get; set; } = string.Empty;

    public CauHinhCapNhatLauncherData Clone()
    {
        return (CauHinhCapNhatLauncherData)MemberwiseClone();
    }
}
